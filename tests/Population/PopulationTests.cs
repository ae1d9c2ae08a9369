/*
 * Drives the citizen manager inside a running game and checks the results: headcounts, sickness
 * and deaths, tribe arrivals and splits, unrest, relations, leaders, needs, and a save and load.
 * Each test passes the loader arguments and a script to Game.Run. The script is the default game's
 * lines followed by code blocks that run between frames, with the Day sequence placed between
 * blocks so that a day's end passes. The static properties fetch the manager asset again on every
 * access, so each block sees the state of the current run after the engine reset.
 */
using System;
using System.Linq;
using PC.Citizens;
using UnityEngine;
using Xunit;
using static Tests.GameKit;

namespace Tests
{
    /// <summary>The population model, as the console's population commands drive it.</summary>
    public class PopulationTests
    {
        /// <summary>A day ends: from the tick before the rest phase to past it.</summary>
        private static readonly object[] Day = { (Action)(() => (TimeManager.GetState().CurrentTick, Time.timeScale) = (15, 12)), "wait 5", (Action)(() => Time.timeScale = 1) };

        /// <summary>
        /// This is an expression-bodied property, so it is looked up anew each time and never holds
        /// an instance from an earlier run.
        /// </summary>
        private static PCCitizenManager Citizens => Asset<PCCitizenManager>("Managers/PCCitizenManager");
        private static PCCitizenManagerState State => Citizens.GetState();
        /// <summary>
        /// This is the first tribe in the manager's list, which the tests treat as the starting
        /// tribe; the split below keys it as "Drifters".
        /// </summary>
        private static PCCitizenTribe Drifters => Citizens.GetTribes()[0];
        /// <summary>
        /// Single throws if the tribe has no need with this id or has more than one, so a misspelt
        /// id fails the test instead of reading zero.
        /// </summary>
        private static float Need(string id) => Drifters.Needs.Single(n => n.ID == id).Satisfaction;

