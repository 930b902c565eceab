/*
 * Helps build an object from an XML element by consuming its data. The constructor copies every
 * attribute into a case-insensitive dictionary and keeps the trimmed inner text. Each Pop call
 * removes the attribute it reads, while HasAttribute only checks for it. ValidateNoExtraData then
 * throws if any attribute was never popped, or if a non-empty body was never read through Body.
 * Callers should therefore pop everything they expect before validating.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Xml
{
    public class FromXmlElementInitializer {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(FromXmlElementInitializer));

        private readonly IDictionary<string, string> attributes;
        private readonly string body;
        /// <summary>
        /// Set by the Body getter, so reading Body once counts as consuming the text.
        /// </summary>
        private bool bodyAccessed = false;

        public FromXmlElementInitializer(XmlElement element)
        {
            attributes = GetAllAttributes(element);
            // InnerText joins the text of all descendant nodes, so text in child elements counts
            // as body.
            body = element.InnerText.Trim();
        }

        public void ValidateNoExtraData() {
            // Throws on the first leftover key, so only one unrecognized attribute is reported
            // even when there are several.
            foreach (var attribute in attributes.Keys) {
                throw new ArgumentException("Unrecognized attribute: " + attribute);
            }

            if (!bodyAccessed && !string.IsNullOrEmpty(body))
            {
                throw new ArgumentException("Xml Element had superfluous body: " + body);
            }
        }

        private static IDictionary<string, string> GetAllAttributes(XmlElement el)
        {
            // Keys are case-insensitive, so "Name" and "name" are the same attribute. Two
            // attributes with the same local name but different namespaces, or differing only in
            // case, make Add throw ArgumentException.
            var attributeDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // The XPath "@*" selects every attribute of this element.
            var attributes = el.SelectNodes("@*");
            if (attributes == null) {
                return attributeDict;
            }

            Logger.DebugFormat("Processing attributes for element {0}", el.Name);

            foreach (XmlAttribute attrib in attributes) {
                Logger.DebugFormat("Processing attribute {0}:{1}", attrib.LocalName, attrib.Value);
                attributeDict.Add(attrib.LocalName, attrib.Value);
            }

            return attributeDict;
        }

        public string Body
        {
            get
            {
                bodyAccessed = true;
                return body;
            }
        }

        public bool HasAttribute(string attributeName)
        {
            return attributes.ContainsKey(attributeName);
        }

        public bool PopBoolean(string attributeName)
        {
            // A missing attribute throws ArgumentException and non-boolean text throws
            // FormatException. The attribute is removed before parsing, even if parsing then
            // fails.
            return bool.Parse(PopString(attributeName));
        }

        public bool PopBoolean(string attributeName, bool defaultValue)
        {
            // The default is turned into "True" or "False" so it goes through the same bool.Parse.
            // For example, a missing attribute with default false gives "False", which parses to
            // false.
            return bool.Parse(PopString(attributeName, defaultValue.ToString()));
        }

        public NullableBoolean PopNullableBoolean(string attributeName)
        {
            if (!HasAttribute(attributeName))
            {
                // An absent attribute gives null instead of throwing. A present one must parse as
                // a boolean.
                return null;
            }
            return new NullableBoolean(PopBoolean(attributeName));
        }

        public string PopString(string attributeName)
        {

            // An XML attribute value is never null, so null here can only mean the attribute is
            // absent.
            var value = PopString(attributeName, null);
            if (value == null)
            {
                throw new ArgumentException("missing required attribute: " + attributeName);
            }

            return value;
        }

        public string PopString(string attributeName, string defaultValue)
        {
            // A missing attribute returns the default and removes nothing.
            if (!attributes.ContainsKey(attributeName))
            {
                return defaultValue;
            }

            var value = attributes[attributeName];
            attributes.Remove(attributeName);
            return value;
        }

        public SPParamType PopSPParamType(string attributeName)
        {
            var typeAttribValue = PopString(attributeName, null);
            // A missing attribute gives SPParamType.INVALID. Otherwise the text is upper-cased and
            // parsed by enum name, so "datetime" becomes SPParamType.DATETIME. A name not in the
            // enum makes Enum.Parse throw ArgumentException.
            return typeAttribValue == null ? SPParamType.INVALID : (SPParamType) Enum.Parse(typeof (SPParamType), typeAttribValue.ToUpperInvariant());
        }
    }
}
