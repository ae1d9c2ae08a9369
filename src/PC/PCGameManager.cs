/*
 * Keeps references to the game's subsystem managers and runs one play session from start to
 * finish: pre-initialization, initialization, late initialization and start, then saving, loading
 * and teardown. PreInitialize fills RuntimeStateByType with the per-session state objects, and
 * GetRoots and GetRoot expose that dictionary to serialization. A new game goes
 * OnMainSceneInitialized, then PreInitialize, then GameInitialize (run through the start command's
 * callback), then GameLateInitialize, which ends in StartGame. A load goes the other way:
 * BeforeLoadData tears the session down and pre-initializes again, and OnGameLoaded finishes the
 * job in place of GameInitialize. The GameInitialized and GameDisposing flags, the blocking-save
 * list and the static Watch are shared across these paths and control what CanSave, CanLoad and
 * RegisterToInitialize allow.
 */
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using PC.Mods;
using PC.TechTree;
using PC.WorldView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VM;
using VM.BuildData;
using Zenject;
using PC.Traits;
using PC.Actors;
using PC.Buildings;
using PC.Citizens;
using PC.Citizens.Needs;
using PC.Commands;
using PC.GameEvents;
using PC.Installers;
using PC.LevelGenerator;
using PC.Localization;
using PC.Logistics;
using PC.Onboarding;
using PC.Quests;
using PC.SaveLoad;
using PC.StoryChapters;
using PC.TerrainGrid;
using I2.Loc;
using PC.Achievements;
using PC.Audio;
using PC.ContentLock;
using PC.ContentUnit;
using PC.Laws;
using PC.Notifications;
using PC.PCInput;
using PC.Positions;
using PC.Scenarios;
using PC.Statistics;
using PC.Tokens;
using PC.UI;
using Application = UnityEngine.Application;

namespace PC
{
	/// <summary>
	/// As an ISerializableRootsProvider, this asset's serialized roots are exactly the values in
	/// RuntimeStateByType. Anything not registered there during pre-initialization is not handed
	/// out by GetRoots or GetRoot.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/GameManager", fileName = "PCGameManager")]
	public class PCGameManager : VMRoot, ISerializableRootsProvider, IGameManager, ISceneInitializator
	{
		/// <summary>
		/// InvokeStoryComplete calls this event without a null check, so it must be assigned on the
		/// asset.
		/// </summary>
		public VMEventVoid CoreEventStoryComplete;

		/// <summary>
		/// Listed first by GetModableManagers; TryFixTerrainSize also reads MapSquaresSize from it.
		/// </summary>
		[SerializeField, InjectOptional] public PCDefaults Defaults;

		/// <summary>
		/// Supplies the two checksum strings written into every save's metadata.
		/// </summary>
		[SerializeField] private VMSerializationAssetDatabase AssetDatabase;
		/// <summary>
		/// Its RevisionNumber is stored in the save metadata next to the scenario's creation
		/// revision.
		/// </summary>
		[SerializeField] public VMBuildData BuildData;
		/// <summary>
		/// HasActiveLoadingScreen null-checks this field, but CanLoadWithLog, CallGameStarting and
		/// HandleLoadingError use it directly.
		/// </summary>
		[SerializeField, InjectOptional] public PCLoadingScreenManager LoadingScreenManager;
		[SerializeField, InjectOptional] public PCTimeManager TimeManager;
		[SerializeField, InjectOptional] public PCScenarioManager ScenarioManager;
		[SerializeField, InjectOptional] private PCLevelGeneratorManager LevelGeneratorManager;
		[SerializeField, InjectOptional] private PCContentLockManager ContentLockManager;
		[SerializeField, InjectOptional] private PCResourceManager ResourceManager;
		[SerializeField] private PCBuildingModesManager BuildingModesManager;
		[SerializeField, InjectOptional] public PCBuildingManager BuildingManager;
		[SerializeField, InjectOptional] public PCActorsManager ActorsManager;
		[SerializeField, InjectOptional] public PCStoryChaptersManager StoryChaptersManager;
		[SerializeField, InjectOptional] public PCContentUnitManager ContentUnitManager;
		[SerializeField, InjectOptional] public PCOnboardingSequenceManager OnboardingSequenceManager;
		[SerializeField, InjectOptional] public PCCitizenTribePresetDetailsManager TribePresetDetailsManager;
		[SerializeField, InjectOptional] public PCConditionalKeysManager ConditionalKeysManager;
		[SerializeField, InjectOptional] public LocalizationManagerState LocalizationManagerState;
		[SerializeField] private PCPointOfInterestManager PointOfInterestManager;
		[SerializeField] private PCBuildingDerelictModulesDataManager DerelictsManager;
		[SerializeField] private PCResourceDepositSpawnersManager ResourceDepositSpawnersManager;
		[SerializeField] private PCTilesDefinitionsManager TilesDefinitionsManager;
		[SerializeField] private PCStructureStatesDataManager StructureStatesDataManager;
		[SerializeField, InjectOptional] public PCLogisticManager LogisticManager;
		[SerializeField, InjectOptional] public PCCitizenManager CitizenManager;
		[SerializeField, InjectOptional] public PCClusterManager ClusterManager;
		[SerializeField, InjectOptional] public PCCitizenNeedsDataManager NeedsDataManager;
		/// <summary>
		/// This is a runtime manager: PreInitializeManagers registers it under its own type,
		/// DisposeGame destroys it, and RebindRuntimeManagers replaces it with a new instance.
		/// </summary>
		[field: SerializeField, InjectOptional]
		public PCElectricityGridsManager ElectricityGridsManager {get; private set;}
		[SerializeField, InjectOptional] private PCResourceDepositManager ResourceDepositManager;
		[SerializeField, InjectOptional] private PCTerrainGridManager TerrainGridManager;
		[SerializeField, InjectOptional] private PCTerrainGridSelectionManager TerrainGridSelectionManager;
		/// <summary>
		/// This and the next three request managers are replaced in PreInitializeManagers by newly
		/// created instances, so the serialized values only last until pre-initialization.
		/// </summary>
		[SerializeField, InjectOptional] public PCConstructionsRequestsManager ConstructionsRequestsManager;
		[SerializeField, InjectOptional] public PCScavengeRequestsManager ScavengeRequestsManager;
		[SerializeField, InjectOptional] public PCExploreRequestsManager ExploreRequestsManager;
		[SerializeField, InjectOptional] public PCEventRequestsManager EventRequestsManager;
		/// <summary>
		/// Assigned in PreInitializeManagers as a PCResourceRequestManager bound under this
		/// interface type.
		/// </summary>
		[SerializeField, InjectOptional] private IResourceRequestManager ResourceRequestManager;
		[SerializeField, InjectOptional] public PCNotificationManager NotificationManager;
		[SerializeField, InjectOptional] public PCWaterManager WaterManager;
		[SerializeField, InjectOptional] public PCDepositGroupManager DepositGroupManager;
		[SerializeField, InjectOptional] public PCViewManager ViewManager;
		[SerializeField, InjectOptional] public PCFormulaManager FormulaManager;
		[SerializeField, InjectOptional] public PCTechTreeManager TechTreeManager;
		[SerializeField, InjectOptional] public PCTraitsManager TraitsManager;
		[SerializeField, InjectOptional] public PCLawManager LawManager;
		[SerializeField, InjectOptional] public PCQuestManager QuestManager;
		/// <summary>
		/// This field and the runtime managers declared below it are registered in
		/// RuntimeStateByType as they are, destroyed in DestroyRuntimeManagers, and recreated by
		/// RebindRuntimeManagers.
		/// </summary>
		[SerializeField, InjectOptional] public PCCitizenScheduleManager CitizenScheduleManager;
		[SerializeField, InjectOptional] private PCDayPhaseSettingsManager DayPhaseSettingsManager;
		[SerializeField, InjectOptional] private PCCitizenTribeRelationManager CitizenTribeRelationManager;
		[SerializeField, InjectOptional] private PCCitizenInfluenceManager CitizenInfluenceManager;
		[SerializeField, InjectOptional] private PCGameEventsFlagsController GameEventsFlagsController;
		[SerializeField, InjectOptional] private PCGameEventsLagsController GameEventsLagsController;
		[SerializeField, InjectOptional] private PCExecutorsManager ExecutorsManager;
		[SerializeField, InjectOptional] private PCPositionChangeCommandManager PositionChangeCommandManager;
		[SerializeField, InjectOptional] private PCUsageSlotsManager UsageSlotsManager;
		[SerializeField, InjectOptional] private PCTokensManager TokensManager;
		/// <summary>
		/// RebindEvents subscribes the quick save and quick load handlers here. If this is null,
		/// the onboarding subscriptions are skipped as well.
		/// </summary>
		[SerializeField, InjectOptional] private IInputManager InputManager;
		[SerializeField, InjectOptional] public PCSaveSlotsManager SaveSlotsManager;
		[SerializeField, InjectOptional] public PCModsManager ModsManager;
		[Inject] public VMSerializationController Controller;
		[Inject] private PCGameEventsManager GameEventsManager;
		[Inject] private PCTelemetryManager TelemetryManager;
		[Inject] private PCCoroutineManager CoroutineManager;
		[Inject] private PCCitizenLeadersCommentsManager LeadersCommentsManager;
		[InjectOptional] private PCAchievementsManager AchievementsManager;
		[InjectOptional] private PCScreenshotManager ScreenshotManager;
		[InjectOptional] private PCAudioManager AudioManager;
		[InjectOptional] private PCResultDescriptionManager ResultDescriptionManager;
		/// <summary>
		/// A new start command is created for each launch, load or return to the main menu.
		/// SetGameStartCommand destroys the previous one before the field points at the new one.
		/// </summary>
		[SerializeField] private PCGameStartCommand GameStartCommand;
		/// <summary>
		/// A save command exists only while a save runs: SavingProcessCoroutine creates it and
		/// OnSaveCompleted destroys it and sets the field back to null.
		/// </summary>
		[SerializeField] private VMGameSaveCommand GameSaveCommand;

