using PC.PCInput;
using Zenject;

namespace PC.UI
{
    /// <summary>
    /// The in-game pause window: the pause key opens it once the game is playing, pausing time, and
    /// closes it again; it leaves to the main menu or quits.
    /// </summary>
    public class PCUIPauseMenuView : PCUIView
    {
        [Inject] private IInputManager InputManager;
        [Inject] private PCGameManager GameManager;

        private void Awake()
        {
            InputManager.EventPauseMenu += Toggle;
            Hide();
        }

        private void OnDestroy() => InputManager.EventPauseMenu -= Toggle;

        private void Toggle()
        {
            if (gameObject.activeSelf)
            {
                GameManager.TimeManager.SetBeforePauseTime();
                Hide();
            }
            else if (GameManager.IsGameReadyToPlay() && !GameManager.HasActiveLoadingScreen())
            {
                GameManager.TimeManager.Pause();
                gameObject.SetActive(true);
            }
        }

        public void LoadMainMenu() => GameManager.LoadMainMenu();

        public void ExitGame() => GameManager.ExitGame();
    }
}
