using UnityEngine;

namespace VM
{
    /// <summary>
    /// The persistent behaviour that runs the save and load coroutines; it lives on a
    /// DontDestroyOnLoad object so scene changes don't stop them.
    /// </summary>
    public class VMSerializationController : MonoBehaviour
    {
    }
}