        [Fact]
        public void CitizensComeGoSickenAndHeal()
        {
            string output = Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                var citizens = Drifters.TribeCitizensManager;
                // Growing the tribe to 15 returns the citizens that were added; three were added,
                // so the default game starts this tribe at 12.
                Assert.Equal(3, citizens.SetCitizenCountTo(15, out _).Count());
                citizens.SetCitizenCountTo(10, out var removed);
                // Shrinking to 10 reports the 5 removed through the out list. The all-tribe total
                // is also 10, so no other tribe holds citizens yet.
                Assert.Equal((5, 10), (removed.Count, Citizens.GetTotalCitizenCount()));
                citizens.CONSOLE_MakeCitizensSick(4, 30);
                // Two of the sick citizens are cured before the second, larger sickness call.
                Drifters.Citizens.FindAll(c => c.CitizenDiseaseManager.IsSick()).Take(2).ToList().ForEach(c => c.CitizenDiseaseManager.Cure(true));
                citizens.CONSOLE_MakeCitizensSick(20, 80);
                // Immortality stays on through the first day, so the count still reads 10 after
                // it; the second block switches it off before the second day.
                Citizens.ToggleCitizensImmortality();
            }) }, Day, new[] { Act(() =>
            {
                Assert.Equal(10, Citizens.GetTotalCitizenCount());
                Citizens.ToggleCitizensImmortality();
            }) }, Day, new[] { Act(() => Assert.Equal((4, 11), (Citizens.GetTotalCitizenCount(), State.CumulativeKilledCitizenCount))) }));
            // The epidemic message is written to standard output, which Game.Run captures and
            // returns.
            Assert.Contains("An epidemic broke out in Cluster", output);
        }

        [Fact]
        public void TribesMeetArriveMergeSplitAndLeave()
        {
            Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                // Exactly one encounter tribe is waiting: the first pull succeeds and the second
                // finds none.
                Assert.True(State.TryPullOutEncounterTribe(out var travelers) && !State.TryPullOutEncounterTribe(out _));
                travelers.TribeCitizensManager.AddCitizens(2);
                var split = State.HowManyAssignTravelersByTribeId(14);
                // After two citizens are added, assigning 14 travelers gives 12 to the encounter
                // tribe and 2 to Drifters.
                Assert.Equal((12, 2), (split[travelers.GetId()], split["Drifters"]));
                State.DebugModePresetTribes = true;
                State.ArriveTribe(5, out var arrived);
                // With preset tribes on, the arrival is whichever of Ironhold and Vanguard is not
                // already the traveling tribe.
                Assert.Equal(new[] { "Ironhold", "Vanguard" }.First(id => id != travelers.GetId()), arrived.GetId());
                State.AssimilateTribe(arrived, Drifters);
                // Assimilation moves every arrived citizen into Drifters (12 + 5 = 17) and leaves
                // the arrived tribe empty.
                Assert.Equal((17, 0), (Drifters.Citizens.Count, arrived.Citizens.Count));
                State.EmergeTribe(30, out var emerged);
                // After the emerge call, Drifters and the travelers keep one citizen each, and the
                // new tribe takes 17.
                Assert.Equal((1, 1, 17), (Drifters.Citizens.Count, travelers.Citizens.Count, emerged.Citizens.Count));
                State.ArriveTribe(3, out var joined);
                State.ArriveTribe(3, out var refused);
                // Of two arrivals of 3, only the first succeeds; the second gives null. Four
                // tribes are active afterward.
                Assert.True(joined && refused == null && Citizens.GetActiveTribes().Count == 4);
                // The exile takes effect by the end of the next day, which drops the active count
                // to 3.
                emerged.PrepareTribeToExile();
            }) }, Day, new[] { Act(() => Assert.Equal(3, Citizens.GetActiveTribes().Count)) }));
        }

        [Fact]
        public void UnrestRelationsLeadersAndComments()
        {
            string output = Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                var unrest = Drifters.TribeUnrest;
                unrest.CONSOLE_SetUnrestTo(150);
                // Setting 150 is clamped to 100.
                Assert.Equal(100, unrest.UnrestValue);
                unrest.CONSOLE_SetUnrestTo(-5, false);
                new[] { "Grieving", "Grieving", "Lost" }.ToList().ForEach(Drifters.TribeStatusManager.AddTribeStatus);
                // After unrest is set to -5 with the flag off, the two Grieving statuses bring
                // Unrest to 15. The unknown Lost status only logs the warning checked at the end.
                // A second Devout trait is refused.
                Assert.True(Drifters.Unrest == 15 && Drifters.TribeTraitsManager.AddTrait("Devout") && !Drifters.TribeTraitsManager.AddTrait("Devout"));

                State.ArriveTribe(4, out var arrived);
                var relation = Citizens.RelationManager.GetRelation(Drifters, arrived);
                relation.DEBUG_ChangeRelationValue(-300);
                // A -300 change clamps the value to -100. Six relations exist among the tribes now
                // present.
                Assert.True(Citizens.RelationManager.Relations.Count == 6 && relation.Value == -100 && relation.Change < 5);
                Citizens.RelationManager.DEBUG_UpdateAllChanges();
                // Change reaches 5 only after all changes are recomputed, so it lags the value
                // until this update.
                Assert.Equal(5f, relation.Change);

                var leaders = Drifters.TribeLeaderManager;
                // A leader from another tribe is refused, while Wyn from Drifters' own pool is
                // accepted.
                Assert.False(leaders.TryChangeTribeLeader(arrived.TribeLeader));
                Assert.True(leaders.TryChangeTribeLeader(leaders.GetLeaderFormPoolByID("Wyn")));
                leaders.AddLeaderToPool(Citizens.DuplicateLeader(arrived.TribeLeader));
                // The duplicate lands at pool index 2, and a lookup by the original leader's asset
                // id includes it.
                Assert.Contains(Drifters.LeadersPool[2], Citizens.GetLeaderByAssetIds(arrived.TribeLeader.GetId()));
                var comments = Asset<PCCitizenLeadersCommentsManager>("Managers/PCCitizenLeadersCommentsManager").GetState();
                Assert.True(!comments.DEBUG_ActivateComment("Mara_Wells") && comments.DEBUG_ActivateComment("Wyn_Quiet"));
                // Mara_Wells does not activate but Wyn_Quiet does, and the recorder's log then
                // opens with Wyn's day-0 line.
                Assert.StartsWith("Day 0 Wyn of Drifters: Quiet nights", comments.CommentsRecorder.GenerateLogsString());
            }) }));
            Assert.Contains("[Warning] There is no tribe status Lost", output);
        }

        [Fact]
        public void NeedsTakePercentagesWhenUnlockedAndDecayWhenOn()
        {
            Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                Citizens.SatisfyAllNeedsInAllTribes(30);
                Citizens.SatisfyBasicNeedsInTribe(Drifters, 60);
                Citizens.SatisfyNeedInTribe(Drifters, "Water", 140);
                Citizens.TurnOffInAllTribes("Food");
                // Water caps 140 at 100. Shelter holds the basic 60 and Leisure holds the general
                // 30, while Faith reads 100 even though every need was set to 30.
                Assert.Equal((100f, 60f, 30f, 100f), (Need("Water"), Need("Shelter"), Need("Leisure"), Need("Faith")));
                Citizens.UnlockNeedInTribe(Drifters, "Faith");
                // Faith is unlocked first, so setting it to 0 holds.
                Citizens.SatisfyNeedInAllTribes("Faith", 0);
            }) }, Day, new[] { Act(() => Assert.Equal((90f, 60f, 50f, 0f, 0), (Need("Water"), Need("Food"), Need("Shelter"), Need("Faith"), Drifters.Unrest))) },
                Day, new[] { Act(() => Assert.Equal(5, Drifters.Unrest)) }));
        }

        [Fact]
        public void PopulationSurvivesSaveAndLoadAndLivesOn()
        {
            // This summarises each tribe as name:count/sick/leader, then Drifters' Water and the
            // sum of all relation values, so one string compares the whole population.
            string Read() => string.Join(" ", Citizens.GetTribes().Select(t => $"{t.name}:{t.Citizens.Count}/{t.Citizens.Count(c => c.CitizenDiseaseManager.IsSick())}/{t.TribeLeader.GetName()}"))
                + $" {Need("Water")} {Citizens.RelationManager.Relations.Sum(r => r.Value)}";
            // Both runs use this folder, so the second run finds the first run's save.
            string saved = null, loaded = null, data = Game.NewDataFolder();
            Game.RunIn(data, Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                State.ArriveTribe(4, out var arrived);
                Citizens.RelationManager.GetRelation(arrived, Drifters).DEBUG_ChangeRelationValue(33);
                Drifters.TribeCitizensManager.CONSOLE_MakeCitizensSick(2, 5);
                Citizens.SatisfyNeedInTribe(Drifters, "Water", 70);
                // The read runs when the save event fires, so it captures the state that was
                // written.
                GameManager.EventAfterGameSaved += () => saved = Read();
            }), "key F5", "wait 10" }));
            // The second run loads from the menu and reads at once. After a day, Water has dropped
            // from 70 to 60, so decay resumes after the load.
            Game.RunIn(data, Loader, Lines(new[] { "wait 5", "click LoadButton", "wait 250", Act(() => loaded = Read()) }, Day, new[] { Act(() => Assert.Equal(60f, Need("Water"))) }));
            // Drifters has 12 citizens, 2 of them sick, under Mara; the next tribe is empty; the
            // arrival has 4; Water is 70; and relations sum to 33.
            Assert.Matches("^Drifters:12/2/Mara \\w+:0/0/\\w+ \\w+:4/0/\\w+ 70 33$", saved);
            Assert.Equal(saved, loaded);
        }
    }
}
