/*
 * Offers several ways to start a game from the scenario loader scene: a default game, loading a
 * save, the art gym, the level generator with a chosen ruleset and seed, and one button per listed
 * scenario asset. Awake wires the buttons, fills the ruleset dropdown from the level generator's
 * ruleset set, and clones a scenario button for each asset it shows. Each start path disables the
 * inputs, sets a mode on GameStarter and shows the loading screen. The loading screen's callback
 * records the seed in telemetry and unloads this scene, and once Unity reports the unload it runs
 * the game with the quick save ID. Update keeps some element selected every frame.
 */
using System.Collections.Generic;
using PC.Installers;
using PC.LevelGenerator;
using PC.Scenarios;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace PC.UI
{
    public class PCUIScenarioLoaderController : PCUIView
    {
        [SerializeField]
        private PCLoadingScreenManager LoadingScreenManager;
        [SerializeField]
        private PCGameStarter GameStarter;
        [SerializeField]
        private PCGameManager GameManager;
        [SerializeField]
        private PCLevelGeneratorManager LevelGeneratorManager;
        [SerializeField]
        private PCScenarioManager ScenarioManager;
        [SerializeField]
        private PCScenarioAssetSet ScenarioAssetSet;

        [Inject]
        private PCTelemetryManager TelemetryManager;

        [SerializeField]
        private Button StartButton;
        [SerializeField]
        private Button LoadButton;
        [SerializeField]
        private Button ArtGymButton;
        [SerializeField]
        private Button LevelGeneratorButton;
        [SerializeField]
        private Button IncrementSeedButton;
        [SerializeField]
        private Button StartLevelGeneratorButton;
        [SerializeField]
        private CanvasGroup LevelGeneratorPanel;
        [SerializeField]
        private TMP_Dropdown LevelGeneratorDropdown;
        [SerializeField]
        private TMP_InputField LevelGeneratorSeedInputField;
        [SerializeField]
        private PCUIBasicButton ScenarioButtonPrefab;

        /// <summary>
        /// Holds the clones made from ScenarioButtonPrefab so DisableAllButtons can reach them; the
        /// prefab itself is not in the list.
        /// </summary>
        private List<PCUIBasicButton> ScenarioButtons = new List<PCUIBasicButton>();

        private const string ScenarioLoaderSceneName = "PCScenarioLoader";
        private const string LoadingScreenSceneName = "PCLoadingScreen";

        /// <summary>
        /// Set from the seed field only when the level generator starts, and read for telemetry. It
        /// stays 0 on the other start paths.
        /// </summary>
        private int LevelGeneratorSeed;
        private PCMapRulesetAsset LevelGeneratorRuleset;

        private void Awake()
        {
            ClearObjectsFromOldScenes();
            LoadButton.onClick.AddListener(OnLoad);
            StartButton.onClick.AddListener(OnDefaultStart);
            ArtGymButton.onClick.AddListener(OnArtGymStart);

            List<TMP_Dropdown.OptionData> mapRulesetOptions = new List<TMP_Dropdown.OptionData>();
            // Each option's text is a ruleset ID, and CheckCanStartLevelGenerator later maps the
            // selected text back to its ruleset by that ID.
            foreach (var ruleset in LevelGeneratorManager.MapRulesetSet.GetAssets())
            {
                var rulesetOption = new TMP_Dropdown.OptionData();
                rulesetOption.text = ruleset.Data.ID;

                mapRulesetOptions.Add(rulesetOption);
            }
            LevelGeneratorDropdown.options = mapRulesetOptions;
            // The selected index is ignored, because the check rereads the dropdown value itself.
            LevelGeneratorDropdown.onValueChanged.AddListener(index =>
            {
                CheckCanStartLevelGenerator();
            });

            // Seed text is corrected when the field loses focus, not on every keystroke.
            LevelGeneratorSeedInputField.onDeselect.AddListener(ValidateSeed);
            
            foreach (var asset in ScenarioAssetSet.GetAssets())
            {
                if (!asset.ShowInScenarioLoader)
                    continue;
                
                // Development-only scenarios are listed only in a development build, with the
                // "(only in Development Build)" suffix below.
                if (asset.OnlyInDevelopmentBuild && !Debug.isDebugBuild)
                    continue;
                
                // Each clone is placed next to the prefab, under the prefab's parent.
                var newButtonObject = Instantiate(ScenarioButtonPrefab, ScenarioButtonPrefab.transform.parent);
                var newButton = newButtonObject.GetComponent<PCUIBasicButton>();
                newButton.SetText(asset.Data.ID + (asset.OnlyInDevelopmentBuild ? "\n<size=14>(only in Development Build)</size>" : ""));
                // The foreach variable is captured per iteration, so each button starts its own
                // scenario ID.
                newButton.Button.onClick.AddListener(() => OnScenarioStart(asset.Data.ID));
                ScenarioButtons.Add(newButton);
            }
            // The container is shown only when at least one button was made. The prefab is then
            // hidden so that only the clones appear.
            ScenarioButtonPrefab.transform.parent.gameObject.SetActive(ScenarioButtons.Count > 0);
            ScenarioButtonPrefab.gameObject.SetActive(false);
            LoadLoadingScreen();
            // Gives the screen an initial selection for keyboard navigation.
            LevelGeneratorButton.Select();
        }
        
        private void Update()
        {
            MakeSureAnyUIElementIsSelected();
        }

        private void MakeSureAnyUIElementIsSelected()
        {
            // When nothing is selected, focus goes to the seed increment button if it is
            // interactable and active, or else to the level generator button. If neither
            // qualifies, nothing is selected.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                if (IncrementSeedButton.IsInteractable() && IncrementSeedButton.isActiveAndEnabled)
                {
                    IncrementSeedButton.Select();
                }
                else if (LevelGeneratorButton.IsInteractable() && LevelGeneratorButton.isActiveAndEnabled)
                {
                    LevelGeneratorButton.Select();
                }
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

        private void OnDefaultStart()
        {
            DisableAllButtons();
            GameStarter.SetDefaultGame();
            LoadingScreenManager.Show(OnShowDone);
        }

        private void OnLoad()
        {
            DisableAllButtons();
            GameStarter.SetLoad(false);
            LoadingScreenManager.Show(OnShowDone);
        }

        private void OnArtGymStart()
        {
            DisableAllButtons();
            GameStarter.SetArtGym();
            LoadingScreenManager.Show(OnShowDone);
        }

        private void SetLevelGeneratorSeed(int seed)
        {
            LevelGeneratorSeed = seed;
        }

        private void SetLevelGeneratorRuleset(PCMapRulesetAsset ruleset)
        {
            LevelGeneratorRuleset = ruleset;
        }

        private bool CheckCanStartLevelGenerator()
        {
            // Takes the text of the selected option and finds the first ruleset with that ID.
            // Empty text or no match gives null, which disables the start button. The result is
            // kept in LevelGeneratorRuleset for StartLevelGenerator.
            var selectedAssetID = LevelGeneratorDropdown.options[LevelGeneratorDropdown.value].text;
            LevelGeneratorRuleset = selectedAssetID.IsNullOrEmpty() ? null
                : LevelGeneratorManager.MapRulesetSet.GetAssets().Find(r => r.Data.ID.Equals(selectedAssetID));
            StartLevelGeneratorButton.interactable = LevelGeneratorRuleset != null;

            return StartLevelGeneratorButton.interactable;
        }

        public void StartLevelGenerator()
        {
            // Rechecks the dropdown before anything is disabled, so a missing ruleset leaves the
            // screen usable.
            if (!CheckCanStartLevelGenerator()) return;

            DisableAllButtons();
            // Text that does not parse as an int, such as an empty field, starts the generator
            // with seed 0.
            if (!int.TryParse(LevelGeneratorSeedInputField.text, out LevelGeneratorSeed))
            {
                LevelGeneratorSeed = 0;
            }
            GameStarter.SetLevelGenerator(LevelGeneratorRuleset, LevelGeneratorSeed, "");
            LoadingScreenManager.Show(OnShowDone);
        }

        /// <summary>
        /// Makes the start inputs non-interactable and removes their click listeners, so a second
        /// click while the loading screen shows cannot start another load. Selectables inside
        /// LevelGeneratorPanel are blocked through its CanvasGroup.
        /// </summary>
        private void DisableAllButtons()
        {
            LoadButton.interactable  = false;
            LoadButton.onClick.RemoveListener(OnLoad);
            LevelGeneratorSeedInputField.onDeselect.RemoveListener(ValidateSeed);
            StartButton.interactable = false;
            StartButton.onClick.RemoveListener(OnDefaultStart);
            ArtGymButton.interactable = false;
            ArtGymButton.onClick.RemoveListener(OnArtGymStart);
            
            LevelGeneratorButton.interactable = false;
            LevelGeneratorPanel.interactable = false;

            foreach (var button in ScenarioButtons)
            {
                button.SetInteractable(false);
                // RemoveAllListeners clears only listeners added in code, such as the per-scenario
                // ones added in Awake, and not listeners set in the inspector.
                button.Button.onClick.RemoveAllListeners();
            }
        }

        private void OnScenarioStart(string scenarioId)
        {
            DisableAllButtons();
            
            GameStarter.SetSpecialScenarioLevel(scenarioId);
            LoadingScreenManager.Show(OnShowDone);
        }

        private void OnShowDone()
        {
            // The seed is recorded before this scene is unloaded.
            SetSeedStateInTelemetry();
            SceneManager.sceneUnloaded += OnSceneUnloaded;
            // The game starts only in OnSceneUnloaded, after Unity reports that this scene is
            // gone.
            SceneManager.UnloadSceneAsync(ScenarioLoaderSceneName);
        }

        private void OnSceneUnloaded(Scene scene)
        {
            if (scene.name == ScenarioLoaderSceneName)
            {
                var sceneToTurnOn = SceneManager.GetSceneByName(LoadingScreenSceneName);
                if (sceneToTurnOn.isLoaded)
                {
                    // Only root objects are searched, and only the first AudioListener found is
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

                GameStarter.Run(false, GameManager.GetQuickSaveID);
            }

            // The handler is removed after the first unload event it receives, whichever scene
            // that event was for.
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }

        private void LoadMainScene()
        {
            SceneManager.LoadSceneAsync("PCGame", LoadSceneMode.Additive);
        }

        private void LoadLoadingScreen()
        {
            var scene = SceneManager.GetSceneByName(LoadingScreenSceneName);
            Debug.Log(string.Format("scene {0}  loaded? {1} {2} {3}", this.name, scene.isLoaded, LoadingScreenManager, LoadingScreenManager.IsActive));

            // An additive load starts only when the loading screen is not loaded and its build
            // index is not 0; otherwise the state is only logged.
            if (!scene.isLoaded && scene.buildIndex != 0)
            {
                SceneManager.LoadSceneAsync(LoadingScreenSceneName, LoadSceneMode.Additive);
            }
            else
            {
                Debug.LogFormat("PCUIScenarioLoaderController.LoadLoadingScreen: LoadingScreen scene already loaded or being load {0}", scene.isLoaded);
            }
        }

        public void IncrementSeed()
        {
            if (int.TryParse(LevelGeneratorSeedInputField.text, out int seed))
            {
                // Stops at int.MaxValue so the increment cannot overflow into a negative seed.
                // Text that does not parse is left unchanged.
                if (seed >= int.MaxValue)
                    return;

                seed++;
                LevelGeneratorSeedInputField.text = seed.ToString();
            }
        }
        
        public void DecrementSeed()
        {
            if (int.TryParse(LevelGeneratorSeedInputField.text, out int seed))
            {
                // Keeps the seed from going below 0: "0" stays "0", and "5" becomes "4".
                if (seed <= 0)
                    return;

                seed--;
                LevelGeneratorSeedInputField.text = seed.ToString();
            }
        }

        private void ValidateSeed(string seedString)
        {
            // Negative numbers clamp to 0. Text that is not a valid int, including empty text or a
            // number beyond the int range, becomes int.MaxValue. For example, "-5" gives "0" and
            // "3000000000" gives "2147483647".
            int validSeed = 0;
            
            if (int.TryParse(seedString, out int seed))
            {
                validSeed = seed;
                if (seed < 0)
                    validSeed = 0;
            }
            else
            {
                validSeed = int.MaxValue;
            }

            LevelGeneratorSeedInputField.text = validSeed.ToString();
        }

        private void SetSeedStateInTelemetry()
        {
            // Sent only once the telemetry host is initialized, and the seed is wrapped in quotes,
            // so seed 42 is sent as "42" with the quotes included.
            if (TelemetryManager.HostIsInitialized)
            {
                TelemetryManager.TrySetState("seed", $"\"{LevelGeneratorSeed}\"");
            }
        }
    }
}
