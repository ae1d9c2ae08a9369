/*
 * Drives the new-game setup screen. It exposes localized label strings for binding and prepares
 * the seed field, scenario dropdown and tutorial toggle. On acceptance it copies the chosen
 * difficulty, seed, scenario and prologue flag into the controller's new-game settings, then
 * starts the game. Acceptance comes either from a direct UI call or from the input manager's
 * main-menu submit event, which is subscribed while the component is enabled.
 */
using PC;
using PC.Extensions;
using PC.PCInput;
using PC.Scenarios;
using System.Collections;
using PC.ViewModels;
using VM;
using VM.MVVM;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using VM.UI;
using Zenject;


public class PCNewGameSetupViewModel : MVVMViewModel
{
    [Inject]
    private PCScenarioManager ScenarioManager;

    [Inject]
    private IInputManager InputManager;

    public UnityEvent EventDifficultylevelSet;

    [SerializeField]
    PCSetNewGameController SetNewGameController = default;

    [SerializeField]
    PCDifficultyLevelTableViewModel DifficultyLevelTableViewModel = default;
    [SerializeField]
    PCLevelGeneratorSeedInputFieldViewModel LevelGeneratorSeedInputFieldViewModel = default;
    [SerializeField]
    PCScenarioDropdownViewModel ScenarioDropdownViewModel = default;

    [SerializeField]
    VMMultiGraphicToggle IsPrologueToggle;

    [SerializeField]
    VMMultiGraphicToggle TutorialToggle;

    [MVVMBiding]
    public string DifficultyLevel_Title
    {
        get { return LocalizationStaticKeys.PAUSEMENUVIEW_DifficultyLevel_Title.GetTranslationFromId(); }
    } 

    [MVVMBiding]
    public string MainMenu_Others
    {
        get { return LocalizationStaticKeys.PAUSEMENUVIEW_MainMenu_Others.GetTranslationFromId(); }
    }

    [MVVMBiding]
    public string MainMenu_MainMenu_Back
    {
        get { return LocalizationStaticKeys.PAUSEMENUVIEW_MainMenu_Back.GetTranslationFromId(); }
    }


    [MVVMBiding]
    public string MainMenu_Seed
    {
        get { return LocalizationStaticKeys.PAUSEMENUVIEW_MainMenu_Seed.GetTranslationFromId(); }
    }

    [MVVMBiding]
    public string MainMenu_PrologueTitle
    {
        get { return LocalizationStaticKeys.PAUSEMENUVIEW_MainMenu_PrologueTitle.GetTranslationFromId(); }
    }   
    
    [MVVMBiding]
    public string MainMenu_PrologueYes
    {
        get { return LocalizationStaticKeys.PAUSEMENUVIEW_MainMenu_PrologueYes.GetTranslationFromId(); }
    }     
    
    [MVVMBiding]
    public string MainMenu_PrologueNo
    {
        get { return LocalizationStaticKeys.PAUSEMENUVIEW_MainMenu_PrologueNo.GetTranslationFromId(); }
    }

    public void InitializeWorldSettings()
    {
        InitializeTutorialToggles();
        // The seed field and scenario dropdown are shown, and the dropdown filled, only in
        // development builds; in other builds their active state is left as the scene sets it.
        if (Debug.isDebugBuild)
        {
            LevelGeneratorSeedInputFieldViewModel.gameObject.SetActive(true);
            ScenarioDropdownViewModel.gameObject.SetActive(true);
            ScenarioDropdownViewModel.RefreshOptions();
        }
        // A new random seed is generated on every call, replacing any seed typed earlier.
        LevelGeneratorSeedInputFieldViewModel.SetRandomSeed();
        // Pushes the current prologue toggle state into the dropdown, which rebuilds its options
        // only when that value differs from the one it already held.
        IsPrologueToggleValueChanged();
    }

    public void IsPrologueToggleValueChanged()
    {
        ScenarioDropdownViewModel.IsPrologueOn = IsPrologueToggle.isOn;
    }

    protected override bool IsModelNotNull()
    {
        return true;
    }

    /// <summary>
    /// Settings are filled before the event and StartGame, so listeners and the game start both see
    /// the completed settings.
    /// </summary>
    public void AcceptChoice()
    {
        FillNewGameSettings();

        EventDifficultylevelSet?.Invoke();
        SetNewGameController.StartGame();
    }

    public void FillNewGameSettings()
    {
        // The scenario manager's difficulty member is handed to the table first, and the same
        // member is then copied into the settings.
        DifficultyLevelTableViewModel.SaveCurrentDifficultyLevelTo(ScenarioManager.SetDifficultyLevel);
        SetNewGameController.NewGameSettingsData.DifficultyLevel = ScenarioManager.SetDifficultyLevel;
        SetNewGameController.NewGameSettingsData.Seed = LevelGeneratorSeedInputFieldViewModel.GetCurrentSeed();
        SetNewGameController.NewGameSettingsData.ScenarioAsset = ScenarioDropdownViewModel.GetCurrentScenario();
        SetNewGameController.NewGameSettingsData.ShowPrologue = IsPrologueToggle.isOn;
    }

    

    void OnEnable()
    {
        StartCoroutine(DelayedEnable());
    }

    IEnumerator DelayedEnable()
    {
        // Waiting one frame means a submit press in the frame the object is enabled does not reach
        // AcceptChoice through this subscription.
        yield return null;
        InputManager.EventMainMenuSubmitButtonDown += AcceptChoice;
    }

    private void OnDisable()
    {
        // Removes the handler added in DelayedEnable so a disabled screen no longer reacts to the
        // submit button.
        InputManager.EventMainMenuSubmitButtonDown -= AcceptChoice;
    }

    public void OnTutorialToggle(bool toggle)
    {
        // The preference stores the inverse of the toggle: toggle on means onboarding is not
        // skipped.
        VMUserPrefsManager.SetValue(PCUserPrefsKeys.OnboardingSkippedKey, !toggle);
    }

    void InitializeTutorialToggles()
    {
        // Without a tutorial toggle, the stored preference is neither read nor shown.
        if (!TutorialToggle) return;
        var onboardingSkipped = VMUserPrefsManager.GetValue(PCUserPrefsKeys.OnboardingSkippedKey);
        // Setting the value without notify keeps listeners on the toggle from firing while it only
        // displays the stored preference.
        TutorialToggle.SetIsOnWithoutNotify(!onboardingSkipped);
    }
}
