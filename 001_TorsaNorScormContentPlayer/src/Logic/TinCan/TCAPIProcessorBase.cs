/*
 * Serves xAPI (Tin Can) requests: concrete subclasses do the routing in doProcessRequest, while
 * this base supplies error reporting, content delivery, parameter access, CORS headers and request
 * timing. ProcessRequest wraps the subclass call and turns any exception into a status code and
 * message, which it hands to the integration's error handler. Content requests go through
 * ProcessContentRequest. That path validates a content token, works out how the file may be
 * reached, and then redirects or proxies the request. Parameter reads go through GetParamValue,
 * which crosses each name off the set that NoteAllParameters filled, so CheckNoExtraParameters can
 * report whatever was never read. When ieMode is set, parameters, headers and body come from
 * ieModeVars instead of the live request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Metrics;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public abstract class TCAPIProcessorBase : ITCAPIParameters
    {
        /// <summary>
        /// One logger is shared by every subclass and instance.
        /// </summary>
        static readonly ILogger Logger =
            LoggingFacade.GetLogger (typeof (TCAPIProcessorBase));
        /// <summary>
        /// Caches the normalized prefix that GetXAPIUrlPrefix builds. While it is empty, the prefix
        /// is rebuilt from system settings on the next call.
        /// </summary>
        static string xAPIUrlPrefix = "";
        /// <summary>
        /// A .NET DateTime format string for RFC 2822 style dates, with the weekday, day, month
        /// name, year, 24-hour time and a literal GMT.
        /// </summary>
        protected static string RFC2822_DATE_FORMAT = "ddd',' " +
                                        "dd MMM yyyy HH':'mm':'ss GMT";
        /// <summary>
        /// Returned by the content handlers to show that the response has already been written as a
        /// redirect or a proxied stream.
        /// </summary>
        protected static string TCAPI_DIRECTIVE_SKIP_NORMAL_RESPONSE =
            "TCAPI_DIRECTIVE_SKIP_NORMAL_RESPONSE";
        protected static string TCAPI_VERSION_HEADER_NAME =
            "X-Experience-API-Version";
        protected static string TCAPI_CONSISTENT_THROUGH_HEADER_NAME =
            "X-Experience-API-Consistent-Through";
        /// <summary>
        /// Suffix for appending to a content type.
        /// </summary>
        protected const string CHARSET_UTF8 = "; charset=utf-8";

        /// <summary>
        /// Path segments, relative to the xAPI prefix, that name each endpoint.
        /// RequestedContentFile relies on METHOD_CONTENT being the first segment of
        /// normalizedRequestUrl.
        /// </summary>
        protected static string METHOD_ABOUT = "about";
        public static string METHOD_CONTENT = "content";
        protected static string METHOD_STATEMENTS = "statements";
        protected static string METHOD_ACTIVITIES = "activities";
        protected static string METHOD_ACTIVITIES_STATE = "activities/state";
        protected static string METHOD_ACTIVITIES_PROFILE = "activities/profile";
        protected static string METHOD_EXTENDED = "extended";

        protected HttpRequest request;
        protected HttpResponse response;
        protected string normalizedRequestUrl;
        protected string method;
        protected string authorization;
        protected ExternalConfiguration config;

        protected string statementsText;
        protected bool prettyPrintJson;

        /// <summary>
        /// When true, parameters, header overrides and the body are all read from ieModeVars rather
        /// than from the HTTP request.
        /// </summary>
        protected bool ieMode;
        protected IDictionary ieModeVars;
        protected IDictionary<string, string> acceptedParams;
        /// <summary>
        /// Names of request parameters not yet read through GetParamValue. NoteAllParameters
        /// refills it, and CheckNoExtraParameters reports whatever is left.
        /// </summary>
        private ICollection<string> unusedParameters = new HashSet<string> ();

        protected string endPointExtraInformation = "";

        /// <summary>
        /// OAuth signing parameters, which NoteAllParameters leaves out so they never count as
        /// unexpected.
        /// </summary>
        private static readonly ICollection<string> OAuthParameters = new HashSet<string> ();

        static TCAPIProcessorBase ()
        {
            OAuthParameters.Add ("oauth_verifier");
            OAuthParameters.Add ("oauth_signature");
            OAuthParameters.Add ("oauth_nonce");
            OAuthParameters.Add ("oauth_token");
            OAuthParameters.Add ("oauth_consumer_key");
            OAuthParameters.Add ("oauth_signature_method");
            OAuthParameters.Add ("oauth_timestamp");
        }

        protected abstract JsonConverter Converter { get; }

        protected abstract TCAPIContext LatestVersionContext { get; }

        /// <summary>
        /// Any exception from doProcessRequest ends up in the integration's error handler instead
        /// of propagating.
        /// </summary>
        public void ProcessRequest (string requestUrl, HttpRequest request,
                                    HttpResponse response)
        {
            try
            {
                doProcessRequest (requestUrl, request, response);
            }
            catch (Exception e)
            {
                // The status comes from the exception type. A 500 is logged as an error, a 404
                // gets no log at this step, and any other status is logged at info level.
                int responseStatusCode = HttpUtilities.GetExceptionHTTPCode (e);
                string responseMessage = e.Message;

                if (e is InvalidArgumentException)
                {
                    // For invalid-argument exceptions, the innermost cause's message is reported,
                    // since it names the actual bad value.
                    responseMessage = TinCanUtils.GetRootInvalidArgumentCause (e).Message;
                }

                if (responseStatusCode == 500)
                {
                    Logger.Error ("Exception occurred processing TCAPI request", e);
                }
                else if (responseStatusCode != 404)
                {
                    Logger.Info ("Benign exception during TCAPI request", e);
                }

                if (string.IsNullOrEmpty (responseMessage))
                {
                    // An exception with no message still gives the client something, for example
                    // "ArgumentNullException".
                    responseMessage = e.GetType ().Name;
                }

                Logger.InfoFormat ("Tin Can request resulted in a '{0}' response, "
                                  + "with the message: {1}", responseStatusCode,
                                  LogRedactor.Redact (responseMessage, "agent"));

                TinCanErrorResponseInfo responseInfo =
                    new TinCanErrorResponseInfo (request, response, requestUrl,
                        responseStatusCode, responseMessage);

                try
                {
                    // Fetching the context can itself fail, for example when the error came from
                    // bad configuration. That failure is only logged, so the error response still
                    // goes out without a context.
                    responseInfo.Context = LatestVersionContext;
                }
                catch (Exception ex)
                {
                    Logger.Debug ("Encountered error while fetching context for xAPI error response, "
                                  + "ignoring...", ex);
                }

                responseInfo.Exception = e;
                // method and statementsText are whatever the subclass had set before the failure,
                // and may be null.
                responseInfo.HttpMethod = method;

                responseInfo.StatementsText = statementsText;
                Integration.Implementation.TinCanHandleErrorResponse (responseInfo);
            }
        }

        protected abstract void doProcessRequest (string requestUrl, HttpRequest request,
                                                  HttpResponse response);

        protected string ProcessContentRequest (TCAPIContext ctx)
        {
            string content_token = GetParamValue ("content_token");
            // A missing token becomes an empty string. That is looked up like any other id, and
            // when no token is found the request is rejected below.
            content_token = content_token == null ? "" : content_token;

            string absoluteUrlPrefix =
                HttpUtilities.GetAbsoluteUrlPrefix (request);
            string requestedFile = RequestedContentFile ();
            Logger.DebugFormat ("requested file: {0}", requestedFile);
            if (string.IsNullOrEmpty (requestedFile))
            {
                // A bare content/ request means the whole package archive.
                requestedFile = "archive.zip";
            }

            ContentAuthInfo contentInfo =
                GetContentAuthInfo (content_token, absoluteUrlPrefix,
                requestedFile, ctx);

            if (!contentInfo.IsValid)
            {
                // The invalid-argument type lets ProcessRequest report this message as the root
                // cause.
                throw new InvalidArgumentException ("Content Token is invalid: "
                                          + content_token);
            }

            if (requestedFile == "archive.zip")
            {
                string pathToPackageContent =
                    ScormEngineManager.Implementation.GetFilePathToPackageContent (
                        contentInfo.WebPathToPackage, ctx.ExternalConfiguration);
                // The archive is prepared from the package's file path before it is served, so the
                // redirect or proxy below has a file to reach.
                Integration.Implementation.TinCanContentAuthPrepZip (pathToPackageContent,
                    "archive.zip");
            }

            // Checked only after content_token has been read, so that parameter is no longer
            // counted as unused.
            CheckNoExtraParameters ();

            return TinCanHandleContentRequest (request, response, contentInfo,
                requestedFile, ctx);
        }

        /// <summary>
        /// Builds the routing information for one content request. A token that cannot be retrieved
        /// leaves IsValid false and every path field unset.
        /// </summary>
        private ContentAuthInfo GetContentAuthInfo (string tokenId, string urlPrefix,
                                            string requestedFile,
                                            TCAPIContext ctx)
        {
            ContentAuthInfo info = new ContentAuthInfo ();
            ContentToken contentToken = Retrieve.Implementation.TinCanGetContentToken (tokenId, ctx.ExternalConfiguration);
            info.IsValid = contentToken != null;
            if (info.IsValid) {
                info.WebPathToPackage = ScormEngineManager.Implementation.GetWebPathToPackageContent (contentToken.ExternalPackageId, contentToken.ExternalConfiguration);

                Package package = ScormEngineManager.Implementation.GetPackage (contentToken.ExternalPackageId, contentToken.ExternalConfiguration);
                info.ContentToken = contentToken.GetSerializable ();
                info.PackageWebPath = package.WebPath;
                info.RequestedFileWebPath = urlPrefix
                + info.PackageWebPath + "/" + requestedFile;
            }
            // Routing is only worked out when it has not been determined yet.
            if (info.IsValid && !info.IsRoutingDetermined ()) {
                TinCanRouteContentRequest (info, ctx);
            }
            return info;
        }

        public static string GetContentEndpoint (TCAPIContext ctx, string absoluteUrlPrefix)
        {
            string endpt = Integration.Implementation.TinCanGetEndpointURL (ctx, absoluteUrlPrefix);
            return (endpt.EndsWith ("/") ? endpt : endpt + "/")
                + METHOD_CONTENT + "/";
        }

        /// <summary>
        /// Fills in RedirectUrl or BasicAuth according to the context's protection mode. Any other
        /// mode leaves both unset, so TinCanHandleContentRequest decides later from the mode alone.
        /// </summary>
        private static void TinCanRouteContentRequest (ContentAuthInfo contentInfo, TCAPIContext ctx)
        {
            ContentToken token = new ContentToken (contentInfo.ContentToken,
                                                     ctx.ExternalConfiguration);
            switch (ctx.ContentProtectionMode)
            {
                case "TinCanContentProtectedUseAuthTokenRedirect":
                    contentInfo.RedirectUrl = Integration.Implementation.TinCanHandleContentRequestGetTokenizedUrl (contentInfo.RequestedFileWebPath, token);
                    if (string.IsNullOrEmpty (contentInfo.RedirectUrl))
                    {
                        Logger.Error ("TinCanRouteContentRequest: "
                                        + "Customer Integration return Null or Empty string "
                                        + "for modifiedUrlString");
                        // Leaves RedirectUrl empty, so no redirect to an empty URL is ever made.
                        return;
                    }
                    break;

                case "TinCanContentProtectedUseBasicAuthForward":
                    contentInfo.BasicAuth = Integration.Implementation.TinCanHandleContentRequestGetEngineAuthCreds (contentInfo.RequestedFileWebPath, token);
                    // Credentials must have the form user:password, so a value with no colon is
                    // treated the same as no value.
                    if (string.IsNullOrEmpty (contentInfo.BasicAuth)
                        || contentInfo.BasicAuth.IndexOf (":") == -1)
                    {
                        Logger.Error ("TinCanRouteContentRequest: "
                                      + "Customer Integration return Null or Empty string "
                                      + "for authString, "
                                      + "auth string should be in the form '<user>:<password>' ");
                        // Cleared rather than left malformed, so the handler never forwards bad
                        // credentials.
                        contentInfo.BasicAuth = "";
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks the delivery in order: a determined redirect first, then forwarded basic-auth
        /// credentials, then a custom proxy whose request the integration authorizes, and finally a
        /// plain redirect to the package file.
        /// </summary>
        private static string TinCanHandleContentRequest (HttpRequest request,
                                                HttpResponse response,
                                                ContentAuthInfo contentInfo,
                                                string requestedFile,
                                                TCAPIContext ctx)
        {
            ContentToken token = new ContentToken (contentInfo.ContentToken,
                                                     ctx.ExternalConfiguration);
            if (contentInfo.IsRoutingDetermined ())
            {
                if (!string.IsNullOrEmpty (contentInfo.RedirectUrl)) {
                    Logger.Debug ("ProcessContentRequest: "
                                   + "redirecting content request to "
                                   + contentInfo.RedirectUrl);
                    // The false argument is passed through to the redirect helper.
                    HttpUtil.ResponseRedirect (response, contentInfo.RedirectUrl, false);
                }
                else if (!string.IsNullOrEmpty (contentInfo.BasicAuth)) {
                  Logger.DebugFormat ("ProcessContentRequest: using Engine Auth Creds to return: {0}", contentInfo.RequestedFileWebPath);

                  // Marks the proxied file as a download named after the requested file.
                  HttpUtil.AddResponseHeader (response, "content-disposition",
                                        "attachment;" + "filename=" + requestedFile);
                    HttpWebRequest proxyRequest = HttpUtil.GetProxyRequest (request, response, contentInfo.RequestedFileWebPath, contentInfo.BasicAuth);
                    HttpUtil.HttpRequestProxy (proxyRequest, request, response);
                }
                else
                {
                    // Routing counted as determined but with neither a redirect nor credentials
                    // set; this throws instead of serving the content unprotected.
                    throw new NotImplementedException ("Unexpected content request routing. "
                                                  + "TinCanHandleContentRequest must be updated to handle the new routing.");
                }
            }
            else if (ctx.ContentProtectionMode == "TinCanContentProtectedUseCustomProxyAuth") {
              Logger.Debug ("Using custom content proxy");
              // The proxy request is built without credentials. The integration then returns the
              // request to send, with whatever authorization it adds.
              HttpWebRequest proxyRequest = HttpUtil.GetProxyRequest (request, response, contentInfo.RequestedFileWebPath, null);
                proxyRequest = Integration.Implementation.TinCanHandleContentRequestGetAuthedRequest (proxyRequest, token);
                HttpUtil.HttpRequestProxy (proxyRequest, request, response);
            } else
            {
                Logger.Debug ("Not using a content auth option. "
                                   + "Attempting to redirect "
                                   + "directly");
                HttpUtil.ResponseRedirect (response,
                    contentInfo.RequestedFileWebPath, false);
            }

            return TCAPI_DIRECTIVE_SKIP_NORMAL_RESPONSE;
        }

        /// <summary>
        /// Must run before any GetParamValue call. Otherwise names already read would be added back
        /// and reported as unexpected.
        /// </summary>
        protected void NoteAllParameters (HttpRequest request)
        {
            unusedParameters = new HashSet<string> ();
            foreach (string key in HttpUtilities.GetRequestVars (request).Keys)
            {
                if (!OAuthParameters.Contains (key))
                {
                    unusedParameters.Add (key);
                }
            }
        }

        protected void CheckNoExtraParameters ()
        {
            // With nothing left unread, no validation object is built.
            if (unusedParameters.Count > 0)
            {
                bool noUnexpectedParametersSet = false;
                if (config != null)
                {
                    // With no configuration the setting counts as off, and the result depends on
                    // how XapiOptionalValidation treats that.
                    noUnexpectedParametersSet =
                        config.Settings.XapiValidations
                            .IsSet (XapiValidation.NoUnexpectedParameters);
                }
                XapiOptionalValidation validation =
                    new XapiOptionalValidation (noUnexpectedParametersSet,
                        XapiValidation.NoUnexpectedParameters,
                        new ArgumentException ("Unexpected parameters: " +
                            new NoRedactionToStringWrapper (unusedParameters)));

                validation.Check (false);
            }
        }

        protected void AddConfiguredCORSHeadersToResponse (ExternalConfiguration extCfg)
        {
            // A missing Origin header becomes an empty string. That string is still tested against
            // each whitelist pattern, so a pattern that matches the empty string accepts it.
            string requestOrigin = HttpUtil.GetRequestHeader (request, "Origin");
            string[] origins = extCfg.Settings.CORSOriginDomainWhitelist;
            requestOrigin = requestOrigin == null ? "" : requestOrigin;
            // Credentials go only with an origin the whitelist accepts, never with any origin.
            bool allowCreds = extCfg.Settings.CORSAllowCredentials && origins != null && origins.Length > 0;

            if (allowCreds) {
                response.AddHeader ("Access-Control-Allow-Credentials",
                    "true");
            }

            if (origins != null && origins.Length > 0) {
                // Iterate over origin regexes
                Regex isOriginRegex;
                foreach (string origin in origins) {
                    isOriginRegex = new Regex (origin,
                        RegexOptions.IgnoreCase);
                    if (isOriginRegex.IsMatch (requestOrigin)) {
                        // The request's own origin is echoed back, because only a specific origin,
                        // not "*", may be used alongside credentials.
                        response.AddHeader ("Access-Control-Allow-Origin",
                            requestOrigin);

                        return;
                    }
                }

                // With a whitelist but no match, no Allow-Origin header is sent at all.
                return;
            } else if (allowCreds && !string.IsNullOrEmpty (requestOrigin)) {
                response.AddHeader ("Access-Control-Allow-Origin",
                    requestOrigin);

                return;
            }

            // With no whitelist, any origin may read the response.
            response.AddHeader ("Access-Control-Allow-Origin", "*");
        }

        /// <summary>
        /// Starts a timer in the "xapi_requests" metric, tagged with the endpoint name; the caller
        /// ends the returned context to record the duration.
        /// </summary>
        protected TimerContext StartxAPIRequestTimer (string methodName)
        {
            return MetricsHelper.StartTimer ("xapi_requests", "method", methodName);
        }

        /// <summary>
        /// Example: a configured "xapi" or "/xapi" becomes "/xapi/".
        /// </summary>
        public static string GetXAPIUrlPrefix ()
        {
            if (string.IsNullOrEmpty (xAPIUrlPrefix)) {
                string origin =
                    ConfigurationManager.GetSystemSettings ().xAPIUrlPrefix;

                if (!origin.StartsWith ("/"))
                {
                    origin = "/" + origin;
                }

                if (!origin.EndsWith ("/"))
                {
                    origin = origin + "/";
                }

                xAPIUrlPrefix = origin;
            }

            return xAPIUrlPrefix;
        }

        /// <summary>
        /// Reading a parameter marks it as used, even when the request does not contain it. A
        /// missing parameter gives null in either mode.
        /// </summary>
        public string GetParamValue (string paramName)
        {
            if (unusedParameters.Contains (paramName))
            {
                unusedParameters.Remove (paramName);
            }

            if (!ieMode)
            {
                return HttpUtil.GetParamValue (request, paramName);
            }

            // In ieMode the value comes from the dictionary and is cast to a string.
            return (string) ieModeVars [paramName];
        }

        /// <summary>
        /// Returns a new set each time, so callers can change it without affecting the request.
        /// </summary>
        public ICollection<string> GetParamKeys ()
        {
            ICollection<string> keys = new HashSet<string> ();
            if (ieMode)
            {
                foreach (string key in ieModeVars.Keys) {
                    keys.Add (key);
                }
            }
            else
            {
                foreach (string key in HttpUtilities.GetRequestVars (request).Keys) {
                    keys.Add (key);
                }
            }

            return keys;
        }

        /// <summary>
        /// A null expected collection keeps every key. Each value is read through GetParamValue, so
        /// every kept key also counts as used.
        /// </summary>
        protected static IDictionary GetExpectedParameters (
            ICollection<string> expected, ITCAPIParameters parameters)
        {
            IDictionary ret = new Dictionary<string, string> ();

            foreach (string key in parameters.GetParamKeys ())
            {
                if (expected == null || expected.Contains (key))
                {
                    // Keys come from a set, so Add never meets a duplicate key here.
                    ret.Add (key, parameters.GetParamValue (key));
                }
            }

            return ret;
        }

        protected string GetRequestHeader (string headerName)
        {
            // In ieMode, a non-empty parameter with the header's name overrides the real header.
            // Otherwise the real header is returned, and in normal mode no parameter is read.
            if (!ieMode || string.IsNullOrEmpty (GetParamValue (headerName)))
            {
                return HttpUtil.GetRequestHeader (request, headerName);
            }

            return GetParamValue (headerName);
        }

        protected long GetConfiguredMaxRequestSizeInBytes ()
        {
            return ConfigurationManager.GetSystemSettings ().
                XapiMaxRequestSizeInBytes;
        }

        /// <summary>
        /// In normal mode the body is read with the configured size limit applied. In ieMode the
        /// body is the "content" parameter, which also marks that parameter as used.
        /// </summary>
        protected string GetRequestBody ()
        {
            if (!ieMode)
            {
                return HttpUtil.GetRequestBody (request,
                    GetConfiguredMaxRequestSizeInBytes ());
            }

            return GetParamValue ("content");
        }

        protected InputStream GetRequestInputStream ()
        {
            if (!ieMode)
            {
                return HttpUtil.GetRequestBodyAsInputStream (request);
            }

            // In ieMode the "content" parameter is wrapped as a stream, so callers get a stream in
            // both modes.
            return StreamUtil.GetStringAsStream (GetRequestBody ());
        }

        protected byte[] GetRequestBodyAsBytes ()
        {
            if (!ieMode)
            {
                return HttpUtil.GetRequestBodyAsBytes (request,
                    GetConfiguredMaxRequestSizeInBytes ());
            }

            // In ieMode the body string goes through HttpUtil.StringToBytes.
            return HttpUtil.StringToBytes (GetRequestBody ());
        }

        /// <summary>
        /// Takes the path after "content/" and drops any query string. Example:
        /// "content/pkg/index.html?x=1" gives "pkg/index.html". A bare "content/" gives an empty
        /// string, which ProcessContentRequest turns into the archive.
        /// </summary>
        protected string RequestedContentFile ()
        {
            string requestedFile = null;

            // Skips METHOD_CONTENT and the slash after it, so normalizedRequestUrl must begin with
            // that segment.
            string restOfUrl =
                normalizedRequestUrl.Substring (METHOD_CONTENT.Length + 1);
            if (restOfUrl != null) {
                requestedFile = restOfUrl.Substring (0,
                    restOfUrl.IndexOf ("?") >= 0 ? restOfUrl.IndexOf ("?") : restOfUrl.Length);
            }

            return requestedFile;
        }
    }
}
