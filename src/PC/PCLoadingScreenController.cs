/*
 * Drives the visible loading screen from its manager's events: it fades a full-screen image in,
 * shows phase text, a progress slider and a random tip, shows prompts when loading ends, and fades
 * out again. OnEnable hides everything and subscribes before telling the manager it is ready.
 * Show's fade ends in OnShown, which locks the main camera and reports back, and Hide runs a
 * coroutine ending in OnHidden, which reports back and tears down the intro video. The intro
 * player and canvas are destroyed after the first hide, and every later use of them checks for
 * null.
 */
using System.Collections.Generic;
using PC.Installers;
using PC.PCInput;
using PC.WorldView.ViewModels;
using System.Collections;
using PC.ViewModels;
using PC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;
using PC.Extensions;
using PC.WorldView;

namespace PC
{
	public class PCLoadingScreenController : MonoBehaviour
	{

		// Loading UI References
		[SerializeField] public UnityEvent EventShowIntro;
		[SerializeField] PCLoadingScreenManager Manager;
		[SerializeField] Canvas MyCanvas;
		[SerializeField] GameObject BackgroundCanvasGameObject;
		[SerializeField] public Camera Camera;
		[SerializeField] Image FadeImage;
	
		[SerializeField] GameObject  LoadingUI;
		[SerializeField] GameObject  HintsAndPromptsUI;
		[SerializeField] GameObject  PressAnyButtonPrompt;
		[SerializeField] GameObject  LoadingErrorPrompt;
		[SerializeField] CanvasGroup GameIntroCanvasGroup;
		[SerializeField] VideoPlayer GameIntroVideoPlayer;
		[SerializeField] TextMeshProUGUI LoadingLabel;
		[SerializeField] TextMeshProUGUI LoadingPhaseLabel;
		[SerializeField] Slider             LoadingSlider;

		[Inject] PCUITipsAndTricksController TipsAndTricksController;
		[Inject] PCInput.IInputManager InputManager;
		[SerializeField] PCTipsAndTricksViewModel TipsAndTricksViewModel;

		[SerializeField] VM.VMResourceObject VideoIntroResource;

		/// <summary>
		/// The caller passed as loadingSource is handed to LoadItem; this controller passes itself
		/// both here and to ReleaseVideoIntroResource. If VideoIntroResource is not assigned, the
		/// player's clip is set to null.
		/// </summary>
		public void LoadVideoIntroResource(object loadingSource)
		{
			VideoIntroResource?.LoadItem<UnityEngine.Video.VideoClip>(loadingSource);
			if (GameIntroVideoPlayer)  { GameIntroVideoPlayer.clip = VideoIntroResource?.GetLoadedObject<UnityEngine.Video.VideoClip>(); }
		}
		public void ReleaseVideoIntroResource(object loadingSource)
		{
			if (GameIntroVideoPlayer) { GameIntroVideoPlayer.Stop(); GameIntroVideoPlayer.clip = null; }
			VideoIntroResource?.ReleaseItem(loadingSource);
		}

		/// <summary>
		/// Set by each Show call and read when hiding, to choose between fading the fade image and
		/// fading the intro canvas.
		/// </summary>
		bool ShowIntroAfterLoad = false;

		#region Monobehavior Events
		void OnEnable()
		{
			MyCanvas.enabled = false;
			BackgroundCanvasGameObject.SetActive(false);
			LoadingUI.gameObject.SetActive(false);
			HintsAndPromptsUI.gameObject.SetActive(false);
			PressAnyButtonPrompt.SetActive(false);

			Manager.OnShow          += Show;
			Manager.OnHide          += Hide;
			Manager.OnLoadingProgress += LoadingProgress;
			Manager.OnLoadingDone += OnLoadingDoneHandler;
			Manager.OnGameStarting += OnGameStarting;

			Manager.EventBackToMainMenu += LoadSceneHandler;
			Manager.OnShowIntro += ShowIntro;
			
			Manager.SetReady();
		}
		
		void OnDisable()
		{
			Manager.OnShow          -= Show;
			Manager.OnHide          -= Hide;
			Manager.OnLoadingProgress -= LoadingProgress;
			Manager.OnLoadingDone -= OnLoadingDoneHandler;
			Manager.OnGameStarting -= OnGameStarting;
			Manager.EventBackToMainMenu -= LoadSceneHandler;
			Manager.OnShowIntro -= ShowIntro;
			
			RTS_Camera.UnlockMainCameraActivityByObject(this.gameObject);
		}
		#endregion

