/*
 * Drives the default game's debug console through one scripted run per test. Play hands the game
 * "> " commands mixed with key, point, wait and screen lines and with Act callbacks that assert
 * live state between them, then checks the captured output for each expected string. The helpers
 * read resources, tribes, buildings and label text from the running scene. Tests that inspect
 * files written during the run, such as fps.csv, telemetry.log, saves or steam_achievements.json,
 * make their own data folder and pass it in.
 */
using System;
using System.IO;
using System.Linq;
using PC;
using PC.Buildings;
using PC.Citizens;
using PC.ContentLock;
using PC.GameEvents;
using PC.Laws;
using PC.Logistics;
using PC.Onboarding;
using PC.Quests;
using PC.TechTree;
using PC.TerrainGrid;
using PC.WorldView;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.GameKit;

namespace Tests
{
    /// <summary>The console's commands, typed as <c>&gt; Command args</c> into the default game's main scene.</summary>
    public class ConsoleTests
    {
        /// <summary>
        /// Wood starts at 0 in the default game, as the resource test shows (0 + 10 + 5 + 7 = 22),
        /// and the other Wood checks build on that.
        /// </summary>
        private static int Value(string id) => M<PCResourceManager>().GetResource(id).Value;
        private static PCCitizenManager Citizens => M<PCCitizenManager>();
        /// <summary>
        /// List index 0 is Drifters, while console commands call Drifters tribe 1 (the info line
        /// reads index=1 id=Drifters), so console indexes are one higher than list indexes.
        /// </summary>
        private static PCCitizenTribe Drifters => Citizens.GetTribes()[0];
        private static PCBuildingManagerState Buildings => M<PCBuildingManager>().GetState();
        /// <summary>
        /// GameObject.Find only finds active objects, so a hidden or missing label makes
        /// GetComponent run on null and throw.
        /// </summary>
        private static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

        /// <summary>Runs the default game, then the lines; asserts that the output has each expected line.</summary>
        private static string Play(string data, object[] lines, params string[] expected)
        {
            // Carriage returns are removed so expected strings written with \n match whatever line
            // endings the run produced.
            string output = Game.RunIn(data ?? Game.NewDataFolder(), Loader, Lines(DefaultGame, lines)).Replace("\r", "");
            foreach (string line in expected)
            {
                // Strings starting with '[' (log lines), '"' (quoted screen text) or "screen" are
                // searched as given; any other gets the prefix, so "Unknown command: Nope" must
                // appear as "console: Unknown command: Nope". Each expected string must be
                // non-empty, since its first character is read.
                Assert.Contains(line[0] == '[' || line[0] == '"' || line.StartsWith("screen") ? line : "console: " + line, output);
            }

            return output;
        }

        [Fact]
        public void HelpKeyBindingRepeatSettingsAndMistakes()
        {
            // Wood must reach 15 from 0 through three +5 changes: the typed ChangeResourceBy, then
            // F7, bound by the CreateNewKeyBinding F7 before it, then F4, the repeat key. Blah
            // fails to parse as a key code and "fast" is refused as a speed.
            Play(null, new[] { "> help", "> HotKeysInfo", "> TribeCommandsInfo", "> Nope", "> IncreaseGameSpeed fast", "> CreateNewKeyBinding Blah",
                    "> CreateNewKeyBinding F7", "> ChangeResourceBy Wood 5", "key F7", "key F4", "> OpenGraphicSettings",
                    Act(() => Assert.True(Value("Wood") == 15 && IsLoaded("PCGraphicSettings"))) },
                "Help: HotKeysInfo()", "F4 - repeat last command", "CheckFormulaResult params: FormulaID (string)", "Unknown command: Nope",
                "Wrong parameters for IncreaseGameSpeed", "Exception parsing key code: Requested value 'Blah'",
                "Pick action to bind to key F7");
        }

