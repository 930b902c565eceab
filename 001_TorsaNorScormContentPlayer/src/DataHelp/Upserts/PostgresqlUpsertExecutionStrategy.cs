/*
 * Builds one multi-row INSERT for a batch of upserts and turns it into a PostgreSQL upsert by
 * appending an ON CONFLICT ... DO UPDATE clause, then runs it with the parameters of every
 * operation in a single non-query call. The first operation alone supplies the table, key columns
 * and update columns for the whole statement, so every operation passed together has to share
 * them.
 */
namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using Logic.Logging;

    public class PostgresqlUpsertExecutionStrategy : IUpsertExecutionStrategy
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(PostgresqlUpsertExecutionStrategy));

        /// <summary>
        /// The list must be non-empty, since upserts[0] is read before anything else.
        /// </summary>
        public void PerformUpserts(IDataHelper dataHelper, IList<UpsertOperation> upserts)
        {
            StringBuilder sqlBuilder = new StringBuilder(UpsertUtil.PrepareInsertFromUpsert(dataHelper, upserts[0], upserts.Count));
            // The clause is appended after the generated INSERT text, because PostgreSQL expects
            // ON CONFLICT at the end of the insert.
            AppendOnConflictClause(sqlBuilder, upserts[0]);
          
            ArrayList parameters = UpsertUtil.ExtractParameters(upserts);
            dataHelper.ExecuteSQLNonQuery(sqlBuilder.ToString(), parameters);
        }

        private void AppendOnConflictClause(StringBuilder sqlBuilder, UpsertOperation upsert)
        {
            sqlBuilder.Append(" ON CONFLICT (");            
            var keyParams = upsert.KeyParameters;
            // At least one key parameter and one update parameter are required, since index 0 of
            // each list is read unconditionally.
            sqlBuilder.Append(keyParams[0].ParamBaseName);
            for (var i = 1; i < keyParams.Count; i ++)
            {
                sqlBuilder.Append(", ");
                sqlBuilder.Append(keyParams[i].ParamBaseName);
            }
            sqlBuilder.Append(") DO UPDATE SET ");

            var updateParams = upsert.UpdateParameters;
            sqlBuilder.Append(ParamStringForUpdate(updateParams[0]));
            for (var i = 1; i < updateParams.Count; i++)
            {
                sqlBuilder.Append(", ");
                sqlBuilder.Append(ParamStringForUpdate(updateParams[i]));
            }
        }

        private string ParamStringForUpdate(SPParam param)
        {
            // EXCLUDED names the row proposed for insertion, so a column named score yields "score
            // = EXCLUDED.score" and takes the incoming value.
            return string.Format("{0} = EXCLUDED.{0}", param.ParamBaseName);
        }
    }
}
