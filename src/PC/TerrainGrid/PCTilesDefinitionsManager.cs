/*
 * Declares a moddable manager asset that can be made from the asset menu, and its state type;
 * neither adds members to its base.
 */
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.TerrainGrid
{
    [CreateAssetMenu(menuName = "PC/PCTilesDefinitionsManager", fileName = "PCTilesDefinitionsManager")]
    public class PCTilesDefinitionsManager : PCManagerWithState<PCTilesDefinitionsManagerState>, IModableManager
    {
    }

    public class PCTilesDefinitionsManagerState : VMSerializableScriptableObject
    {
    }
}
