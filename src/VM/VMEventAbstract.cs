using System;
using System.Collections.Generic;
using UnityEngine;

namespace VM
{
    /// <summary>
    /// An event asset. Every live instance of TSelf is registered, so CleanupAll can drop the
    /// listeners of destroyed objects before unused assets are unloaded.
    /// </summary>
    public abstract class VMEventAbstract<TSelf> : ScriptableObject where TSelf : VMEventAbstract<TSelf>
    {
        private static readonly HashSet<TSelf> Instances = new HashSet<TSelf>(ReferenceEqualityComparer.Instance);

        protected VMEventAbstract()
        {
            Instances.Add((TSelf)this);
        }

        /// <summary>
        /// Removes listeners whose target is a destroyed Unity object, and forgets destroyed events.
        /// </summary>
        public static void CleanupAll()
        {
            Instances.RemoveWhere(instance => instance == null);

            foreach (TSelf instance in Instances)
            {
                instance.RemoveDestroyedListeners();
            }
        }

        protected abstract void RemoveDestroyedListeners();

        protected static TDelegate WithoutDestroyedTargets<TDelegate>(TDelegate handler) where TDelegate : Delegate
        {
            if (handler == null)
            {
                return null;
            }

            Delegate kept = null;
            foreach (Delegate listener in handler.GetInvocationList())
            {
                if (!(listener.Target is UnityEngine.Object target && target == null))
                {
                    kept = Delegate.Combine(kept, listener);
                }
            }

            return (TDelegate)kept;
        }
    }
}
