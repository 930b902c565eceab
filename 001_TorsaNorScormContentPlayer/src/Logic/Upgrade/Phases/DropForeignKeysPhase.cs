/*
 * Drops foreign keys from the target system and tenant schemas when they don't match the ideal
 * schema or must be dropped before the upgrade. Execute handles the system environment first and
 * then the tenant one, each only if that schema is being upgraded, and passes both the same set of
 * dropped keys. For a single database, that set stops a key that both environments report from
 * being dropped twice. Each dropped key is also removed from the environment's ActualSchema, so
 * later HasForeignKey checks report it missing.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using System.Collections.Generic;
    using DataAccess.Schema;
    using Logging;

    /// <summary>
    /// This iterates over all foreign keys in the target schemas and drops
    /// those that must be dropped before the upgrade.
    /// </summary>
    public class DropForeignKeysPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DropForeignKeysPhase));

        public string Name => "Drop the necessary foreign keys";

        public void Execute()
        {
            // Shared by both Drop calls; it is filled only when the target is a single database.
            ICollection<ForeignKeyInfo> seen = new HashSet<ForeignKeyInfo>();
            if (SingleSchemaUpgradeHelper.ShouldUpgradeSystemSchema)
            {
                Drop(UpgradeFacilities.Instance.Target.System, seen, UpgradeFacilities.Instance.Target.IsSingleDb);
            }

            if (SingleSchemaUpgradeHelper.ShouldUpgradeTenantSchema)
            {
                Drop(UpgradeFacilities.Instance.Target.Tenant, seen, UpgradeFacilities.Instance.Target.IsSingleDb);
            }
        }

        private static void Drop(SchemaUpgradeEnvironment environment, ICollection<ForeignKeyInfo> seen, bool isSingleDb)
        {
            // Keyed by name; Dictionary.Add throws if two ideal foreign keys share a name.
            IDictionary<string, ForeignKeyInfo> idealForeignKeys = new Dictionary<string, ForeignKeyInfo>();
            foreach (ForeignKeyInfo idealFK in SchemaInfo.Current.ForeignKeys)
            {
                idealForeignKeys.Add(idealFK.Name, idealFK);
            }

            foreach (ForeignKeyInfo actualFK in environment.ActualSchema.ForeignKeys)
            {
                // A key missing from the ideal schema yields null, which ForeignKeyShouldBeDropped
                // treats as a reason to drop it.
                ForeignKeyInfo idealFK = idealForeignKeys.ContainsKey(actualFK.Name) ? idealForeignKeys[actualFK.Name] : null;

                // With separate databases each environment has its own keys, so the seen check is
                // skipped.
                if (!seen.Contains(actualFK) || !isSingleDb)
                {
                    if (ForeignKeyShouldBeDropped(actualFK, idealFK, UpgradeFacilities.Instance.ErasableTables, UpgradeFacilities.Instance.InPlaceRowCopyTables))
                    {
                        environment.CreateDdlExecutor().DropForeignKey(actualFK);
                        environment.ActualSchema.RemoveForeignKey(actualFK.Name);
                        if (isSingleDb)
                        {
                            seen.Add(actualFK);
                        }
                    }
                }
            }
        }

        private static bool ForeignKeyShouldBeDropped(ForeignKeyInfo actualFK, ForeignKeyInfo idealFK, ICollection<string> erasableTables, ICollection<string> inPlaceCopyTables)
        {
            // The tests short-circuit from left to right. The idealFK == null test comes before
            // any use of idealFK's columns, so the column checks run only for keys found in the
            // ideal schema. A key is dropped if it touches an erasable table, is missing from or
            // differs from the ideal, has changed columns on either side, points to a table copied
            // in place, or has a backing index that will change.
            return erasableTables.Contains(actualFK.ToTable) ||
                   erasableTables.Contains(actualFK.FromTable) ||
                   idealFK == null ||
                   !actualFK.Equals(idealFK) ||
                   FKColumnsAreDifferent(actualFK.FromTable, actualFK.FromColumns, idealFK.FromColumns) ||
                   FKColumnsAreDifferent(actualFK.ToTable, actualFK.ToColumns, idealFK.ToColumns) ||
                   inPlaceCopyTables.Contains(actualFK.ToTable) ||
                   FKIndexWillChange(actualFK.FromTable, actualFK.Name, actualFK.FromColumns);
        }

        private static bool FKColumnsAreDifferent(string tableName, IList<string> actualColumns, IList<string> idealColumns)
        {
            // Columns are looked up by name in the combined target schema and in the ideal schema.
            // A changed column in the referenced table also causes the drop.
            TableInfo actualTable = UpgradeFacilities.Instance.Target.CombinedSchema.GetTable(tableName);
            TableInfo idealTable = SchemaInfo.Current.GetTable(tableName);

            foreach (string column in actualColumns)
            {
                ColumnInfo actualColumn = actualTable.GetColumn(column);
                ColumnInfo idealColumn = idealTable.GetColumn(column);

                if (!actualColumn.Equals(idealColumn))
                    return true;
            }

            return false;
        }
        // An index will change only occur when the table engine is MySQL AND the index was created implicitly by MySQL due an existing Foreign Key
        // In this case, the index will already exist and will have the same name as the columns.  Versions from "Engine" or "LWS" will have a custom name instead.
        private static bool FKIndexWillChange(string tableName, string fkName, IList<string> fkColumns)
        {
            // Only a MySQL target is checked; for any other target this returns false.
            if (UpgradeFacilities.Instance.Target.IsMySQL)
            {
                TableInfo actualTable = UpgradeFacilities.Instance.Target.CombinedSchema.GetTable(tableName);
                TableInfo idealTable = SchemaInfo.Current.GetTable(tableName);

                IList<IndexInfo> actualIndexes = actualTable.Indices;
                int countIdealTableHasIndex = 0;
                int countIndexIsChanging = 0;
                IList<string> changingIndexes = new List<string>();
                for(int i = 0; i < actualIndexes.Count; i++)
                {
                    // An index is counted only if its columns match the key's columns under
                    // ColumnsEqual with true and the ideal table has an index of the same name. It
                    // counts as changing when its ideal columns differ under ColumnsEqual with
                    // false.
                    bool indexHasTheSameColumns = actualIndexes[i].ColumnsEqual(fkColumns, true);
                    bool idealTableHasIndex = idealTable.HasIndex(actualIndexes[i].Name);

                    if (indexHasTheSameColumns)
                    {
                        if(idealTableHasIndex)
                        {
                            countIdealTableHasIndex++;
                            IndexInfo idealIndex = idealTable.GetIndex(actualIndexes[i].Name);
                            bool columnsAreEqual = actualIndexes[i].ColumnsEqual(idealIndex.Columns, false);
                            if (!columnsAreEqual)
                            {
                                changingIndexes.Add(actualIndexes[i].Name);
                                countIndexIsChanging++;
                            }

                        }
                    }
                    
                }
                // The key is dropped only when at least one such index exists and every one of
                // them is changing. For example, two matching indexes with one changing give 1 !=
                // 2, so the key is kept.
                if (countIndexIsChanging > 0 && countIndexIsChanging == countIdealTableHasIndex)
                {
                    Logger.Info("Indices " + string.Join(",", changingIndexes) + " will change. Drop foreign key " + fkName);
                    return true;
                }
            }
            return false;
        }
    }
}
