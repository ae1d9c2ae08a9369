namespace PC
{
	public static class PCUserPrefsKeys
	{
		/// <summary>
		/// True when the player turned the tutorial off.
		/// </summary>
		public const string OnboardingSkippedKey = "OnboardingSkipped";
	}
}
