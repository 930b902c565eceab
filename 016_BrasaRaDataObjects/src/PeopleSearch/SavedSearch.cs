/*
 * Stores the people searches that users save in the chooser, and the terms each one holds, through
 * the DataContext tables declared at the end. SavedSearch and SavedSearchTerm are edit objects:
 * AddNew or Retrieve fills them and the caller sets fields. Save then inserts when ID is not
 * positive, otherwise updates the stored row, and copies back the database-assigned ID.
 * SavedSearches lists searches with a per-row delete permission, and SavedSearchTerms reads or
 * clears a search's terms. The entity classes give the row shapes and the table names they map to.
 */
using System;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects
{
    /// <summary>A people search a user saved in the people chooser: its name, the users added to and taken out of its results, and its terms.</summary>
    public class SavedSearch
    {
        /// <summary>
        /// -1 after AddNew or a failed Retrieve; set from the database after Save or a successful
        /// Retrieve.
        /// </summary>
        public int ID { get; private set; }
        public string Name { get; set; }
        public int UserID { get; set; }

        /// <summary>The users always in the results (IDs, comma separated).</summary>
        public string AdditionalIDs { get; set; }

        /// <summary>The users never in the results (IDs, comma separated).</summary>
        public string ExcludedIDs { get; set; }

        /// <summary>Starts a new search (Save inserts it).</summary>
        public void AddNew()
        {
            // A non-positive ID is what makes Save insert instead of update. UserID is left
            // unchanged, so set it before saving a new search.
            ID = -1;
            Name = string.Empty;
            AdditionalIDs = string.Empty;
            ExcludedIDs = string.Empty;
        }

        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                SavedSearchRow row = dc.SavedSearches.FirstOrDefault(s => s.ID == id);
                // A missing ID resets the object through AddNew and returns false, so a later Save
                // inserts a new search rather than recreating this ID.
                if (row == null)
                {
                    AddNew();
                    return false;
                }
                ID = row.ID;
                Name = row.Name;
                UserID = row.UserID;
                // Null ID lists from the database are read as empty text, so callers never see
                // null here.
                AdditionalIDs = row.AdditionalIDs ?? string.Empty;
                ExcludedIDs = row.ExcludedIDs ?? string.Empty;
                return true;
            }
        }

        /// <summary>Inserts or updates the search; returns its ID.</summary>
        public int Save()
        {
            using (DataContext dc = Database.DataContext())
            {
                // For a positive ID the stored row must exist; First throws when it does not, and
                // nothing is inserted in that case.
                SavedSearchRow row = ID > 0 ? dc.SavedSearches.First(s => s.ID == ID) : null;
                if (row == null)
                {
                    // Owner and creation time are written only on insert, so saving an existing
                    // search leaves its owner and DateCreated unchanged.
                    row = new SavedSearchRow { UserID = UserID, DateCreated = DateTime.UtcNow };
                    dc.SavedSearches.InsertOnSubmit(row);
                }
                row.Name = Name;
                row.AdditionalIDs = AdditionalIDs;
                row.ExcludedIDs = ExcludedIDs;
                dc.SubmitChanges();
                // The ID is read after SubmitChanges, when a newly inserted row holds its
                // database-assigned value.
                ID = row.ID;
                return ID;
            }
        }

        /// <summary>Deletes the search and its terms.</summary>
        public void Delete(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Terms are removed in the same submit as the search itself. An unknown ID deletes
                // nothing.
                dc.SavedSearchTerms.DeleteAllOnSubmit(dc.SavedSearchTerms.Where(t => t.SavedSearchID == id).ToList());
                dc.SavedSearches.DeleteAllOnSubmit(dc.SavedSearches.Where(s => s.ID == id).ToList());
                dc.SubmitChanges();
            }
        }
    }

    /// <summary>
    /// Read-only listings of saved searches. Both public methods share Retrieve and differ only in
    /// whether other users' searches are included.
    /// </summary>
    public class SavedSearches
    {
        /// <summary>The user's own searches (ID, Name, UserName, UserID, CanDelete 1/0).</summary>
        public DataSet RetrieveAllForUser(int userId)
        {
            return Retrieve(userId, true);
        }

        /// <summary>Everyone's searches; only the user's own (or any, for an administrator) can be deleted.</summary>
        public DataSet RetrieveAll(int userId)
        {
            return Retrieve(userId, false);
        }

        private static DataSet Retrieve(int userId, bool ownOnly)
        {
            // A user holding a role named SS Administrator or US Administrator may delete any
            // search listed.
            bool administrator = User.Get(userId, true).RoleNames().Any(r => r == "SS Administrator" || r == "US Administrator");
            var table = new DataTable("SavedSearches");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("UserName", typeof(string));
            table.Columns.Add("UserID", typeof(int));
            table.Columns.Add("CanDelete", typeof(int));
            using (DataContext dc = Database.DataContext())
            {
                // The rows are only read here, so object tracking is switched off for this
                // context.
                dc.ObjectTrackingEnabled = false;
                // The left join keeps searches whose owner is missing from the users table; their
                // UserName comes out empty after trimming. Rows are sorted by search name.
                var rows = (from s in dc.SavedSearches
                            join u in dc.DataImportUsers on s.UserID equals u.ID into owners
                            from u in owners.DefaultIfEmpty()
                            where !ownOnly || s.UserID == userId
                            orderby s.Name
                            select new { s.ID, s.Name, s.UserID, First = u.FirstName, Last = u.LastName }).ToList();
                foreach (var s in rows)
                {
                    // UserName is "First Last" trimmed, so a missing part leaves no stray space.
                    // CanDelete is 1 for the caller's own searches or for an administrator,
                    // otherwise 0.
                    table.Rows.Add(s.ID, s.Name, ((s.First ?? "") + " " + (s.Last ?? "")).Trim(), s.UserID, s.UserID == userId || administrator ? 1 : 0);
                }
            }
            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }
    }

    /// <summary>A term of a saved search: a search field, its values (separated by ';') and whether they are excluded.</summary>
    public class SavedSearchTerm
    {
        /// <summary>
        /// -1 after AddNew; the database-assigned ID after Save.
        /// </summary>
        public int ID { get; private set; }
        public int SavedSearchID { get; set; }
        public string FieldName { get; set; }
        public string SearchTerms { get; set; }
        public bool IsNot { get; set; }

        public void AddNew()
        {
            ID = -1;
            FieldName = string.Empty;
            SearchTerms = string.Empty;
            IsNot = false;
        }

        /// <summary>
        /// Same insert-or-update rule as SavedSearch.Save: a non-positive ID inserts, and a
        /// positive ID must exist. Unlike that method, every field, SavedSearchID included, is
        /// rewritten on update.
        /// </summary>
        public int Save()
        {
            using (DataContext dc = Database.DataContext())
            {
                SavedSearchTermRow row = ID > 0 ? dc.SavedSearchTerms.First(t => t.ID == ID) : null;
                if (row == null)
                {
                    row = new SavedSearchTermRow();
                    dc.SavedSearchTerms.InsertOnSubmit(row);
                }
                row.SavedSearchID = SavedSearchID;
                row.FieldName = FieldName;
                row.SearchTerms = SearchTerms;
                row.IsNot = IsNot;
                dc.SubmitChanges();
                ID = row.ID;
                return ID;
            }
        }
    }

    public class SavedSearchTerms
    {
        /// <summary>The search's terms in the order they were saved (ID, FieldName, SearchTerms, IsNot).</summary>
        public DataSet RetrieveAllForSearch(int savedSearchId)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                var rows = dc.SavedSearchTerms.Where(t => t.SavedSearchID == savedSearchId).OrderBy(t => t.ID).ToList();
                var data = new DataSet();
                data.Tables.Add(DataTables.Make("SavedSearchTerms", rows, DataTables.Col<SavedSearchTermRow>("ID", t => t.ID), DataTables.Col<SavedSearchTermRow>("FieldName", t => t.FieldName),
                    DataTables.Col<SavedSearchTermRow>("SearchTerms", t => t.SearchTerms), DataTables.Col<SavedSearchTermRow>("IsNot", t => t.IsNot)));
                return data;
            }
        }

        public void DeleteAllForSearch(int savedSearchId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Removes every term of the search but not the search itself. A search with no
                // terms is left unchanged.
                dc.SavedSearchTerms.DeleteAllOnSubmit(dc.SavedSearchTerms.Where(t => t.SavedSearchID == savedSearchId).ToList());
                dc.SubmitChanges();
            }
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>
    /// Stored row behind SavedSearch. AdditionalIDs and ExcludedIDs hold comma-separated user IDs
    /// as text, and DateCreated is set once, when the row is inserted.
    /// </summary>
    public class SavedSearchRow
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int UserID { get; set; }
        public string AdditionalIDs { get; set; }
        public string ExcludedIDs { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>
    /// Stored row behind SavedSearchTerm. SavedSearchID links it to SavedSearchRow.ID, and deleting
    /// a search removes these rows with it.
    /// </summary>
    public class SavedSearchTermRow
    {
        public int ID { get; set; }
        public int SavedSearchID { get; set; }
        public string FieldName { get; set; }
        public string SearchTerms { get; set; }
        public bool IsNot { get; set; }
    }

    /// <summary>A user's admission to the bar of a jurisdiction (RegulatoryAgencyID: the jurisdiction's credit).</summary>
    public class UserBarAssociation
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        /// <summary>
        /// Read by the people search's bar jurisdiction filter, which keeps users who have a row
        /// whose RegulatoryAgencyID is among the listed IDs.
        /// </summary>
        public int RegulatoryAgencyID { get; set; }
        public string BarNumber { get; set; }
        public DateTime? DateAdmitted { get; set; }
    }

    /// <summary>The jurisdiction a credit is for (the people search's bar association field).</summary>
    public partial class RegulatoryAgencyCreditRow
    {
        public string Jurisdiction { get; set; }
    }

    /// <summary>CLE/CPD credits a learner earned outside the LMS (an event's, or e-learning's: CleCpdELearningHistory).</summary>
    public class CleCpdEventHistory
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public string Title { get; set; }
        public DateTime DateCompleted { get; set; }
        public int CreditID { get; set; }
        public decimal Credits { get; set; }
        public string Provider { get; set; }
    }

    /// <summary>
    /// Same shape as CleCpdEventHistory, kept in its own table for e-learning credits.
    /// </summary>
    public class CleCpdELearningHistory
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public string Title { get; set; }
        public DateTime DateCompleted { get; set; }
        public int CreditID { get; set; }
        public decimal Credits { get; set; }
        public string Provider { get; set; }
    }

    /// <summary>The activity type (e.g. ethics) of a credit a course awards.</summary>
    public class TrainingCourseCreditActivityType
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int CreditID { get; set; }
        public string ActivityType { get; set; }
    }

    /// <summary>
    /// The same credit activity type link as TrainingCourseCreditActivityType, for calendar events.
    /// </summary>
    public class CalendarEventCreditActivityType
    {
        public int ID { get; set; }
        public int CalendarEventID { get; set; }
        public int CreditID { get; set; }
        public string ActivityType { get; set; }
    }

    /// <summary>
    /// The same link for ad hoc completions, keyed by AdhocCompletionRowID.
    /// </summary>
    public class AdhocCompletionCreditActivityType
    {
        public int ID { get; set; }
        public int AdhocCompletionRowID { get; set; }
        public int CreditID { get; set; }
        public string ActivityType { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>
        /// Each property returns the context's table of that row type, and the saved-search queries
        /// above go through them.
        /// </summary>
        public Table<SavedSearchRow> SavedSearches { get { return GetTable<SavedSearchRow>(); } }
        public Table<SavedSearchTermRow> SavedSearchTerms { get { return GetTable<SavedSearchTermRow>(); } }
        public Table<UserBarAssociation> UserBarAssociations { get { return GetTable<UserBarAssociation>(); } }
    }

    internal partial class LmsDbContext
    {
        /// <summary>
        /// Maps each entity to its table name in the EF Core model: the saved-search, bar
        /// association, CLE/CPD history and credit activity type rows declared here, along with
        /// data import and course content rows.
        /// </summary>
        partial void OnModelCreatingDataImport(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<DataImportRecord>().ToTable("DataImports");
            modelBuilder.Entity<SavedSearchRow>().ToTable("SavedSearches");
            modelBuilder.Entity<SavedSearchTermRow>().ToTable("SavedSearchTerms");
            modelBuilder.Entity<UserBarAssociation>().ToTable("UserBarAssociations");
            modelBuilder.Entity<CleCpdEventHistory>().ToTable("CleCpdEventHistories");
            modelBuilder.Entity<CleCpdELearningHistory>().ToTable("CleCpdELearningHistories");
            modelBuilder.Entity<TrainingCourseCreditActivityType>().ToTable("TrainingCourseCreditActivityTypes");
            modelBuilder.Entity<CalendarEventCreditActivityType>().ToTable("CalendarEventCreditActivityTypes");
            modelBuilder.Entity<AdhocCompletionCreditActivityType>().ToTable("AdhocCompletionCreditActivityTypes");
            modelBuilder.Entity<TrainingCourseContentVersion>().ToTable("TrainingCourseContentVersions");
            modelBuilder.Entity<TrainingCourseContentAccess>().ToTable("TrainingCourseContentAccesses");
        }
    }
}
