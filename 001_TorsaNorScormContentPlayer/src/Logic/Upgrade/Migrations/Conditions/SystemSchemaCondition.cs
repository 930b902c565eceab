/*
 * Matches tables that the current schema marks as system tables, or as tenant tables when built
 * with false.
 */
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class SystemSchemaCondition : IMigrationCondition
    {
        public SystemSchemaCondition(bool isSystem)
        {
            IsSystem = isSystem;
        }
        public bool IsSystem { get; private set; }

        public string ConditionName
        {
            get { return IsSystem ? "IsSystem" : "IsTenant"; }
        }

        public bool Match(MigrationContext migrationContext)
        {
            string tableName = migrationContext.SourceTable.Name;
            // A table the current schema does not know matches neither form, whether IsSystem is
            // true or false.
            if (!SchemaInfo.Current.HasTable(tableName))
                return false;
            TableInfo sourceSchemaTable = SchemaInfo.Current.GetTable(tableName);
            return IsSystem == sourceSchemaTable.IsSystemTable;
        }
    }
}
