/*
 * Maps the read-only report views to row classes, configures them in the EF model and holds the
 * SQL that creates them. Each row class's property names must equal its view's column names, which
 * the SELECT aliases in Views set, so a rename on one side breaks reading. ReportViews.Create must
 * have run before any __ReportView_ property of DataContext is read, and each such read loads the
 * whole view into memory. The file also maps the TrainingCourseAttemptHistories table with its
 * three foreign keys and passes model setup on to OnModelCreatingSavedReports.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    // The report views the SDK API reads (__ReportView_*_): one row class per view, the view's SQL in ReportViews.Create.

    public class __ReportView_Plans_
    {
        /// <summary>
        /// Only plans that are neither deleted nor personal appear in this view.
        /// </summary>
        public int PlanID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// From the plan's Public column.
        /// </summary>
        public bool LearnersCanOptIn { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DeadlineDate { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// The view fills this from DateCreated, so it always equals DateCreated.
        /// </summary>
        public DateTime DateEdited { get; set; }
    }

    public class __ReportView_PlanAudiences_
    {
        /// <summary>
        /// One row per plan and audience link; a plan with no audience has no rows.
        /// </summary>
        public int PlanID { get; set; }
        public int AudienceID { get; set; }
        public string Audience { get; set; }
    }

    public class __ReportView_PlanCourses_
    {
        public int PlanID { get; set; }
        public int CourseID { get; set; }
        /// <summary>
        /// The plan-course link's SortOrder.
        /// </summary>
        public int DisplaySequenceNumber { get; set; }
        public string Prefix { get; set; }
        public int Number { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The plan's creation date, so every course of one plan shows the same value.
        /// </summary>
        public DateTime? DateAdded { get; set; }
        /// <summary>
        /// A relative path ending in the course ID, e.g. /learner/#/course/42.
        /// </summary>
        public string LearnerUrl { get; set; }
        /// <summary>
        /// The same path plus /play, or null when the course has no e-learning content.
        /// </summary>
        public string LearnerPlayUrl { get; set; }
    }

    public class __ReportView_PlanDepartments_
    {
        public int PlanID { get; set; }
        public int DepartmentID { get; set; }
        public string Department { get; set; }
    }

    public class __ReportView_PlanTags_
    {
        public int PlanID { get; set; }
        public int TagID { get; set; }
        public string Tag { get; set; }
    }

    /// <summary>A learner's enrolment in a plan.</summary>
    public class __ReportView_PlanProgress_
    {
        /// <summary>
        /// The enrolment's ID; PlanProgressForCourses and PlanProgressForCredits rows carry it too,
        /// so they join back here.
        /// </summary>
        public int PlanProgressID { get; set; }
        /// <summary>
        /// Enrolments in deleted plans are left out of this view.
        /// </summary>
        public int PlanID { get; set; }
        public string Plan { get; set; }
        public int UserID { get; set; }
        public string EMail { get; set; }
        /// <summary>
        /// The enrolment's InitialStartDate, or the plan's StartDate when that is null;
        /// DeadlineDate falls back the same way, from InitialDeadlineDate to the plan's
        /// DeadlineDate.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? DeadlineDate { get; set; }
        /// <summary>
        /// The latest course completion date, filled only when none of the plan's courses is open
        /// for the learner. A plan with no courses gets null here but IsComplete 1.
        /// </summary>
        public DateTime? DateCompleted { get; set; }
        /// <summary>
        /// 1 when no course of the plan is incomplete for the learner, else 0; an int because the
        /// SQL CASE yields 0 or 1.
        /// </summary>
        public int IsComplete { get; set; }
    }

    public class __ReportView_PlanProgressForCourses_
    {
        /// <summary>
        /// One row per enrolment and plan course, whether or not the learner finished the course.
        /// </summary>
        public int PlanProgressID { get; set; }
        public int UserID { get; set; }
        public int CourseID { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// 1 when the learner has a qualifying completion of the course, at any date, else 0.
        /// </summary>
        public int IsComplete { get; set; }
        /// <summary>
        /// The latest qualifying completion date; null when IsComplete is 0.
        /// </summary>
        public DateTime? DateCompleted { get; set; }
    }

    public class __ReportView_PlanProgressForCredits_
    {
        public int PlanProgressID { get; set; }
        public int UserID { get; set; }
        public int CreditID { get; set; }
        /// <summary>
        /// Null when the required credit's ID matches no RegulatoryAgencyCredits row, since the
        /// view uses a LEFT JOIN there.
        /// </summary>
        public string Credit { get; set; }
        /// <summary>
        /// One row per credit the plan requires, taken from LearningPlanRequiredCredits.
        /// </summary>
        public decimal CreditsRequired { get; set; }
        /// <summary>
        /// The sum of this credit's CreditsAwarded over the plan's courses the learner completed,
        /// or 0 when there are none. Repeat completions add nothing, because completions are
        /// grouped per course. Example: two courses carrying 2.5 and 1.0 of the credit, with only
        /// the first done, give 2.5.
        /// </summary>
        public decimal CreditsEarned { get; set; }
    }

    public class __ReportView_Courses_
    {
        /// <summary>
        /// Deleted courses are left out of this view.
        /// </summary>
        public int CourseID { get; set; }
        public string Prefix { get; set; }
        public int Number { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ExternalID { get; set; }
        /// <summary>
        /// True only for a course that is active and not disabled.
        /// </summary>
        public bool CourseIsVisibleToLearningSite { get; set; }
        public string LearnerUrl { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateEdited { get; set; }
    }

    public class __ReportView_CourseAudiences_
    {
        public int CourseID { get; set; }
        public int AudienceID { get; set; }
        public string Audience { get; set; }
    }

    public class __ReportView_CourseDepartments_
    {
        public int CourseID { get; set; }
        public int DepartmentID { get; set; }
        public string Department { get; set; }
    }

    public class __ReportView_CourseTags_
    {
        public int CourseID { get; set; }
        public int TagID { get; set; }
        public string Tag { get; set; }
    }

    public class __ReportView_Events_
    {
        /// <summary>
        /// Only events with no ParentID appear.
        /// </summary>
        public int EventID { get; set; }
        /// <summary>
        /// Null for an event with no course.
        /// </summary>
        public int? CourseID { get; set; }
        public string Title { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>"online" for an online-only event, else the name of its room's office location.</summary>
        public string Location { get; set; }
        /// <summary>
        /// False for a cancelled event.
        /// </summary>
        public bool EventIsVisibleToLearningSite { get; set; }
        public string LearnerUrl { get; set; }
        /// <summary>
        /// Always null in the view; DateEdited is too.
        /// </summary>
        public DateTime? DateCreated { get; set; }
        public DateTime? DateEdited { get; set; }
    }

    /// <summary>An event's audiences, departments and tags are its course's (events have departments of their own too).</summary>
    public class __ReportView_EventAudiences_
    {
        /// <summary>
        /// Rows come through the event's TrainingCourseID, so an event without a course has none;
        /// EventTags is built the same way.
        /// </summary>
        public int EventID { get; set; }
        public int AudienceID { get; set; }
        public string Audience { get; set; }
    }

    public class __ReportView_EventDepartments_
    {
        /// <summary>
        /// From CalendarEventDepartments, the event's own links; the course's department links are
        /// not included.
        /// </summary>
        public int EventID { get; set; }
        public int DepartmentID { get; set; }
        public string Department { get; set; }
    }

    public class __ReportView_EventTags_
    {
        public int EventID { get; set; }
        public int TagID { get; set; }
        public string Tag { get; set; }
    }

    public class __ReportView_Users_
    {
        /// <summary>
        /// The view only has users with an ID above 1.
        /// </summary>
        public int ID { get; set; }
        public string EMail { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string NetworkAlias { get; set; }
        public string ExternalID { get; set; }
        public string JobTitle { get; set; }
        /// <summary>
        /// From the user's Location column.
        /// </summary>
        public string OfficeLocation { get; set; }
        public string Company { get; set; }
        public string Section { get; set; }
        public string Department { get; set; }
        /// <summary>
        /// From the user's Disabled column.
        /// </summary>
        public bool IsDisabled { get; set; }
        public DateTime? DateHired { get; set; }
        /// <summary>
        /// From the user's LastRequest column.
        /// </summary>
        public DateTime? DateEdited { get; set; }
    }

    public class __ReportView_UserAudiences_
    {
        public int UserID { get; set; }
        public int AudienceID { get; set; }
        public string Audience { get; set; }
    }

    /// <summary>One status a learner reached in a course, when it was reached (the TrainingCourseAttemptHistories table).</summary>
    public class TrainingCourseAttemptHistory : EntityBase
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int UserID { get; set; }
        /// <summary>
        /// Foreign key to TrainingCourseCompletionStatus, mapped in OnModelCreatingReports.
        /// </summary>
        public int TrainingCourseCompletionStatusID { get; set; }
        public DateTime Date { get; set; }

        private TrainingCourse _trainingCourse;
        public TrainingCourse TrainingCourse { get { return Parent(ref _trainingCourse); } set { _trainingCourse = value; } }
        private DataImportUser _user;
        public DataImportUser User { get { return Parent(ref _user); } set { _user = value; } }
        private TrainingCourseCompletionStatus _trainingCourseCompletionStatuse;
        public TrainingCourseCompletionStatus TrainingCourseCompletionStatuse { get { return Parent(ref _trainingCourseCompletionStatuse); } set { _trainingCourseCompletionStatuse = value; } }
    }

    public partial class DataContext
    {
        // The views are read whole and queried in memory: their callers join them with GroupJoin, which the
        // PostgreSQL provider does not translate.
        private IQueryable<T> View<T>() where T : class
        {
            // Tracking is off because these rows are only read. AsQueryable over the list makes
            // later Where, Join and GroupJoin calls run as LINQ to Objects.
            return Db.Set<T>().AsNoTracking().ToList().AsQueryable();
        }

        /// <summary>
        /// Each getter calls View, so every read of one of these properties runs a new query for
        /// the whole view and returns a new list.
        /// </summary>
        public IQueryable<__ReportView_Plans_> __ReportView_Plans_s { get { return View<__ReportView_Plans_>(); } }
        public IQueryable<__ReportView_PlanAudiences_> __ReportView_PlanAudiences_s { get { return View<__ReportView_PlanAudiences_>(); } }
        public IQueryable<__ReportView_PlanCourses_> __ReportView_PlanCourses_s { get { return View<__ReportView_PlanCourses_>(); } }
        public IQueryable<__ReportView_PlanDepartments_> __ReportView_PlanDepartments_s { get { return View<__ReportView_PlanDepartments_>(); } }
        public IQueryable<__ReportView_PlanTags_> __ReportView_PlanTags_s { get { return View<__ReportView_PlanTags_>(); } }
        public IQueryable<__ReportView_PlanProgress_> __ReportView_PlanProgress_s { get { return View<__ReportView_PlanProgress_>(); } }
        public IQueryable<__ReportView_PlanProgressForCourses_> __ReportView_PlanProgressForCourses_s { get { return View<__ReportView_PlanProgressForCourses_>(); } }
        public IQueryable<__ReportView_PlanProgressForCredits_> __ReportView_PlanProgressForCredits_s { get { return View<__ReportView_PlanProgressForCredits_>(); } }
        public IQueryable<__ReportView_Courses_> __ReportView_Courses_s { get { return View<__ReportView_Courses_>(); } }
        public IQueryable<__ReportView_CourseAudiences_> __ReportView_CourseAudiences_s { get { return View<__ReportView_CourseAudiences_>(); } }
        public IQueryable<__ReportView_CourseDepartments_> __ReportView_CourseDepartments_s { get { return View<__ReportView_CourseDepartments_>(); } }
        public IQueryable<__ReportView_CourseTags_> __ReportView_CourseTags_s { get { return View<__ReportView_CourseTags_>(); } }
        public IQueryable<__ReportView_Events_> __ReportView_Events_s { get { return View<__ReportView_Events_>(); } }
        public IQueryable<__ReportView_EventAudiences_> __ReportView_EventAudiences_s { get { return View<__ReportView_EventAudiences_>(); } }
        public IQueryable<__ReportView_EventDepartments_> __ReportView_EventDepartments_s { get { return View<__ReportView_EventDepartments_>(); } }
        public IQueryable<__ReportView_EventTags_> __ReportView_EventTags_s { get { return View<__ReportView_EventTags_>(); } }
        public IQueryable<__ReportView_Users_> __ReportView_Users_s { get { return View<__ReportView_Users_>(); } }
        public IQueryable<__ReportView_UserAudiences_> __ReportView_UserAudiences_s { get { return View<__ReportView_UserAudiences_>(); } }

        /// <summary>
        /// A table rather than a view, so it goes through GetTable, not View.
        /// </summary>
        public Table<TrainingCourseAttemptHistory> TrainingCourseAttemptHistories { get { return GetTable<TrainingCourseAttemptHistory>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingReports(ModelBuilder modelBuilder)
        {
            // HasNoKey because views have no primary key; EF reads such rows without tracking and
            // cannot save them. ToView names the view and keeps EF migrations from creating it,
            // leaving that to ReportViews.Create.
            modelBuilder.Entity<__ReportView_Plans_>().HasNoKey().ToView("__ReportView_Plans_");
            modelBuilder.Entity<__ReportView_PlanAudiences_>().HasNoKey().ToView("__ReportView_PlanAudiences_");
            modelBuilder.Entity<__ReportView_PlanCourses_>().HasNoKey().ToView("__ReportView_PlanCourses_");
            modelBuilder.Entity<__ReportView_PlanDepartments_>().HasNoKey().ToView("__ReportView_PlanDepartments_");
            modelBuilder.Entity<__ReportView_PlanTags_>().HasNoKey().ToView("__ReportView_PlanTags_");
            modelBuilder.Entity<__ReportView_PlanProgress_>().HasNoKey().ToView("__ReportView_PlanProgress_");
            modelBuilder.Entity<__ReportView_PlanProgressForCourses_>().HasNoKey().ToView("__ReportView_PlanProgressForCourses_");
            modelBuilder.Entity<__ReportView_PlanProgressForCredits_>().HasNoKey().ToView("__ReportView_PlanProgressForCredits_");
            modelBuilder.Entity<__ReportView_Courses_>().HasNoKey().ToView("__ReportView_Courses_");
            modelBuilder.Entity<__ReportView_CourseAudiences_>().HasNoKey().ToView("__ReportView_CourseAudiences_");
            modelBuilder.Entity<__ReportView_CourseDepartments_>().HasNoKey().ToView("__ReportView_CourseDepartments_");
            modelBuilder.Entity<__ReportView_CourseTags_>().HasNoKey().ToView("__ReportView_CourseTags_");
            modelBuilder.Entity<__ReportView_Events_>().HasNoKey().ToView("__ReportView_Events_");
            modelBuilder.Entity<__ReportView_EventAudiences_>().HasNoKey().ToView("__ReportView_EventAudiences_");
            modelBuilder.Entity<__ReportView_EventDepartments_>().HasNoKey().ToView("__ReportView_EventDepartments_");
            modelBuilder.Entity<__ReportView_EventTags_>().HasNoKey().ToView("__ReportView_EventTags_");
            modelBuilder.Entity<__ReportView_Users_>().HasNoKey().ToView("__ReportView_Users_");
            modelBuilder.Entity<__ReportView_UserAudiences_>().HasNoKey().ToView("__ReportView_UserAudiences_");

            // Unlike the views, this is a keyed table; ID becomes the key by EF naming convention.
            modelBuilder.Entity<TrainingCourseAttemptHistory>().ToTable("TrainingCourseAttemptHistories");
            // WithMany() with no argument gives the course, user and status types no collection
            // pointing back to these rows.
            modelBuilder.Entity<TrainingCourseAttemptHistory>().HasOne(h => h.TrainingCourse).WithMany().HasForeignKey(h => h.TrainingCourseID);
            modelBuilder.Entity<TrainingCourseAttemptHistory>().HasOne(h => h.User).WithMany().HasForeignKey(h => h.UserID);
            modelBuilder.Entity<TrainingCourseAttemptHistory>().HasOne(h => h.TrainingCourseCompletionStatuse).WithMany().HasForeignKey(h => h.TrainingCourseCompletionStatusID);
            // Passes the same builder on to the saved-reports setup once the report mappings above
            // are in place.
            OnModelCreatingSavedReports(modelBuilder);
        }

        /// <summary>
        /// Under C#'s rules for partial methods, the call above does nothing unless an implementing
        /// declaration exists.
        /// </summary>
        partial void OnModelCreatingSavedReports(ModelBuilder modelBuilder);
    }
}

namespace BrasaRa.DataObjects
{
    /// <summary>Creates the report views (Migrations.Run applies it once).</summary>
    internal static class ReportViews
    {
        // A course or plan is complete for a learner when a completion of status Completed (101) or Passed (102) is recorded.
        private const string CompletedCourses =
            "SELECT \"UserID\", \"TrainingCourseID\", MAX(\"DateCompleted\") AS \"DateCompleted\" FROM \"TrainingCourseCompletions\" WHERE \"TrainingCourseCompletionStatusID\" IN (101, 102) GROUP BY \"UserID\", \"TrainingCourseID\"";

        /// <summary>
        /// Order matters: PlanProgressForCourses comes before PlanProgress because PlanProgress
        /// selects from it, and PostgreSQL needs a view to exist before another view refers to it.
        /// CompletedCourses is pasted in as a subquery in two views. CREATE OR REPLACE lets these
        /// statements run again, but PostgreSQL rejects a replacement that drops, renames or
        /// reorders existing columns, so new columns can only be added at the end.
        /// </summary>
        private static readonly string[] Views =
        {
            "CREATE OR REPLACE VIEW \"__ReportView_Plans_\" AS SELECT p.\"ID\" AS \"PlanID\", p.\"Name\", p.\"Description\", p.\"Public\" AS \"LearnersCanOptIn\", p.\"StartDate\", p.\"DeadlineDate\", p.\"DateCreated\", p.\"DateCreated\" AS \"DateEdited\" FROM \"LearningPlans\" p WHERE NOT p.\"Deleted\" AND NOT p.\"IsPersonal\"",
            "CREATE OR REPLACE VIEW \"__ReportView_PlanAudiences_\" AS SELECT l.\"LearningPlanID\" AS \"PlanID\", a.\"ID\" AS \"AudienceID\", a.\"Name\" AS \"Audience\" FROM \"LearningPlanAudiences\" l JOIN \"Audiences\" a ON a.\"ID\" = l.\"AudienceID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_PlanCourses_\" AS SELECT l.\"LearningPlanID\" AS \"PlanID\", c.\"ID\" AS \"CourseID\", l.\"SortOrder\" AS \"DisplaySequenceNumber\", c.\"Prefix\", c.\"Number\", c.\"Title\", p.\"DateCreated\" AS \"DateAdded\", '/learner/#/course/' || c.\"ID\" AS \"LearnerUrl\", CASE WHEN c.\"ELearningContent\" THEN '/learner/#/course/' || c.\"ID\" || '/play' END AS \"LearnerPlayUrl\" FROM \"LearningPlanCourses\" l JOIN \"TrainingCourses\" c ON c.\"ID\" = l.\"TrainingCourseID\" JOIN \"LearningPlans\" p ON p.\"ID\" = l.\"LearningPlanID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_PlanDepartments_\" AS SELECT l.\"LearningPlanID\" AS \"PlanID\", d.\"ID\" AS \"DepartmentID\", d.\"Name\" AS \"Department\" FROM \"LearningPlanDepartments\" l JOIN \"Departments\" d ON d.\"ID\" = l.\"DepartmentID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_PlanTags_\" AS SELECT l.\"LearningPlanID\" AS \"PlanID\", t.\"ID\" AS \"TagID\", t.\"Name\" AS \"Tag\" FROM \"LearningPlanTags\" l JOIN \"Tags\" t ON t.\"ID\" = l.\"TagID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_PlanProgressForCourses_\" AS SELECT e.\"ID\" AS \"PlanProgressID\", e.\"UserID\", c.\"ID\" AS \"CourseID\", c.\"Title\", CASE WHEN d.\"UserID\" IS NULL THEN 0 ELSE 1 END AS \"IsComplete\", d.\"DateCompleted\" FROM \"LearningPlanEnrolledUsers\" e JOIN \"LearningPlanCourses\" l ON l.\"LearningPlanID\" = e.\"LearningPlanID\" JOIN \"TrainingCourses\" c ON c.\"ID\" = l.\"TrainingCourseID\" LEFT JOIN (" + CompletedCourses + ") d ON d.\"UserID\" = e.\"UserID\" AND d.\"TrainingCourseID\" = c.\"ID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_PlanProgress_\" AS SELECT e.\"ID\" AS \"PlanProgressID\", p.\"ID\" AS \"PlanID\", p.\"Name\" AS \"Plan\", e.\"UserID\", u.\"EMail\", COALESCE(e.\"InitialStartDate\", p.\"StartDate\") AS \"StartDate\", COALESCE(e.\"InitialDeadlineDate\", p.\"DeadlineDate\") AS \"DeadlineDate\", (SELECT MAX(pc.\"DateCompleted\") FROM \"__ReportView_PlanProgressForCourses_\" pc WHERE pc.\"PlanProgressID\" = e.\"ID\" AND NOT EXISTS (SELECT 1 FROM \"__ReportView_PlanProgressForCourses_\" o WHERE o.\"PlanProgressID\" = e.\"ID\" AND o.\"IsComplete\" = 0)) AS \"DateCompleted\", CASE WHEN EXISTS (SELECT 1 FROM \"__ReportView_PlanProgressForCourses_\" o WHERE o.\"PlanProgressID\" = e.\"ID\" AND o.\"IsComplete\" = 0) THEN 0 ELSE 1 END AS \"IsComplete\" FROM \"LearningPlanEnrolledUsers\" e JOIN \"LearningPlans\" p ON p.\"ID\" = e.\"LearningPlanID\" JOIN \"DataImportUsers\" u ON u.\"ID\" = e.\"UserID\" WHERE NOT p.\"Deleted\"",
            "CREATE OR REPLACE VIEW \"__ReportView_PlanProgressForCredits_\" AS SELECT e.\"ID\" AS \"PlanProgressID\", e.\"UserID\", r.\"CreditID\", k.\"Name\" AS \"Credit\", r.\"CreditsRequired\", COALESCE((SELECT SUM(tc.\"CreditsAwarded\") FROM \"LearningPlanCourses\" l JOIN \"TrainingCourseCredits\" tc ON tc.\"TrainingCourseID\" = l.\"TrainingCourseID\" AND tc.\"CreditID\" = r.\"CreditID\" JOIN (" + CompletedCourses + ") d ON d.\"TrainingCourseID\" = l.\"TrainingCourseID\" AND d.\"UserID\" = e.\"UserID\" WHERE l.\"LearningPlanID\" = e.\"LearningPlanID\"), 0) AS \"CreditsEarned\" FROM \"LearningPlanEnrolledUsers\" e JOIN \"LearningPlanRequiredCredits\" r ON r.\"LearningPlanID\" = e.\"LearningPlanID\" LEFT JOIN \"RegulatoryAgencyCredits\" k ON k.\"ID\" = r.\"CreditID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_Courses_\" AS SELECT c.\"ID\" AS \"CourseID\", c.\"Prefix\", c.\"Number\", c.\"Title\", c.\"Description\", c.\"ExternalID\", (c.\"IsActive\" AND NOT c.\"Disabled\") AS \"CourseIsVisibleToLearningSite\", '/learner/#/course/' || c.\"ID\" AS \"LearnerUrl\", c.\"DateCreated\", c.\"DateEdited\" FROM \"TrainingCourses\" c WHERE NOT c.\"Deleted\"",
            "CREATE OR REPLACE VIEW \"__ReportView_CourseAudiences_\" AS SELECT l.\"TrainingCourseID\" AS \"CourseID\", a.\"ID\" AS \"AudienceID\", a.\"Name\" AS \"Audience\" FROM \"TrainingCourseAudiences\" l JOIN \"Audiences\" a ON a.\"ID\" = l.\"AudienceID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_CourseDepartments_\" AS SELECT l.\"TrainingCourseID\" AS \"CourseID\", d.\"ID\" AS \"DepartmentID\", d.\"Name\" AS \"Department\" FROM \"TrainingCourseDepartments\" l JOIN \"Departments\" d ON d.\"ID\" = l.\"DepartmentID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_CourseTags_\" AS SELECT l.\"TrainingCourseID\" AS \"CourseID\", t.\"ID\" AS \"TagID\", t.\"Name\" AS \"Tag\" FROM \"TrainingCourseTags\" l JOIN \"Tags\" t ON t.\"ID\" = l.\"TagID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_Events_\" AS SELECT e.\"ID\" AS \"EventID\", e.\"TrainingCourseID\" AS \"CourseID\", e.\"Title\", e.\"StartTime\", e.\"EndTime\", CASE WHEN e.\"VirtualMeetingEnabled\" AND NOT e.\"PhysicalMeetingEnabled\" THEN 'online' ELSE COALESCE(l.\"Name\", '') END AS \"Location\", NOT e.\"Cancelled\" AS \"EventIsVisibleToLearningSite\", '/learner/#/event/' || e.\"ID\" AS \"LearnerUrl\", NULL::timestamp without time zone AS \"DateCreated\", NULL::timestamp without time zone AS \"DateEdited\" FROM \"CalendarEvents\" e LEFT JOIN \"TrainingRooms\" r ON r.\"ID\" = e.\"TrainingRoomID\" LEFT JOIN \"CompanyLocations\" l ON l.\"ID\" = r.\"CompanyLocationID\" WHERE e.\"ParentID\" IS NULL",
            "CREATE OR REPLACE VIEW \"__ReportView_EventAudiences_\" AS SELECT e.\"ID\" AS \"EventID\", a.\"ID\" AS \"AudienceID\", a.\"Name\" AS \"Audience\" FROM \"CalendarEvents\" e JOIN \"TrainingCourseAudiences\" l ON l.\"TrainingCourseID\" = e.\"TrainingCourseID\" JOIN \"Audiences\" a ON a.\"ID\" = l.\"AudienceID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_EventDepartments_\" AS SELECT l.\"CalendarEventID\" AS \"EventID\", d.\"ID\" AS \"DepartmentID\", d.\"Name\" AS \"Department\" FROM \"CalendarEventDepartments\" l JOIN \"Departments\" d ON d.\"ID\" = l.\"DepartmentID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_EventTags_\" AS SELECT e.\"ID\" AS \"EventID\", t.\"ID\" AS \"TagID\", t.\"Name\" AS \"Tag\" FROM \"CalendarEvents\" e JOIN \"TrainingCourseTags\" l ON l.\"TrainingCourseID\" = e.\"TrainingCourseID\" JOIN \"Tags\" t ON t.\"ID\" = l.\"TagID\"",
            "CREATE OR REPLACE VIEW \"__ReportView_Users_\" AS SELECT u.\"ID\", u.\"EMail\", u.\"FirstName\", u.\"LastName\", u.\"NetworkAlias\", u.\"ExternalID\", u.\"JobTitle\", u.\"Location\" AS \"OfficeLocation\", u.\"Company\", u.\"Section\", u.\"Department\", u.\"Disabled\" AS \"IsDisabled\", u.\"DateHired\", u.\"LastRequest\" AS \"DateEdited\" FROM \"DataImportUsers\" u WHERE u.\"ID\" > 1",
            "CREATE OR REPLACE VIEW \"__ReportView_UserAudiences_\" AS SELECT l.\"UserID\", a.\"ID\" AS \"AudienceID\", a.\"Name\" AS \"Audience\" FROM \"UserAudiences\" l JOIN \"Audiences\" a ON a.\"ID\" = l.\"AudienceID\"",
        };

        /// <summary>
        /// Runs each statement in array order, one ExecuteSqlRaw per view. If one fails, the
        /// exception propagates, views created before it stay in place and later ones are not
        /// created.
        /// </summary>
        internal static void Create(Entities.DataContext dc)
        {
            foreach (string view in Views)
            {
                dc.Db.Database.ExecuteSqlRaw(view);
            }
        }
    }
}
