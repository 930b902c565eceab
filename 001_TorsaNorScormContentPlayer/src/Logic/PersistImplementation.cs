/*
 * Converts player domain objects, or the XML elements that describe them, into ArrayLists of named
 * stored-procedure parameters, one builder per kind of record: activities, objectives, run-time
 * data and its interactions and comments, package properties, sequencing rules, metadata, SSP
 * buckets, shared data, AICC sessions and cmi5 AUs. Each builder makes a new list on every call
 * and keeps no instance state, so calls may come in any order. The only shared state is a static
 * column length, read once from the schema and used to shorten interaction descriptions that come
 * from XML. Many builders pass string values through CommonFunctions.EncodeToLatinCharSet when
 * their encodeUnicode argument is true. Nullable strings usually go with a companion *_null
 * integer flag that is 1 exactly when the source value is null.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;

namespace TorsaNor.ScormContentPlayer.Logic {
	
	public abstract class PersistImplementation {
        // The length of the description in the database; will be null if the description is an unlimited length
        private static readonly NullableInteger descriptionMaxLength;
        /// <summary>
        /// Runs once, before the first use of the type. It looks up the ScormActivityRTInteraction
        /// table and its description column through SchemaInfo.Current. If that lookup throws, the
        /// type initializer fails, and every later use of PersistImplementation in the process
        /// throws TypeInitializationException. The cached length is read only by the XML overload
        /// of GetParamsForActivityRunTimeInteraction.
        /// </summary>
        static PersistImplementation() {
            descriptionMaxLength = SchemaInfo.Current.GetTable("ScormActivityRTInteraction").GetColumn("description").TypeDefinition.Length;
        }

        /// <summary>
        /// Builds the parameters that save one activity's tracking state for a registration. The
        /// activity row is keyed by tenant, registrationId and
        /// activity.ScormObject.DatabaseIdentifier, so ScormObject must not be null. Timestamps and
        /// durations are wrapper types whose .Value is what gets sent. The AICC session id is sent
        /// as a typed VARCHAR and is null when the activity has no AiccSession; its null check is
        /// the only guard in this method. No string here is Latin-encoded, because this overload
        /// takes no encodeUnicode flag.
        /// </summary>
        protected ArrayList GetParamsForActivity(int tenantId, string registrationId, Activity activity, string updateBy) {
            return new ArrayList {
                new EngineSPParam("@engine_tenant_id", tenantId),
                new EngineSPParam("@scorm_registration_id", registrationId),
                new EngineSPParam("@scorm_object_id", activity.ScormObject.DatabaseIdentifier),
                new EngineSPParam("@activity_progress_status", activity.ActivityProgressStatus),
                new EngineSPParam("@activity_attempt_count", activity.ActivityAttemptCount),
                new EngineSPParam("@attempt_progress_status", activity.AttemptProgressStatus),
                new EngineSPParam("@attempt_completion_amount_stat", activity.AttemptCompletionAmountStatus),
                new EngineSPParam("@attempt_completion_amount", activity.AttemptCompletionAmount),
                new EngineSPParam("@attempt_completion_status", activity.AttemptCompletionStatus),
                new EngineSPParam("@active", activity.Active),
                new EngineSPParam("@suspended", activity.Suspended),
                new EngineSPParam("@included", activity.Included),
                new EngineSPParam("@ordinal", activity.Ordinal),
                new EngineSPParam("@selected_children", activity.SelectedChildren),
                new EngineSPParam("@randomized_children", activity.RandomizedChildren),
                new EngineSPParam("@prev_attempt_progress_status", activity.PrevAttemptProgressStatus),
                new EngineSPParam("@prev_attempt_completion_status", activity.PrevAttemptCompletionStatus),
                new EngineSPParam("@attempted_during_this_attempt", activity.AttemptedDuringThisAttempt),
                new EngineSPParam("@first_completion_timestamp_utc", activity.FirstCompletionTimestampUtc.Value),
                new EngineSPParam("@activity_start_timestamp_utc", activity.ActivityStartTimestampUtc.Value),
                new EngineSPParam("@attempt_start_timestamp_utc", activity.AttemptStartTimestampUtc.Value),
                new EngineSPParam("@activity_absolute_dur", activity.ActivityAbsoluteDuration.Value),
                new EngineSPParam("@attempt_absolute_dur", activity.AttemptAbsoluteDuration.Value),
                new EngineSPParam("@activity_exp_dur_tracked", activity.ActivityExperiencedDurationTracked.Value),
                new EngineSPParam("@attempt_exp_dur_tracked", activity.AttemptExperiencedDurationTracked.Value),
                new EngineSPParam("@activity_exp_dur_reported", activity.ActivityExperiencedDurationReported.Value),
                new EngineSPParam("@attempt_exp_dur_reported", activity.AttemptExperiencedDurationReported.Value),
                new NullableSPParam("@aicc_session_id", activity.AiccSession == null ? null : activity.AiccSession.AiccSessionId, SPParamType.VARCHAR),
                new EngineSPParam("@most_recent_lti13_timestamp", activity.MostRecentLti13Timestamp),
                new EngineSPParam("@update_by", updateBy ),
                new EngineSPParam("@update_dt", DateTime.Now )
            };
        }

        protected ArrayList GetParamsForActivityObjective(int tenantId, string activityId, int ordinal, ActivityObjective activityObjective, string updateBy) {
            return new ArrayList {
	            new EngineSPParam( "@engine_tenant_id", tenantId ),
				new EngineSPParam( "@scorm_activity_id",activityId ),
				new EngineSPParam( "@scorm_activity_objective_id", ordinal ),
				new EngineSPParam( "@objective_identifier", activityObjective.Identifier ),
				new EngineSPParam( "@objective_progress_status", activityObjective.ProgressStatus ),
				new EngineSPParam( "@objective_satisfied_status", activityObjective.SatisfiedStatus ),
				new EngineSPParam( "@objective_measure_status", activityObjective.MeasureStatus ),
				new EngineSPParam( "@objective_normalized_measure", activityObjective.NormalizedMeasure ),
				new EngineSPParam( "@primary_objective", activityObjective.Primary ),
				new EngineSPParam( "@prev_obj_progress_status", activityObjective.PrevProgressStatus ),
				new EngineSPParam( "@prev_obj_satisfied_status", activityObjective.PrevSatisfiedStatus ),
				new EngineSPParam( "@prev_obj_measure_status", activityObjective.PrevMeasureStatus ),
				new EngineSPParam( "@prev_obj_normalized_measure", activityObjective.PrevNormalizedMeasure ),
				new EngineSPParam( "@first_success_timestamp_utc", activityObjective.FirstSuccessTimestampUtc.Value ),
				new EngineSPParam( "@first_obj_normalized_measure", activityObjective.FirstNormalizedMeasure ),
				new EngineSPParam( "@update_by", updateBy ),
				new EngineSPParam( "@update_dt", DateTime.Now ),
                SPParam.CreateNameConflictSPParam("@completion_status", activityObjective.CompletionStatus, SPParamType.BIT),
				new EngineSPParam( "@completion_status_value", activityObjective.CompletionStatusValue ),
				new EngineSPParam( "@score_raw", activityObjective.ScoreRaw ),
				new EngineSPParam( "@score_max", activityObjective.ScoreMax ),
				new EngineSPParam( "@score_min", activityObjective.ScoreMin ),
				new EngineSPParam( "@progress_measure_status", activityObjective.ProgressMeasureStatus ),
				new EngineSPParam( "@progress_measure", activityObjective.ProgressMeasure )
			};
        }

        /// <summary>
        /// Builds the parameters for an activity's run-time (CMI) data. Location and SuspendData
        /// are the only values that are Latin-encoded when encodeUnicode is true. Each is paired
        /// with a null flag taken from the raw value.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTime(int tenantId, string activityId, ActivityRunTime activityRunTime, string updateBy, bool encodeUnicode) {
            ArrayList ret = new ArrayList();

            ret.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            // Both flags are taken before any encoding. A null Location gives location_null = 1
            // and a non-null one gives 0, whatever the encoder returns.
            int location_null = (null == activityRunTime.Location) ? 1 : 0;
            int suspendData_null = (null == activityRunTime.SuspendData) ? 1 : 0;
            // The overflow flag is not computed on its own: it copies the suspend-data null flag.
            // For example, present suspend data gives 0 for both flags, and absent suspend data
            // gives 1 for both.
            int suspendData_overflow = suspendData_null;

            ret.Add(new EngineSPParam("@scorm_activity_id", activityId));
            // Completion status is wrapped as INT through CreateNameConflictSPParam, rather than
            // as a plain EngineSPParam.
            ret.Add(SPParam.CreateNameConflictSPParam("@completion_status", activityRunTime.CompletionStatus.Value, SPParamType.INT));
            ret.Add(new EngineSPParam("@credit", activityRunTime.Credit.Value));
            ret.Add(new EngineSPParam("@entry", activityRunTime.Entry.Value));
            ret.Add(new EngineSPParam("@exit_mode", activityRunTime.Exit.Value));
            // Location is sent as a typed NTEXT NullableSPParam. Suspend data below uses a plain
            // EngineSPParam.
            ret.Add(new NullableSPParam("@location", encodeUnicode ? CommonFunctions.EncodeToLatinCharSet(activityRunTime.Location) : activityRunTime.Location, SPParamType.NTEXT));
            ret.Add(new EngineSPParam("@location_null", location_null));
            ret.Add(new EngineSPParam("@lesson_mode", activityRunTime.Mode.Value));
            ret.Add(new EngineSPParam("@progress_measure", activityRunTime.ProgressMeasure));
            ret.Add(new EngineSPParam("@score_raw", activityRunTime.ScoreRaw));
            ret.Add(new EngineSPParam("@score_max", activityRunTime.ScoreMax));
            ret.Add(new EngineSPParam("@score_min", activityRunTime.ScoreMin));
            ret.Add(new EngineSPParam("@score_scaled", activityRunTime.ScoreScaled));
            ret.Add(new EngineSPParam("@success_status", activityRunTime.SuccessStatus.Value));
            // Suspend data is encoded, when requested, in the same way as Location, but its
            // wrapper carries no explicit type.
            ret.Add(new EngineSPParam("@suspend_data", encodeUnicode ? CommonFunctions.EncodeToLatinCharSet(activityRunTime.SuspendData) : activityRunTime.SuspendData));
            ret.Add(new EngineSPParam("@suspend_data_null", suspendData_null));
            // The overflow value itself is always passed as null from here; only its flag varies.
            ret.Add(new EngineSPParam("@suspend_data_overflow", null));
            ret.Add(new EngineSPParam("@suspend_data_overflow_null", suspendData_overflow));
            ret.Add(new EngineSPParam("@total_time", activityRunTime.TotalTime.Value));
            ret.Add(new EngineSPParam("@total_time_tracked", activityRunTime.TotalTimeTracked.Value));
            ret.Add(new EngineSPParam("@audio_level", activityRunTime.AudioLevel));
            ret.Add(new EngineSPParam("@language_preference", activityRunTime.LanguagePreference));
            ret.Add(new EngineSPParam("@delivery_speed", activityRunTime.DeliverySpeed));
            ret.Add(new EngineSPParam("@audio_captioning", activityRunTime.AudioCaptioning));

            // The audit pair comes last. The update time is read from DateTime.Now when this line
            // runs.
            ret.Add(new EngineSPParam("@update_by", updateBy));
            ret.Add(new EngineSPParam("@update_dt", DateTime.Now));

            return ret;
        }

        protected ArrayList GetParamsForActivityRunTimeObjective(int tenantId, string activityId, ActivityRunTimeObjective objective, int ordinal, string updateBy, bool encodeUnicode) {
            ArrayList ret = new ArrayList();

            ret.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            int objective_id_null = (null == objective.Identifier)  ? 1 : 0;
            int description_null = (null == objective.Description) ? 1 : 0;

            ret.Add(new EngineSPParam("@scorm_activity_id", activityId));
            ret.Add(new EngineSPParam("@objective_index", ordinal));
            ret.Add(new EngineSPParam("@objective_id", objective.Identifier));
            ret.Add(new EngineSPParam("@objective_id_null", objective_id_null));
            ret.Add(new EngineSPParam("@success_status", objective.SuccessStatus.Value));
            ret.Add(SPParam.CreateNameConflictSPParam("@completion_status", objective.CompletionStatus.Value, SPParamType.INT));
            ret.Add(new EngineSPParam("@score_scaled", objective.ScoreScaled));
            ret.Add(new EngineSPParam("@score_raw", objective.ScoreRaw));
            ret.Add(new EngineSPParam("@score_max", objective.ScoreMax));
            ret.Add(new EngineSPParam("@score_min", objective.ScoreMin));
            ret.Add(new EngineSPParam("@progress_measure", objective.ProgressMeasure));
            // Description is a typed NVARCHAR. This builder does not apply the schema length limit
            // that the XML interaction builder uses.
            ret.Add(new NullableSPParam("@description", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet(objective.Description) : objective.Description), SPParamType.NVARCHAR));
            ret.Add(new EngineSPParam("@description_null", description_null));

            ret.Add(new EngineSPParam("@update_by", updateBy));
            ret.Add(new EngineSPParam("@update_dt", DateTime.Now));

            return ret;
        }

        /// <summary>
        /// XML counterpart of the previous overload. It produces the same parameter names, but
        /// every value comes from attributes of data: ActivityId, Index (the objective position),
        /// Identifier, the status and score attributes, and Description. The integer and double
        /// values are whatever XmlFunctions returns for each attribute. The two null flags are 1
        /// only when GetStringAttribute yields null for Identifier or Description. As in the object
        /// overload, only the description is Latin-encoded.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTimeObjective(int tenantId, System.Xml.XmlElement data, string updateBy, bool encodeUnicode) {
            string activityId = XmlFunctions.GetStringAttribute(data, "ActivityId");
            int ordinal = XmlFunctions.GetIntAttribute(data, "Index");
            string objectiveId = XmlFunctions.GetStringAttribute(data, "Identifier");
            // The flag is computed from the attribute as read, so an attribute present with an
            // empty value counts as not null and gives 0.
            int objectiveId_null = (null == objectiveId) ? 1 : 0;
            int success_status = XmlFunctions.GetIntAttribute(data, "SuccessStatus");
            int completion_status = XmlFunctions.GetIntAttribute(data, "CompletionStatus");
            double score_scaled = XmlFunctions.GetDoubleAttribute(data, "ScoreScaled");
            double score_raw = XmlFunctions.GetDoubleAttribute(data, "ScoreRaw");
            double score_max = XmlFunctions.GetDoubleAttribute(data, "ScoreMax");
            double score_min = XmlFunctions.GetDoubleAttribute(data, "ScoreMin");
            double progress_measure = XmlFunctions.GetDoubleAttribute(data, "ProgressMeasure");
            string description = XmlFunctions.GetStringAttribute(data, "Description");
            // Like the identifier flag, this one is taken before encoding, so encoding cannot
            // change whether the description counts as null.
            int description_null = (null == description) ? 1 : 0;

            return new ArrayList {
                new EngineSPParam( "@engine_tenant_id", tenantId),
                new EngineSPParam( "@scorm_activity_id",activityId),
                new EngineSPParam( "@objective_index", ordinal ),
                new EngineSPParam( "@objective_id", objectiveId ),
                new EngineSPParam( "@objective_id_null", objectiveId_null ),
                new EngineSPParam( "@success_status", success_status ),
                SPParam.CreateNameConflictSPParam("@completion_status", completion_status, SPParamType.INT),
                new EngineSPParam( "@score_scaled", score_scaled ),
                new EngineSPParam( "@score_raw", score_raw ),
                new EngineSPParam( "@score_max", score_max ),
                new EngineSPParam( "@score_min", score_min ),
                new EngineSPParam( "@progress_measure", progress_measure ),
                new NullableSPParam("@description", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( description) : description), SPParamType.NVARCHAR),
                new EngineSPParam( "@description_null", description_null ),
                new EngineSPParam( "@update_by", updateBy ),
                new EngineSPParam( "@update_dt", DateTime.Now )
            };
        }

        /// <summary>
        /// Builds the parameters for one run-time comment held in memory. The comment row is keyed
        /// by activityId and comment.CommentIndex. Comment text and Location are Latin-encoded when
        /// requested, but Language and the timestamp text are not. Four null flags are sent: text,
        /// language, location and timestamp. Each is 1 when its raw property is null. The UTC
        /// timestamp is sent as TimestampUtc.Value, next to the original Timestamp text.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTimeComment(int tenantId, string activityId,
            ActivityRunTimeComment comment, string updateBy, bool encodeUnicode) {
            ArrayList ret = new ArrayList();

            ret.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            ret.Add(new EngineSPParam("@scorm_activity_id", activityId));
            ret.Add(new EngineSPParam("@comment_index", comment.CommentIndex));
            ret.Add(new EngineSPParam("@from_lms", comment.FromLms));
            ret.Add(new EngineSPParam("@comment_text", encodeUnicode ? CommonFunctions.EncodeToLatinCharSet(comment.Comment) : comment.Comment));
            ret.Add(new EngineSPParam("@comment_text_null", comment.Comment == null ? 1 : 0));
            ret.Add(new EngineSPParam("@language", comment.Language));
            ret.Add(new EngineSPParam("@language_null", comment.Language == null ? 1 : 0));
            ret.Add(new NullableSPParam("@location", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet(comment.Location) : comment.Location), SPParamType.NVARCHAR));
            ret.Add(new EngineSPParam("@location_null", comment.Location == null ? 1 : 0));
            // @timestamp_null follows the text form (Timestamp), not the UTC value sent here.
            ret.Add(new EngineSPParam("@timestamp_utc", comment.TimestampUtc.Value));
            ret.Add(new EngineSPParam("@timestamp_text", comment.Timestamp));
            ret.Add(new EngineSPParam("@timestamp_null", comment.Timestamp == null ? 1 : 0));
            ret.Add(new EngineSPParam("@update_by", updateBy));
            ret.Add(new EngineSPParam("@update_dt", DateTime.Now));

            return ret;
        }

        /// <summary>
        /// XML counterpart for comments. It reads ActivityId, Index, FromLms, Comment, Language,
        /// Location, TimestampUtc and Timestamp from data and sends the same parameter names as the
        /// object overload. Each string attribute that can be absent gets a flag that is 1 when
        /// GetStringAttribute returns null. TimestampUtc is kept as text until the list is built,
        /// and is parsed there only when it is non-empty.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTimeComment(int tenantId, XmlElement data, string updateBy, bool encodeUnicode) {
            string activityId = XmlFunctions.GetStringAttribute( data, "ActivityId" );
            int Index = XmlFunctions.GetIntAttribute(data, "Index" );
            int fromLms = XmlFunctions.GetIntAttribute(data, "FromLms" );
            string comment = XmlFunctions.GetStringAttribute(data, "Comment" );
            // The null flags are set from the raw attributes, before the optional Latin encoding
            // applied to the comment text and location.
            int commentNull = (null == comment) ? 1 : 0;
            string language = XmlFunctions.GetStringAttribute(data, "Language" );
            int languageNull = (null == language) ? 1 : 0;
            string location = XmlFunctions.GetStringAttribute(data, "Location" );
            int locationNull = (null == location) ? 1 : 0;
            // TimestampUtc is read as a string. An empty or missing value becomes a null
            // parameter. Any other value goes through DateTime.Parse, which uses the current
            // culture and throws FormatException on text it cannot parse, so one bad attribute
            // fails the whole call.
            string timestampUtc = XmlFunctions.GetStringAttribute(data, "TimestampUtc" );
            string timestamp = XmlFunctions.GetStringAttribute(data, "Timestamp" );
            int timestampNull = (null == timestamp) ? 1 : 0;

            ArrayList ret = new ArrayList {
	            new EngineSPParam( "@engine_tenant_id", tenantId ),
				new EngineSPParam( "@scorm_activity_id",activityId ),
				new EngineSPParam( "@comment_index", Index ),
				new EngineSPParam( "@from_lms", fromLms ),
				new EngineSPParam( "@comment_text", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( comment ) : comment)),
				new EngineSPParam( "@comment_text_null", commentNull ),
				new EngineSPParam( "@language", language),
				new EngineSPParam( "@language_null", languageNull ),
				new NullableSPParam("@location", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( location) : location), SPParamType.NVARCHAR),
				new EngineSPParam( "@location_null", locationNull ),
				new EngineSPParam( "@timestamp_utc", String.IsNullOrEmpty(timestampUtc) ? null : (object)DateTime.Parse(timestampUtc) ),
				new EngineSPParam( "@timestamp_text", timestamp),
				new EngineSPParam( "@timestamp_null", timestampNull ),
				new EngineSPParam( "@update_by", updateBy ),
				new EngineSPParam( "@update_dt", DateTime.Now )
			};

            return ret;
        }

        /// <summary>
        /// Builds the parameters for one interaction held in memory, keyed by activityId and
        /// interaction.InteractionIndex. This overload has no encodeUnicode flag, so no value is
        /// Latin-encoded. The description is neither trimmed to the schema length nor encoded,
        /// unlike the XML overload below. The result is sent twice, as its .Value and as its
        /// NumericValue, and latency is sent as Latency.Value.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTimeInteraction(int tenantId, string activityId,
            ActivityRunTimeInteraction interaction, string updateBy) {
            ArrayList ret = new ArrayList();

            ret.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            ret.Add(new EngineSPParam("@scorm_activity_id", activityId));
            ret.Add(new EngineSPParam("@interaction_index", interaction.InteractionIndex));
            ret.Add(new EngineSPParam("@interaction_id", interaction.Id));
            ret.Add(new EngineSPParam("@type", interaction.Type.Value));
            ret.Add(new EngineSPParam("@timestamp_utc", interaction.TimestampUtc.Value));
            ret.Add(new EngineSPParam("@timestamp_text", interaction.Timestamp));
            ret.Add(new EngineSPParam("@timestamp_null", interaction.Timestamp == null ? 1 : 0));
            ret.Add(new EngineSPParam("@weighting", interaction.Weighting));
            ret.Add(new EngineSPParam("@result", interaction.Result.Value));
            ret.Add(new EngineSPParam("@result_numeric", interaction.Result.NumericValue));
            ret.Add(new EngineSPParam("@latency", interaction.Latency.Value));
            ret.Add(new NullableSPParam("@description", (string)interaction.Description, SPParamType.NVARCHAR));
            ret.Add(new EngineSPParam("@description_null", interaction.Description == null ? 1 : 0));
            ret.Add(new EngineSPParam("@update_by", updateBy));
            ret.Add(new EngineSPParam("@update_dt", DateTime.Now));

            return ret;
        }

        /// <summary>
        /// XML counterpart for interactions. It reads ActivityId, Index, Id, Type, TimestampUtc,
        /// Timestamp, Weighting, Result, ResultNumeric, Latency and Description. Latency is read as
        /// a long; weighting and the numeric result are read as doubles. It is the only builder
        /// that uses the cached descriptionMaxLength: a long description is cut before it is
        /// encoded and wrapped. encodeUnicode affects only the description; the id and timestamp
        /// text are sent as read.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTimeInteraction(int tenantId, XmlElement data, string updateBy, bool encodeUnicode) {
            string activityId = XmlFunctions.GetStringAttribute( data, "ActivityId" );
            int interactionIndex = XmlFunctions.GetIntAttribute(data, "Index");
            string Id = XmlFunctions.GetStringAttribute(data, "Id");
            int type = XmlFunctions.GetIntAttribute(data, "Type" );
            string timestampUtc = XmlFunctions.GetStringAttribute(data, "TimestampUtc" );
            string timestamp = XmlFunctions.GetStringAttribute(data, "Timestamp" );
            int timestampNull = (null == timestamp) ? 1 : 0;
            double weighting = XmlFunctions.GetDoubleAttribute(data, "Weighting" );
            int result = XmlFunctions.GetIntAttribute(data, "Result" );
            double resultNumeric = XmlFunctions.GetDoubleAttribute(data, "ResultNumeric" );
            long latency = XmlFunctions.GetLongAttribute(data, "Latency" );
            string description = XmlFunctions.GetStringAttribute(data, "Description" );

            // No trimming happens when descriptionMaxLength is null (an unlimited column) or the
            // description is null. Otherwise only text longer than the limit is cut. For example,
            // with a limit of 255 a 300-character description keeps characters 0 to 254, and a
            // 255-character one is left as it is. The limit counts UTF-16 chars before encoding.
            if (descriptionMaxLength != null && description != null && description.Length > descriptionMaxLength.Value){
                //trimming the description so as not to exceed the maximum length of the database columnb
                description = description.Substring(0, descriptionMaxLength.Value);
            }
            // The flag is set after trimming. Trimming never turns a description into null, so the
            // order does not change the result, but the flag still describes the value that is
            // sent.
            int descriptionNull = (null == description) ? 1 : 0;

            ArrayList ret = new ArrayList();
            ret.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            ret.Add(new EngineSPParam("@scorm_activity_id", activityId));
            ret.Add(new EngineSPParam("@interaction_index", interactionIndex));
            ret.Add(new EngineSPParam("@interaction_id", Id));
            ret.Add(new EngineSPParam("@type", type));
            // Same parsing rule as for comments: a null or empty attribute becomes null, and any
            // other text is parsed with DateTime.Parse, which throws if the text is not a valid
            // date and time.
            ret.Add(new EngineSPParam("@timestamp_utc", (String.IsNullOrEmpty(timestampUtc) ? null : (object)DateTime.Parse(timestampUtc))));
            ret.Add(new EngineSPParam("@timestamp_text", timestamp));
            ret.Add(new EngineSPParam("@timestamp_null", timestampNull));
            ret.Add(new EngineSPParam("@weighting", weighting));
            ret.Add(new EngineSPParam("@result", result));
            ret.Add(new EngineSPParam("@result_numeric", resultNumeric));
            ret.Add(new EngineSPParam("@latency", latency));
            // Encoding comes after the length cut, so the limit applies to the text as read from
            // XML, not to the encoded result.
            ret.Add(new NullableSPParam("@description", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet(description) : description), SPParamType.NVARCHAR));
            ret.Add(new EngineSPParam("@description_null", descriptionNull));
            ret.Add(new EngineSPParam("@update_by", updateBy));
            ret.Add(new EngineSPParam("@update_dt", DateTime.Now));

            return ret;
        }

        protected ArrayList GetParamsForActivityRunTimeInteractionCorrectResponse(int tenantId, string activityId,
            int interactionIndex, string corrResp, int corrRespIndex, string updateBy) {
            return new ArrayList {
                new EngineSPParam( "@engine_tenant_id", tenantId ),
                new EngineSPParam( "@scorm_activity_id", activityId ),
                new EngineSPParam( "@interaction_index", interactionIndex ),
                new EngineSPParam( "@interaction_correct_resp_index", corrRespIndex ),
                new EngineSPParam( "@correct_response", corrResp ),
                new EngineSPParam( "@correct_response_overflow", "" ),
                new EngineSPParam( "@update_by", updateBy ),
                new EngineSPParam( "@update_dt", DateTime.Now )
            };
        }

        /// <summary>
        /// XML counterpart for correct responses. Here the interaction comes from the
        /// InteractionIndex attribute and the response position from Index. The learner-response
        /// XML overload reads the interaction from Index, so the same attribute name means
        /// different things across element kinds.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTimeInteractionCorrectResponse(int tenantId, XmlElement data, string updateBy, bool encodeUnicode) {
            string activityId = XmlFunctions.GetStringAttribute( data, "ActivityId" );
            int interactionIndex = XmlFunctions.GetIntAttribute( data, "InteractionIndex" );
            int idx = XmlFunctions.GetIntAttribute( data, "Index" );

            // The attribute name is lowercase "value", unlike the capitalised names read elsewhere
            // in this file.
            string value = XmlFunctions.GetStringAttribute(data, "value" );

            return new ArrayList {
	            new EngineSPParam( "@engine_tenant_id", tenantId ),
				new EngineSPParam( "@scorm_activity_id", activityId ),
				new EngineSPParam( "@interaction_index", interactionIndex ),
				new EngineSPParam( "@interaction_correct_resp_index", idx ),
				new EngineSPParam( "@correct_response", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( value) : value) ),
				new EngineSPParam( "@correct_response_overflow", "" ),
				new EngineSPParam( "@update_by", updateBy ),
				new EngineSPParam( "@update_dt", DateTime.Now )
			};
        }

        protected ArrayList GetParamsForActivityRunTimeInteractionObjective(int tenantId, string activityId, int interactionIndex, string objectiveId, int intObjIndex, string updateBy) {
            return new ArrayList {
                new EngineSPParam( "@engine_tenant_id", tenantId ),
                new EngineSPParam( "@scorm_activity_id", activityId ),
                new EngineSPParam( "@interaction_index", interactionIndex ),
                new EngineSPParam( "@interaction_objective_index", intObjIndex ),
                new EngineSPParam( "@objective_id", objectiveId ),
                new EngineSPParam( "@update_by", updateBy ),
                new EngineSPParam( "@update_dt", DateTime.Now )
            };
        }

        /// <summary>
        /// XML counterpart of the interaction-objective link. It reads InteractionIndex for the
        /// interaction, Index for the link position and Id for the objective id. It takes no
        /// encodeUnicode flag, so the id is always sent unencoded.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTimeInteractionObjective(int tenantId, XmlElement data, string updateBy) {
            string activityId = XmlFunctions.GetStringAttribute( data, "ActivityId" );
            int interactionIndex = XmlFunctions.GetIntAttribute( data, "InteractionIndex" );
            int objIdx = XmlFunctions.GetIntAttribute( data, "Index" );
            string objectiveId = XmlFunctions.GetStringAttribute( data, "Id" );

            return new ArrayList {
	            new EngineSPParam( "@engine_tenant_id", tenantId ),
				new EngineSPParam( "@scorm_activity_id", activityId ),
				new EngineSPParam( "@interaction_index", interactionIndex ),
				new EngineSPParam( "@interaction_objective_index", objIdx ),
				new EngineSPParam( "@objective_id", objectiveId ),
				new EngineSPParam( "@update_by", updateBy ),
				new EngineSPParam( "@update_dt", DateTime.Now )
			};
        }

        protected ArrayList GetParamsForActivityRunTimeInteractionLearnerResp(int tenantId, string activityId, int interactionIndex, BinaryString learnerResp, string updateBy) {
            // Testing the BinaryString itself for null, not its InnerString, means a non-null
            // wrapper always counts as present, even when InnerString is null.
            string resp = learnerResp == null ? null : learnerResp.InnerString;
            int respNull = (learnerResp == null) ? 1 : 0;
            int respOverflowNull = respNull;

            return new ArrayList {
                new EngineSPParam( "@engine_tenant_id", tenantId ),
                new EngineSPParam( "@scorm_activity_id", activityId ),
                new EngineSPParam( "@interaction_index", interactionIndex ),
                new EngineSPParam( "@learner_response", resp ),
                new EngineSPParam( "@learner_response_null", respNull ),
                new EngineSPParam( "@learner_response_overflow", null ),
                new EngineSPParam( "@learner_response_overflow_null", respOverflowNull ),
                new EngineSPParam( "@update_by", updateBy ),
                new EngineSPParam( "@update_dt", DateTime.Now )
            };
        }

        /// <summary>
        /// XML counterpart for learner responses. ActivityId and the interaction index come from
        /// the element; the interaction index is read from the Index attribute. The response comes
        /// from LearnerResponse and is Latin-encoded when requested. The null flag uses the raw
        /// attribute, and the overflow flag copies it in the same way as the object overload.
        /// </summary>
        protected ArrayList GetParamsForActivityRunTimeInteractionLearnerResp(int tenantId,
            XmlElement data, string updateBy, bool encodeUnicode) {
            string activityId = XmlFunctions.GetStringAttribute( data, "ActivityId" );
            int interactionIndex = XmlFunctions.GetIntAttribute( data, "Index" );
            string learnerResp = XmlFunctions.GetStringAttribute( data, "LearnerResponse" );
            int learnerRespNull = (learnerResp == null) ? 1 : 0;
            int learnerRespOverflowNull = learnerRespNull;

            return new ArrayList {
				new EngineSPParam( "@engine_tenant_id", tenantId),
				new EngineSPParam( "@scorm_activity_id", activityId ),
				new EngineSPParam( "@interaction_index", interactionIndex ),
				new EngineSPParam( "@learner_response",(encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( learnerResp) : learnerResp)),
				new EngineSPParam( "@learner_response_null", learnerRespNull ),
				new EngineSPParam( "@learner_response_overflow", null ),
				new EngineSPParam( "@learner_response_overflow_null", learnerRespOverflowNull ),
				new EngineSPParam( "@update_by", updateBy ),
				new EngineSPParam( "@update_dt", DateTime.Now )
			};
        }

        protected ArrayList GetParamsForGlobalObjective(int tenantId,
            string registrationId, int registrationObjectiveId,
            GlobalObjective globalObjective, string updateBy) {
            return new ArrayList {
				new EngineSPParam( "@engine_tenant_id", tenantId),
				new EngineSPParam( "@objective_identifier", globalObjective.Identifier ),
				new EngineSPParam( "@objective_progress_status", globalObjective.ProgressStatus ),
				new EngineSPParam( "@objective_satisfied_status", globalObjective.SatisfiedStatus ),
				new EngineSPParam( "@objective_measure_status", globalObjective.MeasureStatus ),
				new EngineSPParam( "@objective_normalized_measure", globalObjective.NormalizedMeasure ),
				new EngineSPParam( "@update_by", updateBy ),
				new EngineSPParam( "@update_dt", DateTime.Now ),
                SPParam.CreateNameConflictSPParam("@completion_status", globalObjective.CompletionStatus, SPParamType.BIT),
				new EngineSPParam( "@completion_status_value", globalObjective.CompletionStatusValue ),
				new EngineSPParam( "@score_raw", globalObjective.ScoreRaw ),
				new EngineSPParam( "@score_max", globalObjective.ScoreMax ),
				new EngineSPParam( "@score_min", globalObjective.ScoreMin ),
				new EngineSPParam( "@progress_measure_status", globalObjective.ProgressMeasureStatus ),
				new EngineSPParam( "@progress_measure", globalObjective.ProgressMeasure ),
				new EngineSPParam( "@scorm_registration_id", registrationId ),
				new EngineSPParam( "@scorm_registration_obj_id",registrationObjectiveId )
			};
        }

        /// <summary>
        /// Builds the parameters that record a learning object's identifiers under a scorm object
        /// id. Only ExternalIdentifier is Latin-encoded when encodeUnicode is true; the item and
        /// resource identifiers are always sent as they are.
        /// </summary>
        protected ArrayList GetParamsForLearningObjectIdentifier(int tenantId, string scormObjectId,
            LearningObject lo, string updateBy, bool encodeUnicode) {
            return new ArrayList {
                new EngineSPParam( "@engine_tenant_id", tenantId ),
                new EngineSPParam( "@scorm_object_id", scormObjectId ),
                new EngineSPParam( "@item_identifier", lo.ItemIdentifier ),
                new EngineSPParam( "@resource_identifier", lo.ResourceIdentifier ),
                new EngineSPParam( "@external_identifier", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( lo.ExternalIdentifier ) : lo.ExternalIdentifier) ),
                new EngineSPParam( "@update_by", updateBy ),
                new EngineSPParam( "@update_dt", DateTime.Now )
            };
        }

        /// <summary>
        /// Builds the parameters for one learning object of a package. The object type, maximum
        /// time allowed and time-limit action are sent as .Value; the other values are passed as
        /// they are. The title goes through CreateNameConflictSPParam typed NVARCHAR. When
        /// encodeUnicode is true, the title, href, parameters, data-from-LMS and prerequisites
        /// strings are Latin-encoded. Mastery score, visibility, completion threshold, completion
        /// progress weight and persist state are never encoded.
        /// </summary>
        protected ArrayList GetParamsForLearningObject(int tenantId, string packageId, LearningObject lo, string updateBy,
            bool encodeUnicode) {

            return new ArrayList {
				new EngineSPParam( "@engine_tenant_id", tenantId),
		        new EngineSPParam( "@scorm_package_id", packageId),
                new EngineSPParam( "@scorm_object_type_id", lo.Type.Value),
                SPParam.CreateNameConflictSPParam("@title", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( lo.Title) : lo.Title), SPParamType.NVARCHAR),
                new EngineSPParam( "@href", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( lo.Href) : lo.Href)),
				new EngineSPParam( "@parameters", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( lo.Parameters) : lo.Parameters)),
				new EngineSPParam( "@data_from_lms", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( lo.DataFromLms) : lo.DataFromLms)),
				new EngineSPParam( "@mastery_score", lo.MasteryScore),
				new EngineSPParam( "@max_time_allowed", lo.MaxTimeAllowed.Value),
				new EngineSPParam( "@time_limit_action", lo.TimeLimitAction.Value),
				new EngineSPParam( "@prerequisites", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( lo.Prerequisites) : lo.Prerequisites)),
				new EngineSPParam( "@visible", lo.Visible),   
				new EngineSPParam( "@completed_by_measure", lo.CompletedByMeasure),
				new EngineSPParam( "@completion_threshold", lo.CompletionThreshold),
				new EngineSPParam( "@completion_progress_weight", lo.CompletionProgressWeight),
				new EngineSPParam( "@persist_state", lo.PersistState),
				new EngineSPParam( "@update_by", updateBy),
				new EngineSPParam( "@update_dt", DateTime.Now )
			};
        }

        /// <summary>
        /// Builds the parameters for one metadata block attached to a package or object, at
        /// position index. Title, Description, Version, Duration and TypicalLearningTime are
        /// dereferenced without checks, so each must be non-null; Keywords, CatalogEntries and
        /// Languages are read through .Length and must be non-null arrays. Only the first catalog
        /// entry and the first language are kept. Either becomes null when its array is empty.
        /// </summary>
        protected ArrayList GetParamsForScormMetadata(int tenantId, MetaDataInstance md,
            string scormPackageId, string scormObjectId, string scormFileHref, int index,
            string updateBy, bool encodeUnicode) {

            // Stays null when there are no keywords, so an empty keyword list is sent as null
            // rather than as an empty string.
            string keywordsAsString = null;
            if(md.Keywords.Length > 0) {
                StringBuilder keywordsAsStringb = new StringBuilder();
                foreach(LangString lstring in md.Keywords) {
                    // Each keyword's Text is followed by a comma. For example, keywords "math" and
                    // "algebra" build "math,algebra,".
                    keywordsAsStringb.Append(lstring.Text + ",");
                }
                // TrimEnd removes every trailing comma, not just the last separator.
                // "math,algebra," becomes "math,algebra", and a final keyword that itself ends in
                // commas loses those commas as well.
                keywordsAsString = keywordsAsStringb.ToString().TrimEnd(',');
            }

            // The joined keywords are encoded as one string, after the join, so the separators go
            // through the encoder too.
            return new ArrayList {
                new EngineSPParam("@engine_tenant_id", tenantId),
                new EngineSPParam("@scorm_package_id", scormPackageId),
                new EngineSPParam("@scorm_object_id", scormObjectId),
                new EngineSPParam("@metadata_index", index),
                new EngineSPParam("@metadata_xml",  (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( md.MetadataXml) : md.MetadataXml)),
                new EngineSPParam("@identifier", md.CatalogEntries.Length > 0 ? ( encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( md.CatalogEntries[0].Entry) : md.CatalogEntries[0].Entry) : null),
                new NullableSPParam("@title", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( md.Title.Text) : md.Title.Text), SPParamType.NVARCHAR),
                new NullableSPParam("@description", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( md.Description.Text) : md.Description.Text), SPParamType.NTEXT),
                new EngineSPParam("@keywords", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( keywordsAsString) : keywordsAsString)),
                new EngineSPParam("@language_code", md.Languages.Length > 0 ? md.Languages[0] : null),
                SPParam.CreateNameConflictSPParam("@version", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( md.Version.Text) : md.Version.Text), SPParamType.NVARCHAR),
                new EngineSPParam("@duration", md.Duration.ToCmiString()),
                new EngineSPParam("@typical_learning_time", md.TypicalLearningTime.ToCmiString()),
                new EngineSPParam("@file_href", (encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( scormFileHref) : scormFileHref)),
                new EngineSPParam("@update_by", updateBy),
                new EngineSPParam("@update_dt", DateTime.Now)
            };
        }

        /// <summary>
        /// Builds the parameters that store a package's player properties. Most properties are
        /// wrapper values turned into booleans with ToBoolean(), and the rest are sent as their
        /// .Value. The list is filled in a fixed sequence, and five heuristic parameters are added
        /// only when the base settings enable them, so the parameter count depends on
        /// configuration. The package id is appended last.
        /// </summary>
        protected ArrayList GetParamsForPackageProperties(int tenantId, string scormPackageId,
            PackageProperties packageProperties, string updateBy) {
            ArrayList list = new ArrayList();
            list.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            list.Add(new EngineSPParam("@show_finish_button", packageProperties.ShowFinishButton.ToBoolean()));
            list.Add(new EngineSPParam("@show_close_item", packageProperties.ShowCloseItem.ToBoolean()));
            list.Add(new EngineSPParam("@show_course_structure", packageProperties.ShowCourseStructure.ToBoolean()));
            list.Add(new EngineSPParam("@show_progress_bar", packageProperties.ShowProgressBar.ToBoolean()));
            list.Add(new EngineSPParam("@use_measure_progress_bar", packageProperties.UseMeasureProgressBar.ToBoolean()));
            list.Add(new EngineSPParam("@show_help", packageProperties.ShowHelp.ToBoolean()));
            list.Add(new EngineSPParam("@show_nav_bar", packageProperties.ShowNavBar.ToBoolean()));
            list.Add(new EngineSPParam("@show_titlebar", packageProperties.ShowTitleBar.ToBoolean()));
            list.Add(new EngineSPParam("@enable_flow_nav", packageProperties.EnableFlowNav.ToBoolean()));
            list.Add(new EngineSPParam("@enable_choice_nav", packageProperties.EnableChoiceNav.ToBoolean()));
            list.Add(new EngineSPParam("@course_structure_width", packageProperties.CourseStructureWidth.Value));
            list.Add(new EngineSPParam("@course_structure_starts_open", packageProperties.CourseStructureStartsOpen.ToBoolean()));
            list.Add(new EngineSPParam("@sco_launch_type", packageProperties.ScoLaunchType.Value));
            list.Add(new EngineSPParam("@player_launch_type", packageProperties.PlayerLaunchType.Value));
            list.Add(new EngineSPParam("@prevent_right_click", packageProperties.PreventRightClick.ToBoolean()));
            list.Add(new EngineSPParam("@prevent_window_resize", packageProperties.PreventWindowResize.ToBoolean()));
            list.Add(new EngineSPParam("@is_available_offline", packageProperties.IsAvailableOffline.ToBoolean()));
            list.Add(new EngineSPParam("@required_width", packageProperties.RequiredWidth.Value));
            list.Add(new EngineSPParam("@required_height", packageProperties.RequiredHeight.Value));
            list.Add(new EngineSPParam("@required_fullscreen", packageProperties.RequiredFullScreen.ToBoolean()));
            list.Add(new EngineSPParam("@desired_width", packageProperties.DesiredWidth.Value));
            list.Add(new EngineSPParam("@desired_height", packageProperties.DesiredHeight.Value));
            list.Add(new EngineSPParam("@desired_fullscreen", packageProperties.DesiredFullScreen.ToBoolean()));
            list.Add(new EngineSPParam("@int_sat_logout_action", packageProperties.IntermediateScoSatisfiedLogoutExitAction.Value));
            list.Add(new EngineSPParam("@int_sat_normal_action", packageProperties.IntermediateScoSatisfiedNormalExitAction.Value));
            list.Add(new EngineSPParam("@int_sat_suspend_action", packageProperties.IntermediateScoSatisfiedSuspendExitAction.Value));
            list.Add(new EngineSPParam("@int_sat_timeout_action", packageProperties.IntermediateScoSatisfiedTimeoutExitAction.Value));
            list.Add(new EngineSPParam("@int_not_sat_logout_action", packageProperties.IntermediateScoNotSatisfiedLogoutExitAction.Value));
            list.Add(new EngineSPParam("@int_not_sat_normal_action", packageProperties.IntermediateScoNotSatisfiedNormalExitAction.Value));
            list.Add(new EngineSPParam("@int_not_sat_suspend_action", packageProperties.IntermediateScoNotSatisfiedSuspendExitAction.Value));
            list.Add(new EngineSPParam("@int_not_sat_timeout_action", packageProperties.IntermediateScoNotSatisfiedTimeoutExitAction.Value));
            list.Add(new EngineSPParam("@final_sat_logout_action", packageProperties.FinalScoCourseSatisfiedLogoutExitAction.Value));
            list.Add(new EngineSPParam("@final_sat_normal_action", packageProperties.FinalScoCourseSatisfiedNormalExitAction.Value));
            list.Add(new EngineSPParam("@final_sat_suspend_action", packageProperties.FinalScoCourseSatisfiedSuspendExitAction.Value));
            list.Add(new EngineSPParam("@final_sat_timeout_action", packageProperties.FinalScoCourseSatisfiedTimeoutExitAction.Value));
            list.Add(new EngineSPParam("@final_not_sat_logout_action", packageProperties.FinalScoCourseNotSatisfiedLogoutExitAction.Value));
            list.Add(new EngineSPParam("@final_not_sat_normal_action", packageProperties.FinalScoCourseNotSatisfiedNormalExitAction.Value));
            list.Add(new EngineSPParam("@final_not_sat_suspend_action", packageProperties.FinalScoCourseNotSatisfiedSuspendExitAction.Value));
            list.Add(new EngineSPParam("@final_not_sat_timeout_action", packageProperties.FinalScoCourseNotSatisfiedTimeoutExitAction.Value));
            list.Add(new EngineSPParam("@status_display", packageProperties.StatusDisplayPreference.Value));
            list.Add(new EngineSPParam("@score_rollup_mode", packageProperties.ScoreRollupMode.Value));
            // ScoreRollupMode supplies two parameters: the mode itself on the line above, and the
            // number of scoring objects here.
            list.Add(new EngineSPParam("@number_of_scoring_objects", packageProperties.ScoreRollupMode.NumberOfScoringObjects));
            list.Add(new EngineSPParam("@status_rollup_mode", packageProperties.StatusRollupMode.Value));
            // Likewise, StatusRollupMode gives both the mode and its completion threshold score.
            list.Add(new EngineSPParam("@threshold_score_for_completion", packageProperties.StatusRollupMode.ThresholdScore));
            list.Add(new EngineSPParam("@apply_status_to_success", packageProperties.ApplyRollupStatusToSuccess.ToBoolean()));
            list.Add(new EngineSPParam("@first_sco_is_pretest", packageProperties.FirstScoIsPretest.ToBoolean()));
            list.Add(new EngineSPParam("@wrap_sco_window_with_api", packageProperties.WrapScoWindowWithApi.ToBoolean()));
            list.Add(new EngineSPParam("@finish_causes_immediate_commit", packageProperties.FinishCausesImmediateCommit.ToBoolean()));
            list.Add(new EngineSPParam("@ie_compatibility_mode", packageProperties.InternetExplorerCompatibilityMode.Value));
            // The debug options come from one DebugInfoToCapture object and are sent as they are,
            // without ToBoolean() or .Value.
            list.Add(new EngineSPParam("@debug_control_audit", packageProperties.DebugInfoToCapture.ControlAudit));
            list.Add(new EngineSPParam("@debug_control_detailed", packageProperties.DebugInfoToCapture.ControlDetailed));
            list.Add(new EngineSPParam("@debug_rte_audit", packageProperties.DebugInfoToCapture.RteAudit));
            list.Add(new EngineSPParam("@debug_rte_detailed", packageProperties.DebugInfoToCapture.RteDetailed));
            list.Add(new EngineSPParam("@debug_sequencing_audit", packageProperties.DebugInfoToCapture.SequencingAudit));
            list.Add(new EngineSPParam("@debug_sequencing_detailed", packageProperties.DebugInfoToCapture.SequencingDetailed));
            list.Add(new EngineSPParam("@debug_sequencing_simple", packageProperties.DebugInfoToCapture.SequencingSimple));
            list.Add(new EngineSPParam("@debug_lookahead_audit", packageProperties.DebugInfoToCapture.LookAheadAudit));
            list.Add(new EngineSPParam("@debug_lookahead_detailed", packageProperties.DebugInfoToCapture.LookAheadDetailed));
            list.Add(new EngineSPParam("@debug_include_timestamps", packageProperties.DebugInfoToCapture.IncludeTimestamps));
            list.Add(new EngineSPParam("@capture_history", packageProperties.CaptureHistory.ToBoolean()));
            list.Add(new EngineSPParam("@capture_history_detailed", packageProperties.CaptureHistoryDetailed.ToBoolean()));
            list.Add(new EngineSPParam("@comm_max_failed_submissions", packageProperties.CommMaxFailedSubmissions.Value));
            list.Add(new EngineSPParam("@comm_commit_frequency", packageProperties.CommCommitFrequency.Value));
            list.Add(new EngineSPParam("@invalid_menu_item_action", packageProperties.InvalidMenuItemAction.Value));
            list.Add(new EngineSPParam("@always_flow_to_first_sco", packageProperties.AlwaysFlowToFirstSco.ToBoolean()));
            list.Add(new EngineSPParam("@logout_causes_player_exit", packageProperties.LogoutCausesPlayerExit.ToBoolean()));
            list.Add(new EngineSPParam("@reset_rt_timing", packageProperties.ResetRunTimeData.Value));
            list.Add(new EngineSPParam("@offline_synch_mode", packageProperties.OfflineSynchMode.Value));
            list.Add(new EngineSPParam("@validate_interaction_responses", packageProperties.ValidateInteractionResponses.ToBoolean()));
            list.Add(new EngineSPParam("@lookahead_sequencer_mode", packageProperties.LookaheadSequencerMode.Value));
            list.Add(new EngineSPParam("@score_overrides_status", packageProperties.ScoreOverridesStatus.ToBoolean()));
            list.Add(new EngineSPParam("@allow_complete_status_change", packageProperties.AllowCompleteStatusChange.ToBoolean()));
            list.Add(new EngineSPParam("@scale_raw_score", packageProperties.ScaleRawScore.ToBoolean()));
            list.Add(new EngineSPParam("@rollup_empty_set_to_unknown", packageProperties.RollupEmptySetToUnknown.ToBoolean()));
            list.Add(new EngineSPParam("@return_to_lms_action", packageProperties.ReturnToLmsAction.Value));
            list.Add(new EngineSPParam("@use_quick_lookahead_seq", packageProperties.UseQuickLookaheadSequencer.ToBoolean()));
            list.Add(new EngineSPParam("@force_disable_root_choice", packageProperties.ForceDisableRootChoice.ToBoolean()));
            list.Add(new EngineSPParam("@rollup_runtime_at_sco_unload", packageProperties.RollupRuntimeAtScoUnload.ToBoolean()));
            list.Add(new EngineSPParam("@force_obj_compl_set_by_content", packageProperties.ForceObjectiveCompletionSetByContent.ToBoolean()));
            list.Add(new EngineSPParam("@invoke_rollup_at_suspendall", packageProperties.InvokeRollupAtSuspendAll.ToBoolean()));
            list.Add(new EngineSPParam("@compl_stat_of_failed_suc_stat", packageProperties.CompletionStatOfFailedSuccessStat.Value));
            list.Add(new EngineSPParam("@satisfied_causes_completion", packageProperties.SatisfiedCausesCompletion.ToBoolean()));
            list.Add(new EngineSPParam("@student_prefs_global_to_course", packageProperties.MakeStudentPrefsGlobalToCourse.ToBoolean()));
            list.Add(new EngineSPParam("@launch_compl_regs_as_no_credit", packageProperties.LaunchCompletedRegsAsNoCredit.ToBoolean()));

            // Configuration is read from ConfigurationManager.GetBaseSettings() on every call.
            // With the setting off, the five heuristic parameters below are missing from the list
            // entirely, rather than sent as defaults.
            if (ConfigurationManager.GetBaseSettings().HeuristicPackagePropertiesEnabled)
            {
                // The heuristic flags are built with SPParam, not EngineSPParam like every other
                // parameter in this method.
                list.Add(new SPParam("@is_completion_tracked", packageProperties.IsCompletionTracked.ToBoolean()));
                list.Add(new SPParam("@is_satisfaction_tracked", packageProperties.IsSatisfactionTracked.ToBoolean()));
                list.Add(new SPParam("@is_score_tracked", packageProperties.IsScoreTracked.ToBoolean()));
                list.Add(new SPParam("@is_incomplete_score_meaningful", packageProperties.IsIncompleteScoreMeaningful.ToBoolean()));
                list.Add(new SPParam("@is_incomplete_satis_meaningful", packageProperties.IsIncompleteSatisfactionMeaningful.ToBoolean()));
            }

            // Suspend data length and time limit come after the optional block, so their index in
            // the list shifts by five depending on the setting.
            list.Add(new EngineSPParam("@suspend_data_max_length", packageProperties.SuspendDataMaxLength.Value));
            list.Add(new EngineSPParam("@time_limit", packageProperties.TimeLimit.Value));
            list.Add(new EngineSPParam("@update_by", updateBy));
            list.Add(new EngineSPParam("@update_dt", DateTime.Now));
            // Unlike most builders, the key (@scorm_package_id) comes after the audit pair rather
            // than near the start.
            list.Add(new EngineSPParam("@scorm_package_id", scormPackageId));

            return list;
        }

        public ArrayList GetParamsForPackagePropertyPreset(int tenantId, PackagePropertiesPreset preset) {
            return new ArrayList {
                new EngineSPParam("@engine_tenant_id", tenantId),
                SPParam.CreateNameConflictSPParam("@title", preset.Title, SPParamType.VARCHAR),
                new EngineSPParam("@property_xml", preset.Props.ToXml()),
                new EngineSPParam("@created_by", preset.Owner)
            };
        }

        /// <summary>
        /// Builds the parameters for one parent-to-child link in the object tree. The ordinal gives
        /// the child's position under that parent.
        /// </summary>
        protected ArrayList GetParamsForScormHierarchy(int tenantId, string parentScormObjectId,
            string childScormObjectId, int ordinal, string updateBy) {

            return new ArrayList {
				new EngineSPParam( "@engine_tenant_id", tenantId),
				new EngineSPParam( "@parent_scorm_object_id", parentScormObjectId),
				new EngineSPParam( "@child_scorm_object_id", childScormObjectId),
				new EngineSPParam( "@ordinal", ordinal),
				new EngineSPParam( "@update_by", updateBy),
				new EngineSPParam( "@update_dt", DateTime.Now )
			};
        }

        /// <summary>
        /// Builds the parameters for one condition of a rollup rule. The rule and the condition are
        /// both identified by numbers the caller supplies (ruleId, conditionId), not by anything
        /// read from the condition itself. The operator and the condition are sent as their .Value.
        /// </summary>
        protected ArrayList GetParamsForSequencingRollupRuleCondition(int tenantId,
            string scormObjectId, int ruleId, int conditionId, SequencingRollupRuleCondition condition,
            string updateBy) {
            return new ArrayList {
                new EngineSPParam( "@engine_tenant_id", tenantId ),
                new EngineSPParam( "@scorm_object_id", scormObjectId ),
                new EngineSPParam( "@rollup_rule_id", ruleId ),
                new EngineSPParam( "@rollup_rule_condition_id", conditionId ),
                new EngineSPParam( "@condition_operator", condition.RuleOperator.Value ),
                new EngineSPParam( "@rule_condition", condition.Condition.Value ),
                new EngineSPParam( "@update_by", updateBy ),
                new EngineSPParam( "@update_dt", DateTime.Now )
            };
        }

        /// <summary>
        /// Builds the parameters for one rollup rule of a scorm object. ruleId is supplied by the
        /// caller and should match the ruleId used for that rule's conditions. MinimumCount is sent
        /// as .Value while MinimumPercent is passed as it is.
        /// </summary>
        protected ArrayList GetParamsForSequencingRollupRule(int tenantId,string scormObjectId,
            int ruleId, SequencingRollupRule rule, string updateBy) {
            return new ArrayList {
	            new EngineSPParam( "@engine_tenant_id", tenantId ),
				new EngineSPParam( "@scorm_object_id", scormObjectId ),
				new EngineSPParam( "@rollup_rule_id", ruleId ),
				new EngineSPParam( "@condition_combination", rule.ConditionCombination.Value ),
				new EngineSPParam( "@child_activity_set", rule.ChildActivitySet.Value ),
				new EngineSPParam( "@minimum_count", rule.MinimumCount.Value ),
				new EngineSPParam( "@minimum_percent", rule.MinimumPercent ),
				new EngineSPParam( "@action", rule.Action.Value ),
				new EngineSPParam( "@update_by", updateBy ),
				new EngineSPParam( "@update_dt", DateTime.Now )
			};
        }

        /// <summary>
        /// Builds the parameters for one objective map. It is keyed by the caller's objectiveId,
        /// which must match the id used for the owning objective in
        /// GetParamsForSequencingObjective, and by mapId for the map's position. The target
        /// objective id is a string. Each read and write permission for satisfied status,
        /// normalized measure, scores, completion and progress is sent as its own parameter.
        /// </summary>
        protected ArrayList GetParamsForSequencingObjectiveMap(int tenantId, string scormObjectId,
            int objectiveId, int mapId, SequencingObjectiveMap map, string updateBy) {
            return new ArrayList {
				new EngineSPParam( "@engine_tenant_id", tenantId),
				new EngineSPParam( "@scorm_object_id", scormObjectId),
				new EngineSPParam( "@scorm_object_seq_objective_id", objectiveId ),
				new EngineSPParam( "@scorm_object_seq_obj_map_id", mapId ),
				new EngineSPParam( "@target_objective_id", map.TargetObjectiveId ),
				new EngineSPParam( "@read_satisfied_status", map.ReadSatisfiedStatus ),
				new EngineSPParam( "@read_normalized_measure", map.ReadNormalizedMeasure ),
				new EngineSPParam( "@write_satisfied_status", map.WriteSatisfiedStatus ),
				new EngineSPParam( "@write_normalized_measure", map.WriteNormalizedMeasure ),
				new EngineSPParam( "@update_by", updateBy ),
				new EngineSPParam( "@update_dt", DateTime.Now ),
				new EngineSPParam( "@read_score_raw", map.ReadRawScore ),
				new EngineSPParam( "@read_score_min", map.ReadMinScore ),
				new EngineSPParam( "@read_score_max", map.ReadMaxScore ),
				new EngineSPParam( "@read_completion_status", map.ReadCompletionStatus ),
				new EngineSPParam( "@read_progress_measure", map.ReadProgressMeasure ),
				new EngineSPParam( "@write_score_raw", map.WriteRawScore ),
				new EngineSPParam( "@write_score_min", map.WriteMinScore ),
				new EngineSPParam( "@write_score_max", map.WriteMaxScore ),
				new EngineSPParam( "@write_completion_status", map.WriteCompletionStatus ),
				new EngineSPParam( "@write_progress_measure", map.WriteProgressMeasure )
			};
        }

        protected ArrayList GetParamsForSequencingObjective(int tenantId, string scormObjectId,
            int objectiveId, bool primary, SequencingObjective objective, string updateBy) {
            return new ArrayList {
				new EngineSPParam( "@engine_tenant_id", tenantId),
				new EngineSPParam( "@scorm_object_id", scormObjectId),
				new EngineSPParam( "@scorm_object_seq_objective_id", objectiveId),
				new EngineSPParam( "@objective_identifier", objective.ID),
				new EngineSPParam( "@satisfied_by_measure", objective.SatisfiedByMeasure),
				new EngineSPParam( "@min_normalized_measure", objective.MinNormalizedMeasure),
				new EngineSPParam( "@primary_objective", primary),
				new EngineSPParam( "@update_by", updateBy),
				new EngineSPParam( "@update_dt", DateTime.Now )
			};
        }

        /// <summary>
        /// Builds the parameters for one condition of a sequencing rule, keyed by the caller's
        /// ruleId and conditionID. The condition and operator are sent as .Value; the referenced
        /// objective and measure threshold are passed as they are.
        /// </summary>
        protected ArrayList GetParamsForSequencingRuleCondition(int tenantId, string scormObjectId,
            int ruleId, int conditionID, SequencingRuleCondition condition, string updateBy) {

            return new ArrayList {
				new EngineSPParam("@engine_tenant_id",tenantId),
				new EngineSPParam("@scorm_object_id", scormObjectId),
				new EngineSPParam("@seq_rule_id", ruleId),
				new EngineSPParam("@seq_rule_condition_id", conditionID),
				new EngineSPParam("@rule_condition", condition.Condition.Value),
				new EngineSPParam("@referenced_objective", condition.ReferencedObjective),
				new EngineSPParam("@measure_threshold", condition.MeasureThreshold),
				new EngineSPParam("@condition_operator", condition.RuleOperator.Value),
				new EngineSPParam("@update_by", updateBy),
				new EngineSPParam("@update_dt", DateTime.Now )
			};
        }

        protected ArrayList GetParamsForSequencingRule(int tenantId, string scormObjectId,
            int ruleID, SequencingRule rule, SequencingRuleContextValue ruleType, string updateBy) {

            return new ArrayList {
	            new EngineSPParam("@engine_tenant_id",tenantId),
				new EngineSPParam("@scorm_object_id", scormObjectId),
				new EngineSPParam("@seq_rule_id",ruleID),
				new EngineSPParam("@condition_combination", rule.ConditionCombination.Value),
				new EngineSPParam("@action", rule.Action.Value),
				new EngineSPParam("@rule_type", ruleType),
				new EngineSPParam("@update_by", updateBy),
				new EngineSPParam("@update_dt", DateTime.Now )
			};
        }

        /// <summary>
        /// Builds the parameters for an object's sequencing settings: navigation hiding, control
        /// modes, attempt limits, rollup options, selection and randomization, and tracking flags.
        /// Wrapped values (limits, required-for modes, timings, selection count) are sent as
        /// .Value; plain flags are passed as they are. The three *_all hide flags come after the
        /// audit pair at the end of the list.
        /// </summary>
        protected ArrayList GetParamsForSequencingData(int tenantId, string scormObjectId,
            SequencingData sequencingData, string updateBy) {

            return new ArrayList {
                
				new EngineSPParam("@engine_tenant_id",tenantId),
				new EngineSPParam("@scorm_object_id", scormObjectId),
				new EngineSPParam("@hide_previous", sequencingData.HidePrevious),
				new EngineSPParam("@hide_continue", sequencingData.HideContinue),
				new EngineSPParam("@hide_exit", sequencingData.HideExit),
				new EngineSPParam("@hide_abandon", sequencingData.HideAbandon),
				new EngineSPParam("@control_choice", sequencingData.ControlChoice),
				new EngineSPParam("@control_choice_exit", sequencingData.ControlChoiceExit),
				new EngineSPParam("@control_flow", sequencingData.ControlFlow),
				new EngineSPParam("@control_forward_only", sequencingData.ControlForwardOnly),
				new EngineSPParam("@use_current_attempt_obj_info", sequencingData.UseCurrentAttemptObjectiveInformation),
				new EngineSPParam("@use_current_attempt_prog_info", sequencingData.UseCurrentAttemptProgressInformation),
				new EngineSPParam("@constrain_choice", sequencingData.ConstrainChoice),
				new EngineSPParam("@prevent_activation", sequencingData.PreventActivation),
				new EngineSPParam("@limit_cond_attempt_control", sequencingData.LimitConditionAttemptControl),
				new EngineSPParam("@limit_cond_attempt_limit", sequencingData.LimitConditionAttemptLimit.Value),
				new EngineSPParam("@limit_cond_attempt_dur_control", sequencingData.LimitConditionAttemptAbsoluteDurationControl),
				new EngineSPParam("@limit_cond_attempt_dur_limit", sequencingData.LimitConditionAttemptAbsoluteDurationLimit),
				new EngineSPParam("@rollup_objective_satisfied", sequencingData.RollupObjectiveSatisfied),
				new EngineSPParam("@rollup_obj_measure_weight", sequencingData.RollupObjectiveMeasureWeight),
				new EngineSPParam("@rollup_progress_completion", sequencingData.RollupProgressCompletion),
				new EngineSPParam("@measure_satisfaction_if_active", sequencingData.MeasureSatisfactionIfActive),
				new EngineSPParam("@required_for_satisfied", sequencingData.RequiredForSatisfied.Value),
				new EngineSPParam("@required_for_not_satisfied", sequencingData.RequiredForNotSatisfied.Value),
				new EngineSPParam("@required_for_completed", sequencingData.RequiredForCompleted.Value),
				new EngineSPParam("@required_for_incomplete", sequencingData.RequiredForIncomplete.Value),
				new EngineSPParam("@selection_timing", sequencingData.SelectionTiming.Value),
		        new EngineSPParam("@selection_count_status", sequencingData.SelectionCountStatus),
				new EngineSPParam("@selection_count", sequencingData.SelectionCount.Value),
				new EngineSPParam("@randomization_timing", sequencingData.RandomizationTiming.Value),
				new EngineSPParam("@randomize_children", sequencingData.RandomizeChildren),
				new EngineSPParam("@tracked", sequencingData.Tracked),
				new EngineSPParam("@completion_set_by_content", sequencingData.CompletionSetByContent),
				new EngineSPParam("@objective_set_by_content", sequencingData.ObjectiveSetByContent),
				new EngineSPParam("@update_by", updateBy),
				new EngineSPParam("@update_dt", DateTime.Now),
                new EngineSPParam("@hide_suspend_all", sequencingData.HideSuspendAll),
                new EngineSPParam("@hide_abandon_all", sequencingData.HideAbandonAll),
                new EngineSPParam("@hide_exit_all", sequencingData.HideExitAll)

            };
        }

        /// <summary>
        /// Builds the parameters for one shared storage bucket as declared on a scorm object, at
        /// position index. Persistence is sent as .Value; size and reducibility are passed as they
        /// are.
        /// </summary>
        protected ArrayList GetParamsForSSPBucketDefinition(int tenantId, string scormObjectId,
            int index, SSPBucketDefinition sspBucket, string updateBy) {
            return new ArrayList {
                new EngineSPParam("@engine_tenant_id",tenantId),
                new EngineSPParam("@scorm_object_id", scormObjectId),
                new EngineSPParam("@bucket_index", index),
                new EngineSPParam("@bucket_identifier", sspBucket.Identifier),
                new EngineSPParam("@bucket_type", sspBucket.BucketType),
                new EngineSPParam("@persistence", sspBucket.Persistence.Value),
                new EngineSPParam("@size_min", sspBucket.SizeMin),
                new EngineSPParam("@size_requested", sspBucket.SizeRequested),
                new EngineSPParam("@reducible", sspBucket.Reducible),
                new EngineSPParam("@update_by", updateBy),
                new EngineSPParam("@update_dt",  DateTime.Now )
            };
        }

        /// <summary>
        /// Builds the parameters for a bucket allocated for a registration. It carries the same
        /// definition fields as GetParamsForSSPBucketDefinition, plus the local activity id,
        /// allocation result (.Value) and bucket data. Only the data is Latin-encoded when
        /// encodeUnicode is true.
        /// </summary>
        protected ArrayList GetParamsForSSPBucket(int tenantId, string registrationId, int index,
            SSPBucket sspBucket, string updateBy, bool encodeUnicode) {
            return new ArrayList {
				new EngineSPParam("@engine_tenant_id",tenantId),
				new EngineSPParam("@scorm_registration_id", registrationId),
				new EngineSPParam("@bucket_index", index),
				new EngineSPParam("@bucket_identifier", sspBucket.Identifier),
				new EngineSPParam("@bucket_type", sspBucket.BucketType),
				new EngineSPParam("@persistence", sspBucket.Persistence.Value),
				new EngineSPParam("@size_min", sspBucket.SizeMin),
				new EngineSPParam("@size_requested", sspBucket.SizeRequested),
				new EngineSPParam("@reducible", sspBucket.Reducible),
				new EngineSPParam("@local_activity_id", sspBucket.LocalActivityId),
				new EngineSPParam("@allocation_success", sspBucket.AllocationSuccess.Value),
				new EngineSPParam("@data", encodeUnicode ? CommonFunctions.EncodeToLatinCharSet( sspBucket.Data) : sspBucket.Data),
				new EngineSPParam("@update_by", updateBy),
				new EngineSPParam("@update_dt", DateTime.Now)
			};
        }

        protected ArrayList GetParamsForSharedData(int tenantId, string scormRegistrationId, int index, SharedData sharedData,
                string scormSharedDataValueId, string updateBy) {
            return new ArrayList {
                new EngineSPParam("@engine_tenant_id", tenantId),
                new EngineSPParam("@scorm_registration_id", scormRegistrationId),
                new EngineSPParam("@scorm_registration_data_id", index),
                new EngineSPParam("@shared_data_id", sharedData.SharedDataId),
                new EngineSPParam("@scorm_shared_data_value_id", scormSharedDataValueId),
                new EngineSPParam("@update_by", updateBy),
                new EngineSPParam("@update_dt", DateTime.Now)
            };
        }

        /// <summary>
        /// Builds the parameters for one shared data map of a scorm object, stored by position
        /// index. The read flag comes from ReadSharedData and the write flag from WriterSharedData.
        /// </summary>
        protected ArrayList GetParamsForSharedDataMap(int tenantId, string scormObjectId, int index,
            SharedDataMap map, string updateBy) {
            return new ArrayList
			{
				new EngineSPParam("@engine_tenant_id", tenantId),
				new EngineSPParam("@scorm_object_id", scormObjectId),
				new EngineSPParam("@scorm_obj_shared_data_map_id", index),
				new EngineSPParam("@target_shared_data_id", map.TargetId),
				new EngineSPParam("@read_shared_data", map.ReadSharedData),
				new EngineSPParam("@write_shared_data", map.WriterSharedData),
				new EngineSPParam("@update_by", updateBy),
				new EngineSPParam("@update_dt", DateTime.Now )
			};
        }

        /// <summary>
        /// Builds the parameters for an AICC session. The session id is typed GUID through
        /// CreateNameConflictSPParam. The external registration id and external configuration are
        /// always passed through EncodeToLatinCharSet, because this builder has no encodeUnicode
        /// flag to turn that off; all other values are sent as they are.
        /// </summary>
        protected ArrayList GetParamsForAiccSession(int tenantId, AiccSession aiccSession, string updateBy) {
            return new ArrayList {
                new EngineSPParam("@engine_tenant_id", tenantId),
                SPParam.CreateNameConflictSPParam("@aicc_session_id", aiccSession.AiccSessionId, SPParamType.GUID),
                new EngineSPParam("@legacy_aicc_session_id", aiccSession.LegacyAiccSessionId),
                new EngineSPParam("@external_registration_id", CommonFunctions.EncodeToLatinCharSet(aiccSession.SerExternalRegistrationId)),
                new EngineSPParam("@external_configuration", CommonFunctions.EncodeToLatinCharSet(aiccSession.SerExternalConfiguration)),
                new EngineSPParam("@scorm_registration_id", aiccSession.ScormRegistrationId),
                new EngineSPParam("@is_tracking", aiccSession.IsTracking),
                new EngineSPParam("@launch_history_id", aiccSession.LaunchHistoryId),
                new EngineSPParam("@update_by", updateBy),
                new EngineSPParam("@update_dt", DateTime.Now )
            };
        }

        /// <summary>
        /// Builds the parameters for a cmi5 assignable unit from its LaunchData. The audit pair
        /// comes first here. The list has six entries, or seven when a mastery score is present.
        /// </summary>
        protected ArrayList GetParamsForCmi5Au(int tenantId, LaunchData ld, string updateBy) {
            ArrayList list = new ArrayList();
            list.Add(new EngineSPParam("@update_by", updateBy));
            list.Add(new EngineSPParam("@update_dt", DateTime.Now));
            list.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            // The object id comes from ld.__Id.
            list.Add(new EngineSPParam("@scorm_object_id", ld.__Id));
            list.Add(new EngineSPParam("@launch_parameters", ld.LaunchParameters));
            // MoveOn is sent as its ToString() text rather than as a number or .Value.
            list.Add(new EngineSPParam("@move_on", ld.MoveOn.ToString()));
            // The mastery score parameter is left out, not sent as null, when MasteryScore is null
            // or its value equals Double.MinValue. For example, a value of 0.8 adds @mastery_score
            // = 0.8, while Double.MinValue adds nothing.
            if (ld.MasteryScore != null && !ld.MasteryScore.Value.Equals(Double.MinValue)) {
                list.Add(new EngineSPParam("@mastery_score", ld.MasteryScore.Value));
            }

            return list;
        }
	}
}
