namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using DataAccess.Schema;
    using Configuration;
    using Logging;
    
    /// <summary>
    /// This phase drops any tables that aren't in the ideal schemas.  Since
    /// this is the last phase, an entire copy of the source database is 
    /// available, allowing rows or tables to be recovered later, if needed.
    /// </summary>
    public class DropObsoleteTablesPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(CommitRenamedCopiesPhase));

        public string Name => "Drop Obsolete Tables.";

        /// <summary>
        /// Tables are dropped only when DropObsoleteTables is set; otherwise the obsolete tables
        /// are kept.
        /// </summary>
        public void Execute()
        {
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            if (upgradeSettings.DropObsoleteTables) //Check for configuration
            {
                if (SingleSchemaUpgradeHelper.ShouldUpgradeSystemSchema)
                {
                    Execute(UpgradeFacilities.Instance.Target.System);
                }

                if (SingleSchemaUpgradeHelper.ShouldUpgradeTenantSchema)
                {
                    Execute(UpgradeFacilities.Instance.Target.Tenant);
                }
            } else {
                Logger.Info("Skipping drop operations for " + nameof(DropObsoleteTablesPhase) + " because DropObsoleteTablesEnabled was set to false");
            }
        }

        private static void Execute(SchemaUpgradeEnvironment env)
        {
            foreach (TableInfo t in env.ActualSchema.Tables)
            {
                // Any table absent from the current ideal schema is dropped, even when it is a
                // system table found in the tenant environment. Removal is by name only.
                if (!SchemaInfo.Current.HasTable(t.Name))
                {
                    Logger.InfoFormat("Dropping obsolete table {0}", t.Name);
                    env.CreateDdlExecutor().DropTable(t);
                }
            }
        }
    }
}
