/*
 * Runs the top-level main menu. Its buttons open submenus by swapping this object for a container,
 * continue the latest save or exit, and can be stepped through with up, down and submit input from
 * the input manager. Buttons are gathered once in Awake, in hierarchy order, and
 * CurrentButtonIndex into that list works as the keyboard cursor. Hovering with the pointer
 * suspends keyboard navigation until the pointer leaves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PC.PCInput;
using PC.UI.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace PC.UI
{
	public class PCUIMainMenuController : MonoBehaviour
	{
		public string LatestSaveId { get; set; }
		[Inject] IInputManager InputManager;
		
		[SerializeField] public PCUIMainMenuWindowController MainMenuWindowController;
		[SerializeField] GameObject NewGameMenuContainer;
		[SerializeField] GameObject LoadGameMenuContainer;
		[SerializeField] GameObject SettingsMenuContainer;
		[SerializeField] GameObject CreditsMenuContainer;

		List<Button> Buttons = new List<Button>();
		bool AllowKeyboardInput = true;
		Dictionary<Button,PCUISelectableWithSound> SelectablesWithSound;
		int CurrentButtonIndex = 0;
		/// <summary>
		/// Stays false until BindToKeyboardControls is first called from outside, so OnEnable does
		/// not subscribe to input before then. After that, every enable subscribes again, matching
		/// the unsubscribe in OnDisable.
		/// </summary>
		bool AllowOnEnableBinding = false;

		void Awake()
		{
			Buttons = GetComponentsInChildren<Button>().ToList();
			SelectablesWithSound = new Dictionary<Button, PCUISelectableWithSound>();
			for (int i = 0; i < Buttons.Count; i++)
			{
				PCUISelectableWithSound selectableWithSound = Buttons[i].GetComponent<PCUISelectableWithSound>();
				if (selectableWithSound != null)
				{
					SelectablesWithSound.Add(Buttons[i], selectableWithSound);
				}
			}
		}
		
		void OnEnable()
		{
			if (AllowOnEnableBinding)
			{
				BindToKeyboardControls();
			}
			// Selection waits until the end of the frame and then restores the button at
			// CurrentButtonIndex, so returning from a submenu reselects the button last used.
			StartCoroutine(SetSelectedButton());
			AllowKeyboardInput = true;
		}

		public void BindToKeyboardControls()
		{
			AllowOnEnableBinding = true;
			
			InputManager.EventHigherSelectableButtonDown += OnHigherSelectable;
			InputManager.EventLowerSelectableButtonDown += OnLowerSelectable;
			InputManager.EventMainMenuSubmitButtonDown += OnSubmit;
		}
		
		IEnumerator SetSelectedButton()
		{
			yield return new WaitForEndOfFrame();
			if (!Buttons.IsNullOrEmpty())
			{
				EventSystem.current.SetSelectedGameObject(Buttons[CurrentButtonIndex].gameObject);
			}
		}
		
		void OnDisable()
		{
			InputManager.EventHigherSelectableButtonDown -= OnHigherSelectable;
			InputManager.EventLowerSelectableButtonDown -= OnLowerSelectable;
			InputManager.EventMainMenuSubmitButtonDown -= OnSubmit;
		}

		public void ContinueButtonHandler()
		{
			// Does nothing when no save ID has been set.
			if (!LatestSaveId.IsNullOrEmpty())
			{
				MainMenuWindowController.OnLoadGameButtonClick(LatestSaveId);
			}
		}

		public void NewGameButtonHandler()
		{
			gameObject.SetActive(false);
			NewGameMenuContainer.SetActive(true);
		}
		
		public void LoadGameButtonHandler()
		{
			gameObject.SetActive(false);
			LoadGameMenuContainer.SetActive(true);
		}
		
		public void SettingsButtonHandler()
		{
			gameObject.SetActive(false);
			SettingsMenuContainer.SetActive(true);
		}
		
		public void CreditsButtonHandler()
		{
			gameObject.SetActive(false);
			CreditsMenuContainer.SetActive(true);
		}

		public void ExitButtonHandler()
		{
			MainMenuWindowController.GameManager.ExitGame(true);
		}

		void OnHigherSelectable()
		{
			if (AllowKeyboardInput)
			{
				// Movement stops at the ends instead of wrapping: with three buttons, Higher from
				// index 0 and Lower from index 2 do nothing. Each move also raises the new
				// button's pointer-enter sound event if that button has a sound component.
				if (CurrentButtonIndex > 0)
				{
					CurrentButtonIndex--;
					var currentButton = Buttons[CurrentButtonIndex];
					EventSystem.current.SetSelectedGameObject(currentButton.gameObject);
					if (SelectablesWithSound.ContainsKey(currentButton))
					{
						SelectablesWithSound[currentButton].InvokeEventSelectablePointerEnter();
					}
				}
			}
		}
		
		void OnLowerSelectable()
		{
			if (AllowKeyboardInput)
			{
				// Stops at the last index, Buttons.Count - 1.
				if (CurrentButtonIndex + 1 < Buttons.Count)
				{
					CurrentButtonIndex++;
					var currentButton = Buttons[CurrentButtonIndex];
					EventSystem.current.SetSelectedGameObject(currentButton.gameObject);
					if (SelectablesWithSound.ContainsKey(currentButton))
					{
						SelectablesWithSound[currentButton].InvokeEventSelectablePointerEnter();
					}
				}
			}
		}

		void OnSubmit()
		{
			if (AllowKeyboardInput)
			{
				if (CurrentButtonIndex >= 0 && CurrentButtonIndex < Buttons.Count)
				{
					var currentButton = Buttons[CurrentButtonIndex];
					// Submits the button as if it were pressed, then passes the submit separately
					// to its sound component.
					currentButton.OnSubmit(new PointerEventData(EventSystem.current));
					if (SelectablesWithSound.ContainsKey(currentButton))
					{
						SelectablesWithSound[currentButton].OnSubmit(null);
					}
				}
			}
		}

		public void OnButtonPointerEnter()
		{
			// Pointer hover clears the selection and blocks keyboard moves and submit until
			// OnButtonPointerExit.
			AllowKeyboardInput = false;
			EventSystem.current.SetSelectedGameObject(null);
		}

		public void OnButtonPointerExit()
		{
			AllowKeyboardInput = true;
		}
	}
}
