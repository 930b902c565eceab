/*
 * Upgrade phase that, for each table listed in InPlaceAlterTables, looks in the target database
 * for a table under the renamed-copy name the DDL executor would use and drops it if one is found.
 * Before the drop, that table's row-copy progress is cleared so progress tracking no longer refers
 * to the deleted copy.
 */
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class CleanupUnneededRenamedCopiesPhase
        : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(CommitRenamedCopiesPhase));
        
        public string Name
        {
            get { return "Cleanup Unnecessary Renamed Copies"; }
        }

        public void Execute()
        {
            foreach (string tableName in UpgradeFacilities.Instance.InPlaceAlterTables)
            {
                TableInfo table = SchemaInfo.Current.GetTable(tableName);
                var target = UpgradeFacilities.Instance.Target.ForTable(table);
                var executor = target.CreateDdlExecutor();
                var renamedCopy = executor.GetRenamedCopyName(table.Name);
                bool exists = target.CreateSchemaDiscoverer().DoesTableExist(renamedCopy);
                if (exists)
                {
                    Logger.WarningFormat("Found renamed copy of {0}, even though it can be upgraded in-place; deleting.",
                                         table.Name);
                    UpgradeFacilities.Instance.Progress.ClearProgress(UpgradeFacilities.RowCopyProgressId(table.Name));
                    // DropTable needs a TableInfo, so the current definition is copied and given
                    // the renamed-copy name, and the original definition stays unchanged.
                    var renamed = new TableInfo(table);
                    renamed.Name = renamedCopy;
                    executor.DropTable(renamed);
                }
            }
        }
    }
}
