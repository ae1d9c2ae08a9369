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

        public static string ConvertEnumListToString<T>(List<T> values) where T : Enum => string.Join(",", values);

        private static List<T> MostSupported<T>(Dictionary<T, int> choices)
        {
            int max = choices.Values.DefaultIfEmpty(0).Max();
            return choices.Where(c => c.Value == max && max > 0).Select(c => c.Key).ToList();
        }
    }
}
