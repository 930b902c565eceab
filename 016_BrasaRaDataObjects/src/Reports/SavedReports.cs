/*
 * Maps the saved-report and schedule tables onto the data context and loads their rows into two
 * small objects. SavedReport fills its read-only properties from the row with a matching GUID.
 * SavedReportSchedule keeps the ID of the row it loaded, so that Save writes DateLastAccessed back
 * to that same row. Each method opens and disposes its own data context, so nothing stays tracked
 * between calls. Save must follow a successful RetrieveBySavedReportId.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A report an instructor saved: the report's name and its filters as JSON (the SavedReports table).</summary>
    public class SavedReportRow
    {
        public int ID { get; set; }
        public Guid GUID { get; set; }
        public string Name { get; set; }
        public string Report { get; set; }
        public string Query { get; set; }
        public int? UserID { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>When a saved report is sent, and when its link was last opened (the SavedReportSchedules table).</summary>
    public class SavedReportScheduleRow
    {
        public int ID { get; set; }
        public int SavedReportID { get; set; }
        public string Recipients { get; set; }
        public DateTime? DateLastSent { get; set; }
        public DateTime? DateLastAccessed { get; set; }
    }

    public partial class DataContext
    {
        public Table<SavedReportRow> SavedReports { get { return GetTable<SavedReportRow>(); } }
        public Table<SavedReportScheduleRow> SavedReportSchedules { get { return GetTable<SavedReportScheduleRow>(); } }
    }

    internal partial class LmsDbContext
    {
        /// <summary>
        /// Called from OnModelCreatingSavedReports in the user-import models, which declares this
        /// partial method. It only names the two tables.
        /// </summary>
        partial void OnModelCreatingSavedReportRows(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<SavedReportRow>().ToTable("SavedReports");
            modelBuilder.Entity<SavedReportScheduleRow>().ToTable("SavedReportSchedules");
        }
    }
}

namespace BrasaRa.DataObjects
{
    public class SavedReport
    {
        public int Id { get; private set; }
        public Guid Guid { get; private set; }
        public string Report { get; private set; }
        public string Query { get; private set; }

        public bool RetrieveByGuid(Guid guid)
        {
            using (DataContext dc = Database.DataContext())
            {
                // When no row has the GUID it returns false and leaves every property untouched,
                // so a failed call keeps any values loaded earlier.
                SavedReportRow row = dc.SavedReports.FirstOrDefault(r => r.GUID == guid);
                if (row == null)
                {
                    return false;
                }
                Id = row.ID;
                Guid = row.GUID;
                Report = row.Report;
                Query = row.Query;
                return true;
            }
        }
    }

    public class SavedReportSchedule
    {
        private int _id;

        public DateTime? DateLastAccessed { get; set; }

        public bool RetrieveBySavedReportId(int savedReportId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // No ordering is applied, so if a report has several schedule rows, the database
                // decides which one is loaded.
                SavedReportScheduleRow row = dc.SavedReportSchedules.FirstOrDefault(s => s.SavedReportID == savedReportId);
                if (row == null)
                {
                    return false;
                }
                _id = row.ID;
                DateLastAccessed = row.DateLastAccessed;
                return true;
            }
        }

        /// <summary>
        /// Needs a prior RetrieveBySavedReportId that returned true. Otherwise _id is still 0 and
        /// Single throws unless exactly one row has that ID. Only DateLastAccessed is written; the
        /// other columns stay as stored.
        /// </summary>
        public void Save()
        {
            using (DataContext dc = Database.DataContext())
            {
                SavedReportScheduleRow row = dc.SavedReportSchedules.Single(s => s.ID == _id);
                row.DateLastAccessed = DateLastAccessed;
                dc.SubmitChanges();
            }
        }
    }
}
