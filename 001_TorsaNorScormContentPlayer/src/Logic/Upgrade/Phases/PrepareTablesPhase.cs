/*
 * Collects the indexes requested by registered indexable phases and creates them through an
 * UpgradeIndexHelper bound to the environment chosen by the Deferred flag. Phases must be added
 * through AddIndexablePhase before Execute runs. A non-deferred multi-tenant upgrade also gets a
 * global_objective_scope index on ScormRegistration when the source tenant's
 * ScormRegistrationSharedDataVal exists without an engine_tenant_id column. Nothing reaches the
 * database until ExecuteAll, after all requests are scheduled.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class PrepareTablesPhase : IUpgradePhase {
        public bool Deferred { get; private set; }
        private readonly IList<IIndexablePhase> indexablePhases = new List<IIndexablePhase>();

        public PrepareTablesPhase(bool deferred) {
            Deferred = deferred;
        }

        public string Name {
            get { return "Add Necessary Indices"; }
        }

        public void AddIndexablePhase(IIndexablePhase batchHelper) {
            if (batchHelper == null) {
                // Rejecting null here keeps Execute from failing later when it iterates the
                // registered phases.
                throw new ArgumentNullException("batchHelper");
            }
            indexablePhases.Add(batchHelper);
        }

        public void Execute() {
            UpgradeIndexHelper helper = new UpgradeIndexHelper(UpgradeFacilities.Instance.Current(Deferred));
            foreach (IIndexablePhase indexablePhase in indexablePhases) {
                foreach (UpgradeAutoIndexInfo index in indexablePhase.GetIndexesToAdd()) {
                    // This is logged once per requested index, not once per phase.
                    Logger.DebugFormat("Processing indexes for {0}", indexablePhase.Name);
                    helper.ScheduleAddIndexIfNeeded(index.TableName, index.IndexColumns);
                }
            }
            if(UpgradeFacilities.Instance.IsMultiTenantUpgrade && !Deferred) {
                SchemaInfo actualTenant = UpgradeFacilities.Instance.Source.Tenant.ActualSchema;
                if(actualTenant.HasTable("ScormRegistrationSharedDataVal") 
                    && !actualTenant.GetTable("ScormRegistrationSharedDataVal").HasColumn("engine_tenant_id")) {
                    helper.ScheduleAddIndexIfNeeded("ScormRegistration", "global_objective_scope");
                }
            }
            helper.ExecuteAll();
        }

		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(PrepareTablesPhase));
    }
}
