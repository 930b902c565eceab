/*
 * Builds the filter choices for the learner's calendar. It first loads the events that match the
 * period, search text and the chosen sponsors, tags, audiences and location. The departments
 * offered are only those linked to those events, and the audiences and tags offered are only those
 * linked to the events' courses. Locations are listed in full whatever the other choices are. Each
 * of the four tables carries a constant FilterType column naming its kind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class CalendarEvents
    {
        /// <summary>
        /// Parses a comma-separated id list. Null, empty and "0" give an empty list, and any part
        /// read as -1, the default handed to ToInt, is dropped.
        /// </summary>
        private static List<int> Ids(string csv)
        {
            return string.IsNullOrEmpty(csv) || csv == "0" ? new List<int>() : csv.Split(',').Select(s => s.ToInt(-1)).Where(i => i != -1).ToList();
        }

        /// <summary>
        /// The sponsor, audience, tag and location choices of the learner's calendar (four tables with a FilterType column),
        /// counting the events of the period that the other choices and the text leave.
        /// </summary>
        public DataSet RetrieveFiltersForLearner(int userId, DateTime startUtc, DateTime endUtc, string searchText, string tagIds, string locationId, string sponsorIds, string audienceIds)
        {
            using (DataContext dc = Database.DataContext())
            {
                var query = new CalendarEvent.Query
                {
                    Learner = User.Get(userId, true),
                    StartDate = startUtc,
                    EndDate = endUtc,
                    LocationID = locationId.ToInt(-1),
                    Sponsors = Ids(sponsorIds),
                    Tags = Ids(tagIds),
                    Audiences = Ids(audienceIds),
                    SearchText = searchText
                };
                // The event query runs once and is loaded into memory. Its ids, and the distinct
                // course ids of events that have a course, feed every list below, so an event
                // without a course adds only to the departments.
                var events = dc.CalendarEvents.Query(dc, query).ToList();
                var eventIds = events.Select(e => e.ID).ToList();
                var courseIds = events.Where(e => e.TrainingCourseID != null).Select(e => e.TrainingCourseID.Value).Distinct().ToList();
                // Departments come through the events' own department links, while audiences and
                // tags come through their courses. Distinct keeps each entry once before the sort
                // by name.
                var departments = (from d in dc.CalendarEventDepartments join x in dc.Departments on d.DepartmentID equals x.ID where eventIds.Contains(d.CalendarEventID) select x).Distinct().OrderBy(x => x.Name).ToList();
                var audiences = (from a in dc.TrainingCourseAudiences join x in dc.Audiences on a.AudienceID equals x.ID where courseIds.Contains(a.TrainingCourseID) select x).Distinct().OrderBy(x => x.Name).ToList();
                // Retired tags are never offered, even when a matching course still carries them.
                var tags = (from t in dc.TrainingCourseTags join x in dc.Tags on t.TagID equals x.ID where courseIds.Contains(t.TrainingCourseID) && !x.IsRetired select x).Distinct().OrderBy(x => x.Name).ToList();
                // Locations ignore the events and the other choices: every company location is
                // listed, sorted by name.
                var locations = dc.CompanyLocations.OrderBy(l => l.Name).ToList();
                var ds = new DataSet();
                // Only the department table adds ColorCode; the other three have just FilterType,
                // ID and Name.
                ds.Tables.Add(DataTables.Make("Departments", departments, DataTables.Col<DepartmentRow>("FilterType", d => "Department"), DataTables.Col<DepartmentRow>("ID", d => d.ID),
                    DataTables.Col<DepartmentRow>("Name", d => d.Name), DataTables.Col<DepartmentRow>("ColorCode", d => d.ColorCode)));
                ds.Tables.Add(DataTables.Make("Audiences", audiences, DataTables.Col<AudienceRow>("FilterType", a => "Audience"), DataTables.Col<AudienceRow>("ID", a => a.ID), DataTables.Col<AudienceRow>("Name", a => a.Name)));
                ds.Tables.Add(DataTables.Make("Tags", tags, DataTables.Col<TagRow>("FilterType", t => "Tag"), DataTables.Col<TagRow>("ID", t => t.ID), DataTables.Col<TagRow>("Name", t => t.Name)));
                ds.Tables.Add(DataTables.Make("Locations", locations, DataTables.Col<CompanyLocation>("FilterType", l => "Location"), DataTables.Col<CompanyLocation>("ID", l => l.ID), DataTables.Col<CompanyLocation>("Name", l => l.Name)));
                return ds;
            }
        }
    }
}
