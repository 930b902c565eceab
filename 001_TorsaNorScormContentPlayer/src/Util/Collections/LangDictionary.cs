using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// A language map: language tag to text ("und" when no language is given).
    /// </summary>
    public class LangDictionary : Dictionary<string, string>, TinCan.IValidatable, Cmi5.IValidatable
    {
        public const string UndeterminedLanguage = "und";

        public LangDictionary()
        {
        }

        public LangDictionary(string lang, string value)
        {
            this[lang] = value;
        }

        /// <summary>
        /// Reads an element holding langstring children (&lt;title&gt;&lt;langstring lang="en"&gt;..&lt;/langstring&gt;&lt;/title&gt;).
        /// </summary>
        public LangDictionary(XmlNode node)
        {
            if (node == null)
            {
                return;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.LocalName == "langstring")
                {
                    AddNode(child);
                }
            }
        }

        /// <summary>
        /// Reads a list of elements, each carrying its text and a lang attribute (&lt;name lang="en"&gt;..&lt;/name&gt;).
        /// </summary>
        public LangDictionary(IEnumerable nodes)
        {
            if (nodes == null)
            {
                return;
            }
            foreach (XmlNode node in nodes)
            {
                AddNode(node);
            }
        }

        private void AddNode(XmlNode node)
        {
            string lang = null;
            if (node.Attributes != null)
            {
                XmlAttribute attr = node.Attributes["lang"] ?? node.Attributes["xml:lang"];
                if (attr != null)
                {
                    lang = attr.Value;
                }
            }
            if (string.IsNullOrEmpty(lang))
            {
                lang = UndeterminedLanguage;
            }
            this[lang] = node.InnerText;
        }

        private static readonly Regex LanguageTag = new Regex("^[A-Za-z]{1,8}(-[A-Za-z0-9]{1,8})*$");

        /// <summary>
        /// Every key must be a language tag (RFC 5646 form) and no value may be null.
        /// </summary>
        public void Validate()
        {
            foreach (KeyValuePair<string, string> entry in this)
            {
                if (entry.Key == null || !LanguageTag.IsMatch(entry.Key))
                {
                    throw new ValidationException("Language map key '" + entry.Key + "' is not a valid language tag");
                }
                if (entry.Value == null)
                {
                    throw new ValidationException("Language map value for '" + entry.Key + "' must not be null");
                }
            }
        }

        /// <summary>
        /// Keeps only the entry that best fits the preferences (in order: the exact tag, then the same
        /// primary language); when none fits, the map is emptied. No preferences leave it as it is.
        /// </summary>
        public void ApplyLanguagePreferences(string[] languagePreferences)
        {
            if (languagePreferences == null || languagePreferences.Length == 0)
            {
                return;
            }
            string best = null;
            foreach (string preference in languagePreferences)
            {
                if (string.IsNullOrEmpty(preference))
                {
                    continue;
                }
                if (preference == "*" && Count > 0)
                {
                    foreach (string key in Keys) { best = key; break; }
                    break;
                }
                foreach (string key in Keys)
                {
                    if (string.Equals(key, preference, StringComparison.OrdinalIgnoreCase))
                    {
                        best = key;
                        break;
                    }
                }
                if (best == null)
                {
                    string primary = preference.Split('-')[0];
                    foreach (string key in Keys)
                    {
                        if (string.Equals(key.Split('-')[0], primary, StringComparison.OrdinalIgnoreCase))
                        {
                            best = key;
                            break;
                        }
                    }
                }
                if (best != null)
                {
                    break;
                }
            }
            string value = best == null ? null : this[best];
            Clear();
            if (best != null)
            {
                this[best] = value;
            }
        }
    }
}
