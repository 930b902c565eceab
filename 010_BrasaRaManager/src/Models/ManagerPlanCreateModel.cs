#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Models.Manager;
using static BrasaRa.DataObjects.TrainingLearningPlans;

#endregion

namespace BrasaRa.Manager.Models
{
    public class ManagerPlanCreateModel : ManagerPlanEditorModel
    {
        public ManagerPlanCreateModel(User u, int manager, int depth, int location)
        {
            Initialize(u, manager, depth, location);
        }

        public static ManagerPlanNotificationsModel.NotificationPreview CreateNewPlan(User u, PlanToSave plan)
        {
            // NOTE:  the old plan w/ impersonation functionality would use SelectedImpersonateManagerFilterValue in place of u.ID.

            var impersonatedUser = u;
            // When acting for another manager, that manager's record supplies the time zone, the
            // creator ID and the preview owner. The activity log still records the signed-in user.
            if (u.ID != plan.ManagerID)
            {
                impersonatedUser = User.Get(plan.ManagerID, true);
                if (!impersonatedUser.Retrieved)
                    throw new Exception("Manager user record not found");
            }

            // Build a set of course ID's for SaveNewPersonalLearningPlan()
            var courseIDs = new int[plan.SelectedCourses.Count];
            var courseIndex = 0;

            foreach (var course in plan.SelectedCourses)
            {
                courseIDs[courseIndex++] = course.ID;
            }

            // NOTE: this method is also responsible for assigning the new personal plan to the selected Employees.  It will loop
            //  through the Employees and store the notification IDs for the ones that were created.
            var enrollmentHistory = new List<int>();

            // Every employee gets a separate personal plan built from the same course list. Each
            // new plan ID is collected for the preview.
            foreach (var employee in plan.SelectedEmployees)
            {
                DateTime? startDateTimePlanTime = !String.IsNullOrWhiteSpace(employee.StartDateStringLocalizedToPlan) ? DateTime.ParseExact(employee.StartDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture) : (DateTime?) null;
                // AddDays(1).AddSeconds(-1) moves a midnight date to 23:59:59 of the same day,
                // matching the deadline rule used when assigning.
                DateTime? deadlineDateTimePlanTime = !String.IsNullOrWhiteSpace(employee.DeadlineDateStringLocalizedToPlan) ? DateTime.ParseExact(employee.DeadlineDateStringLocalizedToPlan, "MMM d, yyyy", CultureInfo.InvariantCulture).AddDays(1).AddSeconds(-1) : (DateTime?) null;

                var newPersonalPlanID = new TrainingLearningPlans().SaveNewPersonalLearningPlan(plan.Name, startDateTimePlanTime, deadlineDateTimePlanTime, courseIDs, employee.ID, impersonatedUser.TimeZoneID, false, true, impersonatedUser.ID);
                new ActivityLog().AddLogEntry(u.ID, newPersonalPlanID, employee.ID, ActivityLog.ActivityTypeID.UserAssignedFreePlan, employee.ID, plan.Name);

                enrollmentHistory.Add(newPersonalPlanID);
            }

            // The preview is built under the acting manager's ID and is not narrowed to particular
            // employees.
            return ManagerPlanNotificationsModel.GetNotificationPreview(impersonatedUser.ID, enrollmentHistory, TrainingLearningPlans.NotificationTypes.All, null, null);
        }
    }
}