		/// <summary>
		/// Set to true at the end of GameInitialize and at the start of OnGameLoaded. Set to false
		/// by ResetFields, DisposeGame and the start of GameInitialize. CanSave and
		/// RegisterToInitialize check it.
		/// </summary>
		private bool GameInitialized;
		/// <summary>
		/// True only while DisposeGame is running.
		/// </summary>
		private bool GameDisposing;
		/// <summary>
		/// Holds the running save coroutine so that a new Save call, or save completion, can cancel
		/// it.
		/// </summary>
		private IEnumerator SavingCoroutine;

		/// <summary>
		/// Started during subsystem registration and stopped in StartGame to log total startup
		/// time. Each save replaces it with a new stopwatch to time that save.
		/// </summary>
		private static System.Diagnostics.Stopwatch Watch = new System.Diagnostics.Stopwatch();

		[field: SerializeField, JsonIgnore] public event Action OnGameInitialized;
		[field: SerializeField, JsonIgnore] public event Action OnGameLateInitialized;
		[field: SerializeField, JsonIgnore] public event Action OnGameStarted;
		[field: SerializeField, JsonIgnore] public event Action EventGameLoaded;
		[field: SerializeField, JsonIgnore] public event Action EventGameStarting;
		/// <summary>
		/// Fired once per session: InvokeEventGameReadyToPlay clears its listeners right after
		/// invoking them.
		/// </summary>
		[field: SerializeField, JsonIgnore] public event Action EventGameReadyToPlay;
		[field: SerializeField, JsonIgnore] public event Action EventBeforeGameSaved;
		[field: SerializeField, JsonIgnore] public event Action EventAfterGameSaved;
		[field: SerializeField, JsonIgnore] public event Action EventAfterGameSaveCompleted;
		[field: SerializeField, JsonIgnore] public event Action EventGameOver;

		[SerializeField] public string MainScene { get; private set; }
		[SerializeField] public bool StartArchTestInBuild { get; private set; }
		/// <summary>
		/// Set only by SetTerrainScene with a non-empty name. Written into save metadata, where it
		/// is an empty string if never set.
		/// </summary>
		public string TerrainScene { get; private set; } = "";
		[SerializeField] public string DefaultTerrainScene { get; private set; }
		[SerializeField] public string WorldScene { get; private set; }
		[SerializeField] public string UIScene { get; private set; }
		[SerializeField] public string ArchTestScene { get; private set; }
		[SerializeField] public string ArchGymScene { get; private set; }
		[SerializeField] public string LevelGeneratorScene { get; private set; }
		[SerializeField] public string MapSquaresScene { get; private set; }
		[SerializeField] public string ScenarioLoaderScene { get; private set; }
		[SerializeField] public string MainMenuScene { get; private set; }
		[SerializeField] public PCArchTestController PCArchTestControllerPrefab { get; private set; }

		[SerializeField] public PCStatisticsManager StatisticsManager { get; private set; }
		[SerializeField] public PCDailyLogsManager DailyLogsManager { get; private set; }

		/// <summary>
		/// Keyed by type and filled with Dictionary.Add, so registering the same type twice in one
		/// pre-initialization throws. Pre-initialized managers use their state type as the key;
		/// request managers use their concrete type.
		/// </summary>
		[SerializeField] private Dictionary<Type, VMSerializableScriptableObject> RuntimeStateByType =
			new Dictionary<Type, VMSerializableScriptableObject>();

		/// <summary>
		/// Objects registered before GameInitialize finishes wait here; InitializeInitializables
		/// runs them and then empties the list.
		/// </summary>
		private List<ISceneInitializable> objectsToInitialize = new List<ISceneInitializable>();
		/// <summary>
		/// A list, not a set: adding the same element twice needs two StopBlockSaveByElement calls
		/// before CanSave stops reporting the block.
		/// </summary>
		private List<object> BlockingSaveObjectsList = new List<object>();

		/// <summary>
		/// Reads from LevelGeneratorManager on every access, so it reflects that manager's current
		/// base seed.
		/// </summary>
		public int Seed => LevelGeneratorManager.CurrentBaseSeed;

		/// <summary>
		/// Builds a new list on every call, in this fixed order. Any manager field that is
		/// unassigned appears as a null entry.
		/// </summary>
		public List<IModableManager> GetModableManagers()
		{
			return new List<IModableManager>
			{
				Defaults,
				ActorsManager,
				StoryChaptersManager,
				BuildingModesManager,
				DerelictsManager,
				PointOfInterestManager,
				BuildingManager,
				LeadersCommentsManager,
				NeedsDataManager,
				TribePresetDetailsManager,
				CitizenManager,
				GameEventsManager,
				ResourceManager,
				LawManager,
				LevelGeneratorManager,
				LogisticManager,
				OnboardingSequenceManager,
				QuestManager,
				ResourceDepositManager,
				ScenarioManager,
				ResourceDepositSpawnersManager,
				TechTreeManager,
				TilesDefinitionsManager,
				TokensManager,
				TraitsManager,
			};
		}

		public PCGameStartCommand GetGameStartCommand()
		{
			return GameStartCommand;
		}

		public VMGameSaveCommand GetGameSaveCommand()
		{
			return GameSaveCommand;
		}

		public void AddOnGameInitializedListener(Action listener)
		{
			OnGameInitialized += listener;
		}

		public void RemoveOnGameInitializedListener(Action listener)
		{
			OnGameInitialized -= listener;
		}

		public void AddOnGameLateInitializedListener(Action listener)
		{
			OnGameLateInitialized += listener;
		}

		public void RemoveOnGameLateInitializedListener(Action listener)
		{
			OnGameLateInitialized -= listener;
		}

		public void AddOnGameStartedListener(Action listener)
		{
			OnGameStarted += listener;
		}

		public void RemoveOnGameStartedListener(Action listener)
		{
			OnGameStarted -= listener;
		}

		/// <summary>
		/// The event is cleared after it fires, so after that this removal has nothing left to
		/// remove. Before that, it unsubscribes the listener.
		/// </summary>
		public void RemoveOnGameReadyToPlayListenerIfWasInvoked(Action listener)
		{
			EventGameReadyToPlay -= listener;
		}

		public bool IsGameInitialized()
		{
			return GameInitialized;
		}

		/// <summary>
		/// Runs at Unity's SubsystemRegistration stage, before the first scene loads, and starts
		/// the stopwatch that StartGame later stops. If no PCGameManager asset is loaded at that
		/// point, no fields are reset.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		static void ResetStaticFieldsOnGameStart()
		{
			Watch = new System.Diagnostics.Stopwatch();
			Watch.Start();
			PCGameManager gameManager = Resources.FindObjectsOfTypeAll<PCGameManager>().FirstOrDefault();

			if (gameManager)
			{
				gameManager.ResetFields();
			}
		}
		
		/// <summary>
		/// A start command is created only when none is running, so a launch already driven by a
		/// start command keeps its own. PreInitialize must run before GameInitialize is handed over
		/// as the callback, because GameInitialize uses the managers and states that PreInitialize
		/// creates.
		/// </summary>
		public void OnMainSceneInitialized()
		{
			Debug.Log("PCGameManager.OnMainSceneInitialized");

			if (GameStartCommand == null || !GameStartCommand.IsRunning)
			{
				StartInitialization();
			}

			PreInitialize();
			GameStartCommand.OnMainSceneInitialized(GameInitialize);
		}

		/// <summary>
		/// Clears listeners and flags, then releases unused assets and runs the garbage collector.
		/// </summary>
		public void OnMainSceneDestroyed()
		{
			Debug.Log("PCGameManager.OnMainSceneDestroyed");

			ResetFields();
			UnloadUnusedAssetsAndGC();
		}

