/*
 * Uses regular expressions on SQL text to check three rules: every query touching tenant tables
 * filters the engine_tenant_id column by the @engine_tenant_id parameter, tenant tables are joined
 * on that column, and tenant tables are never mixed with system tables. Validation strips
 * identifier quoting, lowercases the text, validates each outermost parenthesized group on its own
 * and then validates what remains of the outer query; INSERT statements take a separate path.
 * Queries that pass are remembered in a concurrent cache keyed by their text, and failures throw
 * DataHelpException. The static constructor builds a shared instance from the schema and the
 * configured table-name mapping, and ReinitializeInstance replaces it.
 */
namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using Configuration;
    using DataHelp;
    using Logging;
    using Schema;

    public class TenantSafetyChecker
    {
        private static readonly Regex TenantIdSPParamMatchRegex = new Regex("engine_tenant_id\\s*=\\s*@engine_tenant_id");
        /// <summary>
        /// Matches a qualified join equality, for example "a.engine_tenant_id =
        /// b.engine_tenant_id".
        /// </summary>
        private static readonly Regex TenantIdJoinRegex = new Regex("[\\w\\.]+\\.engine_tenant_id\\s*=\\s*[\\w\\.]+\\.engine_tenant_id");
        private static readonly Regex TenantIdRegex = new Regex("engine_tenant_id");
        /// <summary>
        /// The lookbehind skips occurrences preceded by @, so only column references are counted
        /// and parameters are not.
        /// </summary>
        private static readonly Regex TenantIdNonParameterRegex = new Regex("(?<!@)engine_tenant_id");
        private static readonly Regex TenantIdSPParamRegex = new Regex("@engine_tenant_id");

        /// <summary>
        /// Word boundaries keep words such as "order" or "before" from matching.
        /// </summary>
        private static readonly Regex OrRegex = new Regex("\\bor\\b");
        private static readonly Regex InsertRegex = new Regex("\\binsert\\b");
        private static readonly Regex SelectRegex = new Regex("\\bselect\\b");
        private static readonly Regex MergeRegex = new Regex("\\bmerge\\s+into\\b");
        private static readonly Regex WhereRegex = new Regex("\\bwhere\\b");
        private static readonly Regex FromRegex = new Regex("\\bfrom\\b");
        private static readonly Regex GroupByRegex = new Regex("\\bgroup\\sby\\b");
        private static readonly Regex OrderByRegex = new Regex("\\border\\sby\\b");

        private readonly Regex _tenantTableCountRegex;
        private readonly Regex _systemTableCountRegex;
        private readonly IList<string> _tenantTables;
        /// <summary>
        /// Only the keys matter here, and the dictionary is used as a concurrent set of queries
        /// already known to pass.
        /// </summary>
        private readonly ConcurrentDictionary<string,string> _querySafetyCache = new ConcurrentDictionary<string, string>();
        private readonly ILogger Logger = LoggingFacade.GetLogger(typeof (TenantSafetyChecker));
        /// <summary>
        /// Any SQL containing this exact text skips validation completely. The check runs before
        /// lowercasing, so the text has to match case for case.
        /// </summary>
        public const string DoNotValidateComment = "-- TenantSafetyChecker:NoValidation";

        private static TenantSafetyChecker _instance;
        public static TenantSafetyChecker Instance
        {
            get { return _instance; }
        }

        static TenantSafetyChecker()
        {
            ReinitializeInstance();
        }

        /// <summary>
        /// Resolves each schema table to its configured custom name and sorts it into the system or
        /// tenant list. The new instance starts with an empty cache and is published with a single
        /// reference assignment.
        /// </summary>
        public static void ReinitializeInstance()
        {
            IBaseSettings settings = ConfigurationManager.GetBaseSettings();
            TableMapping tableMapping = settings.TableNameMapping;
            IList<string> systemTables = new List<string>(), nonSystemTables = new List<string>();
            foreach(TableInfo ti in SchemaInfo.Current.Tables)
            {
                string customTableName = tableMapping.GetCustomName(ti.Name);
                if(ti.IsSystemTable)
                {
                    systemTables.Add(customTableName);
                } else
                {
                    nonSystemTables.Add(customTableName);
                }
            }
            TenantSafetyChecker newInstance = new TenantSafetyChecker(nonSystemTables, systemTables);
            _instance = newInstance;
        }

        public TenantSafetyChecker(string[] tenantTables, string[] systemTables) 
            : this(new List<string>(tenantTables), new List<string>(systemTables)) { }

        public TenantSafetyChecker(IList<string> tenantTables, IList<string> systemTables)
        {
            _tenantTables = new List<string>();
            foreach (string s in tenantTables) 
            {
                _tenantTables.Add(s.ToLowerInvariant());
            }
            // The trailing (?!\.) stops a table name followed by a dot, as in
            // "items.engine_tenant_id", from being counted as another table occurrence; system
            // tables have no such exclusion.
            _tenantTableCountRegex = new Regex(TableRegex(tenantTables) + "(?!\\.)");
            _systemTableCountRegex = new Regex(TableRegex(systemTables));
        }

        private static string TableRegex(IList<string> tableNames)
        {
            // "(?!)" can never match, so an empty list means no table of that kind is ever
            // counted.
            if (tableNames == null || tableNames.Count == 0) { return "(?!)"; }
            // For the names ["a","b"] this builds "\b(a|b)\b".
            StringBuilder sb = new StringBuilder("\\b(");
            bool first = true;
            foreach(string name in tableNames)
            {
                if(!first)
                {
                    sb.Append("|");
                }
                first = false;
                sb.Append(name.ToLowerInvariant());
            }
            sb.Append(")\\b");
            return sb.ToString();
        }

        /// <returns>Sql query with all parenthesized subqueries removed
        /// </returns>
        private string StripAndValidateSubqueries(string sql)
        {
            // The text is scanned from the end. A ')' found at depth 0 marks the end of an
            // outermost group, and the '(' that brings depth back to 0 closes that group. The
            // inner text is validated as a query of its own, and the text from '(' up to but not
            // including the ')' is removed. For "f(ab)" the group "ab" is validated and the result
            // is "f)". Because only positions at or after i are removed, the characters still to
            // be visited keep their indexes. IN lists such as "@id_0,@id_1" pass as groups with no
            // tables and zero expected occurrences.
            if(sql == null) { throw new ArgumentNullException("sql"); }
            sql = sql.ToLowerInvariant();

            char[] sqlChars =  sql.ToCharArray();
            int depth =0, endMark = -1;
            for(int i = sqlChars.Length -1 ; i >= 0; i--)
            {
                char c = sqlChars[i];
                if(c == ')')
                {
                    if(depth == 0) { endMark = i; }
                    depth ++;
                }
                else if(c == '(')
                {
                    depth --;
                    if(depth == 0)
                    {
                        string subquery = sql.Substring(i+1, endMark - i - 1);
                        ValidateSql(subquery);
                        sql = sql.Remove(i, endMark - i );
                    }
                }
            }
            return sql;
        }

        private static string RemoveQuoteCharacters(string sql)
        {
            // Removes bracket, backtick and double-quote identifier quoting, so that quoted names
            // match the plain patterns.
            return sql.Replace("[", "").Replace("]", "").Replace("`", "").Replace("\"", "");
        }

        public void ValidateSql(string sql)
        {
            if(sql == null) { throw new ArgumentNullException("sql"); }
            ValidateSql(RemoveQuoteCharacters(sql), false);
        }

        private void ValidateSql(string sql, bool selectExtraTenantId)
        {
            if (sql.Contains(DoNotValidateComment))
            {
                return;
            }
            sql = sql.ToLowerInvariant();
            
            // The prefix keeps INSERT-SELECT mode separate, because the same text can pass in one
            // mode and fail in the other.
            string cacheKey = (selectExtraTenantId ? "1:" : "0:") + sql;
            if(_querySafetyCache.ContainsKey(cacheKey))
            {
                return;
            }

            // The query is cached only after validation returns without throwing, so a failing
            // query is validated again on every call.
            PerformSqlValidation(sql, selectExtraTenantId);
            _querySafetyCache.TryAdd(cacheKey, string.Empty);
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug("Added SQL to tenant safety cache. Current cache size is " + _querySafetyCache.Count + " entries.");
            }
        }

        private void PerformSqlValidation(string sql, bool selectExtraTenantId)
        { 
            if(MergeRegex.Matches(sql).Count > 0)
            {
                throw new DataHelpException("Cannot validate ANSI MERGE statements");
            }
            // Any whole word "insert" sends the entire statement down the insert path.
            if(InsertRegex.Matches(sql).Count > 0)
            {
                ValidateSqlInsert(sql);
                return;
            }

            // System tables are counted before subqueries are stripped, so one inside a subquery
            // still counts against tenant tables at the outer level. Tenant tables are counted
            // after stripping, so only outer-level ones count.
            int systemTableCount = _systemTableCountRegex.Matches(sql).Count;

            sql = StripAndValidateSubqueries(sql);

            int tenantTableCount = _tenantTableCountRegex.Matches(sql).Count;

            if(systemTableCount > 0 && tenantTableCount > 0)
            {
                throw new DataHelpException("Cannot have system and tenant tables in the same query");
            }

            // Each tenant table contributes two occurrences, because TenantIdRegex also matches
            // inside "@engine_tenant_id". With one table, "engine_tenant_id = @engine_tenant_id"
            // gives 2. With two tables, adding "a.engine_tenant_id = b.engine_tenant_id" gives 4.
            // INSERT-SELECT mode adds one more for the selected parameter.
            int numberOfEngineTenantIdOccurrencesExpected = tenantTableCount * 2;
            if(selectExtraTenantId)
            {
                numberOfEngineTenantIdOccurrencesExpected++;
            }

            // Text from GROUP BY or ORDER BY onward is cut before counting, so column references
            // in those clauses are not counted.
            sql = StripGroupAndOrderBy(sql);
            if(TenantIdRegex.Matches(sql).Count != numberOfEngineTenantIdOccurrencesExpected)
            {
                throw new DataHelpException("Query (or subquery) had unexpected number of `engine_tenant_id` instances. Expected " + numberOfEngineTenantIdOccurrencesExpected + ", Received "+TenantIdRegex.Matches(sql).Count);
            }
            // A query with no outer-level tenant tables needs nothing beyond the zero-occurrence
            // count above.
            if(tenantTableCount == 0) { return; }

            Match whereClauseMatch = WhereRegex.Match(sql);
            if(!whereClauseMatch.Success)
            {
                throw new DataHelpException("Query (or subquery) against engine's tables must contain a WHERE clause.");
            }
            // The clause runs from the first "where" to the end of the text, with subqueries
            // already removed.
            string whereClause = sql.Substring(whereClauseMatch.Index);

            if(TenantIdSPParamMatchRegex.Matches(whereClause).Count != 1)
            {
                throw new DataHelpException("Query (or subquery) WHERE clause must contain exactly one @engine_tenant_id parameter, matched against a engine_tenant_id column");
            }

            if(selectExtraTenantId)
            {
                // Everything before the first "from" is treated as the select list.
                Match selectClauseMatch = FromRegex.Match(sql);
                if(!selectClauseMatch.Success)
                {
                    throw new DataHelpException("Query against Engine table does not contain a FROM clause");
                }
                string selectClause = sql.Substring(0, selectClauseMatch.Index);
                if(TenantIdSPParamRegex.Matches(selectClause).Count != 1)
                {
                    throw new DataHelpException("SELECT clause of INSERT-SELECT must select the @engine_tenant_id parameter");
                }
            }

            // n tenant tables need exactly n-1 join equalities, so three tables need two.
            if(TenantIdJoinRegex.Matches(sql).Count != tenantTableCount -1) 
            {
                throw new DataHelpException("Query (or subquery) had unexpected number of join clauses on engine_tenant_id");
            }
            // OR that sits inside parentheses has already been removed with its group, so only an
            // OR at this outer level is rejected.
            if(OrRegex.Matches(sql).Count > 0)
            {
                throw new DataHelpException("Query (or subquery) had unexpected OR at same level of tenant safety clauses");
            }

        }

        private static string StripGroupAndOrderBy(string sql)
        {
            // GROUP BY is cut first and ORDER BY second, and everything after either one is
            // dropped.
            Match m = GroupByRegex.Match(sql);
            if(m.Success)
            {
                sql = sql.Substring(0, m.Index);
            }
            m = OrderByRegex.Match(sql);
            if(m.Success)
            {
                sql = sql.Substring(0, m.Index);
            }
            return sql;
        }

        private void ValidateSqlInsert(string sql)
        {
            // For INSERT ... SELECT the text is split at the first "select". If the insert target
            // has no tenant table, the SELECT part is validated normally. Otherwise the SELECT
            // part must also select @engine_tenant_id, and the insert part must name
            // engine_tenant_id exactly once.
            Match selectFromInsertMatch = SelectRegex.Match(sql);
            if(selectFromInsertMatch.Success)
            {
                string beforeParenth = sql.Substring(0,selectFromInsertMatch.Index);
                string afterParenth = sql.Substring(selectFromInsertMatch.Index);
                if(_tenantTableCountRegex.Matches(beforeParenth).Count == 0) 
                {
                    ValidateSql(afterParenth, false);
                    return;
                }

                ValidateSql(afterParenth, true);
                if(TenantIdRegex.Matches(beforeParenth).Count != 1)
                {
                    throw new DataHelpException("INSERT statement must contain exactly one instance of `engine_tenant_id`");
                }

                return;
            }
            
            // A plain INSERT may name at most one tenant table. If it names one, it needs at least
            // one engine_tenant_id column reference and at least one @engine_tenant_id parameter.
            int tenantTableCount = _tenantTableCountRegex.Matches(sql).Count;

            if(tenantTableCount > 1)
            {
                throw new DataHelpException("INSERT statement contained more than one table.");
            }

            if(tenantTableCount > 0 && TenantIdNonParameterRegex.Matches(sql).Count < 1)
            {
                throw new DataHelpException("INSERT statement had unexpected number of non-parameter `engine_tenant_id` instances.");
            }
            if(tenantTableCount > 0 && TenantIdSPParamRegex.Matches(sql).Count < 1)
            {
                throw new DataHelpException("INSERT statement must contain one or more @engine_tenant_id parameter.");
            }
        }

    }
}
