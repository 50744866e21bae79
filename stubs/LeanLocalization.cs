// Stand-in for Lean Localization: a table of phrases by language and name. LeanLanguageCSV
// components (on the scene's "LeanLocalizationLoaders") load the game's translation files into
// it; GetTranslationText reads the phrase in the current language.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        // language -> phrase name -> text; created by the first loader
        static Dictionary<string, Dictionary<string, string>> translations = null;

        public static string CurrentLanguage { get; set; }

        /// <summary>The phrase in the current language (English when that one has none loaded); null when missing.</summary>
        public static string GetTranslationText(string phraseName)
        {
            if (translations == null || phraseName == null)
            {
                return null;
            }
            Dictionary<string, string> phrases;
            if (CurrentLanguage == null || !translations.TryGetValue(CurrentLanguage, out phrases))
            {
                translations.TryGetValue("English", out phrases);
            }
            string text = null;
            if (phrases != null)
            {
                phrases.TryGetValue(phraseName, out text);
            }
            return text;
        }

        internal static void SetPhrase(string language, string phraseName, string text)
        {
            if (translations == null)
            {
                translations = new Dictionary<string, Dictionary<string, string>>();
            }
            Dictionary<string, string> phrases;
            if (!translations.TryGetValue(language, out phrases))
            {
                phrases = new Dictionary<string, string>();
                translations[language] = phrases;
            }
            phrases[phraseName] = text;
        }
    }

    /// <summary>Loads one language from a text file: "Name = Text" a line, "//" comments, "\n" for a newline.</summary>
    public class LeanLanguageCSV : MonoBehaviour
    {
        public TextAsset Source;
        public string Language;

        void OnEnable()
        {
            if (Source == null || string.IsNullOrEmpty(Language))
            {
                return;
            }
            foreach (string rawLine in Source.text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("//"))
                {
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals <= 0)
                {
                    Debug.Log("LeanLanguageCSV: " + Language + ": not a phrase: " + line);
                    continue;
                }
                string text = line.Substring(equals + 1).Trim().Replace("\\n", "\n");
                LeanLocalization.SetPhrase(Language, line.Substring(0, equals).Trim(), text);
            }
        }
    }
}
