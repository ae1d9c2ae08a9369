using System;
using System.Collections.Generic;
using UnityEngine;
using VM;

namespace PC.Scenarios
{
    [Serializable]
    public class PCDataScenariosTuple
    {
        public enum EScenerioType
        {
            REGULAR_SCENARIO,
            SPECIAL_SCENARIO,
        }

        public string ID;
        public EScenerioType ScenerioType;

        /// <summary>
        /// The ID of the map ruleset a generated game of this scenario uses.
        /// </summary>
        public string MapRuleset;

        /// <summary>
        /// The terrain scene a scenario started by itself loads.
        /// </summary>
        public string Scene;
        public bool AvailableForShowProgression;
    }

    /// <summary>
    /// One scenario: its data row and where it is offered.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Scenarios/Scenario", fileName = "PCScenarioAsset")]
    public class PCScenarioAsset : ScriptableObject
    {
        public PCDataScenariosTuple Data;
        public bool ShowInScenarioLoader;
        public bool OnlyInDevelopmentBuild;
        public bool AchievementsLocked;

        /// <summary>
        /// The ids of the quests a game of this scenario starts past.
        /// </summary>
        public List<string> SkippedQuests = new List<string>();
    }

    [CreateAssetMenu(menuName = "PC/Scenarios/ScenarioSet", fileName = "PCScenarioAssetSet")]
    public class PCScenarioAssetSet : PCAssetSet<PCScenarioAsset>
    {
    }

    /// <summary>
    /// The scenario a game runs.
    /// </summary>
    public class PCScenarioInstance : VMSerializableScriptableObject
    {
        public PCScenarioAsset Asset;
    }
}
