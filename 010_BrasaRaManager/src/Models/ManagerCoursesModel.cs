/*
 * Summarises the courses the manager's learners take. GetCourses groups the learners' course
 * status rows by course and counts completed and other rows, sorted by title. The constructor
 * shows one page of that list, and Download exports all of it. IsCompleted is shared with
 * ManagerCourseModel, so both views agree on what counts as complete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Functions;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Manager.Models
{
    /// <summary>The courses the manager's people take, each with how many of them completed it and how many are under way.</summary>
    public class ManagerCoursesModel
    {
        public class Course
        {
            public int ID;
            public string Number;
            public string Title;
            public string Sponsor;
            public int LearnerCount;
            public int CompletedCount;
            public int InProgressCount;
        }

        public List<FilterItem> DepthFilters = ManagerFilters.GetDepthFilterItems();
        public List<FilterItem> LocationFilters = ManagerFilters.GetLocationFilterItems();
        public List<Course> Courses;
        public bool MoreAvailable;

        public ManagerCoursesModel(int depth, int location, string searchText, string department, int numDesiredItems, int page)
        {
            List<Course> all = GetCourses(User.CurrentUserID, depth, location, department, searchText);
            // Paging is 1-based: with numDesiredItems 10 and page 3, it skips 20 and takes 10, and
            // MoreAvailable is set when more than 30 courses exist. A numDesiredItems of 0 gives
            // an empty page.
            Courses = all.Skip((Math.Max(page, 1) - 1) * numDesiredItems).Take(numDesiredItems).ToList();
            MoreAvailable = all.Count > page * numDesiredItems;
        }

        internal static bool IsCompleted(int statusId)
        {
            // Both Completed and Passed count as done; every other status is treated as not done.
            return statusId == (int)TrainingCourseCompletionStatuses.Completed || statusId == (int)TrainingCourseCompletionStatuses.Passed;
        }

        private static List<Course> GetCourses(int managerId, int depth, int location, string department, string searchText)
        {
            var learners = UserManagers.RetrieveLearners(managerId, depth == -3, null, location, -1, 1, int.MaxValue);
            // Number, Title and Sponsor come from the first row of each course group.
            // InProgressCount counts every row that is not completed, so LearnerCount always
            // equals CompletedCount plus InProgressCount.
            return LearnerCourseStatuses.Get(learners, null, department, searchText)
                .GroupBy(r => r.TrainingCourseID)
                .Select(g => new Course
                {
                    ID = g.Key,
                    Number = g.First().CourseNumber,
                    Title = g.First().CourseTitle,
                    Sponsor = g.First().Sponsor,
                    LearnerCount = g.Count(),
                    CompletedCount = g.Count(r => IsCompleted(r.StatusID)),
                    InProgressCount = g.Count(r => !IsCompleted(r.StatusID))
                })
                .OrderBy(c => c.Title)
                .ToList();
        }

        /// <summary>
        /// The columns are typed object, so the counts go into the sheet as numbers rather than
        /// text.
        /// </summary>
        public static HttpResponseMessage Download(User user, int managerId, int depth, int location, string department, string searchText)
        {
            var table = new DataTable("Courses");
            foreach (string column in new[] { "Number", "Title", "Sponsor", "Learners", "Completed", "In Progress" })
            {
                table.Columns.Add(column, typeof(object));
            }
            foreach (Course c in GetCourses(managerId, depth, location, department, searchText))
            {
                table.Rows.Add(c.Number, c.Title, c.Sponsor, c.LearnerCount, c.CompletedCount, c.InProgressCount);
            }
            return Excel.Download(new HttpResponseMessage(), new[] { new Excel.SheetData { Name = "Courses", Table = table } }, "Courses.xlsx");
        }
    }
}
