using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PC.UI
{
    /// <summary>
    /// A button with a label; a button made from data is named after the first line of its label.
    /// </summary>
    public class PCUIBasicButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI Label;

        public Button Button => GetComponent<Button>();

        public void SetText(string text)
        {
            Label.text = text;
            name = name.Replace("(Clone)", "") + "_" + text.Split('\n')[0];
        }

        public void SetInteractable(bool interactable) => Button.interactable = interactable;
    }
}
