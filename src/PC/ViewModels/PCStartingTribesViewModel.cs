/*
 * Drives starting-tribe selection. PCStartingTribesCollectionViewModel wraps each starting tribe
 * asset from the citizen manager in a model. PCStartingTribesViewModel takes that list in Awake,
 * selects a tribe, and exposes its localized texts, icons, traits and leader data for binding. The
 * selection moves with the carousel buttons and, while the pointer is over the carousel, the
 * scroll wheel. Every change releases the previous leader's images, loads the new leader's, writes
 * the tribe into the new-game settings and the citizen manager, and refreshes the view. Awake
 * fills the collection before Set copies its list.
 */
using PC.Actors;
using PC.Citizens;
using PC.Extensions;
using PC.Mods;
using PC.PCInput;
using PC.Traits;
using VM.MVVM;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using VM;

namespace PC.ViewModels
{
    public class PCStartingTribesCollectionViewModel : MVVMViewModel
    {
        [MVVMBiding]
        public List<PCCitizenTribeAssetModel> StartingTribesPool { get; set; }

        /// <summary>
        /// Builds a new list on each call, replaces the pool, and then notifies bindings.
        /// </summary>
        public void Set(PCCitizenManager citizenManager, PCTraitsAssetSet traitsAssetSet, PCCitizenLeadersAssetSet leadersAssetSet, PCActorsAssetSet actorsAssetSet)
        {
            List<PCCitizenTribeAssetModel> startingTribesPool = new List<PCCitizenTribeAssetModel>();
            foreach (PCCitizenTribeAsset asset in citizenManager.GetStartingTribes())
            {
                var startingTribe = new PCCitizenTribeAssetModel();
                startingTribe.Initialize(asset, citizenManager, traitsAssetSet, leadersAssetSet, actorsAssetSet);
                startingTribesPool.Add(startingTribe);
            }
            StartingTribesPool = startingTribesPool;
            InvokeEventModelViewChanged();
        }

        /// <summary>
        /// Always reports that a model is present, although this class holds no model.
        /// </summary>
        protected override bool IsModelNotNull()
        {
            return true;
        }
    }

    public class PCStartingTribesViewModel : MVVMViewModel
    {
        [Inject] private PCCitizenManager CitizenManager;
        [UnityEngine.SerializeField] private PCTraitsAssetSet TraitsAssetSet;
        [UnityEngine.SerializeField] private PCCitizenLeadersAssetSet LeadersAssetSet;
        [UnityEngine.SerializeField] private PCActorsAssetSet ActorsAssetSet;
        [UnityEngine.SerializeField] private PCSetNewGameController SetNewGameController;
        [UnityEngine.SerializeField] private PCUIHorizontalCarousel Carousel;
        [UnityEngine.SerializeField] private PCNewGameSetupViewModel DifficultyLevelSettingsViewModel;
        public UnityEvent<int> EventCurrentClanSelected;
        public UnityEvent<int> EventCurrentClanSelectedDelayed;
        public UnityEvent<Sprite> EventProvideCurrentClanEmblemImage;
        [UnityEngine.SerializeField] private PCStartingTribesCollectionViewModel StartingTribesCollectionViewModel;
        [UnityEngine.SerializeField] private VMEventVoid TribeSelectedAudioEvent;
        [Inject] private IInputManager InputManager;
        [UnityEngine.SerializeField] private GameObject TribeEmblemSelectionCarouselObject;

