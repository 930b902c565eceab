/*
 * Turns a batch of upserts into one MERGE statement and runs it with the batch's extracted
 * parameters. The SQL shape comes only from the first upsert, so every upsert in the batch must
 * share its table and parameter columns, and an empty list fails at upserts[0]. The source rows
 * are a UNION ALL of one SELECT per upsert. They are matched to the target on the key columns: a
 * matched row has its update columns overwritten, and an unmatched row is inserted with every
 * column.
 */
using System.Collections.Generic;
using System.Text;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public class AnsiUpsertExecutionStrategy : IUpsertExecutionStrategy
    {

        public void PerformUpserts(IDataHelper dataHelper, IList<UpsertOperation> upserts)
        {
            var parameters = UpsertUtil.ExtractParameters(upserts);
            var sql = PrepareANSIUpsertSql(dataHelper, upserts[0], upserts.Count);
            dataHelper.ExecuteSQLNonQuery(sql, parameters);
        }

        private string PrepareANSIUpsertSql(IDataHelper dataHelper, UpsertOperation upsert, int rowCount)
        {
            var keyParams = upsert.KeyParameters;
            var setParams = upsert.UpdateParameters;

            var sb = new StringBuilder("\n                ")
                .Append("-- TenantSafetyChecker:NoValidation")
                .Append("\n                MERGE INTO\n                    " + upsert.Table + " t");

            // Begin source select block
            sb.Append("\n                USING (");
            // Row indexes run from 1 to rowCount and are appended to each prefixed parameter name,
            // so with columns a and b and two rows the source reads SELECT <a>1 as a,<b>1 as b
            // UNION ALL SELECT <a>2 as a,<b>2 as b.
            for (var i = 1; i <= rowCount; ++i)
            {
                if (i > 1)
                    sb.Append(" UNION ALL");

                sb.Append("\n                    SELECT ");
                var isFirst = true;

                foreach (var parameter in upsert.Parameters)
                {
                    if (!isFirst)
                        sb.Append(",");
                    sb.Append(parameter.ParamPrefixedName).Append(i).Append(" as ")
                      .Append(dataHelper.QuoteColumn(parameter.ParamBaseName));
                    isFirst = false;
                }
                // The helper's FROM-dual text is appended to every SELECT only when it is not
                // blank, so a helper returning blank text yields bare SELECTs.
                var fromDualText = dataHelper.GetFromDualText();
                if (!string.IsNullOrWhiteSpace(fromDualText))
                {
                    sb.Append(" ").Append(fromDualText);
                }
            }

            sb.Append("\n                ) src\n                ");
            // End source select block

            sb.Append("ON (");

            var isFirst1 = true;

            // Key columns are joined with AND, so a row matches only when every key column equals
            // its source value.
            foreach (var param in keyParams)
            {
                if (!isFirst1)
                    sb.Append(" AND");
                string cn = dataHelper.QuoteColumn(param.ParamBaseName);
                sb.Append("\n                    t.").Append(cn).Append(" = src.").Append(cn);
                isFirst1 = false;
            }

            sb.Append("\n                ")
              .Append(")\n                WHEN MATCHED THEN\n                    UPDATE SET");

            var isFirst2 = true;

            // Only UpdateParameters are overwritten on a match; key columns keep their values.
            foreach (var param in setParams)
            {
                if (!isFirst2)
                    sb.Append(",");
                string cn = dataHelper.QuoteColumn(param.ParamBaseName);
                sb.Append("\n                        t.").Append(cn).Append(" = src.").Append(cn);
                isFirst2 = false;
            }

            sb.Append("\n                ")
              .Append("WHEN NOT MATCHED THEN\n                    INSERT (");
            var columns = new StringBuilder();
            var values = new StringBuilder();

            var isFirst3 = true;

            // The insert branch lists all parameters, keys included, in the same order in both the
            // column list and the value list.
            foreach (var param in upsert.Parameters)
            {
                if (!isFirst3)
                {
                    columns.Append(",");
                    values.Append(",");
                }

                string cn = dataHelper.QuoteColumn(param.ParamBaseName);
                columns.Append("\n                        ").Append(cn);
                values.Append("\n                        src.").Append(cn);
                isFirst3 = false;
            }

            sb.Append(columns).Append("\n                    ) VALUES (").Append(values).Append("\n                    )");

            return sb.ToString();
        }
    }
}
