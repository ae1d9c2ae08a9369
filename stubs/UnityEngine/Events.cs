// Stand-in for the Unity engine (not rebuilt): UnityEvent with persistent (scene-wired) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2,
    }

    /// <summary>A listener saved with the scene: a target object, its method, and an optional fixed argument.</summary>
    internal sealed class PersistentCall
    {
        internal Object Target;
        internal MethodInfo Method;
        internal object[] Arguments;
        internal UnityEventCallState State = UnityEventCallState.RuntimeOnly;
    }

    public abstract class UnityEventBase
    {
        internal List<PersistentCall> Persistent = new List<PersistentCall>();
        private protected readonly List<Delegate> Runtime = new List<Delegate>();

        public int GetPersistentEventCount() => Persistent.Count;
        public void SetPersistentListenerState(int index, UnityEventCallState state) => Persistent[index].State = state;
        public void RemoveAllListeners() => Runtime.Clear();

        private protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in Persistent.ToList())
            {
                if (call.State != UnityEventCallState.Off && call.Target)
                {
                    call.Method.Invoke(call.Target, call.Arguments ?? args.Take(call.Method.GetParameters().Length).ToArray());
                }
            }

            foreach (Delegate listener in Runtime.ToList())
            {
                listener.DynamicInvoke(args);
            }
        }

        internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.Persistent = Persistent.Select(c => new PersistentCall
            {
                Target = c.Target != null && map.TryGetValue(c.Target, out Object mapped) ? mapped : c.Target,
                Method = c.Method,
                Arguments = c.Arguments,
                State = c.State,
            }).ToList();
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Runtime.Add(call);
        public void RemoveListener(UnityAction call) => Runtime.Remove(call);
        public void Invoke() => InvokeAll(new object[0]);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Runtime.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Runtime.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }
}

namespace UnityEditor.Events
{
    /// <summary>Wires persistent listeners as the editor does when a scene is authored.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call, null);

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => Add(unityEvent, call, null);

        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) => Add(unityEvent, call, new object[0]);

        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) => Add(unityEvent, call, new object[] { argument });

        private static void Add(UnityEventBase unityEvent, Delegate call, object[] arguments)
        {
            if (call.Target is not Object target)
            {
                throw new ArgumentException("A persistent listener needs a method of a Unity object.");
            }

            unityEvent.Persistent.Add(new PersistentCall { Target = target, Method = call.Method, Arguments = arguments });
        }
    }
}
