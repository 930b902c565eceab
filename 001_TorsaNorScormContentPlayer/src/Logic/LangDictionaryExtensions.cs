using System;
using System.Collections.Generic;
using System.Globalization;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Picks one text out of a language map.
    /// </summary>
    public static class LangDictionaryExtensions
    {
        /// <summary>
        /// The entry for language (the current UI culture when null): an exact match first, then one
        /// with the same primary language, then the undetermined ("und") entry, then, when
        /// anyIfNoMatch is set, the first entry. A null LangString (IsNull) when nothing fits.
        /// </summary>
        public static LangString GetBestLanguageMatch(this LangDictionary dictionary, string language = null, bool anyIfNoMatch = true)
        {
            if (dictionary == null || dictionary.Count == 0)
            {
                return new LangString();
            }
            if (string.IsNullOrEmpty(language))
            {
                language = CultureInfo.CurrentUICulture.Name;
            }
            string primary = language.Split('-')[0];
            string primaryMatch = null;
            foreach (KeyValuePair<string, string> entry in dictionary)
            {
                if (string.Equals(entry.Key, language, StringComparison.OrdinalIgnoreCase))
                {
                    return new LangString(entry.Value, entry.Key);
                }
                if (primaryMatch == null && string.Equals(entry.Key.Split('-')[0], primary, StringComparison.OrdinalIgnoreCase))
                {
                    primaryMatch = entry.Key;
                }
            }
            if (primaryMatch != null)
            {
                return new LangString(dictionary[primaryMatch], primaryMatch);
            }
            string undetermined;
            if (dictionary.TryGetValue(LangDictionary.UndeterminedLanguage, out undetermined))
            {
                return new LangString(undetermined, LangDictionary.UndeterminedLanguage);
            }
            if (anyIfNoMatch)
            {
                foreach (KeyValuePair<string, string> entry in dictionary)
                {
                    return new LangString(entry.Value, entry.Key);
                }
            }
            return new LangString();
        }

        /// <summary>
        /// The entry for the first of the languages (in order of preference) that matches, exactly
        /// or by primary language; else as for a single language with no match.
        /// </summary>
        public static LangString GetBestLanguageMatch(this LangDictionary dictionary, string[] languages, bool anyIfNoMatch)
        {
            if (languages == null || languages.Length == 0)
            {
                return GetBestLanguageMatch(dictionary, (string)null, anyIfNoMatch);
            }
            if (dictionary == null || dictionary.Count == 0)
            {
                return new LangString();
            }
            foreach (string language in languages)
            {
                if (string.IsNullOrEmpty(language))
                {
                    continue;
                }
                LangString match = GetBestLanguageMatch(dictionary, language, false);
                if (!match.IsNull && match.Language != LangDictionary.UndeterminedLanguage)
                {
                    return match;
                }
            }
            return GetBestLanguageMatch(dictionary, languages[languages.Length - 1], anyIfNoMatch);
        }
    }
}
