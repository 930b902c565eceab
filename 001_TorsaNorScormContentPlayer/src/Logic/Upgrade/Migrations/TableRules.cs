/*
 * Holds the upgrade rules for one table: conditions that decide whether the table is erased,
 * conditions that decide whether its rows use a custom copy, and an ordered list of column
 * migrations. Callers register these first and then ask ShouldErase, ShouldCustomRowCopy or
 * FirstMatchingConversion while upgrading.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
    /// <summary>
    /// Defines a set of conversion rules for performing upgrades on a given table.
    /// </summary>
    public class TableRules
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (TableRules));
        
        /// <summary>
        /// The erase conditions are combined with OR, so any one of them matching is enough.
        /// </summary>
        private readonly OrMigrationCondition eraseCondition = new OrMigrationCondition();

        private readonly OrMigrationCondition customRowCopyCondition = new OrMigrationCondition();

        private readonly IList<ColumnMigration> columnMigrations = new List<ColumnMigration>();

        public TableRules()
        {
        }

        public void AddEraseCondition(IMigrationCondition condition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }
            eraseCondition.Conditions.Add(condition);
        }

        public bool ShouldErase(TableInfo sourceTable)
        {
            // Only the source table is put into the context, so erase conditions are judged
            // without a target column or upgrade mode.
            MigrationContext context = new MigrationContext(sourceTable);
            return eraseCondition.Match(context);
        }

        public void AddCustomRowCopyCondition(IMigrationCondition condition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }
            customRowCopyCondition.Conditions.Add(condition);
        }

        public bool ShouldCustomRowCopy(TableInfo sourceTable)
        {
            MigrationContext context = new MigrationContext(sourceTable);
            return customRowCopyCondition.Match(context);
        }

        public void AddColumnMigration(ColumnMigration migration)
        {
            if (migration == null)
            {
                throw new ArgumentNullException("migration");
            }
            columnMigrations.Add(migration);
        }

        /// <summary>
        /// Migrations are tested in the order they were added, and the first match wins. A specific
        /// migration must therefore be added before a broader one that would also match. Returns
        /// null when none apply.
        /// </summary>
        public ColumnMigration FirstMatchingConversion(TableInfo sourceTable, ColumnInfo targetColumn,
            bool alreadyUpgrading, bool deferred)
        {
            foreach (ColumnMigration column in columnMigrations)
            {
                Logger.DebugFormat("Evaluating migration for {0}.{1}: {2}", sourceTable.Name, targetColumn.Name, column);
                if (column.DoesMigrationApply(sourceTable, targetColumn, alreadyUpgrading, deferred))
                {
                    return column;
                }
            }

            return null;
        }
    }
}
