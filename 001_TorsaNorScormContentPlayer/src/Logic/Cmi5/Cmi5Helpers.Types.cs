/*
 * Provides small cmi5 value types and the launch-token fetch endpoint. WaiverReason, MoveOn and
 * LaunchMethod each wrap an enum and can be built from the enum, from an int checked with
 * Enum.IsDefined, or from a vocabulary string. Their ToString maps back to that vocabulary, and
 * any value outside the known set throws ScormContentPlayerApplicationException with a localized
 * message. FetchRequest.Process handles a POST that exchanges a session id for a single-use auth
 * token, marking the token as fetched and persisting the session before replying. EntitlementKey
 * is a plain pair of strings.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    [Serializable]
    public struct WaiverReason
    {
        public WaiverReasonValue Value;

        public WaiverReason(WaiverReasonValue value)
        {
           Value = value;
        }

        /// <summary>
        /// Enum.IsDefined guards the cast so an arbitrary int cannot become an undefined member.
        /// </summary>
        public WaiverReason(int value) {
            if(Enum.IsDefined(typeof(WaiverReasonValue), value)) {
                Value = (WaiverReasonValue) value;
            } else {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "cmi5 waiver reason value"));
            }
        }

        /// <summary>
        /// Matching is case-sensitive after trimming, so " Tested Out " is accepted and "tested
        /// out" throws.
        /// </summary>
        public WaiverReason(string vocab)
        {
            switch (vocab.Trim()) {

                case "Tested Out":
                    Value = WaiverReasonValue.TESTED_OUT;
                    break;
                case "Equivalent AU":
                    Value = WaiverReasonValue.EQUIVALENT_AU;
                    break;
                case "Equivalent Outside Activity":
                    Value = WaiverReasonValue.EQUIVALENT_OUTSIDE_ACTIVITY;
                    break;
                case "Administrative":
                    Value = WaiverReasonValue.ADMINISTRATIVE;
                    break;
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "cmi5 waiver reason value"));
            }
        }

        /// <summary>
        /// Inverse of the string constructor, so its output parses back to the same value. A Value
        /// outside the four known members throws rather than returning a default.
        /// </summary>
        public override string ToString() {

            switch( this.Value )
            {
                case WaiverReasonValue.TESTED_OUT:
                    return "Tested Out";
                case WaiverReasonValue.EQUIVALENT_AU:
                    return "Equivalent AU";
                case WaiverReasonValue.EQUIVALENT_OUTSIDE_ACTIVITY:
                    return "Equivalent Outside Activity";
                case WaiverReasonValue.ADMINISTRATIVE:
                    return "Administrative";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", this.Value, "cmi5 waiver reason value"));
            }
        }
    }

    public class EntitlementKey
    {
        private string courseStructure;
        private string alternate;

        public EntitlementKey()
        {
            
        }

        /// <summary>
        /// Null or empty arguments are skipped and leave the field null, so an empty string is
        /// stored as null.
        /// </summary>
        public EntitlementKey(string courseStructure, string alternate)
        {
            if (!string.IsNullOrEmpty(courseStructure)) {
                this.CourseStructure = courseStructure;
            }

            if (!string.IsNullOrEmpty(alternate)) {
                this.Alternate = alternate;
            }
        }

        public string CourseStructure
        {
            get { return this.courseStructure; }
            set
            {
                this.courseStructure = value;
            }
        }

        public string Alternate
        {
            get { return this.alternate; }
            set
            {
                this.alternate = value;
            }
        }
    }

    public class FetchRequest
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(FetchRequest));

        /// <summary>
        /// Failures found before the response is cleared raise HttpException, and the outer handler
        /// answers them with a status and a plain message. Failures after that point produce JSON
        /// bodies with an error-code.
        /// </summary>
        public static void Process(HttpRequest request, HttpResponse response)
        {
            try {
                // The method comparison ignores case, and any method other than POST gets 400.
                if (request.HttpMethod.ToLowerInvariant() != "post")
                    throw new HttpException(400, "Invalid HTTP method (not a POST): " + request.HttpMethod.ToString());

                string rawConfig = HttpUtil.GetParamValue(request, "extCfg");
                // Only a missing extCfg is rejected, so an empty value goes on to ParseFromString.
                // The session value, by contrast, must be non-empty.
                if(rawConfig == null)
                    throw new HttpException(400, "Missing query parameter: extCfg");

                string rawSessionId = HttpUtil.GetParamValue(request, "session");
                if(String.IsNullOrEmpty(rawSessionId))
                    throw new HttpException(400, "Missing query parameter: session");

                var extConfig = Integration.Implementation.GetExternalConfigurationObject();
                extConfig.ParseFromString(rawConfig);

                Dictionary<string, string> responseObj = new Dictionary<string, string>();

                // From here on, every reply is JSON and carries a wildcard CORS origin header, so
                // a page from another origin can read it.
                response.Clear();
                response.ContentType = "application/json";
                response.AddHeader("Access-Control-Allow-Origin", "*");
                try {
                    var session = Retrieve.Implementation.GetCmi5Session(rawSessionId, extConfig);

                    // Error codes are 2 for an unknown session (404), 1 for a token already
                    // fetched (400) or no longer found (401), and 3 for any other exception (500).
                    if (session == null) {
                        responseObj.Add("error-code", "2");
                        responseObj.Add("error-text", "Unrecognized session: " + rawSessionId);
                        HttpUtilities.RespondWithStatus(response, 404, JsonConverterHelper.DefaultInstance.SerializeToJSON(responseObj), "application/json");
                    }
                    else if (session.LaunchTokenFetched) {
                        responseObj.Add("error-code", "1");
                        responseObj.Add("error-text", "Single use token already fetched");
                        HttpUtilities.RespondWithStatus(response, 400, JsonConverterHelper.DefaultInstance.SerializeToJSON(responseObj), "application/json");
                    }
                    else {
                        var token = Retrieve.Implementation.TinCanGetLaunchToken(session.LaunchTokenId, extConfig);

                        if (token == null) {
                            responseObj.Add("error-code", "1");
                            responseObj.Add("error-text", "Launch token expired or missing");
                            HttpUtilities.RespondWithStatus(response, 401, JsonConverterHelper.DefaultInstance.SerializeToJSON(responseObj), "application/json");
                        }
                        else {
                            // The flag is set and persisted before the token is returned, so a
                            // repeat fetch for the same session takes the already-fetched branch
                            // and gets 400.
                            session.LaunchTokenFetched = true;
                            Persist.Implementation.StoreCmi5Session(session, "Cmi5.FetchRequest", extConfig);

                            // The token uses the HTTP Basic credential form, with an empty user
                            // name and the launch token id as the password: Base64 of ":" followed
                            // by the id.
                            responseObj.Add("auth-token", HttpUtil.Base64Encode(":" + session.LaunchTokenId));
                            HttpUtilities.RespondWithStatus(response, 200, JsonConverterHelper.DefaultInstance.SerializeToJSON(responseObj), "application/json");
                        }
                    }
                }
                catch (Exception e) {
                    // Any exception in lookup, persistence or serialization becomes a 500 JSON
                    // reply carrying the exception message, or the exception type name if the
                    // message is null.
                    Logger.Error("Error processing cmi5 fetch request", e);
                    responseObj.Add("error-code", "3");
                    responseObj.Add("error-text", e.Message ?? e.GetType().Name);
                    HttpUtilities.RespondWithStatus(response, 500, JsonConverterHelper.DefaultInstance.SerializeToJSON(responseObj), "application/json");
                }                
            }
            catch (HttpException e) {
                HttpUtilities.RespondWithStatus(response, e.GetHttpCode(), e.Message);
            }
        }
    }

    [Serializable]
    public struct MoveOn {
        public MoveOnValue Value;

        public MoveOn(MoveOnValue value)
        {
            Value = value;
        }

        public MoveOn(int value)
        {
            if(Enum.IsDefined(typeof(MoveOnValue), value)) {
                Value = (MoveOnValue) value;
            } else {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "cmi5 MoveOn value"));
            }
        }

        public MoveOn(string vocab)
        {
            // Matching ignores case and surrounding spaces, so " COMPLETEDANDPASSED " and
            // "completedandpassed" both give COMPLETED_AND_PASSED, and ToString then returns
            // "CompletedAndPassed".
            switch (vocab.ToLowerInvariant().Trim()) {
                case "passed":
                    Value = MoveOnValue.PASSED;
                    break;
                case "completed":
                    Value = MoveOnValue.COMPLETED;
                    break;
                case "completedandpassed":
                    Value = MoveOnValue.COMPLETED_AND_PASSED;
                    break;
                case "completedorpassed":
                    Value = MoveOnValue.COMPLETED_OR_PASSED;
                    break;
                case "notapplicable":
                    Value = MoveOnValue.NOT_APPLICABLE;
                    break;
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "cmi5 MoveOn value"));
            }
        }

        public override string ToString() {
            switch( this.Value )
            {
                case MoveOnValue.PASSED:
                    return "Passed";
                case MoveOnValue.COMPLETED:
                    return "Completed";
                case MoveOnValue.COMPLETED_AND_PASSED:
                    return "CompletedAndPassed";
                case MoveOnValue.COMPLETED_OR_PASSED:
                    return "CompletedOrPassed";
                case MoveOnValue.NOT_APPLICABLE:
                    return "NotApplicable";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", this.Value, "cmi5 MoveOn value"));
            }
        }
    }

    [Serializable]
    public struct LaunchMethod
    {
        public LaunchMethodValue Value;

        public LaunchMethod(LaunchMethodValue value)
        {
           Value = value;
        }

        public LaunchMethod(int value) {
            if(Enum.IsDefined(typeof(LaunchMethodValue), value)) {
                Value = (LaunchMethodValue) value;
            } else {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "cmi5 Launch Method"));
            }
        }

        public LaunchMethod(string vocab)
        {
            // Unlike MoveOn, this match is case-sensitive after trimming, so "ownwindow" throws.
            switch (vocab.Trim()) {
                case "OwnWindow":
                    Value = LaunchMethodValue.OWN_WINDOW;
                    break;
                case "AnyWindow":
                    Value = LaunchMethodValue.ANY_WINDOW;
                    break;
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "cmi5 Launch Method"));
            }
        }

        public override string ToString() {
            switch( this.Value )
            {
                case LaunchMethodValue.ANY_WINDOW:
                    return "AnyWindow";
                case LaunchMethodValue.OWN_WINDOW:
                    return "OwnWindow";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", this.Value, "cmi5 Launch Method"));
            }
        }
    }
}
