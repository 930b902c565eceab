/*
 * Holds the parts of one outgoing OAuth request: the method, an absolute URL, an accessor, and a
 * body, parameters and headers that callers fill in later. The constructor checks the method and
 * URL before anything else is set.
 */
using System;
using System.Collections.Generic;
using OAuth = DevDefined.OAuth;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TorsaNor.ScormContentPlayer.Logic.OAuth
{
    public class OAuthRequest
    {
        public string Method { get; private set; }
        public string Url { get; private set; }
        public string Body { get; set; }
        public string ContentTypeOverride { get; set; }
        public bool IncludeBodyHash { get; set; }
        public Accessor Accessor { get; private set; }

        public IDictionary<string, string> Parameters { get; private set; }
        public IDictionary<string, string> Headers { get; private set; }

        public OAuthRequest(string method, string url, Accessor accessor)
        {
            // An empty method string is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(method))
            {
                throw new ArgumentNullException("method");
            }
            this.Method = method;
            // The URL must pass the AbsoluteUri check. Anything else throws, and the message
            // includes the rejected value.
            if (! AbsoluteUri.IsValid(url))
            {
                throw new ArgumentException("url is invalid: " + url);
            }
            this.Url = url;
            this.Accessor = accessor;
            // Parameters and Headers start empty. Their setters are private, but callers can still
            // add entries.
            Parameters = new Dictionary<string, string>();
            Headers = new Dictionary<string, string>();
            IncludeBodyHash = false;
        }
    }
}
