using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>An external (ad-hoc) activity a learner records, with the credits it earns (the AdhocCompletions table).</summary>
    public class AdhocCompletionRow : EntityBase
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int? UserIDCreatedBy { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Provider { get; set; }
        public DateTime DateAwarded { get; set; }
        public int? LearningPlanID { get; set; }
        public bool Approved { get; set; }
        public bool ApprovalRequested { get; set; }
        public string AttachmentFileName { get; set; }
        public DateTime DateCreated { get; set; }

        private LearningPlanRow _learningPlan;
        public LearningPlanRow LearningPlan { get { return Parent(ref _learningPlan); } set { _learningPlan = value; } }

        private ICollection<AdhocCompletionCredit> _adhocCompletionCredits;
        public ICollection<AdhocCompletionCredit> AdhocCompletionCredits { get { return Children(ref _adhocCompletionCredits); } set { _adhocCompletionCredits = value; } }
    }

    public class AdhocCompletionCredit
    {
        public int ID { get; set; }
        public int AdhocCompletionRowID { get; set; }
        public int CreditID { get; set; }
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

    public class RegulatoryAgencyCreditRow
    {
        public int ID { get; set; }
        public int AgencyID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEligibleToAward { get; set; }
    }

    public partial class DataContext
    {
        public Table<AdhocCompletionRow> AdhocCompletions { get { return GetTable<AdhocCompletionRow>(); } }
        public Table<AdhocCompletionCredit> AdhocCompletionCredits { get { return GetTable<AdhocCompletionCredit>(); } }
        public Table<LearningPlanRow> LearningPlans { get { return GetTable<LearningPlanRow>(); } }
        public Table<RegulatoryAgencyRow> RegulatoryAgencies { get { return GetTable<RegulatoryAgencyRow>(); } }
        public Table<RegulatoryAgencyCreditRow> RegulatoryAgencyCredits { get { return GetTable<RegulatoryAgencyCreditRow>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingMore(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<AdhocCompletionRow>().ToTable("AdhocCompletions");
            modelBuilder.Entity<AdhocCompletionCredit>().ToTable("AdhocCompletionCredits");
            modelBuilder.Entity<LearningPlanRow>().ToTable("LearningPlans");
            modelBuilder.Entity<RegulatoryAgencyRow>().ToTable("RegulatoryAgencies");
            modelBuilder.Entity<RegulatoryAgencyCreditRow>().ToTable("RegulatoryAgencyCredits");
            modelBuilder.Entity<AdhocCompletionRow>().HasOne(a => a.LearningPlan).WithMany().HasForeignKey(a => a.LearningPlanID);
            modelBuilder.Entity<AdhocCompletionRow>().HasMany(a => a.AdhocCompletionCredits).WithOne().HasForeignKey(c => c.AdhocCompletionRowID);
            OnModelCreatingCertificates(modelBuilder);
        }

        partial void OnModelCreatingCertificates(ModelBuilder modelBuilder);
    }
}
