using System;
using NodaTime;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Lti {
    /// <summary>
    /// An implementation of the AssignmentAndGrades access specified by IMS.
    /// 
    /// Specification: https://www.imsglobal.org/spec/lti-ags/v2p0/
    /// </summary>
    public class AssignmentAndGradesCommon {
        #region FIELDS

        // activity and grading progress values
        public const string INITIALIZED_ACTIVITY_PROGRESS = "Initialized";
        /// <summary>
        /// Activity and grading progress strings are sent as-is in score messages, so their
        /// spelling and case must match what the receiving platform accepts.
        /// </summary>
        public const string STARTED_ACTIVITY_PROGRESS = "Started";
        public const string IN_PROGRESS_ACTIVITY_PROGRESS = "InProgress";
        public const string SUBMITTED_ACTIVITY_PROGRESS = "Submitted";
        public const string COMPLETED_ACTIVITY_PROGRESS = "Completed";
        public const string FULLY_GRADED_GRADING_PROGRESS = "FullyGraded";
        public const string PENDING_GRADING_PROGRESS = "Pending";
        public const string PENDING_MANUAL_GRADING_PROGRESS = "PendingManual";
        public const string FAILED_GRADING_PROGRESS = "Failed";
        public const string NOT_READY_GRADING_PROGRESS = "NotReady";

        /// <summary>
        /// Lower-case state names, kept separate from the progress values above.
        /// </summary>
        public const string UNKNOWN_LTI_STATE = "unknown";
        public const string INCOMPLETE_LTI_STATE = "incomplete";
        public const string COMPLETED_LTI_STATE = "completed";
        public const string FAILED_LTI_STATE = "failed";
        public const string PASSED_LTI_STATE = "passed";

       // TOKEN REQUEST:
        public const string EXPECTED_CLIENT_ASSERTION_TYPE = "urn:ietf:params:oauth:client-assertion-type:jwt-bearer";
        public const string EXPECTED_GRANT_TYPE = "client_credentials";
        /// <summary>
        /// The static string fields below are not readonly, so any code can reassign them at
        /// runtime.
        /// </summary>
        public static string JWT_ID_CLAIM = "jti";
        // TOKEN CLAIMS:
        public static string UPDATE_LINE_ITEM_SCOPE = "https://purl.imsglobal.org/spec/lti-ags/scope/lineitem";
        public static string READONLY_LINE_ITEM_SCOPE = "https://purl.imsglobal.org/spec/lti-ags/scope/lineitem.readonly";
        public static string READONLY_LINE_ITEM_SCORE_SCOPE = "https://purl.imsglobal.org/spec/lti-ags/scope/result.readonly";
        public static string UPDATE_LINE_ITEM_SCORE_SCOPE = "https://purl.imsglobal.org/spec/lti-ags/scope/score";
        /// <summary>
        /// Filled in the static constructor with the four scope strings; starts empty until the
        /// type is first used.
        /// </summary>
        public static IList<String> VALID_SCOPES = new List<String>();
        // MEDIA TYPES:
        public static string SCORES_MEDIA_TYPE = "application/vnd.ims.lis.v1.score+json";
        public static string RESULTS_MEDIA_TYPE = "application/vnd.ims.lis.v2.resultcontainer+json";
        public static string LINE_ITEM_MEDIA_TYPE = "application/vnd.ims.lis.v2.lineitem+json";
        public static string LINE_ITEMS_MEDIA_TYPE = "application/vnd.ims.lis.v2.lineitemcontainer+json";
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Runs once before first use of the type, after the static field initialisers, so the
        /// scope strings are already set when added.
        /// </summary>
        static AssignmentAndGradesCommon() {
            VALID_SCOPES.Add(UPDATE_LINE_ITEM_SCOPE);
            VALID_SCOPES.Add(READONLY_LINE_ITEM_SCOPE);
            VALID_SCOPES.Add(READONLY_LINE_ITEM_SCORE_SCOPE);
            VALID_SCOPES.Add(UPDATE_LINE_ITEM_SCORE_SCOPE);
        }

        #endregion

        #region PROPERTIES

        #endregion

        #region METHODS

        #region PUBLIC METHODS

        /// <summary>
        /// Uses the registration id and the tenant name from the external configuration to
        /// create the unique subject identifier used for users.
        /// </summary>
        /// <param name="externalReg">Identifier of external registration being accessed</param>
        /// <param name="externalConfig">Configuration information of the tenant that made the request</param>
        public static string GetSubjectIdentifier(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig) {
            string registrationId = externalReg.GetScormRegistrationId(externalConfig);
            // Subject id format is "registrationId||tenantName", e.g. "reg42||acme"; it matches
            // the user_id built in the LTI 1.1 launch helper, so both must change together.
            return String.Format("{0}||{1}", registrationId, externalConfig.EngineTenantName);
        }

        #endregion
        #region PRIVATE METHODS

        #endregion

        #region COMPOSED TYPES

        /// <summary>
        /// Object structure of an access token response.
        /// </summary>
        public class AccessTokenResponse {
            /// <summary>
            /// Lower-case property names mirror the JSON field names of the token response and must
            /// not be renamed if serialisation maps by name.
            /// </summary>
            public string access_token { get; set; }
            public string token_type { get; set; }
            public int expires_in { get; set; }
            public string scope { get; set; }
        }

        /// <summary>
        /// Object structure of the grading claim.
        /// </summary>
        public class GradingClaim {
            public IList<string> scope { get; set; }
            public string lineitems { get; set; }
            public string lineitem { get; set; }
        }

        /// <summary>
        /// The representation of a line item. A line item represents 
        /// a "column" in a gradebook.
        /// </summary>
        public class LineItemSchema {
            public string id { get; set; }
            /// <summary>
            /// Nullable because a line item may have no start or end date.
            /// </summary>
            public ZonedDateTime? startDateTime { get; set; }
            public ZonedDateTime? endDateTime { get; set; }

            /// <summary>
            /// REQUIRED for vendor specific use.
            /// </summary>
            public double scoreMaximum { get; set; }

            /// <summary>
            /// REQUIRED for label display in tool user interface.
            /// </summary>
            public string label { get; set; }

            /// <summary>
            /// OPTIONAL for vendor specific use.
            /// </summary>
            public string tag { get; set; }

            /// <summary>
            /// OPTIONAL for vendor specific use.
            /// </summary>
            public string resourceId { get; set; }

            /// <summary>
            /// OPTIONAL for mapping line item to specific resource link.
            /// The tool must only match on resource link ids provided
            /// by the platform during an LTI launch.
            /// </summary>
            public string resourceLinkId { get; set; }
        }

        /// <summary>
        /// Object structure of the schema the LMS expects when sending a score.
        /// </summary>
        public class SendScoreForLineItemSchema {
            /// <summary>
            /// The user identified by the platform.
            /// </summary>
            public string userId { get; set; }

            /// <summary>
            /// The scoreGiven value for the associated user.
            /// </summary>
            public double scoreGiven { get; set; }

            /// <summary>
            /// The scoreMaximum value.
            /// </summary>
            public double scoreMaximum { get; set; }

            /// <summary>
            /// OPTIONAL comment attached to score.
            /// </summary>
            public string comment { get; set; }

            /// <summary>
            /// Timestamp of when the event occurred.
            /// </summary>
            public ZonedDateTime timestamp { get; set; }

            /// <summary>
            /// Activity progress of the tool for score.
            /// </summary>
            public string activityProgress { get; set; }

            /// <summary>
            /// Grading progress of the tool for score.
            /// </summary>
            public string gradingProgress { get; set; }
        }

        /// <summary>
        /// Object structure of the schema we expect when creating a line item score.
        /// </summary>
        public class CreateLineItemSchema {
            /// <summary>
            /// Same shape as LineItemSchema but without an id, since the id is assigned when the
            /// line item is created.
            /// </summary>
            public ZonedDateTime? startDateTime { get; set; }
            public ZonedDateTime? endDateTime { get; set; }

            /// <summary>
            /// OPTIONAL for vendor specific use.
            /// </summary>
            public double scoreMaximum { get; set; }

            /// <summary>
            /// REQUIRED for label display in tool user interface.
            /// </summary>
            public string label { get; set; }

            /// <summary>
            /// OPTIONAL for vendor specific use.
            /// </summary>
            public string tag { get; set; }

            /// <summary>
            /// OPTIONAL for vendor specific use.
            /// </summary>
            public string resourceId { get; set; }

            /// <summary>
            /// OPTIONAL for mapping line item to specific resource link.
            /// The tool must only match on resource link ids provided
            /// by the platform during an LTI launch.
            /// </summary>
            public string resourceLinkId { get; set; }
        }
        #endregion

        #endregion
        

    }

}
