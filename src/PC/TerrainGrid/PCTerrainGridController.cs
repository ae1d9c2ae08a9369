using System;
using System.Collections.Generic;
using PC.Logistics;
using UnityEngine;
using Zenject;

namespace PC.TerrainGrid
{
    /// <summary>
    /// The tile grid of a terrain scene: it registers the scene as the game's terrain and holds the
    /// region availability and the fog of war.
    /// </summary>
    public class PCTerrainGridController : MonoBehaviour
    {
        public static PCTerrainGridController Instance { get; private set; }

        /// <summary>
        /// The tile under each pointer position already raycast.
        /// </summary>
        public static Dictionary<Vector3, Vector2Int> InputRaycastResultCache;

        [Inject] private PCGameManager GameManager;
        [Inject] private PCTerrainGridManager TerrainGridManager;
        [Inject] private PCLogisticManager LogisticManager;

        /// <summary>
        /// Tiles from the centre to the edge of the starting region.
        /// </summary>
        public int StartingRegionRadius = 8;
        public PCTerrainGridPrecalculatedMapData PrecalculatedMapData;

        public PCTerrainRegionAvailabilityController TerrainRegionAvailabilityController { get; private set; }
        public PCTerrainGridFogOfWarController TerrainGridFogOfWarController { get; private set; }

        private void Awake()
        {
            Instance = this;
            GameManager.SetTerrainScene(gameObject.scene.name);
            TerrainRegionAvailabilityController = new PCTerrainRegionAvailabilityController(this);
            TerrainGridFogOfWarController = new PCTerrainGridFogOfWarController(this);
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public IEnumerable<Vector2Int> Tiles()
        {
            int size = TerrainGridManager.TerrainSize / TerrainGridManager.UnitsPerTile;
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    yield return new Vector2Int(x, y);
                }
            }
        }

        public bool IsInStartingRegion(Vector2Int tile)
        {
            int centre = TerrainGridManager.TerrainSize / TerrainGridManager.UnitsPerTile / 2;
            return Math.Abs(tile.x - centre) <= StartingRegionRadius && Math.Abs(tile.y - centre) <= StartingRegionRadius;
        }

        public bool IsInGameplayBounds(Vector2Int tile)
        {
            Tuple<int, int, int, int> bounds = LogisticManager.GetCurrentGameplayBounds();
            return tile.x >= bounds.Item1 && tile.y >= bounds.Item2 && tile.x <= bounds.Item3 && tile.y <= bounds.Item4;
        }
    }

    /// <summary>
    /// Which tiles can be used: the starting region, or every region once all are open, never a
    /// closed area outside the gameplay bounds.
    /// </summary>
    public class PCTerrainRegionAvailabilityController
    {
        private readonly PCTerrainGridController Grid;

        public PCTerrainRegionAvailabilityController(PCTerrainGridController grid) => Grid = grid;

        public HashSet<Vector2Int> AvailableTiles { get; } = new HashSet<Vector2Int>();

        public void SetRegions(bool allRegionsOpen)
        {
            AvailableTiles.Clear();
            foreach (Vector2Int tile in Grid.Tiles())
            {
                if (allRegionsOpen || Grid.IsInStartingRegion(tile))
                {
                    AvailableTiles.Add(tile);
                }
            }
        }

        public void SetClosedAreas() => AvailableTiles.RemoveWhere(tile => !Grid.IsInGameplayBounds(tile));
    }

    /// <summary>
    /// The tiles the player has seen.
    /// </summary>
    public class PCTerrainGridFogOfWarController
    {
        private readonly PCTerrainGridController Grid;

        public PCTerrainGridFogOfWarController(PCTerrainGridController grid) => Grid = grid;

        public HashSet<Vector2Int> RevealedTiles { get; } = new HashSet<Vector2Int>();

        public void RevealStartingTiles() => RevealedTiles.UnionWith(Grid.TerrainRegionAvailabilityController.AvailableTiles);
    }

    /// <summary>
    /// Map data computed for a terrain, kept while the same terrain is loaded again.
    /// </summary>
    public class PCTerrainGridPrecalculatedMapData
    {
    }
}
