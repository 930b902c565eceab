/*
 * Reports the latest completion record for each learner and course in a set of learners. One query
 * loads the completions with their course and status. A second query loads the sponsor department
 * names of just those courses, and everything after that runs in memory. Completions are grouped
 * by learner and course, only the latest is kept, and the department and search filters then apply
 * to the built rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects.Functions
{
    /// <summary>The latest course status of each of a set of learners, per course: what the manager's course views show.</summary>
    public static class LearnerCourseStatuses
    {
        public class Row
        {
            public int UserID;
            public string LearnerName;
            public int TrainingCourseID;
            public string CourseTitle;
            public string CourseNumber;
            /// <summary>
            /// The course's sponsor department names, joined by ", "; empty when the course has
            /// none.
            /// </summary>
            public string Sponsor;
            public int StatusID;
            public string Status;
            public DateTime? DateCompleted;
        }

        /// <summary>The learners' courses (with one of the learners' statuses each), of a sponsor when given, whose title holds the search text.</summary>
        public static List<Row> Get(List<UserManagers.Learner> learners, int? courseId, string department, string searchText)
        {
            var learnerIds = learners.Select(l => l.UserID).ToList();
            using (DataContext dc = Database.DataContext())
            {
                var rows = (from c in dc.TrainingCourseCompletions
                            join tc in dc.TrainingCourses on c.TrainingCourseID equals tc.ID
                            join s in dc.TrainingCourseCompletionStatuses on c.TrainingCourseCompletionStatusID equals s.ID
                            where learnerIds.Contains(c.UserID) && (courseId == null || tc.ID == courseId)
                            select new { c, tc, s }).ToList();
                var courseIds = rows.Select(r => r.tc.ID).Distinct().ToList();
                var sponsors = (from tcd in dc.TrainingCourseDepartments
                                join d in dc.Departments on tcd.DepartmentID equals d.ID
                                where courseIds.Contains(tcd.TrainingCourseID)
                                select new { tcd.TrainingCourseID, d.Name }).ToList();
                // The latest is chosen by DateCompleted: of completions dated 1 March and 5 May,
                // the May one wins. In descending order a null date sorts last, so an undated
                // record wins only when none are dated.
                IEnumerable<Row> result = rows
                    .GroupBy(r => new { r.c.UserID, r.c.TrainingCourseID })
                    .Select(g => g.OrderByDescending(r => r.c.DateCompleted).First())
                    .Select(r => new Row
                    {
                        UserID = r.c.UserID,
                        LearnerName = learners.First(l => l.UserID == r.c.UserID).FullName,
                        TrainingCourseID = r.tc.ID,
                        CourseTitle = r.tc.Title,
                        CourseNumber = r.tc.Prefix + "-" + r.tc.Number,
                        Sponsor = string.Join(", ", sponsors.Where(s => s.TrainingCourseID == r.tc.ID).Select(s => s.Name)),
                        StatusID = r.s.ID,
                        Status = r.s.Name,
                        DateCompleted = r.c.DateCompleted
                    });
                if (!string.IsNullOrWhiteSpace(department))
                {
                    // This is an exact, case-sensitive match against one whole sponsor name: "HR,
                    // Safety" matches "Safety" but not "safety".
                    result = result.Where(r => r.Sponsor.Split(new[] { ", " }, StringSplitOptions.None).Contains(department));
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.ToLower();
                    // Both sides are lowercased, and the learner's name can match as well as the
                    // course title.
                    result = result.Where(r => (r.CourseTitle ?? "").ToLower().Contains(text) || (r.LearnerName ?? "").ToLower().Contains(text));
                }
                // The filters above are deferred and run here, over rows already in memory.
                return result.ToList();
            }
        }
    }
}
