/*
 * Turns generic table operations, given as lists of SPParam objects, into parameterised SQL scoped
 * to one tenant, and runs them through data helpers from a DataHelperFactory. Writes go through
 * PutTable, which does an upsert, a plain insert for CentralLock, or a split across related tables
 * through RelationInfo. UpdateTable and DeleteTable handle changes and removals. Reads go from the
 * QueryTable overloads to DoQueryTableReturnPage, and statement queries take a separate path that
 * merges statements with the statements that target them. WHERE text comes from GetWhereClause and
 * BuildWhereClause, while GetFilteredWhereParams walks the same params to build the matching
 * parameter list. A nested batcher collects work and commits it in one transaction, with retries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
    /// <summary>
    /// Every public read, update and delete adds an engine_tenant_id filter for the tenant fixed at
    /// construction. The instance fields RelationInfo and relatedAgentInstanceNumber are shared by
    /// all the SQL-building methods.
    /// </summary>
    public class SqlSimpleDataHelper : ISimpleDataHelper
    {
        /// <summary>
        /// One logger is shared by all instances, including the nested batcher, which logs retry
        /// warnings through it.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SqlSimpleDataHelper));

        /// <summary>
        /// Value written to update_by when a PutTable caller does not supply one; see
        /// AppendUpdateMetadataParameters.
        /// </summary>
        private const string UpdateBy = "SqlSimpleDataHelper";

        /// <summary>
        /// This tenant is added as engine_tenant_id to the search or attribute parameters of every
        /// operation. A caller-supplied engine_tenant_id with a different value is rejected.
        /// </summary>
        private readonly int _tenantId;
        /// <summary>
        /// Null when the instance is built from a bare tenant id. In that case
        /// CreateDataHelper(true) falls back to the primary helper.
        /// </summary>
        private readonly ExternalConfiguration _config;
        /// <summary>
        /// Helper created once at construction. DoInsert uses it only to quote column names.
        /// </summary>
        private readonly IDataHelper _columnQuoter;
        private readonly DataHelperFactory _dataHelperFactory;

        /// <summary>
        /// Shorthand for a primary, non-replica helper. Each call asks the factory for a new
        /// helper.
        /// </summary>
        private IDataHelper CreateDataHelper()
        {
            return CreateDataHelper(false);
        }

        /// <summary>
        /// Gives a read-replica helper only when one is requested and configuration is present. If
        /// the factory returns null for the replica, the primary helper is used.
        /// </summary>
        private IDataHelper CreateDataHelper(bool useReadReplica)
        {
            if (!useReadReplica || _config == null) {
                return _dataHelperFactory.CreateDataHelper();
            }

            return _dataHelperFactory.CreateReadReplicaDataHelper(_config) ??
                   _dataHelperFactory.CreateDataHelper();
        }

        /// <summary>
        /// Prepended to every table name in the generated SQL, including tables inside subqueries
        /// and EXISTS clauses, so all statements target the same schema.
        /// </summary>
        private string SchemaPrefix => _dataHelperFactory.SchemaPrefix;

        /// <summary>
        /// Takes the tenant id from config.EngineTenant.Id and keeps the configuration, so
        /// read-replica queries become possible.
        /// </summary>
        public SqlSimpleDataHelper(DataHelperFactory dataHelperFactory, ExternalConfiguration config) : this(
            dataHelperFactory, config.EngineTenant.Id, config)
        {
        }

        /// <summary>
        /// Without configuration, every helper this instance creates is a primary helper.
        /// </summary>
        public SqlSimpleDataHelper(DataHelperFactory dataHelperFactory, int tenantId) : this(
            dataHelperFactory, tenantId, null)
        {
        }

        /// <summary>
        /// RelationInfo starts empty, so until a caller fills it every column maps to the base
        /// table and PutTable never takes the relational path.
        /// </summary>
        private SqlSimpleDataHelper(DataHelperFactory dataHelperFactory, int tenantId, ExternalConfiguration config)
        {
            RelationInfo = new Dictionary<string, RelationalInfo>();
            _dataHelperFactory = dataHelperFactory;
            // Runs before _config is assigned. This is harmless because CreateDataHelper() passes
            // false, and that short-circuits before _config is read.
            _columnQuoter = CreateDataHelper();
            _tenantId = tenantId;
            _config = config;
        }

        /// <summary>
        /// Compares exact runtime types. A subclass of one of these parameter classes that is not
        /// listed itself returns false.
        /// </summary>
        public bool SupportsParamType(Type paramType)
        {
            return paramType == typeof(SPParam)
                   || paramType == typeof(EngineSPParam)
                   || paramType == typeof(OperatingSPParam)
                   || paramType == typeof(MultiNameOperatingSPParam)
                   || paramType == typeof(OrOperatingSPParam);
        }

        /// <summary>
        /// Each call returns a new, empty batcher. Pass it to PutTable or UpdateTable and then to
        /// CompleteBatchTransactions, because those methods cast it back to the private batcher
        /// type.
        /// </summary>
        public ISimpleDataBatcher GetDataBatcher()
        {
            return new SqlSimpleDataHelperBatcher();
        }

        /// <summary>
        /// Asks the database for the current UTC time, choosing the SQL dialect from
        /// UnderlyingDbms. Any DBMS other than MySQL, Oracle and SQL Server gets the "now() at time
        /// zone 'UTC'" form. Column 0 of the first row is read as a DateTime.
        /// </summary>
        public static DateTime GetDbTime(DataHelperFactory dhf)
        {
            var dataHelper = dhf.CreateDataHelper();
            var dbms = dhf.UnderlyingDbms;
            string query;
            if (dbms == Dbms.MySql) {
                // The MySQL form builds a timestamp string with a fractional-seconds part and
                // parses it back with STR_TO_DATE, because the plain UTC_TIMESTAMP() call is used
                // here only for whole seconds.
                query = @"SELECT STR_TO_DATE(CONCAT(
    UTC_TIMESTAMP(),
    '.',
    (CONV(CONCAT(SUBSTRING(UID, 16, 3), SUBSTRING(UID, 10, 4), SUBSTRING(UID, 1, 8)), 16, 10) DIV 10000 - (141427 * 24 * 60 * 60 * 1000)) - UNIX_TIMESTAMP(NOW()) * 1000),'%Y-%m-%d %H:%i:%S.%f')
FROM(SELECT UUID() UID) AS ALIAS";
            } else if (dbms == Dbms.Oracle) {
                // Oracle returns the value as text with four fractional digits, not as a timestamp
                // column.
                query = "SELECT TO_CHAR(SYS_EXTRACT_UTC(CURRENT_TIMESTAMP), 'yyyy-mm-dd hh24:mi:ss.ff4') FROM dual";
            } else if (dbms == Dbms.SqlServer) {
                query = "SELECT GETUTCDATE() AS UTCTIMESTAMP";
            } else {
                query = "SELECT now() at time zone 'UTC' as UTCTIMESTAMP";
            }

            // None of the queries take parameters, so an empty list is passed.
            var dr = dataHelper.ExecuteSQLReturnDbRows(query, new ArrayList());

            // A query that returns no rows is reported as a DataHelpException, not as a default
            // DateTime.
            if (dr.Length == 0) {
                throw new DataHelpException("Error occured when retrieving DateTime from DB.");
            }

            return dr[0].GetDateTime(0);
        }

        /// <summary>
        /// Returns a copy of the list, so the caller's list is left unchanged. It scans for the
        /// first engine_tenant_id: a matching value returns the copy as it is, a different value
        /// throws, and if none is found the tenant parameter is appended at the end. The comparison
        /// calls Equals on the boxed value, so a tenant id boxed as another numeric type, such as a
        /// long 5, does not equal the int 5.
        /// </summary>
        private IList<SPParam> AppendTenantIdSPParam(IList<SPParam> existingParams)
        {
            var list = new List<SPParam>(existingParams);
            foreach (var param in list) {
                if (param.ParamBaseName == "engine_tenant_id")
                {
                    if (!param.ParamValue.Equals(_tenantId))
                    {
                        throw new InvalidArgumentException(
                            "Received tenant ID parameter that does not match SqlSimpleDataHelper's tenant ID");
                    }
                    // Returns early so the existing tenant parameter is not duplicated. Nested
                    // calls, such as UpdateTableOnCondition reaching UpdateTable, rely on this.
                    return list;
                }
            }
            // The tenant parameter goes last. In the WHERE clause it therefore becomes the last
            // AND condition.
            list.Add(new EngineSPParam("engine_tenant_id", _tenantId));
            return list;
        }

        public void PutTable(string subDomain, string tableName, IList<SPParam> spParamAttributes)
        {
            PutTable(subDomain, tableName, spParamAttributes, null);
        }

        /// <summary>
        /// Rejects an empty attribute list, then adds the tenant and update metadata. If
        /// RelationInfo sends some attributes to join tables, the work goes to RelationalPutTable.
        /// CentralLock gets a plain INSERT. Every other table gets an upsert, which runs at once
        /// when there is no batcher and is queued when there is one.
        /// </summary>
        public void PutTable(string subDomain, string tableName, IList<SPParam> spParamAttributes,
            ISimpleDataBatcher batcher)
        {
            // The check runs before the tenant and metadata parameters are added. Otherwise those
            // automatic parameters would make every list non-empty.
            if (spParamAttributes.Count == 0)
            {
                throw new ArgumentException("PutTable called with no DB parameters for table: " + tableName);
            }

            spParamAttributes = AppendTenantIdSPParam(spParamAttributes);
            // Adds update_dt and update_by only when missing, so a value supplied by the caller
            // wins.
            spParamAttributes = AppendUpdateMetadataParameters(spParamAttributes);

            // A single group means every attribute belongs to tableName. Two or more groups mean
            // some attributes map to join tables.
            var attrsByTable = GetAttributesByTable(tableName, spParamAttributes);

            if (attrsByTable.Count > 1)
            {
                // RelationalPutTable calls PutTable again with one table's parameters at a time.
                // Those nested calls produce a single group, so they take the single-table path
                // below.
                RelationalPutTable(subDomain, tableName, batcher, attrsByTable);
                return;
            }

            // The name must match exactly, including case. CentralLock rows are always inserted,
            // never upserted, so a second write with the same key reaches the database as a plain
            // INSERT.
            if (tableName.Equals("CentralLock")) {
                DoInsert(tableName, spParamAttributes, batcher);
                return;
            }

            // Without a batcher, a new UpsertExecutor runs the operation straight away on its own
            // connection. With a batcher, the operation waits until CompleteBatchTransactions.
            var op = new UpsertOperation(tableName, spParamAttributes);
            if (batcher == null) {
                var executor = new UpsertExecutor(_dataHelperFactory);
                executor.Execute(op);
            } else {
                ((SqlSimpleDataHelperBatcher) batcher).AddToBatch(op);
            }
        }

        private void DoInsert(string tableName, IList<SPParam> spParamAttributes, ISimpleDataBatcher batcher) {
            var paramNames = GetColumnNames(spParamAttributes);

            var columnList = new List<string>(paramNames.Count);

            foreach (var paramName in paramNames) {
                columnList.Add(_columnQuoter.QuoteColumn(paramName));
            }

            var columnNames = CollectionUtils.ToArray<string>(columnList, typeof(string));

            var paramNamesAry = CollectionUtils.ToArray<string>(paramNames, typeof(string));

            // Column names are quoted by _columnQuoter, while placeholders use the raw base names.
            // Base names must therefore be usable as parameter names as they stand.
            var insertQuery = "INSERT INTO " + SchemaPrefix + tableName + "(" + string.Join(",", columnNames) +
                              ") VALUES (@" + string.Join(",@", paramNamesAry) + ")";

            var paramValues = GetSPParamValues(spParamAttributes);

            var types = GetSPParamTypes(spParamAttributes);

            var parametersList = GetFormattedSPParams(paramNames, paramValues, types);

            // In batch mode, the SQL text is the batch key. Inserts into the same table with the
            // same columns share one statement, with one parameter set per row.
            if (batcher == null) {
                CreateDataHelper().ExecuteSQLNonQuery(insertQuery, parametersList);
            }
            else {
                ((SqlSimpleDataHelperBatcher) batcher).AddToBatch(tableName, insertQuery, parametersList);
            }
        }

        public void UpdateTable(string subDomain, string tableName, IList<SPParam> updateParams,
            IList<SPParam> searchParams)
        {
            UpdateTable(subDomain, tableName, updateParams, searchParams, null);
        }

        public void UpdateTable(string subDomain, string tableName, IList<SPParam> updateParams,
            IList<SPParam> searchParams, ISimpleDataBatcher batcher)
        {
            // This helper is used only for quoting and clause building. The statement itself runs
            // on a helper created separately below, or later through the batcher.
            var currentDataHelper = CreateDataHelper();
            searchParams = AppendTenantIdSPParam(searchParams);
            // The result is "UPDATE prefix+table SET ... WHERE ...". An empty search list still
            // gets the tenant condition, because the tenant was appended first.
            var updateQuery = "UPDATE " + SchemaPrefix + tableName +
                              GetSetClause(currentDataHelper, updateParams) +
                              GetWhereClause(currentDataHelper, tableName, searchParams);

            var parametersList = new ArrayList();

            // Add params from set clause with special prefix before adding
            // params from where clause - prevents collision on ambiguous column names
            // between table being updated and related tables.
            foreach (var param in updateParams)
            {
                // The "@set_" prefix must match the "@set_" placeholders that GetSetClause writes
                // for the same parameters.
                var paramName = "@set_" + param.ParamBaseName;
                parametersList.Add(new SPParam(paramName, param.ParamValue, param.ParamType));
            }

            // These are the WHERE parameters, with names made distinct in the same order that
            // GetWhereClause used for its placeholders.
            parametersList.AddRange(GetFilteredWhereParams(searchParams));

            if (batcher == null)
            {
                CreateDataHelper().ExecuteSQLNonQuery(updateQuery, parametersList);
            }
            else
            {
                ((SqlSimpleDataHelperBatcher) batcher).AddToBatch(tableName, updateQuery, parametersList);
            }
        }

        private ArrayList GetFilteredWhereParams(IList<SPParam> searchParams)
        {
            return GetFilteredWhereParams(searchParams, new Dictionary<string, int>());
        }

        // This explicitly excludes the params that are misappropriated as SPParams
        private ArrayList GetFilteredWhereParams(IList<SPParam> searchParams,
                                                 IDictionary<string, int> paramCountByName)
        {
            // A null or empty list yields an empty parameter list, not null.
            if (searchParams == null || searchParams.Count == 0)
            {
                return new ArrayList();
            }

            var parameterList = new ArrayList();

            foreach (var param in searchParams)
            {
                // Ordinary parameters are expanded and renamed. Multi-name and OR parameters are
                // walked recursively with the same counter, so nested names keep counting. Every
                // other parameter becomes one renamed copy.
                if (!SpecialWhereParamType(param))
                {
                    if (param is MultiNameOperatingSPParam)
                    {
                        var paramList = ((MultiNameOperatingSPParam)param).GetAsParamList();
                        parameterList.AddRange(GetFilteredWhereParams(paramList, paramCountByName));
                    }
                    else if (param is OrOperatingSPParam)
                    {
                        // The OR parameter's operands are copied into a List<SPParam> so they can
                        // be passed to the recursive call, which takes an IList<SPParam>.
                        var operatingParams = ((OrOperatingSPParam) param).GetOperatingParams();
                        var paramList = new List<SPParam>();
                        foreach (var operatingParam in operatingParams)
                        {
                            paramList.Add(operatingParam);
                        }
                        parameterList.AddRange(GetFilteredWhereParams(paramList, paramCountByName));
                    }
                    else
                    {
                        // The first "status" becomes "@status", and a second "status" in the same
                        // list becomes "@status_1".
                        var paramName = getDistinctParamName(param.ParamBaseName, paramCountByName);
                        parameterList.Add(param.GetRenamedCopy(paramName));
                    }
                }
                else if (param is OperatingSPParam)
                {
                    // IN parameters become one scalar parameter per array element. IS_NULL
                    // parameters add nothing, because their SQL has no placeholder.
                    var operatingParam = (OperatingSPParam) param;
                    var paramOperator = operatingParam.ParamOperator;
                    if (paramOperator == OperatingParamType.IN)
                    {
                        // The type comes from the schema for this column, because the parameter's
                        // own value is the whole array.
                        var type = SchemaInfo.Current.GetParamType(param.ParamBaseName);
                        // ParamValue must be an object[] for IN; any other value makes this cast
                        // throw. Three values for "id" give "@id", "@id_1" and "@id_2", matching
                        // the list written by GetWhereClauseValue.
                        var values = (object[]) param.ParamValue;
                        foreach (var value in values)
                        {
                            var paramName = getDistinctParamName(param.ParamBaseName, paramCountByName);
                            parameterList.Add(new SPParam(paramName, value, type));
                        }
                    }
                }
            }

            return parameterList;
        }

        private string GetSetClause(IDataHelper dataHelper, IList<SPParam> updateParams)
        {
            var paramNames = GetColumnNames(updateParams);

            var setClause = new StringBuilder(" SET ");
            var isFirstParam = true;
            foreach (var paramName in paramNames)
            {
                setClause.Append(isFirstParam ? "" : ", ");
                setClause.Append(dataHelper.QuoteColumn(paramName) + " = @set_" + paramName);
                isFirstParam = false;
            }
            return setClause.ToString();
        }

        /// <summary>
        /// For an ordinary table, an empty or null parameter list gives "". Otherwise the result is
        /// " WHERE c1 AND c2 ...". The target-statements virtual table is rewritten to the
        /// statements table, and its filters are split between an IN subquery and outer conditions.
        /// </summary>
        private string GetWhereClause(IDataHelper dataHelper, string tablename, IList<SPParam> whereParams)
        {
            var targetStatementJoin = tablename == TinCanConstants.TARGET_STATEMENTS_VIRT_TABLE;

            // From here on, tablename is the real statements table. Column and table qualifiers in
            // the conditions refer to that table.
            tablename = targetStatementJoin ? TinCanConstants.STATEMENTS_TABLE : tablename;
            if (!targetStatementJoin)
            {
                // Only the virtual table continues when there are no parameters, because it always
                // needs the IN subquery.
                if (whereParams == null || whereParams.Count == 0)
                {
                    return "";
                }
            }

            var whereClause = new StringBuilder();

            if (targetStatementJoin)
            {
                //
                // Pre-optimization, we used to build up one
                // query that used a GROUP BY HAVING clause
                // to make sure we matched on *all*
                // the target statement filter
                // params. However, that clause passed all the predicate
                // to a subquery, and then aggregated. It turned out
                // to be expensive to do that - by breaking up
                // the query into separate queries, one on TinCanTargetStatement
                // to get statement IDs and a single-valued
                // predicate on TinCanTargetStatement (e.g. 
                // WHERE ((TinCanTargetStatement.target_id = '94da53e4-7dd4-4c92-8704-9b7df236dc91')))
                // then a join back to the other half of the predicate
                // (e.g. WHERE ((TinCanStatementIndex.actor LIKE '%https://example.com/target%')))
                //
                // 
                // Even with this optimization,
                // using LIKE on a string field to search
                // for an ID still requires a table scan of the TinCanStatementIndex,
                // and on large data sets query performance degrades fast - with
                // 500k statements in the db, this specific sort of query took 30 seconds
                // on SQL Server.
                //
                // Everything's built dynamically here - we could probably hand-craft a better
                // SQL statement.
                //

                // Grab the the params that are targeting into a separate collection
                IList<SPParam> outerWhereParams = new List<SPParam>();
                IList<SPParam> whereParamsNotOnTargeting = new List<SPParam>();
                // The tenant filter goes into both halves, since both the subquery and the outer
                // query must be tenant-scoped. stored and voided go only to the outer query. All
                // other filters go into the subquery.
                foreach (var param in whereParams) {
                    if (param.ParamBaseName == "engine_tenant_id") {
                        outerWhereParams.Add(param);
                        whereParamsNotOnTargeting.Add(param);
                    }
                    else if (IsOuterTargetingStatementParameter(param)) {
                        outerWhereParams.Add(param);
                    }
                    else {
                        whereParamsNotOnTargeting.Add(param);
                    }
                }

                // The subquery begins with INNER JOINs for any related-activity or related-agent
                // filters, followed by its own WHERE, so alias conditions have matching joins.
                var subQueryWhere = new StringBuilder();
                subQueryWhere.Append(BuildJoinClause(dataHelper, whereParamsNotOnTargeting));
                // Passing true makes the subquery's first condition begin with " WHERE ".
                BuildWhereClause(true, subQueryWhere, dataHelper, tablename, whereParamsNotOnTargeting);

                // The subquery finds statements matching the filters, joins them to
                // TinCanTargetStatement as targets, and returns the ids of the statements that
                // target them. The outer query keeps only statement_id values in that set. {0} is
                // the schema prefix and {1} is the subquery's join and WHERE text.
                var subQuery = string.Format(@"
                    WHERE
                        {0}TinCanStatementIndex.statement_id IN (
                            SELECT
                                targeting_id
                            FROM
                                {0}TinCanStatementIndex
                            INNER JOIN {0}TinCanTargetStatement ON
                                TinCanTargetStatement.engine_tenant_id = TinCanStatementIndex.engine_tenant_id AND
                                TinCanTargetStatement.target_id = TinCanStatementIndex.statement_id
                            {1}
                        )
                ", SchemaPrefix, subQueryWhere);
                whereClause.Append(subQuery);


                // Now we tack on the other params that aren't on stuff that's being targeted
                BuildWhereClause(false, whereClause, dataHelper, tablename, outerWhereParams);
            }
            else
            {
                // Ordinary tables get a plain chain of conditions. Related-table joins for them
                // are added by DoQueryTableReturnPage, not here.
                BuildWhereClause(true, whereClause, dataHelper, tablename, whereParams);
            }
            return whereClause.ToString();
        }

        /// <summary>
        /// Parameters named stored or voided, in any letter case, go to the outer query. A
        /// multi-parameter counts if any of its sub-parameters does, checked recursively.
        /// </summary>
        private bool IsOuterTargetingStatementParameter(SPParam p)
        {
            if ((p.ParamBaseName.ToLowerInvariant() == "stored") || (p.ParamBaseName.ToLowerInvariant() == "voided"))
                return true;

            if (p is IMultiParameter) {
                foreach(var subParam in ((IMultiParameter)p).GetAsParamList()) {
                    if (IsOuterTargetingStatementParameter(subParam))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one INNER JOIN per related filter, matched on statement_id and engine_tenant_id.
        /// Activity joins always use the alias TCRelAct. Agent joins are numbered in order, so two
        /// related_agent_id filters join TCRelAgent1 and TCRelAgent2. AddWhereClauseForJoin must
        /// number its conditions in the same order.
        /// </summary>
        private string BuildJoinClause(IDataHelper dh, IList<SPParam> joinParams)
        {
            var joinClause = "";
            // Starts at 1 to match relatedAgentInstanceNumber, which BuildWhereClause resets to 1.
            var agentJoinCount = 1;
            for (var i = 0; i < joinParams.Count; i++)
            {
                if (joinParams[i].ParamBaseName.ToLowerInvariant() == relatedActivityColumn)
                {
                    const string relatedActivityJoin = " INNER JOIN {0}TinCanRelatedActivity {1} ON {1}.statement_id = TinCanStatementIndex.statement_id AND {1}.engine_tenant_id = TinCanStatementIndex.engine_tenant_id";
                    joinClause += string.Format(relatedActivityJoin, SchemaPrefix, relatedActivityTableAlias);
                }
                else if (joinParams[i].ParamBaseName.ToLowerInvariant() == relatedAgentColumn)
                {
                    const string relatedAgentJoin = " INNER JOIN {0}TinCanRelatedAgent {1} ON {1}.statement_id = TinCanStatementIndex.statement_id AND {1}.engine_tenant_id = TinCanStatementIndex.engine_tenant_id";
                    joinClause += string.Format(relatedAgentJoin, SchemaPrefix, relatedAgentTableAlias + agentJoinCount);
                    agentJoinCount++;
                }
            }
            return joinClause;
        }

        /// <summary>
        /// Appends conditions to whereList. The first begins with " WHERE " when first is true, and
        /// every later one with " AND ". Each condition is chosen by parameter kind and by whether
        /// RelationInfo maps its column to another table. paramNames is parallel to whereParams, so
        /// index i refers to the same parameter in both.
        /// </summary>
        private void BuildWhereClause(bool first,
                                      StringBuilder whereList,
                                      IDataHelper dataHelper,
                                      string tablename,
                                      IList<SPParam> whereParams)
        {
            // The counter is local to this call, so placeholder suffixes restart for each clause
            // built.
            IDictionary<string, int> paramCountByName = new Dictionary<string, int>();

            var paramNames = GetColumnNames(whereParams);

            // Resetting here makes the agent aliases in this clause start at TCRelAgent1, matching
            // the joins built by BuildJoinClause for the same list.
            relatedAgentInstanceNumber = 1;

            for (var i = 0; i < whereParams.Count; i++)
            {
                var parameter = whereParams[i];

                // If we're doing a scorm_registration_id parameter lookup,
                // we also do a search on the ctx_registration param.
                if (parameter.ParamBaseName.Equals("ctx_registration") && paramNames.Contains("scorm_registration_id"))
                {
                    // Skipping does not change first, so the next condition still gets the correct
                    // keyword.
                    continue;
                }

                whereList.Append(first ? " WHERE " : " AND ");

                // The column maps to the join table only if RelationInfo lists it with this base
                // table as the primary table. Otherwise it stays on the base table.
                var columnTableName = GetColumnTableName(paramNames[i], tablename);

                // Multi-column and OR parameters can only target base-table columns.
                if (parameter is IMultiParameter && columnTableName != tablename)
                {
                    throw new InvalidOperationException(
                        "IMultiParameter is not supported for parameters on tables other than the base table" +
                        new ToStringWrapper(parameter));
                }

                if (parameter is MultiNameOperatingSPParam)
                {
                    whereList.Append(GetMultiColumnWhereExpression(dataHelper, tablename,
                                                                   (MultiNameOperatingSPParam) parameter,
                                                                   paramCountByName));
                }
                else if (parameter is OrOperatingSPParam)
                {
                    whereList.Append(GetOrWhereExpression(dataHelper, tablename,
                                                          (OrOperatingSPParam)parameter,
                                                          paramCountByName));
                }
                // The @ctx_registration search parameter types need to be translated
                // into statement searches, with the scorm_registration_id
                // parameter used to do the search
                else if (parameter.ParamBaseName.Equals("scorm_registration_id"))
                {
                    // Matches statements whose ctx_registration equals @ctx_registration, or whose
                    // ids are mapped to the registration in ScormRegistrationStatementMap. The
                    // placeholder names are fixed, without counter suffixes, so the parameter list
                    // must contain @ctx_registration, @engine_tenant_id and @scorm_registration_id
                    // under exactly those names.
                    whereList.Append("(ctx_registration = @ctx_registration" +
                                     " OR statement_id IN " +
                                     "(SELECT statement_id " +
                                     "FROM " + SchemaPrefix + "ScormRegistrationStatementMap " +
                                     "WHERE engine_tenant_id = @engine_tenant_id " +
                                     "AND scorm_registration_id = @scorm_registration_id))");
                }
                else if (columnTableName != tablename)
                {
                    // When the table name differs from the base table name, the query
                    // needs to join on the named table. Attempt to do this through INNER
                    // joins, but if the name being filtered on isn't actually a primary
                    // key column aren't an inner join, we need to switch to a subquery.
                    if (IsJoinColumnName(paramNames[i]))
                    {
                        // Expand the restriction column on relations to the related tables (i.e. Activity or Agent
                        AddWhereClauseForJoin(whereList, paramNames[i], dataHelper, parameter, paramCountByName);
                    }
                    else
                    {
                        // The condition is qualified with the prefixed join table. AddExistsClause
                        // then wraps it in an EXISTS subquery that links the join table to the
                        // base row.
                        var whereClause = BuildWhereClauseParameterString(SchemaPrefix + columnTableName,
                                                                          dataHelper,
                                                                          paramNames[i],
                                                                          parameter,
                                                                          paramCountByName);

                        AddExistsClause(whereList, dataHelper, tablename, parameter, whereClause);
                    }
                }
                else
                {
                    // A base-table column gives "prefix+table.qcol op value".
                    var whereClause = BuildWhereClauseParameterString(SchemaPrefix + columnTableName,
                                                                      dataHelper,
                                                                      paramNames[i],
                                                                      parameter,
                                                                      paramCountByName);

                    whereList.Append(whereClause);
                }
                // Set only after a condition has been appended, so skipped parameters never
                // consume the " WHERE " keyword.
                first = false;
            }
        }

        /// <summary>
        /// The comparison ignores case, unlike the ToLowerInvariant comparisons in BuildJoinClause,
        /// which lower only the parameter name.
        /// </summary>
        private bool IsJoinColumnName(string column)
        {
            return column.Equals(relatedActivityColumn, StringComparison.OrdinalIgnoreCase) ||
                   column.Equals(relatedAgentColumn, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Qualifies the condition with the join alias instead of a table name. Activity filters
        /// use TCRelAct. Each agent filter takes the next TCRelAgentN and advances the counter, so
        /// the second agent filter in a clause refers to TCRelAgent2.
        /// </summary>
        private void AddWhereClauseForJoin(StringBuilder sb, string column, IDataHelper dataHelper, SPParam param, IDictionary<string, int> paramCountByName)
        {
            // Grab the correct table alias and append a number for the agent table to avoid ambigouos table names.
            var relatedActivityAgentTableAlias = "";
            if (string.Equals(column, relatedActivityColumn, StringComparison.OrdinalIgnoreCase))
            {
                relatedActivityAgentTableAlias = relatedActivityTableAlias;
            }
            else
            {
                relatedActivityAgentTableAlias = relatedAgentTableAlias + relatedAgentInstanceNumber;
                relatedAgentInstanceNumber++;
            }

            var whereClause = BuildWhereClauseParameterString(relatedActivityAgentTableAlias, dataHelper,
                                                              column, param, paramCountByName);
            sb.Append(whereClause);
        }

        private string BuildWhereClauseParameterString(string table, IDataHelper dh, string column, SPParam param, IDictionary<string, int> paramCountByName)
        {
            return string.Format("{0}.{1} {2} {3}", table, dh.QuoteColumn(column),
                                 GetWhereClauseOperator(param),
                                 GetWhereClauseValue(param, paramCountByName));
        }

        /// <summary>
        /// Returns " ( c1 OR c2 ... ) ", with one condition per operand. Each operand is qualified
        /// by its own mapped table and named through the shared counter. A null or empty OR
        /// parameter gives "".
        /// </summary>
        private string GetOrWhereExpression(IDataHelper dataHelper, string tablename,
                                            OrOperatingSPParam orParam,
                                            IDictionary<string, int> paramCountByName)
        {
            var expr = new StringBuilder();
            if (orParam != null && orParam.GetOperatingParams().Count > 0)
            {
                expr.Append(" ( ");
                var appendString = "";
                foreach (var operatingParam in orParam.GetOperatingParams())
                {
                    SPParam param = operatingParam;
                    expr.Append(appendString);
                    expr.Append(SchemaPrefix + GetColumnTableName(param.ParamBaseName, tablename) + "." +
                                dataHelper.QuoteColumn(param.ParamBaseName));
                    expr.Append(" " + GetWhereClauseOperator(param) + " ");
                    expr.Append(GetWhereClauseValue(param, paramCountByName));
                    appendString = " OR ";
                }
                expr.Append(" ) ");
            }
            return expr.ToString();
        }

        private string GetMultiColumnWhereExpression(IDataHelper dataHelper, string tablename,
                                                     MultiNameOperatingSPParam multiNameParam,
                                                     IDictionary<string, int> paramCountByName)
        {
            var expr = new StringBuilder();
            // The emptiness check reads ParamNameList, while the loop walks GetAsParamList().
            if (multiNameParam != null && multiNameParam.ParamNameList.Count > 0)
            {
                expr.Append(" ( ");
                var firstTime = true;
                foreach (var param in multiNameParam.GetAsParamList())
                {
                    expr.Append(firstTime ? "" : " OR ");
                    expr.Append(SchemaPrefix + GetColumnTableName(param.ParamBaseName, tablename) + "." +
                                dataHelper.QuoteColumn(param.ParamBaseName));
                    expr.Append(" " + GetWhereClauseOperator(param) + " ");
                    expr.Append(GetWhereClauseValue(param, paramCountByName));
                    firstTime = false;
                }
                expr.Append(" ) ");
            }
            return expr.ToString();
        }

        // The default operator is "=" unless it is a IS_NULL operatingParam.
        // For IS_NULL the operator is left blank as the value will be "IS NULL"
        private string GetWhereClauseOperator(SPParam param)
        {
            // Operating parameters supply their own operator string. A plain SPParam always
            // compares with "=".
            if (param is OperatingSPParam) {
                var operatingParam = (OperatingSPParam) param;
                if (operatingParam.ParamOperator.Equals(OperatingParamType.IS_NULL)) {
                    return "";
                }

                return ((OperatingSPParam) param).ParamOperatorString;
            }

            return "=";
        }

        private string GetWhereClauseValue(SPParam param, IDictionary<string, int> paramCountByName)
        {
            if (SpecialWhereParamType(param)) {
                var operatingParam = (OperatingSPParam) param;
                var paramOperator = operatingParam.ParamOperator;

                if (OperatingParamType.IN.Equals(paramOperator)) {
                    var builder = new StringBuilder();
                    builder.Append(" (");

                    var prefix = " ";
                    var values = (object[]) param.ParamValue;
                    for (var i = 0; i < values.Length; i++) {
                        builder
                            .Append(prefix)
                            .Append(getDistinctParamName(param.ParamBaseName, paramCountByName));
                        prefix = " , ";
                    }

                    builder.Append(" )");
                    return builder.ToString();
                }

                if (OperatingParamType.IS_NULL.Equals(paramOperator)) {
                    return " IS NULL ";
                }

                throw new NotImplementedException("GetWhereClauseValue does not implement: " + paramOperator);
            }
            
            return getDistinctParamName(param.ParamBaseName, paramCountByName);
        }

        // Gets a distinct parameter name for the field.
        // If paramCountByName is null just returns the base
        // param name prefixed with '@'.
        private string getDistinctParamName(string paramBaseName, IDictionary<string, int> paramCountByName)
        {
            // With a null dictionary, the plain "@"+name is returned and nothing is counted.
            var name = "@" + paramBaseName;

            if (paramCountByName == null) {
                return name;
            }

            var containsKey = paramCountByName.ContainsKey(paramBaseName);
            // A name seen for the first time stores 0 and gets no suffix. The second use stores 1
            // and becomes "@name_1", the third "@name_2".
            paramCountByName[paramBaseName] = containsKey ? paramCountByName[paramBaseName] + 1 : 0;
            if (paramCountByName[paramBaseName] > 0) {
                name = name + "_" + paramCountByName[paramBaseName];
            }

            return name;
        }

        /// <summary>
        /// Looks up the column in RelationInfo and returns the join table only when the relation's
        /// primary table is tableName. Otherwise it returns tableName unchanged.
        /// </summary>
        private string GetColumnTableName(string columnName, string tableName)
        {
            if (RelationInfo.ContainsKey(columnName)
                && RelationInfo[columnName].PrimaryTable == tableName) {
                return RelationInfo[columnName].JoinTable;
            }

            return tableName;
        }

        private bool SpecialWhereParamType(SPParam param) {
            if (param is OperatingSPParam) {
                var operatingParam = (OperatingSPParam) param;
                var paramType = operatingParam.ParamOperator;

                if (paramType == OperatingParamType.IS_NULL || paramType == OperatingParamType.IN) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the condition column from the first matching row and throws
        /// PreconditionFailedException if its value differs from conditionParam. When no row
        /// matches, the check is skipped and the update still runs. The comparison uses
        /// Object.Equals, so the boxed types must match as well as the values.
        /// </summary>
        public void UpdateTableOnCondition(string domain, string table, IList<SPParam> updateParams,
                                           IList<SPParam> searchParams, SPParam conditionParam)
        {
            // The tenant is added here, so QueryTable and UpdateTable below both find it and add
            // no second copy.
            searchParams = AppendTenantIdSPParam(searchParams);
            // This is not necessarily suppose to be atomic or anything like that - if you want
            // atomicity you'll need to implement the dang thing in your own data helper.
            var conditionName = conditionParam.ParamBaseName;

            var queryColumns = new List<string>();
            queryColumns.Add(conditionName);

            // DoQueryTableReturnPage may add the table's primary-key columns to queryColumns. Only
            // the condition column is read here.
            var returns = QueryTable(domain, table, queryColumns, searchParams);

            if (returns.Length > 0) {
                var returnVal = returns[0].ToIDictionary()[conditionName];
                if (!Object.Equals(returnVal, conditionParam.ParamValue))
                {
                    throw new PreconditionFailedException(
                        "existingVal (" + returnVal.ToString() +
                        ") does not match conditionParam value of (" + conditionParam.ParamValue.ToString() + ")");
                }
            }

            UpdateTable(domain, table, updateParams, searchParams);
        }

        /// <summary>
        /// With no column list, the query selects "*".
        /// </summary>
        public SimpleDataRow[] QueryTable(string subDomain,
                                          string tablename,
                                          IList<SPParam> spParams)
        {
            return QueryTable(subDomain, tablename, null, spParams);
        }

        public SimpleDataRow[] QueryTable(string subDomain,
                                          string tablename,
                                          IList<string> cols,
                                          IList<SPParam> spParams)
        {
            return QueryTable(subDomain, tablename, cols, spParams, null);
        }

        /// <summary>
        /// Passing -1 for page number and page size turns paging off, so every matching row is
        /// returned.
        /// </summary>
        public SimpleDataRow[] QueryTable(string subDomain,
                                          string tablename,
                                          IList<string> cols,
                                          IList<SPParam> spParams,
                                          SPParam[] sortParams)
        {
            return QueryTableReturnPage(subDomain, tablename, cols, spParams, sortParams, -1, -1);
        }


        /// <summary>
        /// A query on the statements table without a statement_id filter goes through
        /// QueryStatementsReturnPage, which also merges in the targeting statements. Every other
        /// query runs directly.
        /// </summary>
        public SimpleDataRow[] QueryTableReturnPage(
            string subDomain,
            string tablename,
            IList<string> cols,
            IList<SPParam> spParams,
            SPParam[] sortParams,
            int pageNum,
            int pageSize)
        {
            if (!IsStatementQuery(tablename, spParams)) {
                return DoQueryTableReturnPage(tablename, cols, spParams, sortParams, pageNum, pageSize);
            }

            return QueryStatementsReturnPage(cols, spParams, sortParams, pageNum, pageSize);
        }

        /// <summary>
        /// True only for the statements table with no statement_id parameter. The same test decides
        /// whether DoQueryTableReturnPage may use a read replica.
        /// </summary>
        private static bool IsStatementQuery(string tableName, IList<SPParam> spParams) {
            if (tableName != TinCanConstants.STATEMENTS_TABLE) {
                return false;
            }

            foreach(var param in spParams)
            {
                if (param.ParamBaseName == "statement_id")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the direction from the first sort parameter and requires every other one to agree.
        /// sortParams must hold at least one element; a null or empty array fails at the first
        /// index.
        /// </summary>
        private static bool GetSortAscending(SPParam[] sortParams) {
            var ascending = sortParams[0].ParamValueAsBoolean;
            foreach(var sortParam in sortParams)
            {
                if (sortParam.ParamValueAsBoolean != ascending) {
                    throw new InvalidArgumentException("Mixed ascending/descending sort order is not supported");
                }
            }

            return ascending;
        }

        // Retrieve statements, doing extra work to make sure paging works with SimpleQuery
        // and that sorting by time ascending or descending works.
        private SimpleDataRow[] QueryStatementsReturnPage(IList<string> cols,
                                                          IList<SPParam> spParams,
                                                          SPParam[] sortParams,
                                                          int pageNum,
                                                          int pageSize) {
            // Sort direction, shared by all sort columns
            var ascending = GetSortAscending(sortParams);

            // Only sorting by stored, then statement_id, is supported
            if (sortParams.Length != 2 ||
                sortParams[0].ParamBaseName != "stored" ||
                sortParams[1].ParamBaseName != "statement_id")
            {
                throw new InvalidArgumentException("Unexpected sort columns: " + new ToStringWrapper(sortParams));
            }

            // Adds the tenant before the two queries below reuse these parameters, including the
            // extended copy made for a full page.
            spParams = AppendTenantIdSPParam(spParams);
            // Adds stored to the caller's column list, which must therefore be non-null and
            // modifiable. Every row then carries the time used in its sort key.
            cols.Add("stored");

            // After the loop, this holds the stored time of the last row in the primary page's
            // sort order, which serves as the bound for the targeting query.
            var minRetrievedTime = NullConstants.NullDateTime;

            var rowsById = new Dictionary<string, SimpleDataRow>();
            var orderers = new List<string>();

            // The first query is the requested page of ordinary statements, filtered and sorted as
            // asked.
            var primaryRows = DoQueryTableReturnPage(TinCanConstants.STATEMENTS_TABLE,
                                                     cols, spParams, sortParams, pageNum, pageSize);
            foreach (var row in primaryRows)
            {
                minRetrievedTime = row.GetDateTime("stored");

                // The key is the stored time in a fixed-width format followed by the statement id.
                // Keys therefore compare by time first and then by id, matching the required sort
                // of stored then statement_id.
                var key = minRetrievedTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + row.GetUuidString("statement_id");
                rowsById.Add(key, row);
                orderers.Add(key);
            }

            // In SimpleQuery, if the number of rows we're returning is the page size,
            // it assumes that there's more in the database and so when returning
            // HasMore=true. That means that if we didn't grab any targeting statements
            // because we'd filled our page already, then the paging breaks. So, we
            // just throw in this extra in case we actually find a targeting statement.
            // It should be safe to do so, because our sorting will be able to detect
            // if it doesn't actually belong at the end of the result set.

            IList<SPParam> updatedSpParams;
            // A full primary page gets an extra stored bound, so the targeting query looks only
            // past the last row already returned. Without it, targeting statements might never
            // appear once the primary page fills.
            if (rowsById.Count == pageSize && pageSize > 0) {
                updatedSpParams = new List<SPParam>();
                foreach(var param in spParams) {
                    updatedSpParams.Add(param);
                }
                // In ascending order the bound keeps later statements (stored greater than the
                // last time). In descending order it keeps earlier ones.
                var optimizationOp = ascending ? OperatingParamType.GREATER_THAN : OperatingParamType.LESS_THAN;
                var optimizationParam = new OperatingSPParam("stored", minRetrievedTime, SPParamType.BIGINT, optimizationOp);
                updatedSpParams.Add(optimizationParam);
                Logger.DebugFormat(
            "Full page of {0} statements retrieved before considering targeting statements in {1} order; last row was {2}; using stored optimization: {3}",
                    pageSize,
                    ascending ? "ascending" : "descending",
                    orderers[orderers.Count - 1],
                    new ToStringWrapper(optimizationParam));
            }
            else
            {
                updatedSpParams = spParams;
            }

            // Now grab the statements that target the statements we've already grabbed,
            // with the same sort order and paging, and merge in those not yet retrieved.
            foreach (var row in DoQueryTableReturnPage(TinCanConstants.TARGET_STATEMENTS_VIRT_TABLE,
                cols, updatedSpParams, sortParams, pageNum, pageSize)) {
                var key = row.GetDateTime("stored").ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + row.GetUuidString("statement_id");
                // Statements already returned by the primary query are ignored, so a row that both
                // matches and targets appears only once.
                if (!orderers.Contains(key)) {
                    rowsById.Add(key, row);
                    orderers.Add(key);
                }
            }
            

            // The merged set can exceed the page size by up to a whole second page, so the result
            // is trimmed. Without paging, every merged row is returned.
            var resultSize = pageSize > 0 ? Math.Min(pageSize, rowsById.Count) : rowsById.Count;
            var retval = new SimpleDataRow[resultSize];

            // The keys sort in ascending time-then-id order, and the loop below reads them forward
            // or backward depending on direction.
            orderers.Sort();

            for(var i = 0; i < resultSize; i++) {
                // In descending order, reading starts from the end. For example, with four sorted
                // keys k0 to k3 and a page size of 3, the offsets are 3, 2 and 1, giving k3, k2,
                // k1.
                var offset = ascending ? i : (rowsById.Count - (i + 1));
                // The keys begin with serialized times, and so can be sorted properly.
                retval[i] = rowsById[orderers[offset]];
            }

            return retval;
        }

        /// <summary>
        /// Builds and runs one SELECT: the column list, FROM the real table, the related-table
        /// joins, the WHERE clause, and an optional ORDER BY. It then wraps each database row in a
        /// SimpleDataRow. Paging is applied only when both the page number and the page size are
        /// positive.
        /// </summary>
        private SimpleDataRow[] DoQueryTableReturnPage(string tablename,
                                          IList<string> cols,
                                          IList<SPParam> spParams,
                                          SPParam[] sortParams,
                                          int pageNum,
                                          int pageSize)
        {
            // The tenant is added here as well as by callers, but an existing tenant parameter is
            // reused, not duplicated.
            spParams = AppendTenantIdSPParam(spParams);

            var targetStatementJoin = tablename == TinCanConstants.TARGET_STATEMENTS_VIRT_TABLE;

            var actualTablename =  targetStatementJoin ? TinCanConstants.STATEMENTS_TABLE : tablename;

            // A read replica is used only for statement queries without a statement_id filter.
            // Targeting queries qualify too, because they are checked against the real statements
            // table.
            var dataHelper = CreateDataHelper(IsStatementQuery(actualTablename, spParams));

            var tableCols = " * ";

            // A null or empty column list selects every column. Otherwise each column is qualified
            // by its mapped table, and primary keys are added so rows can be identified.
            if (cols != null && cols.Count > 0) {
                // make sure primary keys for user defined Tables are always included
                foreach (var pk in SchemaInfo.Current.GetPrimaryKeyColumns(actualTablename)) {
                    // Primary-key columns are added to the caller's list, except engine_tenant_id,
                    // which is already fixed by the filter.
                    if (pk != "engine_tenant_id" && !cols.Contains(pk)) {
                        cols.Add(pk);
                    }
                }
                // The set drops duplicate qualified columns, so a column passed twice, or also
                // added as a key, is selected once.
                var tableColsSet = new Set<string>();
                foreach (string col in cols) {
                    tableColsSet.Add(SchemaPrefix + GetColumnTableName(col, actualTablename) + "." + dataHelper.QuoteColumn(col));
                }
                tableCols = string.Join(", ", (string[])(tableColsSet.ToArray(typeof(string))));
            }

            var query = new StringBuilder();
            query.Append("SELECT " + tableCols + " FROM " + SchemaPrefix + actualTablename);

            // When querying for targeting statements, the where clause restricts the statements
            // to those whose ids appear as targeting_id in TinCanTargetStatement for statements
            // matching the filter; restrictions on stored and voided apply to the outer query.
            if (!targetStatementJoin) {
                // For the targeting query, the related-table joins are placed inside the IN
                // subquery by GetWhereClause, not on the outer statements table.
                query.Append(BuildJoinClause(dataHelper, spParams));
            }
            // The original tablename is passed so GetWhereClause can recognise the virtual
            // targeting table.
            query.Append(GetWhereClause(dataHelper, tablename, spParams));

            StringBuilder sortClause;
            // Sort parameters must be BIT. True sorts ascending and false descending. Sort columns
            // are always qualified with the real base table, even when RelationInfo maps them
            // elsewhere.
            if (sortParams != null)
            {
                sortClause = new StringBuilder(" ORDER BY ");
                var first = true;
                foreach (var param in sortParams)
                {
                    if (param.ParamType != SPParamType.BIT)
                    {
                        throw new ArgumentException(string.Format("Sort parameter must be an SPParamType.BIT, but {1} is an {0}.", param.ParamBaseName, param.ParamType));
                    }
                    var direction = param.ParamValueAsBoolean ? " ASC" : " DESC";
                    if (!first)
                    {
                        sortClause.Append(" , ");
                    }
                    sortClause.Append(SchemaPrefix + actualTablename + "." + dataHelper.QuoteColumn(param.ParamBaseName) + direction);
                    first = false;
                }

                query.Append(sortClause);
            }

            // The parameters are built from the same list and in the same order as the WHERE
            // clause, so the counted placeholder names match.
            var paramsList = GetFilteredWhereParams(spParams);
            DbRow[] resultRows;
            // The QueryTable overloads pass -1 and -1, so they always take the unpaged call.
            if (pageSize <= 0 || pageNum <= 0)
            {
                resultRows = dataHelper.ExecuteSQLReturnDbRows(query.ToString(), paramsList);
            }
            else
            {
                resultRows = dataHelper.ExecuteSQLReturnDbRows(query.ToString(), paramsList,
                    pageSize, pageNum);
            }

            Logger.DebugFormat(
                "QueryTable returned {4} rows, query '{0}' with parameters {1}, page size {2}, page num {3}",
                query, new ToStringWrapper(paramsList), pageSize, pageNum, resultRows.Length);

            // Every row is wrapped with an empty first argument and shares one empty column list.
            var rows = new SimpleDataRow[resultRows.Length];
            var retCols = new List<string>();

            for (var i = 0; i < resultRows.Length; i++) {
                rows[i] = new SimpleDataRow("", resultRows[i], retCols);
            }

            return rows;
        }

        /// <summary>
        /// A null batcher does nothing. Otherwise the batcher must be one returned by
        /// GetDataBatcher, because it is cast back to the private type and committed on a new
        /// primary helper.
        /// </summary>
        public void CompleteBatchTransactions(ISimpleDataBatcher batcher)
        {
            if (batcher != null) {
                var sdhBatcher = (SqlSimpleDataHelperBatcher) batcher;
                sdhBatcher.Commit(CreateDataHelper());
            }
        }

        /// <summary>
        /// Deletes matching rows from tableName, and first from every join table whose RelationInfo
        /// names tableName as its primary table. All deletes share one transaction. For each join
        /// table and each matching primary row, the related rows are deleted by join columns that
        /// equal the primary row's values.
        /// </summary>
        public void DeleteTable(string subDomain,
                                string tableName,
                                IList<SPParam> spParams)
        {
            //Build Relational Table to Primary Table Map for specific table
            IDictionary<string, RelationalInfo> relationalMap = new Dictionary<string, RelationalInfo>();
            // The map is keyed by join table, so several columns that relate to the same join
            // table give one entry.
            foreach (var key in RelationInfo.Keys) {
                var ri = RelationInfo[key];
                if (tableName.Equals(ri.PrimaryTable)) {
                    relationalMap[ri.JoinTable] = ri;
                }
            }

            spParams = AppendTenantIdSPParam(spParams);

            var dataHelper = CreateDataHelper();
            // Every DELETE below runs on this helper, inside this transaction, and is committed
            // only after all of them succeed.
            using (var transaction = new DataHelperTransaction(dataHelper)) {
                if (relationalMap.Count > 0) {
                    //Gather List of Primary Columns to be QueryTabled
                    var queryColumns = new List<string>();
                    foreach (var relationalTable in relationalMap.Keys) {
                        foreach (var primaryColumn in relationalMap[relationalTable].PrimaryColumn)
                        {
                            if (queryColumns.Contains(primaryColumn))
                            {
                                queryColumns.Add(primaryColumn);
                            }
                        }
                    }

                    //Query the Primary Table based on the passed in SPPArams
                    var primaryResult = QueryTable(subDomain, tableName, queryColumns, spParams);


                    //Iterate same result set for the number of linked tables
                    foreach (var relationalTableName in relationalMap.Keys) {
                        // Each matching primary row gives one DELETE on the join table.
                        var relationalInfo = relationalMap[relationalTableName];

                        //Iterate the same result set for each primary column in Relational Table
                        foreach (var primaryData in primaryResult) {
                            //Build New Params List
                            var relatedParams = new List<SPParam>();
                            // The tenant comes first in the related parameters, so the first WHERE
                            // condition is the tenant filter.
                            relatedParams.Add(new EngineSPParam("engine_tenant_id", _tenantId));
                            for (var i = 0; i < relationalInfo.PrimaryColumn.Length; i++) {
                                // JoinColumn[i] is matched with the primary row's PrimaryColumn[i]
                                // value, read as a string.
                                relatedParams.Add(new SPParam(relationalInfo.JoinColumn[i],
                                    primaryData.GetString(relationalInfo.PrimaryColumn[i])));
                            }

                            //Query it and remove from table
                            var sql = "DELETE FROM " + SchemaPrefix + relationalTableName +
                                      GetWhereClause(dataHelper, relationalTableName, relatedParams);
                            // The WHERE text and its parameter list both come from relatedParams,
                            // so their placeholders match.
                            dataHelper.ExecuteSQLNonQuery(sql, GetFilteredWhereParams(relatedParams));
                        }
                    }
                }

                // The primary table is deleted last, after its related rows.
                var deleteQuery = "DELETE FROM " + SchemaPrefix + tableName +
                                  GetWhereClause(dataHelper, tableName, spParams);
                dataHelper.ExecuteSQLNonQuery(deleteQuery, GetFilteredWhereParams(spParams));

                transaction.Commit();
            }
        }

        /// <summary>
        /// Collects raw SQL statements, grouped by table in first-use order, each with a list of
        /// parameter sets, plus upsert operations. Commit runs every statement as a parameter batch
        /// and then every upsert, all in one transaction, retrying on retryable errors.
        /// </summary>
        private class SqlSimpleDataHelperBatcher : ISimpleDataBatcher
        {
            /// <summary>
            /// Tables in the order of their first AddToBatch call. Statements are executed in this
            /// order.
            /// </summary>
            private readonly IList<string> _tableNames = new List<string>();
            /// <summary>
            /// Keyed by SQL text alone. Every call with the same text adds one parameter set to the
            /// same batch.
            /// </summary>
            private readonly IDictionary<string, IList<ArrayList>> _statementParamMap = new Dictionary<string, IList<ArrayList>>();
            /// <summary>
            /// A set of distinct SQL texts per table, so a statement repeated for a table is listed
            /// once and executed once as a batch.
            /// </summary>
            private readonly IDictionary<string, Set<string>> _tableStatementsMap = new Dictionary<string, Set<string>>();
            /// <summary>
            /// Upserts in the order they were added. They run after all raw statements.
            /// </summary>
            private readonly IList<UpsertOperation> _upsertOperations = new List<UpsertOperation>();
            

            /// <summary>
            /// Registers the table on first use, records the statement text once per table, and
            /// appends this parameter set under the text. For example, two inserts with the same
            /// columns give one statement with two parameter sets.
            /// </summary>
            public void AddToBatch(string tableName, string sqlStatement, ArrayList spParams)
            {
                if (!_tableStatementsMap.ContainsKey(tableName)) {
                    _tableNames.Add(tableName);
                    _tableStatementsMap[tableName] = new Set<string>();
                }

                _tableStatementsMap[tableName].Add(sqlStatement);

                if (!_statementParamMap.ContainsKey(sqlStatement)) {
                    _statementParamMap[sqlStatement] = new List<ArrayList>();
                }

                _statementParamMap[sqlStatement].Add(spParams);
            }

            public void AddToBatch(UpsertOperation upsert)
            {
                _upsertOperations.Add(upsert);
            }

            private void DoCommit(IDataHelper dh)
            {
                // Returns without opening a transaction when nothing has been queued.
                if (SqlStatements.Count == 0 && _upsertOperations.Count == 0)
                {
                    // No work to be done so don't open a transaction to do nothing
                    return;
                }

                using (var transaction = new DataHelperTransaction(dh))
                {
                    foreach (var sqlStatement in SqlStatements)
                    {
                        var paramBatch = GetParameterBatch(sqlStatement);

                        dh.ExecuteSQLNonQueryBatch(sqlStatement, paramBatch);
                    }
                    // Upserts run after the raw statements, inside the same transaction, and in
                    // the order they were added.
                    UpsertExecutor.Execute(dh, _upsertOperations);

                    transaction.Commit();
                }
            }

            /// <summary>
            /// Retries the whole DoCommit only on RetryableException; any other exception
            /// propagates at once. With DatabaseRetryCount 3, the first failure leaves 2 retries
            /// and sleeps under 250 ms, the second leaves 1 and sleeps under 500 ms, and the third
            /// rethrows, so there are three attempts. With a count of 1 or less, the first failure
            /// rethrows.
            /// </summary>
            public void Commit(IDataHelper dh)
            {
                var commitSucceeded = false;
                var retries =
                    ConfigurationManager.GetBaseSettings().DatabaseRetryCount;
                do
                {

                    try
                    {
                        DoCommit(dh);
                        commitSucceeded = true;
                    }
                    catch (RetryableException retryableException)
                    {
                        retries--;
                        if (retries > 0)
                        {
                            Logger.WarningFormat(
                                "Retryable exception committing SqlSimpleDataHelper batch, {0} try(s) remaining. {1}",
                                retries, new ToStringWrapper(retryableException));

                            // The upper bound is 500 divided by the retries left, so the random
                            // wait range grows as retries run out.
                            Thread.Sleep(new Random().Next(500 / retries));
                        }
                        else
                        {
                            throw;
                        }
                    }
                } while (!commitSucceeded);
            }

            /// <summary>
            /// Rebuilt on every access by flattening each table's statement set in table order.
            /// </summary>
            private IList<string> SqlStatements
            {
                get
                {
                    var sqlStatements = new List<string>();
                    foreach (var tableName in _tableNames)
                    {
                        foreach (var sqlStatement in _tableStatementsMap[tableName])
                        {
                            sqlStatements.Add(sqlStatement);
                        }
                    }
                    return sqlStatements;
                }
            }

            /// <summary>
            /// Returns every parameter set recorded for this SQL text. Each set is one execution of
            /// the statement.
            /// </summary>
            private IList<ArrayList> GetParameterBatch(string sqlStatement)
            {
                return _statementParamMap[sqlStatement];
            }
        }

        /// <summary>
        /// Describes how a column of PrimaryTable is stored in JoinTable. PrimaryColumn[i] pairs
        /// with JoinColumn[i], and code indexes JoinColumn by the length of PrimaryColumn, so
        /// JoinColumn needs at least as many entries.
        /// </summary>
        public class RelationalInfo
        {
            public string PrimaryTable;
            public string[] PrimaryColumn;
            public string JoinTable;
            public string[] JoinColumn;

            public RelationalInfo(string primaryTable, string[] primaryColumn, string joinTable, string[] joinColumn)
            {
                PrimaryTable = primaryTable;
                PrimaryColumn = primaryColumn;
                JoinTable = joinTable;
                JoinColumn = joinColumn;
            }
        }
        
        /// <summary>
        /// Alias for related-activity joins. It is used without a number, so every related-activity
        /// join and condition in one query shares it.
        /// </summary>
        private readonly string relatedActivityTableAlias = "TCRelAct";
        /// <summary>
        /// Prefix for related-agent aliases. A counter is appended to it, giving TCRelAgent1,
        /// TCRelAgent2, and so on.
        /// </summary>
        private readonly string relatedAgentTableAlias = "TCRelAgent";
        /// <summary>
        /// Filter column that makes BuildJoinClause add a related-activity join and makes
        /// BuildWhereClause qualify the condition with TCRelAct.
        /// </summary>
        private readonly string relatedActivityColumn = "related_actid_sha1";
        /// <summary>
        /// Filter column that makes BuildJoinClause add a related-agent join and makes
        /// BuildWhereClause qualify the condition with the next TCRelAgentN.
        /// </summary>
        private readonly string relatedAgentColumn = "related_agent_id";
        /// <summary>
        /// Mutable instance state shared across calls. BuildWhereClause resets it and
        /// AddWhereClauseForJoin advances it, so agent conditions line up with the joins.
        /// </summary>
        private int relatedAgentInstanceNumber = 1;

        /// <summary>
        /// Keyed by column name. Each entry says that the column, for the given primary table, is
        /// stored in a join table, linked by the paired key columns. Writes, reads, deletes and
        /// column qualification all consult it.
        /// </summary>
        public IDictionary<string, RelationalInfo> RelationInfo { get; set; }

        private void AddExistsClause(
            StringBuilder sb,
            IDataHelper dh,
            string tableName,
            SPParam parameter,
            string parameterString)
        {
            var paramName = parameter.ParamBaseName;
            // The indexer throws when the parameter's column has no RelationInfo entry.
            var parameterInfo = RelationInfo[paramName];

            var relatedSb = new StringBuilder();

            // A relation defined for a different primary table cannot filter this table.
            if (!parameterInfo.PrimaryTable.Equals(tableName))
            {
                throw new InvalidArgumentException(string.Format("{0} is not a valid parameter for table {1}",
                                                                 paramName, tableName));
            }

            const string existsClause = "EXISTS (SELECT * FROM {0} WHERE {1})";
            var actualTableName = SchemaPrefix + parameterInfo.JoinTable;

            // Add engine tenant columns
            relatedSb.Append(actualTableName + ".engine_tenant_id = @engine_tenant_id");

            // Check each column shared between table being searched & related table
            for (var i = 0; i < parameterInfo.PrimaryColumn.Length; i++)
            {
                relatedSb.Append(" AND ");
                relatedSb.Append(SchemaPrefix + tableName + "." + dh.QuoteColumn(parameterInfo.PrimaryColumn[i]));
                relatedSb.Append(" = " + actualTableName + "." + dh.QuoteColumn(parameterInfo.JoinColumn[i]));
            }

            // Attach the actual parameter clause we're checking
            relatedSb.Append(" AND " + parameterString);

            // Build and insert the subquery into the full query
            sb.Append(string.Format(existsClause, actualTableName, relatedSb));
        }

        /// <summary>
        /// Groups parameters by target table. A parameter goes to its join table only when its
        /// RelationInfo entry names primaryTable as its primary table; every other parameter stays
        /// with primaryTable. For example, with only tag mapped to T_Tag, the parameters id, name
        /// and tag give T: [id, name] and T_Tag: [tag].
        /// </summary>
        protected IDictionary<string, List<SPParam>> GetAttributesByTable(string primaryTable, IList<SPParam> spParamAttributes)
        {
            IDictionary<string, List<SPParam>> attrsByTable = new Dictionary<string, List<SPParam>>();
            //Divide SPParams by tablename
            foreach (SPParam param in spParamAttributes)
            {
                string currentTable = primaryTable;
                if (RelationInfo.ContainsKey(param.ParamBaseName))
                {
                    RelationalInfo info = RelationInfo[param.ParamBaseName];
                    if (info.PrimaryTable.Equals(primaryTable))
                        currentTable = info.JoinTable;
                }
                if (!attrsByTable.ContainsKey(currentTable))
                    attrsByTable[currentTable] = new List<SPParam>();
                attrsByTable[currentTable].Add(param);
            }
            return attrsByTable;
        }

        /// <summary>
        /// Writes the primary row first, then one row in a join table for each related parameter.
        /// Each related row carries the join columns copied from the primary parameters, plus the
        /// tenant, update_by and update_dt. Without a caller batcher, a local batcher is created
        /// and committed at the end, so all the rows are written in one transaction.
        /// </summary>
        protected void RelationalPutTable(string subDomain, string primaryTableName,
            ISimpleDataBatcher batcher, IDictionary<string, List<SPParam>> attrsByTable)
        {
            List<SPParam> primaryTableParams = attrsByTable[primaryTableName];
            var dhBatcher = (SqlSimpleDataHelperBatcher)batcher;

            bool execMode = false;
            if (dhBatcher == null)
            {
                dhBatcher = new SqlSimpleDataHelperBatcher();
                execMode = true;
            }

            // Queued first, so the primary row's upsert runs before the related upserts in the
            // batch.
            PutTable(subDomain, primaryTableName, primaryTableParams, dhBatcher);

            foreach (string tableName in attrsByTable.Keys)
            {
                List<SPParam> tableParams = attrsByTable[tableName];
                if (!tableName.Equals(primaryTableName))
                {
                    foreach (SPParam tableParam in tableParams)
                    {
                        var relatedParams = new List<SPParam>();
                        RelationalInfo info = RelationInfo[tableParam.ParamBaseName];
                        for (var i = 0; i < info.PrimaryColumn.Length; i++)
                        {
                            // The join value is the primary parameter whose name matches
                            // PrimaryColumn[i], with any leading "@" ignored. It is copied with
                            // its type.
                            SPParam primaryParam = FindParamByName(primaryTableParams, info.PrimaryColumn[i]);
                            relatedParams.Add(new SPParam(info.JoinColumn[i], primaryParam.ParamValue,
                                primaryParam.ParamType));
                        }

                        relatedParams.Add(tableParam);
                        // These three parameters are present because the outer PutTable call added
                        // them before grouping.
                        relatedParams.Add(FindParamByName(primaryTableParams, "engine_tenant_id"));
                        relatedParams.Add(FindParamByName(primaryTableParams, "update_by"));
                        relatedParams.Add(FindParamByName(primaryTableParams, "update_dt"));
                        // Each related row goes through PutTable again, which finds the existing
                        // tenant and metadata parameters and queues one upsert on the join table.
                        PutTable(subDomain, tableName, relatedParams, dhBatcher);
                    }
                }
            }

            // Commits only the local batcher. A batcher supplied by the caller stays open until
            // the caller completes it.
            if (execMode)
                CompleteBatchTransactions(dhBatcher);
        }

        /// <summary>
        /// Returns a copy with update_dt set to DateTime.Now (local time) and update_by set to
        /// UpdateBy, each added only when absent. Caller-supplied values are kept.
        /// </summary>
        private static IList<SPParam> AppendUpdateMetadataParameters(IList<SPParam> givenParams)
        {
            var returnParams = new List<SPParam>(givenParams);
            var hasUpdateDate = false;
            var hasUpdateBy = false;
            foreach (var param in returnParams) {
                if (param.ParamBaseName == "update_dt") {
                    hasUpdateDate = true;
                }
                if (param.ParamBaseName == "update_by") {
                    hasUpdateBy = true;
                }
            }

            if (!hasUpdateDate) {
                returnParams.Add(new EngineSPParam("update_dt", DateTime.Now));
            }

            if (!hasUpdateBy) {
                returnParams.Add(new EngineSPParam("update_by", UpdateBy));
            }

            return returnParams;
        }

        /// <summary>
        /// Zips three parallel lists into SPParams by index. The lists must be the same length, and
        /// names keep their bare form without "@".
        /// </summary>
        private ArrayList GetFormattedSPParams(List<string> paramNames,
                List<object> paramValues,
                List<SPParamType> paramTypes)
        {
            var formattedSPParams = new ArrayList();

            for (var i = 0; i < paramNames.Count; i++)
                formattedSPParams.Add(new SPParam(paramNames[i], paramValues[i], paramTypes[i]));

            return formattedSPParams;
        }

        /// <summary>
        /// Base names in parameter order. The clause builders depend on this order matching the
        /// parameter list by index.
        /// </summary>
        private List<string> GetColumnNames(IList<SPParam> spParams)
        {
            var names = new List<string>(spParams.Count);

            foreach (var param in spParams)
            {
                names.Add(param.ParamBaseName);
            }

            return names;
        }

        private List<object> GetSPParamValues(IList<SPParam> spParams)
        {
            var values = new List<object>(spParams.Count);

            foreach (var param in spParams) {
                values.Add(param.ParamValue);
            }

            return values;
        }

        private List<SPParamType> GetSPParamTypes(IList<SPParam> spParams)
        {
            var types = new List<SPParamType>(spParams.Count);

            foreach (var param in spParams) {
                types.Add(param.ParamType);
            }

            return types;
        }

        /// <summary>
        /// Strips any leading "@" from the requested name and returns the first parameter whose
        /// base name matches exactly, case-sensitively. It returns null when none matches.
        /// </summary>
        private SPParam FindParamByName(IList<SPParam> spParamAttributes, string name)
        {
            name = name.TrimStart(new[] {'@'});
            foreach (var param in spParamAttributes)
            {
                if (param.ParamBaseName.Equals(name))
                {
                    return param;
                }
            }

            return null;
        }
    }
}
