/*
 * Plain data classes describing a registration's activity tree for API v1. An ActivityResultSchema
 * holds its children recursively, its objectives, its static properties and its run-time data.
 * RuntimeSchema in turn holds learner preferences, comments, interactions and run-time objectives.
 * Unlike the v2 classes of the same names, every bool and int here is non-nullable, as are the
 * doubles outside ObjectiveSchema, so an unset value reads as false or 0 instead of being absent.
 * Time values and run-time scores are kept as strings.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.model
{
	/// <summary>
	/// Results of one activity of a registration, with its children, as API v1 reports them.
	/// </summary>
	public class ActivityResultSchema
	{
		public string Id { get; set; }

		public string Title { get; set; }

		/// <summary>
		/// Attempts is a plain int, so an unset count reads 0 rather than being absent.
		/// </summary>
		public int Attempts { get; set; }

		public Boolean Active { get; set; }

		public Boolean ActivityProgressKnown { get; set; }

		public ActivityCompletion ActivityCompletion { get; set; }

		public ActivitySuccess ActivitySuccess { get; set; }

		public PreviousAttemptCompletion PreviousAttemptCompletion { get; set; }

		public ScoreSchema Score { get; set; }

		public CompletionAmountSchema CompletionAmount { get; set; }

		/// <summary>
		/// Durations and timestamps are strings; the class does not parse them or check their
		/// format.
		/// </summary>
		public string TimeTracked { get; set; }

		public string ActivityAbsoluteDuration { get; set; }

		public string AttemptAbsoluteDuration { get; set; }

		public string ActivityStartTime { get; set; }

		public string AttemptStartTime { get; set; }

		public string FirstCompletionTime { get; set; }

		public Boolean Suspended { get; set; }

		public Boolean Included { get; set; }

		public int Ordinal { get; set; }

		public Boolean SelectedChildren { get; set; }

		public Boolean RandomizedChildren { get; set; }

		public Boolean AttemptedDuringThisAttempt { get; set; }

		/// <summary>
		/// Children nests this same class, so code that walks results must recurse through it. A
		/// leaf may hold either null or an empty list, and nothing here chooses between them.
		/// </summary>
		public List<ActivityResultSchema> Children { get; set; }

		public List<ObjectiveSchema> Objectives { get; set; }

		public StaticPropertiesSchema StaticProperties { get; set; }

		public RuntimeSchema Runtime { get; set; }
	}

	/// <summary>
	/// An objective carries its score twice: as a ScoreSchema in Score and as the separate nullable
	/// ScoreMax, ScoreMin and ScoreRaw values. Nothing here keeps the two in step.
	/// </summary>
	public class ObjectiveSchema
	{
		public string Id { get; set; }

		public Boolean Primary { get; set; }

		public ScoreSchema Score { get; set; }

		public double? ScoreMax { get; set; }

		public double? ScoreMin { get; set; }

		public double? ScoreRaw { get; set; }

		public double? PreviousScoreScaled { get; set; }

		public double? FirstScoreScaled { get; set; }

		public double? ProgressMeasure { get; set; }

		public string FirstSuccessTimeStamp { get; set; }

		public ObjectiveCompletion ObjectiveCompletion { get; set; }

		public ObjectiveSuccess ObjectiveSuccess { get; set; }

		public PreviousObjectiveSuccess PreviousObjectiveSuccess { get; set; }
	}

	public class StaticPropertiesSchema
	{
		public string CompletionThreshold { get; set; }

		public string LaunchData { get; set; }

		public string MaxTimeAllowed { get; set; }

		/// <summary>
		/// The double always has a value, so the flag beside it is the only field here that can
		/// mark the passing score as unused.
		/// </summary>
		public double ScaledPassingScore { get; set; }

		public Boolean ScaledPassingScoreUsed { get; set; }

		public string TimeLimitAction { get; set; }
	}

	public class LearnerPreferenceSchema
	{
		public double AudioLevel { get; set; }

		public string Language { get; set; }

		public double DeliverySpeed { get; set; }

		public int AudioCaptioning { get; set; }
	}

	/// <summary>
	/// The run-time (CMI) data of an activity.
	/// </summary>
	public class RuntimeSchema
	{
		/// <summary>
		/// Completion status, credit, entry and location are free strings, while Exit, Mode and
		/// SuccessStatus use their own types. The scores below are strings too, unlike
		/// ObjectiveSchema's nullable doubles.
		/// </summary>
		public string CompletionStatus { get; set; }

		public string Credit { get; set; }

		public string Entry { get; set; }

		public Exit Exit { get; set; }

		public LearnerPreferenceSchema LearnerPreference { get; set; }

		public string Location { get; set; }

		public Mode Mode { get; set; }

		public string ProgressMeasure { get; set; }

		public string ScoreScaled { get; set; }

		public string ScoreRaw { get; set; }

		public string ScoreMin { get; set; }

		public string ScoreMax { get; set; }

		public string TotalTime { get; set; }

		public string TimeTracked { get; set; }

		public SuccessStatus SuccessStatus { get; set; }

		public string SuspendData { get; set; }

		public List<CommentSchema> LearnerComments { get; set; }

		public List<CommentSchema> LmsComments { get; set; }

		public List<RuntimeInteractionSchema> RuntimeInteractions { get; set; }

		public List<RuntimeObjectiveSchema> RuntimeObjectives { get; set; }
	}

	public class RuntimeInteractionSchema
	{
		public string Id { get; set; }

		public Type Type { get; set; }

		public List<string> Objectives { get; set; }

		public string Timestamp { get; set; }

		public string TimestampUtc { get; set; }

		/// <summary>
		/// Correct responses form a list of strings, while the learner's response is a single
		/// string.
		/// </summary>
		public List<string> CorrectResponses { get; set; }

		public string Weighting { get; set; }

		public string LearnerResponse { get; set; }

		public string Result { get; set; }

		public string Latency { get; set; }

		public string Description { get; set; }
	}

	/// <summary>
	/// A run-time objective keeps its scores as strings and its statuses in SuccessStatus and
	/// CompletionStatus types, unlike the activity-level ObjectiveSchema with its double? scores.
	/// </summary>
	public class RuntimeObjectiveSchema
	{
		public string Id { get; set; }

		public string ScoreScaled { get; set; }

		public string ScoreMin { get; set; }

		public string ScoreMax { get; set; }

		public string ScoreRaw { get; set; }

		public SuccessStatus SuccessStatus { get; set; }

		public CompletionStatus CompletionStatus { get; set; }

		public string ProgressMeasure { get; set; }

		public string Description { get; set; }
	}
}
