// Stand-in for Rewired (outside library): players whose actions come from the start's input, gated by map categories.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;

namespace Rewired
{
    public static class ReInput
    {
        private static readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        private static Dictionary<string, string> ActionCategories;
        private static Dictionary<KeyCode, List<string>> KeyActions;

        static ReInput()
        {
            Engine.ResetHooks += () =>
            {
                Players.Clear();
                ActionCategories = null;
                KeyActions = null;
            };
        }

        public static PlayerHelper players { get; } = new PlayerHelper();

        /// <summary>The map category of an action, from the input manager data; unlisted ones are "Default".</summary>
        internal static string CategoryOf(string action)
        {
            LoadData();
            return ActionCategories.TryGetValue(action, out string name) ? name : "Default";
        }

        /// <summary>Whether a keyboard key is mapped to the action in the input manager data (a key may serve one action per category).</summary>
        internal static bool IsMapped(KeyCode key, string action)
        {
            LoadData();
            return KeyActions.TryGetValue(key, out List<string> actions) && actions.Contains(action);
        }

        private static void LoadData()
        {
            if (ActionCategories != null)
            {
                return;
            }

            string path = Path.Combine(Resources.Root, "RewiredInputManager.json");
            var data = File.Exists(path) ? JsonConvert.DeserializeObject<InputManagerData>(File.ReadAllText(path)) : new InputManagerData();
            ActionCategories = new Dictionary<string, string>();
            foreach (var category in data.Categories)
            {
                category.Value.ForEach(a => ActionCategories[a] = category.Key);
            }

            KeyActions = data.Keyboard;
        }

        private sealed class InputManagerData
        {
            public Dictionary<string, List<string>> Categories = new Dictionary<string, List<string>>();
            public Dictionary<KeyCode, List<string>> Keyboard = new Dictionary<KeyCode, List<string>>();
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper() { }

            /// <summary>One player per id, made on first use.</summary>
            public Player GetPlayer(int playerId)
            {
                if (!Players.TryGetValue(playerId, out Player player))
                {
                    Players[playerId] = player = new Player();
                }

                return player;
            }
        }
    }

    public class Player
    {
        internal Player() { }

        public ControllerHelper controllers { get; } = new ControllerHelper();

        /// <summary>True when the action, or a keyboard key mapped to it, is down this frame and its map category is enabled.</summary>
        public bool GetButtonDown(string actionName) =>
            (Input.GetActionDown(actionName) || Input.KeysDown.Any(k => ReInput.IsMapped(k, actionName))) && Enabled(actionName);

        /// <summary>Any enabled action or any keyboard key down this frame.</summary>
        public bool GetAnyButtonDown() => Input.ActionsDown.Any(Enabled) || Input.KeysDown.Count > 0;

        private bool Enabled(string action) => controllers.maps.IsEnabled(ReInput.CategoryOf(action));

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }

            public MapHelper maps { get; } = new MapHelper();

            public sealed class MapHelper
            {
                private readonly Dictionary<string, bool> CategoryStates = new Dictionary<string, bool>();
                private bool AllState = true;

                internal MapHelper() { }

                public void SetAllMapsEnabled(bool state)
                {
                    CategoryStates.Clear();
                    AllState = state;
                }

                public void SetMapsEnabled(bool state, string categoryName) => CategoryStates[categoryName] = state;

                /// <summary>Whether the maps of a category are enabled; every category starts enabled.</summary>
                internal bool IsEnabled(string categoryName) => CategoryStates.TryGetValue(categoryName, out bool state) ? state : AllState;
            }
        }
    }
}
