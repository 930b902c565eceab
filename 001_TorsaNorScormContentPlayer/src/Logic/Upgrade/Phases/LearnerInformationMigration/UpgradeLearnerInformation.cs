/*
 * Carries one learner with its tenant id and registration id between steps.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LearnerInformationMigration
{
    public class UpgradeLearnerInformation
    {
        public Learner Learner;
        public int TenantId;
        public string RegistrationId;
    }
}