		/// <summary>
		/// Clears the three initialization events, EventGameLoaded and EventGameReadyToPlay. The
		/// save events, EventGameStarting and EventGameOver are left as they are; DisposeGame
		/// clears the two save events.
		/// </summary>
		void ResetFields()
		{
			OnGameInitialized = null;
			OnGameLateInitialized = null;
			OnGameStarted = null;

			EventGameLoaded = null;
			EventGameReadyToPlay = null;

			GameInitialized = false;
			objectsToInitialize.Clear();
		}

		/// <summary>
		/// Starts with an empty dictionary so that the Add calls in PreInitializeManagers do not
		/// collide with keys from an earlier session.
		/// </summary>
		public void PreInitialize()
		{
			RuntimeStateByType.Clear();
			RuntimeStateByType = new Dictionary<Type, VMSerializableScriptableObject>();
			
			PreInitializeManagers();
			TryInitializeArchTest();
		}

		/// <summary>
		/// ViewManager must not be null here. DisposeGame sets it to null, and on a load
		/// RebindRuntimeManagers recreates it before this method runs. Each PreInitializeManager
		/// call below adds one dictionary entry keyed by that manager's state type.
		/// </summary>
		private void PreInitializeManagers()
		{
			PoolingManager.Initialize();
			ViewManager.PreInitialize(this);
			
			if (InputManager is PCInputManager pcInputManager)
			{
				pcInputManager.ResetEvents();
			}

			PreInitializeManager(ModsManager);
			PreInitializeManager(LevelGeneratorManager);
			PreInitializeManager(ScenarioManager);
			PreInitializeManager(TilesDefinitionsManager);
			PreInitializeManager(ContentLockManager);
			PreInitializeManager(ResourceManager);
			PreInitializeManager(PointOfInterestManager);
			PreInitializeManager(DerelictsManager);
			PreInitializeManager(TokensManager);
			PreInitializeManager(StructureStatesDataManager);
			PreInitializeManager(BuildingModesManager);
			PreInitializeManager(BuildingManager);
			PreInitializeManager(ActorsManager);
			PreInitializeManager(StoryChaptersManager);
			PreInitializeManager(ContentUnitManager);
			PreInitializeManager(OnboardingSequenceManager);
			PreInitializeManager(TribePresetDetailsManager);
			PreInitializeManager(ConditionalKeysManager);
			PreInitializeManager(LogisticManager);
			PreInitializeManager(CitizenManager);
			PreInitializeManager(ClusterManager);
			PreInitializeManager(ResourceDepositManager);
			PreInitializeManager(ResourceDepositSpawnersManager);
			PreInitializeManager(TimeManager);
			PreInitializeManager(TerrainGridManager);
			PreInitializeManager(TerrainGridSelectionManager);
			PreInitializeManager(NotificationManager);
			PreInitializeManager(DepositGroupManager);
			PreInitializeManager(GameEventsManager);
			PreInitializeManager(LeadersCommentsManager);
			PreInitializeManager(FormulaManager);
			PreInitializeManager(TechTreeManager);
			PreInitializeManager(TraitsManager);
			PreInitializeManager(LawManager);
			PreInitializeManager(QuestManager);
			PreInitializeManager(NeedsDataManager);
			PreInitializeManager(SaveSlotsManager);

			// The resource request manager is bound under IResourceRequestManager, while the other
			// four are bound under their own types.
			ResourceRequestManager = PreInitializeRequestManager<PCResourceRequestManager, IResourceRequestManager>();
			ConstructionsRequestsManager = PreInitializeRequestManager<PCConstructionsRequestsManager, PCConstructionsRequestsManager>();
			ScavengeRequestsManager = PreInitializeRequestManager<PCScavengeRequestsManager, PCScavengeRequestsManager>();
			ExploreRequestsManager = PreInitializeRequestManager<PCExploreRequestsManager, PCExploreRequestsManager>();
			EventRequestsManager = PreInitializeRequestManager<PCEventRequestsManager, PCEventRequestsManager>();

			// Statistics and daily logs get new instances for each session, created with this
			// asset as the factory argument, and are then registered under their types.
			StatisticsManager = GenericFactory.Create<PCStatisticsManager>(this);
			AddExistingManagerToRuntimeStateByType(typeof(PCStatisticsManager), StatisticsManager);
			
			DailyLogsManager = GenericFactory.Create<PCDailyLogsManager>(this);
			AddExistingManagerToRuntimeStateByType(typeof(PCDailyLogsManager), DailyLogsManager);
			
			// These runtime managers must exist at this point, since
			// AddExistingManagerToRuntimeStateByType reads their Parent. After DisposeGame they
			// stay null until RebindRuntimeManagers recreates them.
			AddExistingManagerToRuntimeStateByType(typeof(PCCitizenScheduleManager), CitizenScheduleManager);
			AddExistingManagerToRuntimeStateByType(typeof(PCCitizenTribeRelationManager), CitizenTribeRelationManager);
			AddExistingManagerToRuntimeStateByType(typeof(PCCitizenInfluenceManager), CitizenInfluenceManager);
			AddExistingManagerToRuntimeStateByType(typeof(PCGameEventsFlagsController), GameEventsFlagsController);
			AddExistingManagerToRuntimeStateByType(typeof(PCGameEventsLagsController), GameEventsLagsController);
			AddExistingManagerToRuntimeStateByType(typeof(PCExecutorsManager), ExecutorsManager);
			AddExistingManagerToRuntimeStateByType(typeof(PCPositionChangeCommandManager), PositionChangeCommandManager);
			AddExistingManagerToRuntimeStateByType(typeof(PCUsageSlotsManager), UsageSlotsManager);
			AddExistingManagerToRuntimeStateByType(typeof(PCElectricityGridsManager), ElectricityGridsManager);
			
			TryInitializeArchTest();
			// Subscriptions are made again on every pre-initialization; RebindEvents removes each
			// handler first, so this does not stack duplicates.
			RebindEvents();
		}

		/// <summary>
		/// Sets a parent only when the manager has none, so an existing parent is kept. The
		/// dictionary Add still throws if the type is already registered.
		/// </summary>
		private void AddExistingManagerToRuntimeStateByType(Type type, VMSerializableScriptableObject manager)
		{
			if (!manager.Parent)
			{
				manager.SetParent(this);
			}

			RuntimeStateByType.Add(type, manager);
		}

		/// <summary>
		/// Calls the manager's PreInitialize to get a new state object and registers that state
		/// under its type unless told not to. Then it parents the manager, not the state, to this
		/// asset.
		/// </summary>
		private void PreInitializeManager<TRuntimeState>(PCManagerWithState<TRuntimeState> manager, bool addToRuntimeStateByType = true)
			where TRuntimeState : VMSerializableScriptableObject
		{
			TRuntimeState runtimeState = manager.PreInitialize();

			if (addToRuntimeStateByType)
			{
				RuntimeStateByType.Add(typeof(TRuntimeState), runtimeState);
			}
			
			manager.SetParent(this);
		}

		/// <summary>
		/// TBindTo decides the type the factory binds the new instance to; the dictionary key is
		/// always the concrete TRequestManager type.
		/// </summary>
		private TRequestManager PreInitializeRequestManager<TRequestManager, TBindTo>() where TRequestManager : PCAbstractRequestsManager
		{
			var requestManager = GenericFactory.CreateAndBind<TRequestManager, TBindTo>(this, "RequestsManager");
			RuntimeStateByType.Add(typeof(TRequestManager), requestManager);
			return requestManager;
		}

		/// <summary>
		/// Creates and binds a new manager of type TManager and registers it in RuntimeStateByType
		/// under that type.
		/// </summary>
		private TManager PreInitializeRuntimeManager<TManager>() where TManager : VMSerializableScriptableObject
		{
			TManager manager = GenericFactory.CreateAndBind<TManager>();
			RuntimeStateByType.Add(typeof(TManager), manager);
			return manager;
		}

		/// <summary>
		/// Each field gets a new instance of its declared type, rebound in the factory. This
		/// includes ViewManager, which DisposeGame sets to null.
		/// </summary>
		private void RebindRuntimeManagers()
		{
			ViewManager = RebindRuntimeManager(ViewManager);
			CitizenScheduleManager = RebindRuntimeManager(CitizenScheduleManager);
			CitizenInfluenceManager = RebindRuntimeManager(CitizenInfluenceManager);
			CitizenTribeRelationManager = RebindRuntimeManager(CitizenTribeRelationManager);
			GameEventsFlagsController = RebindRuntimeManager(GameEventsFlagsController);
			GameEventsLagsController = RebindRuntimeManager(GameEventsLagsController);
			ExecutorsManager = RebindRuntimeManager(ExecutorsManager);
			PositionChangeCommandManager = RebindRuntimeManager(PositionChangeCommandManager);
			UsageSlotsManager = RebindRuntimeManager(UsageSlotsManager);
			ElectricityGridsManager = RebindRuntimeManager(ElectricityGridsManager);
			StatisticsManager = RebindRuntimeManager(StatisticsManager);
			DailyLogsManager = RebindRuntimeManager(DailyLogsManager);
		}