        [Fact]
        public void DiagnosticsShowRequestsFpsTelemetryAndSeparateQuickSaves()
        {
            string data = Game.NewDataFolder();
            // IncreaseGameSpeed 500 leaves Time.timeScale at 100 and reports x100, so the speed is
            // capped at 100. With instant construction on, the wait lets the shelter at (64, 61)
            // finish, so executed requests fall from 1 to 0 and the destroy log reports its
            // executor.
            Play(data, new[] { "> IncreaseGameSpeed 500", Act(() => Assert.Equal(100, Time.timeScale)), "> IncreaseGameSpeed 1", "> LogCurrentRequests", "> LogLevelGenerator",
                    "> ToggleCitizensImmortality", "> ToggleExecutorsDestroyLog", "> ToggleInstantConstruction", "wait 40", "> LogCurrentRequests", "> ToggleExecutorsDestroyLog",
                    "> ToggleFPSCounter", "> ToggleWritingFpsInFile", "wait 3", "> ToggleWritingFpsInFile", Act(() => Assert.Equal("FPS 60", Text("FPSCounter"))),
                    "> TelemetryInfo", "> ToggleSeparateQuickSaves", "key F5", "wait 5",
                    Act(() => Assert.True(File.Exists(SavePath(data, "QuickSave_" + M<PC.SaveLoad.PCSaveSlotsManager>().GetState().CurrentGameID)))) },
                "Game speed increased x100\nconsole: Game speed increased x1\n", "Executed requests: 1", "Construction of Shelter at (64, 61): 90 ticks left", "This level is not generated",
                "CitizenImmortality True", "Executor destroy log set to: True", "[Log] Executor destroyed: Construction of Shelter",
                "Executed requests: 0", " State: ON", "Separate Quick Save set to: True");
            // Separate quick saves are on, so F5 wrote a QuickSave file and the default save path
            // stays empty.
            Assert.True(File.ReadAllLines(Path.Combine(data, "fps.csv")).Length >= 3 && !File.Exists(SavePath(data)));
        }

        [Fact]
        public void ResourcesAndInfluenceChangeAndRefuseWhatIsOutOfRange()
        {
            // Wood: 0 + 10 + 5 + 7 = 22, while Electronics gets only the 5 from ChangeAllBy, so
            // the unlocked-only change skips it. SetAllTo0 then ChangeAllBy100 leave Wood at 100;
            // SetAllTo 3 leaves it at 3. Influence holds 70, and 170 is refused as outside 0-100.
            string output = Play(null, new[] { "> ChangeAllUnlockedResourcesBy 10", "> ChangeAllBy 5", "> ChangeResourceBy Wood 7", "> ChangeResourceBy Gold 7",
                    Act(() => Assert.Equal((22, 5), (Value("Wood"), Value("Electronics")))), "> SetAllTo0", "> ChangeAllBy100", "> SetResourceTo Plastic 4", "> SetResourceTo Gold 1",
                    Act(() => Assert.Equal((100, 4), (Value("Wood"), Value("Plastic")))), "> SetAllTo 3", "> AddInfluence -100", "> SetInfluence 70", "> SetInfluence 170",
                    Act(() => Assert.Equal((3, 70), (Value("Wood"), GameManager.InfluenceManager().Influence))) },
                "There isn't such resource as Gold!", "Set all resources values to 3", "Influence set to 70", "value need to be in range 0-100");
            Assert.DoesNotContain("Influence set to 170", output);
        }

