/*
 * Schedules index and update_dt column additions for one upgrade environment, then applies them.
 * Scheduling works on per-table working copies of the discovered tables, so repeated requests see
 * earlier scheduled changes and avoid duplicates and name clashes. The database is touched only in
 * ExecuteAll. ExecuteAll adds update_dt columns first and then creates indexes, mirroring each
 * change into the discovered table before clearing the schedule. Table names are compared
 * case-insensitively throughout.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class UpgradeIndexHelper {
        private readonly UpgradeEnvironment source;
        private readonly IDictionary<string, TableInfo> workingCopies = new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly ICollection<string> tablesToAddUpdateDtTo = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly IDictionary<string, IList<IndexInfo>> indexesToAdd =
            new Dictionary<string, IList<IndexInfo>>(StringComparer.OrdinalIgnoreCase);

        public UpgradeIndexHelper(UpgradeEnvironment source) {
            if(source == null) {
                throw new ArgumentNullException("source");
            }
            this.source = source;
        }

        private TableInfo GetActualTable(string tableName) {
            return source.ForTable(tableName).ActualSchema.GetTable(tableName);
        }

        private bool TableExists(string tableName) {
            return source.ForTable(tableName).ActualSchema.HasTable(tableName);
        }

        /// <summary>
        /// The working copy is created on the first request for a table and reused afterwards, so
        /// scheduled columns and indexes build up on one object per table.
        /// </summary>
        private TableInfo GetWorkingCopyOfActualTable(string tableName) {
            if (!workingCopies.ContainsKey(tableName)) {
                workingCopies.Add(tableName, new TableInfo(GetActualTable(tableName)));
            }
            return workingCopies[tableName];
        }

        private void ScheduleAddUpdateDtIfNeeded(string tableName) {
            Logger.DebugFormat("Scheduling addition of update_dt on {0}", tableName);
            TableInfo workingCopy = GetWorkingCopyOfActualTable(tableName);
            // If the column is already present, whether discovered or scheduled earlier, there is
            // nothing to do.
            if(workingCopy.HasColumn("update_dt")) {
                return;
            }
            ColumnInfo updateDt = new ColumnInfo("update_dt", SPParamType.TIMESTAMP);
            //NOTE - since the update_dt column being added is "magic", we must define it
            //here rather than relying on the schema file, which should remain immutable.
            updateDt.Nullable = true;
            updateDt.DefaultValue = "now";
            workingCopy.AddColumn(updateDt);
            tablesToAddUpdateDtTo.Add(tableName);
        }

        public void ScheduleAddIndexIfNeeded(string tableName, IList<string> columns) {
            // For a missing table the method only logs a warning; nothing is scheduled, not even
            // update_dt.
            if (!TableExists(tableName)) {
                Logger.WarningFormat("Tried to add index to non-existing table: {0}", tableName);
                return;
            }
            ICollection<string> workingColumns = new HashSet<string>(columns, StringComparer.OrdinalIgnoreCase);
            // update_dt is scheduled before the index lookup, so the working copy has the column
            // before an index on it is defined.
            if(workingColumns.Contains("update_dt")) {
                ScheduleAddUpdateDtIfNeeded(tableName);
            }

            Logger.DebugFormat("Checking for index on {0}: {1}", tableName, new ToStringWrapper(columns));
            TableInfo workingCopy = GetWorkingCopyOfActualTable(tableName);
            // A match here, including an index scheduled earlier on this working copy, means no
            // new index is needed.
            IndexInfo index = workingCopy.FindIndex(columns, true, true);
            if(index != null) {
                Logger.DebugFormat("Found existing index: {0}", index);
                return;
            }
            // The name is generated against the working copy, whose indexes include earlier
            // scheduled ones, so two new indexes on one table get distinct names.
            IndexInfo newIndex = new IndexInfo(GetUniqueIndexName(workingCopy), false, columns);
            Logger.DebugFormat("Scheduling index to be added: {0}", newIndex);
            if(!indexesToAdd.ContainsKey(tableName)) {
                indexesToAdd.Add(tableName, new List<IndexInfo>());
            }
            indexesToAdd[tableName].Add(newIndex);
            // The index is added to the working copy as well, so later FindIndex and name checks
            // see it.
            workingCopy.AddIndex(newIndex);
        }

        public void ScheduleAddIndexIfNeeded(string tableName, params string[] columns) {
            ScheduleAddIndexIfNeeded(tableName, new List<string>(columns));
        }

        private static string ShortenNameForOracle(string indexName) {
            if(indexName.Length <= 30) {
                return indexName;
            }
            // Only the last 30 characters are kept; for example, a 35-character name loses its
            // first 5.
            return indexName.Substring(indexName.Length - 30);
        }

        //Generate a unique index name for Oracle, since index names must be unique within a schema
        // and do not contain namespacing by table
        private static string GetUniqueIndexName(TableInfo tableDefinition) {
            // For ScormRegistration the first candidate is ScormRegistration_upgrd. On a clash the
            // next tries are ScormRegistration_upgrd0, then _upgrd1, and so on. Long names are cut
            // from the front, so the counter survives truncation. Clashes are checked only against
            // this table's indexes.
            string prefix = tableDefinition.Name + "_upgrd";
            string candidate = ShortenNameForOracle(prefix);
            int collisionCount = 0;
            while(tableDefinition.HasIndex(candidate)) {
                candidate = ShortenNameForOracle(prefix + collisionCount);
                ++collisionCount;
            }
            return candidate;
        }

        private void LogScheduledActions() {
            foreach (string tableName in tablesToAddUpdateDtTo) {
                Logger.InfoFormat("Found no update_dt column on {0}, adding it now...", tableName);
            }
            foreach (string tableName in indexesToAdd.Keys) {
                foreach (IndexInfo index in indexesToAdd[tableName]) {
                    Logger.InfoFormat("Creating new index in {0} to support upgrade: {1}", tableName, index);
                }
            }
        }

        /// <summary>
        /// The order matters because indexes may include update_dt, which must exist first. Both
        /// schedules are cleared afterwards, so a second call does nothing unless more is
        /// scheduled; the working copies are kept.
        /// </summary>
        public void ExecuteAll() {
            LogScheduledActions();

            foreach(string tableName in tablesToAddUpdateDtTo) {
                AddUpdateDt(tableName);
            }
            tablesToAddUpdateDtTo.Clear();

            foreach(string tableName in indexesToAdd.Keys) {
                foreach(IndexInfo index in indexesToAdd[tableName]) {
                    IndexTable(tableName, index);
                }
            }
            indexesToAdd.Clear();
        }

        private void AddUpdateDt(string tableName) {
            TableInfo workingCopy = GetWorkingCopyOfActualTable(tableName);
            ColumnInfo updateDt = workingCopy.GetColumn("update_dt");
            // A fixed date is handed to the DDL executor as default_updt along with the column
            // definition.
            SPParam addUpdateDtParam = new SPParam("default_updt", new DateTime(1970, 1, 2));
            DdlExecutor executor = source.ForTable(tableName).CreateDdlExecutor();
            executor.AddColumn(tableName, updateDt, addUpdateDtParam);
            // Once the DDL call returns, the column is added to the discovered table as well,
            // keeping that cached schema in line with what was changed.
            GetActualTable(tableName).AddColumn(updateDt);
        }

        private void IndexTable(string tableName, IndexInfo index)
        {
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            // Online index creation needs online mode, a non-PostgreSQL environment and
            // OnlineIndexingSupported all to be true.
            bool dbSupportsOnlineUpgrade = !source.IsPostgreSQL;
            bool runInOnlineMode = settings.OnlineMode && dbSupportsOnlineUpgrade && settings.OnlineIndexingSupported;

            source.ForTable(tableName).CreateDdlExecutor().CreateIndex(tableName, index, runInOnlineMode);
            GetActualTable(tableName).AddIndex(index);
        }

        /// <summary>
        /// Counts the indexes still scheduled across all tables; it returns 0 after ExecuteAll.
        /// </summary>
        public int IndexToAddCount {
            get {
                int total = 0;
                foreach(string tableName in indexesToAdd.Keys) {
                    total += indexesToAdd[tableName].Count;
                }
                return total;
            }
        }
		
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(UpgradeIndexHelper));
    }
}
