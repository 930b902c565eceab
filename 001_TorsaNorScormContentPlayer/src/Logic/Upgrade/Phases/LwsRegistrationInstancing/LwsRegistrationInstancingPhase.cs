/*
 * Phase that copies the per-package registration restart option from the source HostedPackage
 * table into package-level settings rows. It runs two steps in order on an initially empty upsert
 * list. PrepareSettingUpsertsWorker fills that list from the source rows, then SettingUpsertWriter
 * writes it to SystemProperties immediately rather than deferred.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LwsRegistrationInstancing {
    public class LwsRegistrationInstancingPhase : BatchedUpgradePhase<IList<UpsertOperation>> {
        /// <summary>
        /// Shared by the preparer, which builds upserts for this table, and the writer, which
        /// declares it as its only writable table.
        /// </summary>
        public const string TargetSettingTable = "SystemProperties";
        
        public override string Name {
            get {
                return "Record WhenToRestartRegistration Settings";
            }
        }

        protected override bool Deferred {
            get { return false; }
        }
        
        private const string HostedPackagetable = "HostedPackage";

        public override string[] TablesToBatch() {
            return new[] { HostedPackagetable };
        }

        /// <summary>
        /// Returns the same progress ID for any table; HostedPackage is the only table this phase
        /// batches.
        /// </summary>
        protected override string GenerateProgressId(string tableName) {
            return  "lwsregistrationinstancing";
        }
        
        protected override IList<UpsertOperation> CreatePayload(string table) {
            return new List<UpsertOperation>(); // Gets filled in prepare
        }

        /// <summary>
        /// Order matters, because the writer writes whatever list the preparer has filled for the
        /// batch.
        /// </summary>
        protected override IList<AbstractBatchWorker<IList<UpsertOperation>>> CreateProcessingSteps() {
            IList<AbstractBatchWorker<IList<UpsertOperation>>> steps = new List<AbstractBatchWorker<IList<UpsertOperation>>>();
            steps.Add(new PrepareSettingUpsertsWorker());
            steps.Add(new SettingUpsertWriter(UpgradeFacilities.Instance.Target));
            return steps;
        }
    }
}
