/*
 * Brings back tables that exist only under their renamed-copy name, by renaming the copy back to
 * the canonical name. It checks each canonical table that this run upgrades locally and that
 * passes ShouldUpgradeTable. If the source schema lacks the table but the DDL executor's
 * renamed-copy name exists, the copy is renamed back. The table is then added to the cached actual
 * schema.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    
    public class RepairOrphanedRenamedCopies: IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TransformTablesPhase));

        #region implementation of IUpgradePhase

        public string Name
        {
            get
            {
                return "Repair Orphaned Renamed Copies";
            }
        }

        public void Execute()
        {
            foreach (var ideal in SchemaInfo.Current.Tables)
            {
                if (UpgradeFacilities.Instance.IsLocalUpgrade(ideal.IsSystemTable) && SingleSchemaUpgradeHelper.ShouldUpgradeTable(ideal.Name))
                {
                    var envrionment = UpgradeFacilities.Instance.Source.ForTable(ideal);
                    // Only tables missing from the source are candidates. An existing table is
                    // left alone even if a copy with the renamed name also exists.
                    if (!envrionment.ActualSchema.HasTable(ideal.Name))
                    {
                        var schemaDiscoverer = envrionment.CreateSchemaDiscoverer();
                        var ddlExecutor = envrionment.CreateDdlExecutor();
                        // The copy's name comes from the same DDL executor that later renames it,
                        // so the lookup and the rename use the same naming scheme.
                        var copyName = ddlExecutor.GetRenamedCopyName(ideal.Name);
                        if (schemaDiscoverer.DoesTableExist(copyName))
                        {
                            Logger.WarningFormat("Found orphaned rename-copy {0}; renaming to {1}", copyName, ideal.Name);
                            // Only the copy's name is known here, so a bare TableInfo built from
                            // that name stands for the copy in RenameTable.
                            var placeholder = new TableInfo(copyName);
                            // if this fails, risk of data corruption is too high, so
                            // let it die
                            ddlExecutor.RenameTable(placeholder, ideal.Name);
                            // Records the renamed table in the cached schema using the canonical
                            // definition. Without this, later HasTable checks would still report
                            // the table missing.
                            envrionment.ActualSchema.AddTable(new TableInfo(ideal));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
