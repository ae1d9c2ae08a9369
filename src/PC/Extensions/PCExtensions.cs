using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;

namespace PC.Extensions
{
    public static class PCExtensions
    {
        /// <summary>
        /// The term's text, or the id itself when there is no such term; with the key before it
        /// while keys are printed.
        /// </summary>
        public static string GetTranslationFromId(this string id) =>
            (LocalizationManager.PrintKeyWithTranslation ? "[" + id + "] " : "") + (LocalizationManager.GetTranslation(id) ?? id);

        /// <summary>
        /// The text with each {[Name]} replaced by its parameter.
        /// </summary>
        public static string GetTranslationFromId(this string id, Dictionary<string, string> parameters)
        {
            string text = id.GetTranslationFromId();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                text = text.Replace("{[" + parameter.Key + "]}", parameter.Value);
            }

            return text;
        }

        public static void SetAlpha(this Graphic graphic, float alpha)
        {
            var color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }
}
