using UnityEngine;
using VM;

namespace PC.ContentLock
{
    [CreateAssetMenu(menuName = "PC/PCContentLockManager", fileName = "PCContentLockManager")]
    public class PCContentLockManager : PCManagerWithState<PCContentLockManagerState>
    {
    }

    public class PCContentLockManagerState : VMSerializableScriptableObject
    {
    }
}
