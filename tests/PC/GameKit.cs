using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PC;
using PC.TerrainGrid;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    /// <summary>Input lines and look-ups the game tests share.</summary>
    public static class GameKit
    {
        public const string Loader = "PCScenarioLoader --development";

        /// <summary>From the scenario loader: a generated game up to its "press any key" prompt.</summary>
        public static readonly object[] Generate = { "wait 5", "click LevelGeneratorButton", "click StartLevelGeneratorButton", "wait 250" };

        /// <summary>A key past the prompt, then a second of play.</summary>
        public static readonly object[] Play = { "key Return", "wait 60" };

        /// <summary>From the scenario loader: the default game, past its prompt, with the console up.</summary>
        public static readonly object[] DefaultGame = { "wait 5", "click StartButton", "wait 250", "key Return", "wait 30" };

        public static object[] Lines(params object[][] parts) => parts.SelectMany(p => p).ToArray();

        public static T Asset<T>(string path) where T : UnityEngine.Object => Resources.Load<T>(path);

        /// <summary>A manager asset by its type's name.</summary>
        public static T M<T>() where T : UnityEngine.Object => Asset<T>("Managers/" + typeof(T).Name);

        /// <summary>Code run between frames, as a line of the start's input.</summary>
        public static object Act(Action action) => action;

        public static PCTerrainGridTile Tile(int x, int y) => PCTerrainGridController.Instance.GetTile(x, y);

        public static PCGameManager GameManager => Asset<PCGameManager>("PCGameManager");

        public static PCTimeManager TimeManager => Asset<PCTimeManager>("Managers/PCTimeManager");

        public static bool IsLoaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        public static string SavePath(string data, string name = "QuickSave") => Path.Combine(data, "Saves", name + ".json");

        public static JObject ReadSave(string data, string name = "QuickSave") => JObject.Parse(File.ReadAllText(SavePath(data, name)));

        public static void EditMeta(string data, Action<JObject> edit)
        {
            JObject save = ReadSave(data);
            edit((JObject)save["Meta"]);
            File.WriteAllText(SavePath(data), save.ToString());
        }

        /// <summary>The scenes whose loading started, in order.</summary>
        public static string[] ScenesStarted(string output) =>
            output.Split('\n').Where(l => l.StartsWith("[Log] Loading scene started: ")).Select(l => l.Substring(29).Trim()).ToArray();
    }
}
