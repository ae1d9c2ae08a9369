using System;
using System.Collections.Generic;
using System.Linq;
using PC.Citizens;
using PC.ContentLock;
using PC.GameEvents;
using PC.Mods;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Laws
{
    /// <summary>
    /// The laws of the data; establishing one starts a cooldown before the next.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/PCLawManager", fileName = "PCLawManager")]
    public class PCLawManager : PCManagerWithState<PCLawManagerState>, IModableManager
    {
        [Inject] private PCTimeManager TimeManager;
        [Inject] private IGameManager GameManager;
        [Inject] private PCGameEventsManager EventsManager;
        [Inject] private PCContentLockManager ContentLockManager;

        [SerializeField] private List<PCLawData> Laws = new List<PCLawData>();
        [SerializeField] private int EstablishCooldownTicks;

        public override void Initialize() => State.Laws = Laws;

        public bool DEBUG_ActivateLaw(string lawId) => TryEstablish(lawId, new List<PCCitizenTribe>());

        /// <summary>
        /// Refused while laws are locked or the cooldown runs; otherwise the law is established with
        /// those tribes as its supporters and the cooldown starts.
        /// </summary>
        public bool DEBUG_TrySetLawForSelectedTribes(string lawId, List<PCCitizenTribe> tribes)
        {
            if (ContentLockManager.IsLocked(PCContentLockManagerState.EContentLockType.Laws) || State.IsEstablishLawCooldownEnabled && TimeManager.CurrentTick < State.CooldownEndTick)
            {
                Debug.LogWarning("Laws can't be established now");
                return false;
            }

            if (!TryEstablish(lawId, tribes))
            {
                return false;
            }

            State.CooldownEndTick = TimeManager.CurrentTick + EstablishCooldownTicks;
            return true;
        }

        /// <summary>
        /// False for an unknown law or one already established.
        /// </summary>
        private bool TryEstablish(string lawId, List<PCCitizenTribe> tribes)
        {
            PCLawData law = State.Laws.Find(l => l.ID == lawId);
            if (law == null || State.SupportersByLawId.ContainsKey(lawId))
            {
                return false;
            }

            State.SupportersByLawId[lawId] = tribes.Select(t => t.GetId()).ToList();
            GameManager.DailyLogsManager().AddLog("Laws", lawId + " established by " + string.Join(", ", State.SupportersByLawId[lawId]));
            EventsManager.ApplyEffects(law.Effects);
            return true;
        }
    }

    public class PCLawManagerState : VMSerializableScriptableObject
    {
        public List<PCLawData> Laws = new List<PCLawData>();

        /// <summary>
        /// The established laws and the ids of the tribes that supported each.
        /// </summary>
        public Dictionary<string, List<string>> SupportersByLawId = new Dictionary<string, List<string>>();
        public int CooldownEndTick;
        public bool EstablishLawCooldownDisabled;

        public bool IsEstablishLawCooldownEnabled => !EstablishLawCooldownDisabled;

        public void ZeroCooldown() => CooldownEndTick = 0;

        public void ToggleEstablishLawCooldown() => EstablishLawCooldownDisabled = !EstablishLawCooldownDisabled;
    }

    [Serializable]
    public class PCLawData
    {
        public string ID;
        public List<PCGameEffect> Effects = new List<PCGameEffect>();
    }
}
