/*
 * Compares the target database schema with the canonical SchemaInfo.Current definition and stops
 * the upgrade for each mismatch found. Execute gathers messages from the table audit and the
 * foreign-key audit into one list, then passes each to StopForError with a hint to re-run the
 * upgrade. AuditTables checks that each selected table exists and hands it to AuditTable, which
 * compares columns, primary key and indexes. Extra columns, indexes and foreign keys are detected
 * by count: the actual count plus the missing count exceeds the canonical count.
 */
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class SchemaAuditPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SchemaAuditPhase));

        #region implementation of IUpgradePhase

        public string Name
        {
            get { return "Schema Audit"; }
        }

        public void Execute()
        {
            // Both audits finish before any error is raised, so all findings from tables and
            // foreign keys are in the list.
            IList<string> errors = new List<string>();
            AuditTables(UpgradeFacilities.Instance.Target, errors);
            AuditForeignKeys(UpgradeFacilities.Instance.Target, errors);

            foreach (var error in errors)
            {
                UpgradeFacilities.Instance.StopForError(error + " " +
                                                        "This can likely be resolved by re-running the installer/upgrade tool in upgrade mode.");
            }
        }

        private static void AuditTables(UpgradeEnvironment env, IList<string> errors)
        {
            foreach (var ideal in SchemaInfo.Current.Tables)
            {
                // Tables rejected by ShouldUpgradeTable are neither required to exist nor
                // compared.
                if (SingleSchemaUpgradeHelper.ShouldUpgradeTable(ideal.Name))
                {
                    var actualSchema = env.ForTable(ideal).ActualSchema;
                    if (!actualSchema.HasTable(ideal.Name))
                    {
                        // A missing table gives a single error and skips its column, key and index
                        // checks.
                        errors.Add("Target schema is missing table " + ideal.Name + ".");
                    }
                    else
                    {
                        var actual = actualSchema.GetTable(ideal.Name);
                        AuditTable(ideal, actual, errors);
                    }
                }
            }
        }

        private static void AuditTable(TableInfo ideal, TableInfo actual, IList<string> errors)
        {
            // Counts canonical columns that are absent from the actual table, for the extra-column
            // test below.
            var missingColumns = 0;
            foreach (var idealColumn in ideal.OrderedColumns)
            {
                if (!actual.HasColumn(idealColumn.Name))
                {
                    errors.Add("Table " + ideal.Name + " in target schema is missing column " + idealColumn.Name + ".");
                    missingColumns++;
                }
                else if(!idealColumn.Equals(actual.GetColumn(idealColumn.Name)))
                {
                    // we post-process to convert NVARCHAR columns (int server db columns)
                    // into VARCHAR columns for mysql, so we must accomodate the mismatch here
                    if (actual.GetColumn(idealColumn.Name).ParamType.Equals(SPParamType.NVARCHAR) &&
                        idealColumn.ParamType.Equals(SPParamType.VARCHAR) &&
                        UpgradeFacilities.Instance.Target.IsMySQL)
                    {
                        // This mismatch is only logged. Any other column difference, or this one
                        // on a non-MySQL target, becomes an error.
                        Logger.Info(ideal.Name + "." + idealColumn.Name + " was not converted from an Engine " +
                                    SPParamType.NVARCHAR + " to a " + SPParamType.VARCHAR);
                    }
                    else
                    {
                        errors.Add("Column " + idealColumn.Name + " of table " + ideal.Name +
                                   " in target schema does not match canonical definition. Found `" +
                                   actual.GetColumn(idealColumn.Name) + "`; expected `" + idealColumn + "`.");
                    }
                }
            }

            // the set of elements in actual.Columns must be a subset of the ideal's columns. If
            // it's somehow not, we've got some unexpected columns
            if (actual.OrderedColumns.Count + missingColumns > ideal.OrderedColumns.Count)
            {
                // Reached when the counts cannot add up without extras. For example, 5 canonical
                // columns, 5 actual and 1 missing gives 5 + 1 > 5, so at least one actual column
                // is unrecognized.
                var extraColumns = new StringBuilder();
                foreach (var actualColumn in actual.OrderedColumns)
                {
                    if (!ideal.OrderedColumns.Contains(actualColumn))
                    {
                        if (extraColumns.Length > 0)
                        {
                            extraColumns.Append(", ");
                        }
                        extraColumns.Append(actualColumn.ToString());
                    }
                }
                errors.Add("Table " + ideal.Name + " in target schema has unrecognized columns: " + extraColumns.ToString());
            }
            // No canonical key but an actual key is an error. A canonical key must exist and have
            // the same column list. Two missing keys are fine.
            if (ideal.PrimaryKey == null && actual.PrimaryKey != null)
            {
                errors.Add("Table " + ideal.Name + " in target schema has an unrecognized primary key.");
            }
            else if (ideal.PrimaryKey != null)
            {
                if (actual.PrimaryKey == null)
                {
                    errors.Add("Table " + ideal.Name + " in target schema is missing its primary key.");
                }
                else if (!ideal.PrimaryKey.ColumnsEqual(actual.PrimaryKey.Columns))
                {
                    errors.Add("Primary key of table " + ideal.Name + " in target schema has an unexpected column list.");
                }
            }

            // Uses the same count pattern as columns. Extra indexes get one general message, not a
            // list of names.
            var missingIndices = 0;
            foreach (var idealIndex in ideal.Indices)
            {
                if (!actual.HasIndex(idealIndex.Name))
                {
                    errors.Add("Table " + ideal.Name + " in target schema is missing index " + idealIndex.Name + ".");
                    missingIndices++;
                }
                else if(!idealIndex.Equals(actual.GetIndex(idealIndex.Name)))
                {
                    errors.Add("Index " + idealIndex.Name + " on table " + ideal.Name +
                               " in target schema does not match expected definition.");
                }
            }

            // For example, 3 canonical indexes, 1 missing and 3 actual gives 4 > 3, so at least
            // one index is unexpected.
            if (actual.Indices.Count + missingIndices > ideal.Indices.Count)
            {
                errors.Add("Table " + ideal.Name + " in target schema has more indices than expected");
            }
        }

        private static void AuditForeignKeys(UpgradeEnvironment env, IList<string> errors)
        {
            var missingDefs = 0;
            foreach (var idealKey in SchemaInfo.Current.ForeignKeys)
            {
                // The key is selected by its FromTable, but lines below look it up in the
                // environment of its ToTable.
                if (SingleSchemaUpgradeHelper.ShouldUpgradeTable(idealKey.FromTable))
                {
                    if (!env.ForTable(idealKey.ToTable).ActualSchema.HasForeignKey(idealKey.Name))
                    {
                        errors.Add("Target schema is missing foreign key " + idealKey.Name + ".");
                        missingDefs++;
                    }
                    else if (!idealKey.Equals(env.ForTable(idealKey.ToTable).ActualSchema.GetForeignKey(idealKey.Name))
                    )
                    {
                        errors.Add("Foreign key " + idealKey.Name + " in target schema has an unexpected definition.");
                    }
                }
            }
            // The canonical total includes keys skipped by ShouldUpgradeTable. For example, 10
            // canonical, 2 missing and 9 actual gives 11 > 10, so extras are reported.
            if (env.ActualForeignKeys.Count + missingDefs > SchemaInfo.Current.ForeignKeys.Count)
            {
                errors.Add("Target schema has more foreign keys than would be expected.");
            }
        }
        #endregion
    }
}
