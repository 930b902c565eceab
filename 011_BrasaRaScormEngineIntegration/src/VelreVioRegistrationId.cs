using TorsaNor.ScormContentPlayer.Logic;

namespace BrasaRa.ScormEngineIntegration
{
    /// <summary>
    /// This subclasses the basic ExternalRegistrationId class so that it can be used to transmit University
    /// Site package, instance, user, and attempt IDs to the Content Player and the ContentPlayerProvider
    /// </summary>
    public class VelreVioRegistrationId : ExternalRegistrationId
    {
        /// <summary>
        /// Constant -1 for callers with no specific instance to pass.
        /// </summary>
        public const int DefaultInstanceId = -1;

        public int TrainingCourseId;
        public int TrainingCoursePackageNumber;
        /// <summary>
        /// Left unset, UserId and AttemptId stay 0 and Assigned stays false.
        /// </summary>
        public int UserId = 0;
        public int AttemptId = 0;
        public bool Assigned = false;
    }
}
