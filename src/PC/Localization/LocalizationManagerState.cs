using System.Collections.Generic;
using UnityEngine;

namespace PC.Localization
{
    /// <summary>
    /// Localization values the running game sets, such as generated names.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Localization/LocalizationManagerState", fileName = "LocalizationManagerState")]
    public class LocalizationManagerState : ScriptableObject
    {
        public Dictionary<string, string> RuntimeTerms = new Dictionary<string, string>();

        public void Reset() => RuntimeTerms.Clear();
    }
}
