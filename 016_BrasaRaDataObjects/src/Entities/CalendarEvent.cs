/*
 * Adds computed properties to the CalendarEvent entity rather than stored ones. It also provides a
 * reflection-based Retrieve that copies one row's column values into the current object, and a
 * check of whether a user holds a registration for an event. Deleting a recorded completion is
 * handed to the object data source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace BrasaRa.DataObjects.Entities
{
    public partial class CalendarEvent
    {
        /// <summary>Where the event meets: "Online", or its room's company location.</summary>
        [NotMapped]
        public string OfficeLocation
        {
            get
            {
                // Without a room there is no location to look up.
                if (TrainingRoomID == null)
                {
                    return "";
                }
                using (DataContext dc = Database.DataContext())
                {
                    int roomId = TrainingRoomID.Value;
                    // Inner join: a room whose CompanyLocationID is null or unknown also gives "".
                    return (from r in dc.TrainingRooms
                            join l in dc.CompanyLocations on r.CompanyLocationID equals l.ID
                            where r.ID == roomId
                            select l.Name).FirstOrDefault() ?? "";
                }
            }
        }

        [NotMapped]
        public string LocationLabel
        {
            // Shows "Online" only when the event is virtual and not physical. An event that is
            // both shows its office location.
            get { return VirtualMeetingEnabled && !PhysicalMeetingEnabled ? "Online" : OfficeLocation; }
        }

        /// <summary>The locations whose people may not attend online (none are kept: everyone may).</summary>
        [NotMapped]
        public List<int> OnlineNotAllowedLocationIDs
        {
            get { return new List<int>(); }
        }

        [NotMapped]
        public Registrant registrant
        {
            get { return new Registrant(); }
        }

        /// <summary>Reads the event's columns into this object.</summary>
        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Tracking is off because the row is only read and copied here.
                dc.ObjectTrackingEnabled = false;
                CalendarEvent row = dc.CalendarEvents.FirstOrDefault(e => e.ID == id);
                if (row == null)
                {
                    return false;
                }
                // Copies every writable column property. NotMapped ones, such as the StartTime
                // alias, and the four navigation properties are skipped, so only stored values are
                // set on this object.
                foreach (var property in typeof(CalendarEvent).GetProperties().Where(p => p.CanWrite && p.GetCustomAttributes(typeof(NotMappedAttribute), false).Length == 0 && p.Name != "TrainingRoom" && p.Name != "TrainingCourse" && p.Name != "User" && p.Name != "CalendarEventContactType"))
                {
                    property.SetValue(this, property.GetValue(row));
                }
                return true;
            }
        }

        /// <summary>A learner's registration for an event.</summary>
        public class Registrant
        {
            public bool Retrieve(int calendarEventId, int userId)
            {
                using (DataContext dc = Database.DataContext())
                {
                    // True only for a roster row with status 2 that is not on standby. Standby
                    // rows and unknown events give false.
                    return dc.TrainingCourseScheduleRegistrants.Any(r => r.CalendarEventID == calendarEventId && r.UserID == userId && r.CourseCompletionStatusID == 2 && !r.OnStandBy);
                }
            }
        }
    }

    public partial class TrainingCourseCompletionOverride
    {
        /// <summary>Removes a recorded completion.</summary>
        public void Delete(int id)
        {
            ObjectDataSource.TrainingCourseCompletionOverridesODS.Delete(id);
        }
    }
}
