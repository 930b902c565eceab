using System;
using System.Web;
using DevDefined.OAuth.Framework;

namespace TorsaNor.ScormContentPlayer.Logic.OAuth
{
    /// <summary>
    /// An incoming OAuth-signed request. The context is the one the pre-processor put in the
    /// request items, or is read from the request; with a URL given, the signature is checked
    /// against that URL (the address the client used, e.g. behind a proxy).
    /// </summary>
    public class Message
    {
        public Message(HttpRequest request) : this(request, null)
        {
        }

        public Message(HttpRequest request, string url)
        {
            OAuthContext prepared = null;
            if (url == null && HttpContext.Current != null)
            {
                prepared = HttpContext.Current.Items["OAuthContext"] as OAuthContext;
            }
            Context = prepared ?? (OAuthContext)new OAuthContextBuilder(uri => url == null ? uri : new Uri(url)).FromHttpRequest(request);
        }

        public OAuthContext Context { get; private set; }
    }
}
