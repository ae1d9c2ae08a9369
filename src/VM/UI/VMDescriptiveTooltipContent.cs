/*
 * Fills four optional text parts and hides those with nothing to show.
 */
using TMPro;
using UnityEngine;

namespace VM.UI
{
    /// <summary>
    /// Tooltip texts: title, subtitle, description and footer; an empty part is hidden.
    /// </summary>
    public class VMDescriptiveTooltipContent : MonoBehaviour
    {
        [SerializeField] public TMP_Text Title;
        [SerializeField] public TMP_Text Subtitle;
        [SerializeField] public TMP_Text Description;
        [SerializeField] public TMP_Text Footer;

        public void Setup(string title, string subtitle, string description, string footer)
        {
            SetPart(Title, title);
            SetPart(Subtitle, subtitle);
            SetPart(Description, description);
            SetPart(Footer, footer);
        }

        private static void SetPart(TMP_Text part, string text)
        {
            // An unassigned part is skipped, so a tooltip prefab may leave out any of the four.
            if (part)
            {
                part.text = text ?? "";
                // The extension accepts null, so a null text clears and hides the part just as an
                // empty one does.
                part.gameObject.SetActive(!text.IsNullOrEmpty());
            }
        }
    }
}
