// Stand-in for the Unity engine (not rebuilt): GameObject, components, transforms and the MonoBehaviour lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal SceneData Scene;
        private bool ActiveSelf = true;

        /// <summary>
        /// Any string is accepted here. Unity throws when a tag that is not defined in its tag
        /// manager is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => ActiveSelf;
        public bool activeInHierarchy => ActiveSelf && IsInScene && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public UnityEngine.SceneManagement.Scene scene => new UnityEngine.SceneManagement.Scene(Scene);
        internal bool IsInScene => Scene != null && Scene.Loaded;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool deferLifecycle)
        {
            this.name = name;
            Scene = deferLifecycle ? null : SceneData.ForNewObjects;
            // Every transform is a RectTransform here, so UI and world objects share one kind.
            transform = (Transform)AddComponentNoLifecycle(typeof(RectTransform));
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = AddComponentNoLifecycle(type);
            if (activeInHierarchy && !Scene.Building && c is MonoBehaviour mb)
            {
                Engine.Activate(mb);
            }

            return c;
        }

        internal Component AddComponentNoLifecycle(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Owner = this;
            Components.Add(c);
            return c;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }

            found.AddRange(go.Components.OfType<T>());
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (ActiveSelf == value)
            {
                return;
            }

            List<GameObject> subtree = Subtree().ToList();
            var before = subtree.ToDictionary(g => g, g => g.activeInHierarchy);
            ActiveSelf = value;
            Engine.ActivationChanged(subtree, before);
        }

        internal void SetActiveSelf(bool value) => ActiveSelf = value;

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in transform.Children.ToList())
            {
                foreach (GameObject g in child.gameObject.Subtree())
                {
                    yield return g;
                }
            }
        }

        internal void MoveToScene(SceneData target)
        {
            foreach (GameObject g in Subtree())
            {
                g.Scene = target;
            }
        }

        /// <summary>Runs Awake and OnEnable on a freshly built hierarchy once it is placed.</summary>
        internal void ActivateNew()
        {
            if (Scene == null)
            {
                MoveToScene(transform.parent ? transform.parent.gameObject.Scene : SceneData.ForNewObjects);
            }

            if (!Scene.Building)
            {
                Engine.ActivateAll(Subtree().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<MonoBehaviour>());
            }
        }

        internal override void DestroyNow()
        {
            if (Destroyed)
            {
                return;
            }

            transform.SetParentNoNotify(null);
            foreach (GameObject g in Subtree().Reverse().ToList())
            {
                foreach (Component c in g.Components.ToList())
                {
                    c.DestroyNow();
                }

                g.Destroyed = true;
                Engine.AllObjects.Remove(g);
            }
        }

        /// <summary>A name with '/' is a path: each part names the parent of the next.</summary>
        public static GameObject Find(string name) => Engine.AllObjects.OfType<GameObject>().FirstOrDefault(g => g.activeInHierarchy && IsAt(g.transform, name.Split('/')));

        /// <summary>
        /// A leading '/' leaves an empty first part that no parent matches, so "/Root" finds
        /// nothing here. Unity reads "/Root" as a GameObject named Root that has no parent.
        /// </summary>
        private static bool IsAt(Transform t, string[] path) => t && t.name == path[^1] && (path.Length == 1 || IsAt(t.parent, path[..^1]));

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllObjects.OfType<GameObject>().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        internal GameObject Owner;

        public GameObject gameObject => Owner;
        public Transform transform => Owner.transform;
        public string tag { get => Owner.tag; set => Owner.tag = value; }
        public new string name { get => Owner.name; set => Owner.name = value; }

        public T GetComponent<T>() => Owner.GetComponent<T>();
        public T[] GetComponents<T>() => Owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => Owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Owner.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string tag) => Owner.CompareTag(tag);

        internal override void DestroyNow()
        {
            if (Destroyed)
            {
                return;
            }

            if (this is MonoBehaviour mb)
            {
                Engine.Deactivate(mb, true);
                if (mb.Awoken)
                {
                    Engine.SendMessage(mb, "OnDestroy");
                }
            }

            Owner.Components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform Parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Transform root => Parent ? Parent.root : this;
        public Transform parent => Parent;

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

        /// <summary>
        /// Nothing here holds a position, so worldPositionStays has no effect. Unity keeps the
        /// world position when it is true.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            List<GameObject> subtree = gameObject.Subtree().ToList();
            var before = subtree.ToDictionary(g => g, g => g.activeInHierarchy);
            SetParentNoNotify(newParent);
            if (newParent && newParent.gameObject.Scene != null)
            {
                gameObject.MoveToScene(newParent.gameObject.Scene);
            }

            Engine.ActivationChanged(subtree, before);
        }

        internal void SetParentNoNotify(Transform newParent)
        {
            Parent?.Children.Remove(this);
            Parent = newParent;
            Parent?.Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        private bool Enabled = true;

        public bool enabled
        {
            get => Enabled;
            set
            {
                if (Enabled == value)
                {
                    return;
                }

                Enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.Activate(mb);
                    }
                    else
                    {
                        Engine.Deactivate(mb, false);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool EnabledState;
        internal bool Started;

        /// <summary>
        /// The coroutine starts and runs its first step even when the GameObject is inactive. Unity
        /// logs an error and does not start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopCoroutine(IEnumerator routine) => Engine.Coroutines.Where(c => c.Routine == routine).ToList().ForEach(c => c.Stop());

        public void StopAllCoroutines() => Engine.Coroutines.Where(c => c.Owner == this).ToList().ForEach(c => c.Stop());
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of iterators, resumed by the frame loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal Func<bool> Waiting;
        internal bool AtEndOfFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            Engine.Coroutines.Remove(this);
        }

        /// <summary>Runs the coroutine until its next yield.</summary>
        internal void Step()
        {
            Waiting = null;
            AtEndOfFrame = false;
            while (!Done)
            {
                IEnumerator top = Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }

                if (!moved)
                {
                    Stack.Pop();
                    Done = Stack.Count == 0;
                    continue;
                }

                switch (top.Current)
                {
                    case IEnumerator nested:
                        Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        Waiting = () => other.Done;
                        break;
                    case AsyncOperation operation:
                        Waiting = () => operation.isDone;
                        break;
                    case WaitForEndOfFrame _:
                        AtEndOfFrame = true;
                        break;
                }

                return;
            }

            Engine.Coroutines.Remove(this);
        }
    }
}
