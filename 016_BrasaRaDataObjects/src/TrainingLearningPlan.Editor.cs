/*
 * Gives the plan editor and manager screens their reads and writes: plan rule versions, enrolment
 * lists, personal plan creation and copying, assignable and matching plan lists, course and
 * employee pages, and notification e-mail text. Most readers open a DataContext, load rows with
 * LINQ, and copy them into one DataTable inside a DataSet. Callers read that DataTable's columns
 * by name. Creating a personal plan runs in steps that each commit before the next: the shorter
 * overload saves the plan with its first course, then the creator flags are set, then the
 * remaining courses are added. The enrolment lists that filter do so in memory, on the table
 * RetrieveAllEnrollees builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Models.Manager;

namespace BrasaRa.DataObjects
{
    /// <summary>The versions of a plan's rules.</summary>
    public class PlanRuleset
    {
        /// <summary>
        /// Retrieve fills one wrapper per stored version row.
        /// </summary>
        public LearningPlanRuleset Ruleset { get; set; }

        /// <summary>The plan's rule versions, the active one first (a plan without one gets version 1).</summary>
        public static IEnumerable<PlanRuleset> Retrieve(DataContext dc, int learningPlanId)
        {
            // A plan with no rule rows gets an active version 1, written and submitted before the
            // query below. So the caller always receives at least one version, and reading has a
            // write as a side effect.
            if (!dc.LearningPlanRulesets.Any(r => r.LearningPlanID == learningPlanId))
            {
                dc.LearningPlanRulesets.InsertOnSubmit(new LearningPlanRuleset { LearningPlanID = learningPlanId, Version = 1, IsActive = true, DateCreated = DateTime.UtcNow });
                dc.SubmitChanges();
            }
            // Sorting IsActive descending puts true before false, so the active version comes
            // first and the rest follow newest first: active v2 with v1 and v3 gives v2, v3, v1.
            // ToList runs the query before the wrapping Select, which then runs in memory each
            // time the result is enumerated.
            return dc.LearningPlanRulesets.Where(r => r.LearningPlanID == learningPlanId).OrderByDescending(r => r.IsActive).ThenByDescending(r => r.Version).ToList()
                .Select(r => new PlanRuleset { Ruleset = r });
        }
    }

    public partial class TrainingLearningPlan
    {
        /// <summary>Whether the plan's new enrolments are told by e-mail (they are, unless the plan is personal and made by its learner).</summary>
        public bool SendEnrollmentNotifications
        {
            // True for every group plan and for a personal plan a manager made. False only for a
            // personal plan whose CreatedByManager is false.
            get { return !IsPersonal || CreatedByManager; }
        }

        public void Save(bool updateEditedDate)
        {
            Save();
        }

        public void RemoveAllTrainingCourses()
        {
            // Deletes this plan's course link rows in one SubmitChanges; the course records
            // themselves stay.
            using (DataContext dc = Database.DataContext())
            {
                int planId = ID;
                dc.LearningPlanCourses.DeleteAllOnSubmit(dc.LearningPlanCourses.Where(c => c.LearningPlanID == planId));
                dc.SubmitChanges();
            }
        }

        /// <summary>The plan's enrollees (UserID, LearnerName, eMail, InitialStartDate, InitialDeadlineDate, PendingEnrollmentNotification), of one learner when given.</summary>
        public DataSet RetrieveAllEnrollees(int? userId = null)
        {
            int planId = ID;
            using (DataContext dc = Database.DataContext())
            {
                // A null userId keeps every enrollee, and a value narrows the list to that
                // learner. The inner join drops enrolments whose user row is missing. Rows are
                // sorted by last name, then first name.
                var rows = (from e in dc.LearningPlanEnrolledUsers
                            join u in dc.DataImportUsers on e.UserID equals u.ID
                            where e.LearningPlanID == planId && (userId == null || e.UserID == userId)
                            orderby u.LastName, u.FirstName
                            select new { e, u }).ToList();
                var table = new DataTable("Enrollees");
                // The columns are untyped objects, so missing dates can be stored as DBNull.
                foreach (string column in new[] { "UserID", "LearnerName", "FullName", "eMail", "InitialStartDate", "InitialDeadlineDate", "PendingEnrollmentNotification" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                foreach (var x in rows)
                {
                    // Null name parts become empty and the result is trimmed, so a learner with
                    // only the last name "Ng" gives "Ng" rather than " Ng". LearnerName and
                    // FullName get the same text, so callers reading either column see the name.
                    string name = ((x.u.FirstName ?? "") + " " + (x.u.LastName ?? "")).Trim();
                    table.Rows.Add(x.u.ID, name, name, x.u.EMail, (object)x.e.InitialStartDate ?? DBNull.Value, (object)x.e.InitialDeadlineDate ?? DBNull.Value, x.e.PendingEnrollmentNotification);
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }

        /// <summary>The ids of the plan's enrollees (UserID), only those still to be told of their enrolment when asked.</summary>
        public DataSet RetrieveAllEnrolleeIDs(bool pendingNotificationOnly)
        {
            DataSet all = RetrieveAllEnrollees();
            if (pendingNotificationOnly)
            {
                // The rows to drop are copied with ToList first, because removing rows while
                // enumerating the same Rows collection would throw. A row stays only when its
                // PendingEnrollmentNotification value reads as true through ToBool.
                foreach (DataRow row in all.Tables[0].Rows.Cast<DataRow>().Where(r => !r["PendingEnrollmentNotification"].ToBool()).ToList())
                {
                    all.Tables[0].Rows.Remove(row);
                }
            }
            return all;
        }

        /// <summary>The enrollees still to be told of their enrolment (UserID, FullName, eMail).</summary>
        public DataSet RetrievePendingEnrollmentNotifications()
        {
            // Returns the same table as RetrieveAllEnrolleeIDs(true): every column of
            // RetrieveAllEnrollees, limited to the pending rows.
            return RetrieveAllEnrolleeIDs(true);
        }

        /// <summary>Everyone enrolled in the plan (UserID, FullName, eMail): who is told of its updates.</summary>
        public DataSet RetrieveNotificationRecipients()
        {
            // Returns every enrollee, with no pending filter.
            return RetrieveAllEnrollees();
        }

        /// <summary>A personal copy of this plan (same courses) for the learner, enrolled; gives back the new plan.</summary>
        public TrainingLearningPlan CopyPersonalLearningPlan(int learnerId, string name, bool selfEnrolled, DateTime? deadlineDate, DateTime? startDate, bool sendEnrollmentNotifications = false)
        {
            // The copy is always personal, marked as made by a manager, with the current user as
            // its creator. Its name and dates come from the arguments; its description and time
            // zone come from this plan.
            var copy = new TrainingLearningPlan
            {
                Name = name,
                Description = Description,
                IsPersonal = true,
                CreatedByManager = true,
                UserIDCreatedBy = User.CurrentUserID,
                TimeZoneID = TimeZoneID,
                StartDate = startDate,
                DeadlineDate = deadlineDate
            };
            // Saved first so the copy has an ID before its courses and enrolment refer to it.
            copy.Save();
            // Only course ids carry over, read from TrainingCourseID in the first table this plan
            // returns.
            foreach (DataRow row in RetrieveTrainingCourses().Tables[0].Rows)
            {
                copy.AddTrainingCourse(row["TrainingCourseID"].ToInt());
            }
            // The enrolment stores the same start and deadline as the copy's plan dates. The
            // notification flag defaults to false, so no mail is pending unless the caller asks
            // for one.
            var enrolment = new TrainingLearningPlanEnrolledUser(copy, learnerId)
            {
                SelfEnrolled = selfEnrolled,
                CreatedByManager = true,
                UserIDCreatedBy = User.CurrentUserID,
                InitialStartDate = startDate,
                InitialDeadlineDate = deadlineDate,
                PendingEnrollmentNotification = sendEnrollmentNotifications
            };
            enrolment.Save();
            return copy;
        }
    }

    public partial class TrainingLearningPlanEnrolledUser
    {
        public void AssignInitialDeadlineAndStartDate(DateTime? deadlineDate, DateTime? startDate)
        {
            // Sets the two fields only; nothing is written here.
            InitialDeadlineDate = deadlineDate;
            InitialStartDate = startDate;
        }
    }

    public partial class TrainingLearningPlans
    {
        /// <summary>
        /// A personal plan holding the courses for the learner, made by a manager or by the learner, enrolled; gives back the
        /// plan's id.
        /// </summary>
        public int SaveNewPersonalLearningPlan(string name, DateTime? startDate, DateTime? deadlineDate, int[] trainingCourseIds, int userId, int timeZoneId, bool selfEnrolled, bool createdByManager, int createdByUserId)
        {
            // The shorter overload takes one course id, so the first id goes through it, and -1 is
            // passed when the array is empty. Its return value is used below as a
            // LearningPlanEnrolledUsers ID. For ids {5, 8, 9}, 5 goes through the overload, and 8
            // and 9 are added after the commit below.
            int enrolmentId = SaveNewPersonalLearningPlan(name, startDate, deadlineDate, trainingCourseIds.Length == 0 ? -1 : trainingCourseIds[0], userId, timeZoneId, selfEnrolled);
            using (DataContext dc = Database.DataContext())
            {
                // First throws if the enrolment or plan row is not found.
                var enrolment = dc.LearningPlanEnrolledUsers.First(e => e.ID == enrolmentId);
                var plan = dc.LearningPlans.First(p => p.ID == enrolment.LearningPlanID);
                plan.CreatedByManager = createdByManager;
                plan.UserIDCreatedBy = createdByUserId;
                enrolment.CreatedByManager = createdByManager;
                enrolment.UserIDCreatedBy = createdByUserId;
                // An enrolment a manager made is marked pending notification; one the learner made
                // is not.
                enrolment.PendingEnrollmentNotification = createdByManager;
                // With no ids, every course row of the plan is removed, so the plan ends with none
                // whatever the overload stored for -1.
                if (trainingCourseIds.Length == 0)
                {
                    dc.LearningPlanCourses.DeleteAllOnSubmit(dc.LearningPlanCourses.Where(c => c.LearningPlanID == plan.ID));
                }
                // Committed before the other courses are added through a separate
                // TrainingLearningPlan, which loads the plan by its id.
                dc.SubmitChanges();
                var tlp = new TrainingLearningPlan();
                tlp.Retrieve(plan.ID);
                foreach (int courseId in trainingCourseIds.Skip(1))
                {
                    tlp.AddTrainingCourse(courseId);
                }
                return plan.ID;
            }
        }

        /// <summary>
        /// The plans a manager may assign (LearningPlanID, Name, LearnerName, IsPersonal): public or assignable group plans, and
        /// the personal plans the manager made; of the type and creator asked for.
        /// </summary>
        public DataSet GetManagerAssignable(LearningPlanActivityCreatedByTypes createdByType, LearningPlanActivityDeadlineTypes deadlineType, LearningPlanTypes planType, int managerId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The base query keeps undeleted group plans that are public or assignable by
                // managers, plus the personal plans this manager created. The filters below narrow
                // that list in memory, and an enum value not tested leaves it unchanged.
                var plans = dc.LearningPlans.Where(p => !p.Deleted && ((!p.IsPersonal && (p.Public || p.AllowManagerToAssign)) || (p.IsPersonal && p.UserIDCreatedBy == managerId))).ToList();
                if (planType == LearningPlanTypes.Group)
                {
                    plans = plans.Where(p => !p.IsPersonal).ToList();
                }
                else if (planType == LearningPlanTypes.Personal)
                {
                    plans = plans.Where(p => p.IsPersonal).ToList();
                }
                if (createdByType == LearningPlanActivityCreatedByTypes.Me)
                {
                    plans = plans.Where(p => p.UserIDCreatedBy == managerId).ToList();
                }
                else if (createdByType == LearningPlanActivityCreatedByTypes.SomeoneElse)
                {
                    plans = plans.Where(p => p.UserIDCreatedBy != managerId).ToList();
                }
                DateTime now = DateTime.UtcNow;
                // Recent means the deadline has passed; Upcoming means it is now or later, in UTC.
                // Plans with no deadline are dropped by both and kept only when neither is asked
                // for.
                if (deadlineType == LearningPlanActivityDeadlineTypes.Recent)
                {
                    plans = plans.Where(p => p.DeadlineDate != null && p.DeadlineDate < now).ToList();
                }
                else if (deadlineType == LearningPlanActivityDeadlineTypes.Upcoming)
                {
                    plans = plans.Where(p => p.DeadlineDate != null && p.DeadlineDate >= now).ToList();
                }
                var planIds = plans.Select(p => p.ID).ToList();
                // One query fetches the enrollee names for all kept plans rather than one query
                // per plan.
                var learners = (from e in dc.LearningPlanEnrolledUsers join u in dc.DataImportUsers on e.UserID equals u.ID where planIds.Contains(e.LearningPlanID) select new { e.LearningPlanID, u.FirstName, u.LastName }).ToList();
                var table = new DataTable("Plans");
                foreach (string column in new[] { "LearningPlanID", "Name", "LearnerName", "IsPersonal" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                foreach (var plan in plans.OrderBy(p => p.Name))
                {
                    // Only personal plans show a learner, taken from the first enrolment found for
                    // the plan. Group plans, and personal plans with no enrollee, get "".
                    var learner = plan.IsPersonal ? learners.FirstOrDefault(l => l.LearningPlanID == plan.ID) : null;
                    table.Rows.Add(plan.ID, plan.Name, learner == null ? "" : ((learner.FirstName ?? "") + " " + (learner.LastName ?? "")).Trim(), plan.IsPersonal);
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }

        /// <summary>
        /// The manager's other personal plans that match the one being edited (same name and courses) and have not ended:
        /// the copies that the same change may be applied to (LearningPlanID, LearninPanName, LearnerName).
        /// </summary>
        public DataSet GetMatchingUpcomingForManager(int managerId, int learningPlanId, string name, DateTime? startDate, DateTime? deadlineDate, string courseIdsCsv)
        {
            // Ids are split on commas, blanks are dropped, and the rest are sorted. So "7,3" and
            // "3,7" both match a plan holding courses 3 and 7, while duplicates still count:
            // "3,3,7" matches neither.
            var courseIds = (courseIdsCsv ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.ToInt(-1)).OrderBy(c => c).ToList();
            DateTime now = DateTime.UtcNow;
            using (DataContext dc = Database.DataContext())
            {
                // A candidate must be one of the manager's undeleted personal plans, with exactly
                // the same name, other than the plan being edited.
                var candidates = dc.LearningPlans.Where(p => !p.Deleted && p.IsPersonal && p.UserIDCreatedBy == managerId && p.ID != learningPlanId && p.Name == name).ToList();
                var table = new DataTable("Matching");
                foreach (string column in new[] { "LearningPlanID", "LearninPanName", "LearnerName" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                foreach (var plan in candidates)
                {
                    int planId = plan.ID;
                    // Sorted the same way so SequenceEqual compares the two id lists position by
                    // position.
                    var planCourses = dc.LearningPlanCourses.Where(c => c.LearningPlanID == planId).Select(c => c.TrainingCourseID).ToList().OrderBy(c => c).ToList();
                    var enrolment = dc.LearningPlanEnrolledUsers.FirstOrDefault(e => e.LearningPlanID == planId);
                    // A plan is skipped when its courses differ, it has no enrolment, or its first
                    // enrolment's initial deadline has passed. A null deadline counts as not
                    // ended.
                    if (!planCourses.SequenceEqual(courseIds) || enrolment == null || (enrolment.InitialDeadlineDate != null && enrolment.InitialDeadlineDate < now))
                    {
                        continue;
                    }
                    // First throws when the enrolled user's row is missing.
                    var learner = dc.DataImportUsers.First(u => u.ID == enrolment.UserID);
                    table.Rows.Add(plan.ID, plan.Name, ((learner.FirstName ?? "") + " " + (learner.LastName ?? "")).Trim());
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }
    }


    public partial class TrainingCourses
    {
        /// <summary>
        /// Passed as the types filter of GetPage; All adds no filter.
        /// </summary>
        public enum TrainingCourseTypes
        {
            All = 0,
            ClassroomLocation = 1,
            OnlineClass = 2
        }

        /// <summary>
        /// A page of the active courses (ID, CourseTitle "prefix-number title"), classroom or online ones when asked, whose
        /// title holds the text.
        /// </summary>
        public DataSet GetPage(int pageIndex, int pageSize, string searchText, TrainingCourseTypes types, bool activeOnly, string userIds, bool includeInstructorLed, bool includeOnline)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Deleted courses are always left out. activeOnly further requires a course to be
                // active and not disabled.
                IQueryable<Entities.TrainingCourse> courses = dc.TrainingCourses.Where(c => !c.Deleted && (!activeOnly || (c.IsActive && !c.Disabled)));
                if (types == TrainingCourseTypes.ClassroomLocation)
                {
                    // Compared with true, so courses whose InstructorLed is null are excluded.
                    courses = courses.Where(c => c.InstructorLed == true);
                }
                else if (types == TrainingCourseTypes.OnlineClass)
                {
                    courses = courses.Where(c => c.ELearningContent);
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.ToLower();
                    // The search runs on the same "prefix-number title" text the CourseTitle
                    // column shows, lower-cased on both sides. For example, "c-10" matches
                    // "ABC-101 Safety".
                    courses = courses.Where(c => (c.Prefix + "-" + c.Number + " " + c.Title).ToLower().Contains(text));
                }
                // All matches are loaded, then paged in memory. pageIndex 3 with pageSize 20 skips
                // 60 rows and takes 20, and a negative index reads the first page.
                var list = courses.OrderBy(c => c.Prefix).ThenBy(c => c.Number).ToList().Skip(Math.Max(pageIndex, 0) * Math.Min(pageSize, int.MaxValue / 2)).Take(pageSize).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Courses", list, DataTables.Col<Entities.TrainingCourse>("ID", c => c.ID),
                    DataTables.Col<Entities.TrainingCourse>("CourseTitle", c => c.Prefix + "-" + c.Number + " " + c.Title)));
                return ds;
            }
        }
    }

    public partial class Users
    {
        /// <summary>
        /// A page of the manager's employees (ID, FirstName, LastName, eMail, ManagerUserID, ManagerEmail), at a location and in
        /// an audience when given, whose name holds the text, sorted by name.
        /// </summary>
        public DataSet GetPageOfEmployees(int pageIndex, int pageSize, string searchText, int managerId, bool directReportsOnly, bool includeDisabled, string orderBy, int locationId, int audienceId)
        {
            // RetrieveLearners takes a one-based page number, hence pageIndex + 1. The search, the
            // location and audience filtering, and the paging all happen there.
            var learners = UserManagers.RetrieveLearners(managerId, directReportsOnly, searchText, locationId, audienceId, pageIndex + 1, pageSize);
            using (DataContext dc = Database.DataContext())
            {
                var ids = learners.Select(l => l.UserID).ToList();
                var users = dc.DataImportUsers.Where(u => ids.Contains(u.ID)).ToList();
                // The page's managers are loaded in one query; users with no direct manager add
                // nothing to it.
                var managerIds = users.Where(u => u.DirectManagerID != null).Select(u => u.DirectManagerID.Value).Distinct().ToList();
                var managers = dc.DataImportUsers.Where(u => managerIds.Contains(u.ID)).ToList();
                var table = new DataTable("Employees");
                foreach (string column in new[] { "ID", "FirstName", "LastName", "eMail", "ManagerUserID", "ManagerEmail" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                // Rows are sorted by first name, then last name, then e-mail.
                foreach (var u in users.OrderBy(u => u.FirstName).ThenBy(u => u.LastName).ThenBy(u => u.EMail))
                {
                    var manager = managers.FirstOrDefault(m => m.ID == u.DirectManagerID);
                    // ManagerUserID is -1 when the user has no direct manager. ManagerEmail is ""
                    // when that manager's row was not loaded.
                    table.Rows.Add(u.ID, u.FirstName, u.LastName, u.EMail, (object)u.DirectManagerID ?? -1, manager == null ? "" : manager.EMail);
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }
    }

    public static partial class LearningPlanUtils
    {
        /// <summary>
        /// The plan's e-mail of the kind asked for, filled in from the plan's templates; the learner's name stays "{Name}", filled in
        /// for each recipient when the mail is queued.
        /// </summary>
        public static void GetNotificationMessageTemplates(TrainingLearningPlans.NotificationTypes type, int userId, TrainingLearningPlan plan, LearningPlanChangeSummary changeSummary,
            int managerId, bool html, out string subject, out string body)
        {
            User manager = User.Get(managerId, true);
            string changes = "";
            // The change paragraph is built only when the summary carries a previous name. It
            // shows the old and new names, HTML-encoded, with an arrow between; otherwise
            // {Changes} becomes "".
            if (changeSummary != null && !string.IsNullOrEmpty(changeSummary.PreviousName))
            {
                changes = "<p>" + System.Web.HttpUtility.HtmlEncode(changeSummary.PreviousName) + " &rarr; " + System.Web.HttpUtility.HtmlEncode(plan.Name) + "</p>";
            }
            // The plan and manager names are HTML-encoded, and the link is the application root
            // plus "learner/plans/" and the plan id. {Name} is left in the text.
            Func<string, string> fill = text => text.Replace("{Plan}", System.Web.HttpUtility.HtmlEncode(plan.Name))
                .Replace("{Manager}", System.Web.HttpUtility.HtmlEncode(manager.FullName)).Replace("{Url}", Paths.ApplicationRootUrl(true) + "learner/plans/" + plan.ID).Replace("{Changes}", changes);
            // The updated template form is chosen only for the Completion type when a change
            // summary is given.
            bool updated = type == TrainingLearningPlans.NotificationTypes.Completion && changeSummary != null;
            // After filling, the subject turns "&amp;" back into "&", so an ampersand in the plan
            // name reads plainly there; other encoded characters stay encoded.
            subject = fill(PlanNotificationTemplates.Subject(type, updated)).Replace("&amp;", "&");
            body = fill(PlanNotificationTemplates.Body(type, updated));
        }
    }
}
