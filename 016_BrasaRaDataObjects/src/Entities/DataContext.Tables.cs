/*
 * Exposes the LMS's general tables on DataContext and builds the EF Core model of LmsDbContext.
 * OnModelCreating first maps these entities to their tables, sets keys explicitly for three of
 * them, and turns off database-generated IDs for two. It also wires the page content, page style
 * and evaluation relationships. It then calls thirteen partial hooks in a fixed order, each
 * mapping its own group of entities into the same ModelBuilder.
 */
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    public partial class DataContext
    {
        /// <summary>
        /// Like every Table property, this builds a new Table over the one LmsDbContext on each
        /// access.
        /// </summary>
        public Table<SystemConfigurationSetting> SystemConfigurations { get { return GetTable<SystemConfigurationSetting>(); } }
        public Table<SystemMigration> SystemMigrations { get { return GetTable<SystemMigration>(); } }
        public Table<DataImportUser> DataImportUsers { get { return GetTable<DataImportUser>(); } }
        public Table<UserRoleMembership> UserRoleMemberships { get { return GetTable<UserRoleMembership>(); } }
        public Table<UserPreference> UserPreferences { get { return GetTable<UserPreference>(); } }
        public Table<DataImportUserCourseCommentatorComment> DataImportUserCourseCommentatorComments { get { return GetTable<DataImportUserCourseCommentatorComment>(); } }
        public Table<DataImportUserAnnouncedUpdate> DataImportUserAnnouncedUpdates { get { return GetTable<DataImportUserAnnouncedUpdate>(); } }
        public Table<LearningSitePage> LearningSitePages { get { return GetTable<LearningSitePage>(); } }
        public Table<LearningSitePageContent> LearningSitePageContents { get { return GetTable<LearningSitePageContent>(); } }
        public Table<LearningSitePageStyle> LearningSitePageStyles { get { return GetTable<LearningSitePageStyle>(); } }
        public Table<EvaluationSubmission> EvaluationSubmissions { get { return GetTable<EvaluationSubmission>(); } }
        public Table<UserAudience> UserAudiences { get { return GetTable<UserAudience>(); } }
        public Table<Like> Likes { get { return GetTable<Like>(); } }
        public Table<TrainingCourseCompletionStatus> TrainingCourseCompletionStatuses { get { return GetTable<TrainingCourseCompletionStatus>(); } }
        public Table<TrainingCourseCompletionNotification> TrainingCourseCompletionNotifications { get { return GetTable<TrainingCourseCompletionNotification>(); } }
        public Table<ActivityLogEntry> ActivityLogs { get { return GetTable<ActivityLogEntry>(); } }
        public Table<PageRole> PageRoles { get { return GetTable<PageRole>(); } }
        public Table<Cultures_RetrieveAllResult> Cultures { get { return GetTable<Cultures_RetrieveAllResult>(); } }
    }

    internal partial class LmsDbContext
    {
        /// <summary>
        /// EF Core runs this when it first builds the model for the LmsDbContext type and reuses
        /// that model for later instances, so changes here apply only in a new process.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Name is the primary key, so saving a second setting with a name already stored fails
            // instead of adding a row.
            modelBuilder.Entity<SystemConfigurationSetting>().ToTable("SystemConfigurations").HasKey(e => e.Name);
            modelBuilder.Entity<SystemMigration>().ToTable("SystemMigrations").HasKey(e => e.ID);
            modelBuilder.Entity<DataImportUser>().ToTable("DataImportUsers");
            modelBuilder.Entity<UserRoleMembership>().ToTable("UserRoleMemberships");
            modelBuilder.Entity<UserPreference>().ToTable("UserPreferences");
            modelBuilder.Entity<DataImportUserCourseCommentatorComment>().ToTable("DataImportUserCourseCommentatorComments");
            // With ValueGeneratedNever the database does not create the ID, so the caller must set
            // it before InsertOnSubmit. An unset ID is saved as 0, and a repeated ID fails on
            // save.
            modelBuilder.Entity<DataImportUserAnnouncedUpdate>().ToTable("DataImportUserAnnouncedUpdates").Property(e => e.ID).ValueGeneratedNever();
            modelBuilder.Entity<LearningSitePage>().ToTable("LearningSitePages");
            modelBuilder.Entity<LearningSitePageContent>().ToTable("LearningSitePageContents");
            modelBuilder.Entity<LearningSitePageStyle>().ToTable("LearningSitePageStyles");
            // A content row with PageID 5 belongs to page 5, and its LearningSitePage navigation
            // points to that page.
            modelBuilder.Entity<LearningSitePage>().HasMany(p => p.LearningSitePageContents).WithOne(c => c.LearningSitePage).HasForeignKey(c => c.PageID);
            // Styles also link through PageID but have no navigation back to the page, because
            // WithOne has no argument.
            modelBuilder.Entity<LearningSitePage>().HasMany(p => p.LearningSitePageStyles).WithOne().HasForeignKey(c => c.PageID);
            modelBuilder.Entity<EvaluationSubmission>().ToTable("EvaluationSubmissions");
            // CourseID links a submission to its TrainingCourse and CalendarEventID to its
            // CalendarEvent. Neither the course nor the event gets a collection of submissions,
            // and whether each link is required follows from the nullability of those properties.
            modelBuilder.Entity<EvaluationSubmission>().HasOne(e => e.TrainingCourse).WithMany().HasForeignKey(e => e.CourseID);
            modelBuilder.Entity<EvaluationSubmission>().HasOne(e => e.CalendarEvent).WithMany().HasForeignKey(e => e.CalendarEventID);
            modelBuilder.Entity<UserAudience>().ToTable("UserAudiences");
            modelBuilder.Entity<Like>().ToTable("Likes");
            // As with DataImportUserAnnouncedUpdate, the inserting code must assign the ID, not
            // the database.
            modelBuilder.Entity<TrainingCourseCompletionStatus>().ToTable("TrainingCourseCompletionStatuses").Property(e => e.ID).ValueGeneratedNever();
            modelBuilder.Entity<TrainingCourseCompletionNotification>().ToTable("TrainingCourseCompletionNotifications");
            modelBuilder.Entity<ActivityLogEntry>().ToTable("ActivityLogs");
            modelBuilder.Entity<PageRole>().ToTable("PageRoles");
            modelBuilder.Entity<Cultures_RetrieveAllResult>().ToTable("Cultures").HasKey(e => e.LocaleID);
            // Each hook gets the builder after the mappings above. Where two hooks configure the
            // same entity or property, the later call's settings apply over the earlier ones.
            OnModelCreatingCourses(modelBuilder);
            OnModelCreatingOnboarding(modelBuilder);
            OnModelCreatingPlans(modelBuilder);
            OnModelCreatingApprovals(modelBuilder);
            OnModelCreatingUsers(modelBuilder);
            OnModelCreatingPlanLists(modelBuilder);
            OnModelCreatingNotifications(modelBuilder);
            OnModelCreatingSite(modelBuilder);
            OnModelCreatingXApi(modelBuilder);
            OnModelCreatingLearnerHome(modelBuilder);
            OnModelCreatingDataImport(modelBuilder);
            OnModelCreatingReports(modelBuilder);
            OnModelCreatingCle(modelBuilder);
        }

        /// <summary>
        /// Declarations of the hooks called above: any part of LmsDbContext may give one a body,
        /// and a hook with no body makes its call a no-op.
        /// </summary>
        partial void OnModelCreatingLearnerHome(ModelBuilder modelBuilder);

        partial void OnModelCreatingDataImport(ModelBuilder modelBuilder);

        partial void OnModelCreatingReports(ModelBuilder modelBuilder);

        partial void OnModelCreatingCle(ModelBuilder modelBuilder);

        partial void OnModelCreatingNotifications(ModelBuilder modelBuilder);

        partial void OnModelCreatingSite(ModelBuilder modelBuilder);

        partial void OnModelCreatingXApi(ModelBuilder modelBuilder);

        partial void OnModelCreatingPlanLists(ModelBuilder modelBuilder);

        partial void OnModelCreatingUsers(ModelBuilder modelBuilder);

        partial void OnModelCreatingApprovals(ModelBuilder modelBuilder);

        partial void OnModelCreatingPlans(ModelBuilder modelBuilder);

        partial void OnModelCreatingOnboarding(ModelBuilder modelBuilder);

        partial void OnModelCreatingCourses(ModelBuilder modelBuilder);
    }
}
