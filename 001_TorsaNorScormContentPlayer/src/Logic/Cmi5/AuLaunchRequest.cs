using HttpException = System.Web.HttpException;
using ConfigurationManager = TorsaNor.ScormContentPlayer.Logic.Configuration.ConfigurationManager;
using HttpRequest = System.Web.HttpRequest;
using HttpResponse = System.Web.HttpResponse;
using LoggingFacade = TorsaNor.ScormContentPlayer.Logic.Logging.LoggingFacade;
using MetricsUtil = TorsaNor.ScormContentPlayer.Util.Metrics.MetricsUtil;
using Timer = Metrics.Timer;
using ParameterHelper = TorsaNor.ScormContentPlayer.Logic.Api.ParameterHelper;
using HttpParameters = TorsaNor.ScormContentPlayer.Logic.Api.HttpParameters;
using TorsaNor.ScormContentPlayer.Logic.Api;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using HttpUtil = TorsaNor.ScormContentPlayer.Util.HttpUtil;
namespace TorsaNor.ScormContentPlayer.Logic.Cmi5 {
    /// <summary>
    /// This class looks similar to <see cref="ApiUtilities.Cmi5AuLaunchRequest"/> in TorsaNor.ScormContentPlayer.Logic,
    /// but it cannot be consolidated because it is intended to be used by clients outside of Scorm Cloud Service that have the
    /// SCORM Engine and TorsaNor.ScormContentPlayer.Logic libraries available to them.
    /// </summary>
    public class AuLaunchRequest : SignableRequest {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(AuLaunchRequest));
        private static Timer Cmi5AuLaunchTimer = MetricsUtil.BuildTimer("course_runtime_operations", "operation", "cmi5_au_launch");

        public AuLaunchRequest(HttpRequest request, HttpResponse response) : base(request, response) { }

        /// <summary>
        /// Runs the launch inside a timer context so every launch, including one rejected early, is
        /// recorded under the cmi5_au_launch operation.
        /// </summary>
        public void Process() {
            using (Cmi5AuLaunchTimer.NewContext()) {
                doProcess();
            }
        }

        private void doProcess() {
            HttpRequest request = Request;

            HttpResponse response = Response;

            try {
                // Parameters are read before any check, so missing required values are reported
                // ahead of the access check.
                ParameterHelper parameters = GetParameters(true);
                string encodedExternalConfig = parameters.GetParamValue(HttpParameters.CONFIGURATION);
                string encodedExternalRegistrationId = parameters.GetParamValue(HttpParameters.REGISTRATION);
                string auId = parameters.GetParamValue(HttpParameters.AU_ID);

                // The three required values are checked first; a missing one throws an application
                // exception, which the HttpException handler below does not catch.
                if (encodedExternalConfig == null)
                    throw new ScormContentPlayerApplicationException("Unable to launch AU. Missing parameter: configuration");

                if (encodedExternalRegistrationId == null)
                    throw new ScormContentPlayerApplicationException("Unable to launch AU. Missing parameter: registration");

                if (auId == null)
                    throw new ScormContentPlayerApplicationException("Unable to launch AU. Missing parameter: auId");

                // Access is checked only after the required parameters are present; a denied
                // request gets a 403 and nothing is parsed or launched.
                if (!Implementation.IsAllowed(request, SecureMethod.DELIVER_PAGE)) {
                    HttpUtilities.RespondWithStatus(response, 403, "Access denied to AU Launch (Remote)");
                    return;
                }
                
                // Create external configuration object based upon JSON string
                ExternalConfiguration externalConfiguration = Implementation.GetExternalConfigurationObject();
                // The configuration and registration id objects come from the implementation, so
                // their format is decided there and not in this request.
                externalConfiguration.ParseFromString(encodedExternalConfig);

                // Create an external registration id object based upon the JSON string
                ExternalRegistrationId externalRegistrationId = Implementation.GetExternalRegistrationIdObject();
                externalRegistrationId.ParseFromString(encodedExternalRegistrationId);

                // Get optional parameters
                string returnUrl = parameters.GetParamValue(HttpParameters.RETURN_URL);
                string remoteUrlKey = parameters.GetParamValue(HttpParameters.REMOTE_URL_KEY);
                // Both flags default to false when absent.
                bool forceReview = parameters.GetBooleanParameter(HttpParameters.FORCE_REVIEW, false);
                bool forceBrowse = parameters.GetBooleanParameter(HttpParameters.FORCE_BROWSE, false);
                string lh = parameters.GetParamValue(HttpParameters.LH);

                // Get the value of base host url for this request
                string baseHost = HttpUtilities.GetAbsoluteUrlPrefix(request);
                // Get the value of the cmi5 host for this request
                string cmi5Host = baseHost;
                // Get the value of the public host for this request
                string publicHost = baseHost;

                // The cmi5 host and public host are both the request's own URL prefix, so the
                // launch URL points back at the host that received this request.
                string location = Cmi5LaunchHelper.LaunchAu(auId, lh, cmi5Host, publicHost, returnUrl, remoteUrlKey, forceReview, forceBrowse, externalRegistrationId, externalConfiguration);

                // The learner is redirected to the location returned by the launch helper.
                HttpUtil.ResponseRedirect(response, location, true);
            } catch(HttpException e) {
                // Only HttpException is mapped to a response here, using its status code and
                // message; other exceptions leave this method.
                HttpUtilities.RespondWithStatus(response, e.GetHttpCode(), e.Message);
            }
        }
    }
}
