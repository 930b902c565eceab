/*
 * Builds the learner's learning plans page. The constructor fills the sponsor, audience, tag and
 * status filter lists, loads the plan tiles matching the chosen filters, search text and status,
 * and counts the user's plan to-dos for the summary bar. Filter data arrives as three tables in a
 * fixed order, and the first row of each must carry the expected FilterType or construction
 * throws. Each tile gets a completion percent, department colors, and a deadline shown in the
 * user's time zone with the days left.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Learner.Models
{
    public class LearnerPlansModel
    {
        //Filters
        public List<FilterItem> AudienceFilters;
        public List<FilterItem> SponsorFilters;
        public List<FilterItem> TagFilters;
        public List<FilterItem> PlanStatusFilters;

        // Learning Plan Tiles
        public List<LearningPlan> LearningPlans;
        
        //Summary Bar
        public int PlansToDoCount;

        public LearnerPlansModel(List<int> sponsors, List<int> tags, List<int> audiences, String searchText, int status)
        {
            var user = User.GetCurrentUser();

            PopulateFilters(user.ID, searchText, sponsors, tags, audiences);

            LearningPlans = GetFilteredLearningPlans(user.ID, searchText, status, sponsors, audiences, tags);

            var plansToDo = LearnerToDoModel.GetPlanToDos(user);
            PlansToDoCount = plansToDo.Count();
        }

        private void PopulateFilters(int userID, string searchText, List<int> sponsors, List<int> tags, List<int> audiences)
        {
            var tlps = new TrainingLearningPlans();
            var Filters = tlps.RetrieveLearningPlanFiltersForLearner(userID, searchText, tags, audiences, sponsors);
            SponsorFilters = new List<FilterItem>();

            // Only the first row's FilterType is checked. An empty table leaves the sponsor list
            // empty instead of throwing.
            if (Filters.Tables[0].Rows.Count > 0)
            {
                if (Filters.Tables[0].Rows[0]["FilterType"].ToString() != "Department")
                    throw new Exception("retrieved filter type is invalid");

                SponsorFilters = Filters.Tables[0].Rows.Cast<DataRow>().Select(row => new FilterItem
                {
                    Id = row["ID"].ToInt(-1),
                    Text = row["Name"].ToString(),
                    Color = row["ColorCode"].ToString()
                }).ToList();
                
            }

            AudienceFilters = new List<FilterItem>();
            if (Filters.Tables[1].Rows.Count > 0)
            {
                if (Filters.Tables[1].Rows[0]["FilterType"].ToString() != "Audience")
                    throw new Exception("retrieved filter type is invalid");

                // Rows whose ID is -9999 are dropped. An ID that fails conversion reads as 0 in
                // this check and is kept, then stored as -1 below.
                AudienceFilters = Filters.Tables[1].Rows.Cast<DataRow>().Where(row => row["ID"].ToInt(0) != -9999).Select(row =>
                new FilterItem
                {
                    Id = row["ID"].ToInt(-1),
                    Text = row["Name"].ToString()
                }).ToList();
            }

            TagFilters = new List<FilterItem>();
            if (Filters.Tables[2].Rows.Count > 0)
            {
                if (Filters.Tables[2].Rows[0]["FilterType"].ToString() != "Tag")
                    throw new Exception("retrieved filter type is invalid");

                TagFilters = Filters.Tables[2].Rows.Cast<DataRow>().Select(row => new FilterItem
                {
                    Id = row["ID"].ToInt(-1),
                    Text = row["Name"].ToString()
                }).ToList();
            }

            // Status options are fixed in code with ids 1, 2 and 3, not loaded from the database.
            PlanStatusFilters = new List<FilterItem>
            {
                new FilterItem {Id = 1, Text = DataUtils.GetGlobalResource("NotStarted")},
                new FilterItem {Id = 2, Text = DataUtils.GetGlobalResource("Incomplete")},
                new FilterItem {Id = 3, Text = DataUtils.GetGlobalResource("Completed4")}
            };
        }

        public List<LearningPlan> GetFilteredLearningPlans(int userID, string searchText, int status, List<int> sponsors, List<int> audiences, List<int> tags)
        {
            var tlps = new TrainingLearningPlans();
            // The current-period name is looked up with the invariant culture, so the same text is
            // sent whatever the user's language is. The result is enumerated as DataRowView items.
            var results = tlps.RetrieveFilteredForUser(userID, sponsors, audiences, tags, DataUtils.GetGlobalResource("CurrentPeriod", System.Globalization.CultureInfo.InvariantCulture), searchText, status);
            var user = User.GetCurrentUser();

            return results.Cast<DataRowView>().Select(row => new LearningPlan
            {
                ID = row["ID"].ToInt(-1),
                Name = row["Name"].ToString(),
                IsPersonal = row["isPersonal"].ToBool(),
                IsEnrolled = row["IsEnrolled"].ToInt(0) == 1,
                SelfEnrolled = row["SelfEnrolled"].ToBool(),
                Category = row["Category"].ToString(),
                PercentComplete = row["PercentComplete"] != DBNull.Value ? row["PercentComplete"].ToInt(0) : new TrainingLearningPlanEnrolledUser(row["ID"].ToInt(-1), userID).PercentComplete(DateTime.UtcNow),
                Departments = row["DepartmentList"] != DBNull.Value ? GetDepartmentList(row["DepartmentList"].ToString()) : null,
                DeadlineDate = GetLocalizedDeadlineDateString(row["PeriodDeadlineDate"].ToNullableDateTime(), user.ssTimeZone, row["TimeZoneID"].ToInt(0)),
                DaysUntilDeadline = row["PeriodDeadlineDate"].ToNullableDateTime() != null ? Math.Floor((Convert.ToDateTime(row["PeriodDeadlineDate"]).AddSeconds(-1) - DateTime.UtcNow).TotalDays).ToNullableInt() : null
            }).ToList();
        }

        /// <summary>
        /// Expects entries of the form "id|color" joined by commas. For example, "4|red,7|blue"
        /// gives {4, red} and {7, blue}. An entry without '|' makes idAndStyle[1] throw an
        /// IndexOutOfRangeException.
        /// </summary>
        private static List<FilterItem> GetDepartmentList(string departmentList)
        {
            return departmentList.Split(',')
                .Select(dept => dept.Split('|'))
                .Select(idAndStyle => new FilterItem
                {
                    Id = idAndStyle[0].ToInt(),
                    Color = idAndStyle[1]
                }).ToList();
        }

        /// <summary>
        /// Passes the deadline through ToUniversalTime with the plan's time zone and then
        /// ToLocalTime with the user's time zone. It appends the user zone's abbreviation, which is
        /// computed from the unconverted deadline value. A null deadline gives an empty string.
        /// </summary>
        private static string GetLocalizedDeadlineDateString(DateTime? deadlineDate, SSTimeZone userTimeZone, int planTimeZoneId)
        {
            if (deadlineDate.HasValue)
                return DataUtils.GetShortMonthDateTimeString(deadlineDate.ToUniversalTime(SSTimeZone.Get(planTimeZoneId)).ToLocalTime(userTimeZone)) + " " + TimeZoneUtils.GetAbbreviation(userTimeZone, deadlineDate.Value);

            return "";
        }

        public class LearningPlan
        {
            public int ID;
            public string Name;
            public string Category;
            public bool IsPersonal;
            public bool IsEnrolled;
            public bool SelfEnrolled;
            public int PercentComplete;
            public List<FilterItem> Departments;
            public string DeadlineDate;
            public int? DaysUntilDeadline;
        }
    }
}
