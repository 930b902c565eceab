using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    /// <summary>
    /// Builds a multi-row INSERT followed by ON DUPLICATE KEY UPDATE.
    /// </summary>
    public class MySqlUpsertExecutionStrategy : IUpsertExecutionStrategy
    {

        public void PerformUpserts(IDataHelper dataHelper, IList<UpsertOperation> upserts)
        {
            var parameters = UpsertUtil.ExtractParameters(upserts);

            var upsert = upserts[0];
            var sb = new StringBuilder(UpsertUtil.PrepareInsertFromUpsert(dataHelper, upsert, upserts.Count));
            // The insert text must end in whitespace, or this clause runs into it.
            sb.Append("ON DUPLICATE KEY ");
            sb.Append(PrepareUpdateFromUpsert(dataHelper, upsert));

            dataHelper.ExecuteSQLNonQuery(sb.ToString(), parameters);
        }

        private StringBuilder PrepareUpdateFromUpsert(IDataHelper dh, UpsertOperation upsert)
        {
            StringBuilder sb = new StringBuilder("UPDATE ");

            //  If there is more than one key, we need to make sure that we 'update' 
            //  things that weren't there, so the statement works as an upsert
            if (upsert.CoversMultipleKeys)
            {
                //  Grab our key values on the update if they are currently null
                foreach (SPParam keyParam in upsert.KeyParameters)
                {
                    // If the key that clashed holds a different value than the new row, 1/0 is
                    // evaluated instead. Whether that raises an error depends on the server's SQL
                    // mode.
                    sb.Append(dh.QuoteColumn(keyParam.ParamBaseName) + " = IF(");
                    sb.Append(dh.QuoteColumn(keyParam.ParamBaseName) + " IS NULL OR " + dh.QuoteColumn(keyParam.ParamBaseName) + " = ");
                    sb.Append("VALUES(" + dh.QuoteColumn(keyParam.ParamBaseName) + "),");
                    sb.Append("VALUES(" + dh.QuoteColumn(keyParam.ParamBaseName) + "),1/0),");
                }
            }

            foreach (SPParam setParam in upsert.UpdateParameters)
            {
                sb.Append(dh.QuoteColumn(setParam.ParamBaseName) + " = VALUES(" + dh.QuoteColumn(setParam.ParamBaseName) + "),");
            }

            // Removes the trailing comma. With no keys and no update columns this would remove the
            // space after UPDATE.
            sb.Remove(sb.Length - 1, 1); //  Remove last comma
            sb.Append(Environment.NewLine);

            return sb;
        }
    }
}
