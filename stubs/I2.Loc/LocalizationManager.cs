// Stand-in for I2 Localization (outside library): terms read from the plain file Resources/Localization.txt.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> Terms;

        static LocalizationManager()
        {
            Engine.ResetHooks += () => Terms = null;
        }

        /// <summary>A flag the game reads to print each term's key next to its text.</summary>
        public static bool PrintKeyWithTranslation { get; set; }

        /// <summary>The language the terms are in; the terms file holds one.</summary>
        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>The text of a term, or null when the term is unknown.</summary>
        public static string GetTranslation(string Term) =>
            Term != null && (Terms ??= Load()).TryGetValue(Term, out string text) ? text : null;

        /// <summary>One <c>Term=Text</c> per line; '#' lines and blank lines are skipped; <c>\n</c> is a newline.</summary>
        private static Dictionary<string, string> Load()
        {
            var terms = new Dictionary<string, string>();
            string path = Path.Combine(Resources.Root, "Localization.txt");
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                int split = line.IndexOf('=');
                if (line.Trim().Length > 0 && !line.StartsWith("#") && split > 0)
                {
                    terms[line.Substring(0, split)] = line.Substring(split + 1).Replace("\\n", "\n");
                }
            }

            return terms;
        }
    }
}
