using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    /// <summary>
    /// Reads a table's rows in the order of its index columns, one page at a time. The key parameters are the
    /// index column values of the last row read; the next page starts after them.
    /// </summary>
    public abstract class RowFetcher
    {
        public SchemaUpgradeEnvironment Environment { get; protected set; }

        public string TableName { get; protected set; }

        /// <summary>The table as the environment's database has it.</summary>
        public TableInfo TableDefinition
        {
            get { return Environment.ActualSchema.GetTable(TableName); }
        }

        /// <summary>The columns that order the rows and make up the key parameters, in order.</summary>
        public abstract IList<string> IndexColumnNames { get; }

        /// <summary>
        /// The query for the rows after the key parameters (or their count); parameters the query needs besides
        /// the keys are appended to the list.
        /// </summary>
        protected abstract string BuildQueryAndAppendWhereParams(IList<SPParam> parameterList, bool count);

        public abstract int CountRemainingRows(IList<SPParam> keyParameters);

        /// <summary>Whether saved key parameters fit this fetcher, so that reading may resume after them.</summary>
        public abstract bool ValidateKeyParameters(IList<SPParam> keyParameters);

        /// <summary>
        /// The next rows after the key parameters, at most maxRows of them (all when maxRows is 0).
        /// </summary>
        public virtual DbRow[] FetchRows(IList<SPParam> keyParameters, int maxRows)
        {
            IList<SPParam> parameterList = new List<SPParam>(keyParameters);
            string query = BuildQueryAndAppendWhereParams(parameterList, false);
            ArrayList parameters = GetQueryParameters(parameterList);
            return Environment.CreateDataHelper().ExecuteSQLReturnDbRows(query, parameters, maxRows, maxRows > 0 ? 1 : 0);
        }

        /// <summary>
        /// The condition that selects the rows after the key parameters in index order: for keys (a, b) it is
        /// a &gt; @a OR (a = @a AND b &gt; @b). No keys give no condition.
        /// </summary>
        protected List<string> GetWhereConditions(IList<SPParam> keyParameters)
        {
            var conditions = new List<string>();
            if (keyParameters == null || keyParameters.Count == 0)
            {
                return conditions;
            }

            var condition = new StringBuilder();
            for (int i = 0; i < keyParameters.Count; i++)
            {
                if (i > 0)
                {
                    condition.Append(" OR ");
                }
                condition.Append("(");
                for (int j = 0; j < i; j++)
                {
                    condition.Append(keyParameters[j].ParamBaseName).Append(" = ").Append(keyParameters[j].ParamPrefixedName);
                    condition.Append(" AND ");
                }
                condition.Append(keyParameters[i].ParamBaseName).Append(" > ").Append(keyParameters[i].ParamPrefixedName);
                condition.Append(")");
            }
            conditions.Add(condition.ToString());
            return conditions;
        }

        protected virtual ArrayList GetQueryParameters(IList<SPParam> keyParameters)
        {
            return new ArrayList((ICollection)keyParameters);
        }
    }
}
