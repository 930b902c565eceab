/*
 * Builds SQL that finds combinations of values shared by more than one row of a table: it groups
 * on a fixed column list and keeps groups where COUNT(*) > 1. As a RowFetcher override, it joins
 * the key conditions from GetWhereConditions to that grouping, and CountRemainingRows wraps the
 * same text in a COUNT(*). Ignore parameters registered with AddIgnoreParam exclude rows by value.
 * Any of them whose base name matches a key parameter is dropped, both from the query text and
 * from the parameter list. Both must therefore be built from the same key list so the placeholders
 * and values stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    public class DuplicateRowFetcher : RowFetcher
    {
        /// <summary>
        /// Serves as the SELECT list, the GROUP BY list and the ORDER BY list, through
        /// IndexColumnNames. The constructor rejects an empty list, which would leave the SELECT
        /// with no columns.
        /// </summary>
        private readonly IList<string> columns;
        private readonly IList<SPParam> ignoreParams = new List<SPParam>();

        public DuplicateRowFetcher(SchemaUpgradeEnvironment environment, string tableName, IList<string> columns)
        {
            if (environment == null) { throw new ArgumentNullException("environment"); }
            Environment = environment;

            if (tableName == null) { throw new ArgumentNullException("table"); }
            TableName = tableName;

            if (columns == null || columns.Count == 0) { throw new ArgumentNullException("columns"); }
            this.columns = columns;
        }

        /// <summary>
        /// Each added parameter becomes a "column &lt;&gt; value" condition on every query with a
        /// non-null key list, so rows holding that value never form duplicate groups.
        /// </summary>
        public void AddIgnoreParam(SPParam spParam)
        {
            if (spParam == null) { throw new ArgumentNullException("spParam"); }

            // Parameters are kept in the order added, which is the order their conditions appear
            // in the query text and their values in the parameter list.
            ignoreParams.Add(spParam);
        }

        public override int CountRemainingRows(IList<SPParam> keyParameters)
        {
            // The List constructor throws ArgumentNullException on a null key list, so counting
            // needs a list, though it may be empty.
            IList<SPParam> parameters = new List<SPParam>(keyParameters);

            // The count runs the full duplicate-group query as a derived table, so it counts
            // duplicate groups, not duplicate rows. For example, three values each held by two
            // rows give 3.
            string sqlText = "SELECT COUNT(*) FROM (" + BuildQueryAndAppendWhereParams(parameters, true) + ") remaining";
            var qParams = GetQueryParameters(parameters);

            return (Environment.CreateDataHelper().ExecuteSQLReturnInt(sqlText, qParams));
        }

        protected override string BuildQueryAndAppendWhereParams(IList<SPParam> keyParameters, bool isCount)
        {
            // For example, with columns ["a", "b"], table "T" and schema prefix "dbo.", the query
            // reads SELECT a, b FROM dbo.T GROUP BY a, b HAVING COUNT(*) > 1 ORDER BY a, b.
            string selectClause = String.Join(", ", columns);

            StringBuilder builder = new StringBuilder();

            IList<string> validWhereConditions = GetWhereConditions(keyParameters);

            // Make the schema prefix available for the EnvironmentSpecific execution.
            SchemaUpgradeEnvironment env = Environment;

            builder.Append(@"
                SELECT
                    " + selectClause + @"
                FROM
                    " + env.Config.SchemaPrefix + TableName
            );

            // Ignore conditions are added whenever a non-null key list is passed, leaving out any
            // whose names clash with a key parameter.
            IList<SPParam> whereIgnoreParams = (keyParameters == null) ? ignoreParams : EnsureUniqueIgnoreParameters(ignoreParams, keyParameters);
            if ((keyParameters != null) && ((keyParameters.Count == 0) || (whereIgnoreParams.Count > 0)))
            {
                builder.Append(@"
                WHERE");

                foreach (SPParam param in whereIgnoreParams)
                {
                    builder.Append(@"
                    " + param.ParamBaseName + " <> " + param.ParamPrefixedName);
                }
            }

            builder.Append(@"
                GROUP BY
                    " + selectClause + @"
                HAVING
                    COUNT(*) > 1
            ");

            // The key conditions follow HAVING COUNT(*) > 1 and are joined with AND, so they
            // filter the grouped values and not individual rows.
            for (int i = 0; i < validWhereConditions.Count; i++)
            {
                builder.Append(" AND\n                ");
                builder.Append(validWhereConditions[i]);
            }

            // The count query wraps this text in a subquery, where an ordering serves no purpose,
            // so ORDER BY is only written for the fetch.
            if (!isCount)
            {
                builder.Append(@"
                ORDER BY
                    ");

                bool isFirstIndexColumn = true;
                foreach (string columnName in IndexColumnNames)
                {
                    if (!isFirstIndexColumn) { builder.Append(",\n                    "); }
                    builder.Append(columnName);

                    isFirstIndexColumn = false;
                }
            }

            return (builder.ToString());
        }

        private IList<SPParam> EnsureUniqueIgnoreParameters(IList<SPParam> ignoreParams, IList<SPParam> parameters)
        {
            // The loop reads the caller's list and removes items from a copy, so no collection is
            // changed while it is being enumerated. The match is a case-sensitive comparison of
            // ParamBaseName. For example, ignore {status, flag} with keys {status} returns {flag}.
            IList<SPParam> ignoreParameters = new List<SPParam>(ignoreParams);

            foreach (SPParam param in ignoreParams)
            {
                bool matchesAnExistingParam = false;
                foreach (SPParam parameter in parameters)
                {
                    if (parameter.ParamBaseName.Equals(param.ParamBaseName))
                    {
                        matchesAnExistingParam = true;
                        break;
                    }
                }

                if (matchesAnExistingParam)
                {
                    ignoreParameters.Remove(param);
                }
            }

            return ignoreParameters;
        }

        protected override ArrayList GetQueryParameters(IList<SPParam> keyParameters)
        {
            // The key parameters, plus the non-clashing ignore parameters, are passed when keys
            // are present; otherwise the ignore parameters, matching the placeholders the query adds.
            bool hasKeyParameters = keyParameters != null && keyParameters.Count > 0;

            var qParams = hasKeyParameters
                ? new ArrayList((ICollection)keyParameters)
                : new ArrayList((ICollection)ignoreParams);

            if (hasKeyParameters)
            {
                qParams.AddRange((ICollection)EnsureUniqueIgnoreParameters(ignoreParams, keyParameters));
            }

            return (qParams);
        }

        public override bool ValidateKeyParameters(IList<SPParam> keyParameters)
        {
            // Returns false for every key list, whatever it holds.
            return (false);
        }

        public override IList<string> IndexColumnNames
        {
            get { return columns; }
        }
    }
}
