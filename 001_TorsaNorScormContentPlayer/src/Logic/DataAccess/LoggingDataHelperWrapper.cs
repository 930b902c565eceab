/*
 * Decorates an IDataHelper so that each SQL call is timed, optionally logged at debug level, and
 * summed per request. TryWrap returns a wrapper only when debug logging, DB totals or the totals
 * header is configured; otherwise the caller keeps the original helper. Each wrapped call records
 * a start time in epoch milliseconds, delegates, then passes through LogSqlQuery or LogSqlBatch.
 * These use CalculateAndCaptureTime to add the elapsed time to a per-SQL-text entry in a
 * dictionary kept in the request-scope items. GetQueryTimeTotalsForLogging and
 * GetQueryTimeTotalHeaders later read that dictionary to produce a log line or a response header.
 * The static settings are read once, in the static constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    public class LoggingDataHelperWrapper : IDataHelper
    {
        /// <summary>
        /// Key under which the per-request totals dictionary is stored in the request-scope items.
        /// </summary>
        private const string queryTotalsKey = @"LoggedQueryTotals";
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LoggingDataHelperWrapper));
        /// <summary>
        /// A query is debug-logged on its own only when it takes at least this many milliseconds.
        /// Elapsed times are clamped to zero or more, so a value of 0 logs every query.
        /// </summary>
        private static int sqlDebugLogMinimumExecutionMS;
        private static bool logDbTotals;
        private static bool dbTotalsHeader;

        /// <summary>
        /// Fetched at construction. It is null outside a request, and then no time is accumulated.
        /// Wrappers created in the same request share this one dictionary.
        /// </summary>
        private IDictionary<string, QueryTotalInfo> totals;
        readonly IDataHelper _wrapped;
        private readonly string _label;

        /// <summary>
        /// Any one of three conditions enables wrapping: the header setting alone, debug logging
        /// alone, or info logging together with DB totals.
        /// </summary>
        public static IDataHelper TryWrap(IDataHelper wrapped, string label)
        {
            bool enableLogging = dbTotalsHeader || Logger.IsDebugEnabled ||
                                 (Logger.IsInfoEnabled && logDbTotals);

            if (!enableLogging)
            {
                return wrapped;
            }

            return new LoggingDataHelperWrapper(wrapped, label);
        }

        /// <summary>
        /// Runs once per application domain, so later changes to these settings are not picked up.
        /// </summary>
        static LoggingDataHelperWrapper()
        {
            IBaseSettings settings = ConfigurationManager.GetBaseSettings();
            sqlDebugLogMinimumExecutionMS = settings.SQLDebugLogMinimumExecutionMS;
            logDbTotals = settings.SQLLogDBTotals;
            dbTotalsHeader = settings.SQLDBTotalsHeader;
        }

        /// <summary>
        /// Returns null when there is no request scope. On first use it creates an empty dictionary
        /// and stores it, so later calls in the same request get the same instance.
        /// </summary>
        private static IDictionary<string, QueryTotalInfo> getTotals()
        {
            IDictionary dict = HttpUtilities.GetRequestScopeItems();
            if (dict == null)
            {
                return null;
            }
            IDictionary<string, QueryTotalInfo> queryTotalInfo =
                (IDictionary<string, QueryTotalInfo>) dict[queryTotalsKey];
            if (queryTotalInfo == null)
            {
                queryTotalInfo = new Dictionary<string, QueryTotalInfo>();
                dict[queryTotalsKey] = queryTotalInfo;
            }
            return queryTotalInfo;
        }

        /// <summary>
        /// Returns null when DB totals are off or no request is active. Otherwise it yields, for
        /// example, "DB Time: 120 ms in 7 hits", after logging the slow queries.
        /// </summary>
        public static string GetQueryTimeTotalsForLogging()
        {
            if (!logDbTotals)
            {
                return null;
            }
            
            QueryTotalInfo totals = DoGetQueryTimeTotals(true);
            return totals == null ? null : string.Format("DB Time: {0} ms in {1} hits", totals.TotalTimeMS, totals.Count);
        }

        /// <summary>
        /// Returns an empty list when there are no totals. Otherwise it adds one header, for
        /// example "7 in 120 ms".
        /// </summary>
        public static IList<KeyValuePair<string, string>> GetQueryTimeTotalHeaders()
        {
            var result = new List<KeyValuePair<string, string>>();

            QueryTotalInfo totals = DoGetQueryTimeTotals(false);
            if (totals != null)
            {
                result.Add(new KeyValuePair<string, string>(
                    "X-Engine-DBCalls",
                    totals.Count + " in " + totals.TotalTimeMS + " ms"
                        ));
            }

            return result;
        }
        
        /// <summary>
        /// Sums time and count over all SQL texts. The sort key is the total time zero-padded to 12
        /// digits followed by the SQL, so 45 ms on "SELECT x" becomes "000000000045SELECT x".
        /// Entries therefore sort by ascending time, and keys stay unique because each SQL text
        /// appears once.
        /// </summary>
        private static QueryTotalInfo DoGetQueryTimeTotals(bool shouldLogLongQueries)
        {
            long totalTime = 0;
            int totalCount = 0;

            IDictionary<string, QueryTotalInfo> totals = getTotals();

            // Returns null when neither totals nor the header is enabled, or when there is no
            // request scope.
            if ((!logDbTotals && !dbTotalsHeader) || totals == null)
            {
                return null;
            }

            SortedDictionary<string, KeyValuePair<string, QueryTotalInfo>> rowPerQuery =
                new SortedDictionary<string, KeyValuePair<string, QueryTotalInfo>>();

            foreach (KeyValuePair<string, QueryTotalInfo> total in totals)
            {
                // Per-query rows are collected only when they could later be written at debug
                // level.
                if (logDbTotals && Logger.IsDebugEnabled)
                {
                    rowPerQuery.Add(total.Value.TotalTimeMS.ToString().PadLeft(12, '0') + total.Key, total);
                }

                totalTime = totalTime + total.Value.TotalTimeMS;
                totalCount = totalCount + total.Value.Count;
            }

            if (logDbTotals)
            {
                if (shouldLogLongQueries)
                {
                    foreach (KeyValuePair<string, QueryTotalInfo> total in rowPerQuery.Values)
                    {
                        // The threshold is compared with a query's summed time across all its
                        // executions, not with one run.
                        if (total.Value.TotalTimeMS >= sqlDebugLogMinimumExecutionMS)
                        {
                            Logger.DebugFormat("Single Query Time: {0}ms in {1} executions for: {2}",
                                               total.Value.TotalTimeMS,
                                               total.Value.Count,
                                               total.Key);
                        }
                    }
                }
            }

            return new QueryTotalInfo {TotalTimeMS = totalTime, Count = totalCount};
        }

        /// <summary>
        /// Only TryWrap creates instances.
        /// </summary>
        private LoggingDataHelperWrapper(IDataHelper wrapped, string label)
        {
            _label = label;
            _wrapped = wrapped;
            totals = getTotals();
        }

        /// <summary>
        /// A label such as "Tenant" turns the method name into "Tenant-ExecuteSQLReturnInt". Time
        /// is captured for every call, even when nothing is logged, so the totals count every call.
        /// </summary>
        private void LogSqlQuery(string methodName, string sql, ArrayList parameters, long started, Object result)
        {
            if (!string.IsNullOrEmpty(_label))
            {
                methodName = _label + "-" + methodName;
            }
            
            long executionTime = CalculateAndCaptureTime(sql, started);

            bool shouldLog = Logger.IsDebugEnabled && executionTime >= sqlDebugLogMinimumExecutionMS;

            if (shouldLog)
            {
                LogWithTimeAndResult(
                    string.Format("{1} Executed SQL: {0}{2}{0}With parameters: {3}", Environment.NewLine, methodName,
                                  sql, new ToStringWrapper(parameters)), executionTime, result);
            }
        }

        /// <summary>
        /// The whole batch counts as a single execution in the totals, and its parameters are not
        /// logged.
        /// </summary>
        private void LogSqlBatch(string methodName, string sql, IList<ArrayList> batchParams, long started)
        {
            if (!string.IsNullOrEmpty(_label))
            {
                methodName = _label + "-" + methodName;
            }
            
            long executionTime = CalculateAndCaptureTime(sql, started);
            
            bool shouldLog = Logger.IsDebugEnabled && executionTime >= sqlDebugLogMinimumExecutionMS;

            if (shouldLog)
            {
                LogWithTimeAndResult(
                    string.Format("{1} Executed {3} batches of SQL: {0}{2}", Environment.NewLine, methodName,
                                  sql,
                                  batchParams.Count), executionTime, null);
            }
        }

        private void LogWithTimeAndResult(string sqlLog, long executionTime, Object result)
        {
            Logger.DebugFormat("{0} in {1}ms, {2}", sqlLog, executionTime, GetResultLog(result));
        }

        /// <summary>
        /// Clamps a negative difference, from the clock stepping back, to zero. Entries are keyed
        /// by raw SQL text, so the same statement run with different parameters accumulates into
        /// one entry.
        /// </summary>
        private long CalculateAndCaptureTime(string rawSql, long started)
        {
            long ended = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            long executionTime = Math.Max(ended - started, 0);
            if (totals != null)
            {
                QueryTotalInfo info;
                if (totals.ContainsKey(rawSql))
                {
                    info = totals[rawSql];
                }
                else
                {
                    info = new QueryTotalInfo();
                    totals[rawSql] = info;
                }
                info.TotalTimeMS = info.TotalTimeMS + executionTime;
                info.Count = info.Count + 1;
            }
            return executionTime;
        }

        /// <summary>
        /// Row arrays are reported by count only. A null result gives an empty string.
        /// </summary>
        private static string GetResultLog(Object result)
        {
            if (result == null)
            {
                return "";
            }

            DbRow[] rows = result as DbRow[];
            if (rows != null)
            {
                return String.Format("returned {0} rows", rows.Length);
            }
            return String.Format("returned {0}", new ToStringWrapper(result));
        }

        #region IDataHelper member functions

        /// <summary>
        /// Logging and counting happen only after the wrapped call returns. If that call throws,
        /// nothing is recorded.
        /// </summary>
        public int ExecuteSQLNonQuery(String sql, ArrayList parameters)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            int rowsAffected = _wrapped.ExecuteSQLNonQuery(sql, parameters);
            LogSqlQuery("ExecuteSQLNonQuery (rows affected)", sql, parameters, started, rowsAffected);
            return rowsAffected;
        }

        public void ExecuteSQLNonQueryBatch(String sql, IList<ArrayList> parameterList)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            _wrapped.ExecuteSQLNonQueryBatch(sql, parameterList);
            LogSqlBatch("ExecuteSQLNonQueryBatch", sql, parameterList, started);
        }

        public int ExecuteSQLReturnInt(String sql, ArrayList parameters)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            int result = _wrapped.ExecuteSQLReturnInt(sql, parameters);
            LogSqlQuery("ExecuteSQLReturnInt", sql, parameters, started, result);
            return result;
        }

        public int ExecuteSQLReturnInt(String sql, ArrayList parameters, bool throwExceptionOnNull)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            int result = _wrapped.ExecuteSQLReturnInt(sql, parameters, throwExceptionOnNull);
            LogSqlQuery("ExecuteSQLReturnInt", sql, parameters, started, result);
            return result;
        }

        public string ExecuteSQLReturnString(String sql, ArrayList parameters)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            string result = _wrapped.ExecuteSQLReturnString(sql, parameters);
            LogSqlQuery("ExecuteSQLReturnString", sql, parameters, started, result);
            return result;
        }

        public object ExecuteSQLReturnIdentity(String identityColumn, String insertSql, ArrayList insertParameters)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            object result = _wrapped.ExecuteSQLReturnIdentity(identityColumn, insertSql, insertParameters);
            LogSqlQuery("ExecuteSQLReturnIdentity", insertSql, insertParameters, started, result);
            return result;
        }

        public DbRow[] ExecuteSQLReturnDbRows(String sql, ArrayList parameters)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            DbRow[] result = _wrapped.ExecuteSQLReturnDbRows(sql, parameters);
            LogSqlQuery("ExecuteSQLReturnDbRows", sql, parameters, started, result);
            return result;
        }

        public DbRow[] ExecuteSQLReturnDbRows(String sql, ArrayList parameters, int pageSize, int pageNum)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            DbRow[] result = _wrapped.ExecuteSQLReturnDbRows(sql, parameters, pageSize, pageNum);
            LogSqlQuery("ExecuteSQLReturnDbRows", sql, parameters, started, result);
            return result;
        }

        /**
	     * Transaction handling
	     */
        public void BeginTransaction()
        {
            // This overload only writes a debug message; unlike the other overload, it is not
            // timed or counted in the totals.
            Logger.Debug("Beginning transaction.");
            _wrapped.BeginTransaction();
        }

        public void BeginTransaction(TransactionType transactionType)
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            _wrapped.BeginTransaction(transactionType);
            // Transaction steps are counted in the totals under their own name, as if it were SQL
            // text.
            LogSqlQuery("Begin Transaction", "Begin Transaction", null, started, null);
        }

        public void Rollback()
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            _wrapped.Rollback();
            LogSqlQuery("Rollback", "Rollback", null, started, null);
        }

        public void Commit()
        {
            long started = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            _wrapped.Commit();
            LogSqlQuery("Commit", "Commit", null, started, null);
        }

        /// <summary>
        /// The members from here on pass straight through to the wrapped helper, without timing.
        /// </summary>
        public bool InsideTransaction
        {
            get { return _wrapped.InsideTransaction; }
        }

        public TransactionType TransactionType
        {
            get { return _wrapped.TransactionType; }
        }

        public bool IsolationLevelMeetsOrExceeds(TransactionType isolationLevel)
        {
            return _wrapped.IsolationLevelMeetsOrExceeds(isolationLevel);
        }

        public int CommandTimeoutSeconds
        {
            get { return _wrapped.CommandTimeoutSeconds; }
            set { _wrapped.CommandTimeoutSeconds = value; }
        }

        public void SetConnectionString(String s)
        {
            _wrapped.SetConnectionString(s);
        }
        
        public bool EncodeInLatinCharSet
        {
            get { return _wrapped.EncodeInLatinCharSet; }
            set { _wrapped.EncodeInLatinCharSet = value; }
        }

        /// <summary>
        /// Mutable accumulator updated in place by CalculateAndCaptureTime.
        /// </summary>
        private class QueryTotalInfo
        {
            public long TotalTimeMS { get; set; }
            public int Count { get; set; }
        }

        public string QuoteColumn(string columnName)
        {
            return _wrapped.QuoteColumn(columnName);
        }

        public string GetSubqueryAs()
        {
            return _wrapped.GetSubqueryAs();
        }

        public string GetFromDualText()
        {
            return _wrapped.GetFromDualText();
        }

        public Dbms UnderlyingDbms { get { return _wrapped.UnderlyingDbms; } }
        #endregion
    }
}
