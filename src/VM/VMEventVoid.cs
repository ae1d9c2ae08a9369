/*
 * An argument-less event asset, made from the asset menu, whose listeners are pruned by the base
 * class's CleanupAll.
 */
using System;
using UnityEngine;

namespace VM
{
    /// <summary>
    /// An event asset without arguments.
    /// </summary>
    [CreateAssetMenu(menuName = "VM/Events/Void", fileName = "VMEventVoid")]
    public class VMEventVoid : VMEventAbstract<VMEventVoid>
    {
        public event Action Event;

        public void Invoke()
        {
            Event?.Invoke();
        }

        protected override void RemoveDestroyedListeners()
        {
            // Becomes null when every listener's target was destroyed.
            Event = WithoutDestroyedTargets(Event);
        }
    }
}
