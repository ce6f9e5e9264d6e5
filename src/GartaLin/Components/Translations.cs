using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Components
{
    /// <summary>
    /// The chosen language's strings, from StreamingAssets/translations/LANG/strings.txt
    /// ("key = value" lines).
    /// </summary>
    public static class TranslationsDataBase
    {
        public static string lang = "en";

        private static Dictionary<string, string> strings;

        /// <summary>
        /// Takes the language saved in PlayerPrefs ("language"), or English when the game has no
        /// strings for it.
        /// </summary>
        public static void SelectLanguage()
        {
            lang = PlayerPrefs.GetString("language", "en");
            if (!BetterStreamingAssets.FileExists(FilePath()))
            {
                lang = "en";
            }
            strings = new Dictionary<string, string>();
            foreach (var line in BetterStreamingAssets.ReadAllLines(FilePath()))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                {
                    strings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim().Replace("\\n", "\n");
                }
            }
        }

        private static string FilePath()
        {
            return "translations/" + lang + "/strings.txt";
        }

        public static string Get(string key)
        {
            if (strings == null)
            {
                SelectLanguage();
            }
            string value;
            return strings.TryGetValue(key, out value) ? value : key;
        }
    }

    public static class TR
    {
        /// <summary>
        /// The translated string, or the key itself when there is none.
        /// </summary>
        public static string _(string key)
        {
            return TranslationsDataBase.Get(key);
        }
    }
}