        [Fact]
        public void SuppliesOfTheSelectedTileAndTheWholeMap()
        {
            PCResourceDepositInstance Deposit(int x, int y) => Tile(x, y).Content.TileResource ?? Tile(x, y).Content.GetResource();
            int Amount(PCResourceDepositInstance deposit, string id) => deposit.ResourceDepositsCollection.Amounts.Single(a => a.Resource.GetId() == id).Amount;
            // The first ReplenishFocused has nothing selected and gets the select-a-deposit reply;
            // after clicking (60, 66) and taking 30 GoodWater, the second one runs on that
            // selection. ToggleDepletion is switched on, checked and switched off again.
            Play(null, new[] { "> ReplenishFocused", "point 60 66", "key Mouse0", Act(() => Deposit(60, 66).ResourceDeposit.AddResource("GoodWater", -30)),
                    "> ReplenishFocused", "> ToggleDepletion", Act(() => Assert.True(M<PCResourceDepositManager>().AreSuppliesUnDepletable)), "> ToggleDepletion",
                    "> SetSelectedRefreshDuration 1", Act(() =>
                    {
                        Assert.Equal(40, Amount(Deposit(60, 66), "GoodWater"));
                        Assert.All(Deposit(60, 66).ResourceDeposit.Asset.Data.DepositReplenishRate, rate => Assert.Equal(2, rate.Item3));
                        Deposit(70, 62).ResourceDeposit.AddResource("Plastic", -30);
                    }), "point 70 62", "key Mouse0", "> SetSelectedRefreshDuration 1", "> InstantScavenge", "point 72 66", "key Mouse0", "> InstantScavenge",
                    "point 63 67", "key Mouse0", "> AddResourceToPile Plastic 7", "> ReplenishAll", "> RevealFogOfWar", Act(() =>
                    {
                        // The first InstantScavenge, with (70, 62) still selected, is expected to
                        // get the select-a-structure reply; the second, after clicking (72, 66),
                        // empties every amount there.
                        Assert.True(Deposit(72, 66).ResourceDepositsCollection.Amounts.All(a => a.Amount == 0) && Value("Plastic") == 20);
                        Assert.Equal((7, 0), (Amount(Tile(63, 67).Content.TileResource, "Plastic"), Amount(Deposit(70, 62), "Plastic")));
                        // 128 * 128 = 16384 revealed tiles, so RevealFogOfWar uncovers the whole
                        // 128-by-128 grid.
                        Assert.Equal(128 * 128, PCTerrainGridController.Instance.TerrainGridFogOfWarController.RevealedTiles.Count);
                    }) },
                "You should select resource deposit first", "Supplies are undepletable True", "Resource is not replenishable",
                "You should select structure with deposite first!", "Fog of war has ben revealed");
        }

        [Fact]
        public void PopulationSicknessHealingAndTheLastDeath()
        {
            string data = Game.NewDataFolder();
            int Sick() => Citizens.GetActiveTribes().Sum(t => t.Citizens.Count(c => c.CitizenDiseaseManager.IsSick()));
            // Drifters go to 4, then 4 + 2 = 6. MakeSick makes 3 sick and HealTribe heals one,
            // leaving 2; with Drifters the only active tribe, the all-tribes sickness adds 2 and
            // HealAll heals one, leaving 3. After EndEpidemic, tick 15 at time scale 12 lets the
            // every-day addition of 2 bring the total to 8. MakeSick 9 names a missing tribe and
            // logs ArgumentOutOfRangeException; RemoveAll removes all 8.
            Play(data, new[] { "> ShowActiveTribesInfo", "> SetCitizensInTribeTo 1 4", "> ChangeCitizensInTribeBy 1 2", "> MakeSick 1 3 40", "> HealTribe 1 1",
                    Act(() => Assert.Equal(2, Sick())), "> MakeSickCountInAllActiveTribes 2 30", "> HealAll 1", Act(() => Assert.Equal(3, Sick())), "> EndEpidemic", "> CrimeInfo",
                    "> AddCitizensEveryXDays 2 1", Act(() => (TimeManager.GetState().CurrentTick, Time.timeScale) = (15, 12)), "wait 5",
                    Act(() => Assert.True(Sick() == 0 && Citizens.GetTotalCitizenCount() == 8)), "> MakeSick 9 1 1", "> RemoveAll" },
                "index=1  id=Drifters name=Drifters", "ALL: ", "Drifters citizens changed to 6", "----Cluster1",
                "2 Citizens will be added to random tribe every 1 days", "[Error] System.ArgumentOutOfRangeException", "Remove 8 citizens");
            // Removing the last citizens ends the game, so the telemetry log must record gameOver
            // true.
            Assert.Contains("\"gameOver\":true", File.ReadAllText(Path.Combine(data, "telemetry.log")));
        }

