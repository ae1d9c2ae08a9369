/*
 * Declares a data manager asset and its empty state type; unlike the other managers here, it does
 * not implement IModableManager.
 */
using UnityEngine;
using VM;

namespace PC.Buildings
{
    [CreateAssetMenu(menuName = "PC/PCStructureStatesDataManager", fileName = "PCStructureStatesDataManager")]
    public class PCStructureStatesDataManager : PCManagerWithState<PCStructureStatesDataManagerState>
    {
    }

    public class PCStructureStatesDataManagerState : VMSerializableScriptableObject
    {
    }
}
