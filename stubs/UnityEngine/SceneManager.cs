// Stand-in for the Unity engine (not rebuilt): scenes come from builders the start registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>A loaded (or loading) scene and the pending scene operations.</summary>
    internal sealed class SceneData
    {
        internal static readonly List<(string name, Action build)> Builders = new List<(string, Action)>();
        internal static readonly List<SceneData> LoadedScenes = new List<SceneData>();
        internal static readonly List<AsyncOperation> Operations = new List<AsyncOperation>();
        internal static SceneData DontDestroy = new SceneData("DontDestroyOnLoad", -1) { Loaded = true };
        internal static SceneData Active;
        private static SceneData BuildingScene;

        internal readonly string Name;
        internal readonly int BuildIndex;
        internal bool Loaded;
        internal bool Building;

        private SceneData(string name, int buildIndex)
        {
            Name = name;
            BuildIndex = buildIndex;
        }

        internal static SceneData ForNewObjects => BuildingScene ?? Active ?? DontDestroy;

        internal IEnumerable<GameObject> Roots =>
            Engine.AllObjects.OfType<GameObject>().Where(g => g.Scene == this && g.transform.parent == null).ToList();

        internal static void ResetAll()
        {
            Builders.Clear();
            LoadedScenes.Clear();
            Operations.Clear();
            DontDestroy = new SceneData("DontDestroyOnLoad", -1) { Loaded = true };
            Active = null;
            BuildingScene = null;
            SceneManager.ResetEvents();
        }

        internal static AsyncOperation Request(string name, LoadSceneMode mode, bool isLoad)
        {
            if (isLoad && Builders.All(b => b.name != name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
                return null;
            }

            // Only a scene that is not loaded is refused here. Unity will not unload the last
            // loaded scene, but this stub unloads it and leaves no loaded scene.
            if (!isLoad && LoadedScenes.All(s => s.Name != name))
            {
                Debug.LogError("Scene to unload is invalid: " + name);
                return null;
            }

            var operation = new AsyncOperation { SceneName = name, Mode = mode, IsLoad = isLoad };
            Operations.Add(operation);
            return operation;
        }

        /// <summary>Loads climb 0.45 a frame and hold at 0.9 until activation is allowed; unloads finish in one frame.</summary>
        internal static void ProcessOperations()
        {
            foreach (AsyncOperation operation in Operations.ToList())
            {
                if (!operation.IsLoad)
                {
                    Unload(LoadedScenes.FirstOrDefault(s => s.Name == operation.SceneName));
                    Finish(operation);
                }
                else if (operation.progress < 0.9f)
                {
                    operation.progress = Math.Min(0.9f, operation.progress + 0.45f);
                }
                else if (operation.allowSceneActivation)
                {
                    Activate(operation);
                    Finish(operation);
                }
            }
        }

        private static void Finish(AsyncOperation operation)
        {
            Operations.Remove(operation);
            operation.progress = 1f;
            operation.isDone = true;
        }

        private static void Activate(AsyncOperation operation)
        {
            if (operation.Mode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in LoadedScenes.ToList())
                {
                    Unload(loaded);
                }
            }

            int index = Builders.FindIndex(b => b.name == operation.SceneName);
            var scene = new SceneData(operation.SceneName, index) { Loaded = true, Building = true };
            LoadedScenes.Add(scene);
            Active ??= scene;
            if (operation.Mode == LoadSceneMode.Single)
            {
                Active = scene;
            }

            BuildingScene = scene;
            try
            {
                Builders[index].build();
            }
            finally
            {
                BuildingScene = null;
                scene.Building = false;
            }

            Engine.ActivateAll(scene.Roots.SelectMany(g => g.Subtree()).Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<MonoBehaviour>());
            SceneManager.RaiseLoaded(new Scene(scene), operation.Mode);
        }

        private static void Unload(SceneData scene)
        {
            if (scene == null || !LoadedScenes.Contains(scene))
            {
                return;
            }

            foreach (GameObject root in scene.Roots)
            {
                Object.DestroyImmediate(root);
            }

            scene.Loaded = false;
            LoadedScenes.Remove(scene);
            if (Active == scene)
            {
                Active = LoadedScenes.FirstOrDefault();
            }

            SceneManager.RaiseUnloaded(new Scene(scene));
        }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this stub has no completed event, so callers can only poll
    /// isDone and progress.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string SceneName;
        internal LoadSceneMode Mode;
        internal bool IsLoad;

        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// This is stored only: ProcessOperations handles pending operations in request order and
        /// never reads priority, unlike Unity, which orders background loads by it.
        /// </summary>
        public int priority { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData Data;

        internal Scene(SceneData data) => Data = data;

        public string name => Data?.Name;
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data != null && Data.Loaded;
        public bool isSubScene => false;

        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects() => Data?.Roots.ToArray() ?? new GameObject[0];

        public bool Equals(Scene other) => Data == other.Data;
        public override bool Equals(object obj) => obj is Scene other && Equals(other);
        public override int GetHashCode() => Data?.GetHashCode() ?? 0;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount => SceneData.LoadedScenes.Count;

        public static Scene GetSceneAt(int index) => new Scene(SceneData.LoadedScenes[index]);

        /// <summary>Finds loaded scenes only; otherwise an invalid scene with build index -1.</summary>
        public static Scene GetSceneByName(string name) => new Scene(SceneData.LoadedScenes.FirstOrDefault(s => s.Name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }

            SceneData.Active = scene.Data;
            return true;
        }

        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = SceneData.Request(sceneName, mode, true);
            if (operation != null)
            {
                operation.progress = 0.9f;
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => SceneData.Request(sceneName, mode, true);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => SceneData.Request(sceneName, LoadSceneMode.Additive, false);

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => Engine.Guarded(() => sceneLoaded?.Invoke(scene, mode));

        internal static void RaiseUnloaded(Scene scene) => Engine.Guarded(() => sceneUnloaded?.Invoke(scene));

        internal static void ResetEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
