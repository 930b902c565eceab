using System;
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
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

        /// <summary>
        /// With checkBodyHash, the request body is read into the context and must match the
        /// oauth_body_hash parameter (OAuth request body hash, as LTI outcomes requests are signed).
        /// </summary>
        public Message(HttpRequest request, string url, bool checkBodyHash) : this(request, url)
        {
            if (!checkBodyHash)
            {
                return;
            }
            Stream body = request.InputStream;
            if (body.CanSeek)
            {
                body.Position = 0;
            }
            using (var copy = new MemoryStream())
            {
                body.CopyTo(copy);
                Context.RawContent = copy.ToArray();
            }
            if (body.CanSeek)
            {
                body.Position = 0;
            }
            if (string.IsNullOrEmpty(Context.BodyHash) || Context.BodyHash != Context.GenerateBodyHash())
            {
                throw new InvalidArgumentException("oauth_body_hash does not match the request body");
            }
        }

        public OAuthContext Context { get; private set; }
    }
}
