/*
 * Turns the first Rewired player's button presses into C# events once per frame. It also decides
 * which Rewired map categories are live, through a list of input contexts pushed by owner objects.
 * ResetInputContext, EnableInputContext and DisableInputContext each change the list and then
 * reapply the map states, so the last pushed context decides which category is on. Subscribers
 * stay attached until ResetEvents clears every handler.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace PC.PCInput
{
    /// <summary>
    /// Raises the input events from the first Rewired player's actions each frame. With no context
    /// pushed every map category is on; otherwise "Default" and the last pushed context's category.
    /// </summary>
    public class PCInputManager : MonoBehaviour, IInputManager
    {
        /// <summary>
        /// Entries are kept in push order and only the last one's category is applied, so earlier
        /// entries matter again only once later ones are removed. The same owner may push several
        /// entries, and a null owner is allowed.
        /// </summary>
        private readonly List<(EInputContext Context, GameObject Owner)> Contexts = new List<(EInputContext, GameObject)>();

        public event Action EventQuickSave;
        public event Action EventQuickLoad;
        public event Action EventLoadingScreenESCHandling;
        public event Action EventAnyButtonPressed;
        public event Action EventPauseMenu;
        public event Action EventMainMenuSubmitButtonDown;
        public event Action EventHigherSelectableButtonDown;
        public event Action EventLowerSelectableButtonDown;
        public event Action EventIncreaseSeedButtonDown;
        public event Action EventDecreaseSeedButtonDown;
        public event Action NextObjectOnCarouselButtonDown;
        public event Action PreviousObjectOnCarouselButtonDown;
        public event Action ConfirmCarouselChoiceButtonDown;
        public event Action EventScrollWheelUp;
        public event Action EventScrollWheelDown;

        /// <summary>
        /// Set by the key settings while the quick-load key is being rebound.
        /// </summary>
        public bool IsQuickLoadKeyBeingChanged { get; set; }

        /// <summary>
        /// Not cached: every access asks Rewired for player 0 again.
        /// </summary>
        public Player GetPlayer => ReInput.players.GetPlayer(0);

        public void ResetEvents()
        {
            // Each chained assignment sets an event's delegate to null and drops all its
            // subscribers; the four lines together cover all fifteen events.
            EventQuickSave = EventQuickLoad = EventLoadingScreenESCHandling = EventAnyButtonPressed = EventPauseMenu = null;
            EventMainMenuSubmitButtonDown = EventHigherSelectableButtonDown = EventLowerSelectableButtonDown = null;
            EventIncreaseSeedButtonDown = EventDecreaseSeedButtonDown = EventScrollWheelUp = EventScrollWheelDown = null;
            NextObjectOnCarouselButtonDown = PreviousObjectOnCarouselButtonDown = ConfirmCarouselChoiceButtonDown = null;
        }

        public void ResetInputContext()
        {
            Contexts.Clear();
            ApplyContext();
        }

        public void EnableInputContext(EInputContext context, GameObject owner = null)
        {
            Contexts.Add((context, owner));
            ApplyContext();
        }

        public void DisableInputContext(GameObject owner)
        {
            // Removes every entry this owner pushed, wherever it sits in the list, so pushes by
            // other owners keep their order.
            Contexts.RemoveAll(c => c.Owner == owner);
            ApplyContext();
        }

        private void ApplyContext()
        {
            var maps = GetPlayer.controllers.maps;
            // Turns all maps off when any context is pushed and all on when none is. For example,
            // with [MAIN_MENU, LoadingScreen] pushed, only "Default" and "LoadingScreen" end up
            // enabled.
            maps.SetAllMapsEnabled(Contexts.Count == 0);
            if (Contexts.Count > 0)
            {
                maps.SetMapsEnabled(true, "Default");
                maps.SetMapsEnabled(true, Contexts[Contexts.Count - 1].Context.ToString());
            }
        }

        private void Update()
        {
            // The table below pairs each Rewired action name with the event's delegate as it is at
            // this point. Handlers added or removed while this frame's events are raised therefore
            // take effect only from the next frame.
            Player player = GetPlayer;
            (string Action, Action Event)[] actions =
            {
                ("QuickSave", EventQuickSave), ("QuickLoad", EventQuickLoad), ("Cancel", EventLoadingScreenESCHandling),
                ("PauseMenu", EventPauseMenu), ("Submit", EventMainMenuSubmitButtonDown), ("Up", EventHigherSelectableButtonDown),
                ("Down", EventLowerSelectableButtonDown), ("IncreaseSeed", EventIncreaseSeedButtonDown),
                ("DecreaseSeed", EventDecreaseSeedButtonDown), ("NextObject", NextObjectOnCarouselButtonDown),
                ("PreviousObject", PreviousObjectOnCarouselButtonDown), ("ConfirmCarouselChoice", ConfirmCarouselChoiceButtonDown),
                ("ScrollUp", EventScrollWheelUp), ("ScrollDown", EventScrollWheelDown),
            };
            // This is sampled before any handler runs, yet EventAnyButtonPressed is raised last,
            // after the specific events.
            bool anyButton = player.GetAnyButtonDown();
            foreach ((string action, Action raise) in actions)
            {
                if (player.GetButtonDown(action))
                {
                    // A press with no subscriber is ignored.
                    raise?.Invoke();
                }
            }

            if (anyButton)
            {
                EventAnyButtonPressed?.Invoke();
            }
        }
    }
}
