using System;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    /// <summary>
    /// Matches the condition where the specified column does not exist in the source table.
    /// </summary>
    public class MissingSourceColumnCondition : IMigrationCondition
    {
        /// <summary>
        /// An empty name is rejected along with null, both as ArgumentNullException.
        /// </summary>
        public MissingSourceColumnCondition(string columnName)
        {
            if (String.IsNullOrEmpty(columnName)) throw new ArgumentNullException("columnName");
            ColumnName = columnName;
        }
        public string ColumnName { get; private set; }

        public string ConditionName
        {
            get { return "MissingFromColumn (" + ColumnName + ")"; }
        }

        /// <summary>
        /// The exact inverse of a SourceColumnCondition that has no type check.
        /// </summary>
        public bool Match(MigrationContext migrationContext)
        {
            return !migrationContext.SourceTable.HasColumn(ColumnName);
        }
    }
}
