/*
 * Each frame rebuilds a text list for the mode chosen through the static Mode field: events, the
 * first active quest, quests neither completed nor running, or leader comments, each with what it
 * still lacks. The mode is read once in Awake, so changing Mode later only affects instances
 * created afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using PC.Citizens;
using PC.Quests;
using TMPro;
using UnityEngine;
using Zenject;

namespace PC.GameEvents
{
    /// <summary>
    /// The events debug layout: its mode's list with what each entry still waits for.
    /// </summary>
    public class PCGameDebugEventsController : MonoBehaviour
    {
        public enum ConditionsDebugUIMode
        {
            Events,
            Quests,
            WaitingQuests,
            InGameComments,
        }

        public static ConditionsDebugUIMode Mode;

        [SerializeField] private TextMeshProUGUI ListText;
        private ConditionsDebugUIMode ShownMode;
        [Inject] private PCGameEventsManager EventsManager;
        [Inject] private PCQuestManager QuestManager;
        [Inject] private PCCitizenLeadersCommentsManager LeadersCommentsManager;

        private void Awake() => ShownMode = Mode;

        private void Update()
        {
            PCQuestManagerState quests = QuestManager.GetState();
            IEnumerable<string> lines = ShownMode switch
            {
                ConditionsDebugUIMode.Events => EventsManager.GetState().Events.Select(e => e.Data.ID + (e.Activated ? " activated" : Waits(EventsManager.GetUnmetConditions(e.Data.Conditions)))),
                ConditionsDebugUIMode.Quests => quests.ActiveQuestInstances.Take(1).Select(i => i.Quest.GetId() + Waits(EventsManager.GetUnmetConditions(i.Quest.Data.Goals))),
                ConditionsDebugUIMode.WaitingQuests => quests.Quests.Where(q => !q.Completed && quests.ActiveQuestInstances.All(i => i.Quest != q))
                    .Select(q => q.GetId() + (q.CanStartQuest(out Dictionary<string, string> unmet) ? " can start" : Waits(unmet))),
                _ => LeadersCommentsManager.Comments.Select(c => c.Key + " by " + c.Value),
            };
            // An empty list shows as a single none line under the mode's name.
            ListText.text = ShownMode + "\n" + string.Join("\n", lines.DefaultIfEmpty("none"));
        }

        /// <summary>
        /// No unmet conditions gives ready; otherwise each entry is appended as a comma, its
        /// subject and what it lacks, for example ", Flag X is not set".
        /// </summary>
        private static string Waits(Dictionary<string, string> unmet) => unmet.Count == 0 ? " ready" : string.Concat(unmet.Select(c => $", {c.Key} {c.Value}"));
    }
}
