/*
 * Reads and writes rows of the ScormLaunchHistory table for one engine tenant. Add builds a
 * LaunchInfo for a registration and, when the settings ask for it, first deletes old rows through
 * Expire. It then turns the LaunchInfo into parameters with CreateParamsFromLaunchInfo and inserts
 * it through the tenant query helper. Update reuses that same parameter list, but moves the id
 * parameter out to serve as the row key. Reads build one SELECT through GetLaunchInfoQuery and map
 * each returned row back with CreateLaunchInfoFromRow. Every write stamps update_dt and update_by
 * from this instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using SPParam = TorsaNor.ScormContentPlayer.DataHelp.SPParam;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    public class LaunchHistoryRepository
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LaunchHistoryRepository));

        /// <summary>
        /// Written to update_by on every insert and update. The one-argument constructor sets it to
        /// the class name string.
        /// </summary>
        public string UpdateBy { get; set; }
        /// <summary>
        /// Fixed at construction. When true, the history log is passed through
        /// CommonFunctions.EncodeToLatinCharSet before it is stored.
        /// </summary>
        private bool EncodeUnicode { get; set; }
        private string SchemaPrefix { get; set; }
        private IDataHelper DataHelper { get; set; }
        private SimpleQueryHelper QueryHelper { get; set; }
        /// <summary>
        /// Added as a filter to every read and to the expiry delete, so these queries only touch
        /// this tenant's rows.
        /// </summary>
        private int EngineTenantId { get; set; }
        private ITenantSettings Settings { get; set; }

        public LaunchHistoryRepository(
            ExternalConfiguration externalConfig)
            : this(externalConfig, externalConfig.CreateDataHelper(), "LaunchHistoryRepository")
        {
        }
        
        public LaunchHistoryRepository(
            ExternalConfiguration externalConfig,
            string updateBy)
            : this(externalConfig, externalConfig.CreateDataHelper(), updateBy)
        {
        }

        /// <summary>
        /// Main constructor; the other two delegate here. A null dataHelper throws
        /// ArgumentNullException, while externalConfig is dereferenced directly and must be
        /// non-null.
        /// </summary>
        public LaunchHistoryRepository(
            ExternalConfiguration externalConfig,
            IDataHelper dataHelper,
            string updateBy)
        {
            if (dataHelper == null)
            {
                throw new ArgumentNullException("dataHelper");
            }
            
            SchemaPrefix = externalConfig.DataHelperFactory.SchemaPrefix;
            DataHelper = dataHelper;
            EngineTenantId = externalConfig.EngineTenant.Id;
            // launch_history_id is a GUID string (varchar(36)), not a database-generated identity.
            QueryHelper = SimpleQueryHelper.GetTenantQueryHelper(SchemaPrefix, DataHelper, "ScormLaunchHistory", EngineTenantId, true);
            Settings = externalConfig.Settings;
            EncodeUnicode = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);
            UpdateBy = updateBy;
        }

        /// <summary>
        /// Maps the columns of GetLaunchInfoQuery's select list. launch_time is read as
        /// non-nullable, while the other times are nullable. Null completion, satisfaction and
        /// history_log become empty strings.
        /// </summary>
        private static LaunchInfo CreateLaunchInfoFromRow(DbRow row)
        {
            LaunchInfo info = new LaunchInfo
            {
                Id = row.GetString("launch_history_id"),
                ScormRegistrationId = row.GetString("scorm_registration_id"),
                LaunchTime = row.GetDateTime("launch_time"),
                LaunchTimeUtc = row.GetNullableDateTime("launch_time_utc"),
                ExitTime = row.GetNullableDateTime("exit_time"),
                ExitTimeUtc = row.GetNullableDateTime("exit_time_utc"),
                Completion = row.GetNullableString("completion", ""),
                Satisfaction = row.GetNullableString("satisfaction", ""),
                MeasureStatus = row.GetNullableBoolean("measure_status"),
                NormalizedMeasure = row.GetNullableDouble("normalized_measure"),
                ExperiencedDurationTracked = row.GetNullableLong("experienced_duration_tracked"),
                Log = row.GetNullableString("history_log", ""),
                LastUpdated = row.GetNullableDateTime("last_runtime_update"),
                LastUpdatedUtc = row.GetNullableDateTime("last_runtime_update_utc"),
            };
            return info;
        }

        /// <summary>
        /// Builds the parameters shared by insert and update. The id is added only when non-empty,
        /// so Add's insert carries no id and takes the one InsertReturnIdentity returns. Update
        /// relies on the id being present. Launch times are left out here, so an update never
        /// changes them.
        /// </summary>
        private IList<SPParam> CreateParamsFromLaunchInfo(LaunchInfo launchInfo)
        {
            IList<SPParam> spParams = new List<SPParam>();

            if (!string.IsNullOrEmpty(launchInfo.Id))
            {
                spParams.Add(new EngineSPParam("launch_history_id", launchInfo.Id));
            }

            // Truncation changes the caller's LaunchInfo in place. For example, with a limit of
            // 4000 and a 5000-character log, the object keeps only the first 4000 characters after
            // this call.
            if (!string.IsNullOrEmpty(launchInfo.Log) && launchInfo.Log.Length > Settings.MaxPersistableStringLength)
            {
                Logger.InfoFormat("History_log is longer than the max persistable string length. Truncating to {0} characters.", Settings.MaxPersistableStringLength);
                launchInfo.Log = launchInfo.Log.Substring(0, Settings.MaxPersistableStringLength);
            }
            
            spParams.Add(new EngineSPParam("scorm_registration_id", launchInfo.ScormRegistrationId));
            spParams.Add(new EngineSPParam("exit_time", launchInfo.ExitTime));
            spParams.Add(new EngineSPParam("exit_time_utc", launchInfo.ExitTimeUtc));
            spParams.Add(new EngineSPParam("completion", launchInfo.Completion));
            spParams.Add(new EngineSPParam("satisfaction", launchInfo.Satisfaction));
            spParams.Add(new EngineSPParam("measure_status", launchInfo.MeasureStatus));
            spParams.Add(new EngineSPParam("normalized_measure", launchInfo.NormalizedMeasure));
            spParams.Add(new EngineSPParam("experienced_duration_tracked", launchInfo.ExperiencedDurationTracked));
            spParams.Add(new EngineSPParam("history_log",EncodeUnicode ? CommonFunctions.EncodeToLatinCharSet(launchInfo.Log) : launchInfo.Log));
            spParams.Add(new EngineSPParam("last_runtime_update", launchInfo.LastUpdated));
            spParams.Add(new EngineSPParam("last_runtime_update_utc", launchInfo.LastUpdatedUtc));
            // Local time of the write; Expire later compares update_dt against its cutoff.
            spParams.Add(new EngineSPParam("update_dt", DateTime.Now));
            spParams.Add(new EngineSPParam("update_by", UpdateBy));
            
            return spParams;
        }

        /// <summary>
        /// Each search parameter becomes "base name = prefixed name", and the conditions are joined
        /// with AND. With no parameters there is no WHERE clause, so every row of the table is
        /// selected. When ordered is true, the newest launch comes first.
        /// </summary>
        private String GetLaunchInfoQuery(ArrayList searchParams, bool ordered)
        {
            StringBuilder sql = new StringBuilder(@"
                SELECT
                    launch_history_id,
                    scorm_registration_id,
                    launch_time,
                    launch_time_utc,
                    exit_time,
                    exit_time_utc,
                    completion,
                    satisfaction,
                    measure_status,
                    normalized_measure,
                    experienced_duration_tracked,
                    history_log,
                    last_runtime_update,
                    last_runtime_update_utc
                FROM
                    ");
            sql.Append(ConfigurationManager.GetBaseSettings().SchemaPrefix);
            sql.Append(@"ScormLaunchHistory
                ");
            
            // A null list is treated as empty.
            searchParams = searchParams ?? new ArrayList();
            if (searchParams.Count > 0)
            {
                sql.Append(@"WHERE
                    ");
                // Ensures AND is written only between conditions, never before the first one.
                bool first = true;
                foreach (SPParam spParam in searchParams)
                {
                    if (!first)
                    {
                        sql.Append(" AND" + @"
                    ");
                    }
                    sql.Append(spParam.ParamBaseName);
                    sql.Append(" = ");
                    sql.Append(spParam.ParamPrefixedName);
                    first = false;
                }
            }
            
            if (ordered)
            {
                sql.Append(@"
                ORDER BY
                    launch_time DESC");
            }

            return sql.ToString();
        }

        /// <summary>
        /// The same ArrayList both builds the WHERE clause and binds the values. limit is passed as
        /// the page size for page 1, so with the descending order this returns the most recent
        /// launches.
        /// </summary>
        public IList<LaunchInfo> GetForRegistration(String registrationId, int limit)
        {
            Logger.Debug("GetLaunchHistory called, looking for list of launches in DB...");

            ArrayList searchParams = new ArrayList();
            searchParams.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            searchParams.Add(new EngineSPParam("@engine_tenant_id", EngineTenantId));

            IList<LaunchInfo> returnList = new List<LaunchInfo>();

            string sql = GetLaunchInfoQuery(searchParams, true);

            DbRow[] rows = DataHelper.ExecuteSQLReturnDbRows(sql, searchParams, limit, 1);
            
            foreach(DbRow r in rows) {
                returnList.Add(CreateLaunchInfoFromRow(r));
            }
	        
            return returnList;
        }

        /// <summary>
        /// Unordered lookup by id within this tenant. It returns null when no row matches,
        /// otherwise the first row.
        /// </summary>
        public LaunchInfo Get(String launchId)
        {
            Logger.Debug("GetLaunchInfo called, looking for launch info...");

            ArrayList searchParams = new ArrayList();
            searchParams.Add(new EngineSPParam("@launch_history_id", launchId));
            searchParams.Add(new EngineSPParam("@engine_tenant_id", EngineTenantId));
            
            string sql = GetLaunchInfoQuery(searchParams, false);

            DbRow[] rows = DataHelper.ExecuteSQLReturnDbRows(sql, searchParams);
            if (rows.Length <= 0)
            {
                return null; //No launch info found
            }

            return CreateLaunchInfoFromRow(rows[0]);
        }

        /// <summary>
        /// Launch and last-update times share one DateTime.Now value, so they start out equal.
        /// Expiry runs before the insert, so the new row cannot be caught by it. Returns the id
        /// produced by the insert.
        /// </summary>
        public string Add(string registrationId)
        {
            LaunchInfo newLaunch = new LaunchInfo();
            newLaunch.ScormRegistrationId = registrationId;

            DateTime launchTime = DateTime.Now;
            newLaunch.SetLaunchTimes(launchTime);
            newLaunch.SetLastUpdateds(launchTime);

            if (Settings.ShouldExpireLaunchHistory)
            {
                Expire();
            }
            
            IList<SPParam> spParams = CreateParamsFromLaunchInfo(newLaunch);
            
            // Launch times are appended only here, which keeps them fixed after creation.
            spParams.Add(new EngineSPParam("launch_time", newLaunch.LaunchTime));
	        spParams.Add(new EngineSPParam("launch_time_utc",newLaunch.LaunchTimeUtc));
            
            newLaunch.Id = QueryHelper.InsertReturnIdentity("launch_history_id", spParams);

            return newLaunch.Id;
        }

        /// <summary>
        /// Deletes this tenant's rows whose update_dt is older than ExpireLaunchHistoryAfterDays;
        /// rows with a null update_dt are kept. For example, with 30 days the cutoff is
        /// DateTime.UtcNow minus 30 days.
        /// </summary>
        private void Expire()
        {
            ArrayList parameters = new ArrayList();

            // Negated so that AddDays moves the cutoff back in time.
            int days = -Settings.ExpireLaunchHistoryAfterDays;
            
            parameters.Add(new SPParam("@expire_days_old", DateTime.UtcNow.AddDays(days), SPParamType.DATETIME));
            parameters.Add(new EngineSPParam("@engine_tenant_id", EngineTenantId));

            String sql = "DELETE FROM " +
                         SchemaPrefix +
                         "ScormLaunchHistory WHERE engine_tenant_id = @engine_tenant_id AND NOT update_dt IS NULL AND update_dt < @expire_days_old";

            DataHelper.ExecuteSQLNonQuery(sql, parameters);
        }

        /// <summary>
        /// Throws ArgumentException when the id is null or empty.
        /// </summary>
        public void Update(LaunchInfo launchInfo) {
            if (string.IsNullOrEmpty(launchInfo.Id))
            {
                throw new ArgumentException("Cannot save LaunchInfo object that already has an ID: " + launchInfo.Id);
            }

            IList<SPParam> updateParams = CreateParamsFromLaunchInfo(launchInfo);
                
            IList<SPParam> idParams = new List<SPParam>();
            // Moving the id parameter into the key list makes it the match condition rather than a
            // column to set.
            idParams.Add(RemoveParam(updateParams, "launch_history_id"));

            QueryHelper.Update(idParams, updateParams);
        }

        /// <summary>
        /// Removes and returns the first parameter whose base name matches, modifying the list.
        /// Throws InvalidOperationException when none matches.
        /// </summary>
        private static SPParam RemoveParam(IList<SPParam> spParams, String paramName)
        {
            for(int i = 0; i < spParams.Count; i++)
            {
                SPParam p = spParams[i];
                if(p.ParamBaseName.Equals(paramName))
                {
                    spParams.RemoveAt(i);
                    return p;
                }
            }
            throw new InvalidOperationException("parameter not found");
        }
    }
}
