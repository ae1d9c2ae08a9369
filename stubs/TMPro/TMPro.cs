// Stand-in for TextMeshPro (outside library): texts, dropdowns and input fields, without drawing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        protected bool m_isPreferredWidthDirty;
        protected bool m_isPreferredHeightDirty;
        protected bool m_isLayoutDirty;
        [SerializeField]
        private string Text = "";

        /// <summary>Setting a new text marks the layout dirty.</summary>
        public string text
        {
            get => Text;
            set
            {
                if (Text != value)
                {
                    Text = value;
                    SetLayoutDirty();
                }
            }
        }
    }

    /// <summary>A font; nothing is drawn, so a dynamic font's atlas holds no glyphs to clear.</summary>
    public class TMP_FontAsset : Object
    {
        /// <summary>
        /// Empty here, so setAtlasSizeToZero is ignored; in TextMesh Pro this clears the asset's
        /// glyph and character tables and its atlas textures.
        /// </summary>
        public void ClearFontAssetData(bool setAtlasSizeToZero = false)
        {
        }
    }

    public static class TMP_Settings
    {
        public static TMP_FontAsset defaultFontAsset { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public override void SetLayoutDirty()
        {
            m_isPreferredWidthDirty = true;
            m_isPreferredHeightDirty = true;
            base.SetLayoutDirty();
            m_isLayoutDirty = true;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) => this.text = text;

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private int Value;

        [field: SerializeField]
        public List<OptionData> options { get; set; } = new List<OptionData>();
        [field: SerializeField]
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>Clamped to the options; a change notifies listeners.</summary>
        public int value
        {
            get => Value;
            set
            {
                // Nothing else is refreshed here, unlike TextMesh Pro, where setting the value
                // also updates the caption that shows the chosen option.
                int clamped = Mathf.Clamp(value, 0, Mathf.Clamp(options.Count - 1, 0, int.MaxValue));
                if (Value != clamped)
                {
                    Value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }

    public class TMP_InputField : Selectable, IDeselectHandler
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string Text = "";

        [field: SerializeField]
        public int characterLimit { get; set; }
        [field: SerializeField]
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        [field: SerializeField]
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

        /// <summary>Cut to characterLimit when one is set; a change notifies listeners.</summary>
        public string text
        {
            get => Text;
            set
            {
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit)
                {
                    value = value.Substring(0, characterLimit);
                }

                if (Text != value)
                {
                    Text = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Only the deselect listeners run here; TextMesh Pro's input field also ends editing when
        /// it loses selection.
        /// </summary>
        public void OnDeselect(BaseEventData eventData) => onDeselect.Invoke(Text);
    }
}
