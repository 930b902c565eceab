/*
 * For each table chosen for in-place row copy, registers a mapping from its name to the
 * renamed-copy name the DDL executor supplies. If that copy is not yet in the database, it creates
 * the copy from the target schema definition.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class PrepareRenamedCopiesPhase : IUpgradePhase
    {
        public string Name {
            get { return "Prepare Renamed Copies"; }
        }

        public void Execute() {
            foreach (string tableName in UpgradeFacilities.Instance.InPlaceRowCopyTables) {
                TableInfo target = SchemaInfo.Current.GetTable(tableName);
                SchemaUpgradeEnvironment env = UpgradeFacilities.Instance.Target.ForTable(tableName);
                var ddlExecutor = env.CreateDdlExecutor();
                string newName = ddlExecutor.GetRenamedCopyName(tableName);
                // The mapping is registered whether or not the copy already exists, so later
                // phases resolve the new name either way.
                env.RegisterTableNameMapping(target.Name, newName);

                if (!env.CreateSchemaDiscoverer().DoesTableExist(newName)) {
                    Logger.InfoFormat("Preparing {0} for in-place copy upgrade", target.Name);
                    // Progress is cleared only when a fresh copy is created; an existing copy
                    // keeps its recorded row-copy progress.
                    UpgradeFacilities.Instance.Progress.ClearProgress(UpgradeFacilities.RowCopyProgressId(target.Name));
                    ddlExecutor.CreateRenamedCopy(target);
                }
            }
        }

		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(PrepareRenamedCopiesPhase));
    }
}
