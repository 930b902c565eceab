/*
 * Declares entity classes for certificates, plan enrolments and their periods, SCORM attempts,
 * recorded completions, calendar events with their rooms, sponsors, contacts and roster rows. Each
 * class is mapped twice. DataContext exposes a Table<T> for each, which the LINQ queries of the
 * e-learning and calendar code use. LmsDbContext's OnModelCreatingCertificates names each table
 * for Entity Framework Core and wires every navigation property to its foreign key. Every
 * navigation getter passes its backing field by reference to EntityBase's Parent, and every setter
 * only stores the field.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A certificate template (the Certificates table).</summary>
    public partial class CertificateRow
    {
        /// <summary>
        /// Only ID and Name are declared here. CertificatesIssued.CertificateID refers to this ID.
        /// </summary>
        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A certificate sent to a learner for a course, event, resource, activity or plan (the CertificatesIssued table); FileName is the PDF under Data/Certificates.</summary>
    public class CertificatesIssued : EntityBase
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public DateTime DateSent { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Every source reference is nullable, and the model below maps each one to the navigation
        /// property of the same name.
        /// </summary>
        public int? CertificateID { get; set; }
        public int? TrainingCourseID { get; set; }
        public int? CalendarEventID { get; set; }
        public int? ResourceID { get; set; }
        public int? AdhocCompletionID { get; set; }
        public int? LearningPlanEnrolledUserPeriodID { get; set; }
        public int? Scorm_SS_CompletionID { get; set; }
        public int? TrainingCourseCompletionOverrideID { get; set; }

        /// <summary>
        /// Backing field for Certificate: the getter hands it by reference to Parent, and the
        /// setter stores a value directly. The other navigation pairs below follow the same
        /// pattern.
        /// </summary>
        private CertificateRow _certificate;
        public CertificateRow Certificate { get { return Parent(ref _certificate); } set { _certificate = value; } }
        private TrainingCourse _trainingCourse;
        public TrainingCourse TrainingCourse { get { return Parent(ref _trainingCourse); } set { _trainingCourse = value; } }
        private CalendarEvent _calendarEvent;
        public CalendarEvent CalendarEvent { get { return Parent(ref _calendarEvent); } set { _calendarEvent = value; } }
        private ResourceRow _resource;
        public ResourceRow Resource { get { return Parent(ref _resource); } set { _resource = value; } }
        private AdhocCompletionRow _adhocCompletion;
        public AdhocCompletionRow AdhocCompletion { get { return Parent(ref _adhocCompletion); } set { _adhocCompletion = value; } }
        private LearningPlanEnrolledUserPeriod _learningPlanEnrolledUserPeriod;
        public LearningPlanEnrolledUserPeriod LearningPlanEnrolledUserPeriod { get { return Parent(ref _learningPlanEnrolledUserPeriod); } set { _learningPlanEnrolledUserPeriod = value; } }
        private Scorm_SS_Completion _scorm_SS_Completion;
        public Scorm_SS_Completion Scorm_SS_Completion { get { return Parent(ref _scorm_SS_Completion); } set { _scorm_SS_Completion = value; } }
        private TrainingCourseCompletionOverride _trainingCourseCompletionOverride;
        public TrainingCourseCompletionOverride TrainingCourseCompletionOverride { get { return Parent(ref _trainingCourseCompletionOverride); } set { _trainingCourseCompletionOverride = value; } }
    }

    /// <summary>A learner's enrolment in a learning plan (the LearningPlanEnrolledUsers table).</summary>
    public class LearningPlanEnrolledUser : EntityBase
    {
        public int ID { get; set; }
        public int LearningPlanID { get; set; }
        public int UserID { get; set; }
        public bool Subscribed { get; set; }
        public bool SelfEnrolled { get; set; }
        public bool CreatedByManager { get; set; }
        public int? UserIDCreatedBy { get; set; }
        public DateTime? InitialStartDate { get; set; }
        public DateTime? InitialDeadlineDate { get; set; }
        public bool PendingEnrollmentNotification { get; set; }
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Reached through LearningPlanID, as configured in the model below.
        /// </summary>
        private LearningPlanRow _learningPlan;
        public LearningPlanRow LearningPlan { get { return Parent(ref _learningPlan); } set { _learningPlan = value; } }
    }

    /// <summary>One period (start to deadline) of a learner's plan enrolment, completed or not.</summary>
    public class LearningPlanEnrolledUserPeriod : EntityBase
    {
        public int ID { get; set; }
        public int LearningPlanEnrolledUserID { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Nullable, unlike StartDate, so a period may have no deadline.
        /// </summary>
        public DateTime? DeadlineDate { get; set; }
        public DateTime? DateCompleted { get; set; }

        /// <summary>
        /// Tied to its enrolment through LearningPlanEnrolledUserID.
        /// </summary>
        private LearningPlanEnrolledUser _learningPlanEnrolledUser;
        public LearningPlanEnrolledUser LearningPlanEnrolledUser { get { return Parent(ref _learningPlanEnrolledUser); } set { _learningPlanEnrolledUser = value; } }
    }

    /// <summary>An e-learning (SCORM) attempt of a learner (the Scorm_SS_Completions table).</summary>
    public partial class Scorm_SS_Completion
    {
        public int ID { get; set; }
        public int user_id { get; set; }
        public int training_course_id { get; set; }
        public int training_course_package_number { get; set; }
        public int attempt_id { get; set; }
        /// <summary>
        /// Joined to TrainingCourseCompletionStatuses.ID for the status name. It is compared with
        /// TrainingCourseCompletionStatuses.Started and Suspended to find open attempts.
        /// </summary>
        public int CompletionStatusID { get; set; }
        /// <summary>
        /// A null value becomes DBNull in the attempt table of
        /// TrainingCourseFileAttachments.Retrieve.
        /// </summary>
        public DateTime? Completion_date { get; set; }
        /// <summary>
        /// Whether this has a value sets TrackScores in the attempt table, and the value itself
        /// becomes avg_score.
        /// </summary>
        public decimal? Score { get; set; }
        public long total_seconds_tracked { get; set; }
        /// <summary>
        /// Set by TrainingCourseScormCompletion.Drop. Dropped attempts are excluded from the
        /// open-attempts list always, and from the attempt table when asked.
        /// </summary>
        public bool Dropped { get; set; }
    }

    /// <summary>A completion recorded by hand (by an administrator, or a learner's self-attestation).</summary>
    public partial class TrainingCourseCompletionOverride
    {
        /// <summary>
        /// TrainingCourseCompletionOverride.Delete passes this ID to the object data source.
        /// </summary>
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int UserID { get; set; }
        public int TrainingCourseCompletionStatusID { get; set; }
        public DateTime Date { get; set; }
        public bool IsSelfAttested { get; set; }
        public int? UserIDCreatedBy { get; set; }
    }

    /// <summary>A scheduled session of a course (the CalendarEvents table); a multi-day event has child sessions (ParentID).</summary>
    public partial class CalendarEvent : EntityBase
    {
        public int ID { get; set; }
        /// <summary>
        /// Null for an event's first session. The calendar query lists only these, and
        /// PopulateChildEvents adds the rows whose ParentID points at them.
        /// </summary>
        public int? ParentID { get; set; }
        /// <summary>
        /// The calendar query leaves out events with no course.
        /// </summary>
        public int? TrainingCourseID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>The start and end in UTC (the StartTimeUTC and EndTimeUTC columns).</summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public DateTime StartTime { get { return StartTimeUTC; } set { StartTimeUTC = value; } }
        /// <summary>
        /// Like StartTime above, EndTime is a NotMapped alias, so its reads and writes go to
        /// EndTimeUTC.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public DateTime EndTime { get { return EndTimeUTC; } set { EndTimeUTC = value; } }
        /// <summary>
        /// The calendar's period filters compare against this value.
        /// </summary>
        public DateTime StartTimeUTC { get; set; }
        public DateTime EndTimeUTC { get; set; }
        /// <summary>The start and end in the event's own time zone (TimeZoneID), the StartTime and EndTime columns.</summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("StartTime")]
        public DateTime LocalStartTime { get; set; }
        /// <summary>
        /// Column("EndTime") maps the table's EndTime column to this property, which is why the UTC
        /// alias of the same name must be NotMapped.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("EndTime")]
        public DateTime LocalEndTime { get; set; }
        public int TimeZoneID { get; set; }
        /// <summary>
        /// OfficeLocation returns "" when this is null.
        /// </summary>
        public int? TrainingRoomID { get; set; }
        public string RoomNumber { get; set; }
        public int? SessionNumber { get; set; }
        /// <summary>
        /// Together with VirtualMeetingEnabled, decides LocationLabel and the calendar query's
        /// Classroom and Online filters.
        /// </summary>
        public bool PhysicalMeetingEnabled { get; set; }
        public int PhysicalSeatsAvailable { get; set; }
        public int SeatingCapacity { get; set; }
        /// <summary>
        /// Also lets an event pass the calendar's location filter whatever its room.
        /// </summary>
        public bool VirtualMeetingEnabled { get; set; }
        public string VirtualMeetingURL { get; set; }
        public int VirtualSeatsAvailable { get; set; }
        public int VirtualMeetingCapacity { get; set; }
        /// <summary>
        /// Nullable, so an event may have no registration close date.
        /// </summary>
        public DateTime? DateRegistrationCloses { get; set; }
        public string OnlineNotAllowedLocationIDsCSV { get; set; }
        /// <summary>
        /// Foreign key of the User navigation property, as configured in the model below.
        /// </summary>
        public int? CoordinatorUserID { get; set; }
        public int? CalendarEventContactTypeID { get; set; }
        public bool IsFeatured { get; set; }
        /// <summary>
        /// Cancelled events are left out of the calendar and of the child sessions added to it.
        /// </summary>
        public bool Cancelled { get; set; }

        private TrainingRoom _trainingRoom;
        public TrainingRoom TrainingRoom { get { return Parent(ref _trainingRoom); } set { _trainingRoom = value; } }
        private TrainingCourse _trainingCourse;
        public TrainingCourse TrainingCourse { get { return Parent(ref _trainingCourse); } set { _trainingCourse = value; } }
        private DataImportUser _user;
        /// <summary>The event's coordinator.</summary>
        public DataImportUser User { get { return Parent(ref _user); } set { _user = value; } }
        private CalendarEventContactType _calendarEventContactType;
        public CalendarEventContactType CalendarEventContactType { get { return Parent(ref _calendarEventContactType); } set { _calendarEventContactType = value; } }
    }

    /// <summary>
    /// A room belongs to at most one company location, and CompanyLocationID may be null.
    /// </summary>
    public class TrainingRoom : EntityBase
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int? CompanyLocationID { get; set; }

        private CompanyLocation _companyLocation;
        public CompanyLocation CompanyLocation { get { return Parent(ref _companyLocation); } set { _companyLocation = value; } }
    }

    /// <summary>A role a person has at an event (coordinator, instructor...), named by a settings key.</summary>
    public class CalendarEventContactType
    {
        public int ID { get; set; }
        public string ResourceKey { get; set; }
    }

    /// <summary>
    /// Links an event to a sponsor. The calendar's sponsor filter selects events through these
    /// rows.
    /// </summary>
    public class CalendarEventDepartment : EntityBase
    {
        public int ID { get; set; }
        public int CalendarEventID { get; set; }
        public int DepartmentID { get; set; }

        private DepartmentRow _department;
        public DepartmentRow Department { get { return Parent(ref _department); } set { _department = value; } }
    }

    /// <summary>
    /// Links a person to an event, optionally with a contact type.
    /// </summary>
    public class CalendarEventContact : EntityBase
    {
        public int ID { get; set; }
        public int CalendarEventID { get; set; }
        public int UserID { get; set; }
        public int? CalendarEventContactTypeID { get; set; }

        private DataImportUser _user;
        public DataImportUser User { get { return Parent(ref _user); } set { _user = value; } }
        private CalendarEventContactType _calendarEventContactType;
        public CalendarEventContactType CalendarEventContactType { get { return Parent(ref _calendarEventContactType); } set { _calendarEventContactType = value; } }
    }

    public partial class CompanyLocation
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A person on an event's roster: registered (CourseCompletionStatusID 2), on standby, or a contact of the event.</summary>
    public class TrainingCourseScheduleRegistrant
    {
        public int ID { get; set; }
        public int CalendarEventID { get; set; }
        public int UserID { get; set; }
        /// <summary>
        /// Registrant.Retrieve treats 2 here, together with OnStandBy false, as a registration.
        /// </summary>
        public int CourseCompletionStatusID { get; set; }
        public bool OnStandBy { get; set; }
        public bool OnVirtualRoster { get; set; }
        public bool IsEventContact { get; set; }
        public bool Attended { get; set; }
        public DateTime DateRegistered { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>
        /// Each accessor returns GetTable for its entity on every call. Queries such as
        /// dc.Scorm_SS_Completions in the e-learning code start from these.
        /// </summary>
        public Table<CertificateRow> Certificates { get { return GetTable<CertificateRow>(); } }
        public Table<CertificatesIssued> CertificatesIssueds { get { return GetTable<CertificatesIssued>(); } }
        public Table<LearningPlanEnrolledUser> LearningPlanEnrolledUsers { get { return GetTable<LearningPlanEnrolledUser>(); } }
        public Table<LearningPlanEnrolledUserPeriod> LearningPlanEnrolledUserPeriods { get { return GetTable<LearningPlanEnrolledUserPeriod>(); } }
        public Table<Scorm_SS_Completion> Scorm_SS_Completions { get { return GetTable<Scorm_SS_Completion>(); } }
        public Table<TrainingCourseCompletionOverride> TrainingCourseCompletionOverrides { get { return GetTable<TrainingCourseCompletionOverride>(); } }
        /// <summary>
        /// Read by the calendar query extension and by CalendarEvent.Retrieve.
        /// </summary>
        public Table<CalendarEvent> CalendarEvents { get { return GetTable<CalendarEvent>(); } }
        public Table<TrainingRoom> TrainingRooms { get { return GetTable<TrainingRoom>(); } }
        public Table<CompanyLocation> CompanyLocations { get { return GetTable<CompanyLocation>(); } }
        public Table<TrainingCourseScheduleRegistrant> TrainingCourseScheduleRegistrants { get { return GetTable<TrainingCourseScheduleRegistrant>(); } }
        public Table<CalendarEventContactType> CalendarEventContactTypes { get { return GetTable<CalendarEventContactType>(); } }
        public Table<CalendarEventDepartment> CalendarEventDepartments { get { return GetTable<CalendarEventDepartment>(); } }
        public Table<CalendarEventContact> CalendarEventContacts { get { return GetTable<CalendarEventContact>(); } }
    }

    internal partial class LmsDbContext
    {
        /// <summary>
        /// Table names are given explicitly because several differ from the class names, for
        /// example CertificateRow maps to Certificates.
        /// </summary>
        partial void OnModelCreatingCertificates(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<CertificateRow>().ToTable("Certificates");
            modelBuilder.Entity<CertificatesIssued>().ToTable("CertificatesIssued");
            modelBuilder.Entity<LearningPlanEnrolledUser>().ToTable("LearningPlanEnrolledUsers");
            modelBuilder.Entity<LearningPlanEnrolledUserPeriod>().ToTable("LearningPlanEnrolledUserPeriods");
            modelBuilder.Entity<Scorm_SS_Completion>().ToTable("Scorm_SS_Completions");
            modelBuilder.Entity<TrainingCourseCompletionOverride>().ToTable("TrainingCourseCompletionOverrides");
            modelBuilder.Entity<CalendarEvent>().ToTable("CalendarEvents");
            modelBuilder.Entity<TrainingRoom>().ToTable("TrainingRooms");
            modelBuilder.Entity<CompanyLocation>().ToTable("CompanyLocations");
            modelBuilder.Entity<TrainingCourseScheduleRegistrant>().ToTable("TrainingCourseScheduleRegistrants");
            modelBuilder.Entity<CalendarEventContactType>().ToTable("CalendarEventContactTypes");
            modelBuilder.Entity<CalendarEventDepartment>().ToTable("CalendarEventDepartments");
            modelBuilder.Entity<CalendarEventContact>().ToTable("CalendarEventContacts");
            // WithMany() with no argument declares each relationship without a collection on the
            // other side.
            modelBuilder.Entity<CalendarEvent>().HasOne(e => e.TrainingCourse).WithMany().HasForeignKey(e => e.TrainingCourseID);
            // The key is named explicitly because CoordinatorUserID does not follow EF Core's
            // naming convention for a User navigation.
            modelBuilder.Entity<CalendarEvent>().HasOne(e => e.User).WithMany().HasForeignKey(e => e.CoordinatorUserID);
            modelBuilder.Entity<CalendarEvent>().HasOne(e => e.CalendarEventContactType).WithMany().HasForeignKey(e => e.CalendarEventContactTypeID);
            modelBuilder.Entity<TrainingRoom>().HasOne(r => r.CompanyLocation).WithMany().HasForeignKey(r => r.CompanyLocationID);
            modelBuilder.Entity<CalendarEventDepartment>().HasOne(d => d.Department).WithMany().HasForeignKey(d => d.DepartmentID);
            modelBuilder.Entity<CalendarEventContact>().HasOne(c => c.User).WithMany().HasForeignKey(c => c.UserID);
            modelBuilder.Entity<CalendarEventContact>().HasOne(c => c.CalendarEventContactType).WithMany().HasForeignKey(c => c.CalendarEventContactTypeID);
            // One builder for CertificatesIssued, reused for its eight relationships, each on a
            // nullable key.
            var issued = modelBuilder.Entity<CertificatesIssued>();
            issued.HasOne(c => c.Certificate).WithMany().HasForeignKey(c => c.CertificateID);
            issued.HasOne(c => c.TrainingCourse).WithMany().HasForeignKey(c => c.TrainingCourseID);
            issued.HasOne(c => c.CalendarEvent).WithMany().HasForeignKey(c => c.CalendarEventID);
            issued.HasOne(c => c.Resource).WithMany().HasForeignKey(c => c.ResourceID);
            issued.HasOne(c => c.AdhocCompletion).WithMany().HasForeignKey(c => c.AdhocCompletionID);
            issued.HasOne(c => c.LearningPlanEnrolledUserPeriod).WithMany().HasForeignKey(c => c.LearningPlanEnrolledUserPeriodID);
            issued.HasOne(c => c.Scorm_SS_Completion).WithMany().HasForeignKey(c => c.Scorm_SS_CompletionID);
            issued.HasOne(c => c.TrainingCourseCompletionOverride).WithMany().HasForeignKey(c => c.TrainingCourseCompletionOverrideID);
            // Plan records form a chain: a period points to its enrolment, and an enrolment points
            // to its plan.
            modelBuilder.Entity<LearningPlanEnrolledUser>().HasOne(e => e.LearningPlan).WithMany().HasForeignKey(e => e.LearningPlanID);
            modelBuilder.Entity<LearningPlanEnrolledUserPeriod>().HasOne(p => p.LearningPlanEnrolledUser).WithMany().HasForeignKey(p => p.LearningPlanEnrolledUserID);
            // Uses TrainingRoomID, which OfficeLocation also reads directly.
            modelBuilder.Entity<CalendarEvent>().HasOne(e => e.TrainingRoom).WithMany().HasForeignKey(e => e.TrainingRoomID);
        }
    }
}
