/*
 * Backs the manager screen that assigns learning plans to employees. The constructor either
 * preloads one existing plan and removes its current enrollees from the employee list, or loads
 * all available plans plus the filter choices. GetPlansForReview expands the chosen plan and
 * employee ID strings into one PlanAssignment per pair for review. AssignToPlans saves such a
 * list: it copies a personal plan for each employee, or enrolls employees in a shared plan, then
 * builds a notification preview from the plan IDs that gained enrollments. The nested classes
 * carry these values between the calls.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.DataObjects.Models.Manager;
using static BrasaRa.DataObjects.TrainingLearningPlans;

#endregion

namespace BrasaRa.Manager.Models
{
    public class ManagerPlanAssignModel : ManagerPlanEditorModel
    {
        /// <summary>
        /// Holds the planID argument as given, so it stays -1, or any other value of 0 or less,
        /// when no single plan was requested.
        /// </summary>
        public int PlanID;
        public string PlanName;
        /// <summary>
        /// Stays empty unless the preloaded plan is personal, in which case it is the name from
        /// that plan's first enrollee row.
        /// </summary>
        public string PersonalPlanEmployeeName;
        /// <summary>
        /// Created with field defaults here; the constructor does not call GetOptionDefaults.
        /// </summary>
        public OptionDefaults PlanOptions;

        /// <summary>
        /// mode is only passed on to GetExistingPlan, where "copy" is the one value that lets a
        /// personal plan through; any other value, including the default "assign", makes a personal
        /// planID throw.
        /// </summary>
        public ManagerPlanAssignModel(User u, int manager, int depth, int location, int planID = -1, string mode = "assign")
        {
            // Initialize runs first; the branches below then read AvailableEmployees and
            // SelectedImpersonateManagerFilterValue from the base model.
            Initialize(u, manager, depth, location, planID);

            PlanID = planID;
            PlanName = String.Empty;
            PersonalPlanEmployeeName = string.Empty;
            PlanOptions = new OptionDefaults();
            
            // Any planID of 0 or less, including the default -1, takes the else branch.
            if (planID > 0)
            {
                // CASE: assign an existing plan to free Employee(s).  The plan needs to fill in the initial plan details,
                //  and filter out any Employees that are already enrolled from the available Employee list.
                var plan = new TrainingLearningPlan();
                
                // A missing plan stops construction with an exception before any list is changed.
                if (!plan.Retrieve(planID))
                    throw new Exception("The requested plan does not exist");

                // GetExistingPlan returns exactly one entry or throws, which is why index 0 is
                // read directly below.
                AvailablePlans = GetExistingPlan(planID, mode);
                PlanName = AvailablePlans[0].Name;
                PersonalPlanEmployeeName = AvailablePlans[0].LearnerName;

                // The UserID column of the first table in the returned DataSet gives the IDs of
                // employees already in the plan.
                var enrolleeIds = plan
                    .RetrieveAllEnrolleeIDs(false)
                    .Tables[0].AsEnumerable()
                    .Select(row => row["UserID"].ToInt())
                    .ToList();
                // Example: available employees 4, 7 and 9, with 7 already enrolled, leaves 4 and 9
                // to choose from.
                var result = AvailableEmployees
                    .Where(employee => !enrolleeIds.Contains(employee.ID))
                    .ToList();
                AvailableEmployees = result;
            }
            else
            {
                // With no plan preselected, every plan under the impersonated-manager filter is
                // offered, with no narrowing by type, deadline or creator.
                AvailablePlans = GetAvailablePlans(SelectedImpersonateManagerFilterValue, LearningPlanTypes.All, LearningPlanActivityDeadlineTypes.All, LearningPlanActivityCreatedByTypes.All);
            
                // Each filter list pairs a numeric id with a label localized from global resources
                // and a filterType tag.
                PlanTypes = new List<LegacyManagerAppModel.Filter>()
                {
                    new LegacyManagerAppModel.Filter() { id = 0, name = DataUtils.GetGlobalResource("All"), filterType = "lpType" },
                    new LegacyManagerAppModel.Filter() { id = 1, name = DataUtils.GetGlobalResource("Group"), filterType = "lpType" },
                    new LegacyManagerAppModel.Filter() { id = 2, name = DataUtils.GetGlobalResource("Personal"), filterType = "lpType" }
                };
                
                PlanDeadlines = new List<LegacyManagerAppModel.Filter>()
                {
                    new LegacyManagerAppModel.Filter() { id = 0, name = DataUtils.GetGlobalResource("All"), filterType = "lpDeadline" },
                    new LegacyManagerAppModel.Filter() { id = 1, name = DataUtils.GetGlobalResource("RecentDeadlines"), filterType = "lpDeadline" },
                    new LegacyManagerAppModel.Filter() { id = 2, name = DataUtils.GetGlobalResource("UpcomingDeadlines"), filterType = "lpDeadline" }
                };
                // The ids in this list go 0, 2, 3 and skip 1, so any code that matches on them
                // must use these exact values.
                PlanCreatedBy = new List<LegacyManagerAppModel.Filter>()
                {
                    new LegacyManagerAppModel.Filter() { id = 0, name = DataUtils.GetGlobalResource("Anyone"), filterType = "lpDeadline" },
                    new LegacyManagerAppModel.Filter() { id = 2, name = DataUtils.GetGlobalResource("Me"), filterType = "lpDeadline" },
                    new LegacyManagerAppModel.Filter() { id = 3, name = DataUtils.GetGlobalResource("SomeoneElse"), filterType = "lpDeadline" }
                };
            }
        }
        
        /// <summary>
        /// Returns the same defaults on every call: no deadline, and empty default start and
        /// deadline strings.
        /// </summary>
        public static OptionDefaults GetOptionDefaults(string planIDsString, string mode)
        {
            return new OptionDefaults()
            {
                DefaultDeadlineDateStringLocalizedToPlan = "",
                DefaultStartDateStringLocalizedToPlan = "",
                NoDeadline = true
            };
        }

        public static List<AvailablePlan> GetExistingPlan(int planID, string mode)
        {
            var plan = new TrainingLearningPlan();

            if (!plan.Retrieve(planID))
                throw new Exception("The requested plan does not exist");
            // A personal plan passes only in mode "copy"; any other mode throws.
            if (plan.IsPersonal && mode != "copy")
                throw new Exception("You cannot assign a new user to a personal plan");
            
            var learnerName = string.Empty;

            // The learner name is read from the first row of the enrollee table, so a personal
            // plan needs at least one enrollee row or Rows[0] throws.
            if (plan.IsPersonal)
                learnerName = plan.RetrieveAllEnrollees(null).Tables[0].Rows[0]["LearnerName"].ToString();

            // The single entry is marked Selected so the caller can treat it as already chosen in
            // the plan list.
            return new List<AvailablePlan>()
            {
                new AvailablePlan()
                {
                    ID = plan.ID,
                    Name = plan.Name,
                    LearnerName = learnerName,
                    IsPersonal = plan.IsPersonal,
                    Selected = true
                }
            };
        }

        /// <summary>
        /// Builds the cross product of plans and employees. With plans 5 and 8 and three employees,
        /// six assignments come back, all of plan 5 first and then plan 8. Dates come from each
        /// employee as returned by GetEmployeesForReview, so an employee gets the same dates in
        /// every plan.
        /// </summary>
        public static List<PlanAssignment> GetPlansForReview(string employeeIDsString, string planIDsString, string startDateStringLocalizedToPlan, string deadlineType, string deadlineDateStringLocalizedToPlan, int plusDays, string customFieldID)
        {
            var availableEmployees = GetEmployeesForReview(employeeIDsString, startDateStringLocalizedToPlan, deadlineType, deadlineDateStringLocalizedToPlan, plusDays, customFieldID);
            var result = new List<PlanAssignment>();
            
            // Plan IDs that fail to load are dropped by GetSelectedPlans, so they yield no rows.
            foreach (var availablePlan in GetSelectedPlans(planIDsString))
            {
                var existingPlan = new TrainingLearningPlan();
                
                existingPlan.Retrieve(availablePlan.ID);
                
                foreach (var employee in availableEmployees)
                {
                    var assignment = new PlanAssignment()
                    {
                        PlanID = availablePlan.ID,
                        PlanName = availablePlan.Name,
                        EmployeeID = employee.ID,
                        EmployeeName = employee.FullName,
                        StartDateStringLocalizedToPlan = employee.StartDateStringLocalizedToPlan,
                        DeadlineDateStringLocalizedToPlan = employee.DeadlineDateStringLocalizedToPlan,
                        IsPersonal = availablePlan.IsPersonal
                    };
                    result.Add(assignment);
                }
            }
            return result;
        }

        public static ManagerPlanNotificationsModel.NotificationPreview AssignToPlans(User u, AssignmentsToSave assignments)
        {   
            // NOTE: this method is responsible for dealing with selected Plans (Learning Plans) and selected Employees.
            //  The enrollment data for each Plan-Employee combo are included in each PlanAssignment.
            var existingPlan = new TrainingLearningPlan();
            // existingPlanID records which plan is loaded in existingPlan. The plan is reloaded
            // only when consecutive assignments switch plan ID, so input grouped by plan, as
            // GetPlansForReview produces, loads each plan once.
            var existingPlanID = 0;
            // Collects the plan IDs to notify about: the copy's ID for each personal plan, or a
            // shared plan's ID once, however many employees joined it.
            var enrollmentHistory = new List<int>();

            foreach (var planAssignment in assignments.Assignments)
            {
                // Dates must use the fixed format "MMM d, yyyy" in invariant culture; any other
                // format makes ParseExact throw a FormatException, and a blank string means no
                // date.
                DateTime? startDateTimePlanTime = !String.IsNullOrWhiteSpace(planAssignment.StartDateStringLocalizedToPlan) ? DateTime.ParseExact(planAssignment.StartDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture) : (DateTime?)null;
                // The deadline moves from midnight to 23:59:59 of the same day, so the whole
                // deadline day counts.
                DateTime? deadlineDateTimePlanTime = !String.IsNullOrWhiteSpace(planAssignment.DeadlineDateStringLocalizedToPlan) ? DateTime.ParseExact(planAssignment.DeadlineDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture).AddHours(23).AddMinutes(59).AddSeconds(59) : (DateTime?)null;
                
                var planID = planAssignment.PlanID.ToInt();
                
                if (existingPlanID != planID)
                {
                    existingPlan.Retrieve(planID);
                    existingPlanID = existingPlan.ID;
                }

                // A personal plan is never enrolled into directly. Each employee gets a fresh copy
                // with the dates and enrollment notifications on, and the log records the copy's
                // ID.
                if (existingPlan.IsPersonal)
                {
                    var copiedPlan = existingPlan.CopyPersonalLearningPlan(planAssignment.EmployeeID, existingPlan.Name, false, deadlineDateTimePlanTime, startDateTimePlanTime, sendEnrollmentNotifications: true);
                    new ActivityLog().AddLogEntry(assignments.ManagerID, copiedPlan.ID, null, ActivityLog.ActivityTypeID.UserAssignedFreePlan, planAssignment.EmployeeID, existingPlan.Name);
                    enrollmentHistory.Add(copiedPlan.ID);
                }
                else //is not personal
                {
                    //REGULAR ASSIGN CODE
                    var enrollmentInfo = new TrainingLearningPlanEnrolledUser(existingPlan, planAssignment.EmployeeID);
                    // Whether an enrollment row already exists for this employee decides between
                    // creating one and only updating its dates.
                    var alreadyEnrolled = enrollmentInfo.Retrieve();

                    if (!alreadyEnrolled)
                    {
                        // The new row is marked as created by the manager in ManagerID, and
                        // notification is left pending only if the plan sends enrollment
                        // notifications.
                        enrollmentInfo.AddNew();
                        enrollmentInfo.SelfEnrolled = false;
                        enrollmentInfo.PendingEnrollmentNotification = existingPlan.SendEnrollmentNotifications;
                        enrollmentInfo.CreatedByManager = true;
                        enrollmentInfo.UserIDCreatedBy = assignments.ManagerID;
                        enrollmentInfo.AssignInitialDeadlineAndStartDate(deadlineDateTimePlanTime, startDateTimePlanTime);
                        enrollmentInfo.Save();
                        new ActivityLog().AddLogEntry(assignments.ManagerID, existingPlan.ID, planAssignment.EmployeeID, ActivityLog.ActivityTypeID.UserAssignedPlan, planAssignment.EmployeeID, existingPlan.Name);

                        // Each shared plan ID is kept once; three employees added to plan 5 leave
                        // a single 5.
                        if (!enrollmentHistory.Contains(planID))
                            enrollmentHistory.Add(planID);
                    }
                    else
                    {
                        // If the Employee is already enrolled in the plan, this should be treated like an edit, not an assign; hence updating only.
                        var enrollmentTmp = new TrainingLearningPlanEnrolledUser(existingPlan.ID, planAssignment.EmployeeID);

                        // An already enrolled employee only gets new dates, with no log entry and
                        // no history entry, so the loop adds no plan ID for them.
                        enrollmentTmp.Retrieve();
                        enrollmentTmp.AssignInitialDeadlineAndStartDate(deadlineDateTimePlanTime, startDateTimePlanTime);
                        enrollmentTmp.Save();
                    }
                }
            }
            
            // The preview gets the employee ID of every assignment, including the ones that were
            // only updated, together with the plan IDs collected above.
            return ManagerPlanNotificationsModel.GetNotificationPreview(assignments.ManagerID, enrollmentHistory, TrainingLearningPlans.NotificationTypes.All, null, assignments.Assignments.Select(a => a.EmployeeID).ToList());
        }

        private static IEnumerable<AvailablePlan> GetSelectedPlans(string planIDsString)
        {
            var result = new List<AvailablePlan>();
            
            // The string is split on commas and each piece goes through ToInt. IDs that do not
            // retrieve a plan are skipped, and repeated IDs give repeated entries, kept in input
            // order.
            foreach (var plan in planIDsString.Split(','))
            {
                var trainingLearningPlan = new TrainingLearningPlan();
                if (trainingLearningPlan.Retrieve(plan.ToInt()))
                {
                    var availablePlan = new AvailablePlan()
                    {
                        ID = trainingLearningPlan.ID,
                        Name = trainingLearningPlan.Name,
                        IsPersonal = trainingLearningPlan.IsPersonal
                    };
                    result.Add(availablePlan);
                }
            }
            return result;
        }

        /// <summary>
        /// Default date settings for the assign form; GetOptionDefaults pairs NoDeadline true with
        /// empty date strings.
        /// </summary>
        public class OptionDefaults
        {
            public bool NoDeadline;
            public string DefaultStartDateStringLocalizedToPlan;
            public string DefaultDeadlineDateStringLocalizedToPlan;
        }
        
        public class AssignmentsToSave
        {
            /// <summary>
            /// ManagerID is recorded as creator and log actor for every assignment, and it is the
            /// manager for the notification preview.
            /// </summary>
            public int ManagerID;
            public List<PlanAssignment> Assignments;
        }

        /// <summary>
        /// One plan-employee pair. AssignToPlans expects its date strings to be blank or in "MMM d,
        /// yyyy" form.
        /// </summary>
        public class PlanAssignment
        {
            public int PlanID;
            public string PlanName;
            public int EmployeeID;
            public string EmployeeName;
            public string StartDateStringLocalizedToPlan;
            public string DeadlineDateStringLocalizedToPlan;
            public bool IsPersonal; //for do not clear field logic when clicking ROBA button (PER-107)
        }
    }
}
