using System;
using UnityEngine;
using VM;
using Zenject;

namespace PC.SaveLoad
{
    /// <summary>
    /// The save slots: the quick save slot and the identity of the game being saved.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/SaveLoad/SaveSlotsManager", fileName = "PCSaveSlotsManager")]
    public class PCSaveSlotsManager : PCManagerWithState<PCSaveSlotsManagerState>
    {
        [Inject] private PCGameManager GameManager;

        public string QuickSaveID = "QuickSave";

        public bool LastSaveIsAutoSave { get; set; }

        /// <summary>
        /// While on, each game keeps its quick save in a slot of its own.
        /// </summary>
        public bool SeparateQuickSaves { get; set; }

        public string GetQuickSaveID() => SeparateQuickSaves && State ? QuickSaveID + "_" + State.CurrentGameID : QuickSaveID;

        public override void Initialize()
        {
            State.CurrentGameID = Guid.NewGuid().ToString("N");
        }

        public void SaveQuickSave()
        {
            if (GameManager.CanSave(true))
            {
                GameManager.Save(GetQuickSaveID(), false, true);
            }
        }

        public void LoadQuickSave() => GameManager.Load(GetQuickSaveID());
    }

    public class PCSaveSlotsManagerState : VMSerializableScriptableObject
    {
        public string CurrentGameID;

        /// <summary>
        /// Real time of the last save.
        /// </summary>
        public float TimerStart;

        public void ResetTimer() => TimerStart = Time.unscaledTime;
    }
}
