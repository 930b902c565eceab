/*
 * Wraps ASP.NET request and response access, and outgoing HttpWebRequest and WebClient calls, in
 * static helpers. Request readers turn name-value collections into case-insensitive dictionaries
 * through ToDictionary and read the body in bounded chunks. Outgoing calls buffer the whole
 * answer. Error statuses that carry a response are either returned or wrapped by
 * WrapWebExceptionWithDetails with the URL, status and body. GetProxyRequest builds a request that
 * HttpRequestProxy then sends, streaming its answer into the current response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Request, response and outgoing web request helpers shared by the engine's processors.
    /// </summary>
    public class HttpUtil : HttpUtilHelper
    {
        #region Current context

        public static HttpRequest GetCurrentRequest()
        {
            // Both accessors return null outside a request, where HttpContext.Current is null.
            HttpContext context = HttpContext.Current;
            return context == null ? null : context.Request;
        }

        public static HttpResponse GetCurrentResponse()
        {
            HttpContext context = HttpContext.Current;
            return context == null ? null : context.Response;
        }

        #endregion

        #region Reading the request

        /// <summary>
        /// The value of a query string or, failing that, a form parameter; null when neither has it.
        /// </summary>
        public static string GetParamValue(HttpRequest request, string name)
        {
            // The query string wins: when a name is in both, the form value is never read.
            string value = request.QueryString[name];
            if (value == null)
            {
                value = request.Form[name];
            }
            return value;
        }

        /// <summary>
        /// A form value; an empty string when the form doesn't hold it.
        /// </summary>
        public static string GetFormValue(HttpRequest request, string name)
        {
            string value = request.Form[name];
            return value ?? "";
        }

        public static IDictionary<string, string> GetFormParameters(HttpRequest request)
        {
            // Keys match whatever their case. A name sent several times maps to its values joined
            // by commas, as the collection's indexer returns them.
            return ToDictionary(request.Form);
        }

        public static IDictionary<string, string> GetQueryStringCollection(HttpRequest request)
        {
            return ToDictionary(request.QueryString);
        }

        public static string GetRequestHeader(HttpRequest request, string name)
        {
            return request.Headers[name];
        }

        public static IDictionary<string, string> GetRequestHeaders(HttpRequest request)
        {
            return ToDictionary(request.Headers);
        }

        public static string GetReferer(HttpRequest request)
        {
            // Null when the request carries no referrer.
            return request.UrlReferrer == null ? null : request.UrlReferrer.ToString();
        }

        public static string GetCookieValue(HttpRequest request, string name)
        {
            HttpCookie cookie = request.Cookies[name];
            return cookie == null ? null : cookie.Value;
        }

        /// <summary>
        /// The languages the browser accepts, best first, without quality values.
        /// </summary>
        public static string[] GetUserLanguages(HttpRequest request)
        {
            string[] languages = request.UserLanguages;
            if (languages == null)
            {
                // No Accept-Language header gives an empty array, never null.
                return new string[0];
            }
            var result = new List<string>();
            foreach (string language in languages)
            {
                // Cuts off the quality part, so "en-US;q=0.8" becomes "en-US". Entries that are
                // blank after trimming are dropped.
                int semicolon = language.IndexOf(';');
                string code = (semicolon >= 0 ? language.Substring(0, semicolon) : language).Trim();
                if (code.Length > 0)
                {
                    result.Add(code);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The URL the client asked for, as forwarded by a proxy when the forwarding headers say so.
        /// </summary>
        public static Uri GetOriginalUrl(HttpRequest request)
        {
            return HttpUtilities.GetOriginalUrl(request.Url, GetRequestHeaders(request));
        }

        /// <summary>
        /// The request body as text; maxBytes of zero or less means no limit.
        /// </summary>
        public static string GetRequestBody(HttpRequest request, long maxBytes)
        {
            // Falls back to UTF-8 when the request names no encoding.
            Encoding encoding = request.ContentEncoding ?? Encoding.UTF8;
            return encoding.GetString(GetRequestBodyAsBytes(request, maxBytes));
        }

        public static byte[] GetRequestBodyAsBytes(HttpRequest request, long maxBytes)
        {
            Stream body = request.InputStream;
            // Rewinding lets a body that was already read be read again. A stream that can't seek
            // is read from its current position.
            if (body.CanSeek)
            {
                body.Position = 0;
            }
            using (var buffer = new MemoryStream())
            {
                byte[] chunk = new byte[8192];
                int read;
                while ((read = body.Read(chunk, 0, chunk.Length)) > 0)
                {
                    buffer.Write(chunk, 0, read);
                    // The limit is checked after each 8192-byte chunk, so with maxBytes 10000 the
                    // second chunk (16384 bytes buffered) throws. A body of exactly maxBytes
                    // passes.
                    if (maxBytes > 0 && buffer.Length > maxBytes)
                    {
                        throw new LimitExceededException("The request body is larger than the allowed " + maxBytes + " bytes");
                    }
                }
                return buffer.ToArray();
            }
        }

        public static InputStream GetRequestBodyAsInputStream(HttpRequest request)
        {
            return new InputStream(request.InputStream);
        }

        /// <summary>
        /// Parses "a=1&amp;b=2" (a leading '?' is skipped) into a dictionary of decoded names and values.
        /// </summary>
        public static IDictionary ParseQueryString(string queryString)
        {
            var result = new Hashtable();
            if (string.IsNullOrEmpty(queryString))
            {
                return result;
            }
            if (queryString.StartsWith("?"))
            {
                queryString = queryString.Substring(1);
            }
            foreach (string pair in queryString.Split('&'))
            {
                // Empty pieces from doubled or trailing '&' are skipped.
                if (pair.Length == 0)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                // A pair without '=' maps its name to an empty string, and a repeated name keeps
                // its last value, so "?a=1&b&a=2" gives a=2 and b="". Keys are compared
                // case-sensitively.
                string name = HttpUtility.UrlDecode(equals >= 0 ? pair.Substring(0, equals) : pair);
                string value = equals >= 0 ? HttpUtility.UrlDecode(pair.Substring(equals + 1)) : "";
                result[name] = value;
            }
            return result;
        }

        #endregion

        #region Writing the response

        public static void DisableClientsideCacheability(HttpResponse response)
        {
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Cache.SetNoStore();
            response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
            response.AppendHeader("Pragma", "no-cache");
        }

        public static void AddResponseHeader(HttpResponse response, string name, string value)
        {
            response.AppendHeader(name, value);
        }

        public static void ResponseRedirect(HttpResponse response, string url)
        {
            // Ends the response by default, so code after the call in the same request does not
            // run.
            ResponseRedirect(response, url, true);
        }

        public static void ResponseRedirect(HttpResponse response, string url, bool endResponse)
        {
            response.Redirect(url, endResponse);
        }

        public static void RespondWithXml(HttpResponse response, string xml)
        {
            RespondWithXml(response, xml, 200);
        }

        public static void RespondWithXml(HttpResponse response, string xml, int statusCode)
        {
            // Status, type and UTF-8 encoding are set before writing, because headers can't change
            // once output has been flushed.
            response.StatusCode = statusCode;
            response.ContentType = "text/xml";
            response.ContentEncoding = Encoding.UTF8;
            response.Write(xml);
        }

        public static void RespondWithBytes(HttpResponse response, string contentType, byte[] bytes)
        {
            // Unlike RespondWithXml, this leaves the status code as it is.
            response.ContentType = contentType;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public static OutputStream GetResponseOutputStream(HttpResponse response)
        {
            return new OutputStream(response.OutputStream);
        }

        public static void EndResponse(HttpResponse response)
        {
            // Flushing first sends what is buffered. CompleteRequest then skips the rest of the
            // pipeline without aborting the thread; Response.End is used only when there is no
            // application instance.
            response.Flush();
            if (HttpContext.Current != null && HttpContext.Current.ApplicationInstance != null)
            {
                HttpContext.Current.ApplicationInstance.CompleteRequest();
            }
            else
            {
                response.End();
            }
        }

        #endregion

        #region Encoding

        public static byte[] StringToBytes(string value)
        {
            // Null is treated as an empty string, so Base64Encode(null) gives an empty string.
            return Encoding.UTF8.GetBytes(value ?? "");
        }

        public static string Base64Encode(string value)
        {
            return Convert.ToBase64String(StringToBytes(value));
        }

        public static string Base64Encode(byte[] value)
        {
            return Convert.ToBase64String(value);
        }

        public static string Base64Decode(string value)
        {
            return Encoding.UTF8.GetString(Base64DecodeToBytes(value));
        }

        public static byte[] Base64DecodeToBytes(string value)
        {
            // Throws FormatException when the text is not valid Base64.
            return Convert.FromBase64String(value);
        }

        #endregion

        #region Outgoing requests

        /// <summary>
        /// Adds "Authorization: Basic ..." for "user:password" (already encoded values starting with
        /// "Basic " are used as they are).
        /// </summary>
        public static void AddBasicAuthenticationHeader(WebRequest request, string userInfo)
        {
            // The text is URL-decoded before encoding, so "me%40site:pw" is sent as the Base64 of
            // "me@site:pw". A value already starting with "Basic " (in any case) is copied
            // unchanged.
            string header = userInfo.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)
                ? userInfo
                : "Basic " + Base64Encode(HttpUtility.UrlDecode(userInfo));
            request.Headers[HttpRequestHeader.Authorization] = header;
        }

        /// <summary>
        /// Sends the request and reads the whole answer. Error statuses throw a WebException only
        /// when RaiseExceptionOnErrorStatusCode is set.
        /// </summary>
        public static HttpRequestResponse MakeWebRequest(HttpRequestParameters parameters)
        {
            var request = (HttpWebRequest)WebRequest.Create(parameters.Url);
            // An empty method means GET, and a timeout of zero or less keeps the HttpWebRequest
            // default.
            request.Method = string.IsNullOrEmpty(parameters.Method) ? "GET" : parameters.Method;
            if (parameters.TimeoutMS > 0)
            {
                request.Timeout = parameters.TimeoutMS;
            }
            request.AllowAutoRedirect = parameters.AutoFollowRedirects;
            // The body's type and the accepted types the caller names (a header of the same name overrides them below).
            if (parameters.ContentType != null)
            {
                request.ContentType = parameters.ContentType;
            }
            if (parameters.Accept != null)
            {
                request.Accept = parameters.Accept;
            }
            if (parameters.Headers != null)
            {
                foreach (KeyValuePair<string, string> header in parameters.Headers)
                {
                    // Content-Type and Accept go through their properties because HttpWebRequest
                    // rejects them in its Headers collection. These caller headers replace the
                    // values set just above.
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        request.ContentType = header.Value;
                    }
                    else if (string.Equals(header.Key, "Accept", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Accept = header.Value;
                    }
                    else
                    {
                        request.Headers[header.Key] = header.Value;
                    }
                }
            }
            // The caller's credentials (or those in the URL) are sent as Basic authentication.
            if (!string.IsNullOrEmpty(parameters.Username))
            {
                // This is set after the caller's headers, so it replaces any Authorization header
                // given there.
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Base64Encode(parameters.Username + ":" + parameters.Password);
            }
            if (parameters.Body != null)
            {
                // The body must be written before GetResponse sends the request.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(parameters.Body, 0, parameters.Body.Length);
                }
            }

            HttpWebResponse webResponse;
            try
            {
                webResponse = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                // A WebException that carries an HTTP response is treated as an answer unless the
                // caller asked for exceptions. Failures with no response, such as timeouts or
                // failed name lookups, are always rethrown wrapped.
                webResponse = ex.Response as HttpWebResponse;
                if (webResponse == null || parameters.RaiseExceptionOnErrorStatusCode)
                {
                    throw WrapWebExceptionWithDetails(ex, parameters.Url);
                }
            }

            using (webResponse)
            {
                var result = new HttpRequestResponse();
                result.StatusCode = (int)webResponse.StatusCode;
                result.ContentType = webResponse.ContentType;
                foreach (string name in webResponse.Headers.AllKeys)
                {
                    // Each header keeps all its values as a list.
                    result.Headers[name] = new List<string>(webResponse.Headers.GetValues(name));
                }
                // The body is copied into memory so the returned stream stays readable after
                // webResponse is disposed. It is rewound so readers start at the first byte.
                var body = new MemoryStream();
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    responseStream.CopyTo(body);
                }
                body.Position = 0;
                result.Body = new InputStream(body);
                return result;
            }
        }

        public static void SaveFromURL(string url, string filePath)
        {
            SaveFromURL(url, filePath, null, null, null, false);
        }

        /// <summary>
        /// Downloads url into filePath, signing in with the user and password when given.
        /// </summary>
        public static void SaveFromURL(string url, string filePath, string userName, string domain, string password,
                                       bool bypassSSLValidation)
        {
            Uri uri = new Uri(url);
            // A using over null is allowed and disposes nothing, so the SSL bypass exists only
            // while this download runs, and only when requested.
            using (bypassSSLValidation ? new BypassSSLValidation(uri) : null)
            using (var client = new WebClient())
            {
                if (!string.IsNullOrEmpty(userName))
                {
                    // Credentials are set only when a user name is given; the domain may be null.
                    client.Credentials = new NetworkCredential(userName, password, domain);
                }
                // Missing folders are created first, since DownloadFile does not create them. A
                // bare file name has no folder and skips this step.
                string folder = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                client.DownloadFile(uri, filePath);
            }
        }

        /// <summary>
        /// A request for url carrying the client's request headers that matter for a file fetch,
        /// with basic authentication when basicAuth ("user:password") is given.
        /// </summary>
        public static HttpWebRequest GetProxyRequest(HttpRequest request, HttpResponse response, string url, string basicAuth)
        {
            var proxyRequest = (HttpWebRequest)WebRequest.Create(HttpUtilities.MakeUrlAbsolute(request, url));
            proxyRequest.Method = request.HttpMethod;
            // Only these conditional and partial-content headers are forwarded, which lets the
            // remote server answer 304 or 206 for the client.
            string[] passHeaders = { "Range", "If-Modified-Since", "If-None-Match" };
            foreach (string header in passHeaders)
            {
                string value = request.Headers[header];
                if (value == null)
                {
                    continue;
                }
                if (header == "If-Modified-Since")
                {
                    // If-Modified-Since must be set through its property. DateTime.Parse throws
                    // FormatException on a date it can't read.
                    proxyRequest.IfModifiedSince = DateTime.Parse(value);
                }
                else if (header == "Range")
                {
                    proxyRequest.Headers.Set(header, value);
                }
                else
                {
                    proxyRequest.Headers[header] = value;
                }
            }
            if (!string.IsNullOrEmpty(basicAuth))
            {
                // basicAuth follows AddBasicAuthenticationHeader's rules, so it may be URL-encoded
                // or already prefixed with Basic.
                AddBasicAuthenticationHeader(proxyRequest, basicAuth);
            }
            return proxyRequest;
        }

        /// <summary>
        /// Sends proxyRequest and copies its status, content type and body to the response.
        /// </summary>
        public static void HttpRequestProxy(HttpWebRequest proxyRequest, HttpRequest request, HttpResponse response)
        {
            HttpWebResponse proxyResponse;
            try
            {
                proxyResponse = (HttpWebResponse)proxyRequest.GetResponse();
            }
            catch (WebException ex)
            {
                // HttpWebRequest raises WebException for error statuses and for 304. Those
                // responses are still copied to the client, and only failures without a response
                // propagate.
                proxyResponse = ex.Response as HttpWebResponse;
                if (proxyResponse == null)
                {
                    throw;
                }
            }
            using (proxyResponse)
            {
                response.StatusCode = (int)proxyResponse.StatusCode;
                response.ContentType = proxyResponse.ContentType;
                // Last-Modified is the only header copied besides the content type, which lets the
                // client send If-Modified-Since next time.
                string lastModified = proxyResponse.Headers["Last-Modified"];
                if (lastModified != null)
                {
                    response.AppendHeader("Last-Modified", lastModified);
                }
                using (Stream body = proxyResponse.GetResponseStream())
                {
                    // The body streams straight to the client without being buffered here.
                    body.CopyTo(response.OutputStream);
                }
            }
        }

        /// <summary>
        /// A WebException whose message names the URL and, when the server answered, its status
        /// and body.
        /// </summary>
        public static WebException WrapWebExceptionWithDetails(WebException ex, Uri url)
        {
            var message = new StringBuilder("Request to " + url + " failed: " + ex.Message);
            var httpResponse = ex.Response as HttpWebResponse;
            if (httpResponse != null)
            {
                message.Append(" (HTTP " + (int)httpResponse.StatusCode + ")");
                // A failure while reading the body leaves it out of the message rather than hiding
                // the original error.
                try
                {
                    using (var reader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        message.Append(": " + reader.ReadToEnd());
                    }
                }
                catch (Exception)
                {
                    // The body is only extra detail.
                }
            }
            // The new exception keeps the original as its inner exception, along with its status
            // and response, so callers can still inspect them.
            return new WebException(message.ToString(), ex, ex.Status, ex.Response);
        }

        #endregion

        #region Private Methods

        private static IDictionary<string, string> ToDictionary(System.Collections.Specialized.NameValueCollection values)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Null keys, which a NameValueCollection holds for values without a name, are skipped.
            // A later key differing only in case overwrites the earlier one.
            foreach (string key in values.AllKeys)
            {
                if (key != null)
                {
                    result[key] = values[key];
                }
            }
            return result;
        }

        #endregion
    }
}
