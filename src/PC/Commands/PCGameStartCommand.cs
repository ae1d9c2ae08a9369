/*
 * Drives the game start sequence: it picks which scenes to load, loads them additively in two
 * passes, optionally reads and applies a save, and then hands control to the game through an
 * optional press-any-key prompt and intro. A Run overload or OnMainSceneInitialized starts the
 * sequence. For a reload, the current game scenes are unloaded first, and their unload callbacks
 * then start loading. Core scenes load in one queue and activate one at a time. Starting continues
 * only once both the core queue is empty and MainSceneInitialized is set, whichever comes second.
 * After that, either the save is loaded or the UI scene is loaded directly, and the loading screen
 * is hidden only when every queue and the load command have finished.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using PC.Installers;
using PC.LevelGenerator;
using PC.Mods;
using PC.PCInput;
using PC.Scenarios;
using PC.TerrainGrid;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using VM;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Zenject;
using Sirenix.Utilities;

namespace PC.Commands
{
    public class PCGameStartCommand : PCScriptableObjectWithFactory<PCGameStartCommand>
    {
        /// <summary>
        /// Chooses which terrain or special scene SetScenesToLoad adds between the main and world
        /// scenes; the Run* properties derive their flags from it.
        /// </summary>
        public enum ESceneType
        {
            None,
            LoadGame,
            SpecialScenarioScene,
            ArtGym,
            LevelGenerator,
        }

        /// <summary>
        /// Not read by any code in this class.
        /// </summary>
        private const bool GCCollectAndUnloadUnusedAssetsEnabled = false;

        public bool LogsEnabled = true;

        [Inject] private PCGameManager GameManager;
        [Inject] private PCLevelGeneratorManager LevelGeneratorManager;
        [Inject] private PCScenarioManager ScenarioManager;
        [Inject] private VMSaveLoadSettings SaveLoadSettings;
        [Inject] private PCCoroutineManager CoroutineManager;

        /// <summary>
        /// Optional injection, so this field can be unset when no loading screen manager is bound.
        /// </summary>
        [InjectOptional] private PCLoadingScreenManager LoadingScreenManager;

        [Inject] private IInputManager InputManager;

        [Inject] private PCModsManager ModsManager;

        /// <summary>
        /// Index in ScenesToLoad of the next scene OnSceneLoaded expects; the loading coroutines
        /// also advance it for scenes they skip, so it stays aligned with the list order.
        /// </summary>
        public int LoadingSceneIndex;
        /// <summary>
        /// One of the two conditions CheckIfReady needs; the other is an empty core loading queue.
        /// </summary>
        public bool MainSceneInitialized;
        /// <summary>
        /// True from the start of a run until BeginStartGameCoroutine finishes;
        /// OnMainSceneInitialized reads it to choose between continuing and starting a new run.
        /// </summary>
        public bool IsRunning;
        public ESceneType SceneTypeToRun;
        /// <summary>
        /// Terrain scene name; ReadLoadMeta fills it from the save, and SetScenesToLoad replaces an
        /// empty value with the default terrain scene for loads.
        /// </summary>
        public string LoadTerrainScene;

        public string ScenarioId;

        public bool ShouldLoadLevelGenerator;
        public int LevelGeneratorSeed;
        /// <summary>
        /// Map square sections read from a save; TryGenerateTerrainSections uses them instead of
        /// generating new ones when loading.
        /// </summary>
        private List<PCLevelGeneratorLoader.SectionData> LevelGeneratorTerrainSections;
        public PCMapRulesetAsset LevelGeneratorRuleset;

        /// <summary>
        /// When true, BeginStartGameCoroutine pauses time and waits for any button before
        /// continuing, and the intro can be shown.
        /// </summary>
        public bool WaitForUserInput;

        /// <summary>
        /// Ordered list of scene names for the current run, with the main scene first and the UI
        /// scene last; OnSceneLoaded compares loaded scenes against it by index.
        /// </summary>
        private List<string> ScenesToLoad;
        /// <summary>
        /// Names still waiting to be unloaded; the unload callbacks remove names as scenes go, and
        /// reaching zero triggers the next step.
        /// </summary>
        private List<string> ScenesToUnload;
        /// <summary>
        /// Count captured before unloading starts, so the unload progress fraction has a fixed
        /// denominator.
        /// </summary>
        private int ScenesToUnloadCount;

        [SerializeField] private VMGameLoadCommand GameLoadCommand;
        
        private Action OnGameReady;
        /// <summary>
        /// Kept from the terrain grid controller when the terrain scene being unloaded is the one
        /// about to be loaded again.
        /// </summary>
        private PCTerrainGridPrecalculatedMapData PrecalculatedMapData;

        /// <summary>
        /// Times the whole run from Run until BeginStartGameCoroutine stops it; the STOPWATCH logs
        /// and the load command read it.
        /// </summary>
        private Stopwatch Watch;
        /// <summary>
        /// Restarted after each scene finishes, so the activation logs show per-scene time.
        /// </summary>
        private Stopwatch SceneLoadingWatch;

        /// <summary>
        /// Async loads for every scene except the UI scene; CheckIfReady and HideLoadingScreen wait
        /// for it to drain.
        /// </summary>
        private Queue<AsyncOperation> CoreScenesLoadingOperations;
        /// <summary>
        /// Async loads for the UI scene, started only after the save is loaded or, for a new game,
        /// after the core scenes.
        /// </summary>
        private Queue<AsyncOperation> AfterLoadingDataScenesLoadingOperations;

        /// <summary>
        /// Save metadata read by ReadLoadMeta; LoadMods does nothing while it is null.
        /// </summary>
        private VMSerializationSaveDataMeta Meta;

        public bool RunLoad => SceneTypeToRun == ESceneType.LoadGame;
        public bool RunSpecialScenarioScene => SceneTypeToRun == ESceneType.SpecialScenarioScene;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true for a level generator run or for any
        /// run whose terrain scene is the level generator scene, such as a load of a generated map.
        /// </summary>
        public bool RunLevelGenerator => SceneTypeToRun == ESceneType.LevelGenerator ||
                                         !LoadTerrainScene.IsNullOrEmpty() &&
                                         LoadTerrainScene.Equals(GameManager.LevelGeneratorScene);
        public string GetLoadFileName() => SaveLoadSettings.LoadFile;

        /// <summary>
        /// Entry point for menu starts: it stores the save name (even null), restarts the run
        /// stopwatch, raises background loading priority, and runs RunInternal either directly or
        /// as the loading screen's Show callback.
        /// </summary>
        public void Run(bool showLoadingScreen = true, string saveName = null)
        {
            SaveLoadSettings.LoadFile = saveName;
            
            if (Watch != null && Watch.IsRunning) 
                Watch.Stop();
            PrintLog("PCGameStartCommand.Run");
            Watch = new Stopwatch();
            Watch.Start();
            
            // Restored to Normal near the end of BeginStartGameCoroutine.
            Application.backgroundLoadingPriority = ThreadPriority.High;
            
            if (showLoadingScreen)
            {
                LoadingScreenManager.Show(RunInternal, false);
            }
            else
            {
                RunInternal();
            }
        }
        
        /// <summary>
        /// Detaches the static sceneLoaded handler so SceneManager does not call into a destroyed
        /// command.
        /// </summary>
        public override void OnDestroy()
        {
            RemoveOnSceneLoadedListener(OnSceneLoaded);
            base.OnDestroy();
        }

        /// <summary>
        /// Registers this command with the game manager, clears the load-related controller state
        /// left from any earlier load, then chooses between a reload, a first load of a save, or a
        /// new game. Each choice sets its own list of loading phases.
        /// </summary>
        private void RunInternal()
        {
            GameManager.SetGameStartCommand(this);
            
            IsRunning = true;
            
            // These defaults stand for a new game; ReadLoadMeta overwrites them when a save is
            // read.
            PCGameController.SetLoadGameRevision(-1);
            PCGameController.SetLoadGameIsFromTrunk(false);
            PCGameController.SetLoadLastGameplayBounds(null);
            
            if (RunLoad)
            {
                // A save is loaded while a game is already running, so the game scenes must be
                // unloaded before the new ones are loaded.
                if (GameManager.IsGameStarted())
                {
                    LoadingScreenManager.SetLoadingPhases(new[]
                    {
                        PCLoadingScreenManager.ELoadingPhase.StartLoading,
                        PCLoadingScreenManager.ELoadingPhase.UnloadingScenes,
                        PCLoadingScreenManager.ELoadingPhase.LoadingScenes,
                        PCLoadingScreenManager.ELoadingPhase.ActivatingScenes,
                        PCLoadingScreenManager.ELoadingPhase.LoadingSave,
                        PCLoadingScreenManager.ELoadingPhase.LoadingUIScene,
                        PCLoadingScreenManager.ELoadingPhase.ActivatingUIScene,
                        PCLoadingScreenManager.ELoadingPhase.FinalizeLoading,
                    });

                    // UnloadScenes keeps the main scene loaded and CanLoadScene then skips it, so
                    // its readiness is marked here for CheckIfReady.
                    MainSceneInitialized = true;
                    GameManager.BeforeLoadData();
                    
                    // Must run before LoadMods, which needs Meta, and before scene loading, which
                    // uses the terrain scene, seed, ruleset and sections read here.
                    ReadLoadMeta();
                    LoadMods();

                    // Loading starts from OnSceneUnloaded once every listed scene has gone.
                    ReloadGameScenes();
                }
                else
                {
                    LoadingScreenManager.SetLoadingPhases(new[]
                    {
                        PCLoadingScreenManager.ELoadingPhase.StartLoading,
                        PCLoadingScreenManager.ELoadingPhase.LoadingScenes,
                        PCLoadingScreenManager.ELoadingPhase.ActivatingScenes,
                        PCLoadingScreenManager.ELoadingPhase.LoadingSave,
                        PCLoadingScreenManager.ELoadingPhase.LoadingUIScene,
                        PCLoadingScreenManager.ELoadingPhase.ActivatingUIScene,
                        PCLoadingScreenManager.ELoadingPhase.FinalizeLoading,
                    });
                    
                    ReadLoadMeta();
                    LoadMods();
                    
                    LoadGameScenes();
                }
            }
            else
            {
                LoadingScreenManager.SetLoadingPhases(new[]
                {
                    PCLoadingScreenManager.ELoadingPhase.StartLoading,
                    PCLoadingScreenManager.ELoadingPhase.LoadingScenes,
                    PCLoadingScreenManager.ELoadingPhase.ActivatingScenes,
                    PCLoadingScreenManager.ELoadingPhase.LoadingUIScene,
                    PCLoadingScreenManager.ELoadingPhase.ActivatingUIScene,
                    PCLoadingScreenManager.ELoadingPhase.FinalizeLoading,
                });
                
                // No scene changes, just load mods, without unloading it.
                ModsManager.ActivateMods();
            
                LoadGameScenes();
            }
        }

        /// <summary>
        /// Starts loading without a loading screen, without resetting the stopwatch or loading
        /// phases, and stores the callback for later.
        /// </summary>
        public void Run(Action onGameReady)
        {
            PrintLog("PCGameStartCommand.Run");
            OnGameReady = onGameReady;
            IsRunning = true;
            LoadGameScenes();
        }
        
        /// <summary>
        /// Unloads the UI, terrain and world scenes plus any loaded map square scenes, leaving the
        /// main scene loaded. Completion is reported through whichever sceneUnloaded listener the
        /// caller added first.
        /// </summary>
        public void UnloadScenes()
        {
            ScenesToUnload = new List<string>();
            ScenesToUnload.Add(GameManager.UIScene);
            // An empty terrain scene name is left out, so for example UI, World gives a count of
            // 2.
            if (GameManager.TerrainScene.Length > 0) ScenesToUnload.Add(GameManager.TerrainScene);
            ScenesToUnload.Add(GameManager.WorldScene);
            if (LoadTerrainScene == GameManager.TerrainScene)
            {
                if (PCTerrainGridController.Instance != null)
                    PrecalculatedMapData = PCTerrainGridController.Instance.PrecalculatedMapData;
            }
            
            PCLevelGeneratorLoader.UnloadLoadedMapSquareScenes();
            
            ScenesToUnloadCount = ScenesToUnload.Count;
            foreach (var unloadScene in ScenesToUnload)
            {
                UnloadScene(unloadScene);
            }
        }

        /// <summary>
        /// Starts an async unload only for a valid, loaded scene; otherwise it logs an error and
        /// the name stays in ScenesToUnload.
        /// </summary>
        private void UnloadScene(string unloadScene)
        {
            PrintLog("PCGameStartCommand.ReloadGameScenes: reloading scene [" + unloadScene + "]");

            var scene = SceneManager.GetSceneByName(unloadScene);
            if (!scene.IsValid())
            {
                Debug.LogError("There is no scene with name: " + unloadScene);
                return;
            }

            if (!scene.isLoaded)
            {
                Debug.LogError("There is no loaded scene with name: " + unloadScene);
                return;
            }

            SceneManager.UnloadSceneAsync(unloadScene);
        }
        
        #region Unity Editor Actions
        
        /// <summary>
        /// The listener must be added before UnloadScenes so no unload event is missed.
        /// </summary>
        public void UnloadScenesAndLoadMainMenu()
        {
            AddOnSceneUnloadedListener(OnSceneUnloadedWithLoadMainMenu);
            UnloadScenes();
        }

        #endregion
        
        public void ReloadGameScenes()
        {
            AddOnSceneUnloadedListener(OnSceneUnloaded);
            UnloadScenes();
        }

        /// <summary>
        /// Once every listed scene is unloaded, it also unloads the main scene and loads the main
        /// menu; LoadScene's default single mode replaces every loaded scene.
        /// </summary>
        private void OnSceneUnloadedWithLoadMainMenu(Scene scene)
        {
            // List.Remove leaves the list unchanged for scenes not listed here.
            ScenesToUnload.Remove(scene.name);
            // Reports the fraction done, as OnSceneUnloaded does.
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.UnloadingScenes, (ScenesToUnloadCount - ScenesToUnload.Count) / (float) ScenesToUnloadCount);
            if (ScenesToUnload.Count == 0)
            {
                PrintLog("STOPWATCH: scenes unloaded [" + VMSaveLoadSettings.GetFormattedElapsedTime(Watch) + "]");
                RemoveOnSceneUnloadedListener(OnSceneUnloadedWithLoadMainMenu);
                UnloadScene(GameManager.MainScene);
                SceneManager.LoadScene(GameManager.MainMenuScene);
            }
        }

        /// <summary>
        /// Counts scenes down as they unload; for example, with 3 scenes, the first unload reports
        /// (3 - 2) / 3 ≈ 0.33. After the last one, it makes sure an audio listener is enabled and
        /// starts loading the new scenes.
        /// </summary>
        private void OnSceneUnloaded(Scene scene)
        {
            ScenesToUnload.Remove(scene.name);
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.UnloadingScenes, (ScenesToUnloadCount - ScenesToUnload.Count) / (float) ScenesToUnloadCount);
            if (ScenesToUnload.Count == 0)
            {
                PrintLog("STOPWATCH: scenes unloaded [" + VMSaveLoadSettings.GetFormattedElapsedTime(Watch) + "]");
                RemoveOnSceneUnloadedListener(OnSceneUnloaded);
                LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.UnloadingScenes, 1f);
                    
                // Cleanup
                var audioListeners = Object.FindObjectsOfType<AudioListener>();
                var hasActiveAudioListener = false;
                foreach(var audioListener in audioListeners)
                {
                    if (audioListener.enabled)
                    {
                        hasActiveAudioListener = true;
                        break;
                    }
                }

                if (!hasActiveAudioListener)
                {
                    var loadingScreenController = Object.FindObjectOfType<PCLoadingScreenController>();
                    if (loadingScreenController &&
                        loadingScreenController.Camera.gameObject.activeInHierarchy)
                    {
                        var loadingCamAudioListener = loadingScreenController.Camera.GetComponent<AudioListener>();
                        if (loadingCamAudioListener)
                        {
                            loadingCamAudioListener.enabled = true;
                        }
                    }
                }
                
                LoadGameScenes();
            }
        }

        /// <summary>
        /// Passes the mod list stored in the save to the mods manager; a missing key is logged, and
        /// the call is still made with the value TryGetValue left.
        /// </summary>
        private void LoadMods()
        {
            if (Meta == null)
                return;

            if (!Meta.Meta.TryGetValue(SaveLoadSettings.Mods, out string mods))
            {
                Debug.LogError("Meta has no such Mods: " + SaveLoadSettings.Mods);
            }
            ModsManager.LoadModsFromSaveData(mods);
        }
        
        /// <summary>
        /// The order matters: terrain sections must exist before SetScenesToLoad adds their map
        /// square scenes, and the sceneLoaded listener must be in place before any load starts.
        /// </summary>
        private void LoadGameScenes()
        {
            PCGameController.SetGameReloading(false);
            AddOnSceneLoadedListener(OnSceneLoaded);
            TryGenerateTerrainSections();
            SetScenesToLoad();
            StartLoadingAllScenes();
        }

        /// <summary>
        /// For level generator runs, it configures ruleset and seed, then either rebuilds sections
        /// from a save or generates new ones. If the generator changed the base seed, the corrected
        /// value is copied back into LevelGeneratorSeed.
        /// </summary>
        private void TryGenerateTerrainSections()
        {
            if (RunLevelGenerator)
            {
                LevelGeneratorManager.CurrentMapRulesetAsset = LevelGeneratorRuleset;
                LevelGeneratorManager.CurrentBaseSeed = LevelGeneratorSeed;
                var startSeed = LevelGeneratorSeed;
                if (RunLoad && !LevelGeneratorTerrainSections.IsNullOrEmpty())
                {
                    LevelGeneratorManager.LevelGeneratorLoader.PrepareTerrainSectionsFromLoad(LevelGeneratorTerrainSections);
                }
                else
                {
                    LevelGeneratorManager.LevelGeneratorLoader.GenerateTerrainSections();
                }

                if (LevelGeneratorManager.CurrentBaseSeed != startSeed)
                {
                    Debug.LogWarning("Seed fixed from " + startSeed + " to " + LevelGeneratorManager.CurrentBaseSeed);
                    LevelGeneratorSeed = LevelGeneratorManager.CurrentBaseSeed;
                }
            }
        }

        /// <summary>
        /// Skips scenes already loaded, such as the main scene on a reload, and the scene at build
        /// index 0.
        /// </summary>
        private bool CanLoadScene(Scene scene)
        {
            return !scene.isLoaded && scene.buildIndex != 0;
        }

        /// <summary>
        /// The queues are created fresh here, before the coroutine runs, because CheckIfReady and
        /// HideLoadingScreen read them.
        /// </summary>
        private void StartLoadingAllScenes()
        {
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.LoadingScenes, 0);
            CoreScenesLoadingOperations = new Queue<AsyncOperation>();
            AfterLoadingDataScenesLoadingOperations = new Queue<AsyncOperation>();
            CoroutineManager.CreateCoroutine(StartLoadingAllScenesCoroutine());
        }
        
        /// <summary>
        /// Starts additive loads for every listed scene except the UI scene, one per frame, with
        /// activation held back. Earlier scenes get a higher priority, then activation is handled
        /// in queue order.
        /// </summary>
        public IEnumerator StartLoadingAllScenesCoroutine()
        {
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.LoadingScenes, 0);
            
            yield return null;
            
            var scenesToLoad = ScenesToLoad.Where((sceneID) => !sceneID.Equals(GameManager.UIScene)).ToList();
            // Priority counts down from the number of scenes; for example, with 4 scenes the first
            // gets 4 and reports (4 - 3) / 4 = 0.25. Skipped scenes do not lower it.
            var priority = scenesToLoad.Count;
            foreach (var sceneID in scenesToLoad)
            {
                var scene = SceneManager.GetSceneByName(sceneID);

                if (!CanLoadScene(scene))
                {
                    // Keeps LoadingSceneIndex aligned with ScenesToLoad, since a skipped scene
                    // raises no sceneLoaded event.
                    LoadingSceneIndex++; 
                    continue;
                }
                
                PrintLog("Loading scene started: " + sceneID);
                var operation = LoadAsyncScene(sceneID);
                operation.priority = priority;
                CoreScenesLoadingOperations.Enqueue(operation);
                priority--;
                LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.LoadingScenes, (scenesToLoad.Count - priority) / (float)scenesToLoad.Count);
                yield return null;
            }

            SceneLoadingWatch = new Stopwatch();
            SceneLoadingWatch.Start();
            
            // Waits for the activation coroutine; OnCoreScenesLoaded runs once the queue is empty.
            yield return CoroutineManager.CreateCoroutine(HandleSceneActivation(CoreScenesLoadingOperations, OnCoreScenesLoaded));
        }

        /// <summary>
        /// The UI scene loaded later is not tracked by OnSceneLoaded because the listener is
        /// removed here.
        /// </summary>
        private void OnCoreScenesLoaded()
        {
            RemoveOnSceneLoadedListener(OnSceneLoaded);
            CheckIfReady();
        }

        /// <summary>
        /// Second pass, for the UI scene only; it runs after the save has loaded, or right after
        /// the core scenes for a new game, and then activates what it queued.
        /// </summary>
        public IEnumerator StartLoadingNonCoreScenesCoroutine()
        {
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.LoadingUIScene, 0);
            
            yield return null;

            var scenesToLoad = ScenesToLoad.Where((sceneID) => sceneID.Equals(GameManager.UIScene)).ToList();
            var priority = scenesToLoad.Count;
            foreach (var sceneID in scenesToLoad)
            {
                var scene = SceneManager.GetSceneByName(sceneID);

                if (!CanLoadScene(scene))
                {
                    LoadingSceneIndex++;
                    continue;
                }
                
                PrintLog("Loading scene started: " + sceneID);
                var operation = LoadAsyncScene(sceneID);
                operation.priority = priority;
                AfterLoadingDataScenesLoadingOperations.Enqueue(operation);
                priority--;
                LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.LoadingUIScene, (scenesToLoad.Count - priority) / (float)scenesToLoad.Count);
                yield return null;
            }

            ActivateAfterLoadingDataScenes();
        }

        private void ActivateAfterLoadingDataScenes()
        {
            SceneLoadingWatch.Restart();
            CoroutineManager.CreateCoroutine(HandleSceneActivation(AfterLoadingDataScenesLoadingOperations, OnAfterLoadingDataScenesActivated));
        }

        private void OnAfterLoadingDataScenesActivated()
        {
            CoroutineManager.CreateCoroutine(BeginStartGameCoroutine());
        }
        
        /// <summary>
        /// With activation disabled, Unity stops the load at 0.9 progress until
        /// allowSceneActivation is set, which lets TryFinishLoadingOperations activate scenes in a
        /// fixed order.
        /// </summary>
        private AsyncOperation LoadAsyncScene(string sceneID)
        {
            var operation = SceneManager.LoadSceneAsync(sceneID, LoadSceneMode.Additive);
            operation.allowSceneActivation = false;
            return operation;
        }
        
        /// <summary>
        /// The count is taken before anything is dequeued, so progress is finished / total across
        /// the whole queue.
        /// </summary>
        public IEnumerator HandleSceneActivation(Queue<AsyncOperation> scenesToActivate, Action onAllScenesActivated)
        {
            var totalOperationsCount = scenesToActivate.Count;
            while (scenesToActivate.Count > 0)
            {
                yield return TryFinishLoadingOperations(scenesToActivate, totalOperationsCount);
            }
            
            onAllScenesActivated?.Invoke();
        }

        /// <summary>
        /// Looks only at the head of the queue, so scenes activate one at a time in queue order,
        /// and sceneLoaded events follow ScenesToLoad order. It yields every frame until the queue
        /// is empty.
        /// </summary>
        private IEnumerator TryFinishLoadingOperations(Queue<AsyncOperation> allScenesLoadingOperations, int totalOperationsCount)
        {
            var finishedOperations = 0;
            while (allScenesLoadingOperations.Count > 0)
            {
                var operation = allScenesLoadingOperations.Peek();
                // 0.9 is where a load with held activation stops.
                if (!operation.allowSceneActivation && operation.progress >= 0.9f)
                {
                    PrintLog("Activated: " + SceneLoadingWatch.ElapsedMilliseconds);
                    operation.allowSceneActivation = true;
                }
                if (operation.isDone)
                {
                    allScenesLoadingOperations.Dequeue();
                    PrintLog("Scene Loaded: " + SceneLoadingWatch.ElapsedMilliseconds);
                    SceneLoadingWatch.Restart();
                    // The phase is picked by comparing queue references; the UI queue, like any
                    // other, reports ActivatingUIScene.
                    var phase = allScenesLoadingOperations == CoreScenesLoadingOperations
                        ? PCLoadingScreenManager.ELoadingPhase.ActivatingScenes
                        : (allScenesLoadingOperations == AfterLoadingDataScenesLoadingOperations
                            ? PCLoadingScreenManager.ELoadingPhase.ActivatingUIScene
                            : PCLoadingScreenManager.ELoadingPhase.ActivatingUIScene);
                    // With 3 operations, the second finished one reports 2 / 3.
                    LoadingScreenManager.SetLoadingProgress(phase, (float) ++finishedOperations / totalOperationsCount);
                }

                yield return null;
            }
        }

        /// <summary>
        /// Matches each loaded scene against the expected entry in ScenesToLoad. It makes the main
        /// scene the active scene and registers and deactivates map square scenes. Scenes that do
        /// not match the expected name leave the index unchanged.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
        {
            // SafeIsUnityNull also covers a destroyed Unity object that is still referenced by the
            // static event.
            if (this.SafeIsUnityNull())
            {
                Debug.LogError("PCGameStartCommand doesn't exist!");
                RemoveOnSceneLoadedListener(OnSceneLoaded);
                return;
            }
            
            if (ScenesToLoad.IsNullOrEmpty())
            {
                RemoveOnSceneLoadedListener(OnSceneLoaded);
                return;
            }
            
            PrintLogFormat($"PCGameStartCommand.OnSceneLoaded[{scene.name}] LoadingSceneIndex[{LoadingSceneIndex}] / " + ScenesToLoad.Count);
            if (scene.name == ScenesToLoad[LoadingSceneIndex])
            {
                if (scene.name == GameManager.MainScene)
                {
                    // The active scene is where newly created objects are placed by default.
                    SceneManager.SetActiveScene(scene);
                }
                else if (SceneToLoadIsMapSquareScene(scene.name))
                {
                    if (PCLevelGeneratorLoader.LoadedMapSquareScenes == null)
                    {
                        PCLevelGeneratorLoader.LoadedMapSquareScenes = new HashSet<Scene>();
                    }
                    PCLevelGeneratorLoader.LoadedMapSquareScenes.Add(scene);
                    PCMapSquareController mapSquareController = PCLevelGeneratorLoader.GetMapSquareControllerFromScene(scene);
                    if (mapSquareController)
                    {
                        mapSquareController.Deactivate();
                    }
                }
                LoadingSceneIndex++;
            }
        }

        /// <summary>
        /// True only for level generator runs where some terrain section's map square asset ID
        /// equals the scene name.
        /// </summary>
        private bool SceneToLoadIsMapSquareScene(string sceneName)
        {
            return RunLevelGenerator &&
                   LevelGeneratorManager.LevelGeneratorLoader.TerrainSections.Any((s) =>
                       s.MapSquareAsset && s.MapSquareAsset.Data.ID.Equals(sceneName));
        }

        /// <summary>
        /// Called with the ready callback when the main scene has initialized. If a run is in
        /// progress, it checks whether starting can continue; otherwise it starts a run without a
        /// loading screen and with no save name.
        /// </summary>
        public void OnMainSceneInitialized(Action onGameReady)
        {
            MainSceneInitialized = true;
            OnGameReady = onGameReady;
            if (IsRunning)
            {
                CheckIfReady();
            }
            else
            {
                Run(false, null);
            }
        }

        /// <summary>
        /// Proceeds only when both the main scene is initialized and the core queue is empty, so it
        /// can be called from either event. A load continues with the save; a new game goes
        /// straight to the UI scene.
        /// </summary>
        private void CheckIfReady()
        {
            if (MainSceneInitialized && CoreScenesLoadingOperations.Count == 0)
            {
                if (RunLoad)
                {
                    GameManager.Controller.StartCoroutine(LoadGame());
                }
                else
                {
                    CoroutineManager.CreateCoroutine(StartLoadingNonCoreScenesCoroutine());
                }
            }
        }

        /// <summary>
        /// Does nothing while any scene queue or the game load command is unfinished, so it can be
        /// called early without hiding the screen too soon.
        /// </summary>
        private void HideLoadingScreen()
        {
            if (CoreScenesLoadingOperations.Count > 0 ||
                AfterLoadingDataScenesLoadingOperations.Count > 0 ||
                (GameLoadCommand != null && !GameLoadCommand.IsDone))
            {
                return;
            }
            PrintLog("STOPWATCH: Hiding Loading Screen [" + VMSaveLoadSettings.GetFormattedElapsedTime(Watch) + "]");

            if (LoadingScreenManager && LoadingScreenManager.IsActive)
            {
                GameManager.LoadingScreenManager.Hide(null);
            }
        }

        /// <summary>
        /// Finalizes the start: a load tells the game manager the game was loaded; otherwise it
        /// sets the scenario for special or generated maps and initializes the game. It then either
        /// continues at once or pauses time and waits for any button.
        /// </summary>
        public IEnumerator BeginStartGameCoroutine()
        {
            PrintLog("StartGameCoroutine");
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.FinalizeLoading, 0.5f);

            yield return null;
            if (RunLoad)
            {
                GameManager.OnGameLoaded();
            }
            else
            {
                // ScenarioId is applied only for special scenario and level generator runs; other
                // new games initialize without setting it.
                if (RunSpecialScenarioScene || RunLevelGenerator)
                {
                    ScenarioManager.SetScenario(ScenarioId);
                }
                    
                GameManager.GameInitialize();
            }

            IsRunning = false;
            Watch.Stop();
            
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.FinalizeLoading, 0.85f);
            // Two empty frames pass before the background loading priority is set back.
            yield return null;
            yield return null;
            Application.backgroundLoadingPriority = ThreadPriority.Normal;
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.FinalizeLoading, 1f);
            if (!WaitForUserInput)
            {
                CallContinueToIntroOrGameCoroutine();
            }
            else
            {
                Debug.Log("Waiting for any key pressed to continue with game start.");
                GameManager.TimeManager.Pause(true);
                GameManager.LoadingScreenManager.CallLoadingDoneWithPrompt(PCLoadingScreenManager.EPromptType.PressAnyKeyToContinue);
                // Removing before adding keeps a single subscription if this runs more than once.
                InputManager.EventAnyButtonPressed -= CallContinueToIntroOrGameCoroutine;
                InputManager.EventAnyButtonPressed += CallContinueToIntroOrGameCoroutine;
            }
        }

        /// <summary>
        /// Removes the any-button handler first, so one press continues only once. It then shows
        /// the intro when both the intro setting and WaitForUserInput are on, and continues on
        /// intro end or ESC; otherwise it continues right away.
        /// </summary>
        private IEnumerator ContinueToIntroOrGame()
        {
            InputManager.EventAnyButtonPressed -= CallContinueToIntroOrGameCoroutine;
            if (GameManager.LoadingScreenManager.ShowIntroAfterLoad && WaitForUserInput)
            {
                GameManager.LoadingScreenManager.ShowIntro();
                GameManager.LoadingScreenManager.OnIntroFinished -= CallContinueStartGameCoroutineAndResetContext;
                GameManager.LoadingScreenManager.OnIntroFinished += CallContinueStartGameCoroutineAndResetContext;
                yield return null;
                
                // The ESC handler is attached one frame after the intro starts; both handlers lead
                // to the same method, which detaches both.
                InputManager.EventLoadingScreenESCHandling -= CallContinueStartGameCoroutineAndResetContext;
                InputManager.EventLoadingScreenESCHandling += CallContinueStartGameCoroutineAndResetContext;
            }
            else
            {
                CallContinueStartGameCoroutineAndResetContext();
            }
        }

        private void CallContinueToIntroOrGameCoroutine()
        {
            CoroutineManager.CreateCoroutine(ContinueToIntroOrGame());
        }

        /// <summary>
        /// Detaches both intro-end handlers, so only the first of intro end or ESC continues, then
        /// resumes time.
        /// </summary>
        private void CallContinueStartGameCoroutineAndResetContext()
        {
            GameManager.LoadingScreenManager.OnIntroFinished -= CallContinueStartGameCoroutineAndResetContext;
            InputManager.EventLoadingScreenESCHandling -= CallContinueStartGameCoroutineAndResetContext;
            CallContinueStartGameCoroutine(true);
        }

        /// <summary>
        /// Same as the reset variant, but leaves time as it is.
        /// </summary>
        private void CallContinueStartGameCoroutine()
        {
            GameManager.LoadingScreenManager.OnIntroFinished -= CallContinueStartGameCoroutine;
            InputManager.EventLoadingScreenESCHandling -= CallContinueStartGameCoroutine;
            CallContinueStartGameCoroutine(false);
        }
        
        private void CallContinueStartGameCoroutine(bool resetContextAndResumeTime)
        {
            if (resetContextAndResumeTime)
            {
                GameManager.TimeManager.Play(true);
            }
            CoroutineManager.CreateCoroutine(ContinueStartGameCoroutine());
        }

        /// <summary>
        /// The loading screen is hidden one frame after CallGameStarting, and the load command is
        /// destroyed only once it reports done.
        /// </summary>
        private IEnumerator ContinueStartGameCoroutine()
        {
            GameManager.CallGameStarting();
            yield return null;
            HideLoadingScreen();
            
            if (GameLoadCommand && GameLoadCommand.IsDone)
            {
                VMScriptableObject.DestroyImmediate(GameLoadCommand);
            }
        }
        
        /// <summary>
        /// Builds the ordered scene list: the main scene first, then one terrain or test scene
        /// chosen by the branches below, then the world scene and the UI scene last. For example, a
        /// plain new game gives Main, default terrain, World, UI. A level generator run gives Main,
        /// each map square scene, the level generator scene, World, UI.
        /// </summary>
        private void SetScenesToLoad()
        {
            ScenesToLoad = new List<string>();
            // Resets the expected-scene index together with the list.
            LoadingSceneIndex = 0;

            ScenesToLoad.Add(GameManager.MainScene);

            if (PCArchTestController.Instance)
            {
                ScenesToLoad.Add(GameManager.ArchTestScene);
            }
            else if (Debug.isDebugBuild && SceneTypeToRun == ESceneType.ArtGym)
            {
                ScenesToLoad.Add(GameManager.ArchGymScene);
            }
            else if (SceneTypeToRun == ESceneType.LevelGenerator)
            {
                AddLevelGeneratorScenesToLoad();
                ScenesToLoad.Add(GameManager.LevelGeneratorScene);
            }
            else if (RunLoad)
            {
                // A save without a terrain scene key loads the default terrain scene.
                if (LoadTerrainScene.IsNullOrEmpty())
                {
                    LoadTerrainScene = GameManager.DefaultTerrainScene;
                }
                else if (LoadTerrainScene.Equals(GameManager.LevelGeneratorScene))
                {
                    AddLevelGeneratorScenesToLoad();
                }
                ScenesToLoad.Add(LoadTerrainScene);
            }
            else if (RunSpecialScenarioScene)
            {
                var scenarioAsset = ScenarioManager.ScenarioToRun
                    ? ScenarioManager.ScenarioToRun.Asset
                    : ScenarioManager.GetScenarioAssetById(ScenarioId);
                // When no scenario asset is found, no scene is added between the main and world
                // scenes.
                if (scenarioAsset)
                    ScenesToLoad.Add(scenarioAsset.Data.Scene);
            }
            else
            {
                ScenesToLoad.Add(GameManager.DefaultTerrainScene);
            }

            ScenesToLoad.Add(GameManager.WorldScene);
            ScenesToLoad.Add(GameManager.UIScene);
        }

        /// <summary>
        /// Uses the sections prepared by TryGenerateTerrainSections and skips sections without a
        /// map square asset.
        /// </summary>
        private void AddLevelGeneratorScenesToLoad()
        {
            foreach (var section in LevelGeneratorManager.LevelGeneratorLoader.TerrainSections)
            {
                if (section.MapSquareAsset)
                {
                    ScenesToLoad.Add(section.MapSquareAsset.Data.ID);
                }
            }
        }

        private void AddOnSceneLoadedListener(UnityAction<Scene, LoadSceneMode> listener)
        {
            SceneManager.sceneLoaded += listener;
        }

        private void RemoveOnSceneLoadedListener(UnityAction<Scene, LoadSceneMode> listener)
        {
            SceneManager.sceneLoaded -= listener;
        }

        private void AddOnSceneUnloadedListener(UnityAction<Scene> listener)
        {
            SceneManager.sceneUnloaded += listener;
        }

        private void RemoveOnSceneUnloadedListener(UnityAction<Scene> listener)
        {
            SceneManager.sceneUnloaded -= listener;
        }
        
        /// <summary>
        /// Cancels all LeanTween tweens, then creates the game load command and runs it on the load
        /// file with OnGameLoaded as completion. Progress events are forwarded to the LoadingSave
        /// phase.
        /// </summary>
        private IEnumerator LoadGame()
        {
            PrintLog("PCGameStartCommand.LoadFromScenarioCoroutine");
            LeanTween.cancelAll();
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.LoadingSave, 0f);
            yield return null;
            
            GameLoadCommand = GameManager.GetGenericFactory().Create<VMGameLoadCommand>(this);
            // Removing before adding avoids a duplicate handler on the command.
            GameLoadCommand.EventLoadingProgress -= OnLoadingSaveProgress;
            GameLoadCommand.EventLoadingProgress += OnLoadingSaveProgress;
            GameLoadCommand.Run(SaveLoadSettings.RelativePathLoadFile, OnGameLoaded, Watch);
            
            yield return null;
        }

        private void OnLoadingSaveProgress(float progressValue)
        {
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.LoadingSave, progressValue);
        }

        /// <summary>
        /// Runs when the save has been applied; it detaches the progress handler and starts the UI
        /// scene pass.
        /// </summary>
        private void OnGameLoaded()
        {
            GameManager.FixRuntimeStatesParent();

            GameLoadCommand.EventLoadingProgress -= OnLoadingSaveProgress;

            PrintLog("STOPWATCH: after EventGameLoaded [" + VMSaveLoadSettings.GetFormattedElapsedTime(Watch) + "]");
            LoadingScreenManager.SetLoadingProgress(PCLoadingScreenManager.ELoadingPhase.LoadingSave, 1f);
            CoroutineManager.CreateCoroutine(StartLoadingNonCoreScenesCoroutine());
        }

        /// <summary>
        /// Reads the save's metadata and fills the revision, terrain scene, level generator
        /// ruleset, seed and map sections, and the gameplay bounds. Missing keys are logged and the
        /// earlier value is kept. int.Parse throws when a numeric value is not an integer.
        /// </summary>
        private void ReadLoadMeta()
        {
            var readMetaCommand = GenericFactory.Create<VMReadMetaCommand>(this);
            Meta = readMetaCommand.Run(SaveLoadSettings.RelativePathLoadFile);

            if (Meta != null)
            {
                // When the key is missing, the out value is also null, so both warnings are
                // logged; the revision then falls back to the save's own revision number, or else
                // to the current build's.
                if (!Meta.Meta.TryGetValue(SaveLoadSettings.CreatedFromRevisionNumber, out var revisionNumber) || revisionNumber == null)
                {
                    if (revisionNumber == null)
                    {
                        Debug.LogWarning("GameCreatedFromRevisionNumber is null");
                    }
                    Debug.LogWarning("ReadLoadMeta: cannot find meta key [" + SaveLoadSettings.CreatedFromRevisionNumber + "]");
                    PCGameController.SetLoadGameRevision(0);

                    if (Meta.Meta.TryGetValue(SaveLoadSettings.RevisionNumber, out var saveRevisionNumber))
                    {
                        PCGameController.SetLoadGameRevision(int.Parse(saveRevisionNumber));
                    }
                    else
                    {
                        PCGameController.SetLoadGameRevision(GameManager.BuildData.RevisionNumberInteger);
                    }
                    
                    PCGameController.SetLoadGameIsFromTrunk(false);
                }
                else
                {
                    PCGameController.SetLoadGameRevision(int.Parse(revisionNumber));
                    PCGameController.SetLoadGameIsFromTrunk(false);
                }
                
                if (!Meta.Meta.TryGetValue(SaveLoadSettings.MetaKeyTerrainScene, out LoadTerrainScene))
                {
                    Debug.LogError("ReadLoadMeta: cannot find meta key [" + SaveLoadSettings.MetaKeyTerrainScene + "]");
                }
                else if (LoadTerrainScene.Equals(GameManager.LevelGeneratorScene))
                {
                    // This is the command registered with the game manager, which RunInternal sets
                    // to this one before calling here.
                    var gameStartCommand = GameManager.GetGameStartCommand();
                    if (gameStartCommand)
                    {
                        if (!Meta.Meta.TryGetValue(SaveLoadSettings.MetaKeyLevelGeneratorRulesetID,
                            out var rulesetID))
                        {
                            Debug.LogError("ReadLoadMeta: cannot find meta key [" +
                                           SaveLoadSettings.MetaKeyLevelGeneratorRulesetID + "]");
                        }
                        else
                        {
                            var ruleset = LevelGeneratorManager.MapRulesetSet.GetAssets()
                                .Find((r) => r.Data.ID.Equals(rulesetID));
                            if (!ruleset)
                            {
                                Debug.LogError("ReadLoadMeta: cannot find MapRulesetSet [" + rulesetID + "]. Try find Default...");
                            }
                            else
                            {
                                gameStartCommand.LevelGeneratorRuleset = ruleset;
                            }
                        }

                        if (!Meta.Meta.TryGetValue(SaveLoadSettings.MetaKeyLevelGeneratorSeed, out var seed))
                        {
                            Debug.LogError("ReadLoadMeta: cannot find meta key [" +
                                           SaveLoadSettings.MetaKeyLevelGeneratorSeed + "]");
                        }
                        else
                        {
                            gameStartCommand.LevelGeneratorSeed = int.Parse(seed);
                        }

                        if (!Meta.Meta.TryGetValue(SaveLoadSettings.MetaKeyLevelGeneratorMapSquares, out var mapSquares))
                        {
                            Debug.LogWarning("ReadLoadMeta: cannot find meta key [" +
                                             SaveLoadSettings.MetaKeyLevelGeneratorMapSquares + "]. Map recreation will base on updates changes.");
                        }
                        else
                        {
                            gameStartCommand.LevelGeneratorTerrainSections =
                                LevelGeneratorManager.GetMapSquaresFromSaveData(mapSquares);
                        }
                    }
                }

                // Parses a tuple text such as "(1, 2, 3, 4)": the parentheses are trimmed, the
                // text is split on commas into "1", " 2", " 3", " 4", and each part is trimmed and
                // parsed. Fewer than four parts make the indexing throw.
                if (Meta.Meta.TryGetValue(SaveLoadSettings.CurrentGameplayBounds, out var bounds) && !bounds.IsNullOrEmpty())
                {
                    bounds = bounds.TrimStart('(');
                    bounds = bounds.TrimEnd(')');
                    var split = bounds.Split(',');
                    PCGameController.SetLoadLastGameplayBounds(
                        new Tuple<int, int, int, int>(int.Parse(split[0].Trim(' ')),int.Parse(split[1].Trim(' ')),int.Parse(split[2].Trim(' ')),int.Parse(split[3].Trim(' '))));
                }
                else
                {
                    PCGameController.SetLoadLastGameplayBounds(null);
                }
            }
        
           
        }
        
#region Utils
            
        /// <summary>
        /// Both log helpers do nothing when LogsEnabled is false.
        /// </summary>
        private void PrintLog(string logString)
        {
            if (!LogsEnabled) return;
            Debug.Log(logString);
        }

        private void PrintLogFormat(string logStringFormat, params object[] args)
        {
            if (!LogsEnabled) return;
            Debug.LogFormat(logStringFormat, args);
        }

#endregion
    }
}
