/*
 * Extends the registration summary with a cmi5 course-satisfied flag. The flag starts as false and
 * is read from the cmi5_course_satisfied column when the summary is built from a row. Setting it
 * marks the object as stale for the database.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public class Cmi5RegistrationSummary : RegistrationSummary {
        private bool _isDbStale = false;
        private NullableBoolean courseSatisfied = new NullableBoolean(false);
        public Cmi5RegistrationSummary() : base() { }
        /// <summary>
        /// Copies the base fields one at a time. CourseSatisfied is not among them, so it keeps its
        /// false default and _IsDbStale stays false.
        /// </summary>
        public Cmi5RegistrationSummary(RegistrationSummary baseRegSum) {
            TotalSecondsTracked = baseRegSum.TotalSecondsTracked;
            SuccessStatus = baseRegSum.SuccessStatus;
            CompletionStatus = baseRegSum.CompletionStatus;
            ScoreIsKnown = baseRegSum.ScoreIsKnown;
            Score = baseRegSum.Score;
            CompletionStatOfFailedSuccessStat = baseRegSum.CompletionStatOfFailedSuccessStat;
            CreationDateUTC = baseRegSum.CreationDateUTC;
            FirstAccessDateUTC = baseRegSum.FirstAccessDateUTC;
            LastAccessDateUTC = baseRegSum.LastAccessDateUTC;
            CompletedDateUTC = baseRegSum.CompletedDateUTC;
            XAPIRegistrationId = baseRegSum.XAPIRegistrationId;
            Updated = baseRegSum.Updated;
        }
        public Cmi5RegistrationSummary(DbRow dbRow) : base(dbRow) {
            // This assignment goes through the setter, so a summary loaded from a row already
            // reports _IsDbStale as true.
            CourseSatisfied = dbRow.GetNullableBoolean("cmi5_course_satisfied");
        }
        public NullableBoolean CourseSatisfied { 
          get {
            return courseSatisfied;
          }
          set {
            courseSatisfied = value;
            _IsDbStale = true;
          }
        }
        public bool _IsDbStale { 
          get { return _isDbStale; }
          set { _isDbStale = value; }
        }
    }
}