		void ShowIntro()
		{
			LoadVideoIntroResource(this);
			if (GameIntroCanvasGroup)
			{
				GameIntroCanvasGroup.alpha = 0;
				// The intro canvas fades in over the manager's fade-out time, with time scale
				// ignored so it still animates when the time scale is zero.
				LeanTween.alphaCanvas(GameIntroCanvasGroup, 1f, Manager.FadingOutTime).setDelay(0.01f).setIgnoreTimeScale(true);
			}
			EventShowIntro?.Invoke();
		}

		void Show(bool showIntroAfterLoad)
		{
			ShowIntroAfterLoad = showIntroAfterLoad;
			TipsAndTricksViewModel.Set(TipsAndTricksController.GetRandomTip());
			MyCanvas.enabled = true;
			BackgroundCanvasGameObject.SetActive(true);

			FadeImage.SetAlpha(0);
			// Fades the image from transparent to opaque, ignoring time scale; the loading UI and
			// camera appear only in OnShown, once this fade completes.
			LeanTween.alpha(FadeImage.rectTransform, 1, Manager.FadingInTime).setIgnoreTimeScale(true).setOnComplete(OnShown);
		}

		void OnLoadingDoneHandler(PCLoadingScreenManager.EPromptType promptType)
		{
			// Only the two listed prompt types change the UI, and any other value leaves it as it
			// is. Only press-any-key turns on the main menu input context, keyed to this object;
			// Hide and LoadSceneHandler turn it off again.
			switch (promptType)
			{
				case PCLoadingScreenManager.EPromptType.PressAnyKeyToContinue:
					InputManager.EnableInputContext(PCInput.EInputContext.MAIN_MENU, gameObject);
					LoadingUI.gameObject.SetActive(false);
					HintsAndPromptsUI.gameObject.SetActive(true);
					PressAnyButtonPrompt.SetActive(true);
					LoadingErrorPrompt.SetActive(false);
					break;
				case PCLoadingScreenManager.EPromptType.PressEscToGoBack:
					LoadingUI.gameObject.SetActive(false);
					HintsAndPromptsUI.gameObject.SetActive(true);
					PressAnyButtonPrompt.SetActive(false);
					LoadingErrorPrompt.SetActive(true);
					break;
			}
		}

		void OnGameStarting()
		{
			HintsAndPromptsUI.gameObject.SetActive(false);
			PressAnyButtonPrompt.SetActive(false);
		}

		void LoadSceneHandler(string sceneName)
		{
			// On the back-to-main-menu path, input, the camera lock and the intro clip are all
			// released before the named scene is loaded.
			InputManager.DisableInputContext(gameObject);
			RTS_Camera.UnlockMainCameraActivityByObject(this.gameObject);

			ReleaseVideoIntroResource(this);
			Camera.gameObject.SetActive(false);
			PressAnyButtonPrompt.SetActive(false);
			LoadingErrorPrompt.SetActive(false);
			SceneManager.LoadScene(sceneName);
		}

		/// <summary>
		/// Animate fade out, call OnHidden when done
		/// </summary>
		public void Hide()
		{
			InputManager.DisableInputContext(gameObject);
			StartCoroutine(HideCoroutine());
		}

		IEnumerator HideCoroutine()
		{
			// Outside play mode, the release, the unlock and the frame waits are skipped. The two
			// yielded frames put off hiding the loading camera until two frames after the main
			// camera is unlocked.
			if (Application.isPlaying)
			{
				ReleaseVideoIntroResource(this);
				RTS_Camera.UnlockMainCameraActivityByObject(this.gameObject);
				yield return null;
				yield return null;
			}
			

			Camera.gameObject.SetActive(false);
			PressAnyButtonPrompt.SetActive(false);
			LoadingErrorPrompt.SetActive(false);
			// Without the intro, the fade image fades out. With it, the fade image is cleared at
			// once and the intro canvas fades instead. If that canvas is missing, OnHidden is
			// called at once.
			if (!ShowIntroAfterLoad)
			{
				LeanTween.alpha(FadeImage.rectTransform, 0, Manager.FadingOutTime).setDelay(0.01f).setIgnoreTimeScale(true).setOnComplete(OnHidden);
			}
			else
			{
				FadeImage.SetAlpha(0);
				if (GameIntroCanvasGroup)
				{
					LeanTween.alphaCanvas(GameIntroCanvasGroup, 0f, Manager.FadingOutTime).setDelay(0.01f).setIgnoreTimeScale(true).setOnComplete(OnHidden);
				}
				else
				{
					OnHidden();
				}
			}
		}

