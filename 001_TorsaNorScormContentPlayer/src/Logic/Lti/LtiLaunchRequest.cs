/*
 * Serves an LTI link launch. Process times the work, and doProcess reads the launch parameters and
 * rejects missing ones. It then checks that the caller may deliver the page and has an LTI 1.1
 * helper sign the request. The resulting HTML form is written as a 200 response. Any exception is
 * turned into an error status and message instead of propagating.
 */
using System;

using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using System.Security.Cryptography;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using System.Diagnostics;
using Metrics;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Util.Metrics;

namespace TorsaNor.ScormContentPlayer.Logic.Lti
{
    public class LtiLaunchRequest : SignableRequest
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LtiLaunchRequest));
        /// <summary>
        /// Static, so all launches share one timer; each call to Process adds one timing under the
        /// lti_launch operation.
        /// </summary>
        private static Timer LtiLaunchTimer = MetricsUtil.BuildTimer("course_runtime_operations", "operation", "lti_launch");

        public LtiLaunchRequest(HttpRequest request, HttpResponse response) : base(request, response)
        {
        }

        public void Process()
        {
            // Disposing the context stops the timing on every return path of doProcess.
            using (LtiLaunchTimer.NewContext())
            {
                doProcess();
            }
        }

        private void doProcess()
        {
            HttpRequest request = Request;
            HttpResponse response = Response;
            try
            {
                var p = GetParameters(true);
                var configuration = p.GetParamValue(HttpParameters.CONFIGURATION);
                var registration = p.GetParamValue(HttpParameters.REGISTRATION);
                var resourceLinkId = p.GetParamValue(HttpParameters.RESOURCE_LINK_ID);
                var package = p.GetParamValue(HttpParameters.PACKAGE);
                var contentDir = p.GetParamValue(HttpParameters.CC);

                // Configuration and registration only need to be present, so an empty string
                // passes, while resourceLinkId must also be non-empty.
                if (configuration == null)
                {
                    throw new ArgumentException("Unable to launch LTI link. Missing parameter: configuration");
                }
                if (registration == null)
                {
                    throw new ArgumentException("Unable to launch LTI link. Missing parameter: registration");
                }
                if (string.IsNullOrEmpty(resourceLinkId))
                {
                    throw new ArgumentException("Unable to launch LTI link. Missing parameter: resourceLinkId");
                }

                // The access check runs after parameter validation, so a request missing
                // parameters gets the argument error's status rather than 403.
                if (!Integration.Implementation.IsAllowed(request, SecureMethod.DELIVER_PAGE))
                {
                    HttpUtilities.RespondWithStatus(response, 403, "Access denied to LTI link Launch");
                    return;
                }

                Lti11LaunchRequestHelper helper = new Lti11LaunchRequestHelper(registration, configuration, package, resourceLinkId, contentDir);

                helper.CreateAndSignRequest();

                response.ContentType = "text/html";
                HttpUtilities.RespondWithStatus(response, 200, helper.ConstructFormToPost(), "text/html");
            }
            catch (Exception ex)
            {
                // The missing-parameter ArgumentExceptions land here too; GetExceptionHTTPCode
                // picks the status and the exception message becomes the body.
                HttpUtilities.RespondWithStatus(response, HttpUtilities.GetExceptionHTTPCode(ex), ex.Message);
            }
        }
    }
}
