/*
 * Initialize builds one unlock perk per asset in the perk set, creating each through the factory
 * with the state and keying it by its data ID. A perk's Unlock marks it unlocked and then goes
 * through the ids its data names: buildings and roads are opened through their managers' lookups,
 * and resources have their Unlocked flag set. A perk starts locked, since Unlocked defaults to
 * false.
 */
using System;
using System.Collections.Generic;
using PC.Logistics;
using PC.Mods;
using UnityEngine;
using VM;
using Zenject;

namespace PC.TechTree
{
    /// <summary>
    /// The perks of the perk set, by id.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/PCTechTreeManager", fileName = "PCTechTreeManager")]
    public class PCTechTreeManager : PCManagerWithState<PCTechTreeManagerState>, IModableManager
    {
        public PCTechTreePerkAssetSet PerkSet;

        public override void Initialize()
        {
            foreach (PCTechTreePerkAsset asset in PerkSet.GetAssets())
            {
                PCTechTreePerkUnlock perk = GenericFactory.Create<PCTechTreePerkUnlock>(State);
                perk.Asset = asset;
                // This is an indexer assignment, so two assets with the same ID leave only the
                // later asset's perk.
                State.PerksById[asset.Data.ID] = perk;
            }
        }
    }

    public class PCTechTreeManagerState : VMSerializableScriptableObject
    {
        /// <summary>
        /// The dictionary holds the abstract base type, so Unlock can only be reached after a cast
        /// to PCTechTreePerkUnlock.
        /// </summary>
        public Dictionary<string, PCTechTreePerk> PerksById = new Dictionary<string, PCTechTreePerk>();
    }

    public abstract class PCTechTreePerk : VMSerializableScriptableObject
    {
        public PCTechTreePerkAsset Asset;
        public bool Unlocked;

        /// <summary>
        /// This reads through Asset, so it needs the asset to be set first, as Initialize does.
        /// </summary>
        public bool IsPartOfTechTree => Asset.Data.PartOfTechTree;
    }

    /// <summary>
    /// A perk that unlocks the buildings, roads and resources it names.
    /// </summary>
    public class PCTechTreePerkUnlock : PCTechTreePerk
    {
        [Inject] private PCBuildingManager BuildingManager;
        [Inject] private PCLogisticManager LogisticManager;
        [Inject] private PCResourceManager ResourceManager;

        public void Unlock()
        {
            Unlocked = true;
            // The building and road dictionaries are indexed directly, so an id they lack throws.
            // That stops the remaining ids from being unlocked, while Unlocked has already been
            // set to true.
            Asset.Data.Buildings.ForEach(id => BuildingManager.GetAllBuildings()[id].UnlockPerkState());
            Asset.Data.Roads.ForEach(id => LogisticManager.GetAllRoads()[id].UnlockPerkState());
            Asset.Data.Resources.ForEach(id => ResourceManager.GetResource(id).Unlocked = true);
            Debug.Log("Perk unlocked: " + Asset.Data.ID);
        }
    }

    [CreateAssetMenu(menuName = "PC/TechTree/Perk", fileName = "PCTechTreePerkAsset")]
    public class PCTechTreePerkAsset : ScriptableObject
    {
        public PCTechTreePerkData Data;
    }

    [Serializable]
    public class PCTechTreePerkData
    {
        public string ID;
        public string TreeCategory;
        /// <summary>
        /// The default is true, so a perk belongs to the tech tree unless its data turns this off.
        /// </summary>
        public bool PartOfTechTree = true;
        public List<string> Buildings = new List<string>();
        public List<string> Roads = new List<string>();
        public List<string> Resources = new List<string>();
    }

    [CreateAssetMenu(menuName = "PC/TechTree/PerkSet", fileName = "PCTechTreePerkAssetSet")]
    public class PCTechTreePerkAssetSet : PCAssetSet<PCTechTreePerkAsset>
    {
    }
}
