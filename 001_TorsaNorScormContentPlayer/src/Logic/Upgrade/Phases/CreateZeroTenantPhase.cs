using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
  /// <summary>
  /// Create the "zero tenant" if it doesn't exist
  /// </summary>
  public class CreateZeroTenantPhase : IUpgradePhase
  {
    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (CreateZeroTenantPhase));

    public string Name
    {
      get { return "Apply Default Tenant settings"; }
    }

    public void Execute()
    {
      var upgradeSettings = ConfigurationManager.GetUpgradeSettings();
      // Tenant-only upgrades never touch the zero tenant.
      if (!upgradeSettings.UpgradeSystemTables)
      {
        Logger.Info("Skipping create-zero-tenant phase for tenant-only upgrade.");
        return;
      }

      // It's critical that the system tables work, or migrations will fail.
      // An exception to the maxim that tenant tables should come first for safety
      // during schema operations.
      // If we are performing a system-only schema operation..
      bool deactivate = false;
      // After the early return the first operand is always true, so UpgradeTenantTables alone
      // decides this branch.
      if (upgradeSettings.UpgradeSystemTables && !upgradeSettings.UpgradeTenantTables)
      {
        // ..and the "Default tenant" (id 0) is not present or deactivated..
        var zeroTenant = SystemDataAccess.Tenants.Get(0);
        if (zeroTenant == null || zeroTenant.IsDeactivated)
        {
          // ..then create the "Default tenant" in a deactivated state, to prevent
          // queries for this tenant's info during the upgrade from failing.
          deactivate = true;
          Logger.Info("For system-only schema operation, the 'default' tenant will be created/updated in a deactivated state.");
        }
      }

      IList<SPParam> values = new List<SPParam>();
      values.Add(new EngineSPParam("engine_tenant_id", 0));
      // The override is lower-cased invariantly, so "Default" is stored as "default". A null
      // override would throw here.
      values.Add(new EngineSPParam("tenant_name", upgradeSettings.ZeroTenantOverride.ToLowerInvariant()));
      // This stays false unless the system-only branch set it, so a combined system and tenant
      // upgrade writes the zero tenant as active.
      values.Add(new EngineSPParam("deactivated", deactivate));
      values.Add(new EngineSPParam("update_by", "SqlTenantRepository.SetZeroTenantName"));
      var upsert = new UpsertOperation("EngineTenant", values);
      // Written through the target's system environment, not the source.
      UpsertExecutor.Execute(UpgradeFacilities.Instance.Target.System.DataHelperFactory, upsert);
    }
  }
}