		/// <summary>
		/// Destroys each runtime manager at once and clears its field. ViewManager is not included;
		/// DisposeGame disposes it separately.
		/// </summary>
		private void DestroyRuntimeManagers()
		{
			DestroyImmediate(CitizenScheduleManager);
			CitizenScheduleManager = null;

			DestroyImmediate(CitizenInfluenceManager);
			CitizenInfluenceManager = null;

			DestroyImmediate(CitizenTribeRelationManager);
			CitizenTribeRelationManager = null;

			DestroyImmediate(GameEventsFlagsController);
			GameEventsFlagsController = null;

			DestroyImmediate(GameEventsLagsController);
			GameEventsLagsController = null;

			DestroyImmediate(ExecutorsManager);
			ExecutorsManager = null;

			DestroyImmediate(PositionChangeCommandManager);
			PositionChangeCommandManager = null;

			DestroyImmediate(UsageSlotsManager);
			UsageSlotsManager = null;

			DestroyImmediate(ElectricityGridsManager);
			ElectricityGridsManager = null;

			DestroyImmediate(StatisticsManager);
			StatisticsManager = null;
			
			DestroyImmediate(DailyLogsManager);
			DailyLogsManager = null;
		}

		/// <summary>
		/// The manager passed in is not reused; a new instance of TManager is created and rebound,
		/// and the caller stores it in the field.
		/// </summary>
		private TManager RebindRuntimeManager<TManager>(TManager manager) where TManager : VMSerializableScriptableObject
		{
			manager = GenericFactory.Create<TManager>();
			GenericFactory.Rebind(manager);
			return manager;
		}

