using System;

namespace PC
{
	/// <summary>
	/// Process-wide flags of the running session and of the save being loaded.
	/// </summary>
	public static class PCGameController
	{
		public static bool IsDuringGame { get; private set; }
		public static bool IsGameReloading { get; private set; }
		public static bool LoadGameIsFromTrunk { get; private set; }

		/// <summary>
		/// The revision the loaded save was made with, -1 without a loaded save.
		/// </summary>
		public static int LoadGameRevision { get; private set; } = -1;

		/// <summary>
		/// The gameplay bounds the loaded save had, or null.
		/// </summary>
		public static Tuple<int, int, int, int> LoadLastGameplayBounds { get; private set; }

		public static void SetIsDuringGame(bool isDuringGame) => IsDuringGame = isDuringGame;
		public static void SetGameReloading(bool isReloading) => IsGameReloading = isReloading;
		public static void SetLoadGameIsFromTrunk(bool isFromTrunk) => LoadGameIsFromTrunk = isFromTrunk;
		public static void SetLoadGameRevision(int revision) => LoadGameRevision = revision;
		public static void SetLoadLastGameplayBounds(Tuple<int, int, int, int> bounds) => LoadLastGameplayBounds = bounds;
	}
}
