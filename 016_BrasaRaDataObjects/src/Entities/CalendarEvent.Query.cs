using System;
using System.Collections.Generic;
using System.Linq;

namespace BrasaRa.DataObjects.Entities
{
    public partial class CalendarEvent
    {
        /// <summary>How a learner attends: any way, in a room, or online.</summary>
        public enum Type
        {
            Any = -1,
            Classroom = 0,
            Online = 1
        }

        /// <summary>What a learner's calendar asks for: the period (UTC), where, which sponsors, tags, audiences, credits and text.</summary>
        public class Query
        {
            public User Learner;
            public DateTime StartDate;
            public DateTime EndDate;
            public int LocationID;
            public List<int> Sponsors = new List<int>();
            public List<int> Tags = new List<int>();
            public List<int> Audiences = new List<int>();
            public List<int> Credits = new List<int>();
            public string SearchText;
            public Type Type = Type.Any;
        }
    }

    public static class CalendarEventQueries
    {
        /// <summary>
        /// The learner's calendar: the events (first sessions) starting in the period whose course the learner may see, at
        /// the location (or online) when one is chosen, of the chosen sponsors, tags, audiences and credits, holding the text.
        /// </summary>
        public static IQueryable<CalendarEvent> Query(this Table<CalendarEvent> events, DataContext dc, CalendarEvent.Query query)
        {
            List<int> courseIds = TrainingCourses.VisibleToLearner(dc, query.Learner.ID).Select(c => c.ID).ToList();
            IQueryable<CalendarEvent> result = events.Where(e => !e.Cancelled && e.ParentID == null && e.StartTime >= query.StartDate && e.StartTime <= query.EndDate
                && e.TrainingCourseID != null && courseIds.Contains(e.TrainingCourseID.Value));
            if (query.LocationID > 0)
            {
                result = result.Where(e => e.VirtualMeetingEnabled || e.TrainingRoom.CompanyLocationID == query.LocationID);
            }
            if (query.Type == CalendarEvent.Type.Online)
            {
                result = result.Where(e => e.VirtualMeetingEnabled);
            }
            else if (query.Type == CalendarEvent.Type.Classroom)
            {
                result = result.Where(e => e.PhysicalMeetingEnabled);
            }
            if (query.Sponsors.Count > 0)
            {
                var ids = dc.CalendarEventDepartments.Where(d => query.Sponsors.Contains(d.DepartmentID)).Select(d => d.CalendarEventID).ToList();
                result = result.Where(e => ids.Contains(e.ID));
            }
            if (query.Tags.Count > 0)
            {
                var ids = dc.TrainingCourseTags.Where(t => query.Tags.Contains(t.TagID)).Select(t => t.TrainingCourseID).ToList();
                result = result.Where(e => ids.Contains(e.TrainingCourseID.Value));
            }
            if (query.Audiences.Count > 0)
            {
                var ids = dc.TrainingCourseAudiences.Where(a => query.Audiences.Contains(a.AudienceID)).Select(a => a.TrainingCourseID).ToList();
                result = result.Where(e => ids.Contains(e.TrainingCourseID.Value));
            }
            if (query.Credits.Count > 0)
            {
                var ids = dc.TrainingCourseCredits.Where(c => query.Credits.Contains(c.CreditID)).Select(c => c.TrainingCourseID).ToList();
                result = result.Where(e => ids.Contains(e.TrainingCourseID.Value));
            }
            if (!string.IsNullOrWhiteSpace(query.SearchText))
            {
                string text = query.SearchText.ToLower();
                result = result.Where(e => e.Title.ToLower().Contains(text) || e.TrainingCourse.Title.ToLower().Contains(text));
            }
            return result;
        }

        /// <summary>The events with the later sessions of the multi-session ones that fall in the period, read into memory.</summary>
        public static IQueryable<CalendarEvent> PopulateChildEvents(this IQueryable<CalendarEvent> events, DataContext dc, CalendarEvent.Query query)
        {
            List<CalendarEvent> list = events.OrderBy(e => e.StartTime).ToList();
            List<int> parentIds = list.Select(e => e.ID).ToList();
            list.AddRange(dc.CalendarEvents.Where(e => e.ParentID != null && parentIds.Contains(e.ParentID.Value) && !e.Cancelled
                && e.StartTime >= query.StartDate && e.StartTime <= query.EndDate).ToList());
            return list.OrderBy(e => e.StartTime).AsQueryable();
        }
    }
}
