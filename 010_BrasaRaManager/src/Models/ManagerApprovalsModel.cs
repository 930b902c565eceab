/*
 * Lists the approval requests of a manager's learners and exports them to Excel. GetApprovals does
 * all the work. It gets the learners, then loads their approval rows with the optional course
 * title. In memory it filters by the search text, sorts the rows and attaches pictures. The
 * constructor pages the full result, and Download writes it out as one sheet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Manager.Models
{
    /// <summary>
    /// The approval requests of the manager's people: a page of them (20) filtered by depth (-3: direct reports), location,
    /// status (-1: any) and learner or course name, sorted by date ("date", newest first) or learner ("name").
    /// </summary>
    public class ManagerApprovalsModel
    {
        private const int PageSize = 20;

        public class Approval
        {
            public int ID;
            public int LearnerID;
            public string LearnerName;
            public string PictureUrl;
            public int? CourseID;
            public string CourseTitle;
            public int? CalendarEventID;
            public string Type;
            public int StatusID;
            public string Status;
            public string EmployeeReason;
            public string ManagerReason;
            public DateTime RequestDateUTC;
            public string RequestDateLocalized;
        }

        /// <summary>
        /// Both filter lists are filled when the model is constructed, so each response carries the
        /// current user's choices.
        /// </summary>
        public List<FilterItem> DepthFilters = ManagerFilters.GetDepthFilterItems();
        public List<FilterItem> LocationFilters = ManagerFilters.GetLocationFilterItems();
        public List<Approval> Approvals;
        public bool MoreAvailable;

        public ManagerApprovalsModel(int depth, int location, int status, string searchText, string sort, int page)
        {
            List<Approval> all = GetApprovals(User.GetCurrentUser(true), User.CurrentUserID, depth, location, status, searchText, sort);
            // Pages are 1-based, and a page below 1 is treated as 1. With 45 matches, page 2 holds
            // items 21 to 40, and 45 > 40 sets MoreAvailable. Page 3 holds items 41 to 45, and 45
            // > 60 is false.
            Approvals = all.Skip((Math.Max(page, 1) - 1) * PageSize).Take(PageSize).ToList();
            MoreAvailable = all.Count > page * PageSize;
        }

        private static List<Approval> GetApprovals(User viewer, int managerId, int depth, int location, int status, string searchText, string sort)
        {
            // Here depth only decides the direct-reports flag (-3); no other depth value is passed
            // on.
            var learners = UserManagers.RetrieveLearners(managerId, depth == -3, null, location, -1, 1, int.MaxValue);
            var learnerIds = learners.Select(l => l.UserID).ToList();
            using (DataContext dc = Database.DataContext())
            {
                // Left join, so an approval with no matching course keeps a null Title. A negative
                // status accepts every approval code.
                var rows = (from a in dc.TrainingApprovals
                            join tc in dc.TrainingCourses on a.TrainingCourseID equals tc.ID into courses
                            from tc in courses.DefaultIfEmpty()
                            where learnerIds.Contains(a.RegistrantUserID) && (status < 0 || a.ApprovalCode == status)
                            select new { a, Title = tc == null ? null : tc.Title }).ToList();
                // First always finds the learner, because learnerIds came from that same list. An
                // approval or training code with no named enum member shows as its number in text.
                IEnumerable<Approval> approvals = rows.Select(r => new Approval
                {
                    ID = r.a.ID,
                    LearnerID = r.a.RegistrantUserID,
                    LearnerName = learners.First(l => l.UserID == r.a.RegistrantUserID).FullName,
                    CourseID = r.a.TrainingCourseID,
                    CourseTitle = r.Title,
                    CalendarEventID = r.a.CalendarEventID,
                    Type = ((TrainingApproval.TrainingTypes)r.a.TrainingTypeID).ToString(),
                    StatusID = r.a.ApprovalCode,
                    Status = ((TrainingApproval.ApprovalCodes)r.a.ApprovalCode).ToString(),
                    EmployeeReason = r.a.EmployeeReason,
                    ManagerReason = r.a.ManagerReason,
                    RequestDateUTC = r.a.LastRequestDate,
                    RequestDateLocalized = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(viewer.ssTimeZone, r.a.LastRequestDate))
                });
                // The search runs in memory, ignores case, and matches the learner name or the
                // course title; a missing title matches as "".
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.ToLower();
                    approvals = approvals.Where(a => (a.LearnerName ?? "").ToLower().Contains(text) || (a.CourseTitle ?? "").ToLower().Contains(text));
                }
                // "name" sorts by learner name in ascending order; any other value, including
                // null, puts the newest LastRequestDate first.
                approvals = sort == "name" ? approvals.OrderBy(a => a.LearnerName) : approvals.OrderByDescending(a => a.RequestDateUTC);
                var list = approvals.ToList();
                // Pictures are looked up for every row that passed the search, before the
                // constructor cuts out a page.
                foreach (var approval in list)
                {
                    approval.PictureUrl = DataObjects.Legacy.LegacyManagerAppModel.GetPictureUrl(approval.LearnerID);
                }
                return list;
            }
        }

        /// <summary>The approval requests as an Excel workbook.</summary>
        public static HttpResponseMessage Download(User user, int managerId, int depth, int status, string searchText)
        {
            // The export ignores location (-1) and always sorts by date. Any status below -1 is
            // sent as -1, which still matches every code.
            var approvals = GetApprovals(user, managerId, depth, -1, status < -1 ? -1 : status, searchText, "date");
            var table = new DataTable("Approvals");
            foreach (string column in new[] { "Learner", "Course", "Type", "Status", "Requested", "Reason", "Manager Reason" })
            {
                table.Columns.Add(column);
            }
            foreach (var a in approvals)
            {
                table.Rows.Add(a.LearnerName, a.CourseTitle, a.Type, a.Status, a.RequestDateLocalized, a.EmployeeReason, a.ManagerReason);
            }
            // RequestDateLocalized is already text in the viewer's time zone.
            return Excel.Download(new HttpResponseMessage(), new[] { new Excel.SheetData { Name = "Approvals", Table = table, LocalizeDateTimes = false } }, "Approvals.xlsx");
        }
    }
}
