using PC;
using PC.Installers;
using PC.LevelGenerator;
using PC.Scenarios;
using PC.UI;
using PC.WorldView.ViewModels;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using VM;
using VM.MVVM;
using static Example.SceneKit;

namespace Example
{
    /// <summary>The developer scenario loader and the loading screen.</summary>
    internal static class StartScenes
    {
        public static void ScenarioLoader()
        {
            Context();
            Add<EventSystem>("EventSystem");
            var loader = Add<PCUIScenarioLoaderController>("ScenarioLoader");
            Transform root = loader.transform;
            Text("Title", root, "Scenario loader");
            // The panel is made at the scene root and moved under the loader further down.
            var panel = Add<CanvasGroup>("LevelGeneratorPanel");
            Set(loader, "StartButton", Button("StartButton", root, "Default game"));
            Set(loader, "LoadButton", Button("LoadButton", root, "Load quick save"));
            Set(loader, "ArtGymButton", Button("ArtGymButton", root, "Art gym"));
            Button levelGenerator = Button("LevelGeneratorButton", root, "Level generator");
            // Clicking Level generator shows the hidden panel.
            UnityEventTools.AddBoolPersistentListener(levelGenerator.onClick, panel.gameObject.SetActive, true);
            Set(loader, "LevelGeneratorButton", levelGenerator);
            // Passing false keeps the panel's local position rather than its world position.
            panel.transform.SetParent(root, false);
            panel.gameObject.SetActive(false);
            Set(loader, "LevelGeneratorPanel", panel);
            Set(loader, "LevelGeneratorDropdown", Add<TMP_Dropdown>("LevelGeneratorDropdown", panel.transform));
            Button("DecrementSeedButton", panel.transform, "-", loader.DecrementSeed);
            var seed = Add<TMP_InputField>("LevelGeneratorSeedInputField", panel.transform);
            // The seed field starts at "0".
            seed.text = "0";
            Set(loader, "LevelGeneratorSeedInputField", seed);
            Set(loader, "IncrementSeedButton", Button("IncrementSeedButton", panel.transform, "+", loader.IncrementSeed));
            Set(loader, "StartLevelGeneratorButton", Button("StartLevelGeneratorButton", panel.transform, "Generate", loader.StartLevelGenerator));
            // The scenario button prefab is the scene object under ScenarioButtons itself, set
            // directly as ScenarioButtonPrefab.
            Button prefab = Button("ScenarioButton", Make("ScenarioButtons", root).transform, "");
            Set(prefab.gameObject.AddComponent<PCUIBasicButton>(), "Label", prefab.GetComponentInChildren<TextMeshProUGUI>());
            Set(loader, "ScenarioButtonPrefab", prefab.GetComponent<PCUIBasicButton>());
            // Each Resources.Load below gives null when nothing is found at its path.
            Set(loader, "LoadingScreenManager", Resources.Load<PCLoadingScreenManager>("PCLoadingScreenManager"));
            Set(loader, "GameStarter", Resources.Load<PCGameStarter>("PCGameStarter"));
            Set(loader, "GameManager", Resources.Load<PCGameManager>("PCGameManager"));
            Set(loader, "LevelGeneratorManager", Resources.Load<PCLevelGeneratorManager>("Managers/PCLevelGeneratorManager"));
            Set(loader, "ScenarioManager", Resources.Load<PCScenarioManager>("Managers/PCScenarioManager"));
            Set(loader, "ScenarioAssetSet", Resources.Load<PCScenarioAssetSet>("Scenarios/PCScenarioAssetSet"));
        }

        public static void LoadingScreen()
        {
            Context();
            var camera = Add<Camera>("Camera");
            // The listener is added but disabled.
            camera.gameObject.AddComponent<AudioListener>().enabled = false;
            var controller = Add<PCLoadingScreenController>("LoadingScreen");
            Transform root = controller.transform;
            Set(controller, "Manager", Resources.Load<PCLoadingScreenManager>("PCLoadingScreenManager"));
            // The canvas goes on the controller's own object.
            Set(controller, "MyCanvas", controller.gameObject.AddComponent<Canvas>());
            Set(controller, "Camera", camera);
            GameObject background = Make("BackgroundCanvasGameObject", root);
            Set(controller, "BackgroundCanvasGameObject", background);
            Set(controller, "FadeImage", Add<Image>("FadeImage", background.transform));
            GameObject loadingUI = Make("LoadingUI", background.transform);
            Set(controller, "LoadingUI", loadingUI);
            Set(controller, "LoadingLabel", Text("LoadingLabel", loadingUI.transform, "Loading"));
            var phase = Add<VMTextMeshProUGUI>("LoadingPhaseLabel", loadingUI.transform);
            // ignoreLayout keeps the phase label out of any parent layout group's placement.
            phase.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            Set(controller, "LoadingPhaseLabel", phase);
            Set(controller, "LoadingSlider", Add<Slider>("LoadingSlider", loadingUI.transform));
            GameObject hints = Make("HintsAndPromptsUI", background.transform);
            Set(controller, "HintsAndPromptsUI", hints);
            var tips = Add<PCTipsAndTricksViewModel>("TipsAndTricksViewModel", hints.transform);
            Set(controller, "TipsAndTricksViewModel", tips);
            var tip = Text("Tip", tips.transform, "").gameObject.AddComponent<MVVMPropertyView>();
            (tip.ViewModel, tip.PropertyName) = (tips, nameof(PCTipsAndTricksViewModel.TipText));
            Set(controller, "PressAnyButtonPrompt", Text("PressAnyButtonPrompt", hints.transform, "Press any key to continue").gameObject);
            GameObject error = Text("LoadingErrorPrompt", hints.transform, "The save can't be loaded. Press Esc to go back.").gameObject;
            // The error prompt starts hidden.
            error.SetActive(false);
            Set(controller, "LoadingErrorPrompt", error);
            var intro = Add<CanvasGroup>("GameIntroCanvasGroup", root);
            Set(controller, "GameIntroCanvasGroup", intro);
            var player = Add<VideoPlayer>("GameIntroVideoPlayer", intro.transform);
            Set(controller, "GameIntroVideoPlayer", player);
            Set(controller, "VideoIntroResource", Resources.Load<VMResourceObject>("Video/IntroResource"));
            // The event is created before the persistent listener that plays the video.
            Set(controller, "EventShowIntro", new UnityEvent());
            UnityEventTools.AddPersistentListener(controller.EventShowIntro, player.Play);
            // This is a runtime subscription: reaching the end of the video calls OnIntroFinished.
            player.loopPointReached += _ => controller.OnIntroFinished();
        }
    }
}
