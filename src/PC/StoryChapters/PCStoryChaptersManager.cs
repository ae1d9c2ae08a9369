/*
 * Initialize copies the serialized chapter list into the state and starts the first chapter.
 * TrySetChapterById then finds a chapter by id, records it as current, writes it to the "Chapters"
 * daily log and applies its effects, and reports story completion when that chapter is the list's
 * last entry. The state reaches the game and event managers through injected fields, so they must
 * be filled before a chapter is set.
 */
using System;
using System.Collections.Generic;
using PC.GameEvents;
using PC.Mods;
using UnityEngine;
using VM;
using Zenject;

namespace PC.StoryChapters
{
    /// <summary>
    /// The story's chapters in order; a game starts in the first, and reaching the last completes
    /// the story.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/PCStoryChaptersManager", fileName = "PCStoryChaptersManager")]
    public class PCStoryChaptersManager : PCManagerWithState<PCStoryChaptersManagerState>, IModableManager
    {
        [SerializeField] private List<PCStoryChapterData> Chapters = new List<PCStoryChapterData>();

        public override void Initialize()
        {
            // The state gets the manager's list object itself, not a copy, so the last-chapter
            // test in the state checks the same entries.
            State.Chapters = Chapters;
            // An empty Chapters list throws here, since there is no index 0.
            State.TrySetChapterById(Chapters[0].ID);
        }
    }

    public class PCStoryChaptersManagerState : VMSerializableScriptableObject
    {
        [Inject] private PCGameManager GameManager;
        [Inject] private PCGameEventsManager EventsManager;

        public List<PCStoryChapterData> Chapters = new List<PCStoryChapterData>();
        public string CurrentChapterId;

        /// <summary>
        /// Starts the chapter with its effects; false for an unknown id.
        /// </summary>
        public bool TrySetChapterById(string id)
        {
            PCStoryChapterData chapter = Chapters.Find(c => c.ID == id);
            // Find gives null when no chapter matches, so an unknown id leaves CurrentChapterId
            // and all effects untouched.
            if (chapter == null)
            {
                Debug.LogWarning("There is no story chapter " + id);
                return false;
            }

            CurrentChapterId = id;
            Debug.Log("Story chapter started: " + id);
            GameManager.DailyLogsManager.AddLog("Chapters", id);
            EventsManager.ApplyEffects(chapter.Effects);
            // This is a reference comparison with the list's last entry. With a one-chapter list,
            // the first chapter set by Initialize also completes the story at once.
            if (chapter == Chapters[Chapters.Count - 1])
            {
                GameManager.InvokeStoryComplete();
            }

            return true;
        }
    }

    [Serializable]
    public class PCStoryChapterData
    {
        public string ID;
        public List<PCGameEffect> Effects = new List<PCGameEffect>();
    }
}
