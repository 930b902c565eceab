/*
 * Adds tenant-scoped lookups by public API id on top of DataObject's table-level operations. A
 * subclass supplies the API id column name, which serves both as the filtered column and as the
 * parameter name. Every query here therefore filters on that column plus engine_tenant_id. Exists,
 * GetDatabaseId and DeleteRowForApiId build their SQL from PrefixedTableName and these column
 * names. DeleteList runs repeated subclass DeleteByApiId calls inside one transaction.
 */
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;

namespace com.torsanor.scormengine.dispatch.db {
    public abstract class ApiDataObject : DataObject {
        protected abstract string ApiIdColumn { get; }

        /// <summary>
        /// Subclasses decide what a delete involves; DestinationDAO, for example, removes dependent
        /// dispatch rows before its own row.
        /// </summary>
        public abstract void DeleteByApiId(IDataHelper dataHelper, int tenantId, string apiId);

        public bool Exists(IDataHelper dataHelper, int tenantId, string apiId) {
            ArrayList paramList = GetSPParamListForApiId(apiId, tenantId);

            string sql = string.Format(@"
            SELECT COUNT(*) FROM {0}
            WHERE {1} = @{1} AND engine_tenant_id = @engine_tenant_id", PrefixedTableName, ApiIdColumn);
            int count = dataHelper.ExecuteSQLReturnInt(sql, paramList);

            // Counts rather than fetching rows, so any number of matches above zero reads as
            // existing.
            return count > 0;
        }

        protected void DeleteRowForApiId(IDataHelper dataHelper, int tenantId, string apiId) {
            ArrayList paramList = GetSPParamListForApiId(apiId, tenantId);

            string sql = string.Format(@"DELETE FROM {0} WHERE {1} = @{1} AND engine_tenant_id = @engine_tenant_id",
                PrefixedTableName, ApiIdColumn);
            dataHelper.ExecuteSQLNonQuery(sql, paramList);
        }

        /// <summary>
        /// The parameter name is "@" plus the column name, which matches the "@{1}" placeholder the
        /// SQL strings build from the same column.
        /// </summary>
        protected ArrayList GetSPParamListForApiId(string apiId, int tenantId) {
            return new ArrayList {
                new EngineSPParam("@" + ApiIdColumn, apiId),
                new EngineSPParam("@engine_tenant_id", tenantId)
            };
        }

        public string GetDatabaseId(IDataHelper dataHelper, int tenantId, string apiId) {
            ArrayList paramList = GetSPParamListForApiId(apiId, tenantId);

            string sql = string.Format(@"
                SELECT
                    {1}
                FROM
                    {0}
                WHERE
                    {2} = @{2} AND
                    engine_tenant_id = @engine_tenant_id
            ", PrefixedTableName, DatabaseIdColumn, ApiIdColumn);

            DbRow[] dbRows = dataHelper.ExecuteSQLReturnDbRows(sql, paramList);
            // Checks that exactly one row came back before dbRows[0] is read below.
            DispatchValidationHelper.ValidateExactlyOneRow(dbRows, ValidationMessageType, apiId, false);

            return dbRows[0].GetString(DatabaseIdColumn);
        }

        /// <summary>
        /// All deletes share one transaction, so if any delete throws, Commit is never reached.
        /// </summary>
        public void DeleteList(IDataHelper dataHelper, int tenantId, IList<string> idList) {
            using (var trans = new DataHelperTransaction(dataHelper)) {
                foreach (string id in idList) {
                    DeleteByApiId(dataHelper, tenantId, id);
                }

                trans.Commit();
            }
        }
    }
}
