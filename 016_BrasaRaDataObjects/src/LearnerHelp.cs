using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class Departments
    {
        /// <summary>The kinds of learner help request, each with its own contacts.</summary>
        public enum ContactListType
        {
            Default = 0,
            Training = 1,
            MyLearning = 2,
            Calendar = 3
        }

        /// <summary>
        /// The e-mail addresses (separated by ';') that a help request of the kind about the item (a course, plan or event ID;
        /// -1 none) goes to from a learner of the location: the contacts of the kind for the item's sponsors, else those of
        /// the kind for any sponsor, else the default contacts; each narrowed to the location when some are set for it.
        /// </summary>
        public string GetContactList(string location, int dataID, ContactListType type)
        {
            using (DataContext dc = Database.DataContext())
            {
                List<int> sponsors = new List<int>();
                if (dataID > 0)
                {
                    switch (type)
                    {
                        case ContactListType.Training:
                            sponsors = dc.TrainingCourseDepartments.Where(d => d.TrainingCourseID == dataID).Select(d => d.DepartmentID).ToList();
                            break;
                        case ContactListType.MyLearning:
                            sponsors = dc.LearningPlanDepartments.Where(d => d.LearningPlanID == dataID).Select(d => d.DepartmentID).ToList();
                            break;
                        case ContactListType.Calendar:
                            sponsors = dc.CalendarEventDepartments.Where(d => d.CalendarEventID == dataID).Select(d => d.DepartmentID).ToList();
                            break;
                    }
                }

                int kind = (int)type;
                int defaultKind = (int)ContactListType.Default;
                List<DepartmentContact> contacts = new List<DepartmentContact>();
                if (sponsors.Count > 0)
                {
                    contacts = ForLocation(dc.DepartmentContacts.Where(c => c.ContactListTypeID == kind && c.DepartmentID != null && sponsors.Contains(c.DepartmentID.Value)).ToList(), location);
                }
                if (contacts.Count == 0)
                {
                    contacts = ForLocation(dc.DepartmentContacts.Where(c => c.ContactListTypeID == kind && c.DepartmentID == null).ToList(), location);
                }
                if (contacts.Count == 0 && type != ContactListType.Default)
                {
                    contacts = ForLocation(dc.DepartmentContacts.Where(c => c.ContactListTypeID == defaultKind && c.DepartmentID == null).ToList(), location);
                }

                List<int> userIds = contacts.Select(c => c.UserID).Distinct().ToList();
                List<string> addresses = dc.DataImportUsers.Where(u => userIds.Contains(u.ID) && !u.Disabled && u.EMail != null && u.EMail != "")
                    .Select(u => u.EMail).ToList();
                return string.Join(";", addresses.Distinct(StringComparer.OrdinalIgnoreCase));
            }
        }

        /// <summary>The contacts set for the location when there are any, else those set for any location.</summary>
        private static List<DepartmentContact> ForLocation(List<DepartmentContact> contacts, string location)
        {
            List<DepartmentContact> local = contacts.Where(c => !string.IsNullOrEmpty(c.Location) && string.Equals(c.Location, location, StringComparison.OrdinalIgnoreCase)).ToList();
            return local.Count > 0 ? local : contacts.Where(c => string.IsNullOrEmpty(c.Location)).ToList();
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>An event of the calendar that is still to come (CalendarEvents_RetrieveFuture).</summary>
    public class CalendarEvents_RetrieveFutureResult
    {
        public int CalendarEventID { get; set; }
        public int? TrainingCourseID { get; set; }
        public string Title { get; set; }
        /// <summary>The start in UTC.</summary>
        public DateTime? StartTime { get; set; }
        public string OfficeLocation { get; set; }
    }

    public partial class DataContext
    {
        /// <summary>
        /// The events (first sessions) not cancelled that start from now on, soonest first; with includeSessions, the later
        /// sessions of multi-session events too.
        /// </summary>
        public IEnumerable<CalendarEvents_RetrieveFutureResult> CalendarEvents_RetrieveFuture(bool includeSessions)
        {
            DateTime now = DateTime.UtcNow;
            List<CalendarEvent> events = CalendarEvents.Where(e => !e.Cancelled && e.StartTimeUTC >= now && (includeSessions || e.ParentID == null))
                .OrderBy(e => e.StartTimeUTC).ToList();
            var roomIds = events.Where(e => e.TrainingRoomID != null).Select(e => e.TrainingRoomID.Value).Distinct().ToList();
            var locations = (from r in TrainingRooms
                             join l in CompanyLocations on r.CompanyLocationID equals l.ID
                             where roomIds.Contains(r.ID)
                             select new { RoomID = r.ID, l.Name }).ToList().ToDictionary(r => r.RoomID, r => r.Name);
            return events.Select(e => new CalendarEvents_RetrieveFutureResult
            {
                CalendarEventID = e.ID,
                TrainingCourseID = e.TrainingCourseID,
                Title = e.Title,
                StartTime = e.StartTimeUTC,
                OfficeLocation = e.TrainingRoomID != null && locations.ContainsKey(e.TrainingRoomID.Value) ? locations[e.TrainingRoomID.Value] : (e.VirtualMeetingEnabled ? "Online" : "")
            }).ToList();
        }
    }
}
