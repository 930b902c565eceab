/*
 * Batch worker that converts source rows in memory. Each row of a batch is converted with the
 * TableMigrations registered for the batch's table and appended to the batch payload. Rows that
 * SkippedRows rejects, either before or after conversion, are counted as skipped and not added.
 * Conversions are registered beforehand with table names matched case-insensitively;
 * Dictionary.Add throws if a table is registered twice.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.RowCopy
{
    public class ConvertingBatchWorker :
        AbstractBatchWorker<IList<IList<SPParam>>>
    {
        public ConvertingBatchWorker()
        {
            _conversions = new Dictionary<string, TableMigrations>(StringComparer.OrdinalIgnoreCase);
        }

        public void RegisterConversion(TableMigrations migration)
        {
            _conversions.Add(migration.Table.Name, migration);
        }

        private readonly IDictionary<string, TableMigrations> _conversions;

        public override WorkerType Type
        {
            get { return WorkerType.ProcessesDataInMemory; }
        }

        public override void ProcessBatch(Batch<IList<IList<SPParam>>> batch)
        {
            foreach (DbRow dbRow in batch.SourceRows)
            {   
                if (SkippedRows.ShouldThisRowBeSkippedPreConversions(batch.TableName, dbRow))
                {
                    batch.MarkSkippedSourceRow();
                    continue;
                }

                // If no conversion was registered for the batch's table, the Dictionary indexer
                // throws KeyNotFoundException. This lookup is reached only for a row that passed
                // the pre-conversion skip check.
                var tableMigration = _conversions[batch.TableName];
                var newRow = tableMigration.ConvertDatabaseRow(dbRow);

                // we're skipping certain data that doesn't meet requirements so it won't break the upgrade
                // or cause an error when we try to insert it into the database
                if (SkippedRows.ShouldThisRowBeSkippedPostConversions(batch.TableName, newRow))
                {
                    batch.MarkSkippedSourceRow();
                    continue;
                }

                batch.Payload.Add(newRow);
            }
        }
    }
}
