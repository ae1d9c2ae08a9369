/*
 * Builds tribe models straight from resource assets, with no menu input, and checks the ideology
 * keys and trait lists they derive. Each test calls Game.Reset first, and Tribe builds a fresh
 * model per call.
 */
using System.Linq;
using PC.Actors;
using PC.Citizens;
using PC.Traits;
using PC.ViewModels;
using Xunit;
using static Tests.GameKit;

namespace Tests
{
    /// <summary>The rules the menu jobs rest on.</summary>
    public class MenuRulesTests
    {
        /// <summary>
        /// Passing leader false hands Initialize a null leaders set, which the trait test uses to
        /// build a tribe with no leader.
        /// </summary>
        private static PCCitizenTribeAssetModel Tribe(string id, bool leader = true)
        {
            var model = new PCCitizenTribeAssetModel();
            model.Initialize(Asset<PCCitizenTribeAsset>("Citizens/Tribes/" + id), Asset<PCCitizenManager>("Managers/PCCitizenManager"), Asset<PCTraitsAssetSet>("Traits/PCTraitsAssetSet"),
                leader ? Asset<PCCitizenLeadersAssetSet>("Citizens/PCCitizenLeadersAssetSet") : null, Asset<PCActorsAssetSet>("Actors/PCActorsAssetSet"));
            return model;
        }

        [Fact]
        public void IdeologyCombinationIsTheSameFromEitherOrder()
        {
            Game.Reset();
            // Key prefixes and suffixes are stripped so each tribe compares as one short line of
            // full-name key, main ideology and secondary ideology.
            Assert.Equal(new[] { "NewWorld_Libertarianism NewWorld Liberty", "OldWorld_Authoritarianism_Radical OldWorld Autocracy",
                "NewWorld_Authoritarianism NewWorld Autocracy", "OldWorld_Libertarianism OldWorld Liberty" }, new[] { "Drifters", "Ironhold", "Vanguard", "Keepers" }
                .Select(id => Tribe(id)).Select(m => $"{m.TribeIdeologyFullNameKey} {m.MainIdeologyAsset.Data.ID} {m.SecondaryIdeologyAsset.Data.ID}".Replace("IDEOLOGIES_", "").Replace("_Name", "")));
            // Ironhold's full name carries _Radical, but its description key must not.
            Assert.Equal("IDEOLOGIES_OldWorld_Authoritarianism_Description", Tribe("Ironhold").TribeIdeologyDescriptionKey);
        }

        [Fact]
        public void TraitsListTheLeadersFirstSkipHiddenOnesAndSeparateAllButTheLast()
        {
            Game.Reset();
            // A star marks a leader trait and a bar marks a separator, so one string shows the
            // order, the leader flag and the separators.
            string List(PCCitizenTribeAssetModel m) => string.Join(" ", m.TribesTraitsList.Select(t => t.TraitAsset.Data.ID + (t.IsLeaderTrait ? "*" : "") + (t.ShowSeparator ? "|" : "")));
            // The leader trait comes first, and every entry but the last has a separator. Built
            // without leaders, Drifters loses Curious and keeps its other two traits.
            Assert.Equal(("Curious*| Hardy| Crafty", "Devout*| Hardy", "Hardy| Crafty"), (List(Tribe("Drifters")), List(Tribe("Ironhold")), List(Tribe("Drifters", false))));
        }
    }
}
