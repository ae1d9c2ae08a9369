/*
 * Runs the main menu scene's startup and its hand-off into the game. Awake does the first setup in
 * a fixed order: it resets input events, starts the Steam client, creates one persistent UI mod
 * handler, destroys objects tagged SoundSystem, resets the font atlases and starts an additive
 * load of the loading screen scene. The first LateUpdate finishes setup once and chooses between
 * showing the splash screen and binding keyboard controls. Loading a save, or a new game handed
 * over through OnShowDone, shows the loading screen and unloads the menu scene. When Unity reports
 * that unload, the game is started through GameStarter.
 */
using PC.Audio;
using PC.Installers;
using PC.Mods;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace PC.UI
{
    public class PCUIMainMenuWindowController : MonoBehaviour
    {
        [SerializeField]
        private PCUIMainMenuController MainMenuController;
        [SerializeField]
        private GameObject SplashScreen;
        [SerializeField]
        public PCLoadingScreenManager LoadingScreenManager;
        [SerializeField]
        private PCAudioManager AudioManager;
        [SerializeField]
        private PCMainMenuAudioManager MainMenuAudioManager;
        [SerializeField]
        private PCUICreditsController CreditsController;

        [Inject]
        public PCInput.IInputManager InputManager;
        [Inject]
        public IGameManager GameManager;
        [Inject]
        private PCUITextStylesController TextStylesController;
        [Inject]
        private PCModsManager ModsManager;
        [Inject]
        private PCDefaults Defaults;

        private const string LoadingScreenSceneName = "PCLoadingScreen";
        private const string MainMenuSceneName = "PCMainMenu_New";

        [SerializeField]
        public PCGameStarter GameStarter;

        private bool LateInitializationExecuted;

        /// <summary>
        /// Static, so it keeps its value when the menu scene is unloaded and loaded again during
        /// one run. Because of this, only the first menu visit in a build shows the splash screen.
        /// </summary>
        private static bool WasSplashScreenShown;

        /// <summary>
        /// Empty means no save was chosen, and OnSceneUnloaded then starts from the game manager's
        /// quick save ID instead.
        /// </summary>
        private string SaveFileName = "";

        private const bool ShowSplashScreenInEditor = false;

        private void Awake()
        {
            Application.targetFrameRate = 60;
            (InputManager as PCInput.PCInputManager)?.ResetEvents();
            
            // Paired with ShutdownClient in OnApplicationQuit.
            Utils.SteamHandler.InitializeClient();
            TryCreateUIModHandler();
            ClearObjectsFromOldScenes();
            TextStylesController.ResetDynamicAtlases();
            TextStylesController.SetFontAssetBasedOnCurrentLanguage();
            LoadLoadingScreen();
            PCUIVideoSettingsController.SetRecommendedSettingsIf1StRun(Defaults);
        }

        private void LateUpdate()
        {
            // Runs once, on the first LateUpdate, so it comes after the Awake and Start calls of
            // the objects already in the scene.
            if (LateInitializationExecuted)
                return;

            AudioManager.LoadAllGroupsVolumesFromUserPrefs();
            PCGameManager.FixUnityEventObjects();
            CreditsController.ConstructCreditsFromLocalization();
            LateInitializationExecuted = true;

            if (Application.isEditor)
            {
                MainMenuController.BindToKeyboardControls();
                SplashScreen.SetActive(false);
            }
            else
            {
                // Outside the editor, keyboard controls are bound here only when the splash was
                // shown on an earlier visit. On the first visit the splash is activated and no
                // binding happens here.
                if (WasSplashScreenShown)
                    MainMenuController.BindToKeyboardControls();

                SplashScreen.SetActive(!WasSplashScreenShown);
                WasSplashScreenShown = true;
            }
        }

        private void ClearObjectsFromOldScenes()
        {
            // Find and destroy all Sound Systems that were in previous scenes.
            GameObject[] audioGroups = GameObject.FindGameObjectsWithTag("SoundSystem");
            foreach (GameObject go in audioGroups)
            {
                Destroy(go.gameObject);
            }
        }
        
        private void TryCreateUIModHandler()
        {
            GameObject uiModHandlerObject = GameObject.FindGameObjectWithTag("UIModHandler");
            // An existing handler is found by its tag, so only one is created per run even though
            // Awake runs on every menu load.
            if (uiModHandlerObject)
            {
                return;
            }

            // HideAndDontSave keeps the object out of the hierarchy and out of saved scenes, and
            // DontDestroyOnLoad keeps it alive across scene changes.
            var handelerGameObject = new GameObject("UIModHandler")
            {
                tag = "UIModHandler",
                hideFlags = HideFlags.HideAndDontSave
            };
            
            var handler = handelerGameObject.AddComponent<PCUIModHandler>();
            GameObject.DontDestroyOnLoad(handler);
        }

        
        private void LoadLoadingScreen()
        {
            var scene = SceneManager.GetSceneByName(LoadingScreenSceneName);
            Debug.Log(string.Format("scene {0}  loaded? {1} {2} {3}", this.name, scene.isLoaded, LoadingScreenManager, LoadingScreenManager.IsActive));

            // Starts an additive load only when the loading screen is not loaded and its build
            // index is not 0; otherwise it only logs.
            if (!scene.isLoaded && scene.buildIndex != 0)
            {
                SceneManager.LoadSceneAsync(LoadingScreenSceneName, LoadSceneMode.Additive);
            }
            else
            {
                Debug.LogFormat("PCUIScenarioLoaderController.LoadLoadingScreen: LoadingScreen scene already loaded or being load {0}", scene.isLoaded);
            }
        }
        
        
        public void OnLoadGameButtonClick(string saveFileName)
        {
            // A save whose required mods are missing is refused before any state changes.
            if (!ModsManager.AreSaveModsAvailable(saveFileName))
            {
                Debug.LogError("Mods are not available!");
                return;
            }

            SaveFileName = saveFileName;
            GameStarter.SetLoad(true);
            LoadingScreenManager.Show(OnShowDone);
        }

        /// <summary>
        /// Callback passed to LoadingScreenManager.Show. It is also called by
        /// PCUIStartNewGameController after that controller records telemetry.
        /// </summary>
        public void OnShowDone()
        {
            // Subscribes before starting the unload, so the unload event is observed.
            SceneManager.sceneUnloaded += OnSceneUnloaded;
            SceneManager.UnloadSceneAsync(MainMenuSceneName);
        }

        private void OnSceneUnloaded(Scene scene)
        {
            if (scene.name == MainMenuSceneName)
            {
                var sceneToTurnOn = SceneManager.GetSceneByName(LoadingScreenSceneName);
                if (sceneToTurnOn.isLoaded)
                {
                    // Only root objects are checked, and only the first AudioListener found is
                    // enabled.
                    foreach (var rootGo in sceneToTurnOn.GetRootGameObjects())
                    {
                        AudioListener audioListenerInLoadingScreen = rootGo.GetComponent<AudioListener>();
                        if (audioListenerInLoadingScreen)
                        {
                            audioListenerInLoadingScreen.enabled = true;
                            break;
                        }
                    }
                }

                GameStarter.Run(false, SaveFileName != "" ? SaveFileName : GameManager.GetQuickSaveID);
            }

            // The handler removes itself after the first unload event it receives, whether or not
            // that event was for the menu scene.
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        public void OnApplicationQuit()
        {
            // Unity's null check skips disposal when the field is unassigned or its object is
            // already destroyed.
            if(MainMenuAudioManager) 
                MainMenuAudioManager.Dispose();

            Utils.SteamHandler.ShutdownClient();
        }
    }
}
