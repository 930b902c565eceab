namespace BrasaRa.DataObjects
{
    /// <summary>A learning plan: a set of courses for learners to complete by a deadline.</summary>
    public partial class TrainingLearningPlan
    {
        public enum VisibilityType
        {
            All = 0,
            Public = 1,
            Private = 2
        }

        public enum DeadlineType
        {
            None = 0,
            SpecifiedDate = 1,
            DaysAfterEnrollment = 2
        }
    }
}
