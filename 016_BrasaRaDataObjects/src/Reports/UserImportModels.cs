/*
 * Defines the shapes that a user import and the SDK carry, the entity columns and links they fill,
 * and the schema work those columns need. UserImportModel holds profile image bytes and keeps its
 * custom fields in a ten-item array. UserImportModelForSdk has separate Custom1 to Custom10
 * properties, a URL instead of image bytes, and no time zone. OnModelCreatingSavedReports wires
 * the DataImportUser link collections and the import log and cc tables, then runs the saved-report
 * and launch-history mappings, which are declared here as partials. ReportViewsUsers.Create adds
 * the columns and the __UserManagers view that these mappings read.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects
{
    /// <summary>The user column an import matches its records on.</summary>
    public enum UserIdentifierField
    {
        NetworkAlias,
        Email,
        ExternalID,
        ObjectGuid
    }

    /// <summary>One user of a user import (the HR feed, the SDK): null fields are left as they are.</summary>
    public class UserImportModel
    {
        /// <summary>
        /// Parameters follow the field order, except custom1 to custom10, which become the Custom
        /// array. Nothing is checked or trimmed, so null arguments stay null.
        /// </summary>
        public UserImportModel(Guid? objectGuid, string networkAlias, string email, string firstName, string lastName, string company,
            string officeLocation, string section, string department, string jobTitle, string workPhone, string cellPhone,
            string alternatePhone, string homePhone, string pagerPhone, string pagerEmail, string manager, string externalId,
            string notes, bool isAccountDisabled, byte[] profileImage, string profileImageUrl, string custom1, string custom2,
            string custom3, string custom4, string custom5, string custom6, string custom7, string custom8, string custom9,
            string custom10, DateTime? dateHired, string timeZone, string assistants, string planReminderCcs, string certificateCcs)
        {
            ObjectGuid = objectGuid; NetworkAlias = networkAlias; Email = email; FirstName = firstName; LastName = lastName;
            Company = company; OfficeLocation = officeLocation; Section = section; Department = department; JobTitle = jobTitle;
            WorkPhone = workPhone; CellPhone = cellPhone; AlternatePhone = alternatePhone; HomePhone = homePhone;
            PagerPhone = pagerPhone; PagerEmail = pagerEmail; Manager = manager; ExternalId = externalId; Notes = notes;
            IsAccountDisabled = isAccountDisabled; ProfileImage = profileImage; ProfileImageUrl = profileImageUrl;
            // Always ten items: Custom[0] is custom1 and Custom[9] is custom10, and any of them
            // may be null.
            Custom = new[] { custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10 };
            DateHired = dateHired; TimeZone = timeZone; Assistants = assistants; PlanReminderCcs = planReminderCcs;
            CertificateCcs = certificateCcs;
        }

        public Guid? ObjectGuid;
        public string NetworkAlias, Email, FirstName, LastName, Company, OfficeLocation, Section, Department, JobTitle;
        public string WorkPhone, CellPhone, AlternatePhone, HomePhone, PagerPhone, PagerEmail, Manager, ExternalId, Notes;
        /// <summary>
        /// Unlike the other fields this bool can't be null, so every model carries an explicit
        /// enabled or disabled value.
        /// </summary>
        public bool IsAccountDisabled;
        /// <summary>
        /// Raw image bytes; the SDK model carries only ProfileImageUrl.
        /// </summary>
        public byte[] ProfileImage;
        public string ProfileImageUrl;
        /// <summary>Custom fields 1 to 10.</summary>
        public string[] Custom;
        public DateTime? DateHired;
        public string TimeZone;
        /// <summary>Network aliases, comma separated.</summary>
        public string Assistants, PlanReminderCcs, CertificateCcs;
    }

    /// <summary>A user as the SDK exports and imports it.</summary>
    public class UserImportModelForSdk
    {
        /// <summary>
        /// Lets an instance be made with no arguments and then filled through the property setters.
        /// </summary>
        public UserImportModelForSdk()
        {
        }

        /// <summary>
        /// Same parameter order as the UserImportModel constructor, but without profileImage and
        /// timeZone. Each custom value goes to its own property instead of an array.
        /// </summary>
        public UserImportModelForSdk(Guid? objectGuid, string networkAlias, string email, string firstName, string lastName, string company,
            string officeLocation, string section, string department, string jobTitle, string workPhone, string cellPhone,
            string alternatePhone, string homePhone, string pagerPhone, string pagerEmail, string manager, string externalId,
            string notes, bool isAccountDisabled, string profileImageUrl, string custom1, string custom2, string custom3,
            string custom4, string custom5, string custom6, string custom7, string custom8, string custom9, string custom10,
            DateTime? dateHired, string assistants, string planReminderCcs, string certificateCcs)
        {
            ObjectGuid = objectGuid; NetworkAlias = networkAlias; Email = email; FirstName = firstName; LastName = lastName;
            Company = company; OfficeLocation = officeLocation; Section = section; Department = department; JobTitle = jobTitle;
            WorkPhone = workPhone; CellPhone = cellPhone; AlternatePhone = alternatePhone; HomePhone = homePhone;
            PagerPhone = pagerPhone; PagerEmail = pagerEmail; Manager = manager; ExternalId = externalId; Notes = notes;
            IsAccountDisabled = isAccountDisabled; ProfileImageUrl = profileImageUrl;
            Custom1 = custom1; Custom2 = custom2; Custom3 = custom3; Custom4 = custom4; Custom5 = custom5;
            Custom6 = custom6; Custom7 = custom7; Custom8 = custom8; Custom9 = custom9; Custom10 = custom10;
            DateHired = dateHired; Assistants = assistants; PlanReminderCcs = planReminderCcs; CertificateCcs = certificateCcs;
        }

        public Guid? ObjectGuid { get; set; }
        public string NetworkAlias { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string OfficeLocation { get; set; }
        public string Section { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string WorkPhone { get; set; }
        public string CellPhone { get; set; }
        public string AlternatePhone { get; set; }
        public string HomePhone { get; set; }
        public string PagerPhone { get; set; }
        public string PagerEmail { get; set; }
        public string Manager { get; set; }
        public string ExternalId { get; set; }
        public string Notes { get; set; }
        public bool IsAccountDisabled { get; set; }
        public string ProfileImageUrl { get; set; }
        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public string Custom4 { get; set; }
        public string Custom5 { get; set; }
        public string Custom6 { get; set; }
        public string Custom7 { get; set; }
        public string Custom8 { get; set; }
        public string Custom9 { get; set; }
        public string Custom10 { get; set; }
        public DateTime? DateHired { get; set; }
        public string Assistants { get; set; }
        public string PlanReminderCcs { get; set; }
        public string CertificateCcs { get; set; }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>The user's contact columns that the user import and the SDK export carry, and the people linked to the user.</summary>
    public partial class DataImportUser
    {
        /// <summary>
        /// These contact columns are added to existing databases by ReportViewsUsers.Create.
        /// </summary>
        public Guid? ActiveDirectoryObjectGuid { get; set; }
        public string CellPhone { get; set; }
        public string AlternatePhone { get; set; }
        public string HomePhone { get; set; }
        public string PagerPhone { get; set; }
        public string PagerEmail { get; set; }
        public string Notes { get; set; }
        public string ProfileImageUrl { get; set; }

        /// <summary>The user's direct manager (one row at most).</summary>
        public ICollection<UserManagerLink> UserManagers { get; set; }
        /// <summary>The people who may act for the user (its assistants).</summary>
        public ICollection<UserAssistant> Impersonators { get; set; }
        /// <summary>
        /// Rows whose UserID is this user; each row's User is the person copied, reached through
        /// CcUserID.
        /// </summary>
        public ICollection<UserPlanReminderCc> PlanReminderCcUsers { get; set; }
        public ICollection<UserCertificateCc> CertificateCcUsers { get; set; }
    }

    public partial class UserAssistant
    {
        /// <summary>The assistant.</summary>
        public DataImportUser User { get; set; }
    }

    /// <summary>A user and its direct manager (the view __UserManagers over DataImportUsers.DirectManagerID).</summary>
    public class UserManagerLink
    {
        /// <summary>
        /// Both columns come from the view: UserID is the user's ID and ManagerUserID is that
        /// user's DirectManagerID.
        /// </summary>
        public int UserID { get; set; }
        public int ManagerUserID { get; set; }
        /// <summary>The manager.</summary>
        public DataImportUser User { get; set; }
    }

    /// <summary>Someone copied on the user's plan reminders.</summary>
    public class UserPlanReminderCc
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int CcUserID { get; set; }
        /// <summary>
        /// The copied user, loaded through CcUserID as mapped in OnModelCreatingSavedReports.
        /// </summary>
        public DataImportUser User { get; set; }
    }

    /// <summary>Someone copied on the user's certificates.</summary>
    public class UserCertificateCc
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int CcUserID { get; set; }
        public DataImportUser User { get; set; }
    }

    /// <summary>One run of a user import: where it came from, who ran it, when it ended and what it counted.</summary>
    public class UserImportLog
    {
        public int ID { get; set; }
        public string Source { get; set; }
        public string StartedBy { get; set; }
        public DateTime DateStarted { get; set; }
        public DateTime? DateFinished { get; set; }
        public string Summary { get; set; }
    }

    public partial class DataContext
    {
        public Table<UserImportLog> UserImportLogs { get { return GetTable<UserImportLog>(); } }
        public Table<UserPlanReminderCc> UserPlanReminderCcs { get { return GetTable<UserPlanReminderCc>(); } }
        public Table<UserCertificateCc> UserCertificateCcs { get { return GetTable<UserCertificateCc>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingSavedReports(ModelBuilder modelBuilder)
        {
            // The view has no ID column, so the user and manager pair is the key. The view gives
            // at most one row per user, so the pair is unique.
            modelBuilder.Entity<UserManagerLink>().ToView("__UserManagers").HasKey(m => new { m.UserID, m.ManagerUserID });
            // UserManagers holds the rows where this user is UserID, while each row's User
            // navigation points the other way, to the manager through ManagerUserID.
            modelBuilder.Entity<DataImportUser>().HasMany(u => u.UserManagers).WithOne().HasForeignKey(m => m.UserID);
            modelBuilder.Entity<UserManagerLink>().HasOne(m => m.User).WithMany().HasForeignKey(m => m.ManagerUserID);
            // Assistants use the same two-way pattern: Impersonators are the rows with this user's
            // UserID, and each row's User is the assistant, reached through AssistantUserID.
            modelBuilder.Entity<DataImportUser>().HasMany(u => u.Impersonators).WithOne().HasForeignKey(a => a.UserID);
            modelBuilder.Entity<UserAssistant>().HasOne(a => a.User).WithMany().HasForeignKey(a => a.AssistantUserID);
            modelBuilder.Entity<UserImportLog>().ToTable("UserImportLogs");
            modelBuilder.Entity<UserPlanReminderCc>().ToTable("UserPlanReminderCcs");
            // Plan reminder and certificate cc rows follow the same pattern: UserID is the owner
            // and CcUserID is the person copied.
            modelBuilder.Entity<DataImportUser>().HasMany(u => u.PlanReminderCcUsers).WithOne().HasForeignKey(c => c.UserID);
            modelBuilder.Entity<UserPlanReminderCc>().HasOne(c => c.User).WithMany().HasForeignKey(c => c.CcUserID);
            modelBuilder.Entity<UserCertificateCc>().ToTable("UserCertificateCcs");
            modelBuilder.Entity<DataImportUser>().HasMany(u => u.CertificateCcUsers).WithOne().HasForeignKey(c => c.UserID);
            modelBuilder.Entity<UserCertificateCc>().HasOne(c => c.User).WithMany().HasForeignKey(c => c.CcUserID);
            // Applies the mappings in the saved-report and launch-history files, which implement
            // the partial methods declared below.
            OnModelCreatingSavedReportRows(modelBuilder);
            OnModelCreatingScormHistory(modelBuilder);
        }

        /// <summary>
        /// If no implementing declaration exists, the call above has no effect.
        /// </summary>
        partial void OnModelCreatingSavedReportRows(ModelBuilder modelBuilder);

        partial void OnModelCreatingScormHistory(ModelBuilder modelBuilder);
    }
}

namespace BrasaRa.DataObjects
{
    internal static partial class ReportViewsUsers
    {
        /// <summary>The user contact columns (the users table predates them) and the managers view.</summary>
        internal static void Create(Entities.DataContext dc)
        {
            // ADD COLUMN IF NOT EXISTS lets this run again on a database that already has the
            // columns. The names are quoted because PostgreSQL folds unquoted names to lower case;
            // quoted, they match the DataImportUser properties.
            dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"DataImportUsers\" ADD COLUMN IF NOT EXISTS \"ActiveDirectoryObjectGuid\" uuid, ADD COLUMN IF NOT EXISTS \"CellPhone\" text, ADD COLUMN IF NOT EXISTS \"AlternatePhone\" text, ADD COLUMN IF NOT EXISTS \"HomePhone\" text, ADD COLUMN IF NOT EXISTS \"PagerPhone\" text, ADD COLUMN IF NOT EXISTS \"PagerEmail\" text, ADD COLUMN IF NOT EXISTS \"Notes\" text, ADD COLUMN IF NOT EXISTS \"ProfileImageUrl\" text");
            // Left unquoted so it stays lower case, matching the column name set by the completion
            // mapping and the column the registration-link trigger fills.
            dc.Db.Database.ExecuteSqlRaw("ALTER TABLE \"Scorm_SS_Completions\" ADD COLUMN IF NOT EXISTS scorm_registration_id integer");
            // Only users with a manager appear, one row each. CREATE OR REPLACE lets repeated runs
            // succeed when the view already exists.
            dc.Db.Database.ExecuteSqlRaw("CREATE OR REPLACE VIEW \"__UserManagers\" AS SELECT u.\"ID\" AS \"UserID\", u.\"DirectManagerID\" AS \"ManagerUserID\" FROM \"DataImportUsers\" u WHERE u.\"DirectManagerID\" IS NOT NULL");
        }
    }
}
