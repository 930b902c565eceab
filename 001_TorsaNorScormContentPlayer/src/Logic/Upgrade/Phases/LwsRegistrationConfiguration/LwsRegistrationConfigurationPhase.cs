using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LwsRegistrationInstancing;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LwsRegistrationConfiguration
{
    public class LwsRegistrationConfigurationPhase : BatchedUpgradePhase<IList<UpsertOperation>>
    {
        public override string Name
        {
            get { return "Migrate LWS Registration Configuration Settings"; }
        }

        protected override bool Deferred
        {
            get { return false; }
        }

        /// <summary>
        /// The phase is skipped unless both LWS and postback config migration are enabled.
        /// </summary>
        public override bool CheckPreconditions()
        {
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            // This phase will do nothing if LWS is disabled. It still needs to run if the 
            // packages have ever been retrieved, even if it's no longer enabled at the
            // time of this upgrade.
            return upgradeSettings.LwsEnabled && upgradeSettings.MigrateLwsPostbackConfig;
        }

        public override string[] TablesToBatch()
        {
            return new[] { "HostedRegistration" }; 
        }

        protected override string GenerateProgressId(string tableName)
        {
            // The progress ID is fixed rather than taken from the table name, which is sound only
            // because a single table is batched.
            return "lwsregistrationconfigurationmigration";
        }

        /// <summary>
        /// LWS Registration Configuration accesses the target database directly.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        protected override IList<UpsertOperation> CreatePayload(string table)
        {
            // There's nothing to write from the source database; This phase accesses the target database directly.
            return new List<UpsertOperation>();
        }

        protected override IList<AbstractBatchWorker<IList<UpsertOperation>>> CreateProcessingSteps()
        {
            IList<AbstractBatchWorker<IList<UpsertOperation>>> chain = new List<AbstractBatchWorker<IList<UpsertOperation>>>();

            chain.Add(new LwsRegistrationConfigurationWorker());
            chain.Add(new SettingUpsertWriter(UpgradeFacilities.Instance.Target));

            return chain;
        }
    }
}