        /// <summary>
        /// Scroll input counts only between OnCarouselPointerEnter and OnCarouselPointerExit.
        /// OnEnable and OnDisable both clear it.
        /// </summary>
        private bool AllowScrollInput = false;
        private List<PCCitizenTribeAssetModel> StartingTribesPool { get; set; }
        public PCCitizenTribeAssetModel SelectedStartingTribe { get; set; }
        [MVVMBiding]
        public string SelectedTribeName => SelectedStartingTribe.TribeNameKey.GetTranslationFromId();
        [MVVMBiding]
        public string SelectedTribeDescription => SelectedStartingTribe.TribeDescriptionKey.GetTranslationFromId();
        [MVVMBiding]
        public string SelectedTribeIdeologyDescription => SelectedStartingTribe.TribeIdeologyDescriptionKey.GetTranslationFromId();
        [MVVMBiding]
        public string SelectedTribeIdeologyFullName => SelectedStartingTribe.TribeIdeologyFullNameKey.GetTranslationFromId();
        [MVVMBiding]
        public Sprite SelectedTribeEmblemIcon => SelectedStartingTribe.EmblemIcon;
        [MVVMBiding]
        public Sprite MainIdeologyIcon => SelectedStartingTribe.MainIdeologyAsset.GetIcon;
        [MVVMBiding]
        public Sprite SecondaryIdeologyIcon => SelectedStartingTribe.SecondaryIdeologyAsset.GetIcon;
        [MVVMBiding]
        public List<PCTraitAssetWithSeparatorModel> SelectedTribesTraitsList => SelectedStartingTribe.TribesTraitsList;
        [MVVMBiding]
        public string TribeLeaderDescription => SelectedTribeActorAsset.Data.FluffKey.GetTranslationFromId();
        /// <summary>
        /// This is null when no tribe is selected.
        /// </summary>
        private PCActorsAsset SelectedTribeActorAsset => SelectedStartingTribe == null ? null : SelectedStartingTribe.GetTribeActorAsset;
        [MVVMBiding]
        public Sprite SelectedTribeLeaderImage => SelectedTribeActorAsset.GetCharacterImage;
        [MVVMBiding]
        public string TribeLeaderName
        {
            get
            {
                // Uses the first name key and falls back to the plain Name when that key is empty.
                var nameKey = SelectedTribeActorAsset.Data.NameKeys[0];

                return !nameKey.IsNullOrEmpty() ?
                    nameKey.GetTranslationFromId() :
                    SelectedTribeActorAsset.Data.Name;
            }
        }
        /// <summary>
        /// The translated tribe name is passed to the chief title text as its TribeName parameter.
        /// </summary>
        [MVVMBiding]
        public string SelectedTribeLeaderTitle => LocalizationStaticKeys.ACTORSTITLES_IsChief_Title.GetTranslationFromId(
        new Dictionary<string, string>
        {
            { "TribeName", SelectedTribeName },
        });
        /// <summary>
        /// Shows the main-menu label when there is no mods manager or it lists no mods; otherwise
        /// it shows the back label.
        /// </summary>
        [MVVMBiding]
        public string BackButtonText => !PCModsManager.Instance
                ? LocalizationStaticKeys.PAUSEMENUVIEW_MainMenuButton.GetTranslationFromId()
                : PCModsManager.Instance.ListMods().IsNullOrEmpty()
                    ? LocalizationStaticKeys.PAUSEMENUVIEW_MainMenuButton.GetTranslationFromId()
                    : LocalizationStaticKeys.PAUSEMENUVIEW_MainMenu_Back.GetTranslationFromId();
        protected override bool IsModelNotNull()
        {
            return true;
        }

        void Awake()
        {
            // World settings are set up first. The collection is then filled so that Set can read
            // its list.
            DifficultyLevelSettingsViewModel.InitializeWorldSettings();

            StartingTribesCollectionViewModel.Set(CitizenManager, TraitsAssetSet, LeadersAssetSet, ActorsAssetSet);
            Set();
        }

        public void SetNextStartingTribe()
        {
            // Input is ignored while the emblem carousel is not active in the hierarchy.
            if (!TribeEmblemSelectionCarouselObject.activeInHierarchy)
            {
                return;
            }
            var currentIndex = StartingTribesPool.IndexOf(SelectedStartingTribe);
            // Stops at the end and does not wrap. With 4 tribes at index 3, the next index stays
            // 3: no sound plays, but the same tribe is set again and EventCurrentClanSelected is
            // raised again.
            var nextIndex = currentIndex < (StartingTribesPool.Count - 1) ? currentIndex + 1 : currentIndex;

            // The sound plays only when the index actually changes.
            if (currentIndex != nextIndex && TribeSelectedAudioEvent != null)
            {
                TribeSelectedAudioEvent.Invoke();
            }

            SetStartingTribeWithEvent(StartingTribesPool[nextIndex]);
        }

        public void SetPreviousStartingTribe()
        {
            if (!TribeEmblemSelectionCarouselObject.activeInHierarchy)
            {
                return;
            }

            var currentIndex = StartingTribesPool.IndexOf(SelectedStartingTribe);
            // Stops at index 0 in the same way.
            var nextIndex = currentIndex > 0 ? currentIndex - 1 : currentIndex;

            if (currentIndex != nextIndex && TribeSelectedAudioEvent != null)
            {
                TribeSelectedAudioEvent.Invoke();
            }

            SetStartingTribeWithEvent(StartingTribesPool[nextIndex]);
        }

        public void SetStartingTribeWithEvent(PCCitizenTribeAssetModel tribe)
        {
            SetStartingTribe(tribe);
            // Raises the tribe's position in the pool, or -1 if the tribe is not in it.
            EventCurrentClanSelected?.Invoke(StartingTribesPool.IndexOf(tribe));
        }

        private void SetStartingTribeWithDelayedEvent(PCCitizenTribeAssetModel tribe)
        {
            SetStartingTribe(tribe);
            EventCurrentClanSelectedDelayed?.Invoke(StartingTribesPool.IndexOf(tribe));
        }

