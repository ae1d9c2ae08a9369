using System;
using System.Collections.Generic;
using System.Linq;
using PC.Mods;
using UnityEngine;
using VM;
using Zenject;

namespace PC
{
	/// <summary>
	/// The city's stock of every resource of the data, locked ones included; on the game's ticks it
	/// replenishes the deposits.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/PCResourceManager", fileName = "PCResourceManager")]
	public class PCResourceManager : PCManagerWithState<PCResourceManagerState>, IModableManager
	{
		[Inject] private PCTimeManager TimeManager;

		[SerializeField] private List<PCResourceAsset> ResourceAssets = new List<PCResourceAsset>();

		public override void Initialize()
		{
			State.Resources = ResourceAssets.Select(asset => new PCResource { Asset = asset, Unlocked = !asset.Locked }).ToList();
			RebindEvents();
		}

		/// <summary>
		/// Subscribes the tick handler anew, as a load needs.
		/// </summary>
		public void RebindEvents()
		{
			TimeManager.EventTick -= OnTick;
			TimeManager.EventTick += OnTick;
		}

		/// <summary>
		/// Null for an unknown id.
		/// </summary>
		public PCResource GetResource(string resourceId) => State.Resources.Find(r => r.Asset.ID == resourceId);

		public void AddResourcesForDebugPurpose(int amount, bool onlyUnlocked = false) =>
			State.Resources.Where(r => r.Unlocked || !onlyUnlocked).ToList().ForEach(r => r.ChangeResourceValue(amount));

		/// <summary>
		/// False for an unknown id.
		/// </summary>
		public bool AddResourcesForDebugPurpose(string resourceId, int amount)
		{
			PCResource resource = GetResource(resourceId);
			resource?.ChangeResourceValue(amount);
			return resource != null;
		}

		public void SetAllTo(int amount) => State.Resources.ForEach(r => r.ChangeResourceValue(amount - r.Value));

		/// <summary>
		/// False for an unknown id.
		/// </summary>
		public bool SetResourceTo(string resourceId, int amount) => AddResourcesForDebugPurpose(resourceId, amount - (GetResource(resourceId)?.Value ?? 0));

		private void OnTick() => PCResourceDepositInstance.Instances.ForEach(deposit => deposit.Replenish());
	}

	public class PCResourceManagerState : VMSerializableScriptableObject
	{
		public List<PCResource> Resources = new List<PCResource>();
	}

	/// <summary>
	/// The city's stock of a resource.
	/// </summary>
	[Serializable]
	public class PCResource
	{
		public PCResourceAsset Asset;
		public int Value;
		public bool Unlocked;

		/// <summary>
		/// The stock never drops below 0.
		/// </summary>
		public void ChangeResourceValue(int delta) => Value = Math.Max(0, Value + delta);
	}

	/// <summary>
	/// A kind of resource; a locked one is not available at the start of a game.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/Resource", fileName = "PCResourceAsset")]
	public class PCResourceAsset : ScriptableObject
	{
		public string ID;
		public bool Locked;

		public string GetId() => ID;
	}
}
