using UnityEngine;

namespace PC.UI
{
    /// <summary>
    /// Base of the UI windows.
    /// </summary>
    public class PCUIView : MonoBehaviour
    {
        public virtual void Hide() => gameObject.SetActive(false);
    }
}
