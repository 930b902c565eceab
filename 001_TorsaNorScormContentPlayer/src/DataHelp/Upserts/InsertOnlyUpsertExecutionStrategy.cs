/*
 * Runs a batch as a single multi-row insert shaped by the first upsert, with no update branch for
 * rows that already exist.
 */
using System.Collections;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public class InsertOnlyUpsertExecutionStrategy : IUpsertExecutionStrategy
    {

        public void PerformUpserts(IDataHelper dataHelper, IList<UpsertOperation> upserts)
        {
            var parameters = UpsertUtil.ExtractParameters(upserts);
            var sql = UpsertUtil.PrepareInsertFromUpsert(dataHelper, upserts[0], upserts.Count);
            dataHelper.ExecuteSQLNonQuery(sql, parameters);
        }
    }
}
