/*
 * Builds and runs SELECT queries over one upgrade table, ordering rows by a list of key columns so
 * that rows can be read in a stable order. The constructor checks that the table exists in the
 * environment's actual schema. GetKeyParameterNames derives the ordering columns, which
 * IndexColumnNames exposes and ValidateKeyParameters checks incoming key parameters against.
 * Callers may add extra WHERE conditions, with optional parameters, before querying. Every query
 * that BuildQueryAndAppendWhereParams builds afterwards includes all of them, joined with the
 * conditions from GetWhereConditions.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using System;
using System.Collections.Generic;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {
    public class KeyOrderedRowFetcher : RowFetcher {
        /// <summary>
        /// Conditions and their parameters only accumulate, since nothing removes them, so each
        /// added condition applies to every query this fetcher builds afterwards.
        /// </summary>
        private readonly IList<string> extraWhereConditions = new List<string>();
        private readonly IList<SPParam> extraWhereParameters = new List<SPParam>();

        public KeyOrderedRowFetcher(SchemaUpgradeEnvironment environment, string tableName, bool orderByTimestamp) {
            if (environment == null) {
                throw new ArgumentNullException("environment");
            }
            if (String.IsNullOrEmpty(tableName)) {
                throw new ArgumentException("tableName must be non-null, non-empty", "tableName");
            }

            // The table is looked up in environment.ActualSchema, so a fetcher can only be built
            // for a table that schema already reports.
            if (!environment.ActualSchema.HasTable(tableName)) {
                throw new InvalidOperationException("environment has no such table "
                    + tableName);
            }

            this.Environment = environment;
            this.TableName = tableName;
            this.OrderByTimestamp = orderByTimestamp;
        }

        public bool OrderByTimestamp { get; private set; }

        /// <summary>
        /// Takes the table's own primary key when it has one. Otherwise it falls back to the
        /// primary key of the same-named table in SchemaInfo.Current, keeping only the columns the
        /// given table also has. It throws when neither source yields a column. When ordering by
        /// timestamp, update_dt is put first and any other update_dt entry, matched ignoring case,
        /// is dropped: a primary key of [id, UPDATE_DT] becomes [update_dt, id].
        /// </summary>
        public static IList<string> GetKeyParameterNames(TableInfo table, bool orderByTimestamp) {
            IList<string> parameterNames = new List<string>();
            TableInfo currentTable = SchemaInfo.Current.HasTable(table.Name) ? SchemaInfo.Current.GetTable(table.Name) : null;
            if (table.PrimaryKey != null) {
                parameterNames = table.PrimaryKey.Columns;
            } else if (currentTable != null && currentTable.HasPrimaryKey) {
                foreach (var col in currentTable.PrimaryKey.Columns) {
                    if (table.HasColumn(col)) {
                        parameterNames.Add(col);
                    }
                }
            }

            if (parameterNames.Count == 0) {
                throw new InvalidOperationException("Cannot determine 'key' "
                    + "parameters for table " + table.Name);
            }

            if (!orderByTimestamp) {
                return parameterNames;
            }

            IList<string> keyColumns = new List<string>();
            keyColumns.Add("update_dt");
            foreach (string column in parameterNames) {
                if (column.ToLowerInvariant() != "update_dt") {
                    keyColumns.Add(column);
                }
            }

            return keyColumns;
        }

        /// <summary>
        /// Adds another condition to exclude selection of rows that have already been processed
        /// </summary>
        /// <param name="condition"></param>
        public void AddWhereCondition(string condition) {
            if (String.IsNullOrEmpty(condition)) {
                throw new ArgumentException("condition must be non-null, non-empty", "condition");
            }
            this.extraWhereConditions.Add(condition);
        }

        public void AddWhereCondition(string condition, SPParam parameter) {
            if (parameter == null) {
                throw new ArgumentNullException("parameter");
            }
            AddWhereCondition(condition);
            this.extraWhereParameters.Add(parameter);
        }

        /// <summary>
        /// Builds either a COUNT(*) query or a full row query over the schema-prefixed table name.
        /// The given parameter list is appended to in place, so the caller's list grows by the
        /// extra parameters.
        /// </summary>
        protected override string BuildQueryAndAppendWhereParams(IList<SPParam> parameterList, bool count) {
            SchemaUpgradeEnvironment env = this.Environment;
            StringBuilder builder = new StringBuilder(@"
                SELECT
                    ");
            builder.Append(count ? "COUNT(*)" : "*");

            builder.Append(@"
                FROM
                    ");

            builder.Append(env.Config.SchemaPrefix);
            builder.Append(TableName);

            var conditions = GetWhereConditions(parameterList);
            conditions.AddRange(this.extraWhereConditions);
            // Extra parameters go after the ones GetWhereConditions added, in the order they were
            // registered.
            CommonFunctions.AddRange(parameterList, this.extraWhereParameters);

            // Each condition is wrapped in parentheses before the AND join, so an OR inside one
            // condition cannot widen the others: [a > @a, b = 1 OR c = 2] yields (a > @a) AND (b =
            // 1 OR c = 2).
            if (conditions.Count > 0) {
                builder.Append(@"
                WHERE
                    ");
                builder.Append("(");
                builder.Append(conditions[0]);
                builder.Append(")");
                for (int i = 1; i < conditions.Count; i++) {
                    builder.Append(@" AND
                    ");
                    builder.Append("(");
                    builder.Append(conditions[i]);
                    builder.Append(")");
                }
            }

            // A count needs no order, so ORDER BY is added only for row queries. It lists
            // IndexColumnNames in sequence, with update_dt first when ordering by timestamp.
            if (!count) {
                /*
                 * This sorting makes sense for all existing use cases,
                 * however, this represents surface area for table rebuild performance differences that should not be overlooked.
                 */
                builder.Append(@"
                ORDER BY
                    ");
                bool first = true;
                foreach (string column in this.IndexColumnNames) {
                    if (!first) {
                        builder.Append(@",
                    ");
                    }
                    builder.Append(column);
                    first = false;
                }
            }

            return builder.ToString();
        }

        public override int CountRemainingRows(IList<SPParam> keyParameters) {
            // The key parameters are copied because building the query appends the extra WHERE
            // parameters to the list it is given.
            IList<SPParam> parameterList = new List<SPParam>(keyParameters);
            string query = BuildQueryAndAppendWhereParams(parameterList, count: true);
            System.Collections.ArrayList parameters = GetQueryParameters(parameterList);
            IDataHelper helper =
                this.Environment.CreateDataHelper();
            int count = helper.ExecuteSQLReturnInt(query, parameters);
            // A negative result is treated as an error, and the message carries both the query and
            // its parameters.
            if (count < 0) {
                throw new InvalidOperationException("CountRemaingRows returned a "
                        + "negative value for the query " + query + " with params "
                        + new ToStringWrapper(parameters));
            }
            return count;
        }

        /// <summary>
        /// Key parameters are valid only when their count and their base names match
        /// IndexColumnNames position by position. Names are compared ordinally, so case matters.
        /// </summary>
        public override bool ValidateKeyParameters(IList<SPParam> keyParameters) {
            if (keyParameters.Count != IndexColumnNames.Count) {
                return false;
            }

            for (int i = 0; i < IndexColumnNames.Count; i++) {
                if (keyParameters[i].ParamBaseName != IndexColumnNames[i]) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Recomputed from TableDefinition on each access rather than cached, so
        /// ValidateKeyParameters derives the list again on every loop check.
        /// </summary>
        public override IList<string> IndexColumnNames {
            get {
                return GetKeyParameterNames(this.TableDefinition,
                    this.OrderByTimestamp);
            }
        }
    }
}
