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

        static ReInput()
        {
            Engine.ResetHooks += () =>
            {
                Players.Clear();
                ActionCategories = null;
            };
        }

        public static PlayerHelper players { get; } = new PlayerHelper();

        /// <summary>The map category of an action, from the input manager data; unlisted ones are "Default".</summary>
        internal static string CategoryOf(string action)
        {
            if (ActionCategories == null)
            {
                string path = Path.Combine(Resources.Root, "RewiredInputManager.json");
                var data = File.Exists(path) ? JsonConvert.DeserializeObject<InputManagerData>(File.ReadAllText(path)) : null;
                ActionCategories = new Dictionary<string, string>();
                foreach (var category in data?.Categories ?? new Dictionary<string, List<string>>())
                {
                    category.Value.ForEach(a => ActionCategories[a] = category.Key);
                }
            }

            return ActionCategories.TryGetValue(action, out string name) ? name : "Default";
        }

        private sealed class InputManagerData
        {
            public Dictionary<string, List<string>> Categories = null;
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

        /// <summary>True when the action is down this frame and its map category is enabled.</summary>
        public bool GetButtonDown(string actionName) => Input.GetActionDown(actionName) && Enabled(actionName);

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
