/*
 * Backs the mods list screen. On enable it binds to the PCModsManager singleton, fills Mods with
 * either every mod or only the mods set to activate, selects the first one, and refreshes the
 * view. Toggle handlers switch between the two lists, and OnModSelected picks a mod by name. The
 * main-menu submit button runs ActivateMods on the model and raises EventModsActivated. That
 * subscription is added one frame after enable and removed on disable, while the actor image is
 * loaded and released alongside it.
 */
using PC.Actors;
using PC.Extensions;
using PC.Mods;
using PC.PCInput;
using VM.MVVM;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace PC.ViewModels
{
    public class PCModsManagerViewModel : MVVMGenericDefaultViewModel<PCModsManager>
    {
        [Inject] private IInputManager InputManager;
        [SerializeField] public PCActorsAsset ModsActorImageAsset;

        /// <summary> When true only show active mods </summary>
        private bool ShowOnlyActiveMods = false;

        [MVVMBiding] public List<PCModsManager.ModData> Mods { get; set; }

        /// <summary> List of all mods (active and inactive) </summary>
        private List<PCModsManager.ModData> _AllMods => Model?.ListMods();
        /// <summary> List of active mods </summary>
        private List<PCModsManager.ModData> _ActiveMods = new List<PCModsManager.ModData>();

        /// <summary>
        /// Rebuilds the same _ActiveMods instance in place on every read. Because Mods may hold
        /// that instance, each later read of ActiveMods also changes what Mods contains.
        /// </summary>
        [MVVMBiding] public List<PCModsManager.ModData> ActiveMods
        {
            get
            {
                _ActiveMods.Clear();
                foreach (var mod in _AllMods)
                {
                    if (Model.IsModSetToActivate(mod.Name))
                    {
                        _ActiveMods.Add(mod);
                    }
                }

                return _ActiveMods;
            }
        }
        [MVVMBiding] public Sprite ModsActorImage => ModsActorImageAsset != null ? ModsActorImageAsset.GetCharacterImage : null;
        [MVVMBiding] public PCModsManager.ModData SelectedMod { get; set; } = null;
        [SerializeField] public UnityEvent EventModsActivated;

        private void OnEnable()
        {
            this.Set(PCModsManager.Instance);

            Mods = ShowOnlyActiveMods ? ActiveMods : _AllMods;
            // This is null when the chosen list is empty.
            SelectedMod = Mods.FirstOrDefault();

            InvokeEventModelViewChanged();
            StartCoroutine(DelayedEnable());

            if (ModsActorImageAsset != null)
            {
                ModsActorImageAsset.LoadFullCharacter(this);
            }
        }

        private IEnumerator DelayedEnable()
        {
            // Yielding null delays the subscription to the next frame, so the submit handler is
            // not attached during OnEnable itself.
            yield return null;

            InputManager.EventMainMenuSubmitButtonDown += OnActivateMods;
        }

        private void OnDisable()
        {
            InputManager.EventMainMenuSubmitButtonDown -= OnActivateMods;

            if (ModsActorImageAsset != null)
            {
                ModsActorImageAsset.ReleaseImages(this);
            }
        }

        public void OnActivateMods()
        {
            Model.ActivateMods();
            EventModsActivated?.Invoke();
        }

        public void OnModSelected(string mod)
        {
            // Matches on the exact name. The result is null if no mod matches or Mods is null.
            SelectedMod = Mods?
                .Find(m => m.Name == mod);

            InvokeEventModelViewChanged();
        }

        public void HandleShowAllModsToggle(bool active)
        {
            // Toggles also report when they turn off; only a toggle turning on switches the list.
            if (!active)
            {
                return;
            }

            ShowOnlyActiveMods = false;
            Mods = _AllMods;

            InvokeEventModelViewChanged();
        }

        public void HandleShowActiveModsToggle(bool active)
        {
            if (!active)
            {
                return;
            }

            ShowOnlyActiveMods = true;
            Mods = ActiveMods;

            InvokeEventModelViewChanged();
        }
    }
}
