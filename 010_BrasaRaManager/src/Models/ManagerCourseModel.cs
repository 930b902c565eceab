/*
 * Shows one course from the manager's side. It checks that the course exists, then lists the
 * manager's learners with their status on it, sorted by name. GetLearners builds that list, and
 * both the constructor and the Excel download use it, so the page and the file show the same rows.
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
    /// <summary>One course as the manager sees it: each of the manager's people who takes it, with their status.</summary>
    public class ManagerCourseModel
    {
        public class Learner
        {
            public int ID;
            public string Name;
            public string PictureUrl;
            public string Status;
            public bool Completed;
            public string DateCompletedLocalized;
        }

        public int ID;
        public string Title;
        public string Number;
        public List<Learner> Learners;

        public ManagerCourseModel(User user, int id, int manager, int depth, int location, string department, string searchText)
        {
            var course = new DataObjects.TrainingCourse();
            // Retrieve returning false stops construction with an exception, so a built model
            // always has a real course.
            if (!course.Retrieve(id))
            {
                throw new Exception("Course not found");
            }
            ID = course.ID;
            Title = course.Title;
            // The course prefix and number joined with a hyphen, e.g. "ABC" and "101" give
            // "ABC-101".
            Number = course.Prefix + "-" + course.Number;
            Learners = GetLearners(user, manager, depth, id, location, department, searchText);
        }

        private static List<Learner> GetLearners(User user, int manager, int depth, int id, int location, string department, string searchText)
        {
            // depth only sets the direct-reports flag (-3) and is not used otherwise.
            var learners = UserManagers.RetrieveLearners(manager, depth == -3, null, location, -1, 1, int.MaxValue);
            // The course id goes to LearnerCourseStatuses.Get, where
            // ManagerCoursesModel.GetCourses passes null.
            return LearnerCourseStatuses.Get(learners, id, department, searchText)
                .OrderBy(r => r.LearnerName)
                .Select(r => new Learner
                {
                    ID = r.UserID,
                    Name = r.LearnerName,
                    PictureUrl = DataObjects.Legacy.LegacyManagerAppModel.GetPictureUrl(r.UserID),
                    Status = r.Status,
                    Completed = ManagerCoursesModel.IsCompleted(r.StatusID),
                    DateCompletedLocalized = r.DateCompleted.HasValue && ManagerCoursesModel.IsCompleted(r.StatusID) ? DataUtils.GetShortMonthDateString(TimeZoneUtils.ToLocalTime(user.ssTimeZone, r.DateCompleted.Value)) : ""
                })
                .ToList();
        }

        public static HttpResponseMessage Download(User user, int manager, int depth, int id, int location, string department, string searchText)
        {
            var table = new DataTable("Learners");
            foreach (string column in new[] { "Learner", "Status", "Completed" })
            {
                table.Columns.Add(column, typeof(object));
            }
            foreach (Learner l in GetLearners(user, manager, depth, id, location, department, searchText))
            {
                // The "Completed" column holds the localized completion date, or "" when there is
                // none.
                table.Rows.Add(l.Name, l.Status, l.DateCompletedLocalized);
            }
            return Excel.Download(new HttpResponseMessage(), new[] { new Excel.SheetData { Name = "Learners", Table = table, LocalizeDateTimes = false } }, "Course.xlsx");
        }
    }
}
