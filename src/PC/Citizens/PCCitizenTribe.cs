/*
 * Holds a tribe's citizens, leader, traits, statuses, needs, unrest and experience, and groups its
 * operations into small part classes that hold only a back reference to the tribe and act on its
 * fields through the injected citizen manager. Each part property builds a fresh part on every
 * read, so all state stays on the tribe itself. The daily update decays needs, turns unmet basic
 * needs into unrest through the unrest part and adds one experience point through the tiers part.
 */
using System.Collections.Generic;
using System.Linq;
using PC.Citizens.Needs;
using PC.Extensions;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Citizens
{
    /// <summary>
    /// A tribe of citizens; active while it has citizens.
    /// </summary>
    public class PCCitizenTribe : VMSerializableScriptableObject
    {
        /// <summary>
        /// Static, so one set is shared by every tribe and keeps its contents until
        /// ClearCitizensList empties it.
        /// </summary>
        public static readonly HashSet<string> CitizensList = new HashSet<string>();

        public static void ClearCitizensList() => CitizensList.Clear();

        [Inject] private PCCitizenManager CitizenManager;

        public PCCitizenTribeAsset Asset;
        public List<PCCitizen> Citizens = new List<PCCitizen>();
        public PCCitizenLeader TribeLeader;
        public List<PCCitizenLeader> LeadersPool = new List<PCCitizenLeader>();
        public List<string> Traits = new List<string>();
        public List<string> Statuses = new List<string>();
        public List<PCTribeNeed> Needs = new List<PCTribeNeed>();
        public int Unrest;
        public int Experience;
        public int ExperienceTier;

        /// <summary>
        /// The tribe leaves the city at the next phase of the day.
        /// </summary>
        public bool PreparedToExile;

        public bool IsActive => Citizens.Count > 0;

        /// <summary>
        /// A new part object on every read; parts keep no state of their own, so holding one or
        /// making another acts on the same tribe.
        /// </summary>
        public TribeCitizens TribeCitizensManager => new TribeCitizens { Tribe = this };
        public TribeStatuses TribeStatusManager => new TribeStatuses { Tribe = this };
        public TribeTraits TribeTraitsManager => new TribeTraits { Tribe = this };
        public TribeLeaders TribeLeaderManager => new TribeLeaders { Tribe = this };
        public TribeUnrestValue TribeUnrest => new TribeUnrestValue { Tribe = this };
        public TribeExperienceTiers TribeExperience => new TribeExperienceTiers { Tribe = this };

        public string GetId() => Asset.Data.ID;

        public string GetName() => Asset.Data.NameKey.GetTranslationFromId();

        public void PrepareTribeToExile()
        {
            PreparedToExile = true;
            Debug.Log(GetName() + " will leave the city");
        }

        /// <summary>
        /// Needs switched on lose satisfaction; each basic one under 50 raises unrest by 5, else it eases by 2.
        /// </summary>
        public void OnDayPassed(PCCitizenNeedsDataManager needsData)
        {
            // Only unlocked needs that are not switched off decay and count; satisfaction stops at
            // zero, so with a daily decay of 10 a need at 6 ends at 0.
            List<PCTribeNeed> needs = Needs.Where(need => need.Unlocked && !need.Off).ToList();
            needs.ForEach(need => need.Satisfaction = Mathf.Max(0, need.Satisfaction - needsData.DailyDecay));
            // Example: a basic need falling from 55 to 45 counts as unmet; two such needs raise
            // unrest by 10, none lowers it by 2, always within the clamp of ChangeUnrest.
            int unmet = needs.Count(need => need.Satisfaction < 50 && needsData.GetState().GetNeed(need.ID).Basic);
            TribeUnrest.ChangeUnrest(unmet > 0 ? 5 * unmet : -2);
            TribeExperience.AddExperience(1);
        }

        public abstract class TribePart
        {
            internal PCCitizenTribe Tribe;
        }

        public class TribeCitizens : TribePart
        {
            public IEnumerable<PCCitizen> AddCitizens(int count) => Tribe.CitizenManager.AddCitizens(Tribe, count);

            /// <summary>
            /// Removed citizens die; only the added ones are returned.
            /// </summary>
            public IEnumerable<PCCitizen> SetCitizenCountTo(int count, out List<PCCitizen> removedCitizens)
            {
                // Everyone past the first count citizens is removed, a negative count acting as
                // zero; with ten citizens and a count of six, the last four go.
                removedCitizens = Tribe.Citizens.Skip(Mathf.Max(count, 0)).ToList();
                Tribe.CitizenManager.RemoveCitizens(Tribe, removedCitizens, true);
                // The number to add is taken from the citizen count after the removal call, so it
                // reflects whatever that call left in the list.
                return AddCitizens(count - Tribe.Citizens.Count);
            }

            /// <summary>
            /// Healthy citizens that are not immune fall sick, their disease at that status.
            /// </summary>
            public void CONSOLE_MakeCitizensSick(int count, int diseaseStatusThreshold)
            {
                List<PCCitizen> healthy = Tribe.Citizens.FindAll(c => !c.CitizenDiseaseManager.IsSick() && !c.CitizenDiseaseManager.Immune);
                healthy.Shuffle();
                // Asking for more than there are healthy citizens takes them all; a threshold
                // below 1 is raised to 1.
                healthy.Take(count).ToList().ForEach(c => c.CitizenDiseaseManager.DiseaseStatus = Mathf.Max(1, diseaseStatusThreshold));
            }
        }

        public class TribeStatuses : TribePart
        {
            public void AddTribeStatus(string statusId)
            {
                // The status's unrest change comes from the citizen manager's table; an unknown id
                // only logs a warning.
                if (!Tribe.CitizenManager.TribeStatuses.TryGetValue(statusId, out int unrest))
                {
                    Debug.LogWarning("There is no tribe status " + statusId);
                }
                else if (!Tribe.Statuses.Contains(statusId))
                {
                    // A status already held is skipped, so its unrest is applied once.
                    Tribe.Statuses.Add(statusId);
                    Tribe.TribeUnrest.ChangeUnrest(unrest);
                }
            }
        }

        public class TribeTraits : TribePart
        {
            public bool AddTrait(string traitId)
            {
                // Fails on a trait already held or one missing from the manager's trait set.
                if (Tribe.Traits.Contains(traitId) || !Tribe.CitizenManager.TraitsSet.GetAssets().Exists(trait => trait.Data.ID == traitId))
                {
                    Debug.LogWarning($"{Tribe.GetName()} can't get the trait {traitId}");
                    return false;
                }

                Tribe.Traits.Add(traitId);
                return true;
            }
        }

        public class TribeLeaders : TribePart
        {
            public bool TryChangeTribeLeader(PCCitizenLeader newLeader)
            {
                // No change for a missing leader, the current leader, or one outside the pool; the
                // leader then keeps its value.
                bool change = newLeader && newLeader != Tribe.TribeLeader && Tribe.LeadersPool.Contains(newLeader);
                Tribe.TribeLeader = change ? newLeader : Tribe.TribeLeader;
                return change;
            }

            public PCCitizenLeader GetLeaderFormPoolByID(string leaderId) => Tribe.LeadersPool.Find(leader => leader.GetId() == leaderId);

            public void AddLeaderToPool(PCCitizenLeader leader) => Tribe.LeadersPool.Add(leader);
        }

        public class TribeUnrestValue : TribePart
        {
            public int UnrestValue => Tribe.Unrest;

            /// <summary>
            /// Unrest stays in 0 to 100: at 98 a change of 5 gives 100, at 3 a change of -5 gives
            /// 0.
            /// </summary>
            public void ChangeUnrest(int delta) => Tribe.Unrest = Mathf.Clamp(Tribe.Unrest + delta, 0, 100);

            /// <summary>
            /// Only the first call of a batch reports the change.
            /// </summary>
            public void CONSOLE_SetUnrestTo(int value, bool isFirstOfBatch = true)
            {
                // Expressed as a change from the current value, so the target is clamped too: 150
                // sets unrest to 100.
                ChangeUnrest(value - Tribe.Unrest);
                if (isFirstOfBatch)
                {
                    Debug.Log("Unrest was changed from the console");
                }
            }
        }

        public class TribeExperienceTiers : TribePart
        {
            private List<int> Tiers => Tribe.CitizenManager.ExperienceTiers;

            public void AddExperience(int experience)
            {
                Tribe.Experience += experience;
                // Advances one tier per threshold reached, logging each, and stops at the first
                // unreached one or past the last; with tiers 10 and 25, gaining 30 from zero
                // leaves ExperienceTier at 2.
                for (; Tribe.ExperienceTier < Tiers.Count && Tribe.Experience >= Tiers[Tribe.ExperienceTier]; Tribe.ExperienceTier++)
                {
                    Debug.Log($"{Tribe.GetName()} reached experience tier {Tribe.ExperienceTier + 1}");
                }
            }

            public bool CONSOLE_TryGetNextExpTier()
            {
                // At the last tier nothing is added and false is returned; otherwise exactly the
                // missing experience is added to meet the next threshold.
                bool last = Tribe.ExperienceTier == Tiers.Count;
                AddExperience(last ? 0 : Tiers[Tribe.ExperienceTier] - Tribe.Experience);
                return !last;
            }
        }
    }

    public enum EIdeologyType
    {
        NewWorld,
        OldWorld,
        Autocracy,
        Liberty,
    }

    /// <summary>
    /// RecordSuggestionIdeologyCombination splits these names at the underscore: the first part
    /// must name an EIdeologyType member, and Authoritarianism counts Autocracy while any other
    /// second part counts Liberty.
    /// </summary>
    public enum EIdeologyCombinationType
    {
        NewWorld_Authoritarianism,
        NewWorld_Libertarianism,
        OldWorld_Authoritarianism,
        OldWorld_Libertarianism,
    }
}