        [Fact]
        public void TribesArriveEmergeMergeAndLeave()
        {
            int Total() => Citizens.GetTotalCitizenCount();
            int total = 0;
            // Drifters start with 12 citizens ("0 sick of 12" on the diseases screen), so
            // accepting travellers must raise the total above 12. EmergeTribe splits off a tribe
            // of 2 to 6 without changing the total; three more arrivals bring the active count to
            // 4. After AssimilateTribe 3 1 and ExileTribe 1, 3 tribes remain and Drifters are only
            // marked prepared to exile; index 0 fails.
            Play(null, new[] { "> SetPresetTribesDebugModeON", Act(() => Assert.True(Citizens.GetState().DebugModePresetTribes)), "> SetPresetTribesDebugModeOFF",
                    "> EncounterTravelers_DoNotAccept", "> EncounterTravelers_DoNotAccept", "> EncounterTravelers_Accept", Act(() => Assert.True((total = Total()) > 12)), "> EmergeTribe",
                    Act(() => Assert.True(Total() == total && Citizens.GetActiveTribes().Count == 2 && Citizens.GetActiveTribes()[1].Citizens.Count is >= 2 and < 7)), "> ArriveTribe",
                    "> EmergeTribe", "> AddRandomTribe", Act(() => Assert.True(Total() > total && Citizens.GetActiveTribes().Count == 4)), "> AssimilateTribe 3 1", "> ExileTribe 1",
                    "> ExileTribe 0", Act(() => Assert.True(Citizens.GetActiveTribes().Count == 3 && Drifters.PreparedToExile)) },
                "no tribe travelers", "[Warning] No tribe can join the community", "Random tribe added !", "[Error] System.ArgumentOutOfRangeException");
        }

        [Fact]
        public void TribeAttributesRelationsLeadersAndComments()
        {
            // Unrest 500 is clamped to 100, per the expected reply, and SetUnrestToAll brings
            // Drifters and the second tribe to 20. ChangeRelation 1 9 names a missing tribe and is
            // refused. Nobody is no known leader, so only Mara joins the pool, and the leader
            // change reports Mara to Wyn.
            string output = Play(null, new[] { "> SetCitizensInTribeTo 2 5", "> AddStatusToTribe 1 Grieving", "> AddTraitToTribe 1 Curious", "> SetTribeUnrestTo 1 500", "> SetUnrestToAll 20",
                    "> TryGetNextExpTier 1", "> ChangeRelation 1 9 40", "> ChangeRelation 1 2 40", "> Relations_RecalculatePredictions", "> TribesRelations",
                    "> TribesRelationsBrackets", "> ToggleDisplayDebugTribeRelationsValues", "> TribesRelationsBrackets", "> ToggleDisplayDebugTribeRelationsValues",
                    "> AddLeaderToTribe 1 Mara", "> AddLeaderToTribe 1 Nobody", "> ChangeTribeLeader 1 Wyn", "> ActivateCommentWithID Wyn_Quiet", "> ActivateCommentWithID Nope",
                    "> ActivateRandomComment", "> Logs_InGameComments", Act(() =>
                    {
                        Assert.True(Drifters.Statuses.Contains("Grieving") && Drifters.Traits.Contains("Curious") && Drifters.LeadersPool.Any(l => l.GetId() == "Mara"));
                        Assert.Equal((20, 20), (Drifters.Unrest, Citizens.GetTribes()[1].Unrest));
                    }) },
                "Added status with ID Grieving to tribe Drifters", "Drifters unrest was set to 100", "Unrest set to 20 for all active tribes", "[Log] Drifters reached experience tier 1",
                "Tribes indexes are incorrect", "Relation between: Drifters and ", "[Warning] Couldn't add leader Nobody.",
                "Drifters changed leader from Mara to Wyn ", "ActivateCommentWithID: Comment with ID 'Wyn_Quiet'", "ActivateCommentWithID: Failed",
                "Day 0 Wyn of Drifters: Quiet nights are the best ones.");
            // The plain table shows '-' and Warm for Drifters; with debug values on, the bracket
            // reads Warm 40, matching ChangeRelation 1 2 40, then a parenthesis. (.|\n)* lets the
            // match span the lines between.
            Assert.Matches("Drifters +- +Warm\n(.|\n)*Drifters +-Warm 40 \\(", output);
        }

