/*
 * Fetches XML from a URL and loads it through a reader that validates against the schemas that the
 * XmlXsdValidator base compiles from the schema map. Unless local is true, file URLs and loopback
 * hosts are rejected before the fetch. The one-argument Load uses a 5000 ms timeout and applies
 * that check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Util
{
    public class ValidatingXmlLoader : XmlXsdValidator
    {
        private readonly XmlReaderSettings _readerSettings;

        public ValidatingXmlLoader(IDictionary<string, string> schemaMap)
            : base(schemaMap)
        {
            // SafeSettings returns a new object, so switching on schema validation affects only
            // this loader's copy.
            _readerSettings = XmlSafety.SafeSettings;
            _readerSettings.ValidationType = ValidationType.Schema;
        }

        public XmlDocument Load(string url, int timeOutms, bool local)
        {
            _readerSettings.Schemas = schemas;

            var uri = new Uri(url);

            WebRequest request = WebRequest.Create(uri);

            // The WebRequest is only used to detect a file URL; the actual fetch goes through
            // HttpUtilities.MakeWebRequest.
            if (!local)
            {
                if (request is FileWebRequest || uri.IsLoopback)
                {
                    throw new ArgumentException("Invalid remote URL", "url");
                }
            }

            using (Stream responseStream = HttpUtilities.MakeWebRequest(url, timeOutms))
            {
                // No ValidationEventHandler is attached, so a schema violation throws out of Load
                // instead of being collected.
                XmlReader xr = XmlReader.Create(responseStream, _readerSettings);
                var xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.Load(xr);
                return xdoc;
            }
        }

        public XmlDocument Load(string url)
        {
            return Load(url, 5000, false);
        }
    }
}
