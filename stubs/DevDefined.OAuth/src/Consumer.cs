// Stand-in for the package DevDefined.OAuth (not served by any registry here): the consumer
// side — build, sign (HMAC-SHA1) and send an OAuth 1.0a request. Own code, from RFC 5849 and the
// OAuth body hash extension.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DevDefined.OAuth.Framework;
using DevDefined.OAuth.Framework.Signing;

namespace DevDefined.OAuth.Consumer
{
    public interface IOAuthConsumerContext
    {
        string ConsumerKey { get; set; }
        string ConsumerSecret { get; set; }
        string SignatureMethod { get; set; }
        bool UseHeaderForOAuthParameters { get; set; }
    }

    public class OAuthConsumerContext : IOAuthConsumerContext
    {
        public OAuthConsumerContext()
        {
            SignatureMethod = "HMAC-SHA1";
        }

        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string SignatureMethod { get; set; }
        public bool UseHeaderForOAuthParameters { get; set; }
    }

    public interface IOAuthSession
    {
        IOAuthConsumerContext ConsumerContext { get; }
        IOAuthSession WithHeaders(IDictionary<string, string> headers);
        IOAuthSession WithFormParameters(IDictionary<string, string> parameters);
        IConsumerRequest Request();
    }

    public class OAuthSession : IOAuthSession
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _form = new Dictionary<string, string>();

        public OAuthSession(IOAuthConsumerContext consumerContext)
        {
            ConsumerContext = consumerContext;
        }

        public IOAuthConsumerContext ConsumerContext { get; private set; }

        public IOAuthSession WithHeaders(IDictionary<string, string> headers)
        {
            if (headers != null)
            {
                foreach (var pair in headers) _headers[pair.Key] = pair.Value;
            }
            return this;
        }

        public IOAuthSession WithFormParameters(IDictionary<string, string> parameters)
        {
            if (parameters != null)
            {
                foreach (var pair in parameters) _form[pair.Key] = pair.Value;
            }
            return this;
        }

