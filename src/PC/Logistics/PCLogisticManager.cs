using System;
using System.Collections.Generic;
using System.Linq;
using PC.Mods;
using PC.TerrainGrid;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Logistics
{
    /// <summary>
    /// Logistics of the map: the roads of the data; the gameplay bounds are the tiles in play, the
    /// whole grid at a new game.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Logistics/LogisticManager", fileName = "PCLogisticManager")]
    public class PCLogisticManager : PCManagerWithState<PCLogisticManagerState>, IModableManager
    {
        [Inject] private PCTerrainGridManager TerrainGridManager;

        [SerializeField] private List<PCRoadAsset> Roads = new List<PCRoadAsset>();

        public override void Initialize()
        {
            int tiles = TerrainGridManager.TerrainSize / TerrainGridManager.UnitsPerTile;
            (State.MinX, State.MinY, State.MaxX, State.MaxY) = (0, 0, tiles - 1, tiles - 1);
            foreach (PCRoadAsset asset in Roads)
            {
                PCRoad road = GenericFactory.Create<PCRoad>(State);
                (road.Asset, road.PerkUnlocked) = (asset, !asset.Data.PerkLock);
                State.Roads.Add(road);
            }
        }

        public Dictionary<string, PCRoad> GetAllRoads() => State.Roads.ToDictionary(r => r.Asset.Data.ID);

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
        public List<PCRoad> Roads = new List<PCRoad>();
    }

    /// <summary>
    /// A kind of road in a game, and whether its perk is unlocked.
    /// </summary>
    public class PCRoad : VMSerializableScriptableObject
    {
        public PCRoadAsset Asset;
        public bool PerkUnlocked;

        public void UnlockPerkState() => PerkUnlocked = true;
    }

    [CreateAssetMenu(menuName = "PC/Logistics/Road", fileName = "PCRoadAsset")]
    public class PCRoadAsset : ScriptableObject
    {
        public PCRoadData Data;
    }

    [Serializable]
    public class PCRoadData
    {
        public string ID;
        public bool PerkLock;
        public bool Constructable = true;
    }

    /// <summary>
    /// Where logistics reach an object of the map: its tile.
    /// </summary>
    [Serializable]
    public class PCLogisticPoint
    {
        public int X;
        public int Y;

        /// <summary>
        /// Null off the grid.
        /// </summary>
        public PCTerrainGridTile Tile => PCTerrainGridController.Instance.GetTile(X, Y);

        public bool Is(int x, int y) => X == x && Y == y;
    }
}
