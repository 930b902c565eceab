using System;

namespace TorsaNor.ScormContentPlayer.Logic 
{
	/// <summary>
	/// A web-publisher-friendly représentation of <code>TorsaNor.ScormEngine.Activity</code>.
	/// </summary>
	public class ActivityInfo 
	{
		private Activity a;
		private ActivityRunTime rt;

		/// <summary>Creates a new <code>ActivityInfo</code> instance.</summary>
		public ActivityInfo() { }

		/// <summary>
		/// Creates a new <code>ActivityInfo</code> instance.
		/// </summary>
		/// <param name="activity"><code>TorsaNor.ScormEngine.Activity</code> instance to use as data source.</param>
		public ActivityInfo(Activity activity) 
		{
			// The parameterless constructor leaves the activity null, so every property except the
			// array helpers below would throw on such an instance.
			this.a = activity;
			// The runtime is cached here; properties that check rt for null treat it as "never
			// launched".
			this.rt = activity.RunTime;
		}

		/// <summary>
		/// Database Identifier for the activity
		/// </summary>
		public string ActivityId
		{
			get { return a.DatabaseIdentifier; }
		}

		/// <summary>
		/// Item identifier of the activity.
		/// </summary>
		public string ItemIdentifier 
		{
			get { return a.ItemIdentifier; }
		}

		/// <summary>
		/// Timestamp of the first time the activity showed up as completed
		/// </summary>
		public string FirstCompletionTimestampUtc
		{
			get { return a.FirstCompletionTimestampUtc.ToString(); }
		}


		/// <summary>
		/// True if the activity's corresponding <code>TorsaNor.ScormEngine.ScormObject</code>
		/// is of type SCO, otherwise, false.
		/// </summary>
		public bool IsSCO 
		{
			get { return a.ScormObject.Type.Value == ScormTypeValue.SCO; }
		}

		/// <summary>
		/// True if the activity's corresponding <code>TorsaNor.ScormEngine.ScormObject</code>
		/// is of type Asset, otherwise, false.
		/// </summary>
		public bool IsAsset 
		{
			get { return a.ScormObject.Type.Value == ScormTypeValue.ASSET; }
		}

		/// <summary>
		/// True if the activity is progressed here, this attempt is completed and that 
		/// completion came from the user's activity in this attempt, otherwise, false.
		/// </summary>
		public bool IsComplete 
		{
			get
			{
				if (!a.AttemptProgressStatus)
					return false;
				// Completion counts only when attempt progress is known; otherwise this is false,
				// even if the completion flag is set.
				return a.AttemptCompletionStatus;
			}
		}

		/// <summary>
		/// Float between 0 and 1 representing how far through the content a learner has gotten
		/// </summary>
		public Double CompletionAmount
		{
			get 
			{
				// An unknown completion amount reads as 0, the same value as no progress at all.
				if (!a.AttemptCompletionAmountStatus)
					return 0;
				return a.AttemptCompletionAmount;
			}
		}

		/// <summary>
		/// True if we know success to an objective status is known for the activity, 
		/// otherwise, false.
		/// </summary>
		public bool IsSuccessKnown 
		{
			// Throws if the activity has no objective flagged primary, because PrimaryObjective
			// then returns null.
			get { return PrimaryObjective.IsSuccessKnown; }
		}
		
		/// <summary>
		/// True if we know whether the objective was passed, otherwise, false.
		/// </summary>
		public bool IsPassed
		{
			get { return PrimaryObjective.IsPassed; }
		}

		/// <summary>
		/// Title of the corresponding <code>TorsaNor.ScormEngine.ScormObject</code>.
		/// </summary>
		public string Title 
		{
			get { return a.ScormObject.Title; }
		}

		/// <summary>
		/// An HH:mm:ss.ss formatted string of the total time that the
		/// activity has been experienced.
		/// </summary>
		public string ActivityExperiencedDuration 
		{
			// This reads the total experienced duration, which may differ from
			// ActivityExperiencedDurationTracked.
			get { return a.ActivityExperiencedDurationReported.ToCmiString(); }
		}

		/// <summary>
		/// An HH:mm:ss.ss formatted string of the total time
		/// that the activity was tracked.  Tracked time is
		/// the time between intitialize and commit calls.
		/// </summary>
		public string ActivityExperiencedDurationTracked
		{
			get { return a.ActivityExperiencedDurationTracked.ToCmiString(); }
		}

		/// <summary>
		/// Running total of the number of times the activity has been attempted.
		/// Note that this count may start at zero if the engine has reset after
		/// performing a manual activity progress update using the Integration API.
		/// </summary>
		public int Attempts 
		{
			get { return a.ActivityAttemptCount; }
		}

		/// <summary>
		/// True if the activity is currently in progress, otherwise, false.
		/// </summary>		
		public bool IsActive 
		{
			get{ return a.Active; }
		}

