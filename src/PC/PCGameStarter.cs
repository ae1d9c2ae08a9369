/*
 * Builds the command that decides which kind of scene the game starts into, then runs it. Each Set
 * method replaces the stored command with a fresh one from the factory and fills only the fields
 * its mode needs, so settings from an earlier Set call never carry over. Run forwards to whichever
 * command was set last, so one of the Set methods must be called before Run.
 */
using UnityEngine;
using PC.Commands;
using PC.LevelGenerator;

namespace PC
{
    [CreateAssetMenu(fileName = "PCGameStarterManager", menuName = "PC/GameStarter")]
    public class PCGameStarter : VM.VMSerializableScriptableObject
    {
        PCGameStartCommand GameStartCommand;
        PCGameStartCommand CreateGameStartCommand()
        {
            return GenericFactory.Create<PCGameStartCommand>();
        }

        public void SetLoad(bool waitForUserInput = false)
        {
            GameStartCommand = CreateGameStartCommand();
            GameStartCommand.SceneTypeToRun = PCGameStartCommand.ESceneType.LoadGame;
            GameStartCommand.WaitForUserInput = waitForUserInput;
        }

        /// <summary>
        /// WaitForUserInput is not assigned here, so it keeps whatever value the factory-created
        /// command starts with.
        /// </summary>
        public void SetSpecialScenarioLevel(string scenarioId)
        {
            GameStartCommand = CreateGameStartCommand();
            GameStartCommand.SceneTypeToRun = PCGameStartCommand.ESceneType.SpecialScenarioScene;
            GameStartCommand.ScenarioId = scenarioId;
        }

        public void SetDefaultGame()
        {
            GameStartCommand = CreateGameStartCommand();
            GameStartCommand.SceneTypeToRun = PCGameStartCommand.ESceneType.None;
        }

        public void SetArtGym()
        {
            GameStartCommand = CreateGameStartCommand();
            GameStartCommand.SceneTypeToRun = PCGameStartCommand.ESceneType.ArtGym;
        }

        public void SetLevelGenerator(PCMapRulesetAsset levelGeneratorRuleset, int levelGeneratorSeed, string scenarioId = "")
        {
            GameStartCommand = CreateGameStartCommand();
            GameStartCommand.LevelGeneratorRuleset = levelGeneratorRuleset;
            GameStartCommand.LevelGeneratorSeed = levelGeneratorSeed;
            GameStartCommand.SceneTypeToRun = PCGameStartCommand.ESceneType.LevelGenerator;
            GameStartCommand.ScenarioId = scenarioId;
            // Unlike SetLoad, this mode always waits for user input, and an empty scenarioId is
            // passed through as it is.
            GameStartCommand.WaitForUserInput = true;
        }

        public void Run(bool showLoadingScreen, string quickSaveId)
        {
            GameStartCommand.Run(showLoadingScreen, quickSaveId);
        }
    }
}
