using System;
using System.Collections.Generic;
using System.Linq;
using PC.Mods;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Citizens.Needs
{
    [Serializable]
    public class PCCitizenNeedData
    {
        public string ID;
        public bool Basic;

        /// <summary>
        /// A locked need counts for a tribe only once unlocked there.
        /// </summary>
        public bool Locked;
    }

    /// <summary>
    /// One need of a tribe: its satisfaction in percent, switched off or on, unlocked or not.
    /// </summary>
    [Serializable]
    public class PCTribeNeed
    {
        public string ID;
        public float Satisfaction = 100;
        public bool Off;
        public bool Unlocked;
    }

    [CreateAssetMenu(menuName = "PC/Citizens/NeedsDataManager", fileName = "PCCitizenNeedsDataManager")]
    public class PCCitizenNeedsDataManager : PCManagerWithState<PCCitizenNeedsDataManagerState>, IModableManager
    {
        [SerializeField] private List<PCCitizenNeedData> Needs = new List<PCCitizenNeedData>();

        /// <summary>
        /// Satisfaction points a need loses a day.
        /// </summary>
        public float DailyDecay;

        public List<PCCitizenNeedData> GetNeeds() => Needs;

        public override void Initialize() => State.OnGameLoaded();
    }

    public class PCCitizenNeedsDataManagerState : VMSerializableScriptableObject
    {
        [Inject] private PCCitizenNeedsDataManager Manager;

        private Dictionary<string, PCCitizenNeedData> NeedsById;

        public PCCitizenNeedData GetNeed(string id) => NeedsById.GetValueOrDefault(id);

        /// <summary>
        /// Indexes the needs data by ID; the index is not saved, so a new game and a load build it.
        /// </summary>
        public void OnGameLoaded()
        {
            NeedsById = Manager.GetNeeds().ToDictionary(need => need.ID);
        }
    }
}
