using System;
using PC.Mods;
using PC.TerrainGrid;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Logistics
{
    /// <summary>
    /// Logistics of the map; the gameplay bounds are the tiles in play, the whole grid at a new game.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Logistics/LogisticManager", fileName = "PCLogisticManager")]
    public class PCLogisticManager : PCManagerWithState<PCLogisticManagerState>, IModableManager
    {
        [Inject] private PCTerrainGridManager TerrainGridManager;

        public override void Initialize()
        {
            int tiles = TerrainGridManager.TerrainSize / TerrainGridManager.UnitsPerTile;
            (State.MinX, State.MinY, State.MaxX, State.MaxY) = (0, 0, tiles - 1, tiles - 1);
        }

        /// <summary>
        /// Min x, min y, max x, max y; its text is "(a, b, c, d)".
        /// </summary>
        public Tuple<int, int, int, int> GetCurrentGameplayBounds() => Tuple.Create(State.MinX, State.MinY, State.MaxX, State.MaxY);
    }

    public class PCLogisticManagerState : VMSerializableScriptableObject
    {
        public int MinX;
        public int MinY;
        public int MaxX;
        public int MaxY;
    }
}
