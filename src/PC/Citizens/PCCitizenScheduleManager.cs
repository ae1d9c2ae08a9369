using System;
using VM;
using Zenject;

namespace PC.Citizens
{
    /// <summary>
    /// The citizens' day: its phases split the day's ticks evenly, the rest phase last.
    /// </summary>
    public class PCCitizenScheduleManager : VMSerializableScriptableObject
    {
        public const string RestPhase = "Phase_Rest";
        private static readonly string[] Phases = { "Phase_Work", "Phase_Leisure", RestPhase };

        [Inject] private PCTimeManager TimeManager;
        [Inject] private PCDefaults Defaults;

        /// <summary>
        /// Raised with the phase's ID when a phase begins.
        /// </summary>
        public event Action<string> EventPhase;

        public void StartSchedule()
        {
            TimeManager.EventTick -= OnTick;
            TimeManager.EventTick += OnTick;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (TimeManager)
            {
                TimeManager.EventTick -= OnTick;
            }
        }

        private int GetPhase(int tick) => tick % Defaults.TicksPerDay * Phases.Length / Defaults.TicksPerDay;

        private void OnTick()
        {
            int phase = GetPhase(TimeManager.CurrentTick);
            if (phase != GetPhase(TimeManager.CurrentTick - 1))
            {
                EventPhase?.Invoke(Phases[phase]);
            }
        }
    }
}