        [Fact]
        public void TribeStatisticTablesShowOnTheHud()
        {
            string[] tables = { "Population", "CommonCitizens", "TotalCommonCitizens", "SickCount", "IdleCount", "Relations", "RelationsChanges", "RelationsDestinations",
                "RelationsBrackets", "RelationsDestinationBrackets", "Collaborations" };
            // Prepend adds at the front, so MakeSick 1 2 40 runs first and SetCitizensInTribeTo 2
            // 3 second, both before the table commands. The Act runs after the last table,
            // Collaborations, and TribesPopulation with an argument is refused.
            string output = Play(null, tables.Select(t => (object)("> Tribes" + t)).Prepend("> SetCitizensInTribeTo 2 3").Prepend("> MakeSick 1 2 40")
                    .Append(Act(() => Assert.StartsWith("ExtractionCollaboration\n", Text("TableText")))).Append("> TribesPopulation 3").ToArray(),
                "[Log] SickCount\nDrifters           2\n", "[Log] RelationsBrackets\n            Drifters",
                "Wrong parameters for TribesPopulation");
            // CommonCitizens prints as a grid with Drifters and the second tribe as rows and
            // columns and '-' where a tribe meets itself.
            Assert.Matches("CommonCitizens\n +Drifters +\\w+\nDrifters +- +6\n\\w+ +3 +-\n", output);
        }

        [Fact]
        public void NeedsAreSatisfiedToggledAndUnlocked()
        {
            // Each need prints as the first two letters of its id, '-' if off, '!' if locked, then
            // satisfaction: "Fa!100" is a locked Faith at 100, "Le-60" a turned-off Leisure at 60.
            void Needs(string expected) => Assert.Equal(expected, string.Join(" ", Drifters.Needs.Select(n => n.ID[..2] + (n.Off ? "-" : "") + (n.Unlocked ? "" : "!") + n.Satisfaction)));
            // First check: all at 10, Water fully satisfied, Food 40 and Leisure 100 though 150
            // was asked, so satisfaction caps at 100; locked Faith keeps 100. Second check: Water
            // and Shelter read 50 because the all-tribes basic change came after the tribe's 20
            // and 60, Leisure keeps 60 as it is not basic, and Food was fully satisfied last.
            Play(null, new[] { "> ChangeAllNeedsSatisfactionInAllTribes 10", "> FullySatisfyNeedInTribe 1 Water", "> ChangeTheNeedSatisfactionInTribe 1 Food 40",
                    "> ChangeTheNeedSatisfactionInAllTribes Leisure 150", Act(() => Needs("Wa100 Fo40 Sh10 Le100 Fa!100")), "> ChangeBasicNeedsSatisfactionInTribe 1 20",
                    "> ChangeAllNeedsSatisfactionInTribe 1 60", "> ChangeBasicNeedsSatisfactionInAllTribes 50", "> FullySatisfyNeedInAllTribes Food", "> TurnOffNeedInTribe 1 Water",
                    "> TurnOffNeedInAllTribes Leisure", "> UnlockNeedInTribe 1 Faith", Act(() => Needs("Wa-50 Fo100 Sh50 Le-60 Fa100")), "> FullySatisfyBasicNeedsInTribe 1",
                    "> ChangeAllNeedsSatisfactionInAllTribes 30", "> FullySatisfyAllNeedsInTribe 1", "> ChangeBasicNeedsSatisfactionInAllTribes", "> FullySatisfyBasicNeedsInAllTribes",
                    "> ChangeAllNeedsSatisfactionInAllTribes 5", "> FullySatisfyAllNeedsInAllTribes", "> TurnOnNeedInTribe 1 Water", "> TurnOnNeedInAllTribes Leisure",
                    "> UnlockAllNeedsInTribe 1", "> UnlockAllNeedsInAllTribes", "> FullySatisfyNeedInTribe 1 Gold", Act(() => Needs("Wa100 Fo100 Sh100 Le100 Fa100")) },
                "Leisure need satisfaction was changed to 150% in all tribes", "[Warning] There is no need Gold",
                "all needs were unlocked in all tribes");
        }

