/*
 * Holds a text with an optional language tag, read from a manifest element or given directly. Null
 * fields read back as "" through Text and Language, while Equals and IsNull see the raw nulls.
 */
using System;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct LangString
    {
        private string language;
        private string text;

        public LangString(XmlElement elParent)
        {
            // Only the first matching child is used. Its text becomes the value, and the language
            // comes from the first attribute whose name contains "lang" anywhere, such as
            // "xml:lang". Without such an attribute the language stays "".
            var nl = XmlFunctions.GetElementsByTagNameList(elParent, "langstring,string");
            language = "";
            text = "";
            if (nl.Count > 0)
            {
                var elChild = (XmlElement)nl[0];
                text = XmlFunctions.GetElementText(elChild);

                foreach (XmlAttribute att in elChild.Attributes)
                {
                    if (att.Name.IndexOf("lang") >= 0)
                    {
                        language = att.Value;
                        break;
                    }
                }
            }
            else
            {
                // With no such child, the parent's own text is the value and the language is "".
                text = XmlFunctions.GetElementText(elParent);
            }
        }

        /// <summary>
        /// Specify LangString text and have it default to an empty language.
        /// </summary>
        public LangString(string str)
            : this(str, "")
        {
        }

        public LangString(string str, string language)
        {
            this.language = language;
            text = str; 
        }

        /// <summary>
        /// Copy Constructor.
        /// </summary>
        public LangString(LangString other)
        {
            language = other.Language;
            text = other.Text;
        }

        /// <summary>
        /// Allow explicit cast to string
        /// </summary>
        public static explicit operator string(LangString langString)
        {
            return langString.Text;
        }

        public override string ToString()
        {
            return (text == null ? "" : text);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != typeof(LangString))
                return false;
            var other = ((LangString)obj);

            // Raw fields are compared, so a null text and an empty text are unequal, although Text
            // returns "" for both.
            return Equals(other.text, text) && Equals(other.language, language);
        }

        public override int GetHashCode()
        {
            return CommonFunctions.GenerateHashCode(text, language);
        }

        public string Language
        {
            get { return (language != null ? language : ""); }
            set { language = value; }
        }

        public string Text
        {
            get { return (text != null ? text : ""); }
            set { text = value; }
        }

        public bool IsNull
        {
            get
            {
                // True for default(LangString), or when both fields were set to null through the
                // two-argument constructor or the setters.
                return (language == null && text == null);
            }
        }

    }
}
