/*
 * Runs whole game flows from the scenario loader in development mode, joining GameKit's shared
 * scripts (Generate, Play, DefaultGame) with Lines. Assertions read the log (scene-load lines
 * through ScenesStarted, and "screen:" dumps), files written into the data folder (saves,
 * telemetry, achievements) and manager state fetched as resource assets. Tests that touch files
 * create a fresh data folder so their save paths don't collide.
 */
using System;
using System.IO;
using System.Linq;
using PC.Commands;
using PC.Installers;
using PC.LevelGenerator;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using static Tests.GameKit;

namespace Tests
{
    /// <summary>The game's jobs, run from the start.</summary>
    public class GameJobsTests
    {
        [Fact]
        public void ScenarioLoaderStartsEveryKindOfGame()
        {
            string data = Game.NewDataFolder();
            // Starting from ruleset index 1, two increments and a decrement leave seed "1". Typing
            // -7 shows "0", and 3000000000 caps at "2147483647", the largest int. Seed 41 is then
            // started.
            string output = Game.RunIn(data, Loader, "wait 5", "screen", "click LevelGeneratorButton", "choose LevelGeneratorDropdown 1",
                "click IncrementSeedButton", "click IncrementSeedButton", "click DecrementSeedButton", "screen",
                "type LevelGeneratorSeedInputField -7", "screen", "type LevelGeneratorSeedInputField 3000000000", "screen",
                "type LevelGeneratorSeedInputField 41", "click StartLevelGeneratorButton", "wait 250");
            Assert.Contains("screen: button ScenarioButton_Prologue", output);
            Assert.Contains("screen: text Label \"DevTest\\n<size=14>(only in Development Build)</size>\"", output);
            Assert.Contains("screen: dropdown LevelGeneratorDropdown [1] Arid", output);
            Assert.Contains("screen: input LevelGeneratorSeedInputField \"1\"", output);
            Assert.Contains("screen: input LevelGeneratorSeedInputField \"0\"", output);
            Assert.Contains("screen: input LevelGeneratorSeedInputField \"2147483647\"", output);
            // The started seed must also reach the telemetry log in the data folder.
            Assert.Contains("state seed=\"41\"", File.ReadAllText(Path.Combine(data, "telemetry.log")));
            // Both lists are sorted, so only which scenes started is checked, not their order. The
            // Arid ruleset brings in the Canyon and Dunes squares.
            Assert.Equal(new[] { "PCGame", "PCMapSquare_Canyon", "PCMapSquare_Dunes", "PCLevelGenerator", "PCWorld", "PCUI" }.OrderBy(s => s),
                ScenesStarted(output).OrderBy(s => s));

            foreach ((string button, string scene) in new[] { ("StartButton", "PCTerrain_Default"), ("ArtGymButton", "PCArtGym") })
            {
                // Clicking each button twice must still start its scene exactly once.
                Assert.Single(ScenesStarted(Game.Run(Loader, "wait 5", "click " + button, "click " + button, "wait 200")), scene);
            }

            Assert.Contains("PCPrologue", ScenesStarted(Game.Run(Loader, "wait 5", "click ScenarioButton_Prologue", "wait 200")));
            // Without --development the DevTest scenario button must not be listed.
            Assert.DoesNotContain("ScenarioButton_DevTest", Game.Run("PCScenarioLoader", "wait 5", "screen"));
        }

        [Fact]
        public void LoadingScreenShowsProgressPromptAndIntro()
        {
            PCLoadingScreenManager manager = null;
            bool faded = false;
            // Time scale is zeroed before the start, and the loader scene must be gone 66 frames
            // later anyway, so the fade does not rely on scaled time. The scale is restored in the
            // same step.
            string output = Game.Run(Loader, "wait 5",
                (Action)(() => Time.timeScale = 0f), "click LevelGeneratorButton", "click StartLevelGeneratorButton", "wait 66",
                (Action)(() => (faded, Time.timeScale) = (!IsLoaded("PCScenarioLoader"), 1f)), "screen", "wait 200", "screen", "key Return", "wait 60", "screen");
            Assert.True(faded);
            Assert.Contains("screen: text LoadingPhaseLabel \"Loading the world\"", output);
            Assert.Matches("screen: slider LoadingSlider 0\\.[1-9]", output);
            Assert.Matches("screen: text Tip \"Tip: ", output);
            Assert.Contains("screen: text PressAnyButtonPrompt \"Press any key to continue\"", output);
            // From the moment the loading screen hides, the prompt must not appear in the log
            // again.
            Assert.DoesNotContain("PressAnyButtonPrompt", output.Substring(output.IndexOf("Hiding Loading Screen")));

            int introEnded = -1;
            // A new game from the menu shows the intro. The hook records the frame it ends on. 100
            // frames after the key the manager must still be active with no end recorded, and 120
            // frames later both must change.
            Game.Run("", MenuJobsTests.Menu("click NewGameButton", "click AcceptButton", (Action)(() =>
                (manager = Asset<PCLoadingScreenManager>("PCLoadingScreenManager")).OnIntroFinished += () => introEnded = Time.frameCount),
                "wait 250", "key Return", "wait 100", (Action)(() => Assert.True(manager.IsActive && introEnded < 0)), "wait 120"));
            Assert.True(introEnded > 0 && !manager.IsActive);
        }