        /// <summary>
        /// Set turns this on. The first later call reselects the tribe, raises the delayed event
        /// instead of the immediate one, and then turns it off.
        /// </summary>
        private bool SetTribeOnFirstOpen = false;
        public void SetDefaultTribeAndInvokeTribeSelect()
        {
            if (!SetTribeOnFirstOpen)
            {
                return;
            }

            // Keeps the current choice and uses the first tribe only when none is selected.
            SetStartingTribeWithDelayedEvent(SelectedStartingTribe == null ? StartingTribesPool.FirstOrDefault() : SelectedStartingTribe);
            SetTribeOnFirstOpen = false;
        }

        private void SetStartingTribe(PCCitizenTribeAssetModel tribe)
        {
            // The previous leader's images are released before the switch, so each load made with
            // this owner has a matching release.
            if (SelectedStartingTribe != null && SelectedStartingTribe.GetTribeActorAsset != null)
            {
                SelectedStartingTribe.GetTribeActorAsset.ReleaseImages(this);
            }

            SelectedStartingTribe = tribe;

            if (SelectedStartingTribe != null && SelectedStartingTribe.GetTribeActorAsset != null)
            {
                SelectedStartingTribe.GetTribeActorAsset.LoadFullCharacter(this);
            }

            // A null tribe clears the starting tribe in both the settings and the citizen manager.
            SetNewGameController.NewGameSettingsData.StartingTribe = SelectedStartingTribe != null ? SelectedStartingTribe.GetTribeAsset : null;
            CitizenManager.SelectedStartingTribe = SetNewGameController.NewGameSettingsData.StartingTribe;
            EventProvideCurrentClanEmblemImage?.Invoke(SelectedTribeEmblemIcon);
            InvokeEventModelViewChanged();
        }

        public void ChooseTribe()
        {
        }

        public void Set()
        {
            // Shares the collection's list instance. A tribe is selected only when none is, so
            // calling Set again keeps the current choice.
            StartingTribesPool = StartingTribesCollectionViewModel.StartingTribesPool;
            if (SelectedStartingTribe == null)
            {
                SetStartingTribe(StartingTribesPool.FirstOrDefault());
            }

            SetTribeOnFirstOpen = true;


            InvokeEventModelViewChanged();
        }

        private void OnEnable()
        {
            // Resyncs the citizen manager with this selection each time the view is enabled.
            CitizenManager.SelectedStartingTribe = SelectedStartingTribe != null ? SelectedStartingTribe.GetTribeAsset : null;

            InputManager.NextObjectOnCarouselButtonDown += SetNextStartingTribe;
            InputManager.PreviousObjectOnCarouselButtonDown += SetPreviousStartingTribe;
            InputManager.ConfirmCarouselChoiceButtonDown += ChooseTribe;
            InputManager.EventScrollWheelUp += OnScrollWheelUp;
            InputManager.EventScrollWheelDown += OnScrollWheelDown;

            AllowScrollInput = false;

            // Reloads the images that OnDisable released.
            if (SelectedStartingTribe != null && SelectedStartingTribe.GetTribeActorAsset != null)
            {
                SelectedStartingTribe.GetTribeActorAsset.LoadFullCharacter(this);
            }

            if (SelectedStartingTribe != null)
            {
                EventProvideCurrentClanEmblemImage?.Invoke(SelectedTribeEmblemIcon);
            }
        }

        private void OnDisable()
        {
            InputManager.NextObjectOnCarouselButtonDown -= SetNextStartingTribe;
            InputManager.PreviousObjectOnCarouselButtonDown -= SetPreviousStartingTribe;
            InputManager.ConfirmCarouselChoiceButtonDown -= ChooseTribe;
            InputManager.EventScrollWheelUp -= OnScrollWheelUp;
            InputManager.EventScrollWheelDown -= OnScrollWheelDown;

            AllowScrollInput = false;

            if (SelectedStartingTribe != null && SelectedStartingTribe.GetTribeActorAsset != null)
            {
                SelectedStartingTribe.GetTribeActorAsset.ReleaseImages(this);
            }
        }

        public void OnCarouselPointerEnter()
        {
            AllowScrollInput = true;
        }

        public void OnCarouselPointerExit()
        {
            AllowScrollInput = false;
        }

        /// <summary>
        /// Scrolling up moves to the previous tribe and scrolling down moves to the next, both only
        /// while the pointer is over the carousel.
        /// </summary>
        private void OnScrollWheelUp()
        {
            if (AllowScrollInput)
            {
                SetPreviousStartingTribe();
            }
        }

        private void OnScrollWheelDown()
        {
            if (AllowScrollInput)
            {
                SetNextStartingTribe();
            }
        }
    }
}
