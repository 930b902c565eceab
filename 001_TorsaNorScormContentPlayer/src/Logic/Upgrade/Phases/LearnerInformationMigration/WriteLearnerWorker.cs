/*
 * Writes migrated learner records and their registration mappings to two target tables. It builds
 * one learner upsert per distinct learner and tenant pair in a batch. Repeated pairs are only
 * checked for matching names, and a mismatch raises a warning. After all learner upserts, it
 * appends one learner-to-registration mapping upsert per payload entry. Writing is not deferred.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LearnerInformationMigration {
    public class WriteLearnerWorker : WritingBatchWorker<IList<UpgradeLearnerInformation>> {
        private readonly ILogger Logger = LoggingFacade.GetLogger(typeof(WriteLearnerWorker));


        public WriteLearnerWorker(UpgradeEnvironment targetEnvironment) : base(targetEnvironment, false) {  // LearnerInformation is very small, writing everything now rather than deferring
        }

        protected override IList<UpsertOperation> GetUpsertsFromBatch(Batch<IList<UpgradeLearnerInformation>> batch) {
            IList<UpsertOperation> upserts = new List<UpsertOperation>();
            IDictionary<string, Learner> previousLearners = new Dictionary<string, Learner>();  // Keyed on a combination of tenant ID and learner ID

            foreach (UpgradeLearnerInformation learnerInfo in batch.Payload) {
                // The key joins learner ID then tenant ID, so learner "42" in tenant 7 becomes
                // "42_7". The same learner ID under another tenant counts as a different learner.
                string learnerKey = learnerInfo.Learner.Id + "_" + learnerInfo.TenantId;

                // Only the first occurrence of a key produces a learner upsert. Later occurrences
                // keep the first-seen names and are only compared against them.
                if (!previousLearners.ContainsKey(learnerKey)) {
                    Learner learner = learnerInfo.Learner;
                    previousLearners.Add(learnerKey, learner);
                    var learnerUpsert = ApiLearnerRepository.GetLearnerStorageUpsert(learnerInfo.TenantId, learnerInfo.Learner);
                    upserts.Add(learnerUpsert);
                } else {
                    ValidateConsistentLearnerInformation(learnerInfo, previousLearners);
                }
            }

            // A second pass over the same payload adds one mapping per entry, including repeated
            // learners. All mappings therefore follow all learner upserts in the returned list.
            foreach (UpgradeLearnerInformation learnerInfo in batch.Payload) {
                var regMappingUpsert = ApiLearnerRepository.GetLearnerMappingUpsert(learnerInfo.TenantId, learnerInfo.RegistrationId, learnerInfo.Learner.Id);
                upserts.Add(regMappingUpsert);
            }

            return upserts;
        }

        private void ValidateConsistentLearnerInformation(UpgradeLearnerInformation learnerInfo, IDictionary<string, Learner> previousLearners) {
            string learnerKey = learnerInfo.Learner.Id + "_" + learnerInfo.TenantId;
            Learner previousLearner = previousLearners[learnerKey];
            // The comparison is exact and case-sensitive. A mismatch is logged and reported as an
            // upgrade warning, but the batch keeps going with the first-seen names.
            if (!learnerInfo.Learner.FirstName.Equals(previousLearner.FirstName) || !learnerInfo.Learner.LastName.Equals(previousLearner.LastName)) {
                string warning = string.Format("Learner ID {0} was found to have multiple first and/or last names. Please reach out to the Cyririo support team for help ensuring your learner data is consistent.", learnerKey);
                Logger.Warning(warning);
                UpgradeFacilities.Instance.ReportWarning(warning);
            }
        }

        /// <summary>
        /// Returns the same two tables for every source table; ValidateUpserts checks each upsert
        /// against them.
        /// </summary>
        protected override IList<string> GetWritableTables(string sourceTable) {
            IList<string> writableTables = new List<string>();
            writableTables.Add("ScormApiLearner");
            writableTables.Add("ScormApiRegToLearner");
            return writableTables;
        }
    }
}
