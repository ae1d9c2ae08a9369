/*
 * Drives events, quests and promises, laws, content locks, perks, formulas and onboarding between
 * frames of a running game, then checks that story state survives a save and load. The static
 * helpers fetch each manager through M on every access. Quest finds a quest by id with Single. Top
 * gives the id of a leader's highest-priority available main-chain promise quest, or null when
 * there is none. Assertions read the recorders, daily logs and captured output to confirm both
 * text and order.
 */
using System;
using System.Linq;
using PC;
using PC.Citizens;
using PC.ContentLock;
using PC.GameEvents;
using PC.Laws;
using PC.Onboarding;
using PC.Quests;
using PC.TechTree;
using Xunit;
using static Tests.GameKit;
using C = PC.Citizens.EIdeologyCombinationType;
using I = PC.Citizens.EIdeologyType;
using Lock = PC.ContentLock.PCContentLockManagerState.EContentLockType;

namespace Tests
{
    /// <summary>The story systems the console's story commands drive.</summary>
    public class StoryTests
    {
        private static PCGameEventsManagerState Events => M<PCGameEventsManager>().GetState();
        private static PCQuestManager Quests => M<PCQuestManager>();
        private static PCLawManager Laws => M<PCLawManager>();
        private static PCContentLockManager Locks => M<PCContentLockManager>();
        private static PCTechTreeManagerState Perks => M<PCTechTreeManager>().GetState();
        private static PCResource Resource(string id) => M<PCResourceManager>().GetResource(id);
        private static PCQuest Quest(string id) => Quests.GetState().Quests.Single(q => q.GetId() == id);
        private static string Top(PCCitizenLeader leader) => Quests.GetLeadersHighestPriorityAvailableQuestData(leader, PromiseQuestType.MainChain)?.Quest.GetId();

