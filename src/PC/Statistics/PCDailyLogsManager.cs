using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace PC.Statistics
{
    /// <summary>
    /// Lines the game writes by log id, each dated with its day.
    /// </summary>
    public class PCDailyLogsManager : PCManager
    {
        [Inject] private PCTimeManager TimeManager;

        public Dictionary<string, List<string>> Logs = new Dictionary<string, List<string>>();

        public void AddLog(string logId, string text)
        {
            if (!Logs.TryGetValue(logId, out List<string> logs))
            {
                Logs[logId] = logs = new List<string>();
            }

            logs.Add("Day " + TimeManager.GetCurrentDay() + ": " + text);
        }

        /// <summary>
        /// The lines of those logs in turn, each after its log id.
        /// </summary>
        public string GetLogs(List<string> logIds) =>
            string.Join("\n", logIds.SelectMany(id => Logs.TryGetValue(id, out List<string> logs) ? logs.Select(l => $"[{id}] {l}") : new[] { $"[{id}] no logs" }));
    }
}
