/*
 * Declares a manager and its state type, both with no members beyond their base classes.
 */
using UnityEngine;
using VM;

namespace PC.ContentUnit
{
    [CreateAssetMenu(menuName = "PC/PCContentUnitManager", fileName = "PCContentUnitManager")]
    public class PCContentUnitManager : PCManagerWithState<PCContentUnitManagerState>
    {
    }

    public class PCContentUnitManagerState : VMSerializableScriptableObject
    {
    }
}
