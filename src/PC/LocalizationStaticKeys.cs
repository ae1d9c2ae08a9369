/*
 * Each constant's value is the same text as its name. Referring to a constant instead of a literal
 * turns a misspelled term into a compile error. The prefix before the first underscore groups the
 * terms by the view or category they belong to.
 */
namespace PC
{
	/// <summary>
	/// Localization terms the code names.
	/// </summary>
	public static class LocalizationStaticKeys
	{
		/// <summary>
		/// These are the six loading-screen labels, and the order of the lines here says nothing
		/// about the order of the loading stages.
		/// </summary>
		public const string PAUSEMENUVIEW_LoadingScreen_StartLoading_Label = "PAUSEMENUVIEW_LoadingScreen_StartLoading_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_ActivatingScenes_Label = "PAUSEMENUVIEW_LoadingScreen_ActivatingScenes_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_FinalizeLoading_Label = "PAUSEMENUVIEW_LoadingScreen_FinalizeLoading_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_LoadingSave_Label = "PAUSEMENUVIEW_LoadingScreen_LoadingSave_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_LoadingScenes_Label = "PAUSEMENUVIEW_LoadingScreen_LoadingScenes_Label";
		public const string PAUSEMENUVIEW_LoadingScreen_UnloadingScenes_Label = "PAUSEMENUVIEW_LoadingScreen_UnloadingScenes_Label";
		/// <summary>
		/// Changing a value changes which term is named, while every call site still compiles
		/// unchanged.
		/// </summary>
		public const string ACTORSTITLES_IsChief_Title = "ACTORSTITLES_IsChief_Title";
		/// <summary>
		/// The on and off toggle labels are two separate terms and not one term with a state.
		/// </summary>
		public const string MODSELECTIONWINDOW_TurnOff_Toggle = "MODSELECTIONWINDOW_TurnOff_Toggle";
		public const string MODSELECTIONWINDOW_TurnOn_Toggle = "MODSELECTIONWINDOW_TurnOn_Toggle";
		/// <summary>
		/// There is one term for each difficulty category.
		/// </summary>
		public const string PAUSEMENUVIEW_DifficultyLevelCategory_Consumption = "PAUSEMENUVIEW_DifficultyLevelCategory_Consumption";
		public const string PAUSEMENUVIEW_DifficultyLevelCategory_Diseases = "PAUSEMENUVIEW_DifficultyLevelCategory_Diseases";
		public const string PAUSEMENUVIEW_DifficultyLevelCategory_PopulationMood = "PAUSEMENUVIEW_DifficultyLevelCategory_PopulationMood";
		public const string PAUSEMENUVIEW_DifficultyLevelCategory_Resources = "PAUSEMENUVIEW_DifficultyLevelCategory_Resources";
		/// <summary>
		/// Exactly four level terms follow the title, lvl1 to lvl4, so any further level needs its
		/// own constant.
		/// </summary>
		public const string PAUSEMENUVIEW_DifficultyLevel_Title = "PAUSEMENUVIEW_DifficultyLevel_Title";
		public const string PAUSEMENUVIEW_DifficultyLevel_lvl1 = "PAUSEMENUVIEW_DifficultyLevel_lvl1";
		public const string PAUSEMENUVIEW_DifficultyLevel_lvl2 = "PAUSEMENUVIEW_DifficultyLevel_lvl2";
		public const string PAUSEMENUVIEW_DifficultyLevel_lvl3 = "PAUSEMENUVIEW_DifficultyLevel_lvl3";
		public const string PAUSEMENUVIEW_DifficultyLevel_lvl4 = "PAUSEMENUVIEW_DifficultyLevel_lvl4";
		/// <summary>
		/// These are the main menu's button and section terms.
		/// </summary>
		public const string PAUSEMENUVIEW_MainMenuButton = "PAUSEMENUVIEW_MainMenuButton";
		public const string PAUSEMENUVIEW_MainMenu_Back = "PAUSEMENUVIEW_MainMenu_Back";
		public const string PAUSEMENUVIEW_MainMenu_Others = "PAUSEMENUVIEW_MainMenu_Others";
		public const string PAUSEMENUVIEW_MainMenu_Seed = "PAUSEMENUVIEW_MainMenu_Seed";
		public const string PAUSEMENUVIEW_MainMenu_PrologueTitle = "PAUSEMENUVIEW_MainMenu_PrologueTitle";
		public const string PAUSEMENUVIEW_MainMenu_PrologueYes = "PAUSEMENUVIEW_MainMenu_PrologueYes";
		public const string PAUSEMENUVIEW_MainMenu_PrologueNo = "PAUSEMENUVIEW_MainMenu_PrologueNo";
		/// <summary>
		/// This is the only tooltip term named here.
		/// </summary>
		public const string TOOLTIPDESCRIPTIONS_MapSeedDescription = "TOOLTIPDESCRIPTIONS_MapSeedDescription";
		/// <summary>
		/// This is the trait-source term for the leader.
		/// </summary>
		public const string TRAITSNAMES_TraitSource_Leader = "TRAITSNAMES_TraitSource_Leader";
	}
}
