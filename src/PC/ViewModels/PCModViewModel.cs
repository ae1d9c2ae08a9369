/*
 * Presents one mod as a list row, with bound name, description, icon and toggle text. Set takes
 * the mod data and the manager singleton, then syncs the activate and disable toggles to the
 * manager's pending-activation state without firing their callbacks. Toggle handlers forward user
 * changes to the manager, and OnModSelected raises EventModSelected with the mod name. OnDisable
 * resyncs the toggles and clears Model, so handlers do nothing until Set runs again.
 */
using PC.Extensions;
using VM.MVVM;
using PC.Mods;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PC.ViewModels
{
   public class PCModViewModel : MVVMGenericDefaultViewModel<PCModsManager.ModData>, IPCCollectionElement
   {
      [SerializeField]
      private Toggle ActivateToggle;

      [SerializeField]
      private Toggle DisableToggle;

      [VM.MVVM.MVVMBiding]
      public string ModName => Model.Name;

      [VM.MVVM.MVVMBiding]
      public string ModDescription => Model.Description;

      [VM.MVVM.MVVMBiding]
      public Sprite ModImage => Model.Icon;

      [VM.MVVM.MVVMBiding]
      public bool HasImage => ModImage != null;

      [VM.MVVM.MVVMBiding]
      public bool DoesNotHaveImage => !HasImage;

      /// <summary>
      /// Queries the manager on each evaluation, so it needs ModsManager, which is assigned in Set.
      /// </summary>
      [VM.MVVM.MVVMBiding]
      public string ToggleText => ModsManager.IsModSetToActivate(Model.Name)
         ? LocalizationStaticKeys.MODSELECTIONWINDOW_TurnOff_Toggle.GetTranslationFromId()
         : LocalizationStaticKeys.MODSELECTIONWINDOW_TurnOn_Toggle.GetTranslationFromId();

      private PCModsManager ModsManager;

      private bool _IsLastCollectionElement;

      public bool IsLastCollectionElement
      {
         get { return _IsLastCollectionElement; }
         // Notifies the view so that the bound ShowSeparator is re-evaluated.
         set
         {
            _IsLastCollectionElement = value;
            InvokeEventModelViewChanged();
         }
      }

      [VM.MVVM.MVVMBiding]
      public bool ShowSeparator => !IsLastCollectionElement;

      public UnityEvent<string> EventModSelected;

      public override void Set(PCModsManager.ModData model)
      {
         // ModsManager is only assigned here, so every member that uses it depends on Set having
         // run at least once.
         ModsManager = PCModsManager.Instance;
         Model = model;
         var isModSetToActivate = ModsManager.IsModSetToActivate(Model.Name);
         if (ActivateToggle)
         {
            // SetIsOnWithoutNotify keeps this sync from re-entering OnToggleActivateMod.
            ActivateToggle.SetIsOnWithoutNotify(isModSetToActivate);
         }

         if (DisableToggle)
         {
            DisableToggle.SetIsOnWithoutNotify(!isModSetToActivate);
         }
         InvokeEventModelViewChanged();
      }

      /// <summary>
      /// Resets both toggles to the manager's current state, discarding any toggle state the
      /// manager does not hold, before clearing Model.
      /// </summary>
      private void OnDisable()
      {
         if (Model != null)
         {
            var isModSetToActivate = ModsManager.IsModSetToActivate(Model.Name);
            if (ActivateToggle)
            {
               ActivateToggle.SetIsOnWithoutNotify(isModSetToActivate);
            }

            if (DisableToggle)
            {
               DisableToggle.SetIsOnWithoutNotify(!isModSetToActivate);
            }
         }

         Model = null;
      }

      public void OnToggleActivateMod(bool toggle)
      {
         if (Model == null)
         {
            return;
         }

         // Activation is skipped when the mod is already set to activate, while deactivation
         // always calls RemoveModToActivate.
         if (toggle)
         {
            if (ModsManager.IsModSetToActivate(Model.Name))
            {
               return;
            }

            ModsManager.SetModToActivate(Model.Name, Model.SteamId, "");
         }
         else
         {
            ModsManager.RemoveModToActivate(Model.Name);
         }

         InvokeEventModelViewChanged();
      }

      public void OnModSelected(bool toggle)
      {
         // Only a switch to on raises the event, so a toggle turning off does not report a
         // selection.
         if (!toggle || Model == null)
         {
            return;
         }

         EventModSelected?.Invoke(Model.Name);
      }
   }
}
