/*
 * Carries what migration conditions inspect: the source table and, in the full form, the target
 * column and the already-upgrading and deferred flags.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class MigrationContext
    {
        /// <summary>
        /// Table-only form: the other three members stay null, so conditions that read the flags
        /// throw when given this context.
        /// </summary>
        public MigrationContext(TableInfo sourceTable)
        {
            if(sourceTable == null)
                throw new ArgumentNullException("sourceTable");
            SourceTable = sourceTable;
            TargetColumn = null;
            AlreadyUpgrading = null;
            DeferredProcessing = null;
        }

        /// <summary>
        /// Full form: the column is required, and both flags are wrapped in NullableBoolean so
        /// conditions can read them.
        /// </summary>
        public MigrationContext(TableInfo sourceTable, ColumnInfo targetColumn, bool alreadyUpgrading, bool deferred)
            : this( sourceTable )
        {
            if (targetColumn == null) throw new ArgumentNullException("targetColumn");
            TargetColumn = targetColumn;
            AlreadyUpgrading = new NullableBoolean(alreadyUpgrading);
            DeferredProcessing = new NullableBoolean(deferred);
        }

        public TableInfo SourceTable { get; private set; }

        public ColumnInfo TargetColumn { get; private set; }

        public NullableBoolean AlreadyUpgrading { get; private set; }

        public NullableBoolean DeferredProcessing { get; private set; }

    }
}
