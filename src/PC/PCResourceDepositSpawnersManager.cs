using System;
using System.Collections.Generic;
using PC.Mods;
using PC.TerrainGrid;
using UnityEngine;
using VM;
using Zenject;

namespace PC
{
	/// <summary>
	/// At a new game, places the deposits of the map's data: the terrain scene's and, on a generated map,
	/// those of its sections' map squares.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/PCResourceDepositSpawnersManager", fileName = "PCResourceDepositSpawnersManager")]
	public class PCResourceDepositSpawnersManager : PCManagerWithState<PCResourceDepositSpawnersManagerState>, IModableManager
	{
		[Inject] private PCResourceDepositManager ResourceDepositManager;

		[SerializeField] private SerializableDictionary<string, List<PCResourceDepositSpawner>> SpawnersByMap = new SerializableDictionary<string, List<PCResourceDepositSpawner>>();

		public override void Initialize()
		{
			foreach ((string map, int x) in PCTerrainGridController.Instance.GetMapParts())
			{
				foreach (PCResourceDepositSpawner spawner in SpawnersByMap.Get(map) ?? new List<PCResourceDepositSpawner>())
				{
					ResourceDepositManager.PlaceDeposit(spawner.Deposit, spawner.X + x, spawner.Y);
				}
			}
		}
	}

	public class PCResourceDepositSpawnersManagerState : VMSerializableScriptableObject
	{
	}

	[Serializable]
	public class PCResourceDepositSpawner
	{
		public PCResourceDepositAsset Deposit;
		public int X;
		public int Y;
	}
}
