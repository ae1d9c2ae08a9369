using System;
using System.Collections.Generic;
using System.Linq;
using PC.Buildings;
using PC.Mods;
using PC.TerrainGrid;
using UnityEngine;
using VM;
using Zenject;

namespace PC
{
	/// <summary>
	/// The kinds of building and the buildings on the map: at a new game the map's data places its
	/// buildings; on the game's ticks constructions advance and functions run.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/PCBuildingManager", fileName = "PCBuildingManager")]
	public class PCBuildingManager : PCManagerWithState<PCBuildingManagerState>, IModableManager
	{
		[Inject] private PCTimeManager TimeManager;

		[SerializeField] private List<PCBuildingAsset> Buildings = new List<PCBuildingAsset>();
		[SerializeField] private SerializableDictionary<string, List<PCBuildingSpawner>> BuildingsByMap = new SerializableDictionary<string, List<PCBuildingSpawner>>();

		public override void Initialize()
		{
			foreach (PCBuildingAsset asset in Buildings)
			{
				PCBuilding building = GenericFactory.Create<PCBuilding>(State);
				(building.Asset, building.PerkUnlocked) = (asset, !asset.Data.PerkLock);
				State.Buildings.Add(building);
			}

			foreach ((string map, int x) in PCTerrainGridController.Instance.GetMapParts())
			{
				foreach (PCBuildingSpawner spawner in BuildingsByMap.Get(map) ?? new List<PCBuildingSpawner>())
				{
					PCBuildingInstance instance = GenericFactory.Create<PCBuildingInstance>(State);
					instance.Place(GetBuilding(spawner.Building), spawner.X + x, spawner.Y, spawner.UnderConstruction);
					State.CreatedStructures.BuildingInstances.Add(instance);
				}
			}

			RebindEvents();
		}

		public override void OnGameLoaded() => RebindEvents();

		public Dictionary<string, PCBuilding> GetAllBuildings() => State.Buildings.ToDictionary(b => b.GetAssetID());

		/// <summary>
		/// Null for no asset.
		/// </summary>
		public PCBuilding GetBuilding(PCBuildingAsset asset) => State.Buildings.Find(b => b.Asset == asset);

		private void RebindEvents()
		{
			TimeManager.EventTick -= OnTick;
			TimeManager.EventTick += OnTick;
		}

		private void OnTick() => State.CreatedStructures.BuildingInstances.ForEach(b => b.OnTick(State.InstantConstruction));
	}

	public class PCBuildingManagerState : VMSerializableScriptableObject
	{
		/// <summary>
		/// While on, constructions finish on the next tick.
		/// </summary>
		public bool InstantConstruction;
		public List<PCBuilding> Buildings = new List<PCBuilding>();
		public PCCreatedStructures CreatedStructures = new PCCreatedStructures();

		public void ToggleInstantConstruction() => InstantConstruction = !InstantConstruction;
	}

	[Serializable]
	public class PCCreatedStructures
	{
		public List<PCBuildingInstance> BuildingInstances = new List<PCBuildingInstance>();

		/// <summary>
		/// The storage buildings; the encampment is not one.
		/// </summary>
		public IEnumerable<PCBuildingInstance> StorageBuildingInstances => BuildingInstances.Where(b => b.Building.Asset.Data.Storage);
		public PCBuildingInstance EncampmentInstance => BuildingInstances.FirstOrDefault(b => b.Building.Asset.Data.Encampment);
	}

	/// <summary>
	/// A kind of building in a game, and whether its perk is unlocked.
	/// </summary>
	public class PCBuilding : VMSerializableScriptableObject
	{
		public PCBuildingAsset Asset;
		public bool PerkUnlocked;

		public string GetAssetID() => Asset.Data.ID;

		public void UnlockPerkState() => PerkUnlocked = true;
	}

	[Serializable]
	public class PCBuildingData
	{
		public string ID;
		public bool PerkLock;
		public bool IsActive = true;
		public bool Constructable = true;
		public bool Storage;
		public bool Encampment;
		public PCBuildingAsset Upgrade;
		public int ConstructionTicks;

		/// <summary>
		/// What a structure of this kind holds, as a pile or a ruin does.
		/// </summary>
		public PCResourceDepositAsset Deposit;

		/// <summary>
		/// A radio's ticks of search for immigrants and of their march; a building with a search
		/// handles immigration.
		/// </summary>
		public int SearchTicks;
		public int MarchTicks;
	}

	[Serializable]
	public class PCBuildingSpawner
	{
		public PCBuildingAsset Building;
		public int X;
		public int Y;
		public bool UnderConstruction;
	}
}
