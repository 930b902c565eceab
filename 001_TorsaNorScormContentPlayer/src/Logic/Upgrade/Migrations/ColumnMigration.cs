using System;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
    /// <summary>
    /// Defines a conversion from a source table column to a target instruction.
    /// </summary>
    public class ColumnMigration 
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ColumnMigration));
        
        /// <summary>
        /// All restrictions must match (logical AND) for the migration to apply.
        /// </summary>
        private readonly AndMigrationCondition condition = new AndMigrationCondition();

        /// <summary>
        /// FromColumn starts null and SkipIfNull starts false. Whoever builds the migration sets
        /// them after construction.
        /// </summary>
        public ColumnMigration(IColumnMigrationStrategy strategy)
        {
            if (strategy == null)
            {
                throw new ArgumentNullException("strategy");
            }

            Implementation = strategy;
            FromColumn = null;
        }

        public string FromColumn { get; set; }

        public IColumnMigrationStrategy Implementation { get; private set; }

        /// <summary>
        /// Determines if the migration should be skipped if the source row value is null.
        /// </summary>
        public bool SkipIfNull { get; set; }

        /// <summary>
        /// Add a condition to be taken into account before applying the migration.
        /// </summary>
        public void AddRestriction(IMigrationCondition restriction)
        {
            if (restriction == null)
            {
                throw new ArgumentNullException("restriction");
            }

            condition.Conditions.Add(restriction);
        }

        /// <summary>
        /// Determines if the migration should be applied.
        /// </summary>
        /// <param name="sourceTable">The source table info.</param>
        /// <param name="targetColumn">The target column as from the target table info.</param>
        /// <param name="alreadyUpgrading">True if the upgrade is already in progress.</param>
        /// <param name="deferred">Indicates if it is a deferred upgrade.</param>
        /// <returns>True if this migration should be applied.</returns>
        public bool DoesMigrationApply(TableInfo sourceTable, ColumnInfo targetColumn, bool alreadyUpgrading,
            bool deferred)
        {
            // A fresh context is built per call, so the result depends only on these arguments and
            // the restrictions added so far.
            MigrationContext context = new MigrationContext(sourceTable, targetColumn, alreadyUpgrading, deferred);
            bool result = condition.Match(context);
            Logger.DebugFormat("Migration {0}: {1}", result ? "matched" : "did not match", condition.ConditionName);
            return result;
        }

        public override string ToString()
        {
            return "Source column: " + FromColumn + ", SkipIfNull: " + SkipIfNull + ", Restrictions" +
                   condition.ConditionName;
        }
    }
}
