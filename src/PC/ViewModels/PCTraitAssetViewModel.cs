/*
 * Presents one trait entry. PCTraitAssetWithSeparatorModel holds a trait asset and two display
 * flags, and PCTraitAssetViewModel exposes the icon, localized name, description and separator
 * flag for binding. Set stores the model and refreshes the view.
 */
using PC.Extensions;
using PC.Traits;
using VM.MVVM;
using UnityEngine;

namespace PC.ViewModels
{
    public class PCTraitAssetViewModel : MVVMGenericDefaultViewModel<PCTraitAssetWithSeparatorModel>
    {
        [MVVMBiding]
        public Sprite TraitIcon => Model.TraitAsset.GetIcon;
        [MVVMBiding]
        public string TraitName => !Model.IsLeaderTrait
            ? Model.TraitAsset.Data.NameKey.GetTranslationFromId()
            : Model.TraitAsset.Data.NameKey.GetTranslationFromId() + " (" + LocalizationStaticKeys.TRAITSNAMES_TraitSource_Leader.GetTranslationFromId() + ")";
        /// <summary>
        /// The description text is filled with the trait's localized parameters.
        /// </summary>
        [MVVMBiding]
        public string TraitDescription => Model.TraitAsset.Data.MechDescKey.GetTranslationFromId(Model.TraitAsset.GetLocalizedParams());
        [MVVMBiding]
        public bool ShowSeparator => Model.ShowSeparator;

        public override void Set(PCTraitAssetWithSeparatorModel model)
        {
            Model = model;
            InvokeEventModelViewChanged();
        }
    }

    public class PCTraitAssetWithSeparatorModel
    {
        public PCTraitAsset TraitAsset;
        public bool ShowSeparator;
        public bool IsLeaderTrait;
    }
}
