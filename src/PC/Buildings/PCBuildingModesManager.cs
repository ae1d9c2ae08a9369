/*
 * Declares the building modes manager, an IModableManager asset, and its state type; neither has
 * members.
 */
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Buildings
{
    [CreateAssetMenu(menuName = "PC/PCBuildingModesManager", fileName = "PCBuildingModesManager")]
    public class PCBuildingModesManager : PCManagerWithState<PCBuildingModesManagerState>, IModableManager
    {
    }

    public class PCBuildingModesManagerState : VMSerializableScriptableObject
    {
    }
}
