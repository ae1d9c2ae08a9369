/*
 * Holds the player's new-game choices and turns them into a level-generator start on the game
 * starter. It then shows the loading screen and, once that screen is shown, records the seed to
 * telemetry and hands control back to the main menu window.
 */
using PC.Citizens;
using PC.LevelGenerator;
using PC.Scenarios;
using UnityEngine;
using PC.UI;
using Zenject;

namespace PC
{
	public class PCNewGameSettingsData
	{
		public PCCitizenTribeAsset StartingTribe;
		public DifficultyLevel DifficultyLevel;
		public int Seed;
		public bool ShowPrologue;
		public PCScenarioAsset ScenarioAsset;
	}

	public class PCSetNewGameController : MonoBehaviour
	{
		public PCNewGameSettingsData NewGameSettingsData = new PCNewGameSettingsData();

		[SerializeField] PCLevelGeneratorManager LevelGeneratorManager;
		[Inject] PCTelemetryManager TelemetryManager;
		
		PCMapRulesetAsset LevelGeneratorRuleset;
		
		public void StartGame()
		{
			// Only special scenarios pass their ID on; every other scenario type starts with an
			// empty scenario ID.
			string scenarioId =
				NewGameSettingsData.ScenarioAsset.Data.ScenerioType == PCDataScenariosTuple.EScenerioType.SPECIAL_SCENARIO
					? NewGameSettingsData.ScenarioAsset.Data.ID
					: "";
			LevelGeneratorRuleset = LevelGeneratorManager.MapRulesetSet.GetAssets()
				.Find(r => r.Data.ID.Equals(NewGameSettingsData.ScenarioAsset.Data.MapRuleset));
			MainMenuWindowController.GameStarter.SetLevelGenerator(LevelGeneratorRuleset, NewGameSettingsData.Seed, scenarioId); 
			MainMenuWindowController.LoadingScreenManager.Show(OnShowDone, true);
		}

		void OnShowDone()
		{
			if (TelemetryManager.HostIsInitialized) {
				// The seed is sent wrapped in quotes, so a seed of 42 is sent as "42" with the
				// quote marks included.
				TelemetryManager.TrySetState("seed", $"\"{NewGameSettingsData.Seed}\"");
			}
			
			MainMenuWindowController.OnShowDone();
		}
		
		[SerializeField] public PCUIMainMenuWindowController MainMenuWindowController;
	}
}
