using System;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.TinCan;


using DevDefined.OAuth.Framework;
using TorsaNor.ScormContentPlayer.Logic.OAuth;

using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Util
{
    internal class TCAPIPreProcessor : IHttpModule
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TCAPIPreProcessor));

        private const string HttpHeaderForwardedHost = "X-Forwarded-Host";
        private const string HttpHeaderForwardedProtocol = "X-Forwarded-Proto";

        public void Init(HttpApplication app)
        {
            // Subscribe to the BeginRequest event of the HttpApplication
            app.BeginRequest += OnBeginRequest;
        }

        public void Dispose() { }

        // Intercepts requests depending on the type and processes the request before the request moves to onto the server
        public void OnBeginRequest(object sender, System.EventArgs e)
        {
            try
            {
                HttpApplication application = sender as HttpApplication;
                HttpRequest request = application.Context.Request;

                InitializeLogging(request);

                string url = request.RawUrl;
                // The xAPI prefix is matched anywhere in the raw URL, not just at its start.
                string xapiPrefix = TCAPIProcessorBase.GetXAPIUrlPrefix();

                bool urlContainsXapiPrefix = url.Contains(xapiPrefix);
                bool urlContainsBltiRequest = url.Contains("/BltiRequest.aspx");

                // Both xAPI and BLTI requests need the OAuth context to be built before the page
                // handler runs.
                bool shouldInitializeOAuthContext = urlContainsXapiPrefix || urlContainsBltiRequest;
                if (shouldInitializeOAuthContext)
                {
                    InitializeOAuthContext(application.Context, request);
                }

                // Re-route all TCAPI requests to a common handler
                if( urlContainsXapiPrefix)
                {
                    // The original URL is stored because the rewrite below drops everything after
                    // the prefix.
                    application.Context.Items["RequestUrl"] = url;
                    // The store answers 401 with its own challenge; a host's forms sign-in must not turn it into a redirect.
                    application.Context.Response.SuppressFormsAuthenticationRedirect = true;

                    Logger.Debug("TCAPIPreProcessor: re-routing request for " + url);
                    // For example, "/app/xapi/statements?x=1" with prefix "/xapi/" becomes
                    // "/app/xapi/Processor".
                    application.Context.RewritePath(RewritePath(url, xapiPrefix, xapiPrefix + "Processor"));
                }
            }
            catch (System.Exception failure)
            {
                // Errors are logged and swallowed so that a failure here never stops the request
                // from going on.
                Logger.Error("Error when processing TCAPI request.", failure);
            }
        }

        private string RewritePath(string url, string beginReplace, string endReplace)
        {
            // The first occurrence of the prefix is used, and everything after it, including the
            // query string, is discarded.
            int i = url.IndexOf(beginReplace, System.StringComparison.InvariantCulture);
            string beginning = url.Substring(0, i);
            return beginning + endReplace;
        }

        private  void InitializeLogging(HttpRequest request)
        {
            try
            {
                LoggingFacade.ClearContext();
                Logic.ScormEngineManager.Implementation.LogRequest(Logger, request);
            }
            catch (System.Exception failure)
            {
                Logger.Error(string.Format("\"{0}\" encountered when logging request.", failure.Message), failure);
            }

            // The context is cleared again so that request-specific logging values do not carry
            // over into later log lines.
            LoggingFacade.ClearContext();
        }

        /// <summary>
        /// Check whether the request was forwarded by a proxy, if so adjust the request to match the original
        /// as otherwise the OAuth request won't be valid
        /// </summary>
        /// <param name="request"></param>
        /// <param name="apparentUri"></param>
        /// <returns>the adjusted Uri</returns>
        private Uri AdjustUriForForwarding(HttpRequest request, Uri apparentUri)
        {
            UriBuilder builder = new UriBuilder(apparentUri);

            if (request.Headers[HttpHeaderForwardedHost] != null)
            {
                // Only the first host is used when several proxies have appended theirs, e.g.
                // "a.com:8443, b.com" gives host a.com and port 8443.
                var hostAndPort = request.Headers[HttpHeaderForwardedHost].Split(new [] { ',' })[0];
                var splitHost = hostAndPort.Split(new[] { ':' });
                builder.Host = splitHost[0];

                if (splitHost.Length == 2)
                {
                    // A port that is not numeric throws here, which is caught and logged further
                    // up.
                    builder.Port = int.Parse(splitHost[1]);
                }
            }
            if (request.Headers[HttpHeaderForwardedProtocol] != null)
            {
                builder.Scheme = request.Headers[HttpHeaderForwardedProtocol].Split(new[] { ',' })[0];
            }

            return builder.Uri;
        }


        // Initializes the OAuth Context for the current HttpContext
        // This makes the oauthContext object easily accessible by the tools
        private void InitializeOAuthContext(HttpContext context, HttpRequest request)
        {
            // The signature was computed by the client against the public address, so the URI has
            // to be rebuilt before validation or it will not match.
            OAuthContextBuilder builder = new OAuthContextBuilder(uri => AdjustUriForForwarding(request, uri));
            IOAuthContext oauthContext = builder.FromHttpRequest(request);

            context.Items["OAuthContext"] = oauthContext;
        }
    }
}