        public IConsumerRequest Request()
        {
            var context = new OAuthContext { UseAuthorizationHeader = ConsumerContext.UseHeaderForOAuthParameters };
            foreach (var pair in _headers) context.Headers[pair.Key] = pair.Value;
            foreach (var pair in _form) context.FormEncodedParameters[pair.Key] = pair.Value;
            return new ConsumerRequest(context, ConsumerContext);
        }
    }

    public class RequestDescription
    {
        public RequestDescription()
        {
            Headers = new NameValueCollection();
        }

        public Uri Url { get; set; }
        public string Method { get; set; }
        public string ContentType { get; set; }
        public string Body { get; set; }
        public byte[] RawBody { get; set; }
        public NameValueCollection Headers { get; private set; }
    }

    public interface IConsumerRequest
    {
        IOAuthContext Context { get; }
        IConsumerRequest ForMethod(string method);
        IConsumerRequest ForUrl(string url);
        IConsumerRequest WithRawContent(string content, Encoding encoding, bool includeBodyHash);
        RequestDescription GetRequestDescription();
        HttpWebResponse ToWebResponse();
    }

    public class ConsumerRequest : IConsumerRequest
    {
        private readonly IOAuthConsumerContext _consumer;
        private bool _includeBodyHash;

        public ConsumerRequest(IOAuthContext context, IOAuthConsumerContext consumer)
        {
            Context = context;
            _consumer = consumer;
        }

        public IOAuthContext Context { get; private set; }

        public IConsumerRequest ForMethod(string method)
        {
            Context.RequestMethod = method;
            return this;
        }

        public IConsumerRequest ForUrl(string url)
        {
            var uri = new Uri(url);
            Context.RawUri = uri;
            foreach (string key in Parameters.ParseQuery(uri.Query))
            {
                Context.QueryParameters[key] = Parameters.ParseQuery(uri.Query)[key];
            }
            return this;
        }

        public IConsumerRequest WithRawContent(string content, Encoding encoding, bool includeBodyHash)
        {
            Context.RawContent = (encoding ?? Encoding.UTF8).GetBytes(content ?? "");
            if (Context.RawContentType == null)
            {
                Context.RawContentType = "application/xml";
            }
            _includeBodyHash = includeBodyHash;
            return this;
        }

        /// <summary>
        /// Sets the oauth_* parameters and signs. Form parameters are signed only when they make
        /// the body (no raw content).
        /// </summary>
        private void Sign()
        {
            Context.ConsumerKey = _consumer.ConsumerKey;
            Context.SignatureMethod = _consumer.SignatureMethod ?? "HMAC-SHA1";
            if (Context.Timestamp == null)
            {
                Context.Timestamp = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
            }
            if (Context.Nonce == null)
            {
                var bytes = new byte[16];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(bytes);
                }
                Context.Nonce = string.Concat(bytes.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)).ToArray());
            }
            if (Context.Version == null)
            {
                Context.Version = "1.0";
            }
            if (_includeBodyHash && Context.RawContent != null)
            {
                Context.BodyHash = Context.GenerateBodyHash();
            }
            Context.Signature = null;
            NameValueCollection heldForm = null;
            if (Context.RawContent != null && Context.UseAuthorizationHeader)
            {
                // A raw body is not form data: its parameters are not part of the signature.
                heldForm = Context.FormEncodedParameters;
                Context.FormEncodedParameters = new NameValueCollection();
            }
            new OAuthContextSigner().SignContext(Context, new SigningContext { ConsumerSecret = _consumer.ConsumerSecret });
            if (heldForm != null)
            {
                Context.FormEncodedParameters = heldForm;
            }
        }

        private static string FormEncode(NameValueCollection parameters)
        {
            var parts = new List<string>();
            foreach (string key in parameters.AllKeys)
            {
                foreach (var value in parameters.GetValues(key) ?? new string[0])
                {
                    parts.Add(Parameters.Encode(key) + "=" + Parameters.Encode(value));
                }
            }
            return string.Join("&", parts.ToArray());
        }

        public RequestDescription GetRequestDescription()
        {
            Sign();
            var description = new RequestDescription { Url = Context.RawUri, Method = Context.RequestMethod };
            foreach (string key in Context.Headers.AllKeys) description.Headers[key] = Context.Headers[key];
            if (Context.UseAuthorizationHeader)
            {
                description.Headers["Authorization"] = Context.GenerateOAuthParametersForHeader();
            }
            if (Context.RawContent != null)
            {
                description.RawBody = Context.RawContent;
                description.Body = Encoding.UTF8.GetString(Context.RawContent);
                description.ContentType = Context.RawContentType;
            }
            else if (Context.FormEncodedParameters.Count > 0)
            {
                description.Body = FormEncode(Context.FormEncodedParameters);
                description.RawBody = Encoding.ASCII.GetBytes(description.Body);
                description.ContentType = "application/x-www-form-urlencoded";
            }
            return description;
        }

        public HttpWebResponse ToWebResponse()
        {
            var description = GetRequestDescription();
            var request = (HttpWebRequest)WebRequest.Create(description.Url);
            request.Method = description.Method;
            foreach (string key in description.Headers.AllKeys)
            {
                if (string.Equals(key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    request.ContentType = description.Headers[key];
                }
                else if (string.Equals(key, "Accept", StringComparison.OrdinalIgnoreCase))
                {
                    request.Accept = description.Headers[key];
                }
                else
                {
                    request.Headers[key] = description.Headers[key];
                }
            }
            if (description.RawBody != null)
            {
                request.ContentType = description.ContentType ?? request.ContentType;
                request.ContentLength = description.RawBody.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(description.RawBody, 0, description.RawBody.Length);
                }
            }
            return (HttpWebResponse)request.GetResponse();
        }
    }
}
