/*
 * Builds the manager view of learning-plan statuses and its Excel export. The constructor rejects
 * callers who are neither administrators nor managers and loads the filter lists through
 * PlansFilters. It then calls GetLearningPlanStatuses, which turns each query row into a
 * LearningPlanStatus with localized date labels and splits the results into year-long windows,
 * counted back from the configured first day of the year. Download runs a separate export query
 * for the chosen manager. It hands one sheet, with its column order, hidden columns and
 * collapsible rows, to Excel.Download.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Reflection.Emit;
using System.Security;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.DataObjects.SharedModels;
using static BrasaRa.DataObjects.SharedModels.Excel;

namespace BrasaRa.Manager.Models
{
    public class ManagerPlansModel
    {
        public List<LearningPlanStatusesForYear> StatusesForYear;
        public PlansFilters Filters;

        public ManagerPlansModel(int employeeDepth = -1, int locationID = -1, string searchText = "", string learnerDepartment = "", string tags = "")
        {
            var currentUser = User.GetCurrentUser(true);
            var managerId = currentUser.UserID;

            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
            {
                throw new SecurityException("You do not have access to the manager functions");
            }

            Filters = new PlansFilters(managerId);
            // employeeDepth drives two filters. A positive value passes through as audienceID, and
            // any other value becomes -1. Only -3 also turns on direct-reports-only. So depth 2
            // gives audience 2 across all reports, -3 gives audience -1 with direct reports only,
            // and the default -1 gives audience -1 across all reports.
            int audienceID = employeeDepth > 0 ? employeeDepth : -1;

            var learningPlanStatuses = GetLearningPlanStatuses(
                currentUser, managerId, employeeDepth == -3,
                locationID, audienceID, learnerDepartment, tags, searchText);

            StatusesForYear = learningPlanStatuses;
        }

        public class PlansFilters
        {
            public List<FilterItem<int>> Locations;
            public List<FilterItem<int>> Depths;
            public List<FilterItem<string>> Departments;
            public List<FilterItem<int>> Tags;

            /// <summary>
            /// Fills the four filter lists from LegacyManagerAppModel helpers. The data context is
            /// used by the department and tag lookups and is disposed once all four lists are set.
            /// Departments come back as plain strings, so each one becomes an item whose Id and
            /// Text are the same string.
            /// </summary>
            public PlansFilters(int managerId)
            {
                using (var dc = Database.DataContext())
                {
                    Locations = LegacyManagerAppModel.CastToNewFilterType(LegacyManagerAppModel.GetLocationFilterItems());
                    Depths = LegacyManagerAppModel.CastToNewFilterType(LegacyManagerAppModel.GetDepthFilterItems(managerId));
                    Departments = LegacyManagerAppModel.GetDepartments(dc, managerId).Select(s => new FilterItem<string> { Id = s, Text = s }).ToList();
                    Tags = LegacyManagerAppModel.CastToNewFilterType(LegacyManagerAppModel.GetTags(dc));
                }
            }
        }

        /// <summary>
        /// One year-long window of plan statuses and the label shown for it. Year is the calendar
        /// year in which the window starts, which is not always the year it ends in.
        /// </summary>
        public class LearningPlanStatusesForYear
        {
            public int Year;
            public string TimeSpanLabel;
            public List<LearningPlanStatus> PlanStatuses;

            public LearningPlanStatusesForYear() { }
        }

        /// <summary>
        /// One learner's enrollment in one plan, flattened from a query row. Date columns that
        /// can't be read fall back to configuration.MaxDate, except StartDate, which falls back to
        /// MinDate. ImpersontedManagerUserID holds the manager the query ran for, not a value from
        /// the row.
        /// </summary>
        public class LearningPlanStatus
        {
            public int LearningPlanID;
            public string LearningPlanName;
            public int LearnerID;
            public string LearnerName;
            public string PictureUrl;
            public DateTime DateEnrolledUTC;
            public DateTime DeadlineDateUTC;
            public string DeadlineDateLocalized;
            public int PercentComplete;
            public bool IsPersonal;
            public bool IsPublic;
            public int UserIDCreatedBy;
            public int UserIDEnrolledBy;
            public DateTime DateCompletedUTC;
            public string DateCompletedLocalized;
            public bool CreatedByManager;
            public bool EnrolledByManager;
            public int ManagerUserID;
            public int ImpersontedManagerUserID;
            public DateTime StartDate;

            public LearningPlanStatus() { }
        }

        #region private

        /// <summary>
        /// Reads the filtered statuses for managerID and returns them in year windows, newest
        /// window first. Completion labels and window bounds use the viewing user's time zone.
        /// Deadline labels use the time zone stored on each row.
        /// </summary>
        private static List<LearningPlanStatusesForYear> GetLearningPlanStatuses(User user, int managerID, bool includeDirectReportsOnly, int locationID, int audienceID, string learnerDepartment, string tags, string searchText)
        {
            var configuration = new WebComponents.Framework().configuration;

            DataView plans = new TrainingLearningPlans().GetFilteredStatusesForManager(managerID, includeDirectReportsOnly, locationID, audienceID, learnerDepartment, tags, searchText);
            var planStatuses = new List<LearningPlanStatus>();
            // Row values that can't be converted become -1 for IDs, 0 for percent complete and
            // false for the flags.
            foreach (DataRowView planInformation in plans)
            {
                // Build it from the data.
                var status = new LearningPlanStatus
                {
                    LearnerName = planInformation["LearnerName"].ToString(),
                    LearningPlanID = planInformation["LearningPlanID"].ToInt(-1),
                    DateCompletedUTC = planInformation["DateCompleted"].ToDateTime(configuration.MaxDate),
                    DateEnrolledUTC = planInformation["DateEnrolled"].ToDateTime(configuration.MaxDate),
                    DeadlineDateUTC = planInformation["DeadlineDate"].ToDateTime(configuration.MaxDate),
                    IsPersonal = planInformation["isPersonal"].ToBool(false),
                    IsPublic = planInformation["IsPublic"].ToBool(false),
                    LearnerID = planInformation["LearnerID"].ToInt(-1),
                    LearningPlanName = planInformation["LearningPlanName"].ToString(),
                    PercentComplete = planInformation["PercentComplete"].ToInt(0),
                    UserIDCreatedBy = planInformation["UserIDCreatedBy"].ToInt(-1),
                    UserIDEnrolledBy = planInformation["UserIDEnrolledBy"].ToInt(-1),
                    CreatedByManager = planInformation["CreatedByManager"].ToBool(false),
                    EnrolledByManager = planInformation["EnrolledByManager"].ToBool(false),
                    ManagerUserID = planInformation["ManagerUserID"].ToInt(-1),
                    ImpersontedManagerUserID = managerID,
                    StartDate = planInformation["StartDate"].ToDateTime(configuration.MinDate)
                };

                // A completion date more than 100 years ahead gets an empty label instead of a
                // formatted local date. This catches the MaxDate fallback whenever MaxDate lies
                // past that horizon.
                status.DateCompletedLocalized = status.DateCompletedUTC > DateTime.Now.AddYears(100)
                    ? string.Empty
                    : DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(user.ssTimeZone, status.DateCompletedUTC), user.ssTimeZone);
                // TimeZoneID falls back to 0 when it is unreadable. That zone is used only for the
                // abbreviation after the deadline.
                SSTimeZone timezone = SSTimeZone.Get(planInformation["TimeZoneID"].ToInt(0));
                // The deadline is not shifted to local time. One second is taken off before
                // formatting, so a deadline stored as midnight shows as the last second of the day
                // before. Far-future deadlines get an empty label, like completion dates.
                status.DeadlineDateLocalized = status.DeadlineDateUTC > DateTime.Now.AddYears(100)
                    ? string.Empty
                    : DataUtils.GetShortMonthDateTimeString(status.DeadlineDateUTC.AddSeconds(-1)) + " " +
                      TimeZoneUtils.GetAbbreviation(timezone, status.DeadlineDateUTC);

                planStatuses.Add(status);
            }

            // Now group it by year.
            var yearlyLabeledStatuses = new List<LearningPlanStatusesForYear>();

            int i = 0;
            int yearCount = 0;
            var firstDayOfYear = configuration.FirstDayOfYear;
            // The configured month and day are placed in the current UTC year. For example, with a
            // first day of July 1 and a local date of March 10, July 1 of this year is still
            // ahead. The first window then runs from July 1 last year to June 30 this year at
            // 23:59:59.
            firstDayOfYear = new DateTime(DateTime.UtcNow.Year, firstDayOfYear.Month, firstDayOfYear.Day);
            //If we are past the first day of the year, start with the current year. Otherwise, start with the previous year.
            DateTime yearStart = firstDayOfYear > TimeZoneUtils.ToLocalTime(user.ssTimeZone, DateTime.UtcNow) ? firstDayOfYear.AddYears(-1) : firstDayOfYear;
            // The end is one second before the next window starts, and both bounds are inclusive.
            // A StartDate that falls exactly on the next window's first instant therefore lands
            // only in that next window.
            DateTime yearEnd = yearStart.AddYears(1).AddSeconds(-1);
            int currentPosition = 0;
            // Each pass consumes one window and adds the number of plans it matched to i. The loop
            // stops once the matched total reaches the number of plans. A window with no plans
            // still produces a group with an empty list.
            while(i < planStatuses.Count)
            {
                // The window bounds are local times in the user's zone. They are converted to UTC
                // before being compared with StartDate.
                var yearPlanInformation = planStatuses.Where(o => o.StartDate >= TimeZoneUtils.ToUniversalTime(user.ssTimeZone, yearStart)
                         && o.StartDate <= TimeZoneUtils.ToUniversalTime(user.ssTimeZone, yearEnd)).ToList();
                var groupedYearPlanStatues = new List<LearningPlanStatus>();
                int lastLearner = -1;
                // Set the learner-specific information.
                foreach (var learningPlanStatus in yearPlanInformation)
                {
                    // Clear the name and picture URL for people that already have previous statuses
                    // in this year - we only want to show the name and picture once.
                    if (learningPlanStatus.LearnerID != lastLearner)
                    {
                        lastLearner = learningPlanStatus.LearnerID;
                        learningPlanStatus.PictureUrl = LegacyManagerAppModel.GetPictureUrl(learningPlanStatus.LearnerID);
                        currentPosition++;
                    }
                    else
                    {
                        learningPlanStatus.LearnerName = string.Empty;
                    }
                    groupedYearPlanStatues.Add(learningPlanStatus);
                }

                // Labeled
                string timeLabel;
                // When the year starts on January 1, every window is labelled like "StartedIn
                // 2024". Otherwise the first window reads "StartedSince" plus the start date.
                // Older windows use StartedBetweenXandY, formatted with the start and end dates.
                if (yearStart.Month == 1 && yearStart.Day == 1)
                {
                    timeLabel = $"{DataUtils.GetGlobalResource("StartedIn")} {yearStart.Year}";
                }
                else
                {
                    timeLabel = (yearCount == 0)
                        ? DataUtils.GetGlobalResource("StartedSince") + " " + DataUtils.GetShortMonthDateString(yearStart)
                        : string.Format(DataUtils.GetGlobalResource("StartedBetweenXandY"), DataUtils.GetShortMonthDateString(yearStart), DataUtils.GetShortMonthDateString(yearEnd));
                }
                var yearlyStatuses = new LearningPlanStatusesForYear { Year = yearStart.Year, TimeSpanLabel = timeLabel, PlanStatuses = groupedYearPlanStatues };
                yearlyLabeledStatuses.Add(yearlyStatuses);

                // Both bounds step back one year for the next, older window.
                yearStart = yearStart.AddYears(-1);
                yearEnd = yearEnd.AddYears(-1);
                yearCount++;
                i += yearPlanInformation.Count;
            }
            return yearlyLabeledStatuses;
        }

        #endregion

        /// <summary>
        /// Exports plan details for the manager chosen here rather than the filtered statuses
        /// above. employeeDepth maps to audienceID and direct-reports-only exactly as in the
        /// constructor.
        /// </summary>
        public static HttpResponseMessage Download(User user, int impersonateManagerId, int employeeDepth, int locationID, string learnerDepartment, string searchText)
        {
            int managerId;
            // impersonateManagerId counts only for administrators and only when positive. Every
            // other caller gets their own plans.
            if (UserRole.userIsAdministrator() && impersonateManagerId > 0)
            {
                managerId = impersonateManagerId;
            }
            else
            {
                managerId = user.ID;
            }

            int audienceID = employeeDepth > 0 ? employeeDepth : -1;

            // Only the first table of the export result goes into the workbook.
            var plans = new TrainingLearningPlans().GetLearningPlansManagerDetailForExport(managerId, employeeDepth == -3, locationID, audienceID, learnerDepartment, -1, searchText).Tables[0];

            var response = new HttpResponseMessage();

            // A single sheet named Plans. Listed columns come first in the given order, ID and
            // helper columns are hidden, and rows whose Record Type is Course or Credit are marked
            // for collapsing.
            SheetData[] sheets = new SheetData[]
            {
                new SheetData
                {
                    Name = "Plans", 
                    Table = plans,
                    ColumnOrder = new [] { "Record Type", "Learner Name", "LP Name", "LP Status", "LP % Complete", "Period Start Date", "Period Deadline", "LP Date Enrolled", "LP Completion Date", "Course Title", "Course Completion Status", "Course Score", "Credit Name", "Credits Awarded", "Credits Remaining"},
                    ColumnsToHide = new [] { "LearningPlanID", "TrainingCourseID", "CreditID", "LearnerID", "TimeZoneID", "RowTypeID", "Deadline Type", "Deadline Label", "Credits Required", "Credit % Complete", "Credit Completion Date", "Course Prefix", "Course Number", "Course Completion Date"},
                    RowsToCollapse = new []
                    {
                        new RowCollapseCriteria
                        {
                            ColumnName = "Record Type", 
                            Values = new [] { "Course", "Credit" }
                        }
                    }
                }
            };
            return Excel.Download(response, sheets, "Plans.xlsx");
        }
    }
}
