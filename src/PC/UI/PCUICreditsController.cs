using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace PC.UI
{
    /// <summary>
    /// Shows the credits: the terms CreditsTermPrefix1, CreditsTermPrefix2, ... up to the first missing one.
    /// </summary>
    public class PCUICreditsController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI CreditsText;
        [SerializeField] private string CreditsTermPrefix = "CREDITS_Line";

        public void ConstructCreditsFromLocalization()
        {
            var lines = new List<string>();
            for (int i = 1; LocalizationManager.GetTranslation(CreditsTermPrefix + i) is string line; i++)
            {
                lines.Add(line);
            }

            CreditsText.text = string.Join("\n", lines);
        }
    }
}
