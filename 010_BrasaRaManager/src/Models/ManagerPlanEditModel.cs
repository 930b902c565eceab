/*
 * Loads one personal learning plan for a manager to edit, and applies the manager's changes to it
 * and to similar plans. The constructor reads the plan's name, its first enrollee, that enrollee's
 * start and deadline dates, and its courses. The static Update method compares the submitted name,
 * dates and course IDs with what is stored and records each difference as a flag, an HTML line and
 * a change-summary entry. It saves only when something differs, and it lists the manager's
 * upcoming plans that matched the old values as possible duplicates. DuplicateChanges copies the
 * same values onto chosen duplicates and returns a notification preview for them and the original
 * plan. Dates travel as invariant "MMM d, yyyy" strings; deadlines are pushed to the last second
 * of the chosen day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using VelreVio;
using BrasaRa.DataObjects;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;
using VelreVio.WebComponents;

using static BrasaRa.DataObjects.DataUtils;



using BrasaRa.DataObjects.SharedModels.Select2;



using System.Globalization;


using Newtonsoft.Json;
using Week = BrasaRa.DataObjects.DataUtils.Week;
using static BrasaRa.DataObjects.TrainingCourse;
using static BrasaRa.DataObjects.TrainingLearningPlans;
using static BrasaRa.DataObjects.TrainingCourse.VerificationRequirementType;
using static BrasaRa.DataObjects.SupportUserFlag;

namespace BrasaRa.Manager.Models
{
    /// <summary>
    /// Edit model built on the editor model; the constructor calls the inherited Initialize before
    /// it loads any plan data.
    /// </summary>
    public class ManagerPlanEditModel : ManagerPlanEditorModel
    {
        /// <summary>
        /// Starts as an empty review after construction; the static Update method builds and
        /// returns its own review rather than filling this one.
        /// </summary>
        public UpdateReview PlanUpdateReview;

        /// <summary>
        /// Carries the same values Update takes as parameters (manager, learner, plan, name, both
        /// date strings and the ordered course IDs).
        /// </summary>
        public class PlanToUpdate
        {
            public int ManagerID;
            public int LearnerID;
            public int ID;
            public string Name;
            public string StartDateStringLocalizedToPlan;
            public string DeadlineDateStringLocalizedToPlan;
            public List<int> Courses;
        }

        /// <summary>
        /// Result of Update. Each Changed flag is set only when the submitted value differs from
        /// the stored one, and the HTML and summary entries are written in the same branch.
        /// </summary>
        public class UpdateReview
        {
            public LearningPlanChangeSummary ChangeSummary;
            /// <summary>
            /// Stays empty when nothing changed, because the HTML is copied here only if at least
            /// one list item was written.
            /// </summary>
            public string ChangeSummaryHTML = string.Empty;
            public string NewName = string.Empty;
            public string NewStartDateStringLocalizedToPlan;
            public string NewDeadlineStringLocalizedToPlan;
            public bool DeadlineChanged;
            public bool StartDateChanged;
            public bool NameChanged;
            public bool CoursesChanged;
            /// <summary>
            /// Add and delete lists are computed by set difference, so a pure reordering of courses
            /// leaves both empty.
            /// </summary>
            public List<int> CoursesToAdd;
            public List<int> CoursesToDelete;
            /// <summary>
            /// Remains null unless the matching-plan query returns at least one row.
            /// </summary>
            public List<AvailablePlan> DuplicatePlans;
        }

        /// <summary>
        /// Mirrors the parameter list of DuplicateChanges, including the change summary and the
        /// duplicate plan IDs.
        /// </summary>
        public class DuplicateUpdates
        {
            public int ManagerID;
            public int ID;
            public string Name;
            public string NewStartDateStringLocalizedToPlan;
            public string NewDeadlineStringLocalizedToPlan;
            public List<int> Courses;
            public List<int> DuplicatePlans;
            public LearningPlanChangeSummary ChangeSummary;
        }
        public int ID;
        public string Name;
        public int EmployeeID;
        public string EmployeeName;
        /// <summary>
        /// Both strings use the invariant "MMM d, yyyy" format, so Update's ParseExact can read
        /// them back; they are empty when the date is null.
        /// </summary>
        public string StartDateStringLocalizedToPlan;
        public string DeadlineDateStringLocalizedToPlan;
        public List<Option<string>> SelectedCourses;


        /// <summary>
        /// Throws if planID is negative, if the plan cannot be retrieved, or if it has no
        /// enrollees. Only the first enrollee row supplies the employee and dates.
        /// </summary>
        public ManagerPlanEditModel(User u, int manager, int depth, int location, int planID) {
            Initialize(u, manager, depth, location, planID);
            if (planID < 0) {
                throw new Exception("A plan ID must be supplied");
            }
            DataObjects.TrainingLearningPlan plan = new DataObjects.TrainingLearningPlan();
            if (!plan.Retrieve(planID)) {
                throw new Exception("The requested plan does not exist");
            }
            ID = planID;
            Name = plan.Name;
            DataSet learners = plan.RetrieveAllEnrollees();
            if (learners.Tables[0].Rows.Count == 0) {
                throw new Exception("The plan must have an enrollee");
            }
            // A missing or unreadable UserID becomes -1 rather than throwing.
            EmployeeID = learners.Tables[0].Rows[0]["UserID"].ToInt(-1);
            EmployeeName = learners.Tables[0].Rows[0]["LearnerName"].ToString();
            DateTime? deadline = learners.Tables[0].Rows[0]["InitialDeadlineDate"].ToNullableDateTime();
            DateTime? startDate = learners.Tables[0].Rows[0]["InitialStartDate"].ToNullableDateTime();
            // Invariant culture gives a three-letter English month, an unpadded day and a
            // four-digit year, whatever the server culture.
            DeadlineDateStringLocalizedToPlan = deadline.HasValue ? deadline.Value.ToString("MMM d, yyyy", CultureInfo.InvariantCulture) : "";
            StartDateStringLocalizedToPlan = startDate.HasValue ? startDate.Value.ToString("MMM d, yyyy", CultureInfo.InvariantCulture) : "";


            // Course IDs are kept as strings because the Option items feed a select list of the
            // plan's current courses.
            SelectedCourses = plan.RetrieveTrainingCourses().Tables[0].AsEnumerable()
                .Select(row => new Option<string>
                {
                    Id = row["TrainingCourseID"].ToString(),
                    Text = row["Name"].ToString()
                }).ToList();

            PlanUpdateReview = new UpdateReview();
        }

        /// <summary>
        /// Holds the manager, plan and change summary needed to send a plan-updated notification.
        /// </summary>
        public class UpdateNotificationInfo
        {
            public int ManagerID;
            public int PlanID;
            public LearningPlanChangeSummary ChangeSummary;
        }

        /// <summary>
        /// Validates the plan and enrollment, diffs the name, dates and courses, saves the plan and
        /// enrollment only if any differ, and returns a review with flags, add/delete lists,
        /// duplicates, a change summary and notification HTML.
        /// </summary>
        public static UpdateReview Update(User u, int impersonatingUserID, int learnerID, int planID, string planName, string startDateStringLocalizedToPlan, string deadlineDateStringLocalizedToPlan, List<int> currentCourseIDs)
        {
            var review = new UpdateReview();

            var notificationBuilder = new StringBuilder();
            var plan = new DataObjects.TrainingLearningPlan();
            if (!plan.Retrieve(planID))
            {
                throw new Exception("the requested plan does not exist");
            }
            // Only personal plans pass; any other plan stops the edit before anything is read or
            // written.
            if (!plan.IsPersonal)
            {
                throw new Exception("Only personal learning plans may be edited by a manager.");

            }
            var planEnrolledUser = new DataObjects.TrainingLearningPlanEnrolledUser(plan, learnerID);
            if (!planEnrolledUser.Retrieve())
            {
                throw new Exception("Plan enrollment record for user could not be retrieved.");
            }

            // Captured before any assignment so the duplicate search below uses the enrollment's
            // original start date.
            var previousStartDate = planEnrolledUser.InitialStartDate;

            var teammate = User.Get(learnerID, true);
            if (!teammate.Retrieved)
            {
                throw new Exception("The specified employee does not exist.");
            }



            PlanRuleset rs;
            using (var context = DataObjects.Database.DataContext())
            {
                // First() needs the plan to have at least one ruleset; its ID and version become
                // the single active-version entry of the summary.
                rs = PlanRuleset.Retrieve(context, plan.ID).First();
            }
            // Previous values start empty and are filled only for fields that change, so an
            // unchanged field keeps an empty previous value.
            review.ChangeSummary = new LearningPlanChangeSummary
            {
                PreviousName = string.Empty,
                PreviousStartDate = string.Empty,
                PreviousDeadline = string.Empty,
                ChangedVersions = new List<LearningPlanChangeSummary.ChangedVersion>
                {
                    new LearningPlanChangeSummary.ChangedVersion
                    {
                        IsActiveVersion = true,
                        RulesetId = rs.Ruleset.ID,
                        Version = rs.Ruleset.Version,
                    },
                },
            };
            // Holds a reference to the single version entry, so setting CourseIDsAdded or
            // CourseIDsDeleted later writes straight into the change summary.
            var activeVersion = review.ChangeSummary.ChangedVersions.First();
            var previousName = plan.Name;
            var previousDeadline = planEnrolledUser.InitialDeadlineDate;

            {
                // Plain string inequality is ordinal and case-sensitive, so a change of letter
                // case alone counts as a rename.
                if (planName != plan.Name)
                {
                    review.NameChanged = true;
                    notificationBuilder.Append("<li>" + string.Format(DataObjects.DataUtils.GetGlobalResource("YouChangedTheNameFromXtoY"), HttpUtility.HtmlEncode(plan.Name), HttpUtility.HtmlEncode(planName)) + "</li>");

                    plan.Name = planName;
                    review.ChangeSummary.PreviousName = previousName;
                    review.NewName = planName;
                }
            }

            // Read before any course changes so both the duplicate search and the add/delete diff
            // use the stored list.
            var existingCourseIDs = plan.RetrieveTrainingCourses().Tables[0].AsEnumerable()
                .Select(row => row["TrainingCourseID"].ToInt(-1)).ToList();

            // Matches use the old name, dates and comma-joined course IDs, so the duplicates are
            // plans that looked like this one before the edit.
            var matchingPlan =
                new DataObjects.TrainingLearningPlans().GetMatchingUpcomingForManager(
                    impersonatingUserID, plan.ID, previousName,
                    previousStartDate, previousDeadline, string.Join(",", existingCourseIDs));
            if (matchingPlan.Tables.Count > 0 && matchingPlan.Tables[0].Rows.Count > 0)
            {
                // Every row becomes a personal, unselected candidate; a missing plan ID becomes
                // -1.
                review.DuplicatePlans = matchingPlan.Tables[0].Rows.Cast<DataRow>().Select(row => new AvailablePlan
                {
                    ID = row["LearningPlanID"].ToInt(-1),
                    Name = row["LearninPanName"].ToString(),
                    LearnerName = row["LearnerName"].ToString(),
                    IsPersonal = true,
                    Selected = false
                }).ToList();
            }



            // Supplies MinDate, which is treated as "no start date" when the submitted start is
            // blank.
            var config = new SystemConfiguration();

            {
                DateTime? startDate = string.IsNullOrWhiteSpace(startDateStringLocalizedToPlan) ? null : (DateTime?)DateTime.ParseExact(startDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture);
                // The parsed midnight plus one day minus one second gives 23:59:59 of the chosen
                // day. A string in any other format makes ParseExact throw.
                DateTime? deadlineDate = string.IsNullOrWhiteSpace(deadlineDateStringLocalizedToPlan) ? null : (DateTime?)DateTime.ParseExact(deadlineDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture).AddDays(1).AddSeconds(-1);


                if (startDate.HasValue) // new start date specified..is it different than previous?
                {
                    if (planEnrolledUser.InitialStartDate.HasValue)
                    {
                        // Compares full DateTime values, time of day included, so a stored start
                        // with a non-midnight time differs from the parsed date.
                        if (!planEnrolledUser.InitialStartDate.Value.Equals(startDate))
                        {
                            review.StartDateChanged = true;
                            notificationBuilder.Append("<li>" + string.Format(DataObjects.DataUtils.GetGlobalResource("YouChangedTheStartDateFromXtoY"), planEnrolledUser.InitialStartDate.Value.ToShortDateString(), startDate.Value.ToShortDateString()) + "</li>");
                            review.ChangeSummary.PreviousStartDate = planEnrolledUser.InitialStartDate.Value.ToShortDateString();
                        }
                    }
                    else
                    {
                        review.StartDateChanged = true;
                        notificationBuilder.Append("<li>" + string.Format(DataObjects.DataUtils.GetGlobalResource("YouChangedTheStartDateFromNoStartDateToX"), startDate.Value.ToShortDateString()) + "</li>");
                        review.ChangeSummary.PreviousStartDate = "(none)";
                    }
                }
                else // new start date is null
                {
                    if (planEnrolledUser.InitialStartDate.HasValue)
                    {
                        // Clearing a start date that is stored as MinDate is not counted as a
                        // change, since that value already means no start.
                        if (!planEnrolledUser.InitialStartDate.Equals(config.MinDate))
                        {
                            review.StartDateChanged = true;
                            notificationBuilder.Append("<li>" + string.Format(DataObjects.DataUtils.GetGlobalResource("YouChangedTheStartDateFromXToNoStartDate"), planEnrolledUser.InitialStartDate.Value.ToShortDateString()) + "</li>");
                            review.ChangeSummary.PreviousStartDate = planEnrolledUser.InitialStartDate.Value.ToShortDateString();
                        }
                    }
                }
                // The submitted strings are echoed back even when the dates did not change.
                review.NewStartDateStringLocalizedToPlan = startDateStringLocalizedToPlan;
                review.NewDeadlineStringLocalizedToPlan = deadlineDateStringLocalizedToPlan;

                if (deadlineDate.HasValue) // new deadline date specified..is it different than previous?
                {
                    if (planEnrolledUser.InitialDeadlineDate.HasValue)
                    {
                        // The stored deadline must equal the 23:59:59 value exactly; any other
                        // time on the same day still counts as changed.
                        if (!planEnrolledUser.InitialDeadlineDate.Value.Equals(deadlineDate.Value))
                        {
                            review.DeadlineChanged = true;
                            notificationBuilder.Append("<li>" + string.Format(DataObjects.DataUtils.GetGlobalResource("YouChangedTheDeadlineFromXtoY"), planEnrolledUser.InitialDeadlineDate.Value.ToShortDateString(), deadlineDate.Value.ToShortDateString()) + "</li>");
                            review.ChangeSummary.PreviousDeadline = planEnrolledUser.InitialDeadlineDate.Value.ToShortDateString();
                            review.ChangeSummary.PreviousDeadlineType = TrainingLearningPlan.DeadlineType.SpecifiedDate;
                        }
                    }
                    else
                    {
                        review.DeadlineChanged = true;
                        notificationBuilder.Append("<li>" + string.Format(DataObjects.DataUtils.GetGlobalResource("YouChangedTheDeadlineFromNoDeadlineToX"), deadlineDate.Value.ToShortDateString()) + "</li>");
                        review.ChangeSummary.PreviousDeadline = "(none)";
                        review.ChangeSummary.PreviousDeadlineType = TrainingLearningPlan.DeadlineType.None;
                    }
                }
                else // new deadline date is null
                {
                    if (planEnrolledUser.InitialDeadlineDate.HasValue)
                    {
                        review.DeadlineChanged = true;
                        notificationBuilder.Append("<li>" + string.Format(DataObjects.DataUtils.GetGlobalResource("YouChangedTheDeadlineFromXToNoDeadline"), planEnrolledUser.InitialDeadlineDate.Value.ToShortDateString()) + "</li>");
                        review.ChangeSummary.PreviousDeadline = planEnrolledUser.InitialDeadlineDate.Value.ToShortDateString();
                        review.ChangeSummary.PreviousDeadlineType =
                            TrainingLearningPlan.DeadlineType.SpecifiedDate;
                    }
                }

                // Example: stored [1,2,3] and submitted [3,1,4] give CoursesToAdd [4] and
                // CoursesToDelete [2]; submitted [3,2,1] gives neither.
                review.CoursesToAdd = new List<int>();
                foreach (var id in currentCourseIDs)
                {
                    if (!existingCourseIDs.Contains(id))
                    {
                        review.CoursesToAdd.Add(id);
                        review.CoursesChanged = true;
                    }
                }

                review.CoursesToDelete = new List<int>();
                foreach (var id in existingCourseIDs)
                {
                    if (!currentCourseIDs.Contains(id))
                    {
                        review.CoursesToDelete.Add(id);
                        review.CoursesChanged = true;
                    }
                }

                if (review.CoursesToAdd.Count > 0)
                {
                    // A course that cannot be retrieved is left out of the HTML list but stays in
                    // CoursesToAdd and the summary.
                    notificationBuilder.Append("<li>" + DataObjects.DataUtils.GetGlobalResource("YouAddedTheFollowingCourses") + "</li><ul>");
                    foreach (var id in review.CoursesToAdd)
                    {
                        var course = new DataObjects.TrainingCourse();
                        if (course.Retrieve(id.ToInt(-1)))
                        {
                            notificationBuilder.Append("<li>" + course.FormattedCourseName + "</li>");
                        }
                    }
                    notificationBuilder.Append("</ul>");

                    // Stored as a comma-joined ID string on the active version entry.
                    activeVersion.CourseIDsAdded = string.Join(",", review.CoursesToAdd);

                }
                if (review.CoursesToDelete.Count > 0)
                {
                    notificationBuilder.Append("<li>" + DataObjects.DataUtils.GetGlobalResource("YouRemovedTheFollowingCourses") + "</li><ul>");
                    foreach (var id in review.CoursesToDelete)
                    {
                        var course = new DataObjects.TrainingCourse();
                        if (course.Retrieve(id.ToInt(-1)))
                        {
                            notificationBuilder.Append("<li>" + course.FormattedCourseName + "</li>");
                        }
                    }
                    notificationBuilder.Append("</ul>");
                    activeVersion.CourseIDsDeleted = string.Join(",", review.CoursesToDelete.ToArray());
                }

                if (review.CoursesChanged)
                {
                    // The course list is rebuilt from scratch, and each course's position is its
                    // index in the submitted list.
                    plan.RemoveAllTrainingCourses();
                    for (var i = 0; i < currentCourseIDs.Count; i++)
                    {
                        plan.AddTrainingCourse(currentCourseIDs[i], 0, i);
                    }
                }
                // Nothing is saved and no activity is logged when every flag is false.
                if (review.NameChanged || review.DeadlineChanged || review.CoursesChanged || review.StartDateChanged)
                {
                    plan.Name = planName;
                    plan.UserIDEditedBy = impersonatingUserID;
                    plan.Save(true);
                    // Both dates are written together, even when only one of them changed.
                    planEnrolledUser.AssignInitialDeadlineAndStartDate(deadlineDate, startDate);
                    planEnrolledUser.Save();
                    new DataObjects.ActivityLog().AddLogEntry(impersonatingUserID, plan.ID, null,
                        DataObjects.ActivityLog.ActivityTypeID.AssignedLearningPlan, null, plan.Name);
                }
                if (notificationBuilder.Length > 0)
                {
                    // The heading uses the plan's new name, HTML-encoded, and is inserted before
                    // the list items, which are then closed with the final tag.
                    notificationBuilder.Insert(0, "<strong>" + string.Format(DataObjects.DataUtils.GetGlobalResource("CongratulationsYouHaveUpdatedTheLearningPlanXForY"), HttpUtility.HtmlEncode(plan.Name), teammate.FullName) + "</strong><ul>");
                    notificationBuilder.Append("</ul>");
                    review.ChangeSummaryHTML = notificationBuilder.ToString();
                }
                return review;
            }
        }


        /// <summary>
        /// Applies the submitted name, course list and dates to each listed duplicate plan, then
        /// builds a plan-updated notification preview for those plans plus the edited plan.
        /// </summary>
        public static ManagerPlanNotificationsModel.NotificationPreview DuplicateChanges(User u, int impersonatingUserID, int id, string name, string startDateStringLocalizedToPlan, string deadlineDateStringLocalizedToPlan, List<int> courses, List<int> duplicatePlans, LearningPlanChangeSummary changeSummary)
        {
            var plan = new TrainingLearningPlan();
            if (!plan.Retrieve(id))
            {
                throw new Exception("Requested plan does not exist.");
            }
            // Same parsing as Update: a blank string means null, and the deadline becomes 23:59:59
            // of its day.
            DateTime? startDate = string.IsNullOrWhiteSpace(startDateStringLocalizedToPlan) ? null : (DateTime?)DateTime.ParseExact(startDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture);
            DateTime? deadlineDate = string.IsNullOrWhiteSpace(deadlineDateStringLocalizedToPlan) ? null : (DateTime?)DateTime.ParseExact(deadlineDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture).AddDays(1).AddSeconds(-1);

            // IDs that do not retrieve are skipped. A plan that is not personal or was not created
            // by this manager throws, and plans earlier in the loop stay saved.
            foreach (var planID in duplicatePlans)
            {
                var pln = new TrainingLearningPlan();
                if (pln.Retrieve(planID))
                {
                    if (!pln.IsPersonal)
                    {
                        throw new Exception("Only personal learning plans may be edited by a manager.");
                    }
                    if (pln.UserIDCreatedBy != impersonatingUserID)
                    {
                        throw new Exception("The specified manager does not have access to this personal plan.");
                    }
                    // An empty name keeps each duplicate's current name; the name must not be
                    // null, since its Length is read.
                    if (name.Length > 0)
                    {
                        pln.Name = name;
                    }
                    // Courses are rewritten in the submitted order, with order starting at 0.
                    pln.RemoveAllTrainingCourses();
                    var order = 0;
                    foreach (var courseID in courses)
                    {
                        pln.AddTrainingCourse(courseID, 0, order++);
                    }
                    pln.UserIDEditedBy = impersonatingUserID;
                    pln.Save(true);

                    // With no enrollee rows the ID stays -1 and is still used for the enrollment
                    // lookup below.
                    var learnerID = -1;
                    var learners = pln.RetrieveAllEnrollees();
                    if (learners.Tables.Count > 0 && learners.Tables[0].Rows.Count > 0)
                    {
                        learnerID = learners.Tables[0].Rows[0]["UserID"].ToInt(-1);
                    }

                    new DataObjects.ActivityLog().AddLogEntry(impersonatingUserID, pln.ID, null,
                        DataObjects.ActivityLog.ActivityTypeID.AssignedLearningPlan, null, pln.Name);

                    // The first enrollee's enrollment gets the same start and deadline as the
                    // edited plan.
                    var pleu = new TrainingLearningPlanEnrolledUser(pln.ID, learnerID);
                    pleu.Retrieve();
                    pleu.AssignInitialDeadlineAndStartDate(deadlineDate, startDate);
                    pleu.Save();

                }
            }
            // Adds the edited plan to the caller's list, so the preview covers it together with
            // all the duplicates.
            duplicatePlans.Add(id);
            return ManagerPlanNotificationsModel.GetNotificationPreview(impersonatingUserID, duplicatePlans, NotificationTypes.PLAN_UPDATED, changeSummary, null);
        }

    }
}
