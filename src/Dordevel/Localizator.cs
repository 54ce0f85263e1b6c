/*
 * Loads the LocalizationTable asset on the first lookup and keeps one key-to-text dictionary per
 * language name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// String table lookup: "key".s() gives the text of the key in the given language (Unknown: the
    /// table's first language); a missing key gives the key itself.
    /// </summary>
    public static class Localizator
    {
        /// <summary>
        /// Language name, then key, then text; stays null until the first call to s.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> tables;
        private static string firstLanguage;

        public static string s(this string key, SystemLanguage language = SystemLanguage.Unknown)
        {
            if (key == null) return string.Empty;
            if (tables == null) Load();

            Dictionary<string, string> table;
            // The enum name, such as "English", must equal a Language.Name in the asset.
            if (language == SystemLanguage.Unknown || !tables.TryGetValue(language.ToString(), out table))
                tables.TryGetValue(firstLanguage ?? string.Empty, out table);

            string value;
            if (table != null && table.TryGetValue(key, out value)) return value;
            return key;
        }

        private static void Load()
        {
            tables = new Dictionary<string, Dictionary<string, string>>();
            var asset = Resources.Load<LocalizationTable>("Localization");
            // With no asset, tables stays empty but not null, so Load does not run again and every
            // key comes back unchanged.
            if (asset == null || asset.Languages == null) return;

            foreach (var language in asset.Languages)
            {
                // The first language in the asset becomes the fallback.
                if (firstLanguage == null) firstLanguage = language.Name;
                var table = new Dictionary<string, string>();
                foreach (var entry in language.Strings)
                    table[entry.Key] = entry.Value;
                tables[language.Name] = table;
            }
        }
    }
}
