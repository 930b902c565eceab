/*
 * Copies source rows into the same-named target table by turning each row's parameter list into an
 * upsert. It matches on the table's primary key by default. When the upgrade setting
 * UpsertUsingExternalKeys is on, ScormPackage and ScormRegistration rows are instead matched on
 * their single unique index, if one exists. Deferral comes from the caller.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.RowCopy {
    public class RowCopyWriteWorker : WritingBatchWorker<IList<IList<SPParam>>> {
        public RowCopyWriteWorker(UpgradeEnvironment targetEnvironment, bool deferred) : base(targetEnvironment, deferred) {
        }

        protected override IList<UpsertOperation> GetUpsertsFromBatch(Batch<IList<IList<SPParam>>> batch) {
            IList<UpsertOperation> upserts = new List<UpsertOperation>();

            TableInfo table = SchemaInfo.Current.GetTable(batch.TableName);
            
            // The primary key columns are the default match columns, used for every table except
            // the two handled below.
            IList<string> keyColumns = table.PrimaryKey.Columns;

            // The table name comparison ignores case. For any table other than the two named, the
            // setting has no effect.
            if (ConfigurationManager.GetUpgradeSettings().UpsertUsingExternalKeys) {
                // Attempt to upsert external keys rather than synthetic ones; this will often reduce the number of targeting collisions seen
                if (String.Equals(table.Name, "ScormPackage", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(table.Name, "ScormRegistration", StringComparison.OrdinalIgnoreCase)) {
                    IndexInfo index = GetExternalKeyIndex(table);
                    // A table with no unique index keeps its primary key columns.
                    if (index != null) {
                        keyColumns = index.Columns;
                    }
                }
            }
            
            foreach (IList<SPParam> row in batch.Payload) {
                try {
                    upserts.Add(new UpsertOperation(batch.TableName, row, keyColumns));
                }
                catch (Exception ex) {
                    string message = "Failed to create upsert for row {0}";
                    throw new Exception(String.Format(message, new ToStringWrapper(row)), ex);
                }
            }

            return upserts;
        }

        /// <summary>
        /// The worker may write only to the table it reads from.
        /// </summary>
        protected override IList<string> GetWritableTables(string sourceTable) {
            IList<string> writableTables = new List<string>();
            writableTables.Add(sourceTable);
            return writableTables;
        }

        /// <summary>
        /// Returns the one unique index on the table, or null if there is none. A second unique
        /// index throws rather than guessing between them.
        /// </summary>
        private static IndexInfo GetExternalKeyIndex(TableInfo table) {
            bool foundExternalKeyIndex = false;
            IndexInfo result = null;
            foreach (IndexInfo index in table.Indices) {
                if (index.Unique) {
                    if (foundExternalKeyIndex) {
                        throw new InvalidOperationException("Found multiple unique indices on " + table.Name);
                    }

                    result = index;
                    foundExternalKeyIndex = true; // also check the rest of the indices are not unique
                }
            }

            return result;
        }
    }
}