        [Fact]
        public void BuildingsRoadsAndTheRadio()
        {
            // LogIDAndPosition first has nothing selected; after clicking (64, 61) it names the
            // Shelter there, which InstantlyFinishBuildingSelected then builds. The radio, set to
            // Defined Wave 2, finds it once search time is skipped.
            Play(null, new[] { "> LogIDAndPosition", "point 64 61", "key Mouse0", "> LogIDAndPosition", "> InstantlyFinishBuildingSelected", "> UnlockAllBuildings",
                    "> UnlockAllRoads", "> ToggleInstantConstruction", "> UpgradeFirstEncampmentToWarehouse", "> SkipSearchTime", "> SkipMarchTime", "> RequestDefinedWave 2",
                    "> SkipSearchTime", "> RequestAnyMarch", "> RequestAnyEntry", Act(() =>
                    {
                        // Workshop's perk stays locked despite UnlockAllBuildings, while
                        // Warehouse's is unlocked.
                        Assert.True(Buildings.Buildings.Single(b => b.GetAssetID() == "Warehouse").PerkUnlocked && !Buildings.Buildings.Single(b => b.GetAssetID() == "Workshop").PerkUnlocked);
                        Assert.True(M<PCLogisticManager>().GetAllRoads().Values.All(r => r.PerkUnlocked || !r.Asset.Data.Constructable) && Buildings.InstantConstruction);
                        Assert.Null(Buildings.CreatedStructures.EncampmentInstance);
                    }) },
                "You should select building first!", "Selected building ID: [Shelter]", "(X: 64, Y: 61)", "[Log] Shelter was built", "[Error] Workshop isn't Active",
                "[Log] Encampment upgraded to Warehouse", "Search time was skipped",
                "Radio is set to Defined Wave 2 Request", "[Log] Wave 2 found by the radio");
        }

        [Fact]
        public void EventsChoicesHistoryAndCityFlags()
        {
            // With events disabled, a wait at speed 100 must activate no event. Traders is refused
            // on Wood 0/20 and activates once Wood is set to 20.
            Play(null, new[] { "> DisableEvents", "> IncreaseGameSpeed 100", "wait 30", "> IncreaseGameSpeed 1", Act(() => Assert.DoesNotContain(M<PCGameEventsManager>().GetState().Events, e => e.Activated)),
                    "> EnableEvents", "> EnqueueMiniEventsInvoke", "> EnqueueEventsInvoke", "> TryEventByID Nope", "> TryEventByID Traders", "> SetResourceTo Wood 20",
                    "> TryEventByID Traders", "> StartEventByID_AndGetRandomCrash Council", "> AddCityFlag Visitors", "> RemoveCityFlag Drought",
                    "> SimulateIdeologyCombinationChoice NewWorld_Libertarianism", "> SimulateIdeologyCombinationChoice nope", "> IdeologyCombinationChoicesInfo", "> LogsHistory",
                    Act(() => Assert.True(GameManager.FlagsController().HasCityFlag("Visitors") && !GameManager.FlagsController().HasCityFlag("Drought"))) },
                "[Log] City flag added: DogAdopted", "[Nope] Event with this ID doesn't exist!", "[Traders] Resource Wood 0/20", "[Traders] Event activated",
                "[Council] Event activated", " NewWorld_Libertarianism (main) 2", "Day 4: StrayDog", "Day 4: Traders");
        }

        [Fact]
        public void QuestsStartSkipAndKeepPromises()
        {
            // With no quest active, the skip gets "No Active Quests", and Garden can't start
            // without 10 GoodWater. Block mode makes RadioRepair unavailable; once it is off,
            // RadioRepair starts and skipping it counts as Mara's promise kept. Take(1) limits the
            // completion check to the first quest.
            Play(null, new[] { "> SkipCurrentQuest", "> StartQuest Nope", "> TryStartQuest Garden", "> StartQuest Scavenge", "> SkipQuestWithId Shelter", "> SkipCurrentQuest",
                    "> RemoveContentLock PromiseQuests", "> BlockNewQuestsModeON", "> TryStartQuest RadioRepair", "> BlockNewQuestsModeOFF", "> TryStartQuest RadioRepair",
                    "> SkipQuestWithId RadioRepair", "> PromiseQuestsLog", Act(() => Assert.All(M<PCQuestManager>().GetState().Quests.Take(1), q => Assert.True(q.Completed))) },
                "No Active Quests", "[Nope] Quest with this Id doesn't exist!", "[Garden] Resource GoodWater 0/10", "[Scavenge] Quest activated", "No active Quest with [Shelter] id",
                "QuestManager debug mode set to [AllPromiseQuestUnavailable]", "[RadioRepair] Promise quests are unavailable",
                "Day 0: Mara asked for RadioRepair", "Mara's promise RadioRepair kept");
        }

