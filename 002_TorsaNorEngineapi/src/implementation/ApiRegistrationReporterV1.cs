/*
 * Builds the V1 API report for one registration, given its external id, configuration and report
 * format. GetRegistrationReport makes a new instance, and its constructor loads the registration
 * and its package. BuildRegistrationReport then merges the summary fields, the global objectives
 * and the shared data, and for every format except COURSE_SUMMARY it adds a recursive activity
 * tree. FULL_DETAIL adds per-activity objectives, runtime data and static properties through
 * AddDetail and getRuntimeReport. Paired status flags become PASSED/FAILED/COMPLETED/INCOMPLETE or
 * UNKNOWN strings, normalized measures are scaled by 100, and double.MinValue marks a value that
 * was never set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Configuration.GeneratedConfigurationSettings;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using com.torsanor.scormengine.dispatch.db;
using TorsaNor.Engine.api.v2.Models;
using Activity = TorsaNor.ScormContentPlayer.Logic.Activity;
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using CourseSchema = TorsaNor.Engine.api.v2.Models.CourseSchema;
using Logic = TorsaNor.ScormContentPlayer.Logic;

using ActivityResultSchema = TorsaNor.Engine.api.model.ActivityResultSchema;
using RuntimeSchema = TorsaNor.Engine.api.model.RuntimeSchema;
using RuntimeInteractionSchema = TorsaNor.Engine.api.model.RuntimeInteractionSchema;
using RuntimeObjectiveSchema = TorsaNor.Engine.api.model.RuntimeObjectiveSchema;
using ObjectiveSchema = TorsaNor.Engine.api.model.ObjectiveSchema;
using ScoreSchema = TorsaNor.Engine.api.model.ScoreSchema;
using LearnerPreferenceSchema = TorsaNor.Engine.api.model.LearnerPreferenceSchema;
using LearnerSchema = TorsaNor.Engine.api.model.LearnerSchema;
using SharedDataEntrySchema = TorsaNor.Engine.api.model.SharedDataEntrySchema;
using CommentSchema = TorsaNor.Engine.api.model.CommentSchema;
using CompletionAmountSchema = TorsaNor.Engine.api.model.CompletionAmountSchema;
namespace TorsaNor.Engine.api.implementation
{
    public class ApiRegistrationReporterV1
    {
        /// <summary>
        /// State is set once by the constructor and only read afterwards, so each report needs a
        /// fresh instance, which GetRegistrationReport creates on every call.
        /// </summary>
        private Logic.ExternalRegistrationId _regId;
        private Logic.Registration _reg;
        private Logic.ExternalConfiguration _cfg;
        private Logic.ReportFormatValue _format;
        private Logic.Package _pkg;
        /// <summary>
        /// True only for FULL_DETAIL. Any other non-summary format still gets the activity tree,
        /// but without objectives, runtime data or static properties.
        /// </summary>
        protected bool IncludeDetail
        {
            get { return _format == Logic.ReportFormatValue.FULL_DETAIL; }
        }

        private ApiRegistrationReporterV1(Logic.ExternalRegistrationId regId, Logic.ExternalConfiguration cfg, Logic.ReportFormatValue format)
        {
            // UNDEFINED is rejected before the registration is loaded, so a bad format never costs
            // a lookup.
            if (format == Logic.ReportFormatValue.UNDEFINED)
            {
                throw new ArgumentException("Format must be defined");
            }

            _regId = regId;
            // The registration is fetched here, up front, so every builder method can read _reg
            // and _pkg without further lookups. Any exception from GetRegistration surfaces to the
            // caller of GetRegistrationReport.
            _reg = Logic.ScormEngineManager.Implementation.GetRegistration(regId, cfg);
            _cfg = cfg;
            // The package comes from the loaded registration, so the activity tree always matches
            // the package the registration was launched against.
            _pkg = _reg.Package;
            _format = format;
        }

        /// <summary>
        /// Static entry point: validates the format, loads the registration and builds the report
        /// in one call.
        /// </summary>
        public static RegistrationSummarySchema GetRegistrationReport(Logic.ExternalRegistrationId regId, Logic.ExternalConfiguration cfg, Logic.ReportFormatValue format)
        {
            ApiRegistrationReporterV1 rr = new ApiRegistrationReporterV1(regId, cfg, format);
            return rr.BuildRegistrationReport();
        }

        private RegistrationSummarySchema BuildRegistrationReport()
        {
            RegistrationSummarySchema registrationReport = new RegistrationSummarySchema();

            // RegistrationInfo wraps the loaded registration and is read here only for the
            // completion amount.
            RegistrationInfo registrationInfo = new RegistrationInfo(_reg);

            // The summary is produced by the public static builder so it can be shared with
            // callers that hold no instance. The fields set below are layered on top of its
            // result.
            registrationReport = BuildRegistrationSummary(_reg.GetRegistrationSummary(),
                                                        _regId,
                                                        _cfg);

            registrationReport.RegistrationCompletionAmount = registrationInfo.CompletionAmount;
            // COURSE_SUMMARY skips the activity tree. Every other defined format builds it, starting from
            // the first learning object as the root.
            if (_format != Logic.ReportFormatValue.COURSE_SUMMARY)
            {
                // The whole tree is built recursively from the first learning object. For a Tin
                // Can package whose root has no runtime data, BuildActivityResult returns null and
                // ActivityDetails stays null.
                registrationReport.ActivityDetails = BuildActivityResult(_pkg.LearningObjects[0], _pkg.LearningStandard);
            }

            //Global Objectives
            if (_reg.GlobalObjectives.Length > 0)
            {
                // The list is created only when there is at least one global objective, so an
                // empty registration leaves the property unassigned rather than an empty list. The
                // loop below does nothing on an empty array, so Add never runs against an
                // unassigned list.
                registrationReport.GlobalObjectives = new List<ObjectiveSchema>();
            }
            foreach (Logic.GlobalObjective go in _reg.GlobalObjectives)
            {
                ObjectiveSchema objective = new ObjectiveSchema();
                objective.Id = go.Identifier;
                // Global objectives are shared across activities, so none of them is reported as a
                // primary objective.
                objective.Primary = false;

                if (go.MeasureStatus)
                {
                    objective.Score = new ScoreSchema();
                    // Score is set only when a measure exists. A NormalizedMeasure of 0.85 is
                    // reported as 85.
                    objective.Score.Scaled = go.NormalizedMeasure * 100;
                }

                // ProgressStatus gates SatisfiedStatus: when progress is unknown the result is
                // UNKNOWN, even if SatisfiedStatus is true.
                string objSuccess = go.ProgressStatus ? 
                    (go.SatisfiedStatus ? "PASSED" : "FAILED")
                    : "UNKNOWN";
                // The target property is named by a string, so the compiler does not check it
                // against the schema. A renamed schema property must be renamed here as well.
                EnumUtilities.SetEnum(objective, "ObjectiveSuccess", objSuccess);

                // Same gating as success: CompletionStatus says whether CompletionStatusValue is
                // meaningful at all.
                string objCompletion = go.CompletionStatus ?
                    (go.CompletionStatusValue ? "COMPLETED" : "INCOMPLETE")
                    : "UNKNOWN";
                EnumUtilities.SetEnum(objective, "ObjectiveCompletion", objCompletion);

                registrationReport.GlobalObjectives.Add(objective);
            }

            //Shared Data
            if (_reg.SharedData.Length > 0)
            {
                // Same rule as global objectives: the list exists only when there is shared data
                // to add.
                registrationReport.SharedData = new List<SharedDataEntrySchema>();
            }
            foreach (Logic.SharedData sharedDatum in _reg.SharedData)
            {
                SharedDataEntrySchema sharedDataEntry = new SharedDataEntrySchema();
                sharedDataEntry.Id = sharedDatum.SharedDataId;
                // The stored data is rendered as text via ToString.
                sharedDataEntry.Value = sharedDatum.Data.ToString();
                registrationReport.SharedData.Add(sharedDataEntry);
            }

            return registrationReport;
        }


        /// <summary>
        /// Maps an engine registration summary onto the V1 schema, including the course summary,
        /// the learner and, for dispatch registrations, the dispatch id.
        /// </summary>
        public static RegistrationSummarySchema BuildRegistrationSummary(Logic.RegistrationSummary summary, Logic.ExternalRegistrationId regId, Logic.ExternalConfiguration externalConfig)
        {
            RegistrationSummarySchema rrs = new RegistrationSummarySchema();
            // The id is persisted from a clone with InstanceId set to -1, so the caller's regId
            // keeps its instance number. That number is reported separately in Instance.
            Logic.ExternalRegistrationId cleanedRegId =
                (Logic.ExternalRegistrationId)regId.Clone();
            cleanedRegId.InstanceId = -1;
            rrs.Id = cleanedRegId.PersistToString(false);
            rrs.Instance = regId.InstanceId;

            // Unlike activity and objective scores, summary.Score is copied as is, without the 100
            // multiplier.
            if (summary.ScoreIsKnown)
            {
                rrs.Score = new ScoreSchema();
                rrs.Score.Scaled = summary.Score;
            }

            // COMPLETE is written as "completed". Any other value passes its enum name, for
            // example INCOMPLETE or UNKNOWN.
            EnumUtilities.SetEnum(rrs, "RegistrationCompletion",
                (summary.CompletionStatus == Logic.Completion.COMPLETE ? "completed"
                                                                        : summary.CompletionStatus.ToString()));
            EnumUtilities.SetEnum(rrs, "RegistrationSuccess", summary.SuccessStatus.ToString());
            rrs.TotalSecondsTracked = summary.TotalSecondsTracked;
            // The invariant culture keeps the digits and separators the same on every server
            // locale.
            rrs.Updated = summary.Updated.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            // Nullable UTC dates go through the helper, so a missing date does not need special
            // handling here.
            rrs.FirstAccessDate = NullableDateTime.GetISO8601String(summary.FirstAccessDateUTC);
            rrs.LastAccessDate = NullableDateTime.GetISO8601String(summary.LastAccessDateUTC);
            rrs.CompletedDate = NullableDateTime.GetISO8601String(summary.CompletedDateUTC);
            rrs.CreatedDate = NullableDateTime.GetISO8601String(summary.CreationDateUTC);
            rrs.XapiRegistrationId = summary.XAPIRegistrationId;
            // The course is resolved from the package id derived from the registration id, not
            // from a loaded Package object.
            rrs.Course = BuildCourseSummary(
                Implementation.GetExternalPackageIdFromExternalRegId(regId, externalConfig, true), externalConfig);
            Logic.Learner learner = regId.GetLearnerInformation(externalConfig);
            rrs.Learner = new LearnerSchema
                              {
                                  Id = learner.Id,
                                  FirstName = learner.FirstName,
                                  LastName = learner.LastName
                              };
            // Only dispatch registrations get a DispatchId. For all others the property is left
            // unset.
            if (DispatchManager.Implementation.IsDispatchRegistration(regId, externalConfig))
            {
                // The lookup is scoped to the current tenant and uses the internal SCORM
                // registration id, not the external one.
                DispatchRegistration dispatchRegistration = DispatchRegistrationDAO.Instance.GetByScormRegistrationId(externalConfig.CreateDataHelper(), externalConfig.EngineTenant.Id, regId.GetScormRegistrationId(externalConfig));
                rrs.DispatchId = dispatchRegistration.DispatchId;
            }

            return rrs;
        }

        /// <summary>
        /// Returns either a minimal course summary (id and version only), when the
        /// X_LimitPackageInfoInRegistrationResults setting is on, or a full V1 course summary built
        /// from two direct tenant queries.
        /// </summary>
        private static CourseSummarySchema BuildCourseSummary(Logic.ExternalPackageId pkg, Logic.ExternalConfiguration externalConfig)
        {
            CourseSummarySchema courseSummary;
            if (externalConfig.Settings.X_LimitPackageInfoInRegistrationResults)
            {
                courseSummary = new CourseSummarySchema();

                Logic.ExternalPackageId cleanedPkg =
                    (Logic.ExternalPackageId)pkg.Clone();
                // Like the registration id, the persisted Id drops the version, and the real
                // version goes into Version.
                cleanedPkg.VersionId = -1;
                courseSummary.Id = cleanedPkg.PersistToString(false);
                courseSummary.Version = pkg.VersionId;

                return courseSummary;
            }

            // Going to do the query by hand so we don't pay the price of instantiating the whole Package object
            Logic.DataAccess.DataHelperFactory qh = externalConfig.DataHelperFactory;
            ArrayList packParms = pkg.BuildSPParams();

            packParms.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            SimpleQueryHelper packQH = SimpleQueryHelper.GetTenantQueryHelper(qh, "ScormPackage", externalConfig.EngineTenant.Id);
            // Both queries below key on the internal SCORM package id resolved from the external
            // one.
            string scormPkgId = pkg.GetScormPackageId(externalConfig);
            // Only the update timestamp is selected. The package must have a row for this tenant,
            // or packRow[0] throws.
            DbRow[] packRow = packQH.Query(new EngineSPParam("scorm_package_id", scormPkgId), new string[] { "update_dt" });
            DateTime lastUpdated = packRow[0].GetDateTime("update_dt");

            SimpleQueryHelper regQH = SimpleQueryHelper.GetTenantQueryHelper(qh, "ScormRegistration", externalConfig.EngineTenant.Id);
            // COUNT(*) over the package's registrations in this tenant yields a single row, whose
            // first column is the count.
            DbRow[] regInfo = regQH.Query(new EngineSPParam("scorm_package_id", scormPkgId), new string[] { "COUNT(*)" });
            // A package with no registrations gives a count of 0 here, not an empty result.
            int regCount = regInfo[0].GetInt(0);


            // The stored update time is treated as local time and converted to the API's date-time
            // form before being written as an ISO string.
            return CourseSchemaFactory.GetCourseSummarySchemaV1(pkg, externalConfig, SwaggerDateHelper.GetIsoDateTime(SwaggerDateHelper.GetApiDateTimeFromLocal(lastUpdated)), regCount);
        }

        /// <summary>
        /// Converts V2 model to V1
        /// </summary>
        /// <param name="src">V2 CourseSchema, aka CourseSummarySchema (this object will have a larger set of properties as V1)</param>
        /// <returns></returns>
        private static CourseSummarySchema ConvertToV1(CourseSchema src)
        {
            CourseSummarySchema result = new CourseSummarySchema();
            result.Id = src.Id;
            // Version and RegistrationCount are nullable in V2 but plain values in V1, so both go
            // through NullableHelper marked as required.
            result.Version = NullableHelper.GetValue(src.Version, "Version", NonNullReason.IsRequired);
            result.Title = src.Title;
            result.RegistrationCount = NullableHelper.GetValue(src.RegistrationCount, "RegistrationCount", NonNullReason.IsRequired);
            result.Updated = SwaggerDateHelper.GetIsoDateTime(src.Updated);

            if (src.CourseLearningStandard != null)
            {
                // The V2 learning standard is passed by name through CourseSchemaFactory's V1
                // mapping before it is set on the result.
                EnumUtilities.SetEnum(result, "CourseLearningStandard", CourseSchemaFactory.convertStandardToV1(src.CourseLearningStandard.ToString()));
            }

            // Without V2 metadata the V1 result carries no Metadata object at all.
            if (src.Metadata == null)
            {
                return result;
            }

            Metadata metadataV1 = new Metadata();
            metadataV1.Title = src.Metadata.Title == null ? null : src.Metadata.Title;
            metadataV1.TitleLanguage = src.Metadata.TitleLanguage == null ? null : src.Metadata.TitleLanguage;
            metadataV1.Description = src.Metadata.Description == null ? null : src.Metadata.Description;
            metadataV1.DescriptionLanguage = src.Metadata.DescriptionLanguage == null ? null : src.Metadata.DescriptionLanguage;

            result.Metadata = metadataV1;

            return result;
        }

        /// <summary>
        /// Builds one node of the activity tree and then recurses into every child learning object.
        /// The depth of the result follows the package's learning object hierarchy.
        /// </summary>
        private ActivityResultSchema BuildActivityResult(Logic.LearningObject lo, Logic.LearningStandard learningStandard)
        {
            ActivityResultSchema ar = new ActivityResultSchema();
            // The shared V2 reporter resolves the runtime Activity for this learning object within
            // the loaded registration.
            Activity act = ApiRegistrationReporter.GetActivityFromLearningObject(lo, _reg, _regId);

            // A Tin Can activity with no runtime data yields null. At a child level that null is
            // still added to the parent's Children list.
            if (learningStandard.IsTinCan() && act.RunTime == null)
            {
                return null;
            }

            // Success for the node is taken from the activity's primary objective, while
            // completion comes from the activity's attempt flags.
            Logic.ActivityObjective primaryObj = act.GetPrimaryObjective();

            //ACTIVITY SUCCESS AND COMPLETION------------
            bool attemptProgress = act.AttemptProgressStatus;
            bool attemptCompletion = act.AttemptCompletionStatus;
            // AttemptProgressStatus gates the completion flag: when it is false the result is
            // UNKNOWN. When it is true, AttemptCompletionStatus picks COMPLETE or INCOMPLETE.
            Logic.Completion attemptCompletionEnum = attemptProgress ? (attemptCompletion ? Logic.Completion.COMPLETE : Logic.Completion.INCOMPLETE)
                                                                   : Logic.Completion.UNKNOWN;

            bool objProgress = primaryObj.ProgressStatus;
            bool objSatisfied = primaryObj.SatisfiedStatus;
            Logic.Success attemptSuccessEnum = objProgress ? (objSatisfied ? Logic.Success.PASSED : Logic.Success.FAILED)
                                                                : Logic.Success.UNKNOWN;

            ar.Id = act.ItemIdentifier;
            ar.Active = act.Active;
            ar.Title = lo.Title;

            EnumUtilities.SetEnum(ar, "ActivitySuccess", attemptSuccessEnum.ToString());
            // COMPLETE is written as "completed", matching the registration-level mapping. Other
            // values pass their enum names.
            EnumUtilities.SetEnum(ar, "ActivityCompletion", attemptCompletionEnum == Logic.Completion.COMPLETE ? "completed" : attemptCompletionEnum.ToString());

            ar.Attempts = act.ActivityAttemptCount;
            ar.ActivityProgressKnown = act.ActivityProgressStatus;

            // TimeTracked needs runtime data. The absolute durations below come from the activity
            // itself and are always set.
            if (act.RunTime != null)
            {
                ar.TimeTracked = act.RunTime.TotalTimeTracked.ToNullCmiString();
            }
            ar.ActivityAbsoluteDuration = act.ActivityAbsoluteDuration.ToNullCmiString();
            ar.AttemptAbsoluteDuration = act.AttemptAbsoluteDuration.ToNullCmiString();

            if (primaryObj.MeasureStatus)
            {
                ar.Score = new ScoreSchema();
                // The primary objective's NormalizedMeasure of 0.5 is reported as a score of 50,
                // and only when MeasureStatus is set.
                ar.Score.Scaled = primaryObj.NormalizedMeasure * 100;
            }

            //Added if block for retro compatibility, if detail is requested return it all in the objectives
            if (IncludeDetail)
            {
                AddDetail(lo, act, ar, learningStandard);
            }

            // Children is always a list, empty for a leaf, so consumers never see it unset on a
            // built node.
            ar.Children = new List<ActivityResultSchema>();
            foreach (Logic.LearningObject lop in lo.Children)
            {
                // Each child is built with the same standard and format, so detail inclusion is
                // uniform across the tree.
                ar.Children.Add(BuildActivityResult(lop, learningStandard));
            }

            return ar;
        }

        /// <summary>
        /// Adds the FULL_DETAIL fields to an activity node: completion amount, previous-attempt
        /// state, sequencing properties, every activity objective, runtime data and static
        /// properties.
        /// </summary>
        private void AddDetail(Logic.LearningObject lo, Activity act, ActivityResultSchema result, Logic.LearningStandard learningStandard)
        {
            if (act.AttemptCompletionAmountStatus)
            {
                result.CompletionAmount = new CompletionAmountSchema();
                // The completion amount is scaled like scores: 0.4 becomes 40. It is set only when
                // its status flag is true.
                result.CompletionAmount.Scaled = act.AttemptCompletionAmount * 100;
            }

            // The previous attempt uses the same gating as the current one: without progress
            // status it is UNKNOWN.
            Logic.Completion prevAttemptCompletion = act.PrevAttemptProgressStatus ? (act.PrevAttemptCompletionStatus ? Logic.Completion.COMPLETE
                                                                                                                      : Logic.Completion.INCOMPLETE)
                                                                                    : Logic.Completion.UNKNOWN;

            EnumUtilities.SetEnum(result, "PreviousAttemptCompletion",
                prevAttemptCompletion == Logic.Completion.COMPLETE ? "completed"
                                                                    : prevAttemptCompletion.ToString());

            result.Included = act.Included;
            result.Ordinal = act.Ordinal;
            result.SelectedChildren = act.SelectedChildren;
            result.RandomizedChildren = act.RandomizedChildren;
            result.AttemptedDuringThisAttempt = act.AttemptedDuringThisAttempt;
            result.ActivityStartTime = act.ActivityStartTimestampUtc.ToNullString();
            result.AttemptStartTime = act.AttemptStartTimestampUtc.ToNullString();
            result.FirstCompletionTime = act.FirstCompletionTimestampUtc.ToNullString();
            // This overwrites the value BuildActivityResult already set, using the same source and
            // conversion.
            result.AttemptAbsoluteDuration = act.AttemptAbsoluteDuration.ToNullCmiString();
            result.Suspended = act.Suspended;
            // In detail mode the objectives list always exists, even when the activity has no
            // objectives.
            result.Objectives = new System.Collections.Generic.List<ObjectiveSchema>();
            foreach (Logic.ActivityObjective actObj in act.ActivityObjectives)
            {
                ObjectiveSchema objective = new ObjectiveSchema();
                objective.Id = actObj.Identifier;
                objective.Primary = actObj.Primary;

                if (actObj.MeasureStatus)
                {
                    objective.Score = new ScoreSchema();
                    objective.Score.Scaled = actObj.NormalizedMeasure * 100;
                }


                // Current success is gated by ProgressStatus, and previous success by
                // PrevProgressStatus, independently of each other.
                string objSuccess = actObj.ProgressStatus ?
                    (actObj.SatisfiedStatus ? "PASSED" : "FAILED")
                    : "UNKNOWN";
                EnumUtilities.SetEnum(objective, "ObjectiveSuccess", objSuccess);

                string attemptSuccess = actObj.PrevProgressStatus ?
                    (actObj.PrevSatisfiedStatus ? "PASSED" : "FAILED")
                    : "UNKNOWN";
                EnumUtilities.SetEnum(objective, "PreviousObjectiveSuccess", attemptSuccess);

                Logic.Completion objCompletion = actObj.CompletionStatus ?
                    (actObj.CompletionStatusValue ? Logic.Completion.COMPLETE
                                                  : Logic.Completion.INCOMPLETE)
                    : Logic.Completion.UNKNOWN;
                EnumUtilities.SetEnum(objective, "ObjectiveCompletion",
                    objCompletion == Logic.Completion.COMPLETE ? "completed"
                                                                : objCompletion.ToString());

                if (actObj.ProgressMeasureStatus)
                {
                    objective.ProgressMeasure = actObj.ProgressMeasure;
                }
                // double.MinValue means never recorded, so these optional scores stay unset rather
                // than reporting that sentinel.
                if (actObj.FirstNormalizedMeasure != double.MinValue)
                {
                    objective.FirstScoreScaled = actObj.FirstNormalizedMeasure;
                }
                // The previous score is gated by its own status flag, not by the sentinel.
                if (actObj.PrevMeasureStatus)
                {
                    objective.PreviousScoreScaled = actObj.PrevNormalizedMeasure;
                }
                objective.FirstSuccessTimeStamp = actObj.FirstSuccessTimestampUtc.ToNullString();
                if (actObj.ScoreMax != double.MinValue)
                {
                    objective.ScoreMax = actObj.ScoreMax;
                }
                if (actObj.ScoreMin != double.MinValue)
                {
                    objective.ScoreMin = actObj.ScoreMin;
                }
                if (actObj.ScoreRaw != double.MinValue)
                {
                    objective.ScoreRaw = actObj.ScoreRaw;
                }
                result.Attempts = act.ActivityAttemptCount;

                result.Objectives.Add(objective);
            }

            // The runtime section is null for activities that were never launched, because
            // getRuntimeReport returns null when RunTime is missing.
            result.Runtime = getRuntimeReport(act);
            // Static properties are built by the shared V2 reporter and converted to the V1 model.
            result.StaticProperties = StaticPropertiesSchemaConversionHelper.ToV1(ApiRegistrationReporter.BuildStaticProperties(lo, learningStandard));
        }

        /// <summary>
        /// Flattens an activity's runtime record into the V1 runtime schema: status fields, scores,
        /// times, learner preferences, both comment lists, interactions and runtime objectives.
        /// Returns null when the activity has no runtime.
        /// </summary>
        private RuntimeSchema getRuntimeReport(Activity act)
        {
            if (act.RunTime == null)
            {
                return null;
            }

            RuntimeSchema rs = new RuntimeSchema();
            Logic.ActivityRunTime art = act.RunTime;

            // The object overload lowercases the value's text and turns null into an empty string.
            rs.CompletionStatus = getValueString(art.CompletionStatus);
            rs.Credit = getValueString(art.Credit.Value);
            rs.Entry = getValueString(art.Entry.Value);
            // Exit and Mode are set by name from the raw runtime values rather than through
            // getValueString, so they are not lowercased here.
            EnumUtilities.SetEnum(rs, "Exit", art.Exit.Value);

            rs.Location = art.Location.ToString();
            EnumUtilities.SetEnum(rs, "Mode", art.Mode.Value);

            rs.ProgressMeasure = getValueString(art.ProgressMeasure);

            // Scores go through getValueString. A double argument binds to the double overload,
            // which turns double.MinValue into an empty string.
            rs.ScoreScaled = getValueString(art.ScoreScaled);
            rs.ScoreRaw = getValueString(art.ScoreRaw);
            rs.ScoreMin = getValueString(art.ScoreMin);
            rs.ScoreMax = getValueString(art.ScoreMax);
            // Times use the CMI string form: TotalTime as reported by the content, TimeTracked as
            // measured by the player.
            rs.TotalTime = art.TotalTime.ToCmiString();
            rs.TimeTracked = art.TotalTimeTracked.ToCmiString();
            EnumUtilities.SetEnum(rs, "Mode", art.Mode.Value);
            EnumUtilities.SetEnum(rs, "SuccessStatus", art.SuccessStatus.Value);
            rs.SuspendData = art.SuspendData.ToString();

            rs.LearnerPreference = new LearnerPreferenceSchema();
            rs.LearnerPreference.AudioLevel = art.AudioLevel;
            rs.LearnerPreference.Language = art.LanguagePreference;
            rs.LearnerPreference.DeliverySpeed = art.DeliverySpeed;
            rs.LearnerPreference.AudioCaptioning = art.AudioCaptioning;
            rs.LearnerComments = new List<CommentSchema>();

            // Learner comments and comments from the LMS are kept in separate lists, with the same
            // field mapping for each.
            foreach (Logic.ActivityRunTimeComment learnerComment in art.Comments)
            {
                CommentSchema cs = new CommentSchema();
                cs.Value = learnerComment.Comment.ToString();
                cs.Location = learnerComment.Location.ToString();
                cs.DateTime = learnerComment.Timestamp;
                rs.LearnerComments.Add(cs);
            }

            rs.LmsComments = new List<CommentSchema>();
            foreach (Logic.ActivityRunTimeComment lmsComment in art.CommentsFromLMS)
            {
                CommentSchema cs = new CommentSchema();
                cs.Value = lmsComment.Comment.ToString();
                cs.Location = lmsComment.Location.ToString();
                cs.DateTime = lmsComment.Timestamp;
                rs.LmsComments.Add(cs);
            }

            // Interactions are converted by getInteractions, which returns an empty list when
            // there are none.
            rs.RuntimeInteractions = getInteractions(art.Interactions);

            rs.RuntimeObjectives = new List<RuntimeObjectiveSchema>();
            foreach (Logic.ActivityRunTimeObjective artObj in art.Objectives)
            {
                RuntimeObjectiveSchema ros = new RuntimeObjectiveSchema();
                ros.Id = artObj.Identifier;
                ros.ScoreScaled = getValueString(artObj.ScoreScaled);
                ros.ScoreMin = getValueString(artObj.ScoreMin);
                ros.ScoreRaw = getValueString(artObj.ScoreRaw);
                ros.ScoreMax = getValueString(artObj.ScoreMax);
                // Objective success and completion are set by name from the raw runtime values.
                EnumUtilities.SetEnum(ros, "SuccessStatus", artObj.SuccessStatus.Value);
                EnumUtilities.SetEnum(ros, "CompletionStatus", artObj.CompletionStatus.Value);
                ros.ProgressMeasure = getValueString(artObj.ProgressMeasure);
                ros.Description = artObj.Description.ToString();
                rs.RuntimeObjectives.Add(ros);
            }

            return rs;
        }

        /// <summary>
        /// Converts runtime interactions to the V1 schema, copying the objective ids and correct
        /// responses into new lists in their original order.
        /// </summary>
        private List<RuntimeInteractionSchema> getInteractions(Logic.ActivityRunTimeInteraction[] srcInteractions)
        {
            List<RuntimeInteractionSchema> ints = new List<RuntimeInteractionSchema>();
            foreach (Logic.ActivityRunTimeInteraction art in srcInteractions)
            {
                RuntimeInteractionSchema ris = new RuntimeInteractionSchema();
                ris.Id = art.Id;
                EnumUtilities.SetEnum(ris, "Type", art.Type.Value);
                ris.Objectives = new List<string>();
                foreach (string objective in art.Objectives)
                {
                    ris.Objectives.Add(objective);
                }
                ris.Timestamp = art.Timestamp;
                ris.TimestampUtc = art.TimestampUtc.ToString();
                ris.CorrectResponses = new List<string>();
                foreach (string response in art.CorrectResponses)
                {
                    ris.CorrectResponses.Add(response);
                }
                ris.Weighting = getValueString(art.Weighting);
                ris.LearnerResponse = art.LearnerResponse.ToString();
                // A Real result carries its number, written with the invariant culture (for
                // example 0.75). Any other result writes its lowercased value name.
                ris.Result = art.Result.Value == Logic.InteractionResultValue.Real
                    ? art.Result.NumericValue.ToString(CultureInfo.InvariantCulture)
                    : getValueString(art.Result.Value);
                // Latency uses the same CMI time string form as the runtime times.
                ris.Latency = art.Latency.ToCmiString();
                ris.Description = art.Description.ToString();
                ints.Add(ris);
            }

            return ints;
        }

        /// <summary>
        /// Converts a runtime value to lowercase text. Null gives an empty string, and an object
        /// array is joined with commas: an array of "A" and "B" builds ", a, b", TrimStart removes
        /// the leading comma and Trim the space, giving "a, b".
        /// </summary>
        private string getValueString(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is object[])
            {
                object[] objArry = (object[])value;
                string objStr = "";
                foreach (object obj in objArry)
                {
                    objStr += ", " + obj.ToString().ToLowerInvariant();
                }
                return objStr.TrimStart(",".ToCharArray()).Trim();
            }
            return value.ToString().ToLowerInvariant() ?? "";
        }

        /// <summary>
        /// double.MinValue is the "not set" marker and becomes an empty string. Other values use
        /// the invariant culture, so 0.75 is always written as "0.75".
        /// </summary>
        private string getValueString(double value)
        {
            if (value == double.MinValue)
            {
                return "";
            }
            return value.ToString(CultureInfo.InvariantCulture);
        }

    }

}
