// Stand-in for the package DevDefined.OAuth (not served by any registry here): the OAuth 1.0a
// request context, signature base string and parameter handling this program uses. Own code,
// written from the program's calls and RFC 5849.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace DevDefined.OAuth.Framework
{
    public interface IOAuthContext
    {
        string RequestMethod { get; set; }
        Uri RawUri { get; set; }
        string NormalizedRequestUrl { get; }
        NameValueCollection QueryParameters { get; set; }
        NameValueCollection FormEncodedParameters { get; set; }
        NameValueCollection AuthorizationHeaderParameters { get; set; }
        NameValueCollection Headers { get; set; }
        bool UseAuthorizationHeader { get; set; }
        string RawContentType { get; set; }
        byte[] RawContent { get; set; }
        string ConsumerKey { get; set; }
        string Token { get; set; }
        string TokenSecret { get; set; }
        string Signature { get; set; }
        string SignatureMethod { get; set; }
        string Timestamp { get; set; }
        string Nonce { get; set; }
        string Version { get; set; }
        string Callback { get; set; }
        string BodyHash { get; set; }
        string Verifier { get; set; }
        string GenerateSignatureBase();
        string GenerateOAuthParametersForHeader();
        string GenerateBodyHash();
    }

    /// <summary>
    /// One OAuth 1.0a request: its method, URL, query, form and Authorization-header parameters.
    /// The oauth_* values live in the header parameters when the header is used, else in the
    /// form (or query) parameters.
    /// </summary>
    public class OAuthContext : IOAuthContext
    {
        public OAuthContext()
        {
            QueryParameters = new NameValueCollection();
            FormEncodedParameters = new NameValueCollection();
            AuthorizationHeaderParameters = new NameValueCollection();
            Headers = new NameValueCollection();
        }

        public string RequestMethod { get; set; }
        public Uri RawUri { get; set; }
        public NameValueCollection QueryParameters { get; set; }
        public NameValueCollection FormEncodedParameters { get; set; }
        public NameValueCollection AuthorizationHeaderParameters { get; set; }
        public NameValueCollection Headers { get; set; }
        public bool UseAuthorizationHeader { get; set; }
        public string RawContentType { get; set; }
        public byte[] RawContent { get; set; }
        public string TokenSecret { get; set; }
        public string Realm { get; set; }

        public string NormalizedRequestUrl
        {
            get { return Parameters.NormalizeUrl(RawUri); }
        }

        private NameValueCollection OAuthParameters
        {
            get { return UseAuthorizationHeader ? AuthorizationHeaderParameters : FormEncodedParameters; }
        }

        private string Get(string name)
        {
            return AuthorizationHeaderParameters[name] ?? FormEncodedParameters[name] ?? QueryParameters[name];
        }

        private void Set(string name, string value)
        {
            foreach (var collection in new[] { AuthorizationHeaderParameters, FormEncodedParameters, QueryParameters })
            {
                if (collection != OAuthParameters && collection[name] != null)
                {
                    collection.Remove(name);
                }
            }
            if (value == null)
            {
                OAuthParameters.Remove(name);
            }
            else
            {
                OAuthParameters[name] = value;
            }
        }

        public string ConsumerKey { get { return Get(Parameters.OAuth_Consumer_Key); } set { Set(Parameters.OAuth_Consumer_Key, value); } }
        public string Token { get { return Get(Parameters.OAuth_Token); } set { Set(Parameters.OAuth_Token, value); } }
        public string Signature { get { return Get(Parameters.OAuth_Signature); } set { Set(Parameters.OAuth_Signature, value); } }
        public string SignatureMethod { get { return Get(Parameters.OAuth_Signature_Method); } set { Set(Parameters.OAuth_Signature_Method, value); } }
        public string Timestamp { get { return Get(Parameters.OAuth_Timestamp); } set { Set(Parameters.OAuth_Timestamp, value); } }
        public string Nonce { get { return Get(Parameters.OAuth_Nonce); } set { Set(Parameters.OAuth_Nonce, value); } }
        public string Version { get { return Get(Parameters.OAuth_Version); } set { Set(Parameters.OAuth_Version, value); } }
        public string Callback { get { return Get(Parameters.OAuth_Callback); } set { Set(Parameters.OAuth_Callback, value); } }
        public string BodyHash { get { return Get(Parameters.OAuth_Body_Hash); } set { Set(Parameters.OAuth_Body_Hash, value); } }
        public string Verifier { get { return Get(Parameters.OAuth_Verifier); } set { Set(Parameters.OAuth_Verifier, value); } }

        /// <summary>
        /// METHOD &amp; url &amp; parameters (RFC 5849 3.4.1): every query, form and header
        /// parameter except oauth_signature and realm, encoded and sorted.
        /// </summary>
        public string GenerateSignatureBase()
        {
            var all = new List<KeyValuePair<string, string>>();
            foreach (var collection in new[] { QueryParameters, FormEncodedParameters, AuthorizationHeaderParameters })
            {
                foreach (string key in collection.AllKeys)
                {
                    if (key == null || key == Parameters.OAuth_Signature || key == Parameters.Realm)
                    {
                        continue;
                    }
                    foreach (var value in collection.GetValues(key) ?? new string[0])
                    {
                        all.Add(new KeyValuePair<string, string>(Parameters.Encode(key), Parameters.Encode(value)));
                    }
                }
            }
            var normalized = string.Join("&", all.OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value).ToArray());
            return (RequestMethod ?? "GET").ToUpperInvariant() + "&" + Parameters.Encode(NormalizedRequestUrl) + "&" + Parameters.Encode(normalized);
        }

        public string GenerateOAuthParametersForHeader()
        {
            var parts = new List<string>();
            if (Realm != null)
            {
                parts.Add("realm=\"" + Parameters.Encode(Realm) + "\"");
            }
            foreach (string key in AuthorizationHeaderParameters.AllKeys)
            {
                if (key != null && key.StartsWith("oauth_", StringComparison.Ordinal))
                {
                    parts.Add(Parameters.Encode(key) + "=\"" + Parameters.Encode(AuthorizationHeaderParameters[key]) + "\"");
                }
            }
            return "OAuth " + string.Join(",", parts.ToArray());
        }

        public string GenerateBodyHash()
        {
            using (var sha1 = SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(RawContent ?? new byte[0]));
            }
        }
    }

    /// <summary>
    /// Parameter names, RFC 3986 encoding and URL normalisation.
    /// </summary>
    public static class Parameters
    {
        public const string OAuth_Consumer_Key = "oauth_consumer_key";
        public const string OAuth_Token = "oauth_token";
        public const string OAuth_Signature = "oauth_signature";
        public const string OAuth_Signature_Method = "oauth_signature_method";
        public const string OAuth_Timestamp = "oauth_timestamp";
        public const string OAuth_Nonce = "oauth_nonce";
        public const string OAuth_Version = "oauth_version";
        public const string OAuth_Callback = "oauth_callback";
        public const string OAuth_Body_Hash = "oauth_body_hash";
        public const string OAuth_Verifier = "oauth_verifier";
        public const string Realm = "realm";

        private const string Unreserved = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~";

        public static string Encode(string value)
        {
            if (value == null)
            {
                return "";
            }
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value))
            {
                if (Unreserved.IndexOf((char)b) >= 0)
                {
                    sb.Append((char)b);
                }
                else
                {
                    sb.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// scheme://host[:port]/path in lower-case scheme and host, the default port left out.
        /// </summary>
        public static string NormalizeUrl(Uri uri)
        {
            if (uri == null)
            {
                return "";
            }
            var port = uri.IsDefaultPort ? "" : ":" + uri.Port;
            return uri.Scheme.ToLowerInvariant() + "://" + uri.Host.ToLowerInvariant() + port + uri.AbsolutePath;
        }

        public static NameValueCollection ParseQuery(string query)
        {
            var result = new NameValueCollection();
            if (string.IsNullOrEmpty(query))
            {
                return result;
            }
            foreach (var part in query.TrimStart('?').Split('&'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                var eq = part.IndexOf('=');
                var name = HttpUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
                var value = eq < 0 ? "" : HttpUtility.UrlDecode(part.Substring(eq + 1));
                result.Add(name, value);
            }
            return result;
        }

        /// <summary>
        /// Reads the parameters of an "OAuth k="v", ..." Authorization header.
        /// </summary>
        public static NameValueCollection ParseAuthorizationHeader(string header)
        {
            var result = new NameValueCollection();
            if (string.IsNullOrEmpty(header) || !header.TrimStart().StartsWith("OAuth", StringComparison.OrdinalIgnoreCase))
            {
                return result;
            }
            foreach (var part in header.TrimStart().Substring(5).Split(','))
            {
                var eq = part.IndexOf('=');
                if (eq < 0)
                {
                    continue;
                }
                var name = part.Substring(0, eq).Trim();
                var value = part.Substring(eq + 1).Trim().Trim('"');
                result[Uri.UnescapeDataString(name)] = Uri.UnescapeDataString(value);
            }
            return result;
        }
    }

    /// <summary>
    /// Builds the context of an incoming request: the URL (as the adjuster gives it), query,
    /// form body and Authorization header.
    /// </summary>
    public class OAuthContextBuilder
    {
        private readonly Func<Uri, Uri> _uriAdjuster;

        public OAuthContextBuilder() : this(uri => uri)
        {
        }

        public OAuthContextBuilder(Func<Uri, Uri> uriAdjuster)
        {
            _uriAdjuster = uriAdjuster ?? (uri => uri);
        }

        public IOAuthContext FromHttpRequest(HttpRequest request)
        {
            var context = new OAuthContext {
                RawUri = _uriAdjuster(request.Url),
                RequestMethod = request.HttpMethod,
                Headers = new NameValueCollection(request.Headers),
                RawContentType = request.ContentType
            };
            context.QueryParameters = Parameters.ParseQuery(request.Url.Query);
            if (request.ContentType != null && request.ContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                context.FormEncodedParameters = new NameValueCollection(request.Form);
            }
            var header = request.Headers["Authorization"];
            if (header != null && header.TrimStart().StartsWith("OAuth", StringComparison.OrdinalIgnoreCase))
            {
                context.AuthorizationHeaderParameters = Parameters.ParseAuthorizationHeader(header);
                context.Realm = context.AuthorizationHeaderParameters[Parameters.Realm];
                context.AuthorizationHeaderParameters.Remove(Parameters.Realm);
                context.UseAuthorizationHeader = true;
            }
            return context;
        }
    }
}
