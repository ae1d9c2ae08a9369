/*
 * Drives the main menu end to end: Game.Run and Game.RunIn take a script of input lines (strings
 * such as "wait", "press", "click" or "screen", and Action delegates run between frames) and
 * return the log output. Each test then checks that output with counts and multi-line regular
 * expressions, plus the state left in resource assets, scenes and the selection. Menu puts a wait
 * and a Submit press before every script to get past the splash. Tests that need files first
 * create a fresh data folder and write prefs, saves or mod folders into it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PC.Citizens;
using PC.Installers;
using PC.LevelGenerator;
using PC.Scenarios;
using PC.UI;
using PC.ViewModels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using VM;
using Xunit;
using static Tests.GameKit;

namespace Tests
{
    /// <summary>The main menu's jobs, run from the start.</summary>
    public class MenuJobsTests
    {
        /// <summary>Past the splash, or Continue with no save, which does nothing.</summary>
        public static object[] Menu(params object[] lines) => new object[] { "wait 3", "press Submit" }.Concat(lines).ToArray();

        /// <summary>
        /// Splitting yields one more piece than there are matches, so "a X b X" split on "X" gives
        /// 3 pieces and a count of 2. Overlapping matches are not counted.
        /// </summary>
        public static int Count(string output, string text) => output.Split(text).Length - 1;

        /// <summary>
        /// The null-conditional gives null rather than throwing when nothing is selected, so an
        /// assertion fails cleanly instead.
        /// </summary>
        private static string Selected => EventSystem.current.currentSelectedGameObject?.name;

        /// <summary>
        /// Read after a run to see which save the loader was told to read, e.g. "Old" after
        /// clicking SaveButton_Old.
        /// </summary>
        private static string LoadFile => Asset<VMSaveLoadSettings>("VMSaveLoadSettings").LoadFile;

        private static PCLevelGeneratorManager Generator => Asset<PCLevelGeneratorManager>("Managers/PCLevelGeneratorManager");

        private static bool Intro => Asset<PCLoadingScreenManager>("PCLoadingScreenManager").ShowIntroAfterLoad;

        /// <summary>
        /// CreateDirectory also makes any missing parents and returns the directory even if it
        /// exists, so the call can sit inside Path.Combine when writing a file.
        /// </summary>
        private static string Folder(string data, string path) => Directory.CreateDirectory(Path.Combine(data, path)).FullName;

        [Fact]
        public void MainMenuOpens()
        {
            // The private static flag outlives a single run in the same process, so it is reset
            // through reflection to make the splash show again here.
            typeof(PCUIMainMenuWindowController).GetField("WasSplashScreenShown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            string data = Game.NewDataFolder();
            // The 0.5 master volume written here is what the first in-game check expects to find
            // in AudioListener.volume.
            File.WriteAllText(Path.Combine(data, "prefs.json"), "{\"Volume_Master\": \"0.5\"}");
            GameObject sound = null;
            // The two Down presses after the screen dump end the splash and then move the
            // selection. The Action then checks the applied settings and that the loading screen
            // scene is in memory.
            string output = Game.RunIn(data, "", "wait 3", "screen", "press Down", "press Down", (Action)(() =>
            {
                Assert.Equal((60, 0.5f, "Fonts/Default", 2), (Application.targetFrameRate, AudioListener.volume, TMP_Settings.defaultFontAsset.name, QualitySettings.Level));
                Assert.True(IsLoaded("PCLoadingScreen") && Resources.FindObjectsOfTypeAll<TextMeshProUGUI>().Any(t => t.text.EndsWith("Thanks for playing")));
            }), "click NewGameButton", "click StartNewGameButton", "click StartLevelGeneratorButton", "wait 250", "key Return", "wait 60",
                (Action)(() => Assert.True(sound = GameObject.FindGameObjectWithTag("SoundSystem"))), "key Escape", "click MainMenuButton", "wait 20", "press Down");
            // Back in the menu, the sound object caught during play must be destroyed (a destroyed
            // Unity object converts to false), and there must be exactly one mod handler, so
            // returning did not add a second.
            Assert.True(IsLoaded("PCMainMenu_New") && !sound && GameObject.FindGameObjectsWithTag("UIModHandler").Length == 1);
            // (.|\n)* lets each gap span lines, because . alone stops at a newline, so these log
            // lines only need to appear in this order.
            Assert.Matches("Steam client initialized(.|\n)*Recommended video settings applied(.|\n)*screen: text Prompt \"Press any key\"", output);
            // Only two hover sounds are expected across the first and last Down presses, which the
            // trailing comment explains.
            Assert.Equal(2, Count(output, "Sound: Audio/UIHover")); // the first press only ends the splash; the menu opened again binds the keys at once
            // A second start in the same data folder must not log the recommended video settings
            // again.
            Assert.DoesNotContain("Recommended", Game.RunIn(data, "", "wait 3"));
        }

        [Fact]
        public void KeysMoveTheSelectionAndPressTheButton()
        {
            // From the first selection, Up then Down twice must end on LoadGameButton. After Back,
            // clearing the selection and waiting one frame must bring it back to ContinueButton.
            string output = Game.Run("", Menu("press Up", "press Down", "press Down", (Action)(() => Assert.Equal("LoadGameButton", Selected)), "press Submit",
                (Action)(() => Assert.True(GameObject.Find("LoadGameMenuContainer"))), "click BackButton", "wait 1",
                (Action)(() => EventSystem.current.SetSelectedGameObject(null)), "wait 1", (Action)(() => Assert.Equal("ContinueButton", Selected))));
            // The three moves yield exactly two hover sounds, and the Submit press must log its
            // own sound.
            Assert.True(Count(output, "Sound: Audio/UIHover") == 2 && output.Contains("Sound: Audio/UISubmit"));
        }

        [Fact]
        public void SectionsOpenAndALoadGameClickLoadsTheSave()
        {
            string data = Game.NewDataFolder();
            // Two stub saves get different write times, with "Old" older, so the list order can be
            // checked.
            foreach ((string name, int day) in new[] { ("Old", 1), ("New", 2) })
            {
                File.WriteAllText(Path.Combine(Folder(data, "Saves"), name + ".json"), "{\"Meta\": {}, \"Roots\": []}");
                File.SetLastWriteTimeUtc(SavePath(data, name), new DateTime(2020, 1, day));
            }

            string output = Game.RunIn(data, "", Menu("click SettingsButton", "screen", "click BackButton", "click CreditsButton", "screen", "click BackButton",
                "click NewGameButton", "screen", "click BackButton", "click LoadGameButton", "screen", "click SaveButton_Old", "wait 100"));
            // Each section's screen dump must appear in click order. In the load list
            // SaveButton_New comes first, then one line, then the dump line for SaveButton_Old, so
            // the newer save is listed first.
            Assert.Matches("text Title \"Settings\"(.|\n)*text CreditsText \"Made(.|\n)*button TribeTile_Drifters(.|\n)*SaveButton_New\n.*\nscreen: button SaveButton_Old", output);
            // Clicking the older save must choose that file and leave the menu scene.
            Assert.True(LoadFile == "Old" && !IsLoaded("PCMainMenu_New"));
            // A separate run only clicks Exit, which must raise the engine's quit request.
            Game.Run("", Menu("click ExitButton"));
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void ContinueLoadsTheNewestSave()
        {
            string data = Game.NewDataFolder();
            // Generates a game, plays it and quick-saves with F5 so a real QuickSave.json exists.
            Game.RunIn(data, Loader, Lines(Generate, Play, new object[] { "key F5", "wait 10" }));
            // The copy is written as "Newer" and the original is then back-dated, so the copy has
            // the latest write time.
            File.Copy(SavePath(data), SavePath(data, "Newer"));
            File.SetLastWriteTimeUtc(SavePath(data), new DateTime(2020, 1, 1));
            // Continue must start loading the save whose write time is newest.
            Assert.Contains("Loading Phase: LoadingSave", Game.RunIn(data, "", Menu("click ContinueButton", "wait 250")));
            Assert.Equal("Newer", LoadFile);
            // A run without a data folder has no save, so Continue must not show the loading
            // screen.
            Assert.DoesNotContain("PCLoadingScreenManager.Show", Game.Run("", Menu("click ContinueButton", "wait 5")));
        }

        [Fact]
        public void NewGameSetupStartsTheChosenGameAndItsCarouselAndSeedStayInRange()
        {
            // The seed field is typed bad or out-of-range values and nudged with the buttons, with
            // a screen dump after each limit. Then a tribe, a difficulty preset, a resources
            // level, seed 77, the prologue toggle, ruleset 2 and the tutorial toggle are set
            // before Accept.
            string output = Game.Run("--development", Menu("click NewGameButton", "click PreviousTribeButton", "hover Carousel", "press ScrollDown", "click NextTribeButton",
                "click NextTribeButton", "press ScrollDown", "hover AcceptButton", "press ScrollUp", "type LevelGeneratorSeedInputField x1", "click IncrementButton", "screen",
                "type LevelGeneratorSeedInputField -4", "click DecrementButton", "screen", "key KeypadPlus", "click TribeTile_Ironhold", "wait 1", "screen",
                "click DifficultyPreset3", "click AmountOfResourcesSection/DifficultyLvl1", "type LevelGeneratorSeedInputField 77", "click IsPrologueToggle",
                "choose LevelGeneratorDropdown 2", "click TutorialToggle", "click AcceptButton", "wait 250", (Action)(() => Assert.True(Intro)), "key Return", "wait 5"));
            // Exactly three tribe-change sounds are expected from the carousel buttons, scrolls
            // and tile click in this script.
            Assert.Equal(3, Count(output, "Sound: Audio/TribeSelected"));
            // At the upper limit the field shows "99999" with Increment disabled. At the lower
            // limit it shows "0" with Decrement disabled, and KeypadPlus then makes it "1". The
            // later dumps must show the Ironhold ideology, leader and leader trait.
            Assert.Matches("\"99999\"\n.*IncrementButton \\(not interactable\\)(.|\n)*SelectedTribeName \"Keepers\"(.|\n)*DecrementButton \\(not interactable\\)\n.*\n.*\"0\""
                + "(.|\n)*Field \"1\"(.|\n)*IdeologyDescription \"Ordered old ways.\"\n.*FullName \"Radical Dominion\"(.|\n)*TribeLeaderName \"Oren\"\n.*\"Chief of the Ironhold\""
                + "(.|\n)*TraitName \"Devout \\(Leader\\)\"", output);
            // The generator must hold the chosen ruleset and seed 77, and the Ironhold tile must
            // leave exactly one active tribe.
            Assert.Equal(("Arid", 77, "Ironhold"), (Generator.CurrentMapRulesetAsset.Data.ID, Generator.CurrentBaseSeed,
                Asset<PCCitizenManager>("Managers/PCCitizenManager").GetActiveTribes().Single().Asset.Data.ID));
            DifficultyLevel difficulty = Asset<PCScenarioManager>("Managers/PCScenarioManager").SetDifficultyLevel;
            // The levels are read in the category enum's declared order. The preset click followed
            // by the resources section's level 1 click must give these values.
            Assert.Equal(new[] { 1, 3, 2, 3 }, Enum.GetValues<DifficultyLevel.CategoryType>().Select(difficulty.DifficultyLevelForCategory));
            // Clicking the tutorial toggle must store the onboarding-skipped preference as true.
            Assert.True(VMUserPrefsManager.GetValue(PC.PCUserPrefsKeys.OnboardingSkippedKey));

            // Choosing a ruleset between two clicks of the prologue toggle must leave no error,
            // show the intro and keep the Temperate ruleset.
            output = Game.Run("--development", Menu("click NewGameButton", "click IsPrologueToggle", "choose LevelGeneratorDropdown 2", "click IsPrologueToggle", "click AcceptButton", "wait 250"));
            Assert.True(!output.Contains("[Error]") && Intro && Generator.CurrentMapRulesetAsset.Data.ID == "Temperate");
        }

        [Fact]
        public void StartNewGameWindowStartsTheChosenGameWithoutIntroAndClosesOnPause()
        {
            // The start window is opened and closed several ways (Escape twice, Hide called
            // directly, Escape again), and each close must remove it before it is opened for the
            // real start.
            Game.Run("--development", Menu("click NewGameButton", "click TribeTile_Keepers", "type LevelGeneratorSeedInputField 555", "click IsPrologueToggle",
                "choose LevelGeneratorDropdown 2", "click StartNewGameButton", "key Escape", "click StartNewGameButton", "key Escape",
                (Action)(() => Assert.False(GameObject.Find("StartNewGameWindow"))), "click StartNewGameButton", (Action)(() => GameObject.Find("StartNewGameWindow").GetComponent<PCUIStartNewGameController>().Hide()),
                "click StartNewGameButton", "key Escape", (Action)(() => Assert.False(GameObject.Find("StartNewGameWindow"))), "click StartNewGameButton", "click StartLevelGeneratorButton", "wait 250"));
            // This path must carry the seed and tribe through but turn the intro off.
            Assert.Equal(("Arid", 555, false, "Keepers"), (Generator.CurrentMapRulesetAsset.Data.ID, Generator.CurrentBaseSeed, Intro,
                Asset<PCCitizenManager>("Managers/PCCitizenManager").GetActiveTribes().Single().Asset.Data.ID));
        }

        [Fact]
        public void ModsMenuSwitchesModsAndASaveWithAMissingModIsRefused()
        {
            string data = Game.NewDataFolder();
            Folder(data, "Mods/Alpha");
            File.WriteAllText(Path.Combine(Folder(data, "Mods/Beta"), "description.txt"), "More water\n");
            string output = Game.RunIn(data, "", Menu("click ModsButton", (Action)(() => Assert.Equal(new[] { true, false },
                new[] { "ModRow_Alpha", "ModRow_Beta" }.Select(row => GameObject.Find(row).GetComponent<PCModViewModel>().ShowSeparator))), "click ModRow_Alpha/ActivateToggle", "click ModRow_Beta/ActivateToggle",
                "click ModRow_Alpha/DisableToggle", "click ModRow_Beta/SelectToggle", "click ShowActiveModsToggle", "wait 1", "screen", "click ActivateModsButton", "screen"));
            Assert.Matches("text ModName \"Beta\"\n.*ModDescription \"More water\"\n.*ModName \"Beta\"(.|\n)*Active mods: \\[Beta\\]\nscreen: button ContinueButton", output);
            Assert.DoesNotContain("Alpha", output);
            File.WriteAllText(Path.Combine(Folder(data, "Saves"), "QuickSave.json"), "{\"Meta\": {\"Mods\": \"Beta;Gamma\"}, \"Roots\": []}");
            output = Game.RunIn(data, "", Menu("click ContinueButton", "wait 5"));
            Assert.True(output.Contains("[Error] Mods are not available!") && !output.Contains("PCLoadingScreenManager.Show"));
        }
    }
}
