using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.IO;
using System.Linq;

namespace BrasaRa.DataObjects.Entities
{
    public partial class CalendarEvent
    {
        /// <summary>Whether this is a later session of a multi-session event.</summary>
        [NotMapped]
        public bool isChildCalendarEvent { get { return ParentID.HasValue; } }

        /// <summary>The first session of a multi-session event (0 for a first session).</summary>
        [NotMapped]
        public int ParentCalendarID { get { return ParentID ?? 0; } }

        [NotMapped]
        public SSTimeZone ssTimeZone { get { return SSTimeZone.Get(TimeZoneID); } }

        /// <summary>The company location of the event's room (0 when it has none).</summary>
        [NotMapped]
        public int OfficeLocationID
        {
            get
            {
                if (TrainingRoomID == null)
                {
                    return 0;
                }
                using (DataContext dc = Database.DataContext())
                {
                    int roomId = TrainingRoomID.Value;
                    return dc.TrainingRooms.Where(r => r.ID == roomId).Select(r => r.CompanyLocationID).FirstOrDefault() ?? 0;
                }
            }
        }

        /// <summary>
        /// The event's registrants on the online roster (isOnline) or the classroom one, registered or on standby, not its
        /// contacts: one row each with UserID, FirstName, LastName, OnStandBy, OnVirtualRoster.
        /// </summary>
        public DataSet RetrieveRegistrants(int calendarEventId, bool isOnline)
        {
            using (DataContext dc = Database.DataContext())
            {
                var rows = (from r in dc.TrainingCourseScheduleRegistrants
                            join u in dc.DataImportUsers on r.UserID equals u.ID
                            where r.CalendarEventID == calendarEventId && r.OnVirtualRoster == isOnline && !r.IsEventContact && r.CourseCompletionStatusID == 2
                            select new { r.UserID, u.FirstName, u.LastName, r.OnStandBy, r.OnVirtualRoster }).ToList();
                var table = new DataTable("Registrants");
                table.Columns.Add("UserID", typeof(int));
                table.Columns.Add("FirstName", typeof(string));
                table.Columns.Add("LastName", typeof(string));
                table.Columns.Add("OnStandBy", typeof(bool));
                table.Columns.Add("OnVirtualRoster", typeof(bool));
                foreach (var row in rows)
                {
                    table.Rows.Add(row.UserID, row.FirstName, row.LastName, row.OnStandBy, row.OnVirtualRoster);
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }
    }

    public partial class CompanyLocation
    {
        /// <summary>The time zone of the location's events (none: the event's own).</summary>
        public int? TimeZoneID { get; set; }

        /// <summary>Reads the location's columns into this object.</summary>
        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                CompanyLocation row = dc.CompanyLocations.FirstOrDefault(l => l.ID == id);
                if (row == null)
                {
                    return false;
                }
                ID = row.ID;
                Name = row.Name;
                TimeZoneID = row.TimeZoneID;
                return true;
            }
        }
    }
}

namespace BrasaRa.DataObjects
{
    public static partial class Paths
    {
        /// <summary>The folder of an event's files (its sign-in sheets): ~/Data/CalendarEvents/{id}.</summary>
        public static string GetEventAttachmentFileFolder(int calendarEventId)
        {
            return Path.Combine(ApplicationFolder(), "Data", "CalendarEvents", calendarEventId.ToString());
        }

        /// <summary>The instructions shipped with every sign-in sheet template download: the built-in templates' README.docx.</summary>
        public static string GetReadMeFile()
        {
            return Path.Combine(GetSignInSheetsBuiltInTemplateFolder(), "README.docx");
        }
    }

    public partial class DataUtils
    {
        /// <summary>A date and time with zero-filled month, day and hour, e.g. "03/02/2026 09:05 AM".</summary>
        public static string getZeroFilledDateTimeString(DateTime date)
        {
            return date.ToString("MM/dd/yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public partial class TrainingCourse
    {
        /// <summary>Reads the course, if there is one (an event without a course reads none).</summary>
        public bool Retrieve(int? id)
        {
            return id.HasValue && Retrieve(id.Value);
        }
    }

    public partial class User
    {
        /// <summary>An account of someone outside the organisation (not an employee).</summary>
        public bool IsExternal { get { return !_row.IsEmployee; } }
    }

    public partial class Audiences
    {
        /// <summary>The audiences a user can choose among (all of them), by name: ID, Name.</summary>
        public DataSet RetrieveAllForUser(int userId)
        {
            using (Entities.DataContext dc = Database.DataContext())
            {
                var table = new DataTable("Audiences");
                table.Columns.Add("ID", typeof(int));
                table.Columns.Add("Name", typeof(string));
                foreach (var audience in dc.Audiences.OrderBy(a => a.Name).ToList())
                {
                    table.Rows.Add(audience.ID, audience.Name);
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }

        /// <summary>Whether the user belongs to the audience (everyone belongs to -9999).</summary>
        public bool UserIsMemberOfAudience(int userId, int audienceId)
        {
            if (audienceId == -9999)
            {
                return true;
            }
            using (Entities.DataContext dc = Database.DataContext())
            {
                return dc.UserAudiences.Any(ua => ua.UserID == userId && ua.AudienceID == audienceId);
            }
        }
    }

    public static class FileNameDateTimeExtensions
    {
        /// <summary>A local time that can stand in a file name, e.g. "2026-03-02 0900 EST".</summary>
        public static string ToFileNameSafeString(this DateTime local, SSTimeZone timeZone)
        {
            return local.ToString("yyyy-MM-dd HHmm", System.Globalization.CultureInfo.InvariantCulture) + " " + TimeZoneUtils.GetAbbreviation(timeZone, TimeZoneUtils.ToUniversalTime(timeZone, local));
        }
    }
}
