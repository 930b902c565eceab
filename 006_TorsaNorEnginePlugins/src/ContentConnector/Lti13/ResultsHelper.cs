/*
 * Serves the results part of the Assignment and Grades service for one line item, turning engine
 * registrations into LTI result records. The constructor resolves the line item to a package,
 * loads that package's stored LTI parameters and checks the context id, so an instance is only
 * created for a valid line item and context. GetResults lists results page by page through the
 * registration service, and GetResult fetches one user's result. Both build each record through
 * LineItemResultFromRegistrationSchema, which derives the result and score URLs from the same
 * context, line item and configuration fields.
 */
using System;
using System.Collections;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13
{
    internal class ResultsHelper
    {

        private ExternalConfiguration ExternalConfiguration;
        private ExternalPackageId ExternalPackage;
        private String ConnectorId;
        private String ContextId;
        private String LineItemId;
        private String LtiBaseUrl;

        /// <summary>
        /// Besides carrying the encoded configuration, an empty value here tells GetResults whether
        /// the next-page link starts its query with "?" or "&amp;".
        /// </summary>
        private string ExternalConfigQueryParam
        {
            get
            {
                if (ExternalConfiguration == null)
                {
                    return "";
                }

                return "?externalConfig=" + HttpUtility.UrlEncode(ExternalConfiguration.PersistToString());
            }
        }
        
        public ResultsHelper(ExternalConfiguration externalConfiguration, string connectorId, string contextId, string lineItemId, string ltiBaseUrl)
        {
            ExternalConfiguration = externalConfiguration;
            ConnectorId = connectorId;
            ContextId = contextId;
            LineItemId = lineItemId;
            LtiBaseUrl = ltiBaseUrl;

            //Throws exception if invalid
            ExternalPackage = AssignmentAndGradesHelper.GetExternalPackageIdFromLineItemId(lineItemId, externalConfiguration); 
            // Parameters are looked up by the package resolved just above, so the line item must
            // be valid before the context check can run.
            IDictionary ltiParameters = LtiLinkStorage.RetrieveParametersForLtiCourse(ExternalPackage, ExternalConfiguration, Lti13Connector.learningStandard);
            AssignmentAndGradesHelper.ValidateContextId(ltiParameters, ContextId);
        }

        /// <summary>
        /// userIdParam narrows the list to one registration and must belong to this line item's
        /// package. limitParam and moreParam are passed through as the page size and the
        /// continuation token.
        /// </summary>
        public LineItemResultsSchema GetResults(string userIdParam, int? limitParam, string moreParam)
        {
            LineItemResultsSchema results = new LineItemResultsSchema();
            ExternalRegistrationId userRegistration = null;
            if(userIdParam != null) 
            {
                userRegistration = AssignmentAndGradesHelper.GetExternalRegistrationIdFromUserId(userIdParam, ExternalConfiguration);
                if (!AssignmentAndGradesHelper.IsRegistrationForPackage(userRegistration, ExternalPackage, ExternalConfiguration))
                {
                    throw new ValidationException(String.Format("Provided userId {0} is not valid for lineItem {1}", userIdParam, LineItemId));
                }
            }
            
            RegistrationServiceImplementation registrationService = new RegistrationServiceImplementation();
            RegistrationListSchema registrationResults = registrationService.getRegistrationListForAssignmentAndGrades(ExternalConfiguration, ExternalPackage, userRegistration, moreParam, limitParam);

            foreach (RegistrationSchema registration in registrationResults.Registrations)
            {
                // The schema's id is parsed into a registration id and given its instance number,
                // so the subject identifier refers to that specific instance.
                ExternalRegistrationId externalId = Implementation.GetExternalRegistrationIdObject();
                externalId.ParseFromString(registration.Id);
                externalId.InstanceId = registration.Instance.Value;
                string subjectIdentifier = AssignmentAndGradesCommon.GetSubjectIdentifier(externalId, ExternalConfiguration);
                LineItemResultSchema result = LineItemResultFromRegistrationSchema(registration, subjectIdentifier);
                results.Add(result);
            }
            
            // A non-empty continuation token means more results remain. The next page is
            // advertised in a Link header with rel="next", not in the body.
            if (!String.IsNullOrEmpty(registrationResults.More))
            {
                string nextUrl = Lti13Connector.GetApiEndpoint("/" + ContextId + "/lineItems/" + HttpUtility.UrlEncode(LineItemId) + "/results" + ExternalConfigQueryParam, ConnectorId, LtiBaseUrl);
                // With no external configuration and a limit of 10, the URL ends in
                // "/results?limit=10&more=..."; with a configuration it ends in
                // "?externalConfig=...&limit=10&more=...". A null limit gives "limit=" with no
                // value.
                nextUrl += String.Format("{0}limit={1}", String.IsNullOrEmpty(ExternalConfigQueryParam) ? "?" : "&", limitParam);
                nextUrl += String.Format("&more={0}", HttpUtility.UrlEncode(registrationResults.More));
                HttpUtil.GetCurrentResponse().AddHeader("Link", String.Format("<{0}>; rel=\"next\"", nextUrl));
            }

            return results;
        }

        /// <summary>
        /// The userId is checked against this line item's package before any lookup, and is echoed
        /// back as the result's user id.
        /// </summary>
        public LineItemResultSchema GetResult(string userId)
        {
            ExternalRegistrationId externalId = AssignmentAndGradesHelper.GetExternalRegistrationIdFromUserId(userId, ExternalConfiguration);
            if (!AssignmentAndGradesHelper.IsRegistrationForPackage(externalId, ExternalPackage, ExternalConfiguration))
            {
                throw new ValidationException(String.Format("Provided userId {0} is not valid for lineItem {1}", userId, LineItemId));
            }
            RegistrationServiceImplementation registrationService = new RegistrationServiceImplementation();
            // The progress lookup takes the registration id without its instance, with the
            // instance number passed separately.
            RegistrationSchema registration = registrationService.GetRegistrationInstanceProgress(ExternalConfiguration, externalId.CreateInstancelessCopy().PersistToString(), externalId.InstanceId, false, true, true, false);
            return LineItemResultFromRegistrationSchema(registration, userId);
        }

        /// <summary>
        /// Result ids nest under the line item as
        /// ".../{context}/lineItems/{lineItem}/results/{user}", with the line item and user
        /// URL-encoded; ScoreOf points at the line item itself.
        /// </summary>
        public LineItemResultSchema LineItemResultFromRegistrationSchema(RegistrationSchema registrationSchema, string userId)
        {
            LineItemResultSchema lineItemResult = new LineItemResultSchema();
            lineItemResult.Id = Lti13Connector.GetApiEndpoint("/" + ContextId + "/lineItems/" + HttpUtility.UrlEncode(LineItemId) + "/results/" + HttpUtility.UrlEncode(userId) + ExternalConfigQueryParam, ConnectorId, LtiBaseUrl);
            // A score is reported only when runtime data exists and both the raw and maximum
            // scores are non-empty; otherwise the result carries no score.
            if(registrationSchema.ActivityDetails.Runtime != null && !String.IsNullOrEmpty(registrationSchema.ActivityDetails.Runtime.ScoreRaw) && !String.IsNullOrEmpty(registrationSchema.ActivityDetails.Runtime.ScoreMax))
            {
                lineItemResult.ResultScore = Double.Parse(registrationSchema.ActivityDetails.Runtime.ScoreRaw);
                lineItemResult.ResultMaximum = Double.Parse(registrationSchema.ActivityDetails.Runtime.ScoreMax);
            }
            lineItemResult.ScoreOf = Lti13Connector.GetApiEndpoint("/" + ContextId + "/lineItems/" + HttpUtility.UrlEncode(LineItemId) + ExternalConfigQueryParam, ConnectorId, LtiBaseUrl);
            lineItemResult.UserId = userId;
            // A comment is copied only when there is exactly one LMS comment; none or several
            // leave Comment unset.
            if (registrationSchema.ActivityDetails.Runtime != null && registrationSchema.ActivityDetails.Runtime.LmsComments.Count == 1)
            {
                CommentSchema lmsComment = registrationSchema.ActivityDetails.Runtime.LmsComments[0];
                lineItemResult.Comment = lmsComment.Value;
            }
            return lineItemResult;
        }
    }
}
