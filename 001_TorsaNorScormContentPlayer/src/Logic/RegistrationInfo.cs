using System;
using System.Collections;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic {

    /// <summary>
    /// This Business class is a wrapper around the Registration class of the Engine API. It exposes a subset (and
    /// sometimes a transformed subset) of the data available in the Registration object to clients.
    /// </summary>
    public class RegistrationInfo {
        
        private Registration reg;

        public RegistrationInfo(Registration reg) {
            this.reg = reg;
        }

        /// <summary>
        /// Leaves the registration unset, so every property that reads it throws until one is
        /// supplied.
        /// </summary>
        public RegistrationInfo() { }

        public static RegistrationInfo FindByRegistrationId(string regId, ExternalConfiguration externalConfig) {
            RegistrationInfo returnVal = null;

            // Returns null rather than throwing when the id matches no registration.
            Registration reg = Registration.FindById(regId, externalConfig);
            if (reg != null) {
                returnVal = new RegistrationInfo(reg);
            }
            return returnVal;
        }
        
        public static RegistrationInfo[] FindByRegistrationIds(ArrayList regIds, ExternalConfiguration externalConfig) {
            ArrayList regInfos = new ArrayList();

            // Ids that match no registration are skipped silently, so the result can be shorter
            // than the input and loses the link to input positions.
            foreach(string regId in regIds) {
                Registration reg = Registration.FindById(regId, externalConfig);
                if (reg != null) {
                    regInfos.Add(new RegistrationInfo(reg));
                }
            }
            return(regInfos.ToArray(typeof(RegistrationInfo)) as RegistrationInfo[]);
        }

        public XmlElement ToRegistrationStatusXmlElement(XmlDocument data) {
            XmlElement xmlRegStatus = data.CreateElement("RegistrationStatus");
            xmlRegStatus.SetAttribute("CompletionStatus", IsComplete ? "complete" : "incomplete");
            // Pass or fail is written only when success is known, so a failed state is never
            // reported for an unattempted course.
            if (IsSuccessKnown) {
                xmlRegStatus.SetAttribute("SatisfactionStatus", IsPassed ? "passed" : "failed");
            } else {
                xmlRegStatus.SetAttribute("SatisfactionStatus", "unknown");
            }

            xmlRegStatus.SetAttribute("MeasureStatus", IsScoreKnown ? "1" : "0");
            // The score is written only when known; otherwise "0" is written, and MeasureStatus
            // tells readers which case applies.
            xmlRegStatus.SetAttribute("NormalizedMeasure", IsScoreKnown ? ScoreUnformatted.ToString(System.Globalization.CultureInfo.InvariantCulture) : "0");
            xmlRegStatus.SetAttribute("ExperiencedDuration", TrackedTime.ToString());

            return xmlRegStatus;
        }

        /// <summary>
        /// Returns an array of GlobalObjectiveInfo objects that describe the global objectives of the registration.
        /// </summary>
        public GlobalObjectiveInfo[] GlobalObjectives {
            get {
                GlobalObjectiveInfo[] regGlobalObjectives = new GlobalObjectiveInfo[reg.GlobalObjectives.Length];
                for (int x = 0; x < reg.GlobalObjectives.Length; x++) {
                    regGlobalObjectives[x] = new GlobalObjectiveInfo(reg.GlobalObjectives[x]);
                }
                return regGlobalObjectives;
            }
        }

        /// <summary>
        /// The unique identifier for the registration associated with this RegistrationInfo object.
        /// </summary>
        public string RegistrationId {
            get { return reg.Id; }
        }
        
        /// <summary>
        /// Returns an array of ActivityInfo objects that describe all the activities in the course.
        /// </summary>
        /// <remarks>In most courses, there will only be one element in this array - representing the single activity
        /// in the course.  It is possible for courses to have multiple activities, though.</remarks>
        public ActivityInfo[] Activities {
            get {
                ActivityInfo[] regActivities = new ActivityInfo[reg.Activities.Length];
                for (int x = 0; x < reg.Activities.Length; x++) {
                    regActivities[x] = new ActivityInfo(reg.Activities[x]);
                }
                return regActivities;
            }
        }

        /// <summary>
        /// Returns the title for the learning object in this particular registration.
        /// </summary>
        /// <remarks>If the underlying courses does not have a title to return, returns "Course [registrationId]".</remarks>
        public string CourseTitle {
            get {
                // Only the first learning object's title is used; the registration id fallback
                // covers packages with none.
                LearningObject[] learningObjects = reg.Package.LearningObjects;
                if (learningObjects.Length > 0) {
                    return learningObjects[0].Title;
                } else {
                    return "Course " + this.RegistrationId;
                }
            }
        }

        public bool IsComplete {
            // Status is taken from the first activity only; with no activities it is false.
            get { return (reg.Activities.Length > 0 && Activities[0].IsComplete); }
        }

        public bool IsPassed {
            get { return (reg.Activities.Length > 0 && Activities[0].IsPassed); }
        }

        public bool IsSuccessKnown {
            get { return (reg.Activities.Length > 0 && Activities[0].IsSuccessKnown); }
        }

        public bool IsScoreKnown {

            get {

                bool measureStatus = false;

                // Like the other status properties, a registration with no activities returns
                // false. Only the first primary objective of the first activity is read.
                if (reg.Activities.Length == 0) {
                    return false;
                }
                foreach (ActivityObjective obj in reg.Activities[0].ActivityObjectives) {
                    if (obj.Primary) {
                        // The cast assumes MeasureStatus holds a boolean value on the primary
                        // objective.
                        measureStatus = (bool)obj.MeasureStatus;
                        break;
                    }
                }

                return measureStatus;
            }
        }

        public string Score {
            get {
                if (reg.Activities.Length > 0) {
                    return Activities[0].Score;
                }
                // "--" marks a registration with no activities, so callers get a display string
                // rather than an exception.
                return "--";
            }
        }

        public double ScoreUnformatted {
            get {
                if (reg.Activities.Length > 0) {
                    return Activities[0].ScoreUnformatted;
                }
                return 0;
            }
        }

        public long TrackedTime {
            get {
                long totalTime = 0;
                // Sums time over every activity, not just the first, so it can exceed the first
                // activity's own time.
                foreach (ActivityInfo activity in Activities) {
                    totalTime += (long)activity.TimeTaken;
                }
                return totalTime;
            }
        }

        public double CompletionAmount {
            get {

                if (Activities.Length > 0) {
                    // SCORM 2004 4th edition reports completion directly on the first activity, so
                    // no counting is done.
                    if (reg.Package.LearningStandard.Value == LearningStandardValue.SCORM_2004_4TH_EDITION) {
                        return Activities[0].CompletionAmount;
                    }
                    else if (reg.Package.LearningStandard.IsCmi5() && Activities.Length == 2) {
                        return Activities[0].CompletionAmount;
                    }
                    else {
                        int totalUnits = 0;
                        int completedUnits = 0;
                        foreach (Activity oneActivity in reg.Activities) {
                            if (oneActivity.RunTime != null) {
                                totalUnits++;
                                // An activity counts only when it is both completed and satisfied,
                                // so a completed but failed activity lowers the share.
                                if (oneActivity.IsCompleted() && oneActivity.IsSatisfied()) {
                                    completedUnits++;
                                }
                            }
                        }
                        // If no activity has run-time data, totalUnits is zero and 0 is returned.
                        // Example: 3 activities with run-time data, 2 of them
                        // completed and satisfied, gives 2 / 3 = 0.667.
                        if (totalUnits == 0) {
                            return 0;
                        }
                        return (completedUnits * 1.0 / totalUnits);
                    }
                }

                return 0;
            }
        }

        public string FirstCompletionTimestampUtc {
            // Throws when the registration has no activities, since index 0 is read unguarded.
            get { return Activities[0].FirstCompletionTimestampUtc; }
        }

        public DateTime LastRegistrationUpdate {
            get { return reg.Update_dt; }
        }

        public DateTime LastRegistrationUpdateUtc {
            get { return reg.Update_dt_utc; }
        }
    }
}
