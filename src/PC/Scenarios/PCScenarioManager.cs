using System.Collections.Generic;
using PC.Citizens;
using PC.Mods;
using PC.Quests;
using UnityEngine;
using VM;
using VM.BuildData;
using Zenject;

namespace PC.Scenarios
{
    /// <summary>
    /// The scenarios and the one the current game runs.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Scenarios/ScenarioManager", fileName = "PCScenarioManager")]
    public class PCScenarioManager : PCManagerWithState<PCScenarioManagerState>, IModableManager
    {
        [SerializeField] private PCScenarioAssetSet ScenarioAssetSet;
        [Inject] private VMBuildData BuildData;
        [Inject] private PCTelemetryManager TelemetryManager;
        [SerializeField] private DifficultyLevel Difficulty = new DifficultyLevel();

        /// <summary>
        /// The difficulty chosen for the next game.
        /// </summary>
        public DifficultyLevel SetDifficultyLevel => Difficulty;

        public PCScenarioInstance ScenarioToRun => State ? State.ScenarioToRun : null;

        public PCScenarioAsset GetScenarioAssetById(string id) => ScenarioAssetSet.GetAssets().Find(a => a.Data.ID == id);

        /// <summary>
        /// Picks the scenario of a new game; an empty id runs none.
        /// </summary>
        public void SetScenario(string scenarioId)
        {
            PCScenarioAsset asset = GetScenarioAssetById(scenarioId);
            State.ScenarioToRun = null;
            if (asset)
            {
                State.ScenarioToRun = GenericFactory.Create<PCScenarioInstance>(State);
                State.ScenarioToRun.Asset = asset;
            }

            State.AchievementsLocked = asset && asset.AchievementsLocked;
        }

        public override void Initialize()
        {
            State.CreatedFromRevisionNumber = BuildData.RevisionNumber;
        }

        /// <summary>
        /// The scenario's start effects: the quests it skips count as completed, with their
        /// completion effects.
        /// </summary>
        public void ExecuteEffects(List<PCCitizenTribe> tribes, List<PCQuest> skippedQuests)
        {
            foreach (PCQuest quest in skippedQuests)
            {
                Debug.Log("Scenario " + ScenarioToRun.Asset.Data.ID + " skips quest " + quest.GetId());
                quest.Complete();
            }
        }

        public void SetGameSettingsStateInTelemetry()
        {
            TelemetryManager.TrySetState("scenario", ScenarioToRun ? ScenarioToRun.Asset.Data.ID : "");
            TelemetryManager.TrySetState("achievements_locked", State.AchievementsLocked.ToString());
        }
    }

    public class PCScenarioManagerState : VMSerializableScriptableObject
    {
        public PCScenarioInstance ScenarioToRun;
        public bool AchievementsLocked;
        public string CreatedFromRevisionNumber;
    }
}
