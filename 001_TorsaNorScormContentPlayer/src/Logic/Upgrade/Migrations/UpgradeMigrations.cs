/*
 * Holds per-table migration rules, keyed case-insensitively, plus one default rule set, and
 * answers questions for the upgrade. Erase and custom-row-copy checks apply only to tables that
 * have their own rules and only when the actual source schema contains that table. Column
 * conversions are chosen for each column of the current target schema: the table's own rules are
 * tried first, then the defaults, so a table rule overrides a default one.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
    public class UpgradeMigrations
    {
        private static readonly ILogger Logger =
            LoggingFacade.GetLogger(typeof(UpgradeMigrations));

        private readonly IDictionary<string, TableRules> tableRules
            = new Dictionary<string, TableRules>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Starts as an empty TableRules until SetDefaultRules replaces it.
        /// </summary>
        private TableRules defaultRules = new TableRules();

        public UpgradeMigrations() { }

        public void AddTableRules(string tableName, TableRules rules)
        {
            // Checks run in a fixed order: name, then duplicate, then null rules. A duplicate name
            // with null rules therefore reports the duplicate.
            if(string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }

            if(tableRules.ContainsKey(tableName))
            {
                throw new ArgumentException("already have table " + tableName, "tableName");
            }

            if(rules == null)
            {
                throw new ArgumentNullException("rules");
            }

            tableRules.Add(tableName, rules);
        }

        public void SetDefaultRules(TableRules rules)
        {
            if(rules == null)
            {
                throw new ArgumentNullException("rules");
            }

            defaultRules = rules;
        }

        public bool ShouldTableBeErased(string tableName)
        {
            if (!tableRules.ContainsKey(tableName))
            {
                return false;
            }

            // The source schema is resolved per table through UpgradeFacilities, which must
            // already be set up.
            SchemaInfo sourceSchema = UpgradeFacilities.Instance.Source.ForTable(tableName).ActualSchema;

            if(!sourceSchema.HasTable(tableName)) {
                return false;
            }

            TableInfo sourceTable = sourceSchema.GetTable(tableName);

            return tableRules[tableName].ShouldErase(sourceTable);
        }

        public bool ShouldTableBeCustomRowCopied(string tableName)
        {
            if (!tableRules.ContainsKey(tableName))
            {
                return false;
            }

            SchemaInfo sourceSchema = UpgradeFacilities.Instance.Source.ForTable(tableName).ActualSchema;

            if(!sourceSchema.HasTable(tableName)) {
                return false;
            }

            TableInfo sourceTable = sourceSchema.GetTable(tableName);

            return tableRules[tableName].ShouldCustomRowCopy(sourceTable);
        }

        public bool TableHasRequiredConversions(string tableName, bool deferred)
        {
            TableInfo targetTable = SchemaInfo.Current.GetTable(tableName);

            // Passes includeOptional false, so only non-optional conversions count, and the loop
            // returns on the first column that has one.
            foreach (var targetColumn in targetTable.OrderedColumns)
            {
                if(GetFirstMatch(tableName, targetColumn, deferred, false) != null)
                {
                    return true;
                }
            }

            return false;
        }

        public TableMigrations DetermineTableConversions(string tableName, bool deferred) {

            TableInfo targetTable = SchemaInfo.Current.GetTable(tableName);

            var result = new TableMigrations(targetTable, deferred);

            foreach (var targetColumn in targetTable.OrderedColumns)
            {
                // Unlike the check above, optional conversions are included when building the
                // actual migration set.
                var match = GetFirstMatch(tableName, targetColumn, deferred, true);
                if(match != null)
                {
                    result.RegisterMigration(targetColumn.Name, match);
                    Logger.DebugFormat("Found conversion for {0}.{1}: {2}",tableName, targetColumn, match);
                }
                else
                {
                    Logger.DebugFormat("Found no conversions for {0}.{1}", tableName, targetColumn);
                }
            }

            return result;
        }


        private ColumnMigration GetFirstMatch(string tableName, ColumnInfo targetColumn, bool isDeferredProcessing, bool includeOptional)
        {
            Logger.DebugFormat("Checking for conversions for {0}.{1}. Deferred: {2}; IncludeOptional: {3}", tableName, targetColumn.Name, isDeferredProcessing, includeOptional);
            
            // Deferred processing takes the source table from the current schema rather than the
            // actual source schema.
            var scriptedSchema = isDeferredProcessing ? SchemaInfo.Current : UpgradeFacilities.Instance.Source.ForTable(tableName).ActualSchema;
            TableInfo sourceTable = scriptedSchema.GetTable(tableName);

            // A table without its own rules gets an empty TableRules, so the lookup falls through
            // to the defaults.
            TableRules customRules = tableRules.ContainsKey(tableName) ? tableRules[tableName] : new TableRules();
            ColumnMigration customMigration = customRules.FirstMatchingConversion(sourceTable, targetColumn, includeOptional, isDeferredProcessing);

            if(customMigration != null)
            {
                return customMigration;
            }

            return defaultRules.FirstMatchingConversion(sourceTable, targetColumn, includeOptional, isDeferredProcessing);
        }
    }
}
