/*
 * Static helpers for the web application's HTTP work. Outgoing calls are described with
 * HttpRequestParameters and sent through HttpUtil, with MakeLoggedRequest adding timing and debug
 * logging. Incoming requests are answered through RespondWithStatus, which the CORS handler also
 * uses for preflight replies. GetOriginalUrl rebuilds the URL a client used behind a proxy, and
 * the private BuildUri assembles the result. Other members parse multipart boundaries, convert
 * base64url, build absolute URL prefixes and add cookies. The only state is the static logger.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic {
	public class HttpUtilities {
		
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(HttpUtilities));

		//we don't include constants for standard HTTP request headers in this class, as there appear to be
		//standard values defined for all such in .net runtime - thus, we use our own constants to
		//represent the well known http request headers used by common proxies.  Note that across various
		//proxies these represent the same logical value, but the header name differs.  Given it is not feasible
		//to list all header names, lowercase version is used here as well, as it seems to be the accept
		//.net behavior for retrieving header collection across IIS versions
		private const string HTTP_COMMON_HEADER_FORWARDED_PROTOCOL = "x-forwarded-proto";
		private const string HTTP_COMMON_HEADER_FORWARDED_HOST = "x-forwarded-host";
		private const string HTTP_RFC_HEADER_FORWARDED = "forwarded";
		/// <summary>
		/// These two are parameter names inside the Forwarded header's value, not header names.
		/// </summary>
		private const string HTTP_RFC_HEADER_FORWARDED_HOST = "host";
		private const string HTTP_RFC_HEADER_FORWARDED_PROTO = "proto";
		public const string HTTP_CYRIRIO_HEADER_FORWARDED_URL = "cyririo-original-url";
		public const string HTTP_USER_AGENT_HEADER = "user-agent";
		public const string HTTP_ACCEPT_HEADER = "accept";
		public const string HTTP_REFERRER_HEADER = "referer";
		public const string HTTP_AUTH_HEADER = "authorization";

		//NOTE: this header is undocumented MSFT header, something we might need to add for compatibility
		private const string HTTP_HEADER_IIS_ARR_SSL = "x-arr-ssl";

		public const string DEFAULT_CONTENT_TYPE = "text/plain";

		public const string CONTENT_TYPE_HEADER = "Content-Type";
		public const string CONTENT_LENGTH_HEADER = "Content-Length";
		public const string CONTENT_TRANSFER_ENCODING_HEADER = "Content-Transfer-Encoding";
		public const string ATTACHMENT_HASH_HEADER = "X-Experience-API-Hash";

		/// <summary>
		/// Status, content type and encoding are set before the checks, so a rejected call still
		/// leaves them on the response. A 204 must have no message and a 4xx or 5xx must have one;
		/// otherwise InvalidArgumentException is thrown. Other statuses write the message as UTF-8,
		/// with null sent as an empty body. Example: 404 with "Not found" writes 9 bytes.
		/// </summary>
		public static void RespondWithStatus(HttpResponse response, int httpStatusCode, string message, string contentType) {
			response.StatusCode = httpStatusCode;
			response.ContentType = contentType;
			response.ContentEncoding = Encoding.UTF8;
			
			if(httpStatusCode == 204 && !string.IsNullOrEmpty(message)){
				throw new InvalidArgumentException("Responses with a status code of 204 should not return a message in the content body.");
			}
			
			if(httpStatusCode != 204){
				if(httpStatusCode >= 400 && httpStatusCode < 600 && string.IsNullOrEmpty(message)){
					throw new InvalidArgumentException("Error responses should have a message");
				}
				
				//Cannot use BinaryWrite due to random 500 errors it can cause
				HttpUtil.RespondWithBytes(response, contentType, Encoding.UTF8.GetBytes(message ?? ""));
			}
		}
		
		/// <summary>
		/// The auth plugin is optional and receives request.Body as it stands at call time. The
		/// custom user agent is set afterwards, so it replaces any user-agent the plugin or caller
		/// added.
		/// </summary>
		public static void AddWebHookHeaders(ExternalConfiguration config, HttpRequestParameters request, WebHookType hookType) {
			IWebHookAuth authPlugin = EnginePluginManager.TryGetPluginSingletonInstance<IWebHookAuth>(typeof(IWebHookAuth),
					"WebHookAuthPluginSingleton");
			if (authPlugin != null) {
				authPlugin.ApplyAuthToRequest(request, config, hookType, request.Body);
			}
			string customUserAgent = config.Settings.WebHookCustomUserAgent;
			if (!string.IsNullOrEmpty(customUserAgent)) {
				request.Headers[HTTP_USER_AGENT_HEADER] = customUserAgent;
			}
		}

		/// <summary>
		/// Failures are rethrown wrapped with the method and URL, keeping the original as the inner
		/// exception. The finally block logs at debug level on success and failure alike, before
		/// the wrapped exception leaves; on failure the response is null.
		/// </summary>
		public static HttpRequestResponse MakeLoggedRequest(HttpRequestParameters request, ILogger logger) {
			HttpRequestResponse response = null;
			Exception exception = null;
			long logStartTimeMs = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
			try {
				response = HttpUtil.MakeWebRequest(request);
			} catch (Exception e) {
				exception = e;
				throw new Exception("error: '" + e.Message + "' requesting " + request.Method + " '" + request.Url + "'", e);
			} finally {
				if (logger.IsDebugEnabled) {
					string content = "";
					string headers = "";
					byte[] body = request.Body;
					if (body != null) {
						// Decoded as UTF-8 for the log, whatever its actual encoding.
						content = Encoding.UTF8.GetString(body);
					}
					if (request.Headers != null && request.Headers.Keys.Count > 0) {
						var loggedHeaders = new Dictionary<string, string>();
						foreach (KeyValuePair<string, string> header in request.Headers) {
							// The Authorization value is matched case-insensitively and replaced,
							// so it stays out of the log.
							loggedHeaders[header.Key] = string.Equals(header.Key, HTTP_AUTH_HEADER, StringComparison.OrdinalIgnoreCase)
								? "[redacted]" : header.Value;
						}
						headers = " with headers: " + new NoRedactionToStringWrapper(loggedHeaders) + " ";
					}
					long elapsedTimeMs = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) - logStartTimeMs;
					string clientCertMessagePart = "";
					if (request.ClientCertificate != null) {
						clientCertMessagePart += " using client certificate: '" + request.ClientCertificate.Filename + "' ";
					}
					logger.Debug(request.Method + " " + request.Url + clientCertMessagePart
						+ " with content: " + content + headers
						+ " Response: " + (response)
						+ (exception == null ? "" : " Exception: " + exception)
						+ " in " + elapsedTimeMs + " ms");
				}
			}
			return response;
		}
		
		public static void RespondWithStatus(HttpResponse response, int httpStatusCode, string message) {
			RespondWithStatus(response, httpStatusCode, message, DEFAULT_CONTENT_TYPE);
		}

		public static Uri BuildUri(string scheme, string host, int port, string pathAndQuery) {
			if (scheme.ToLowerInvariant() != "http" && scheme.ToLowerInvariant() != "https") {
				throw new ArgumentException("Expected scheme parameter 'http'/'https'");
			}
			var sb = new StringBuilder(scheme);
			sb.Append("://");
			sb.Append(host);
			sb.Append(':');
			sb.Append(port);
			sb.Append(pathAndQuery);
			return new Uri(sb.ToString());
		}

		private static Uri BuildUri(string scheme, string host, Uri originalUri) {
			int port = -1;
			if (string.IsNullOrEmpty(host)) {
				host = originalUri.Host;
			}
			string[] tmp = host.Split(new[] {':'});
			host = tmp[0];
			if (tmp.Length > 1) {
				port = int.Parse(tmp[1]);
			} else {
				if (scheme.ToLowerInvariant() == "https") {
					port = 443;
				} else {
					port = 80;
				}
			}
			return BuildUri(scheme, host, port, originalUri.PathAndQuery);
		}

		/// <summary>
		/// Guarantees a returned <see langword="url"/> is an absolute URL, converting ~ and / urls that are
		/// site-local to absolute URLs, and expanding paths, etc. Of course, failure to obtain a segment from headers
		/// can result in a invalid abosolute URL, this is a best attempt (hence 'make absolute')
		/// </summary>
		/// <param name="request">request, containing headers which will be consulted to generate absolute URL</param>
		/// <param name="possiblyRelativeUrl">a url which could be absolute or relative, and appropriate if a root url</param>
		/// <returns>the valid, non-relative URI</returns>
		public static Uri MakeUrlAbsolute(HttpRequest request, string possiblyRelativeUrl) {
			if (possiblyRelativeUrl.ToLowerInvariant().StartsWith("http")) {
				return new Uri(possiblyRelativeUrl);
			}
			string absoluteUrl = GetAbsoluteUrlPrefix(request);
			if (!possiblyRelativeUrl.StartsWith("/")) {
				absoluteUrl += "/";
			}
			return new Uri(absoluteUrl + possiblyRelativeUrl);
		}

		public static string EncodeCookiePath(string unencoded) {
			Regex reservedCharactersRegEx = new Regex("[^\\/-\\\\._~!$&'()*+,;=:@%A-z0-9]", RegexOptions.IgnoreCase);
			string encoded = unencoded;
			MatchCollection matches = reservedCharactersRegEx.Matches(unencoded);
			// Walks the matches from last to first, so each replacement, which lengthens the
			// string, leaves earlier indexes valid. Each match is one character, hence the +1.
			// Spaces become %20 because HttpUtility.UrlEncode would give "+"; "a b" becomes
			// "a%20b".
			for (int i = matches.Count; i > 0; i--) {
				Match match = matches[i - 1];
				string val = (match.Value == " ") ? "%20" : HttpUtility.UrlEncode(match.Value);
				encoded = encoded.Substring(0, match.Index) + val + encoded.Substring(match.Index + 1);
			}
			return encoded;
		}

		/// <summary>
		/// Lookups use the lowercase constants with the dictionary's own comparer, so keys must be
		/// lowercase unless the dictionary ignores case. The first source present wins: the custom
		/// original-url header, configured overrides, Forwarded, X-Forwarded-*, then X-ARR-SSL.
		/// With none of these, requestUri is returned unchanged.
		/// </summary>
		public static Uri GetOriginalUrl(Uri requestUri, IDictionary<string, string> headers) {
			if (headers.ContainsKey(HTTP_CYRIRIO_HEADER_FORWARDED_URL) && !string.IsNullOrEmpty(headers[HTTP_CYRIRIO_HEADER_FORWARDED_URL])) {
				return new Uri(headers[HTTP_CYRIRIO_HEADER_FORWARDED_URL]);
			}
			
			string protocol;
			string host;
			
			// If only one of these settings is set, the other is taken from the request, here or
			// inside the private BuildUri.
			protocol = ConfigurationManager.GetSystemSettings().ForwardedProtocol;
			host = ConfigurationManager.GetSystemSettings().ForwardedHost;
			if (!string.IsNullOrEmpty(protocol) || !string.IsNullOrEmpty(host)) {
				protocol = !string.IsNullOrEmpty(protocol) ? protocol : requestUri.Scheme;
				return BuildUri(protocol, host, requestUri);
			}
			
			int port;
			if (headers.ContainsKey(HTTP_RFC_HEADER_FORWARDED) && !string.IsNullOrEmpty(headers[HTTP_RFC_HEADER_FORWARDED])) {
				string forwarded = headers[HTTP_RFC_HEADER_FORWARDED];
				// just a single proxy (at most) for now...
				string firstProxyFields = forwarded.Split(new[] {','})[0];
				string[] segments = firstProxyFields.Split(new[] {';'});
				string[] keyValue;
				host = null;
				protocol = null;
				port = -1;
				for (int i = 0; i < segments.Length && (host == null || protocol == null); i++) {
					keyValue = segments[i].Split(new[] {'='});
					if (keyValue.Length == 2) {
						if (keyValue[0].ToLowerInvariant() == HTTP_RFC_HEADER_FORWARDED_PROTO) {
							protocol = keyValue[1];
							continue;
						} 
						if (keyValue[0].ToLowerInvariant() == HTTP_RFC_HEADER_FORWARDED_HOST) {
							host = keyValue[1];
							continue;
						} 
					}
				}
				protocol = (protocol != null ? protocol : requestUri.Scheme);
				host = (host != null ? host : requestUri.Host);
				return BuildUri(protocol, host, requestUri);
			} 
			// Either header alone is enough; a missing protocol falls back to the request scheme
			// and a missing host to the request host inside BuildUri.
			if ((headers.ContainsKey(HTTP_COMMON_HEADER_FORWARDED_HOST) && !string.IsNullOrEmpty(headers[HTTP_COMMON_HEADER_FORWARDED_HOST]))
				|| (headers.ContainsKey(HTTP_COMMON_HEADER_FORWARDED_PROTOCOL) && !string.IsNullOrEmpty(headers[HTTP_COMMON_HEADER_FORWARDED_PROTOCOL]))) {
				host = (headers.ContainsKey(HTTP_COMMON_HEADER_FORWARDED_HOST) ? headers[HTTP_COMMON_HEADER_FORWARDED_HOST] : null);
				protocol = (headers.ContainsKey(HTTP_COMMON_HEADER_FORWARDED_PROTOCOL) ? headers[HTTP_COMMON_HEADER_FORWARDED_PROTOCOL] : null);
				if (protocol != null) {
					// only care about first in list, which will be the one who made initial request
					protocol = protocol.Split(new[] {','})[0];
				} else {
					protocol = requestUri.Scheme;
				}
				if (host != null) {
					// only care about first in list, which will be the one who made initial request
					host = host.Split(new[] {','})[0];
				}
				return BuildUri(protocol, host, requestUri);
			}
			// Any non-empty value forces https on port 443 with the request's host, dropping its
			// original port.
			if (headers.ContainsKey(HTTP_HEADER_IIS_ARR_SSL) && !string.IsNullOrEmpty(headers[HTTP_HEADER_IIS_ARR_SSL])) {
				protocol = "https";
				port = 443;
				host = requestUri.Host;

				return BuildUri(protocol, host, port, requestUri.PathAndQuery);
			} 
			return requestUri;
		}

		/// <summary>
		/// Fetches synchronously and decodes the body as UTF-8 whatever charset the response
		/// declares. URL user info is passed to HttpUtil.AddBasicAuthenticationHeader. A status
		/// outside 200-299 throws ApplicationException with a URL redacted by GetRedactedPath.
		/// </summary>
		public static string GetFileContentsViaHttp(string url) {
			Uri uri = new Uri(url);
			string basicAuthHeader = uri.UserInfo;
			string responseString;
			HttpWebRequest request = (HttpWebRequest) WebRequest.Create(uri);

			if (basicAuthHeader != null) {
				HttpUtil.AddBasicAuthenticationHeader(request, basicAuthHeader);
			}

			HttpWebResponse response = (HttpWebResponse) request.GetResponse();
			int statusCode = (int) response.StatusCode;
			if (statusCode >= 200 && statusCode <= 299) {
				using (var responseStream = response.GetResponseStream()) {
					StreamReader reader = new StreamReader(responseStream, Encoding.UTF8);
					responseString = reader.ReadToEnd();
				}
			} else {
				throw new ApplicationException("Unable to load url (status code = " + statusCode + "): " + GetRedactedPath(uri.ToString()));
			}

			return responseString;
		}

		/// <summary>
		/// Removes any basic auth usernames/passwords from paths so that the paths can be used in log
		/// messages without this sensitive information.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string GetRedactedPath(string path) {
			if (!string.IsNullOrWhiteSpace(path)
				&& path.Contains("://")){
				try { // wrapper over all in case the URI construction fails
					Uri uri = new Uri(path);
					if (!string.IsNullOrWhiteSpace(uri.UserInfo)) {
						path = path.Replace(uri.UserInfo + "@", "");
					}
				}
				catch (Exception) {
					// in this scenario, just ignore. this is just a convenience utility, so don't throw on invalid/unsupported input.
				}
			}

			return path;
		}

		/// <summary>
		/// The first matching test wins, so a more general type placed earlier would hide later
		/// ones. ArgumentNullException is excluded from the 400 test, and unless a later test
		/// matches it gives 500. HttpException keeps its own code.
		/// </summary>
		public static int GetExceptionHTTPCode(Exception ex){
			int statusCode;
			
			// Standard Exceptions
			if ((ex is ArgumentException && !(ex is ArgumentNullException))
				|| ex is MissingArgumentException || ex is ValidationException) {
				statusCode = 400;
			} else if (ex is NotFoundException) {
				statusCode = 404;
			} else if (ex is ForbiddenException){
				statusCode = 403;
			} else if (ex is UnauthorizedException){
				statusCode = 401;
			} else if (ex is ConflictException){
				statusCode = 409;
			} else if (ex is PreconditionFailedException){
				statusCode = 412;
			} else if (ex is LimitExceededException){
				statusCode = 413;
			
			// Weird one below
			} else if(ex is HttpException){
				statusCode = ((HttpException)ex).GetHttpCode();
			} else {
				statusCode = 500;
			}
			
			return statusCode;
		}

		public static MultiPartFileInfo GetMultipartStream(HttpRequest request) {
			string contentType = HttpUtil.GetRequestHeader(request, "Content-Type");
			return new MultiPartFileInfo(HttpUtil.GetRequestBodyAsInputStream(request), contentType);
		}

		/// <summary>
		/// 'multipart/mixed; boundary="abc"' gives abc, with surrounding quotes trimmed. The
		/// "boundary=" match is case-sensitive and the last match wins; the media type itself is
		/// not checked. An empty contentType and a missing boundary throw different exceptions.
		/// </summary>
		public static MultipartInputStream GetMultipartStream(InputStream inputStream, string contentType) {
			if (string.IsNullOrEmpty(contentType)) {
				throw new ArgumentNullException("contentType", "contentType must be provided");
			}
			string[] params1 = contentType.Split(new[] { ';' });
			string boundary = null;
			foreach (String param in params1) {
				string tidiedParam = param.Trim();
				if (tidiedParam.StartsWith("boundary=")) {
					boundary = tidiedParam.Substring("boundary=".Length).Trim(new[] {'"'});
				}
			}
			if (string.IsNullOrEmpty(boundary)) {
				throw new InvalidArgumentException("Content-Type specified as multipart, but required header parameter 'boundary' missing");
			}
			return new MultipartInputStream(inputStream, boundary);
		}

		/// <summary>
		/// Returns null outside an HTTP request, when HttpContext.Current is null.
		/// </summary>
		public static IDictionary GetRequestScopeItems() {
			if (HttpContext.Current != null) {
				return HttpContext.Current.Items;
			}
			return null;
		}

		public static IDictionary GetRequestVars(HttpRequest request) {
			return HttpUtilities.GetRequestVars(request, false);
		}

		/// <summary>
		/// Query values go in first and form values are then added with Add. If the dictionary
		/// rejects duplicate keys, a name present in both throws instead of being overwritten.
		/// </summary>
		public static IDictionary GetRequestVars(HttpRequest request, bool fixDoubleQuestionmark) {
			IDictionary arguments;

			string queryString = request.Url.Query;
			if (string.IsNullOrEmpty(queryString)) {
				arguments = new Dictionary<string, string>();
			}
			else {
				if (fixDoubleQuestionmark) {
					queryString = ParsingFunctions.FixQSDoubleQuestionMark(queryString);
				}
				arguments = HttpUtil.ParseQueryString(queryString);
			}

			IDictionary<string, string> parameters = HttpUtil.GetFormParameters(request);
			foreach (string key in parameters.Keys) {
				if (key == null) // can this even happen?
				{
					throw new ArgumentException("Invalid Post Format.");
				}

				arguments.Add(key, parameters[key]);
			}

			return arguments;
		}

		#region URL Manipulation

		/// <summary>
		/// Builds the prefix from the URL that HttpUtil.GetOriginalUrl returns for the request.
		/// </summary>
		public static String GetAbsoluteUrlPrefix(HttpRequest requestContext){
			return GetAbsoluteUrlPrefix(HttpUtil.GetOriginalUrl(requestContext));
		}

		public static string GetAbsoluteUrlPrefix(string url) {
			return GetAbsoluteUrlPrefix(new Uri(url));
		}

		public static string GetAbsoluteUrlPrefix(Uri uri) {
			string scheme = uri.Scheme.ToLowerInvariant();
			int port = uri.Port;

			string serverAbsoluteUrl = scheme + "://" + uri.Host;
			if (port > 0) {
				if ((scheme == "http" && port != 80)
					|| (scheme == "https" && port != 443)) {
					serverAbsoluteUrl += ":" + port;
				}
			}

			return serverAbsoluteUrl;
		}

		public static string GetAbsoluteUrlPath(string url) {
			Uri uri = new Uri(url);

			string serverAbsoluteUrl = ((GetAbsoluteUrlPrefix(uri)) + uri.AbsolutePath);

			return serverAbsoluteUrl;
		}

		#endregion

		#region HTTP URL CALLS

		/// <summary>
		/// Parses credentials from the URL's user info and returns only the body stream, leaving it
		/// to the caller; status and headers are discarded.
		/// </summary>
		public static InputStream MakeWebRequest(string url, int timeOutMs) {
			
			return HttpUtil.MakeWebRequest(new HttpRequestParameters(new Uri(url), true) {
				TimeoutMS = timeOutMs
			}).Body;
		}

		/// <summary>
		/// This constructor takes explicit credentials instead of parsing the URL, and the
		/// initializer then replaces its default GET with POST.
		/// </summary>
		public static InputStream MakeWebPostRequest(string url, int timeOutMs, IDictionary headers,
			string username, string password, byte[] contents, string contentType) {
			
			return HttpUtil.MakeWebRequest(new HttpRequestParameters(
				url, timeOutMs, headers, username, password
			) {
					Method = "POST",
					Body = contents,
					ContentType = contentType
			}).Body;
		}

		/// <summary>
		/// Keeps GET and returns the response content type through contentType.
		/// </summary>
		public static InputStream MakeWebGetRequest(string url, int timeOutMs, IDictionary headers,
		string username, string password, out string contentType) {
			HttpRequestParameters parameters = new HttpRequestParameters(
				url, timeOutMs, headers, username, password
			);
			HttpRequestResponse response = HttpUtil.MakeWebRequest(parameters);
			contentType = response.ContentType;
			return response.Body;
		}

		#endregion

		#region Base64 url encoding and decoding

		/// <summary>
		/// An unfortunately seemingly necessary method to support Base64Url encoding (the family
		/// that uses URL compatible characters) to individually encode pieces, rather than composite values containing
		/// a url-safe encoded multiple key-values separated by forward slashes, for example, as 
		/// comonly done in Azure Storage shared-key signatures.
		/// </summary>
		/// <param name="data">bytes to encode</param>
		/// <returns>base64 url encoded value with stripped padding to ease string concatenation</returns>
		public static string Base64UrlEncode(byte[] data) {
			return Base64MakeUrlSafe(HttpUtil.Base64Encode(data));
		}

		/// <summary>
		/// Example: bytes FB FF encode to "+/8=", which becomes "-_8".
		/// </summary>
		public static string Base64MakeUrlSafe(string nonUrlSafeBase64) {
			return nonUrlSafeBase64.Replace("+", "-").Replace("/", "_").TrimEnd('=');
		}

		public static byte[] Base64UrlDecodeToBytes(string encoded) {
			if (encoded == null) {
				return null;
			}
			// Restores the stripped padding: a length mod 4 of 2 gets "==" and 3 gets "=", while 1
			// cannot be valid base64 and throws. Example: "-_8" becomes "-_8=", then "+/8=" after
			// the character swap.
			switch (encoded.Length%4) {
				case 0:
					break;
				case 2:
					encoded += "==";
					break;
				case 3:
					encoded += "=";
					break;
				default:
					throw new ArgumentException("Illegal base64url string!", "encoded");
			}
			return HttpUtil.Base64DecodeToBytes(encoded.Replace('-', '+').Replace('_', '/'));
		}
		#endregion

		#region Cookie Generation

		public static void AddCookie(HttpResponse response, string name, string value, string path) {
			AddCookie(response, new Cookie(name, value, path));
		}

		public static void AddCookie(HttpResponse response, Cookie cookie) {
			HttpUtil.AddResponseHeader(response, "Set-Cookie", cookie.GetHeaderValue());
		}
		#endregion

		#region CORS

		/// <summary>
		/// Allowed origins come from RemoteDeliverPageUrl and from RemoteDeliverPageUrlMap entries
		/// of the form "key|url", keeping only valid absolute URLs and comparing
		/// case-insensitively. Returns true only for an OPTIONS request when CORS is configured,
		/// after answering 204, so the caller should stop there.
		/// </summary>
		public static bool RespondWithCorsHeadersIfNeeded(IRegistrationSettings regSettings, HttpRequest request, HttpResponse response){
			string deliverPageUrl = regSettings.RemoteDeliverPageUrl;
			string[] deliverPageUrlMap = regSettings.RemoteDeliverPageUrlMap;
			//cors will be enabled via credentialed 'preflight' requests from the client's origin
			ICollection<string> allowedClientOrigins = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			if(!string.IsNullOrEmpty(deliverPageUrl) && AbsoluteUri.IsValid(deliverPageUrl)){
				allowedClientOrigins.Add(GetAbsoluteUrlPrefix(deliverPageUrl));
			}
			foreach (string keyAndDeliverUrl in deliverPageUrlMap) {
				string[] keyAndDeliverUrlValues = keyAndDeliverUrl.Split(new[] {'|'});
				if (keyAndDeliverUrlValues.Length == 2) {
					if (AbsoluteUri.IsValid(keyAndDeliverUrlValues[1])) {
						string deliverUrlOrigin = GetAbsoluteUrlPrefix(keyAndDeliverUrlValues[1]);
						if (!allowedClientOrigins.Contains(deliverUrlOrigin)) {
							allowedClientOrigins.Add(deliverUrlOrigin);
						}
					}
				}
				else {
					Logger.Debug("Not considering remote deliver map entry for CORS because it is not properly formatted: " + keyAndDeliverUrl);
				}
			}
			if (allowedClientOrigins.Count > 0 || !string.IsNullOrEmpty(deliverPageUrl)) {
				string allowedOriginValue = "";
				if (allowedClientOrigins.Count > 0) {
					string clientOrigin = HttpUtil.GetRequestHeader(request, "Origin");
					if (allowedClientOrigins.Contains(clientOrigin)) {
						allowedOriginValue = clientOrigin;
					}
				}
				else {
					allowedOriginValue = GetAbsoluteUrlPrefix(request);
				}
				var headerKeyAndValues = new List<string[]>();
				// A preflight from an unlisted origin still gets 204, but without CORS headers.
				if (!string.IsNullOrEmpty(allowedOriginValue)) {
					headerKeyAndValues.Add(new[] {"Access-Control-Allow-Origin", allowedOriginValue});
					headerKeyAndValues.Add(new[] {"Access-Control-Allow-Methods", "POST"});
					headerKeyAndValues.Add(new[] {"Access-Control-Allow-Headers", "Content-Type"});
					headerKeyAndValues.Add(new[] {"Access-Control-Allow-Credentials", "true"});
					headerKeyAndValues.Add(new[] {"Vary", "Origin"});
					foreach (string[] headerNameAndValue in headerKeyAndValues) {
						response.AddHeader(headerNameAndValue[0], headerNameAndValue[1]);
					}
				}
				
				if(Logger.IsDebugEnabled){
					Logger.DebugFormat("Responding to {0} request for {1} from {2} with CORS headers: {3}",
						request.HttpMethod,
						request.Url,
						HttpUtil.GetRequestHeader(request, "Origin"),
						new NoRedactionToStringWrapper(headerKeyAndValues)
					);
				}

				if (request.HttpMethod == "OPTIONS") {
					RespondWithStatus(response, 204, null);
					return true;
				}
			}
			return false;
		}

		#endregion
	}
}
