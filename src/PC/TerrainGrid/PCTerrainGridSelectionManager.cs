/*
 * Declares a manager asset that can be made from the asset menu, and its state type; neither adds
 * members to its base.
 */
using UnityEngine;
using VM;

namespace PC.TerrainGrid
{
    [CreateAssetMenu(menuName = "PC/PCTerrainGridSelectionManager", fileName = "PCTerrainGridSelectionManager")]
    public class PCTerrainGridSelectionManager : PCManagerWithState<PCTerrainGridSelectionManagerState>
    {
    }

    public class PCTerrainGridSelectionManagerState : VMSerializableScriptableObject
    {
    }
}
