using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.Learner.Models
{
    /// <summary>An event as the learner app shows it.</summary>
    public class LearnerEventModel
    {
        /// <summary>The event's start and end in the learner's time zone, e.g. "Monday, March 2, 2026 9:00 AM - 11:00 AM EST".</summary>
        public static string GetFormattedStartTimeStringForCalendarEvent(CalendarEvent ce, User u)
        {
            return ce.StartTimeUTC.ToLocalTime(u.ssTimeZone).GetLongDateTimeRangeString(ce.EndTimeUTC.ToLocalTime(u.ssTimeZone), u.ssTimeZone);
        }

        /// <summary>A person to ask about an event: its coordinator or one of its contacts (instructors, speakers...).</summary>
        public class Contact
        {
            public int ID;
            public string Name;
            public string Phone;
            public string Email;
        }

        /// <summary>The event's contacts by name, after its coordinator when includeCoordinator is set; each person once.</summary>
        public static List<Contact> GetContacts(CalendarEvent ce, bool includeCoordinator)
        {
            using (DataContext dc = Database.DataContext())
            {
                var ids = dc.CalendarEventContacts.Where(c => c.CalendarEventID == ce.ID).Select(c => c.UserID).ToList();
                var users = dc.DataImportUsers.Where(u => ids.Contains(u.ID)).OrderBy(u => u.LastName).ThenBy(u => u.FirstName).ToList();
                if (includeCoordinator && ce.CoordinatorUserID.HasValue)
                {
                    int coordinatorId = ce.CoordinatorUserID.Value;
                    users.InsertRange(0, dc.DataImportUsers.Where(u => u.ID == coordinatorId).ToList());
                }
                return users.GroupBy(u => u.ID).Select(g => g.First())
                    .Select(u => new Contact { ID = u.ID, Name = ((u.FirstName ?? "") + " " + (u.LastName ?? "")).Trim(), Phone = u.WorkPhone, Email = u.EMail }).ToList();
            }
        }
    }
}
