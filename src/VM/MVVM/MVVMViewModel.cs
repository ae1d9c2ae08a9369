using System;
using UnityEngine;

namespace VM.MVVM
{
    /// <summary>
    /// A view model: bound views read its [MVVMBiding] properties when enabled and on each change event.
    /// </summary>
    public abstract class MVVMViewModel : MonoBehaviour
    {
        public event Action EventModelViewChanged;

        /// <summary>
        /// Tells the bound views to read again; only while there is a model to read from.
        /// </summary>
        public void InvokeEventModelViewChanged()
        {
            if (IsModelNotNull())
            {
                EventModelViewChanged?.Invoke();
            }
        }

        internal bool HasModel => IsModelNotNull();

        protected abstract bool IsModelNotNull();
    }
}
