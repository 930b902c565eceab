using System;

namespace TorsaNor.ScormContentPlayer.Logic 
{
	/// <summary>
	/// Database-friendly représentation of registration launch status
	/// </summary>
	public class LaunchInfo 
	{
		/// <summary>
		/// Every date starts at the NullDateTime sentinel instead of default(DateTime), so unset
		/// times can be recognized.
		/// </summary>
		public LaunchInfo()
		{
			this.LaunchTime = Constants.NullDateTime;
			this.LaunchTimeUtc = Constants.NullDateTime;
			this.ExitTime = Constants.NullDateTime;
			this.ExitTimeUtc = Constants.NullDateTime;
			this.LastUpdated = Constants.NullDateTime;
			this.LastUpdatedUtc = Constants.NullDateTime;
		}
		
		// ==== Properties ==== //
		
		/// <summary>
		/// Database identifier assoociated with this launch
		/// </summary>
		public string Id { get; set; }
		
		/// <summary>
		/// Registration's globally unique scorm registration id
		/// </summary>
		public string ScormRegistrationId { get; set; }

		/// <summary>
		/// Registartion's completion status
		/// </summary>
		public string Completion { get; set; }

		/// <summary>
		/// Registartion's success status
		/// </summary>
		public string Satisfaction { get; set; }

		/// <summary>
		/// Whether this sco or registration has a score.  Mainly useful when having the "primary" sco's info in a registration listing
		/// </summary>
		public NullableBoolean MeasureStatus { get; set; }

		/// <summary>
		/// Registration's normalized score (i.e., 60% has a .60 score)
		/// </summary>
		public double NormalizedMeasure { get; set; }

		/// <summary>
		/// Tracked amount of the experienced duration, in milliseconds
		/// </summary>
		public long ExperiencedDurationTracked { get; set; } 

		/// <summary>
		/// A timestamp for when the registration was launched
		/// </summary>
		public DateTime LaunchTime { get; set; }

		/// <summary>
		/// UTC variant of LaunchTime
		/// </summary> 
		public DateTime LaunchTimeUtc { get; set; }
		/// <summary>
		/// Keeps the local and UTC launch times in step; the argument is treated as local time when
		/// converted.
		/// </summary>
		public void SetLaunchTimes(DateTime localLaunchTime)
		{
			this.LaunchTime = localLaunchTime;
			// If a UTC DateTime is passed, ToUniversalTime leaves it unchanged, so the local field
			// then also holds UTC.
			this.LaunchTimeUtc = localLaunchTime.ToUniversalTime();
		}

		/// <summary>
		/// A timestamp for when the registration was exited, (for our default reporting)
		/// it means the last time of closing the last SCO associated with this registration.
		/// </summary>
		public DateTime ExitTime { get; set; }

		/// <summary>
		/// UTC variant of ExitTime
		/// </summary>
		public DateTime ExitTimeUtc { get; set; }

		/// <summary>
		/// Helper method to populate the exit time and its UTC variant
		/// </summary> 
		public void SetExitTimes(DateTime localExitTime)
		{
			// Assigning the exit time through this method rather than directly keeps ExitTimeUtc
			// consistent with it.
			this.ExitTime = localExitTime;
			this.ExitTimeUtc = localExitTime.ToUniversalTime();
		}


		/// <summary>
		/// Last time an affirmative (not at launch or at exit) commit came in for this registration or sco (if sco is populated)
		/// </summary>
		public DateTime LastUpdated { get; set; }

		/// <summary>
		/// UTC variant of LastUpdateed property
		/// </summary>
		public DateTime LastUpdatedUtc { get; set; }
		/// <summary>
		/// Same pairing for the last-update time; setting only one property leaves the two fields
		/// disagreeing.
		/// </summary>
		public void SetLastUpdateds(DateTime localLastUpdated)
		{
			this.LastUpdated = localLastUpdated;
			this.LastUpdatedUtc = localLastUpdated.ToUniversalTime();
		}

		/// <summary>
		/// String of database-stored json of events triggered on launch
		/// </summary>
		public string Log { get; set; }
	}
}
