/*
 * Creates resource deposit instances and keeps the ones placed on map tiles in its state. The
 * state also holds a flag that stops deposit amounts from going down. Each new deposit gets its
 * kind, its own amounts collection and a replenish schedule, and is then filled to the kind's full
 * amounts.
 */
using System.Collections.Generic;
using PC.Logistics;
using PC.Mods;
using UnityEngine;
using VM;

namespace PC
{
	/// <summary>
	/// The deposits on tiles, and whether supplies deplete.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/PCResourceDepositManager", fileName = "PCResourceDepositManager")]
	public class PCResourceDepositManager : PCManagerWithState<PCResourceDepositManagerState>, IModableManager
	{
		/// <summary>
		/// Deposit collections read this before applying a negative change.
		/// </summary>
		public bool AreSuppliesUnDepletable => State.SuppliesUnDepletable;

		public void ToggleSuppliesDepletion() => State.SuppliesUnDepletable = !State.SuppliesUnDepletable;

		public void PlaceDeposit(PCResourceDepositAsset asset, int x, int y) =>
			State.Deposits.Add(CreateDeposit(asset, State, new PCLogisticPoint { X = x, Y = y }));

		/// <summary>
		/// A full deposit of that kind: on the tile of the point, or held by its parent structure.
		/// </summary>
		public PCResourceDepositInstance CreateDeposit(PCResourceDepositAsset asset, VMScriptableObject parent, PCLogisticPoint point = null)
		{
			var instance = GenericFactory.Create<PCResourceDepositInstance>(parent);
			instance.ResourceDeposit = GenericFactory.Create<PCResourceDeposit>(instance);
			instance.ResourceDeposit.Asset = asset;
			instance.ResourceDeposit.Collection = GenericFactory.Create<PCResourceDepositsCollection>(instance);
			instance.LogisticPoint = point;
			// The order matters: the schedule first counts every rate from zero ticks, and then
			// ReplenishAllResources sets each listed resource to its full amount.
			instance.ReplenishController.RestartReplenishEvents(asset.Data.DepositReplenishRate, true);
			instance.ReplenishAllResources();
			return instance;
		}
	}

	public class PCResourceDepositManagerState : VMSerializableScriptableObject
	{
		public bool SuppliesUnDepletable;
		public List<PCResourceDepositInstance> Deposits = new List<PCResourceDepositInstance>();
	}
}
