using System.Collections.Generic;
using UnityEngine;

namespace VM
{
    /// <summary>
    /// A resource loaded on demand and kept while at least one owner holds it.
    /// </summary>
    [CreateAssetMenu(menuName = "VM/ResourceObject", fileName = "VMResourceObject")]
    public class VMResourceObject : ScriptableObject
    {
        [SerializeField] private string ResourcePath;

        private readonly HashSet<object> Owners = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private Object LoadedObject;

        /// <summary>
        /// Loads synchronously, so GetLoadedObject can be read right after.
        /// </summary>
        public void LoadItem<T>(object owner) where T : Object
        {
            if (!LoadedObject)
            {
                LoadedObject = Resources.Load<T>(ResourcePath);
            }

            if (!LoadedObject)
            {
                Debug.LogWarning("VMResourceObject: missing resource [" + ResourcePath + "]");
                return;
            }

            Owners.Add(owner);
        }

        public T GetLoadedObject<T>() where T : Object
        {
            return LoadedObject as T;
        }

        /// <summary>
        /// An owner that holds nothing is ignored; the last owner out drops the resource.
        /// </summary>
        public void ReleaseItem(object owner)
        {
            if (Owners.Remove(owner) && Owners.Count == 0)
            {
                LoadedObject = null;
            }
        }
    }
}
