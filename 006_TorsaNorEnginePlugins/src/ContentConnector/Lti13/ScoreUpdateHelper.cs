/*
 * Applies an LTI 1.3 score post to a learner's registration and returns a line-item result
 * describing it. The constructor resolves the registration from the posted user id and the package
 * from the line item id, and rejects the request unless they belong together. PostScore then
 * validates the scores and the context, writes timestamp, score, completion and comment onto the
 * registration's root activity through PersistData, rolls up activity state and persists the
 * generated runtime data. The returned result is built from the request values, not read back from
 * the registration.
 */
using System;
using System.Collections;
using System.Web;
using System.Xml;
using NodaTime;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Delivery;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13 {
    public class ScoreUpdateHelper {
        
        /// <summary>
        /// Set once in the constructor and used both for registration lookups and for the
        /// externalConfig query parameter on result URLs.
        /// </summary>
        private ExternalConfiguration ExternalConfiguration;
        private ExternalRegistrationId ExternalRegistration;
        private ExternalPackageId ExternalPackage;
        private PostScoreSchema PostScoreSchema;
        private string ConnectorId;
        private string ContextId;
        private string LineItemId;
        private string LtiBaseUrl;

        
        /// <summary>
        /// Suffix appended to every endpoint built in LineItemResultFromPostScore; with a
        /// configuration it is "?externalConfig=" plus the URL-encoded persisted configuration
        /// string, and without one it is empty, so URLs carry no query string.
        /// </summary>
        private string ExternalConfigQueryParam {
            get {
                if (ExternalConfiguration == null) {
                    return "";
                }
                
                return "?externalConfig=" + HttpUtility.UrlEncode(ExternalConfiguration.PersistToString());
            }
        }

        public ScoreUpdateHelper(
            ExternalConfiguration externalConfiguration, 
            string connectorId, 
            string contextId, 
            string lineItemId, 
            string ltiBaseUrl, 
            PostScoreSchema postScoreSchema) {
            
            ExternalConfiguration = externalConfiguration;
            ConnectorId = connectorId;
            ContextId = contextId;
            LineItemId = lineItemId;
            LtiBaseUrl = ltiBaseUrl;

            // The registration is looked up by the posted user id and the package by the line item
            // id, so one user id maps to the registration checked against that package.
            ExternalRegistration = AssignmentAndGradesHelper.GetExternalRegistrationIdFromUserId(postScoreSchema.UserId, externalConfiguration);
            ExternalPackage = AssignmentAndGradesHelper.GetExternalPackageIdFromLineItemId(lineItemId, externalConfiguration);

            // A user id that does not resolve to a registration for this line item's package fails
            // here, before PostScoreSchema is stored, so no half-built helper exists.
            if (!AssignmentAndGradesHelper.IsRegistrationForPackage(ExternalRegistration, ExternalPackage, ExternalConfiguration)) {
                throw new ValidationException(
                    string.Format("Provided userId {0} is not valid for lineItem {1}", 
                        postScoreSchema.UserId, 
                        lineItemId));
            }
            
            PostScoreSchema = postScoreSchema;
        }

        /// <summary>
        /// Ordering matters: scores are validated first, then the context is checked, then
        /// PersistData mutates the in-memory registration, and only after rollup is anything
        /// persisted; a failure before PersistRuntimeData leaves stored data unchanged.
        /// </summary>
        public LineItemResultSchema PostScore() {
            // A ScoreGiven without a ScoreMaximum is rejected, which lets later code cast
            // ScoreMaximum to double whenever ScoreGiven has a value.
            if (PostScoreSchema.ScoreGiven.HasValue) {
                if (!PostScoreSchema.ScoreMaximum.HasValue) {
                    throw new ValidationException("Must specify a ScoreMaximum if specifying a ScoreGiven value");
                }
            }

            // Negative values are rejected; zero passes this check for both fields.
            if (PostScoreSchema.ScoreMaximum.HasValue) {
                if (PostScoreSchema.ScoreMaximum < 0 && PostScoreSchema.ScoreMaximum != null) {
                    throw new ValidationException("ScoreMaximum must be positive numeric");
                }
            }

            if (PostScoreSchema.ScoreGiven.HasValue) {
                if (PostScoreSchema.ScoreGiven < 0 && PostScoreSchema.ScoreGiven != null) {
                    throw new ValidationException("ScoreGiven must be positive numeric");
                }
            }

            Registration reg = ScormEngineManager.Implementation.GetRegistration(ExternalRegistration, ExternalConfiguration);

            // The context check reads the parameters JSON of the package's first learning object,
            // so the posted contextId must match the one recorded there.
            IDictionary parameters = 
                JsonConverterHelper.DefaultInstance.DeserializeJSONToMap(reg.Package.LearningObjects[0].Parameters);
            AssignmentAndGradesHelper.ValidateContextId(parameters, ContextId);
            
            PersistData(reg);

            // Rollup starts at the root activity after PersistData has set its objective and
            // attempt status, so the update data reflects the new score and completion.
            ArrayList results = reg.RollupActivityState(reg.GetRootActivity(), true);
            XmlDocument updateData = reg.GenerateUpdateData(results);
            
            // The second argument is false and the source label "AssignmentAndGrades" identifies
            // this kind of update in the persisted runtime data.
            Implementation.PersistRuntimeData(updateData, false, ExternalRegistration, ExternalConfiguration, "AssignmentAndGrades");
            return LineItemResultFromPostScore();
        }

        /// <summary>
        /// Echoes the request rather than reading the registration: Id points to this user's result
        /// under the line item, ScoreOf points to the line item itself, and both end with
        /// ExternalConfigQueryParam.
        /// </summary>
        private LineItemResultSchema LineItemResultFromPostScore() {
            LineItemResultSchema result = new LineItemResultSchema();
            // LineItemId and UserId are URL-encoded before being placed in the path; ContextId is
            // inserted as given.
            result.Id = 
                Lti13Connector.GetApiEndpoint(
                    "/" + ContextId + 
                    "/lineItems/" + HttpUtility.UrlEncode(LineItemId) + 
                    "/results/" + HttpUtility.UrlEncode(PostScoreSchema.UserId) + 
                    ExternalConfigQueryParam,
                    ConnectorId, 
                    LtiBaseUrl);
            // Score fields are filled only when a score was posted; PostScore has already ensured
            // ScoreMaximum exists in that case.
            if (PostScoreSchema.ScoreGiven.HasValue) {
                result.ResultMaximum = (double)PostScoreSchema.ScoreMaximum;
                result.ResultScore = (double)PostScoreSchema.ScoreGiven;
            }
            result.Comment = PostScoreSchema.Comment;
            result.ScoreOf = 
                Lti13Connector.GetApiEndpoint(
                    "/" + ContextId + 
                    "/lineItems/" + HttpUtility.UrlEncode(LineItemId) +
                    ExternalConfigQueryParam,
                    ConnectorId,
                    LtiBaseUrl);
            result.UserId = PostScoreSchema.UserId;

            return result;
        }

        /// <summary>
        /// Writes the posted values onto the first activity, treated as the root, and its primary
        /// objective, keeping the objective and RunTime score fields in step.
        /// </summary>
        public void PersistData(Registration reg) {
            Activity root = reg.Activities[0];
            ActivityObjective primary = root.GetPrimaryObjective();
            ZonedDateTime incomingTimeStampDt = (ZonedDateTime) SwaggerDateHelper.GetApiDateTime(PostScoreSchema.Timestamp);
            long lastLti13Timestamp = root.MostRecentLti13Timestamp;
            long incomingTimestampMSS = SwaggerDateHelper.GetMSSinceEpoch(incomingTimeStampDt);
            // -1 means no LTI 1.3 score has been processed yet; otherwise the incoming timestamp
            // must be strictly later, so resending the same timestamp raises a ConflictException.
            if (lastLti13Timestamp != -1 && incomingTimestampMSS <=
                lastLti13Timestamp) {
                throw new ConflictException(
                    string.Format(
                        "Timestamp provided must be later than the last one successfully processed at {0}. Score was not updated",
                        SwaggerDateHelper.GetDTFromMSSinceEpoch(lastLti13Timestamp).ToString()));
            }
            
            // set the new most recent timestamp
            root.MostRecentLti13Timestamp = incomingTimestampMSS;
            
            // Normally the engine will determine whether an attempt is in progress or has been abandoned.
            // When we tell it it's not in progress, we are asserting that it has been abandoned.
            primary.ProgressStatus = false;
            // Not graded covers NotReady, Failed, or a graded status with no ScoreGiven; only the
            // measure flag is cleared and earlier raw/max values stay as they were.
            if (!IsGraded) {
                primary.MeasureStatus = false;
            }
            else {
                // The scaled score is set only for a usable ratio, e.g. 7 of 10 gives 0.7; 12 of
                // 10 or a maximum of 0 clears MeasureStatus, yet raw and max below are still
                // stored.
                if (PostScoreSchema.ScoreMaximum > 0 && PostScoreSchema.ScoreMaximum >= PostScoreSchema.ScoreGiven) {
                    primary.MeasureStatus = true;
                    primary.NormalizedMeasure = (double) PostScoreSchema.ScoreGiven/PostScoreSchema.ScoreMaximum.Value;
                    root.RunTime.ScoreScaled = (double) PostScoreSchema.ScoreGiven/PostScoreSchema.ScoreMaximum.Value;
                }
                else {
                    primary.MeasureStatus = false;
                }
                
                primary.ScoreMax = (double)PostScoreSchema.ScoreMaximum;
                root.RunTime.ScoreMax = (double)PostScoreSchema.ScoreMaximum;
                
                primary.ScoreRaw = (double)PostScoreSchema.ScoreGiven;
                root.RunTime.ScoreRaw = (double)PostScoreSchema.ScoreGiven;
                
                // Minimum score is always 0, matching the rule that posted scores cannot be
                // negative.
                primary.ScoreMin = 0;
                root.RunTime.ScoreMin = 0;
            }

            // Initialized means completion is unknown, so only the attempt progress flag is
            // cleared; the other activity progress values set it and then choose completed or not.
            if (IsCompletionKnown) {
                root.AttemptProgressStatus = true;
                if (IsComplete) {
                    root.AttemptCompletionStatus = true;

                    // The first completion time is stamped only when still undefined, so later
                    // completions keep the original time.
                    if (root.FirstCompletionTimestampUtc.Value == ScormTime.UNDEFINED) {
                        root.FirstCompletionTimestampUtc = new ScormTime(DateUtil.GetUtcDateNow());
                    }
                }
                else {
                    root.AttemptCompletionStatus = false;
                }
            }
            else {
                root.AttemptProgressStatus = false;
            }
            
            // poor-man's equivalent of cmi.comment_from_lms
            if (!string.IsNullOrEmpty(PostScoreSchema.Comment)) {
                // A non-empty comment replaces any earlier LMS comments with a single entry; an
                // empty or null comment leaves existing comments untouched.
                root.RunTime.CommentsFromLMS = new ActivityRunTimeComment[1];
                ActivityRunTimeComment arc = new ActivityRunTimeComment();
                arc.Comment = new BinaryString(PostScoreSchema.Comment);
                root.RunTime.CommentsFromLMS[0] = arc;
            }
        }

        
        /// <summary>
        /// Matching is case-insensitive; any gradingProgress outside the five known values,
        /// including null, throws InvalidArgumentException, which PersistData reaches after the
        /// timestamp has already been updated in memory.
        /// </summary>
        private bool IsGraded {
            get {
                string progress = PostScoreSchema.GradingProgress;
                if (
                    String.Equals(progress, "FullyGraded", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "Pending", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "PendingManual", StringComparison.OrdinalIgnoreCase)) {
                    return PostScoreSchema.ScoreGiven != null;
                }

                if (String.Equals(progress, "NotReady", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "Failed", StringComparison.OrdinalIgnoreCase)) {
                    return false;
                }

                throw new InvalidArgumentException(progress + " is not a valid gradingProgress value");
            }
        }

        /// <summary>
        /// Completion is unknown only for Initialized; unrecognised values, including null, throw.
        /// </summary>
        private bool IsCompletionKnown {
            get {
                string progress = PostScoreSchema.ActivityProgress;
                if (
                    String.Equals(progress, "Completed", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "Submitted", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "InProgress", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "Started", StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }

                if (String.Equals(progress, "Initialized", StringComparison.OrdinalIgnoreCase)) {
                    return false;
                }

                throw new InvalidArgumentException(progress + " is not a valid activityProgress value");
            }
        }

        /// <summary>
        /// Evaluated only after IsCompletionKnown returned true, so Initialized is listed here only
        /// for completeness of the value set.
        /// </summary>
        private bool IsComplete {
            get {
                string progress = PostScoreSchema.ActivityProgress;
                if (
                    String.Equals(progress, "Completed", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "Submitted", StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }

                if (String.Equals(progress, "InProgress", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "Started", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(progress, "Initialized", StringComparison.OrdinalIgnoreCase)) {
                    return false;
                }

                throw new InvalidArgumentException(progress + " is not a valid activityProgress value");
            }
        }
    }
}
