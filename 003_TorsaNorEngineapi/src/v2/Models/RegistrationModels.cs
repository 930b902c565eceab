/*
 * Data shapes for the v2 registration endpoints. They cover a registration with its learner,
 * course, score, objectives, shared data and activity details, and the list of registrations. They
 * also cover the requests for post-back targets, settings and launch links. The types only hold
 * values: RegistrationSchema nests LearnerSchema, ScoreSchema, SharedDataEntrySchema and
 * ObjectiveSchema, and ObjectiveSchema reuses ScoreSchema. Nullable value types keep "not given"
 * apart from zero or false. Two constructors set defaults that run before any property is
 * assigned, so a value a request carries replaces them.
 */
using System.Collections.Generic;
using NodaTime;

namespace TorsaNor.Engine.api.v2.Models
{
    public class LearnerSchema
    {
        public string Id { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }

    /// <summary>
    /// The target that results are posted to, with its credentials and result format; every member
    /// starts null.
    /// </summary>
    public class PostBackSchema
    {
        public string Url { get; set; }

        public AuthTypeEnum? AuthType { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public ResultsFormatEnum? ResultsFormat { get; set; }
    }

    public class SettingsIndividualSchema
    {
        public SettingsIndividualSchema()
        {
            // A setting is not explicit unless the request says so.
            Explicit = false;
        }

        public string SettingId { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Nullable, but the constructor starts it at false, so it is null only when something
        /// assigns null afterwards.
        /// </summary>
        public bool? Explicit { get; set; }
    }

    public class SettingsPostSchema
    {
        public List<SettingsIndividualSchema> Settings { get; set; }
    }

    public class LaunchLinkRequestSchema
    {
        public LaunchLinkRequestSchema()
        {
            // No expiry unless asked for (an expiry needs signed launch links), and tracking on.
            Expiry = 0;
            Tracking = true;
        }

        public int? Expiry { get; set; }

        public string RedirectOnExitUrl { get; set; }

        public bool? Tracking { get; set; }

        public string StartSco { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null unless the request supplies a list.
        /// </summary>
        public List<ItemValuePairSchema> AdditionalValues { get; set; }
    }

    /// <summary>
    /// The scaled score alone; RegistrationSchema, ObjectiveSchema and LaunchHistorySchema each
    /// embed one.
    /// </summary>
    public class ScoreSchema
    {
        public double? Scaled { get; set; }
    }

    public class ObjectiveSchema
    {
        public string Id { get; set; }

        public bool? Primary { get; set; }

        public ScoreSchema Score { get; set; }

        /// <summary>
        /// Max, min and raw sit on the objective itself, beside the nested Score that holds only
        /// the scaled value.
        /// </summary>
        public double? ScoreMax { get; set; }

        public double? ScoreMin { get; set; }

        public double? ScoreRaw { get; set; }

        public double? PreviousScoreScaled { get; set; }

        public double? FirstScoreScaled { get; set; }

        public double? ProgressMeasure { get; set; }

        /// <summary>
        /// A string, not a ZonedDateTime like the registration's dates, so no type checks its
        /// format here.
        /// </summary>
        public string FirstSuccessTimeStamp { get; set; }

        public ObjectiveCompletionEnum? ObjectiveCompletion { get; set; }

        public ObjectiveSuccessEnum? ObjectiveSuccess { get; set; }

        public PreviousObjectiveSuccessEnum? PreviousObjectiveSuccess { get; set; }
    }

    public class SharedDataEntrySchema
    {
        public string Id { get; set; }

        public string Value { get; set; }
    }

    /// <summary>A registration as reported by the v2 API (its progress included).</summary>
    public class RegistrationSchema
    {
        public string Id { get; set; }

        public string Lti13SubjectIdentifier { get; set; }

        public int? Instance { get; set; }

        public string XapiRegistrationId { get; set; }

        public string DispatchId { get; set; }

        /// <summary>
        /// NodaTime zoned times keep the time zone together with the instant; null means no value
        /// was given.
        /// </summary>
        public ZonedDateTime? Updated { get; set; }

        public RegistrationCompletionEnum? RegistrationCompletion { get; set; }

        public double? RegistrationCompletionAmount { get; set; }

        public RegistrationSuccessEnum? RegistrationSuccess { get; set; }

        public ScoreSchema Score { get; set; }

        public double? TotalSecondsTracked { get; set; }

        public ZonedDateTime? FirstAccessDate { get; set; }

        public ZonedDateTime? LastAccessDate { get; set; }

        public ZonedDateTime? CompletedDate { get; set; }

        public ZonedDateTime? CreatedDate { get; set; }

        public CourseReferenceSchema Course { get; set; }

        public LearnerSchema Learner { get; set; }

        /// <summary>
        /// These lists have no initializers, so they start null.
        /// </summary>
        public List<SharedDataEntrySchema> SharedData { get; set; }

        public List<ObjectiveSchema> GlobalObjectives { get; set; }

        public ActivityResultSchema ActivityDetails { get; set; }
    }

    public class RegistrationListSchema
    {
        public List<RegistrationSchema> Registrations { get; set; }

        public string More { get; set; }
    }

}
