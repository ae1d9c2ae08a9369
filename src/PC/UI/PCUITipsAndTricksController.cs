using System.Collections.Generic;
using UnityEngine;

namespace PC.UI
{
    /// <summary>
    /// The loading-screen tips: localization keys, one picked at random each time.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/UI/TipsAndTricksController", fileName = "PCUITipsAndTricksController")]
    public class PCUITipsAndTricksController : ScriptableObject
    {
        [SerializeField] private List<string> TipKeys = new List<string>();

        public string GetRandomTip() => TipKeys[Random.Range(0, TipKeys.Count)];
    }
}
