/*
 * Builds the API registration report: status, scores, dates, the learner and course, an optional
 * tree of activity results, global objectives and shared data. Each public GetRegistrationReport
 * overload turns a report format or explicit flags into a private instance. That instance's
 * constructor loads the registration and its package once and keeps them in fields.
 * BuildRegistrationReport then reads those fields to fill the summary schema and to walk the
 * package's learning objects recursively. Runtime data, interactions and objectives are added only
 * when the caller's flags ask for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;
using api_models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using com.torsanor.scormengine.dispatch.db;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using Lti = TorsaNor.ScormContentPlayer.Logic.Lti;

namespace TorsaNor.Engine.api.implementation
{
    public class ApiRegistrationReporter
    {
        private static readonly ILogger Logger = TorsaNor.ScormContentPlayer.Logic.Logging.LoggingFacade.GetLogger(typeof(ApiRegistrationReporter));

        public static api_models.RegistrationSchema GetRegistrationReport(ExternalRegistrationId regId
            , ExternalConfiguration cfg
            , ReportFormatValue format)
        {
            // FULL_DETAIL turns on all four flags, ACTIVITY_SUMMARY turns on only child results,
            // and any other format leaves all of them false, which gives a top-level-only report.
            bool includeChildResults = format == ReportFormatValue.ACTIVITY_SUMMARY || format == ReportFormatValue.FULL_DETAIL;
            bool includeInteractionsAndObjectives = format == ReportFormatValue.FULL_DETAIL;
            bool includeRuntime = format == ReportFormatValue.FULL_DETAIL;
            bool createXapiRegistrationIdIfAbsent = format == ReportFormatValue.FULL_DETAIL;

            return GetRegistrationReport(regId, cfg,
                includeChildResults,
                includeInteractionsAndObjectives,
                includeRuntime,
                createXapiRegistrationIdIfAbsent);
        }

        public static api_models.RegistrationSchema GetRegistrationReport(ExternalRegistrationId regId
            , ExternalConfiguration cfg
            , bool includeChildResults
            , bool includeInteractionsAndObjectives
            , bool includeRuntime,
            bool createXapiRegistrationIdIfAbsent)
        {
            // No preloaded row is available here, so the constructor and GetRegistrationInfo
            // receive null for it.
            var rr = new ApiRegistrationReporter(regId, cfg, null);
            return rr.BuildRegistrationReport(includeChildResults,
                includeInteractionsAndObjectives,
                includeRuntime,
                createXapiRegistrationIdIfAbsent);
        }

        public static api_models.RegistrationSchema GetRegistrationReport(ExternalConfiguration cfg,
            RegistrationRow regRow,
            bool includeChildResults,
            bool includeInteractionsAndObjectives,
            bool includeRuntime,
            bool createXapiRegistrationIdIfAbsent)
        {
            // The external ID is rebuilt from the row's columns, and the same row is handed on so
            // the registration lookup can use it.
            var regId = ExternalRegistrationId.BuildFromDictionary(cfg, regRow.Row.ToIDictionary());
            var rr = new ApiRegistrationReporter(regId, cfg, regRow);
            return rr.BuildRegistrationReport(includeChildResults,
                includeInteractionsAndObjectives,
                includeRuntime,
                createXapiRegistrationIdIfAbsent);
        }


        /// <summary>
        /// These fields are set once in the constructor and then only read by the builder methods,
        /// so an instance describes exactly one registration.
        /// </summary>
        private ExternalRegistrationId _regId;
        private Registration _reg;
        private ExternalConfiguration _cfg;
        private Package _pkg;
        private RegistrationRow _regRow;

        private ApiRegistrationReporter(ExternalRegistrationId regId, ExternalConfiguration cfg, RegistrationRow regRow)
        {
            // Precondition: the ID must carry an initialized instance, because the report exposes
            // that instance number. Otherwise construction fails before any lookup is made.
            if (!regId.IsInstanceInitialized)
            {
                throw new InvalidOperationException(
                    "ApiRegistrationReporter expects a registration ID with an intialized instance!");
            }

            // The external ID is first translated to the internal SCORM registration ID, which the
            // retrieval call needs.
            var scormId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(regId, cfg);
            _regId = regId;
            _regRow = regRow;
            // The cast requires the configured retrieval implementation to be
            // SqlRetrieveImplementation; any other type raises an InvalidCastException here.
            _reg = ((SqlRetrieveImplementation)Retrieve.Implementation).GetRegistrationInfo(scormId, cfg, regRow);
            _cfg = cfg;
            // The package is cached so the builders can reach its learning standard and
            // learning-object tree without going back through the registration.
            _pkg = _reg.Package;
        }

        private const String CourseReferenceSchemaCacheKey = "Course_Reference_Schema";


        private api_models.RegistrationSchema BuildRegistrationReport(
            bool includeChildResults,
            bool includeInteractionsAndObjectives,
            bool includeRuntime,
            bool createXapiRegistrationIdIfAbsent
        )
        {
            var result = new api_models.RegistrationSchema();

            // RegistrationInfo wraps the loaded registration and is used here only for its
            // completion amount.
            var info = new RegistrationInfo(_reg);

            // Get the registration summary stuff
            result = BuildRegistrationSchema(_regId, _cfg, createXapiRegistrationIdIfAbsent);


            // Record the progress info in the result object
            result.RegistrationCompletionAmount = info.CompletionAmount;

            // Add the top-level activity result.
            var root = _pkg.LearningObjects[0];
            // The first learning object is treated as the root of the activity tree. For a Tin Can
            // package whose root activity has no runtime, ActivityDetails ends up null.
            result.ActivityDetails = BuildActivityResult(root, _pkg.LearningStandard, includeChildResults,
                includeInteractionsAndObjectives, includeRuntime);

            // Generate the data for any global objectives that we have
            if (_reg.GlobalObjectives.Length > 0)
            {
                // The list is created only when global objectives exist. With none,
                // GlobalObjectives stays unset instead of becoming an empty list.
                result.GlobalObjectives = new List<api_models.ObjectiveSchema>();
            }
            foreach (GlobalObjective go in _reg.GlobalObjectives)
            {
                var oReport = new api_models.ObjectiveSchema();
                oReport.Id = go.Identifier;
                oReport.Primary = false;

                // if our normalized measure is properly set, add the score to the result
                if (go.MeasureStatus)
                {
                    oReport.Score = new api_models.ScoreSchema();
                    // The normalized measure is scaled to a percentage; for example, 0.85 becomes
                    // 85.
                    oReport.Score.Scaled = go.NormalizedMeasure*100;
                }

                // Determine the success status.
                // The API here defines things a little differently because the RTE
                // deals with it differently in SCORM 1.2.  In the API here, we only
                // need to pass what the user passed in through the RTE.
                String successEnum = go.ProgressStatus
                    ? (go.SatisfiedStatus ? "PASSED" : "FAILED")
                    : "UNKNOWN";
                // The enum property is chosen by name, and the string is converted to that
                // property's enum type.
                EnumUtilities.SetEnum(oReport, "ObjectiveSuccess", successEnum);

                result.GlobalObjectives.Add(oReport);
            }

            // Create the shared data collection
            if (_reg.SharedData.Length > 0)
            {
                // BuildRegistrationSchema has already filled SharedData from the same source. When
                // entries exist, this replaces that list with a freshly built one holding the same
                // items, so entries are not doubled.
                result.SharedData = new List<api_models.SharedDataEntrySchema>();
            }
            foreach (SharedData sd in _reg.SharedData)
            {
                var item = new api_models.SharedDataEntrySchema();
                item.Id = sd.SharedDataId;
                // The stored data object is flattened to its string form for the API.
                item.Value = sd.Data.ToString();
                result.SharedData.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Fills the summary part of the report from the registration's summary: ID and instance,
        /// score, completion and success, dates, xAPI and LTI identifiers, course, learner, shared
        /// data and dispatch ID.
        /// </summary>
        private api_models.RegistrationSchema BuildRegistrationSchema(ExternalRegistrationId regId
            , ExternalConfiguration externalConfig
            , bool createXapiRegistrationIdIfAbsent)
        {
            var schema = new api_models.RegistrationSchema();

            Registration reg = _reg;

            RegistrationSummary summary = reg.GetRegistrationSummary();

            // Set the id properly.
            // When this report is requested for one course instance, as in this case,
            // expose the ID of the whole learner launch button (aka, set the instance
            // ID to -1) so that it can be used for the follow-up requests.

            var lbRegId = (ExternalRegistrationId)regId.Clone();
            // Only the clone is altered, so regId keeps its real instance. For an ID with instance
            // 3, Id is persisted with instance -1 while Instance reports 3.
            lbRegId.InstanceId = -1;
            schema.Id = lbRegId.PersistToString(false);
            schema.Instance = regId.InstanceId;

            // Setup ScoreIsKnown flag
            // If data is returned to the fornt-end, then one or more modules have been
            // completed so there is a score. If there is no score, then we pass null.
            if (summary.ScoreIsKnown)
            {
                schema.Score = new api_models.ScoreSchema();
                schema.Score.Scaled = summary.Score; // server stores this in 0..100 format, not 0..1
            }

            // Setup the credit value
            EnumUtilities.SetEnum(schema, "RegistrationCompletion"
                , (summary.CompletionStatus == Completion.COMPLETE ? "completed" : summary.CompletionStatus.ToString()));


            // Setup the success value
            EnumUtilities.SetEnum(schema, "RegistrationSuccess", summary.SuccessStatus.ToString());

            // Set the total seconds tracked.
            schema.TotalSecondsTracked = summary.TotalSecondsTracked;

            // T and Z are literal characters in this pattern, so the text always ends in Z
            // whatever the value's kind. The helper then parses that text into the API date type.
            schema.Updated = SwaggerDateHelper.GetApiDateTime(summary.Updated.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture));

            // These dates are nullable, so the ISO 8601 helper converts each one before it is
            // parsed into the API form.
            schema.FirstAccessDate = SwaggerDateHelper.GetApiDateTime(NullableDateTime.GetISO8601String(summary.FirstAccessDateUTC));
            schema.LastAccessDate = SwaggerDateHelper.GetApiDateTime(NullableDateTime.GetISO8601String(summary.LastAccessDateUTC));
            schema.CompletedDate = SwaggerDateHelper.GetApiDateTime(NullableDateTime.GetISO8601String(summary.CompletedDateUTC));
            schema.CreatedDate = SwaggerDateHelper.GetApiDateTime(NullableDateTime.GetISO8601String(summary.CreationDateUTC));
            schema.XapiRegistrationId = summary.XAPIRegistrationId;

            // A new xAPI registration ID is requested only when the caller allows it and the
            // summary has none; the same flag is passed through to the manager call.
            if (createXapiRegistrationIdIfAbsent && string.IsNullOrEmpty(schema.XapiRegistrationId))
            {
                // create registration id for the xAPI statements:
                schema.XapiRegistrationId = ScormEngineManager.Implementation.GetTinCanRegistrationIdFromExternalRegistrationId(regId, externalConfig, createXapiRegistrationIdIfAbsent);
            }

            // Make sure to tell the user the LTI Subject ID from the passed back value
            if (_pkg.LearningStandard.IsLti13())
            {
                // The LTI subject identifier is looked up only for LTI 1.3 packages and is
                // otherwise left unset.
                schema.Lti13SubjectIdentifier = Lti.AssignmentAndGradesCommon.GetSubjectIdentifier(regId, externalConfig);
            }

            // Make sure to give the user back the course info from this registration id
            schema.Course = CourseSchemaFactory.GetCourseReferenceSchema(Integration.Implementation.GetExternalPackageIdFromExternalRegId(regId, externalConfig, true), _pkg);

            // Make sure to give the user back the learner info from this registration id
            var learner = regId.GetLearnerInformation(externalConfig);
            // The learner schema is always created and copies only the ID and the two name fields.
            schema.Learner = new api_models.LearnerSchema();
            schema.Learner.Id = learner.Id;
            schema.Learner.FirstName = learner.FirstName;
            schema.Learner.LastName = learner.LastName;

            // Create the shared data collection
            if (reg.SharedData.Length > 0)
            {
                // As with global objectives, the list exists only when the registration has shared
                // data.
                schema.SharedData = new List<api_models.SharedDataEntrySchema>();
            }
            foreach (var sd in reg.SharedData)
            {
                var item = new api_models.SharedDataEntrySchema();
                item.Id = sd.SharedDataId;
                item.Value = sd.Data.ToString();
                schema.SharedData.Add(item);
            }

            //if package has Dispatch run fetch dispatch_id.

            if(DispatchManager.Implementation.IsDispatchRegistration(regId, externalConfig))
            {
                // The dispatch record is looked up by tenant and SCORM registration ID, and its
                // DispatchId is read from the result directly.
                DispatchRegistration dispatchReg = DispatchRegistrationDAO.Instance.GetByScormRegistrationId(externalConfig.CreateDataHelper(),
                                                        externalConfig.EngineTenant.Id,
                                                        regId.GetScormRegistrationId(externalConfig));
                // DispatchId is filled only for dispatch registrations; for others it keeps its
                // default.
                schema.DispatchId = dispatchReg.DispatchId;

            }

            return schema;
        }

        

        /// <summary>
        /// Builds one node of the activity tree and, if child reports are requested, recurses into
        /// every child learning object with the same flags. The result's depth therefore matches
        /// the depth of the package tree.
        /// </summary>
        private api_models.ActivityResultSchema BuildActivityResult(LearningObject lo,
            LearningStandard learningStandard,
            bool includeChildReports,
            bool includeInteractionsAndObjectives,
            bool includeRuntimeData)
        {
            var ar = new api_models.ActivityResultSchema();

            // The activity is found by matching database identifiers; the lookup throws when the
            // registration has no matching activity.
            var act = GetActivityFromLearningObject(lo, _reg, _regId);

            // A Tin Can activity with no runtime yields null. When that happens for a child, a
            // null entry is added to its parent's Children list.
            if (learningStandard.IsTinCan() && act.RunTime == null)
                return null;

            // Grab the data we need from the SCORM API Object to build/serialized the report
            var primObjective = act.GetPrimaryObjective();
            var attemptProgressStatus = act.AttemptProgressStatus;
            var attemptCompletionStatus = act.AttemptCompletionStatus;
            // Completion is known only when the progress flag is set. For example, progress true
            // with completion false gives INCOMPLETE, and progress false gives UNKNOWN whatever
            // the completion flag says.
            var completion = attemptProgressStatus ? (attemptCompletionStatus ? Completion.COMPLETE : Completion.INCOMPLETE) : Completion.UNKNOWN;

            var progressStatus = primObjective.ProgressStatus;
            var satisfiedStatus = primObjective.SatisfiedStatus;
            // Success follows the same pattern on the primary objective: no progress gives
            // UNKNOWN, and otherwise satisfied gives PASSED and unsatisfied gives FAILED.
            var success = progressStatus ? (satisfiedStatus ? Success.PASSED : Success.FAILED) : Success.UNKNOWN;    

            ar.Id = act.ItemIdentifier;
            ar.Title = lo.Title;
            EnumUtilities.SetEnum(ar, "ActivitySuccess", success.ToString());
            // COMPLETE is sent as the string "completed"; every other value is sent by its enum
            // name.
            EnumUtilities.SetEnum(ar, "ActivityCompletion", (completion == Completion.COMPLETE ? "completed" : completion.ToString()));

            // Add the number of attempts
            ar.Attempts = act.ActivityAttemptCount;

            // Grab the static info
            ar.StaticProperties = BuildStaticProperties(lo, learningStandard);

            // Build the runtime data only if requested to do so
            if (includeRuntimeData)
            {
                // getRuntimeReport itself returns null when the activity has no runtime, so
                // Runtime may still be null here.
                ar.Runtime = getRuntimeReport(act, includeInteractionsAndObjectives);
            }

            // Set the time tracked by the learner
            if (act.RunTime != null)
            {
                // Time tracked is set whenever a runtime exists, even when the full runtime report
                // was not requested.
                ar.TimeTracked = act.RunTime.TotalTimeTracked.ToNullCmiString();
            }

            // if our normalized measure is properly set, add the score to the result
            if (primObjective.MeasureStatus)
            {
                ar.Score = new api_models.ScoreSchema();
                // The same percentage scaling as for global objectives applies; for example, 0.5
                // becomes 50.
                ar.Score.Scaled = primObjective.NormalizedMeasure * 100;
            }

            // Add the objectives report if we've been asked to
            if (includeInteractionsAndObjectives)
            {
                // Objectives here come from the activity's sequencing objectives, which are
                // separate from the runtime objectives that getRuntimeReport adds.
                ar.Objectives = GetObjectives(act);
            }
            // Add the child nodes if we've been asked to
            if (includeChildReports)
            {
                ar.Children = new List<api_models.ActivityResultSchema>();
                // Children are visited in the learning object's own order, so the report keeps the
                // package's item order.
                foreach (LearningObject child in lo.Children)
                {
                    ar.Children.Add(
                        BuildActivityResult(child, learningStandard, includeChildReports, includeInteractionsAndObjectives,
                            includeRuntimeData));
                }
            }

            return ar;
        }

        /// <summary>
        /// Turns each of the activity's objectives into a schema holding its current and previous
        /// success, its completion, its score and its optional measures. The result is an empty
        /// list when the activity has none.
        /// </summary>
        private List<api_models.ObjectiveSchema> GetObjectives(Activity act)
        {
            var objectives = new List<api_models.ObjectiveSchema>();

            foreach (ActivityObjective ao in act.ActivityObjectives)
            {
                var oReport = new api_models.ObjectiveSchema();
                oReport.Id = ao.Identifier;
                oReport.Primary = ao.Primary;
                // The first-success timestamp is passed through ToNullString rather than a plain
                // ToString.
                oReport.FirstSuccessTimeStamp = ao.FirstSuccessTimestampUtc.ToNullString();

                // Add the score object that was used
                if (ao.MeasureStatus)
                {
                    oReport.Score = new api_models.ScoreSchema();
                    // The scaled score is set only when the measure status flag is set; 0.7
                    // becomes 70.
                    oReport.Score.Scaled = (double?) (ao.NormalizedMeasure*100);
                }

                // Add the current success status related things
                Success aoProgressStatus = ao.ProgressStatus
                    ? (ao.SatisfiedStatus ? Success.PASSED : Success.FAILED)
                    : Success.UNKNOWN;
                // Success is derived from the progress and satisfied flags in the same way as for
                // activities.
                EnumUtilities.SetEnum(oReport, "ObjectiveSuccess", aoProgressStatus.ToString());

                Success aoPrevProgressStatus = ao.PrevProgressStatus
                    ? (ao.PrevSatisfiedStatus ? Success.PASSED : Success.FAILED)
                    : Success.UNKNOWN;
                // The previous status uses the separate Prev flags, so an objective can report
                // FAILED now and PASSED earlier, or the reverse.
                EnumUtilities.SetEnum(oReport, "PreviousObjectiveSuccess", aoPrevProgressStatus.ToString());

                // Add the current completion status related things
                Completion aoCompletion = ao.CompletionStatus
                    ? (ao.CompletionStatusValue ? Completion.COMPLETE : Completion.INCOMPLETE)
                    : Completion.UNKNOWN;
                // In this method COMPLETE is sent as upper-case "COMPLETED", whereas the activity
                // and registration builders send lower-case "completed".
                EnumUtilities.SetEnum(oReport, "ObjectiveCompletion", (aoCompletion == Completion.COMPLETE ? "COMPLETED" : aoCompletion.ToString()));

                // Grab the differing RTE specific things hiding underneath
                if (ao.ProgressMeasureStatus)
                {
                    oReport.ProgressMeasure = (double?) ao.ProgressMeasure;
                }
                // Double.MinValue marks a measure that was never set; such fields are left null
                // instead of being reported.
                if (ao.FirstNormalizedMeasure != Double.MinValue)
                {
                    oReport.FirstScoreScaled = ao.FirstNormalizedMeasure;
                }
                // The previous scaled score depends on its own status flag rather than on the
                // MinValue marker.
                if (ao.PrevMeasureStatus)
                {
                    oReport.PreviousScoreScaled = ao.PrevNormalizedMeasure;
                }
                // The max, min and raw scores use the same MinValue marker, so each one appears
                // only when it was actually recorded.
                if (ao.ScoreMax != Double.MinValue)
                {
                    oReport.ScoreMax = ao.ScoreMax;
                }
                if (ao.ScoreMin != Double.MinValue)
                {
                    oReport.ScoreMin = ao.ScoreMin;
                }
                if (ao.ScoreRaw != Double.MinValue)
                {
                    oReport.ScoreRaw = ao.ScoreRaw;
                }

                objectives.Add(oReport);
            }

            return objectives;
        }


        /// <summary>
        /// Builds the manifest-defined, non-runtime properties of a learning object. Because it is
        /// public and static, it can be used without a registration.
        /// </summary>
        public static api_models.StaticPropertiesSchema BuildStaticProperties(LearningObject lo,
            LearningStandard learningStandard)
        {
            var sp = new api_models.StaticPropertiesSchema();

            // Take the easy ones first
            sp.CompletionThreshold = getValueString(lo.CompletionThreshold);
            sp.LaunchData = lo.DataFromLms;
            sp.MaxTimeAllowed = lo.MaxTimeAllowed.ToCmiString();

            // Handle completely different states for the 1.2/1.3 vs. the 2004 for scaled passing score
            sp.ScaledPassingScore = 0;
            double normalizedScore = lo.GetNormalizedScore(learningStandard);
            // GetNormalizedScore signals that no passing score is defined by returning
            // double.MinValue; that test decides ScaledPassingScoreUsed.
            sp.ScaledPassingScoreUsed = normalizedScore != double.MinValue;
            if (sp.ScaledPassingScoreUsed.Value)
            {
                sp.ScaledPassingScore = normalizedScore;
            }
            else
            {
                // Without a passing score the default depends on the standard: 0 for SCORM 2004
                // and -1 for any other standard.
                sp.ScaledPassingScore = (learningStandard.IsScorm2004() ? 0 : -1);
            }

            // An undefined time-limit action is sent as an empty string; any other value is sent
            // by its name.
            sp.TimeLimitAction = lo.TimeLimitAction.Value == TimeLimitActionValue.Undefined ? "" : lo.TimeLimitAction.ToString();

            return sp;
        }


        /// <summary>
        /// Scans the registration's activities in order and returns the first whose ScormObject
        /// database identifier equals the learning object's. For example, if the second of three
        /// activities matches, the third is never examined.
        /// </summary>
        public static Activity GetActivityFromLearningObject(LearningObject lo, Registration reg, ExternalRegistrationId regId)
        {
            foreach (var act in reg.Activities)
            {
                string nullRef = null;
                // Null parts are checked from the outermost inward, and only the first missing one
                // is recorded, so each bad activity produces at most one warning.
                if (act == null)
                {
                    nullRef = "act";
                }
                else if (act.ScormObject == null)
                {
                    nullRef = "act.ScormObject";
                }
                else if (act.ScormObject.DatabaseIdentifier == null)
                {
                    nullRef = "act.ScormObject.DatabaseIdentifier";
                }
                else if (lo == null)
                {
                    nullRef = "lo";
                }

                if (nullRef == null && act.ScormObject.DatabaseIdentifier.Equals(lo.DatabaseIdentifier))
                {
                    return act;
                }
                if (nullRef != null)
                {
                    // A bad activity is logged and skipped rather than aborting the scan, so one
                    // broken entry does not hide a later match.
                    Logger.WarningFormat("Registration '{0}' null reference on '{1}' in GetActivityFromLearningObject looking up '{2}'",
                                         regId,
                                         nullRef,
                                         lo == null ? "" : lo.DatabaseIdentifier);
                }
            }

            // This is reached only after every activity fails to match or was skipped for a null
            // part.
            throw new InvalidOperationException(string.Format("Registration '{0}' does not have an activity with ID '{1}'",
                regId, lo.ItemIdentifier));
        }


        /// <summary>
        /// Copies an activity's runtime data into the API schema and returns null when the activity
        /// has no runtime. Interactions and runtime objectives are added only when they are
        /// requested.
        /// </summary>
        private api_models.RuntimeSchema getRuntimeReport(Activity act, bool includeInteractionsAndObjectives)
        {
            if (act.RunTime == null)
            {
                return null;
            }

            var stateData = new api_models.RuntimeSchema();

            ActivityRunTime runtime = act.RunTime;

            // Status and score values go through getValueString, which lower-cases them and maps
            // null or unset values to an empty string.
            stateData.CompletionStatus = getValueString(runtime.CompletionStatus);
            stateData.Credit = getValueString(runtime.Credit.Value);
            stateData.Entry = getValueString(runtime.Entry.Value);
            stateData.Exit = getValueString(runtime.Exit.Value);
            stateData.Location = runtime.Location.ToString();
            stateData.Mode = getValueString(runtime.Mode.Value);
            stateData.ProgressMeasure = getValueString(runtime.ProgressMeasure);
            stateData.ScoreScaled = getValueString(runtime.ScoreScaled);
            stateData.ScoreRaw = getValueString(runtime.ScoreRaw);
            stateData.ScoreMin = getValueString(runtime.ScoreMin);
            stateData.ScoreMax = getValueString(runtime.ScoreMax);
            stateData.TotalTime = runtime.TotalTime.ToCmiString();
            stateData.TimeTracked = runtime.TotalTimeTracked.ToCmiString();
            // The success status is passed as its value rather than as a string, so SetEnum maps
            // that value onto the RuntimeSuccessStatus property.
            EnumUtilities.SetEnum(stateData, "RuntimeSuccessStatus", runtime.SuccessStatus);
            stateData.SuspendData = runtime.SuspendData.ToString();

            stateData.LearnerPreference = new api_models.LearnerPreferenceSchema();
            stateData.LearnerPreference.AudioLevel = runtime.AudioLevel;
            stateData.LearnerPreference.Language = runtime.LanguagePreference;
            stateData.LearnerPreference.DeliverySpeed = runtime.DeliverySpeed;
            stateData.LearnerPreference.AudioCaptioning = runtime.AudioCaptioning;

            // Both comment lists are always created, so an activity without comments gets empty
            // lists rather than null.
            stateData.LearnerComments = new List<api_models.CommentSchema>();
            foreach (ActivityRunTimeComment comment in runtime.Comments)
            {
                var c = new api_models.CommentSchema();
                c.Value = comment.Comment.ToString();
                c.Location = comment.Location.ToString();
                c.DateTime = comment.Timestamp;
                stateData.LearnerComments.Add(c);
            }

            stateData.LmsComments = new List<api_models.CommentSchema>();
            foreach (ActivityRunTimeComment comment in runtime.CommentsFromLMS)
            {
                var c = new api_models.CommentSchema();
                c.Value = comment.Comment.ToString();
                c.Location = comment.Location.ToString();
                c.DateTime = comment.Timestamp;
                stateData.LmsComments.Add(c);
            }

            if (includeInteractionsAndObjectives)
            {
                // Interactions and runtime objectives can be large, so they are included only when
                // the caller asks for them.
                stateData.RuntimeInteractions = getInteractions(runtime.Interactions);

                stateData.RuntimeObjectives = new List<api_models.RuntimeObjectiveSchema>();
                foreach (ActivityRunTimeObjective objective in runtime.Objectives)
                {
                    // Each runtime objective has its scores rendered as strings through
                    // getValueString, with unset values becoming empty strings.
                    var o = new api_models.RuntimeObjectiveSchema();
                    o.Id = objective.Identifier;
                    o.ScoreScaled = getValueString(objective.ScoreScaled);
                    o.ScoreMin = getValueString(objective.ScoreMin);
                    o.ScoreRaw = getValueString(objective.ScoreRaw);
                    o.ScoreMax = getValueString(objective.ScoreMax);
                    EnumUtilities.SetEnum(o, "RuntimeObjectiveSuccessStatus", objective.SuccessStatus);
                    EnumUtilities.SetEnum(o, "RuntimeObjectiveCompletionStatus", objective.CompletionStatus);
                    o.ProgressMeasure = getValueString(objective.ProgressMeasure);
                    o.Description = objective.Description.ToString();
                    stateData.RuntimeObjectives.Add(o);
                }
            }
            return stateData;
        }

        /// <summary>
        /// Converts each stored interaction into its API schema, keeping the source order.
        /// Objective IDs and correct responses are copied into new lists.
        /// </summary>
        private List<api_models.RuntimeInteractionSchema> getInteractions(
            ActivityRunTimeInteraction[] srcInteractions)
        {
            var dstInteractions = new List<api_models.RuntimeInteractionSchema>();

            foreach (ActivityRunTimeInteraction srcInteraction in srcInteractions)
            {
                var dstInteraction = new api_models.RuntimeInteractionSchema();

                dstInteraction.Id = srcInteraction.Id;
                // An undefined interaction type is reported as null instead of being mapped to an
                // enum value.
                if (srcInteraction.Type.Value == InteractionTypeValue.Undefined)
                {
                    dstInteraction.Type = null;
                }
                else
                {
                    EnumUtilities.SetEnum(dstInteraction, "Type", srcInteraction.Type.Value);
                }
                dstInteraction.Objectives = new List<string>();
                foreach (var obj in srcInteraction.Objectives)
                {
                    dstInteraction.Objectives.Add(obj);
                }
                dstInteraction.Timestamp = srcInteraction.Timestamp;
                dstInteraction.TimestampUtc = srcInteraction.TimestampUtc.ToString();
                dstInteraction.CorrectResponses = new List<string>();
                foreach (var correct in srcInteraction.CorrectResponses)
                {
                    dstInteraction.CorrectResponses.Add(correct);
                }
                dstInteraction.Weighting = getValueString(srcInteraction.Weighting);
                dstInteraction.LearnerResponse = srcInteraction.LearnerResponse.ToString();
                // The result is taken from the Value of its wrapper and then lower-cased by
                // getValueString.
                dstInteraction.Result = getValueString(srcInteraction.Result.Value);
                dstInteraction.Latency = srcInteraction.Latency.ToCmiString();
                dstInteraction.Description = srcInteraction.Description.ToString();

                dstInteractions.Add(dstInteraction);
            }

            return dstInteractions;
        }

        /// <summary>
        /// Renders an arbitrary value as lower-case text. Null becomes "", and an object array
        /// becomes its items joined with commas. For example, {"A","B"} first builds ", a, b"; the
        /// leading comma is trimmed and then the spaces, giving "a, b".
        /// </summary>
        private string getValueString(Object value)
        {
            if (value == null)
            {
                return "";
            }
            else if (value is Object[])
            {
                Object[] arr = (Object[]) value;
                string ret = "";
                foreach (Object o in arr)
                {
                    ret += ", " + o.ToString().ToLowerInvariant();
                }
                return ret.TrimStart(",".ToCharArray()).Trim();
            }
            else
            {
                // The ?? guard covers a ToString that returns null, so the lower-casing never runs
                // on null.
                return (value.ToString() ?? ""
                    ).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Double arguments bind to this overload. It maps the Double.MinValue marker to "" and
        /// otherwise uses the invariant culture, so 0.5 is always written "0.5" whatever the server
        /// locale.
        /// </summary>
        private static string getValueString(double value)
        {
            if (value == Double.MinValue)
            {
                return "";
            }
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
