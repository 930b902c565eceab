/*
 * Base for tenant-scoped table access: subclasses name the table, primary-key column and
 * validation message type, and the shared methods build SQL from those names. DeleteAll removes
 * every row belonging to a tenant. GetAdditionalWhereClause turns paging and date limits into
 * extra AND conditions and appends their parameters to the caller's list.
 */
using System.Collections;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace com.torsanor.scormengine.dispatch.db {
    public abstract class DataObject {
        protected abstract string ValidationMessageType { get; }

        protected abstract string PrefixedTableName { get; }

        protected abstract string DatabaseIdColumn { get; }

        public virtual void DeleteAll(IDataHelper dataHelper, int tenantId)
        {
            ArrayList paramList = GetSPParamListForTenantId(tenantId);

            string sql = string.Format(@"DELETE FROM {0} WHERE engine_tenant_id = @engine_tenant_id",
                PrefixedTableName);
            dataHelper.ExecuteSQLNonQuery(sql, paramList);
        }

        /// <summary>
        /// True only when the underlying DBMS is MySQL.
        /// </summary>
        protected static bool ShouldUseJoinsOnDelete(IDataHelper dataHelper) {
            return dataHelper.UnderlyingDbms.Equals(Dbms.MySql);
        }

        protected ArrayList GetSPParamListForTenantId(int tenantId) {
            return new ArrayList {
                new EngineSPParam("@engine_tenant_id", tenantId)
            };
        }

        protected string GetAdditionalWhereClause(ListQueryLimits queryLimits, string table, ArrayList paramList) {
            var whereClause = "";
            table = string.IsNullOrEmpty(table) ? "" : table + ".";

            if (!string.IsNullOrEmpty(queryLimits.LastPk)) {
                paramList.Add(new EngineSPParam(DatabaseIdColumn, queryLimits.LastPk));
                whereClause += string.Format(" AND {0}{1} > @{1}", table, DatabaseIdColumn);
            }

            if (queryLimits.SinceDt != null) {
                // Both date limits rename the update_dt parameter, so since and until can appear
                // in the same query without a parameter name clash.
                paramList.Add(
                    EngineSPParam.CreateRenamedParameter("@update_dt", "@since_update_dt", queryLimits.SinceDt.Value)
                );
                whereClause +=
                    $" AND {table}update_dt >= @since_update_dt";
            }

            if (queryLimits.UntilDt != null) {
                paramList.Add(
                    EngineSPParam.CreateRenamedParameter("@update_dt", "@until_update_dt", queryLimits.UntilDt.Value)
                );
                whereClause += $" AND {table}update_dt <= @until_update_dt";
            }

            return whereClause;
        }
    }
}
