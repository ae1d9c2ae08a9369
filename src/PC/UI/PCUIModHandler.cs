using UnityEngine;

namespace PC.UI
{
    /// <summary>
    /// The hidden, persistent object mods hook their UI on; the main menu makes one per process.
    /// </summary>
    public class PCUIModHandler : MonoBehaviour
    {
    }
}
