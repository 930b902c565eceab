using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic {

    /// <summary>
    /// Decides which SecureMethod requests are permitted, based on the AllowedRequests setting.
    /// </summary>
    public static class RequestAuthenticator {

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(RequestAuthenticator));

        private static HashSet<SecureMethod> allowedRequests;
        /// <summary>
        /// Names that do not parse as SecureMethod are logged and skipped; one bad entry does not
        /// reject the rest.
        /// </summary>
        static RequestAuthenticator() {
            allowedRequests = new HashSet<SecureMethod>();

            String[] allowedRequestsConfig = ConfigurationManager.GetSystemSettings().AllowedRequests;
            foreach (String allowed in allowedRequestsConfig) {
                try {
                    allowedRequests.Add((SecureMethod)Enum.Parse(typeof(SecureMethod), allowed));
                } catch (Exception e) {
                    Logger.Error("AllowedRequests configuration entry has an invalid value: " + allowed, e);
                }
            }

            // When entries were configured but none parsed, the set becomes null so that
            // everything is refused rather than everything allowed.
            if (allowedRequestsConfig.Length > 0 && allowedRequests.Count == 0) {
                allowedRequests = null;
            }
        }

        ///<summary>
        /// Insure that the given request is valid based on the given method and a security level. If it is
        /// not ends the processing of the response and sends out a 403 forbidden.
        ///</summary>
        ///<param name="request">The request that triggered this method's call.</param>
        ///<param name="response">The response for this method's call.</param>
        ///<param name="method">The method the client is requested to perform.</param>
        public static bool VerifyAllowedElseEnd(System.Web.HttpRequest request, System.Web.HttpResponse response, SecureMethod method) {
            if (!Integration.Implementation.IsAllowed(request, method)) {
                response.Clear();
                HttpUtilities.RespondWithStatus(response, 403, "Forbidden");
                HttpUtil.EndResponse(response);
                return false;
            }

            return true;
        }

        public static bool IsAllowed(SecureMethod method) {
            // Null means every entry was invalid, and every method is refused.
            if (allowedRequests == null)
                return false;

            // An empty set means nothing was configured, and every method is allowed.
            if (allowedRequests.Count == 0 || allowedRequests.Contains(method))
                return true;

            Logger.InfoFormat("Rejected a {0} request based on AllowedRequests configuration.", method);
            return false;
        }

    }
}
