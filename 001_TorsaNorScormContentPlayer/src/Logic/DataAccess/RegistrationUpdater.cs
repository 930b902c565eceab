/*
 * Forces a registration's stored SCORM or AICC tracking state to match a given summary. The
 * constructor resolves the internal registration id and rejects other learning standards. When not
 * cascading, it also looks up one activity id to filter on. SetFinalRegistrationProgress then runs
 * three UPDATE statements, on activities, their objectives and their runtime rows, inside one
 * transaction that it commits after all three have run. With cascade every activity of the
 * registration is updated; without it only the activity found by CreateFilterParameter.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using System;
using System.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    public class RegistrationUpdater
    {
        private string regId;
        private ExternalConfiguration cfg;
        private ExternalRegistrationId externalReg;
        private string updateBy;
        private RegistrationSummary progress;
        private bool cascade;
        private IDataHelper dh;
        private string schemaPrefix;
        private SPParam filterParameter;

        public RegistrationUpdater(ExternalRegistrationId externalRegistration, ExternalConfiguration externalConfig, RegistrationSummary progress, bool cascade, string updateBy)
        {
            // Must be set before CreateFilterParameter runs at the end of the constructor, which
            // queries by this id.
            this.regId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalRegistration, externalConfig);
            this.externalReg = externalRegistration;
            this.cfg = externalConfig;
            this.updateBy = updateBy;
            this.progress = progress;
            this.cascade = cascade;
            // The same data helper serves the constructor's lookup and the three updates.
            this.dh = cfg.CreateDataHelper();
            this.schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
     

            ExternalPackageId externalPkgId = Integration.Implementation.GetExternalPackageIdFromExternalRegId(externalRegistration, externalConfig, true);
            Package pkg = ScormEngineManager.Implementation.GetPackage(externalPkgId, externalConfig);
            LearningStandard learningStandard = pkg.LearningStandard;

            // Only SCORM and AICC packages are accepted; any other standard throws
            // ArgumentException before the filter lookup runs.
            if(!learningStandard.IsScorm() && !pkg.LearningStandard.IsAICC())
            {
                throw new System.ArgumentException(String.Format(
                    "Registration update not supported for learning standard {0} of registration {1}",
                    pkg.LearningStandard.Value.ToString(),
                    externalRegistration),
                    nameof(externalRegistration));
            }

            // Computed once, so with cascade off the activity id is fixed at construction and
            // reused by every update.
            this.filterParameter = CreateFilterParameter();
        }

        public void SetFinalRegistrationProgress()
        {
            Logger.InfoFormat("Setting final registration progress for registration with external id: ({0})", externalReg);
            using (DataHelperTransaction trans = new DataHelperTransaction(dh))
            {
                // Order inside the transaction is activities, objectives, then runtime rows, and
                // all three share the same filter parameter object.
                UpdateActivities();

                UpdateObjectives();

                UpdateRTActivities();
                
                trans.Commit();
            }
        }

        private void UpdateActivities()
        {
            ArrayList parameters = new ArrayList();
            // Progress status is true whenever completion is known, and completion status is true
            // only for COMPLETE; so INCOMPLETE gives true and false, while UNKNOWN gives false and
            // false.
            parameters.Add(new EngineSPParam("@attempt_progress_status", progress.CompletionStatus != Completion.UNKNOWN));
            parameters.Add(new EngineSPParam("@attempt_completion_status", (progress.CompletionStatus == Completion.COMPLETE)));
            // Tracked seconds are stored multiplied by 100, so 90 seconds is written as 9000.
            parameters.Add(new EngineSPParam("@activity_exp_dur_tracked", progress.TotalSecondsTracked * 100));
            // One UTC timestamp feeds three COALESCE columns, so first completion, activity start
            // and attempt start are set only where they are still null, and existing values are
            // kept.
            parameters.Add(new EngineSPParam("@first_completion_timestamp_utc", DateTime.UtcNow));
            AddCommonParameters(parameters);
            
            const string sqlTemplate = @"
                UPDATE {0}ScormActivity
                SET 
                    attempt_progress_status = @attempt_progress_status,
                    attempt_completion_status = @attempt_completion_status,
                    update_by = @update_by,
                    update_dt = @update_dt,
                    first_completion_timestamp_utc = COALESCE(first_completion_timestamp_utc, @first_completion_timestamp_utc),
                    activity_start_timestamp_utc = COALESCE(activity_start_timestamp_utc, @first_completion_timestamp_utc),
                    attempt_start_timestamp_utc = COALESCE(attempt_start_timestamp_utc, @first_completion_timestamp_utc),
                    activity_exp_dur_tracked = @activity_exp_dur_tracked
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    {1}
                ";
            // This statement passes true, so with cascade it filters ScormActivity by registration
            // id directly instead of by a subquery on the same table.
            string sql = String.Format(sqlTemplate, schemaPrefix, GetFilterClause(true));
            dh.ExecuteSQLNonQuery(sql, parameters);
        }

        private void UpdateObjectives()
        {
            ArrayList parameters = new ArrayList();
            // Same pattern as activities: progress is true when success is known, and satisfied is
            // true only for PASSED.
            parameters.Add(new EngineSPParam("@objective_progress_status", progress.SuccessStatus != Success.UNKNOWN));
            parameters.Add(new EngineSPParam("@objective_satisfied_status", (progress.SuccessStatus == Success.PASSED)));
            parameters.Add(new EngineSPParam("@objective_measure_status", progress.ScoreIsKnown));
            parameters.Add(new EngineSPParam("@objective_normalized_measure", progress.Score));

            // Name conflict exists with the @completion_status column
            parameters.Add(SPParam.CreateNameConflictSPParam("@completion_status", progress.CompletionStatus != Completion.UNKNOWN, SPParamType.BIT));

            parameters.Add(new EngineSPParam("@completion_status_value", (progress.CompletionStatus == Completion.COMPLETE)));

            AddCommonParameters(parameters);

            const string sqlTemplate = @"
                UPDATE {0}ScormActivityObjective
                SET 
                    objective_progress_status = @objective_progress_status,
                    objective_satisfied_status = @objective_satisfied_status,
                    objective_measure_status = @objective_measure_status,
                    objective_normalized_measure = @objective_normalized_measure,
                    completion_status = @completion_status,
                    completion_status_value = @completion_status_value,
                    update_by = @update_by,
                    update_dt = @update_dt
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    {1}
            ";
            // With cascade, objectives are matched through a subquery listing the registration's
            // activity ids, since these rows are filtered by activity id.
            string sql = String.Format(sqlTemplate, schemaPrefix, GetFilterClause(false));

            dh.ExecuteSQLNonQuery(sql, parameters);
        }

        private void UpdateRTActivities()
        {
            ArrayList parameters = new ArrayList();
            // Runtime rows are set to review mode with an override exit for every matched
            // activity.
            parameters.Add(new EngineSPParam("@lesson_mode", ModeValue.Review));
            parameters.Add(new EngineSPParam("@exit_mode", ExitTypeValue.Override));

            AddCommonParameters(parameters);

            const string sqlTemplate = @"
                UPDATE {0}ScormActivityRt
                SET
                    lesson_mode = @lesson_mode,
                    exit_mode  = @exit_mode,
                    update_by = @update_by,
                    update_dt = @update_dt
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    {1}
                ";
            string sql = String.Format(sqlTemplate, schemaPrefix, GetFilterClause(false));
            dh.ExecuteSQLNonQuery(sql, parameters);
        }

        private void AddCommonParameters(ArrayList parameters)
        {
            parameters.Add(new EngineSPParam("@engine_tenant_id", cfg.EngineTenant.Id));
            parameters.Add(new EngineSPParam("@update_by", updateBy));
            // Local time is used here, while the first completion timestamp above is UTC, and the
            // activity and attempt start columns are filled from that UTC value.
            parameters.Add(new EngineSPParam("@update_dt", DateTime.Now));
            parameters.Add(filterParameter);
        }

        private SPParam CreateFilterParameter()
        {
            // Without cascade, the filter is the activity whose object is the parent of the
            // ordinal-1 hierarchy row for this registration, read back as one activity id string.
            if (!cascade)
            {
                // Parameters to match up the activity to the registration id
                ArrayList parameters = new ArrayList();
                parameters.Add(new EngineSPParam("@engine_tenant_id", cfg.EngineTenant.Id));
                parameters.Add(new EngineSPParam("@scorm_registration_id", regId));

                parameters.Add(new EngineSPParam("@ordinal", 1));

                const string sqlTemplate = "SELECT scorm_activity_id FROM {0}ScormActivity a\n" 
                                         + "                               INNER JOIN {0}ScormObjectHierarchy oh\n"
                                         + "                                    ON oh.engine_tenant_id = a.engine_tenant_id AND oh.parent_scorm_object_id = a.scorm_object_id and oh.ordinal = @ordinal\n"
                                         + "                               WHERE a.engine_tenant_id = @engine_tenant_id AND a.scorm_registration_id = @scorm_registration_id";

                string sql = string.Format(sqlTemplate, schemaPrefix);
                string activityId = dh.ExecuteSQLReturnString(sql, parameters);
                return new EngineSPParam("@scorm_activity_id", activityId);
            }
            // With cascade, the filter is the registration id itself, which both the direct clause
            // and the subquery clause use.
            return new EngineSPParam("@scorm_registration_id", regId);
        }

        /// <summary>
        /// Returns the WHERE fragment matching the parameter CreateFilterParameter made. With
        /// cascade, it is either the registration id or a subquery of its activity ids. Without
        /// cascade, it is the single activity id, and useRegistrationDirectly has no effect.
        /// </summary>
        private string GetFilterClause(bool useRegistrationDirectly)
        {
            if (cascade)
            {
                if(useRegistrationDirectly)
                {
                    return "scorm_registration_id = @scorm_registration_id";
                }

                return string.Format(@"scorm_activity_id IN (
                        SELECT scorm_activity_id FROM {0}ScormActivity act
                        WHERE act.engine_tenant_id = @engine_tenant_id AND act.scorm_registration_id = @scorm_registration_id)", schemaPrefix);
            }
            return "scorm_activity_id = @scorm_activity_id";
        }

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(RegistrationUpdater));
    }
}