        [Fact]
        public void NewGameLoadsScenesInOrderAndStartsTime()
        {
            int atPrompt = 0, beforeKey = 0, playing = 0;
            bool generated = false;
            // The tick read at the prompt and 60 frames later must match, so time is stopped while
            // the game waits for a key. After the key and a second of play, time must be at least
            // two ticks on.
            string output = Game.Run(Loader, Lines(Generate, new object[] { (Action)(() => (atPrompt, generated) = (TimeManager.CurrentTick, GameManager.IsGameByLevelGenerator(out _, out _))), "wait 60",
                (Action)(() => beforeKey = TimeManager.CurrentTick) }, Play, new object[] { (Action)(() => playing = TimeManager.CurrentTick) }));
            string[] scenes = ScenesStarted(output);
            Assert.Equal(new[] { "PCGame", "PCMapSquare_Forest", "PCMapSquare_Lake", "PCLevelGenerator", "PCWorld", "PCUI" }, scenes);
            string[] steps = { "PCGameManager.OnMainSceneInitialized", "PCGameManager.OnGameInitialization", "PCGameManager.LateInitialize",
                "PCGameManager.StartGame", "Waiting for any key pressed", "Hiding Loading Screen" };
            // Sorting the steps by where they first appear and getting the same array back proves
            // they logged in this order. A missing step would index at -1 and sort to the front.
            Assert.Equal(steps.OrderBy(output.IndexOf), steps);
            Assert.True(atPrompt == beforeKey && playing >= beforeKey + 2 && generated, $"ticks {atPrompt}, {beforeKey}, {playing}");
            Assert.Contains("PCLevelGeneratorController: map squares [PCMapSquare_Forest, PCMapSquare_Lake]", output);
            // The square's scene started loading but must not remain loaded once play runs.
            Assert.False(IsLoaded("PCMapSquare_Forest"));
        }

        [Fact]
        public void QuickSaveWritesMetaAndEveryRoot()
        {
            string data = Game.NewDataFolder();
            int roots = 0;
            Game.RunIn(data, Loader, Lines(Generate, Play, new object[] { "key F5", "wait 10", (Action)(() => roots = GameManager.GetRoots().Length) }));
            var save = ReadSave(data);
            var meta = save["Meta"];
            // Meta must hold exactly 15 keys, and the listed ones must record the quicksave flag,
            // the generator's default Temperate ruleset, seed 0, the squares and the bounds.
            Assert.Equal(15, meta.Count());
            Assert.Equal(("True", "PCLevelGenerator", "Temperate", "0", "PCMapSquare_Forest,PCMapSquare_Lake", "(0, 0, 63, 63)"),
                ((string)meta["Quicksave"], (string)meta["TerrainScene"], (string)meta["LevelGeneratorRulesetID"],
                    (string)meta["LevelGeneratorSeed"], (string)meta["LevelGeneratorMapSquares"], (string)meta["CurrentGameplayBounds"]));
            Assert.StartsWith("iVBORw0KGgo", (string)meta["MapScreenshot"]);
            // The save needs one root entry per game root, counted in the same run just after
            // saving.
            Assert.Equal(roots, save["Roots"].Count());
            Assert.Contains(save["Roots"], r => (string)r["$type"] == "PC.PCTimeManagerState" && (int)r["CurrentTick"] > 0);
        }

        [Fact]
        public void LoadRestoresTheSavedGame()
        {
            string data = Game.NewDataFolder();
            int afterLoad = -1;
            // Arid with seed 5 differs from the defaults, so the later load shows whether these
            // values came back.
            object[] arid = { "wait 5", "click LevelGeneratorButton", "choose LevelGeneratorDropdown 1", "type LevelGeneratorSeedInputField 5",
                "click StartLevelGeneratorButton", "wait 250" };
            // F5 saves, 120 frames of play move time on, and F9 loads that save back. The tick
            // after loading is captured.
            string output = Game.RunIn(data, Loader, Lines(arid, Play, new object[] { "key F5", "wait 120", "key F9", "wait 250",
                (Action)(() => afterLoad = TimeManager.CurrentTick) }));
            int saved = (int)ReadSave(data)["Roots"].First(r => (string)r["$type"] == "PC.PCTimeManagerState")["CurrentTick"];
            // The tick after F9 must equal the one in the saved time state, not the later one.
            Assert.Equal(saved, afterLoad);
            string[] squares = ScenesStarted(output).Where(s => s.StartsWith("PCMapSquare_")).ToArray();
            // After "Load Game..." only the saved pair of squares and the level-generator, world
            // and UI scenes start again, and PCGame does not.
            Assert.Equal(squares.Take(2).Concat(new[] { "PCLevelGenerator", "PCWorld", "PCUI" }), ScenesStarted(output.Substring(output.IndexOf("Load Game..."))));

            (string, int, int) loaded = default;
            // A fresh run loads the same save from the loader. The handler reads ruleset, seed and
            // tick the moment the game reports it has loaded.
            output = Game.RunIn(data, Loader, "wait 5", (Action)(() => GameManager.EventGameLoaded += () =>
            {
                var levelGenerator = Asset<PCLevelGeneratorManager>("Managers/PCLevelGeneratorManager");
                loaded = (levelGenerator.CurrentMapRulesetAsset.Data.ID, levelGenerator.CurrentBaseSeed, TimeManager.CurrentTick);
            }), "click LoadButton", "wait 250");
            Assert.Equal(("Arid", 5, saved), loaded);
            Assert.Equal(squares.Take(2), ScenesStarted(output).Where(s => s.StartsWith("PCMapSquare_")));
            Assert.Contains("Hiding Loading Screen", output);
        }

