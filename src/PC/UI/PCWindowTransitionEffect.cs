using UnityEngine;

namespace PC.UI
{
    /// <summary>
    /// The full-screen transition between windows and of chapter texts; saving waits while it animates.
    /// </summary>
    public class PCWindowTransitionEffect : MonoBehaviour
    {
        public static PCWindowTransitionEffect Instance { get; private set; }

        public bool IsDuringAnimation { get; private set; }
        public bool IsChapterTextDOAnimInProcess { get; private set; }

        private void Awake() => Instance = this;
    }

    /// <summary>
    /// A window that covers the map; a quick save under it takes the map picture through the map camera.
    /// </summary>
    public class PCUIBlockingOverlay : MonoBehaviour
    {
        public static bool IsSomeActive() => FindObjectsOfType<PCUIBlockingOverlay>().Length > 0;
    }
}
