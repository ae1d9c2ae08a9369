using PC.PCInput;
using UnityEngine;
using Zenject;

namespace PC.UI
{
    /// <summary>
    /// The splash of the first menu load: any key dismisses it and binds the menu's keys.
    /// </summary>
    public class PCUISplashScreen : MonoBehaviour
    {
        [SerializeField] private PCUIMainMenuController MainMenuController;
        [Inject] private IInputManager InputManager;

        private void OnEnable() => InputManager.EventAnyButtonPressed += Dismiss;

        private void OnDisable() => InputManager.EventAnyButtonPressed -= Dismiss;

        private void Dismiss()
        {
            gameObject.SetActive(false);
            MainMenuController.BindToKeyboardControls();
        }
    }
}
