using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class TrainingCourses
    {
        /// <summary>The courses the learner may see, newest edit first (the RSS feed): ID, FullName (prefix - number title), Description, DateEdited.</summary>
        public DataSet RetrieveForUserID(int userID)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                var courses = VisibleToLearner(dc, userID).OrderByDescending(tc => tc.DateEdited).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("TrainingCourses", courses,
                    DataTables.Col<Entities.TrainingCourse>("ID", tc => tc.ID),
                    DataTables.Col<Entities.TrainingCourse>("FullName", tc => (string.IsNullOrEmpty(tc.Prefix) ? "" : tc.Prefix + " - " + tc.Number + " ") + tc.Title),
                    DataTables.Col<Entities.TrainingCourse>("Description", tc => tc.Description),
                    DataTables.Col<Entities.TrainingCourse>("DateEdited", tc => tc.DateEdited)));
                return ds;
            }
        }
    }

    public partial class CalendarEvents
    {
        /// <summary>
        /// The future events of the courses the learner may see (the RSS feed), soonest first, at the given office location
        /// (0 or less, as a learner's -9999 for none chosen: all): CalendarEventID, Title, Description, OfficeLocation, LabelForEventCoordinator, StartTime, EndTime (both
        /// in UTC, which the feed and the learner search turn into the reader's time zone), TimeZoneID, PhysicalMeetingEnabled,
        /// VirtualMeetingEnabled, DateEdited (none kept: null).
        /// </summary>
        public DataSet RetrieveFutureDetailsForUser(int userID, int companyLocationID)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                DateTime now = DateTime.UtcNow;
                List<int> courseIds = TrainingCourses.VisibleToLearner(dc, userID).Select(tc => tc.ID).ToList();
                var events = (from e in dc.CalendarEvents
                              where !e.Cancelled && e.ParentID == null && e.StartTimeUTC >= now
                                    && e.TrainingCourseID != null && courseIds.Contains(e.TrainingCourseID.Value)
                                    && (companyLocationID <= 0 || (e.TrainingRoom != null && e.TrainingRoom.CompanyLocationID == companyLocationID))
                              orderby e.StartTimeUTC
                              select new
                              {
                                  e.ID, e.Title, e.Description, StartTime = e.StartTimeUTC, EndTime = e.EndTimeUTC, e.TimeZoneID,
                                  e.PhysicalMeetingEnabled, e.VirtualMeetingEnabled,
                                  OfficeLocation = e.TrainingRoom == null ? null : e.TrainingRoom.CompanyLocation.Name,
                                  Coordinator = e.User == null ? null : (e.User.FirstName ?? "") + " " + (e.User.LastName ?? "")
                              }).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Events", events,
                    DataTables.Col<dynamic>("CalendarEventID", e => e.ID), DataTables.Col<dynamic>("Title", e => e.Title),
                    DataTables.Col<dynamic>("Description", e => e.Description), DataTables.Col<dynamic>("OfficeLocation", e => e.OfficeLocation),
                    DataTables.Col<dynamic>("LabelForEventCoordinator", e => e.Coordinator), DataTables.Col<dynamic>("StartTime", e => e.StartTime),
                    DataTables.Col<dynamic>("EndTime", e => e.EndTime), DataTables.Col<dynamic>("TimeZoneID", e => e.TimeZoneID),
                    DataTables.Col<dynamic>("PhysicalMeetingEnabled", e => e.PhysicalMeetingEnabled), DataTables.Col<dynamic>("VirtualMeetingEnabled", e => e.VirtualMeetingEnabled),
                    DataTables.Col<dynamic>("DateEdited", e => null)));
                return ds;
            }
        }
    }
}
