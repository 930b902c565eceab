using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Util.Collections
{
    /// <summary>
    /// A language map: language tag to text ("und" when no language is given).
    /// </summary>
    public class LangDictionary : Dictionary<string, string>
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
    }
}
