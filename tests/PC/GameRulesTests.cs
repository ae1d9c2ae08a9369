/*
 * Checks the rules under starting, saving and loading by calling managers directly after
 * Game.Reset, or by editing a real quicksave's meta with EditMeta and loading it. Assertions
 * compare manager state, logged warnings and errors, and strings the level generator builds from
 * its seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PC;
using PC.Installers;
using PC.LevelGenerator;
using Xunit;
using static Tests.GameKit;
using Phase = PC.Installers.PCLoadingScreenManager.ELoadingPhase;

namespace Tests
{
    /// <summary>The rules the start, save and load jobs rest on.</summary>
    public class GameRulesTests
    {
        [Fact]
        public void LoadingProgressIsWeightedByPhase()
        {
            Game.Reset();
            var manager = Asset<PCLoadingScreenManager>("PCLoadingScreenManager");
            var progress = new List<float>();
            manager.OnLoadingProgress += (_, value) => progress.Add(value);
            // The phases named here are the only ones weighed, and each progress event reports the
            // total across them.
            manager.SetLoadingPhases(Phase.StartLoading, Phase.LoadingScenes, Phase.FinalizeLoading);
            manager.SetLoadingProgress(Phase.StartLoading, 1f);
            manager.SetLoadingProgress(Phase.LoadingScenes, 0.5f);
            manager.SetLoadingProgress(Phase.FinalizeLoading, 7f);
            // Finishing the first phase gives 1/6, and half of the second brings the total to 3/6.
            // The out-of-range 7 on the last phase must still end at exactly 1.
            Assert.Equal(new[] { 1f / 6, 3f / 6, 1f }, progress);
        }

        [Fact]
        public void LoadReadsRevisionBoundsAndLevelGeneratorFromMeta()
        {
            string data = Game.NewDataFolder();
            Game.RunIn(data, Loader, Lines(Generate, Play, new object[] { "key F5", "wait 10" }));
            EditMeta(data, meta =>
            {
                // With this key removed, the load must log it as missing and still read the rest.
                meta.Remove("CreatedFromRevisionNumber");
                meta["RevisionNumber"] = "5";
                // The bounds are stored as text and must come back as the tuple (2, 3, 40, 50).
                meta["CurrentGameplayBounds"] = "(2, 3, 40, 50)";
                meta["LevelGeneratorRulesetID"] = "Arid";
                meta["LevelGeneratorSeed"] = "9";
                // The squares are listed in the reverse of the generator's log order, and the log
                // must keep this order.
                meta["LevelGeneratorMapSquares"] = "PCMapSquare_Dunes,PCMapSquare_Canyon";
            });
            (int, Tuple<int, int, int, int>, string, int) read = default;
            string output = Game.RunIn(data, Loader, "wait 5", "click LoadButton", "wait 250", (Action)(() =>
            {
                var levelGenerator = Asset<PCLevelGeneratorManager>("Managers/PCLevelGeneratorManager");
                read = (PCGameController.LoadGameRevision, PCGameController.LoadLastGameplayBounds, levelGenerator.CurrentMapRulesetAsset.Data.ID, levelGenerator.CurrentBaseSeed);
            }));
            Assert.Equal((5, Tuple.Create(2, 3, 40, 50), "Arid", 9), read);
            Assert.Contains("ReadLoadMeta: cannot find meta key [CreatedFromRevisionNumber]", output);
            Assert.Contains("PCLevelGeneratorController: map squares [PCMapSquare_Dunes, PCMapSquare_Canyon]", output);
        }

        [Fact]
        public void SavesAndLoadsAreRefusedWithTheirReason()
        {
            string data = Game.NewDataFolder();
            string output = Game.RunIn(data, Loader, Lines(Generate, Play, new object[]
            {
                "key F9", "key F5", "key F5", "wait 10",
                (Action)(() => EditMeta(data, meta => meta["Mods"] = "MissingMod")), "key F9", "wait 5",
            }));
            Assert.Contains("[Error] Save file do not exist yet. Use F5 button to make quick save.", output);
            Assert.Contains("[Warning] Can't save now! Reason: CanLoad: SerializationManager.Saving, SerializationManager.Saving", output);
            Assert.Contains("[Error] Mods are not available!", output);
            // None of the refused loads may start loading a game.
            Assert.DoesNotContain("Load Game...", output);
        }

        [Fact]
        public void LevelGeneratorSectionsFollowTheSeed()
        {
            Game.Reset();
            var manager = Asset<PCLevelGeneratorManager>("Managers/PCLevelGeneratorManager");
            manager.CurrentMapRulesetAsset = Asset<PCMapRulesetAsset>("LevelGenerator/Rulesets/Temperate");
            string Sections(int seed)
            {
                // Setting the seed and regenerating the sections returns the map squares as save
                // data, one string per seed.
                manager.CurrentBaseSeed = seed;
                manager.LevelGeneratorLoader.GenerateTerrainSections();
                return manager.GenerateMapSquaresSaveData(null);
            }

            // Two passes over seeds 0 to 19 must give identical strings, so the output depends
            // only on the seed.
            Assert.Equal(Enumerable.Range(0, 20).Select(Sections), Enumerable.Range(0, 20).Select(Sections));
            // Different seeds must not all give the same squares.
            Assert.True(Enumerable.Range(0, 20).Select(Sections).Distinct().Count() > 1);
            // Each result names two different squares, separated by a comma.
            Assert.All(Enumerable.Range(0, 20).Select(Sections), s => Assert.Equal(2, s.Split(',').Distinct().Count()));

            string saveData = Sections(4);
            // Parsing the save data back must give the same square assets, in order, as the
            // sections just generated.
            Assert.Equal(manager.LevelGeneratorLoader.TerrainSections.Select(s => s.MapSquareAsset), manager.GetMapSquaresFromSaveData(saveData).Select(s => s.MapSquareAsset));
        }
    }
}
