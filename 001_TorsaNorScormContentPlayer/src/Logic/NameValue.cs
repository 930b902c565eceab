/*
 * Holds a name/value pair of strings and converts it to and from a "namevalue" XML element that
 * carries name and value attributes.
 */
using System;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class NameValue
    {

        private string name;
        private string value;

        public NameValue()
        {
        }

        public NameValue(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public NameValue(System.Xml.XmlElement elNV)
        {
            // A missing attribute, or a null element, leaves the matching field null; no ""
            // default is applied.
            if (elNV != null)
            {
                if (elNV.HasAttribute("name"))
                {
                    Name = elNV.GetAttribute("name");
                }
                if (elNV.HasAttribute("value"))
                {
                    Value = elNV.GetAttribute("value");
                }
            }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public XmlElement ToXmlElement(XmlDocument doc)
        {
            // The attribute names match what the XmlElement constructor reads, so a written
            // element with non-null strings loads back to the same pair.
            var elNV = doc.CreateElement("namevalue");
            elNV.SetAttribute("name", Name);
            elNV.SetAttribute("value", Value);
            return elNV;
        }
    }
}
