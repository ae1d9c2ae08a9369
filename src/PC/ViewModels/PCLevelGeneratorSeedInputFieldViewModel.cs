/*
 * Drives the map seed field, whose seeds run from 0 to 99999. Buttons or input-manager events step
 * the seed by one, SetRandomSeed fills it randomly, and deselecting the field normalizes its text.
 * OnEnable subscribes to the field and input events and OnDisable removes the same handlers, so
 * the two must stay paired. RefreshButtons disables a step button when its limit is reached.
 */
using System;
using Zenject;
using PC.Extensions;
using PC.Scenarios;
using PC.PCInput;
using VM;
using VM.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VM.MVVM;


namespace PC.ViewModels
{
    public class PCLevelGeneratorSeedInputFieldViewModel : VM.MVVM.MVVMViewModel
    {
        
        #region "Inspector"
        
        [SerializeField] private TMP_InputField LevelGeneratorSeedInputField;
        [SerializeField] private Button DecrementButton;
        [SerializeField] private Button IncrementButton;
        [SerializeField] protected VMFixedTooltip Tooltip;
        
        
        #endregion
        
        
        #region "Dependencies"

        [Inject] private IInputManager InputManager;
        
        #endregion
        
        
        #region "Private Properties"

        private const int MaxSeed = 99999;
        private const int CharacterLimit = 5;
        
        #endregion
        
        protected override bool IsModelNotNull()
        {
            return true;
        }
        
        
        private void Awake()
        {
            // Five characters is enough to hold MaxSeed, 99999.
            LevelGeneratorSeedInputField.characterLimit = CharacterLimit;
            // Supplies a title and a description, with empty strings in the other two slots.
            Tooltip.Content<VMDescriptiveTooltipContent>().Setup(
                LocalizationStaticKeys.PAUSEMENUVIEW_MainMenu_Seed.GetTranslationFromId(),
                "",
                LocalizationStaticKeys.TOOLTIPDESCRIPTIONS_MapSeedDescription.GetTranslationFromId(),
                "");
        }

        private void OnEnable()
        {
            LevelGeneratorSeedInputField.onDeselect.AddListener(ValidateSeed);
            LevelGeneratorSeedInputField.onValueChanged.AddListener(RefreshButtons);
            // Done once here because onValueChanged does not fire for text already present when
            // the field is enabled.
            RefreshButtons(LevelGeneratorSeedInputField.text);

            InputManager.EventIncreaseSeedButtonDown += IncrementSeed;
            InputManager.EventDecreaseSeedButtonDown += DecrementSeed;
        }
        
        
        private void OnDisable()
        {
            LevelGeneratorSeedInputField.onDeselect.RemoveListener(ValidateSeed);
            LevelGeneratorSeedInputField.onValueChanged.RemoveListener(RefreshButtons);
            
            InputManager.EventIncreaseSeedButtonDown -= IncrementSeed;
            InputManager.EventDecreaseSeedButtonDown -= DecrementSeed;
        }

        /// <summary>
        /// Text that does not parse is left unchanged, and 99999 stays at 99999. Assigning text
        /// fires onValueChanged, which refreshes the buttons.
        /// </summary>
        public void IncrementSeed()
        {
            
            if (int.TryParse(LevelGeneratorSeedInputField.text, out int seed))
            {
                if (seed >= MaxSeed)
                {
                    return;
                }

                seed++;

                LevelGeneratorSeedInputField.text = seed.ToString();
            }
        }
        
        public void SetRandomSeed()
        {
            // Random.Range with int arguments excludes the upper bound, so results run from 0 to
            // 99998.
            int RandomSeed = UnityEngine.Random.Range(0, MaxSeed);
            LevelGeneratorSeedInputField.text = RandomSeed.ToString();
            Debug.Log("RandomSeed: " + RandomSeed.ToString());
        }

        public void  DecrementSeed()
        {
            if (int.TryParse(LevelGeneratorSeedInputField.text, out int seed))
            {
                if (seed <= 0)
                {
                    return;
                }

                seed--;
                LevelGeneratorSeedInputField.text = seed.ToString();
            }
        }
        
        /// <summary>
        /// Unparseable text, including an empty field, becomes MaxSeed, and negatives become 0. For
        /// example, "" becomes "99999", "-5" becomes "0", and "42" stays "42".
        /// </summary>
        private void ValidateSeed(string seedString)
        {
            int seed = 0;
            if (int.TryParse(seedString, out int _seed))
            {
                seed = _seed;

                if (_seed < 0)
                {
                    seed = 0;
                }
            }
            else
            {
                seed = MaxSeed;
            }

            LevelGeneratorSeedInputField.text = seed.ToString();
        }

        /// <summary>
        /// Returns 0 when the text does not parse, because int.TryParse sets its out value to 0 on
        /// failure.
        /// </summary>
        public int GetCurrentSeed()
        {
            int seed = 0;
            int.TryParse(LevelGeneratorSeedInputField.text, out seed);
            return seed;
        }

        /// <summary>
        /// Unparseable text leaves both buttons as they were. A seed of 0 disables decrement, and
        /// 99999 disables increment.
        /// </summary>
        private void RefreshButtons(string seedString)
        {
            if (!int.TryParse(seedString, out int seed))
            {
                return;
            }
            DecrementButton.interactable = seed > 0;
            IncrementButton.interactable = seed < MaxSeed;
        }
        
    }
}
