/*
 * Turns database rows (DbRow) loaded for one learner registration into in-memory tracking objects,
 * then links them into a single object graph. Each MapTo... method walks its rows in order, builds
 * one object per row and returns a typed array in that same order; an empty row array yields an
 * empty array. The three Add...ToScormActivityRTInteraction methods do not build objects: they
 * attach child rows (correct responses, learner responses, objectives) onto interactions that
 * MapToScormActivityRTInteraction has already built. MapRegistrationObjectGraphs takes the mapped
 * arrays held in a ScormRegData and wires activities to their learning object, objectives,
 * run-time data and AICC session. The encodeUnicode flag, fixed at construction, decides whether
 * most stored text passes through CommonFunctions.DecodeFromLatinCharSet before use.
 */
using System;
using System.Collections;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Its only state is the encodeUnicode flag, which is set once by a constructor, so one
    /// instance can map any number of row sets in turn.
    /// </summary>
    public class RegistrationMapper
    {
        /// <summary>
        /// When true, free-text columns such as suspend data, locations, descriptions and responses
        /// are decoded with DecodeFromLatinCharSet; identifiers are never decoded, and the AICC
        /// external fields are decoded whatever this flag says.
        /// </summary>
        bool encodeUnicode = false;

        /// <summary>
        /// Leaves encodeUnicode false, so every text column is used exactly as read.
        /// </summary>
        public RegistrationMapper() {
        }

        public RegistrationMapper(bool isEncodeUnicode) {
            encodeUnicode = isEncodeUnicode;
        }

        /// <summary>
        /// The concrete subclass is picked by the learning standard, with Tin Can tested before
        /// cmi5 and plain Registration as the fallback; the columns copied below are the same for
        /// all three. Of the text columns, only global_objective_scope is decoded under
        /// encodeUnicode.
        /// </summary>
        public Registration MapToScormRegistration(DbRow row, LearningStandard learningStandard)
        {
            Registration newReg;

            if (learningStandard.IsTinCan())
            {
                newReg = new TinCanRegistration();
            }
            else if (learningStandard.IsCmi5())
            {
                newReg = new Cmi5Registration();
            }
            else
            {
                newReg = new Registration();
            }

            newReg.Id = row.GetString("scorm_registration_id");
            newReg.GlobalObjectiveScope = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetString("global_objective_scope")) : row.GetString("global_objective_scope");
            newReg.SuspendedActivity = row.GetNullableString("suspended_activity_id"); 
            newReg.Update_dt = row.GetDateTime("update_dt");
            newReg.Update_dt_utc = row.GetNullableDateTime("update_dt_utc");
            newReg.CreatedForCredit = row.GetNullableBoolean("created_for_credit");
            newReg.CreatedUtc = row.GetTrueNullableDateTime("create_dt_utc");
            newReg.FirstAccessUtc = row.GetTrueNullableDateTime("firstaccess_dt_utc");
            newReg.CompletedUtc = row.GetTrueNullableDateTime("completed_dt_utc");

            return newReg;

        }

        /// <summary>
        /// Each row becomes one GlobalObjective keyed by its registration id and its
        /// scorm_registration_obj_id index. The satisfied, measure and completion values each come
        /// with a separate status flag, read here as its own boolean column.
        /// </summary>
        public GlobalObjective[] MapToScormRegistrationGlobalObj(DbRow[] rows)
        {

            ArrayList globalObjectives = new ArrayList();
            GlobalObjective go;

            foreach (DbRow row in rows)
            {
                go = new GlobalObjective();
                go.ScormRegistrationId = row.GetString("scorm_registration_id");
                go.Index = row.GetInt("scorm_registration_obj_id");
                // A stored null identifier becomes an empty string rather than null.
                go.Identifier = row.GetNullableString("objective_identifier", "");
                go.ProgressStatus = row.GetBoolean("objective_progress_status");
                go.SatisfiedStatus = row.GetBoolean("objective_satisfied_status");
                go.MeasureStatus = row.GetBoolean("objective_measure_status");
                go.NormalizedMeasure = row.GetDouble("objective_normalized_measure");
                go.ScoreRaw = row.GetNullableDouble("score_raw");
                go.ScoreMin = row.GetNullableDouble("score_min");
                go.ScoreMax = row.GetNullableDouble("score_max");
                go.CompletionStatus = row.GetBoolean("completion_status");
                go.CompletionStatusValue = row.GetBoolean("completion_status_value");
                go.ProgressMeasureStatus = row.GetBoolean("progress_measure_status");
                go.ProgressMeasure = row.GetNullableDouble("progress_measure");
                globalObjectives.Add(go);
            }

            // ToArray with the element type builds a real GlobalObjective[], so the as-cast
            // succeeds; zero rows give a zero-length array, not null.
            return globalObjectives.ToArray(typeof(GlobalObjective)) as GlobalObjective[];
        }

        /// <summary>
        /// Persistence and AllocationSuccess are stored as integers and wrapped in their value
        /// types. Data defaults to an empty string when the column is null, and that default is
        /// then decoded under encodeUnicode like any other value.
        /// </summary>
        public SSPBucket[] MapToScormRegistrationSSPBucket(DbRow[] rows)
        {
            ArrayList sspBuckets = new ArrayList();
            SSPBucket bucket;

            foreach (DbRow row in rows)
            {
                bucket = new SSPBucket();
                bucket.BucketIndex = row.GetInt("bucket_index");
                bucket.Identifier = row.GetString("bucket_identifier");
                bucket.BucketType = row.GetNullableString("bucket_type");
                bucket.Persistence = new SSPPersistence(row.GetInt("persistence"));
                bucket.SizeMin = row.GetLong("size_min");
                bucket.SizeRequested = row.GetLong("size_requested");
                bucket.Reducible = row.GetBoolean("reducible");
                bucket.LocalActivityId = row.GetNullableString("local_activity_id");
                bucket.AllocationSuccess = new SSPAllocationSuccess(row.GetInt("allocation_success"));
                bucket.Data = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("data", "")) : row.GetNullableString("data", "");
                sspBuckets.Add(bucket);
            }

            return sspBuckets.ToArray(typeof(SSPBucket)) as SSPBucket[];

        }

        /// <summary>
        /// Reads activity rows for both the latest and the earlier attempts;
        /// MapRegistrationObjectGraphs later splits them on IsLatestAttempt. Timestamps are wrapped
        /// in ScormTime from nullable date-times, and the six durations are wrapped in
        /// ScormTimeSpan from stored long values.
        /// </summary>
        public Activity[] MapToScormActivity(DbRow[] rows)
        {
            ArrayList activities = new ArrayList();
            Activity act;

            foreach (DbRow row in rows)
            {
                act = new Activity();
                act.DatabaseIdentifier = row.GetString("scorm_activity_id");
                act.ItemIdentifier = row.GetNullableString("item_identifier");
                act.ScormRegistrationId = row.GetString("scorm_registration_id");
                act.ScormObjectId = row.GetString("scorm_object_id");
                act.ActivityProgressStatus = row.GetBoolean("activity_progress_status");
                act.ActivityAttemptCount = row.GetInt("activity_attempt_count");
                act.IsLatestAttempt = row.GetBoolean("is_latest_attempt");
                act.AttemptProgressStatus = row.GetBoolean("attempt_progress_status");
                act.AttemptCompletionAmountStatus = row.GetBoolean("attempt_completion_amount_stat");
                act.AttemptCompletionAmount = row.GetDouble("attempt_completion_amount");
                act.AttemptCompletionStatus = row.GetBoolean("attempt_completion_status");
                act.Active = row.GetBoolean("active");
                act.Suspended = row.GetBoolean("suspended");
                act.Included = row.GetBoolean("included");
                act.Ordinal = row.GetInt("ordinal");
                act.SelectedChildren = row.GetBoolean("selected_children");
                act.RandomizedChildren = row.GetBoolean("randomized_children");
                act.PrevAttemptProgressStatus = row.GetBoolean("prev_attempt_progress_status");
                act.PrevAttemptCompletionStatus = row.GetBoolean("prev_attempt_completion_status");
                act.AttemptedDuringThisAttempt = row.GetBoolean("attempted_during_this_attempt");
                act.FirstCompletionTimestampUtc = new ScormTime(row.GetNullableDateTime("first_completion_timestamp_utc"));
                act.ActivityStartTimestampUtc = new ScormTime(row.GetNullableDateTime("activity_start_timestamp_utc"));
                act.AttemptStartTimestampUtc = new ScormTime(row.GetNullableDateTime("attempt_start_timestamp_utc"));
                act.ActivityAbsoluteDuration = new ScormTimeSpan(row.GetLong("activity_absolute_dur"));
                act.AttemptAbsoluteDuration = new ScormTimeSpan(row.GetLong("attempt_absolute_dur"));
                act.ActivityExperiencedDurationTracked = new ScormTimeSpan(row.GetLong("activity_exp_dur_tracked"));
                act.AttemptExperiencedDurationTracked = new ScormTimeSpan(row.GetLong("attempt_exp_dur_tracked"));
                act.ActivityExperiencedDurationReported = new ScormTimeSpan(row.GetLong("activity_exp_dur_reported"));
                act.AttemptExperiencedDurationReported = new ScormTimeSpan(row.GetLong("attempt_exp_dur_reported"));
                act.AiccSessionId = row.GetNullableString("aicc_session_id");
                // Rows written before the column existed read as -1, no score recorded.
                long lti13Timestamp = row.GetNullableLong("most_recent_lti13_timestamp");
                // Any other value read, including 0, is kept unchanged.
                act.MostRecentLti13Timestamp = lti13Timestamp == NullConstants.NullLong ? -1 : lti13Timestamp;

                activities.Add(act);
            }

            return activities.ToArray(typeof(Activity)) as Activity[];
        }

        /// <summary>
        /// Each row becomes one SharedData item tied to the registration by id and index. Data is
        /// read without a default, so a null column goes into the BinaryString as returned by
        /// GetNullableString.
        /// </summary>
        public SharedData[] MapToScormRegistrationSharedData(DbRow[] rows)
        {
            ArrayList sharedDatas = new ArrayList();
            SharedData sd;

            foreach (DbRow row in rows)
            {
                sd = new SharedData();
                sd.ScormRegistrationId = row.GetString("scorm_registration_id");
                sd.SharedDataValId = row.GetString("scorm_shared_data_value_id");
                sd.Index = row.GetInt("scorm_registration_data_id");
                sd.SharedDataId = row.GetString("shared_data_id");
                sd.Data = new BinaryString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("data")) : row.GetNullableString("data"));
                sharedDatas.Add(sd);
            }

            return sharedDatas.ToArray(typeof(SharedData)) as SharedData[];
        }

        /// <summary>
        /// Activity objectives carry both current and previous (Prev...) progress, satisfied and
        /// measure values, plus first-success data. They are linked to their activity only later,
        /// by ScormActivityId, in MapRegistrationObjectGraphs.
        /// </summary>
        public ActivityObjective[] MapToScormActivityObjective(DbRow[] rows)
        {
            ArrayList actObjectives = new ArrayList();
            ActivityObjective ao;

            foreach (DbRow row in rows)
            {
                ao = new ActivityObjective();
                ao.ScormActivityId = row.GetString("scorm_activity_id");
                ao.ScormActivityObjectiveId = row.GetInt("scorm_activity_objective_id");
                // A stored null identifier becomes an empty string here, unlike run-time
                // objectives, which restore null from a flag column.
                ao.Identifier = row.GetNullableString("objective_identifier", "");
                ao.ProgressStatus = row.GetBoolean("objective_progress_status");
                ao.SatisfiedStatus = row.GetBoolean("objective_satisfied_status");
                ao.MeasureStatus = row.GetBoolean("objective_measure_status");
                ao.NormalizedMeasure = row.GetDouble("objective_normalized_measure");
                ao.Primary = row.GetBoolean("primary_objective");
                ao.PrevProgressStatus = row.GetBoolean("prev_obj_progress_status");
                ao.PrevSatisfiedStatus = row.GetBoolean("prev_obj_satisfied_status");
                ao.PrevMeasureStatus = row.GetBoolean("prev_obj_measure_status");
                ao.PrevNormalizedMeasure = row.GetDouble("prev_obj_normalized_measure");
                ao.FirstSuccessTimestampUtc = new ScormTime(row.GetNullableDateTime("first_success_timestamp_utc"));
                ao.FirstNormalizedMeasure = row.GetNullableDouble("first_obj_normalized_measure");
                ao.ScoreRaw = row.GetNullableDouble("score_raw");
                ao.ScoreMin = row.GetNullableDouble("score_min");
                ao.ScoreMax = row.GetNullableDouble("score_max");
                ao.CompletionStatus = row.GetBoolean("completion_status");
                ao.CompletionStatusValue = row.GetBoolean("completion_status_value");
                ao.ProgressMeasureStatus = row.GetBoolean("progress_measure_status");
                ao.ProgressMeasure = row.GetNullableDouble("progress_measure");
                actObjectives.Add(ao);
            }

            return actObjectives.ToArray(typeof(ActivityObjective)) as ActivityObjective[];
        }

        /// <summary>
        /// Run-time rows store enumerations such as completion, credit, entry, exit, mode and
        /// success as integers that are wrapped in their value types. Text that can be null is
        /// paired with a separate ..._null boolean column, so a stored null can be told apart from
        /// a stored empty string.
        /// </summary>
        public ActivityRunTime[] MapToScormActivityRT(DbRow[] rows)
        {
            ArrayList actRuntimes = new ArrayList();
            ActivityRunTime rt;
            string sd;
            bool sdIsNull;
            string sdo;
            bool sdoIsNull;

            foreach (DbRow row in rows)
            {
                rt = new ActivityRunTime();
                rt.ScormActivityId = row.GetString("scorm_activity_id");
                rt.CompletionStatus = new CompletionStatus(row.GetInt("completion_status"));
                rt.Credit = new Credit(row.GetInt("credit"));
                rt.Entry = new Entry(row.GetInt("entry"));
                rt.Exit = new Exit(row.GetInt("exit_mode"));
                rt.Location = new BinaryString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("location")) : row.GetNullableString("location"));
                // The flag column overrides whatever was read, giving BinaryString.NULL instead of
                // a BinaryString built from the text.
                if (row.GetBoolean("location_null")) {
                    rt.Location = BinaryString.NULL;
                }
                rt.Mode = new Mode(row.GetInt("lesson_mode"));
                rt.ProgressMeasure = row.GetNullableDouble("progress_measure");
                rt.ScoreRaw = row.GetNullableDouble("score_raw");
                rt.ScoreMax = row.GetNullableDouble("score_max");
                rt.ScoreMin = row.GetNullableDouble("score_min");
                rt.ScoreScaled = row.GetNullableDouble("score_scaled");
                rt.SuccessStatus = new SuccessStatus(row.GetInt("success_status"));
                // Suspend data is split across a main column and an overflow column; the overflow
                // is read with an empty-string default, so a null overflow adds nothing when
                // joined.
                sd = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("suspend_data")) : row.GetNullableString("suspend_data");
                sdIsNull = row.GetBoolean("suspend_data_null");
                sdo = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("suspend_data_overflow", "")) : row.GetNullableString("suspend_data_overflow", "");
                sdoIsNull = row.GetBoolean("suspend_data_overflow_null");
                // There are four cases: main text null but not flagged null gives empty; flagged
                // null also gives empty, not BinaryString.NULL; overflow flagged null gives the
                // main text alone; otherwise the two parts are joined, so "abc" and "def" become
                // "abcdef".
                if (sd == null && sdIsNull == false)
                {
                    rt.SuspendData = new BinaryString("");
                }
                else if (sdIsNull)
                {
                    rt.SuspendData = new BinaryString("");
                }
                else if (sdoIsNull)
                {
                    rt.SuspendData = new BinaryString(sd);
                }
                else
                {
                    rt.SuspendData = new BinaryString(sd + sdo);
                }
                // TotalTime and TotalTimeTracked come from stored long values through
                // ScormTimeSpan, the same way as the activity durations.
                rt.TotalTime = new ScormTimeSpan(row.GetLong("total_time"));
                rt.TotalTimeTracked = new ScormTimeSpan(row.GetLong("total_time_tracked"));
                rt.AudioLevel = row.GetDouble("audio_level");
                // A null language preference becomes an empty string.
                rt.LanguagePreference = row.GetNullableString("language_preference", "");
                rt.DeliverySpeed = row.GetDouble("delivery_speed");
                rt.AudioCaptioning = row.GetInt("audio_captioning");
                actRuntimes.Add(rt);
            }

            return actRuntimes.ToArray(typeof(ActivityRunTime)) as ActivityRunTime[];
        }

        /// <summary>
        /// Each of comment text, language, location and timestamp has its own ..._null flag column,
        /// and a set flag replaces the value read with BinaryString.NULL or null. The timestamp is
        /// kept twice: as a ScormTime from the UTC column and as the stored text.
        /// </summary>
        public ActivityRunTimeComment[] MapToScormActivityRTComment(DbRow[] rows)
        {
            ArrayList actRTComments = new ArrayList();
            ActivityRunTimeComment rtc;

            foreach (DbRow row in rows)
            {
                rtc = new ActivityRunTimeComment();
                rtc.ScormActivityId = row.GetString("scorm_activity_id");
                rtc.CommentIndex = row.GetInt("comment_index");
                rtc.FromLms = row.GetBoolean("from_lms");
                rtc.Id = row.GetNullableString("id");
                rtc.Comment = new BinaryString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("comment_text")) : row.GetNullableString("comment_text"));
                if (row.GetBoolean("comment_text_null"))
                {
                    rtc.Comment = BinaryString.NULL;
                }
                rtc.Language = row.GetNullableString("language");
                if (row.GetBoolean("language_null"))
                {
                    rtc.Language = null;
                }
                rtc.Location = new BinaryString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("location")) : row.GetNullableString("location"));
                if (row.GetBoolean("location_null"))
                {
                    rtc.Location = BinaryString.NULL;
                }
                rtc.TimestampUtc = new ScormTime(row.GetNullableDateTime("timestamp_utc"));
                rtc.Timestamp = row.GetNullableString("timestamp_text");
                if (row.GetBoolean("timestamp_null"))
                {
                    rtc.Timestamp = null;
                }
                actRTComments.Add(rtc);
            }

            return actRTComments.ToArray(typeof(ActivityRunTimeComment)) as ActivityRunTimeComment[];
        }

        /// <summary>
        /// AICC sessions link an activity to its external registration and configuration through
        /// AiccSessionId, which MapRegistrationObjectGraphs matches against Activity.AiccSessionId.
        /// </summary>
        public AiccSession[] MapToScormAiccSession(DbRow[] rows)
        {
            ArrayList aiccSessions = new ArrayList();
            AiccSession s;

            foreach (DbRow row in rows)
            {
                s = new AiccSession();
                s.AiccSessionId = row.GetString("aicc_session_id");
                s.LegacyAiccSessionId = row.GetNullableString("legacy_aicc_session_id");
                // These two external fields are always passed through DecodeFromLatinCharSet,
                // whatever the value of encodeUnicode.
                s.SerExternalRegistrationId = CommonFunctions.DecodeFromLatinCharSet(row.GetString("external_registration_id"));
                s.SerExternalConfiguration = CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("external_configuration"));
                s.ScormRegistrationId = row.GetString("scorm_registration_id");
                s.IsTracking = row.GetBoolean("is_tracking");
                s.LaunchHistoryId = row.GetNullableString("launch_history_id");

                aiccSessions.Add(s);
            }

            return aiccSessions.ToArray(typeof(AiccSession)) as AiccSession[];
        }

        /// <summary>
        /// Run-time objectives are keyed by activity id and objective index and are attached to
        /// their activity's run-time in MapRegistrationObjectGraphs.
        /// </summary>
        public ActivityRunTimeObjective[] MapToScormActivityRTObjective(DbRow[] rows)
        {
            ArrayList actRTObjectives = new ArrayList();
            ActivityRunTimeObjective rto;

            foreach (DbRow row in rows)
            {
                rto = new ActivityRunTimeObjective();
                rto.ScormActivityId = row.GetString("scorm_activity_id");
                rto.ObjectiveIndex = row.GetInt("objective_index");
                rto.Identifier = row.GetNullableString("objective_id", "");
                // The identifier first defaults to empty, and then a set objective_id_null flag
                // restores null, so a stored null and a stored empty string stay distinct.
                if (row.GetBoolean("objective_id_null"))
                {
                    rto.Identifier = null;
                }
                rto.SuccessStatus = new SuccessStatus(row.GetInt("success_status"));
                rto.CompletionStatus = new CompletionStatus(row.GetInt("completion_status"));
                rto.ScoreScaled = row.GetNullableDouble("score_scaled");
                rto.ScoreRaw = row.GetNullableDouble("score_raw");
                rto.ScoreMax = row.GetNullableDouble("score_max");
                rto.ScoreMin = row.GetNullableDouble("score_min");
                rto.ProgressMeasure = row.GetNullableDouble("progress_measure");
                rto.Description = new BinaryString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("description")) : row.GetNullableString("description"));
                if (row.GetBoolean("description_null"))
                {
                    rto.Description = BinaryString.NULL;
                }
                actRTObjectives.Add(rto);
            }

            return actRTObjectives.ToArray(typeof(ActivityRunTimeObjective)) as ActivityRunTimeObjective[];
        }

        /// <summary>
        /// Builds interactions without their correct responses, learner response or objective ids.
        /// Those come from separate row sets and are attached by the three Add... methods, which
        /// need this array to exist first.
        /// </summary>
        public ActivityRunTimeInteraction[] MapToScormActivityRTInteraction(DbRow[] rows)
        {
            ArrayList actRTInteractions = new ArrayList();
            ActivityRunTimeInteraction rti;

            foreach (DbRow row in rows)
            {
                rti = new ActivityRunTimeInteraction();
                rti.ScormActivityId = row.GetString("scorm_activity_id");
                rti.InteractionIndex = row.GetInt("interaction_index");
                rti.Id = row.GetString("interaction_id");
                // The type is read as a nullable enum integer, so an unset type reaches
                // InteractionType as null.
                rti.Type = new InteractionType(row.GetNullableEnumInt("type"));
                rti.TimestampUtc = new ScormTime(row.GetNullableDateTime("timestamp_utc"));
                rti.Timestamp = row.GetNullableString("timestamp_text");
                if (row.GetBoolean("timestamp_null"))
                {
                    rti.Timestamp = null;
                }
                rti.Weighting = row.GetNullableDouble("weighting");
                // NOTE: Unlike with the more common objectives, where nullable values have already
                // been sufficiently taken care of, nulls need to get to InteractionResult.
                int? rtiResult = row.GetNullableEnumInt("result");
                double? rtiNumericResult = row.GetNullableDouble("result_numeric");
                rti.Result = new InteractionResult(rtiResult, rtiNumericResult);
                // Latency uses GetNullableLong, while the activity and total-time durations use
                // GetLong.
                rti.Latency = new ScormTimeSpan(row.GetNullableLong("latency"));
                rti.Description = new BinaryString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("description")) : row.GetNullableString("description"));
                if (row.GetBoolean("description_null"))
                {
                    rti.Description = BinaryString.NULL;
                }

                actRTInteractions.Add(rti);
            }

            return actRTInteractions.ToArray(typeof(ActivityRunTimeInteraction)) as ActivityRunTimeInteraction[];
        }

        /// <summary>
        /// Each row is matched to interactions by the pair of activity id and interaction index.
        /// Rows that match nothing are dropped. Responses are added in row order, so the row order
        /// decides the order of the correct responses.
        /// </summary>
        public void AddCorrectResponsesToScormActivityRTInteraction(DbRow[] rows, ActivityRunTimeInteraction[] interactions)
        {
            string scoId;
            int intIndex;
            int corRespIndex;
            string corResp;

            foreach (DbRow row in rows)
            {
                scoId = row.GetString("scorm_activity_id");
                intIndex = row.GetInt("interaction_index");
                corRespIndex = row.GetInt("interaction_correct_resp_index");
                // The main and overflow columns both default to an empty string and are joined, so
                // "a[,]b" with a null overflow stays "a[,]b".
                corResp = (encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("correct_response", "")) : row.GetNullableString("correct_response", "")) +
                                           (encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("correct_response_overflow", "")) : row.GetNullableString("correct_response_overflow", ""));
                // There is no break, so every interaction with the same activity id and index gets
                // the response; the cost is rows times interactions.
                foreach (ActivityRunTimeInteraction actRTI in interactions)
                {
                    if (actRTI.ScormActivityId == scoId && actRTI.InteractionIndex == intIndex)
                    {
                        actRTI.AddCorrectResponse(corResp);
                    }
                }
            }
        }

        /// <summary>
        /// Each interaction holds a single learner response, so a later row for the same activity
        /// and index overwrites an earlier one. The loop stops at the first matching interaction,
        /// unlike the correct-response loop.
        /// </summary>
        public void AddLearnerResponsesToScormActivityRTInteraction(DbRow[] rows, ActivityRunTimeInteraction[] interactions)
        {
            string scoId;
            int intIndex;
            string learnResp;
            bool learnRespIsNull;
            string learnRespOverflow;
            bool learnRespOverflowIsNull;
            BinaryString learnRespBin;

            foreach (DbRow row in rows)
            {
                scoId = row.GetString("scorm_activity_id");
                intIndex = row.GetInt("interaction_index");
                learnResp = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("learner_response")) : row.GetNullableString("learner_response");
                learnRespIsNull = row.GetBoolean("learner_response_null");
                learnRespOverflow = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("learner_response_overflow", "")) : row.GetNullableString("learner_response_overflow", "");
                learnRespOverflowIsNull = row.GetBoolean("learner_response_overflow_null");

                // Either a set learner_response_null flag or a null main column gives
                // BinaryString.NULL. Otherwise the overflow text is appended only when its own
                // null flag is false, so "ab" plus "cd" becomes "abcd".
                if (learnRespIsNull) {
                    learnRespBin = BinaryString.NULL;
                }
                else if (learnResp == null) {
                    learnRespBin = BinaryString.NULL;
                }
                else
                {
                    if (learnRespOverflowIsNull == false) learnResp += learnRespOverflow;
                    learnRespBin = new BinaryString(learnResp);
                }
                foreach (ActivityRunTimeInteraction actRTI in interactions)
                {
                    if (actRTI.ScormActivityId == scoId && actRTI.InteractionIndex == intIndex)
                    {
                        actRTI.LearnerResponse = learnRespBin;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Objective ids are attached to every interaction that matches the activity id and
        /// interaction index, in row order; rows that match no interaction are ignored.
        /// </summary>
        public void AddObjectivesToScormActivityRTInteraction(DbRow[] rows, ActivityRunTimeInteraction[] interactions)
        {
            string scoId;
            int intIndex;
            int objIndex;
            string obj;

            foreach (DbRow row in rows)
            {
                scoId = row.GetString("scorm_activity_id");
                intIndex = row.GetInt("interaction_index");
                objIndex = row.GetInt("interaction_objective_index");
                // Unlike the response columns, the objective id is read without a null default and
                // without decoding.
                obj = row.GetString("objective_id");
                foreach (ActivityRunTimeInteraction actRTI in interactions)
                {
                    if (actRTI.ScormActivityId == scoId && actRTI.InteractionIndex == intIndex)
                    {
                        actRTI.AddObjective(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Expects every array in data to be filled by the mappers above. It changes and returns
        /// data.ScormRegistration itself, not a copy. Each activity scans every child array in
        /// full, so the cost grows as activities times child rows.
        /// </summary>
        public Registration MapRegistrationObjectGraphs(ScormRegData data, Package package)
        {
            Registration scormReg = data.ScormRegistration;
            scormReg.Package = package;
            scormReg.GlobalObjectives = data.ScormRegistrationGlobalObj;
            scormReg.SharedData = data.ScormRegistrationSharedData;
            scormReg.SSPBuckets = data.ScormRegistrationSSPBucket;
            ArrayList currentActivities = new ArrayList();
            ArrayList attemptHistories = new ArrayList();

            foreach (Activity scormact in data.ScormActivity)
            {
                // The split keeps the input order in both lists.
                if (scormact.IsLatestAttempt)
                {
                    currentActivities.Add(scormact);
                }
                else
                {
                    attemptHistories.Add(scormact);
                }

                // The first learning object whose DatabaseIdentifier equals the activity's
                // ScormObjectId is used; if there is none, ScormObject is left unset.
                foreach (LearningObject lo in package.AllLearningObjects.Values)
                {
                    if (scormact.ScormObjectId == lo.DatabaseIdentifier)
                    {
                        scormact.ScormObject = lo;
                        break;
                    }
                }

                // Every objective with a matching activity id is added, in array order, with no
                // de-duplication.
                foreach (ActivityObjective actobj in data.ScormActivityObjective)
                {
                    if (actobj.ScormActivityId == scormact.DatabaseIdentifier)
                    {
                        scormact.AddObjective(actobj);
                    }
                }

                // Only the first run-time row for the activity is attached, because of the break
                // at the end. The run-time objectives, interactions and comments for the activity
                // are added to that run-time object.
                foreach (ActivityRunTime actRunT in data.ScormActivityRT)
                {
                    if (actRunT.ScormActivityId == scormact.DatabaseIdentifier)
                    {
                        scormact.RunTime = actRunT;
                        foreach (ActivityRunTimeObjective actRunTObj in data.ScormActivityRTObjective)
                        {
                            if (actRunTObj.ScormActivityId == scormact.DatabaseIdentifier)
                            {
                                actRunT.AddObjective(actRunTObj);
                            }
                        }
                        foreach (ActivityRunTimeInteraction actRunTInt in data.ScormActivityRTInteraction)
                        {
                            if (actRunTInt.ScormActivityId == scormact.DatabaseIdentifier)
                            {
                                actRunT.AddInteraction(actRunTInt);
                            }
                        }
                        foreach (ActivityRunTimeComment actRunTinteract in data.ScormActivityRTComment)
                        {
                            if (actRunTinteract.ScormActivityId == scormact.DatabaseIdentifier)
                            {
                                actRunT.AddComment(actRunTinteract);
                            }
                        }
                        break;

                    }
                }

                // The first session whose id equals the activity's AiccSessionId is attached; an
                // activity with no match keeps no session.
                foreach (AiccSession aSession in data.ScormAiccSession)
                {
                    if (scormact.AiccSessionId == aSession.AiccSessionId)
                    {
                        scormact.AiccSession = aSession;
                        break;
                    }
                }
            }

            // Activities receives only the latest attempts and AttemptHistory receives the rest,
            // both in their original row order.
            scormReg.Activities = (Activity[])(currentActivities.ToArray(typeof(Activity)));
            scormReg.AttemptHistory = (Activity[])(attemptHistories.ToArray(typeof(Activity)));

            return scormReg;
        }

    }
}
