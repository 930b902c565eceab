/*
 * Handles the dispatch HTTP endpoint. It reads the `methodName` parameter, adds no-cache and CORS
 * headers, and answers an OPTIONS preflight with 204. Every other request is routed by the parsed
 * `DispatchRequestType` to one of five private handlers. A launch takes two steps:
 * `PreLaunchConfiguration` checks the dispatch id and launch secret and returns a short-lived
 * signed launch token, then `Launch` accepts that token (or a query-string secret) and either
 * redirects to the launch URL or renders an HTML error page. The other handlers serve registration
 * polling and pass scores to LTI reporters. Any exception from any handler is caught in `Process`,
 * converted to an HTTP status, logged, and its message written as the response body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using com.torsanor.scormengine.dispatch.db;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.Engine.api.implementation.dispatch;
using LaunchPageImplementation = TorsaNor.Engine.api.implementation.LaunchPageImplementation;
using LaunchPageResponse = TorsaNor.Engine.api.implementation.LaunchPageResponse;
using Integration = TorsaNor.ScormContentPlayer.Logic.Integration;
using dispatchModel = com.torsanor.scormengine.dispatch.model;
using System.Net;

namespace com.torsanor.scormengine.dispatch
{
    public static class DispatchRequestProcessor
    {
        /// <summary>
        /// Forwards to `ScormEngineManager.Implementation` on every access, so each call uses
        /// whatever implementation is current at that moment instead of a copy taken at class load.
        /// </summary>
        private static IScormEngineManagerImplementation ScormEngineManagerImplementation => ScormEngineManager.Implementation;
        // token subject for launched dispatch
        private const string SubjectKey = "sub";

        // token value for subject for launched dispatch
        private const string SubjectValue = "dispatch_launch_token";
        
        // Request header key for dispatch ID
        private const string HeaderId = "EngineDispatchId";

        // Request header key for dispatch launch secret
        private const string HeaderLaunchSecret = "EngineDispatchLaunchSecret";

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DispatchRequestProcessor));

        /// <summary>
        /// One shared instance serves every launch request.
        /// </summary>
        private static readonly LaunchPageImplementation Implementation = new LaunchPageImplementation();
        
        /// <summary>
        /// Built again on each read from the current system settings, as the dispatch base URL
        /// followed by "/DispatchRequest" and the platform's page extension.
        /// </summary>
        public static string Url
        {
            get
            {
                ISystemSettings systemSettings = ConfigurationManager.GetSystemSettings();

                return systemSettings.DispatchBaseUrl + "/DispatchRequest" + PlatformInfo.getCosmeticPageExtension();
            }
        }

        public static void Process(HttpRequest Request, HttpResponse Response)
        {
            try
            {
                // Read before the OPTIONS check but used only afterwards, so a preflight does not
                // need a `methodName`.
                string methodName = HttpUtil.GetParamValue(Request, "methodName");

                // add no cache request header
                Response.AddHeader("Cache-Control", "no-cache");

                // adding CORS headers (doing it here because OPTIONS does not hit the API filters)
                Response.AddHeader("Access-Control-Allow-Origin", "*");
                Response.AddHeader("Access-Control-Allow-Methods", "GET");
                Response.AddHeader("Access-Control-Allow-Headers", "Content-Type,EngineDispatchId,EngineDispatchLaunchSecret");
                Response.AddHeader("Access-Control-Allow-Credentials", "true");
                // The preflight returns here, before method parsing, so it gets the CORS headers
                // and a 204 with no body.
                if (Request.HttpMethod == "OPTIONS")
                {
                    HttpUtilities.RespondWithStatus(Response, (int)HttpStatusCode.NoContent, null);
                    return;
                }

                DispatchRequestType dispatchRequestType = DispatchRequestType.Unknown;
                try
                {
                    // `Enum.Parse` is case-sensitive and also accepts numeric strings. "Launch"
                    // maps to `Launch`, "launch" throws, and a number with no named member parses
                    // without error and then falls to the default case below.
                    dispatchRequestType = (DispatchRequestType)Enum.Parse(typeof(DispatchRequestType), methodName);
                }
                catch (Exception e)
                {
                    throw new InvalidQueryStringParameterException(Request.Url.AbsoluteUri, "methodName", e);
                }
                switch (dispatchRequestType)
                {
                    case DispatchRequestType.PreLaunchConfiguration:
                        GetDispatchPreLaunchConfig(Request, Response);
                        break;
                    case DispatchRequestType.Launch:
                        GetDispatchLaunchPage(Request, Response);
                        break;
                    case DispatchRequestType.GetRegistration:
                        GetRegistrationResponse(Request, Response);
                        break;
                    case DispatchRequestType.LtiOutcome:
                        GetLtiOutcomeResponse(Request, Response);
                        break;
                    case DispatchRequestType.AssignmentandGradeServices:
                        GetAssignmentAndGradeServicesResponse(Request, Response);
                        break;
                    // Naming "Unknown" explicitly is rejected the same way as an undefined value.
                    case DispatchRequestType.Unknown:
                    default:
                        throw new InvalidQueryStringParameterException(Request.Url.AbsoluteUri, "methodName", "Unsupported DispatchRequest method: " + dispatchRequestType);
                }
            }
            catch (Exception e)
            {
                // Handler exceptions land here too, including the `ForbiddenException` wrappers.
                // Only the helper's status decides whether the failure is logged as an error (500
                // and above) or as info.
                int statusCode = HttpUtilities.GetExceptionHTTPCode(e);
                if (statusCode >= 500)
                {
                    Logger.Error("Unhandled exception in DispatchRequestProcessor.", e);
                }
                else
                {
                    Logger.Info("Bad request in DispatchRequestProcessor.", e);
                }
                // The client sees only the outer exception's message; for the wrapped lookup
                // failures that is "Access Denied", so the inner cause is not exposed.
                HttpUtilities.RespondWithStatus(Response, statusCode, e.Message);
            }
        }

        /// <summary>
        /// Validates a dispatch id and launch secret and replies with JSON of the form
        /// {"launchToken": "..."}. The launch handler expects that token later.
        /// </summary>
        private static void GetDispatchPreLaunchConfig(HttpRequest Request, HttpResponse Response)
        {
            // The header value wins; the query parameter is read only when the header is missing
            // or empty, and if both are absent a `MissingArgumentException` is thrown.
            string dispatchId = HttpUtil.GetRequestHeader(Request, HeaderId);
            if (string.IsNullOrEmpty(dispatchId))
            {
                dispatchId = GetParamValueOrThrow(Request, "dispatchId");
            }
            string providedLaunchSecret = HttpUtil.GetRequestHeader(Request, HeaderLaunchSecret);
            if (string.IsNullOrEmpty(providedLaunchSecret))
            {
                providedLaunchSecret = GetParamValueOrThrow(Request, "launchsecret");
            }
            
            // validate secure launch fields
            bool isLwsDispatch = IsRequestFromLwsDispatchPackage(Request);
            // LWS dispatches are always looked up under the "default" tenant, so no `tenant`
            // parameter is required for them.
            string tenantName = isLwsDispatch ? "default" : GetParamValueOrThrow(Request, "tenant");

            // validate fields
            ExternalConfiguration extConf = Integration.Implementation.GetExternalConfigurationObject();
            // The tenant name must be set before `CreateDataHelper` and `EngineTenant` are used,
            // because both depend on it.
            extConf.EngineTenantName = tenantName;
            IDataHelper dataHelper = extConf.CreateDataHelper();
            dispatchModel.Dispatch dispatch;
            // Every failure in this block becomes a `ForbiddenException`, whether the dispatch is
            // not found, the lookup fails or the secret does not match. A caller therefore cannot
            // tell an unknown id from a wrong secret.
            try
            {
                dispatch = isLwsDispatch
                                ? DispatchDAO.Instance.LookUpLwsDispatchByApiId(dataHelper, dispatchId)
                                : DispatchDAO.Instance.LookupByApiId(dataHelper, extConf.EngineTenant, dispatchId);

                // Ordinal, case-sensitive comparison: "Abc" does not match "abc".
                if (!dispatch.LaunchSecret.Equals(providedLaunchSecret))
                {
                    throw new ValidationException("Launch secret token for dispatch is invalid.");
                }
            }
            catch (Exception e)
            {
                throw new ForbiddenException("Access Denied", e);
            }

            IDictionary launchObject = new Dictionary<string, object>();

            ApiToken apiToken = new ApiToken(extConf);
            apiToken.SetValue(SubjectKey, SubjectValue);
            apiToken.SetValue("id", dispatchId);

            // Expiry is in seconds since the epoch. For example, 1,700,000,000,500 ms divided by
            // 1000 gives 1,700,000,000, and a setting of 300 makes the expiry 1,700,000,300.
            apiToken.Expiry = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000L + extConf.Settings.DispatchLaunchTokenExpiry;

            launchObject.Add("launchToken", apiToken.BuildToken());

            HttpUtilities.RespondWithStatus(Response, (int)HttpStatusCode.OK, new JsonConverter().SerializeToJSON(launchObject), "application/json");
        }

        /// <summary>
        /// Resolves the dispatch id, either from a launch token or from query-string credentials,
        /// then the tenant and the learner fields. It asks the launch implementation for a launch
        /// URL and redirects to it; if there is none, it writes an HTML error page.
        /// </summary>
        private static void GetDispatchLaunchPage(HttpRequest Request, HttpResponse Response)
        {
            string dispatchId;
            // Stays null on the token path, because the secret was already checked when the token
            // was issued. On the query-string path it is filled in and passed on for checking.
            string secureLaunchSecret = null;

            // validate secure launch fields
            string launchToken = HttpUtil.GetParamValue(Request, "launchtoken");
            if (!string.IsNullOrEmpty(launchToken))
            {
                ApiToken token = new ApiToken(launchToken);
                string tokenSubject = (string)token.GetValue(SubjectKey);
                // Rejects tokens whose subject is not the dispatch-launch value, so an `ApiToken`
                // issued for another purpose cannot start a launch.
                if (tokenSubject == null || !tokenSubject.Equals(SubjectValue))
                {
                    throw new ValidationException(string.Format("launchToken: invalid {0}: {1}", SubjectKey, tokenSubject));
                }
                dispatchId = (string)token.GetValue("id");
                if (string.IsNullOrEmpty(dispatchId))
                {
                    throw new MissingArgumentException("id (launchToken)");
                }
            }
            else
            {
                // secure launch fields not provided (must come from query string)
                dispatchId = GetParamValueOrThrow(Request, "dispatchId");
                // Used only when no token is given. The secret then goes to
                // `getDispatchLaunchPageWithLaunchSecret` for checking.
                secureLaunchSecret = GetParamValueOrThrow(Request, "launchsecret");
                Logger.InfoFormat("Dispatch launch with query string launch secret instead of launch token: {0}", dispatchId);
            }

            // validate fields
            string tenantName;
            bool isLwsDispatch = IsRequestFromLwsDispatchPackage(Request);
            // For LWS dispatches the real tenant is read from the stored dispatch's own
            // configuration, after a lookup under the "default" tenant.
            if (isLwsDispatch)
            {
                ExternalConfiguration extConf = Integration.Implementation.GetExternalConfigurationObject();
                extConf.EngineTenantName = "default";
                IDataHelper dataHelper = extConf.CreateDataHelper();
                dispatchModel.Dispatch dispatch = DispatchDAO.Instance.LookUpLwsDispatchByApiId(dataHelper, dispatchId);
                tenantName = dispatch.ExternalConfig.EngineTenantName;
            }
            else
            {
                tenantName = GetParamValueOrThrow(Request, "tenant");
            }
            
            // An empty or missing `dispatchtype` falls back to SCORM12; otherwise the raw
            // parameter string is passed through.
            string dispatchType = string.IsNullOrEmpty(HttpUtil.GetParamValue(Request, "dispatchtype")) ? DispatchTypeValue.SCORM12.ToString() : HttpUtil.GetParamValue(Request, "dispatchtype");
            string learnerId = GetParamValueOrThrow(Request, "learnerid");
            string fname = GetParamValueOrThrow(Request, "fname");
            string lname = GetParamValueOrThrow(Request, "lname");
            string pipeUrl = GetParamValueOrThrow(Request, "pipeurl");
            string redirecturl = GetParamValueOrThrow(Request, "redirecturl");
            string regid = GetParamValueOrThrow(Request, "regid");

            // All required parameters are read before this call. A missing one throws
            // `MissingArgumentException` first, and `Process` turns it into an error status.
            LaunchPageResponse launchPage = Implementation.getDispatchLaunchPageWithLaunchSecret(
                tenantName,
                dispatchId,
                dispatchType,
                learnerId,
                fname,
                lname,
                pipeUrl,
                redirecturl,
                regid,
                secureLaunchSecret);

            // A non-empty `LaunchUrl` means success. Otherwise the response's own `StatusCode`,
            // `Title`, `Header` and `Message` describe the failure.
            if (!string.IsNullOrEmpty(launchPage.LaunchUrl))
            {
                HttpUtil.ResponseRedirect(Response, launchPage.LaunchUrl, false);
            }
            else
            {
                string dispatchErrorResourceText = ResourceUtil.GetResourceFileText("TorsaNor.Engine.Dispatch", "com.torsanor.scormengine.dispatch.views.DispatchError.html");
                // Each value is HTML-encoded before it is substituted into the template. A null
                // `PipeUrl` becomes null through `?.`, and `Replace` with a null value removes
                // that placeholder.
                string dispatchErrorPage = dispatchErrorResourceText.Replace("@Model.Title", HttpUtility.HtmlEncode(launchPage.Title))
                    .Replace("@Model.PipeUrl", HttpUtility.HtmlEncode(launchPage.PipeUrl?.ToString()))
                    .Replace("@Model.Header", HttpUtility.HtmlEncode(launchPage.Header))
                    .Replace("@Model.Message", HttpUtility.HtmlEncode(launchPage.Message));
                HttpUtilities.RespondWithStatus(Response, launchPage.StatusCode, dispatchErrorPage, "text/html");
            }
        }

        /// <summary>
        /// Returns false only when `isLws` is absent. `Boolean.Parse` accepts "true" or "false" in
        /// any case, but any other text, including an empty string, throws `FormatException`, which
        /// `Process` maps to a status.
        /// </summary>
        private static bool IsRequestFromLwsDispatchPackage(HttpRequest request)
        {
            string isLwsDispatch = HttpUtil.GetParamValue(request, "isLws");
            if (isLwsDispatch == null)
            {
                return false;
            }
            return Boolean.Parse(isLwsDispatch);
        }

        /// <summary>
        /// Answers registration polling with a JSON object: the registration info when it changed
        /// since the client's last update time, otherwise an empty object.
        /// </summary>
        private static void GetRegistrationResponse(HttpRequest Request, HttpResponse Response)
        {
            string registrationId = GetParamValueOrThrow(Request, "registrationId");
            string dispatchId = GetParamValueOrThrow(Request, "dispatchId");
            string tenantName = GetParamValueOrThrow(Request, "tenantName");
            string regUpdateTime = GetParamValueOrThrow(Request, "registrationUpdateDate");

            // INPUT VALIDATION: NOT REQUIRED SINCE WE'LL RETURN EMPTY RESULTS FOR THINGS THAT DON'T 
            // EXIST
            NullableDateTime lastUpdateReceived = null;
            // The literal "null", in any case, means the client has no previous update time, and
            // the registration info is then always returned.
            if (!regUpdateTime.ToLower().Equals("null"))
            {
                // Parsed with the invariant culture and treated as UTC. A malformed date throws
                // here, outside the Forbidden wrapper, so it is reported with its own status.
                DateTime clientUpdateDate = DateTime.Parse(regUpdateTime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
                lastUpdateReceived = new NullableDateTime(clientUpdateDate);
            }

            ExternalConfiguration externalConfiguration = Integration.Implementation.GetExternalConfigurationObject();
            externalConfiguration.EngineTenantName = tenantName;
            IDataHelper dataHelper = externalConfiguration.CreateDataHelper();

            // Validate that the dispatchId and registrationId match a stored dispatch/dispatch-registration pair
            DispatchRegistration dispatchRegistration = null;
            try
            {
                // Any lookup failure, or a registration that belongs to a different dispatch,
                // becomes "Access Denied".
                dispatchRegistration = DispatchRegistrationDAO.Instance.GetByScormRegistrationId(dataHelper, externalConfiguration.EngineTenant.Id, registrationId);

                if (dispatchRegistration.DispatchId != dispatchId)
                {
                    throw new InvalidQueryStringParameterException(Request.Url.AbsoluteUri,
                                                   new[] { "registrationId", "dispatchId" },
                                                   "The specified registration does not belong to the specified dispatch.");
                }
            }
            catch (Exception e)
            {
                // OBSCURE INTERNAL ISSUES AND RETURN AN UNAUTHORIZED ACCESS IF ANYTHING IS WRONG WITH THIS PORTION
                throw new ForbiddenException("Access Denied", e);
            }
            ExternalRegistrationId regId = ExternalRegistrationId.LoadFromScormRegistrationId(registrationId, externalConfiguration);

            // When no update is needed, this empty `Hashtable` is serialized, giving {}.
            object registrationInfo = new Hashtable();
            Logger.DebugFormat("Processing Polling Request: LastUpdateReceived: {0}, UpdatedDateUtc: {1}", NullableDateTime.GetISO8601String(lastUpdateReceived), dispatchRegistration.UpdatedDateUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture));
            // Info is fetched only when the stored update time is strictly later than the
            // client's. For example, client 10:00:00 and stored 10:00:00 gives {}, while stored
            // 10:00:01 fetches the info.
            bool updated = lastUpdateReceived == null || (dispatchRegistration != null && dispatchRegistration.UpdatedDateUtc > lastUpdateReceived.Value);
            if (updated)
            {
                Logger.Debug("Dispatch polling needs update; fetching registration info.");
                registrationInfo = ScormEngineManagerImplementation.GetRegistrationInfo(regId, externalConfiguration);
            }
            else
            {
                Logger.Debug("Dispatch polling failed update time check; returning nothing.");
            }
            
            JsonConverterConfiguration jsonConverterConfiguration = new JsonConverterConfiguration(new JsonConverterXapiOptions(), true);
            HttpUtilities.RespondWithStatus(Response, (int)HttpStatusCode.OK, new JsonConverter(jsonConverterConfiguration).SerializeToJSON(registrationInfo), "application/json");
        }

        /// <summary>
        /// `ltiOutcomeInfo` is the reporter id under which `LtiReporter.Save` stored the reporter.
        /// The score is sent as given, and the handler replies 200 only if `SendReport` does not
        /// throw.
        /// </summary>
        private static void GetLtiOutcomeResponse(HttpRequest request, HttpResponse response)
        {
            string tenantName = GetParamValueOrThrow(request, "tenant");
            string ltiOutcomeInfo = GetParamValueOrThrow(request, "ltiOutcomeInfo");
            string score = GetParamValueOrThrow(request, "score");

            ExternalConfiguration config = ExternalConfiguration.CreateForTenantName(tenantName);
            LtiReporter reporter = LtiReporter.Load(config, ltiOutcomeInfo);
            Logger.DebugFormat("Found LTI Reporter:\n{0}", reporter);
            reporter.SendReport(score);
            HttpUtilities.RespondWithStatus(response, (int)HttpStatusCode.OK, null);
        }

        /// <summary>
        /// Same flow as the LTI outcome handler, using `Lti13Reporter` and an additional required
        /// `ltiState` value that is passed to `SendReport`.
        /// </summary>
        private static void GetAssignmentAndGradeServicesResponse(HttpRequest request, HttpResponse response)
        {
            string tenantName = GetParamValueOrThrow(request, "tenant");
            string ltiOutcomeInfo = GetParamValueOrThrow(request, "ltiOutcomeInfo");
            string score = GetParamValueOrThrow(request, "score");
            string ltiState = GetParamValueOrThrow(request, "ltiState");

            ExternalConfiguration config = ExternalConfiguration.CreateForTenantName(tenantName);
            Lti13Reporter reporter = Lti13Reporter.Load(config, ltiOutcomeInfo);
            Logger.DebugFormat("Found LTI Reporter:\n{0}", reporter);
            reporter.SendReport(score, ltiState);
            HttpUtilities.RespondWithStatus(response, (int)HttpStatusCode.OK, null);
        }

        /// <summary>
        /// Treats an empty value the same as a missing one; both throw `MissingArgumentException`
        /// naming the parameter.
        /// </summary>
        private static string GetParamValueOrThrow(HttpRequest Request, string param)
        {
            string value = HttpUtil.GetParamValue(Request, param);
            if (string.IsNullOrEmpty(value))
            {
                throw new MissingArgumentException(param);
            }
            return value;
        }
    }
}
