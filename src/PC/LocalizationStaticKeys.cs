namespace PC
{
	/// <summary>
	/// Localization terms the code names.
	/// </summary>
	public static class LocalizationStaticKeys
	{
		public const string PAUSEMENUVIEW_LoadingScreen_StartLoading_Label = "PAUSEMENUVIEW_LoadingScreen_StartLoading_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_ActivatingScenes_Label = "PAUSEMENUVIEW_LoadingScreen_ActivatingScenes_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_FinalizeLoading_Label = "PAUSEMENUVIEW_LoadingScreen_FinalizeLoading_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_LoadingSave_Label = "PAUSEMENUVIEW_LoadingScreen_LoadingSave_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_LoadingScenes_Label = "PAUSEMENUVIEW_LoadingScreen_LoadingScenes_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_UnloadingScenes_Label = "PAUSEMENUVIEW_LoadingScreen_UnloadingScenes_Label";
	}
}
