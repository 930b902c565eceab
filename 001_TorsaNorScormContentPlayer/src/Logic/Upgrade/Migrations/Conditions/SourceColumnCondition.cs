/*
 * Matches when the source table has the named column and, if a type was given, when that column
 * has that type.
 */
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    /// <summary>
    /// Matches the condition where the specified column exists in the source table.
    /// </summary>
    public class SourceColumnCondition : IMigrationCondition
    {
        /// <summary>
        /// A type of SPParamType.INVALID means no type check.
        /// </summary>
        public SourceColumnCondition(string sourceColumnName, SPParamType columnType)
        {
            ColumnName = sourceColumnName;
            ColumnType = columnType;
        }

        /// <summary>
        /// Name-only form: passes INVALID, so only the column's presence is tested.
        /// </summary>
        public SourceColumnCondition(string sourceColumnName)
            : this(sourceColumnName, DataHelp.SPParamType.INVALID) { }
        /// <summary>
        /// Copy constructor; ColumnType stays settable, so the copy's type can change without
        /// touching the original.
        /// </summary>
        public SourceColumnCondition(SourceColumnCondition condition)
            : this(condition.ColumnName, condition.ColumnType) { }

        public string ColumnName { get; private set; }

        public SPParamType ColumnType { get; set; }

        private bool ShouldCheckColumnType { get { return !(ColumnType == SPParamType.INVALID); } }

        /// <summary>
        /// Gives "ToColumn (x)" without a type and "ToColumn (x, &lt;type&gt;)" with one.
        /// </summary>
        public string ConditionName
        {
            get
            {
                string name = "ToColumn (" + ColumnName;
                if (ShouldCheckColumnType) name += ", " + ColumnType;
                return name + ")";
            }
        }

        /// <summary>
        /// The type is read only after HasColumn succeeds, so GetColumn is not called for a missing
        /// column.
        /// </summary>
        public bool Match(MigrationContext migrationContext)
        {
            return migrationContext.SourceTable.HasColumn(ColumnName)
                && (!ShouldCheckColumnType || migrationContext.SourceTable.GetColumn(ColumnName).ParamType == ColumnType);
        }
    }
}