		void LoadingProgress(PCLoadingScreenManager.ELoadingPhase phase, float value) {
			// A phase with no entry in LocalizedLoadingPhases clears the label instead of keeping
			// the old text. Unity's Slider clamps value to its own minimum and maximum.
			string labelToPrint = "";
			if (LocalizedLoadingPhases.ContainsKey(phase)) labelToPrint = LocalizedLoadingPhases[phase].GetTranslationFromId();
			LoadingPhaseLabel.text = labelToPrint;
			LoadingSlider.value = value;
		}

        /// <summary>
        /// Maps loading phases to localization keys. The UI-scene phases reuse the labels of the
        /// matching scene phases, so ActivatingUIScene shows the same text as ActivatingScenes.
        /// </summary>
        private Dictionary<PCLoadingScreenManager.ELoadingPhase, string> LocalizedLoadingPhases = new Dictionary<PCLoadingScreenManager.ELoadingPhase, string>() {
			{ PCLoadingScreenManager.ELoadingPhase.StartLoading,      LocalizationStaticKeys.PAUSEMENUVIEW_LoadingScreen_StartLoading_Label },
			{ PCLoadingScreenManager.ELoadingPhase.ActivatingScenes,  LocalizationStaticKeys.PAUSEMENUVIEW_LoadingScreen_ActivatingScenes_Label },
			{ PCLoadingScreenManager.ELoadingPhase.ActivatingUIScene, LocalizationStaticKeys.PAUSEMENUVIEW_LoadingScreen_ActivatingScenes_Label },
			{ PCLoadingScreenManager.ELoadingPhase.FinalizeLoading,   LocalizationStaticKeys.PAUSEMENUVIEW_LoadingScreen_FinalizeLoading_Label },
			{ PCLoadingScreenManager.ELoadingPhase.LoadingSave,       LocalizationStaticKeys.PAUSEMENUVIEW_LoadingScreen_LoadingSave_Label },
			{ PCLoadingScreenManager.ELoadingPhase.LoadingScenes,     LocalizationStaticKeys.PAUSEMENUVIEW_LoadingScreen_LoadingScenes_Label },
			{ PCLoadingScreenManager.ELoadingPhase.LoadingUIScene,    LocalizationStaticKeys.PAUSEMENUVIEW_LoadingScreen_LoadingScenes_Label },
			{ PCLoadingScreenManager.ELoadingPhase.UnloadingScenes,   LocalizationStaticKeys.PAUSEMENUVIEW_LoadingScreen_UnloadingScenes_Label },
		};

		void OnShown()
		{
			// The main camera lock is taken only in play mode, matching the play-mode-only unlock
			// in HideCoroutine.
			Camera.gameObject.SetActive(true);
            if (Application.isPlaying)
            {
                RTS_Camera.LockMainCameraActivityByObject(gameObject);
            }
			LoadingUI.gameObject.SetActive(true);
			HintsAndPromptsUI.gameObject.SetActive(true);
			Manager.OnShown();
		}

		void OnHidden()
		{
			if (GameIntroCanvasGroup) GameIntroCanvasGroup.gameObject.SetActive(false);
			Camera.gameObject.SetActive(false);
			MyCanvas.enabled = false;
			BackgroundCanvasGameObject.SetActive(false);
			Manager.OnHidden();
			ReleaseVideoIntroResource(this);
			// The video player and intro canvas objects are destroyed one second later and their
			// fields set to null, so later shows and hides skip every intro step.
			if (GameIntroVideoPlayer)
			{
				if (GameIntroVideoPlayer.targetTexture) GameIntroVideoPlayer.targetTexture.Release();
				GameIntroVideoPlayer.targetTexture = null;
				if (GameIntroVideoPlayer.gameObject) Destroy(GameIntroVideoPlayer.gameObject, 1);
				GameIntroVideoPlayer = null;
			}
			if (GameIntroCanvasGroup && GameIntroCanvasGroup.gameObject) 
            {
                Destroy(GameIntroCanvasGroup.gameObject, 1);
                GameIntroCanvasGroup = null;
            }
		}

		public void OnIntroFinished() {
			Manager.CallIntroFinished();
		}

	}
}