		/// <summary>
		/// Whether or not this SCO is suspended, according to run-time data
		/// </summary>
		public bool IsSuspended 
		{
			get { return a.Suspended; }
		}

		/// <summary>
		/// Array of objectives associated with the activity.
		/// </summary>
		public ObjectiveInfo[] Objectives 
		{
			get 
			{
				ObjectiveInfo[] infos = new ObjectiveInfo[a.ActivityObjectives.Length];
				for(int i=0; i<a.ActivityObjectives.Length; i++)
					infos[i] = new ObjectiveInfo(a.ActivityObjectives[i]);
				return infos;
			}
		}

		/// <summary>
		/// Primary objective associated with the activity.
		/// </summary>
		public ObjectiveInfo PrimaryObjective 
		{
			get 
			{
				// Only the first objective flagged primary is used; the result is null when none
				// is flagged.
				foreach ( ActivityObjective ao in a.ActivityObjectives )
					if ( ao.Primary )
						return new ObjectiveInfo(ao);

				return null;
			}
		}

		/// <summary>
		/// Array of <code>TorsaNor.ScormEngine.InteractionInfo</code> objects
		/// associated with this activity.
		/// </summary>
		public InteractionInfo[] Interactions 
		{
			get 
			{
				// Checks the cached rt, but the lines below read a.RunTime, so both must refer to
				// the same object.
				if (rt == null) return new InteractionInfo[0];

				InteractionInfo[] infos = new InteractionInfo[a.RunTime.Interactions.Length];
				for(int i=0; i<a.RunTime.Interactions.Length; i++)
					infos[i] = new InteractionInfo(a.RunTime.Interactions[i]);
				return infos;
			}
		}

		/// <summary>
		/// String representation of the corresponding <code>TorsaNor.ScormEngine.RunTime.Completion</code>
		/// </summary>
		public string CompletionStatus 
		{
			get 
			{
				if (rt == null) return "--";
				return rt.CompletionStatus.ToString();
			}
		}
				
		/// <summary>
		/// String representation of the corresponding <code>TorsaNor.ScormEngine.RunTime.Credit</code>
		/// </summary>
		public string Credit 
		{
			get 
			{
				if (rt == null) return "--";
				return rt.Credit.ToString();
			}
		}
				
		/// <summary>
		/// Score associated with the primary objective.
		/// </summary>
		public string Score 
		{
			get 
			{
				// Also throws when no primary objective exists; the score is shown only when the
				// measure status is set.
				if (PrimaryObjective.MeasureStatus) 
					return PrimaryObjective.Score;
				else
					return "--";
			}
		}

		/// <summary>
		/// Numeric version of score.  In case where score is unknown, this property returns 0.
		/// </summary>
		public Double ScoreUnformatted 
		{
			get 
			{
				if (PrimaryObjective.MeasureStatus)
					return PrimaryObjective.ScoreUnformatted;
				else
					return 0D;
			}
		}

		/// <summary>
		/// String representation of the corresponding <code>TorsaNor.ScormEngine.RunTime.Success</code>
		/// </summary>
		public string SuccessStatus 
		{
			get 
			{
				if (rt == null) return "--";
				return rt.SuccessStatus.ToString();
			}
		}

		/// <summary>
		/// Timespan of the total time represented as a ScormTimeSpan.
		/// </summary>
		public ScormTimeSpan TimeTaken 
		{
			get 
			{
				// An activity with no runtime reports zero time.
				if (rt == null) return new ScormTimeSpan(0);
				ScormTimeSpan ttt = rt.TotalTimeTracked;
				// MinValue and 0 both mean no tracked time, so the reported total time is used in
				// their place.
				if ((ttt.Value == long.MinValue) || (ttt.Value == 0))
				{
					ttt = rt.TotalTime;
				}
				return ttt;
			}
		}

		/// <summary>
		/// Array of <code>TorsaNor.ScormEngine.CommentInfo</code> objects
		/// receieved by the associated activity.
		/// </summary>
		public CommentInfo[] LearnerComments 
		{
			get 
			{
				if (rt == null) return new CommentInfo[0];

				CommentInfo[] infos = new CommentInfo[rt.Comments.Length];
				for(int i=0; i<rt.Comments.Length; i++)
					infos[i] = new CommentInfo(rt.Comments[i]);
				return infos;
			}
		}

		/// <summary>
		/// Array of <code>TorsaNor.ScormEngine.RunTimeObjectiveInfo</code>
		/// objects associated with this activity.
		/// </summary>
		public RunTimeObjectiveInfo[] RunTimeObjectives {
			get 
			{
				if (rt == null) return new RunTimeObjectiveInfo[0];

				RunTimeObjectiveInfo[] infos = new RunTimeObjectiveInfo[rt.Objectives.Length];
				for(int i=0; i<rt.Objectives.Length; i++)
					infos[i] = new RunTimeObjectiveInfo(rt.Objectives[i]);
				return infos;
			}
		}
	}
}
