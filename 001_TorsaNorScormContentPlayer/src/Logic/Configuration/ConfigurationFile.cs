/*
 * Loads key-value settings from XML into a writeable key-value store. It reads two element shapes:
 * `add` children carrying `key` and `value` attributes, and `entry` children carrying a `key`
 * attribute with the value as element text. The public parse overloads each create a fresh store
 * named "Base" and fill it. The upgrade reader fills a store the caller supplies, first from the
 * parent element itself, then from optional `src` and `target` children with their keys prefixed.
 */
using System;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public static class ConfigurationFile
    {
        /// <summary>
        /// A document with no root element passes null on, which ends in the ArgumentNullException
        /// of the private parser.
        /// </summary>
        public static IWriteableKeyValueStore ParseDotNetConfigurationFile(XmlDocument document)
        {
            return ParseDotNetConfigurationFile(document.DocumentElement);
        }

        public static IWriteableKeyValueStore ParseDotNetConfigurationFile(XmlElement parent)
        {
            SimpleKeyValueStore store = new SimpleKeyValueStore("Base");
            ParseDotNetConfigurationFile(store, null, parent);
            return store;
        }

        /// <summary>
        /// Appends the `add` children of parent to store, each key prefixed by prefix; a null
        /// prefix counts as no prefix.
        /// </summary>
        private static void ParseDotNetConfigurationFile(IWriteableKeyValueStore store, string prefix,
            XmlElement parent)
        {
            if (prefix == null)
            {
                prefix = "";
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            // Only direct children named `add` are read; deeper descendants are ignored.
            XmlNodeList nodes = parent.SelectNodes("add");
            if (nodes == null)
            {
                return;
            }

            foreach (XmlElement element in nodes)
            {
                string key = element.GetAttribute("key");
                // A missing `value` attribute yields an empty string rather than null, so Put
                // still receives a value.
                string value = element.GetAttribute("value");
                // The prefix is joined with no separator, e.g. prefix "Target" and key "Port" give
                // "TargetPort".
                store.Put(prefix + key, value);
            }
        }

        public static IWriteableKeyValueStore ParseJavaConfigurationFile(XmlDocument document)
        {
            return ParseJavaConfigurationFile(document.DocumentElement);
        }

        public static IWriteableKeyValueStore ParseJavaConfigurationFile(XmlElement parent)
        {
            SimpleKeyValueStore store = new SimpleKeyValueStore("Base");
            ParseJavaConfigurationFile(store, null, parent);
            return store;
        }

        public static IWriteableKeyValueStore ParseUpgradeConfigurationFile(XmlDocument document)
        {
            return ParseUpgradeConfigurationFile(document.DocumentElement);
        }

        public static IWriteableKeyValueStore ParseUpgradeConfigurationFile(XmlElement parent)
        {
            SimpleKeyValueStore store = new SimpleKeyValueStore("Base");
            ReadUpgradeConfigurationFileIntoStore(store, parent);
            return store;
        }

        /// <summary>
        /// The parent is read in both formats, .NET-style first and then Java-style; the `src` and
        /// `target` sections are read Java-style first and then .NET-style. A null parent throws
        /// from the first call, before any child lookup.
        /// </summary>
        public static void ReadUpgradeConfigurationFileIntoStore(IWriteableKeyValueStore store, XmlElement parent)
        {
            ParseDotNetConfigurationFile(store, null, parent);
            ParseJavaConfigurationFile(store, null, parent);

            // When there is no `src` child element, the "Source"-prefixed keys are simply absent.
            XmlElement src = parent.SelectSingleNode("src") as XmlElement;
            if (src != null)
            {
                ParseJavaConfigurationFile(store, "Source", src);
                ParseDotNetConfigurationFile(store, "Source", src);
            }

            XmlElement target = parent.SelectSingleNode("target") as XmlElement;
            if (target != null)
            {
                ParseJavaConfigurationFile(store, "Target", target);
                ParseDotNetConfigurationFile(store, "Target", target);
            }
        }

        /// <summary>
        /// Mirrors the .NET-style parser but reads `entry` children and takes each value from the
        /// element's text.
        /// </summary>
        private static void ParseJavaConfigurationFile(IWriteableKeyValueStore store, string prefix, XmlElement parent)
        {
            if (prefix == null)
            {
                prefix = "";
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            XmlNodeList nodes = parent.SelectNodes("entry");
            if (nodes == null)
            {
                return;
            }

            foreach (XmlElement element in nodes)
            {
                string key = element.GetAttribute("key");
                // InnerText joins the text of any nested nodes and keeps surrounding whitespace
                // untrimmed.
                string value = element.InnerText;
                store.Put(prefix + key, value);
            }
        }
    }
}