        [Fact]
        public void EventsReportUnmetConditionsAndPickDueOnes()
        {
            Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                PCGameEvent traders = Events.GetEventByID("Traders");
                // Traders cannot be forced while its conditions are unmet. The Rain lookup
                // converts to false through Unity's object-to-bool rule, so that event does not
                // exist.
                Assert.False(Events.TryForceEventActivation(traders, out var unmet) || Events.GetEventByID("Rain"));
                // Each unmet condition comes back as a key with a detail value, joined here in
                // order.
                Assert.Equal("Flag Drought is not set, Resource Wood 0/20", string.Join(", ", unmet.Select(c => c.Key + " " + c.Value)));
                traders.IgnoreConditions = true;
                // With IgnoreConditions set, the same forcing succeeds.
                Assert.True(Events.TryForceEventActivation(traders, out _));
                traders.CallOneShotEvents();
                // This ticks both the main and the mini event selection controllers with the given
                // delta.
                Action<float> pick = dt => new[] { Events.GameEventsSelectionController, Events.GameMiniEventsSelectionController }.ToList().ForEach(c => c.OnTick(dt));
                Events.DisableEvents();
                pick(100);
                // While events are disabled, even a tick of 100 selects nothing, so the log still
                // holds only the two entries that Traders wrote.
                Assert.Equal(2, Events.EventRecorder.Logs.Count);
                Events.EnableEvents();
                pick(0);
                // Once events are enabled again, a zero tick still picks the due events, leaving
                // GoodWater at 5 and both flags set.
                Assert.Equal((5, "Drought DogAdopted"), (Resource("GoodWater").Value, string.Join(" ", GameManager.FlagsController().CityFlags)));
                var choices = Events.ChoicesStatisticsManager;
                choices.RecordSuggestionIdeologyCombination(C.NewWorld_Libertarianism);
                choices.RecordSuggestionIdeologyCombination(C.NewWorld_Libertarianism);
                // Traders' one OldWorld_Libertarianism choice plus these two
                // NewWorld_Libertarianism records give Liberty 3 (1 + 2) and NewWorld 2.
                Assert.Equal((3, 2, 1), (choices.GetChoicesValueForIdeology(I.Liberty), choices.GetChoicesValueForIdeology(I.NewWorld), choices.GetChoicesValueForIdeologyCombination(C.OldWorld_Libertarianism)));
                Assert.True(choices.IsMostSupportedIdeology(I.Liberty) && choices.IsMostSupportedIdeologyCombination(C.NewWorld_Libertarianism) && !choices.IsMostSupportedIdeology(I.NewWorld));
                Assert.Equal("Day 0: Traders\nSupported OldWorld_Libertarianism\nDay 0: Drought\nDay 0: StrayDog", Events.EventRecorder.GenerateLogsString());
            }) }));
        }

        [Fact]
        public void QuestsSucceedOnTheirGoalsAndPromisesGoToTheirLeaders()
        {
            PCCitizenLeader mara = null;
            Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                mara = M<PCCitizenManager>().GetTribes()[0].TribeLeader;
                // Promise quests are still locked here, so nothing is on offer.
                Assert.Null(Top(mara));
                Assert.False(Quest("Garden").CanStartQuest(out var unmet));
                // Garden lists GoodWater and the promise-quest lock as unmet, in that order.
                Assert.Equal(new[] { "Resource GoodWater", "Promise quests" }, unmet.Keys);
                Quest("Shelter").StartQuest(false);
                // Shelter is started and given wood; forty frames later it is complete and the
                // laws lock is lifted.
                Resource("Wood").ChangeResourceValue(30);
            }), "wait 40", Act(() =>
            {
                Assert.True(Quest("Shelter").Completed && !Locks.IsLocked(Lock.Laws));
                Locks.RemoveContentLock(Lock.PromiseQuests);
                Assert.Equal("RadioRepair", Top(mara));
                Resource("GoodWater").ChangeResourceValue(10);
                // Adding GoodWater makes Garden outrank RadioRepair.
                Assert.Equal("Garden", Top(mara));
                Quests.StartPromiseQuest(Quest("Garden"), mara, false);
                // Once Garden has started for Mara, RadioRepair is the top quest again.
                Assert.Equal("RadioRepair", Top(mara));
                Quests.GetState().DebugModeState = PCQuestManagerState.QuestManagerDebugModeType.AllPromiseQuestUnavailable;
                // This debug mode hides every promise quest.
                Assert.Null(Top(mara));
                Quests.GetState().ActiveQuestInstances.ToList().ForEach(i => i.SucceedQuest());
                Assert.Equal(1, Events.ChoicesStatisticsManager.GetChoicesValueForIdeologyCombination(C.NewWorld_Libertarianism));
                // Succeeding every active instance records one NewWorld_Libertarianism choice and
                // writes the line showing Garden's promise kept.
                Assert.Equal("Day 0: Mara asked for Garden\nMara's promise Garden kept\n", Quests.GetState().PromiseQuestsLog);
            }) }));
        }

        [Fact]
        public void LawCooldownPerksFormulasAndOnboarding()
        {
            string output = Game.Run(Loader, Lines(DefaultGame, new[] { Act(() =>
            {
                Assert.False(Laws.DEBUG_TrySetLawForSelectedTribes("Assembly", new()));
                Locks.RemoveAllContentLocks();
                // Assembly is refused while the content locks hold and accepted once they are all
                // removed.
                Assert.True(Laws.DEBUG_TrySetLawForSelectedTribes("Assembly", new()));
                // Right after a law is set, Rationing, Assembly again and Curfew are all refused.
                Assert.False(Laws.DEBUG_TrySetLawForSelectedTribes("Rationing", new()) || Laws.DEBUG_ActivateLaw("Assembly") || Laws.DEBUG_ActivateLaw("Curfew"));
                Laws.GetState().ZeroCooldown();
                // Clearing the cooldown lets Rationing through, and GoodFood then reads 10.
                Assert.True(Laws.DEBUG_TrySetLawForSelectedTribes("Rationing", new()) && Resource("GoodFood").Value == 10);
                ((PCTechTreePerkUnlock)Perks.PerksById["Workshops"]).Unlock();
                // Unlocking the Workshops perk marks the Workshop building as perk-unlocked.
                Assert.True(M<PCBuildingManager>().GetAllBuildings()["Workshop"].PerkUnlocked);
                Assert.Null(M<PCFormulaManager>().TryGetFormula("Nope"));
                var onboarding = M<PCOnboardingSequenceManager>().GetState();
                Assert.True(onboarding.TryTriggerSequenceById(OnboardingStaticKeys.StringToEStartingIDKey("Camera")));
                // The Laws sequence and the unparsed "Bad" key both fail to trigger.
                Assert.False(onboarding.TryTriggerSequenceById(EStartingIDKey.Laws) || onboarding.TryTriggerSequenceById(OnboardingStaticKeys.StringToEStartingIDKey("Bad")));
            }), "wait 60", Act(() => Assert.True(TimeManager.GetTimePaused)), "wait 70", Act(() => Assert.False(TimeManager.GetTimePaused)) }));
            // The Camera sequence's hint reaches the captured output; time was paused 60 frames
            // after these calls and running again 70 frames later.
            Assert.Contains("[Log] Onboarding: Scroll to zoom.", output);
        }

        [Fact]
        public void StorySurvivesSaveAndLoadAndGoesOn()
        {
            string data = Game.NewDataFolder(), saved = null;
            // This joins flags, locks, the event log, Autocracy choices, the law cooldown end, the
            // promise log, the unlocked perk count and the Quests and Laws daily logs into one
            // comparable string.
            string State() => string.Join("|", GameManager.FlagsController().CityFlags) + string.Join("|", Locks.GetState().Locks) + Events.EventRecorder.GenerateLogsString()
                + Events.ChoicesStatisticsManager.GetChoicesValueForIdeology(I.Autocracy) + Laws.GetState().CooldownEndTick + Quests.GetState().PromiseQuestsLog
                + Perks.PerksById.Count(p => p.Value.Unlocked) + GameManager.DailyLogsManager.GetLogs(new() { "Quests", "Laws" });
            // This run starts the DevTest scenario from the menu instead of the default game.
            Game.RunIn(data, Loader, "wait 5", "click ScenarioButton_DevTest", "wait 250", "key Return", "wait 30", Act(() =>
            {
                // Scavenge is both completed and recorded in the skipped map.
                Assert.True(Quest("Scavenge").Completed && Quests.GetState()._SkippedQuestsById.ContainsKey("Scavenge"));
                Locks.RemoveContentLock(Lock.Laws);
                Laws.DEBUG_TrySetLawForSelectedTribes("Assembly", new());
                Assert.True(Events.TryForceEventActivation(Events.GetEventByID("Council"), out _));
                Events.GetEventByID("Council").CallOneShotEvents();
                ((PCTechTreePerkUnlock)Perks.PerksById["PavedRoads"]).Unlock();
                // Walls starts as a promise quest with no leader.
                Quests.StartPromiseQuest(Quest("Walls"), null, false);
                GameManager.EventAfterGameSaved += () => saved = State();
            }), "key F5", "wait 10");
            string output = Game.RunIn(data, Loader, "wait 5", "click LoadButton", "wait 250", Act(() =>
            {
                // The loaded state must match the string captured when the save event fired.
                Assert.Equal(saved, State());
                Resource("Wood").ChangeResourceValue(50);
            }), "key Return", "wait 40");
            // With added wood and forty more frames, the loaded game reaches the Epilogue chapter
            // and prints the achievement id.
            Assert.Contains("Story chapter started: Epilogue", output);
            Assert.Contains("ach_leaders_of_men", output);
        }
    }
}
