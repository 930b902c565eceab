namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using Configuration;
    using DataHelp;
    using DataAccess;
    using DataAccess.Schema;
    using Logging;
    

    /// <summary>
    /// Cleans up rows in the DB that are marked as having deleted foreign keys.  This fails if
    /// the portion of rows with orphaned foreign keys is too large.
    /// </summary>
    public class DeleteOrphanedRowsPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (DeleteOrphanedRowsPhase));

        public string Name => "Repair Orphaned Rows";

        /// <summary>
        /// Deletes all rows that have values in foreign key columns but don't (due to failed tables
        /// migration) have a corresponding record in the target foreign key table.
        /// </summary>
        public void Execute()
        {
            // When cleanup is switched off, no rows are deleted and the orphan threshold is never
            // checked.
            if (ConfigurationManager.GetUpgradeSettings().SkipOrphanRowCleanup)
            {
                Logger.InfoFormat("Skipping orphan row cleanup. ({0} = true)", "SkipOrphanRowCleanup");
                return;
            }
            // Tables are visited children first. The loop stops at the first table over the
            // threshold, so tables after it are left unchecked.
            foreach (string table in SchemaInfo.Current.GetOrderedTables(SchemaOrdering.ChildrenFirst))
            {
                if (!DeleteOrphanRowsFromTable(table))
                {
                    UpgradeFacilities.Instance.StopForError("Found too many orphaned rows for table " + table + ", so stopping upgrade.");
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true when the table was skipped, was empty, was a system table with no foreign keys, or had its
        /// deletions committed. Returns false only when the deletions were rolled back.
        /// </summary>
        private static bool DeleteOrphanRowsFromTable(string table)
        {
            if (!SingleSchemaUpgradeHelper.ShouldUpgradeTable(table)) return true;

            SchemaUpgradeEnvironment targetEnvironment = UpgradeFacilities.Instance.Target.ForTable(table);

            string schemaPrefix = targetEnvironment.Config.SchemaPrefix;
            bool sufficientlySmallnumberOfOrphanedRows = false;
            IDictionary<string, int> orphansByFK = new Dictionary<string, int>();
            int invalidTenantRowCount = 0;

            // Set up a transaction so we can roll back either if our deletions become too numerous or something fails
            using(DataHelperTransaction dataHelperTransaction = new DataHelperTransaction(targetEnvironment.CreateDataHelper()))
            {
                // Get all foreign keys from this table and count its rows
                ICollection<ForeignKeyInfo> foreignKeys = SchemaInfo.Current.GetForeignKeysForTable(table);
                int rowCount = CountRows(dataHelperTransaction.DataHelper, schemaPrefix, table);

                // If the table is empty, or it is a system table without any keys, there's no work to do
                if (rowCount == 0) return true;
                // These early returns leave the using block without Commit or Rollback, and no
                // deletes have run by that point.
                if (foreignKeys.Count == 0 && SchemaInfo.Current.GetTable(table).IsSystemTable) return true;
                
                foreach (ForeignKeyInfo key in foreignKeys)
                {
                    // Set up a delete statement that will delete all the orphaned rows
                    if (!targetEnvironment.ActualSchema.ForeignKeys.Contains(key))
                    {
                        // A key that points back at its own table is refused, because its NOT
                        // EXISTS query would read the same table the DELETE is changing.
                        if (key.FromTable.ToLowerInvariant() == key.ToTable.ToLowerInvariant())
                            throw new Exception("Upgrade does not yet support self-referencing foreign keys");
                        orphansByFK.Add(key.Name, DeleteAllOrphans(dataHelperTransaction.DataHelper, schemaPrefix, key));
                    }
                }

                if (!SchemaInfo.Current.GetTable(table).IsSystemTable)
                {
                    // Tenant tables also lose rows marked with tenant id -2, and these rows count
                    // toward the same threshold as the orphans.
                    invalidTenantRowCount = DeleteAllInvalidTenantRows(dataHelperTransaction.DataHelper, schemaPrefix, table);
                }

                // Total up how many rows we deleted
                int totalOrphans = invalidTenantRowCount;
                foreach (int count in orphansByFK.Values)
                {
                    totalOrphans += count;
                }

                // Commit our deletions if they were a small fraction of all rows
                double fractionOfOrphans = ((double)totalOrphans) / ((double)rowCount);
                IUpgradeSettings configuredUpgradeSettings = ConfigurationManager.GetUpgradeSettings();
                if (fractionOfOrphans < configuredUpgradeSettings.OrphanRowThreshold)
                {
                    sufficientlySmallnumberOfOrphanedRows = true;
                    dataHelperTransaction.Commit();
                }
                else
                {
                    dataHelperTransaction.Rollback();
                }
            }

            // Track all warnings to display at the end
            foreach (string fkName in orphansByFK.Keys)
            {
                int deletedRows = orphansByFK[fkName];
                if (deletedRows == 0)
                {
                    Logger.DebugFormat("Found no orphan rows for {0}", fkName);
                }
                else
                {
                    string baseWarning = "Found " + deletedRows + " orphaned rows for foreign key " + fkName + ".";
                    const string REQUEST_REPORT_TO_SUPPORT = "We ask that you report this warning to support so we can pinpoint a cause and prevent such errors in the future.";
                    if (sufficientlySmallnumberOfOrphanedRows)
                    {
                        UpgradeFacilities.Instance.ReportWarning(baseWarning + " The orphaned rows were deleted. Although this was unexpected, your upgrade may still have been successful. " + REQUEST_REPORT_TO_SUPPORT);
                    }
                    else
                    {
                        UpgradeFacilities.Instance.StopForError(baseWarning + " The orphaned rows were not deleted, because there was an unusually high proportion of orphaned rows." + REQUEST_REPORT_TO_SUPPORT);
                    }
                }
            }

            if (invalidTenantRowCount > 0)
            {
                Logger.WarningFormat("Found {0} rows in table {1} that were marked as unupgradeable; {2}", invalidTenantRowCount, table, sufficientlySmallnumberOfOrphanedRows ? "deleting..." : "did not delete due to large quantity or bad rows");
            }

            return sufficientlySmallnumberOfOrphanedRows;
        }

        private static int CountRows(IDataHelper dataHelper, string schemaPrefix, string table)
        {
            // The schema prefix and table name are joined straight into the SQL text, so the
            // prefix must already carry any separator it needs.
            string countSql = "SELECT COUNT(*) FROM " + schemaPrefix + table;
            return dataHelper.ExecuteSQLReturnInt(countSql, new ArrayList());
        }

        private static int DeleteAllInvalidTenantRows(IDataHelper dataHelper, string schemaPrefix, string table)
        {
            string deleteSql = "DELETE FROM " + schemaPrefix + table + " WHERE engine_tenant_id = @engine_tenant_id";
            ArrayList paramInfo = new ArrayList();
            paramInfo.Add(new EngineSPParam("engine_tenant_id", -2));

            return dataHelper.ExecuteSQLNonQuery(deleteSql, paramInfo);
        }

        /// <summary>
        /// Builds a DELETE for rows whose key columns are all non-null but have no matching row in
        /// the referenced table. A row with any null key column is kept, following the usual rule
        /// that a foreign key does not check nulls.
        /// </summary>
        private static int DeleteAllOrphans(IDataHelper dataHelper, String schemaPrefix, ForeignKeyInfo foreignKey)
        {
            string leftTableName = schemaPrefix + foreignKey.FromTable;
            string rightTableName = schemaPrefix + foreignKey.ToTable;

            StringBuilder deleteSql = new StringBuilder(@"
                DELETE FROM
                    "+schemaPrefix + foreignKey.FromTable+ @"
                WHERE
                    ");

            // Each column adds a trailing "AND", and the NOT EXISTS clause appended after the loop
            // completes the WHERE.
            foreach (string column in foreignKey.FromColumns)
            {
                deleteSql.Append(schemaPrefix);
                deleteSql.Append(foreignKey.FromTable).Append(".");
                deleteSql.Append(dataHelper.QuoteColumn(column));
                deleteSql.Append(" IS NOT NULL AND"+@"
                    ");
            }

            deleteSql.Append(@"NOT EXISTS (
                        SELECT
                            *
                        FROM
                            "+ schemaPrefix);
            deleteSql.Append(foreignKey.ToTable);
            deleteSql.Append(@"
                        WHERE
                            ");

            string subQueryComparison = SqlUtilities.TableTupleComparison(leftTableName, foreignKey.FromColumns, rightTableName, foreignKey.ToColumns, dataHelper, SqlUtilities.ComparisonType.Equal);
            deleteSql.Append(subQueryComparison);

            // Wrap up the NOT EXISTS clause and run it.
            deleteSql.Append(@"
                    )");

            return dataHelper.ExecuteSQLNonQuery(deleteSql.ToString(), new ArrayList());
        }
    }
}
