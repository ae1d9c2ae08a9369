using System;
using Rewired;
using UnityEngine;

namespace PC.PCInput
{
    /// <summary>
    /// What an owner's input context lets through: the "Default" actions and its own category.
    /// </summary>
    public enum EInputContext
    {
        MAIN_MENU,
        LoadingScreen,
    }

    /// <summary>
    /// The game's input: events raised from the player's actions, gated by the input contexts owners push.
    /// </summary>
    public interface IInputManager
    {
        event Action EventQuickSave;
        event Action EventQuickLoad;
        event Action EventLoadingScreenESCHandling;
        event Action EventAnyButtonPressed;
        event Action EventPauseMenu;
        event Action EventMainMenuSubmitButtonDown;
        event Action EventHigherSelectableButtonDown;
        event Action EventLowerSelectableButtonDown;
        event Action EventIncreaseSeedButtonDown;
        event Action EventDecreaseSeedButtonDown;
        event Action NextObjectOnCarouselButtonDown;
        event Action PreviousObjectOnCarouselButtonDown;
        event Action ConfirmCarouselChoiceButtonDown;
        event Action EventScrollWheelUp;
        event Action EventScrollWheelDown;

        bool IsQuickLoadKeyBeingChanged { get; }
        Player GetPlayer { get; }

        void ResetInputContext();
        void EnableInputContext(EInputContext context, GameObject owner = null);
        void DisableInputContext(GameObject owner);
    }
}
