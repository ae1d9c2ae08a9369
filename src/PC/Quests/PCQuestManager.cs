/*
 * Keeps the quest definitions, turns each one into a quest object in the per-game state, and
 * starts and completes quests. A quest starts when a PCQuestInstance is added to the active list.
 * On each time tick, the manager succeeds every active instance whose goals report no unmet
 * conditions; this removes the instance, logs it and applies the completion effects. Promise
 * quests carry a leader id and are written to a text log. They can start only while the debug mode
 * is NormalOperation and their content lock is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PC.Citizens;
using PC.ContentLock;
using PC.GameEvents;
using PC.Mods;
using PC.Scenarios;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Quests
{
    public enum PromiseQuestType
    {
        MainChain,
        Side,
    }

    /// <summary>
    /// The quests of the data: plain ones and promise quests a tribe leader asks for. On every tick
    /// an active quest whose goals are met succeeds.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Quests/QuestManager", fileName = "PCQuestManager")]
    public class PCQuestManager : PCManagerWithState<PCQuestManagerState>, IModableManager
    {
        [Inject] private PCTimeManager TimeManager;
        [Inject] private PCScenarioManager ScenarioManager;
        [Inject] private PCContentLockManager ContentLockManager;
        [Inject] public PCGameEventsManager EventsManager;

        [SerializeField] private List<PCQuestData> Quests = new List<PCQuestData>();

        /// <summary>
        /// Both checks must pass; otherwise CanStartQuest adds a reason that blocks every promise
        /// quest.
        /// </summary>
        public bool ArePromiseQuestsAvailable => State.DebugModeState == PCQuestManagerState.QuestManagerDebugModeType.NormalOperation &&
            !ContentLockManager.IsLocked(PCContentLockManagerState.EContentLockType.PromiseQuests);

        public override PCQuestManagerState PreInitialize()
        {
            // Unsubscribing first keeps a single handler, however often PreInitialize runs. OnTick
            // reads State on each tick, so it uses whichever state root was created last.
            TimeManager.EventTick -= OnTick;
            TimeManager.EventTick += OnTick;
            return base.PreInitialize();
        }

        public override void Initialize()
        {
            foreach (PCQuestData data in Quests)
            {
                // Each quest object is created under the new state root, so it belongs to this
                // game's state and not to the manager asset.
                PCQuest quest = GenericFactory.Create<PCQuest>(State);
                quest.Data = data;
                State.Quests.Add(quest);
            }
        }

        /// <summary>
        /// Sets aside the quests the scenario skips.
        /// </summary>
        public override void LateInitialize()
        {
            // The ScenarioToRun check sits inside the filter, so with no scenario nothing is set
            // aside. The indexer overwrites, so for a repeated id the last quest is kept.
            foreach (PCQuest quest in State.Quests.Where(q => ScenarioManager.ScenarioToRun && ScenarioManager.ScenarioToRun.Asset.SkippedQuests.Contains(q.GetId())))
            {
                State._SkippedQuestsById[quest.GetId()] = quest;
            }
        }

        public void StartPromiseQuest(PCQuest quest, PCCitizenLeader requestingLeader, bool ignoreConditions)
        {
            // With no leader, the id "none" is used both in the log and as the instance's
            // requesting leader.
            string leaderId = requestingLeader ? requestingLeader.Asset.Data.ID : "none";
            // The log line is written only when an instance was actually created.
            if (quest.TryStart(ignoreConditions, leaderId))
            {
                State.PromiseQuestsLog += $"Day {TimeManager.GetCurrentDay()}: {leaderId} asked for {quest.GetId()}\n";
            }
        }

        /// <summary>
        /// The leader's promise quest of that type with the highest priority among those that can
        /// start; null when there is none.
        /// </summary>
        public LeaderQuestData GetLeadersHighestPriorityAvailableQuestData(PCCitizenLeader leader, PromiseQuestType type)
        {
            // A null leader returns null without any query. Among the quests that can start, the
            // highest Priority wins, and ties keep data order because OrderByDescending is stable.
            // For example, priorities 2, 5, 5 pick the first quest with 5.
            PCQuest quest = leader ? State.Quests.Where(q => q.Data.PromiseLeader == leader.Asset.Data.ID && q.Data.Type == type && q.CanStartQuest(out _))
                .OrderByDescending(q => q.Data.Priority).FirstOrDefault() : null;
            // Unity's object truthiness is used here, so a missing quest gives null.
            return quest ? new LeaderQuestData { Quest = quest } : null;
        }

        /// <summary>
        /// ToList copies the matches first, because SucceedQuest removes items from
        /// ActiveQuestInstances, which would otherwise break the enumeration.
        /// </summary>
        private void OnTick() => State.ActiveQuestInstances.Where(i => EventsManager.GetUnmetConditions(i.Quest.Data.Goals).Count == 0).ToList().ForEach(i => i.SucceedQuest());
    }

    public class PCQuestManagerState : VMSerializableScriptableObject
    {
        public enum QuestManagerDebugModeType
        {
            NormalOperation,
            AllPromiseQuestUnavailable,
        }

        public List<PCQuest> Quests = new List<PCQuest>();
        public List<PCQuestInstance> ActiveQuestInstances = new List<PCQuestInstance>();
        public Dictionary<string, PCQuest> _SkippedQuestsById = new Dictionary<string, PCQuest>();
        public QuestManagerDebugModeType DebugModeState;

        /// <summary>
        /// The promise quests given, as text.
        /// </summary>
        public string PromiseQuestsLog = "";
    }

    public class LeaderQuestData
    {
        public PCQuest Quest;
    }

    /// <summary>
    /// A quest of the game.
    /// </summary>
    public class PCQuest : VMSerializableScriptableObject
    {
        [Inject] private PCQuestManager Manager;
        [Inject] private IGameManager GameManager;

        public PCQuestData Data;
        public bool Completed;

        /// <summary>
        /// Both empty and null mean a plain quest.
        /// </summary>
        public bool IsPromiseQuest => !string.IsNullOrEmpty(Data.PromiseLeader);

        /// <summary>
        /// A quest counts as active when any instance in the manager's current state points at it.
        /// </summary>
        private bool IsActive => Manager.GetState().ActiveQuestInstances.Any(i => i.Quest == this);

        public string GetId() => Data.ID;

        public bool CanStartQuest(out Dictionary<string, string> notMetConditions)
        {
            // Its own reasons are added to the dictionary the events manager returns, keyed by
            // what failed, so a caller sees every reason at once.
            notMetConditions = Manager.EventsManager.GetUnmetConditions(Data.Conditions);
            if (Completed || IsActive)
            {
                // A completed quest reports a reason here, so without ignoreConditions it never
                // starts again.
                notMetConditions["Quest"] = Completed ? "is completed" : "is active";
            }

            if (IsPromiseQuest && !Manager.ArePromiseQuestsAvailable)
            {
                notMetConditions["Promise quests"] = "are unavailable";
            }

            return notMetConditions.Count == 0;
        }

        /// <summary>
        /// No leader is given, so RequestingLeaderId stays null, unlike the "none" that
        /// StartPromiseQuest uses.
        /// </summary>
        public void StartQuest(bool ignoreConditions) => TryStart(ignoreConditions, null);

        /// <summary>
        /// Marks the quest completed and applies its completion effects.
        /// </summary>
        public void Complete()
        {
            Completed = true;
            GameManager.DailyLogsManager().AddLog("Quests", GetId() + " completed");
            Manager.EventsManager.ApplyEffects(Data.CompletionEffects);
        }

        /// <summary>
        /// A quest already active never starts twice.
        /// </summary>
        public bool TryStart(bool ignoreConditions, string requestingLeaderId)
        {
            // IsActive is checked even when conditions are ignored. So ignoreConditions can
            // restart a completed quest but can never run two instances of one quest.
            if (IsActive || !ignoreConditions && !CanStartQuest(out _))
            {
                return false;
            }

            // The instance is created under the manager's current state, alongside the active list
            // it joins.
            PCQuestInstance instance = GenericFactory.Create<PCQuestInstance>(Manager.GetState());
            (instance.Quest, instance.RequestingLeaderId) = (this, requestingLeaderId);
            Manager.GetState().ActiveQuestInstances.Add(instance);
            GameManager.DailyLogsManager().AddLog("Quests", GetId() + " started");
            return true;
        }
    }

    /// <summary>
    /// A quest being played, with the leader who asked for it if it is a promise.
    /// </summary>
    public class PCQuestInstance : VMSerializableScriptableObject
    {
        [Inject] private PCQuestManager Manager;

        public PCQuest Quest;
        public string RequestingLeaderId;

        public void SucceedQuest()
        {
            // The instance is removed before Complete runs, so IsActive is already false while the
            // completion effects apply.
            Manager.GetState().ActiveQuestInstances.Remove(this);
            if (Quest.IsPromiseQuest)
            {
                Manager.GetState().PromiseQuestsLog += $"{RequestingLeaderId}'s promise {Quest.GetId()} kept\n";
            }

            Quest.Complete();
        }
    }

    [Serializable]
    public class PCQuestData
    {
        public string ID;

        /// <summary>
        /// The id of the leader asset whose promise this is; null for a plain quest.
        /// </summary>
        public string PromiseLeader;
        /// <summary>
        /// In the code shown, Type and Priority are used only when picking a leader's promise
        /// quest.
        /// </summary>
        public PromiseQuestType Type;
        public int Priority;
        public List<PCGameCondition> Conditions = new List<PCGameCondition>();
        /// <summary>
        /// Goals are checked on every tick while the quest is active; Conditions are checked only
        /// when it starts without ignoreConditions.
        /// </summary>
        public List<PCGameCondition> Goals = new List<PCGameCondition>();
        public List<PCGameEffect> CompletionEffects = new List<PCGameEffect>();
    }
}
