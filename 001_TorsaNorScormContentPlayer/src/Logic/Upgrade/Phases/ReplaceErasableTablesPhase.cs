/*
 * Recreates each erasable table on the target from the canonical schema, so rows in these tables
 * are discarded, not carried over.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class ReplaceErasableTablesPhase : IUpgradePhase
    {
        #region Implementation of IUpgradePhase

        public string Name
        {
            get
            {
                return "Replace Erasable Tables";
            }
        }

        public void Execute()
        {
            foreach (var tableName in UpgradeFacilities.Instance.ErasableTables)
            {
                var environment = UpgradeFacilities.Instance.Target.ForTable(tableName);
                // The drop happens only when the table exists, so a target without it skips
                // straight to creation. The drop uses the actual table definition.
                if (environment.ActualSchema.HasTable(tableName))
                {
                    environment.CreateDdlExecutor().DropTable(environment.ActualSchema.GetTable(tableName));
                }
                // The table is created in every case, so it ends up empty and matching
                // SchemaInfo.Current.
                environment.CreateDdlExecutor().CreateTable(SchemaInfo.Current.GetTable(tableName));
            }
        }

        #endregion
    }
}
