/*
 * Migrates learner details for registrations, and only applies when the source is LWS or when the
 * upgrade settings migrate from integration to API. The phase batches a single table chosen by
 * that mode. Each batch runs two steps: a mode-specific converter fills the payload list, then
 * WriteLearnerWorker writes it to the target. Every choice tests LWS first, so LWS wins when both
 * conditions hold. The table and converter methods throw when neither holds, which
 * CheckPreconditions reports ahead of time.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LearnerInformationMigration
{
    public class LearnerInformationMigrationPhase : BatchedUpgradePhase<IList<UpgradeLearnerInformation>>
    {
        public override string Name
        {
            get { return "Learner Migration"; }
        }

        protected override bool Deferred
        {
            get { return (false);}
        }


        protected override string GenerateProgressId(string tableName)
        {
            // One progress id is used whichever table is batched, since the phase only ever
            // batches one.
            return ("learnermigration");
        }


        protected override IList<UpgradeLearnerInformation> CreatePayload(string table)
        {
            // Each call returns a new empty list, so payloads never share learners.
            return (new List<UpgradeLearnerInformation>());
        }

        private string TableName;

        public override string[] TablesToBatch()
        {
            // The table name is chosen on the first call and cached, so later calls return it even
            // if settings change.
            if (string.IsNullOrEmpty(TableName))
            {
                if (UpgradeFacilities.Instance.IsLws)
                {
                    TableName = "HostedRegistration";
                }
                else if (Logic.Configuration.ConfigurationManager.GetUpgradeSettings().MigratingFromIntegrationToApi)
                {
                    TableName = "ScormRegistration";
                }
                else
                {
                    throw new InvalidOperationException("Tried to get the tables to batch for LearnerInformationMigrationPhase in a situation where this phase is not applicable.");
                }
            }
            return new string[] {TableName};
        }

        private AbstractBatchWorker<IList<UpgradeLearnerInformation>> GetConverter()
        {
            if (UpgradeFacilities.Instance.IsLws)
            {
                return new LwsLearnerInformationConverter();
            }
            else if (Logic.Configuration.ConfigurationManager.GetUpgradeSettings().MigratingFromIntegrationToApi)
            {
                return new IntegrationLearnerInformationConverter();
            }
            else
            {
                throw new InvalidOperationException("Tried to get the converter for LearnerInformationMigrationPhase in a situation where this phase is not applicable.");
            }
        }

        protected override IList<AbstractBatchWorker<IList<UpgradeLearnerInformation>>> CreateProcessingSteps()
        {
            IList<AbstractBatchWorker<IList<UpgradeLearnerInformation>>> worker
                = new List<AbstractBatchWorker<IList<UpgradeLearnerInformation>>>();

            AbstractBatchWorker<IList<UpgradeLearnerInformation>> converter = GetConverter();
            worker.Add(converter);
            // Order matters: the converter must fill the payload before the writer reads it.
            worker.Add(new WriteLearnerWorker(UpgradeFacilities.Instance.Target));

            return (worker);
        }

        public override bool CheckPreconditions()
        {
            return (UpgradeFacilities.Instance.IsLws || (Logic.Configuration.ConfigurationManager.GetUpgradeSettings().MigratingFromIntegrationToApi));
        }
    }
}