        [Fact]
        public void LawsAndTheirCooldown()
        {
            PCLawManagerState Laws() => M<PCLawManager>().GetState();
            // Rationing for 5 tribes is refused; after the Laws lock is removed it is established
            // for one tribe, adds the Law_Rationing flag and sets a cooldown end tick above 0.
            // ZeroLawCooldown resets it, and the second toggle re-enables the establish cooldown.
            Play(null, new[] { "> TryActivateLawByID Nope", "> TryActivateLawByID Assembly", "> TryEstablishLawForTribesCount Rationing 5", "> RemoveContentLock Laws", "> TryEstablishLawForTribesCount Rationing 1",
                    Act(() => Assert.True(Laws().CooldownEndTick > 0)), "> ZeroLawCooldown", Act(() => Assert.Equal(0, Laws().CooldownEndTick)), "> ToggleLawEstablishCooldown",
                    Act(() => Assert.True(Laws().EstablishLawCooldownDisabled)), "> ToggleLawEstablishCooldown" },
                "Could not activate Law with ID: Nope!", "Law Assembly activated", "Not enough active tribes to select", "[Log] City flag added: Law_Rationing",
                "Establish Law cooldown toggled DISABLED", "Establish Law cooldown toggled ENABLED");
        }

        [Fact]
        public void UnlocksAndCheatPresets()
        {
            bool Unlocked(string perk) => M<PCTechTreeManager>().GetState().PerksById[perk].Unlocked;
            float Floor() => RTS_Camera.Instance.minCameraHeight;
            // The Construction category unlocks Workshops but not Warehouses, and removing Laws
            // leaves PromiseQuests as the only lock. The basic preset gives 100 GoodWater but no
            // Electronics; DisableAllQuickTestObstructors sets the camera floor to 10 and the
            // Saurian modes lower it to 2.
            Play(null, new[] { "> UnlockPerk Nope", "> UnlockPerk Electronics", "> UnlockAllPerksInCategory Construction", Act(() => Assert.True(Unlocked("Workshops") && !Unlocked("Warehouses"))),
                    "> RemoveContentLock Nope", "> RemoveContentLock Laws", Act(() => Assert.Equal(new[] { PCContentLockManagerState.EContentLockType.PromiseQuests }, M<PCContentLockManager>().GetState().Locks)),
                    "> RemoveAllContentLocks", "> UnlockEverythingAndAddBasicResources", Act(() => Assert.True(Unlocked("Warehouses") && Value("GoodWater") == 100 && Value("Electronics") == 0)),
                    "> UnlockEverythingAndAddResources", "> DisableAllQuickTestObstructors", Act(() => Assert.True(M<PCLawManager>().GetState().EstablishLawCooldownDisabled && Floor() == 10)),
                    "> SaurianDebugMode", Act(() => Assert.Equal(2, Floor())), "> SaurianDebugMode_WithPerks", "> SaurianDebugMode_WithPerksAndWarehouse",
                    Act(() => Assert.True(Floor() == 2 && !M<PCGameEventsManager>().GetState().EventsEnabled && Value("Wood") == 50100)) },
                "[Warning] Unknown perk: Nope!", "Electronics perk unlocked", "[Warning] Unknown content lock type: Nope!",
                "Fog of war has ben revealed", "Camera Zoom Limit Toggled", "[Log] Encampment upgraded to Warehouse");
        }

        [Fact]
        public void LogsFormulasOnboardingAndTheStoryEnd()
        {
            string data = Game.NewDataFolder();
            // With 10 GoodFood, FoodPerDay gives 2.5. The Laws sequence plays, is refused on the
            // next trigger, and plays again after all are marked unseen; RestoreOnboarding then
            // clears the seen list.
            string output = Play(data, new[] { "> SetResourceTo GoodFood 10", "> CheckFormulaResult FoodPerDay", "> CheckFormulaResult Nope", "> StartChapterWithId Growth",
                    "> StartChapterWithId Nope", "> DailyLogs Chapters|Quests", "> TriggerOnboardingSequenceById Laws", "wait 70", "> TriggerOnboardingSequenceById Laws",
                    "> OnboardingMarkAllSeqAsUnseen", "> TriggerOnboardingSequenceById Laws", "wait 70", "> RestoreOnboarding",
                    Act(() => Assert.Empty(M<PCOnboardingSequenceManager>().GetState().SeenSequences)), "> StartChapterWithId Epilogue" },
                "Formula 'FoodPerDay' result: 2.5", "[Warning] There is no formula Nope", "[Warning] There is no story chapter Nope", "[Chapters] Day 0: Growth",
                "[Quests] no logs", "[Warning] Onboarding sequence Laws is not triggered", "[Log] Achievement unlocked: ach_leaders_of_men");
            // Split gives one more piece than there are separators, so Length - 1 counts
            // occurrences: 2 onboarding logs, from the first and third triggers.
            Assert.Equal(2, output.Split("[Log] Onboarding: ").Length - 1);
            Assert.Contains("\"gameOver\":false", File.ReadAllText(Path.Combine(data, "telemetry.log")));
        }

