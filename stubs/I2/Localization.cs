// Stand-in for I2 Localization (I2.Loc): terms read from src/Resources/I2Languages.txt, and the Localize component.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> terms;

        public static string CurrentLanguageCode { get; set; } = "en";

        /// <summary>The text of the term, or null when the term is missing.</summary>
        public static string GetTranslation(string Term)
        {
            if (terms == null)
            {
                // One term a line: Term<TAB>text, with \n standing for a newline.
                terms = new Dictionary<string, string>();
                foreach (var line in Resources.Load<TextAsset>("I2Languages").text.Split('\n'))
                {
                    var tab = line.IndexOf('\t');
                    if (tab > 0) terms[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
                }
            }
            return terms.TryGetValue(Term, out var text) ? text : null;
        }
    }

    /// <summary>Setting Term puts the term's text on this object's TextMeshPro text, when the term exists.</summary>
    public class Localize : MonoBehaviour
    {
        string term;

        public string Term
        {
            get => term;
            set
            {
                term = value;
                var text = LocalizationManager.GetTranslation(value);
                var label = GetComponent<TMP_Text>();
                if (text != null && label != null) label.text = text;
            }
        }
    }
}
