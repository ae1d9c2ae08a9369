// Stand-in for the telemetry host (a server, not rebuilt): records states and events in a local log, sends nothing.
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Telemetry
{
    public class TelemetryHost : MonoBehaviour
    {
        [SerializeField] public string BuildId;
        public bool LaunchTelemetry;

        private static string LogPath => Path.Combine(Application.persistentDataPath, "telemetry.log");

        /// <summary>Records <c>state key=value</c>.</summary>
        public void SetState(string key, string value) => Append($"state {key}={value}");

        /// <summary>Records <c>event name {payload as JSON}</c>.</summary>
        public void SendEvent(string name, object payload) => Append($"event {name} {JsonConvert.SerializeObject(payload)}");

        private static void Append(string line)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(LogPath, line + "\n");
        }
    }
}
