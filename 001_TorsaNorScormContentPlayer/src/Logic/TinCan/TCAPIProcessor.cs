/*
 * Serves xAPI (Tin Can) HTTP requests for a learning record store. doProcessRequest gates on the
 * xAPI setting, answers CORS preflight, unpacks alternate-syntax bodies, normalizes the URL to a
 * resource path and resolves the protocol version. Version 0.9 is handed to a separate V09
 * processor; other versions build a TCAPIContext, authenticate through OAuth or the Authorization
 * header, optionally attach a cmi5 session, and then DispatchRequest routes by path prefix to one
 * handler. Handlers return a JSON string (sent as 200), null (sent as 204), or a skip directive
 * when they wrote the response themselves. Per-request fields (method, version, context, config,
 * normalizedRequestUrl, ieMode) are set in doProcessRequest and read by every handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Globalization;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
    /// <summary>
    /// Extends TCAPIProcessorBase. The virtual members GetRequestVersion, DispatchRequest,
    /// GetMethods, PathPrefix and ParseEndPointExtraInformation let a subclass change version
    /// detection, routing and endpoint URL parsing without rewriting the request pipeline.
    /// </summary>
    public class TCAPIProcessor : TCAPIProcessorBase {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TCAPIProcessor));
        /// <summary>
        /// Both rewrite parameter names appear in the expected statement-query key sets. Because of
        /// this, a statements GET that carries them is accepted rather than treated as having
        /// unexpected parameters.
        /// </summary>
        public const String RewriteParameter = "cyririoRewrite";
        public const String ReportingRewriteParameter = "cyririoReportingRewrite";

        /// <summary>
        /// Resource path suffixes that NormalizeRequestUrl matches when multiple endpoints are
        /// enabled. The first entry, in this order, that the path ends with wins, and whatever
        /// precedes it becomes endpoint extra information.
        /// </summary>
        private String[] METHODS = { METHOD_ABOUT, METHOD_CONTENT, METHOD_STATEMENTS, METHOD_ACTIVITIES, METHOD_ACTIVITIES_STATE, METHOD_ACTIVITIES_PROFILE,
            METHOD_ACTORS, METHOD_ACTORS_PROFILE, METHOD_EXTENDED, "OAuth/initiate", "OAuth/token", "OAuth/authorize" };
        /// <summary>
        /// Normalized-URL prefixes that RequestIsUnprotectedMethod lets through without any
        /// authentication.
        /// </summary>
        private String[] UNPROTECTED_METHODS = { METHOD_ABOUT, METHOD_CONTENT };

        /// <summary>
        /// Created on first read of Converter and then reused for the rest of this instance's life.
        /// </summary>
        private JsonConverter _converter;

        /// <summary>
        /// Chosen by BuildStatementQueryObject when statementId or voidedStatementId is present, so
        /// a single-statement fetch accepts only these keys.
        /// </summary>
        private static string[] StatementQueryExpectedParameterKeysStatementOrVoided = { "format", "attachments", "statementId", "voidedStatementId", RewriteParameter, ReportingRewriteParameter};
        /// <summary>
        /// Chosen for filtered statement queries, when neither statementId nor voidedStatementId is
        /// given.
        /// </summary>
        private static string[] StatementQueryExpectedParameterKeysQuery = { "agent", "verb", "activity", "registration", "related_activities", "related_agents", "since", "until", "limit", "format", "attachments", "ascending", "continueToken", RewriteParameter, ReportingRewriteParameter };
        private const string METHOD_ACTORS = "agents";
        private const string METHOD_ACTORS_PROFILE = "agents/profile";



        /// <summary>
        /// Built lazily from the current version and config.Settings, with strict parsing. It must
        /// first be read only after doProcessRequest has set version and config. Once cached, later
        /// changes to version do not change the converter.
        /// </summary>
        protected override JsonConverter Converter {
            get {
                if (_converter == null) {
                    var options = new JsonConverterXapiOptions(version, config.Settings);
                    options.Strict = true;

                    // Convert always to client's version because it's coming from the LRS - which can only ever be the client's version.
                    _converter = TinCanJsonConverter.GetInstanceForVersion(options);
                }
                return _converter;
            }
        }

        /// <summary>
        /// Assigned only on the version 1.x path. It stays unset for about, OPTIONS and 0.9
        /// requests handled by this instance.
        /// </summary>
        protected TCAPIContext context;
        protected TinCanVersion version;

        /// <summary>
        /// Order matters here. Parameters are noted and the URL is normalized before anything reads
        /// them, the feature gate comes next, then the method is resolved (including alternate
        /// syntax) and upper-cased. After that, about is answered, or the version is chosen, and
        /// then authentication runs. Dispatch happens last, and CheckNoExtraParameters runs only
        /// after the handler has read everything it uses.
        /// </summary>
        protected override void doProcessRequest(string requestUrl, HttpRequest request, HttpResponse response) {
            Logger.DebugFormat("Processing method {0} on URL {1}", request.HttpMethod, requestUrl);

            this.request = request;
            this.response = response;

            NoteAllParameters(request);

            // Every routing decision after this point (the DELETE rules, the OAuth check,
            // unprotected methods, DispatchRequest) uses this value, not the raw URL.
            normalizedRequestUrl = NormalizeRequestUrl(requestUrl);

            // The gate is checked before any method handling, so a disabled installation answers
            // every request, including OPTIONS preflight, with Forbidden.
            var xapi = ConfigurationManager.GetSystemSettings().XapiEnabled;
            if (!xapi) {
                throw new ForbiddenException("Tin Can API functionality is not enabled/licensed by this installation");
            }

            if (request.HttpMethod.ToUpperInvariant().Equals("OPTIONS")) // Should never be ie mode - because OPTIONS is not a real browser http verb
            {
                // Preflight only adds CORS headers. It performs no authentication and writes no
                // body here.
                var tcContext = BuildContext();
                AddCrossOriginHeaders(tcContext.ExternalConfiguration);
            }
            else {
                // A method value on the query string marks the alternate request syntax. When it
                // is absent, the real HTTP verb is used.
                method = GetParamValue("method");

                var contentType = GetRequestHeader("Content-Type");

                if (string.IsNullOrEmpty(method)) {
                    method = request.HttpMethod;
                    // A form-encoded body only makes sense in alternate syntax, where the form
                    // fields carry the parameters. Without a method parameter, such a request is
                    // rejected with 400.
                    if (!string.IsNullOrEmpty(contentType) && contentType.StartsWith("application/x-www-form-urlencoded")) {
                        throw new HttpException((int)HttpStatusCode.BadRequest, "Requests with Content-Type application/x-www-form-urlencoded must include the intended method in the query string");
                    }
                }
                // IE Mode is engaged
                else {
                    //there's a 'method' in the query string, so it's in "EI" Mode and we allow further processing.
                    if (!string.Equals(request.HttpMethod, "POST")) {
                        // In alternate syntax the real verb must be POST, and the intended verb
                        // comes from the query string. For example, POST with ?method=PUT is
                        // processed as PUT.
                        throw new HttpException((int)HttpStatusCode.BadRequest, "Requests using Alternate Request Syntax (method is provided on query string) must have a HTTP method of POST");
                    }
                    Logger.Info("Handling " + method + " request in \"IE\" Mode");
                    ieMode = true;
                    // Replaces the parameter source with the form fields from the body. Later
                    // GetParamValue calls, including the version and authorization lookups,
                    // therefore see the unpacked values.
                    UnpackIEModeRequestBody();
                }

                // Upper-casing here lets every later comparison against "GET", "PUT", "DELETE" and
                // so on succeed even if the query string gave "put".
                method = method.ToUpperInvariant();

                String urlWithoutParams = requestUrl.Split('?')[0];
                // The about check uses the raw path without its query and without trailing
                // slashes. For example, ".../about/?x=1" matches. It is handled before version
                // parsing, so it works without a version header.
                if (urlWithoutParams.TrimEnd('/').EndsWith(METHOD_ABOUT)) {
                    CheckNoExtraParameters();
                    if (!method.Equals("GET") && !method.Equals("HEAD")) {
                        // The Allow header lists the only verbs about accepts, and it goes out
                        // together with the 405 status.
                        HttpUtil.AddResponseHeader(response, "Allow", "GET, HEAD");
                        HttpUtilities.RespondWithStatus(response, (int)HttpStatusCode.MethodNotAllowed, "Invalid method '" + method + "' for '/about'");
                    }
                    else {
                        // About always answers in the latest version, whatever version the client
                        // asked for, and advertises that version in the response header.
                        version = TinCanVersionHelper.GetLatestVersion();
                        response.AddHeader(TCAPI_VERSION_HEADER_NAME, TinCanVersionHelper.StringValue(version));

                        var tcContext = BuildContext();
                        AddCrossOriginHeaders(tcContext.ExternalConfiguration);

                        // A separate converter is created for the about document, leaving the
                        // cached Converter untouched.
                        var jsonConverter = TinCanJsonConverter.GetInstanceForVersion(version);
                        var aboutDocument = tcContext.TinCanImplementation.About(tcContext);

                        // HEAD gets the same status and content type as GET, but an empty body.
                        HttpUtilities.RespondWithStatus(response, (int)HttpStatusCode.OK,
                            method.Equals("HEAD") ? "" : jsonConverter.SerializeToJSON(aboutDocument, true),
                            MediaTypeConstants.APPLICATION_JSON + CHARSET_UTF8);
                    }
                }
                else {
                    var requestedVersion = GetRequestVersion();
                    if (!TinCanVersionHelper.IsValidTinCanVersion(requestedVersion)) {
                        throw new InvalidArgumentException("Version " + requestedVersion + " is invalid or not supported by this endpoint");
                    }
                    // Example: a request sending "1.0" arrives here as "1.0.0" from
                    // GetRequestVersion. A value that fails IsValidTinCanVersion never reaches
                    // Parse.
                    version = TinCanVersionHelper.Parse(requestedVersion);
                    response.AddHeader(TCAPI_VERSION_HEADER_NAME, TinCanVersionHelper.StringValue(version));

                    // When unpacking produced form fields, they are passed on, so the 0.9
                    // processor sees the same parameters rather than rereading the body that was
                    // already consumed.
                    if (version == 0) { // TinCan 0.9
                        //Send to different TCAPIProcessor implementation
                        var v09Processor = new V09.TCAPIProcessor();
                        if (ieModeVars != null && ieModeVars.Count > 0) {
                            v09Processor.ProcessRequest(requestUrl, request, response, ieModeVars);
                        }
                        else {
                            v09Processor.ProcessRequest(requestUrl, request, response);
                        }
                    }
                    else { //TinCan 1.0 processing (even if there are other more-specific minor versions)
                           //SCORM-15634
                           //Disallow DELETE with all those paths except State compact and Agent and  Activity profile Resource
                           //From TinCan Spec
                           //"DELETE activities/state? -- replaced with "DELETE into activities/state/" + activity_id left-aligned to the first URI segment (i.e. after activities/).
                           //DELETE activities/profile? -- replaced with "DELETE into activities/profile/" + activity_id left-aligned to the first URI segment (i.e. after activities/).
                           //DELETE agents/profile? -- replaced with "DELETE into agents/profile/" + agent left-aligned to the first URI segment (i.e. after agents/)."
                        if (method.Equals("DELETE")) {
                            if (normalizedRequestUrl.StartsWith(METHOD_STATEMENTS)) {
                                throw new HttpException(405, "Method " + method + " not allowed for this request.");
                            }
                            if (normalizedRequestUrl.StartsWith(METHOD_ACTORS) && !normalizedRequestUrl.StartsWith(METHOD_ACTORS_PROFILE)) {
                                throw new HttpException(405, "Method " + method + " not allowed for this request.");
                            }
                            if (normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES) && !normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES_STATE) && !normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES_PROFILE)) {
                                throw new HttpException(405, "Method " + method + " not allowed for this request.");
                            }
                        }

                        // Only the exact lowercase value "true" turns pretty printing on.
                        prettyPrintJson = (string.Equals(GetParamValue("prettyPrint"), "true"));

                        // The context is rebuilt now that version is known. Assigning config is
                        // required before Converter is first read, because the converter options
                        // come from config.Settings.
                        context = BuildContext();
                        context.HttpMethod = method;
                        config = context.ExternalConfiguration;
                        AddCrossOriginHeaders(config);

                        // With process=false, only the version and CORS headers are set and
                        // nothing is written to the body here.
                        if (string.Equals(GetParamValue("process"), "false")) {
                            //some implementations process the request elsewhere (for example to handle asynchronously). 
                            return;
                        }

                        var oauthHandler = new OAuthRequestHandler(normalizedRequestUrl, request, response, context);

                        String responseBody = null;
                        // OAuth handshake endpoints are answered completely by the handler, and
                        // all response writing below is skipped for them.
                        if (oauthHandler.IsOAuthRequest(normalizedRequestUrl)) {
                            oauthHandler.HandleRequest();
                        }
                        else {
                            // Content and about under the normalized URL need no credentials, so
                            // authentication and the cmi5 session lookup are bypassed.
                            if (RequestIsUnprotectedMethod()) {
                                // Unprotected methods, in TincanSpec 1.0 are the About method and the Data Serving Proxy (Content) method.
                                responseBody = DispatchUnprotectedRequest();
                            }
                            else {
                                // Put together the full URL being visited so we can sign the request with the right URL
                                String realBase = Integration.Implementation.TinCanGetEndpointURL(context, HttpUtilities.GetAbsoluteUrlPrefix(request));
                                // Ensures exactly one slash between base and path, so the
                                // signature is checked against the URL the client signed. For
                                // example, base ".../lrs" plus "statements" gives
                                // ".../lrs/statements".
                                realBase = realBase.EndsWith("/") ? realBase : realBase + "/";
                                // A null result means no OAuth credentials were found, and the
                                // code then falls back to the raw Authorization header.
                                OAuth.Authentication auth = oauthHandler.ReadAuthentication(new Logic.OAuth.Message(request, realBase + normalizedRequestUrl));
                                if(auth == null) {
                                     authorization = GetRequestHeader("Authorization");
                                    if (string.IsNullOrEmpty(authorization)) {
                                        // The Basic challenge header is added before the 401 so
                                        // that clients know to send credentials.
                                        response.AddHeader("WWW-Authenticate", "Basic realm=\"Cyririo Engine LRS\"");
                                        throw new UnauthorizedException("Missing authentication header.");
                                    }
                                    auth = new OAuth.Authentication();
                                    auth.AuthorizationHeader = authorization;
                                } else if (!auth.OAuthCredentials.Authorized) {
                                    Logger.DebugFormat("Unauthorized: {0}", auth.OAuthCredentials.AccessToken);
                                    throw new UnauthorizedException("OAuth token not authorized.");
                                } 
                                
                                context.Asserter = Integration.Implementation.TinCanGetAsserter(context, auth);

                                // When the integration allows unauthenticated access, the missing
                                // authority is filled with an account agent named "anonymous" on
                                // the system homepage. Statements then have an authority to
                                // record.
                                if (context.Asserter.Authority == null) {
                                    if (!Integration.Implementation.TinCanAllowUnauthenticatedContext(context)) {
                                        throw new UnauthorizedException("Asserter not defined");
                                    }
                                    Actor anonymous = new Actor();
                                    anonymous.Account = new AgentAccount(Integration.Implementation.GetSystemHomepageUrl(context.ExternalConfiguration), "anonymous");
                                    context.Asserter.Authority = anonymous;
                                }

                                Session cmi5Session = null;
                                // For cmi5 launches, version 0.95 is refused. The session is then
                                // loaded by launch token and attached to the context, and its
                                // LastRequestTime is stamped before dispatch.
                                if (context.Asserter.Authority.__AuthorizationContext.LaunchLearningStandard.IsCmi5()) {
                                    if (version == TinCanVersion.V0_95) {
                                        throw new UnauthorizedException("cmi5 AU credentials must not use version 0.95 communication");
                                    }
                                    cmi5Session = Retrieve.Implementation.GetCmi5Session(context.Asserter.Authority.__AuthorizationContext.LaunchToken, context.ExternalConfiguration);
                                    if (cmi5Session == null) {
                                        throw new UnauthorizedException("cmi5 session not found based on launch credential");
                                    }
                                    context.Cmi5Session = cmi5Session;
                                    cmi5Session.LastRequestTime = DateTime.UtcNow;
                                }


                                // Rejects an oversized request from its declared length before any
                                // handler starts reading the body.
                                ShortCircuitRequestIfWebClientSpecifiesLargerContentLengthThanLrsWillAccept();

                                // Dispatch to the appropriate method, but do NOT send any extra headers/elements/body based
                                //   on what the method itself gives back.
                                responseBody = DispatchRequest();

                                // The session is stored only when dispatch returns normally and
                                // the session is not terminated. An exception from the handler
                                // skips this step.
                                if (cmi5Session != null && !cmi5Session.Terminated) {
                                    Persist.Implementation.StoreCmi5Session(cmi5Session, "TinCan.TCAPIProcessor.doProcessRequest", context.ExternalConfiguration);
                                }
                            }

                            // The handler already wrote status, headers and body itself, so
                            // nothing more may be written.
                            if (String.Equals(responseBody, TCAPI_DIRECTIVE_SKIP_NORMAL_RESPONSE)) {
                                // Something this subclass did said that the body should not be processed in the regular way.
                                return;
                            }

                            // If configured for this web server and if service provider requests keep alive disable it to try and stop TIME_WAIT build-up
                            if (Integration.Implementation.x_ShouldDisableHttpKeepAlive(request)) {
                                response.AddHeader("Connection", "close");
                            }

                            // This runs after dispatch, so every parameter the handler read counts
                            // as expected.
                            CheckNoExtraParameters();

                            // A null body means the handler stored or deleted something and has
                            // nothing to return.
                            if (responseBody == null) {
                                // Respond with a simple 204 - sometimes we stored the document and have nothing to
                                //   send back in the body of the response
                                HttpUtilities.RespondWithStatus(this.response, (int)HttpStatusCode.NoContent, "");
                            }
                            else {
                                // HEAD bodies are blanked here. Handlers such as
                                // ProcessActivitiesRequest can therefore return the GET body
                                // unchanged for HEAD.
                                HttpUtilities.RespondWithStatus(this.response, (int)HttpStatusCode.OK,
                                    method.Equals("HEAD") ? "" : responseBody,
                                    MediaTypeConstants.APPLICATION_JSON + CHARSET_UTF8);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Trusts only the declared Content-Length, and a missing header skips this check. Streamed
        /// multipart reads are separately wrapped in a LimitingInputStream given the same
        /// configured limit.
        /// </summary>
        private void ShortCircuitRequestIfWebClientSpecifiesLargerContentLengthThanLrsWillAccept() {
            String contentLength = HttpUtil.GetRequestHeader(request, HttpUtilities.CONTENT_LENGTH_HEADER);
            if (!string.IsNullOrEmpty(contentLength)) {
                long maxContentLength = GetConfiguredMaxRequestSizeInBytes();
                if (long.Parse(contentLength) > maxContentLength) {
                    throw new LimitExceededException("Specified content length exceeds LRS limit of " + maxContentLength + " bytes");
                }
            }

        }

        /// <summary>
        /// Adds the configured CORS headers first, then fixed method, allowed-header and
        /// exposed-header lists. Example: configured extras ["X-A","X-B"] append ",X-A,X-B" to
        /// Access-Control-Allow-Headers. An empty list appends nothing.
        /// </summary>
        private void AddCrossOriginHeaders(ExternalConfiguration extCfg) {
            AddConfiguredCORSHeadersToResponse(extCfg);

            string extraConfiguredHeadersString = "";
            if (extCfg.Settings.CORSAdditionalAllowedHeaders.Length > 0) {
                extraConfiguredHeadersString = "," + string.Join(",", extCfg.Settings.CORSAdditionalAllowedHeaders);
            }

            response.AddHeader("Access-Control-Allow-Methods", "HEAD,GET,POST,PUT,DELETE");
            response.AddHeader("Access-Control-Allow-Headers", "Content-Type,Content-Length,Authorization,If-Match,If-None-Match,User-Agent," + TCAPI_VERSION_HEADER_NAME + "," + TCAPI_CONSISTENT_THROUGH_HEADER_NAME + extraConfiguredHeadersString);
            response.AddHeader("Access-Control-Expose-Headers", "ETag,Last-Modified,Cache-Control,Content-Type,Content-Length,WWW-Authenticate," + TCAPI_VERSION_HEADER_NAME + "," + TCAPI_CONSISTENT_THROUGH_HEADER_NAME);
        }

        /// <summary>
        /// The version header wins, then the "version" parameter used by alternate syntax, and 0.9
        /// is the default when both are absent. A bare "1.0" is widened to "1.0.0" before
        /// validation.
        /// </summary>
        protected virtual String GetRequestVersion() {
            String requestVersion = GetRequestHeader(TCAPI_VERSION_HEADER_NAME);
            if (string.IsNullOrEmpty(requestVersion)) {
                requestVersion = GetParamValue("version");
                if (string.IsNullOrEmpty(requestVersion)) {
                    requestVersion = TinCanVersionHelper.StringValue(TinCanVersion.V0_9);
                }
            }
            if ("1.0".Equals(requestVersion))
                requestVersion = "1.0.0";
            return requestVersion;
        }


        /// <summary>
        /// Starts from the integration's configuration and overrides it with the
        /// externalConfiguration parameter when present. It then builds the context for the current
        /// version and parses externalRegistration. For the 1.0 family, the configured post-process
        /// parameter names become expected, and they are passed to post-processing together with
        /// endPointExtraInformation, which NormalizeRequestUrl must already have set.
        /// </summary>
        private TCAPIContext BuildContext() {
            ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();
            String configString = GetParamValue("externalConfiguration");
            if (!string.IsNullOrEmpty(configString)) {
                config.ParseFromString(configString);
            }

            TCAPIContext context = Integration.Implementation.TinCanBuildContext(version, config, false);


            String regString = GetParamValue("externalRegistration");
            if (!string.IsNullOrEmpty(regString)) {
                context.ExternalRegistrationId = Integration.Implementation.GetExternalRegistrationIdObject();
                context.ExternalRegistrationId.ParseFromString(regString);
            }

            // Adding allowed optional extended parameters from configuration
            ICollection<String> expected = null;
            if (TinCanVersionHelper.GetVersionFamily(version) == TinCanVersionFamily.V1_0_x) {
                expected = CollectionUtils.AsCollection<String>(config.Settings.XapiPostProcessContextParameters);
            }

            return Integration.Implementation.TinCanPostProcessContext(context, GetExpectedParameters(expected), endPointExtraInformation);
        }

        /// <summary>
        /// Content requests go to the base class's content handler. An about path under the
        /// normalized URL is served in the negotiated version here, unlike the top-level about
        /// branch, which uses the latest version.
        /// </summary>
        protected string DispatchUnprotectedRequest() {
            if (normalizedRequestUrl.StartsWith(METHOD_CONTENT)) {
                return ProcessContentRequest(context);
            }
            if (normalizedRequestUrl.StartsWith(METHOD_ABOUT)) {
                return ProcessAboutRequest();
            }
            throw new InvalidArgumentException("Request requires authorization or Malformed URL: " + normalizedRequestUrl);
        }

        /// <summary>
        /// Longer prefixes are tested before shorter ones: activities/state and activities/profile
        /// come before activities. If agents/profile were tested after agents, profile requests
        /// would reach ProcessActorsRequest. Each handler runs inside a timer scope that is
        /// disposed when the handler returns or throws.
        /// </summary>
        protected virtual String DispatchRequest() {
            if (normalizedRequestUrl.StartsWith(METHOD_STATEMENTS))
            {
                using (var t = StartxAPIRequestTimer("statements")) { 
                    return ProcessStatementsRequest();
                }
            }
            else if (normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES_STATE))
            {
                using (var t = StartxAPIRequestTimer("activities_state")) { 
                    return ProcessActivityStateRequest();
                }
            }
            else if (normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES_PROFILE))
            {
                using (var t = StartxAPIRequestTimer("activities_profile")) { 
                    return ProcessActivityProfileRequest();
                }
            }
            else if (normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES))
            {
                using (var t = StartxAPIRequestTimer("activities"))
                {
                    return ProcessActivitiesRequest();
                }
            }
            else if (normalizedRequestUrl.StartsWith(METHOD_ACTORS_PROFILE))
            {
                using (var t = StartxAPIRequestTimer("actors_profile"))
                {
                    return ProcessActorProfileRequest();
                }
            }
            else if (normalizedRequestUrl.StartsWith(METHOD_ACTORS))
            {
                using (var t = StartxAPIRequestTimer("actors"))
                {
                    return ProcessActorsRequest();
                }
            }
            else if (normalizedRequestUrl.StartsWith(METHOD_EXTENDED))
            {
                // Adding allowed optional extended parameters from configuration
                ICollection<String> expected = null;
                if (TinCanVersionHelper.GetVersionFamily(version) == TinCanVersionFamily.V1_0_x) {
                    // The "action" and "url" names are added so that extended actions sent through
                    // alternate syntax, where everything arrives as form fields, are not treated
                    // as unexpected. Context post-processing is then repeated with this wider set.
                    expected = CollectionUtils.AsCollection<String>(config.Settings.XapiPostProcessContextParameters);
                    // SCORM-17948 - IE uses posts to send everything, so need to ensure these params are accepted every time
                    expected.Add("action");
                    expected.Add("url");
                }
                Integration.Implementation.TinCanPostProcessContext(context, GetExpectedParameters(expected), endPointExtraInformation);

                using (var t = StartxAPIRequestTimer("extended_actions"))
                {
                    return ProcessExtendedActionsRequest();
                }
            }
            else
            {
                throw new InvalidArgumentException("Malformed URL: " + normalizedRequestUrl);
            }
        }

        /// <summary>
        /// Serialized with the request's negotiated version converter.
        /// </summary>
        private String ProcessAboutRequest() {
            return Converter.SerializeToJSON(context.TinCanImplementation.About(context), prettyPrintJson);
        }

        /// <summary>
        /// Every parameter on the request is passed to the extended action. A null result becomes a
        /// 204 response.
        /// </summary>
        private String ProcessExtendedActionsRequest() {
            object result = context.TinCanImplementation.PerformExtendedAction(context, GetExpectedParameters(null));
            if (Object.ReferenceEquals(result, null)) {
                return null;
            }
            return Converter.SerializeToJSON(result, prettyPrintJson);
        }

        #region Statements
        /// <summary>
        /// Static so that other callers can build a query from any ITCAPIParameters source. Only
        /// the key set matching the query kind is passed on to StatementQueryObject.Create.
        /// </summary>
        public static StatementQueryObject BuildStatementQueryObject(ITCAPIParameters parameters, TinCanVersion version, JsonConverter converter) {
            ICollection<String> expected;
            if (parameters.GetParamValue("statementId") != null || parameters.GetParamValue("voidedStatementId") != null) {
                expected = CollectionUtils.AsCollection<String>(StatementQueryExpectedParameterKeysStatementOrVoided);
            }
            else {
                expected = CollectionUtils.AsCollection<String>(StatementQueryExpectedParameterKeysQuery);
            }
            return StatementQueryObject.Create(version, converter, GetExpectedParameters(expected, parameters));
        }

        /// <summary>
        /// Languages are taken from the request's Accept-Language list in preference order. When
        /// the request gives none, "*" accepts any language in language maps.
        /// </summary>
        private StatementQueryObject BuildStatementQueryObjectFromRequest() {
            StatementQueryObject obj = BuildStatementQueryObject(this, version, Converter);
            String[] languages = HttpUtil.GetUserLanguages(request);
            if (languages == null) {
                obj.LanguagePreferences = new String[] { "*" };
            }
            else {
                obj.LanguagePreferences = CommonFunctions.GetOrderedLanguagePreferences(languages);
            }
            return obj;
        }

        /// <summary>
        /// POST stores one statement or a batch, and must not carry statementId. GET and HEAD query
        /// statements. PUT stores one statement under the required UUID. Content types are trimmed,
        /// lower-cased and matched by prefix, so "application/json; charset=utf-8" counts as JSON.
        /// </summary>
        private String ProcessStatementsRequest() {
            String statementId = GetParamValue("statementId");

            if (method.Equals("POST")) {
                if (statementId != null){
                    throw new HttpException((int)HttpStatusCode.BadRequest, "statementId not allowed in URL when POST method is used");
                } 
                String incomingContentType = GetRequestHeader("Content-Type");
                incomingContentType = incomingContentType != null ? incomingContentType.Trim().ToLowerInvariant() : "";
                if (incomingContentType.StartsWith(MediaTypeConstants.APPLICATION_JSON)) {
                    return StoreStatements(GetRequestBody());
                }
                else if (incomingContentType.StartsWith(MediaTypeConstants.MULTIPART_MIXED)) {
                    if (ieMode) {
                        // Alternate-syntax requests carry form fields, not a raw multipart body,
                        // so attachments cannot be sent that way.
                        throw new HttpException((int)HttpStatusCode.BadRequest, "Attachments cannot be sent with cross origin requests");
                    }
                    MultipartInputStream incoming = GetMultipartStream();
                    String statementsText = GetFirstPartStatementText(incoming);
                    return StoreStatements(statementsText, incoming);
                }
                else {
                    throw new InvalidArgumentException("Unexpected Content-Type specified: " + incomingContentType);
                }
            }
            else if (method.Equals("GET") || method.Equals("HEAD")) {
                // The "T" and "Z" in this format are literal text, so the header is correct only
                // if the integration returns a UTC time.
                response.AddHeader(TCAPI_CONSISTENT_THROUGH_HEADER_NAME, Integration.Implementation.TinCanGetConsistentThroughDate(context).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                StatementQueryObject stmtQueryObj = BuildStatementQueryObjectFromRequest();
                // The query object has already read its parameters at this point, so any other
                // parameter is rejected.
                CheckNoExtraParameters();
                return GetStatements(stmtQueryObj);
            }
            else if (method.Equals("PUT")) {
                if (string.IsNullOrEmpty(statementId)) {
                    throw new MissingArgumentException("statementId");
                }

                // The UUID must be valid before the body is parsed, so a bad id fails without
                // reading the statement.
                if (!ValidationHelper.IsValidUUID(statementId)) {
                    throw new InvalidArgumentException("Request has invalid 'statementId' parameter: '" + statementId + "' is not a proper RFC 4122 UUID.");
                }
                String incomingContentType = GetRequestHeader("Content-Type");
                incomingContentType = incomingContentType != null ? incomingContentType.Trim().ToLowerInvariant() : "";
                if (incomingContentType.StartsWith(MediaTypeConstants.APPLICATION_JSON)) {
                    return StoreStatement(statementId, GetRequestBody(), null);
                }
                else if (incomingContentType.StartsWith(MediaTypeConstants.MULTIPART_MIXED)) {
                    MultipartInputStream incoming = GetMultipartStream();
                    String statementsText = GetFirstPartStatementText(incoming);
                    return StoreStatement(statementId, statementsText, incoming);
                }
                else {
                    throw new InvalidArgumentException("Unexpected Content-Type specified: " + incomingContentType);
                }
            }
            else {
                throw new HttpException((int)HttpStatusCode.MethodNotAllowed, "Method " + method.ToUpperInvariant() + " not supported by statements API");
            }
        }

        /// <summary>
        /// The query runs even for HEAD, so the count and errors match GET, but an empty body is
        /// returned. An empty More is set for limited queries, and a continuation token overrides
        /// it with a relative link. For example, endpoint "/lrs" and token T give
        /// "/lrs/statements?continueToken=T". Attachments switch the response to multipart/mixed
        /// written directly to the output.
        /// </summary>
        private String GetStatements(StatementQueryObject stmtQueryObj) {
            StatementsResult result = context.TinCanImplementation.GetStatements(context, stmtQueryObj);
            
            if ("HEAD".Equals(method)) {
                return "";
            }

            if (stmtQueryObj.Limit > 0) {
                result.More = "";
            }
            if (result.__ContinueToken != null) {
                String moreUrl = CommonFunctions.MakeRelativeUrl(Integration.Implementation.TinCanGetEndpointURL(context,""));
                result.More = moreUrl + (moreUrl.EndsWith("/") ? "" : "/") + METHOD_STATEMENTS + "?continueToken=" + result.__ContinueToken;
            }
            var statement = Converter.SerializeToJSON(result, prettyPrintJson);
			// A single-statement query returns the bare statement, not the result wrapper. This
			// relies on Statements holding at least one entry.
			if (stmtQueryObj.IsSingleStatementQuery()) {
				statement = Converter.SerializeToJSON(result.Statements[0], prettyPrintJson);
			}
            if (result.__Attachments == null) {
                return statement;
            }
            List<AttachmentData> attachments = result.__Attachments;

            // A GUID with its dashes removed gives a 32-character boundary, which is very unlikely
            // to occur inside statement JSON or attachment bytes.
            String mixedBoundary = Guid.NewGuid().ToString().Replace("-", "");
            response.AddHeader(HttpUtilities.CONTENT_TYPE_HEADER, MediaTypeConstants.MULTIPART_MIXED + ";" + MultipartOutputStream.BOUNDARY_OPT + mixedBoundary);
            using (MultipartOutputStream out1 = new MultipartOutputStream(mixedBoundary, HttpUtil.GetResponseOutputStream(response))) {
                IDictionary<String, String> headers = new Dictionary<String, String>();
                byte[] statementBytes = Encoding.UTF8.GetBytes(statement);
                headers[HttpUtilities.CONTENT_TYPE_HEADER] = MediaTypeConstants.APPLICATION_JSON + CHARSET_UTF8;
                headers[HttpUtilities.CONTENT_LENGTH_HEADER] = statementBytes.Length.ToString();
                out1.WriteBoundary();
                out1.WriteHeaders(headers);
                out1.Write(statementBytes, 0, statementBytes.Length);
                // Each part is preceded by a boundary and carries its content type, length, hash
                // and binary transfer encoding. Each attachment stream is closed in finally, even
                // when copying fails partway.
                foreach (AttachmentData attachment in attachments) {
                    try {
                        out1.WriteBoundary();
                        headers.Clear();
                        headers[HttpUtilities.CONTENT_TYPE_HEADER] = attachment.ContentType;
                        headers[HttpUtilities.CONTENT_LENGTH_HEADER] = attachment.Length.ToString();
                        headers[HttpUtilities.ATTACHMENT_HASH_HEADER] = attachment.Sha2;
                        headers[HttpUtilities.CONTENT_TRANSFER_ENCODING_HEADER] = "binary";
                        out1.WriteHeaders(headers);
                        Copier.Copy(attachment.DataInputStream, out1);
                    }
                    finally {
                        attachment.DataInputStream.Close();
                    }
                }
                out1.WriteTerminator();
            }
            // The multipart body is already written, so the normal JSON response must be skipped.
            return TCAPI_DIRECTIVE_SKIP_NORMAL_RESPONSE;
        }

        private String StoreStatements(String statementsText) {
            return StoreStatements(statementsText, null);
        }

        /// <summary>
        /// The request stream is wrapped with the configured maximum size before it is parsed as
        /// multipart, using the boundary from the Content-Type header.
        /// </summary>
        private MultipartInputStream GetMultipartStream() {
            String contentTypeString = GetRequestHeader("Content-Type");
            InputStream detectVersion = new InputStream(new LimitingInputStream(GetConfiguredMaxRequestSizeInBytes(), request.InputStream));
            MultipartInputStream incoming = HttpUtilities.GetMultipartStream(detectVersion, contentTypeString);
            return incoming;
        }

        /// <summary>
        /// Reads only the first part: it skips the preamble, requires a JSON content type on that
        /// part, and returns its body as text. The same stream object is then passed on as the
        /// attachments source for the remaining parts.
        /// </summary>
        public static String GetFirstPartStatementText(MultipartInputStream incoming) {
            incoming.SkipPreamble();
            MemoryOutputStream statements = new MemoryOutputStream();
            IDictionary<String, String> headers = incoming.ReadHeaders();
            if (!headers.ContainsKey(HttpUtilities.CONTENT_TYPE_HEADER) || !headers[HttpUtilities.CONTENT_TYPE_HEADER].StartsWith(MediaTypeConstants.APPLICATION_JSON)) {
                throw new InvalidArgumentException("First part of multipart request must have " + HttpUtilities.CONTENT_TYPE_HEADER + ":" + MediaTypeConstants.APPLICATION_JSON + " header");
            }
            incoming.ReadBodyData(statements);
            return statements.GetAsString();
        }

        /// <summary>
        /// After trimming, a leading "{" means a single statement, which is wrapped in a
        /// one-element array, and a leading "[" means a batch. Anything else is rejected. The
        /// trimmed text is kept in statementsText before parsing. The store result is serialized as
        /// the response body.
        /// </summary>
        private String StoreStatements(String statementsText, MultipartInputStream attachments) {
            if (string.IsNullOrEmpty(statementsText)) {
                throw new MissingArgumentException("statements");
            }
            statementsText = statementsText.Trim();
            this.statementsText = statementsText;
            Statement[] statements;
            if (statementsText.StartsWith("{")) {
                Statement stmt = (Statement)TinCanUtils.GetStringAsObject(Converter, "statement", statementsText, typeof(Statement));
                statements = new Statement[] { stmt };
            }
            else if (statementsText.StartsWith("[")) {
                statements = (Statement[])TinCanUtils.GetStringAsObject(Converter, "statements", statementsText, typeof(Statement[]));
            }
            else {
                throw new InvalidArgumentException("A POST to 'statements' resource must be a statement object or an array of statement objects.");
            }

            CheckNoExtraParameters();
            var result = context.TinCanImplementation.StoreStatements(context, statements, attachments);
            return Converter.SerializeToJSON(result, prettyPrintJson);
        }

        /// <summary>
        /// The URL id is lower-cased and then compared with any id inside the statement, and any
        /// non-null, different id is refused. The URL id is always the one stored. Returns null,
        /// giving a 204.
        /// </summary>
        private String StoreStatement(String statementId, String statementText, MultipartInputStream attachments) {
            statementId = statementId.ToLowerInvariant();
            if (String.IsNullOrEmpty(statementText)) {
                throw new MissingArgumentException("statement");
            }
            statementsText = statementText;

            Statement stmt = (Statement)TinCanUtils.GetStringAsObject(Converter, "statement", statementText, typeof(Statement));
            if (stmt.Id != null && !stmt.Id.Equals(statementId)) {
                throw new InvalidArgumentException("PUT request had statementId parameter conflicting one specified in the statement");
            }
            stmt.Id = statementId;
            CheckNoExtraParameters();
            context.TinCanImplementation.StoreStatements(context, new Statement[] { stmt }, attachments);
            return null;
        }
        #endregion

        #region State Document Resources
        /// <summary>
        /// The agent must parse as an Actor, and a parse failure is rethrown as an invalid argument
        /// carrying the raw value. activityId must be an absolute IRI, and registration, when
        /// present, must be a UUID. stateId may be absent only for GET or DELETE, which address
        /// every matching document.
        /// </summary>
        private String ProcessActivityStateRequest() {
            String agentParam = GetParamValue("agent");
            String stateId = GetParamValue("stateId");
            Actor agent = null;
            try {
                agent = (Actor)TinCanUtils.GetStringAsObject(Converter, "agent", agentParam, typeof(Actor));
            }
            catch (Exception e) {
                throw new InvalidArgumentException("Request has invalid 'agent' parameter: '" + agentParam + "'.", e);
            }
            String activityId = GetParamValue("activityId");
            String registration = GetParamValue("registration");
            if (!AbsoluteUri.IsValid(activityId, true)) {
                throw new InvalidArgumentException("Request has invalid 'activityId' parameter: '" + activityId + "' is not an absolute IRI.");
            }
            if (!String.IsNullOrEmpty(registration) && !ValidationHelper.IsValidUUID(registration)) {
                throw new InvalidArgumentException("Request has invalid 'registration' parameter: '" + registration + "' is not a proper RFC 4122 UUID.");
            }
            if (String.IsNullOrEmpty(stateId) && !method.Equals("GET") && !method.Equals("DELETE")) {
                throw new InvalidArgumentException("'stateId' parameter is null or empty and the HTTP method is not GET or DELETE.\r\n" +
                    "'stateId' can be null only on 'multiple document GET' and 'multiple document DELETE' operations.");
            }

            return ProcessDocumentRequest(GetParamValue("stateId"), new StateContext(activityId, agent, registration));
        }
        #endregion

        #region Activity Profile Resources
        /// <summary>
        /// profileId may be absent only for GET, which lists ids. activityId must be an absolute
        /// IRI.
        /// </summary>
        private String ProcessActivityProfileRequest() {
            String activityId = GetParamValue("activityId");
            String profileId = GetParamValue("profileId");

            if (String.IsNullOrEmpty(profileId) && !method.Equals("GET")) {
                throw new InvalidArgumentException("'profileId' parameter is null or empty and the HTTP method is not GET.\r\n" +
                    "'profileId' can be null only on 'multiple document GET' operations.");
            }

            if (!AbsoluteUri.IsValid(activityId, true)) {
                throw new InvalidArgumentException("Request has invalid 'activityId' parameter: '" + activityId + "' is not an absolute IRI.");
            }
            return ProcessDocumentRequest(profileId, new ActivityProfileContext(activityId));
        }

        /// <summary>
        /// Read-only resource. For HEAD, the serialized activity is blanked later at response time.
        /// </summary>
        private String ProcessActivitiesRequest() {
            if (!method.Equals("GET") && !method.Equals("HEAD")) {
                throw new HttpException((int)HttpStatusCode.MethodNotAllowed, "Method " + method + " not valid for given URL");
            }

            String activityId = GetParamValue("activityId");
            return Converter.SerializeToJSON(context.TinCanImplementation.GetActivity(activityId), prettyPrintJson);
        }
        #endregion

        #region Actor Profiles
        /// <summary>
        /// TinCanUtils validates the agent before the profileId rule is applied. Only GET may omit
        /// profileId, in which case it lists ids.
        /// </summary>
        private String ProcessActorProfileRequest() {
            String profileId = GetParamValue("profileId");

            Actor actor = TinCanUtils.GetValidAgentParam(Converter,GetParamValue("agent"));

            if (string.IsNullOrEmpty(profileId) && !method.Equals("GET")) {
                throw new InvalidArgumentException("'profileId' parameter is null or empty and the HTTP method is not GET.\r\n" +
                    "'profileId' can be null only on 'multiple document GET' operations.");
            }

            return ProcessDocumentRequest(profileId, new ActorProfileContext(actor));
        }

        /// <summary>
        /// Read-only resource that returns the combined person object for the agent.
        /// </summary>
        private String ProcessActorsRequest() {
            if (!method.Equals("GET") && !method.Equals("HEAD")) {
                throw new HttpException((int)HttpStatusCode.MethodNotAllowed, "Method " + method + " not valid for given URL");
            }

            Actor actor = TinCanUtils.GetValidAgentParam(Converter,GetParamValue("agent"));
            return Converter.SerializeToJSON(context.TinCanImplementation.GetActor(context, actor), prettyPrintJson);
        }

        #endregion

        #region Documents API

        /// <summary>
        /// One shared path serves state, activity profile and agent profile documents. The
        /// documentContext decides which store is used. documentId null or empty selects the
        /// multi-document forms: an id list for GET, and delete-all for DELETE.
        /// </summary>
        private String ProcessDocumentRequest(String documentId, DocumentContext documentContext) {
            Logger.DebugFormat("{0} document : {1}", new object[] { method, documentId });
            String since = GetParamValue("since");

            // ordering is important here, we want to make sure we've read all of the
            // parameters for the request, because otherwise we have a problem with 
            // DELETE
            CheckNoExtraParameters();
            NullableDateTime sinceDate = null;
            if (!String.IsNullOrEmpty(since)) {
                // since is parsed as an ISO time and only restricts the id list.
                sinceDate = new NullableDateTime(ParserUtil.GetDateTimeFromIsoTimeString(since));
            }

            if (method.Equals("GET") || method.Equals("HEAD")) {
                if (!String.IsNullOrEmpty(documentId)) {
                    Document doc = context.TinCanImplementation.GetDocument(context, documentContext, documentId);
                    // ETag is the quoted content hash and Last-Modified is in RFC 2822 form.
                    // Clients use the ETag in If-Match on later writes. HEAD sends the same
                    // headers with a zero-length body.
                    response.AddHeader("Last-Modified", doc.Updated.ToString(RFC2822_DATE_FORMAT, CultureInfo.InvariantCulture));
                    response.AddHeader("Cache-Control", "no-cache");
                    response.AddHeader("ETag", "\"" + doc.ContentHash + "\"");

                    if(method.Equals("HEAD")) {
                        HttpUtil.RespondWithBytes(response, doc.ContentType, new byte[0]);
                    } else {
                        HttpUtil.RespondWithBytes(response, doc.ContentType, doc.Contents);
                    }
                    return TCAPI_DIRECTIVE_SKIP_NORMAL_RESPONSE;
                }
                else {
                    return Converter.SerializeToJSON(context.TinCanImplementation.GetDocumentIds(context, documentContext, sinceDate), prettyPrintJson);
                }
            }
            else if (method.Equals("PUT")) {
                // PUT replaces the document. The If-Match value has its quotes removed, and
                // If-None-Match is reduced to a flag that is true only for "*".
                String eTag = GetIfMatchesETag(request);
                bool noneMatches = NoneMatchesHeaderIsAll(request);
                Document doc = new Document();
                doc.Context = documentContext;
                doc.Id = documentId;
                doc.ContentType = GetRequestHeader("Content-Type");
                doc.Contents = GetRequestBodyAsBytes();
                context.TinCanImplementation.SaveDocument(context, doc, eTag, noneMatches);
                return null;
            }
            else if (method.Equals("POST") && (version != TinCanVersion.V0_9) && (version != TinCanVersion.V0_95)) {
                String eTag = GetIfMatchesETag(request);
                bool noneMatches = NoneMatchesHeaderIsAll(request);
                Document doc = new Document();
                doc.Context = documentContext;
                doc.Id = documentId;
                doc.ContentType = GetRequestHeader("Content-Type");
                doc.Contents = GetRequestBodyAsBytes();
                context.TinCanImplementation.MergeDocument(context, doc, eTag, noneMatches);
                return null;
            }
            else if (method.Equals("DELETE")) {
                if (!string.IsNullOrEmpty(documentId)) {
                    context.TinCanImplementation.DeleteDocument(context, documentContext, documentId);
                }
                else {
                    context.TinCanImplementation.DeleteDocuments(context, documentContext);
                }
                return null;
            }
            else {
                throw new HttpException((int)HttpStatusCode.MethodNotAllowed, "Method " + method + " not supported");
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Parses the POST body as form fields, reading no more than the configured limit, and
        /// falls back to the query string when the body yields none. Any read or parse failure
        /// becomes an invalid-argument error. A content field with no Content-Type field is labeled
        /// JSON. A form-encoded content field is expanded into extra fields.
        /// </summary>
        private void UnpackIEModeRequestBody() {
            try {
                ieModeVars = HttpUtil.ParseQueryString(HttpUtil.GetRequestBody(request, GetConfiguredMaxRequestSizeInBytes()));
            }
            catch (Exception e) {
                Logger.Info("Error retrieving request body in UnpackIEModeRequestBody() - ", e);
                throw new InvalidArgumentException("Request body was unavailable or malformed");
            }
            // Fall back to querystring rather than request body if they exist
            if (ieModeVars.Count == 0) {
                ieModeVars = HttpUtilities.GetRequestVars(request);
            }

            var bodyContentType = GetParamValue(HttpUtilities.CONTENT_TYPE_HEADER);
            var content = GetParamValue("content");

            // Defaults body type
            if (bodyContentType == null && !string.IsNullOrEmpty(content)) {
                ieModeVars[HttpUtilities.CONTENT_TYPE_HEADER] = MediaTypeConstants.APPLICATION_JSON + CHARSET_UTF8;
            }

            // Content may be different than the request message, so check it again
            if (!string.IsNullOrEmpty(content) && string.Equals(bodyContentType, MediaTypeConstants.APPLICATION_FORM_URLENCODED)) {
                try {
                    // Example: content "a=1&b=2" adds a and b to ieModeVars, replacing any fields
                    // already there with those names. Parse errors are logged and the existing
                    // fields are kept.
                    if (!string.IsNullOrEmpty(content) && content.Contains("=")) {
                        IDictionary contentVars = HttpUtil.ParseQueryString(content);
                        foreach (string k in contentVars.Keys) {
                            ieModeVars[k] = contentVars[k];
                        }
                    }
                }
                catch (Exception e) {
                    Logger.Error("Error occurred unpacking request variables in IE mode in TCAPIProcessor", e);
                }
            }

            StringBuilder unpackedIEVars = new StringBuilder("Unpacked IE vars:" + Environment.NewLine);
            foreach (string k in ieModeVars.Keys) {
                // The authorization value is masked in the log. The key comparison ignores case,
                // so "Authorization" and "authorization" are both hidden.
                unpackedIEVars.Append(k + " = " + (k.ToLowerInvariant().Equals("authorization") ? "**********" : ieModeVars[k]) + " & ");
            }
            Logger.Info(unpackedIEVars.ToString());
        }


        /// <summary>
        /// Uses this request as the parameter source for the base class's static helper.
        /// </summary>
        private IDictionary GetExpectedParameters(ICollection<String> expected) {
            return TCAPIProcessorBase.GetExpectedParameters(expected, this);
        }

        /// <summary>
        /// Matched by prefix, so "content/anything" is unprotected as well as "content" itself.
        /// </summary>
        protected bool RequestIsUnprotectedMethod() {
            bool unprotectedMethod = false;
            foreach (String um in UNPROTECTED_METHODS) {
                if (normalizedRequestUrl.StartsWith(um)) {
                    unprotectedMethod = true;
                    break;
                }
            }
            return unprotectedMethod;
        }

        /// <summary>
        /// Collapses repeated slashes and drops everything up to and including PathPrefix. Without
        /// multiple endpoints, the remainder is returned with its query string. With them, a
        /// trimmed copy (no query, cut after "/content/", no trailing slash) is matched against
        /// GetMethods. Example: remainder "t1/statements?x=1" stores extra info "t1" and returns
        /// "statements?x=1".
        /// </summary>
        private String NormalizeRequestUrl(String requestUrl) {
            requestUrl = Regex.Replace(requestUrl, "/+", "/");
            int xapiIndex = requestUrl.IndexOf(PathPrefix);
            requestUrl = requestUrl.Substring(xapiIndex + PathPrefix.Length);

            String returnUrl = requestUrl;

            // fix up a url in the case where a specific registration has been overridden in the view request
            if (returnUrl.Contains("?")) {
                returnUrl = returnUrl.Substring(0, returnUrl.IndexOf('?'));
            }

            // fix up a url in the case where a specific registration/sco has been overridden in the view request
            String contentSegment = "/" + METHOD_CONTENT + "/";
            if (returnUrl.Contains(contentSegment) && !returnUrl.EndsWith(contentSegment)) {
                returnUrl = returnUrl.Substring(0, returnUrl.IndexOf(contentSegment) + contentSegment.Length);
            }

            while (returnUrl.EndsWith("/"))
                returnUrl = returnUrl.Substring(0, returnUrl.Length - 1);

            if (Integration.Implementation.TinCanUseMultipleEndpoints()) {
                // This loop variable is a path suffix and shadows the request method field only
                // inside the loop.
                foreach (String method in GetMethods()) {
                    if (returnUrl.EndsWith(method)) {
                        int methodIndex = returnUrl.LastIndexOf(method);
                        // Subtracting one drops the slash before the method. Math.Max keeps the
                        // length at zero when the method starts the path, which yields an empty
                        // extra info.
                        ParseEndPointExtraInformation(requestUrl.Substring(0, Math.Max(methodIndex - 1, 0)));
                        return requestUrl.Substring(methodIndex);
                    }
                }
                throw new InvalidArgumentException("Malformed URL (unrecognized method end of path):" + requestUrl);
            }

            return requestUrl;
        }

        /// <summary>
        /// The stored value is later passed to TinCanPostProcessContext by BuildContext and by the
        /// extended-actions route.
        /// </summary>
        protected virtual void ParseEndPointExtraInformation(String extraInfo) {
            this.endPointExtraInformation = extraInfo;
        }

        protected virtual String PathPrefix {
            get {
                return TCAPIProcessorBase.GetXAPIUrlPrefix();
            }
        }

        protected virtual String[] GetMethods() {
            return METHODS;
        }

        /// <summary>
        /// Only an exact "*" counts as true. A list of ETags returns false.
        /// </summary>
        private bool NoneMatchesHeaderIsAll(HttpRequest request) {
            String noneMatches = GetRequestHeader("If-None-Match");
            if (string.IsNullOrEmpty(noneMatches)) {
                return false;
            }
            return noneMatches.Equals("*");
        }

        /// <summary>
        /// Removes one surrounding pair of quotes, so "\"abc\"" becomes "abc" and can be compared
        /// with the stored content hash. A missing or empty header gives null.
        /// </summary>
        private String GetIfMatchesETag(HttpRequest request) {
            String eTag = GetRequestHeader("If-Match");
            if (string.IsNullOrEmpty(eTag)) {
                return null;
            }
            if (eTag.StartsWith("\"")) {
                eTag = eTag.Substring(1);
            }
            if (eTag.EndsWith("\"")) {
                eTag = eTag.Substring(0, eTag.Length - 1);
            }
            return eTag;
        }

        private String GetConcurrencyControlRequiredMessage() {
            return "Profile was attempted to be set without using concurrency control. " +
            "To safely update profile information, please fetch the current state, and resubmit your update request " +
            "with a hex string representation of the SHA1 hash of the current state in the \"If-Match\" header as per the " +
            "TinCan API specification.";
        }

        /// <summary>
        /// In cloud environments, URLs are often heavily rewritten and obfuscated by
        /// internal load balancers, internal naming schemes, etc.  So for the benefit
        /// of cloud environments which may not be able to build proper external-facing
        /// endpoint URLs that include full paths and parameters, this allows for setting
        /// the normalized request URL manually.
        /// 
        /// This allows cloud-initiated APIs to go through the authentication part and
        /// part of the normal request dispatch processing, which uses relative URLs.
        /// 
        /// Use of this is rare, and should largely be limited to cloud-based integrations
        /// that uses this TinCanProcessor class.
        /// </summary>
        public string NormalizedUrl {
            get { return normalizedRequestUrl; }
            // doProcessRequest overwrites this value during normalization. A value set by a caller
            // therefore affects only calls made after processing begins, or calls to the dispatch
            // methods made directly.
            set { normalizedRequestUrl = value; }
        }

        /// <summary>
        /// Returns the context built on the 1.x path, which is unset until that path has run.
        /// </summary>
        protected override TCAPIContext LatestVersionContext {
            get {
                return context;
            }
        }
        #endregion
    }
}
