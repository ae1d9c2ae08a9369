using Telemetry;
using UnityEngine;
using Zenject;

namespace PC
{
	/// <summary>
	/// Hands the game's states and events to the telemetry host when it runs.
	/// </summary>
	public class PCTelemetryManager : MonoBehaviour
	{
		[Inject] private PCTimeManager TimeManager;
		[Inject] private PCDefaults Defaults;

		public TelemetryHost TelemetryHost;

		public bool HostIsInitialized => TelemetryHost && TelemetryHost.LaunchTelemetry;

		/// <summary>
		/// The tick within the current day.
		/// </summary>
		public int Telemetry_Daytime => TimeManager.CurrentTick % Defaults.TicksPerDay;

		public void TrySetState(string key, string value)
		{
			if (HostIsInitialized)
			{
				TelemetryHost.SetState(key, value);
			}
		}

		public void TrySetEvent(string eventName, object payload)
		{
			if (HostIsInitialized)
			{
				TelemetryHost.SendEvent(eventName, payload);
			}
		}
	}
}
