/*
 * Builds the data behind a manager's learning-plan editor. Initialize records the chosen manager,
 * depth and location filter values, creates the Framework instance kept in ss, then fills the
 * custom-field labels, a default deadline and plan name, the employees under the manager, and the
 * department, audience and tag filter lists. GetDefaultLearningPlanName reads ss, so it has to run
 * after ss is assigned. The static helpers serve later requests: GetAvailablePlans lists plans the
 * manager can assign, and GetEmployeesForReview turns posted employee IDs and date settings into
 * per-employee start and deadline strings. Dates move between client and server as "MMM d, yyyy"
 * strings in the invariant culture.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.WebComponents;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using static BrasaRa.DataObjects.TrainingLearningPlans;

namespace BrasaRa.Manager.Models
{
    public class ManagerPlanEditorModel : LegacyManagerAppModel
    {
        public PlanToSave Plan;
        /// <summary>
        /// Despite its name, this is formatted with the invariant culture in "MMM d, yyyy", which
        /// is the same format GetEmployeesForReview later parses with ParseExact.
        /// </summary>
        public string ProposedDeadlineDateStringLocalizedToPlan;
        public string ProposedNameForNewLearningPlan;
        /// <summary>
        /// After Initialize this list is never empty: if no employee matches, it holds one
        /// placeholder row with ID -1 carrying a localized message as its name.
        /// </summary>
        public List<Employee> AvailableEmployees;
        public List<AvailablePlan> AvailablePlans;
        public List<CustomField> CustomFields;
        public ManagerPlanAssignModel.AssignmentsToSave Assignments;
        public ManagerPlanNotificationsModel.NotificationPreview NotificationsPreview;

        public List<Filter> PlanTypes;
        public List<Filter> PlanDeadlines;
        public List<Filter> PlanCreatedBy;
        /// <summary>
        /// AudienceFilters, SponsorFilters and TagFilters are filled by PopulateFilters, one from
        /// each result table.
        /// </summary>
        public List<Filter> AudienceFilters;
        public List<Filter> SponsorFilters;
        public List<Filter> TagFilters;

        /// <summary>
        /// Assigned in Initialize; GetDefaultLearningPlanName reads ss.users and ss.configuration
        /// through it, so it must not be called before Initialize.
        /// </summary>
        protected Framework ss;

        /// <summary>
        /// A manager value of -1 means the signed-in user u acts as the manager. A depth of -3
        /// turns on the direct-reports-only flag when employees are fetched.
        /// </summary>
        protected void Initialize(User u, int manager, int depth, int location, int planID = -1)
        {
            SelectedImpersonateManagerFilterValue = manager == -1 ? u.ID : manager;
            SelectedDepthOfInterestFilterValue = depth;
            SelectedLocationFilterValue = location;

            ss = new Framework();

            // A positive depth passes through unchanged. Zero or any negative depth, including -3,
            // becomes -1.
            int maxDepthOfInterest = depth > 0 ? depth : -1;

            CustomFields = GetCustomFieldNames(ss.configuration);
            ProposedDeadlineDateStringLocalizedToPlan = ss.configuration.LearningPlansDefaultDeadlineDate.ToString("MMM d, yyyy", CultureInfo.InvariantCulture);
            ProposedNameForNewLearningPlan = GetDefaultLearningPlanName(ss.configuration.LearningPlansDefaultDeadlineDate);
            // Location is passed as -1 and the search text is empty, so this lookup uses only the
            // manager and depth settings.
            AvailableEmployees = GetFilteredEmployees(SelectedImpersonateManagerFilterValue, SelectedDepthOfInterestFilterValue == -3, -1, maxDepthOfInterest, string.Empty);
            if (AvailableEmployees.Count == 0)
            {
                AvailableEmployees.Add(new Employee()
                {
                    ID = -1,
                    Email = string.Empty,
                    ManagerUserID = -1,
                    ManagerEmail = string.Empty,
                    FullName = DataUtils.GetGlobalResource("ThereAreNoAvailableEmployees")
                });
            }
            NotificationsPreview = new ManagerPlanNotificationsModel.NotificationPreview();
            // The filters are keyed to the current user from User.GetCurrentUser, not to u or to
            // the impersonated manager.
            var savedUser = User.GetCurrentUser(true);
            PopulateFilters(savedUser.ID, string.Empty);
        }

        /// <summary>
        /// Expects the result set to hold three tables in a fixed order: Department, Audience, then
        /// Tag. For each non-empty table only the first row's FilterType is checked, and a mismatch
        /// throws. An empty table leaves its list empty rather than null.
        /// </summary>
        private void PopulateFilters(int userID, string searchText)
        {
            DataSet retFilters = new DataSet();

            TrainingLearningPlans plans = new TrainingLearningPlans();

            retFilters = plans.RetrieveLearningPlanFiltersForLearner(userID, searchText, null, null, null);

            SponsorFilters = new List<Filter>();
            if (retFilters.Tables[0].Rows.Count > 0)
            {
                if (retFilters.Tables[0].Rows[0]["FilterType"].ToString() != "Department")
                {
                    throw new Exception("retrieved filter type is invalid");
                }
                SponsorFilters = retFilters.Tables[0].Rows.Cast<DataRow>().Select(row => new BrasaRa.DataObjects.Legacy.LegacyManagerAppModel.Filter
                {
                    id = row["ID"].ToInt(-1),
                    name = row["Name"].ToString(),
                }).ToList();
            }

            AudienceFilters = new List<Filter>();
            if (retFilters.Tables[1].Rows.Count > 0)
            {
                if (retFilters.Tables[1].Rows[0]["FilterType"].ToString() != "Audience")
                {
                    throw new Exception("retrieved filter type is invalid");
                }
                AudienceFilters = retFilters.Tables[1].Rows
                    .Cast<DataRow>()
                    .Where(row => row["ID"].ToInt(0) != -9999) //-9999 => Unclassified. This is system level and doesn't navigate through tblDepartments, so it's not a real Audience
                    .Select(row => new BrasaRa.DataObjects.Legacy.LegacyManagerAppModel.Filter
                    {
                        id = row["ID"].ToInt(-1),
                        name = row["Name"].ToString(),
                    }).ToList();
            }

            TagFilters = new List<Filter>();
            if (retFilters.Tables[2].Rows.Count > 0)
            {
                if (retFilters.Tables[2].Rows[0]["FilterType"].ToString() != "Tag")
                {
                    throw new Exception("retrieved filter type is invalid");
                }
                TagFilters = retFilters.Tables[2].Rows.Cast<DataRow>().Select(row => new BrasaRa.DataObjects.Legacy.LegacyManagerAppModel.Filter
                {
                    id = row["ID"].ToInt(-1),
                    name = row["Name"].ToString(),
                }).ToList();
            }
        }

        /// <summary>
        /// ID 0 is the hire date with a localized label, and IDs 1 to 10 take the configured labels
        /// for the custom person fields. These IDs match the string cases "0" to "10" in
        /// GetDeadlineDateForUser, so both places must change together.
        /// </summary>
        private static List<CustomField> GetCustomFieldNames(SystemConfiguration config)
        {
            return new List<CustomField>()
            {
                new CustomField { ID = 0, Name = DataUtils.GetGlobalResource("HireDate") },
                new CustomField { ID = 1, Name = config.LabelForCustomPersonField1 },
                new CustomField { ID = 2, Name = config.LabelForCustomPersonField2 },
                new CustomField { ID = 3, Name = config.LabelForCustomPersonField3 },
                new CustomField { ID = 4, Name = config.LabelForCustomPersonField4 },
                new CustomField { ID = 5, Name = config.LabelForCustomPersonField5 },
                new CustomField { ID = 6, Name = config.LabelForCustomPersonField6 },
                new CustomField { ID = 7, Name = config.LabelForCustomPersonField7 },
                new CustomField { ID = 8, Name = config.LabelForCustomPersonField8 },
                new CustomField { ID = 9, Name = config.LabelForCustomPersonField9 },
                new CustomField { ID = 10, Name = config.LabelForCustomPersonField10 },
            };
        }

        /// <summary>
        /// Asks for one page starting at 0 with a page size of 99999, ordered by first name, last
        /// name, then email. FullName joins the first and last name with a space, so "Ana" and
        /// "Silva" become "Ana Silva".
        /// </summary>
        private static List<Employee> GetFilteredEmployees(int managerID, bool includeDirectReportsOnly, int locationID, int audienceID, string searchText)
        {
            var users = new Users();
            var ds = users.GetPageOfEmployees(0,
                99999, 
                searchText, 
                managerID, 
                includeDirectReportsOnly, 
                false, 
                "U.FirstName ASC,  U.LastName ASC, U.eMail ASC", 
                locationID, 
                audienceID);

            return ds.Tables[0].Rows.Cast<DataRow>().Select(row => new Employee
            {
                ID = row["ID"].ToInt(-1),
                Email = row["eMail"].ToString(),
                ManagerUserID = row["ManagerUserID"].ToInt(-1),
                ManagerEmail = row["ManagerEmail"].ToString(),
                FullName = String.Format("{0} {1}", row["FirstName"], row["LastName"]),
            }).ToList();
        }

        /// <summary>
        /// Every returned plan starts unselected. Deadline is not set here, so it stays null.
        /// </summary>
        public static List<AvailablePlan> GetAvailablePlans(int managerID, LearningPlanTypes planType, LearningPlanActivityDeadlineTypes deadlineType, LearningPlanActivityCreatedByTypes createdByType)
        {
            TrainingLearningPlans lp = new TrainingLearningPlans();
            var ds = lp.GetManagerAssignable(createdByType, deadlineType, planType, managerID);

            return ds.Tables[0].Rows.Cast<DataRow>().Select(row => new AvailablePlan
            {
                ID = row["LearningPlanID"].ToInt(-1),
                Name = row["Name"].ToString(),
                LearnerName = row["LearnerName"].ToString(),
                IsPersonal = row["IsPersonal"].ToBool(false),
                Selected = false
            }).ToList();
        }

        /// <summary>
        /// The base name is read from configuration in the user's preferred language. A deadline
        /// other than December 31 gives a two-year name: a June 30 deadline in year Y fills
        /// ForXMinusY with Y-1 and Y. A December 31 deadline in year Y fills ForX with Y alone.
        /// </summary>
        protected string GetDefaultLearningPlanName(DateTime defaultDeadlineDate)
        {
            var CultureToUse = new CultureInfo(ss.users.user.PreferredLanguage);

            var newPlanBaseName = ss.configuration.GetSystemConfigurationValue("ManagerCreatedLearningPlanDefaultName", CultureToUse);
            return defaultDeadlineDate.Month != 12 || defaultDeadlineDate.Day != 31
                    ? string.Format(newPlanBaseName + " " + DataUtils.GetGlobalResource("ForXMinusY"), defaultDeadlineDate.Year - 1, defaultDeadlineDate.Year)
                    : string.Format(newPlanBaseName + " " + DataUtils.GetGlobalResource("ForX"), defaultDeadlineDate.Year);
        }

        /// <summary>
        /// employeeIDsString is a comma-separated list of user IDs. Non-blank date strings must
        /// match "MMM d, yyyy" in the invariant culture, or ParseExact throws before any user is
        /// looked up. A blank date becomes null and is returned as an empty string. deadlineType
        /// selects "fixed", "fromToday" or "custom"; any other value leaves every deadline empty.
        /// </summary>
        public static List<Employee> GetEmployeesForReview(string employeeIDsString, string startDateStringLocalizedToPlan, string deadlineType, string deadlineDateStringLocalizedToPlan, int plusDays, string customFieldID)
        {
            var startDateStringFormattedForServer = !string.IsNullOrWhiteSpace(startDateStringLocalizedToPlan)
                ? DateTime.ParseExact(startDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture)
                : (DateTime?)null;

            var deadlineDateStringFormattedForServer = !string.IsNullOrWhiteSpace(deadlineDateStringLocalizedToPlan)
                ? DateTime.ParseExact(deadlineDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture)
                : (DateTime?)null;

            var selectedEmployees = new List<Employee>();

            var employeeIDs = employeeIDsString.Split(',');
            // A fixed or fromToday deadline is computed once here and shared by every employee in
            // the loop below.
            DateTime? staticDeadlineUtc = null;
            if (deadlineType == "fixed")
            {
                try
                {
                    staticDeadlineUtc = deadlineDateStringFormattedForServer;
                }
                catch (Exception)
                {
                    throw new Exception("specified deadline date is invalid");
                }
            }
            else if (deadlineType == "fromToday")
            {
                // Moves to the day plusDays after today, then to the last second of that day. With
                // plusDays 5, today at midnight plus 6 days minus one second gives 23:59:59 on the
                // fifth day after today. The output keeps only the date part.
                var today = DateTime.Today;
                today = today.AddDays(plusDays);
                today = today.AddDays(1);
                staticDeadlineUtc = today.AddSeconds(-1);
            }
            foreach (var employeeID in employeeIDs)
            {
                var selectedUser = User.Get(employeeID.ToInt(-1), true);
                // Users whose Retrieved flag is false are skipped, so the result can be shorter
                // than the ID list.
                if (selectedUser.Retrieved)
                {
                    // For custom deadlines the shared value is overwritten for every user,
                    // including with null, so one user's date is never carried over to the next.
                    if (deadlineType == "custom")
                    {
                        staticDeadlineUtc = GetDeadlineDateForUser(selectedUser, customFieldID, plusDays);
                    }

                    selectedEmployees.Add(new Employee()
                    {
                        DeadlineDateStringLocalizedToPlan = staticDeadlineUtc != null ? staticDeadlineUtc.Value.ToString("MMM d, yyyy", CultureInfo.InvariantCulture) : "",
                        FullName = selectedUser.FullName,
                        Email = selectedUser.eMail,
                        ID = selectedUser.ID,
                        StartDateStringLocalizedToPlan = startDateStringFormattedForServer != null ? startDateStringFormattedForServer.Value.ToString("MMM d, yyyy", CultureInfo.InvariantCulture) : ""
                    });
                }
            }

            return selectedEmployees;
        }

        /// <summary>
        /// "0" takes the hire date, turned into a string, and "1" to "10" take the matching custom
        /// field value. Any other ID returns null, which shows up as an empty deadline string.
        /// </summary>
        private static DateTime? GetDeadlineDateForUser(User selectedUser, string customFieldID, int plusDays)
        {
            DateTime? retVal = null;
            switch (customFieldID)
            {
                case "0":
                    retVal= GetDeadlineDateWithOffset(selectedUser.DateHired.ToString(), plusDays);
                    break;
                case "1":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue1, plusDays);
                    break;
                case "2":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue2, plusDays);
                    break;
                case "3":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue3, plusDays);
                    break;
                case "4":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue4, plusDays);
                    break;
                case "5":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue5, plusDays);
                    break;
                case "6":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue6, plusDays);
                    break;
                case "7":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue7, plusDays);
                    break;
                case "8":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue8, plusDays);
                    break;
                case "9":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue9, plusDays);
                    break;
                case "10":
                    retVal = GetDeadlineDateWithOffset(selectedUser.CustomFieldValue10, plusDays);
                    break;
            }
            return retVal;
        }

        private static DateTime? GetDeadlineDateWithOffset(string customFieldValue, int offsetDays)
        {
            DateTime? deadlineDate = null;
            // A value that converts to DateTime.MinValue is treated as having no date and yields
            // null. Otherwise, for example, a start value plus 30 days gives the date 30 days
            // later at midnight.
            var customUserStartDate = customFieldValue.ToDateTime(DateTime.MinValue);
            if (customUserStartDate != DateTime.MinValue)
            {
                deadlineDate = customUserStartDate.AddDays(offsetDays).Date; //Strip off time since we add days and time gets changed to midnight
            }
            return deadlineDate;
        }

        /// <summary>
        /// The shape of a plan as posted back: the manager, the plan ID and name, and the chosen
        /// courses and employees.
        /// </summary>
        public class PlanToSave
        {
            public int ManagerID;
            public int ID;
            public string Name;
            public List<Course> SelectedCourses;
            public List<Employee> SelectedEmployees;
        }

        /// <summary>
        /// Used both for the employee picker and for the review rows from GetEmployeesForReview.
        /// Its date strings are either empty or in the invariant "MMM d, yyyy" format.
        /// </summary>
        public class Employee
        {
            public int ID;
            public string Email;
            public int ManagerUserID;
            public string ManagerEmail;
            public string FullName;
            public string StartDateStringLocalizedToPlan;
            public string DeadlineDateStringLocalizedToPlan;
            public bool Selected;
        }

        public class Course
        {
            public string Title;
            public int ID;
            public bool Selected;
        }

        /// <summary>
        /// One row from the manager-assignable plan list. Selected is the only field this model
        /// changes after loading.
        /// </summary>
        public class AvailablePlan
        {
            public int ID;
            public string Name;
            public string LearnerName;
            public DateTime? Deadline;
            public bool IsPersonal;
            public bool Selected;
        }

        /// <summary>
        /// ID is the key GetDeadlineDateForUser switches on, as a string, to choose which user
        /// value a custom deadline counts from.
        /// </summary>
        public class CustomField
        {
            public string Name;
            public int ID;
        }
    }
}
