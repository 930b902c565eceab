/*
 * Wraps an IDataHelper so that each transaction call and SQL execution is timed under the
 * "database_data_helper_operations" metric. Each timing is tagged with the kind of call and,
 * optionally, a connection label. TryWrap decides from the base settings whether to wrap at all.
 * Each override starts a timer and forwards to the wrapped helper or the base class. The using
 * block disposes the timer context when the call returns or throws.
 */
using System.Collections;
using System.Collections.Generic;
using Metrics;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess {
    public class RecordingMetricsDataHelper : AbstractDataHelperWrapper {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LoggingDataHelperWrapper));

        /// <summary>
        /// When EnableRecordingMetrics is off, the given helper comes back unchanged, so the result
        /// is not always a RecordingMetricsDataHelper.
        /// </summary>
        public static DataHelp.IDataHelper TryWrap(DataHelp.IDataHelper wrapped, string label) {
            var baseSettings = ConfigurationManager.GetBaseSettings();
            if (!baseSettings.EnableRecordingMetrics) {
                return wrapped;
            }

            return new RecordingMetricsDataHelper(wrapped, label);
        }

        /// <summary>
        /// Sent as the "connection" tag only when it is not null or empty.
        /// </summary>
        private string label;
        
        private RecordingMetricsDataHelper(DataHelp.IDataHelper wrapped, string label) : base(wrapped) {
            this.label = label;
        }

        /// <summary>
        /// Transaction calls go through the base class and are timed as "rollback",
        /// "begin_transaction" and "commit".
        /// </summary>
        public override void Rollback() {
            using (StartTimer("rollback")) {
                base.Rollback();
            }
        }

        public override void BeginTransaction(DataHelp.TransactionType transactionType) {
            using (StartTimer("begin_transaction")) {
                base.BeginTransaction(transactionType);
            }
        }

        public override void Commit() {
            using (StartTimer("commit")) {
                base.Commit();
            }
        }

        /// <summary>
        /// Single and batched non-queries share the "NonQuery" tag, so their timings are recorded
        /// together.
        /// </summary>
        public override int ExecuteSQLNonQuery(string sql, ArrayList parameters) {
            using (StartTimer("NonQuery")) {
                return Wrapped.ExecuteSQLNonQuery(sql, parameters);
            }
        }

        public override void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList) {
            using (StartTimer("NonQuery")) {
                Wrapped.ExecuteSQLNonQueryBatch(sql, parameterList);
            }
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters) {
            using (StartTimer("Query")) {
                return Wrapped.ExecuteSQLReturnInt(sql, parameters);
            }
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull) {
            using (StartTimer("Query")) {
                return Wrapped.ExecuteSQLReturnInt(sql, parameters, throwExceptionOnNull);
            }
        }

        public override string ExecuteSQLReturnString(string sql, ArrayList parameters) {
            using (StartTimer("Query")) {
                return Wrapped.ExecuteSQLReturnString(sql, parameters);
            }
        }

        /// <summary>
        /// Identity inserts are timed as "Query", not as "NonQuery".
        /// </summary>
        public override object ExecuteSQLReturnIdentity(string identityColumn, string insertSql,
            ArrayList insertParameters) {
            using (StartTimer("Query")) {
                return Wrapped.ExecuteSQLReturnIdentity(identityColumn, insertSql, insertParameters);
            }
        }

        public override DataHelp.DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters) {
            using (StartTimer("Query")) {
                return Wrapped.ExecuteSQLReturnDbRows(sql, parameters);
            }
        }

        public override DataHelp.DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters, int pageSize, int pageNum) {
            using (StartTimer("Query")) {
                return Wrapped.ExecuteSQLReturnDbRows(sql, parameters, pageSize, pageNum);
            }
        }

        /// <summary>
        /// New tags are built on each call. For a "Query" with label "main", the tags are
        /// method=Query and connection=main; with an empty label, only method is set.
        /// </summary>
        private Metrics.TimerContext StartTimer(string jobName) {
            IDictionary<string, string> tags = new Dictionary<string, string>();
            tags.Add("method", jobName);

            if (!string.IsNullOrEmpty(label)) {
                tags.Add("connection", label);
            }
            
            return MetricsHelper.StartTimer("database_data_helper_operations", tags);
        }
    }
}
