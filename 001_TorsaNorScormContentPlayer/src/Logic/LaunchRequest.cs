/*
 * Serves the course launch page. Process times the whole request and hands it to DoProcess.
 * DoProcess checks access, then builds one LaunchRequest per request: its constructor parses the
 * launch parameters, resolves package and registration ids and loads settings, BuildLaunchResponse
 * decides what the browser gets, and renderLaunchPage wraps the result in HTML with generated
 * JavaScript. Each step first calls SetCurrentPhase, which stops the running phase timer held in
 * phaseContext and starts the next one, so every phase is timed on its own.
 * ProcessConcurrentLaunch renders the warning page that a concurrent-launch redirect points to,
 * and the cookie helpers set content authentication cookies for direct content launches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Text.RegularExpressions;
using Metrics;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Metrics;

namespace TorsaNor.ScormContentPlayer.Logic {
    /// <summary>
    /// One instance handles one launch request. It can only be built through DoProcess, and its
    /// constructor must finish before BuildLaunchResponse and renderLaunchPage run, because both
    /// read the ids, PackageProperties and Settings that the constructor fills.
    /// </summary>
    public sealed class LaunchRequest : SignableRequest {
        /// <summary>
        /// Base name of the warning page. At redirect time the platform's page extension and a
        /// query string are appended to it, and IsLocationConcurrentLaunch recognises the page by
        /// the "concurrentlaunch." prefix of the last path segment.
        /// </summary>
        private const string ConcurrentLaunchPage = "concurrentlaunch";
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LaunchRequest));
        /// <summary>
        /// Shared by all requests. It times each call to Process as a whole, apart from the
        /// per-phase timers started through MetricsHelper.
        /// </summary>
        private static Metrics.Timer LaunchRequestTimer = MetricsUtil.BuildTimer("course_runtime_operations", "operation", "launch_page");

        /// <summary>
        /// Timer for the phase now running. SetCurrentPhase disposes it and replaces it, and
        /// DoProcess disposes whichever one is current when processing ends, so each phase has
        /// exactly one open timer.
        /// </summary>
        private TimerContext phaseContext;

        private ExternalRegistrationId ExternalRegistration { get; set; }
        private ExternalConfiguration ExternalConfig { get; set; }
        private ExternalPackageId ExternalPackage { get; set; }

        /// <summary>
        /// Decides most of the branching. It is fixed once the constructor has created
        /// ExternalRegistration, because later code only changes ids inside that object and never
        /// replaces it.
        /// </summary>
        private bool HasRegistration { get { return ExternalRegistration != null; } }
        private bool HasPackage { get { return ExternalPackage != null; } }

        private bool IsDispatchRegistration { get; set; }
        private IRegistrationSettings Settings { get; set; }
        private bool IsRegForCredit { get; set; }
        private bool IsForceReview { get; set; }
        private bool IsTracking { get; set; }
        private PackageProperties PackageProperties { get; set; }
        private Package ScormPackage { get; set; }
        /// <summary>
        /// UNKNOWN whenever no package was loaded, as in manifestDirPath launches. In that case the
        /// IsTinCan, IsCmi5, IsLti13 and IsScorm checks below all take their false branches.
        /// </summary>
        private LearningStandard LearningStandard => (ScormPackage != null) ? ScormPackage.LearningStandard : new LearningStandard(LearningStandardValue.UNKNOWN);
        private string WebPath { get; set; }
        private string ManifestDirPath { get; set; }
        private string CultureCode { get; set; }
        private string StartSco { get; set; }

        /// <summary>
        /// Cache filled lazily by GetRegistrationInfo, so the registration lookup runs at most once
        /// per request after it first succeeds.
        /// </summary>
        private Registration regInfo;

        /// <summary>
        /// Returns what DoProcess builds. On any exception it instead writes an error page with a
        /// status code taken from the exception, and returns an empty LaunchResponse. The using
        /// block stops the overall timer on both paths.
        /// </summary>
        public static LaunchResponse Process(HttpRequest request, HttpResponse response) {
            try {
                using (var launchContext = LaunchRequestTimer.NewContext()) {
                    // The "init" phase starts with no known standard, so its timer is tagged with
                    // the label for UNKNOWN.
                    return DoProcess(request, response, GetNextPhaseContext("init", null));
                }
            } catch (Exception e) {
                // Catch exception here first so we can include Error Reference UUID in message

                var httpCode = HttpUtilities.GetExceptionHTTPCode(e);
                // The same random reference is appended to the user-facing message and to the log
                // entry, so a reported message can be matched to its log line.
                var errorReference = $" Error reference: {Guid.NewGuid()}";
                var httpResponseMessage = "We were unable to launch your course. Please try again, or contact your system administrator to resolve the issue.";

                // The expiry text is chosen only for argument or forbidden exceptions whose
                // message starts with "Token has expired". Every other failure gets the generic
                // text, and the exception message itself is never sent to the client.
                if (e is ArgumentException || e is ForbiddenException) {
                    if (e.Message.StartsWith("Token has expired")) {
                        httpResponseMessage = "Your launch token has expired. Please try launching the course again.";
                    }
                }

                HttpUtilities.RespondWithStatus(response, httpCode, httpResponseMessage + errorReference, "text/html; charset=UTF-8");

                // Server errors (5xx) are logged as errors with the exception. Lower codes are
                // logged at info level with the message only, and the stack trace goes to debug.
                if (httpCode >= 500) {
                    Logger.Error("Exception in LaunchRequest. " + errorReference, e);
                } else {
                    Logger.Info("LaunchRequest resulted in a " + httpCode + " response with a message of " + e.Message + "." + errorReference);
                    Logger.Debug("LaunchRequest stack trace --" + errorReference, e);
                }
            }

            return new LaunchResponse();
        }

        /// <summary>
        /// Disposes the prior timer before starting the new one, so consecutive phases never
        /// overlap in the metrics. Example: SetCurrentPhase("render") on a SCORM 2004 package stops
        /// the previous phase and starts a "launch" timer tagged learning_standard=scorm_2004,
        /// phase=render.
        /// </summary>
        private static TimerContext GetNextPhaseContext(string phase, LearningStandard? learningStandard, TimerContext? priorPhaseContext = null) {
            if (priorPhaseContext != null)
                priorPhaseContext.Value.Dispose();

            IDictionary<string, String> tags = new Dictionary<string, string>();
            tags.Add("learning_standard", GetLearningStandardMetricLabel(learningStandard));
            tags.Add("phase", phase);

            return MetricsHelper.StartTimer("launch", tags);
        }

        private static string GetLearningStandardMetricLabel(LearningStandard? nullableStandard) {
            // A null standard is treated as UNKNOWN, so phases that start before the package is
            // known still get a label.
            var standard = nullableStandard.HasValue ? nullableStandard.Value : new LearningStandard(LearningStandardValue.UNKNOWN);
            // SCORM 2004 is checked before the general SCORM test. If IsScorm also holds for 2004
            // packages, swapping the two branches would label them scorm_12.
            if (standard.IsScorm2004()) {
                return "scorm_2004";
            } else if (standard.IsScorm()) {
                return "scorm_12";
            } else {
                return standard.ToStringForApi().ToLowerInvariant();
            }
        }

        /// <summary>
        /// Builds the warning page HTML that BuildLaunchResponse redirects to. It reads
        /// registration, configuration and launchUrl, either as plain query parameters or from a
        /// jwt token, and renders a Cancel link and a Continue link. The Continue link points back
        /// at the launch URL with concurrentLaunchWarningAccepted=true added.
        /// </summary>
        public static string ProcessConcurrentLaunch(HttpRequest request, HttpResponse response) {
            Integration.Implementation.SetCulture(request);

            ParameterHelper h = new HttpParameterHelper(request); // assume this request is unprotected; it must be being redirected from the launch request

            // Override with token params if available
            var jwt = h.GetParamValue((HttpParameters)Enum.Parse(typeof(HttpParameters), "jwt", true));
            if (jwt != null) {
                h = ParameterHelperFactory.Create(request, false, true);
            }

            ExternalConfiguration externalConfig = Integration.Implementation.GetExternalConfigurationObject();
            externalConfig.ParseFromString(h.GetParamValue(HttpParameters.CONFIGURATION));

            // When ApiTokenSecret is configured, BuildLaunchResponse always sends a jwt. A request
            // without one did not come from that redirect, so it is rejected with a forbidden
            // error, which Process turns into an HTTP status.
            if (UseSignedConcurrentLaunchUrl(externalConfig) && jwt == null) {
                throw new ForbiddenException("Concurrent launch url did not include a valid token.");
            }

            ExternalRegistrationId externalReg = Integration.Implementation.GetExternalRegistrationIdObject();
            externalReg.ParseFromString(h.GetParamValue(HttpParameters.REGISTRATION));

            string launchUrl = h.GetParamValue(HttpParameters.LAUNCH_URL);

            launchUrl += launchUrl.Contains("?") ? "&" : "?";
            launchUrl += "concurrentLaunchWarningAccepted=true";

            Uri parsedLaunchUrl;
            // The launch URL must be absolute and use http or https. Anything else, including
            // relative URLs, raises an invalid-parameter exception.
            if (!Uri.TryCreate(launchUrl, UriKind.Absolute, out parsedLaunchUrl) ||
                (parsedLaunchUrl.Scheme != Uri.UriSchemeHttp && parsedLaunchUrl.Scheme != Uri.UriSchemeHttps)) {
                throw new InvalidQueryStringParameterException(request.Url.ToString(), "launchUrl", "launchUrl must use the HTTP protocol");
            }

            if (!string.Equals(parsedLaunchUrl.Authority, HttpUtil.GetOriginalUrl(request).Authority, StringComparison.OrdinalIgnoreCase)) {
                throw new InvalidQueryStringParameterException(request.Url.ToString(), "launchUrl", "launchUrl must refer to the server hosting the concurrent launch page");
            }

            // Encoded for placement inside the href attribute of the Continue link.
            var encodedLaunchUrl = HttpUtility.HtmlAttributeEncode(launchUrl);

            // Only an empty string from the integration selects the default launch stylesheet.
            // renderLaunchPage uses the same rule.
            string playerUrl = Integration.Implementation.GetUrlToStyleSheet(request);
            if (playerUrl == "") {
                playerUrl = Integration.Implementation.GetScormEngineUrl("defaultui/css/launch.css");
            }

            string exitUrl = Delivery.Implementation.GetRedirectOnExitUrl(request, externalReg, externalConfig);
            var cancelLink = Integration.Implementation.GetString("Cancel", externalConfig);
            var warningString = Integration.Implementation.GetString("Warning! You may have this course open in another window.", externalConfig);
            var mayBeOpenString = Integration.Implementation.GetString("Opening this course in multiple windows can cause you to lose your progress.", externalConfig);
            var continueMessage = Integration.Implementation.GetString("Continue Anyway", externalConfig);
            var warningTitle = Integration.Implementation.GetString("SCORM Concurrent Launch Detected", externalConfig);
            // The Cancel link is left out when the exit URL is null, empty or starts with "noop".
            // Otherwise the URL is attribute-encoded.
            var cancelMarkup = IsNoop(exitUrl) ? "" : "<h3><a href=\"" + HttpUtility.HtmlAttributeEncode(exitUrl) + "\">" + cancelLink + "</a></h3>";
            var headerAdditions = "";

            // Cosmetic header additions are fetched only when this setting is on. Dispatch
            // registrations append their own additions. Each branch looks up the registration
            // separately.
            if (externalConfig.Settings.X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage) {
                var scormRegistrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalReg, externalConfig);
                var regInfo = Retrieve.Implementation.GetRegistrationInfo(scormRegistrationId, externalConfig);
                headerAdditions = Integration.Implementation.GetCosmeticInfo(regInfo, externalConfig).HeaderAdditions;
            }

            if (DispatchManager.Implementation.IsDispatchRegistration(externalReg, externalConfig)) {
                var scormRegistrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalReg, externalConfig);
                var regInfo = Retrieve.Implementation.GetRegistrationInfo(scormRegistrationId, externalConfig);
                headerAdditions += DispatchManager.Implementation.GetDispatchHeaderAdditions(regInfo, externalConfig);
            }

            var renderedLaunchResponse =
            @"<!DOCTYPE html>
            " + CommonFunctions.GetHtmlStartTag() + @"
                <head>
                    <meta name=""viewport"" content=""width=device-width, initial-scale=1"">
                    <title>" + warningTitle + @"</title>
                    <link rel=""stylesheet"" href=""" + playerUrl + @""" type=""text/css"" />";

            // Any header additions are emitted in an inline script, and the dispatch server script
            // is then always included with them.
            if (headerAdditions != "") {
                renderedLaunchResponse += "<script>" + headerAdditions + "</script>";
                renderedLaunchResponse += @"<script src=""player/js/dispatch-server-min.js""></script>";
            }

            renderedLaunchResponse += @"
                </head>
                <body>
                    <div id=""MessageAreaWrapper"">
                        <div id=""PleaseClick"">
                            <h2>" + warningString + @"</h2>" + mayBeOpenString + cancelMarkup + @"<h3><a href=""" + encodedLaunchUrl + @""">" + continueMessage + @"</a></h3>
                        </div>
                    </div>
                </body>
            </html>";

            return renderedLaunchResponse;
        }

        /// <summary>
        /// Builds one cookie per name returned by the configured factory. Every cookie's path is
        /// the encoded path of the content URI, so the cookies apply beneath the content location.
        /// The method throws when no factory is configured. The cookies are returned unwritten;
        /// AddAuthCookies writes them to a response.
        /// </summary>
        public static IList<Cookie> GetAuthCookies(Uri contentPath, string userAgent, ExternalConfiguration config) {
            // We assume the caller checked this, but check it here too, since it's public
            if (string.IsNullOrEmpty(config.Settings.ContentAuthCookieFactory)) {
                throw new InvalidOperationException("AddAuthCookies must only be called when 'ContentAuthCookieFactory` is configured.");
            }

            // The factory is created from the configured setting on every call; nothing is cached
            // between calls.
            var authFactory =
                    ConfigurableImplementations.CreateInstanceForConfigSetting<ICookieAuthFactory>(
                        config.Settings.ContentAuthCookieFactory, "ContentAuthCookieFactory");

            Logger.Debug("Getting cookie values for URI: " + contentPath.AbsoluteUri);
            var supportsCookieSameSiteNone = UserAgentAnalyzer.SupportsSameSiteNone(userAgent);

            var cookies = new List<Cookie>();
            var cookieValues = authFactory.BuildContentAuthCookieValues(contentPath);
            foreach (var cookieName in cookieValues.Keys) {
                // The path is encoded here in the same way BuildLaunchResponse encodes the web
                // path before making it absolute.
                var cookie = new Cookie(cookieName, cookieValues[cookieName], HttpUtilities.EncodeCookiePath(contentPath.AbsolutePath));
                // Browsers that support SameSite=None get Secure plus SameSite=None, so the
                // cookies can go with cross-site content requests. Other user agents keep the
                // cookie's default attributes.
                if (supportsCookieSameSiteNone) {
                    // Can only be set by HTTPS requests, but as long as https requests work, all of launch will work over https
                    cookie.Secure = true;
                    cookie.SameSite = Cookie.SameSiteValue.None;
                }

                cookies.Add(cookie);
            }

            return cookies;
        }

        /// <summary>
        /// Writes the cookies from GetAuthCookies to the response. The scheme is taken from the URL
        /// the client originally used, not from the request as the server received it, so a proxy
        /// that terminates HTTPS in front of the server still counts as https.
        /// </summary>
        public static void AddAuthCookies(HttpRequest request, HttpResponse response, Uri contentPath, ExternalConfiguration config) {
            var cookies = GetAuthCookies(contentPath, request.UserAgent, config);
            var isRequestFromClientHttp = HttpUtil.GetOriginalUrl(request).Scheme == "http";

            Logger.Debug($"Creating cookies for URI: {contentPath.AbsoluteUri}");
            foreach (var cookie in cookies) {
                // If the engine launch was done over http, don't set this; browsers will ignore those cookies, which will break authenticated content
                // For the most part we just assume https works, but this is an exceptional case
                if (isRequestFromClientHttp) {
                    // Secure is always cleared on http. SameSite is lowered only when it is None,
                    // because browsers need Secure for SameSite=None.
                    cookie.Secure = false;
                    if (cookie.SameSite == Cookie.SameSiteValue.None) {
                        cookie.SameSite = Cookie.SameSiteValue.Unspecified;
                    }
                    Logger.Debug("Removed Secure and SameSite=None from cookie because launched over HTTP connection");
                }

                Logger.DebugFormat("adding content auth cookie {0} with Secure={1} and SameSite={2}", cookie.Name, cookie.Secure, cookie.SameSite.ToString());
                HttpUtilities.AddCookie(response, cookie);
            }
        }

        /// <summary>
        /// Hands the phase timer over to the processor. Until the handoff, the outer finally
        /// disposes the init timer, for example when access is denied or IsAllowed throws. After
        /// initContext is nulled, the inner finally disposes processor.phaseContext instead; by
        /// then SetCurrentPhase has usually replaced the original timer with a later phase.
        /// </summary>
        private static LaunchResponse DoProcess(HttpRequest request, HttpResponse response, TimerContext phaseContext) {
            TimerContext? initContext = phaseContext;
            try {
                Logger.Info("Processing new launch request.");

                // The access check uses the launch-page method. A denied request gets a 403 and an
                // empty response without any parameters being parsed.
                if (!Integration.Implementation.IsAllowed(request, SecureMethod.LAUNCH_PAGE)) {
                    Logger.Info("Denied access to Launch page for current request");
                    HttpUtilities.RespondWithStatus(response, (int)System.Net.HttpStatusCode.Forbidden, "Access denied to Launch (Central)");
                    return new LaunchResponse();
                }

                // The processor takes over the phase context from here on
                initContext = null;

                var processor = new LaunchRequest(request, response, phaseContext);
                try {
                    // Rendering must follow building, because renderLaunchPage reads the messages,
                    // script and cosmetic info that BuildLaunchResponse sets. It also runs after
                    // the early return for a concurrent-launch redirect, so HTML is produced even
                    // when the response already redirects.
                    var launchResponse = processor.BuildLaunchResponse();
                    processor.renderLaunchPage(launchResponse);
                    return launchResponse;
                } finally {
                    // Disposes the processor's current timer, not the parameter, because each
                    // SetCurrentPhase swaps in a new context.
                    processor.phaseContext.Dispose();
                }
            } finally {
                if (initContext.HasValue) {
                    initContext.Value.Dispose();
                }
            }
        }

        /// <returns>The html body that the proxied launch request was responded with</returns>
        private static string ProxyLaunchRequest(HttpRequestParameters proxyRequest, HttpResponse response, bool isRecursiveCall) {
            // Sends the request onward and returns the body to pass back. A 200 returns its body.
            // A 302 to the concurrent launch page is followed once, so the warning page comes back
            // as a 200 body. Any other 302 becomes a client redirect. Any other status is logged
            // and returned as error text. isRecursiveCall limits following to one hop.
            string renderedLaunchResponse = "";

            HttpRequestResponse proxyResponse = HttpUtil.MakeWebRequest(proxyRequest);

            // Client caching is disabled on the outgoing response before any branch, so redirects
            // and error text are not cached either.
            HttpUtil.DisableClientsideCacheability(response);

            if (proxyResponse.StatusCode == (int)System.Net.HttpStatusCode.OK) {
                // Direct 200 responses can be passed thru
                renderedLaunchResponse = proxyResponse.BodyString;
            } else if (proxyResponse.StatusCode == (int)System.Net.HttpStatusCode.Found) {
                // 302 responses may be concurrent launch pages, which should be proxied and changed from 302 to 200
                // otherwise they can pass thru to the client

                if (!proxyResponse.Headers.ContainsKey("location") ||
                    proxyResponse.Headers["location"].Count != 1) {
                    throw new Exception("Proxied launch page returned a 302 Found, but did not set exactly one location header.");
                }

                string locationTarget = proxyResponse.Headers["location"][0];

                if (IsLocationConcurrentLaunch(locationTarget)) {

                    // A second redirect to the warning page on the followed request throws instead
                    // of recursing again.
                    if (isRecursiveCall) {
                        throw new Exception("Engine was repeatedly redirecting to concurrent launch page, aborting request.");
                    }

                    // This most likely is resolving relative to ScormEngine, not the intended base URL
                    string intendedBaseUrl = proxyRequest.Url.ToString();

                    //Resolve non-absolute location url
                    if (locationTarget.StartsWith("/")) {
                        // Example of a rooted location: "/app/concurrentlaunch.aspx" is joined to
                        // the absolute prefix of the request URL.
                        locationTarget = HttpUtilities.GetAbsoluteUrlPrefix(intendedBaseUrl) + "/" + locationTarget;
                    } else if (!locationTarget.ToLowerInvariant().StartsWith("http")) {
                        //relative url will resolve relative to last directory in baseUrl
                        intendedBaseUrl = intendedBaseUrl.Substring(0, intendedBaseUrl.LastIndexOf("/"));
                        locationTarget = intendedBaseUrl + "/" + locationTarget;
                    }

                    // The proxy request is changed in place. Only its URL changes before it is
                    // sent again.
                    proxyRequest.Url = new Uri(locationTarget);

                    // All other request data is proxied verbatim
                    renderedLaunchResponse = ProxyLaunchRequest(proxyRequest, response, true);
                } else {
                    //All other 302 responses can be passed thru
                    HttpUtil.ResponseRedirect(response, locationTarget, false);
                }
            } else {
                // Other reponse type unexpected
                // Context the user front-end wont be able to handle it, so server side error logging and simple message to user
                String error = "Unexpected proxy launch status: " + proxyResponse.StatusCode;
                Logger.Error(error);

                // The error text becomes the returned body, so the caller sends that message where
                // launch HTML would have gone.
                renderedLaunchResponse = error;
            }
            return renderedLaunchResponse;
        }

        private static bool IsLocationConcurrentLaunch(string location) {
            var urlTokens = location.Split(new char[] { '/' });
            return urlTokens[urlTokens.Length - 1].StartsWith("concurrentlaunch.");
        }

        /// <summary>
        /// Returns null when there is no registration. Otherwise the registration is looked up
        /// through its SCORM registration id on first use and cached in regInfo for later phases.
        /// </summary>
        private Registration GetRegistrationInfo() {
            if (regInfo == null && ExternalRegistration != null) {
                var scormRegistrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(ExternalRegistration, ExternalConfig);
                regInfo = Retrieve.Implementation.GetRegistrationInfo(scormRegistrationId, ExternalConfig);
            }

            return regInfo;
        }

        /// <param name="request">Request which initiated this call, can not be null</param>
        /// <param name="response">Response that will be returned, can not be null</param>
        private LaunchRequest(HttpRequest request, HttpResponse response, TimerContext phaseContext) : base(request, response) {
            this.phaseContext = phaseContext;
            // The parameters are read unsigned, so the same values can later be put into the
            // signed player URL.
            ParameterHelper h = GetParameters(false); // unsigned, so they can be signed

            CultureCode = h.GetParamValue(HttpParameters.CC);
            Integration.Implementation.SetCulture(Request);

            //try querystring lookup for culture code (we call this function twice with/without tokens...with tokens isn't idempotent later in launching)
            if (CultureCode == null) {
                // Falls back to a plain "cc" query value when the parameter helper gave none.
                CultureCode = HttpUtil.GetParamValue(Request, "cc");
            }

            ExternalConfig = ExternalConfiguration.Create(h.GetParamValue(HttpParameters.CONFIGURATION));
            ExternalPackage = ExternalPackageId.Create(h.GetParamValue(HttpParameters.PACKAGE), true);
            ExternalRegistration = ExternalRegistrationId.Create(h.GetParamValue(HttpParameters.REGISTRATION), true);

            WebPath = h.GetParamValue(HttpParameters.WEB_PATH);
            ManifestDirPath = h.GetParamValue(HttpParameters.MANIFEST_DIR_PATH);
            StartSco = h.GetParamValue(HttpParameters.START_SCO);

            // Defaults: forceReview false, tracking true, regForCredit true.
            IsForceReview = h.GetBooleanParameter(HttpParameters.FORCE_REVIEW, false);
            Logger.DebugFormat("isForceReview is set to {0}", IsForceReview);

            // Tracking also requires a registration. Example: tracking=true with only a package
            // gives IsTracking false.
            IsTracking = h.GetBooleanParameter(HttpParameters.TRACKING, true) && HasRegistration;
            Logger.DebugFormat("isTracking is set to {0}", IsTracking);

            IsRegForCredit = h.GetBooleanParameter(HttpParameters.REG_FOR_CREDIT, true);
            Logger.DebugFormat("IsRegForCredit is set to {0}", IsRegForCredit);

            IsDispatchRegistration = false;
            if (HasRegistration) {
                // The dispatch check is timed in its own phase and runs only when a registration
                // was given.
                SetCurrentPhase("is_dispatch");
                IsDispatchRegistration = DispatchManager.Implementation.IsDispatchRegistration(ExternalRegistration, ExternalConfig);
            }
            Logger.DebugFormat("IsDispatchRegistration is set to {0}", IsDispatchRegistration);

            if (HasRegistration || HasPackage) {
                SetCurrentPhase("lookup_package");
                // Must run before the package lookup below. It fills ExternalPackage from the
                // registration when only a registration was given, and it settles the version id
                // that the lookup uses.
                InitializeExternalIds();

                ScormPackage = Delivery.Implementation.GetPackageInfoFromExternalPackageId(ExternalPackage, ExternalConfig);

                PackageProperties = ScormPackage.Properties;
                if (HasRegistration) {
                    // May create the registration and replace ScormPackage and PackageProperties
                    // with the created registration's package.
                    EnsureRegistrationExists();

                    SetCurrentPhase("registration_settings");
                    IPackageSettings regSettings = ConfigurationManager.GetArbitraryScopedSettings(
                        new RegistrationConfigurationScope(ExternalRegistration, ExternalConfig));
                    // Registration-scoped settings then replace the package's properties, so
                    // per-registration overrides win over package defaults.
                    PackageProperties = new PackageProperties(regSettings, true);
                }
            } else if (ManifestDirPath != null) {
                // A manifest-only launch has no ScormPackage, so LearningStandard stays UNKNOWN
                // for the rest of the request.
                SetCurrentPhase("import_manifest");

                // Check manifestDirPath matches the configured regex to prevent injection vulnerability
                // Disabled by default when ManifestDirPathAcceptedRegex is not configured
                if (string.IsNullOrEmpty(ExternalConfig.Settings.ManifestDirPathAcceptedRegex) ||
                    !Regex.IsMatch(ManifestDirPath, ExternalConfig.Settings.ManifestDirPathAcceptedRegex)) {
                    throw new ArgumentException("Provided manifestDirPath is not allowed because it does not match the ManifestDirPathAcceptedRegex", "ManifestDirPath");
                }

                Manifest manifest = Import.Implementation.ParseManifest(ManifestDirPath, ExternalConfig);
                PackageProperties = manifest.PackageProperties;
            } else {
                // Reached only when registration, package and manifestDirPath are all missing.
                throw new InvalidQueryStringParameterException(Request.Url.AbsoluteUri,
                    new[] { "registration", "package", "manifestDirPath" },
                    "One of the three given query string parameters must be included in the URI");
            }

            SetCurrentPhase("launch_settings");
            // ExternalRegistration and ExternalPackage can be null here in manifest launches, and
            // the settings lookup receives them as they are.
            Settings = ConfigurationManager.GetLaunchSettings(ExternalRegistration, ExternalPackage, ExternalConfig);
        }

        /// <summary>
        /// Checks requirements for the learning standard, handles concurrent launches, runs
        /// integration callbacks and saves tags, then fills the response and player properties. It
        /// can return early after writing a redirect to the warning page; the response then carries
        /// none of the launch fields.
        /// </summary>
        private LaunchResponse BuildLaunchResponse() {
            SetCurrentPhase("build_response_init");
            LaunchResponse response = new LaunchResponse();
            ScpRequiredProperties properties = new ScpRequiredProperties();

            // xAPI-based standards (Tin Can and cmi5) need xAPI enabled system-wide. cmi5 and LTI
            // 1.3 launches also need a registration.
            if (LearningStandard.IsTinCan() || LearningStandard.IsCmi5()) {
                if (!ConfigurationManager.GetSystemSettings().XapiEnabled) {
                    string setting = "xAPIEnabled";
                    throw new ConfigurationSettingException(setting, LearningStandard + " launches require " + setting + " to be true");
                }
            }
            if (LearningStandard.IsCmi5() && !HasRegistration) {
                throw new InvalidQueryStringParameterException(Request.Url.AbsoluteUri, "registration", "Registration must be provided for cmi5 package launches");
            }
            if (LearningStandard.IsLti13() && !HasRegistration) {
                throw new InvalidQueryStringParameterException(Request.Url.AbsoluteUri, "registration", "Registration must be provided for LTI 1.3 link launches");
            }

            // Concurrent detection needs tracking, the detection setting, and a SCORM package. The
            // phase starts before the detection query so that the query is timed.
            if (IsTracking) {
                //Concurrent Launch Check and handle logic
                if (Settings.ConcurrentLaunchDetectionEnabled && LearningStandard.IsScorm()) {
                    SetCurrentPhase("concurrent_launch_check");
                }
                if (Settings.ConcurrentLaunchDetectionEnabled && LearningStandard.IsScorm() &&
                    Delivery.Implementation.ConcurrentLaunchDetected(ExternalRegistration, ExternalConfig)) {
                    Logger.Info("Detected a concurrent launch for current registration.");

                    // The acceptance flag is read straight from the query string, where
                    // ProcessConcurrentLaunch's Continue link puts it. An absent flag counts as
                    // not accepted.
                    string concurrentLaunchWarningAccepted = HttpUtil.GetParamValue(Request, "concurrentLaunchWarningAccepted");
                    bool acceptedConcurrentLaunchWarning = concurrentLaunchWarningAccepted != null &&
                        CommonFunctions.ConvertStringToBoolean(concurrentLaunchWarningAccepted);

                    // Force-exit configuration closes the other launches without asking. A launch
                    // that returns with the flag set closes them after the user agreed. Otherwise
                    // the user is sent to the warning page.
                    if (Settings.ForceExitConcurrentLaunches) {
                        Logger.Info("ForceExitConcurentLaunches enabled, closing other concurrent launches.");
                        Delivery.Implementation.ForceExitTimeForOutstandingLaunches(ExternalRegistration, ExternalConfig);
                    } else if (acceptedConcurrentLaunchWarning) {
                        Logger.Info("User accepted concurrent launch warning; closing other concurrent launches.");
                        Delivery.Implementation.ForceExitTimeForOutstandingLaunches(ExternalRegistration, ExternalConfig);
                    } else {
                        //Redirect to concurrent launch warning page
                        string originalUrl = HttpUtil.GetOriginalUrl(Request).ToString();
                        string queryString = "";
                        // With ApiTokenSecret configured, registration, configuration and
                        // launchUrl go inside a signed jwt. Otherwise they are URL-encoded plain
                        // parameters. The culture code is appended in either case, for example
                        // "?jwt=T&cc=fr".
                        if (UseSignedConcurrentLaunchUrl(ExternalConfig)) {
                            ApiToken apiToken = new ApiToken(ExternalConfig);

                            apiToken.SetValue("registration", ExternalRegistration.PersistToString());
                            apiToken.SetValue("configuration", ExternalConfig.PersistToString());
                            apiToken.SetValue("launchUrl", originalUrl);

                            queryString = "?jwt=" + apiToken.BuildToken();
                        } else {
                            queryString = "?registration=" + HttpUtility.UrlEncode(ExternalRegistration.PersistToString()) +
                                "&configuration=" + HttpUtility.UrlEncode(ExternalConfig.PersistToString()) + "&launchUrl=" + HttpUtility.UrlEncode(originalUrl);
                        }

                        if (CultureCode != null) {
                            queryString += "&cc=" + CultureCode;
                        }

                        Logger.Info("Redirecting user to concurrent launch page.");
                        HttpUtil.DisableClientsideCacheability(Response);
                        // The redirect target is relative to the current page, and caching is
                        // disabled so a later retry reaches this page again.
                        HttpUtil.ResponseRedirect(Response, ConcurrentLaunchPage + PlatformInfo.getCosmeticPageExtension() + queryString, false);
                        return response;
                    }
                }
            }

            SetCurrentPhase("integration_onlaunch");
            Logger.Debug("Triggering integration on-launch callback.");
            // The on-launch callback fires on every launch that was not redirected, before the
            // player URL is built.
            Integration.Implementation.OnLaunch(Request, ExternalRegistration, ExternalPackage, ExternalConfig);

            var usePlayerForTinCan = Settings.UsePlayerForTinCanLaunches;
            bool isPackageRemoteTinCan = ScormPackage != null && ScormPackage.LearningStandard.IsTinCan();
            // Content cookies are needed only when the browser loads Tin Can content directly,
            // without the player. If the package web path cannot be made absolute, no cookies are
            // set.
            if (!string.IsNullOrEmpty(ExternalConfig.Settings.ContentAuthCookieFactory)) {
                //Content Auth
                if (isPackageRemoteTinCan && !usePlayerForTinCan) {
                    SetCurrentPhase("auth_cookies");
                    //Set auth cookies on content domain for xml path
                    Uri contentPath = HttpUtilities.MakeUrlAbsolute(Request, HttpUtilities.EncodeCookiePath(ScormPackage.WebPath));
                    if (contentPath != null) {
                        AddAuthCookies(Request, Response, contentPath, ExternalConfig);
                    }
                }
            }

            // Registration tags are saved when any of the three categories is present. Learner
            // tags also need the learner id resolved from the registration. Package tags are saved
            // against ExternalPackage.
            if (ExternalRegistration != null) {
                // Set tags
                SetCurrentPhase("tags");
                RegistrationTags tags = Integration.Implementation.GetTagsOnLaunch(Request, ExternalRegistration, ExternalConfig);


                Logger.DebugFormat("Processing registration tags: {0}", tags);
                if (tags.LearnerTags != null || tags.PackageTags != null || tags.RegTags != null) {
                    Integration.Implementation.SaveRegistrationTags(tags, ExternalRegistration, ExternalConfig, "LaunchRequest");
                }
                if (tags.LearnerTags != null) {
                    var learnerId = ExternalRegistration.GetLearnerInformation(ExternalConfig).Id;
                    Integration.Implementation.SaveLearnerTags(tags.LearnerTags, learnerId, ExternalConfig, "LaunchRequest");
                }
                if (tags.PackageTags != null) {
                    Integration.Implementation.SavePackageTags(tags.PackageTags, ExternalPackage, ExternalConfig, "LaunchRequest");
                }
            }

            if (HasRegistration && LearningStandard.IsTinCan()) {
                SetCurrentPhase("cosmetic_info");
                // Calling GetRegistrationInfo here fills the regInfo cache, which the
                // record_launch phase below reuses.
                ExternalRegistration.GetCosmeticInfo(GetRegistrationInfo(), ExternalConfig);
            }

            SetCurrentPhase("player_url");
            properties.PlayerUrl = GetPlayerUrl();
            Logger.DebugFormat("Delivery page URL set to \"{0}\"", properties.PlayerUrl);

            SetCurrentPhase("scp_properties");
            // Dispatch adjustments change PackageProperties before they are copied, so the copy
            // picks them up.
            if (HasRegistration && IsDispatchRegistration) {
                DispatchManager.Implementation.AdjustDispatchPackageProperties(PackageProperties);
            }

            // Frameset launches redirect straight to the player, and the properties keep their
            // constructor defaults. Every other launch type copies the package display options for
            // the generated script.
            if (PackageProperties.PlayerLaunchType.Value == LaunchTypeValue.FRAMESET) {
                HttpUtil.DisableClientsideCacheability(Response);
                HttpUtil.ResponseRedirect(Response, properties.PlayerUrl, false);
            } else {
                properties.PlayerLaunchType = PackageProperties.PlayerLaunchType;
                properties.PreventWindowResize = PackageProperties.PreventWindowResize;
                properties.PreventRightClick = PackageProperties.PreventRightClick;
                properties.RequiredWidth = PackageProperties.RequiredWidth;
                properties.RequiredHeight = PackageProperties.RequiredHeight;
                properties.RequiredFullScreen = PackageProperties.RequiredFullScreen;
                properties.DesiredWidth = PackageProperties.DesiredWidth;
                properties.DesiredHeight = PackageProperties.DesiredHeight;
                properties.DesiredFullScreen = PackageProperties.DesiredFullScreen;
                properties.ShowCourseStructure = PackageProperties.ShowCourseStructure;
                properties.CourseStructureStartsOpen = PackageProperties.CourseStructureStartsOpen;
                properties.CourseStructureWidth = PackageProperties.CourseStructureWidth;
                properties.ShowNavBar = PackageProperties.ShowNavBar;
                properties.ShowTitleBar = PackageProperties.ShowTitleBar;
                // Only the two without-toolbar launch types turn the toolbar off. Every other type
                // keeps the default "yes" in the window.open feature string.
                if (PackageProperties.PlayerLaunchType.Value == LaunchTypeValue.NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR ||
                    PackageProperties.PlayerLaunchType.Value == LaunchTypeValue.NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR) {
                    properties.ShowToolbar = "no";
                }
            }

            string exitUrl = Delivery.Implementation.GetRedirectOnExitUrl(Request, ExternalRegistration, ExternalConfig);
            Logger.DebugFormat("Exit URL set to \"{0}\"", exitUrl);

            response.ClickToLaunch = Integration.Implementation.GetString("Click here to launch the course.", ExternalConfig);
            response.CourseLaunchedMessage = Integration.Implementation.GetString("Your course has been launched in a new window.", ExternalConfig);
            response.ExitUrl = exitUrl;
            // The exit URL is also copied into the properties so the generated script can redirect
            // there once the player window closes.
            properties.ExitUrl = response.ExitUrl;
            response.LaunchCourseText = Integration.Implementation.GetString("Launch Course", ExternalConfig);
            response.PopupBlockedHeaderMessage = Integration.Implementation.GetString("Popup Blocked", ExternalConfig);
            response.PopupBlockedMessage = Integration.Implementation.GetString("We attempted to launch your course in a new window, but a popup blocker is preventing it from opening. Please disable popup blockers for this site.", ExternalConfig);
            response.PrivacyPolicyUrl = Settings.PrivacyPolicyUrl;
            response.PrivacyPolicyAnchorText = Integration.Implementation.GetString("Privacy Policy", ExternalConfig);
            // When the package has learning objects, the title of the first one is passed to
            // GetString as an extra argument.
            if (ScormPackage != null && ScormPackage.LearningObjects.Length > 0) {
                response.PossiblePopupBlockerMessage = Integration.Implementation.GetString("We launched your course in a new window but if you do not see it, a popup blocker may be preventing it from opening. Please disable popup blockers for this site.", ExternalConfig, ScormPackage.LearningObjects[0].Title);
            } else {
                response.PossiblePopupBlockerMessage = Integration.Implementation.GetString("We launched your course in a new window but if you do not see it, a popup blocker may be preventing it from opening. Please disable popup blockers for this site.", ExternalConfig);
            }
            response.ReturnToLmsMessage = Integration.Implementation.GetString("Return to LMS", ExternalConfig);
            // Must come after PlayerUrl, ShowToolbar and ExitUrl are set, because the script
            // embeds them. It also reads PackageProperties and Settings directly.
            response.ScpRequiredCode = ScpRequiredCode(properties);

            // Only Tin Can launches get CosmeticInfo. For other standards it stays null, and
            // renderLaunchPage then emits no header additions.
            if (LearningStandard.IsTinCan()) {
                if (HasRegistration) {
                    SetCurrentPhase("record_launch");
                    string scormRegistrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(ExternalRegistration, ExternalConfig);
                    Registration regInfo = GetRegistrationInfo();

                    // wrapper - allows integration developer to pass additional data to Registration objects
                    // used in GetCosmeticInfo and GetDispatchHeaderAdditions (below)
                    Integration.Implementation.CustomizeRegistration(
                        regInfo,
                        ExternalRegistration,
                        ExternalConfig
                    );

                    response.CosmeticInfo = ExternalRegistration.GetCosmeticInfo(regInfo, ExternalConfig);

                    // Launch history is recorded under the SCORM registration id when either
                    // history capture option is on for the registration's package.
                    if (regInfo.Package.Properties.CaptureHistory.ToBoolean() ||
                        regInfo.Package.Properties.CaptureHistoryDetailed.ToBoolean()) {
                        new LaunchHistoryRepository(ExternalConfig, "TinCanLaunch").Add(scormRegistrationId);
                    }

                    if (IsDispatchRegistration) {
                        // Dispatch Tin Can launches add the dispatch header additions and have
                        // renderLaunchPage include the dispatch server script.
                        response.IncludeDispatchServerScript = true;
                        response.CosmeticInfo.HeaderAdditions += DispatchManager.Implementation.GetDispatchHeaderAdditions(regInfo, ExternalConfig);
                    }

                    if (Settings.GenerateTinCanLaunchStatements) {
                        PersistTinCanLaunchStatement(scormRegistrationId);
                    }
                } else {
                    SetCurrentPhase("cosmetic_info");
                    // Without a registration, cosmetic info is requested with a null registration.
                    response.CosmeticInfo = Integration.Implementation.GetCosmeticInfo(null, ExternalConfig);
                }
            }

            return response;
        }

        /// <summary>
        /// Appends a complete HTML page to lr.RenderedLaunchResponse. The head holds the
        /// stylesheet, the generated launch script and any header additions. The body holds the
        /// four message blocks the script shows or hides: PleaseClick, PopupBlocked, Message and
        /// PossiblePopupBlockerMessage. Load runs the launch logic when the page loads, and Unload
        /// closes the player window when the page is left.
        /// </summary>
        private void renderLaunchPage(LaunchResponse lr) {
            SetCurrentPhase("render");

            string playerUrl = Integration.Implementation.GetUrlToStyleSheet(Request);
            if (playerUrl == "") {
                playerUrl = Integration.Implementation.GetScormEngineUrl("defaultui/css/launch.css");
            }

            lr.RenderedLaunchResponse += "<!DOCTYPE html>\n" + CommonFunctions.GetHtmlStartTag() + @"
	<head>
        <meta name=""viewport"" content=""width=device-width, initial-scale=1"">
		<title>SCORM Launch Page</title>
        <link rel=""stylesheet"" href=""" + playerUrl + @""" type=""text/css"" />
		<script type=""text/javascript"">
            " + lr.ScpRequiredCode + @"
            " + (lr.CosmeticInfo != null ? lr.CosmeticInfo.HeaderAdditions : "") + @"
		</script>" +
            (lr.IncludeDispatchServerScript ? @"<script src=""player/js/dispatch-server-min.js""></script>" : "") +
            @"</head>
	<body id=""launchBody"" onload=""Load();"" onbeforeunload=""Unload();"" onunload=""Unload();"">
        <div id=""MessageAreaWrapper"">
		    <div id=""PleaseClick"">
			    <h3><a href="""" onclick=""LaunchCourse();return false;"">" + lr.ClickToLaunch + @"</a></h3>
		    </div>
		    <div id=""PopupBlocked"">
			    <h3>" + lr.PopupBlockedHeaderMessage + @"</h3>
			    <p>" + lr.PopupBlockedMessage + @"</p>
			    <input id=""btnLaunchCourse"" type=""button"" onclick=""LaunchCourse();"" value=""" + lr.LaunchCourseText + @""" />
		    </div>
		    <div id=""Message"">
			    <h3>" + lr.CourseLaunchedMessage + @"</h3>
		    </div>
		    <div id=""PossiblePopupBlockerMessage"">
			    " + lr.PossiblePopupBlockerMessage + @"
		    </div>
		    <br>";

            // The Return to LMS link appears only for a real exit URL. The URL is
            // attribute-encoded and the link text is HTML-encoded.
            if (!IsNoop(lr.ExitUrl)) {
                lr.RenderedLaunchResponse += @"<h3>
                    <a href = """ + HttpUtility.HtmlAttributeEncode(lr.ExitUrl) + @""" >
                           " + HttpUtility.HtmlEncode(lr.ReturnToLmsMessage) + @"
                        </a>
                   </h3>";
            }
            lr.RenderedLaunchResponse += "</div>";

            // The privacy policy link is shown only when a URL is configured and Tin Can content
            // is launched without the player.
            if (!string.IsNullOrEmpty(lr.PrivacyPolicyUrl)) {
                if (LearningStandard.IsTinCan() && !Settings.UsePlayerForTinCanLaunches) {
                    lr.RenderedLaunchResponse += @"<div id=""PrivacyPolicy""><a target=""blank"" href=""" + lr.PrivacyPolicyUrl + @""">" + lr.PrivacyPolicyAnchorText + @"</a></div>";
                }
            }

            lr.RenderedLaunchResponse += "</body></html>";
        }

        /// <summary>
        /// Tin Can content launched without the player and without dispatch gets a direct content
        /// URL, possibly rewritten into a content vault path. Every other launch gets the player
        /// URL built by GetTraditionalPlayerUrl.
        /// </summary>
        private string GetPlayerUrl() {
            if (LearningStandard.IsTinCan() && !Settings.UsePlayerForTinCanLaunches && !IsDispatchRegistration) {
                var playerUrl = LaunchHelper.GetNoPlayerUrl(ExternalRegistration, ExternalPackage, ExternalConfig, Request, IsTracking);
                playerUrl = ContentVaultHelper.CreateContentVaultPathIfNecessary(Settings, ScormPackage.WebPath, playerUrl, Request, ExternalConfig);

                int urlLength = playerUrl.Length;

                // Longer URLs are only logged as a warning. The URL is still returned unchanged.
                if (urlLength > 2048) {
                    Logger.WarningFormat("The length of the generated URL is: {0}. URLs longer than 2048 characters can break in some browsers (e.g. IE).", urlLength);
                }

                // Don't save the player URL below to the playerURL column in the Registration table
                // as this contains a token that may expire.
                // The expectation for TinCan is that your ExternalRegistration/ScormRegistration IDs map to your LMS's IDs,
                // so you don't need the token in this last is in order to know who the user is.
                // It should be acceptable to pass this instead, and frankly it could break your
                // integration if it is possible for different users to launch the same ExternalRegistration on your LMS.
                return playerUrl;
            }

            return GetTraditionalPlayerUrl();
        }

        /// <summary>
        /// Stores one "launched" statement for Tin Can launches. It needs a package and a Tin Can
        /// registration id, and returns after a warning when either is missing. The actor comes
        /// from the integration, the activity IRI from the package, and the context registration is
        /// the Tin Can registration id.
        /// </summary>
        private void PersistTinCanLaunchStatement(string scormRegistrationId) {
            if (ExternalPackage == null) {
                Logger.Warning("Attempting to make a statement about a Tin Can launch without having any package info.");
                return;
            }

            string tcRegId = Retrieve.Implementation.GetTinCanRegistrationId(ExternalRegistration, ExternalConfig);
            if (tcRegId == null) {
                Logger.Warning("Attempting to make a statement about a Tin Can launch for a non-TinCan registration.");
                return;
            }

            Actor actor = Integration.Implementation.TinCanGetActor(ExternalRegistration, ExternalConfig);
            Verb verb = ADLVerbs.Launched;
            string iri = ScormEngineManager.Implementation.GetTinCanActivityIdFromExternalPackageId(ExternalPackage, ExternalConfig);
            TinCanActivity target = new TinCanActivity(iri);

            TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(ExternalConfig, true);
            ctx = Integration.Implementation.TinCanBuildContextForRegistrationStatementStorage(ctx, true);
            // Both flags are set on the context before StoreStatements receives it along with the
            // single statement.
            ctx.__CreatingLaunchStatement = true;
            ctx.ExternalRegistrationId = ExternalRegistration;

            Statement statement = Statement.Create(ctx.RequestVersion, actor, verb, target);
            statement.Context = new Context();
            statement.Context.Registration = tcRegId;

            ctx.TinCanImplementation.StoreStatements(ctx, new Statement[] { statement });
        }

        /// <summary>
        /// Collects the player's query parameters in a case-insensitive map. This launch's own
        /// values go in first. Query parameters the launch page received are added only for keys
        /// not already present. Null and empty values are then removed.
        /// </summary>
        private IDictionary<string, string> GetTraditionalPlayerParameters() {
            IDictionary<string, string> playerParams = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (ExternalConfig != null) {
                playerParams.Add("configuration", ExternalConfig.PersistToString());
            }
            if (ExternalRegistration != null) {
                playerParams.Add("registration", ExternalRegistration.PersistToString());
            }
            if (ExternalPackage != null) {
                playerParams.Add("package", ExternalPackage.PersistToString());
            }
            playerParams.Add("manifestDirPath", ManifestDirPath);
            playerParams.Add("webPath", WebPath);
            // Manifest launches never track, whatever the tracking flag says.
            playerParams.Add("tracking", (IsTracking && ManifestDirPath == null).ToString());
            playerParams.Add("cc", CultureCode);
            playerParams.Add("forceReview", IsForceReview.ToString());
            playerParams.Add("startSco", StartSco);
            if (!string.IsNullOrEmpty(Settings.RedirectOnRefreshUrl)) {
                // Added only when RedirectOnRefreshUrl is set, so each generated player URL
                // carries a fresh random value.
                playerParams.Add("nonce", Guid.NewGuid().ToString());
            }

            //Pass along any other query string parameters the launch page received
            IDictionary<string, string> requestParams = HttpUtil.GetQueryStringCollection(Request);
            foreach (string key in requestParams.Keys) {
                // Own values win over incoming ones. Example: an incoming "Tracking=x" matches
                // "tracking" case-insensitively and is dropped, while an unknown "foo=1" is passed
                // through.
                if (!playerParams.ContainsKey(key)) {
                    playerParams.Add(key, requestParams[key]);
                }
            }

            //Drop empty values
            IList<string> keys = new List<string>(playerParams.Keys);
            foreach (string key in keys) {
                if (string.IsNullOrEmpty(playerParams[key])) {
                    playerParams.Remove(key);
                }
            }

            return playerParams;
        }

        private string GetTraditionalPlayerUrl() {
            //Get the parameters for our player
            IDictionary<string, string> myQueryParams = GetTraditionalPlayerParameters();

            //Get the parameters as returned to us by the LP
            string remoteLaunchPageUrl = Integration.Implementation.GetUrlToRemoteLaunchPage(ExternalRegistration, ExternalPackage, Request, ExternalConfig);

            //Assume that no params passed for confidence is unlikely
            string queryParamsSentToConfidence = remoteLaunchPageUrl.Contains("?")
                ? remoteLaunchPageUrl.Split(new char[] { '?' }, 2)[1]
                : "";
            //Build a map of what params confidence sent to the launch page, and remove any where there is a problem
            IDictionary<string, string> confidenceParams = UrlUtilities.ParseQueryString(queryParamsSentToConfidence);
            IList<string> mapKeysToRemove = new List<string>();

            foreach (string key in myQueryParams.Keys) {
                if (confidenceParams.ContainsKey(key)) {
                    string myVal = myQueryParams[key];
                    mapKeysToRemove.Add(key);
                    string lpVal = confidenceParams[key];
                    if (myVal == lpVal) {
                        //Do nothing; myVal is canonical
                    } else {
                        Logger.WarningFormat("Player launch URL has different value for {0} than  the one given by the launch page: Integration-generated player URL had {1}; launch page had {2}", key, lpVal, myVal);
                    }
                }
            }

            //We fake-add these to the canonical map for URL validation purposes, so take them back out again
            foreach (string key in mapKeysToRemove) {
                if (myQueryParams.ContainsKey(key)) {
                    myQueryParams[key] = confidenceParams[key];
                }
            }

            // UpdateToken receives the map that holds the launch page's values for shared keys,
            // together with the registration, package and configuration key names.
            UpdateToken(myQueryParams, ExternalConfig, "registration", "package", "configuration");

            //Remove the ones we added for confidence
            foreach (string key in mapKeysToRemove) {
                myQueryParams.Remove(key);
            }

            // Null values throw here. Empty and null values were already removed by
            // GetTraditionalPlayerParameters.
            string finalQueryParams = UrlUtilities.MakeQueryString(myQueryParams, UrlUtilities.NullParamterHandling.Throw);

            return Integration.Implementation.AppendParametersToRemoteLaunchPageUrl(remoteLaunchPageUrl, finalQueryParams, ExternalConfig);
        }

        /// <summary>
        /// Generates the launch page JavaScript. Server-side values become JavaScript variables
        /// through JavaScript.Write. Load computes the window size and either opens the player at
        /// once or waits for a click. LaunchCourse opens the window and shows the right message.
        /// Some branches are chosen at generation time from PackageProperties and Settings rather
        /// than in the browser.
        /// </summary>
        private string ScpRequiredCode(ScpRequiredProperties properties) {
            var message = new StringBuilder();
            if (HasRegistration) {
                // Bar heights are requested per registration when there is one, and otherwise from
                // the configuration alone.
                message.Append("var NAV_BAR_HEIGHT = " + Integration.Implementation.GetNavBarHeight(ExternalRegistration, ExternalConfig) + ";\r\n");
                message.Append("var TITLE_BAR_HEIGHT = " + Integration.Implementation.GetTitleBarHeight(ExternalRegistration, ExternalConfig) + ";\r\n");
            } else {
                message.Append("var NAV_BAR_HEIGHT = " + Integration.Implementation.GetNavBarHeight(ExternalConfig) + ";\r\n");
                message.Append("var TITLE_BAR_HEIGHT = " + Integration.Implementation.GetTitleBarHeight(ExternalConfig) + ";\r\n");
            }

            message.Append("var ADDITIONAL_OVERHEAD_HEIGHT = " + Integration.Implementation.GetPlayerHeightOverhead(null, ExternalConfig) + ";\r\n");
            message.Append("var ADDITIONAL_OVERHEAD_WIDTH = " + Integration.Implementation.GetPlayerWidthOverhead(null, ExternalConfig) + ";\r\n");

            message.Append("\r\n");

            message.Append("var playerUrl = " + JavaScript.Write(properties.PlayerUrl) + ";\r\n");

            message.Append("\r\n");

            message.Append("var playerLaunchType = " + JavaScript.Write(properties.PlayerLaunchType.ToString()) + ";\r\n");
            message.Append("var preventWindowResize = " + JavaScript.Write(properties.PreventWindowResize) + ";\r\n");
            message.Append("var preventRightClick = " + JavaScript.Write(properties.PreventRightClick) + ";\r\n");
            message.Append("var showMenuBar = false;\r\n");

            message.Append("\r\n");

            message.Append("var showCourseStructure= " + JavaScript.Write(properties.ShowCourseStructure) + ";\r\n");
            message.Append("var courseStructureStartsOpen= " + JavaScript.Write(properties.CourseStructureStartsOpen) + ";\r\n");
            message.Append("var courseStructureWidth = " + JavaScript.Write(properties.CourseStructureWidth) + ";\r\n");
            message.Append("var showNavBar = " + JavaScript.Write(properties.ShowNavBar) + ";\r\n");
            message.Append("var showTitleBar = " + JavaScript.Write(properties.ShowTitleBar) + ";\r\n");

            message.Append("\r\n");

            message.Append("var requiredWidth = " + JavaScript.Write(properties.RequiredWidth) + ";\r\n");
            message.Append("var requiredHeight = " + JavaScript.Write(properties.RequiredHeight) + ";\r\n");
            message.Append("var requiredFullScreen = " + JavaScript.Write(properties.RequiredFullScreen) + ";\r\n");

            message.Append("\r\n");

            message.Append("var desiredWidth = " + JavaScript.Write(properties.DesiredWidth) + ";\r\n");
            message.Append("var desiredHeight = " + JavaScript.Write(properties.DesiredHeight) + ";\r\n");
            message.Append("var desiredFullScreen = " + JavaScript.Write(properties.DesiredFullScreen) + ";\r\n");

            message.Append("var CONST_LAUNCH_NEW_WINDOW = " + JavaScript.Write(new LaunchType(LaunchTypeValue.NEW_WINDOW).ToString()) + ";\r\n");
            message.Append("var CONST_LAUNCH_NEW_WINDOW_AFTER_CLICK = " + JavaScript.Write(new LaunchType(LaunchTypeValue.NEW_WINDOW_AFTER_CLICK).ToString()) + ";\r\n");
            message.Append("var CONST_LAUNCH_NEW_WINDOW_AFTER_CLICK_WITHOUT_TOOLBAR = " + JavaScript.Write(new LaunchType(LaunchTypeValue.NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR).ToString()) + ";\r\n");
            message.Append("\r\n");
            message.Append("var playerWindow = null;\r\n");
            message.Append("\r\n");
            message.Append("var winHeight;\r\n");
            message.Append("var winWidth;\r\n");
            message.Append("\r\n");
            message.Append("var inadequateScreen = false;\r\n");
            message.Append("\r\n");
            message.Append("var framesetLaunch;\r\n");
            message.Append("\r\n");
            message.Append("function Load(){\r\n");
            message.Append("\r\n");
            message.Append(" var availHeight;\r\n");
            message.Append(" var availWidth;\r\n");
            message.Append(" \r\n");
            message.Append(" var totalRequiredWidth;\r\n");
            message.Append(" var totalRequiredHeight;\r\n");
            message.Append(" var totalDesiredWidth = 0;\r\n");
            message.Append(" var totalDesiredHeight = 0;\r\n");
            message.Append("\r\n");
            message.Append(" var heightOverhead = 0;\r\n");
            message.Append(" var widthOverhead = 0;\r\n");
            message.Append("\r\n");
            message.Append(" framesetLaunch = false; //frameset launches do not go through this page. code only left in for example purposes.\r\n");
            message.Append(" \r\n");
            message.Append(" if (framesetLaunch){            //frameset\r\n");
            message.Append("     availHeight = window.document.body.clientHeight;\r\n");
            message.Append("     availWidth = window.document.body.clientWidth;\r\n");
            message.Append(" }\r\n");
            message.Append(" else{                                   //new window\r\n");
            message.Append("     availHeight = screen.availHeight;\r\n");
            message.Append("     availWidth = screen.availWidth;\r\n");
            message.Append("     \r\n");
            // The 100-pixel estimate for browser chrome is removed from the available height for
            // every launch type except NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR.
            if (PackageProperties.PlayerLaunchType.Value != LaunchTypeValue.NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR) {
                message.Append("     //subtract estimated toolbar height (unfortunately we can't get an exact value)\r\n");
                message.Append("     availHeight = availHeight - 100;\r\n");
            }

            message.Append(" }\r\n");
            message.Append("\r\n");

            // Course structure width adds to the width overhead only in the non-modern player.
            if (!Settings.UseModernPlayer) {
                message.Append(" if (showCourseStructure && courseStructureStartsOpen){\r\n");
                message.Append("     widthOverhead += courseStructureWidth;\r\n");
                message.Append(" }\r\n");
            }

            message.Append(" \r\n");
            message.Append(" if (showNavBar){\r\n");
            message.Append("     heightOverhead += NAV_BAR_HEIGHT;\r\n");
            message.Append(" }\r\n");
            message.Append(" \r\n");
            message.Append(" if (showTitleBar){\r\n");
            message.Append("     heightOverhead += TITLE_BAR_HEIGHT;\r\n");
            message.Append(" }\r\n");
            message.Append(" \r\n");
            message.Append(" \r\n");
            // Example: available 1920x980, required 800x600, desired 1024x768, nav bar 30, title
            // bar 20, no extra overhead. Totals are 800x650 required and 1024x818 desired. Both
            // fit, so the window becomes 1024x818. With no desired size, the desired totals stay 0
            // and the window size becomes 0x0.
            message.Append(" totalRequiredWidth = requiredWidth + widthOverhead + ADDITIONAL_OVERHEAD_WIDTH;\r\n");
            message.Append(" totalRequiredHeight = requiredHeight + heightOverhead + ADDITIONAL_OVERHEAD_HEIGHT;\r\n");
            message.Append(" if(desiredWidth > 0){\r\n");
            message.Append("     totalDesiredWidth = desiredWidth + widthOverhead + ADDITIONAL_OVERHEAD_WIDTH;\r\n");
            message.Append(" }\r\n");
            message.Append(" if(desiredHeight > 0){\r\n");
            message.Append("     totalDesiredHeight = desiredHeight + heightOverhead + ADDITIONAL_OVERHEAD_HEIGHT;\r\n");
            message.Append(" }\r\n");
            message.Append(" \r\n");
            message.Append("\r\n");
            message.Append(" if(!desiredFullScreen){\r\n");
            // A screen smaller than the desired size uses the full available area. The alert
            // appears only when even the required size does not fit. Fullscreen-desired launches
            // skip both checks.
            message.Append("     if (availWidth < totalDesiredWidth || availHeight < totalDesiredHeight || availWidth < totalRequiredWidth || availHeight < totalRequiredHeight){\r\n");
            message.Append("         \r\n");
            message.Append("         inadequateScreen = true;\r\n");
            message.Append("         \r\n");
            message.Append("         wndWidth = availWidth;\r\n");
            message.Append("         wndHeight = availHeight;\r\n");
            message.Append("         \r\n");
            message.Append("         if (availWidth < totalRequiredWidth || availHeight < totalRequiredHeight){\r\n");
            message.Append("             alert('Caution - this course has been designed for a screen with a minimum resolution of ' + totalRequiredWidth + 'x' + totalRequiredHeight + '.\\n' +\r\n");
            message.Append("                 'Currently, this window has ' + availWidth + 'x' + availHeight + ' pixels available.\\n' +\r\n");
            message.Append("                 'If you continue, the course may not function properly.');\r\n");
            message.Append("         }\r\n");
            message.Append("     }\r\n");
            message.Append(" }\r\n");
            message.Append(" \r\n");
            message.Append(" if (totalDesiredWidth < availWidth){\r\n");
            message.Append("     winWidth = totalDesiredWidth;\r\n");
            message.Append(" }\r\n");
            message.Append(" else{\r\n");
            message.Append("     winWidth = availWidth;\r\n");
            message.Append(" }\r\n");
            message.Append(" \r\n");
            message.Append(" if (totalDesiredHeight < availHeight){\r\n");
            message.Append("     winHeight = totalDesiredHeight;\r\n");
            message.Append(" }\r\n");
            message.Append(" else{\r\n");
            message.Append("     winHeight = screen.availHeight;\r\n");
            message.Append(" }\r\n");
            message.Append(" \r\n");
            // After-click launch types show PleaseClick and wait for the user. Every other type
            // opens the player as soon as the page loads.
            message.Append(" if (playerLaunchType.toLowerCase() == CONST_LAUNCH_NEW_WINDOW_AFTER_CLICK ||\r\n");
            message.Append("     playerLaunchType.toLowerCase() == CONST_LAUNCH_NEW_WINDOW_AFTER_CLICK_WITHOUT_TOOLBAR){\r\n");
            message.Append("     setVisibility('PleaseClick', true);\r\n");
            message.Append(" }\r\n");
            message.Append(" else{       \r\n");
            message.Append("     LaunchCourse();\r\n");
            message.Append(" }\r\n");
            message.Append("}\r\n");

            AppendSetVisibility(message);

            message.Append("\r\n");
            message.Append("function LaunchCourse(){\r\n");
            message.Append(" setVisibility('PopupBlocked', false);\r\n");
            message.Append(" setVisibility('Message', false);\r\n");
            message.Append(" setVisibility('PossiblePopupBlockerMessage', false);\r\n");
            message.Append(" setVisibility('PleaseClick', false);\r\n");
            message.Append(" \r\n");
            message.Append(" var winTop = 0;\r\n");
            // Centers the window horizontally. Example: screen width 1920 and window width 1024
            // give winLeft 448.
            message.Append(" var winLeft = Math.round((screen.width - winWidth) / 2);\r\n");
            message.Append(" \r\n");
            message.Append(" var resizeParam = '';\r\n");
            message.Append(" if (preventWindowResize){\r\n");
            message.Append("     resizeParam = 'no';\r\n");
            message.Append(" }\r\n");
            message.Append(" else{\r\n");
            message.Append("     resizeParam = 'yes';\r\n");
            message.Append(" }\r\n");
            message.Append(" \r\n");
            message.Append(" try{ \r\n");
            // Fullscreen launches open at the full available screen size. Otherwise the size is
            // added to the player URL and also to the window features. A 0x0 window passes only
            // its position.
            message.Append("     if (requiredFullScreen || desiredFullScreen){\r\n");
            message.Append("         playerWindow = window.open(playerUrl, '_blank', 'fullscreen=yes,height=' + screen.availHeight + ',width=' + screen.availWidth + ',resizable=' + resizeParam + ',toolbar=" + properties.ShowToolbar + ",menubar=' + showMenuBar);        \r\n");
            // window.open returns null when a popup blocker stops it. The thrown object lands in
            // the catch below, which shows the PopupBlocked message.
            message.Append("         if(playerWindow == null){\r\n");
            message.Append("             var err = new Object(); \r\n");
            message.Append("             err.Message = 'A Popup blocker setting is preventing the window from opening. Please disable pop-up blockers for this site.';\r\n");
            message.Append("             throw(err);\r\n");
            message.Append("         }\r\n");
            message.Append("     }\r\n");
            message.Append("     else{\r\n");
            message.Append("         if (inadequateScreen) {\r\n");
            message.Append("             playerUrl += '&width=' + escape(screen.availWidth) + '&height=' + escape(screen.availHeight) + '&left=0&top=0';\r\n");
            message.Append("         } else if(winWidth == 0 && winHeight == 0)   {\r\n");
            message.Append("             playerUrl += '&left=' + winLeft + '&top=' + winTop;\r\n");
            message.Append("         } else {\r\n");
            message.Append("             playerUrl += '&width=' + winWidth + '&height=' + winHeight + '&left=' + winLeft + '&top=' + winTop;\r\n");
            message.Append("         }\r\n");
            message.Append("         if (!showMenuBar){\r\n");
            message.Append("             playerWindow = window.open(playerUrl, '_blank', 'width=' + winWidth + ',height=' + winHeight + ',left=' + winLeft + ',top=' + winTop + ',resizable=' + resizeParam + ',scrollbars=yes,status=yes,toolbar=" + properties.ShowToolbar + "');\r\n");
            message.Append("         } else {\r\n");
            message.Append("             playerWindow = window.open(playerUrl, '_blank', 'width=' + winWidth + ',height=' + winHeight + ',left=' + winLeft + ',top=' + winTop + ',resizable=' + resizeParam + ',scrollbars=yes,status=yes,toolbar=yes,menubar=yes');\r\n");
            message.Append("         }\r\n");
            message.Append("         if(playerWindow == null){\r\n");
            message.Append("             var err = new Object(); \r\n");
            message.Append("             err.Message = 'A Popup blocker setting is preventing the window from opening. Please disable pop-up blockers for this site.';\r\n");
            message.Append("             throw(err);\r\n");
            message.Append("         }\r\n");
            message.Append("     }\r\n");
            // Chrome user agents get the possible-popup-blocker message instead of the launched
            // message.
            message.Append("\r\n"
                + "                             if (navigator.userAgent.toLowerCase().indexOf('chrome') != -1) {\r\n"
                + "                                 setVisibility('PossiblePopupBlockerMessage', true);\r\n"
                + "                             } else {\r\n"
                + "                                 setVisibility('Message', true)\r\n"
                + "                             }");
            message.Append(" } \r\n");
            message.Append(" catch(e){ \r\n");
            message.Append("     setVisibility('PopupBlocked', true);\r\n");
            message.Append(" } \r\n");

            // Generated only when redirect-on-exit is on and there is a real exit URL. The script
            // checks every 500 ms whether the player window has closed, and then sends this page
            // to the exit URL.
            if (Settings.RedirectLaunchPageOnExit && !IsNoop(properties.ExitUrl)) {
                message.Append(" if (playerWindow) {\r\n");
                message.Append("     var redirectOnCloseTimer = setInterval(function() {\r\n");
                message.Append("         if (playerWindow.closed) {\r\n");
                message.Append("             clearInterval(redirectOnCloseTimer);\r\n");
                message.Append("             window.location = " + JavaScript.Write(properties.ExitUrl) + ";\r\n");
                message.Append("         }\r\n");
                message.Append("     }, " + JavaScript.Write(500) + ");\r\n");
                message.Append(" }\r\n");
            }
            message.Append("} \r\n");
            message.Append("\r\n");
            // Five presses of the pipe key (code 124) open another player window with menu bar and
            // toolbar, then reset the counter and the menu-bar flag.
            message.Append("var pipeCounter = 0;\r\n");
            message.Append("function CheckKeyPress(e){\r\n");
            message.Append("\r\n");
            message.Append(" var intKeyCode = 0;\r\n");
            message.Append(" if (window.event){\r\n");
            message.Append("     e = window.event;\r\n");
            message.Append("     intKeyCode = e.keyCode;\r\n");
            message.Append(" }\r\n");
            message.Append(" else{\r\n");
            message.Append("     intKeyCode = e.which;\r\n");
            message.Append(" }\r\n");
            message.Append("\r\n");
            message.Append(" //check for ASCII pipe\r\n");
            message.Append(" if (intKeyCode == 124){\r\n");
            message.Append("     pipeCounter++;\r\n");
            message.Append("     if (pipeCounter == 5){\r\n");
            message.Append("         showMenuBar = true;\r\n");
            message.Append("         LaunchCourse();\r\n");
            message.Append("         pipeCounter = 0;\r\n");
            message.Append("         showMenuBar = false;\r\n");
            message.Append("     }\r\n");
            message.Append(" }\r\n");
            message.Append("}\r\n");
            message.Append("\r\n");
            message.Append("window.document.onkeypress = CheckKeyPress;\r\n");
            message.Append("\r\n");
            message.Append("\r\n");
            // Leaving the launch page closes a player window that is still open. Errors are
            // ignored.
            message.Append("function Unload(){\r\n");
            message.Append(" try\r\n");
            message.Append(" {\r\n");
            message.Append("     if (playerWindow && playerWindow !== null && playerWindow.closed === false){\r\n");
            message.Append("         playerWindow.close();\r\n");
            message.Append("     }\r\n");
            message.Append(" }\r\n");
            message.Append(" catch(e){\r\n");
            message.Append("     //just swallow the error since we're unloading\r\n");
            message.Append(" }\r\n");
            message.Append("}\r\n");
            message.Append("\r\n");
            message.Append("\r\n");
            // Context menus are blocked only when the package asks for it.
            message.Append("if (preventRightClick){\r\n");
            message.Append(" window.document.oncontextmenu = function(){return false;};\r\n");
            message.Append("}\r\n");
            return message.ToString();
        }

        /// <summary>
        /// Writes the setVisibility function used by the generated launch script. Showing an
        /// element sets both display and visibility, while hiding sets only display. Because
        /// showing always resets both, an element can be shown again whichever style hid it.
        /// </summary>
        public static void AppendSetVisibility(StringBuilder sb) {
            // Note the interaction between the three approaches to making a div hidden and not destroying
            // them when hiding them. The default player resources are displayed "none" until activated by hand.
            // That yields the 'display' and 'visibility' style attributes to be set to 'none'.
            // In order for them to be made visible again, need to set both back to blocked/visible.
            // This function has the 'hidden by default' assumption coded in to it.
            sb.Append(@"function setVisibility(elId, visible){
                             // make a div visible whether it has been hidden via 'display' or 'visibility'
                             // and won't error out if the div doesn't exist (to account for customizations)
                             el = window.document.getElementById(elId);
                             if (el != null){
                               if (visible) {
                                   el.style.display = 'block';
                                   el.style.visibility = 'visible'
                               } else {
                                   el.style.display = 'none';
                               }
                             }
                         }");
        }

        /// <summary>
        /// Does nothing when the registration already exists. Otherwise it creates the registration
        /// if the integration allows that, and throws if it does not. The created registration's
        /// package then replaces ScormPackage and PackageProperties.
        /// </summary>
        private void EnsureRegistrationExists() {
            if (!Delivery.Implementation.DoesRegistrationExist(ExternalRegistration, ExternalConfig)) {
                bool createReg = Integration.Implementation.GetCreateRegistrationIfMissing(ExternalConfig, ExternalRegistration);
                if (!createReg) {
                    throw new ScormContentPlayerApplicationException("The registration identified by '" +
                        ExternalRegistration + "' does not exist.  Either create this registration " +
                        "beforehand or have the registration automatically created at launch time " +
                        "by setting the Cyririo Engine configuration setting of 'CreateRegistrationIfNeeded' to True.");
                }

                SetCurrentPhase("create_registration");
                Logger.Info("Registration does not exist so creating.");
                try {
                    Registration reg = Delivery.Implementation.CreateNewRegistration(ExternalRegistration, null, ExternalPackage, IsRegForCredit, "ScormEngine.launch", ExternalConfig);
                    PackageProperties = reg.Package.Properties;
                    ScormPackage = reg.Package;
                } catch {
                    // Try again in case we hit concurrency issue (with another thread creating same registration at same time).
                    // Since we're checking if reg exists first this is not exact, but covers most likely scenario.

                    if (Delivery.Implementation.DoesRegistrationExist(ExternalRegistration, ExternalConfig)) {
                        Registration reg = ScormEngineManager.Implementation.GetRegistration(ExternalRegistration, ExternalConfig);

                        // A registration that appeared during the failed creation is accepted only
                        // if it already has activities. Its package is then loaded. Otherwise the
                        // original creation exception is rethrown with its stack trace.
                        if (reg.Activities.Length > 0) {
                            ScormPackage = ScormEngineManager.Implementation.GetPackage(ExternalPackage, ExternalConfig);
                            PackageProperties = ScormPackage.Properties;
                        } else {
                            throw;
                        }

                        // And don't catch other exceptions
                    } else {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Fill in any unknown versionId and instanceIds
        /// </summary>
        private void InitializeExternalIds() {
            Logger.Debug("Initializing (setting version and instance IDs) external IDs for launch");

            if (ExternalRegistration != null) {
                if (ExternalPackage == null) {
                    // A clone is used, so filling in the instance id to find the package does not
                    // change ExternalRegistration itself.
                    var regWithPackageIdsCleared = (ExternalRegistrationId) ExternalRegistration.Clone();
                    if (!regWithPackageIdsCleared.IsInstanceInitialized) {
                        regWithPackageIdsCleared.InstanceId =
                            ScormEngineManager.Implementation.GetMaxInstanceId(regWithPackageIdsCleared, ExternalConfig);
                    }
                    ExternalPackage = Integration.Implementation.GetExternalPackageIdFromExternalRegId
                        (regWithPackageIdsCleared, ExternalConfig, false);
                }

                // The latest package version is needed by both branches below. It is used when
                // switching an existing registration to the newest version, and when a new
                // registration or instance is created.
                int maxVersionId = ScormEngineManager.Implementation.GetMaxVersionId(ExternalPackage, ExternalConfig);

                bool isRegistered = Integration.Implementation.DoesRegistrationExist(ExternalRegistration, ExternalConfig);
                if (isRegistered) {
                    //Set instance id on the external registration
                    bool isInstanceIdInitialized = ExternalRegistration.IsInstanceInitialized;
                    if (!isInstanceIdInitialized) {
                        ExternalRegistration.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(ExternalRegistration, ExternalConfig);
                    }

                    // A new instance requires tracking, no forced review, and the integration's
                    // agreement. The registration settings then choose between moving the current
                    // instance to the latest version and starting a new instance.
                    var shouldCreateNewRegistrationInstance = IsTracking && !IsForceReview &&
                        Integration.Implementation.ShouldCreateNewRegistrationInstance(ExternalRegistration, ExternalConfig);
                    if (shouldCreateNewRegistrationInstance && ExternalRegistration.GetSettings(ExternalConfig).AssignLatestVersionInsteadOfRestartRegistration) {
                        if (Integration.Implementation.GetExternalPackageIdFromExternalRegId(ExternalRegistration, ExternalConfig, true).VersionId != maxVersionId) {
                            try {
                                // A failed version switch is only logged. The registration then
                                // keeps its current version.
                                AssignVersion(ExternalRegistration, maxVersionId);
                            } catch (Exception e) {
                                Logger.Warning(string.Format("Failed to switch registration {0} to use the latest package version.", ExternalRegistration), e);
                            }
                        }
                    }
                    //Create new instance case
                    else if (shouldCreateNewRegistrationInstance && !isInstanceIdInitialized) {
                        // A new instance is started only when the caller did not give an instance
                        // id. Example: highest existing instance 2 gives InstanceId 3, and the
                        // registration is then treated as not yet registered.
                        isRegistered = false;
                        ++ExternalRegistration.InstanceId; // increment instance id
                    }
                }

                // An existing registration overrides any version given in the request with the
                // version of its own package.
                if (isRegistered) {
                    var extPkgIdFromReg = Integration.Implementation.GetExternalPackageIdFromExternalRegId
                        (ExternalRegistration, ExternalConfig, true);

                    if (ExternalPackage.IsVersionInitialized && ExternalPackage.VersionId != extPkgIdFromReg.VersionId) {
                        Logger.Warning(string.Format("Overriding explicit version ID of specified package ({0}) in favor of the version ID specified on package associated with the registration ({1})", ExternalPackage.VersionId, extPkgIdFromReg.VersionId));
                    }

                    ExternalPackage.VersionId = extPkgIdFromReg.VersionId;
                } else {
                    if (ExternalPackage.IsVersionInitialized && ExternalPackage.VersionId != maxVersionId) {
                        Logger.Warning("Overriding explicit version ID of specified package in favor of latest version ID");
                    }

                    // A new registration or new instance always gets the latest version. An
                    // instance id that is still unset becomes 0.
                    ExternalPackage.VersionId = maxVersionId;

                    if (!ExternalRegistration.IsInstanceInitialized) {
                        ExternalRegistration.InstanceId = 0;
                    }
                }

            } else if (ExternalPackage == null) {
                Logger.Debug("User did not specify package or registration in launch URL; aborting.");
                throw new ScormContentPlayerApplicationException("Called InitializeExternalIdsOnLaunch() with null package and registration ids -- at least one non-null is expected.");
            }

            // Package-only launches that name no version get the latest one.
            if (!ExternalPackage.IsVersionInitialized) {
                ExternalPackage.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(ExternalPackage, ExternalConfig);
            }
        }

        /// <summary>
        /// Moves an existing registration to another version of its package in one transaction. The
        /// registration row gets the new package id, then each activity row's object id is
        /// remapped. The new package id is cached only after the commit. BuildScormObjectMap runs
        /// first and throws for incompatible versions, before anything is written.
        /// </summary>
        private void AssignVersion(ExternalRegistrationId existingReg, int newVersion) {
            ExternalPackageId oldPackageId = Integration.Implementation.GetExternalPackageIdFromExternalRegId(ExternalRegistration, ExternalConfig, true);
            ExternalPackageId newPackageId = oldPackageId.CreateVersionlessCopy();
            newPackageId.VersionId = newVersion;

            IDictionary<string, string> idMap = BuildScormObjectMap(oldPackageId, newPackageId);
            IDataHelper dh = ExternalConfig.CreateDataHelper();
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // Update ScormRegistration to point at new ScormPackage
            SimpleQueryHelper queryHelper = SimpleQueryHelper.GetTenantQueryHelper(schemaPrefix, dh, "ScormRegistration", ExternalConfig.EngineTenant.Id);

            IList<SPParam> paramsToMatch = new List<SPParam>();
            foreach (SPParam param in existingReg.BuildSPParams()) {
                paramsToMatch.Add(param);
            }

            IList<SPParam> toUpdate = new List<SPParam>();
            string scormPackageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(newPackageId, ExternalConfig);
            toUpdate.Add(new EngineSPParam("scorm_package_id", scormPackageId));

            string sql = string.Format(@"UPDATE {0}ScormActivity
                                    SET scorm_object_id = @new_scorm_object_id
                                    WHERE scorm_object_id = @scorm_object_id AND engine_tenant_id = @engine_tenant_id
                                    AND scorm_registration_id = @scorm_registration_id", schemaPrefix);

            try {
                SPParam engineTenantParam = new EngineSPParam("@engine_tenant_id", ExternalConfig.EngineTenant.Id);
                dh.BeginTransaction();

                // The registration row is matched on the registration's own parameters and gets
                // the new SCORM package id.
                queryHelper.Update(paramsToMatch, toUpdate);

                // One update per mapped object, scoped by tenant and registration, replaces the
                // old object id with the new one.
                foreach (string oldId in idMap.Keys) {
                    ArrayList upsertParams = new ArrayList();
                    upsertParams.Add(engineTenantParam);
                    upsertParams.Add(new EngineSPParam("scorm_object_id", oldId));
                    upsertParams.Add(new EngineSPParam("scorm_registration_id", existingReg.GetScormRegistrationId(ExternalConfig)));
                    // The renamed parameter supplies @new_scorm_object_id for the SET clause,
                    // while the plain scorm_object_id parameter matches the old value.
                    upsertParams.Add(EngineSPParam.CreateRenamedParameter("scorm_object_id", "new_scorm_object_id", idMap[oldId]));

                    dh.ExecuteSQLNonQuery(sql, upsertParams);
                }

                dh.Commit();
                // The id is cached only after a successful commit, so a failed switch leaves the
                // cached package id unchanged.
                existingReg.CacheExternalPackageId(newPackageId);
            } finally {
                // The transaction is still open only if an exception came before Commit. The
                // rollback then undoes the partial updates, and the exception keeps propagating.
                if (dh.InsideTransaction) {
                    dh.Rollback();
                }
            }

            Logger.InfoFormat("Switched registration {0} to the latest package version ({1}).", existingReg, newPackageId);
        }

        /// <summary>
        /// Maps each object id of the old package version to the object id of the item with the
        /// same identifier in the new version. Example: old {A: o1, B: o2} and new {A: n1, B: n2}
        /// give {o1: n1, o2: n2}. The packages must have equal item counts, and every old item must
        /// exist in the new one; otherwise it throws.
        /// </summary>
        private IDictionary<string, string> BuildScormObjectMap(ExternalPackageId oldPkgId, ExternalPackageId newPkgId) {

            IDataHelper dh = ExternalConfig.CreateDataHelper();
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            String oldId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(oldPkgId, ExternalConfig);
            String newId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(newPkgId, ExternalConfig);

            ArrayList sqlParams = new ArrayList();
            sqlParams.Add(new EngineSPParam("@engine_tenant_id", ExternalConfig.EngineTenant.Id));
            string[] ids = new string[2] { oldId, newId };
            for (int i = 0; i < ids.Length; ++i) {
                sqlParams.Add(EngineSPParam.CreateRenamedParameter("scorm_package_id", "pkg" + i, ids[i]));
            }

            string sql = string.Format(
                @"SELECT scorm_package_id, item_identifier, so.scorm_object_id
                            FROM {0}ScormObject so
                            INNER JOIN {0}ScormObjectIdentifiers soi
                                ON soi.engine_tenant_id = so.engine_tenant_id AND soi.scorm_object_id = so.scorm_object_id
                            WHERE so.engine_tenant_id = @engine_tenant_id AND (scorm_package_id = @pkg0 OR scorm_package_id = @pkg1);",
                schemaPrefix);

            // returns one row for each SCO in either package, each row contains columns: scorm_package_id, item_identifier, scorm_object_id
            DbRow[] results = dh.ExecuteSQLReturnDbRows(sql, sqlParams);

            // ItemId -> ObjectId lookup tables for each package
            IDictionary<string, string>
                oldPkgObjs = new Dictionary<string, string>(),
                newPkgObjs = new Dictionary<string, string>();

            // We're given intermixed results from the two packages, but don't know which row goes where.
            foreach (DbRow row in results) {
                string pkgId = row.GetString(0), itemId = row.GetString(1), scoId = row.GetString(2);

                // Only the two package ids are queried, so any row not from the old package
                // belongs to the new one. A duplicate item identifier within one package makes
                // Dictionary.Add throw.
                IDictionary<string, string> dict = pkgId.Equals(oldId) ? oldPkgObjs : newPkgObjs;

                dict.Add(itemId, scoId);
            }

            // Now we build up a dictionary keyed on old scorm_object_ids with new scorm_object_ids as values
            IDictionary<string, string> idMap = new Dictionary<string, string>();

            // Assert that packages are identical in size.
            if (oldPkgObjs.Count != newPkgObjs.Count) {
                throw new InvalidOperationException(
                    string.Format("{0} and {1} have a different number of ScormObjects and are therefore incompatible.", oldPkgId, newPkgId)
                );
            }

            // Assert that newPkg has all SCOs of oldPkg
            foreach (string key in oldPkgObjs.Keys) {
                if (newPkgObjs.ContainsKey(key)) {
                    idMap.Add(oldPkgObjs[key], newPkgObjs[key]);
                } else {
                    throw new InvalidOperationException(
                        string.Format("Package {0} has an item {1}, but {2} does not, so they are incompatible.", oldPkgId, key, newPkgId)
                    );
                }
            }

            return idMap;
        }

        private void SetCurrentPhase(string phase) {
            // The standard is read at each call. Phases before the package is loaded are therefore
            // tagged as UNKNOWN, and later ones with the package's standard.
            phaseContext = GetNextPhaseContext(phase, LearningStandard, phaseContext);
        }

        private static bool IsNoop(string url) {
            // Null, empty, or starting with "noop" (case-sensitive) counts as no exit URL.
            return string.IsNullOrEmpty(url) || url.StartsWith("noop");
        }

        private static bool UseSignedConcurrentLaunchUrl(ExternalConfiguration externalConfig) {
            // Only whether ApiTokenSecret is provided is checked, not its value. The same test
            // chooses the signed redirect and enforces the jwt on the warning page, so both sides
            // agree.
            return externalConfig.Settings.IsSettingProvided("ApiTokenSecret");
        }

        /// <summary>
        /// Values for the generated launch script. The constructor's defaults remain for frameset
        /// launches, where BuildLaunchResponse skips the copy from PackageProperties. PlayerUrl
        /// stays null until GetPlayerUrl sets it.
        /// </summary>
        private class ScpRequiredProperties {
            public ScpRequiredProperties() {
                PlayerLaunchType = new LaunchType(LaunchTypeValue.FRAMESET);
                PreventWindowResize = false;
                PreventRightClick = false;

                RequiredWidth = 0;
                RequiredHeight = 0;
                RequiredFullScreen = false;

                DesiredWidth = 0;
                DesiredHeight = 0;
                DesiredFullScreen = false;

                ShowCourseStructure = true;
                CourseStructureStartsOpen = true;
                CourseStructureWidth = 300;
                ShowNavBar = true;
                ShowTitleBar = true;

                // Placed unchanged into the window.open feature strings, so it must stay a valid
                // feature value such as "yes" or "no".
                ShowToolbar = "yes";
                ExitUrl = "";
            }

            public string PlayerUrl { get; set; }
            public LaunchType PlayerLaunchType { get; set; }
            public bool PreventWindowResize { get; set; }
            public bool PreventRightClick { get; set; }

            public int RequiredWidth { get; set; }

            public int RequiredHeight { get; set; }

            public bool RequiredFullScreen { get; set; }

            public int DesiredWidth { get; set; }

            public int DesiredHeight { get; set; }

            public bool DesiredFullScreen { get; set; }

            public bool ShowCourseStructure { get; set; }

            public bool CourseStructureStartsOpen { get; set; }

            public int CourseStructureWidth { get; set; }

            public bool ShowNavBar { get; set; }

            public bool ShowTitleBar { get; set; }

            public string ShowToolbar { get; set; }

            public string ExitUrl { get; set; }
        }
    }
}
