using System.Collections.Generic;
using UnityEngine;

namespace VM
{
    /// <summary>
    /// A ScriptableObject in an owner tree: each object knows its Parent and the parent keeps its
    /// Children. The tree is runtime bookkeeping and is not serialized.
    /// </summary>
    public class VMScriptableObject : ScriptableObject
    {
        private VMScriptableObject _Parent;
        private HashSet<VMScriptableObject> _Children;

        public VMScriptableObject Parent => _Parent;

        /// <summary>
        /// Null until the first child is added; may hold destroyed children until they are pruned.
        /// </summary>
        public HashSet<VMScriptableObject> Children => _Children;

        /// <summary>
        /// Leaves the old parent's Children and joins the new parent's; null only detaches.
        /// </summary>
        public void SetParent(VMScriptableObject parent)
        {
            if (!ReferenceEquals(_Parent, null))
            {
                _Parent._Children?.Remove(this);
            }

            _Parent = parent ? parent : null;

            if (_Parent)
            {
                _Parent._Children ??= new HashSet<VMScriptableObject>(ReferenceEqualityComparer.Instance);
                _Parent._Children.Add(this);
            }
        }

        /// <summary>
        /// Sent by the engine when the object is destroyed: it leaves its parent's Children.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (!ReferenceEquals(_Parent, null))
            {
                _Parent._Children?.Remove(this);
                _Parent = null;
            }
        }
    }
}
