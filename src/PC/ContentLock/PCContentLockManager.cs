/*
 * Keeps a list of locked content kinds in the manager's state, filled from the serialized starting
 * locks when a game is initialized, and lets callers query it and remove one lock or all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using VM;

namespace PC.ContentLock
{
    /// <summary>
    /// Content a new game starts without, until the story or the console lifts its lock.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/PCContentLockManager", fileName = "PCContentLockManager")]
    public class PCContentLockManager : PCManagerWithState<PCContentLockManagerState>
    {
        [SerializeField] private List<PCContentLockManagerState.EContentLockType> StartingLocks = new List<PCContentLockManagerState.EContentLockType>();

        public override void Initialize() => State.Locks.AddRange(StartingLocks);

        public bool IsLocked(PCContentLockManagerState.EContentLockType lockType) => State.Locks.Contains(lockType);

        public void RemoveContentLock(PCContentLockManagerState.EContentLockType lockType)
        {
            // Remove reports whether the lock was present, so only an actual unlock is logged;
            // clearing all at once logs nothing.
            if (State.Locks.Remove(lockType))
            {
                Debug.Log("Content unlocked: " + lockType);
            }
        }

        public void RemoveAllContentLocks() => State.Locks.Clear();
    }

    public class PCContentLockManagerState : VMSerializableScriptableObject
    {
        public enum EContentLockType
        {
            Laws,
            PromiseQuests,
        }

        public List<EContentLockType> Locks = new List<EContentLockType>();
    }
}
