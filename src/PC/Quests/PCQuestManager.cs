using System.Collections.Generic;
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Quests
{
    [CreateAssetMenu(menuName = "PC/Quests/QuestManager", fileName = "PCQuestManager")]
    public class PCQuestManager : PCManagerWithState<PCQuestManagerState>, IModableManager
    {
    }

    public class PCQuestManagerState : VMSerializableScriptableObject
    {
        public Dictionary<string, PCQuest> _SkippedQuestsById = new Dictionary<string, PCQuest>();

        /// <summary>
        /// The promise quests given, as text.
        /// </summary>
        public string PromiseQuestsLog = "";
    }

    /// <summary>
    /// A quest definition.
    /// </summary>
    public class PCQuest : ScriptableObject
    {
    }
}
