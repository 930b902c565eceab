/*
 * Turns the composite ids used by the LTI Assignment and Grades endpoints back into engine
 * registration and package ids. It also checks that a request's context and user belong to the
 * line item. User ids and line item ids share one form, an engine id and a tenant name joined by
 * "||", and both are rejected when the tenant is not the configured one. GetGradingClaim builds
 * the endpoint URLs handed to tools, and these URLs later come back carrying the ids that the
 * parsing methods here read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Lti;

using static TorsaNor.Engine.Plugins.ContentConnector.Lti13.Lti13Connector;
using static TorsaNor.ScormContentPlayer.Logic.Lti.AssignmentAndGradesCommon;
using System.Web;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13
{

    public class AssignmentAndGradesHelper
    {

        /// <summary>
        /// The score scopes granted to issued tokens and advertised in grading claims;
        /// AccessTokenHelper reuses this list.
        /// </summary>
        public static IList<String> AllowedAssignmentAndGradesScopes;
        static AssignmentAndGradesHelper()
        {
            AllowedAssignmentAndGradesScopes = new List<string>(new string[] { READONLY_LINE_ITEM_SCORE_SCOPE, UPDATE_LINE_ITEM_SCORE_SCOPE });
        }

        public static ExternalRegistrationId GetExternalRegistrationIdFromUserId(string userId, ExternalConfiguration config)
        {
            // For "123||acme" this yields ["123", "acme"]. An id with no separator, or with two
            // separators, gives 1 or 3 parts and is rejected.
            string[] idParts = userId.Split(new string[] { "||" }, StringSplitOptions.None);
            if(idParts.Length != 2)
            {
                throw new ValidationException(String.Format("Provided user id '{0}' is not valid", userId));
            }

            string registrationIdStr = idParts[0];
            string tenantName = idParts[1];
            // The tenant suffix must match the configuration's tenant, so an id made for another
            // tenant is refused before any lookup.
            if (!String.Equals(tenantName, config.EngineTenantName))
            {
                throw new ValidationException(String.Format("Provided user id '{0}' is not valid", userId));
            }

            // Any load failure is rethrown as InvalidArgumentException with the original as its
            // inner exception, so callers see one error type for unknown or deleted registrations.
            try{
                return ExternalRegistrationId.LoadFromScormRegistrationId(registrationIdStr, config);
            } catch (Exception e) {
                throw new InvalidArgumentException(String.Format("Provided userId '{0}' refers to a user that does not exist or has been deleted", userId), e);
            }
        }
        
        public static ExternalPackageId GetExternalPackageIdFromLineItemId(string lineItemId, ExternalConfiguration config)
        {
            string[] idParts = lineItemId.Split(new string[] { "||" }, StringSplitOptions.None);
            if(idParts.Length != 2)
            {
                throw new ValidationException(String.Format("Provided lineItemId id '{0}' is not valid", lineItemId));
            }

            string packageIdStr = idParts[0];
            string tenantName = idParts[1];
            // Same tenant rule as for user ids; the package lookup below is wrapped the same way.
            if (!String.Equals(tenantName, config.EngineTenantName))
            {
                throw new ValidationException(String.Format("Provided lineItemId id '{0}' is not valid", lineItemId));
            }

            try{
                return Implementation.GetExternalPackageIdFromScormPackageId(packageIdStr, config);
            } catch (Exception e) {
                throw new InvalidArgumentException(String.Format("Provided lineItemId '{0}' refers to a line item that does not exist or has been deleted", lineItemId), e);
            }
        }

        /// <summary>
        /// True only when the registration was created for this exact package, as decided by
        /// ExternalPackageId.Equals.
        /// </summary>
        public static bool IsRegistrationForPackage(ExternalRegistrationId registration, ExternalPackageId package, ExternalConfiguration configuration)
        {
            return registration.GetExternalPackageId(configuration).Equals(package);
        }
        
        /// <summary>
        /// The stored LTI launch parameters are parsed by ValidateLoadedParams. A link imported
        /// without a context id never matches, whatever contextId is passed.
        /// </summary>
        public static void ValidateContextId(IDictionary ltiParameters, String contextId)
        {
            Lti13ResourceLinkImportInfo ltiInfo = ValidateLoadedParams(ltiParameters);
            if (ltiInfo.contextClaim == null || String.IsNullOrEmpty(ltiInfo.contextClaim.id))
            {
                throw new ValidationException(String.Format("Provided contextId '{0}' is not valid for this line item which corresponds to an LTI link that was imported without a contextId", contextId));
            }
            if (!String.Equals(ltiInfo.contextClaim.id, contextId))
            {
                throw new ValidationException(String.Format("Provided contextId '{0}' does not match the expected contextId {1} for this line item ", contextId, ltiInfo.contextClaim.id));
            }
        }
        
        public static GradingClaim GetGradingClaim(ExternalConfiguration externalConfig, string connectorId, string contextId, string lineItemId, string ltiBaseUrl)
        {
            GradingClaim gradingClaim = new GradingClaim();
            gradingClaim.scope = AllowedAssignmentAndGradesScopes;
            // The persisted configuration is URL-encoded so that it survives as a single query
            // value.
            string externalQueryParams = (externalConfig != null ? "?externalConfig=" + HttpUtility.UrlEncode(externalConfig.PersistToString()) : "");
            gradingClaim.lineitems = GetApiEndpoint("/" + contextId + "/lineItems" + externalQueryParams, connectorId, ltiBaseUrl);
            // The line item id is URL-encoded because it contains "||"; the context id is inserted
            // as given.
            gradingClaim.lineitem = GetApiEndpoint("/" + contextId + "/lineItems/" + HttpUtility.UrlEncode(lineItemId) + externalQueryParams, connectorId, ltiBaseUrl);

            return gradingClaim;
        }
    }
}
