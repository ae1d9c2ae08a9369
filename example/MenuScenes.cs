using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PC;
using PC.Actors;
using PC.Audio;
using PC.Citizens;
using PC.Installers;
using PC.LevelGenerator;
using PC.Scenarios;
using PC.Traits;
using PC.UI;
using PC.UI.Audio;
using PC.ViewModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VM;
using VM.MVVM;
using VM.UI;
using static Example.SceneKit;
using static UnityEditor.Events.UnityEventTools;

namespace Example
{
    /// <summary>The main menu: its sections, the new-game setup, the start-new-game window and the mods menu.</summary>
    internal static class MenuScenes
    {
        public static void MainMenu()
        {
            Context();
            Add<EventSystem>("EventSystem");
            // Made first, so its input reset runs before the others subscribe.
            var window = Add<PCUIMainMenuWindowController>("MainMenuWindowController");
            Transform root = window.transform;
            var menu = Add<PCUIMainMenuController>("MainMenuController", root);
            // A null menu gives this section no Back button of its own; ModsMenu adds one.
            GameObject mods = Section("ModsMenuContainer", root, null);
            // Order matters: buttons[0] is Continue, buttons[1] is NewGame and buttons[5] is Mods.
            // These indices are used below.
            UnityAction[] clicks = { menu.ContinueButtonHandler, menu.NewGameButtonHandler, menu.LoadGameButtonHandler, menu.SettingsButtonHandler,
                menu.CreditsButtonHandler, null, menu.ExitButtonHandler };
            // Labels come from the handler names: ContinueButtonHandler gives "Continue" and the
            // object ContinueButton. The null entry is labelled "Mods".
            Button[] buttons = clicks.Select(click => click?.Method.Name.Replace("ButtonHandler", "") ?? "Mods")
                .Select((label, i) => Button(label + "Button", menu.transform, label, clicks[i])).ToArray();
            // The Mods button has no handler; clicking it hides the menu and shows the mods
            // section.
            Switch(buttons[5].onClick, menu.gameObject, mods);
            foreach (Button button in buttons)
            {
                Fill(button.gameObject.AddComponent<PCUISelectableWithSound>(), ("PointerEnterSound", Asset<VMEventVoid>("Audio/UIHover")), ("SubmitSound", Asset<VMEventVoid>("Audio/UISubmit")));
            }

            var splash = Add<PCUISplashScreen>("SplashScreen", root);
            Text("Prompt", splash.transform, "Press any key");
            // Link sets the splash's field named MainMenuController, after the menu object's name.
            Link(splash, menu);
            // The splash screen starts hidden.
            splash.gameObject.SetActive(false);
            var audio = Add<PCMainMenuAudioManager>("MainMenuAudioManager", root);
            // The list order is UIHover, UISubmit, TribeSelected.
            Set(audio, "Sounds", new[] { "UIHover", "UISubmit", "TribeSelected" }.Select(s => Asset<VMEventVoid>("Audio/" + s)).ToList());
            GameObject load = Section("LoadGameMenuContainer", root, menu);
            // The save button is made with no parent, so it is not under the menu.
            Button savePrefab = Button("SaveButton", null, "");
            Set(savePrefab.gameObject.AddComponent<PCUIBasicButton>(), "Label", savePrefab.GetComponentInChildren<TextMeshProUGUI>());
            // The list controller lives on the window's object. Link sets its MainMenuController
            // and SaveButtonsContainer fields.
            var saves = window.gameObject.AddComponent<PCUILoadGameListController>();
            Link(saves, menu, Make("SaveButtonsContainer", load.transform).transform);
            Set(saves, "SaveButtonPrefab", Engine.Prefab(savePrefab.GetComponent<PCUIBasicButton>()));
            GameObject settings = Section("SettingsMenuContainer", root, menu);
            Text("Title", settings.transform, "Settings");
            GameObject credits = Section("CreditsMenuContainer", root, menu);
            var creditsController = Add<PCUICreditsController>("CreditsController", credits.transform);
            Link(creditsController, Text("CreditsText", creditsController.transform, ""));
            GameObject newGame = Section("NewGameMenuContainer", root, menu);
            // This sets the window's fields MainMenuController, SplashScreen, AudioManager,
            // MainMenuAudioManager and CreditsController, by object name.
            Link(window, menu, splash.gameObject, Add<PCAudioManager>("AudioManager", root), audio, creditsController);
            Fill(window, ("LoadingScreenManager", Asset<PCLoadingScreenManager>("PCLoadingScreenManager")), ("GameStarter", Asset<PCGameStarter>("PCGameStarter")));
            // This runs after all sections exist. It sets MainMenuWindowController,
            // NewGameMenuContainer, LoadGameMenuContainer, SettingsMenuContainer and
            // CreditsMenuContainer.
            Link(menu, window, newGame, load, settings, credits);
            // The default selections are Continue, the Accept button returned by NewGame and the
            // Activate button returned by ModsMenu. Both sections are built inside this argument
            // list.
            Fill(window.gameObject.AddComponent<PCUIMainMenuGamepadSelector>(), ("ObjectsBlockingDefaultSelector", new List<GameObject> { splash.gameObject }),
                ("DefaultSelectedItem", new List<Button> { buttons[0], NewGame(window, newGame.transform, buttons[1]), ModsMenu(mods, menu) }));
        }

