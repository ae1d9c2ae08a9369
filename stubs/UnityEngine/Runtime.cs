// Stand-in for the Unity engine (not rebuilt): time, application, logging, prefs and input.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>Fixed 1/60 s frames; game time is scaled by timeScale.</summary>
    public static class Time
    {
        public const float FrameSeconds = 1f / 60f;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameSeconds;
            deltaTime = FrameSeconds * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }

        internal static void ResetTime()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4,
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed values in this stub: isPlaying is always true and isEditor always false.
        /// Unity reports them from where the code runs.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>
        /// This is stored only. Frames here always advance by Time.FrameSeconds whatever it is set
        /// to, unlike Unity, which paces frames by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// This is settable here and defaults to a player-data folder under the working directory,
        /// unlike Unity's read-only, platform-chosen path.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.GetFullPath("player-data");

        /// <summary>Ends the start after the current frame; OnApplicationQuit is sent to live behaviours.</summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>Writes "[Log] text", "[Warning] text" and "[Error] text" to standard output.</summary>
    public static class Debug
    {
        public static bool isDebugBuild { get; internal set; }

        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Error", exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        private static void Write(string kind, object message) => Console.Out.WriteLine($"[{kind}] {message}");
    }

    /// <summary>Preferences kept in prefs.json in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> Values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        private static Dictionary<string, string> All => Values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => All.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => All.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => All.TryGetValue(key, out string v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void SetFloat(string key, float value) => Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(All));
        }

        /// <summary>
        /// Every set writes prefs.json at once through Save. Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        private static void Set(string key, string value)
        {
            All[key] = value;
            Save();
        }
    }

    /// <summary>Keys and named actions fed by the start are down for one frame; the pointer stays where it was put.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<string> ActionsDown = new HashSet<string>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);

        internal static bool GetActionDown(string action) => ActionsDown.Contains(action);

        internal static void EndFrame()
        {
            KeysDown.Clear();
            ActionsDown.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            mousePosition = default;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPlus = 270,
        KeypadMinus = 269,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304,
        LeftControl = 306,
        Mouse0 = 323,
    }
}
