/*
 * Decides where the external key columns for the Registration and Package tables come from. When
 * the ideal schema already has API tables and columns, Execute only checks that the configuration
 * does not disable API integration or list its own key columns, and stops the upgrade if it does.
 * Otherwise it builds an ExternalKeyColumnDiscoverer for each table. The discoverer adds the
 * configured columns and a named index over the leading, configured and trailing columns to the
 * TableInfo that SchemaInfo.Current.GetTable returns.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using System;
    using System.Collections.Generic;
    using Configuration;
    using DataAccess.Schema;
    using Logging;

    public class DefineExternalKeysPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DefineExternalKeysPhase));

        public string Name => "Define External Keys";

        public void Execute()
        {
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            if (SchemaInfo.Current.HasApiTablesAndColumns)
            {
                Logger.Info("Using built-in external keys.");
                // Built-in columns and configured key columns exclude each other. The upgrade
                // stops if IncludeApiIntegration is false or if either explicit column list is
                // non-empty.
                if (!upgradeSettings.IncludeApiIntegration || upgradeSettings.ExternalPackageKeyColumns.Length > 0 || upgradeSettings.ExternalRegistrationKeyColumns.Length > 0)
                {
                    UpgradeFacilities.Instance.StopForError("Got {0} = false, and {1} and/or {2} in configuration, but upgrade is configured to use built-in integration columns. This should never happen; please report this to Cyririo support.", "IncludeApiIntegration", "ExternalPackageKeyColumns", "ExternalRegistrationKeyColumns");
                }
                
            }
            else
            {
                // The two calls differ only in their trailing index column. For example, the
                // Registration call targets table ScormRegistration with index
                // ExternalRegistrationId ending in instance_id.
                AddIntegrationColumnsToTargetSchema("Registration", "instance_id", upgradeSettings.ExternalRegistrationKeyColumns);
                AddIntegrationColumnsToTargetSchema("Package", "version_id", upgradeSettings.ExternalPackageKeyColumns);
            }
        }

        private static void AddIntegrationColumnsToTargetSchema(string tableKey, string extraIndexColumn, string[] explicitColumns)
        {
            string engineTableName = "Scorm" + tableKey;
            SchemaInfo engineTenantSchema = UpgradeFacilities.Instance.Source.Tenant.ActualSchema;

            ExternalKeyColumnDiscoverer columnDiscoverer = new ExternalKeyColumnDiscoverer("External" + tableKey + "Id");
            columnDiscoverer.LeadingColumns.Add("engine_tenant_id");
            columnDiscoverer.TrailingColumns.Add(extraIndexColumn);
            foreach (string columnString in explicitColumns)
            {
                // Each configured string becomes a column definition, which
                // AddExplicitColumnsToTarget later adds to the ideal table.
                columnDiscoverer.ExplicitColumns.Add(ColumnInfo.FromString(columnString));
            }
            
            // The source tenant schema may not contain the table yet; in that case null is passed
            // as the actual table.
            TableInfo actualTable = engineTenantSchema.HasTable(engineTableName) ? engineTenantSchema.GetTable(engineTableName) : null;
            TableInfo idealTable = SchemaInfo.Current.GetTable(engineTableName);

            columnDiscoverer.AddIntegrationColumnsToTarget(actualTable, idealTable);
        }
    }
    
    /// <summary>
    /// Holds the column lists for one named external key index. Callers fill LeadingColumns,
    /// ExplicitColumns and TrailingColumns before calling AddIntegrationColumnsToTarget. The
    /// index's column order follows the order of those lists.
    /// </summary>
    public class ExternalKeyColumnDiscoverer
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ExternalKeyColumnDiscoverer));

        public ExternalKeyColumnDiscoverer(string externalKeyIndexName)
        {
            ExternalKeyIndexName = externalKeyIndexName;
            LeadingColumns = new List<string>();
            TrailingColumns = new List<string>();
            ExplicitColumns = new List<ColumnInfo>();
        }

        public string ExternalKeyIndexName { get; private set; }
        public IList<string> LeadingColumns { get; private set; }
        public IList<string> TrailingColumns { get; private set; }
        public IList<ColumnInfo> ExplicitColumns { get; private set; }

        /// <summary>
        /// Returns the source columns, in OrderedColumns order, whose names the ideal target table
        /// lacks. The list is empty when every column is known.
        /// </summary>
        public static IList<ColumnInfo> GetUnrecognizedColumns(TableInfo actualSource, TableInfo idealTarget)
        {
            IList<ColumnInfo> unrecognizedColumns = new List<ColumnInfo>();
            foreach (ColumnInfo actualColumn in actualSource.OrderedColumns)
            {
                if (!idealTarget.HasColumn(actualColumn.Name))
                {
                    unrecognizedColumns.Add(actualColumn);
                }
            }
            return unrecognizedColumns;
        }


        /// <summary>
        /// Adds each configured column that the table lacks. A same-named existing column must
        /// equal the configured one, or an exception is thrown. Columns processed before the
        /// conflict stay added.
        /// </summary>
        private void AddExplicitColumnsToTarget(TableInfo target)
        {
            foreach (ColumnInfo explicitColumn in ExplicitColumns)
            {
                if (!target.HasColumn(explicitColumn.Name))
                {
                    Logger.InfoFormat("Adding configured column {0} to target table {1}.", explicitColumn, target.Name);
                    target.AddColumn(explicitColumn);
                }
                else
                {
                    ColumnInfo existingColumn = target.GetColumn(explicitColumn.Name);
                    if (!explicitColumn.Equals(existingColumn))
                    {
                        throw new Exception(String.Format("Found existing column {0} that conflicts with configured column {1} on {2}", existingColumn, explicitColumn, target.Name));
                    }
                }
            }
        }

        public void AddIntegrationColumnsToTarget(TableInfo actualSource, TableInfo idealTarget)
        {
            // The index is built up in a fixed order: leading columns first, then configured
            // columns, then trailing columns.
            IndexInfo columnsForExternalKeyIndex = new IndexInfo(ExternalKeyIndexName, true);

            foreach (string leadingColumn in LeadingColumns)
            {
                columnsForExternalKeyIndex.AddColumn(leadingColumn);
            }

            // Configured columns are put on the table before the index is checked, so every
            // explicit column the index names exists on the table.
            AddExplicitColumnsToTarget(idealTarget);
            foreach (ColumnInfo processedExplicitColumn in ExplicitColumns)
            {
                // Explicit columns that are already leading or trailing are skipped, so no column
                // appears twice. For example, leading engine_tenant_id, explicit ext_id and
                // trailing instance_id give (engine_tenant_id, ext_id, instance_id).
                if (!LeadingColumns.Contains(processedExplicitColumn.Name) && !TrailingColumns.Contains(processedExplicitColumn.Name))
                {
                    columnsForExternalKeyIndex.AddColumn(processedExplicitColumn.Name);
                }
            }

            foreach (string trailingColumn in TrailingColumns)
            {
                columnsForExternalKeyIndex.AddColumn(trailingColumn);
            }

            // An equal index with the same name is accepted, so running again with the same
            // configuration changes nothing. A different index with that name throws instead of
            // being replaced.
            if (idealTarget.HasIndex(columnsForExternalKeyIndex.Name))
            {
                IndexInfo actualIndex = idealTarget.GetIndex(columnsForExternalKeyIndex.Name);
                if (!columnsForExternalKeyIndex.Equals(actualIndex))
                {
                    throw new Exception("Found existing index `" + actualIndex + "`; could not add configured index `" + columnsForExternalKeyIndex + "`");
                }
            }
            else
            {
                Logger.InfoFormat("Adding external key index to target table {0}: {1}", idealTarget.Name, columnsForExternalKeyIndex);
                idealTarget.AddIndex(columnsForExternalKeyIndex);
            }

        }
    }
}
