using System;
using System.Collections.Generic;
using System.Linq;
using PC.Logistics;
using UnityEngine;
using VM;
using Zenject;

namespace PC
{
	/// <summary>
	/// A resource deposit, on a tile or held by a structure; every one made is registered.
	/// </summary>
	public class PCResourceDepositInstance : VMSerializableScriptableObject
	{
		public static readonly List<PCResourceDepositInstance> Instances = new List<PCResourceDepositInstance>();

		public PCResourceDeposit ResourceDeposit;
		public PCReplenishController ReplenishController = new PCReplenishController();

		/// <summary>
		/// The deposit's tile; null for one a structure holds.
		/// </summary>
		public PCLogisticPoint LogisticPoint;

		public PCResourceDepositsCollection ResourceDepositsCollection => ResourceDeposit.Collection;
		public bool IsReplenishable => ResourceDeposit.Asset.Data.DepositReplenishRate.Count > 0;

		public static void ClearStatics() => Instances.Clear();

		private void OnEnable() => Instances.Add(this);

		public string GetName() => ResourceDeposit.Asset.Data.ID;

		public int GetResourceAmount(PCResourceAsset resource) => ResourceDepositsCollection.GetAmount(resource).Amount;

		public void ReplenishAllResources() =>
			ResourceDeposit.Asset.Data.Resources.ForEach(full => ResourceDepositsCollection.GetAmount(full.Resource).Amount = full.Amount);

		/// <summary>
		/// A tick: the rates due add their amounts, up to what the full deposit holds.
		/// </summary>
		public void Replenish()
		{
			foreach (PCDepositReplenishRate rate in ReplenishController.OnTick())
			{
				PCResourceAmount amount = ResourceDepositsCollection.GetAmount(rate.Item1);
				int full = ResourceDeposit.Asset.Data.Resources.Find(r => r.Resource == rate.Item1)?.Amount ?? 0;
				amount.Amount = Math.Max(amount.Amount, Math.Min(full, amount.Amount + rate.Item2));
			}
		}
	}

	/// <summary>
	/// A deposit's kind and the resources in it.
	/// </summary>
	public class PCResourceDeposit : VMSerializableScriptableObject
	{
		[Inject] private PCResourceManager ResourceManager;

		public PCResourceDepositAsset Asset;
		public PCResourceDepositsCollection Collection;

		/// <summary>
		/// An unknown resource id is refused with a warning.
		/// </summary>
		public void AddResource(string resourceId, int amount)
		{
			PCResource resource = ResourceManager.GetResource(resourceId);
			if (resource == null)
			{
				Debug.LogWarning("There is no resource " + resourceId);
				return;
			}

			Collection.AddResource(resource.Asset, amount);
		}
	}

	/// <summary>
	/// The amounts in a deposit; while supplies are undepletable, takings leave them as they are.
	/// </summary>
	public class PCResourceDepositsCollection : VMSerializableScriptableObject
	{
		[Inject] private PCResourceDepositManager ResourceDepositManager;

		public List<PCResourceAmount> Amounts = new List<PCResourceAmount>();

		public Dictionary<PCResourceAsset, int> GetValueByResourceData() => Amounts.ToDictionary(a => a.Resource, a => a.Amount);

		public PCResourceAmount GetAmount(PCResourceAsset resource)
		{
			PCResourceAmount amount = Amounts.Find(a => a.Resource == resource);
			if (amount == null)
			{
				Amounts.Add(amount = new PCResourceAmount { Resource = resource });
			}

			return amount;
		}

		/// <summary>
		/// An amount never drops below 0.
		/// </summary>
		public void AddResource(PCResourceAsset resource, int delta)
		{
			if (delta < 0 && ResourceDepositManager.AreSuppliesUnDepletable)
			{
				return;
			}

			PCResourceAmount amount = GetAmount(resource);
			amount.Amount = Math.Max(0, amount.Amount + delta);
		}
	}

	/// <summary>
	/// A deposit's replenishing: each rate counts the ticks since it last added its amount.
	/// </summary>
	[Serializable]
	public class PCReplenishController
	{
		public List<PCDepositReplenishRate> Rates = new List<PCDepositReplenishRate>();
		public List<int> TicksSinceReplenish = new List<int>();

		/// <summary>
		/// Replenishes by these rates from now on; restart counts every rate from this tick, else each
		/// keeps its ticks.
		/// </summary>
		public void RestartReplenishEvents(List<PCDepositReplenishRate> rates, bool restart)
		{
			TicksSinceReplenish = rates.Select((_, i) => restart || i >= TicksSinceReplenish.Count ? 0 : TicksSinceReplenish[i]).ToList();
			Rates = rates;
		}

		/// <summary>
		/// Counts a tick; yields the rates due.
		/// </summary>
		public IEnumerable<PCDepositReplenishRate> OnTick()
		{
			for (int i = 0; i < Rates.Count; i++)
			{
				if (++TicksSinceReplenish[i] >= Rates[i].Item3)
				{
					TicksSinceReplenish[i] = 0;
					yield return Rates[i];
				}
			}
		}
	}

	/// <summary>
	/// The replenishing of one resource, as a tuple: Item1 the resource, Item2 the amount added, Item3
	/// the ticks between.
	/// </summary>
	[Serializable]
	public class PCDepositReplenishRate
	{
		public PCResourceAsset Item1;
		public int Item2;
		public int Item3;
	}

	[Serializable]
	public class PCResourceAmount
	{
		public PCResourceAsset Resource;
		public int Amount;
	}

	/// <summary>
	/// A kind of deposit: what it holds when full and its replenish rates (none: it doesn't replenish).
	/// </summary>
	[CreateAssetMenu(menuName = "PC/ResourceDeposit", fileName = "PCResourceDepositAsset")]
	public class PCResourceDepositAsset : ScriptableObject
	{
		public PCResourceDepositData Data;
	}

	[Serializable]
	public class PCResourceDepositData
	{
		public string ID;
		public List<PCResourceAmount> Resources = new List<PCResourceAmount>();
		public List<PCDepositReplenishRate> DepositReplenishRate = new List<PCDepositReplenishRate>();
	}
}
