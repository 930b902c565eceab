/*
 * Gathers the signed-in user's outstanding work: upcoming events, unfinished eLearning, incomplete
 * learning plans and, separately, pending course feedback. The constructor loads the first three.
 * Feedback is fetched through GetFeedbackToDosCollection, which does its own paging. The drop and
 * delete actions check the caller's own to-do data before changing anything, so a user can only
 * remove items that appear in their own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Extensions;

namespace BrasaRa.Learner.Models
{
	public class LearnerToDoModel
	{
		public List<EventToDo> Events;
		public List<ElearningCourseToDo> ELearnings;
		public List<LearningPlanToDo> Plans;
		public int Count;

        public LearnerToDoModel()
        {
            var u = User.GetCurrentUser(true);
            Events = GetEventToDos(u);
            ELearnings = GetElearningCourseToDosForCurrentUser();
            Plans = GetPlanToDos(u);
        }

        public static void DropELearning(int ssId, int tccoId)
        {
            // A value of -1 marks an id that was not supplied. Either or both ids may be acted on
            // in one call, and each is checked against the current user's incomplete eLearning
            // first.
            if (ssId != -1)
            {
                if (!GetElearningCourseToDosForCurrentUser().Any(o => o.Ssid == ssId))
                {
                    throw new Exception("You do not have permission to drop this eLearning.");
                }
                new TrainingCourseScormCompletion().Drop(ssId);
            }
            
            // The list is fetched again here. If the SCORM drop above succeeded and this check
            // then fails, that drop is not undone.
            if (tccoId != -1)
            {
                if (!GetElearningCourseToDosForCurrentUser().Any(o => o.Tccoid == tccoId))
                {
                    throw new Exception("You do not have permission to drop this eLearning.");
                }
                new TrainingCourseCompletionOverride().Delete(tccoId);
            }
        }
        
        public static void DeleteLearningPlanToDo(int learningPlanID)
        {
            var x = new TrainingLearningPlan();
            x.Retrieve(learningPlanID);
            // The enrollment is looked up for the current user, so only the caller's own plans can
            // be removed.
            var e = new TrainingLearningPlanEnrolledUser(x, User.CurrentUserID);
            if (!e.Retrieve()) throw new Exception("Requested learning plan was not found.");
            // Assigned plans cannot be removed; only self-enrolled ones get past this check.
            if (!e.SelfEnrolled) throw new Exception("You don't have permission to delete this learning plan.");
            // A personal plan is deleted outright along with its related data. For any other plan,
            // only the user's enrollment is removed.
            if (x.IsPersonal)
            {
                LearningPlanUtils.DeleteLearningPlanAndRelatedData(x.ID);
                return;
            }
            e.Delete();
        }
        
        private static List<ElearningCourseToDo> GetElearningCourseToDosForCurrentUser()
        {
            // Missing ids become -1, which DropELearning treats as not supplied.
            return TrainingCourseScormCompletion
                .GetIncompleteElearningForCurrentUser().Select(tc => new ElearningCourseToDo
                {
                    CourseId = tc.TrainingCourseID.ToInt(-1),
                    Ssid = tc.SSID.ToInt(-1),
                    Tccoid = tc.TCCOID.ToInt(-1),
                    Title = tc.CourseName
                }).ToList();
        }
        
        public static List<LearningPlanToDo> GetPlanToDos(User u)
        {
            
            // Each deadline is stored in the plan's own time zone. It is first converted to UTC,
            // then into the user's zone for the display string. A null deadline gives a null UTC
            // value and an empty string, and a missing time zone id falls back to 0.
            return new TrainingLearningPlans()
                .RetrieveIncompleteForCurrentUser()
                .Select(row => new LearningPlanToDo
            {
                LearningPlanId = row.ID.ToInt(-1),
                Name = row.Name,
                IsSelfEnrolled = row.SelfEnrolled.ToBool(),
                IsPersonal = row.IsPersonal.ToBool(),
                PercentComplete = row.PercentComplete.ToInt(0),
                DeadlineDateUTC = row.PeriodDeadlineDate == null ? (DateTime?)null : TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(row.TimeZoneID.ToInt(0)), row.PeriodDeadlineDate.ToDateTime()),
                DeadlineDateLocalized = row.PeriodDeadlineDate == null ? "" : TimeZoneUtils.ToLocalTime(u.ssTimeZone, TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(row.TimeZoneID.ToInt(0)), row.PeriodDeadlineDate.ToDateTime())).GetShortMonthDateTimeString(u.ssTimeZone)
            }).ToList();
        }
        
        private static List<EventToDo> GetEventToDos(User u)
        {
            // Page 1 with int.MaxValue as the page size returns all future events at once.
            return User.GetEvents(u.ID, "", User.EventPeriodFilter.Future, 1, int.MaxValue)
                .Select(ce => new EventToDo
            {
                Title = ce.Course.Title,
                IsOnStandby = ce.OnStandBy,
                IsRegisteredForOnlineAttendance = ce.OnVirtualRoster,
                Location = ce.Location,
                CalendarEventId = ce.Id,
                StartTimeUTC = ce.StartTime,
                StartTimeLocalizedLong = ce.StartTime.ToLocalTime(u.ssTimeZone).GetLongDateTimeRangeString(ce.EndTime.ToLocalTime(u.ssTimeZone), u.ssTimeZone)
            }).ToList();
        }
        
        /// <summary>
        /// Items are ordered newest first. The calendar event supplies the title when present;
        /// otherwise the course title is used. The Select is deferred, so its work runs each time
        /// the result is enumerated.
        /// </summary>
        public static IEnumerable<FeedbackToDo> GetFeedbackToDos(User u)
        {
            return User.EvaluationsToDo(u.UserID)
                .OrderByDescending(item => item.Date).Select(item => new FeedbackToDo
                {
                    Id = item.ID,
                    Title = item.CalendarEvent == null ? item.TrainingCourse.Title : item.CalendarEvent.Title,
                    TimeAttendedLocalized = item.Date.ToLocalTime(u.ssTimeZone).GetShortMonthDateTimeString(),
                    CourseId = item.CourseID
                });
        }
        
        public static FeedbackToDoCollection GetFeedbackToDosCollection(User u, int page)
        {
            // With course ratings off, the collection is empty and Count stays 0.
            if (!new SystemConfiguration().EnableCourseRatings)
            {
                return new FeedbackToDoCollection() { Feedbacks = new List<FeedbackToDo>()};
            }
            var query = GetFeedbackToDos(u);
            // Count is taken over the whole sequence before paging, so the caller gets the total
            // alongside a page of five.
            var count = query.Count();
            var result = query.Page(page, 5).ToList();
            return new FeedbackToDoCollection()
            {
                Feedbacks = result,
                Count = count,
            };
        }
        
        public class EventToDo
        {
            public string Title;
            public bool IsRegisteredForOnlineAttendance;
            public bool IsOnStandby;
            public string Location;
            public int CalendarEventId;
            public DateTime StartTimeUTC;
            /// <summary>
            /// Holds the start-to-end range in the user's time zone, while StartTimeUTC keeps the
            /// raw start.
            /// </summary>
            public string StartTimeLocalizedLong;
        }

        public class ElearningCourseToDo
        {
            public string Title;
            public int CourseId;
            public int Ssid;
            public int Tccoid;
            public bool Completed;
        }

        public class LearningPlanToDo
        {
            public string Name;
            public bool IsSelfEnrolled;
            public DateTime? DeadlineDateUTC;
            public string DeadlineDateLocalized;
            public int LearningPlanId;
            public int PercentComplete;
            public bool IsPersonal;
        }
        
        public class FeedbackToDo
        {
            public int Id;
            public int CourseId;
            public string Title;
            public string TimeAttendedLocalized;
        }
        
        public class FeedbackToDoCollection
        {
            public List<FeedbackToDo> Feedbacks;
            public int Count;
        }
	}
}
