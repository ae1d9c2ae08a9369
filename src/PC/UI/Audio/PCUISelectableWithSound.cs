using UnityEngine;
using UnityEngine.EventSystems;
using VM;

namespace PC.UI.Audio
{
    /// <summary>
    /// Plays the hover and submit sounds of the selectable it sits on, through sound event assets.
    /// </summary>
    public class PCUISelectableWithSound : MonoBehaviour
    {
        [SerializeField] private VMEventVoid PointerEnterSound;
        [SerializeField] private VMEventVoid SubmitSound;

        public void InvokeEventSelectablePointerEnter() => Play(PointerEnterSound);

        public void OnSubmit(BaseEventData eventData) => Play(SubmitSound);

        private static void Play(VMEventVoid sound)
        {
            if (sound)
            {
                sound.Invoke();
            }
        }
    }
}
