using System;
using System.Collections;
using UnityEngine;
using VM;
using Zenject;

namespace PC
{
	/// <summary>
	/// Game time: while started, active and not paused, frames advance ticks at the defaults' tick
	/// frequency, scaled by the speed.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/TimeManager", fileName = "PCTimeManager")]
	public class PCTimeManager : PCManagerWithState<PCTimeManagerState>
	{
		[Inject] private PCDefaults Defaults;
		[Inject] private PCCoroutineManager CoroutineManager;

		private IEnumerator Ticking;

		/// <summary>
		/// Raised on every tick, while it runs.
		/// </summary>
		public event Action EventTick;

		public int CurrentTick => State.CurrentTick;
		public bool GetTimePaused => State.Speed == 0f;

		public int GetCurrentDay() => State.CurrentTick / Defaults.TicksPerDay;

		public bool IsStarted() => Ticking != null;

		/// <summary>
		/// Starts a new game's time from tick 0.
		/// </summary>
		public void InitializeAndStart()
		{
			State.CurrentTick = 0;
			PrepareToPlay();
		}

		/// <summary>
		/// Starts the time of a loaded game from its saved tick and speed.
		/// </summary>
		public void PrepareToPlay()
		{
			Reset();
			State.Active = true;
			CoroutineManager.CreateCoroutine(Ticking = Tick());
		}

		public void Reset()
		{
			if (Ticking != null)
			{
				CoroutineManager.CancelCoroutine(Ticking);
				Ticking = null;
			}
		}

		/// <summary>
		/// Remembers the running speed for SetBeforePauseTime; a forced pause is lifted only by a
		/// forced Play.
		/// </summary>
		public void Pause(bool forced = false)
		{
			if (State.Speed > 0f)
			{
				State.BeforePauseSpeed = State.Speed;
			}

			State.Speed = 0f;
			State.ForcedPause |= forced;
		}

		public void Play(bool forced)
		{
			if (State.ForcedPause && !forced)
			{
				return;
			}

			State.ForcedPause = false;
			State.Speed = State.BeforePauseSpeed > 0f ? State.BeforePauseSpeed : 1f;
		}

		public void SetBeforePauseTime()
		{
			if (!State.ForcedPause)
			{
				State.Speed = State.BeforePauseSpeed;
			}
		}

		private IEnumerator Tick()
		{
			while (true)
			{
				PCTimeManagerState state = State;
				if (state && state.Active)
				{
					state.TickProgress += Time.deltaTime * state.Speed;
					for (; state.TickProgress >= Defaults.BaseTickFrequency; state.TickProgress -= Defaults.BaseTickFrequency)
					{
						state.IsUpdating = true;
						state.CurrentTick++;
						EventTick?.Invoke();
						state.IsUpdating = false;
					}
				}

				yield return null;
			}
		}
	}

	public class PCTimeManagerState : VMSerializableScriptableObject
	{
		public int CurrentTick;
		public float TickProgress;
		public float Speed = 1f;
		public float BeforePauseSpeed = 1f;
		public bool ForcedPause;
		public bool Active;

		/// <summary>
		/// True only while a tick runs.
		/// </summary>
		public bool IsUpdating;
	}
}
