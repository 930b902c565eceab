/*
 * For a single-tenant upgrade of tenant tables, this sets the tenant id as the default value for
 * the engine_tenant_id column on every non-system table. Execute reads the upgrade settings and
 * logs and returns unless both UpgradeTenantTables and IsSingleTenantUpgrade are on. It then
 * resolves the target tenant's id from its name and stores it on each table's column definition in
 * the shared SchemaInfo.Current.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class ApplyDefaultTenantSettingsPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ApplyDefaultTenantSettingsPhase));

        #region implementation of IUpgradePhase

        public string Name
        {
            get
            {
                return "Apply Default Tenant settings";
            }
        }

        public void Execute()
        {
            var upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            // Both checks must pass, so a multi-tenant run or a run that leaves tenant tables
            // alone changes no column defaults.
            if (!upgradeSettings.UpgradeTenantTables)
            {
                Logger.Info("Skipping applying default tenant settings for non-tenant upgrade.");
                return;
            }

            if (!upgradeSettings.IsSingleTenantUpgrade)
            {
                Logger.Info("Skipping applying default tenant settings for multi-tenant upgrade.");
                return;
            }

            var newTenantId = UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName(upgradeSettings.TargetTenant);

            foreach (var tableInfo in SchemaInfo.Current.Tables)
            {
                if (!tableInfo.IsSystemTable)
                {
                    // Every non-system table is expected to define engine_tenant_id.
                    var columnInfo = tableInfo.GetColumn("engine_tenant_id");
                    // Only the in-memory schema definition changes here; no database statement is
                    // run.
                    columnInfo.AddColumnDefault = newTenantId;
                }
            }
        }

        #endregion Implementation of IUpgradePhase
    }
}
