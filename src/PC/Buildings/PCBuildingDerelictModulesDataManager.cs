/*
 * Declares the derelict modules data manager, creatable as an asset and implementing
 * IModableManager, together with its empty state type.
 */
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Buildings
{
    [CreateAssetMenu(menuName = "PC/PCBuildingDerelictModulesDataManager", fileName = "PCBuildingDerelictModulesDataManager")]
    public class PCBuildingDerelictModulesDataManager : PCManagerWithState<PCBuildingDerelictModulesDataManagerState>, IModableManager
    {
    }

    public class PCBuildingDerelictModulesDataManagerState : VMSerializableScriptableObject
    {
    }
}
