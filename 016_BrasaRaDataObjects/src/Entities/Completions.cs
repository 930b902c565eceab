/*
 * Defines the row types for ad-hoc completions and their credits, learning plans and their course,
 * audience, department, tag, prerequisite, required-credit and ruleset lists, training approvals,
 * and regulatory agencies and their credits, and gives each a Table on DataContext. Every Table
 * property calls GetTable, which wraps a new Table around the one shared LmsDbContext, so rows
 * added through any of them are saved together by SubmitChanges. The LmsDbContext parts map each
 * type to its table in partial hooks. OnModelCreating calls OnModelCreatingPlans,
 * OnModelCreatingApprovals and OnModelCreatingPlanLists, while OnModelCreatingMore also wires the
 * two relationships of AdhocCompletionRow.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>An external (ad-hoc) activity a learner records, with the credits it earns (the AdhocCompletions table).</summary>
    public class AdhocCompletionRow : EntityBase
    {
        /// <summary>
        /// By EF Core convention a property named ID becomes the key, and an int key is filled by
        /// the database on insert.
        /// </summary>
        public int ID { get; set; }
        public int UserID { get; set; }
        /// <summary>
        /// UserID is required, but UserIDCreatedBy is nullable, so a row may record no creator.
        /// </summary>
        public int? UserIDCreatedBy { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Provider { get; set; }
        public DateTime DateAwarded { get; set; }
        /// <summary>
        /// Nullable foreign key of the LearningPlan relationship set in OnModelCreatingMore; null
        /// links the row to no plan.
        /// </summary>
        public int? LearningPlanID { get; set; }
        public bool Approved { get; set; }
        public bool ApprovalRequested { get; set; }
        public string AttachmentFileName { get; set; }
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// The backing field is passed by ref to EntityBase's Parent helper, which may therefore
        /// assign it, while the setter writes the field directly.
        /// </summary>
        private LearningPlanRow _learningPlan;
        public LearningPlanRow LearningPlan { get { return Parent(ref _learningPlan); } set { _learningPlan = value; } }

        /// <summary>
        /// The backing field is passed by ref to Children in the same way; the collection holds the
        /// AdhocCompletionCredit rows whose AdhocCompletionRowID equals this row's ID.
        /// </summary>
        private ICollection<AdhocCompletionCredit> _adhocCompletionCredits;
        public ICollection<AdhocCompletionCredit> AdhocCompletionCredits { get { return Children(ref _adhocCompletionCredits); } set { _adhocCompletionCredits = value; } }
    }

    /// <summary>
    /// One credit amount of an ad-hoc completion: a row with AdhocCompletionRowID 7, CreditID 3 and
    /// Amount 1.5 gives completion 7 an amount of 1.5 of credit 3. Unlike AdhocCompletionRow, it
    /// has no EntityBase base and no navigation.
    /// </summary>
    public class AdhocCompletionCredit
    {
        public int ID { get; set; }
        public int AdhocCompletionRowID { get; set; }
        public int CreditID { get; set; }
        /// <summary>
        /// decimal keeps amounts such as 0.25 exact, where a binary floating type would round them.
        /// </summary>
        public decimal Amount { get; set; }
    }

    /// <summary>A learning plan (the LearningPlans table).</summary>
    public class LearningPlanRow
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsPersonal { get; set; }
        public bool Public { get; set; }
        public bool AllowManagerToAssign { get; set; }
        public bool CreatedByManager { get; set; }
        public int? UserIDCreatedBy { get; set; }
        public int? UserIDEditedBy { get; set; }
        /// <summary>
        /// Holds only an ID, and this type has no navigation for it.
        /// </summary>
        public int? NextLearningPlanID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? DeadlineDate { get; set; }
        public int DeadlineType { get; set; }
        public int TimeZoneID { get; set; }
        public bool Deleted { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>A regulatory agency (bar, board...) whose credits courses and activities award.</summary>
    public class RegulatoryAgencyRow
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public partial class RegulatoryAgencyCreditRow
    {
        public int ID { get; set; }
        public int AgencyID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEligibleToAward { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>
        /// Each property builds a new Table on every access, so holding one is optional. Inserts
        /// through any instance wait in the same change tracker until SubmitChanges.
        /// </summary>
        public Table<AdhocCompletionRow> AdhocCompletions { get { return GetTable<AdhocCompletionRow>(); } }
        public Table<AdhocCompletionCredit> AdhocCompletionCredits { get { return GetTable<AdhocCompletionCredit>(); } }
        public Table<LearningPlanRow> LearningPlans { get { return GetTable<LearningPlanRow>(); } }
        public Table<RegulatoryAgencyRow> RegulatoryAgencies { get { return GetTable<RegulatoryAgencyRow>(); } }
        public Table<RegulatoryAgencyCreditRow> RegulatoryAgencyCredits { get { return GetTable<RegulatoryAgencyCreditRow>(); } }
    }

    internal partial class LmsDbContext
    {
        /// <summary>
        /// Maps the five types above to their tables and sets two relationships, then passes the
        /// same builder to OnModelCreatingCertificates.
        /// </summary>
        partial void OnModelCreatingMore(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AdhocCompletionRow>().ToTable("AdhocCompletions");
            modelBuilder.Entity<AdhocCompletionCredit>().ToTable("AdhocCompletionCredits");
            modelBuilder.Entity<LearningPlanRow>().ToTable("LearningPlans");
            modelBuilder.Entity<RegulatoryAgencyRow>().ToTable("RegulatoryAgencies");
            modelBuilder.Entity<RegulatoryAgencyCreditRow>().ToTable("RegulatoryAgencyCredits");
            // WithMany has no argument, so a plan gets no collection of completions. Because
            // LearningPlanID is a nullable int, EF Core treats the link as optional.
            modelBuilder.Entity<AdhocCompletionRow>().HasOne(a => a.LearningPlan).WithMany().HasForeignKey(a => a.LearningPlanID);
            // The credit has no navigation back. Its AdhocCompletionRowID is a non-nullable int,
            // so the link is required, and EF Core's default for required links deletes tracked
            // credits when their completion is deleted.
            modelBuilder.Entity<AdhocCompletionRow>().HasMany(a => a.AdhocCompletionCredits).WithOne().HasForeignKey(c => c.AdhocCompletionRowID);
            OnModelCreatingCertificates(modelBuilder);
        }

        /// <summary>
        /// A partial void hook: any part of LmsDbContext may give it a body, and without one the
        /// call above does nothing.
        /// </summary>
        partial void OnModelCreatingCertificates(ModelBuilder modelBuilder);
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A course of a learning plan.</summary>
    public class LearningPlanCourse
    {
        public int ID { get; set; }
        public int LearningPlanID { get; set; }
        public int TrainingCourseID { get; set; }
        /// <summary>
        /// OnModelCreatingPlans puts no unique index on SortOrder, so two courses of a plan may
        /// share a position.
        /// </summary>
        public int SortOrder { get; set; }
    }

    public partial class DataContext
    {
        public Table<LearningPlanCourse> LearningPlanCourses { get { return GetTable<LearningPlanCourse>(); } }
    }

    internal partial class LmsDbContext
    {
        /// <summary>
        /// Called from OnModelCreating. It maps only the table name and declares no relationship,
        /// so queries must match LearningPlanID to a plan explicitly.
        /// </summary>
        partial void OnModelCreatingPlans(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<LearningPlanCourse>().ToTable("LearningPlanCourses");
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A learner's request for a manager's approval to take a course or event (the TrainingApprovals table).</summary>
    public class TrainingApprovalRow
    {
        public int ID { get; set; }
        public int TrainingTypeID { get; set; }
        /// <summary>
        /// TrainingCourseID and CalendarEventID are both nullable, and this type does not check
        /// which one is set.
        /// </summary>
        public int? TrainingCourseID { get; set; }
        public int? CalendarEventID { get; set; }
        public int RegistrantUserID { get; set; }
        public int ApprovalCode { get; set; }
        public string EmployeeReason { get; set; }
        public string ManagerReason { get; set; }
        public int? ApproverUserID { get; set; }
        public DateTime LastRequestDate { get; set; }
        public DateTime StatusUpdateDate { get; set; }
    }

    public partial class DataContext
    {
        public Table<TrainingApprovalRow> TrainingApprovals { get { return GetTable<TrainingApprovalRow>(); } }
    }

    internal partial class LmsDbContext
    {
        /// <summary>
        /// Called from OnModelCreating; the key is ID by convention.
        /// </summary>
        partial void OnModelCreatingApprovals(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TrainingApprovalRow>().ToTable("TrainingApprovals");
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>
    /// A link row between a plan and an audience. Like the department, prerequisite, credit and tag
    /// rows below, it holds bare IDs with no navigation.
    /// </summary>
    public class LearningPlanAudience
    {
        public int ID { get; set; }
        public int LearningPlanID { get; set; }
        public int AudienceID { get; set; }
    }

    public class LearningPlanDepartment
    {
        public int ID { get; set; }
        public int LearningPlanID { get; set; }
        public int DepartmentID { get; set; }
    }

    /// <summary>A plan to complete before another.</summary>
    public class LearningPlanPrerequisite
    {
        public int ID { get; set; }
        public int LearningPlanID { get; set; }
        public int PrerequisiteLearningPlanID { get; set; }
    }

    /// <summary>Credits a plan requires (of which at most CreditsMaxSelfStudy by self study).</summary>
    public class LearningPlanRequiredCredit
    {
        public int ID { get; set; }
        public int LearningPlanID { get; set; }
        public int CreditID { get; set; }
        public decimal CreditsRequired { get; set; }
        public decimal CreditsMaxSelfStudy { get; set; }
    }

    /// <summary>A version of a plan's rules (its courses and dates), the newest active.</summary>
    public class LearningPlanRuleset
    {
        public int ID { get; set; }
        public int LearningPlanID { get; set; }
        public int Version { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// The course IDs are stored as text in the ruleset row, not as link rows.
        /// </summary>
        public string CourseIDsAdded { get; set; }
        public string CourseIDsDeleted { get; set; }
        public DateTime DateCreated { get; set; }
    }

    public class LearningPlanTag
    {
        public int ID { get; set; }
        public int LearningPlanID { get; set; }
        public int TagID { get; set; }
    }

    public partial class DataContext
    {
        public Table<LearningPlanAudience> LearningPlanAudiences { get { return GetTable<LearningPlanAudience>(); } }
        public Table<LearningPlanDepartment> LearningPlanDepartments { get { return GetTable<LearningPlanDepartment>(); } }
        public Table<LearningPlanTag> LearningPlanTags { get { return GetTable<LearningPlanTag>(); } }
        public Table<LearningPlanRuleset> LearningPlanRulesets { get { return GetTable<LearningPlanRuleset>(); } }
        public Table<LearningPlanPrerequisite> LearningPlanPrerequisites { get { return GetTable<LearningPlanPrerequisite>(); } }
        public Table<LearningPlanRequiredCredit> LearningPlanRequiredCredits { get { return GetTable<LearningPlanRequiredCredit>(); } }
    }

    internal partial class LmsDbContext
    {
        /// <summary>
        /// Called from OnModelCreating. It maps the six plan list types by table name only, each
        /// keyed by its ID property by convention, with no relationships.
        /// </summary>
        partial void OnModelCreatingPlanLists(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<LearningPlanAudience>().ToTable("LearningPlanAudiences");
            modelBuilder.Entity<LearningPlanDepartment>().ToTable("LearningPlanDepartments");
            modelBuilder.Entity<LearningPlanTag>().ToTable("LearningPlanTags");
            modelBuilder.Entity<LearningPlanRuleset>().ToTable("LearningPlanRulesets");
            modelBuilder.Entity<LearningPlanPrerequisite>().ToTable("LearningPlanPrerequisites");
            modelBuilder.Entity<LearningPlanRequiredCredit>().ToTable("LearningPlanRequiredCredits");
        }
    }
}
