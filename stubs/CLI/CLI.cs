// Stand-in for the CLI developer console (outside library): typed lines run [ConsoleCommand] methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace CLI
{
    /// <summary>Base of the components whose [ConsoleCommand] methods the console runs.</summary>
    public abstract class CommandsController : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ConsoleCommandAttribute : Attribute
    {
        public ConsoleCommandAttribute(string category) => Category = category;

        public string Category { get; }
    }

    public class CLIManager : MonoBehaviour
    {
        internal static readonly List<string> Output = new List<string>();
        internal static readonly Dictionary<KeyCode, string> Bindings = new Dictionary<KeyCode, string>();
        internal readonly List<string> History = new List<string>();

        static CLIManager()
        {
            Engine.ResetHooks += () =>
            {
                Output.Clear();
                Bindings.Clear();
                PendingBindKeyCode = null;
                Instance = null;
            };
        }

        public static CLIManager Instance { get; private set; }

        /// <summary>The next command executed is bound to this key.</summary>
        public static KeyCode? PendingBindKeyCode { get; set; }

        /// <summary>Writes each line to standard output as <c>console: line</c> and keeps it in the output.</summary>
        public static void Log(string message)
        {
            foreach (string line in (message ?? "").Split('\n'))
            {
                Output.Add(line);
                Console.Out.WriteLine("console: " + line);
            }
        }

        /// <summary>Shows or hides the console's window; no window is drawn here, and typed lines run either way.</summary>
        public void ToggleConsole()
        {
        }

        /// <summary>Runs a typed line: <c>clear</c>, <c>help</c>, or a command with its arguments.</summary>
        public void Execute(string line)
        {
            string[] words = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }

            History.Add(line);
            if (words[0].Equals("clear", StringComparison.OrdinalIgnoreCase))
            {
                Output.Clear();
                return;
            }

            var commands = Commands().ToList();
            if (words[0].Equals("help", StringComparison.OrdinalIgnoreCase))
            {
                Log(string.Join("\n", commands.Select(c => (category: c.method.GetCustomAttribute<ConsoleCommandAttribute>(true).Category, c.method))
                    .OrderBy(c => c.category, StringComparer.Ordinal).ThenBy(c => c.method.Name, StringComparer.Ordinal)
                    .Select(c => $"{c.category}: {c.method.Name}({Signature(c.method, false)})").Distinct()));
                return;
            }

            int given = words.Length - 1;
            var matches = commands.Where(c => c.method.Name.Equals(words[0], StringComparison.OrdinalIgnoreCase))
                .OrderBy(c => Fits(c.method, given) ? 0 : 1).ToList();
            if (matches.Count == 0)
            {
                Log("Unknown command: " + words[0]);
                return;
            }

            var (target, method) = matches[0];
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = parameters.Select((p, i) => i < given ? ConvertWord(words[i + 1], p.ParameterType) : p.DefaultValue).ToArray();
            if (!Fits(method, given) || args.Take(given).Any(a => a == null))
            {
                Log($"Wrong parameters for {method.Name}, expected: {Signature(method, true)}");
                return;
            }

            if (PendingBindKeyCode is KeyCode key)
            {
                Bindings[key] = line;
                PendingBindKeyCode = null;
            }

            try
            {
                if (method.Invoke(target, args) is string result)
                {
                    Log(result);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private void Awake() => Instance = this;

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                ToggleConsole();
            }

            if (Input.GetKeyDown(KeyCode.F4) && History.Count > 0)
            {
                Execute(History[^1]);
            }

            foreach (var binding in Bindings.ToList().Where(b => Input.GetKeyDown(b.Key)))
            {
                Execute(binding.Value);
            }
        }

        private static IEnumerable<(CommandsController target, MethodInfo method)> Commands() =>
            from controller in FindObjectsOfType<CommandsController>()
            from method in controller.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            where method.GetCustomAttribute<ConsoleCommandAttribute>(true) != null
            select (controller, method);

        private static bool Fits(MethodInfo m, int given) =>
            given <= m.GetParameters().Length && m.GetParameters().Skip(given).All(p => p.IsOptional);

        private static string Signature(MethodInfo m, bool names) =>
            string.Join(", ", m.GetParameters().Select(p => TypeName(p.ParameterType) + (names ? " " + p.Name : "") + (names && p.IsOptional ? " = " + p.DefaultValue : "")));

        private static string TypeName(Type t) =>
            t == typeof(int) ? "int" : t == typeof(float) ? "float" : t == typeof(bool) ? "bool" : t == typeof(string) ? "string" : t.Name;

        /// <summary>A typed word as int, float (invariant), bool (true/false/1/0) or string; null when it does not convert.</summary>
        private static object ConvertWord(string word, Type type) =>
            type == typeof(string) ? word
            : type == typeof(int) ? (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : null)
            : type == typeof(float) ? (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : null)
            : type == typeof(bool) ? word.ToLowerInvariant() switch { "true" or "1" => true, "false" or "0" => false, _ => (object)null }
            : null;
    }
}
