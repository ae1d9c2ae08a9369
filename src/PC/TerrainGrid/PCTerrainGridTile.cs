using PC.Buildings;
using UnityEngine;

namespace PC.TerrainGrid
{
    /// <summary>
    /// A tile of the terrain grid at its global index: what lies on it and its fog of war.
    /// </summary>
    public class PCTerrainGridTile
    {
        public PCTerrainGridTile(int x, int y, PCTerrainGridFogOfWarController fogOfWar)
        {
            (GlobalIndex_X, GlobalIndex_Y) = (x, y);
            Content = new TileContentData(x, y);
            VisibilityController = new PCTileVisibilityController(fogOfWar, new Vector2Int(x, y));
        }

        public int GlobalIndex_X { get; }
        public int GlobalIndex_Y { get; }
        public TileContentData Content { get; }
        public PCTileVisibilityController VisibilityController { get; }

        /// <summary>
        /// What lies on a tile, among the deposits and buildings made.
        /// </summary>
        public class TileContentData
        {
            private readonly int X;
            private readonly int Y;

            public TileContentData(int x, int y) => (X, Y) = (x, y);

            /// <summary>
            /// The resource pile on the tile, what its structure holds; or null.
            /// </summary>
            public PCResourceDepositInstance TileResource => GetStructure()?.GetResourceDepositInstance();

            /// <summary>
            /// The deposit on the tile, or null.
            /// </summary>
            public PCResourceDepositInstance GetResource() => PCResourceDepositInstance.Instances.Find(d => d.LogisticPoint?.Is(X, Y) == true);

            /// <summary>
            /// The structure on the tile, or null.
            /// </summary>
            public PCStructure GetStructure()
            {
                PCBuildingInstance building = PCBuildingInstance.Instances.Find(b => b.LogisticPoint.Is(X, Y));
                return building ? new PCStructure(building) : null;
            }
        }
    }

    /// <summary>
    /// The fog of war over a tile.
    /// </summary>
    public class PCTileVisibilityController
    {
        private readonly PCTerrainGridFogOfWarController FogOfWar;
        private readonly Vector2Int Tile;

        public PCTileVisibilityController(PCTerrainGridFogOfWarController fogOfWar, Vector2Int tile) => (FogOfWar, Tile) = (fogOfWar, tile);

        public void QuickReveal() => FogOfWar.RevealedTiles.Add(Tile);
    }
}
