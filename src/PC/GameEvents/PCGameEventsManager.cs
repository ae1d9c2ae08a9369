using System.Collections.Generic;
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.GameEvents
{
    [CreateAssetMenu(menuName = "PC/GameEvents/GameEventsManager", fileName = "PCGameEventsManager")]
    public class PCGameEventsManager : PCManagerWithState<PCGameEventsManagerState>, IModableManager
    {
    }

    public class PCGameEventsManagerState : VMSerializableScriptableObject
    {
        public PCChoicesStatisticsManager ChoicesStatisticsManager = new PCChoicesStatisticsManager();
        public PCGameEventsRecorder EventRecorder = new PCGameEventsRecorder();
    }

    /// <summary>
    /// The story choices made, in order.
    /// </summary>
    public class PCGameEventsRecorder
    {
        public List<string> Logs = new List<string>();

        public string GenerateLogsString() => string.Join("\n", Logs);
    }
}