        private static Button NewGame(PCUIMainMenuWindowController window, Transform root, Button newGameButton)
        {
            // One manager instance is given to both the start window and the set-new-game
            // controller.
            var levelGenerator = Asset<PCLevelGeneratorManager>("Managers/PCLevelGeneratorManager");
            var setNewGame = Add<PCSetNewGameController>("SetNewGameController", root);
            Link(setNewGame, window);
            var setup = Add<PCNewGameSetupViewModel>("DifficultyLevelSettingsViewModel", root);
            Bind(setup, root);
            var table = Add<PCDifficultyLevelTableViewModel>("DifficultyLevelTableViewModel", root);
            Bind(table, table.transform);
            // Each of the four sections holds four toggles, tagged DifficultyLvl1 to
            // DifficultyLvl4, sharing one ToggleGroup per section.
            foreach (string section in new[] { "AmountOfResourcesSection", "SocialMoodsSection", "DiseasesIntensitySection", "GoodsConsumptionSection" })
            {
                var group = Add<ToggleGroup>(section, table.transform);
                for (int i = 1; i <= 4; i++)
                {
                    Toggle("DifficultyLvl" + i, group.transform, null, group).tag = "DifficultyLvl" + i;
                }

                // Link sets the table's field named after the section, such as
                // AmountOfResourcesSection.
                Link(table, group.gameObject);
            }

            for (int i = 1; i <= 4; i++)
            {
                var preset = Button("DifficultyPreset" + i, table.transform, "Preset " + i).gameObject.AddComponent<PCSetDifficultyLevelComponent>();
                // Each preset carries the same tag as the matching toggles in every section.
                preset.tag = "DifficultyLvl" + i;
                Set(preset, "table", table);
                AddPersistentListener(preset.GetComponent<Button>().onClick, preset.SetDifficultyLevel);
            }

            var seed = Add<PCLevelGeneratorSeedInputFieldViewModel>("LevelGeneratorSeedInputFieldViewModel", root);
            var tooltip = Add<VMFixedTooltip>("Tooltip", seed.transform);
            var content = tooltip.gameObject.AddComponent<VMDescriptiveTooltipContent>();
            (content.Title, content.Description) = (Text("Title", tooltip.transform, ""), Text("Description", tooltip.transform, ""));
            // This sets the fields DecrementButton, LevelGeneratorSeedInputField, IncrementButton
            // and Tooltip.
            Link(seed, Button("DecrementButton", seed.transform, "-", seed.DecrementSeed), Add<TMP_InputField>("LevelGeneratorSeedInputField", seed.transform),
                Button("IncrementButton", seed.transform, "+", seed.IncrementSeed), tooltip);
            var scenarios = Add<PCScenarioDropdownViewModel>("ScenarioDropdownViewModel", root);
            Link(scenarios, Add<TMP_Dropdown>("LevelGeneratorDropdown", scenarios.transform));
            Set(scenarios, "ScenarioAssetSet", Asset<PCScenarioAssetSet>("Scenarios/PCScenarioAssetSet"));
            // The seed and scenario controls start hidden.
            seed.gameObject.SetActive(false);
            scenarios.gameObject.SetActive(false);
            // The prologue toggle starts on, and its change handler is called with no argument.
            var prologue = Toggle("IsPrologueToggle", root, null, on: true);
            AddVoidPersistentListener(prologue.onValueChanged, setup.IsPrologueToggleValueChanged);
            // This sets SetNewGameController, DifficultyLevelTableViewModel,
            // LevelGeneratorSeedInputFieldViewModel, ScenarioDropdownViewModel, IsPrologueToggle
            // and TutorialToggle.
            Link(setup, setNewGame, table, seed, scenarios, prologue, Toggle("TutorialToggle", root, setup.OnTutorialToggle));

            var tribes = Add<PCStartingTribesViewModel>("StartingTribes", root);
            var carousel = Add<PCUIHorizontalCarousel>("Carousel", tribes.transform);
            Button("PreviousTribeButton", carousel.transform, "<", tribes.SetPreviousStartingTribe);
            Button("NextTribeButton", carousel.transform, ">", tribes.SetNextStartingTribe);
            var pointer = carousel.gameObject.AddComponent<EventTrigger>();
            // Entries are added as enter then exit, which indices 0 and 1 below rely on.
            pointer.triggers.AddRange(new[] { EventTriggerType.PointerEnter, EventTriggerType.PointerExit }.Select(id => new EventTrigger.Entry { eventID = id }));
            AddVoidPersistentListener(pointer.triggers[0].callback, tribes.OnCarouselPointerEnter);
            AddVoidPersistentListener(pointer.triggers[1].callback, tribes.OnCarouselPointerExit);
            var collection = Add<PCStartingTribesCollectionViewModel>("StartingTribesCollectionViewModel", tribes.transform);
            // The tile has no parent; it serves only as the element template for the pool list.
            var tile = Add<PCCitizenTribeAssetViewModel>("TribeTile");
            Bind(tile, tile.transform);
            AddPersistentListener(tile.gameObject.AddComponent<Button>().onClick, tile.InvokeEventTribeAssetClicked);
            // The event is created before a persistent listener is added to it.
            tile.EventTribeAssetClicked = new UnityEvent<PCCitizenTribeAssetModel>();
            AddPersistentListener(tile.EventTribeAssetClicked, tribes.SetStartingTribeWithEvent);
            List(collection, "StartingTribesPool", tile, "GetTribeAsset.Data.ID");
            Bind(tribes, tribes.transform);
            var trait = Add<PCTraitAssetViewModel>("Trait");
            Bind(trait, trait.transform);
            List(tribes, "SelectedTribesTraitsList", trait, "TraitAsset.Data.ID");
            Link(tribes, setNewGame, carousel, setup, collection);
            Fill(tribes, ("TraitsAssetSet", Asset<PCTraitsAssetSet>("Traits/PCTraitsAssetSet")), ("LeadersAssetSet", Asset<PCCitizenLeadersAssetSet>("Citizens/PCCitizenLeadersAssetSet")),
                ("ActorsAssetSet", Asset<PCActorsAssetSet>("Actors/PCActorsAssetSet")), ("TribeSelectedAudioEvent", Asset<VMEventVoid>("Audio/TribeSelected")),
                ("TribeEmblemSelectionCarouselObject", carousel.gameObject));
            // The main menu's New game button also sets the default tribe.
            AddPersistentListener(newGameButton.onClick, tribes.SetDefaultTribeAndInvokeTribeSelect);

            var start = Add<PCUIStartNewGameController>("StartNewGameWindow", root);
            Link(start, setNewGame, window);
            // EventWindowClosed is created here so that the listener below can hide the window
            // when it fires.
            Fill(start, ("LevelGeneratorManager", levelGenerator), ("EventWindowClosed", new UnityEvent()));
            Set(setNewGame, "LevelGeneratorManager", levelGenerator);
            AddBoolPersistentListener(start.EventWindowClosed, start.gameObject.SetActive, false);
            Button("StartLevelGeneratorButton", start.transform, "Start", start.StartLevelGeneratorButtonClick);
            // The start window stays hidden until Quick start is clicked.
            start.gameObject.SetActive(false);
            AddBoolPersistentListener(Button("StartNewGameButton", root, "Quick start", setup.FillNewGameSettings).onClick, start.gameObject.SetActive, true);
            // The Accept button is returned for the main menu's default-selection list.
            return Button("AcceptButton", root, "Accept", setup.AcceptChoice);
        }

