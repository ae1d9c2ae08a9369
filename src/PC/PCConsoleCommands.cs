/*
 * Provides the in-game developer console commands. Each public method tagged with ConsoleCommand
 * is one command, grouped by the attribute's string. Commands take typed arguments and report back
 * through CLIManager.Log. Managers arrive by Zenject field injection, while the terrain selection
 * controller and the UI controller are looked up lazily in the loaded scenes and cached. Most
 * commands follow one path: find a target (a tribe by 1-based index, the selected tile, the first
 * cluster or the first radio building), call a manager or state method on it, then log the
 * outcome. Composite commands such as UnlockEverythingAndAddResources or SaurianDebugMode call
 * other commands in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalcEngine;
using CLI;
using I2.Loc;
using PC.Achievements;
using PC.Audio;
using PC.Citizens;
using PC.ContentLock;
using PC.GameEvents;
using PC.Laws;
using PC.LevelGenerator;
using PC.Logistics;
using PC.Onboarding;
using PC.PCInput;
using PC.Quests;
using PC.SaveLoad;
using PC.StoryChapters;
using PC.TechTree;
using PC.UI;
using Plugins.UnityHeatmap.Scripts.Classes;
using PC.Scenarios;
using VM.MVVM;
using PC.TerrainGrid;
using PC.ViewModels;
using PC.WorldView;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Zenject;
using Object = UnityEngine.Object;

namespace PC
{
    /// <summary>
    /// Each command is a public method carrying ConsoleCommand with a group name, and dotted names
    /// such as Tribes.TribeStatisticTables nest groups. Commands that only log return void, while
    /// EncounterTravelers_DoNotAccept returns a string instead of logging.
    /// </summary>
    public class PCConsoleCommands : CommandsController
    {
        /// <summary>
        /// Zenject assigns every [Inject] field from its container. Start reads GameManager
        /// straight away, so injection must have happened before Start runs.
        /// </summary>
        [Inject] private IGameManager GameManager;
        [Inject] public PCScenarioManager ScenarioManager;
        [Inject] private PCResourceManager ResourceManager;
        [Inject] private PCBuildingManager BuildingManager;
        [Inject] private PCTechTreeManager TechTreeManager;
        [Inject] private PCLogisticManager LogisticManager;
        [Inject] private PCCitizenManager CitizenManager;
        [Inject] private PCAudioManager AudioManager;
        [Inject] private PCFormulaManager FormulaManager;
        [Inject] private PCGameEventsManager EventsManager;
        [Inject] private PCClusterManager ClusterManager;
        /// <summary>
        /// RelationsManager and CitizenTribeRelationManager have the same type. ChangeRelation
        /// reads Relations through the first, and Relations_RecalculatePredictions calls the
        /// second.
        /// </summary>
        [Inject] private PCCitizenTribeRelationManager RelationsManager;
        [Inject] private PCCitizenLeadersCommentsManager LeadersCommentsManager;
        [Inject] private PCLawManager LawManager;
        [Inject] private PCResourceDepositManager ResourceDepositManager;
        [Inject] private PCDefaults Defaults;
        [Inject] private PCQuestManager QuestManager;
        [Inject] private PCCitizenScheduleManager ScheduleManager;
        [Inject] private PCContentLockManager ContentLockManager;
        [Inject] private PCExecutorsManager ExecutorsManager;
        [Inject] private PCLevelGeneratorManager LevelGeneratorManager;

        [Inject] private IInputManager InputManager;
        [Inject] private PCOnboardingSequenceManager OnboardingSequenceManager;
        [Inject] private PCStoryChaptersManager StoryChaptersManager;
        [Inject] private PCCitizenTribeRelationManager CitizenTribeRelationManager;
        [Inject] private PCFPSCounterManager FPSCounterManager;
        [Inject] private PCTelemetryManager TelemetryManager;
        [Inject] private PCAchievementsManager AchievementsManager;
        [Inject] private PCSaveSlotsManager SaveSlotsManager;

        /// <summary>
        /// Cache for the SelectionController property, filled on first access.
        /// </summary>
        private PCTerrainGridSelectionController selectionController;
        /// <summary>
        /// Cache for the UIController property, filled on first access.
        /// </summary>
        private PC.UI.PCUIController uiControllers;
        /// <summary>
        /// Raised once from OnGameReadyToPlay, either straight from Start when the game is already
        /// ready or later from the game manager's ready event.
        /// </summary>
        public UnityEvent OnGameReadyToPlayEvent;
        /// <summary>
        /// Lazily finds the terrain grid selection controller. Unity's overloaded == treats a
        /// destroyed component as null, so a destroyed cached controller triggers a fresh search on
        /// the next access.
        /// </summary>
        private PCTerrainGridSelectionController SelectionController
        {
            get
            {
                if (selectionController == null)
                {
                    // Walks the root objects of every loaded scene, takes GetComponentInChildren
                    // from each root, and keeps the first non-null result. FirstOrDefault(a => a)
                    // relies on Unity's bool conversion to skip roots without the component. If no
                    // scene holds one, the result is null and the search repeats on the next call.
                    selectionController = ModestTree.Util.UnityUtil.AllLoadedScenes
                        .SelectMany(a => a.GetRootGameObjects())
                        .Select(a => a.GetComponentInChildren<PCTerrainGridSelectionController>())
                        .FirstOrDefault(a => a);
                }
                return selectionController;
            }
        }
        /// <summary>
        /// Content of the currently selected tile, or null when GetCurrentSelectedTile returns
        /// null. The selection and deposit commands use this null as the "nothing selected" case.
        /// </summary>
        private PCTerrainGridTile.TileContentData SelectedTileContent => SelectionController.GetCurrentSelectedTile()?.Content;
        /// <summary>
        /// Same lazy scene search as SelectionController, for the UI controller used by the tribe
        /// statistic tables and the UI hiding toggle.
        /// </summary>
        private PC.UI.PCUIController UIController
        {
            get
            {
                if (uiControllers == null)
                {
                    uiControllers = ModestTree.Util.UnityUtil.AllLoadedScenes
                        .SelectMany(a => a.GetRootGameObjects())
                        .Select(a => a.GetComponentInChildren<PC.UI.PCUIController>())
                        .FirstOrDefault(a => a);
                }

                return uiControllers;
            }
        }

        /// <summary>
        /// Shared message for the resource commands when the manager reports that no resource has
        /// the given id.
        /// </summary>
        private static string NoResourceWarning(string resource)
        {
            return $"There isn't such resource as {resource}!";
        }

        /// <summary>
        /// Runs the action first and logs afterwards. The message argument is evaluated by the
        /// caller before this method is entered, so it reflects state from before the action. The
        /// toggle commands depend on this: they log the negation of the old value, which is the new
        /// value once the action flips it. If the action throws, nothing is logged.
        /// </summary>
        private static void LogAction(Action action, string message)
        {
            action();
            CLIManager.Log(message);
        }

        /// <summary>
        /// When the game is already ready, the event fires immediately. Otherwise the handler waits
        /// on EventGameReadyToPlay, so OnGameReadyToPlayEvent fires once either way.
        /// </summary>
        public void Start()
        {
            if (GameManager.IsGameReadyToPlay())
            {
                OnGameReadyToPlay();
            }
            else
            {
                GameManager.EventGameReadyToPlay += OnGameReadyToPlay;
            }
        }

        private void OnGameReadyToPlay()
        {
            // Detaches this handler from the game manager, so a later ready signal does not invoke
            // the UnityEvent again.
            GameManager.RemoveOnGameReadyToPlayListenerIfWasInvoked(OnGameReadyToPlay);
            OnGameReadyToPlayEvent?.Invoke();
        }

        /// <summary>
        /// Unsubscribes in case the component is destroyed before the game became ready. The null
        /// check covers a component that was never injected.
        /// </summary>
        private void OnDestroy()
        {
            if (GameManager != null)
            {
                GameManager.EventGameReadyToPlay -= OnGameReadyToPlay;
            }
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Opens the graphics settings scene on top of the current one.
        /// </summary>
        [ConsoleCommand("Graphics")]
        public void OpenGraphicSettings()
        {
            // Clears the UI selection and closes the console before the additive scene loads, so
            // focus does not stay on a console control.
            EventSystem.current.SetSelectedGameObject(null);
            CLIManager.Instance.ToggleConsole();
            SceneManager.LoadScene("PCGraphicSettings", LoadSceneMode.Additive);
        }

        [ConsoleCommand("Help")]
        public virtual void HotKeysInfo()
        {
            // Written to both the Unity log and the console output.
            var message =
                "F1 - open console\nF4 - repeat last command\nTab - autocomplete the command\n ..or type 'clear' - to clean the console output\n";
            Debug.Log(message);
            CLIManager.Log(message);
        }

        /// <summary>
        /// Shares the Help group with HotKeysInfo and prints usage text for the tribe and formula
        /// commands.
        /// </summary>
        [ConsoleCommand("Help")]
        public virtual void TribeCommandsInfo()
        {
            CLIManager.Log("\nWrite params without commas!!\n" +
                           "ChangeTribeCitizensAmountBy params: TribeIndex (int) amount (int)\n" +
                           "SetTribeCitizensAmountTo params: TribeIndex (int) amount (int)\n" +
                           "\nFORMULAS\n" +
                           "CheckFormulaResult params: FormulaID (string)\n");
        }

        [ConsoleCommand("DebugMethods")]
        public void IncreaseGameSpeed(int timeMultiplier)
        {
            // The multiplier is clamped to 0..100 both for Time.timeScale and for the message. For
            // example, 250 becomes 100 and -3 becomes 0. A timeScale of 0 stops scaled time, which
            // pauses the game.
            LogAction(() => { Time.timeScale = Mathf.Clamp(timeMultiplier, 0, 100); },
                $"Game speed increased x{Mathf.Clamp(timeMultiplier, 0, 100)}");
        }

        [ConsoleCommand("DebugMethods")]
        public void LogCurrentRequests()
        {
            // Logs whatever text the executors manager builds about executed requests.
            CLIManager.Log(ExecutorsManager.DebugExecutedRequests());
        }

        [ConsoleCommand("DebugMethods")]
        public void LogLevelGenerator()
        {
            // A PCLevelGeneratorController in the scene marks the level as generated. Only then
            // are the ruleset and seed meaningful.
            if (FindObjectOfType<PCLevelGeneratorController>())
            {
                // Falls back to a placeholder text when the manager holds no ruleset asset, so the
                // seed can still be printed.
                var rulesetID = LevelGeneratorManager.CurrentMapRulesetAsset ? LevelGeneratorManager.CurrentMapRulesetAsset.Data.ID : "No Ruleset Asset!";
                CLIManager.Log("RulesetID: " + rulesetID + "\nSeed: " + LevelGeneratorManager.CurrentBaseSeed);
            }
            else
            {
                CLIManager.Log("This level is not generated.");
            }


        }

        [ConsoleCommand("Resources")]
        public void ChangeAllUnlockedResourcesBy(int amount)
        {
            // Passes true as the second argument. ChangeAllBy uses the one-argument overload and
            // also changes influence.
            LogAction(() => { ResourceManager.AddResourcesForDebugPurpose(amount, true); },
                $"Change all unlocked resources values by {amount}");
        }

        [ConsoleCommand("Resources")]
        public void ChangeAllBy(int amount)
        {
            // Changes every resource and, in the same action, the influence value by the same
            // amount. For example, ChangeAllBy(100) also adds 100 influence.
            LogAction(() =>
                {
                    ResourceManager.AddResourcesForDebugPurpose(amount);
                    CitizenManager.InfluenceManager.AddInfluence(amount);
                },
                $"Change all resources values by {amount}");
        }

        [ConsoleCommand("Resources")]
        public void ChangeAllBy100()
        {
            // Shortcut for ChangeAllBy with 100.
            ChangeAllBy(100);
        }

        [ConsoleCommand("Resources")]
        public void ChangeResourceBy(string resource, int amount)
        {
            // The manager returns false when the id matches no resource, and that decides which
            // message is logged. A negative amount lowers the resource.
            CLIManager.Log(ResourceManager.AddResourcesForDebugPurpose(resource, amount)
                ? $"{resource} changed by {amount}"
                : NoResourceWarning(resource));
        }

        [ConsoleCommand("Resources")]
        public void SetAllTo(int amount)
        {
            // Delegates to the resource manager's SetAllTo. SetAllTo0 reuses this with 0.
            LogAction(() => { ResourceManager.SetAllTo(amount); }, $"Set all resources values to {amount}");
        }

        [ConsoleCommand("Resources")]
        public void SetAllTo0()
        {
            SetAllTo(0);
        }

        [ConsoleCommand("Resources")]
        public void SetResourceTo(string resource, int amount)
        {
            // Same pattern as ChangeResourceBy, but sets an absolute value. A false return logs
            // the missing-resource warning.
            CLIManager.Log(ResourceManager.SetResourceTo(resource, amount)
                ? $"Set {resource} to {amount}"
                : NoResourceWarning(resource));
        }

        [ConsoleCommand("Resources")]
        public void AddInfluence(int amount)
        {
            // Adds the amount as given. A negative amount reduces influence, and this command does
            // no range check.
            LogAction(() => { CitizenManager.InfluenceManager.AddInfluence(amount); },
                $"Influence changed by {amount}");
        }

        [ConsoleCommand("Resources")]
        public void SetInfluence(int newValue)
        {
            // Only 0..100 is accepted here. Out-of-range values log a hint and change nothing.
            if (newValue < 0 || newValue > 100)
            {
                CLIManager.Log(
                    "value need to be in range 0-100");
                return;
            }

            LogAction(() =>
                {
                    // The influence manager only exposes AddInfluence, so the target is reached by
                    // adding the difference. For example, current 30 and target 75 adds 45, while
                    // current 90 and target 20 adds -70.
                    CitizenManager.InfluenceManager.AddInfluence(newValue - CitizenManager.InfluenceManager.Influence);
                },
                $"Influence set to {newValue}");
        }

        /// <summary>
        /// Replenishes every replenishable resource deposit on the whole grid.
        /// </summary>
        [ConsoleCommand("Supplies")]
        public void ReplenishAll()
        {
            // Uses the grid controller singleton, not injection.
            var tileController = PCTerrainGridController.Instance;

            var tilesCountX = tileController.GetGlobalTilesCountX;
            var tilesCountY = tileController.GetGlobalTilesCountY;

            // Loops over tile counts starting at zero and shifts each index by the grid minimum,
            // so negative grid indices are covered. For example, a minimum X of -5 with a count of
            // 10 visits X from -5 to 4.
            for (var x = 0; x < tilesCountX; x++)
            {
                for (var y = 0; y < tilesCountY; y++)
                {
                    // GetTile's result is null-checked on the next line, and tiles without content
                    // are skipped.
                    var tile = tileController.GetTile(
                        x + tileController.GetMinTileIndexX, y + tileController.GetMinTileIndexY);

                    if (tile?.Content != null)
                    {
                        var resourceDepositInstance = tile.Content.GetResource();
                        // Tiles with no deposit, or with a non-replenishable one, are passed over
                        // without any log.
                        if (resourceDepositInstance == null || !resourceDepositInstance.IsReplenishable) continue;
                        resourceDepositInstance.ReplenishAllResources();
                    }
                }
            }
        }

        /// <summary>
        /// Single-tile version of ReplenishAll, working on the selected tile. Each way it can fail
        /// is reported separately.
        /// </summary>
        [ConsoleCommand("Supplies")]
        public void ReplenishFocused()
        {
            // A null value means no tile is selected.
            var content = SelectedTileContent;
            if (content == null)
            {
                CLIManager.Log("You should select resource deposit first");
                return;
            }

            // The tile is selected but holds no resource deposit.
            var resouceDepositInstance = content.GetResource();
            if (resouceDepositInstance == null)
            {
                CLIManager.Log("Please select resource deposit first");
                return;
            }

            // Non-replenishable deposits are reported by name and left untouched.
            if (!resouceDepositInstance.IsReplenishable)
            {
                CLIManager.Log($"Can't replenish resource deposit {resouceDepositInstance.GetName()} -  it's not replenishable");
                return;
            }
            resouceDepositInstance.ReplenishAllResources();
        }

        [ConsoleCommand("Supplies")]
        public void ToggleDepletion()
        {
            // The message is built before the toggle, so negating the old AreSuppliesUnDepletable
            // value gives the state after the toggle.
            LogAction(() => ResourceDepositManager.ToggleSuppliesDepletion(), 
                $"Supplies are undepletable {!ResourceDepositManager.AreSuppliesUnDepletable}");
        }

        /// <summary>
        /// Sets the replenish period of the selected deposit in seconds. The same checks as in
        /// ReplenishFocused run first.
        /// </summary>
        [ConsoleCommand("Supplies")]
        public void SetSelectedRefreshDuration(float newDurationInSeconds)
        {
            var content = SelectedTileContent;
            if (content == null)
            {
                CLIManager.Log("You should select resource deposit first");
                return;
            }

            var resouceDepositInstance = content.GetResource();
            if (resouceDepositInstance == null)
            {
                CLIManager.Log("Please select resource deposit first");
                return;
            }

            if (!resouceDepositInstance.IsReplenishable)
            {
                CLIManager.Log("Resource is not replenishable");
                return;
            }

            // These rate entries come from the deposit's asset data. The loop below writes into
            // them, so anything else that reads this asset data sees the new duration as well.
            var oldTickDepositReplenishRateData = resouceDepositInstance.ResourceDeposit.Asset.Data.DepositReplenishRate;
            var baseTickFrequency = Defaults.BaseTickFrequency;
            // Converts seconds into ticks by dividing by the base tick frequency and rounding. For
            // example, 30 seconds with a frequency of 0.5 gives 60 ticks, and 1.3 seconds with 0.5
            // gives 2.6, which rounds to 3.
            var newTickDuration = Mathf.RoundToInt(newDurationInSeconds / baseTickFrequency);
        
            // Item3 of every replenish rate entry receives the same tick duration. The other items
            // in each entry are not changed.
            foreach (var depostiReplenishRateData in oldTickDepositReplenishRateData)
            {
                depostiReplenishRateData.Item3 = newTickDuration;
            }
        
            // Restarts the replenish events with the edited entries, so the new duration takes
            // effect without waiting for the old schedule.
            resouceDepositInstance.ReplenishController.RestartReplenishEvents(oldTickDepositReplenishRateData, true);
        }

        /// <summary>
        /// Moves every resource in the selected structure's deposit into the global resources at
        /// once.
        /// </summary>
        [ConsoleCommand("Supplies")]
        public void InstantScavenge()
        {
            // Requires a building-activity selection. Any other selection only logs a hint.
            if (!SelectionController.IsBuildingActivitySelectedObject)
            {
                CLIManager.Log("You should select structure with deposite first!");
                return;
            }
            
            // A structure without a deposit instance ends the command silently.
            var depositInstance = SelectedTileContent?.GetStructure().GetResourceDepositInstance();
            if (depositInstance == null)
            {
               return;
            }

            // Keys are copied into a list first, so the loop does not enumerate the collection
            // while AddResource changes it.
            var depositResourcesKeys = depositInstance.ResourceDepositsCollection.GetValueByResourceData().Keys.ToList();
            foreach (var resource in depositResourcesKeys)
            {
                // For each resource, the full current amount is credited globally by id, then the
                // same amount is subtracted from the deposit. For example, 40 wood moves +40 into
                // stock and -40 out of the deposit, leaving it empty.
                var amount = depositInstance.GetResourceAmount(resource);
                ResourceManager.AddResourcesForDebugPurpose(resource.GetId(), amount);
                depositInstance.ResourceDepositsCollection.AddResource(resource, -amount);
            }
        }

        /// <summary>
        /// Adds citizens through AddTribeCitizens and logs how many.
        /// </summary>
        private void AddCountToTribe(PCCitizenTribe tribe, int count)
        {
            AddTribeCitizens(tribe, count);
            CLIManager.Log($"Added {count} citizen to ({tribe.name}) tribe");
        }

        /// <summary>
        /// New citizens must also be placed in a cluster. AddCitizensToCluster puts them in the
        /// first cluster.
        /// </summary>
        private void AddTribeCitizens(PCCitizenTribe tribe, int count)
        {
            var newCitizens = tribe.TribeCitizensManager.AddCitizens(count);
            AddCitizensToCluster(newCitizens);
        }

        /// <summary>
        /// Lists the active tribes with the 1-based index that the tribe commands take, then the
        /// ids of all tribes.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void ShowActiveTribesInfo()
        {
            var tribesList = CitizenManager.GetTribesListCopy();
            var activeTribesList = CitizenManager.GetActiveTribesListCopy();

            var activeTribesListString = "ACTIVE:\n";
            // The index printed is the list position plus one, which matches GetTribe's 1-based
            // lookup. For example, the third tribe is printed as index=3.
            for (var i = 0; i < tribesList.Count; i++)
            {
                if (activeTribesList.Contains(tribesList[i]))
                {
                    activeTribesListString += "index=" + (i + 1) + "  id=" + tribesList[i].GetId() + " name=" +
                                              tribesList[i].GetName() + "\n";
                }
            }

            activeTribesListString += "ALL:";
            // The ALL line lists the tribe ids from the end of the list back to the start.
            for (var i = tribesList.Count - 1; i >= 0; i--)
            {
                activeTribesListString += " " + tribesList[i].GetId();
            }

            CLIManager.Log(activeTribesListString);
        }

        /// <summary>
        /// Counts all citizens first and then asks the manager to kill that many, which empties the
        /// population. The log reports the count taken before the kill.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void RemoveAll()
        {
            var activeCitizenCount = CitizenManager.GetTotalCitizenCount();
            CitizenManager.KillCitizens(activeCitizenCount);
            CLIManager.Log($"Remove {activeCitizenCount} citizens");
        }

        /// <summary>
        /// Console entry that resolves the 1-based tribe index and passes it to the private
        /// overload.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void MakeSick(int tribeId, int count, int diseaseStatusThreshold)
        {
            MakeSick(GetTribe(tribeId), count, diseaseStatusThreshold);
        }

        private void MakeSick(PCCitizenTribe tribe, int count, int diseaseStatusThreshold)
        {
            // Count and diseaseStatusThreshold are handed on unchanged to the tribe's citizens
            // manager.
            tribe.TribeCitizensManager.CONSOLE_MakeCitizensSick(count, diseaseStatusThreshold);
            CLIManager.Log($"Make {count} citizens sick in {tribe.name}");
        }

        /// <summary>
        /// Same sickness call for every active tribe, so the count applies per tribe. For example,
        /// 3 across four tribes asks for up to 12 citizens in total.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void MakeSickCountInAllActiveTribes(int count, int diseaseStatusThreshold)
        {
            LogAction(() =>
                {
                    // The active tribes are copied into a list so List.ForEach can be used.
                    var tribes = CitizenManager.GetActiveTribes().ToList();
                    tribes.ForEach(tribe =>
                        tribe.TribeCitizensManager.CONSOLE_MakeCitizensSick(count, diseaseStatusThreshold));
                },
                $"Make {count} citizens sick in all tribes");
        }

        /// <summary>
        /// Cures up to citizensCount sick citizens of one tribe, chosen at random by HealCitizens.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void HealTribe(int tribeIndex, int citizensCount)
        {
            var citizens = GetTribe(tribeIndex).Citizens.ToList();
            HealCitizens(citizens, citizensCount);
        }

        /// <summary>
        /// Same as HealTribe, but pools the citizens of all active tribes before choosing.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void HealAll(int citizensCount)
        {
            var citizens = CitizenManager.GetActiveTribes()
                .SelectMany(tribe => tribe.Citizens)
                .ToList();
            HealCitizens(citizens, citizensCount);
        }

        [ConsoleCommand("Tribes")]
        public void EndEpidemic()
        {
            var citizens = CitizenManager.GetActiveTribes()
                .SelectMany(tribe => tribe.Citizens)
                .ToList();
            // Passing the full list length as the limit cures every sick citizen in the active
            // tribes.
            HealCitizens(citizens, citizens.Count);

            // After healing, every cluster with at least one citizen who is not sick gets
            // DEBUG_EndEpidemic. A cluster with no citizens does not match Any and is skipped.
            ClusterManager.GetClusters()
                .Where(c =>
                    c.ClusterCitizenManager.Citizens.Any(citizen => !citizen.CitizenDiseaseManager.IsSick()))
                .ForEach(c => c.ClusterDiseaseManager.DEBUG_EndEpidemic());
        }

        /// <summary>
        /// Collects each cluster's crime debug text into one log, with dashed lines between
        /// clusters.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void CrimeInfo()
        {
            var clusters = ClusterManager.GetState().Clusters;
            var result = "----";
            foreach (var c in clusters)
            {
                result += c.ClusterCitizenManager.ClusterCrimeManager.DEBUG_CrimeInfo() + Environment.NewLine;
                result += "-----";
            }
            CLIManager.Log(result);
        }

        /// <summary>
        /// Shuffles the list in place, then cures sick citizens until the limit is spent. The loop
        /// keeps going with continue instead of breaking, so it walks the whole list. For example,
        /// 10 citizens with 4 sick and a limit of 2 cures two random sick citizens. A limit of 0
        /// cures none.
        /// </summary>
        private void HealCitizens(List<PCCitizen> citizens, int citizensCount)
        {
            citizens.Shuffle();
            foreach (var citizen in citizens)
            {
                if (citizensCount <= 0 || !citizen.CitizenDiseaseManager.IsSick()) continue;
                // Cure is called with false. Each cure lowers the remaining limit by one.
                citizen.CitizenDiseaseManager.Cure(false);
                citizensCount--;
            }
        }

        /// <summary>
        /// Adds the status through the tribe's status manager by id and logs the tribe's asset id.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void AddStatusToTribe(int tribeID, string status)
        {
            var tribe = GetTribe(tribeID);
            tribe.TribeStatusManager.AddTribeStatus(status);
            CLIManager.Log(
                $"Added status with ID {status} to tribe {tribe.Asset.Data.ID}");
        }

        [ConsoleCommand("DebugMethods")]
        public void ToggleCitizensImmortality()
        {
            // The message is built before the toggle runs, so the negated old flag is the new
            // immortality state.
            LogAction(() => CitizenManager.ToggleCitizensImmortality(),
                $"CitizenImmortality {!CitizenManager.IsCitizenImmortal}");
        }

        /// <summary>
        /// Relative change: the target is the current citizen count plus count. For example, 12
        /// citizens with -5 gives a target of 7.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void ChangeCitizensInTribeBy(int tribeIndex, int count)
        {
            var tribe = GetTribe(tribeIndex);
            SetTribeCitizensTo(tribe, tribe.Citizens.Count + count);
        }

        /// <summary>
        /// Tribe indices in console commands are 1-based: 1 returns the first tribe. This method
        /// does no range check itself. ChangeRelation validates its indices before calling it.
        /// </summary>
        private PCCitizenTribe GetTribe(int index)
        {
            var tribes = CitizenManager.GetTribes();
            return tribes[index - 1];
        }

        /// <summary>
        /// Absolute version of ChangeCitizensInTribeBy.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void SetCitizensInTribeTo(int tribeIndex, int count)
        {
            SetTribeCitizensTo(GetTribe(tribeIndex), count);
        }

        private void SetTribeCitizensTo(PCCitizenTribe tribe, int count)
        {
            // SetCitizenCountTo returns the citizens it created, and only these are placed in a
            // cluster. The out value is discarded.
            var addedCitizens = tribe.TribeCitizensManager.SetCitizenCountTo(count, out _);
            AddCitizensToCluster(addedCitizens);
            CLIManager.Log($"{tribe.GetName()} citizens changed to {count}");
        }

        /// <summary>
        /// Places new citizens in the first cluster. It does nothing when the sequence is empty or
        /// when there is no cluster.
        /// </summary>
        private void AddCitizensToCluster(IEnumerable<PCCitizen> citizens)
        {
            if (!citizens.Any())
            {
                return;
            }

            var cluster = ClusterManager.GetState().Clusters.FirstOrDefault();
            cluster?.ClusterCitizenManager.AddCitizens(citizens);
        }

        [ConsoleCommand("Tribes")]
        public void AddRandomTribe()
        {
            // New random tribe's citizens are placed in the first cluster in the same action.
            LogAction(() => { AddCitizensToCluster(CitizenManager.AddRandomTribe()); }, "Random tribe added !");
        }

        [ConsoleCommand("Tribes")]
        public void SetPresetTribesDebugModeON()
        {
            // Flag written directly on the citizen manager's state. The OFF command clears it
            // again.
            CitizenManager.GetState().DebugModePresetTribes = true;
            CLIManager.Log("Preset tribes debug mode turn on");
        }

        [ConsoleCommand("Tribes")]
        public void SetPresetTribesDebugModeOFF()
        {
            CitizenManager.GetState().DebugModePresetTribes = false;
            CLIManager.Log("Preset tribes debug mode turn off");
        }

        /// <summary>
        /// Simulates accepting a group of travelers.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void EncounterTravelers_Accept()
        {
            // The return value is ignored. Whether a tribe was pulled out is judged from
            // travelersTribe below.
            CitizenManager.GetState().TryPullOutEncounterTribe(out var travelersTribe);
            // Group size comes from the manager's semi-random sequence, taken before it is known
            // whether a tribe arrived.
            var travelersCount = CitizenManager.GetNextSemiRandomNumberOfCitizensForEncounter();

            IEnumerable<PCCitizen> citizens;
            // If a whole traveler tribe was pulled out, all travelers join that tribe and the
            // method ends.
            if (travelersTribe)
            {
                citizens = travelersTribe.TribeCitizensManager.AddCitizens(travelersCount);
                AddCitizensToCluster(citizens);
                return;
            }

            // Otherwise the state splits the travelers into per-tribe counts, keyed by tribe id.
            var groups = CitizenManager.GetState().HowManyAssignTravelersByTribeId(travelersCount);
            foreach (var kvp in groups)
            {
                CitizenManager.TryGetTribeById(kvp.Key, out var tribe);
                // An id that matches no tribe falls back to the first active tribe.
                citizens = (tribe ? tribe : CitizenManager.GetActiveTribes()[0])
                    .TribeCitizensManager.AddCitizens(kvp.Value);

                AddCitizensToCluster(citizens);
            }
        }

        /// <summary>
        /// Declining still pulls the traveler tribe out of the state and returns its id, or a fixed
        /// text when there was none.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public string EncounterTravelers_DoNotAccept()
        {
            CitizenManager.GetState().TryPullOutEncounterTribe(out var travelersTribe);
            return travelersTribe
                ? travelersTribe.GetId()
                : "no tribe travelers";
        }

        [ConsoleCommand("Tribes")]
        public void ExileTribe(int tribeIndex)
        {
            GetTribe(tribeIndex).PrepareTribeToExile();
        }

        [ConsoleCommand("Tribes")]
        public void ArriveTribe()
        {
            // Picks a random size range from the defaults, then a random size inside it with
            // Unity's Random.Range. EmergeTribe picks its group size the same way.
            var randomGroupSizeRange = Defaults.ImmigrantsGroupsSizes.GetRandomElement();
            var groupSize = UnityEngine.Random.Range(randomGroupSizeRange.x, randomGroupSizeRange.y);

            // The out value from the state is discarded.
            CitizenManager.GetState().ArriveTribe(groupSize, out _);
        }

        /// <summary>
        /// Both tribes use the same 1-based indexing. Assimilation itself is done by the citizen
        /// manager's state.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void AssimilateTribe(int tribeToVanishIndex, int destinationTribeIndex)
        {
            var tribeToVanish = GetTribe(tribeToVanishIndex);
            var destinationTribe = GetTribe(destinationTribeIndex);

            CitizenManager.GetState().AssimilateTribe(tribeToVanish, destinationTribe);
        }

        [ConsoleCommand("Tribes")]
        public void EmergeTribe()
        {
            var randomGroupSizeRange = Defaults.ImmigrantsGroupsSizes.GetRandomElement();
            var groupSize = UnityEngine.Random.Range(randomGroupSizeRange.x, randomGroupSizeRange.y);
            CitizenManager.GetState().EmergeTribe(groupSize, out _);
        }

        /// <summary>
        /// GetTribe runs again for the message, and that message is built before the trait is
        /// added.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void AddTraitToTribe(int tribeIndex, string traitId)
        {
            LogAction(() => GetTribe(tribeIndex).TribeTraitsManager.AddTrait(traitId),
                GetTribe(tribeIndex).GetName() + " added " + traitId + " trait");
        }

        /// <summary>
        /// Sets the value of the relation between two tribes given by 1-based index.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void ChangeRelation(int tribe1Index, int tribe2Index, float relationValue)
        {
            // Indices must fall in 1..tribe count. Otherwise GetTribe would index out of range.
            if (tribe1Index <= 0 || tribe1Index > CitizenManager.GetTribes().Count ||
                tribe2Index <= 0 || tribe2Index > CitizenManager.GetTribes().Count)
            {
                CLIManager.Log("Tribes indexes are incorrect");
                return;
            }

            var tribe1 = GetTribe(tribe1Index);
            var tribe2 = GetTribe(tribe2Index);
            PCCitizenTribeRelation relation = null;

            if (tribe1 && tribe2)
            {
                // Only a relation stored with tribe1 as Tribe1 and tribe2 as Tribe2 matches, so
                // the order of the arguments matters.
                relation = RelationsManager.Relations.FirstOrDefault(r =>
                    r.Tribe1 == tribe1 && r.Tribe2 == tribe2);
            }

            // When no relation matches, the command ends without changing or logging anything.
            if (relation)
            {
                relation.DEBUG_ChangeRelationValue(relationValue);
                CLIManager.Log(
                    $"{"Relation between: " + tribe1.GetName() + " and " + tribe2.GetName()} changed to {relationValue}");
            }
        }

        /// <summary>
        /// Calls the manager's DEBUG_UpdateAllChanges with no arguments or log.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void Relations_RecalculatePredictions()
        {
            CitizenTribeRelationManager.DEBUG_UpdateAllChanges();
        }

        /// <summary>
        /// Looks the leader up by id in the tribe's own leader pool, and logs only when the change
        /// succeeds.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void ChangeTribeLeader(int tribeIndex, string leaderId)
        {
            var tribe = GetTribe(tribeIndex);
            // The old leader is read before the change so the log can show both leaders. A tribe
            // with no leader shows "none".
            var oldLeaderId = tribe.TribeLeader;
            if (tribe.TribeLeaderManager.TryChangeTribeLeader(
                    tribe.TribeLeaderManager.GetLeaderFormPoolByID(leaderId)))
            {
                CLIManager.Log(GetTribe(tribeIndex).GetName() + " changed leader from " +
                               (oldLeaderId ? oldLeaderId.GetId() : "none") + " to " + leaderId + " ");
            }
        }

        /// <summary>
        /// The state fills commentWithID with the comment it activated, and that text is logged.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void ActivateRandomComment()
        {
            LeadersCommentsManager.GetState().DEBUG_ActivateRandomComment(out var commentWithID);
            CLIManager.Log(commentWithID);
        }

        [ConsoleCommand("Tribes")]
        public void SetTribeUnrestTo(int tribeIndex, int value)
        {
            var tribe = GetTribe(tribeIndex);
            tribe.TribeUnrest.CONSOLE_SetUnrestTo(value);
            // Logs UnrestValue after the set, so the log shows what the tribe actually holds,
            // which may differ from the value requested.
            CLIManager.Log($"{tribe.GetName()} unrest was set to {tribe.TribeUnrest.UnrestValue}");
        }

        /// <summary>
        /// Applies the same unrest to every active tribe. First() throws if no tribe is active.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void SetUnrestToAll(int value)
        {
            var tribes = CitizenManager.GetActiveTribesListCopy();
            var firstTribe = tribes.First();
            // The second argument is true only for the first tribe and false for the rest.
            tribes.ForEach(tribe => tribe.TribeUnrest.CONSOLE_SetUnrestTo(value, tribe == firstTribe));
            CLIManager.Log($"Unrest set to {firstTribe.TribeUnrest.UnrestValue} for all active tribes");
        }

        /// <summary>
        /// Calls the experience system's CONSOLE_TryGetNextExpTier for one tribe.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void TryGetNextExpTier(int tribeIndex)
        {
            GetTribe(tribeIndex).TribeExperience.CONSOLE_TryGetNextExpTier();
        }

        /// <summary>
        /// Starts, restarts or stops a repeating addition of citizens on rest phases.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void AddCitizensEveryXDays(int citizenCount, int days)
        {
            // A non-positive count or interval stops the repetition by removing the handler, and
            // nothing is logged.
            if (days <= 0 || citizenCount <= 0)
            {
                ScheduleManager.EventPhase -= AddRandomCitizensAfterTime;
                return;
            }
            
            // Restarting resets the day counter, so the first addition comes a full interval after
            // this call.
            AddCitizensEveryXDays_DayCounter = 0;
            AddCitizensEveryXDays_CitizenCount = citizenCount;
            AddCitizensEveryXDays_DaysCount = days;
            
            // Removing before adding keeps the handler subscribed only once when the command is
            // run repeatedly.
            ScheduleManager.EventPhase -= AddRandomCitizensAfterTime;
            ScheduleManager.EventPhase += AddRandomCitizensAfterTime;
            
            CLIManager.Log(AddCitizensEveryXDays_CitizenCount + " Citizens will be added to random tribe every " + AddCitizensEveryXDays_DaysCount + " days");
        }

        /// <summary>
        /// Copies a leader from the manager's assets into the tribe's leader pool.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void AddLeaderToTribe(int tribeIndex, string leaderId)
        {
            var tribe = GetTribe(tribeIndex);

            // GetLeaderByAssetIds may match several leaders. Only the first is used, and no match
            // logs a warning and ends the command.
            var leaders = CitizenManager.GetLeaderByAssetIds(leaderId);
            
            if (leaders.Count == 0)
            {
               Debug.LogWarning("Couldn't add leader " + leaderId + ". Leader was not found.");
               return;
            }

            // A duplicate is added, not the leader returned by the lookup.
            var newLeaderCopy = CitizenManager.DuplicateLeader(leaders.First()); 

            tribe.TribeLeaderManager.AddLeaderToPool(newLeaderCopy);
        }
        
        /// <summary>
        /// Timer state for AddCitizensEveryXDays. It counts rest phases since the last addition,
        /// the citizens to add and the interval in days.
        /// </summary>
        private int AddCitizensEveryXDays_DayCounter;
        private int AddCitizensEveryXDays_CitizenCount;
        private int AddCitizensEveryXDays_DaysCount;
        /// <summary>
        /// Handler for ScheduleManager.EventPhase. Each "Phase_Rest" phase counts as one day.
        /// </summary>
        private void AddRandomCitizensAfterTime(string phase)
        {
            if (phase != "Phase_Rest")
            {
                return;
            }

            // With an interval of 3, the first and second rest phases only count up, and the third
            // adds citizens and resets the counter to 0.
            AddCitizensEveryXDays_DayCounter += 1;

            if (AddCitizensEveryXDays_DayCounter < AddCitizensEveryXDays_DaysCount)
            {
                return;
            }
            
            AddCitizensEveryXDays_DayCounter = 0;
            
            // While fewer active tribes exist than MaxTribesInCommunity, the pick is among all
            // tribes, so an inactive tribe can receive citizens. Otherwise it is only among active
            // tribes.
            var randomTribe = 
                CitizenManager.GetActiveTribes().Count < Defaults.Data.MaxTribesInCommunity
                    ? CitizenManager.GetTribes().GetRandomElement()
                    : CitizenManager.GetActiveTribes().GetRandomElement();
			    
            var addedCitizens = randomTribe.TribeCitizensManager.AddCitizens(AddCitizensEveryXDays_CitizenCount);
            AddCitizensToCluster(addedCitizens);
        }
        
        /// <summary>
        /// Flips a static flag on the tribe relations view model.
        /// </summary>
        [ConsoleCommand("Tribes")]
        public void ToggleDisplayDebugTribeRelationsValues()
        {
            PCTribeRelationsDetailsViewModel.DisplayDebugValues = !PCTribeRelationsDetailsViewModel.DisplayDebugValues;
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesPopulation()
        {
            // All the statistic table commands show the debug table for one
            // ETribeDebugStatisticTable value. They use LogAction with an empty message, so each
            // also writes an empty console line.
            LogAction(() =>
            {
                UIController.DebugTribeDynamicTableView.ShowTribeTableView(
                    ETribeDebugStatisticTable.Population);
            }, "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesCommonCitizens()
        {
            LogAction(() =>
            {
                UIController.DebugTribeDynamicTableView.ShowTribeTableView(
                    ETribeDebugStatisticTable.CommonCitizens);
            }, "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesTotalCommonCitizens()
        {
            LogAction(() =>
            {
                UIController.DebugTribeDynamicTableView.ShowTribeTableView(
                    ETribeDebugStatisticTable.TotalCommonCitizens);
            }, "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesSickCount()
        {
            LogAction(() => { UIController.DebugTribeDynamicTableView.ShowTribeTableView(ETribeDebugStatisticTable.SickCount); },
                "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesIdleCount()
        {
            LogAction(() => { UIController.DebugTribeDynamicTableView.ShowTribeTableView(ETribeDebugStatisticTable.IdleCount); },
                "");
        }   

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesRelations()
        {
            LogAction(() => { UIController.DebugTribeDynamicTableView.ShowTribeTableView(ETribeDebugStatisticTable.Relations); },
                "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesRelationsChanges()
        {
            LogAction(
                () => { UIController.DebugTribeDynamicTableView.ShowTribeTableView(ETribeDebugStatisticTable.RelationsChanges); },
                "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesRelationsDestinations()
        {
            LogAction(
                () => { UIController.DebugTribeDynamicTableView.ShowTribeTableView(ETribeDebugStatisticTable.RelationsDestinations); },
                "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesRelationsBrackets()
        {
            LogAction(
                () => { UIController.DebugTribeDynamicTableView.ShowTribeTableView(ETribeDebugStatisticTable.RelationsBrackets); },
                "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesRelationsDestinationBrackets()
        {
            LogAction(
                () => { UIController.DebugTribeDynamicTableView.ShowTribeTableView(ETribeDebugStatisticTable.RelationsDestinationBrackets); },
                "");
        }

        [ConsoleCommand("Tribes.TribeStatisticTables")]
        public void TribesCollaborations()
        {
            LogAction(
                () => { UIController.DebugTribeDynamicTableView.ShowTribeTableView(ETribeDebugStatisticTable.ExtractionCollaboration); },
                "");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.FullySatisfy")]
        public void FullySatisfyNeedInTribe(int tribeIndex, string need)
        {
            // GetTribe is called in both the action and the message. The message is built first,
            // so an invalid index throws before anything is satisfied.
            LogAction(() => CitizenManager.SatisfyNeedInTribe(GetTribe(tribeIndex), need),
                need + " need was fully satisfied in " + GetTribe(tribeIndex).GetName() + " tribe");
        }

        /// <summary>
        /// percentage defaults to 100 when the console passes no value. The satisfy call takes it
        /// as a third argument.
        /// </summary>
        [ConsoleCommand("Needs.NeedsSatisfaction.ChangeInPercentage")]
        public void ChangeTheNeedSatisfactionInTribe(int tribeIndex, string need, int percentage = 100)
        {
            LogAction(
                () => CitizenManager.SatisfyNeedInTribe(GetTribe(tribeIndex), need, percentage),
                $"{need} need satisfaction was changed to {percentage}% in {GetTribe(tribeIndex).GetName()} tribe");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.FullySatisfy")]
        public void FullySatisfyNeedInAllTribes(string need)
        {
            LogAction(() => CitizenManager.SatisfyNeedInAllTribes(need),
                need + " need was fully satisfied in all tribes");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.ChangeInPercentage")]
        public void ChangeTheNeedSatisfactionInAllTribes(string need, int percentage)
        {
            LogAction(() => CitizenManager.SatisfyNeedInAllTribes(need, percentage),
                $"{need} need satisfaction was changed to {percentage}% in all tribes");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.FullySatisfy")]
        public void FullySatisfyBasicNeedsInTribe(int tribeIndex)
        {
            LogAction(() => CitizenManager.SatisfyBasicNeedsInTribe(GetTribe(tribeIndex)),
                "Basic needs were fully satisfied in " + GetTribe(tribeIndex).GetName() + " tribe");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.ChangeInPercentage")]
        public void ChangeBasicNeedsSatisfactionInTribe(int tribeIndex, int percentage = 100)
        {
            LogAction(() => CitizenManager.SatisfyBasicNeedsInTribe(GetTribe(tribeIndex), percentage),
                $"Basic needs satisfaction were changed to {percentage}% in {GetTribe(tribeIndex).GetName()} tribe");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.FullySatisfy")]
        public void FullySatisfyBasicNeedsInAllTribes()
        {
            LogAction(() => CitizenManager.SatisfyBasicNeedsInAllTribes(),
                "Basic needs were fully satisfied in all tribes");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.ChangeInPercentage")]
        public void ChangeBasicNeedsSatisfactionInAllTribes(int percentage = 100)
        {
            LogAction(() => CitizenManager.SatisfyBasicNeedsInAllTribes(percentage),
                $"Basic needs satisfaction were changed to {percentage}% in all tribes");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.FullySatisfy")]
        public void FullySatisfyAllNeedsInTribe(int tribeIndex)
        {
            LogAction(() => CitizenManager.SatisfyAllNeedsInTribe(GetTribe(tribeIndex)),
                "All needs were fully satisfied in " + GetTribe(tribeIndex).GetName() + " tribe");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.ChangeInPercentage")]
        public void ChangeAllNeedsSatisfactionInTribe(int tribeIndex, int percentage = 100)
        {
            LogAction(() => CitizenManager.SatisfyAllNeedsInTribe(GetTribe(tribeIndex), percentage),
                $"All needs satisfaction were changed to {percentage}% in {GetTribe(tribeIndex).GetName()} tribe");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.FullySatisfy")]
        public void FullySatisfyAllNeedsInAllTribes()
        {
            LogAction(() => CitizenManager.SatisfyAllNeedsInAllTribes(), "All needs were fully satisfied in all tribes");
        }

        [ConsoleCommand("Needs.NeedsSatisfaction.ChangeInPercentage")]
        public void ChangeAllNeedsSatisfactionInAllTribes(int percentage = 100)
        {
            LogAction(() => CitizenManager.SatisfyAllNeedsInAllTribes(percentage),
                $"All needs satisfaction were changed to {percentage}% in all tribes");
        }

        /// <summary>
        /// The need commands below use one pattern: resolve the tribe by 1-based index and call the
        /// matching citizen manager method. An invalid index fails while the message is built,
        /// before any change.
        /// </summary>
        [ConsoleCommand("Needs.ToggleNeeds")]
        public void TurnOffNeedInTribe(int tribeIndex, string need)
        {
            LogAction(() => CitizenManager.TurnOffInTribe(GetTribe(tribeIndex), need),
                need + " need was set turned off in " + GetTribe(tribeIndex).GetName() + " tribe");
        }

        [ConsoleCommand("Needs.ToggleNeeds")]
        public void TurnOffNeedInAllTribes(string need)
        {
            LogAction(() => CitizenManager.TurnOffInAllTribes(need), need + " need was set turned off in all tribes");
        }

        [ConsoleCommand("Needs.ToggleNeeds")]
        public void TurnOnNeedInTribe(int tribeIndex, string need)
        {
            LogAction(() => CitizenManager.TurnOnInTribe(GetTribe(tribeIndex), need),
                need + " need was set turned on in " + GetTribe(tribeIndex).GetName() + " tribe");
        }

        [ConsoleCommand("Needs.ToggleNeeds")]
        public void TurnOnNeedInAllTribes(string need)
        {
            LogAction(() => CitizenManager.TurnOnInAllTribes(need), need + " need was set turned on in all tribes");
        }

        /// <summary>
        /// Unlocks one need in one tribe. UnlockAllNeedsInTribe and UnlockAllNeedsInAllTribes widen
        /// the scope.
        /// </summary>
        [ConsoleCommand("Needs.UnlockNeeds")]
        public void UnlockNeedInTribe(int tribeIndex, string need)
        {
            LogAction(() => CitizenManager.UnlockNeedInTribe(GetTribe(tribeIndex), need),
                need + " need was unlocked in " + GetTribe(tribeIndex).GetName() + " tribe");
        }

        [ConsoleCommand("Needs.UnlockNeeds")]
        public void UnlockAllNeedsInTribe(int tribeIndex)
        {
            LogAction(() => CitizenManager.UnlockAllNeedsInTribe(GetTribe(tribeIndex)),
                "all needs were unlocked in " + GetTribe(tribeIndex).GetName() + " tribe");
        }

        /// <summary>
        /// Stores a key code that CLIManager holds as pending until an action is chosen for it.
        /// </summary>
        [ConsoleCommand("BindKey")]
        public void CreateNewKeyBinding(string keyCodeString)
        {
            var keyCode = default(KeyCode);
            try
            {
                // Enum.Parse ignores case here, so "f5" and "F5" both parse. A string that matches
                // no KeyCode name throws, and the catch logs the message.
                keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), keyCodeString, true);
            }
            catch (Exception e)
            {
                CLIManager.Log("Exception parsing key code: " + e.Message);
                return;
            }

            // Only the pending key is recorded here. The binding itself is completed when the user
            // picks an action.
            CLIManager.PendingBindKeyCode = keyCode;
            CLIManager.Log($"Pick action to bind to key {keyCode}");
        }

        [ConsoleCommand("Needs.UnlockNeeds")]
        public void UnlockAllNeedsInAllTribes()
        {
            LogAction(() => CitizenManager.UnlockAllNeedsInAllTribes(), "all needs were unlocked in all tribes");
        }

        /// <summary>
        /// Works only when the selected structure's content is a construction cycle. Other content
        /// is skipped silently.
        /// </summary>
        [ConsoleCommand("Buildings")]
        public void InstantlyFinishBuildingSelected()
        {
            if (!SelectionController.IsBuildingActivitySelectedObject)
            {
                CLIManager.Log("You should select building first!");
                return;
            }
            
            // The as cast yields null for any other structure content, and the null-conditional
            // call then does nothing.
            var constructionCommand = SelectedTileContent?.GetStructure().GetStructureContent() as PCConstructionProductionCycleCommand;
            constructionCommand?.InstantlyFinishBuilding();
        }

        /// <summary>
        /// Adds a resource by id to the deposit of the selected tile's resource pile.
        /// </summary>
        [ConsoleCommand("Buildings")]
        public void AddResourceToPile(string resource, int count)
        {
            if (!SelectionController.IsBuildingActivitySelectedObject)
            {
                CLIManager.Log("You should select resource pile first!");
                return;
            }

            // Null-conditional calls turn missing content or a missing tile resource into a silent
            // no-op.
            SelectedTileContent?.TileResource?.ResourceDeposit.AddResource(resource, count);
        }

        /// <summary>
        /// Unlocks buildings one by one and reports those that cannot be unlocked.
        /// </summary>
        [ConsoleCommand("Buildings")]
        public void UnlockAllBuildings()
        {
            LogAction(() =>
                {
                    foreach (var building in BuildingManager.GetAllBuildings().Values)
                    {
                        // A perk-locked building that is inactive logs an error, and one that is
                        // not constructable logs a warning. Neither is unlocked. Every other
                        // building, including those without PerkLock, gets UnlockPerkState.
                        if (building.Asset.Data.PerkLock && !(building.Asset.Data.IsActive))
                        {
                            Debug.LogError(building.GetAssetID() + " isn't Active");
                        }
                        else if (building.Asset.Data.PerkLock && !building.Asset.Data.Constructable)
                        {
                            Debug.LogWarning(building.GetAssetID() + " isn't Constructable");
                        }
                        else
                        {
                            building.UnlockPerkState();
                        }
                    }
                },
                "all buildings were unlocked");
        }

        /// <summary>
        /// Only constructable roads are unlocked. Others are skipped without any log.
        /// </summary>
        [ConsoleCommand("Buildings")]
        public void UnlockAllRoads()
        {
            LogAction(() =>
                {
                    foreach (var road in LogisticManager.GetAllRoads().Values)
                    {
                        if (road.Asset.Data.Constructable)
                        {
                            road.UnlockPerkState();
                        }
                    }
                },
                "all roads were unlocked");
        }

        [ConsoleCommand("Buildings")]
        public void ToggleInstantConstruction()
        {
            // The message reads the state before the toggle, so its negation names the new
            // InstantConstruction value.
            LogAction(() => BuildingManager.GetState().ToggleInstantConstruction(),
                $"InstantConstruction {!BuildingManager.GetState().InstantConstruction}");
        }

        /// <summary>
        /// Logs the selected building's asset id and its tile's global grid coordinates.
        /// </summary>
        [ConsoleCommand("Buildings")]
        public void LogIDAndPosition()
        {
            if (!SelectionController.IsBuildingActivitySelectedObject)
            {
                CLIManager.Log("You should select building first!");
                return;
            }
            CLIManager.Log("Selected building ID: [" + SelectedTileContent?.GetStructure().BuildingInstance.Building.Asset.Data.ID + "]");
            CLIManager.Log("(X: " + SelectedTileContent?.GetStructure().BuildingInstance.LogisticPoint.Tile.GlobalIndex_X + ", Y: " + SelectedTileContent?.GetStructure().BuildingInstance.LogisticPoint.Tile.GlobalIndex_Y + ")");
        }

        /// <summary>
        /// Finds an immigration handler on the first building instance that has the immigration
        /// provider function. This is the one all radio commands act on.
        /// </summary>
        private PCBuildingFunctionModuleImmigrationHandler GetAnyImmigrationHandler()
        {
            var activeRadio = BuildingManager.GetState().CreatedStructures.BuildingInstances
                .FirstOrDefault(b => b.GetFunctionInstanceByType<IPCBuildingFunctionModuleImmigrationHandlerProvider>() != null);
            
            // No such building logs a message here and returns null. The callers then do nothing
            // more.
            if (activeRadio == null)
            {
                CLIManager.Log("There is no active radio building on map!");
                return null;
            }

            // The provider is looked up a second time to get its handler module.
            return activeRadio.GetFunctionInstanceByType<IPCBuildingFunctionModuleImmigrationHandlerProvider>()
                .GetImmigrationHandlerModule();
        }
        
        /// <summary>
        /// Every radio command gets the handler and calls one CONSOLE_ method on it. A log follows
        /// only when a handler was found.
        /// </summary>
        [ConsoleCommand("Radio")]
        public void SkipSearchTime()
        {
            var immigrationHandler = GetAnyImmigrationHandler();
            
            if (immigrationHandler)
            {
                 immigrationHandler.CONSOLE_SkipSearchTime();
                 CLIManager.Log("Search time was skipped");
            }
        }

        [ConsoleCommand("Radio")]
        public void SkipMarchTime()
        {
            var immigrationHandler = GetAnyImmigrationHandler();

            if (immigrationHandler)
            {
                immigrationHandler.CONSOLE_SkipMarchTime();
                CLIManager.Log("March time was skipped");
            }
        }

        /// <summary>
        /// waveId is passed through as given.
        /// </summary>
        [ConsoleCommand("Radio")]
        public void RequestDefinedWave(int waveId)
        {
            var immigrationHandler = GetAnyImmigrationHandler();

            if (immigrationHandler)
            {
                immigrationHandler.CONSOLE_RequestDefinedWave(waveId);
                CLIManager.Log($"Radio is set to Defined Wave {waveId} Request");
            }
        }

        [ConsoleCommand("Radio")]
        public void RequestAnyMarch()
        {
            var immigrationHandler = GetAnyImmigrationHandler();

            if (immigrationHandler)
            {
                immigrationHandler.CONSOLE_RequestAnyMarch();
                CLIManager.Log("Radio is set to Any March Request");
                
            }
        }

        [ConsoleCommand("Radio")]
        public void RequestAnyEntry()
        {
            var immigrationHandler = GetAnyImmigrationHandler();

            if (immigrationHandler)
            {
                immigrationHandler.CONSOLE_RequestAnyEntry();
                CLIManager.Log("Radio is set to Any Entry Request");
            }
        }

        /// <summary>
        /// Calls EnableEvents on the events manager's state and confirms in the log.
        /// </summary>
        [ConsoleCommand("Events")]
        public void EnableEvents()
        {
            EventsManager.GetState().EnableEvents();
            CLIManager.Log("Events enabled");
        }

        [ConsoleCommand("Events")]
        public void DisableEvents()
        {
            EventsManager.GetState().DisableEvents();
            CLIManager.Log("Events disabled");
        }

        [ConsoleCommand("Events")]
        public void TryEventByID(string eventId)
        {
            TryCallEventByID(eventId);
        }

        /// <summary>
        /// Unlike TryEventByID, this sets IgnoreConditions before activation.
        /// </summary>
        [ConsoleCommand("Events")]
        public void StartEventByID_AndGetRandomCrash(string eventId)
        {
            TryCallEventByID(eventId,true);
        }

        /// <summary>
        /// Calls the selection controller's OnTick with 0 directly, outside the normal tick flow.
        /// EnqueueMiniEventsInvoke does the same for mini events.
        /// </summary>
        [ConsoleCommand("Events")]
        public void EnqueueEventsInvoke()
        {
            EventsManager.GetState().GameEventsSelectionController.OnTick(0);
        }

        [ConsoleCommand("Events")]
        public void EnqueueMiniEventsInvoke()
        {
            EventsManager.GetState().GameMiniEventsSelectionController.OnTick(0);
        }

        /// <summary>
        /// Looks an event up by id, forces its activation and reports either success or the
        /// conditions that blocked it.
        /// </summary>
        private void TryCallEventByID(string eventId, bool ignoreConditions = false)
        {
            var gameEvent = EventsManager.GetState().GetEventByID(eventId);
            
            if (gameEvent == null)
            {
                CLIManager.Log("[" + eventId + "] Event with this ID doesn't exist!");
                return;
            }

            // The flag is stored on the event object and stays set after this call. The next
            // TryEventByID resets it to false.
            gameEvent.IgnoreConditions = ignoreConditions;

            // On failure, the out dictionary holds the blocking conditions, and the loop below
            // logs one line per entry.
            if (EventsManager.GetState().TryForceEventActivation(gameEvent, out var dictionary))
            {
                // One-shot events run only after activation succeeds.
                gameEvent.CallOneShotEvents();
                CLIManager.Log("[" + eventId + "] Event activated");
                return;
            }

            CLIManager.Log("[" + eventId + "] Event activation failed - conditions are not fulfilled");
            foreach (var kvp in dictionary)
            {
                CLIManager.Log(string.Format("[{0}] {1} {2}", eventId, kvp.Key, kvp.Value));
            }
        }

        /// <summary>
        /// Builds a report with two sections: each ideology value, then each ideology combination
        /// value. Values the statistics manager reports as most supported are marked "(main)".
        /// </summary>
        [ConsoleCommand("Events")]
        public void IdeologyCombinationChoicesInfo()
        {
            var ideologyInfo = "Ideology Combination:" +
                               "\n";
            // Enum.GetValues returns boxed values, so each one is cast back to EIdeologyType for
            // the statistics calls.
            foreach (var choiceType in Enum.GetValues(typeof(EIdeologyType)))
            {
                var isMostSupported = EventsManager.GetState().ChoicesStatisticsManager
                    .IsMostSupportedIdeology((EIdeologyType)choiceType);

                ideologyInfo +=
                    $" {choiceType} {(isMostSupported ? "(main) " : "")}{EventsManager.GetState().ChoicesStatisticsManager.GetChoicesValueForIdeology((EIdeologyType)choiceType)}" +
                    "\n";
            }

            ideologyInfo +=
                "\n" +
                "Ideology:" +
                "\n";

            foreach (var choiceType in Enum.GetValues(typeof(EIdeologyCombinationType)))
            {
                var isMostSupported = EventsManager.GetState().ChoicesStatisticsManager
                    .IsMostSupportedIdeologyCombination((EIdeologyCombinationType)choiceType);

                ideologyInfo +=
                    $" {choiceType} {(isMostSupported ? "(main) " : "")}{EventsManager.GetState().ChoicesStatisticsManager.GetChoicesValueForIdeologyCombination((EIdeologyCombinationType)choiceType)}" +
                    "\n";
            }

            CLIManager.Log(ideologyInfo);
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here. A name that matches no combination does nothing
        /// and logs nothing.
        /// </summary>
        [ConsoleCommand("Events")]
        public void SimulateIdeologyCombinationChoice(string combinationId)
        {
            if (Enum.TryParse(combinationId, out EIdeologyCombinationType result))
            {
                // Each successful call records the suggestion twice, so one command adds two
                // records for the combination.
                EventsManager.GetState().ChoicesStatisticsManager
                    .RecordSuggestionIdeologyCombination(result);
                EventsManager.GetState().ChoicesStatisticsManager
                    .RecordSuggestionIdeologyCombination(result);
            }
        }

        /// <summary>
        /// The recorder's log text goes to both the Unity log and the console.
        /// </summary>
        [ConsoleCommand("Events")]
        public void LogsHistory()
        {
            var stringFromLogs = EventsManager.GetState().EventRecorder.GenerateLogsString();
            Debug.Log(stringFromLogs);
            CLIManager.Log(stringFromLogs);
        }

        [ConsoleCommand("Events")]
        public void DebugUI_Events()
        {
            // The mode is set on the debug controller's static field before the additive scene
            // loads, so the UI opens in events mode. The quest and comment debug UIs reuse the
            // same scene with other modes.
            PCGameDebugEventsController.Mode = PCGameDebugEventsController.ConditionsDebugUIMode.Events;
            SceneManager.LoadScene("PCTestEventsDebugUI", LoadSceneMode.Additive);
            CLIManager.Log("Opened Event Debug Layout");
        }

        /// <summary>
        /// Starts a quest while ignoring its conditions. TryStartQuest checks them first.
        /// </summary>
        [ConsoleCommand("Quests")]
        public void StartQuest(string questId)
        {
            TryCallQuestById(questId, true);
        }

        [ConsoleCommand("Quests")]
        public void TryStartQuest(string questId)
        {
            TryCallQuestById(questId);
        }

        /// <summary>
        /// Succeeds the first active quest instance by passing its id to SkipQuestWithId.
        /// </summary>
        [ConsoleCommand("Quests")]
        public void SkipCurrentQuest()
        {
            if (QuestManager.GetState().ActiveQuestInstances.Count == 0)
            {
                CLIManager.Log("No Active Quests");
                return;
            }

            var quest = QuestManager.GetState().ActiveQuestInstances.First();
            SkipQuestWithId(quest.Quest.GetId());
        }

        [ConsoleCommand("Quests")]
        public void SkipQuestWithId(string questId)
        {
            // Matches on quest id among active instances only. A quest that exists but is not
            // active is reported as not found.
            var questInstance = QuestManager.GetState().ActiveQuestInstances.FirstOrDefault(activeQuest =>
                activeQuest.Quest.GetId() == questId
            );

            if (questInstance == null)
            {
                CLIManager.Log("No active Quest with [" + questId + "] id");
                return;
            }
            
            questInstance.SucceedQuest();
            CLIManager.Log("Succeed Quest with [" + questId + "] id");
        }

        /// <summary>
        /// Both block commands only write the quest manager's debug mode and log it.
        /// </summary>
        [ConsoleCommand("Quests")]
        public void BlockNewQuestsModeON()
        {
            SetQuestManagerDebugMode(PCQuestManagerState.QuestManagerDebugModeType.AllPromiseQuestUnavailable);
        }

        [ConsoleCommand("Quests")]
        public void BlockNewQuestsModeOFF()
        {
            SetQuestManagerDebugMode(PCQuestManagerState.QuestManagerDebugModeType.NormalOperation);
        }

        /// <summary>
        /// Writes the quest state's promise quest log to both the Unity log and the console.
        /// </summary>
        [ConsoleCommand("Quests")]
        public void PromiseQuestsLog()
        {
            var stringFromLogs = QuestManager.GetState().PromiseQuestsLog;
            Debug.Log(stringFromLogs);
            CLIManager.Log(stringFromLogs);
        }

        [ConsoleCommand("Quests")]
        public void DebugUI_CurrentQuest()
        {
            PCGameDebugEventsController.Mode = PCGameDebugEventsController.ConditionsDebugUIMode.Quests;
            SceneManager.LoadScene("PCTestEventsDebugUI", LoadSceneMode.Additive);
            CLIManager.Log("Opened Event Debug Layout");
        }

        [ConsoleCommand("Quests")]
        public void DebugUI_WaitingQuests()
        {
            PCGameDebugEventsController.Mode = PCGameDebugEventsController.ConditionsDebugUIMode.WaitingQuests;
            SceneManager.LoadScene("PCTestEventsDebugUI", LoadSceneMode.Additive);
            CLIManager.Log("Opened Event Debug Layout");
        }

        /// <summary>
        /// Finds a quest by id, optionally checks its conditions, and starts it. Promise quests are
        /// first given a requesting leader.
        /// </summary>
        private void TryCallQuestById(string questId, bool ignoreConditions = false)
        {
            var questInstance = QuestManager
                .GetState().Quests
                .FirstOrDefault(quest => quest.GetId() == questId);

            if (questInstance == null)
            {
                CLIManager.Log("[" + questId + "] Quest with this Id doesn't exist!");
                return;
            }

            // When conditions are checked, each unmet condition is logged and the quest is not
            // started.
            if (!ignoreConditions)
            {
                if (questInstance.CanStartQuest(out var dictionaryOfNotMetConditions) == false)
                {
                    CLIManager.Log("[" + questId + "] Quest activation failed - conditions are not fulfilled");
                    foreach (var kvp in dictionaryOfNotMetConditions)
                    {
                        CLIManager.Log(string.Format("[{0}] {1} {2}", questId, kvp.Key, kvp.Value));
                    }

                    return;
                }
            }

            // A promise quest needs a requesting leader from an active tribe.
            if (questInstance.IsPromiseQuest)
            {
                //select randomly leader with suitable quest
                var leadersList = CitizenManager.GetActiveTribes().Select(tribe => tribe.TribeLeader).ToList();
                // A leader fits when the quest manager's highest-priority available main-chain
                // promise quest for that leader has this id. Where is lazy, so this test runs
                // again each time the sequence is enumerated.
                var leadersWithQuestIdAsHighestPriority = leadersList.Where(leader =>
                    IsLeaderFittingForGivenPromiseQuest(questId, leader));
                if (!leadersWithQuestIdAsHighestPriority.Any())
                {
                    // With conditions ignored, an empty match falls back to every active tribe's
                    // leader. Otherwise the command stops.
                    if (ignoreConditions)
                    {
                        leadersWithQuestIdAsHighestPriority = leadersList;
                        CLIManager.Log("[" + questId + "] Promise quest started with random requesting leader!");
                    }
                    else
                    {
                        CLIManager.Log("[" + questId + "] Quest activation failed - there is no leader with this promise quest as highest priority quest");
                        return;   
                    }
                }

                // A random leader is picked from the fitting ones, or from all leaders in the
                // ignore-conditions case.
                var requestingLeader = leadersWithQuestIdAsHighestPriority.GetRandomElement();

                QuestManager.StartPromiseQuest(questInstance, requestingLeader, ignoreConditions);
            }
            else
            {
                // Non-promise quests are started directly, with the same ignore flag.
                questInstance.StartQuest(ignoreConditions);
            }

            CLIManager.Log("[" + questId + "] Quest activated");
        }

        private void SetQuestManagerDebugMode(PCQuestManagerState.QuestManagerDebugModeType modeType)
        {
            QuestManager.GetState().DebugModeState = modeType;
            CLIManager.Log($"QuestManager debug mode set to [{modeType}]");
        }

        /// <summary>
        /// Null-safe check used by the Where filter above. A leader with no available main-chain
        /// quest never fits.
        /// </summary>
        private bool IsLeaderFittingForGivenPromiseQuest(string promiseQuestId, PCCitizenLeader leader)
        {
            var leaderPromiseQuest = QuestManager.GetLeadersHighestPriorityAvailableQuestData(
                leader, PromiseQuestType.MainChain);
            return leaderPromiseQuest != null &&
                   leaderPromiseQuest.Quest.GetId() == promiseQuestId;
        }

        /// <summary>
        /// The log reflects the boolean returned by DEBUG_ActivateLaw.
        /// </summary>
        [ConsoleCommand("Laws")]
        public void TryActivateLawByID(string lawId)
        {
            CLIManager.Log(LawManager.DEBUG_ActivateLaw(lawId) ? "Law " + lawId + " activated" : "Could not activate Law with ID: " + lawId + "!");
        }

        /// <summary>
        /// Calls ZeroCooldown on the law state and logs it.
        /// </summary>
        [ConsoleCommand("Laws")]
        public void ZeroLawCooldown()
        {
            LawManager.GetState().ZeroCooldown();
            CLIManager.Log("Establish Law cooldown changed to 0");
        }

        /// <summary>
        /// Toggles the cooldown flag. When the result is disabled, the current cooldown is also
        /// zeroed, which adds its own log line.
        /// </summary>
        [ConsoleCommand("Laws")]
        public void ToggleLawEstablishCooldown()
        {
            LawManager.GetState().ToggleEstablishLawCooldown();

            if (!LawManager.GetState().IsEstablishLawCooldownEnabled)
            {
                ZeroLawCooldown();
            }
            
            CLIManager.Log("Establish Law cooldown toggled " + (LawManager.GetState().IsEstablishLawCooldownEnabled ? "ENABLED" : "DISABLED"));
        }

        /// <summary>
        /// Tries to establish a law for the first N active tribes in list order.
        /// </summary>
        [ConsoleCommand("Laws")]
        public void TryEstablishLawForTribesCount(string lawId, int tribesSelectionCount)
        {

            var activeTribes = CitizenManager.GetActiveTribesList();

            // Asking for more tribes than are active logs a message and stops. For example, 4
            // requested with 3 active.
            if (activeTribes.Count < tribesSelectionCount)
            {
                CLIManager.Log(
                    "Not enough active tribes to select");
                return;
            }

            // GetRange(0, N) takes the first N active tribes. A failure is logged, but success
            // logs nothing.
            if (!LawManager.DEBUG_TrySetLawForSelectedTribes(lawId, activeTribes.GetRange(0, tribesSelectionCount)))
            {
                CLIManager.Log(
                    "Couldn't establish law with id " + lawId + " for selected tribes");
            }
        }

        /// <summary>
        /// Reveals every tile from the minimum to the maximum grid index on both axes, inclusive.
        /// </summary>
        [ConsoleCommand("Terrain")]
        public void RevealFogOfWar()
        {
            var tileController = PCTerrainGridController.Instance;

            // Unlike ReplenishAll, this loop runs from the min to the max index directly instead
            // of adding an offset to a zero-based count.
            for (var indexX = tileController.GetMinTileIndexX; indexX <= tileController.GetMaxTileIndexX; indexX++)
            {
                for (var indexY = tileController.GetMinTileIndexY; indexY <= tileController.GetMaxTileIndexY; indexY++)
                {
                    tileController.GetTile(indexX, indexY).VisibilityController.QuickReveal();
                }
            }

            CLIManager.Log("Fog of war has ben revealed");
        }

        /// <summary>
        /// Passes the value straight to the audio manager with no range check of its own.
        /// </summary>
        [ConsoleCommand("Audio")]
        public void MasterVolume(float volumeNormalisedLvl)
        {
            LogAction(() => { AudioManager.SetVolumeForCategoryInNormalisedValue(volumeNormalisedLvl); }, $"Master volume changed to {volumeNormalisedLvl}");
        }

        [ConsoleCommand("Audio")]
        public void ToggleDebugInfo()
        {
            AudioManager.ToggleDebugInfo();
        }

        /// <summary>
        /// Flips SeparateQuickSaves on the save slots manager and logs its new value.
        /// </summary>
        [ConsoleCommand("Other")]
        public void ToggleSeparateQuickSaves()
        {
            SaveSlotsManager.SeparateQuickSaves = !SaveSlotsManager.SeparateQuickSaves;
            CLIManager.Log("Separate Quick Save set to: "+SaveSlotsManager.SeparateQuickSaves);
        }
        [ConsoleCommand("Other")]
        public void DailyLogs(string logId)
        {
            // The argument is split on '|' into several log ids. For example, "a|b" asks for logs
            // "a" and "b".
            var stringFromLogs = GameManager.DailyLogsManager().GetLogs(logId.Split('|').ToList());
            Debug.Log(stringFromLogs);
            CLIManager.Log(stringFromLogs);
        }

        /// <summary>
        /// Adds the flag through the game manager's flags controller. RemoveCityFlag removes it the
        /// same way.
        /// </summary>
        [ConsoleCommand("Other")]
        public void AddCityFlag(string flag)
        {
            GameManager.FlagsController().AddCityFlag(flag);
        }

        [ConsoleCommand("Other")]
        public void RemoveCityFlag(string flag)
        {
            GameManager.FlagsController().RemoveCityFlag(flag);
        }

        [ConsoleCommand("Other")]
        public void ToggleFPSCounter()
        {
            FPSCounterManager.ToggleFPSCounter();
        }

        /// <summary>
        /// Does nothing when no FPSCounter instance exists.
        /// </summary>
        [ConsoleCommand("Other")]
        public void ToggleWritingFpsInFile()
        {
            if (FPSCounter.Instance != null)
            {
                FPSCounter.Instance.ToggleWritingFile();
            }
        }

        /// <summary>
        /// Evaluates a named formula from the formula manager and logs the result as a float.
        /// </summary>
        [ConsoleCommand("Other")]
        public void CheckFormulaResult(string formulaId)
        {
            // A new engine is created for every call, so no state carries over between
            // evaluations.
            var calcEngine = new CalcEngine.CalcEngine();
            var formulaString = FormulaManager.TryGetFormula(formulaId);

            try
            {
                // Any exception thrown by evaluation or by the float conversion is caught, and
                // only its message is logged.
                var result = Convert.ToSingle(calcEngine.Evaluate(formulaString));
                CLIManager.Log($"Formula '{formulaId}' result: {result}");
            }
            catch (Exception e)
            {
                CLIManager.Log(e.Message);
            }
        }

        /// <summary>
        /// Calls TrySetChapterById on the story chapters state and logs nothing.
        /// </summary>
        [ConsoleCommand("Other")]
        public void StartChapterWithId(string id)
        {
            StoryChaptersManager.GetState().TrySetChapterById(id);
        }

        /// <summary>
        /// The id is parsed in RemoveLock. An unknown id only warns, but this command's unlock
        /// message is still logged.
        /// </summary>
        [ConsoleCommand("Other")]
        public void RemoveContentLock(string id)
        {
            LogAction(() => { RemoveLock(id); }, $"{id} unlocked.");
        }

        [ConsoleCommand("Other")]
        public void RemoveAllContentLocks()
        {
            LogAction(() => { ContentLockManager.RemoveAllContentLocks(); }, "All locks removed.");
        }

        /// <summary>
        /// Runs, in order: remove content locks, unlock buildings and roads, add 10000 to every
        /// resource and to influence, then unlock all perks. Each step logs its own line.
        /// </summary>
        [ConsoleCommand("Other")]
        public void UnlockEverythingAndAddResources()
        {
            RemoveAllContentLocks();
            UnlockAllBuildings();
            UnlockAllRoads();
            ChangeAllBy(10000);
            UnlockAllPerks();
        }

        /// <summary>
        /// Like UnlockEverythingAndAddResources, but adds 100 only to the five listed resources and
        /// leaves influence unchanged.
        /// </summary>
        [ConsoleCommand("Other")]
        public void UnlockEverythingAndAddBasicResources()
        {
            RemoveAllContentLocks();
            UnlockAllBuildings();
            UnlockAllRoads();
            var amount = 100;
            var resourcesNames = new string[]
                {"GoodWater", "GoodFood", "Plastic", "Wood", "ResearchPoints"};
            foreach (var resourceId in resourcesNames)
            {
                // Each fixed id is looked up and changed by 100 through ChangeResourceValue.
                var resource = ResourceManager.GetResource(resourceId);
                resource.ChangeResourceValue(amount);
            }

            UnlockAllPerks();
        }

        /// <summary>
        /// Unlocks one perk by id and warns when the id is unknown.
        /// </summary>
        [ConsoleCommand("Other")]
        public void UnlockPerk(string id)
        {
            if (!TechTreeManager.GetState().PerksById.ContainsKey(id))
            {
                Debug.LogWarningFormat("Unknown perk: {0}!", id);
                return;
            }

            LogAction(() =>
            {
                // Only perks of type PCTechTreePerkUnlock are unlocked. Other perk types pass
                // silently, yet the success message is still logged.
                if (TechTreeManager.GetState().PerksById[id] is PCTechTreePerkUnlock perk)
                {
                    perk.Unlock();
                }
            }, $"{id} perk unlocked");
        }

        /// <summary>
        /// Goes over every perk asset in the perk set and unlocks each one that has a state entry
        /// and is an unlock perk.
        /// </summary>
        private void UnlockAllPerks()
        {
            LogAction(() =>
            {
                foreach (var asset in TechTreeManager.PerkSet.GetAssets())
                {
                    // Assets without an entry in PerksById are skipped.
                    if (TechTreeManager.GetState().PerksById.ContainsKey(asset.Data.ID))
                    {
                        if (TechTreeManager.GetState().PerksById[asset.Data.ID] is PCTechTreePerkUnlock perk)
                        {
                            perk.Unlock();
                        }
                    }
                }
            }, "all perks unlocked");
        }

        /// <summary>
        /// Unlocks the unlock perks of one tree category, keeping only those marked as part of the
        /// tech tree.
        /// </summary>
        [ConsoleCommand("Other")]
        public void UnlockAllPerksInCategory(string categoryId)
        {
            LogAction(() =>
            {
                foreach (var asset in TechTreeManager.PerkSet.GetAssets())
                {
                    // The category must match the asset's TreeCategory exactly.
                    if (asset.Data.TreeCategory != categoryId) continue;

                    // Unlike UnlockAllPerks, this indexes PerksById directly, so every asset in
                    // the category must have a state entry.
                    var perk = TechTreeManager.GetState().PerksById[asset.Data.ID];
                    if (!perk.IsPartOfTechTree) continue;

                    if (perk is PCTechTreePerkUnlock unlockPerk)
                    {
                        unlockPerk.Unlock();
                    }
                }
            }, "all category perks unlocked");
        }

        /// <summary>
        /// Flips the localization key printing flag, then re-raises change events so visible text
        /// is rebuilt.
        /// </summary>
        [ConsoleCommand("Other")]
        public void TogglePrintLocalizationKeys()
        {
            LocalizationManager.PrintKeyWithTranslation = !LocalizationManager.PrintKeyWithTranslation;
            var allViewModels = FindObjectsOfType<MVVMViewModel>().ToList();
            // Every MVVM view model in the scene raises its model-view-changed event, so text
            // already shown refreshes under the new flag.
            allViewModels.ForEach(viewModel => viewModel.InvokeEventModelViewChanged());
        }

        private void RemoveLock(string id)
        {
            // Enum.TryParse is case-sensitive here. An unknown name logs a warning and removes
            // nothing.
            if (!Enum.TryParse(id, out PCContentLockManagerState.EContentLockType lockName))
            {
                Debug.LogWarningFormat("Unknown content lock type: {0}!", id);
                return;
            }

            ContentLockManager.RemoveContentLock(lockName);
        }

        /// <summary>
        /// Sets the debug mode before loading the additive logistics debug scene. DebugUI_Diseases
        /// loads the same scene in diseases mode.
        /// </summary>
        [ConsoleCommand("Other")]
        public void DebugUI_Logistics()
        {
            PCGameDebugLogisticRequestsController.Mode = PCGameDebugLogisticRequestsController.CitizensDebugUIMode.Logistics;
            SceneManager.LoadScene("PCDebugLogisticRequestsUI", LoadSceneMode.Additive);
            CLIManager.Log("Opened Logistic Requests Debug Layout");
        }

        [ConsoleCommand("Other")]
        public void DebugUI_Diseases()
        {
            PCGameDebugLogisticRequestsController.Mode = PCGameDebugLogisticRequestsController.CitizensDebugUIMode.Diseases;
            SceneManager.LoadScene("PCDebugLogisticRequestsUI", LoadSceneMode.Additive);
            CLIManager.Log("Opened Logistic Requests Debug Layout");
        }

        /// <summary>
        /// Switches between the default zoom limits and a closer limit, scaling the zoom speeds to
        /// match.
        /// </summary>
        [ConsoleCommand("Other")]
        public void ToggleCameraZoomLimit()
        {
            var camera = RTS_Camera.Instance;

            // The multiplier becomes 0.25 when the camera is at its default minimum height, which
            // means the closer limit is being entered, and stays 4 when leaving it. For example, a
            // speed of 20 becomes 5, and the next toggle returns it to 20.
            var zoomMultiplier = 4f;

            // This check runs before minCameraHeight is changed below, so it sees the state from
            // before the toggle.
            if(camera.minCameraHeight == camera.defaultMinCameraHeight)
                zoomMultiplier = 1 / zoomMultiplier;

            camera._minZoomkeyboardMovementSpeed *= zoomMultiplier;
            camera._MinZoomGamepadMovementSpeed *= zoomMultiplier;
            camera.minZoomPanningSpeed *= zoomMultiplier;
            camera.minScreenEdgeMovementSpeed *= zoomMultiplier;
            // Switches between the default minimum height and 2. minZoom switches between its
            // default and 8 on its own comparison.
            camera.minCameraHeight = camera.minCameraHeight == camera.defaultMinCameraHeight ? 2f : camera.defaultMinCameraHeight;
            camera.minZoom = camera.minZoom == camera.defaultMinZoom ? 8f : camera.defaultMinZoom;

            CLIManager.Log("Camera Zoom Limit Toggled");
        }

        /// <summary>
        /// Leaves only the input maps named "Development" enabled.
        /// </summary>
        [ConsoleCommand("Other")]
        public void EnableContextlessInput()
        {
            // All maps are disabled first, so no gameplay map stays active beside the development
            // maps.
            InputManager.GetPlayer.controllers.maps.SetAllMapsEnabled(false);
            InputManager.GetPlayer.controllers.maps.SetMapsEnabled(true, "Development");
        }

        /// <summary>
        /// Logs whether the leaders comments state accepted the comment id.
        /// </summary>
        [ConsoleCommand("Other")]
        public void ActivateCommentWithID(string commentID)
        {
            if (LeadersCommentsManager.GetState().DEBUG_ActivateComment(commentID))
            {
                CLIManager.Log("ActivateCommentWithID: Comment with ID '" + commentID + "' requested!");
                return;
            }
            
            CLIManager.Log("ActivateCommentWithID: Failed");
        }

        /// <summary>
        /// Opens the shared events debug UI scene in InGameComments mode.
        /// </summary>
        [ConsoleCommand("Other")]
        public void DebugUI_InGameComments()
        {
            PCGameDebugEventsController.Mode = PCGameDebugEventsController.ConditionsDebugUIMode.InGameComments;
            SceneManager.LoadScene("PCTestEventsDebugUI", LoadSceneMode.Additive);
            CLIManager.Log("Opened InGameComments Debug Layout");
        }

        [ConsoleCommand("Other")]
        public void Logs_InGameComments()
        {
            var stringFromLogs = LeadersCommentsManager.GetState().CommentsRecorder.GenerateLogsString();
            Debug.Log(stringFromLogs);
            CLIManager.Log(stringFromLogs);
        }

        /// <summary>
        /// Chains the unlock command with disabling events, revealing the map and toggling the law
        /// cooldown. The cooldown is a toggle, so running this twice turns the cooldown back on.
        /// </summary>
        [ConsoleCommand("Other")]
        public void DisableAllQuickTestObstructors()
        {
            UnlockEverythingAndAddResources();
            DisableEvents();
            RevealFogOfWar();
            ToggleLawEstablishCooldown();
        }

        /// <summary>
        /// Same first steps as UnlockEverythingAndAddResources without the perks, plus the zoom
        /// toggle and disabled events. The zoom step toggles, so a second run restores the default
        /// zoom limit.
        /// </summary>
        [ConsoleCommand("Other")]
        public void SaurianDebugMode()
        {
            RemoveAllContentLocks();
            UnlockAllBuildings();
            UnlockAllRoads();
            ChangeAllBy(10000);
            // ToggleCameraZoomLimit flips between two settings, so the result depends on the
            // camera's state before the call.
            ToggleCameraZoomLimit();
            DisableEvents();
        }

        [ConsoleCommand("Other")]
        public void SaurianDebugMode_WithPerks()
        {
            UnlockEverythingAndAddResources();
            ToggleCameraZoomLimit();
            DisableEvents();
        }

        /// <summary>
        /// Adds an immediate upgrade of the first storage, or of the encampment if there is one, to
        /// the perks variant.
        /// </summary>
        [ConsoleCommand("Other")]
        public void SaurianDebugMode_WithPerksAndWarehouse()
        {
            UnlockEverythingAndAddResources();
            ToggleCameraZoomLimit();
            DisableEvents();
            UpgradeFirstEncampmentToWarehouse();
        }

        [ConsoleCommand("Other")]
        public void UpgradeFirstEncampmentToWarehouse()
        {
            var storages = BuildingManager.GetState().CreatedStructures.StorageBuildingInstances.ToList();
            // The encampment goes before the storage buildings, so it is upgraded first.
            if (BuildingManager.GetState().CreatedStructures.EncampmentInstance)
            {
                storages.Insert(0, BuildingManager.GetState().CreatedStructures.EncampmentInstance);
            }

            // Only the first entry is upgraded, and nothing happens when there are no storages and
            // no encampment.
            if (storages.Count > 0)
            {
                // The upgrade target comes from the building itself through GetUpgradeBuilding,
                // and UpgradeImmediate applies it.
                storages[0].UpgradeImmediate(storages[0].GetUpgradeBuilding());
            }
        }

        /// <summary>
        /// The id string is converted to a starting key by OnboardingStaticKeys before the sequence
        /// is triggered.
        /// </summary>
        [ConsoleCommand("Other")]
        public void TriggerOnboardingSequenceById(string id)
        {
            OnboardingSequenceManager.GetState().TryTriggerSequenceById(OnboardingStaticKeys.StringToEStartingIDKey(id));
        }

        /// <summary>
        /// Calls MarkAllSeqAsUnseen on the onboarding state. RestoreOnboarding calls
        /// RestoreOnboarding on the same state.
        /// </summary>
        [ConsoleCommand("Other")]
        public void OnboardingMarkAllSeqAsUnseen()
        {
            OnboardingSequenceManager.GetState().MarkAllSeqAsUnseen();
        }

        [ConsoleCommand("Other")]
        public void RestoreOnboarding()
        {
            OnboardingSequenceManager.GetState().RestoreOnboarding();
        }

        /// <summary>
        /// Flips the static destroy-log flag on logistic request executors.
        /// </summary>
        [ConsoleCommand("Other")]
        public void ToggleExecutorsDestroyLog()
        {
            LogAction(() =>
            {
                // The message is built before this line runs, so its negation is the flag's value
                // after the flip.
                PCLogisticRequestExecutor.DESTROY_LOG = !PCLogisticRequestExecutor.DESTROY_LOG;
            }, $"Executor destroy log set to: {!PCLogisticRequestExecutor.DESTROY_LOG}");
        }

        [ConsoleCommand("Other")]
        public void ShowIconDebugWindow()
        {
            SceneManager.LoadScene("PCTestUIIcons", LoadSceneMode.Additive);
        }

        /// <summary>
        /// Sets the rain flag for all four day phases at once.
        /// </summary>
        [ConsoleCommand("Other")]
        public void SetRainForNextPhase(bool shouldItBeRaining)
        {
            PCDayPhaseSettingsManager.Instance.RainDuringDayPhase[EDayPhase.Morning] = shouldItBeRaining;
            PCDayPhaseSettingsManager.Instance.RainDuringDayPhase[EDayPhase.Day] = shouldItBeRaining;
            PCDayPhaseSettingsManager.Instance.RainDuringDayPhase[EDayPhase.Evening] = shouldItBeRaining;
            PCDayPhaseSettingsManager.Instance.RainDuringDayPhase[EDayPhase.Night] = shouldItBeRaining;
        }

        /// <summary>
        /// Stores the override and also sets rain for every phase, so the phases follow it
        /// immediately.
        /// </summary>
        [ConsoleCommand("Other")]
        public void SetPermanentRain(bool shouldItBeRaining)
        {
            PCDayPhaseSettingsManager.Instance.DebugRainOverride = shouldItBeRaining;
            SetRainForNextPhase(shouldItBeRaining);
        }

        [ConsoleCommand("Other")]
        public void ResetPermanentRain()
        {
            // Clearing the override to null leaves the per-phase rain flags as they were last set.
            PCDayPhaseSettingsManager.Instance.DebugRainOverride = null;
        }

        /// <summary>
        /// Calls ToggleUiWithKeyboardInputsEnabled on the UI controller found by the lazy scene
        /// search.
        /// </summary>
        [ConsoleCommand("Other")]
        public void ToggleHideUiWithEnabledKeyboardInputs()
        {
            UIController.ToggleUiWithKeyboardInputsEnabled();
        }

        /// <summary>
        /// Clears all achievements through the achievements manager. ClearAchievementsWithId clears
        /// a single one by id.
        /// </summary>
        [ConsoleCommand("Other")]
        public void ClearAllAchievements()
        {
            LogAction(() => { AchievementsManager.ClearAll(); }, "Achievements cleared.");
        }

        [ConsoleCommand("Other")]
        public void ClearAchievementsWithId(string id)
        {
            LogAction(() => { AchievementsManager.ClearAchievement(id); },
                "Achievement with id " + id + " cleared.");
        }

        [ConsoleCommand("Other")]
        public void TelemetryInfo()
        {
            // Unity's bool conversion checks the manager. A missing manager gives a null host.
            var telemetryHost = TelemetryManager? TelemetryManager.TelemetryHost: null;
            // Without a telemetry host, nothing is logged. Otherwise the build id and whether
            // telemetry launches are shown.
            if (telemetryHost)
            {
                CLIManager.Log("Telemetry Info:\n" 
                               +"\n Build ID: "+ telemetryHost.BuildId 
                               +" \n State: "+ (telemetryHost.LaunchTelemetry?"ON":"OFF"));   
            }
        }
    }
}
