/*
 * API v2 counterparts of the activity result models: the same recursive tree of activities with
 * run-time data, interactions and run-time objectives. Every value-typed member is nullable, so an
 * unset value can stay null instead of reading false or 0. Several statuses use nullable …Enum
 * types, while Exit and Mode are plain strings. The class names repeat those in
 * TorsaNor.Engine.api.model, so a file importing both namespaces must qualify them.
 */
using System.Collections.Generic;

namespace TorsaNor.Engine.api.v2.Models
{
    /// <summary>Results of one activity of a registration, with its children.</summary>
    public class ActivityResultSchema
    {
        /// <summary>
        /// This class carries only part of v1's members: it has no Active, Ordinal, start times,
        /// durations or child selection flags.
        /// </summary>
        public string Id { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Attempts is int?, so a missing count stays null instead of reading 0 as in v1.
        /// </summary>
        public int? Attempts { get; set; }

        public ActivityCompletionEnum? ActivityCompletion { get; set; }

        public ActivitySuccessEnum? ActivitySuccess { get; set; }

        public ScoreSchema Score { get; set; }

        public string TimeTracked { get; set; }

        public CompletionAmountSchema CompletionAmount { get; set; }

        public bool? Suspended { get; set; }

        public List<ActivityResultSchema> Children { get; set; }

        public List<ObjectiveSchema> Objectives { get; set; }

        public StaticPropertiesSchema StaticProperties { get; set; }

        public RuntimeSchema Runtime { get; set; }
    }

    public class StaticPropertiesSchema
    {
        public string CompletionThreshold { get; set; }

        public string LaunchData { get; set; }

        public string MaxTimeAllowed { get; set; }

        /// <summary>
        /// The passing score and its Used flag are both nullable, so either can be absent on its
        /// own.
        /// </summary>
        public double? ScaledPassingScore { get; set; }

        public bool? ScaledPassingScoreUsed { get; set; }

        public string TimeLimitAction { get; set; }
    }

    public class LearnerPreferenceSchema
    {
        public double? AudioLevel { get; set; }

        public string Language { get; set; }

        public double? DeliverySpeed { get; set; }

        public int? AudioCaptioning { get; set; }
    }

    /// <summary>The run-time (CMI) data of an activity.</summary>
    public class RuntimeSchema
    {
        public string CompletionStatus { get; set; }

        public string Credit { get; set; }

        public string Entry { get; set; }

        /// <summary>
        /// Exit and Mode are strings here where v1 uses dedicated types, so no type limits their
        /// values.
        /// </summary>
        public string Exit { get; set; }

        public LearnerPreferenceSchema LearnerPreference { get; set; }

        public string Location { get; set; }

        public string Mode { get; set; }

        public string ProgressMeasure { get; set; }

        public string ScoreScaled { get; set; }

        public string ScoreRaw { get; set; }

        public string ScoreMin { get; set; }

        public string ScoreMax { get; set; }

        public string TotalTime { get; set; }

        public string TimeTracked { get; set; }

        /// <summary>
        /// The success status is named RuntimeSuccessStatus, not SuccessStatus as in v1, so a
        /// mapping by property name between the versions does not pair them.
        /// </summary>
        public RuntimeSuccessStatusEnum? RuntimeSuccessStatus { get; set; }

        public string SuspendData { get; set; }

        public List<CommentSchema> LearnerComments { get; set; }

        public List<CommentSchema> LmsComments { get; set; }

        public List<RuntimeInteractionSchema> RuntimeInteractions { get; set; }

        public List<RuntimeObjectiveSchema> RuntimeObjectives { get; set; }
    }

    public class RuntimeInteractionSchema
    {
        public string Id { get; set; }

        public TypeEnum? Type { get; set; }

        public List<string> Objectives { get; set; }

        public string Timestamp { get; set; }

        public string TimestampUtc { get; set; }

        public List<string> CorrectResponses { get; set; }

        public string Weighting { get; set; }

        public string LearnerResponse { get; set; }

        public string Result { get; set; }

        public string Latency { get; set; }

        public string Description { get; set; }
    }

    public class RuntimeObjectiveSchema
    {
        public string Id { get; set; }

        public string ScoreScaled { get; set; }

        public string ScoreMin { get; set; }

        public string ScoreMax { get; set; }

        public string ScoreRaw { get; set; }

        /// <summary>
        /// Both statuses carry the RuntimeObjective prefix in their names, unlike v1's
        /// SuccessStatus and CompletionStatus.
        /// </summary>
        public RuntimeObjectiveSuccessStatusEnum? RuntimeObjectiveSuccessStatus { get; set; }

        public RuntimeObjectiveCompletionStatusEnum? RuntimeObjectiveCompletionStatus { get; set; }

        public string ProgressMeasure { get; set; }

        public string Description { get; set; }
    }
}
