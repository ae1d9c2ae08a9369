/*
 * Keeps a button selected for gamepad navigation. Each frame, unless any blocking object is active
 * in the hierarchy, it selects the first active and enabled button in DefaultSelectedItem whenever
 * nothing is selected.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PC.UI
{
    public class PCUIMainMenuGamepadSelector : MonoBehaviour 
    {
        [SerializeField] List<Button> DefaultSelectedItem;
        [SerializeField] private List<GameObject> ObjectsBlockingDefaultSelector = new List<GameObject>();

        private void Update()
        {
            if (ObjectsBlockingDefaultSelector.Any(go => go.activeInHierarchy))
                return;

            MakeSureAnyUIElementIsSelected();
        }

        private void MakeSureAnyUIElementIsSelected()
        {
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                var defaultButton = DefaultSelectedItem.FirstOrDefault(button => {return button.isActiveAndEnabled; });
                // If none of the listed buttons is active and enabled, the selection stays empty.
                if (!defaultButton)
                    return;


                defaultButton.Select();
            }
        }

        void OnDisable()
        {
            if (EventSystem.current)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        void OnEnable()
        {
            // Clearing the selection on enable lets the next Update select the default button. The
            // check skips scenes with no event system.
            if (EventSystem.current)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }
}