        private static Button ModsMenu(GameObject root, PCUIMainMenuController menu)
        {
            var mods = Add<PCModsManagerViewModel>("ModsMenu", root.transform);
            // The event must exist before Switch adds its listeners.
            Fill(mods, ("ModsActorImageAsset", Asset<PCActorsAsset>("Actors/Mara")), ("EventModsActivated", new UnityEvent()));
            // Activating mods hides the mods section and shows the menu again.
            Switch(mods.EventModsActivated, root, menu.gameObject);
            Bind(mods, mods.transform);
            var filter = Add<ToggleGroup>("ModsFilter", mods.transform);
            Toggle("ShowAllModsToggle", filter.transform, mods.HandleShowAllModsToggle, filter, true);
            Toggle("ShowActiveModsToggle", filter.transform, mods.HandleShowActiveModsToggle, filter);
            var details = Add<PCModViewModel>("SelectedModDetails", mods.transform);
            // Only ModName and ModDescription get views here.
            Bind(details, details.transform, "ModName", "ModDescription");
            var selected = details.gameObject.AddComponent<MVVMPropertyView>();
            (selected.ViewModel, selected.PropertyName, selected.Child) = (mods, "SelectedMod", details);

            var row = Add<PCModViewModel>("ModRow");
            Bind(row, row.transform, "ModName", "ModDescription");
            // Each row's activate and disable toggles share a group; disable starts on.
            var onOff = row.gameObject.AddComponent<ToggleGroup>();
            var activate = Toggle("ActivateToggle", row.transform, row.OnToggleActivateMod, onOff);
            Bind(row, activate.transform, "ToggleText");
            Link(row, activate, Toggle("DisableToggle", row.transform, null, onOff, true));
            // Select toggles use a second ToggleGroup added on the filter's object, separate from
            // the show-all/show-active group.
            Toggle("SelectToggle", row.transform, row.OnModSelected, filter.gameObject.AddComponent<ToggleGroup>());
            row.EventModSelected = new UnityEvent<string>();
            AddPersistentListener(row.EventModSelected, mods.OnModSelected);
            List(mods, "Mods", row, "Name");
            Switch(Button("BackButton", root.transform, "Back").onClick, root, menu.gameObject);
            return Button("ActivateModsButton", mods.transform, "Activate", mods.OnActivateMods);
        }

