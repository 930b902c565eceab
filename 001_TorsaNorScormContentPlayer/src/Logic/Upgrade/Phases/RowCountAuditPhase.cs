using System;
using System.Collections;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    /// <summary>
    /// Compares source and target row counts for each copied table, allowing for rows the copy
    /// skipped, and stops or warns on a shortfall.
    /// </summary>
    public class RowCountAuditPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SchemaAuditPhase));

        #region implementation of IUpgradePhase

        public string Name
        {
            get { return "Row Count Audit"; }
        }

        public void Execute()
        {
            var config = ConfigurationManager.GetUpgradeSettings();
            if (config.SkipRowCountAudit)
            {
                Logger.InfoFormat("Skipping row count audit entirely ({0} = true).", "SkipRowCountAudit");
                return;
            }

            foreach (var tableName in UpgradeFacilities.Instance.AllRowCopyTables)
            {
                // These two tables are left out of the count comparison.
                if (tableName.Equals("TinCanTargetStatement") ||
                    tableName.Equals("ScormEngineDbUpdates"))
                {
                    continue;
                }
                var progressId = UpgradeFacilities.RowCopyProgressId(tableName);
                // A table with no saved progress is audited as a fresh entry, so its skipped count
                // is taken as zero.
                var table = UpgradeFacilities.Instance.Progress.ContainsKey(progressId) ? UpgradeFacilities.Instance.Progress[progressId] : new TableUpgradeInfo(progressId, tableName);
                if (!AuditRowCounts(table))
                {
                    var message = "Table " + table.TableName + " failed row-count audit. Some data may not have been copied correctly.";
                    // IgnoreRowCountAudit downgrades a failed audit from stopping the upgrade to a
                    // warning.
                    if (!config.IgnoreRowCountAudit)
                    {
                        UpgradeFacilities.Instance.StopForError(message);
                    }
                    else
                    {
                        UpgradeFacilities.Instance.ReportWarning(message);
                    }
                }
            }
        }

        private bool AuditRowCounts(TableUpgradeInfo table)
        {
            var config = ConfigurationManager.GetUpgradeSettings();
            // In online mode the source may gain rows after the upgrade started, so source rows
            // can be limited to those updated by the local start time.
            var trimToTime = config.OnlineMode && config.LimitRowsByStartTime;
            var limit = trimToTime ? UpgradeFacilities.Instance.LocalUpgradeStartTime : Constants.NullDateTime;
            var sourceRowCount = GetRowCountForAudit(table, UpgradeFacilities.Instance.Source, limit);
            // The target count is never time-limited.
            var targetRowCount = GetRowCountForAudit(table, UpgradeFacilities.Instance.Target, Constants.NullDateTime);
            var skipped = table.SkippedRows;
            Logger.DebugFormat("Table {0}: found {1} rows in source DB, {2} rows in target DB, and {3} skipped rows", table.TableName, sourceRowCount, targetRowCount, skipped);
            // An empty source table gives 0/0, which is NaN and fails the comparison below, so no
            // warning is raised for it.
            double skipRate = ((double)skipped / (double)sourceRowCount);

            // For example, 15 skipped out of 100 source rows gives 0.15, which is at least 0.1 and
            // warns.
            if (skipRate >= 0.1)
            {
                // check to ensure that this is not just lws ScormObjectStores records that have been cleared. These empty records were
                // previously DB store, and are now going to S3 store, they are not accessed at all afterwards, so they should not be copied over.
                // this is being done now in the upgrade process instead of a cleanup job for remote storage gateways, so it will be fine.
                if (!UpgradeFacilities.Instance.IsLws || !table.TableName.Equals("ScormObjectStore"))
                {
                    var message = string.Format("Found an unusually high proportion of skipped rows for table {0}: {1} ({2}/{3})", table.TableName, skipRate, skipped, sourceRowCount);
                    Logger.Warning(message);
                    UpgradeFacilities.Instance.ReportWarning(message);
                }
            }

            // one major contributing factor to row count mismatches is if
            // the source DB was modified by the Engine after the upgrade
            // was started. We need to account for that.
            var excess = sourceRowCount - skipped;
            // For example, 100 source rows with 5 skipped expect exactly 95 target rows.
            if (targetRowCount == excess)
            {
                Logger.DebugFormat("Table {0} passed row count audit; found {1} rows.", table.TableName, excess);
                return true;
            }
            if (targetRowCount > excess)
            {
                //Due to using row_copy_type to exclude temporary data, it becomes possible for you to have more rows in
                //target table, than rows copied over form source environment. You will not lose any data, since temporary
                //data only uses the state of the database at that one second, and if that data is stale now, we should
                //be exluding it from the target database.
                Logger.InfoFormat("Table {0} in target database has more rows than expected. Expected {1}, found {2}. " +
                                                "This is usually due to rows in the source table being deleted during an online " +
                                                "upgrade as a result of normal operation. If you are seeing this during an " +
                                                "offline upgrade, please reach out to Cyririo support to make sure that " +
                                                "your upgrade is operating as intended." , table.TableName, excess, targetRowCount);
                return true;
            }

            // Only a target count below source minus skipped fails the audit.
            Logger.ErrorFormat("Table {0} failed row count audit; expected {1} rows; found {2}", table.TableName, excess, targetRowCount);
            return false;
        }

        /// <summary>
        /// Returns the number of rows in the given table in the given environment, optionally trimmed
        /// to the rows that existed as of the given time.
        /// </summary>
        private int GetRowCountForAudit(TableUpgradeInfo table, UpgradeEnvironment environment, DateTime limit)
        {
            var sql = @"
                SELECT COUNT(*)
                FROM " + environment.Config.SchemaPrefix + table.TableName;
            var parameters = new ArrayList();
            // NullDateTime means no time limit, so every row is counted.
            if(limit != NullConstants.NullDateTime)
            {
                sql += @"
                WHERE
                    update_dt <= @start_time
                ";
                parameters.Add(new SPParam("@start_time", limit, SPParamType.DATETIME));
            }
            
            var dataHelper = environment.ForTable(table.TableName).CreateDataHelperWithMappedTableNames();
            return dataHelper.ExecuteSQLReturnInt(sql, parameters);
        }
        #endregion
    }
}
