/*
 * Marks the upgrade as recorded by running an upsert against the system database, the tenant
 * database, or both. Each upsert runs only when SingleSchemaUpgradeHelper says that schema is
 * being upgraded. The system and tenant upserts go to different stored procedures.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class RecordUpgradedSchemaPhase : IUpgradePhase {
        private readonly IList<string> upsertTables = new List<string>();
        private readonly IList<IList<SPParam>> upsertParams = new List<IList<SPParam>>();

        public string Name {
            get { return "Record Upgraded Schema"; }
        }

        public void Execute() {
            if (SingleSchemaUpgradeHelper.ShouldUpgradeSystemSchema) {
                UpsertOperation upsert = BuildUpsert(true);
                UpsertExecutor.Execute(UpgradeFacilities.Instance.Target.System.DataHelperFactory, upsert);
            }

            if (SingleSchemaUpgradeHelper.ShouldUpgradeTenantSchema) {
                UpsertOperation upsert = BuildUpsert(false);
                UpsertExecutor.Execute(UpgradeFacilities.Instance.Target.Tenant.DataHelperFactory, upsert);
            }
        }

		/// <summary>
		/// Both upserts carry the fixed update_id and update_by values. The flag picks the
		/// procedure name and decides whether engine_tenant_id is added.
		/// </summary>
		private static UpsertOperation BuildUpsert(bool isSystemDb) {
		    IList<SPParam> dbParams = new List<SPParam>();
            dbParams.Add(new EngineSPParam("update_id", "20.1"));
            dbParams.Add(new EngineSPParam("update_by", "SchemaUpgrade"));

            string sprocName;
            if (isSystemDb) {
                sprocName = "ScormEngineDbUpdates";
            } else {
                // Only the tenant row carries a tenant id, taken from
                // TenancyHelper.DefaultTenantId.
                dbParams.Add(new EngineSPParam("engine_tenant_id", UpgradeFacilities.Instance.TenancyHelper.DefaultTenantId));
                sprocName = "TenantDbUpdates";
            }
            return new UpsertOperation(sprocName, dbParams);
        }
    }
}
