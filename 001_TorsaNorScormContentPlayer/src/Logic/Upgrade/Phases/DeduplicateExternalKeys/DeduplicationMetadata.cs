/*
 * Builds per-table metadata for ScormPackage and ScormRegistration from the upgrade settings. Key
 * columns are checked against the source database's actual schema. Rows are turned into typed
 * SPParam lists for their external and primary keys.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    /// <summary>
    /// What the deduplication phase knows of a table whose external key may hold duplicates: the external key
    /// columns (the configured key columns plus the flag column), the flag column that tells a package version or
    /// a registration instance apart (and marks rows the row copy leaves out), the dependent table that decides
    /// which duplicate survives, and the configured SQL of the SQL mode (null when not configured).
    /// </summary>
    public class DeduplicationMetadata
    {
        private DeduplicationMetadata(string tableName, string flagColumn, int flagDeletedValue, string dependentTable,
                                      string[] configuredKeyColumns, string deduplicationQuery)
        {
            TableName = tableName;
            FlagColumn = flagColumn;
            FlagDeletedValue = flagDeletedValue;
            DependentTable = dependentTable;
            DeduplicationQuery = deduplicationQuery;

            // Column existence and parameter types below come from the source database, not from
            // the target schema.
            SourceDefinition = UpgradeFacilities.Instance.Source.ForTable(tableName).ActualSchema.GetTable(tableName);
            var keyColumns = new List<string>();
            // Configured columns missing from the source table are dropped without error, and a
            // null setting gives none. For example, configured ["a","b"] with only "a" in the
            // source table, plus version_id present, gives ["a","version_id"].
            foreach (string column in configuredKeyColumns ?? new string[0])
            {
                if (SourceDefinition.HasColumn(column))
                {
                    keyColumns.Add(column);
                }
            }
            // The flag column is appended last, and only if the source has it, so the key list can
            // end up empty.
            if (SourceDefinition.HasColumn(flagColumn))
            {
                keyColumns.Add(flagColumn);
            }
            SourceExternalKeyColumns = keyColumns;
        }

        /// <summary>
        /// Only these two table names are known, matched ignoring case; any other name throws
        /// ArgumentException.
        /// </summary>
        public static DeduplicationMetadata ForTable(string table)
        {
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            if (string.Equals(table, "ScormPackage", StringComparison.OrdinalIgnoreCase))
            {
                // The SQL is taken only when the setting was explicitly provided, so a default
                // query value is never used.
                return new DeduplicationMetadata("ScormPackage", "version_id", SkippedRows.DoNotCopyThisVersionId,
                    "ScormRegistration", settings.ExternalPackageKeyColumns,
                    settings.IsSettingProvided(GeneratedUpgradeConfigurationSettings.ScormPackageDeduplicationQuerySettingId)
                        ? settings.ScormPackageDeduplicationQuery : null);
            }
            if (string.Equals(table, "ScormRegistration", StringComparison.OrdinalIgnoreCase))
            {
                // No dependent table, so HasDependentTable is false for registrations.
                return new DeduplicationMetadata("ScormRegistration", "instance_id", SkippedRows.DoNotCopyThisInstanceId,
                    null, settings.ExternalRegistrationKeyColumns,
                    settings.IsSettingProvided(GeneratedUpgradeConfigurationSettings.ScormRegistrationDeduplicationQuerySettingId)
                        ? settings.ScormRegistrationDeduplicationQuery : null);
            }
            throw new ArgumentException("No external key deduplication is defined for table " + table, "table");
        }

        public string TableName { get; private set; }

        public TableInfo SourceDefinition { get; private set; }

        public IList<string> SourceExternalKeyColumns { get; private set; }

        public string FlagColumn { get; private set; }

        public int FlagDeletedValue { get; private set; }

        public string DependentTable { get; private set; }

        public bool HasDependentTable
        {
            get { return DependentTable != null; }
        }

        public string DeduplicationQuery { get; private set; }

        public List<SPParam> ExtractExternalKeyColumns(DbRow row)
        {
            return ExtractColumns(row, SourceExternalKeyColumns);
        }

        public List<SPParam> ExtractPrimaryKeyColumns(DbRow row)
        {
            return ExtractColumns(row, SourceDefinition.PrimaryKey.Columns);
        }

        /// <summary>
        /// Keeps the order of the given columns. Each value is typed by the source column's
        /// ParamType, so each column must exist both in the row and in SourceDefinition.
        /// </summary>
        private List<SPParam> ExtractColumns(DbRow row, IList<string> columns)
        {
            var result = new List<SPParam>();
            foreach (string column in columns)
            {
                result.Add(new UpgradeSPParam(column, row.GetObject(column),
                    SourceDefinition.GetColumn(column).TypeDefinition.ParamType));
            }
            return result;
        }
    }
}
