/*
 * Builds learner information for each LWS hosted registration purely from that row's columns. It
 * issues no queries except the TenancyHelper lookup that turns the AppId tenant name into a tenant
 * id.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LearnerInformationMigration
{
    public class LwsLearnerInformationConverter : AbstractBatchWorker<IList<UpgradeLearnerInformation>>
    {
        public override WorkerType Type
        {
            get { return WorkerType.ProcessesDataInMemory; }
        }

        public override void ProcessBatch(Batch<IList<UpgradeLearnerInformation>> batch)
        {
            foreach (DbRow dbRow in batch.SourceRows)
            {
                batch.Payload.Add(LoadApiLearnerInformation(dbRow));
            }
        }

        private static UpgradeLearnerInformation LoadApiLearnerInformation(DbRow row)
        {
            Learner nuLearner = new Learner();

            nuLearner.Id = row.GetString("LearnerId");
            nuLearner.FirstName = row.GetString("LearnerFirstName");
            nuLearner.LastName = row.GetString("LearnerLastName");

            // A name longer than 100 characters is cut to its first 99; shorter names pass through
            // unchanged.
            nuLearner.FirstName = nuLearner.FirstName.Length > 100
                ? nuLearner.FirstName.Substring(0, 99)
                : nuLearner.FirstName;

            nuLearner.LastName = nuLearner.LastName.Length > 100
                ? nuLearner.LastName.Substring(0, 99)
                : nuLearner.LastName;

            UpgradeLearnerInformation learnerInfo = new UpgradeLearnerInformation();

            learnerInfo.Learner = nuLearner; 
            learnerInfo.RegistrationId = row.GetString("RegistrationId");

            string tenantName = row.GetString("AppId");

            // The tenant lookup runs once per row, and it goes by name only.
            learnerInfo.TenantId = UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName(tenantName);

            return learnerInfo;
        }
    }
}
