/*
 * Upgrade phase that makes sure the target system database has an UpgradeProgress table matching
 * the current schema definition. A missing table is created and also recorded in the cached actual
 * schema. An existing table is transformed in place when the DDL executor allows it; otherwise it
 * is dropped and recreated, which discards any progress rows it held.
 */
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class BootstrapProgressTablePhase
        : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (BootstrapProgressTablePhase));

        public string Name
        {
            get { return "Bootstrap Progress Tracking"; }
        }

        public void Execute()
        {
            var progressTable = SchemaInfo.Current.GetTable("UpgradeProgress");
            SchemaUpgradeEnvironment target = UpgradeFacilities.Instance.Target.System;
            DdlExecutor executor = target.CreateDdlExecutor();

            bool exists = target.ActualSchema.HasTable(progressTable.Name);
            if (!exists)
            {
                Logger.InfoFormat("Did not find upgrade progress table. Creating one now...");
                executor.CreateTable(progressTable);
                // Registering a copy of the definition lets later HasTable and GetTable calls on
                // this cached schema find the new table.
                target.ActualSchema.AddTable(new TableInfo(progressTable));
            }
            else
            {
                TableInfo table = target.ActualSchema.GetTable("UpgradeProgress");
                if (executor.CanTransform(table, progressTable))
                {
                    Logger.Debug("Updating progress table to match modern format");
                    executor.IncrementalTransform(table, progressTable);
                }
                else
                {
                    Logger.Warning("Found progress table, but could not update it to the " +
                                   "latest version. Dropping the table and re-creating it.");

                    // The drop comes before the create because both use the same table name.
                    executor.DropTable(table);
                    executor.CreateTable(progressTable);
                }
            }
        }
    }
}