        [Fact]
        public void BackToMainMenuAndExit()
        {
            // Going back to the main menu must unload every game scene and leave no game roots.
            Game.Run(Loader, Lines(Generate, Play, new object[] { "key Escape", "click MainMenuButton", "wait 20",
                (Action)(() => Assert.DoesNotContain(new[] { "PCGame", "PCWorld", "PCUI", "PCLevelGenerator" }, IsLoaded)) }));
            Assert.True(IsLoaded("PCMainMenu_New"));
            Assert.Empty(GameManager.GetRoots());

            Game.Run(Loader, Lines(Generate, Play, new object[] { "key Escape", "click ExitButton", "wait 20", "screen" }));
            Assert.True(Engine.QuitRequested);
            // Exiting from a running game must request quit, clear the roots and leave no game
            // started.
            Assert.True(GameManager.GetRoots().Length == 0 && !GameManager.IsGameStarted());
        }

        [Fact]
        public void UnreadableSaveGoesBackToMenuOnEsc()
        {
            string data = Game.NewDataFolder();
            Directory.CreateDirectory(Path.Combine(data, "Saves"));
            // A file that is not JSON stands in the quicksave's place.
            File.WriteAllText(SavePath(data), "{ not json");
            // Return must not dismiss the error prompt, and Esc must go back to the menu, with no
            // game roots left behind.
            string output = Game.RunIn(data, Loader, "wait 5", "click LoadButton", "wait 200", "screen", "key Return", "wait 2", "key Escape", "wait 5");
            Assert.Contains("screen: text LoadingErrorPrompt \"The save can't be loaded. Press Esc to go back.\"", output);
            Assert.DoesNotContain("Hiding Loading Screen", output);
            Assert.True(IsLoaded("PCMainMenu_New"));
            Assert.Empty(GameManager.GetRoots());
        }

        [Fact]
        public void GameOverAndStoryCompleteReportTheMission()
        {
            string data = Game.NewDataFolder();
            // The console starts the epilogue and then runs RemoveAll. The telemetry must log two
            // mission events: the first not game over, the second game over. The achievement file
            // must name the one asserted.
            Game.RunIn(data, Loader, Lines(DefaultGame, new object[] { "> StartChapterWithId Epilogue", "> RemoveAll" }));
            string[] missions = File.ReadAllLines(Path.Combine(data, "telemetry.log")).Where(l => l.StartsWith("event mission ")).ToArray();
            Assert.Equal(2, missions.Length);
            Assert.Contains("\"gameOver\":false", missions[0]);
            Assert.Contains("\"gameOver\":true", missions[1]);
            Assert.Contains("ach_leaders_of_men", File.ReadAllText(Path.Combine(data, "steam_achievements.json")));

            // After the SetCitizensInTribeTo command, starting the epilogue must log the chapter
            // but not that achievement.
            string output = Game.Run(Loader, Lines(DefaultGame, new object[] { "> SetCitizensInTribeTo 1 1", "> StartChapterWithId Epilogue" }));
            Assert.True(output.Contains("Story chapter started: Epilogue") && !output.Contains("ach_leaders_of_men"));
        }

        [Fact]
        public void SaveAndLoadCommandsUseTestSave()
        {
            string data = Game.NewDataFolder();
            bool saved = false, loaded = false;
            Game.RunIn(data, Loader, Lines(Generate, Play, new object[]
            {
                (Action)(() =>
                {
                    // Setting a distinct tick before saving lets the final assertion show that the
                    // load command restored the saved state.
                    TimeManager.GetState().CurrentTick = 1234;
                    GameManager.GetGenericFactory().Create<PCGameSaveCommand>().Run(() => saved = true);
                }),
                "wait 5",
                (Action)(() => GameManager.GetGenericFactory().Create<PCGameLoadCommand>().Run(() => loaded = true)),
                "wait 20",
            }));
            Assert.True(saved && loaded);
            // The commands must use their own TestSave file rather than the quicksave.
            Assert.True(File.Exists(SavePath(data, "TestSave")));
            Assert.Equal(1234, TimeManager.GetState().CurrentTick);
        }
    }
}
