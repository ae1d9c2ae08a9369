using System;
using System.Collections.Generic;
using PC.LevelGenerator;
using PC.Logistics;
using UnityEngine;
using Zenject;

namespace PC.TerrainGrid
{
    /// <summary>
    /// The tile grid of a terrain scene: it registers the scene as the game's terrain and holds the
    /// tiles, the region availability and the fog of war.
    /// </summary>
    public class PCTerrainGridController : MonoBehaviour
    {
        public static PCTerrainGridController Instance { get; private set; }

        /// <summary>
        /// Tiles found under pointer positions; dropped when a game is disposed.
        /// </summary>
        public static Dictionary<Vector3, Vector2Int> InputRaycastResultCache;

        [Inject] private PCGameManager GameManager;
        [Inject] private PCTerrainGridManager TerrainGridManager;
        [Inject] private PCLogisticManager LogisticManager;
        [Inject] private PCLevelGeneratorManager LevelGeneratorManager;

        private readonly Dictionary<Vector2Int, PCTerrainGridTile> TilesByIndex = new Dictionary<Vector2Int, PCTerrainGridTile>();

        /// <summary>
        /// Tiles from the centre to the edge of the starting region.
        /// </summary>
        public int StartingRegionRadius = 8;
        public PCTerrainGridPrecalculatedMapData PrecalculatedMapData;

        public PCTerrainRegionAvailabilityController TerrainRegionAvailabilityController { get; private set; }
        public PCTerrainGridFogOfWarController TerrainGridFogOfWarController { get; private set; }

        public int GetGlobalTilesCountX => TerrainGridManager.TerrainSize / TerrainGridManager.UnitsPerTile;
        public int GetGlobalTilesCountY => GetGlobalTilesCountX;
        public int GetMinTileIndexX => 0;
        public int GetMinTileIndexY => 0;
        public int GetMaxTileIndexX => GetGlobalTilesCountX - 1;
        public int GetMaxTileIndexY => GetGlobalTilesCountY - 1;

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

        /// <summary>
        /// The tile at a global index; null off the grid.
        /// </summary>
        public PCTerrainGridTile GetTile(int globalX, int globalY)
        {
            var index = new Vector2Int(globalX, globalY);
            if (globalX < GetMinTileIndexX || globalY < GetMinTileIndexY || globalX > GetMaxTileIndexX || globalY > GetMaxTileIndexY)
            {
                return null;
            }

            if (!TilesByIndex.TryGetValue(index, out PCTerrainGridTile tile))
            {
                TilesByIndex[index] = tile = new PCTerrainGridTile(globalX, globalY, TerrainGridFogOfWarController);
            }

            return tile;
        }

        /// <summary>
        /// The maps whose data fill the grid, each from its first tile column: the terrain scene and, on
        /// a generated map, its sections' map squares side by side.
        /// </summary>
        public IEnumerable<(string Map, int X)> GetMapParts()
        {
            yield return (gameObject.scene.name, 0);
            List<PCLevelGeneratorLoader.SectionData> sections = LevelGeneratorManager.LevelGeneratorLoader.TerrainSections;
            for (int i = 0; i < sections.Count && gameObject.scene.name == GameManager.LevelGeneratorScene; i++)
            {
                if (sections[i].MapSquareAsset)
                {
                    yield return (sections[i].MapSquareAsset.Data.ID, i * GetGlobalTilesCountX / sections.Count);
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
