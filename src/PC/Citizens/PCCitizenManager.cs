/*
 * Manages the game's tribes. It creates them from preset assets with leaders, traits and needs,
 * then adds, moves and removes citizens. Initialize for a new game and OnGameLoaded after a load
 * both subscribe OnPhase to the schedule manager. OnPhase runs exile, daily disease and deaths,
 * health statistics, cluster and relation updates and the next encounter tribe. Tribes, counters
 * and the waiting encounter tribe are kept in the state object, and the influence, relation and
 * schedule managers are looked up from the game manager's roots on every access. Removing the last
 * citizen triggers game over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PC.Actors;
using PC.Citizens.Needs;
using PC.Mods;
using PC.Statistics;
using PC.Traits;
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
        [Inject] private PCDefaults Defaults;
        [Inject] private PCCitizenNeedsDataManager NeedsDataManager;
        [Inject] private PCClusterManager ClusterManager;

        /// <summary>
        /// The influence manager registered as the game's save root.
        /// </summary>
        public PCCitizenInfluenceManager InfluenceManager => GameManager.GetRoot(typeof(PCCitizenInfluenceManager)) as PCCitizenInfluenceManager;

        /// <summary>
        /// The lookup runs on each access; the as cast yields null if the root found is not of this
        /// type.
        /// </summary>
        public PCCitizenTribeRelationManager RelationManager => GameManager.GetRoot(typeof(PCCitizenTribeRelationManager)) as PCCitizenTribeRelationManager;

        private PCCitizenScheduleManager ScheduleManager => GameManager.GetRoot(typeof(PCCitizenScheduleManager)) as PCCitizenScheduleManager;

        public PCCitizenIdeologyAssetSet CitizenIdeologySet;

        /// <summary>
        /// The preset tribes: one starts a game, the others can join it.
        /// </summary>
        [SerializeField] private List<PCCitizenTribeAsset> StartingTribes = new List<PCCitizenTribeAsset>();

        /// <summary>
        /// Searched by ID to give each new leader object its asset.
        /// </summary>
        [SerializeField] private PCCitizenLeadersAssetSet LeadersSet;
        /// <summary>
        /// Searched by ActorID to link each leader object to its actor.
        /// </summary>
        [SerializeField] private PCActorsAssetSet ActorsSet;
        /// <summary>
        /// Citizens given to the first tribe of a new game; a negative value adds none.
        /// </summary>
        [SerializeField] private int StartingCitizens;
        public PCTraitsAssetSet TraitsSet;

        public SerializableDictionary<string, int> TribeStatuses = new SerializableDictionary<string, int>();

        /// <summary>
        /// The experience (a point a day) each tier needs.
        /// </summary>
        public List<int> ExperienceTiers = new List<int>();

        /// <summary>
        /// The tribe a new game starts with, chosen in the new-game setup.
        /// </summary>
        public PCCitizenTribeAsset SelectedStartingTribe { get; set; }

        public bool IsCitizenImmortal => State.ImmortalCitizens;

        public IEnumerable<PCCitizenTribeAsset> GetStartingTribes() => StartingTribes;

        /// <summary>
        /// Returns the state's own list, so changes to it change the game's tribes.
        /// </summary>
        public List<PCCitizenTribe> GetTribes() => State.Tribes;

        /// <summary>
        /// A new list holding the same tribe objects.
        /// </summary>
        public List<PCCitizenTribe> GetTribesListCopy() => State.Tribes.ToList();

        /// <summary>
        /// FindAll builds a new list on each call, so callers can change the result without
        /// touching the state's list.
        /// </summary>
        public List<PCCitizenTribe> GetActiveTribes() => State.Tribes.FindAll(tribe => tribe.IsActive);

        public List<PCCitizenTribe> GetActiveTribesList() => GetActiveTribes();

        /// <summary>
        /// GetActiveTribes already returns a new list, so this and the method above give the same
        /// kind of result.
        /// </summary>
        public List<PCCitizenTribe> GetActiveTribesListCopy() => GetActiveTribes();

        /// <summary>
        /// Counts citizens of every tribe, inactive ones included.
        /// </summary>
        public int GetTotalCitizenCount() => State.Tribes.Sum(tribe => tribe.Citizens.Count);

        /// <summary>
        /// The assigned tribe converts to bool, so the result is true when a tribe with that ID
        /// exists and tribe is null otherwise; with duplicate IDs, the first in list order is
        /// returned.
        /// </summary>
        public bool TryGetTribeById(string tribeId, out PCCitizenTribe tribe) => tribe = State.Tribes.Find(t => t.GetId() == tribeId);

        public void ToggleCitizensImmortality() => State.ImmortalCitizens = !State.ImmortalCitizens;

        public override void Initialize()
        {
            // Without a chosen preset, the first preset is used, so StartingTribes must not be
            // empty here.
            AddCitizens(CreateTribe(SelectedStartingTribe ? SelectedStartingTribe : StartingTribes[0]), StartingCitizens);
            // Prepares the first travelers' tribe without logging a refusal; if none can be made,
            // this stays null and OnPhase tries again at each rest phase.
            State.EncounterTribe = TryCreateTribe(false);
            StartSchedule();
        }

        public override void OnGameLoaded()
        {
            // Gives each tribe object its ID as its name, as CreateTribe does for new tribes.
            State.Tribes.ForEach(tribe => tribe.name = tribe.GetId());
            RefreshLeadersVsActorsReferences();
            StartSchedule();
        }

        public void RefreshLeadersVsActorsReferences()
        {
            // Covers the leaders of every tribe, inactive ones included; a leader whose ActorID
            // matches no actor gets a null Actor, and its name then falls back to its ID.
            foreach (PCCitizenLeader leader in State.Tribes.SelectMany(tribe => tribe.LeadersPool))
            {
                leader.Actor = ActorsSet.GetAssets().Find(actor => actor.Data.ID == leader.Asset.Data.ActorID);
            }
        }

        /// <summary>
        /// Each tribe creates its own leader objects from shared assets, so one asset ID can return
        /// several leaders.
        /// </summary>
        public List<PCCitizenLeader> GetLeaderByAssetIds(string leaderAssetId) =>
            State.Tribes.SelectMany(tribe => tribe.LeadersPool).Where(leader => leader.GetId() == leaderAssetId).ToList();

        /// <summary>
        /// The copy shares the original's asset and actor but is not added to any tribe's pool
        /// here.
        /// </summary>
        public PCCitizenLeader DuplicateLeader(PCCitizenLeader leader)
        {
            var copy = GenericFactory.Create<PCCitizenLeader>(State);
            (copy.Asset, copy.Actor) = (leader.Asset, leader.Actor);
            return copy;
        }

        public void KillCitizens(int count)
        {
            // Takes up to count random citizens from any active tribe, because none is kept, and
            // makes one RemoveCitizens call per tribe. For example, two victims from A and one
            // from B give two calls, each adding to the killed count.
            foreach (var killed in GetCitizens(0).Take(count).GroupBy(c => c.tribe))
            {
                RemoveCitizens(killed.Key, killed.Select(c => c.citizen).ToList(), true);
            }
        }

        /// <summary>
        /// The active tribes' citizens in random order, leaving out each tribe's first keptPerTribe.
        /// </summary>
        public List<(PCCitizenTribe tribe, PCCitizen citizen)> GetCitizens(int keptPerTribe)
        {
            // Skip keeps each tribe's first keptPerTribe citizens in list order; with keptPerTribe
            // 1 and tribes of 3 and 1 citizens, 2 pairs come back, none from the second tribe.
            var citizens = GetActiveTribes().SelectMany(tribe => tribe.Citizens.Skip(keptPerTribe).Select(citizen => (tribe, citizen))).ToList();
            citizens.Shuffle();
            return citizens;
        }

        /// <summary>
        /// A size within a random one of the immigrant groups' ranges.
        /// </summary>
        public int GetNextSemiRandomNumberOfCitizensForEncounter()
        {
            // Picks one configured range at random; Random.Range on ints excludes the maximum, so
            // a range of (3, 6) yields 3, 4 or 5.
            Vector2Int range = Defaults.ImmigrantsGroupsSizes.GetRandomElement();
            return UnityEngine.Random.Range(range.x, range.y);
        }

        public IEnumerable<PCCitizen> AddRandomTribe()
        {
            PCCitizenTribe tribe = TryCreateTribe(true);
            // Returns an empty list when no tribe can join; the refusal is logged.
            return tribe ? AddCitizens(tribe, GetNextSemiRandomNumberOfCitizensForEncounter()) : new List<PCCitizen>();
        }

        /// <summary>
        /// A tribe of a preset that has none in the game, or the inactive tribe of a preset (not the
        /// travelers waiting to be met), while the community has room.
        /// </summary>
        public PCCitizenTribe TryCreateTribe(bool logRefusal)
        {
            // A preset is eligible if it has no tribe yet, or if its tribe is inactive and is not
            // the waiting encounter tribe; && binds before ||.
            var assets = StartingTribes.Where(asset => !TryGetTribeById(asset.Data.ID, out PCCitizenTribe tribe) || !tribe.IsActive && tribe != State.EncounterTribe).ToList();
            // Refused when the active tribes already reach MaxTribesInCommunity or no preset is
            // eligible; with a maximum of 4 and 4 active tribes, the result is null.
            if (GetActiveTribes().Count < Defaults.Data.MaxTribesInCommunity && assets.Count > 0)
            {
                // Debug mode takes the first eligible preset in list order; otherwise the pick is
                // random.
                PCCitizenTribeAsset asset = State.DebugModePresetTribes ? assets[0] : assets.GetRandomElement();
                // An existing inactive tribe is returned as it is rather than being created again.
                return TryGetTribeById(asset.Data.ID, out PCCitizenTribe inactive) ? inactive : CreateTribe(asset);
            }

            if (logRefusal)
            {
                Debug.LogWarning("No tribe can join the community");
            }

            return null;
        }

        private PCCitizenTribe CreateTribe(PCCitizenTribeAsset asset)
        {
            var tribe = GenericFactory.Create<PCCitizenTribe>(State);
            (tribe.name, tribe.Asset) = (asset.Data.ID, asset);
            tribe.Traits.AddRange(asset.Data.TraitsList);
            // The default leader is put first, so LeadersPool[0] is always that leader and becomes
            // TribeLeader.
            foreach (string leaderId in asset.Data.LeadersPool.Prepend(asset.Data.DefaultLeader))
            {
                tribe.LeadersPool.Add(GenericFactory.Create<PCCitizenLeader>(State));
                tribe.LeadersPool.Last().Asset = LeadersSet.GetAssets().Find(leader => leader.Data.ID == leaderId);
            }

            tribe.TribeLeader = tribe.LeadersPool[0];
            // Each need starts at a satisfaction of 100 and is unlocked unless its data marks it
            // as locked.
            tribe.Needs.AddRange(NeedsDataManager.GetNeeds().Select(need => new PCTribeNeed { ID = need.ID, Unlocked = !need.Locked }));
            // Relations are added before the tribe joins State.Tribes, so the relation manager
            // gets the list of existing tribes without the new one.
            RelationManager.AddTribe(tribe, State.Tribes);
            State.Tribes.Add(tribe);
            // Lists each preset ID a tribe has been created from in this game.
            State.CumulativeTribes.Add(asset.Data.ID);
            // Links all leaders to their actors again, so the new leaders get theirs too.
            RefreshLeadersVsActorsReferences();
            return tribe;
        }

        public List<PCCitizen> AddCitizens(PCCitizenTribe tribe, int count)
        {
            // A negative count adds no one, and the cumulative count grows only by the number
            // actually added.
            List<PCCitizen> citizens = Enumerable.Range(0, Mathf.Max(count, 0)).Select(_ => new PCCitizen()).ToList();
            tribe.Citizens.AddRange(citizens);
            State.CumulativeCitizenCount += citizens.Count;
            return citizens;
        }

        public void RemoveCitizens(PCCitizenTribe tribe, List<PCCitizen> citizens, bool killed)
        {
            tribe.Citizens.RemoveAll(citizens.Contains);
            // Only removals marked as killed add to the killed count; exile passes false.
            State.CumulativeKilledCitizenCount += killed ? citizens.Count : 0;
            // Game over needs at least one citizen in this call and none left in any tribe,
            // inactive ones included; a call with an empty list never triggers it.
            if (citizens.Count > 0 && GetTotalCitizenCount() == 0)
            {
                Debug.Log("The last citizen is gone");
                GameManager.InvokeGameOver();
            }
        }

        private void StartSchedule()
        {
            ScheduleManager.StartSchedule();
            // Removing before adding keeps a single subscription even though this runs on
            // Initialize and again on every load.
            ScheduleManager.EventPhase -= OnPhase;
            ScheduleManager.EventPhase += OnPhase;
        }

        /// <summary>
        /// Tribes prepared to exile leave at the next phase. At the rest phase, the end of a day,
        /// diseases grow by 25 and kill at 100 unless citizens are immortal, and the citizens'
        /// mean health (100 less their disease) is sampled.
        /// </summary>
        private void OnPhase(string phase)
        {
            // Runs at every phase, not only the rest phase; each prepared tribe has its flag
            // cleared and leaves with all its citizens, who are not counted as killed.
            foreach (PCCitizenTribe tribe in State.Tribes.Where(tribe => tribe.PreparedToExile))
            {
                tribe.PreparedToExile = false;
                Debug.Log(tribe.GetName() + " left the city");
                // The citizen list is copied because RemoveCitizens removes from the tribe's own
                // list.
                RemoveCitizens(tribe, tribe.Citizens.ToList(), false);
            }

            if (phase != PCCitizenScheduleManager.RestPhase)
            {
                return;
            }

            // For each active tribe, needs are updated through OnDayPassed, each sick citizen's
            // disease rises by 25, and those at 100 or more die unless immortality is on. A status
            // of 50 becomes 75 after one rest phase and reaches 100, and death, after the next.
            foreach (PCCitizenTribe tribe in GetActiveTribes())
            {
                tribe.OnDayPassed(NeedsDataManager);
                // Only citizens already sick, with a status above 0, get worse; healthy ones stay
                // at 0.
                tribe.Citizens.Where(c => c.CitizenDiseaseManager.IsSick()).ToList().ForEach(c => c.CitizenDiseaseManager.DiseaseStatus += 25);
                // With immortality on, the filter matches no one, so statuses keep rising past
                // 100.
                RemoveCitizens(tribe, tribe.Citizens.FindAll(c => c.CitizenDiseaseManager.DiseaseStatus >= 100 && !State.ImmortalCitizens), true);
            }

            // The sample is taken after deaths and covers active tribes only; statuses 0, 0 and 50
            // give (100 + 100 + 50) / 3, about 83.3. When no citizen is left, no value is added.
            List<PCCitizen> citizens = GetActiveTribes().SelectMany(tribe => tribe.Citizens).ToList();
            if (citizens.Count > 0)
            {
                GameManager.StatisticsManager.AddValue(PCStatisticsManager.StatusticValueType.Health, (float)citizens.Average(c => 100 - c.CitizenDiseaseManager.DiseaseStatus));
            }

            ClusterManager.GetClusters().ForEach(cluster => cluster.ClusterDiseaseManager.OnDayPassed());
            RelationManager.OnDayPassed();
            // A new encounter tribe is tried, without logging, only when none is waiting.
            State.EncounterTribe = State.EncounterTribe ? State.EncounterTribe : TryCreateTribe(false);
        }

        /// <summary>
        /// Changes only unlocked needs and clamps the percentage, so 150 sets 100 and a negative
        /// value sets 0.
        /// </summary>
        public void SatisfyNeedInTribe(PCCitizenTribe tribe, string needId, int percentage = 100) => Satisfy(new[] { tribe }, Need(needId), percentage);

        public void SatisfyNeedInAllTribes(string needId, int percentage = 100) => Satisfy(State.Tribes, Need(needId), percentage);

        public void SatisfyBasicNeedsInTribe(PCCitizenTribe tribe, int percentage = 100) => Satisfy(new[] { tribe }, IsBasic, percentage);

        public void SatisfyBasicNeedsInAllTribes(int percentage = 100) => Satisfy(State.Tribes, IsBasic, percentage);

        public void SatisfyAllNeedsInTribe(PCCitizenTribe tribe, int percentage = 100) => Satisfy(new[] { tribe }, need => true, percentage);

        public void SatisfyAllNeedsInAllTribes(int percentage = 100) => Satisfy(State.Tribes, need => true, percentage);

        /// <summary>
        /// Turning needs on or off and unlocking them also apply to locked needs, unlike the
        /// Satisfy methods.
        /// </summary>
        public void TurnOffInTribe(PCCitizenTribe tribe, string needId) => ForNeeds(new[] { tribe }, Need(needId), need => need.Off = true);

        public void TurnOffInAllTribes(string needId) => ForNeeds(State.Tribes, Need(needId), need => need.Off = true);

        public void TurnOnInTribe(PCCitizenTribe tribe, string needId) => ForNeeds(new[] { tribe }, Need(needId), need => need.Off = false);

        public void TurnOnInAllTribes(string needId) => ForNeeds(State.Tribes, Need(needId), need => need.Off = false);

        public void UnlockNeedInTribe(PCCitizenTribe tribe, string needId) => ForNeeds(new[] { tribe }, Need(needId), need => need.Unlocked = true);

        public void UnlockAllNeedsInTribe(PCCitizenTribe tribe) => ForNeeds(new[] { tribe }, need => true, need => need.Unlocked = true);

        public void UnlockAllNeedsInAllTribes() => ForNeeds(State.Tribes, need => true, need => need.Unlocked = true);

        /// <summary>
        /// Requires the need's ID to be in the needs data index, because GetNeed returns null for
        /// an unknown ID.
        /// </summary>
        private bool IsBasic(PCTribeNeed need) => NeedsDataManager.GetState().GetNeed(need.ID).Basic;

        private Func<PCTribeNeed, bool> Need(string needId)
        {
            if (NeedsDataManager.GetState().GetNeed(needId) == null)
            {
                Debug.LogWarning("There is no need " + needId);
            }

            // The filter is returned even for an unknown ID after the warning; since tribe needs
            // are created from the needs data, it then matches no need.
            return need => need.ID == needId;
        }

        private static void Satisfy(IEnumerable<PCCitizenTribe> tribes, Func<PCTribeNeed, bool> which, int percentage) =>
            ForNeeds(tribes, need => need.Unlocked && which(need), need => need.Satisfaction = Mathf.Clamp(percentage, 0, 100));

        private static void ForNeeds(IEnumerable<PCCitizenTribe> tribes, Func<PCTribeNeed, bool> which, Action<PCTribeNeed> change)
        {
            // The matches are collected into a list before each one is changed.
            tribes.SelectMany(tribe => tribe.Needs).Where(which).ToList().ForEach(change);
        }
    }

    public class PCCitizenManagerState : VMSerializableScriptableObject
    {
        [Inject] private PCCitizenManager Manager;
        [Inject] private PCClusterManager ClusterManager;

        /// <summary>
        /// Tribes created in this game, active or not; the manager reads and changes this list
        /// directly.
        /// </summary>
        public List<PCCitizenTribe> Tribes = new List<PCCitizenTribe>();
        /// <summary>
        /// Rises with each citizen added through AddCitizens and is not lowered by deaths or
        /// departures.
        /// </summary>
        public int CumulativeCitizenCount;
        public int CumulativeKilledCitizenCount;

        public List<string> CumulativeTribes = new List<string>();

        /// <summary>
        /// New tribes come in the preset tribes' order instead of at random.
        /// </summary>
        public bool DebugModePresetTribes;

        public bool ImmortalCitizens;

        /// <summary>
        /// The next travelers' tribe, made each day while the community has room.
        /// </summary>
        public PCCitizenTribe EncounterTribe;

        /// <summary>
        /// Hands out the waiting tribe once by returning it and clearing the field, so a later rest
        /// phase can prepare another; the result is false when none was waiting.
        /// </summary>
        public bool TryPullOutEncounterTribe(out PCCitizenTribe tribe)
        {
            (tribe, EncounterTribe) = (EncounterTribe, null);
            return tribe;
        }

        /// <summary>
        /// Only counts how many travelers each active tribe would get, without moving anyone; each
        /// traveler goes to the tribe that is currently smallest. Sizes A 2 and B 5 with 3
        /// travelers give {A: 3}. Ties go to whichever tribe the dictionary lists first, tribes
        /// that get no one are absent from the result, and no active tribes give an empty result.
        /// </summary>
        public Dictionary<string, int> HowManyAssignTravelersByTribeId(int travelersCount)
        {
            var sizes = Manager.GetActiveTribes().ToDictionary(tribe => tribe.GetId(), tribe => tribe.Citizens.Count);
            var travelers = new Dictionary<string, int>();
            for (int i = 0; i < travelersCount && sizes.Count > 0; i++)
            {
                string tribeId = sizes.OrderBy(size => size.Value).First().Key;
                sizes[tribeId]++;
                travelers[tribeId] = travelers.GetValueOrDefault(tribeId) + 1;
            }

            return travelers;
        }

        /// <summary>
        /// Uses a new or reused tribe, logging a refusal, then adds groupSize citizens and assigns
        /// them to clusters; arrived is null when refused.
        /// </summary>
        public void ArriveTribe(int groupSize, out PCCitizenTribe arrived)
        {
            arrived = Manager.TryCreateTribe(true);
            if (arrived)
            {
                ClusterManager.AssignCitizens(Manager.AddCitizens(arrived, groupSize));
            }
        }

        /// <summary>
        /// Moves every citizen to the destination and leaves the emptied tribe object in Tribes;
        /// assimilating a tribe into itself does nothing.
        /// </summary>
        public void AssimilateTribe(PCCitizenTribe tribeToVanish, PCCitizenTribe destination)
        {
            if (tribeToVanish != destination)
            {
                destination.Citizens.AddRange(tribeToVanish.Citizens);
                tribeToVanish.Citizens.Clear();
                Debug.Log($"{tribeToVanish.GetName()} was assimilated into {destination.GetName()}");
            }
        }

        /// <summary>
        /// The new tribe takes random citizens of the active tribes, leaving each at least one.
        /// </summary>
        public void EmergeTribe(int groupSize, out PCCitizenTribe emerged)
        {
            // Keeps each active tribe's first citizen in list order, so no active tribe is
            // emptied.
            var citizens = Manager.GetCitizens(1);
            // No tribe is sought when no citizen can move or groupSize is not positive, and
            // TryCreateTribe can still refuse; in both cases emerged stays null.
            emerged = citizens.Count > 0 && groupSize > 0 ? Manager.TryCreateTribe(true) : null;
            // Take caps the number of movers, so groupSize 5 with 3 candidates moves 3; when
            // emerged is null, Take(0) moves no one.
            foreach ((PCCitizenTribe tribe, PCCitizen citizen) in emerged ? citizens.Take(groupSize) : citizens.Take(0))
            {
                tribe.Citizens.Remove(citizen);
                emerged.Citizens.Add(citizen);
            }
        }
    }
}