        /// <summary>
        /// Resources.Load gives null when nothing is found at the path.
        /// </summary>
        private static T Asset<T>(string path) where T : Object => Resources.Load<T>(path);

        private static void Fill(Object target, params (string Field, object Value)[] fields)
        {
            foreach ((string field, object value) in fields)
            {
                Set(target, field, value);
            }
        }

        /// <summary>Sets the serialized fields named after the scene objects.</summary>
        private static void Link(Object target, params Object[] objects)
        {
            foreach (Object value in objects)
            {
                // For a component, its GameObject's name is used. Renaming a scene object
                // therefore changes which field gets set.
                Set(target, value is Component c ? c.name : value.name, value);
            }
        }

        private static GameObject Section(string name, Transform parent, PCUIMainMenuController menu)
        {
            GameObject section = Make(name, parent);
            section.SetActive(false);
            // With no menu, no Back button is made.
            if (menu)
            {
                Switch(Button("BackButton", section.transform, "Back").onClick, section, menu.gameObject);
            }

            return section;
        }

        private static void Switch(UnityEventBase unityEvent, GameObject hide, GameObject show)
        {
            // The hide listener is added before the show listener.
            AddBoolPersistentListener(unityEvent, hide.SetActive, false);
            AddBoolPersistentListener(unityEvent, show.SetActive, true);
        }

        private static VMMultiGraphicToggle Toggle(string name, Transform parent, UnityAction<bool> onChange, ToggleGroup group = null, bool on = false)
        {
            var toggle = Add<VMMultiGraphicToggle>(name, parent);
            (toggle.group, toggle.isOn) = (group, on);
            // A null handler leaves the toggle with no listener.
            if (onChange != null)
            {
                AddPersistentListener(toggle.onValueChanged, onChange);
            }

            return toggle;
        }

        /// <summary>A text or image named after each bound string or sprite (all, or the named ones).</summary>
        private static void Bind(MVVMViewModel viewModel, Transform parent, params string[] names)
        {
            // Only properties marked MVVMBidingAttribute, of type string or Sprite, are bound.
            // Passing no names binds all of them.
            foreach (PropertyInfo property in viewModel.GetType().GetProperties().Where(p => p.IsDefined(typeof(MVVMBidingAttribute))
                && (p.PropertyType == typeof(string) || p.PropertyType == typeof(Sprite)) && (names.Length == 0 || names.Contains(p.Name))))
            {
                GameObject shown = Make(property.Name, parent);
                // Strings get a TextMeshProUGUI and sprites get an Image, on an object named after
                // the property.
                shown.AddComponent(property.PropertyType == typeof(string) ? typeof(TextMeshProUGUI) : typeof(Image));
                var view = shown.AddComponent<MVVMPropertyView>();
                (view.ViewModel, view.PropertyName) = (viewModel, property.Name);
            }
        }

        private static void List(MVVMViewModel viewModel, string property, MVVMViewModel prefab, string idPath)
        {
            // The list view is placed under the view model and named after the property, for
            // example StartingTribesPool.
            var view = Add<MVVMPropertyView>(property, viewModel.transform);
            (view.ViewModel, view.PropertyName, view.ElementPrefab, view.ElementIdPath) = (viewModel, property, Engine.Prefab(prefab), idPath);
        }
    }
}
