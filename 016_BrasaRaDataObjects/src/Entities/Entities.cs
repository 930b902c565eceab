/*
 * Defines the Entity Framework Core entity classes for the site's tables. Most are plain rows
 * whose links to other rows are integer or Guid id columns. EntityBase adds lazy loading: a
 * navigation property's getter passes its backing field and its own name to Children or Parent,
 * which ask the ILazyLoader to fill the field before returning it. The DataContext part exposes
 * the assistant rows as a table, and the LmsDbContext part maps that type to its table name when
 * the model is built.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A table row whose child rows are read on first use, as long as its data context is open.</summary>
    public abstract class EntityBase
    {
        /// <summary>
        /// Null on instances created with new. Then the navigation getters return only what was
        /// assigned to the backing field, and children come back as an empty list.
        /// </summary>
        protected ILazyLoader LazyLoader { get; set; }

        /// <summary>
        /// Shared getter body for collection navigations. navigationName defaults, through
        /// CallerMemberName, to the calling property's name, so the property must have the same
        /// name as the navigation in the EF Core model.
        /// </summary>
        protected ICollection<T> Children<T>(ref ICollection<T> field, [CallerMemberName] string navigationName = null) where T : class
        {
            if (LazyLoader != null)
            {
                // Passes the field by ref so the loader can store the loaded collection straight
                // into it.
                LazyLoader.Load(this, ref field, navigationName);
            }
            // When nothing was loaded or assigned, an empty List is created and stored in the
            // field. Items added to the returned collection therefore stay on the entity, and a
            // later call returns that same list.
            return field ?? (field = new List<T>());
        }

        /// <summary>
        /// Reference counterpart of Children: it loads by property name in the same way but creates
        /// no default, so the result is null when no related row was loaded or assigned.
        /// </summary>
        protected T Parent<T>(ref T field, [CallerMemberName] string navigationName = null) where T : class
        {
            if (LazyLoader != null)
            {
                LazyLoader.Load(this, ref field, navigationName);
            }
            return field;
        }
    }

    public class SystemConfigurationSetting
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Keyed by a string ID, unlike the int IDs of the other rows here.
    /// </summary>
    public class SystemMigration
    {
        public string ID { get; set; }
        public bool Completed { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// Both collections go through Children, so reading either one on a newly created page gives an
    /// empty list, not null.
    /// </summary>
    public class LearningSitePage : EntityBase
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public DateTime DateModified { get; set; }

        private ICollection<LearningSitePageContent> _learningSitePageContents;
        /// <summary>
        /// The setter writes the backing field directly, so assigning a collection does not call
        /// the loader.
        /// </summary>
        public ICollection<LearningSitePageContent> LearningSitePageContents { get { return Children(ref _learningSitePageContents); } set { _learningSitePageContents = value; } }

        private ICollection<LearningSitePageStyle> _learningSitePageStyles;
        public ICollection<LearningSitePageStyle> LearningSitePageStyles { get { return Children(ref _learningSitePageStyles); } set { _learningSitePageStyles = value; } }
    }

    /// <summary>
    /// Child row of a page; its only lazy member is the reference navigation back to the page.
    /// </summary>
    public class LearningSitePageContent : EntityBase
    {
        private LearningSitePage _learningSitePage;
        /// <summary>
        /// Returns null when the page is neither loaded nor assigned; it never creates one.
        /// </summary>
        public LearningSitePage LearningSitePage { get { return Parent(ref _learningSitePage); } set { _learningSitePage = value; } }

        public int ID { get; set; }
        public int PageID { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public int Position { get; set; }
        public string Content { get; set; }
        public string DataSource { get; set; }
        public string Audiences { get; set; }
        public string Sponsors { get; set; }
    }

    /// <summary>
    /// Has no navigation back to its page and does not derive from EntityBase, so nothing on it
    /// loads lazily.
    /// </summary>
    public class LearningSitePageStyle
    {
        public int ID { get; set; }
        public int PageID { get; set; }
        public string Property { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A person of the LMS (the users table, filled by the HR data import and the admin pages).</summary>
    public partial class DataImportUser
    {
        public int ID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EMail { get; set; }
        public string NetworkAlias { get; set; }
        public string ExternalID { get; set; }
        public Guid? LoginGuid { get; set; }
        public string PasswordHash { get; set; }
        public string JobTitle { get; set; }
        public int LocationID { get; set; }
        public string Location { get; set; }
        public bool LocationSetByUser { get; set; }
        /// <summary>
        /// Nullable, unlike LocationID, TimeZoneID and PreferredOfficeLocationID, which are plain
        /// ints and read 0 when unset.
        /// </summary>
        public int? DirectManagerID { get; set; }
        public DateTime? DateHired { get; set; }
        public bool Disabled { get; set; }
        public bool IsEmployee { get; set; }
        public int TimeZoneID { get; set; }
        public string PreferredLanguage { get; set; }
        public int PreferredOfficeLocationID { get; set; }
        public string TrainingCourseApprovalPolicy { get; set; }
        public string CalendarEventApprovalPolicy { get; set; }
        public int CommentAbility { get; set; }
        public DateTime? LastLogin { get; set; }
        public DateTime? LastRequest { get; set; }
        /// <summary>
        /// Ten numbered free-text columns; this class gives them no meaning of its own.
        /// </summary>
        public string CustomFieldValue1 { get; set; }
        public string CustomFieldValue2 { get; set; }
        public string CustomFieldValue3 { get; set; }
        public string CustomFieldValue4 { get; set; }
        public string CustomFieldValue5 { get; set; }
        public string CustomFieldValue6 { get; set; }
        public string CustomFieldValue7 { get; set; }
        public string CustomFieldValue8 { get; set; }
        public string CustomFieldValue9 { get; set; }
        public string CustomFieldValue10 { get; set; }
        /// <summary>The user's social and teaching privacy switches and preferences, as JSON (name → value).</summary>
        public string Settings { get; set; }
        public string LearningSiteOnboardingGameAlert { get; set; }
        public string WorkPhone { get; set; }
        public string Company { get; set; }
        public string Section { get; set; }
        public string Department { get; set; }
    }

    /// <summary>
    /// Links a user id to a role by the role's name, not by a role id.
    /// </summary>
    public class UserRoleMembership
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public string RoleName { get; set; }
    }

    public class DataImportUserCourseCommentatorComment
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int TrainingCourseCommentatorCommentID { get; set; }
        /// <summary>
        /// The only nullable id in this row, so a comment may have no parent comment; CreateTime
        /// may also be null.
        /// </summary>
        public int? ParentCommentID { get; set; }
        public string CommentText { get; set; }
        public string Token { get; set; }
        public int CommentStatus { get; set; }
        public DateTime? CreateTime { get; set; }
        public bool Hidden { get; set; }
    }

    /// <summary>
    /// Besides its two nullable times it has only ID, so the row is keyed by ID alone and has no
    /// separate user column.
    /// </summary>
    public class DataImportUserAnnouncedUpdate
    {
        public int ID { get; set; }
        public DateTime? CurrentAnnouncedTime { get; set; }
        public DateTime? LastSeenTime { get; set; }
    }

    /// <summary>
    /// A submission has two lazy parent navigations: one to a course and one to a calendar event.
    /// </summary>
    public class EvaluationSubmission : EntityBase
    {
        private TrainingCourse _trainingCourse;
        public TrainingCourse TrainingCourse { get { return Parent(ref _trainingCourse); } set { _trainingCourse = value; } }
        private CalendarEvent _calendarEvent;
        /// <summary>
        /// CalendarEventID is nullable, so this getter can return null even when a loader is
        /// present.
        /// </summary>
        public CalendarEvent CalendarEvent { get { return Parent(ref _calendarEvent); } set { _calendarEvent = value; } }

        public int ID { get; set; }
        public int UserID { get; set; }
        public int CourseID { get; set; }
        public int? CalendarEventID { get; set; }
        public int EvaluationFormID { get; set; }
        public DateTime Date { get; set; }
        public bool IsTodo { get; set; }
        public bool IsDeleted { get; set; }
        public string Answers { get; set; }
        /// <summary>
        /// Both ratings are nullable ints; no range is enforced here.
        /// </summary>
        public int? Rating { get; set; }
        public int? InstructorRating { get; set; }
        public string Comments { get; set; }
    }

    public class UserAudience
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int AudienceID { get; set; }
    }

    public class Like
    {
        public int ID { get; set; }
        /// <summary>
        /// A Guid, unlike the int ids used elsewhere in this file.
        /// </summary>
        public Guid ParentID { get; set; }
        public int UserID { get; set; }
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// Status is a read-only alias of Name marked NotMapped. EF Core adds no column for it, and it
    /// cannot be used inside a query that is translated to SQL.
    /// </summary>
    public class TrainingCourseCompletionStatus
    {
        public int ID { get; set; }
        public string Name { get; set; }

        /// <summary>The status's name, as the learner pages read it.</summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string Status { get { return Name; } }
    }

    public class TrainingCourseCompletionNotification
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int UserID { get; set; }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>
    /// Per-user name/value row; nothing here limits a name to one row per user.
    /// </summary>
    public class UserPreference
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>
    /// SubjectUserID and TargetUserID are optional, while UserID, ObjectID and ActivityTypeID are
    /// required ints that default to 0.
    /// </summary>
    public class ActivityLogEntry
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int ObjectID { get; set; }
        public int? SubjectUserID { get; set; }
        public int ActivityTypeID { get; set; }
        public int? TargetUserID { get; set; }
        public string Description { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>
    /// Pairs a page name with a role name, both held as strings.
    /// </summary>
    public class PageRole
    {
        public int ID { get; set; }
        public string Page { get; set; }
        public string RoleName { get; set; }
    }

    /// <summary>A culture the site offers (the Cultures table).</summary>
    public class Cultures_RetrieveAllResult
    {
        public string LocaleID { get; set; }
        public string Name { get; set; }
        public bool IsLocalized { get; set; }
        public bool IsEnabled { get; set; }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>Someone who may act for a user (the user's assistant).</summary>
    public partial class UserAssistant
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int AssistantUserID { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>
        /// Has no backing field; each read goes through GetTable.
        /// </summary>
        public Table<UserAssistant> UserAssistants { get { return GetTable<UserAssistant>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingUsers(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            // Names the table explicitly instead of relying on EF Core's default table name.
            modelBuilder.Entity<UserAssistant>().ToTable("UserAssistants");
        }
    }
}
