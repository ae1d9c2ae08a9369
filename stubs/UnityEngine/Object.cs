// Stand-in for the Unity engine (not rebuilt): Object with Unity's null rules, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    /// <summary>Base of every engine object. A destroyed object compares equal to null and is false.</summary>
    public class Object
    {
        private static int NextId;
        private readonly int InstanceId = ++NextId;
        internal bool Destroyed;

        public string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }

        protected Object()
        {
            Engine.AllObjects.Add(this);
        }

        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => InstanceId;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.Destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Destroys at the end of the frame, or once <paramref name="t"/> seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                Engine.PendingDestroys.Add((obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            Destroyed = true;
            Engine.AllObjects.Remove(this);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // For a child object, the root's whole hierarchy is moved here. Unity applies
            // DontDestroyOnLoad only to root GameObjects.
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go)
            {
                go.transform.root.gameObject.MoveToScene(SceneData.DontDestroy);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        /// <summary>Objects of loaded scenes (active ones only unless asked) and loaded ScriptableObjects.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return Engine.AllObjects.OfType<T>().Where(o => o switch
            {
                Component c => c.gameObject.IsInScene && (includeInactive || c.gameObject.activeInHierarchy && (c is not Behaviour b || b.enabled)),
                GameObject g => g.IsInScene && (includeInactive || g.activeInHierarchy),
                _ => true,
            }).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // A ScriptableObject original fails this cast with InvalidCastException, whereas
            // Unity's Instantiate copies ScriptableObjects.
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone.Hierarchy(source, map);
            clone.name = source.name + "(Clone)";
            Clone.Fields(map);
            clone.transform.SetParent(parent, false);
            clone.ActivateNew();
            return (T)map[original];
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.SendMessage(so, "Awake");
            Engine.SendMessage(so, "OnEnable");
            return so;
        }

        internal override void DestroyNow()
        {
            Engine.SendMessage(this, "OnDisable");
            Engine.SendMessage(this, "OnDestroy");
            base.DestroyNow();
        }
    }

    /// <summary>Copies a GameObject hierarchy as Unity's Instantiate does: serialized fields are copied,
    /// references inside the hierarchy point at the copies, runtime listeners are not copied.</summary>
    internal static class Clone
    {
        internal static GameObject Hierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, deferLifecycle: true) { tag = source.tag };
            copy.SetActiveSelf(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.Components.Where(c => c is not Transform))
            {
                map[c] = copy.AddComponentNoLifecycle(c.GetType());
            }

            foreach (Transform child in source.transform)
            {
                Hierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        internal static void Fields(Dictionary<Object, Object> map)
        {
            foreach (var pair in map.Where(p => p.Key is Component && p.Key is not Transform))
            {
                foreach (FieldInfo f in SerializedFields(pair.Key.GetType()))
                {
                    f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map));
                }
            }
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly fields pass this test and are copied to the clone here, though
                    // Unity does not serialize readonly fields.
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEventBase e:
                    return e.CopyPersistent(map);
                case System.Collections.IList list when value.GetType().IsArray:
                {
                    var array = (Array)((Array)list).Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(Copy(array.GetValue(i), map), i);
                    return array;
                }
                case System.Collections.IList list when value.GetType().IsGenericType:
                {
                    var copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(Copy(item, map));
                    return copy;
                }
                default:
                    // Instances of plain serializable classes are shared by original and clone
                    // here, whereas Unity gives the clone its own deep copy.
                    return value;
            }
        }
    }
}
