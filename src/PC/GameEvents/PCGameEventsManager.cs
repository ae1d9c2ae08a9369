using System;
using System.Collections.Generic;
using System.Linq;
using PC.Citizens;
using PC.ContentLock;
using PC.Mods;
using PC.StoryChapters;
using UnityEngine;
using VM;
using Zenject;

namespace PC.GameEvents
{
    /// <summary>
    /// The game's events from the data; on every tick the selection controllers pick due events,
    /// and each new day the city's resources are written to the daily logs.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/GameEvents/GameEventsManager", fileName = "PCGameEventsManager")]
    public class PCGameEventsManager : PCManagerWithState<PCGameEventsManagerState>, IModableManager
    {
        [Inject] private PCTimeManager TimeManager;
        [Inject] private PCDefaults Defaults;
        [Inject] private IGameManager GameManager;
        [Inject] private PCResourceManager ResourceManager;
        [Inject] private PCContentLockManager ContentLockManager;
        [Inject] private PCStoryChaptersManager StoryChaptersManager;

        [SerializeField] private List<PCGameEventData> Events = new List<PCGameEventData>();

        /// <summary>
        /// Subscribes to the ticks before a new game and before a load alike.
        /// </summary>
        public override PCGameEventsManagerState PreInitialize()
        {
            TimeManager.EventTick -= OnTick;
            TimeManager.EventTick += OnTick;
            return base.PreInitialize();
        }

        public override void Initialize()
        {
            foreach (PCGameEventData data in Events)
            {
                PCGameEvent gameEvent = GenericFactory.Create<PCGameEvent>(State);
                gameEvent.Data = data;
                State.Events.Add(gameEvent);
            }

            State.GameEventsSelectionController = new PCGameEventsSelectionController { State = State };
            State.GameMiniEventsSelectionController = new PCGameEventsSelectionController { State = State, Mini = true };
        }

        /// <summary>
        /// Each condition not met, as its subject and what it lacks.
        /// </summary>
        public Dictionary<string, string> GetUnmetConditions(IEnumerable<PCGameCondition> conditions)
        {
            var unmet = new Dictionary<string, string>();
            foreach (PCGameCondition condition in conditions)
            {
                if (condition.Flag != null && !GameManager.FlagsController().HasCityFlag(condition.Flag))
                {
                    unmet["Flag " + condition.Flag] = "is not set";
                }

                int value = condition.Resource == null ? 0 : ResourceManager.GetResource(condition.Resource)?.Value ?? 0;
                if (condition.Resource != null && value < condition.Amount)
                {
                    unmet["Resource " + condition.Resource] = value + "/" + condition.Amount;
                }
            }

            return unmet;
        }

        public void ApplyEffects(IEnumerable<PCGameEffect> effects)
        {
            foreach (PCGameEffect effect in effects)
            {
                if (effect.Resource != null)
                {
                    ResourceManager.GetResource(effect.Resource).ChangeResourceValue(effect.Amount);
                }

                if (effect.Flag != null)
                {
                    GameManager.FlagsController().AddCityFlag(effect.Flag);
                }

                if (effect.Supports is EIdeologyCombinationType combination)
                {
                    State.ChoicesStatisticsManager.RecordSuggestionIdeologyCombination(combination);
                    State.EventRecorder.Logs.Add("Supported " + combination);
                }

                if (effect.Unlock is PCContentLockManagerState.EContentLockType contentLock)
                {
                    ContentLockManager.RemoveContentLock(contentLock);
                }

                if (effect.Chapter != null)
                {
                    StoryChaptersManager.GetState().TrySetChapterById(effect.Chapter);
                }
            }
        }

        public void OnEventActivated(PCGameEvent gameEvent)
        {
            gameEvent.Activated = true;
            State.EventRecorder.Logs.Add("Day " + TimeManager.GetCurrentDay() + ": " + gameEvent.Data.ID);
            GameManager.DailyLogsManager().AddLog("Events", gameEvent.Data.ID);
        }

