using System;
using System.Collections;
using System.Collections.Generic;
using PC.Extensions;
using PC.Mods;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Onboarding
{
    /// <summary>
    /// The onboarding sequences; the events tell when one starts and ends.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Onboarding/OnboardingSequenceManager", fileName = "PCOnboardingSequenceManager")]
    public class PCOnboardingSequenceManager : PCManagerWithState<PCOnboardingSequenceManagerState>, IModableManager
    {
        public VMEventOneParameter<PCOnboardingSequenceInstance> EventOnboardingSequenceTriggered;
        public VMEventOneParameter<PCOnboardingSequenceInstance> EventOnboardingSequenceFinished;

        /// <summary>
        /// Unscaled seconds each step of a sequence shows.
        /// </summary>
        public float StepSeconds;
        public List<PCOnboardingSequenceData> Sequences = new List<PCOnboardingSequenceData>();

        /// <summary>
        /// A player who turned the tutorial off starts with onboarding skipped.
        /// </summary>
        public override void Initialize() => State.OnboardingSkipped = VMUserPrefsManager.GetValue(PCUserPrefsKeys.OnboardingSkippedKey);
    }

    public class PCOnboardingSequenceManagerState : VMSerializableScriptableObject
    {
        [Inject] private PCOnboardingSequenceManager Manager;
        [Inject] private PCCoroutineManager CoroutineManager;

        public bool OnboardingSkipped;
        public List<EStartingIDKey> SeenSequences = new List<EStartingIDKey>();
        private PCOnboardingSequenceInstance Running;

        /// <summary>
        /// Shows the sequence step by step unless onboarding is skipped, the sequence was seen or
        /// another runs.
        /// </summary>
        public bool TryTriggerSequenceById(EStartingIDKey key)
        {
            PCOnboardingSequenceData sequence = Manager.Sequences.Find(s => s.Key == key);
            if (sequence == null || OnboardingSkipped || Running != null || SeenSequences.Contains(key))
            {
                Debug.LogWarning("Onboarding sequence " + key + " is not triggered");
                return false;
            }

            SeenSequences.Add(key);
            Running = new PCOnboardingSequenceInstance { Key = key };
            Manager.EventOnboardingSequenceTriggered.Invoke(Running);
            CoroutineManager.CreateCoroutine(Show(sequence));
            return true;
        }

        public void MarkAllSeqAsUnseen() => SeenSequences.Clear();

        /// <summary>
        /// Turns onboarding back on with every sequence unseen.
        /// </summary>
        public void RestoreOnboarding()
        {
            OnboardingSkipped = false;
            MarkAllSeqAsUnseen();
        }

        private IEnumerator Show(PCOnboardingSequenceData sequence)
        {
            foreach (string step in sequence.Steps)
            {
                Debug.Log("Onboarding: " + step.GetTranslationFromId());
                for (float time = 0f; time < Manager.StepSeconds; time += Time.unscaledDeltaTime)
                {
                    yield return null;
                }
            }

            PCOnboardingSequenceInstance finished = Running;
            Running = null;
            Manager.EventOnboardingSequenceFinished.Invoke(finished);
        }
    }

    /// <summary>
    /// A running onboarding sequence.
    /// </summary>
    public class PCOnboardingSequenceInstance
    {
        public EStartingIDKey Key;
    }

    [Serializable]
    public class PCOnboardingSequenceData
    {
        public EStartingIDKey Key;

        /// <summary>
        /// Localization terms, one per step.
        /// </summary>
        public List<string> Steps = new List<string>();
    }

    public enum EStartingIDKey
    {
        None,
        Camera,
        Laws,
    }

    public static class OnboardingStaticKeys
    {
        /// <summary>
        /// None for a name that is no key.
        /// </summary>
        public static EStartingIDKey StringToEStartingIDKey(string id) => Enum.TryParse(id, out EStartingIDKey key) ? key : EStartingIDKey.None;
    }
}
