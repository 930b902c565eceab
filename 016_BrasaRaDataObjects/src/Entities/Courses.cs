/*
 * Maps the course catalogue and the resource library to Entity Framework Core. It covers the
 * course and its link rows to audiences, sponsors (departments), tags, credits, completions and
 * resources, plus the resource rows with their own link rows. Link rows carry plain int ids, and
 * only a few have a navigation property; OnModelCreatingCourses configures exactly three
 * relationships explicitly. DataContext gains one queryable Table per type, and each wraps the
 * same LmsDbContext, so rows added through any of them are written together by SubmitChanges.
 * OnModelCreatingCourses names each type's table, then calls OnModelCreatingMore for further
 * mapping.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A course of the catalogue (the TrainingCourses table).</summary>
    public class TrainingCourse : EntityBase
    {
        /// <summary>
        /// No property uses this enum as its type: OnDemandContentType below is a plain int, so
        /// reading it as this enum takes a cast, e.g. a stored 2 reads as Video.
        /// </summary>
        public enum OnDemandContentTypes
        {
            None = 0,
            Scorm = 1,
            Video = 2,
            Download = 3,
            Link = 4
        }

        /// <summary>
        /// ID is the key by EF Core's naming convention, and as an int key it is generated by the
        /// database on insert, so a new row is added with ID left at 0.
        /// </summary>
        public int ID { get; set; }
        public string Prefix { get; set; }
        public int Number { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool Deleted { get; set; }
        public bool Disabled { get; set; }
        public bool ELearningContent { get; set; }
        /// <summary>
        /// Nullable, unlike the other flags, so it has a third state besides true and false; a test
        /// such as InstructorLed == true treats null as false.
        /// </summary>
        public bool? InstructorLed { get; set; }
        public bool IsAssessment { get; set; }
        public bool HasGenericContent { get; set; }
        public bool HasPublishedOnDemandContent { get; set; }
        /// <summary>
        /// Holds an OnDemandContentTypes value as its number, with 0 meaning None.
        /// </summary>
        public int OnDemandContentType { get; set; }
        public int OnDemandLearningFormatID { get; set; }
        public int ThirdPartyProfileID { get; set; }
        public string ThirdPartyUrl { get; set; }
        public int? EvaluationFormID { get; set; }
        /// <summary>
        /// Counted in seconds, so 5400 is 90 minutes, whereas MinutesPerSession below counts
        /// minutes.
        /// </summary>
        public int DurationInSeconds { get; set; }
        public int? TrainingCourseCommentatorID { get; set; }
        public bool IsSelfAttestationEnabled { get; set; }
        public bool AllowLearnerRequests { get; set; }
        public bool IsExemptFromManagerApproval { get; set; }
        public int MaxAttempts { get; set; }
        public string UrlToThumbnail { get; set; }
        /// <summary>The course's id in an outside catalogue (LinkedIn Learning).</summary>
        public string ExternalID { get; set; }
        public int NumberOfSessions { get; set; }
        public int MinutesPerSession { get; set; }
        public int MultiDayCount { get; set; }
        public bool ForcePreReqCompliance { get; set; }
        public bool ShowScoreInLearningSite { get; set; }
        public bool ShowCompletionBanner { get; set; }
        public string ViewGenericContentButtonText { get; set; }
        public string GenericContentConfirmationButtonText { get; set; }
        public string GenericContentConfirmationText { get; set; }
        public string GenericContentConfirmationTitle { get; set; }
        public string GenericContentInstructions { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateEdited { get; set; }

        private ICollection<TrainingCourseAudience> _trainingCourseAudiences;
        /// <summary>
        /// The getter passes the backing field by reference to Children of EntityBase, which can
        /// therefore read or assign it before the getter returns it; the setter writes the field
        /// directly. The other collections below follow the same pattern.
        /// </summary>
        public ICollection<TrainingCourseAudience> TrainingCourseAudiences { get { return Children(ref _trainingCourseAudiences); } set { _trainingCourseAudiences = value; } }

        private ICollection<TrainingCourseDepartment> _trainingCourseDepartments;
        public ICollection<TrainingCourseDepartment> TrainingCourseDepartments { get { return Children(ref _trainingCourseDepartments); } set { _trainingCourseDepartments = value; } }

        private ICollection<TrainingCourseTag> _trainingCourseTags;
        public ICollection<TrainingCourseTag> TrainingCourseTags { get { return Children(ref _trainingCourseTags); } set { _trainingCourseTags = value; } }

        private ICollection<TrainingCourseCredit> _trainingCourseCredits;
        public ICollection<TrainingCourseCredit> TrainingCourseCredits { get { return Children(ref _trainingCourseCredits); } set { _trainingCourseCredits = value; } }

        private ICollection<TrainingCourseCompletion> _trainingCourseCompletions;
        public ICollection<TrainingCourseCompletion> TrainingCourseCompletions { get { return Children(ref _trainingCourseCompletions); } set { _trainingCourseCompletions = value; } }

        private ICollection<TrainingCourseResource> _trainingCourseResources;
        public ICollection<TrainingCourseResource> TrainingCourseResources { get { return Children(ref _trainingCourseResources); } set { _trainingCourseResources = value; } }
    }

    /// <summary>
    /// A link row without navigation properties: it pairs a course with an audience by id only,
    /// which is how CalendarEventQueries.Query filters courses when audiences are chosen.
    /// </summary>
    public class TrainingCourseAudience
    {
        public int ID { get; set; }
        /// <summary>
        /// The name is TrainingCourse plus ID, which EF Core's conventions look for as the foreign
        /// key behind TrainingCourse.TrainingCourseAudiences; renaming the class or this property
        /// would stop that match.
        /// </summary>
        public int TrainingCourseID { get; set; }
        public int AudienceID { get; set; }
    }

    /// <summary>
    /// Sponsor link of a course. OnModelCreatingCourses configures its Department navigation with
    /// DepartmentID as the foreign key.
    /// </summary>
    public class TrainingCourseDepartment : EntityBase
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int DepartmentID { get; set; }

        private DepartmentRow _department;
        /// <summary>
        /// Parent receives the field by reference, as Children does above, and its result is what
        /// the getter returns.
        /// </summary>
        public DepartmentRow Department { get { return Parent(ref _department); } set { _department = value; } }
    }

    /// <summary>A course that must be completed before another (the TrainingCoursePrerequisites table).</summary>
    public class TrainingCoursePrerequisite
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        /// <summary>
        /// Both columns hold TrainingCourses ids, and this mapping declares no relationship for
        /// either, so joining them to course rows has to be written in each query.
        /// </summary>
        public int PrerequisiteTrainingCourseID { get; set; }
    }

    /// <summary>A learner's wish-list entry (subscription) for a course.</summary>
    public class TrainingCourseSubscription
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int UserID { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>A file of a course; SCORM packages are numbered and versioned.</summary>
    public class TrainingCourseFileAttachment
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public string FileName { get; set; }
        public bool IsScormPackage { get; set; }
        public int PackageNumber { get; set; }
        public int VersionNumber { get; set; }
        public bool IsPublic { get; set; }
    }

    /// <summary>A course recommended with another (an endorsement).</summary>
    public class TrainingCourseEndorsement
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        /// <summary>
        /// Like the prerequisite row, this holds a second course id with no relationship declared
        /// for it.
        /// </summary>
        public int EndorsedTrainingCourseID { get; set; }
        public string Comment { get; set; }
    }

    public class TrainingCourseTag
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int TagID { get; set; }
    }

    public class TrainingCourseCredit
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int CreditID { get; set; }
        /// <summary>
        /// Stored as decimal, so a fractional award such as 1.5 credits is kept exactly; the
        /// self-study amount below is a separate figure.
        /// </summary>
        public decimal CreditsAwarded { get; set; }
        public decimal SelfStudyCreditsAwarded { get; set; }
        public DateTime? AwardExpirationDate { get; set; }
    }

    public class TrainingCourseCompletion
    {
        /// <summary>
        /// Keep these numbers unchanged: TrainingCourseCompletionStatusID stores the number itself,
        /// so renumbering would make existing rows read as a different status.
        /// </summary>
        public enum CompletionStatus
        {
            Started = 100,
            Complete = 101,
            Passed = 102,
            Incomplete = 103,
            Suspended = 104
        }

        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int UserID { get; set; }
        /// <summary>
        /// Holds a CompletionStatus value as its number, e.g. 102 for Passed.
        /// </summary>
        public int TrainingCourseCompletionStatusID { get; set; }
        /// <summary>
        /// Both this and Score are nullable, so a row can exist with neither a completion date nor
        /// a score.
        /// </summary>
        public DateTime? DateCompleted { get; set; }
        public decimal? Score { get; set; }
    }

    public class TrainingCourseResource : EntityBase
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int ResourceID { get; set; }

        private ResourceRow _resource;
        public ResourceRow Resource { get { return Parent(ref _resource); } set { _resource = value; } }

        /// <summary>
        /// No relationship for this navigation is configured explicitly; by convention it pairs
        /// with TrainingCourse.TrainingCourseResources through TrainingCourseID, the navigation
        /// name plus the key name.
        /// </summary>
        private TrainingCourse _trainingCourse;
        public TrainingCourse TrainingCourse { get { return Parent(ref _trainingCourse); } set { _trainingCourse = value; } }
    }

    /// <summary>One view of a resource (by its GUID) by a user.</summary>
    public class ResourceView
    {
        public int ID { get; set; }
        /// <summary>
        /// Matches ResourceRow.GUID, not the int ID, and no relationship is declared for it, so a
        /// join to Resources must compare the GUIDs.
        /// </summary>
        public Guid ParentID { get; set; }
        public int UserID { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>A sponsor of courses and resources (the Departments table).</summary>
    public class DepartmentRow
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ColorCode { get; set; }
    }

    /// <summary>A file, video or link of the resource library (the Resources table).</summary>
    public class ResourceRow : EntityBase
    {
        public int ID { get; set; }
        public Guid GUID { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public bool IsExternalLink { get; set; }
        public string ExternalContentUrl { get; set; }
        public bool IsVisibleInLearningSite { get; set; }
        public bool IsActive { get; set; }
        public bool IsVideo { get; set; }
        public int ViewCount { get; set; }
        public int LikeCount { get; set; }
        public int CommentCount { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUploaded { get; set; }
        public DateTime DateUpdated { get; set; }
        public DateTime DateEdited { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public bool IsInline { get; set; }
        public int InlineHeight { get; set; }

        private ICollection<ResourceAudience> _resourceAudiences;
        public ICollection<ResourceAudience> ResourceAudiences { get { return Children(ref _resourceAudiences); } set { _resourceAudiences = value; } }

        private ICollection<ResourceDepartment> _resourceDepartments;
        public ICollection<ResourceDepartment> ResourceDepartments { get { return Children(ref _resourceDepartments); } set { _resourceDepartments = value; } }

        private ICollection<ResourceTag> _resourceTags;
        public ICollection<ResourceTag> ResourceTags { get { return Children(ref _resourceTags); } set { _resourceTags = value; } }
    }

    public class ResourceAudience
    {
        public int ID { get; set; }
        /// <summary>
        /// Named after the class ResourceRow plus its key, the name EF Core's conventions look for
        /// when pairing this row with ResourceRow.ResourceAudiences. The same holds for the two
        /// link rows below.
        /// </summary>
        public int ResourceRowID { get; set; }
        public int AudienceID { get; set; }
    }

    public class ResourceDepartment : EntityBase
    {
        public int ID { get; set; }
        public int ResourceRowID { get; set; }
        public int DepartmentID { get; set; }

        private DepartmentRow _department;
        public DepartmentRow Department { get { return Parent(ref _department); } set { _department = value; } }
    }

    public class ResourceTag
    {
        public int ID { get; set; }
        public int ResourceRowID { get; set; }
        public int TagID { get; set; }
    }

    /// <summary>An audience (group of learners) a course or resource is meant for (the Audiences table).</summary>
    public class AudienceRow
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class TagRow
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsRetired { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>
        /// Each property builds a new Table on every read through GetTable, but every Table wraps
        /// the same LmsDbContext, so two reads of TrainingCourses share tracked rows and pending
        /// inserts, all committed by one SubmitChanges.
        /// </summary>
        public Table<TrainingCourse> TrainingCourses { get { return GetTable<TrainingCourse>(); } }
        public Table<TrainingCourseAudience> TrainingCourseAudiences { get { return GetTable<TrainingCourseAudience>(); } }
        public Table<TrainingCourseDepartment> TrainingCourseDepartments { get { return GetTable<TrainingCourseDepartment>(); } }
        /// <summary>
        /// This table, TrainingCourseAudiences and TrainingCourseCredits are read by
        /// CalendarEventQueries.Query to turn chosen tag, audience and credit ids into course ids.
        /// </summary>
        public Table<TrainingCourseTag> TrainingCourseTags { get { return GetTable<TrainingCourseTag>(); } }
        public Table<TrainingCourseCredit> TrainingCourseCredits { get { return GetTable<TrainingCourseCredit>(); } }
        public Table<TrainingCourseCompletion> TrainingCourseCompletions { get { return GetTable<TrainingCourseCompletion>(); } }
        public Table<TrainingCourseResource> TrainingCourseResources { get { return GetTable<TrainingCourseResource>(); } }
        public Table<TrainingCoursePrerequisite> TrainingCoursePrerequisites { get { return GetTable<TrainingCoursePrerequisite>(); } }
        public Table<TrainingCourseSubscription> TrainingCourseSubscriptions { get { return GetTable<TrainingCourseSubscription>(); } }
        public Table<TrainingCourseFileAttachment> TrainingCourseFileAttachments { get { return GetTable<TrainingCourseFileAttachment>(); } }
        public Table<TrainingCourseEndorsement> TrainingCourseEndorsements { get { return GetTable<TrainingCourseEndorsement>(); } }
        /// <summary>
        /// Each Department navigation loads from this same type, so a DepartmentRow read here and
        /// one reached through a link row are the same tracked entity when tracking is on.
        /// </summary>
        public Table<DepartmentRow> Departments { get { return GetTable<DepartmentRow>(); } }
        public Table<ResourceRow> Resources { get { return GetTable<ResourceRow>(); } }
        public Table<AudienceRow> Audiences { get { return GetTable<AudienceRow>(); } }
        public Table<TagRow> Tags { get { return GetTable<TagRow>(); } }
        public Table<ResourceView> ResourceViews { get { return GetTable<ResourceView>(); } }
        public Table<ResourceAudience> ResourceAudiences { get { return GetTable<ResourceAudience>(); } }
        public Table<ResourceDepartment> ResourceDepartments { get { return GetTable<ResourceDepartment>(); } }
        public Table<ResourceTag> ResourceTags { get { return GetTable<ResourceTag>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingCourses(ModelBuilder modelBuilder)
        {
            // The names matter most where they differ from the class: DepartmentRow maps to
            // Departments, ResourceRow to Resources, AudienceRow to Audiences and TagRow to Tags.
            modelBuilder.Entity<TrainingCourse>().ToTable("TrainingCourses");
            modelBuilder.Entity<TrainingCourseAudience>().ToTable("TrainingCourseAudiences");
            modelBuilder.Entity<TrainingCourseDepartment>().ToTable("TrainingCourseDepartments");
            modelBuilder.Entity<TrainingCourseTag>().ToTable("TrainingCourseTags");
            modelBuilder.Entity<TrainingCourseCredit>().ToTable("TrainingCourseCredits");
            modelBuilder.Entity<TrainingCourseCompletion>().ToTable("TrainingCourseCompletions");
            modelBuilder.Entity<TrainingCourseResource>().ToTable("TrainingCourseResources");
            modelBuilder.Entity<DepartmentRow>().ToTable("Departments");
            modelBuilder.Entity<TrainingCoursePrerequisite>().ToTable("TrainingCoursePrerequisites");
            modelBuilder.Entity<TrainingCourseSubscription>().ToTable("TrainingCourseSubscriptions");
            modelBuilder.Entity<TrainingCourseFileAttachment>().ToTable("TrainingCourseFileAttachments");
            modelBuilder.Entity<TrainingCourseEndorsement>().ToTable("TrainingCourseEndorsements");
            modelBuilder.Entity<ResourceRow>().ToTable("Resources");
            modelBuilder.Entity<ResourceAudience>().ToTable("ResourceAudiences");
            modelBuilder.Entity<ResourceDepartment>().ToTable("ResourceDepartments");
            modelBuilder.Entity<ResourceTag>().ToTable("ResourceTags");
            modelBuilder.Entity<AudienceRow>().ToTable("Audiences");
            modelBuilder.Entity<TagRow>().ToTable("Tags");
            modelBuilder.Entity<ResourceView>().ToTable("ResourceViews");
            // WithMany() takes no argument because DepartmentRow has no collection back to its
            // links. DepartmentID, an int already on the row, is named as the key, so no further
            // column is added for it.
            modelBuilder.Entity<TrainingCourseDepartment>().HasOne(d => d.Department).WithMany().HasForeignKey(d => d.DepartmentID);
            modelBuilder.Entity<TrainingCourseResource>().HasOne(d => d.Resource).WithMany().HasForeignKey(d => d.ResourceID);
            modelBuilder.Entity<ResourceDepartment>().HasOne(d => d.Department).WithMany().HasForeignKey(d => d.DepartmentID);
            // Called last, so any setting it makes for these same types replaces the ones above.
            OnModelCreatingMore(modelBuilder);
        }

        /// <summary>
        /// A partial void method: another part of the class may give it a body, and if none does,
        /// the call above does nothing.
        /// </summary>
        partial void OnModelCreatingMore(ModelBuilder modelBuilder);
    }
}
