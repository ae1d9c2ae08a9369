using UnityEngine;

namespace VM.UI
{
    /// <summary>
    /// A tooltip at a fixed place; its content is a component below it.
    /// </summary>
    public class VMFixedTooltip : MonoBehaviour
    {
        public T Content<T>()
        {
            return GetComponentInChildren<T>(true);
        }
    }
}
