using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace Example
{
    /// <summary>
    /// The Unity player's part: reads the arguments, registers the scenes, starts the first one, then
    /// applies one input line at the start of each frame until the game quits or the input ends.
    /// </summary>
    public static class Start
    {
        public static void Run(string[] args, TextReader input)
        {
            string firstScene = "PCMainMenu_New";
            string data = "player-data";
            bool development = false;
            // Recognised arguments are --development and --data path. Other -- words are reported
            // as unknown. Any plain word becomes the first scene, and the last one wins.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--development")
                {
                    development = true;
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    // A --data with nothing after it is reported as an unknown argument by the
                    // next branch.
                    data = args[++i];
                }
                else if (args[i].StartsWith("--"))
                {
                    Console.Out.WriteLine("start: unknown argument " + args[i]);
                }
                else
                {
                    firstScene = args[i];
                }
            }

            Debug.isDebugBuild = development;
            // A relative path resolves against the current directory.
            Application.persistentDataPath = Path.GetFullPath(data);
            // The folder exists before any scene starts.
            Directory.CreateDirectory(Application.persistentDataPath);

            // Scenes must be registered before Engine.Start looks up firstScene.
            Scenes.Register();
            Engine.Start(firstScene);
            string line;
            // The quit check comes first, so no further line is read once the game has asked to
            // quit.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                // TrimEnd('\r') accepts CRLF input.
                int frames = Apply(line.TrimStart().TrimEnd('\r'));
                for (int i = 0; i < frames; i++)
                {
                    Engine.Frame();
                    // Stops the rest of a wait once quit is requested.
                    if (Engine.QuitRequested)
                    {
                        break;
                    }
                }
            }

            // When the input runs out, the game is asked to quit and one more frame runs.
            if (!Engine.QuitRequested)
            {
                Application.Quit();
                Engine.Frame();
            }
        }

        /// <summary>Applies one line; returns the number of frames to run after it.</summary>
        private static int Apply(string line)
        {
            // The line splits into at most three parts, so the rest keeps its spaces. For example,
            // "type Name hello world" gives the rest "hello world".
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            string first = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : "";
            switch (command)
            {
                case "":
                    return 1;
                // A command missing its argument falls through and is reported as an unknown line.
                case "click" when first != null:
                    if (!Engine.Click(first))
                    {
                        Console.Out.WriteLine("start: no active object " + first);
                    }

                    return 1;
                case "hover" when first != null:
                    if (!Engine.Hover(first))
                    {
                        Console.Out.WriteLine("start: no active object " + first);
                    }

                    return 1;
                case "type" when first != null:
                    Type(first, rest);
                    return 1;
                case "choose" when first != null && int.TryParse(rest, out int index):
                    Find<TMP_Dropdown>(first, dropdown => dropdown.value = index);
                    return 1;
                case "press" when first != null:
                    Engine.PressAction(first);
                    return 1;
                // Key names are case-insensitive, for example "key escape".
                case "key" when first != null && Enum.TryParse(first, true, out KeyCode key):
                    Engine.PressKey(key);
                    return 1;
                case "point" when int.TryParse(first, out int x) && int.TryParse(rest, out int y):
                    Engine.Point(x, y);
                    return 1;
                // "wait 0" or a negative count runs no frames.
                case "wait" when int.TryParse(first, out int frames):
                    return frames;
                case "screen":
                    ScreenDump.Print();
                    return 1;
                case "quit":
                    Application.Quit();
                    return 1;
            }

            // ">help" or "> help" both pass "help" to the console.
            if (line.StartsWith(">"))
            {
                if (CLI.CLIManager.Instance == null)
                {
                    Console.Out.WriteLine("start: the console is not loaded");
                }
                else
                {
                    CLI.CLIManager.Instance.Execute(line.Substring(1).Trim());
                }

                return 1;
            }

            Console.Out.WriteLine("start: unknown line " + line);
            return 1;
        }

        /// <summary>Selects the input field, sets its text, then leaves it so that it raises onDeselect.</summary>
        private static void Type(string name, string text)
        {
            Find<TMP_InputField>(name, field =>
            {
                EventSystem events = EventSystem.current;
                // The field is selected first and deselected after the text is set, so onDeselect
                // fires. With no EventSystem, OnDeselect is called directly.
                events?.SetSelectedGameObject(field.gameObject);
                field.text = text;
                if (events != null)
                {
                    events.SetSelectedGameObject(null);
                }
                else
                {
                    field.OnDeselect(null);
                }
            });
        }

        private static void Find<T>(string name, Action<T> use) where T : Component
        {
            // GameObject.Find returns only active objects, which is why the message says "no
            // active object".
            GameObject go = GameObject.Find(name);
            T component = go ? go.GetComponent<T>() : null;
            if (component)
            {
                use(component);
            }
            else
            {
                Console.Out.WriteLine(go ? $"start: {name} has no {typeof(T).Name}" : "start: no active object " + name);
            }
        }
    }
}