        [Fact]
        public void WeatherViewInputLocalizationDebugLayoutsAudioAndAchievements()
        {
            string data = Game.NewDataFolder();
            PCDayPhaseSettingsManager Weather() => PCDayPhaseSettingsManager.Instance;
            // "maybe" is no boolean and is refused. SetPermanentRain false clears rain in every
            // day phase and sets the override to false; ResetPermanentRain returns it to null. The
            // zoom toggle sets floor 2, minimum zoom 8 and speed 5; toggling back gives minimum
            // zoom 20. ClearAllAchievements leaves an empty JSON array in steam_achievements.json.
            string output = Play(data, new[] { "> SetRainForNextPhase maybe", "> SetRainForNextPhase true", "> IncreaseGameSpeed 20", "wait 30", "> SetPermanentRain false",
                    Act(() => Assert.True(Weather().RainDuringDayPhase.Values.All(rain => !rain) && Weather().DebugRainOverride == false)), "wait 30", "> ResetPermanentRain",
                    "> IncreaseGameSpeed 1", "> ToggleCameraZoomLimit", Act(() => Assert.Equal((2f, 8f, 5f), (RTS_Camera.Instance.minCameraHeight, RTS_Camera.Instance.minZoom, RTS_Camera.Instance._minZoomkeyboardMovementSpeed))),
                    "> ToggleCameraZoomLimit", "> ToggleHideUiWithEnabledKeyboardInputs", Act(() => Assert.True(GameObject.Find("Hud") == null && RTS_Camera.Instance.minZoom == 20 && Weather().DebugRainOverride == null)),
                    "> TogglePrintLocalizationKeys", "> ShowActiveTribesInfo", "> TogglePrintLocalizationKeys", "> DebugUI_Events", "> DebugUI_CurrentQuest", "> DebugUI_WaitingQuests",
                    "> DebugUI_InGameComments", "> DebugUI_Logistics", "> DebugUI_Diseases", "> ShowIconDebugWindow", "screen", "> MasterVolume 0.4", "> ToggleDebugInfo",
                    "> StartChapterWithId Epilogue", "> ClearAchievementsWithId ach_leaders_of_men", "> ClearAllAchievements",
                    Act(() => Assert.Equal(("Master volume 0.4, game sounds on", "[]"), (Text("AudioDebugInfo"), File.ReadAllText(Path.Combine(data, "steam_achievements.json"))))),
                    "> EnableContextlessInput", "point 64 61", "key Mouse0", "> LogIDAndPosition", "key F5", "wait 5" },
                "Wrong parameters for SetRainForNextPhase", "[Log] Rain starts in the", "[Log] Rain stops in the",
                "index=1  id=Drifters name=[TRIBES_Drifters_Name] Drifters", "screen: text ListText \"Events\\nDrought ready", "\"Quests\\nnone\"", "\"WaitingQuests\\nScavenge can start",
                "\"InGameComments\\nMara_Wells by Mara", "\"Executed requests: 1\\nConstruction of Shelter", "\"Diseases\\nDrifters: 0 sick of 12\"", "screen: text Title \"UI icons\"",
                "Master volume changed to 0.4", "Achievement with id ach_leaders_of_men cleared.", "Achievements cleared.", "You should select building first!");
            // After EnableContextlessInput, F5 writes the default save, unlike the diagnostics
            // run, where separate quick saves send it to a QuickSave file.
            Assert.True(File.Exists(SavePath(data)));
        }
    }
}
