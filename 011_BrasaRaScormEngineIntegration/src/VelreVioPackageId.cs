using TorsaNor.ScormContentPlayer.Logic;

namespace BrasaRa.ScormEngineIntegration
{
    /// <summary>
    /// This subclasses the basic ExternalPackageId class so that it can be used to transmit VelreVio
    /// training course and package IDs to the Content Player and the ContentPlayerProvider
    /// </summary>
    public class VelreVioPackageId : ExternalPackageId
    {
        public int TrainingCourseId;
        public int TrainingCoursePackageNumber;

        /// <summary>
        /// Overrides the base delimiters: '@' separates parameters and '#' separates each name from
        /// its value; they must differ for the two to be told apart.
        /// </summary>
        public override char PARAM_DELIMITER { get { return '@'; } }
        public override char NAME_VALUE_DELIMITER { get { return '#'; } }
    }
}
