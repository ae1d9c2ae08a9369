using System;
using System.Collections.Generic;
using System.Linq;
using PC.Citizens;

namespace PC.GameEvents
{
    /// <summary>
    /// How often the choices supported each ideology and ideology combination.
    /// </summary>
    public class PCChoicesStatisticsManager
    {
        public Dictionary<EIdeologyType, int> IdeologyChoices = new Dictionary<EIdeologyType, int>();
        public Dictionary<EIdeologyCombinationType, int> IdeologyCombinationChoices = new Dictionary<EIdeologyCombinationType, int>();

        /// <summary>
        /// The most chosen ones, all of them on a tie, none before any choice.
        /// </summary>
        public List<EIdeologyType> GetMostSupportedIdeology() => MostSupported(IdeologyChoices);

        public List<EIdeologyCombinationType> GetMostSupportedIdeologyCombination() => MostSupported(IdeologyCombinationChoices);

        public bool IsMostSupportedIdeology(EIdeologyType type) => GetMostSupportedIdeology().Contains(type);

        public int GetChoicesValueForIdeology(EIdeologyType type) => IdeologyChoices.GetValueOrDefault(type);

        public bool IsMostSupportedIdeologyCombination(EIdeologyCombinationType combination) => GetMostSupportedIdeologyCombination().Contains(combination);

        public int GetChoicesValueForIdeologyCombination(EIdeologyCombinationType combination) => IdeologyCombinationChoices.GetValueOrDefault(combination);

        /// <summary>
        /// One choice for the combination and one for each of its ideologies: the main one it is
        /// named after, and Autocracy for Authoritarianism or Liberty for Libertarianism.
        /// </summary>
        public void RecordSuggestionIdeologyCombination(EIdeologyCombinationType combination)
        {
            string[] parts = combination.ToString().Split('_');
            Count(IdeologyCombinationChoices, combination);
            Count(IdeologyChoices, Enum.Parse<EIdeologyType>(parts[0]));
            Count(IdeologyChoices, parts[1] == "Authoritarianism" ? EIdeologyType.Autocracy : EIdeologyType.Liberty);
        }

        public static string ConvertEnumListToString<T>(List<T> values) where T : Enum => string.Join(",", values);

        private static void Count<T>(Dictionary<T, int> choices, T key) => choices[key] = choices.GetValueOrDefault(key) + 1;

        private static List<T> MostSupported<T>(Dictionary<T, int> choices)
        {
            int max = choices.Values.DefaultIfEmpty(0).Max();
            return choices.Where(c => c.Value == max && max > 0).Select(c => c.Key).ToList();
        }
    }
}
