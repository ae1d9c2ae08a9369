using System.Collections.Generic;
using PC.Mods;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Citizens
{
    /// <summary>
    /// The tribes of the game and the running counts the mission telemetry reports.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Citizens/CitizenManager", fileName = "PCCitizenManager")]
    public class PCCitizenManager : PCManagerWithState<PCCitizenManagerState>, IModableManager
    {
        [Inject] private PCGameManager GameManager;

        /// <summary>
        /// The influence manager registered as the game's save root.
        /// </summary>
        public PCCitizenInfluenceManager InfluenceManager => GameManager.GetRoot(typeof(PCCitizenInfluenceManager)) as PCCitizenInfluenceManager;

        public PCCitizenIdeologyAssetSet CitizenIdeologySet;
        [SerializeField] private List<PCCitizenTribeAsset> StartingTribes = new List<PCCitizenTribeAsset>();

        /// <summary>
        /// The tribe a new game starts with, chosen in the new-game setup.
        /// </summary>
        public PCCitizenTribeAsset SelectedStartingTribe { get; set; }

        public IEnumerable<PCCitizenTribeAsset> GetStartingTribes() => StartingTribes;

        public List<PCCitizenTribe> GetTribes() => State.Tribes;

        /// <summary>
        /// A new game starts with the selected starting tribe, if one was chosen.
        /// </summary>
        public override void Initialize()
        {
            if (!SelectedStartingTribe)
            {
                return;
            }

            var tribe = GenericFactory.Create<PCCitizenTribe>(State);
            tribe.Asset = SelectedStartingTribe;
            State.Tribes.Add(tribe);
            State.CumulativeTribes.Add(SelectedStartingTribe.Data.ID);
        }

        /// <summary>
        /// Links the tribes' leaders to their actors; there are no leaders yet.
        /// </summary>
        public virtual void RefreshLeadersVsActorsReferences()
        {
        }
    }

    public class PCCitizenManagerState : VMSerializableScriptableObject
    {
        public List<PCCitizenTribe> Tribes = new List<PCCitizenTribe>();
        public int CumulativeCitizenCount;
        public int CumulativeKilledCitizenCount;

        /// <summary>
        /// The IDs of every tribe the game has had.
        /// </summary>
        public List<string> CumulativeTribes = new List<string>();
    }
}
