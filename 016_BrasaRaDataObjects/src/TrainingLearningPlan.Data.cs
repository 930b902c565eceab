/*
 * Loads, saves and queries learning plans, their course lists and learners' enrolments.
 * TrainingLearningPlan holds one LearningPlanRow and exposes its columns. Retrieve loads a
 * non-deleted row, and Save inserts it when its ID is not positive and updates it otherwise.
 * TrainingLearningPlanEnrolledUser creates its enrolment row lazily and keeps a period row beside
 * it on Save. TrainingLearningPlans builds status lists from PlanUsers.Get joined with the plan
 * rows, and chains plan save, course add and enrolment save for a new personal plan.
 * LearningPlanUtils maps status codes to labels and deletes a plan with its dependent rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class TrainingLearningPlan
    {
        /// <summary>
        /// Starts as an empty row so the properties can be set before any Retrieve; Save treats it
        /// as new while its ID is 0 or less.
        /// </summary>
        private LearningPlanRow _row = new LearningPlanRow();

        public bool Retrieved { get; private set; }
        public int ID { get { return _row.ID; } set { _row.ID = value; } }
        public string Name { get { return _row.Name; } set { _row.Name = value; } }
        public string Description { get { return _row.Description; } set { _row.Description = value; } }
        public bool IsPersonal { get { return _row.IsPersonal; } set { _row.IsPersonal = value; } }
        public bool Public { get { return _row.Public; } set { _row.Public = value; } }
        public bool AllowManagerToAssign { get { return _row.AllowManagerToAssign; } set { _row.AllowManagerToAssign = value; } }
        public bool CreatedByManager { get { return _row.CreatedByManager; } set { _row.CreatedByManager = value; } }
        /// <summary>
        /// A plan without a creator reads as -1.
        /// </summary>
        public int UserIDCreatedBy { get { return _row.UserIDCreatedBy ?? -1; } set { _row.UserIDCreatedBy = value; } }
        public int? UserIDEditedBy { get { return _row.UserIDEditedBy; } set { _row.UserIDEditedBy = value; } }
        public int? NextLearningPlanID { get { return _row.NextLearningPlanID; } set { _row.NextLearningPlanID = value; } }
        public DateTime? StartDate { get { return _row.StartDate; } set { _row.StartDate = value; } }
        public DateTime? DeadlineDate { get { return _row.DeadlineDate; } set { _row.DeadlineDate = value; } }
        public int TimeZoneID { get { return _row.TimeZoneID; } set { _row.TimeZoneID = value; } }
        /// <summary>
        /// Looked up from TimeZoneID on each read, so it follows later changes of that id.
        /// </summary>
        public SSTimeZone ssTimeZone { get { return SSTimeZone.Get(_row.TimeZoneID); } }
        public int CurrentUserID { get { return User.CurrentUserID; } }

        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Tracking is off because the row is kept after this context is disposed; Save
                // writes it back through a new context.
                dc.ObjectTrackingEnabled = false;
                LearningPlanRow row = dc.LearningPlans.FirstOrDefault(p => p.ID == id && !p.Deleted);
                Retrieved = row != null;
                // When no row matches, the previous contents of _row stay and only Retrieved turns
                // false.
                if (row != null)
                {
                    _row = row;
                }
                return Retrieved;
            }
        }

        /// <summary>Inserts the plan or writes its columns back.</summary>
        public void Save()
        {
            using (DataContext dc = Database.DataContext())
            {
                // An ID of 0 or less marks a new plan; it is reset to 0 and stamped with its UTC
                // creation time before the insert.
                if (_row.ID <= 0)
                {
                    _row.ID = 0;
                    _row.DateCreated = DateTime.UtcNow;
                    dc.LearningPlans.InsertOnSubmit(_row);
                }
                else
                {
                    dc.Db.Update(_row);
                }
                // Callers read ID right after Save, as SaveNewPersonalLearningPlan does before
                // adding the course and the enrolment.
                dc.SubmitChanges();
            }
            Retrieved = true;
        }

        /// <summary>Adds the course at the end of the plan (once).</summary>
        public void AddTrainingCourse(int trainingCourseId)
        {
            using (DataContext dc = Database.DataContext())
            {
                int planId = ID;
                // A course already on the plan keeps its place and nothing is written.
                if (dc.LearningPlanCourses.Any(c => c.LearningPlanID == planId && c.TrainingCourseID == trainingCourseId))
                {
                    return;
                }
                // The nullable cast lets Max give null for a plan without courses, so the first
                // course gets SortOrder 1; with orders 1, 2 and 5 the new course gets 6.
                int order = dc.LearningPlanCourses.Where(c => c.LearningPlanID == planId).Select(c => (int?)c.SortOrder).Max() ?? 0;
                dc.LearningPlanCourses.InsertOnSubmit(new LearningPlanCourse { LearningPlanID = planId, TrainingCourseID = trainingCourseId, SortOrder = order + 1 });
                dc.SubmitChanges();
            }
        }

        public void RemoveTrainingCourse(int trainingCourseId)
        {
            using (DataContext dc = Database.DataContext())
            {
                int planId = ID;
                // Deleting leaves a gap in SortOrder; AddTrainingCourse still appends at the end
                // because it takes the maximum.
                dc.LearningPlanCourses.DeleteAllOnSubmit(dc.LearningPlanCourses.Where(c => c.LearningPlanID == planId && c.TrainingCourseID == trainingCourseId));
                dc.SubmitChanges();
            }
        }
    }

    /// <summary>A learner's enrolment in a plan.</summary>
    public partial class TrainingLearningPlanEnrolledUser
    {
        private readonly TrainingLearningPlan _plan;
        private readonly int _userId;
        /// <summary>
        /// Null until Retrieve finds an enrolment or a setter, AddNew or Save creates one through
        /// Row().
        /// </summary>
        private LearningPlanEnrolledUser _row;

        public TrainingLearningPlanEnrolledUser(TrainingLearningPlan plan, int userId)
        {
            _plan = plan;
            _userId = userId;
        }

        public TrainingLearningPlanEnrolledUser(int learningPlanId, int userId)
        {
            // Only the plan's ID is set, which is all that the members of this class read from the
            // plan.
            _plan = new TrainingLearningPlan { ID = learningPlanId };
            _userId = userId;
        }

        /// <summary>The share of the plan's courses (in percent) the learner has completed by the given time.</summary>
        public int PercentComplete(DateTime asOfUtc)
        {
            int planId = _plan.ID;
            using (DataContext dc = Database.DataContext())
            {
                // A plan without courses reports 0, which also keeps the division below from
                // dividing by zero.
                var courses = dc.LearningPlanCourses.Where(c => c.LearningPlanID == planId).Select(c => c.TrainingCourseID).ToList();
                if (courses.Count == 0)
                {
                    return 0;
                }
                // Counts distinct courses with a Complete or Passed completion dated at or before
                // asOfUtc, so completing one course twice counts once.
                int done = dc.TrainingCourseCompletions.Where(c => c.UserID == _userId && courses.Contains(c.TrainingCourseID) && c.DateCompleted <= asOfUtc
                    && (c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed)).Select(c => c.TrainingCourseID).Distinct().Count();
                // Integer division truncates: 2 of 3 courses gives 66.
                return done * 100 / courses.Count;
            }
        }

        /// <summary>
        /// Getters give false or null while there is no row; setters create the row through Row()
        /// first.
        /// </summary>
        public bool SelfEnrolled { get { return _row != null && _row.SelfEnrolled; } set { Row().SelfEnrolled = value; } }
        public bool Subscribed { get { return _row != null && _row.Subscribed; } set { Row().Subscribed = value; } }
        public bool CreatedByManager { get { return _row != null && _row.CreatedByManager; } set { Row().CreatedByManager = value; } }
        public int? UserIDCreatedBy { get { return _row == null ? null : _row.UserIDCreatedBy; } set { Row().UserIDCreatedBy = value; } }
        public DateTime? InitialStartDate { get { return _row == null ? null : _row.InitialStartDate; } set { Row().InitialStartDate = value; } }
        public DateTime? InitialDeadlineDate { get { return _row == null ? null : _row.InitialDeadlineDate; } set { Row().InitialDeadlineDate = value; } }
        public bool PendingEnrollmentNotification { get { return _row != null && _row.PendingEnrollmentNotification; } set { Row().PendingEnrollmentNotification = value; } }

        private LearningPlanEnrolledUser Row()
        {
            // A new row is tied to the plan's ID and this user, marked Subscribed and stamped with
            // the current UTC time.
            return _row ?? (_row = new LearningPlanEnrolledUser { LearningPlanID = _plan.ID, UserID = _userId, Subscribed = true, DateCreated = DateTime.UtcNow });
        }

        public bool Retrieve()
        {
            using (DataContext dc = Database.DataContext())
            {
                int planId = _plan.ID;
                // Replaces _row with the stored enrolment, or with null when the user is not
                // enrolled, dropping any unsaved changes.
                _row = dc.LearningPlanEnrolledUsers.FirstOrDefault(e => e.LearningPlanID == planId && e.UserID == _userId);
                return _row != null;
            }
        }

        /// <summary>Inserts or updates the enrolment; a new one opens its first period (start to deadline), an update moves its current period's.</summary>
        public void Save()
        {
            using (DataContext dc = Database.DataContext())
            {
                LearningPlanEnrolledUser row = Row();
                // A new enrolment is submitted on its own first, so its ID is set before the
                // period row refers to it.
                if (row.ID <= 0)
                {
                    dc.LearningPlanEnrolledUsers.InsertOnSubmit(row);
                    dc.SubmitChanges();
                    // The first period starts at InitialStartDate or now and ends at
                    // InitialDeadlineDate, which may be null.
                    dc.LearningPlanEnrolledUserPeriods.InsertOnSubmit(new LearningPlanEnrolledUserPeriod
                    {
                        LearningPlanEnrolledUserID = row.ID,
                        StartDate = row.InitialStartDate ?? DateTime.UtcNow,
                        DeadlineDate = row.InitialDeadlineDate
                    });
                }
                else
                {
                    dc.Db.Update(row);
                    // The current period is the one with the latest StartDate; without any period,
                    // only the enrolment row is updated.
                    var period = dc.LearningPlanEnrolledUserPeriods.Where(p => p.LearningPlanEnrolledUserID == row.ID).OrderByDescending(p => p.StartDate).FirstOrDefault();
                    if (period != null)
                    {
                        // A null InitialStartDate keeps the period's start, but the deadline is
                        // overwritten even with null.
                        period.StartDate = row.InitialStartDate ?? period.StartDate;
                        period.DeadlineDate = row.InitialDeadlineDate;
                    }
                }
                dc.SubmitChanges();
            }
        }

        /// <summary>Starts a new enrolment, saved by Save().</summary>
        public void AddNew()
        {
            // Keeps an existing row; otherwise creates one that Save will insert.
            Row();
        }

        public void Delete()
        {
            // Loads the enrolment when none is held; when the user is not enrolled there is
            // nothing to delete.
            if (_row == null && !Retrieve())
            {
                return;
            }
            using (DataContext dc = Database.DataContext())
            {
                int id = _row.ID;
                // Periods go first because they refer to the enrolment, then the enrolment itself,
                // both in one submit.
                dc.LearningPlanEnrolledUserPeriods.DeleteAllOnSubmit(dc.LearningPlanEnrolledUserPeriods.Where(p => p.LearningPlanEnrolledUserID == id));
                dc.LearningPlanEnrolledUsers.DeleteAllOnSubmit(dc.LearningPlanEnrolledUsers.Where(e => e.ID == id));
                dc.SubmitChanges();
            }
            // With the row cleared, the getters report defaults and a later Save inserts a new
            // enrolment.
            _row = null;
        }
    }

    public partial class TrainingLearningPlans
    {
        /// <summary>
        /// The user's plan enrolments with their progress (ID, LearningPlanName, LP_UserIDCreatedBy, IsPersonal,
        /// PercentComplete, DateCompleted, PeriodDeadlineDate); only personal plans when asked.
        /// </summary>
        public DataSet RetrieveStatusForUser(int userId, int learningPlanId, int managerId, int locationId, string searchText, bool completedOnly, bool personalOnly)
        {
            // A page size of int.MaxValue takes every enrolment in one page; completedOnly picks
            // the completed-only view, otherwise both active and completed plans are listed.
            var plans = PlanUsers.Get(new PlanUsers.Query { UserId = userId, SearchText = searchText, View = completedOnly ? PlanUsers.View.CompleteOnly : PlanUsers.View.ActiveAndComplete, PageSize = int.MaxValue, SearchPlanNamesInsteadOfUserNames = true, OrderBy = PlanUsers.OrderBy.PlanName }).Users.ToList();
            using (DataContext dc = Database.DataContext())
            {
                var planIds = plans.Select(p => p.PlanId).ToList();
                var rows = dc.LearningPlans.Where(p => planIds.Contains(p.ID)).ToList();
                var table = new DataTable("Plans");
                foreach (string column in new[] { "ID", "LearningPlanName", "LP_UserIDCreatedBy", "IsPersonal", "PercentComplete", "DateCompleted", "PeriodDeadlineDate" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                foreach (PlanUser plan in plans)
                {
                    // First throws if a returned plan id has no LearningPlans row.
                    LearningPlanRow row = rows.First(r => r.ID == plan.PlanId);
                    // The personal and single-plan filters run in memory after the fetch; a
                    // learningPlanId of 0 or less keeps every plan.
                    if ((personalOnly && !row.IsPersonal) || (learningPlanId > 0 && row.ID != learningPlanId))
                    {
                        continue;
                    }
                    // Null values are written as DBNull.Value, so empty cells read as database
                    // nulls.
                    table.Rows.Add(row.ID, row.Name, (object)row.UserIDCreatedBy ?? DBNull.Value, row.IsPersonal, plan.PercentComplete, (object)plan.DateCompleted ?? DBNull.Value, (object)plan.Deadline ?? DBNull.Value);
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }

        public void AddCourseToPersonalLearningPlan(TrainingLearningPlan plan, int trainingCourseId, int position, int creditId)
        {
            // The course is appended at the end of the plan, once.
            plan.AddTrainingCourse(trainingCourseId);
        }

        /// <summary>
        /// Creates a personal plan holding the course, enrols its creator, and gives back the enrolment's id. The deadline is the end
        /// of its day (the learner gives the day).
        /// </summary>
        public int SaveNewPersonalLearningPlan(string name, DateTime? startDate, DateTime? deadlineDate, int trainingCourseId, int userId, int timeZoneId, bool selfEnrolled)
        {
            // Moves the deadline to the last second of its day, so any time on a given day becomes
            // 23:59:59 of that day; a null deadline stays null.
            deadlineDate = deadlineDate?.Date.AddDays(1).AddSeconds(-1);
            var plan = new TrainingLearningPlan
            {
                Name = name,
                IsPersonal = true,
                UserIDCreatedBy = userId,
                StartDate = startDate,
                DeadlineDate = deadlineDate,
                TimeZoneID = timeZoneId
            };
            // Saving first gives the plan its ID, which the course link and the enrolment both
            // need.
            plan.Save();
            plan.AddTrainingCourse(trainingCourseId);
            var enrolment = new TrainingLearningPlanEnrolledUser(plan, userId)
            {
                SelfEnrolled = selfEnrolled,
                UserIDCreatedBy = userId,
                InitialStartDate = startDate,
                InitialDeadlineDate = deadlineDate
            };
            // Inserts the enrolment with a first period running from startDate, or now, to the
            // adjusted deadline.
            enrolment.Save();
            enrolment.Retrieve();
            using (DataContext dc = Database.DataContext())
            {
                int planId = plan.ID;
                // Reads the enrolment id back from the database for this plan and user; First
                // throws if no such row exists.
                return dc.LearningPlanEnrolledUsers.Where(e => e.LearningPlanID == planId && e.UserID == userId).Select(e => e.ID).First();
            }
        }

        /// <summary>
        /// One row of RetrieveIncompleteForCurrentUser: plan columns plus the user's progress and
        /// current deadline.
        /// </summary>
        public class IncompletePlan
        {
            public int ID;
            public string Name;
            public bool SelfEnrolled;
            public bool IsPersonal;
            public int PercentComplete;
            public DateTime? PeriodDeadlineDate;
            public int TimeZoneID;
        }

        /// <summary>The signed-in user's plans not yet completed.</summary>
        public List<IncompletePlan> RetrieveIncompleteForCurrentUser()
        {
            int userId = User.CurrentUserID;
            var plans = PlanUsers.Get(new PlanUsers.Query { UserId = userId, View = PlanUsers.View.ActiveOnly, PageSize = int.MaxValue }).Users.ToList();
            using (DataContext dc = Database.DataContext())
            {
                var planIds = plans.Select(p => p.PlanId).ToList();
                var rows = dc.LearningPlans.Where(p => planIds.Contains(p.ID)).ToList();
                var enrolments = dc.LearningPlanEnrolledUsers.Where(e => e.UserID == userId && planIds.Contains(e.LearningPlanID)).ToList();
                return plans.Select(p =>
                {
                    // First expects every listed plan id to have a LearningPlans row.
                    LearningPlanRow row = rows.First(r => r.ID == p.PlanId);
                    return new IncompletePlan
                    {
                        ID = row.ID,
                        Name = row.Name,
                        SelfEnrolled = enrolments.Any(e => e.LearningPlanID == row.ID && e.SelfEnrolled),
                        IsPersonal = row.IsPersonal,
                        PercentComplete = p.PercentComplete,
                        PeriodDeadlineDate = p.Deadline,
                        TimeZoneID = row.TimeZoneID
                    };
                }).ToList();
            }
        }
    }

    public static partial class LearningPlanUtils
    {
        /// <summary>The label of a learner's status of a plan's course, from its code ("1..." completed, "0" not started).</summary>
        public static string GetTrainingCourseStatus(string status)
        {
            // An empty code or a bare "0" means no completion record, the case in which
            // RetrievePreReqStatusForUser gives "0".
            if (string.IsNullOrEmpty(status) || status == "0")
            {
                return DataUtils.GetGlobalResource("NotStarted");
            }
            // Drops the done flag and parses the status id: "1102" gives 102, Passed, and "0100"
            // gives 100, Started.
            int code = status.Substring(1).ToInt(-1);
            switch (code)
            {
                case 101: return DataUtils.GetGlobalResource("Completed");
                case 102: return DataUtils.GetGlobalResource("Passed");
                case 100: return DataUtils.GetGlobalResource("Started");
                case 103: return DataUtils.GetGlobalResource("Incomplete");
                case 104: return DataUtils.GetGlobalResource("Suspended");
                // Other ids fall back to the flag: a leading 1 reads as Completed, anything else
                // as InProgress.
                default: return status.StartsWith("1") ? DataUtils.GetGlobalResource("Completed") : DataUtils.GetGlobalResource("InProgress");
            }
        }

        /// <summary>Deletes the plan with its courses, enrolments and their periods.</summary>
        public static void DeleteLearningPlanAndRelatedData(int learningPlanId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The enrolment ids are loaded first so that their periods can be found.
                var enrolmentIds = dc.LearningPlanEnrolledUsers.Where(e => e.LearningPlanID == learningPlanId).Select(e => e.ID).ToList();
                // Deletes in dependency order, periods, enrolments, plan courses and then the
                // plan, and submits them together.
                dc.LearningPlanEnrolledUserPeriods.DeleteAllOnSubmit(dc.LearningPlanEnrolledUserPeriods.Where(p => enrolmentIds.Contains(p.LearningPlanEnrolledUserID)));
                dc.LearningPlanEnrolledUsers.DeleteAllOnSubmit(dc.LearningPlanEnrolledUsers.Where(e => e.LearningPlanID == learningPlanId));
                dc.LearningPlanCourses.DeleteAllOnSubmit(dc.LearningPlanCourses.Where(c => c.LearningPlanID == learningPlanId));
                dc.LearningPlans.DeleteAllOnSubmit(dc.LearningPlans.Where(p => p.ID == learningPlanId));
                dc.SubmitChanges();
            }
        }
    }
}
