/*
 * Builds a display model for one citizen tribe from its asset data. Initialize copies the emblem,
 * name and description keys, then resolves the tribe's first two ideology IDs against the citizen
 * manager's ideology set to pick a combination, a main and a secondary ideology. When both leader
 * and actor sets are given, it looks up the tribe's default leader and that leader's actor, and
 * then collects the visible traits with the leader's traits first. The call order inside
 * Initialize matters: the combination must exist before its description key is read, and the
 * leader must be resolved before traits so that the leader's traits are included.
 */
using System.Collections.Generic;
using System.Linq;
using PC.Actors;
using PC.Citizens;
using PC.Traits;
using UnityEngine;
using VM;
using VM.MVVM;

namespace PC.ViewModels
{
    public class PCCitizenTribeAssetModel
    {
        public Sprite EmblemIcon;
        public string TribeNameKey;
        /// <summary>
        /// Computed on each read from IdeologyCombination and IsTribeIdeologyRadical, so it is only
        /// meaningful after Initialize has set both.
        /// </summary>
        public string TribeIdeologyFullNameKey => GetIdeologiesCombinedNameKey();
        public string TribeDescriptionKey;

        public bool IsTribeIdeologyRadical;
        public string TribeIdeologyDescriptionKey;

        /// <summary>
        /// SetIdeologiesFromAsset orders the pair regardless of data order: when one is NewWorld or
        /// OldWorld and the other is Autocracy or Liberty, the world ideology becomes main and the
        /// other becomes secondary.
        /// </summary>
        public PCCitizenIdeologyAsset MainIdeologyAsset { get; set; }
        public PCCitizenIdeologyAsset SecondaryIdeologyAsset { get; set; }

        private PCCitizenTribeAsset _TribeAsset;
        public PCCitizenTribeAsset GetTribeAsset
        {
            get { return _TribeAsset; }
        }

        private PCCitizenLeaderAsset _TribeLeaderAsset;

        private PCActorsAsset _TribeActorAsset;

        public PCActorsAsset GetTribeActorAsset
        {
            get { return _TribeActorAsset; }
        }

        public List<PCTraitAssetWithSeparatorModel> TribesTraitsList;

        /// <summary>
        /// Stays at the enum default when the two ideology IDs are not one world ideology plus one
        /// of Autocracy or Liberty.
        /// </summary>
        private EIdeologyCombinationType IdeologyCombination { get; set; }

        /// <summary>
        /// Preconditions: tribeAsset.Data.Ideologies needs at least two entries, and both IDs must
        /// match assets in citizenManager's ideology set. The leader and actor sets are optional;
        /// if either is missing, the leader lookup is skipped and the leader and actor fields keep
        /// their previous values.
        /// </summary>
        public void Initialize(PCCitizenTribeAsset tribeAsset, PCCitizenManager citizenManager, PCTraitsAssetSet traitsAssetSet, PCCitizenLeadersAssetSet leadersAssetSet = null, PCActorsAssetSet actorsAssetSet = null)
        {
            _TribeAsset = tribeAsset;
            EmblemIcon = tribeAsset.GetEmblemIcon;
            TribeNameKey = tribeAsset.Data.NameKey;
            SetIdeologiesFromAsset(citizenManager);
            IsTribeIdeologyRadical = GetIsTribeIdeologyRadical();
            TribeDescriptionKey = tribeAsset.Data.DescriptionKey;
            // Relies on IdeologyCombination having been set by SetIdeologiesFromAsset two steps
            // earlier.
            TribeIdeologyDescriptionKey = GetIdeologiesCombinedDescriptionKey();

            if (leadersAssetSet && actorsAssetSet)
            {
                SetDefaultLeaderInformation(leadersAssetSet, actorsAssetSet);
            }
         
            // Runs after the leader lookup so that a found leader's traits come first in the list.
            SetTraitsFromAsset(traitsAssetSet);
        }

        /// <summary>
        /// The leader and actor are reset first so a missing leader leaves neither from an earlier
        /// call.
        /// </summary>
        private void SetDefaultLeaderInformation(PCCitizenLeadersAssetSet leadersAssetSet, PCActorsAssetSet actorsAssetSet)
        {
            _TribeActorAsset = default;
            _TribeLeaderAsset = default;
            // Matches the tribe's DefaultLeader against leader IDs, and the first match wins.
            var leaderAsset = leadersAssetSet.GetAssets().FirstOrDefault(l => l.Data.ID == _TribeAsset.Data.DefaultLeader);
            if (!leaderAsset)
            {
                return;
            }

            _TribeLeaderAsset = leaderAsset;

            // The actor can stay null when no actor ID matches, while the leader found above is
            // still kept.
            var actorAsset = actorsAssetSet.GetAssets().FirstOrDefault(a => a.Data.ID == leaderAsset.Data.ActorID);
            _TribeActorAsset = actorAsset;
        }