		/// <summary>
		/// Tears down the current session so a new one can be built. Flags are cleared first, then
		/// registered states are destroyed, then static caches are emptied, then managers are reset
		/// or destroyed. It ends with a full garbage collection.
		/// </summary>
		public void DisposeGame()
		{
			// High background loading priority lets Unity's asynchronous loads run faster at the
			// cost of frame rate, which suits the loading that follows a dispose.
			Application.backgroundLoadingPriority = ThreadPriority.High;
			BlockingSaveObjectsList.Clear();

			GameInitialized = false;
			GameDisposing = true;

			PCGameController.SetIsDuringGame(false);
			PCGameController.SetLoadGameRevision(-1);
			PCGameController.SetLoadGameIsFromTrunk(false);
			PCGameController.SetLoadLastGameplayBounds(null);
			// Marks the game controller as reloading and resets its load parameters to their
			// default values: revision -1, not from trunk, no gameplay bounds.
			PCGameController.SetGameReloading(true);

			// All registered state objects are destroyed before the static caches below are
			// cleared.
			ClearRuntimeStateByType();

			EventBeforeGameSaved = null;
			EventAfterGameSaved = null;

			PCCitizenTribe.ClearCitizensList();
			PCLogisticRequest.ClearStaticEvent();
			PCWorldViewStructure.ClearStructuresMarkedToUpdatePrefabModificators();
			PCWorldObject.ClearStatics();
			PCResourceDepositInstance.ClearStatics();
			PCTerrainGridController.InputRaycastResultCache?.Clear();
			PCBuildingInstance.ClearStatics();
			PCBillboardLabel.ClearStatics();
			ClusterManager.Reset();

			TimeManager.Reset();
			if (ViewManager)
			{
				ViewManager.Dispose();
				ViewManager = null;
			}

			if (AudioManager)
			{
				AudioManager.Dispose();
			}

			DestroyRuntimeManagers();

			// Disposal is complete, so IsGameDisposing returns false again.
			GameDisposing = false;

			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// Disposes the session and then destroys the start command, using the same teardown as the
		/// other exit paths.
		/// </summary>
		public void OnApplicationQuit()
		{
			DisposeGame();
			SetGameStartCommand(null);
		}

		/// <summary>
		/// Parents are collected before each object is detached, so that after destruction their
		/// Children sets can drop entries that are now destroyed. SafeIsUnityNull catches both real
		/// nulls and destroyed Unity objects.
		/// </summary>
		private void ClearRuntimeStateByType()
		{
			HashSet<VMScriptableObject> parents = new HashSet<VMScriptableObject>();

			foreach (VMSerializableScriptableObject vmSerializableScriptableObject in RuntimeStateByType.Values)
			{
				if (vmSerializableScriptableObject.Parent)
				{
					parents.Add(vmSerializableScriptableObject.Parent);
				}
				
				vmSerializableScriptableObject.SetParent(null);
				vmSerializableScriptableObject.SetInternalDestroy();

				DestroyImmediate(vmSerializableScriptableObject);
			}

			RuntimeStateByType.Clear();
			RuntimeStateByType = new Dictionary<Type, VMSerializableScriptableObject>();

			foreach (VMScriptableObject vmScriptableObject in parents)
			{
				if (vmScriptableObject != null && vmScriptableObject.Children != null)
				{
					vmScriptableObject.Children.RemoveWhere(c => c.SafeIsUnityNull());
				}
			}
		}

		/// <summary>
		/// Gives this asset as parent to any registered state that has none, and leaves states that
		/// already have a parent alone.
		/// </summary>
		public void FixRuntimeStatesParent()
		{
			foreach (VMSerializableScriptableObject vmSerializableScriptableObject in RuntimeStateByType.Values)
			{
				if (!vmSerializableScriptableObject.Parent)
				{
					vmSerializableScriptableObject.SetParent(this);
				}
			}
		}

		/// <summary>
		/// CanSave already requires CanLoadWithLog to pass, so CanSave() || CanLoad() works out to
		/// CanLoad(). The result is true only in play mode, while initialized and not disposing,
		/// and when loading is allowed.
		/// </summary>
		private bool CanDispose()
		{
			return
				Application.isPlaying
				&& !GameDisposing
				&& GameInitialized
				&& (CanSave() || CanLoad());
		}

		public bool IsGameDisposing()
		{
			return GameDisposing;
		}

		/// <summary>
		/// The start command is created without this asset as a factory argument, but
		/// SetGameStartCommand still parents it to this asset.
		/// </summary>
		public void StartInitialization()
		{
			Debug.Log("PCGameManager.GameInitialize");
			SetGameStartCommand(GenericFactory.Create<PCGameStartCommand>());
		}
		
		/// <summary>
		/// Uses the existing singleton if there is one, otherwise a controller found in the loaded
		/// scenes. Only when both are missing does it instantiate the prefab: in the editor, once
		/// any of the prefab's scene names resolves to a scene that is not a sub-scene; in a build,
		/// only when StartArchTestInBuild is set. A controller obtained this way is kept across
		/// scene loads and initialized.
		/// </summary>
		private void TryInitializeArchTest()
		{
			PCArchTestController instance = PCArchTestController.Instance;

			if (instance == null)
			{
				instance = FindObjectOfType<PCArchTestController>();

				if (!instance)
				{
					if (Application.isEditor)
					{
						foreach (string sceneName in PCArchTestControllerPrefab.SceneNames)
						{
							if (!SceneManager.GetSceneByName(sceneName).isSubScene)
							{
								instance = Instantiate(PCArchTestControllerPrefab.gameObject).GetComponent<PCArchTestController>();
								break;
							}
						}
					}
					else if (StartArchTestInBuild)
					{
						instance = Instantiate(PCArchTestControllerPrefab.gameObject).GetComponent<PCArchTestController>();
					}
				}

				if (instance)
				{
					DontDestroyOnLoad(instance);
					instance.Initialize();
				}
			}
		}

		/// <summary>
		/// An already-set flag is only logged; initialization still runs from the start. The
		/// manager order is fixed. For example, CitizenManager.RefreshLeadersVsActorsReferences
		/// runs only after both CitizenManager and ActorsManager are initialized.
		/// </summary>
		public void GameInitialize()
		{
			if (GameInitialized)
			{
				Debug.LogError("Game was not exit properly!");
			}

			Debug.Log("PCGameManager.OnGameInitialization");
			GameInitialized = false;

			TilesDefinitionsManager.Initialize(this);
			LevelGeneratorManager.Initialize();
			ScenarioManager.Initialize();
			ContentLockManager.Initialize();
			ResourceManager.Initialize();
			PointOfInterestManager.Initialize(this);
			DerelictsManager.Initialize(this);
			TokensManager.Initialize(this);
			TraitsManager.Initialize();
			BuildingModesManager.Initialize(this);
			BuildingManager.Initialize();
			ElectricityGridsManager.Initialize(this);
			LogisticManager.Initialize();
			NeedsDataManager.Initialize(this);
			CitizenManager.Initialize();
			ClusterManager.Initialize();
			ResourceDepositManager.Initialize();
			ResourceDepositSpawnersManager.Initialize(this);
			ResourceRequestManager.Initialize(this);
			ConstructionsRequestsManager.Initialize(this);
			ScavengeRequestsManager.Initialize(this);
			ExploreRequestsManager.Initialize(this);
			EventRequestsManager.Initialize(this);
			NotificationManager.Initialize();
			DayPhaseSettingsManager.Initialize();
			WaterManager.Initialize();
			ViewManager.Initialize(this);
			GameEventsManager.Initialize();
			LeadersCommentsManager.Initialize();
			FormulaManager.Initialize();
			TechTreeManager.Initialize();
			LawManager.Initialize();
			QuestManager.Initialize();
			TerrainGridSelectionManager.Initialize();
			ActorsManager.Initialize();
			StoryChaptersManager.Initialize();
			ContentUnitManager.Initialize();
			OnboardingSequenceManager.Initialize();
			TribePresetDetailsManager.Initialize();
			ConditionalKeysManager.Initialize();

			// Save slots are initialized after every gameplay manager above.
			SaveSlotsManager.Initialize();

			LocalizationManagerState.Reset();
			StatisticsManager.Initialize();
			DailyLogsManager.Initialize();
			CitizenManager.RefreshLeadersVsActorsReferences();

			// The flag is set before the queued objects run, so a RegisterToInitialize call made
			// while they run calls TryInitialize at once instead of adding to the list being
			// iterated.
			GameInitialized = true;
			InitializeInitializables();
			OnGameInitialized?.Invoke();
		}

		/// <summary>
		/// Terrain steps are skipped when no terrain grid controller instance exists.
		/// OnGameLateInitialized fires after building, tech tree, terrain and cluster late setup,
		/// but before the citizen, law, event, trait, derelict and quest late setup. The method
		/// always ends by starting the game.
		/// </summary>
		public void GameLateInitialize()
		{
			Debug.Log("PCGameManager.LateInitialize");
			BuildingModesManager.LateInitialize();
			BuildingManager.LateInitialize();
			TechTreeManager.LateInitialize();
			PCTerrainGridController.Instance?.TerrainRegionAvailabilityController.SetRegions(false);
			PCTerrainGridController.Instance?.TerrainRegionAvailabilityController.SetClosedAreas();
			PCTerrainGridController.Instance?.TerrainGridFogOfWarController.RevealStartingTiles();
			ClusterManager.LateInitialize();

			OnGameLateInitialized?.Invoke();

			CitizenManager.LateInitialize();
			LawManager.LateInitialize();
			GameEventsFlagsController.LateInitialize();
			GameEventsLagsController.LateInitialize();
			TraitsManager.LateInitialize();
			DerelictsManager.LateInitialize();
			QuestManager.LateInitialize();
			// Scenario effects run last, after quest late initialization, and get the tribes plus
			// a copied list of the skipped quests.
			ScenarioManager.ExecuteEffects(CitizenManager.GetTribes(), QuestManager.GetState()._SkippedQuestsById.Values.ToList());

			StartGame();
		}

		/// <summary>
		/// Starts time, decides whether achievements are active, notifies listeners, and then stops
		/// the startup stopwatch that was started at subsystem registration.
		/// </summary>
		private void StartGame()
		{
			Debug.Log("PCGameManager.StartGame");

			TimeManager.InitializeAndStart();
			TryEnableAchievements();

			OnGameStarted?.Invoke();

			InvokeEventGameReadyToPlay();

			Watch.Stop();

			Debug.Log("Game total initialization time: " + Watch.ElapsedMilliseconds);
		}

		/// <summary>
		/// Asks the time manager, so this is true only once InitializeAndStart has run for the
		/// current session.
		/// </summary>
		public bool IsGameStarted()
		{
			return TimeManager.IsStarted();
		}

		/// <summary>
		/// False whenever there is no start command.
		/// </summary>
		public bool IsGameLoadingFromSave()
		{
			return GameStartCommand && GameStartCommand.RunLoad;
		}

		/// <summary>
		/// When no level-generator start command is set, the out values are null and 0 and the
		/// method returns false.
		/// </summary>
		public bool IsGameByLevelGenerator(out PCMapRulesetAsset mapRulesetAsset, out int seed)
		{
			mapRulesetAsset = null;
			seed = 0;

			if (GameStartCommand && GameStartCommand.RunLevelGenerator)
			{
				mapRulesetAsset = GameStartCommand.LevelGeneratorRuleset;
				seed = GameStartCommand.LevelGeneratorSeed;

				return true;
			}

			return false;
		}
		
		public int GetSeed()
		{
			return Seed;
		}

		public bool HasActiveLoadingScreen()
		{
			return LoadingScreenManager && LoadingScreenManager.IsActive;
		}

		/// <summary>
		/// Needs both the initialization flag and a started time manager.
		/// </summary>
		public bool IsGameReadyToPlay()
		{
			return IsGameInitialized() && IsGameStarted();
		}

		/// <summary>
		/// Achievements are active only when the scenario does not lock them and no mods are
		/// active. For example, one active mod and an unlocked scenario still turn achievements
		/// off. A missing mods manager instance counts as no mods.
		/// </summary>
		private void TryEnableAchievements()
		{
			if (!AchievementsManager)
			{
				return;
			}

			AchievementsManager.SetActive(
				!ScenarioManager.GetState().AchievementsLocked &&
				(PCModsManager.Instance == null || PCModsManager.Instance.ActiveMods.IsNullOrEmpty()));
		}

		/// <summary>
		/// Each handler is removed before it is added, so repeated pre-initialization leaves
		/// exactly one subscription for each.
		/// </summary>
		private void RebindEvents()
		{
			if (InputManager != null)
			{
				InputManager.EventQuickSave -= OnQuickSave;
				InputManager.EventQuickSave += OnQuickSave;

				InputManager.EventQuickLoad -= OnQuickLoad;
				InputManager.EventQuickLoad += OnQuickLoad;

				OnboardingSequenceManager.EventOnboardingSequenceTriggered.Event -= OnOnboardingStart;
				OnboardingSequenceManager.EventOnboardingSequenceTriggered.Event += OnOnboardingStart;

				OnboardingSequenceManager.EventOnboardingSequenceFinished.Event -= OnOnboardingFinished;
				OnboardingSequenceManager.EventOnboardingSequenceFinished.Event += OnOnboardingFinished;
			}
			else
			{
				Debug.LogError("PreInitializeManagers - No InputManager");
			}
		}

		/// <summary>
		/// Starts audio when an audio manager exists, notifies EventGameStarting listeners, tells
		/// the loading screen, and then initializes result descriptions.
		/// </summary>
		public void CallGameStarting()
		{
			if (AudioManager)
			{
				AudioManager.LaunchAudio();
			}

			EventGameStarting?.Invoke();
			LoadingScreenManager.CallGameStarting();

			ResultDescriptionManager.Initialize();
		}

		public void OnQuickSave()
		{
			SaveSlotsManager.SaveQuickSave();
		}

		public void OnQuickLoad()
		{
			SaveSlotsManager.LoadQuickSave();
		}

		/// <summary>
		/// Used for a loaded save in place of GameInitialize: it sets the initialization flag
		/// directly and reruns a subset of manager hooks. It does not call StartGame, so
		/// OnGameStarted is not invoked here and the startup stopwatch is not stopped here.
		/// </summary>
		public void OnGameLoaded()
		{
			GameInitialized = true;

			TryEnableAchievements();

			ResourceManager.RebindEvents();
			TilesDefinitionsManager.OnGameLoaded();
			PCTerrainGridController.Instance?.TerrainRegionAvailabilityController.SetRegions(false);
			NeedsDataManager.GetState().OnGameLoaded();
			CitizenManager.OnGameLoaded();
			ScenarioManager.OnGameLoaded();
			BuildingManager.OnGameLoaded();
			ElectricityGridsManager.OnGameLoaded();
			ViewManager.Initialize(this);
			DayPhaseSettingsManager.Initialize();
			// EventGameLoaded listeners run once and are then cleared. Closed terrain areas are
			// set only after those listeners have run.
			EventGameLoaded?.Invoke();
			EventGameLoaded = null;
			PCTerrainGridController.Instance?.TerrainRegionAvailabilityController.SetClosedAreas();
			LogisticManager.OnGameLoaded();
			TimeManager.PrepareToPlay();
			ScenarioManager.SetGameSettingsStateInTelemetry();

			if (TelemetryManager && TelemetryManager.HostIsInitialized && GameStartCommand)
			{
				// The seed is wrapped in literal quote characters, so a seed of 1234 is sent as
				// the text "1234" with the quotes included.
				TelemetryManager.TrySetState("seed", $"\"{GameStartCommand.LevelGeneratorSeed}\"");
				TelemetryManager.TrySetEvent("game_load", GetFileSaveLoadTelemetryObject(GameStartCommand.GetLoadFileName()));
			}

			InvokeEventGameReadyToPlay();
		}

		/// <summary>
		/// Shared by StartGame and OnGameLoaded. Map square scenes are unloaded before the one-shot
		/// ready event fires; input, the during-game flag and LOD groups are fixed after it, and
		/// unused assets are released last.
		/// </summary>
		private void InvokeEventGameReadyToPlay()
		{
			PCLevelGeneratorLoader.UnloadLoadedMapSquareScenes();
			EventGameReadyToPlay?.Invoke();
			EventGameReadyToPlay = null;
			FixUnityEventObjects();
			InputManager.ResetInputContext();
			PCGameController.SetIsDuringGame(true);
			LODGroupRuntimeController.FixAllLODGroupsInGame();
			UnloadUnusedAssetsAndGC();
		}

		/// <summary>
		/// Runs cleanup on each listed VM event registry, then asks Unity to unload assets no
		/// longer referenced and forces a garbage collection. The logs mark each stage.
		/// </summary>
		public static void UnloadUnusedAssetsAndGC()
		{
			VMEventAbstract<VMEventVoid>.CleanupAll();
			VMEventAbstract<VMEventOneParameter<bool>>.CleanupAll();
			VMEventAbstract<VMEventOneParameter<UnityEngine.Object>>.CleanupAll();
			VMEventAbstract<VMEventOneParameter<object>>.CleanupAll();
			VMEventAbstract<VMEventOneParameter<bool>>.CleanupAll();
			VMEventAbstract<VMEventOneParameter<int>>.CleanupAll();
			VMEventAbstract<VMEventOneParameter<string>>.CleanupAll();

			Debug.Log("UnloadUnusedAssets...");
			Resources.UnloadUnusedAssets();
			Debug.Log("GC.Collect...]");
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Debug.Log("GC.Collect finished");
		}

		/// <summary>
		/// Searches inactive objects too. Only the persistent listener at index 0 of each toggle or
		/// slider is switched to RuntimeOnly; for example, a slider with three persistent listeners
		/// has only its first one changed.
		/// </summary>
		public static void FixUnityEventObjects()
		{
			Toggle[] allToggles = FindObjectsOfType<Toggle>(true);

			foreach (Toggle toggle in allToggles)
			{
				if (toggle.onValueChanged.GetPersistentEventCount() > 0)
				{
					toggle.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
				}
			}

			Slider[] allSliders = FindObjectsOfType<Slider>(true);

			foreach (Slider slider in allSliders)
			{
				if (slider.onValueChanged.GetPersistentEventCount() > 0)
				{
					slider.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
				}
			}
		}
		
		/// <summary>
		/// Passed to GameSaveCommand.Run as a callback; sends save telemetry named after the
		/// command's load file when telemetry is ready.
		/// </summary>
		private void OnGameSaved()
		{
			Debug.Log("PCGameManager.OnGameSaved");
			Debug.Log("STOPWATCH:OnGameSaved [" + VMSaveLoadSettings.GetFormattedElapsedTime(Watch) + "]");
			if (TelemetryManager && TelemetryManager.HostIsInitialized && GameSaveCommand)
			{
				TelemetryManager.TrySetEvent("game_save", GetFileSaveLoadTelemetryObject(GameSaveCommand.Settings.LoadFile));
			}
		}
		
		private void OnGameSavedToFile()
		{
			Debug.Log("STOPWATCH:OnGameSavedToFile" + "[" + VMSaveLoadSettings.GetFormattedElapsedTime(Watch) + "]");
		}

		/// <summary>
		/// Destroys the start command and resets time.
		/// </summary>
		private void OnGameFinished()
		{
			Debug.Log("PCGameManager.OnGameFinished");
			SetGameStartCommand(null);
			TimeManager.Reset();
		}
		
		private bool CanTestRuntime()
		{
			return Application.isPlaying;
		}

		/// <summary>
		/// Cancels any save coroutine still running, so calling Save again restarts saving rather
		/// than running two saves at once.
		/// </summary>
		public void Save(string saveName, bool isAutoSave = false, bool isQuickSave = false)
		{
			SaveSlotsManager.LastSaveIsAutoSave = isAutoSave;
			ClearSavingCoroutine();
			CoroutineManager.DebugMode = true;
			CoroutineManager.CreateCoroutine(SavingCoroutine = SavingProcessCoroutine(saveName, isAutoSave, isQuickSave));
		}

		/// <summary>
		/// Raises SerializationManager.Saving for the preparation frame, so CanSave and CanLoad
		/// refuse during it. The flag is lowered before the save command runs, and the wait loop at
		/// the end continues only while something sets it again.
		/// </summary>
		private IEnumerator SavingProcessCoroutine(string saveName, bool isAutoSave = false, bool isQuickSave = false)
		{
			Debug.Log("SavingProcessCoroutine Started");

			SerializationManager.Saving = true;
			
			// Replaces the shared stopwatch, so save timing starts from zero.
			Watch = new System.Diagnostics.Stopwatch();
			Watch.Start();
			VMSaveLoadSettings.LastElapsedMilliseconds = Watch.Elapsed;

			EventBeforeGameSaved?.Invoke();

			if (isQuickSave && PCUIBlockingOverlay.IsSomeActive())
			{
				ScreenshotManager.ToggleMapCamera(true);
			}

			// Waits one frame so that changes made by EventBeforeGameSaved subscribers take effect
			// before the tick check and the screenshot.
			yield return null;

			if (TimeManager?.GetState().IsUpdating == true) //Check EventBefore - maybe we added time-pause in subscriber
			{
				Debug.LogError("We shouldn't save game during ticking!");
			}
			
			// The map screenshot flag is true for autosaves and for quick saves without a blocking
			// overlay. A manual save, or a quick save with an overlay open, passes false.
			string mapScreenshotData = ScreenshotManager.GetMapScreenshotData(isAutoSave || (isQuickSave && !PCUIBlockingOverlay.IsSomeActive()));

			SerializationManager.Saving = false;

			VMGameSaveCommand gameSaveCommand = GenericFactory.Create<VMGameSaveCommand>(this);
			// A new save command is created for each save; SetGameSaveCommand destroys any
			// previous one and parents the new one to this asset.
			SetGameSaveCommand(gameSaveCommand);

			(string id, string value)[] saveMetaValues = new (string id, string value)[]
			{
				(GameSaveCommand.Settings.MetaKeyCreationDate, DateTime.Now.Ticks.ToString()),
				(GameSaveCommand.Settings.MetaKeyGameID, SaveSlotsManager.GetState().CurrentGameID.ToString()),
				(GameSaveCommand.Settings.MetaKeyAutosave, isAutoSave.ToString()),
				(GameSaveCommand.Settings.MetaKeyQuicksave, isQuickSave.ToString()),
				(GameSaveCommand.Settings.TotalChecksum, AssetDatabase.TotalChecksum),
				(GameSaveCommand.Settings.QuantityChecksum, AssetDatabase.QuantityChecksum),
				(GameSaveCommand.Settings.MetaKeyTerrainScene, TerrainScene),
				(GameSaveCommand.Settings.MetaKeyMapScreenshot, mapScreenshotData),
				(GameSaveCommand.Settings.Mods, ModsManager.GenerateModsSaveData()),
				(GameSaveCommand.Settings.CreatedFromRevisionNumber, ScenarioManager.GetState().CreatedFromRevisionNumber),
				(GameSaveCommand.Settings.RevisionNumber, BuildData.RevisionNumber),
				(GameSaveCommand.Settings.CurrentGameplayBounds, $"{LogisticManager.GetCurrentGameplayBounds()}")
			};

			// Level generator metadata is added only when a level generator controller exists in
			// the loaded scenes. The ruleset ID is an empty string when no ruleset asset is set.
			if (FindObjectOfType<PCLevelGeneratorController>())
			{
				saveMetaValues = saveMetaValues.Concat(new[]
				{
					(GameSaveCommand.Settings.MetaKeyLevelGeneratorRulesetID,
						LevelGeneratorManager.CurrentMapRulesetAsset ? LevelGeneratorManager.CurrentMapRulesetAsset.Data.ID : ""),
					(GameSaveCommand.Settings.MetaKeyLevelGeneratorSeed, LevelGeneratorManager.CurrentBaseSeed.ToString()),
					(GameSaveCommand.Settings.MetaKeyLevelGeneratorMapSquares, LevelGeneratorManager.GenerateMapSquaresSaveData(GameSaveCommand))
				}).ToArray();
			}

			// OnGameSaved and OnGameSavedToFile are passed in as callbacks, together with the
			// stopwatch the command uses for timing.
			GameSaveCommand.Run(saveName, OnGameSaved, OnGameSavedToFile, Watch, saveMetaValues: saveMetaValues);

			// Fires as soon as Run returns, which can be before the save finishes;
			// EventAfterGameSaveCompleted fires later, in OnSaveCompleted.
			EventAfterGameSaved?.Invoke();
			while (SerializationManager.Saving)
			{
				yield return null;
			}

			OnSaveCompleted();

			Debug.Log("SavingProcessCoroutine Finished");
		}

		/// <summary>
		/// Also switches off the coroutine manager's debug mode, which Save switches on.
		/// </summary>
		private void ClearSavingCoroutine()
		{
			if (SavingCoroutine == null)
			{
				return;
			}

			CoroutineManager.CancelCoroutine(SavingCoroutine);

			CoroutineManager.DebugMode = false;
			SavingCoroutine = null;
		}

		/// <summary>
		/// Game time pauses while an onboarding sequence is shown.
		/// </summary>
		private void OnOnboardingStart(PCOnboardingSequenceInstance model)
		{
			TimeManager.Pause();
		}

		/// <summary>
		/// Restores the time setting stored when the game paused, so the previous speed comes back.
		/// </summary>
		private void OnOnboardingFinished(PCOnboardingSequenceInstance model)
		{
			TimeManager.SetBeforePauseTime();
		}

		/// <summary>
		/// Runs after the wait loop ends. It clears the coroutine reference, notifies listeners,
		/// restarts the save-slot timer, and then destroys the save command and clears the field.
		/// </summary>
		private void OnSaveCompleted()
		{
			ClearSavingCoroutine();

			EventAfterGameSaveCompleted?.Invoke();
			SaveSlotsManager.GetState().ResetTimer();

			GameSaveCommand.SetParent(null);
			GameSaveCommand.SetInternalDestroy();
			DestroyImmediate(GameSaveCommand);
			GameSaveCommand = null;
		}

		public bool IsSaving()
		{
			return SerializationManager.Saving;
		}

		/// <summary>
		/// Every failing check is evaluated, not just the first. Reasons are collected and logged
		/// only when withLog is true. For example, an uninitialized game with one blocking element
		/// logs "!GameInitialized, BlockingSaveObjectsList.Count &gt; 0".
		/// </summary>
		public bool CanSave(bool withLog = false)
		{
			bool canSave = true;
			string reasonSummary = "";

			void LogReason(string reason)
			{
				canSave = false;

				if (withLog)
				{
					if (!reasonSummary.IsNullOrEmpty())
					{
						reasonSummary += ", ";
					}

					reasonSummary += reason;
				}
			}

			// Anything that blocks loading also blocks saving; that reason is nested behind a
			// "CanLoad: " prefix.
			if (!CanLoadWithLog(withLog, out string canLoadReason))
			{
				LogReason($"CanLoad: {canLoadReason}");
			}

			if (!GameInitialized)
			{
				LogReason("!GameInitialized");
			}

			if (SerializationManager.Saving)
			{
				LogReason("SerializationManager.Saving");
			}

			if (BlockingSaveObjectsList.Count > 0)
			{
				LogReason("BlockingSaveObjectsList.Count > 0");
			}

			if (PCWindowTransitionEffect.Instance.IsDuringAnimation)
			{
				LogReason("PCWindowTransitionEffect.Instance.IsDuringAnimation");
			}

			if (PCWindowTransitionEffect.Instance.IsChapterTextDOAnimInProcess)
			{
				LogReason("PCWindowTransitionEffect.Instance.IsChapterTextDOAnimInProcess");

			}

			if (!reasonSummary.IsNullOrEmpty())
			{
				Debug.LogWarning($"Can't save now! Reason: {reasonSummary}");
			}

			return canSave;
		}
		
		/// <summary>
		/// Listeners are notified first, then mission telemetry is sent with the game-over flag
		/// set.
		/// </summary>
		public void InvokeGameOver()
		{
			EventGameOver?.Invoke();
			Telemetry_MissionEvent(true);
		}
		
		/// <summary>
		/// Besides the story-complete event and telemetry, this may unlock the low-casualty
		/// achievement.
		/// </summary>
		public void InvokeStoryComplete()
		{
			CoreEventStoryComplete.Invoke();
			Telemetry_MissionEvent(false);
			TryUnlockAchievement_ProLife();
		}
		
		/// <summary>
		/// Returns without sending when the telemetry host is not initialized. Population counts
		/// are sent as strings, and the tribe figure is the count of the cumulative tribes
		/// collection.
		/// </summary>
		public void Telemetry_MissionEvent(bool isGameOver)
		{
			if (!TelemetryManager.HostIsInitialized)
			{
				return;
			}

			var input = new
			{
				daytime = TelemetryManager.Telemetry_Daytime,
				day = TimeManager.CurrentTick,
				gameOver = isGameOver,
				delta_rp_damage = (int)StatisticsManager.GetAvarageValue(PCStatisticsManager.StatusticValueType.Health),
				cumulative_population = CitizenManager.GetState().CumulativeCitizenCount.ToString(),
				cumulative_population_killed = CitizenManager.GetState().CumulativeKilledCitizenCount.ToString(),
				citizen_tribes = CitizenManager.GetState().CumulativeTribes.Count,
				citizen_tribe_leader = PCChoicesStatisticsManager.ConvertEnumListToString(GameEventsManager.GetState().ChoicesStatisticsManager.GetMostSupportedIdeologyCombination()),
				supported_ideology = PCChoicesStatisticsManager.ConvertEnumListToString(GameEventsManager.GetState().ChoicesStatisticsManager.GetMostSupportedIdeology()),
				story_choices = GameEventsManager.GetState().EventRecorder.GenerateLogsString(),
				quests = QuestManager.GetState().PromiseQuestsLog,
			};

			TelemetryManager.TrySetEvent("mission", input);
		}
		
		/// <summary>
		/// Unlocks when no more than ten citizens have been killed in total: a count of 10 unlocks
		/// and 11 does not.
		/// </summary>
		private void TryUnlockAchievement_ProLife()
		{
			if (!AchievementsManager || CitizenManager.GetState().CumulativeKilledCitizenCount > 10)
			{
				return;
			}

			AchievementsManager.UnlockAchievement("ach_leaders_of_men");
		}

		/// <summary>
		/// Checks in order that the save file exists, that loading is allowed, and that the save's
		/// mods are available. The first check that fails logs an error and stops. After that, any
		/// save command is destroyed and a new start command runs the load of saveName.
		/// </summary>
		public void Load(string saveName)
		{
			if (!IsSaveExist(saveName))
			{
				Debug.LogError("Save file do not exist yet. Use F5 button to make quick save.");
				return;
			}
			
			if (!CanLoad())
			{
				Debug.LogError("Can't Load now!");
				return;
			}
			
			if (!ModsManager.AreSaveModsAvailable(saveName))
			{
				Debug.LogError("Mods are not available!");
				return;
			}

			Debug.Log("Load Game...");

			SetGameSaveCommand(null);
			SetGameStartCommand(GenericFactory.Create<PCGameStartCommand>(this));
			GameStartCommand.SceneTypeToRun = PCGameStartCommand.ESceneType.LoadGame;
			GameStartCommand.WaitForUserInput = true;
			GameStartCommand.Run(true, saveName);

			if (AudioManager)
			{
				AudioManager.PrepareForLoadingScreen();
			}
		}

		/// <summary>
		/// The load file name is saved before the check and put back afterwards, so checking for a
		/// file never changes it. The temporary command is then destroyed.
		/// </summary>
		public bool IsSaveExist(string saveName)
		{
			// The file check uses a temporary read-meta command, so the lookup follows that
			// command's settings.
			VMReadMetaCommand readMetaCommand = GenericFactory.Create<VMReadMetaCommand>(this);
			
			string currentSaveName = readMetaCommand.Settings.LoadFile;
			readMetaCommand.Settings.LoadFile = saveName;
			
			bool isSaveExist = VMSaveLoadCommandAbstract.IsFileExist(readMetaCommand.Settings, readMetaCommand.Settings.LoadFile);
			
			readMetaCommand.Settings.LoadFile = currentSaveName;
			DestroyImmediate(readMetaCommand);

			return isSaveExist;
		}

		public bool CanLoad()
		{
			return CanLoadWithLog(false, out _);
		}

		/// <summary>
		/// When withLog is false the out summary is always empty, even if loading is refused.
		/// Callers must use the return value, not the text.
		/// </summary>
		private bool CanLoadWithLog(bool withLog, out string outReasonSummary)
		{
			bool canLoad = true;
			string reasonSummary = "";

			void LogReason(string reason)
			{
				canLoad = false;

				if (withLog)
				{
					if (!reasonSummary.IsNullOrEmpty())
					{
						reasonSummary += ", ";
					}

					reasonSummary += reason;
				}
			}

			if (!Application.isPlaying)
			{
				LogReason("!Application.isPlaying");
			}

			// Loading is refused while a start command is still running, which includes a load
			// already in progress.
			if (GameStartCommand != null && GameStartCommand.IsRunning)
			{
				LogReason("GameStartCommand.IsRunning");
			}

			if (LoadingScreenManager.IsInternalActive)
			{
				LogReason("LoadingScreenManager.IsInternalActive");
			}

			if (SerializationManager != null && SerializationManager.Saving)
			{
				LogReason("SerializationManager.Saving");
			}

			if (InputManager != null && InputManager.IsQuickLoadKeyBeingChanged)
			{
				LogReason("Quick Load key is being changed in settings");
			}

			outReasonSummary = reasonSummary;
			return canLoad;
		}
		
		/// <summary>
		/// Does nothing unless the game has started, for example when loading from the main menu.
		/// Otherwise time is paused and deactivated, the session is disposed, the runtime managers
		/// are recreated, and pre-initialization runs again. Rebinding has to come before
		/// pre-initialization, which registers those managers and pre-initializes ViewManager.
		/// </summary>
		public void BeforeLoadData()
		{
			if (!IsGameStarted())
			{
				return;
			}

			if (!TimeManager.GetTimePaused)
			{
				TimeManager.Pause();
			}

			TimeManager.GetState().Active = false;
			DisposeGame();
			RebindRuntimeManagers();
			PreInitializeManagers();
		}
		
		/// <summary>
		/// Returns a copied array, so later changes to the dictionary do not affect an array
		/// already handed out.
		/// </summary>
		public VMSerializableScriptableObject[] GetRoots()
		{
			return RuntimeStateByType.Values.ToArray();
		}
		
		/// <summary>
		/// Looks up by the exact registered type: the state type for pre-initialized managers, the
		/// concrete type for request managers.
		/// </summary>
		public VMSerializableScriptableObject GetRoot(Type type)
		{
			return RuntimeStateByType.Get(type);
		}

		/// <summary>
		/// Once the game is initialized, the object is initialized at once; before that it waits
		/// until GameInitialize runs InitializeInitializables.
		/// </summary>
		public void RegisterToInitialize(ISceneInitializable initializable)
		{
			if (IsGameInitialized())
			{
				initializable.TryInitialize();
				return;
			}

			objectsToInitialize.Add(initializable);
		}

		private void InitializeInitializables()
		{
			objectsToInitialize.ForEach(a => a.TryInitialize());
			objectsToInitialize.Clear();
		}

		/// <summary>
		/// A null or empty name only resets the terrain size to the legacy value and keeps the
		/// previous TerrainScene.
		/// </summary>
		public void SetTerrainScene(string terrainScene)
		{
			if (terrainScene.IsNullOrEmpty())
			{
				ResetTerrainSize();
				return;
			}

			TerrainScene = terrainScene;
			TryFixTerrainSize();
		}

		public PCGameEventsFlagsController FlagsController()
		{
			return GameEventsFlagsController;
		}

		/// <summary>
		/// Goes through CitizenManager instead of returning this asset's own influence manager
		/// field.
		/// </summary>
		public PCCitizenInfluenceManager InfluenceManager()
		{
			return CitizenManager.InfluenceManager;
		}

		public PCGameEventsLagsController LagsController()
		{
			return GameEventsLagsController;
		}

		PCStatisticsManager IGameManager.StatisticsManager()
		{
			return StatisticsManager;
		}

		PCDailyLogsManager IGameManager.DailyLogsManager()
		{
			return DailyLogsManager;
		}

		public PCCitizenManager GetCitizenManager()
		{
			return CitizenManager;
		}
		/// <summary>
		/// Each call adds one entry, and saving stays blocked while the list holds any entry.
		/// </summary>
		public void StartBlockSaveByElement(object element)
		{
			BlockingSaveObjectsList.Add(element);
		}
		/// <summary>
		/// Removes one occurrence only, so an element added twice needs two calls.
		/// </summary>
		public void StopBlockSaveByElement(object element)
		{
			BlockingSaveObjectsList.Remove(element);
		}
		
		/// <summary>
		/// Generated or map-square maps use the map square width times units per tile; for example,
		/// 8 times 4 gives 32. Otherwise the width of the first Terrain found is used, and the
		/// legacy size when no Terrain exists. The grid material is updated after the size is set.
		/// </summary>
		private void TryFixTerrainSize()
		{
			int size = TerrainGridManager.LegacyTerrainSize;

			if (FindObjectOfType<PCLevelGeneratorController>() ||
				FindObjectOfType<PCMapSquaresController>())
			{
				size = Defaults.MapSquaresSize.x * TerrainGridManager.UnitsPerTile;
			}
			else
			{
				Terrain terrain = FindObjectOfType<Terrain>();

				if (terrain)
				{
					size = (int)terrain.terrainData.size.x;
				}
				else
				{
					size = TerrainGridManager.LegacyTerrainSize;
				}
			}

			TerrainGridManager.TerrainSize = size;
			TerrainGridManager.UpdateGridMaterialUnitsPerTile();
		}

		public void ResetTerrainSize()
		{
			TerrainGridManager.TerrainSize = TerrainGridManager.LegacyTerrainSize;
			TerrainGridManager.UpdateGridMaterialUnitsPerTile();
		}

		/// <summary>
		/// Goes through SetGameCommand, so the old command is destroyed and the new one is parented
		/// to this asset.
		/// </summary>
		public void SetGameStartCommand(PCGameStartCommand gameStartCommand)
		{
			SetGameCommand(ref GameStartCommand, gameStartCommand);
		}

		/// <summary>
		/// When the game never loaded, stopping gameplay systems is skipped and the application
		/// quits directly.
		/// </summary>
		public void ExitGame(bool gameNotLoaded = false)
		{
			if (!gameNotLoaded)
			{
				StopGameFunctions();
			}

			CloseGameApplication();
		}

		/// <summary>
		/// Gameplay stops before disposal. A new start command then unloads the scenes and loads
		/// the main menu.
		/// </summary>
		public void LoadMainMenu()
		{
			StopGameFunctions();
			DisposeGame();
			SetGameStartCommand(GenericFactory.Create<PCGameStartCommand>(this));
			GameStartCommand.UnloadScenesAndLoadMainMenu();

			if (AudioManager)
			{
				AudioManager.PrepareForLoadingScreen();
			}
		}

		/// <summary>
		/// Destroys the start command, resets every LeanTween tween, pauses time if it is running,
		/// and marks the time state inactive.
		/// </summary>
		private void StopGameFunctions()
		{
			SetGameStartCommand(null);
			LeanTween.reset();

			if (!TimeManager.GetTimePaused)
			{
				TimeManager.Pause();
			}

			TimeManager.GetState().Active = false;
		}

		private void CloseGameApplication()
		{
			Application.Quit();
		}

		public void SetGameSaveCommand(VMGameSaveCommand gameSaveCommand)
		{
			SetGameCommand(ref GameSaveCommand, gameSaveCommand);
		}

		/// <summary>
		/// The old command is destroyed only when it differs from the new one, so passing the
		/// current command again just parents it again. Passing null destroys the current command
		/// and leaves the field empty.
		/// </summary>
		private void SetGameCommand<T>(ref T targetCommand, T newValue)
			where T : VMSerializableScriptableObject
		{
			if (targetCommand != null && targetCommand != newValue)
			{
				targetCommand.SetParent(null);
				targetCommand.SetInternalDestroy();
				DestroyImmediate(targetCommand);
			}

			targetCommand = newValue;

			if (targetCommand)
			{
				targetCommand.SetParent(this);
			}
		}

		public VMSerializableScriptableObject.VMGenericFactory GetGenericFactory()
		{
			return GenericFactory;
		}

		/// <summary>
		/// Builds an anonymous object with the file name and current time values for the save and
		/// load telemetry events.
		/// </summary>
		private object GetFileSaveLoadTelemetryObject(string fileName)
		{
			var input = new
			{
				filename = fileName,
				daytime = TelemetryManager.Telemetry_Daytime,
				day = TimeManager.CurrentTick,
				currentDay = TimeManager.GetCurrentDay()
			};
			return input;
		}

		public string GetQuickSaveID => SaveSlotsManager.GetQuickSaveID();

		/// <summary>
		/// Shows the loading screen prompt to go back, clears any save command, and subscribes the
		/// back handler exactly once by removing it before adding it.
		/// </summary>
		public void HandleLoadingError()
		{
			InputManager.EnableInputContext(EInputContext.LoadingScreen);
			SetGameSaveCommand(null);
			LoadingScreenManager.CallLoadingDoneWithPrompt(PCLoadingScreenManager.EPromptType.PressEscToGoBack);
			InputManager.EventLoadingScreenESCHandling -= OnBackToMenuButtonPressed;
			InputManager.EventLoadingScreenESCHandling += OnBackToMenuButtonPressed;
		}

		/// <summary>
		/// Unsubscribes itself, so a second Escape press does not dispose and load the menu again.
		/// Then it disposes the session and loads the main menu scene.
		/// </summary>
		private void OnBackToMenuButtonPressed()
		{
			InputManager.ResetInputContext();
			InputManager.EventLoadingScreenESCHandling -= OnBackToMenuButtonPressed;
			DisposeGame();
			LoadingScreenManager.CallLoadScene(MainMenuScene);
		}
	}
}
