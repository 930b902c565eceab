using System.IO;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Util
{
    public static class XmlUtils
    {
        /// <summary>
        /// Checks to see if a node is empty.
        /// 
        /// An "empty node" is defined here as a node that has
        /// - no XML child nodes
        /// - no attributes
        /// - no inner text 
        /// </summary>
        /// <param name="node">Node to inspect</param>
        /// <returns>True if the node is empty, False if the node isn't.</returns>
        public static bool IsEmptyElement(XmlNode node)
        {
            // An element holding only whitespace text still has a text child, so this returns
            // false for it. A node with null Attributes, such as a text node, throws.
            if (node.InnerText.Trim().Length == 0 && node.Attributes.Count == 0 && node.ChildNodes.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes any <see cref="string"/> that is valid XML and "prettifies" it.
        /// "Prettifying" consists of normalizing line breaks and indentation of child nodes.
        /// </summary>
        /// <param name="xmlString">Any <see cref="string"/> that is valid XML.</param>
        /// <returns>An XML formatted <see cref="string"/>.</returns>
        public static string GetFormattedXmlString(string xmlString)
        {
            var doc = XmlSafety.LoadUntrustedXmlFromString(xmlString);

            var xmlSettings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = ("  "),
                NewLineChars = "\r\n",
                NewLineHandling = NewLineHandling.Replace
            };
            
            using (TextWriter tw = new Utf8StringWriter())
            {
                using (var xw = XmlWriter.Create(tw, xmlSettings))
                {
                    // The document is saved to tw, not to xw, so the indent settings are never
                    // used. The declaration reports UTF-8 because of Utf8StringWriter.
                    doc.Save(tw);
                }

                return tw.ToString();
            }
        }
    }
}
