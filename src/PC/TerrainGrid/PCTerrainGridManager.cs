using UnityEngine;
using VM;

namespace PC.TerrainGrid
{
    /// <summary>
    /// The terrain grid's size: tiles of UnitsPerTile units over the current terrain.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/TerrainGrid/TerrainGridManager", fileName = "PCTerrainGridManager")]
    public class PCTerrainGridManager : PCManagerWithState<PCTerrainGridManagerState>
    {
        public int LegacyTerrainSize = 512;
        public int UnitsPerTile = 4;

        /// <summary>
        /// The current terrain's width in units.
        /// </summary>
        public int TerrainSize { get; set; }

        public void UpdateGridMaterialUnitsPerTile()
        {
            Shader.SetGlobalFloat("_GridUnitsPerTile", UnitsPerTile);
            Shader.SetGlobalFloat("_GridTerrainSize", TerrainSize);
        }
    }

    public class PCTerrainGridManagerState : VMSerializableScriptableObject
    {
    }
}
