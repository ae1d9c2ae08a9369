using System;
using PC.GameEvents;
using PC.Statistics;

namespace PC
{
	/// <summary>
	/// The game manager as the menus and the console see it.
	/// </summary>
	public interface IGameManager
	{
		event Action EventGameReadyToPlay;
		string GetQuickSaveID { get; }
		bool IsGameReadyToPlay();
		void RemoveOnGameReadyToPlayListenerIfWasInvoked(Action listener);
		PCGameEventsFlagsController FlagsController();
		PCStatisticsManager StatisticsManager();
		PCDailyLogsManager DailyLogsManager();
		void ExitGame(bool gameNotLoaded = false);
	}

	/// <summary>
	/// Receives the main scene's lifecycle and the scene objects that wait for the game to initialize.
	/// </summary>
	public interface ISceneInitializator
	{
		void OnMainSceneInitialized();
		void OnMainSceneDestroyed();
		void RegisterToInitialize(ISceneInitializable initializable);
	}

	/// <summary>
	/// A scene object initialized once the game is.
	/// </summary>
	public interface ISceneInitializable
	{
		void TryInitialize();
	}
}
