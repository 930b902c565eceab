/*
 * Lists the kinds of import and keeps the record of each import run. DataImportType maps the
 * stored type numbers to names for the wizard's list. DataImport reads and writes DataImports rows
 * through the DataContext. Save stores a run with its staging table serialized as XML, and
 * RetrieveAll lists runs for display. Retrieve loads one run into the object's properties, and
 * MarkRolledBack, which works on the ID Retrieve loaded, records a rollback. DataImportRecord and
 * the DataContext's DataImports table are the entity mapping both sides use.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using BrasaRa.DataObjects.Entities;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.DBImport
{
    /// <summary>The kinds of data import the wizard offers.</summary>
    public class DataImportType
    {
        /// <summary>The numbers are stored with each import (DataImports.DataImportType_ID) and are the wizard's drop-down values.</summary>
        public enum DataImportTypes
        {
            /// <summary>
            /// The numbers are persisted with each run, so a member must keep its number; a new
            /// kind needs a new, unused number.
            /// </summary>
            User = 1,
            TrainingCourse = 2,
            CalendarEvent = 3,
            CourseAttendance = 4,
            CourseDepartment = 5,
            CourseCompletion = 6,
            CourseAudience = 7,
            CourseCredit = 8,
            CourseContent = 9,
            UserBarAssociation = 10,
            CourseResource = 11,
            Resource = 12,
            AdhocCompletionCredits = 13,
            AdhocCompletion = 14,
            TrainingRoom = 15,
            CleCpdEventHistory = 16,
            CleCpdELearningHistory = 17,
            CourseCreditActivityTypes = 18,
            EventCreditActivityTypes = 19,
            AdhocCompletionCreditActivityTypes = 20
        }

        /// <summary>The import types (ID, Name), by name.</summary>
        public DataSet RetrieveActive()
        {
            var table = new DataTable("DataImportTypes");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            // Sorted by the text Name returns for each value, not by number, so the order follows
            // the resource texts.
            foreach (DataImportTypes type in Enum.GetValues(typeof(DataImportTypes)).Cast<DataImportTypes>().OrderBy(t => Name(t)))
            {
                table.Rows.Add((int)type, Name(type));
            }
            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }

        public static string Name(DataImportTypes type)
        {
            // The enum member's name is the resource key, so renaming a member changes which
            // resource is read.
            return DataUtils.GetGlobalResource(type.ToString());
        }
    }

    /// <summary>One import that was run: who ran it, when, its rows (as XML) and whether it was rolled back.</summary>
    public class DataImport
    {
        public int ID { get; private set; }
        public int? DataImportType_ID { get; private set; }
        public DateTime? ImportDate { get; private set; }
        public int ImportedByUserID { get; private set; }
        public string ImportedByFullName { get; private set; }
        public string ImportTypeName { get; private set; }
        public bool CanRollback { get; private set; }
        public bool WasRolledBack { get; private set; }
        public DateTime? RolledBackDate { get; private set; }
        public string RolledBackByFullName { get; private set; }

        /// <summary>The staging table of the import, with each row's ImportAction and ID, as a DataSet's XML.</summary>
        public XElement ImportData { get; private set; }

        /// <summary>All imports, newest first (ID, ImportDate, ImportTypeName, ImportedByFullName, CanRollback, WasRolledBack, RolledBackDate).</summary>
        public DataSet RetrieveAll()
        {
            var table = new DataTable("DataImports");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("ImportDate", typeof(DateTime));
            table.Columns.Add("ImportTypeName", typeof(string));
            table.Columns.Add("ImportedByFullName", typeof(string));
            table.Columns.Add("CanRollback", typeof(bool));
            table.Columns.Add("WasRolledBack", typeof(bool));
            table.Columns.Add("RolledBackDate", typeof(DateTime));
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                // The left join keeps imports whose user row is missing; their importer name comes
                // out blank.
                var rows = (from d in dc.DataImports
                            join u in dc.DataImportUsers on d.ImportedByUserID equals u.ID into importers
                            from u in importers.DefaultIfEmpty()
                            orderby d.ImportDate descending
                            select new { d.ID, d.ImportDate, d.DataImportType_ID, d.CanRollback, d.WasRolledBack, d.RolledBackDate, First = u.FirstName, Last = u.LastName }).ToList();
                foreach (var d in rows)
                {
                    // The listed CanRollback is false once an import was rolled back, whatever the
                    // stored flag says. A null RolledBackDate is added as DBNull.
                    table.Rows.Add(d.ID, d.ImportDate, TypeName(d.DataImportType_ID), ((d.First ?? "") + " " + (d.Last ?? "")).Trim(), d.CanRollback && !d.WasRolledBack, d.WasRolledBack,
                        (object)d.RolledBackDate ?? DBNull.Value);
                }
            }
            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }

        /// <summary>
        /// Fills this object from one DataImports row and returns true. When no row has that ID it
        /// returns false and leaves the properties as they were.
        /// </summary>
        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                DataImportRecord row = dc.DataImports.FirstOrDefault(d => d.ID == id);
                if (row == null)
                {
                    return false;
                }
                ID = row.ID;
                DataImportType_ID = row.DataImportType_ID;
                ImportDate = row.ImportDate;
                ImportedByUserID = row.ImportedByUserID;
                ImportedByFullName = FullName(dc, row.ImportedByUserID);
                ImportTypeName = TypeName(row.DataImportType_ID);
                CanRollback = row.CanRollback;
                WasRolledBack = row.WasRolledBack;
                RolledBackDate = row.RolledBackDate;
                // Blank when nobody rolled the import back.
                RolledBackByFullName = row.RolledBackByUserID.HasValue ? FullName(dc, row.RolledBackByUserID.Value) : string.Empty;
                // A run stored without data yields an empty NewDataSet element, which gives
                // Rollback no tables to work on.
                ImportData = string.IsNullOrEmpty(row.ImportData) ? new XElement("NewDataSet") : XElement.Parse(row.ImportData);
                return true;
            }
        }

        /// <summary>Records an import that was run; returns its ID.</summary>
        internal static int Save(DataImportType.DataImportTypes type, int userId, DataTable stagingData, bool canRollback)
        {
            // The staging table is copied because a DataTable can belong to only one DataSet; the
            // copy leaves the importer's own table as it is.
            var data = new DataSet("NewDataSet");
            data.Tables.Add(stagingData.Copy());
            var xml = new System.IO.StringWriter();
            // IgnoreSchema writes values only. When read back, every column is inferred as text,
            // so the saved ImportAction and ID come back as strings.
            data.WriteXml(xml, XmlWriteMode.IgnoreSchema);
            using (DataContext dc = Database.DataContext())
            {
                // ImportDate is stored in UTC. CanRollback is whatever the caller passes;
                // ImportData passes true only when some row was inserted.
                var row = new DataImportRecord
                {
                    DataImportType_ID = (int)type, ImportedByUserID = userId, ImportDate = DateTime.UtcNow, ImportData = xml.ToString(), CanRollback = canRollback
                };
                dc.DataImports.InsertOnSubmit(row);
                dc.SubmitChanges();
                return row.ID;
            }
        }

        /// <summary>
        /// Needs the ID that Retrieve loaded, since First throws when no row has it. The properties
        /// are set too, so the object matches the stored row afterwards.
        /// </summary>
        internal void MarkRolledBack(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                DataImportRecord row = dc.DataImports.First(d => d.ID == ID);
                row.WasRolledBack = true;
                row.RolledBackDate = DateTime.UtcNow;
                row.RolledBackByUserID = userId;
                dc.SubmitChanges();
                WasRolledBack = true;
                RolledBackDate = row.RolledBackDate;
            }
        }

        private static string TypeName(int? type)
        {
            // A missing type or a number outside the enum gives an empty name rather than a
            // resource lookup for an undefined value.
            return type.HasValue && Enum.IsDefined(typeof(DataImportType.DataImportTypes), type.Value)
                ? DataImportType.Name((DataImportType.DataImportTypes)type.Value) : string.Empty;
        }

        private static string FullName(DataContext dc, int userId)
        {
            // Only the two name parts are fetched. A missing user gives an empty string, and
            // trimming leaves no stray space when one part is null.
            var user = dc.DataImportUsers.Where(u => u.ID == userId).Select(u => new { u.FirstName, u.LastName }).FirstOrDefault();
            return user == null ? string.Empty : ((user.FirstName ?? "") + " " + (user.LastName ?? "")).Trim();
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A data import that was run (the DataImports table).</summary>
    public class DataImportRecord
    {
        public int ID { get; set; }
        public int? DataImportType_ID { get; set; }
        public int ImportedByUserID { get; set; }
        public DateTime? ImportDate { get; set; }
        public string ImportData { get; set; }
        public bool CanRollback { get; set; }
        public bool WasRolledBack { get; set; }
        public DateTime? RolledBackDate { get; set; }
        public int? RolledBackByUserID { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>
        /// The DataImports table read and written by DataImport above.
        /// </summary>
        public Table<DataImportRecord> DataImports { get { return GetTable<DataImportRecord>(); } }
    }
}
