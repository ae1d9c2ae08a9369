// Stand-in for Unity UI (not rebuilt): selectables, graphics and layout marks, without drawing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        protected UnityAction m_OnDirtyLayoutCallback;

        [field: SerializeField]
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;

        public virtual void SetLayoutDirty()
        {
            if (!IsActive())
            {
                return;
            }

            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            m_OnDirtyLayoutCallback?.Invoke();
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        [field: SerializeField]
        public bool ignoreLayout { get; set; }
    }

    /// <summary>Rects marked for layout rebuild; the frame loop rebuilds (clears) them at the end of each frame.</summary>
    public static class LayoutRebuilder
    {
        internal static readonly HashSet<RectTransform> Pending = new HashSet<RectTransform>();

        /// <summary>
        /// The given rect itself is marked here, whereas Unity's rebuilder climbs to the topmost
        /// layout group above it and queues that one.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) => Pending.Add(rect);

        internal static void RebuildPending() => Pending.Clear();
    }

    public class Selectable : UIBehaviour
    {
        [field: SerializeField]
        public bool interactable { get; set; } = true;

        /// <summary>Interactable when it is and no canvas group above it blocks interaction.</summary>
        public virtual bool IsInteractable()
        {
            // Every canvas group up to the root counts here; Unity stops climbing at a group that
            // sets ignoreParentGroups.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group && !group.interactable)
                {
                    return false;
                }
            }

            return interactable;
        }

        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [field: SerializeField]
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Any click presses here, whereas Unity's button reacts only to the left pointer button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Press();

        public virtual void OnSubmit(BaseEventData eventData) => Press();

        private void Press()
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool IsOn;

        [field: SerializeField]
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        [field: SerializeField]
        public ToggleGroup group { get; set; }

        /// <summary>In an active group one turned on turns the others off, and the last one on stays on unless the group allows none.</summary>
        public bool isOn
        {
            get => IsOn;
            set
            {
                bool grouped = group && group.isActiveAndEnabled && IsActive();
                if (IsOn == value || (grouped && !value && !group.allowSwitchOff && !group.Others(this).Any(t => t.isOn)))
                {
                    return;
                }

                IsOn = value;
                if (grouped && value)
                {
                    group.Others(this).ForEach(t => t.isOn = false);
                }

                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Only this toggle's flag changes here; in Unity the group rules still apply and turn the
        /// other toggles off, just without callbacks.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value) => IsOn = value;

        public void OnPointerClick(PointerEventData eventData) => OnSubmit(eventData);

        public void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [field: SerializeField]
        public bool allowSwitchOff { get; set; }

        internal List<Toggle> Others(Toggle toggle) => Object.FindObjectsOfType<Toggle>().Where(t => t.group == this && t != toggle).ToList();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float Value;

        [field: SerializeField]
        public float minValue { get; set; }
        [field: SerializeField]
        public float maxValue { get; set; } = 1f;
        [field: SerializeField]
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => Value;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (Value != clamped)
                {
                    Value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }
}