        /// <summary>
        /// Leader traits are added first and marked IsLeaderTrait, followed by the tribe's own
        /// traits. IDs with no matching asset and hidden traits are skipped, and an ID listed by
        /// both the leader and the tribe appears twice.
        /// </summary>
        private void SetTraitsFromAsset(PCTraitsAssetSet traitsAssetSet)
        {
            List<PCTraitAssetWithSeparatorModel> traitAssetsList = new List<PCTraitAssetWithSeparatorModel>();
            if (_TribeLeaderAsset)
            {
                foreach (var traitId in _TribeLeaderAsset.Data.TraitsList)
                {
                    var traitAsset = traitsAssetSet.GetAssets().Find(asset => asset.Data.ID.Equals(traitId));
                    if (traitAsset && !traitAsset.Data.Hidden)
                    {
                        traitAssetsList.Add(new PCTraitAssetWithSeparatorModel { TraitAsset = traitAsset, ShowSeparator = true ,IsLeaderTrait = true});
                    }
                }
            }
        
            foreach(var traitId in _TribeAsset.Data.TraitsList)
            {
                var traitAsset = traitsAssetSet.GetAssets().Find(asset => asset.Data.ID.Equals(traitId));
                if (traitAsset && !traitAsset.Data.Hidden)
                {
                    traitAssetsList.Add(new PCTraitAssetWithSeparatorModel { TraitAsset = traitAsset,ShowSeparator = true});
                }
            }

            // Clears the separator on the last entry so separators appear only between entries.
            // Three visible traits end as true, true, false. With no visible traits,
            // TribesTraitsList becomes an empty list.
            if (!traitAssetsList.IsNullOrEmpty())
            {
               traitAssetsList.Last().ShowSeparator = false;
            }

            TribesTraitsList = traitAssetsList;
        }

        private void SetIdeologiesFromAsset(PCCitizenManager citizenManager)
        {
            // Item1 of each of the first two ideology entries is an ideology ID; Item2 is the
            // level that GetIsTribeIdeologyRadical checks.
            var firstIdeology = citizenManager.CitizenIdeologySet.GetAssets().Find(asset => asset.Data.ID.Equals(_TribeAsset.Data.Ideologies[0].Item1));
            var secondIdeology = citizenManager.CitizenIdeologySet.GetAssets().Find(asset => asset.Data.ID.Equals(_TribeAsset.Data.Ideologies[1].Item1));

            // Worked example: Liberty then OldWorld hits the Liberty case, which gives
            // OldWorld_Libertarianism with Main = OldWorld and Secondary = Liberty. A first ID
            // outside these four cases leaves the combination and both assets unchanged.
            switch (firstIdeology.Data.ID)
            {
                case "NewWorld":{
                        IdeologyCombination = secondIdeology.Data.ID == "Autocracy"
                                ? EIdeologyCombinationType.NewWorld_Authoritarianism
                                : secondIdeology.Data.ID == "Liberty" ? EIdeologyCombinationType.NewWorld_Libertarianism
                                : default;
                        MainIdeologyAsset = firstIdeology;
                        SecondaryIdeologyAsset = secondIdeology;
                        break;}
                case "OldWorld": {
                        IdeologyCombination = secondIdeology.Data.ID == "Autocracy"
                                ? EIdeologyCombinationType.OldWorld_Authoritarianism
                                : secondIdeology.Data.ID == "Liberty" ? EIdeologyCombinationType.OldWorld_Libertarianism
                                : default;
                        MainIdeologyAsset = firstIdeology;
                        SecondaryIdeologyAsset = secondIdeology;
                        break;
                    }
                case "Autocracy":{
                        IdeologyCombination = secondIdeology.Data.ID == "OldWorld"
                            ? EIdeologyCombinationType.OldWorld_Authoritarianism
                            : secondIdeology.Data.ID == "NewWorld" ? EIdeologyCombinationType.NewWorld_Authoritarianism
                            : default;
                        SecondaryIdeologyAsset = firstIdeology;
                        MainIdeologyAsset = secondIdeology;
                        break;
                    }
                case "Liberty":{
                            IdeologyCombination = secondIdeology.Data.ID == "OldWorld"
                                ? EIdeologyCombinationType.OldWorld_Libertarianism
                                : secondIdeology.Data.ID == "NewWorld" ? EIdeologyCombinationType.NewWorld_Libertarianism
                                : default;
                        SecondaryIdeologyAsset = firstIdeology;
                        MainIdeologyAsset = secondIdeology;
                        break;}
            }
        }
    
        private bool GetIsTribeIdeologyRadical()
        {
            // An entry counts as radical when its level value equals 2, and either entry being
            // radical marks the whole tribe radical.
            var firstIdeologyIsRadical = _TribeAsset.Data.Ideologies[0].Item2 == 2;
            var secondIdeologyIsRadical = _TribeAsset.Data.Ideologies[1].Item2 == 2;
            return firstIdeologyIsRadical || secondIdeologyIsRadical;
        }

        private string GetIdeologiesCombinedDescriptionKey()
        {
            return IdeologyCombination.GetIdeologiesCombinedDescriptionKey();
        }
        
        private string GetIdeologiesCombinedNameKey()
        {
            return IdeologyCombination.GetIdeologiesCombinedNameKey(IsTribeIdeologyRadical);
        }
   
    }
}
