/*
 * Maps comment IDs to leader asset IDs and, for debugging, logs a comment when its leader
 * currently leads an active tribe. Activating a comment finds that tribe and then appends a line
 * with the current day, the leader's and tribe's names and the translated COMMENTS_ term. The
 * random variant picks only among comments whose leader qualifies. Neither method changes the game
 * itself; only the recorder's log grows.
 */
using System.Collections.Generic;
using System.Linq;
using PC.Extensions;
using PC.Mods;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Citizens
{
    [CreateAssetMenu(menuName = "PC/Citizens/PCCitizenLeadersCommentsManager", fileName = "PCCitizenLeadersCommentsManager")]
    public class PCCitizenLeadersCommentsManager : PCManagerWithState<PCCitizenLeadersCommentsManagerState>, IModableManager
    {
        /// <summary>
        /// The leader (asset ID) who makes each comment; its text is the term COMMENTS_ID.
        /// </summary>
        public SerializableDictionary<string, string> Comments = new SerializableDictionary<string, string>();
    }

    /// <summary>
    /// Only the leader of an active tribe makes a comment.
    /// </summary>
    public class PCCitizenLeadersCommentsManagerState : VMSerializableScriptableObject
    {
        [Inject] private PCCitizenLeadersCommentsManager Manager;
        [Inject] private PCCitizenManager CitizenManager;
        [Inject] private PCTimeManager TimeManager;

        public PCCitizenLeadersCommentsRecorder CommentsRecorder = new PCCitizenLeadersCommentsRecorder();

        public bool DEBUG_ActivateRandomComment(out string commentId)
        {
            // If no comment qualifies, the fallback text is passed on as the comment ID; it is not
            // a key of the table, so no leader ID is found and nothing is logged.
            commentId = Manager.Comments.Keys.Where(id => GetTribe(id)).GetRandomElement() ?? "No leader of an active tribe has a comment";
            return DEBUG_ActivateComment(commentId);
        }

        public bool DEBUG_ActivateComment(string commentId)
        {
            PCCitizenTribe tribe = GetTribe(commentId);
            if (tribe)
            {
                CommentsRecorder.Logs.Add($"Day {TimeManager.GetCurrentDay()} {tribe.TribeLeader.GetName()} of {tribe.GetName()}: {("COMMENTS_" + commentId).GetTranslationFromId()}");
            }

            // The tribe converts to bool: true when a tribe was found and a line logged, false
            // otherwise.
            return tribe;
        }

        /// <summary>
        /// Only a tribe's current TribeLeader counts, not the other leaders in its pool; if several
        /// active tribes match, the first in list order is used.
        /// </summary>
        private PCCitizenTribe GetTribe(string commentId) =>
            CitizenManager.GetActiveTribes().Find(tribe => tribe.TribeLeader.GetId() == Manager.Comments.GetValueOrDefault(commentId));
    }

    public class PCCitizenLeadersCommentsRecorder
    {
        public List<string> Logs = new List<string>();

        public string GenerateLogsString() => string.Join("\n", Logs);
    }
}
