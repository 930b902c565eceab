using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class TableIsMissingCondition : IMigrationCondition
    {
        private string tableName;
        public TableIsMissingCondition(string missingTable)
        {
            tableName = missingTable;
        }

        public string ConditionName
        {
            get { return "Table is Missing " + tableName; }
        }

        /// <summary>
        /// The result is true when the table is absent from the source schema, as ConditionName
        /// says.
        /// </summary>
        public bool Match(MigrationContext migrationContext)
        {

            return !UpgradeFacilities.Instance.Source.ForTable(tableName).ActualSchema.HasTable(tableName);
        }
    }
}
