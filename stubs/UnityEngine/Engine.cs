// Stand-in driver, not Unity API: registers scenes, runs frames, feeds input, as the Unity player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        internal static readonly List<Object> AllObjects = new List<Object>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> PendingDestroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static GameObject Hovered;

        /// <summary>Set by Application.Quit; the start stops after the frame.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers a scene builder; the order of registration is the build index.</summary>
        public static void RegisterScene(string name, Action build) => SceneData.Builders.Add((name, build));

        /// <summary>Starts play: resets static state as entering play mode does, then loads the first scene.</summary>
        public static void Start(string firstScene)
        {
            // Only these two load types run here, BeforeSceneLoad just before the first scene
            // loads. Unity also runs methods marked AfterAssembliesLoaded, BeforeSplashScreen and
            // AfterSceneLoad, but those never run in this stub.
            RunInitializeOnLoad(RuntimeInitializeLoadType.SubsystemRegistration);
            RunInitializeOnLoad(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.LoadScene(firstScene);
            Frame();
        }

        /// <summary>Drops every object, scene, coroutine and cache, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (Object o in AllObjects.ToList())
            {
                o.Destroyed = true;
            }

            AllObjects.Clear();
            Coroutines.Clear();
            PendingDestroys.Clear();
            SceneData.ResetAll();
            Resources.Cache.Clear();
            PlayerPrefs.Values = null;
            Input.Clear();
            Time.ResetTime();
            UI.LayoutRebuilder.Pending.Clear();
            Shader.GlobalFloats.Clear();
            QualitySettings.Level = 0;
            AudioListener.volume = 1f;
            Application.targetFrameRate = -1;
            Application.backgroundLoadingPriority = ThreadPriority.Normal;
            QuitRequested = false;
            Hovered = null;
            ResetHooks?.Invoke();
        }

        /// <summary>Other stand-ins clear their static state here.</summary>
        public static event Action ResetHooks;

        private static void RunInitializeOnLoad(RuntimeInitializeLoadType type)
        {
            string stubs = typeof(Engine).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && (a.GetName().Name == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs))))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (MethodInfo m in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                {
                    var attribute = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && attribute.loadType == type)
                    {
                        m.Invoke(null, null);
                    }
                }
            }
        }

        /// <summary>One frame: scene operations, Start, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame()
        {
            Time.Advance();
            SceneData.ProcessOperations();

            foreach (MonoBehaviour mb in LiveBehaviours().Where(b => !b.Started))
            {
                if (mb.EnabledState && !mb.Started)
                {
                    mb.Started = true;
                    SendMessage(mb, "Start");
                }
            }

            // The Start pass above, Update and LateUpdate all follow the order in which objects
            // were created. Unity orders them by DefaultExecutionOrder, which this stub uses only
            // in ActivateAll for Awake and OnEnable.
            Broadcast("Update");
            foreach (Coroutine c in Coroutines.ToList().Where(c => !c.AtEndOfFrame && (c.Waiting == null || c.Waiting())))
            {
                ResumeIfAlive(c);
            }

            Broadcast("LateUpdate");
            foreach (Coroutine c in Coroutines.ToList().Where(c => c.AtEndOfFrame))
            {
                ResumeIfAlive(c);
            }

            UI.LayoutRebuilder.RebuildPending();
            foreach (var pending in PendingDestroys.Where(p => p.time <= Time.time).ToList())
            {
                PendingDestroys.Remove(pending);
                Object.DestroyImmediate(pending.obj);
            }

            Input.EndFrame();
            if (QuitRequested)
            {
                Broadcast("OnApplicationQuit");
            }
        }

        /// <summary>A keyboard key is down during the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.KeysDown.Add(key);

        /// <summary>A named input action is down during the next frame.</summary>
        public static void PressAction(string action) => Input.ActionsDown.Add(action);

        /// <summary>The pointer is over terrain tile (x, y).</summary>
        public static void Point(int x, int y) => Input.mousePosition = new Vector3(x, y, 0);

        /// <summary>A pointer click on the active object named <paramref name="name"/>; false if there is none.</summary>
        public static bool Click(string name)
        {
            // The target is picked by name, not by a raycast, and only handlers on that object
            // itself run. Unity's input module also passes the click up to the nearest parent that
            // has a click handler.
            GameObject target = GameObject.Find(name);
            if (!target)
            {
                return false;
            }

            var data = new PointerEventData(EventSystem.current);
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            {
                Guarded(() => handler.OnPointerClick(data));
            }

            return true;
        }

        /// <summary>The pointer leaves the object it was over and enters the active object <paramref name="name"/>; false if there is none.</summary>
        public static bool Hover(string name)
        {
            GameObject target = GameObject.Find(name);
            if (!target)
            {
                return false;
            }

            var data = new PointerEventData(EventSystem.current);
            if (Hovered)
            {
                foreach (IPointerExitHandler handler in Hovered.GetComponents<IPointerExitHandler>())
                {
                    Guarded(() => handler.OnPointerExit(data));
                }
            }

            Hovered = target;
            foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>())
            {
                Guarded(() => handler.OnPointerEnter(data));
            }

            return true;
        }

        /// <summary>Turns a built object into a prefab asset: out of every scene, never awoken.</summary>
        public static T Prefab<T>(T component) where T : Component
        {
            component.gameObject.transform.SetParentNoNotify(null);
            component.gameObject.MoveToScene(null);
            return component;
        }

        /// <summary>Runs an engine callback; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static void Guarded(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
            }
        }

        private static void ResumeIfAlive(Coroutine c)
        {
            if (c.Done)
            {
                return;
            }

            if (c.Owner == null || !c.Owner.gameObject.activeInHierarchy)
            {
                c.Stop();
                return;
            }

            c.Step();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            Coroutines.Add(c);
            c.Step();
            return c;
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours() =>
            AllObjects.OfType<MonoBehaviour>().Where(b => b.EnabledState && b.gameObject.activeInHierarchy).ToList();

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.EnabledState && !mb.Destroyed)
                {
                    SendMessage(mb, message);
                }
            }
        }

        internal static void ActivateAll(IEnumerable<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour mb in behaviours.OrderBy(ExecutionOrder).ToList())
            {
                if (!mb.Destroyed && mb.gameObject.activeInHierarchy)
                {
                    Activate(mb);
                }
            }
        }

        private static int ExecutionOrder(MonoBehaviour mb) => mb.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        /// <summary>Awake once, then OnEnable when the behaviour is enabled.</summary>
        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.Awoken)
            {
                mb.Awoken = true;
                SendMessage(mb, "Awake");
            }

            if (mb.enabled && !mb.EnabledState && !mb.Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.EnabledState = true;
                SendMessage(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.EnabledState)
            {
                mb.EnabledState = false;
                SendMessage(mb, "OnDisable");
            }

            if (stopCoroutines)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void ActivationChanged(List<GameObject> subtree, Dictionary<GameObject, bool> before)
        {
            foreach (GameObject g in subtree)
            {
                bool now = g.activeInHierarchy;
                if (before[g] == now || g.Scene == null || g.Scene.Building)
                {
                    continue;
                }

                foreach (MonoBehaviour mb in g.Components.OfType<MonoBehaviour>().ToList())
                {
                    if (now)
                    {
                        Activate(mb);
                    }
                    else
                    {
                        Deactivate(mb, true);
                    }
                }
            }
        }

        /// <summary>Calls a message method (Awake, Update, ...) of any visibility, most derived first.</summary>
        internal static void SendMessage(Object target, string message)
        {
            Type type = target.GetType();
            if (!Messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }

                Messages[(type, message)] = method;
            }

            if (method == null)
            {
                return;
            }

            try
            {
                object result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    // Any message method that returns IEnumerator becomes a coroutine here, Update
                    // included. Unity rejects an Update coroutine with an error.
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
