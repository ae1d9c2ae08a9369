using I2.Loc;
using TMPro;
using UnityEngine;
using VM;

namespace PC.UI
{
    /// <summary>
    /// The dynamic font of each language.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/UI/TextStylesController", fileName = "PCUITextStylesController")]
    public class PCUITextStylesController : ScriptableObject
    {
        [SerializeField] private SerializableDictionary<string, TMP_FontAsset> FontAssetsByLanguage = new SerializableDictionary<string, TMP_FontAsset>();

        /// <summary>
        /// Drops the glyphs the fonts added, so each is filled again for the current language.
        /// </summary>
        public void ResetDynamicAtlases()
        {
            foreach (TMP_FontAsset font in FontAssetsByLanguage.Values)
            {
                font.ClearFontAssetData();
            }
        }

        public void SetFontAssetBasedOnCurrentLanguage() => TMP_Settings.defaultFontAsset = FontAssetsByLanguage.Get(LocalizationManager.CurrentLanguage);
    }
}
