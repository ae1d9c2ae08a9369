using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The <c>screen</c> line: the active UI of every loaded scene, then of DontDestroyOnLoad, in hierarchy order.</summary>
    internal static class ScreenDump
    {
        public static void Print()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
                {
                    Walk(root);
                }
            }

            // DontDestroyOnLoad roots come after every loaded scene.
            foreach (GameObject root in SceneData.DontDestroy.Roots)
            {
                Walk(root);
            }
        }

        private static void Walk(GameObject go)
        {
            // An inactive object hides its whole subtree, so its children are not visited.
            if (!go.activeInHierarchy)
            {
                return;
            }

            foreach (Behaviour shown in go.GetComponents<Behaviour>())
            {
                // A disabled behaviour prints nothing, but the children are still walked.
                string line = shown.enabled ? Describe(shown, go.name) : null;
                if (line != null)
                {
                    Console.Out.WriteLine("screen: " + line);
                }
            }

            foreach (Transform child in go.transform)
            {
                Walk(child.gameObject);
            }
        }

        private static string Describe(Behaviour shown, string name)
        {
            switch (shown)
            {
                // Empty text fails the guard and ends at default, so nothing is printed.
                case TMP_Text text when !string.IsNullOrEmpty(text.text):
                    return $"text {name} {Quote(text.text)}";
                case Toggle toggle:
                    return $"toggle {name} {(toggle.isOn ? "on" : "off")}";
                case Slider slider:
                    // Invariant culture keeps the decimal point, so 0.5 prints as 0.50.
                    return $"slider {name} {slider.value.ToString("0.00", CultureInfo.InvariantCulture)}";
                case Button button:
                    return $"button {name}{(button.IsInteractable() ? "" : " (not interactable)")}";
                case TMP_Dropdown dropdown:
                    // An out-of-range value prints an empty option. For example, a dropdown with
                    // no options gives "[0] ".
                    string option = dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "";
                    return $"dropdown {name} [{dropdown.value}] {option}";
                case TMP_InputField input:
                    return $"input {name} {Quote(input.text)}";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only newlines are escaped: a line break prints as \n, so one entry stays on one line.
        /// </summary>
        private static string Quote(string text) => "\"" + text.Replace("\n", "\\n") + "\"";
    }
}
