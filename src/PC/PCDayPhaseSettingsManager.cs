/*
 * Each tick maps the current tick to one of four equal day phases. Rain changes only when a phase
 * begins, to the override if set, else to the phase's plan.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace PC
{
	public enum EDayPhase
	{
		Morning,
		Day,
		Evening,
		Night,
	}

	/// <summary>
	/// The day's four phases and their weather: a phase that begins rains as planned for it, unless
	/// the debug override forces the rain.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/DayPhaseSettingsManager", fileName = "PCDayPhaseSettingsManager")]
	public class PCDayPhaseSettingsManager : PCManager
	{
		[Inject] private PCTimeManager TimeManager;
		[Inject] private PCDefaults Defaults;

		public static PCDayPhaseSettingsManager Instance { get; private set; }

		public Dictionary<EDayPhase, bool> RainDuringDayPhase = new Dictionary<EDayPhase, bool>();

		public bool? DebugRainOverride { get; set; }

		public bool IsRaining { get; private set; }

		public override void Initialize()
		{
			Instance = this;
			// Removing before adding keeps a repeated Initialize from subscribing twice.
			TimeManager.EventTick -= OnTick;
			TimeManager.EventTick += OnTick;
		}

		/// <summary>
		/// Position within the day scaled to quarters: with 24 ticks a day, tick 30 gives 30 % 24 =
		/// 6, then 6 * 4 / 24 = 1, which is Day.
		/// </summary>
		private EDayPhase GetPhase(int tick) => (EDayPhase)(tick % Defaults.TicksPerDay * 4 / Defaults.TicksPerDay);

		private void OnTick()
		{
			EDayPhase phase = GetPhase(TimeManager.CurrentTick);
			bool raining = DebugRainOverride ?? RainDuringDayPhase.GetValueOrDefault(phase);
			// A phase absent from the dictionary counts as dry; an override set mid-phase takes
			// effect at the next phase.
			if (phase != GetPhase(TimeManager.CurrentTick - 1) && raining != IsRaining)
			{
				IsRaining = raining;
				Debug.Log((raining ? "Rain starts in the " : "Rain stops in the ") + phase);
			}
		}
	}
}
