/*
 * Exposes a citizen tribe asset model to MVVM bindings. The icon, ideology assets and trait list
 * pass straight through from the model, while the three text properties translate their keys on
 * every read. Set swaps in a new model and raises the change event so bound views refresh, and the
 * click event hands the current model to its listeners.
 */
using System.Collections.Generic;
using PC.Citizens;
using PC.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VM.MVVM;

namespace PC.ViewModels
{
    public class PCCitizenTribeAssetViewModel : MVVMGenericDefaultViewModel<PCCitizenTribeAssetModel>
    {
        public UnityEvent<PCCitizenTribeAssetModel> EventTribeAssetClicked;

        [MVVMBiding]
        public Sprite EmblemIcon => Model.EmblemIcon;

        [MVVMBiding]
        public string TribeName => Model.TribeNameKey.GetTranslationFromId();
        
        [MVVMBiding]
        public string TribeDescription => Model.TribeDescriptionKey.GetTranslationFromId();
        
        [MVVMBiding]
        public string TribeIdeologyDescription => Model.TribeIdeologyDescriptionKey.GetTranslationFromId();
        
        public PCCitizenTribeAssetModel ThisTribeAsset => Model;

        [MVVMBiding]
        public PCCitizenIdeologyAsset MainIdeologyAsset => Model.MainIdeologyAsset;

        [MVVMBiding]
        public PCCitizenIdeologyAsset SecondaryIdeologyAsset => Model.SecondaryIdeologyAsset;
        
        [MVVMBiding]
        public List<PCTraitAssetWithSeparatorModel> TribesTraitsList => Model.TribesTraitsList;

        public override void Set(PCCitizenTribeAssetModel model)
        {
            Model = model;

            InvokeEventModelViewChanged();
        }
        
        public void InvokeEventTribeAssetClicked()
        {
            // Listeners receive the model held at click time, so a later Set changes what they
            // get.
            EventTribeAssetClicked?.Invoke(Model);
        }
    }
}
