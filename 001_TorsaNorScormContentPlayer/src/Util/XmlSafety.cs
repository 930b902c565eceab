/*
 * Creates XmlReaders and XmlDocuments for untrusted input. Every reader gets a fresh SafeSettings
 * instance that ignores DTDs, limits expanded entities to 30 characters and has no resolver. Every
 * loaded document also has its XmlResolver cleared. The LoadUntrusted overloads dispose their
 * reader once loading finishes; CreateXmlDocumentForWriting returns a plain document for building
 * output.
 */
using System.IO;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Provides general safety against common XML-based attacks.
    /// </summary>
    public static class XmlSafety
    {
        /// <summary>
        /// Gets a new instance of an <see cref="XmlReaderSettings"/> object that
        /// guards against common XML-based attacks in any derived reader.
        /// </summary>
        public static XmlReaderSettings SafeSettings
        {
            get
            {
                return new XmlReaderSettings
                {
                    DtdProcessing = System.Xml.DtdProcessing.Ignore,
                    MaxCharactersFromEntities = 30,
                    XmlResolver = null
                };
            }
        }

        public static XmlDocument CreateXmlDocumentForWriting()
        {
            return new XmlDocument();
        }

        private static XmlDocument LoadUntrustedXml(XmlReader reader)
        {
            // The resolver is cleared on the document as well, not just on the reader settings.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(reader);
            return doc;
        }

        public static XmlDocument LoadUntrustedXml(Stream untrustedInput)
        {
            using (XmlReader reader = ParseUntrustedXml(untrustedInput))
            {
                return LoadUntrustedXml(reader);
            }
        }

        /// <summary>
        /// The string is treated as a file path or URI to read, not as XML text;
        /// LoadUntrustedXmlFromString takes XML content.
        /// </summary>
        public static XmlDocument LoadUntrustedXml(string untrustedFileOrUri)
        {
            using (XmlReader reader = ParseUntrustedXml(untrustedFileOrUri))
            {
                return LoadUntrustedXml(reader);
            }
        }

        public static XmlDocument LoadUntrustedXml(TextReader untrustedInput)
        {
            using (XmlReader reader = ParseUntrustedXml(untrustedInput))
            {
                return LoadUntrustedXml(reader);
            }
        }

        public static XmlDocument LoadUntrustedXmlFromString(string untrustedXml)
        {
            using (XmlReader reader = ParseUntrustedXmlFromString(untrustedXml))
            {
                return LoadUntrustedXml(reader);
            }
        }

        public static XmlReader ParseUntrustedXml(string fileOrUri)
        {
            return XmlReader.Create(fileOrUri, SafeSettings);
        }

        public static XmlReader ParseUntrustedXml(Stream stream)
        {
            return XmlReader.Create(stream, SafeSettings);
        }

        public static XmlReader ParseUntrustedXml(TextReader reader)
        {
            return XmlReader.Create(reader, SafeSettings);
        }

        public static XmlReader ParseUntrustedXmlFromString(string untrustedXml)
        {
            return ParseUntrustedXml(new StringReader(untrustedXml));
        }
    }
}
