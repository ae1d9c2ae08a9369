/*
 * Coordinates a loading screen that lives in its own scene, loaded additively the first time it is
 * needed. Show and Hide raise events for listeners and queue one-shot callbacks. SetReady, OnShown
 * and OnHidden are the completion calls: SetReady releases a Show that was waiting for the scene,
 * and OnShown and OnHidden fire their queued callbacks and then clear them. Loading progress is a
 * weighted fraction over the current phase list, broadcast through OnLoadingProgress. TryReset
 * clears every event and the state at most once per run, guarded by a static flag that is cleared
 * when play starts.
 */
using PC.Installers;
using VM;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace PC.Installers
{
    [CreateAssetMenu(fileName = "PCLoadingScreenManager", menuName = "PC/LoadingScreenManager")]
    public class PCLoadingScreenManager : VMScriptableObject
    {
        /// <summary>
        /// Static, so it is shared by all instances. TryReset sets it, and the start-of-run hook
        /// clears it, so the clearing in TryReset happens once per run.
        /// </summary>
        public static bool WasReset = false;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticFieldsOnGameStart()
        {
            WasReset = false;
        }

        [SerializeField] private bool ShowIntroInEditor = false;
        [SerializeField] private string LoadingScreenSceneName;

        /// <summary>
        /// Set only when Show had to load the scene. SetReady fires OnShow only while this is true,
        /// so calling SetReady with no pending Show does nothing.
        /// </summary>
        private bool WaitingForReadyToShow = false;
        /// <summary>
        /// Show reads this to choose between raising OnShow at once and loading the scene first.
        /// </summary>
        public bool IsReady => SceneManager.GetSceneByName(LoadingScreenSceneName).isLoaded;
        public bool ShowIntroAfterLoad { get; private set; }

        /// <summary>
        /// NonSerialized, so Unity does not store it in the asset. Show sets it; OnHidden and
        /// TryReset clear it.
        /// </summary>
        [NonSerialized] private bool _IsActive = false;
        /// <summary>
        /// IsActive also needs the scene to be loaded. IsInternalActive is already true while the
        /// scene is still loading after Show.
        /// </summary>
        public bool IsActive => IsReady && _IsActive;
        public bool IsInternalActive => _IsActive;

        /// <summary>
        /// Weight for each phase. Phases in CurrentLoadingPhases that have no entry here are
        /// skipped entirely by the progress calculation.
        /// </summary>
        [SerializeField] private SerializableDictionary<ELoadingPhase, float> LoadingPhaseWeights;
        [SerializeField] private List<ELoadingPhase> CurrentLoadingPhases;
        [SerializeField] private ELoadingPhase CurrentLoadingPhase;

        public float FadingInTime = 1.0f;
        public float FadingOutTime = 0.5f;

        public enum ELoadingPhase
        {
            StartLoading = 0,
            LoadingSave = 1,
            UnloadingScenes = 2,
            LoadingScenes = 3,
            ActivatingScenes = 4,
            LoadingUIScene = 5,
            ActivatingUIScene = 6,
            FinalizeLoading = 7,
        }

        public enum EPromptType
        { 
            PressAnyKeyToContinue,
            PressEscToGoBack,
        }

        public event Action OnHideDone;
        public event Action OnHide;
        public event Action<bool> OnShow;
        public event Action OnShowDone;
        public event Action OnShowIntro;
        public event Action<EPromptType> OnLoadingDone;
        public event Action OnGameStarting;
        public event Action OnIntroFinished;
        public event Action<string> EventBackToMainMenu;

        /// <summary>
        /// Called on Loading Phase change. Parameters are <c>currentLoadingPhase</c> and the overall loading progress.
        /// </summary>
        public event Action<ELoadingPhase, float> OnLoadingProgress;

        public void TryReset()
        {
            if (WasReset)
            {
                return;
            }

            OnShow = null;
            OnHide = null;
            OnShowDone = null;
            OnHideDone = null;
            OnGameStarting = null;
            OnLoadingDone = null;
            OnIntroFinished = null;
            WaitingForReadyToShow = false;
            EventBackToMainMenu = null;
            OnShowIntro = null;
            OnLoadingProgress = null;
            _IsActive = false;

            WasReset = true;
        }

        public void Show(Action onShowDone, bool showIntroAfterLoad = false)
        {
            Debug.Log("PCLoadingScreenManager.Show");
            _IsActive = true;
            ShowIntroAfterLoad = showIntroAfterLoad;

            //Set loading phases and call
            SetLoadingPhases();
            // SetLoadingPhases was just called with no arguments, so the phase list is empty and
            // this report always yields progress 0 until a caller supplies real phases.
            SetLoadingProgress(ELoadingPhase.StartLoading, 0.0f);

            // Subscribe the onShowDone callback
            if (onShowDone != null)
            {
                // OnShown invokes OnShowDone and then clears it, so this callback runs once.
                OnShowDone += onShowDone;
            }

            if (IsReady)
            {
                // The scene is already loaded, so listeners are told straight away, together with
                // the intro flag.
                OnShow?.Invoke(ShowIntroAfterLoad);
            }
            else
            {
                // OnShow is held back until SetReady is called.
                WaitingForReadyToShow = true;
                SceneManager.LoadSceneAsync(LoadingScreenSceneName, LoadSceneMode.Additive);
                Debug.Log("PCLoadingScreenManager.Show: loading " + LoadingScreenSceneName + " scene");
            }
        }

        /// <summary>
        /// Replaces the list with a new one built from the arguments. The order matters, because
        /// progress counts the full weight of every phase listed before the current one.
        /// </summary>
        public void SetLoadingPhases(params ELoadingPhase[] phases)
        {
            CurrentLoadingPhases = new(phases);
        }

        public void SetLoadingProgress(ELoadingPhase currentLoadingPhase, float phasePercentage) 
        {
            if (CurrentLoadingPhase != currentLoadingPhase)
            {
                CurrentLoadingPhase = currentLoadingPhase;
                Debug.Log("Loading Phase: " + CurrentLoadingPhase);
            }
            
            // Only values above 1 are clamped to 1; negative values pass through unchanged.
            if (phasePercentage > 1.0001f)
            {
                phasePercentage = 1.0f;
            }

            var totalWeightToReturn = 0.0f;
            var totalWeightAll = 0.0f;
            var isTargetPhaseCurrentOrPast = false;

            if (CurrentLoadingPhases == null)
            {
                Debug.LogError("CurrentLoadingPhases is null! Returning from SetLoadingProgress method.");
                return;
            }

            if (LoadingPhaseWeights == null)
            {
                Debug.LogError("LoadingPhaseWeights is null! Returning from SetLoadingProgress method.");
                return;
            }

            // Example: phases [LoadingSave, LoadingScenes, FinalizeLoading] with weights 2, 6 and
            // 2, at LoadingScenes with 0.5 done. The running sum is 2 + 6×0.5 = 5, the total is
            // 10, and progress is 0.5. If the current phase is not in the list, every weight
            // counts in full and progress is 1.
            for (var i = 0; i < CurrentLoadingPhases.Count; i++)
            {
                var key = CurrentLoadingPhases[i];
                if (!LoadingPhaseWeights.TryGetValue(key, out var weight))
                {
                    continue;
                }

                var isSameAsTarget = key == CurrentLoadingPhase;
                // After the target phase is passed, later phases add only to the total, not to the
                // completed sum.
                if (!isTargetPhaseCurrentOrPast)
                {
                    totalWeightToReturn += weight * (isSameAsTarget ? phasePercentage : 1.0f);
                    if (isSameAsTarget)
                    {
                        isTargetPhaseCurrentOrPast = true;
                    }
                }

                totalWeightAll += weight;
            }

            // With no weighted phases the total is 0, so progress is reported as 0 instead of
            // dividing by zero.
            var progress = totalWeightAll > 0.0f ? totalWeightToReturn / totalWeightAll : 0.0f;

            OnLoadingProgress?.Invoke(currentLoadingPhase, progress);
        }

        public void SetReady()
        {
            // The flag is cleared before firing, so a second SetReady does not raise OnShow again.
            if (WaitingForReadyToShow)
            {
                WaitingForReadyToShow = false;
                OnShow?.Invoke(ShowIntroAfterLoad);
            }
        }

        /// <summary>
        /// These methods only forward to their events, and nothing is raised if there are no
        /// subscribers.
        /// </summary>
        public void CallLoadingDoneWithPrompt(EPromptType promptType) => OnLoadingDone?.Invoke(promptType);
        public void CallGameStarting() => OnGameStarting?.Invoke();
        public void CallIntroFinished() => OnIntroFinished?.Invoke();

        /// <summary>
        /// Raises EventBackToMainMenu and passes the given scene name.
        /// </summary>
        public void CallLoadScene(string sceneName) => EventBackToMainMenu?.Invoke(sceneName);

        public void Hide(Action onHideDone = null)
        {
            if (onHideDone != null)
            {
                // OnHidden fires this callback and then clears it, so it runs once per Hide.
                OnHideDone += onHideDone;
            }
            OnHide?.Invoke();
        }

        public void ShowIntro()
        {
            OnShowIntro?.Invoke();
            // Cleared after firing, so intro subscribers run at most once per subscription.
            OnShowIntro = null;
        }

        public void OnShown()
        {
            OnShowDone?.Invoke();
            OnShowDone = null;
        }

        public void OnHidden()
        {
            // The flag is cleared before the callbacks run, so handlers already see IsActive as
            // false.
            _IsActive = false;
            OnHideDone?.Invoke();
            OnHideDone = null;
        }
    }
}