        private void OnTick()
        {
            State.GameEventsSelectionController.OnTick(Defaults.BaseTickFrequency);
            State.GameMiniEventsSelectionController.OnTick(Defaults.BaseTickFrequency);
            if (TimeManager.CurrentTick % Defaults.TicksPerDay == 0)
            {
                GameManager.DailyLogsManager().AddLog("Resources", string.Join(", ", ResourceManager.GetState().Resources.Select(r => r.Asset.ID + " " + r.Value)));
            }
        }
    }

    public class PCGameEventsManagerState : VMSerializableScriptableObject
    {
        [Inject] private PCGameEventsManager Manager;

        public bool EventsEnabled = true;
        public List<PCGameEvent> Events = new List<PCGameEvent>();
        public PCGameEventsSelectionController GameEventsSelectionController;
        public PCGameEventsSelectionController GameMiniEventsSelectionController;
        public PCChoicesStatisticsManager ChoicesStatisticsManager = new PCChoicesStatisticsManager();
        public PCGameEventsRecorder EventRecorder = new PCGameEventsRecorder();

        public void EnableEvents() => EventsEnabled = true;

        public void DisableEvents() => EventsEnabled = false;

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public PCGameEvent GetEventByID(string id) => Events.Find(e => e.Data.ID == id);

        /// <summary>
        /// Activates the event unless a condition is unmet; an event ignoring conditions always
        /// activates.
        /// </summary>
        public bool TryForceEventActivation(PCGameEvent gameEvent, out Dictionary<string, string> unmetConditions)
        {
            unmetConditions = gameEvent.IgnoreConditions ? new Dictionary<string, string>() : Manager.GetUnmetConditions(gameEvent.Data.Conditions);
            if (unmetConditions.Count > 0)
            {
                return false;
            }

            Manager.OnEventActivated(gameEvent);
            return true;
        }
    }

    /// <summary>
    /// Picks the events of its kind, mini or not, that are due by its time and not yet activated;
    /// the first whose conditions are met runs with its one-shot effects.
    /// </summary>
    [Serializable]
    public class PCGameEventsSelectionController
    {
        public PCGameEventsManagerState State;
        public bool Mini;
        public float ElapsedTime;

        public void OnTick(float dt)
        {
            ElapsedTime += dt;
            if (!State.EventsEnabled)
            {
                return;
            }

            foreach (PCGameEvent gameEvent in State.Events.Where(e => e.Data.Mini == Mini && !e.Activated && e.Data.DueTime <= ElapsedTime))
            {
                if (State.TryForceEventActivation(gameEvent, out _))
                {
                    gameEvent.CallOneShotEvents();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// An event of the game.
    /// </summary>
    public class PCGameEvent : VMSerializableScriptableObject
    {
        [Inject] private PCGameEventsManager Manager;

        public PCGameEventData Data;
        public bool IgnoreConditions;
        public bool Activated;

        public void CallOneShotEvents() => Manager.ApplyEffects(Data.OneShotEffects);
    }

    [Serializable]
    public class PCGameEventData
    {
        public string ID;
        public bool Mini;

        /// <summary>
        /// Seconds of game time from the start before the event can be picked.
        /// </summary>
        public float DueTime;
        public List<PCGameCondition> Conditions = new List<PCGameCondition>();
        public List<PCGameEffect> OneShotEffects = new List<PCGameEffect>();
    }

    /// <summary>
    /// A city flag that must be set, or a resource stock of at least Amount.
    /// </summary>
    [Serializable]
    public class PCGameCondition
    {
        public string Flag;
        public string Resource;
        public int Amount;
    }

    /// <summary>
    /// What an event, quest, law or chapter does: changes a resource by Amount, sets a city flag,
    /// counts a choice for an ideology combination, lifts a content lock, starts a chapter.
    /// </summary>
    [Serializable]
    public class PCGameEffect
    {
        public string Resource;
        public int Amount;
        public string Flag;
        public EIdeologyCombinationType? Supports;
        public PCContentLockManagerState.EContentLockType? Unlock;
        public string Chapter;
    }

    /// <summary>
    /// The story choices made, in order.
    /// </summary>
    public class PCGameEventsRecorder
    {
        public List<string> Logs = new List<string>();

        public string GenerateLogsString() => string.Join("\n", Logs);
    }
}
