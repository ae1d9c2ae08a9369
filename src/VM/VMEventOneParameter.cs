/*
 * A one-argument event asset whose listeners the shared cleanup can prune.
 */
using System;

namespace VM
{
    /// <summary>
    /// An event asset with one argument.
    /// </summary>
    public class VMEventOneParameter<T> : VMEventAbstract<VMEventOneParameter<T>>
    {
        public event Action<T> Event;

        public void Invoke(T value)
        {
            Event?.Invoke(value);
        }

        protected override void RemoveDestroyedListeners()
        {
            // Replaces the whole list; it becomes null when no listener survives.
            Event = WithoutDestroyedTargets(Event);
        }
    }
}
