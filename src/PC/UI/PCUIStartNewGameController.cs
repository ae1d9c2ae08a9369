/*
 * Starts a level-generator game from the new game settings window and closes the window on the
 * pause menu input. The click handler reads the chosen scenario asset: its MapRuleset ID selects
 * the ruleset, the settings' seed goes to GameStarter, and the asset ID is passed as the special
 * scenario only for the SPECIAL_SCENARIO type. The loading screen's callback records the seed in
 * telemetry, then hands over to the main menu window's OnShowDone, which unloads the menu and runs
 * the game. The pause subscription lasts from OnEnable until Hide.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using PC.LevelGenerator;
using PC.PCInput;
using PC.Scenarios;

namespace PC.UI
{
    public class PCUIStartNewGameController : PCUIView
    {
        [SerializeField]
        private PCSetNewGameController SetNewGameController;

        [SerializeField]
        private PCLevelGeneratorManager LevelGeneratorManager;

        [Inject]
        private PCTelemetryManager TelemetryManager;

        private PCMapRulesetAsset LevelGeneratorRuleset;

        [SerializeField]
        public PCUIMainMenuWindowController MainMenuWindowController;

        [Inject]
        private IInputManager InputManager;

        [SerializeField]
        public UnityEvent EventWindowClosed;

        private void OnEnable()
        {
            // Removing before adding keeps a repeated OnEnable from subscribing twice.
            InputManager.EventPauseMenu -= OnEventUICancelButtonDown;
            InputManager.EventPauseMenu += OnEventUICancelButtonDown;
        }
        
        public void StartLevelGeneratorButtonClick()
        {
            string specialScenarioLevelID = SetNewGameController.NewGameSettingsData.ScenarioAsset.Data.ScenerioType == PCDataScenariosTuple.EScenerioType.SPECIAL_SCENARIO
                ? SetNewGameController.NewGameSettingsData.ScenarioAsset.Data.ID
                : "";
            // List.Find returns null when no ruleset ID matches the scenario's MapRuleset.
            LevelGeneratorRuleset = LevelGeneratorManager.MapRulesetSet.GetAssets().Find(r => r.Data.ID.Equals(SetNewGameController.NewGameSettingsData.ScenarioAsset.Data.MapRuleset));
            MainMenuWindowController.GameStarter.SetLevelGenerator(LevelGeneratorRuleset, SetNewGameController.NewGameSettingsData.Seed, specialScenarioLevelID);
            MainMenuWindowController.LoadingScreenManager.Show(OnShowDone);
        }

        private void OnShowDone()
        {
            if (TelemetryManager.HostIsInitialized)
            {
                // The seed is sent as a quoted string, for example "7" with the quotes included.
                TelemetryManager.TrySetState("seed", $"\"{SetNewGameController.NewGameSettingsData.Seed}\"");
            }
            
            MainMenuWindowController.OnShowDone();
        }

        public override void Hide()
        {
            InputManager.EventPauseMenu -= OnEventUICancelButtonDown;

            base.Hide();
        }
        
        private void OnEventUICancelButtonDown()
        {
            // Ignored while the window is inactive, because the subscription is removed only in
            // Hide and survives a disable that skips Hide.
            if (isActiveAndEnabled)
            {
                EventWindowClosed?.Invoke();
            }
        }

    }
}
