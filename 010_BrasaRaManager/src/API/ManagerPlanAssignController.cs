/*
 * Drives assigning existing learning plans to employees. Get loads the screen model in "assign"
 * mode, and GetOptionDefaults and GetPlansForReview prepare the defaults and a review list.
 * AssignToPlans saves and returns a notification preview, and SendNotifications takes that same
 * preview type back to send it. Every action refuses callers who are neither administrators nor
 * managers, and the save and send actions stamp the caller's own ID as ManagerID on the incoming
 * object.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.Manager.Models;
using BrasaRa.Manager.Models.learningActivities;
using System.Collections.Generic;
using System.Security;
using System.Web.Http;

namespace BrasaRa.Manager.API
{
    [CamelCasingOptOut]
    public class ManagerPlanAssignController : _ApiControllerBase
    {
        [HttpGetAttribute]
        public ManagerPlanAssignModel Get(int depth, int location, int id = -1)
        {
            var myAuthUserId = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");



            // The "assign" mode string is what separates this screen from the copy controller,
            // which builds the same model with "copy".
            return new ManagerPlanAssignModel(currentUser, myAuthUserId, depth, location, id, "assign");
        }

        [HttpGetAttribute]
        public List<ManagerPlanAssignModel.PlanAssignment> GetPlansForReview(string employeeIDs, string planIDs, string startDateStringLocalizedToPlan,
            string deadlineType, string fixedDeadlineStringLocalizedToPlan, int plusDays, string customField)
        {
            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            return ManagerPlanAssignModel.GetPlansForReview(employeeIDs, planIDs, startDateStringLocalizedToPlan, deadlineType, fixedDeadlineStringLocalizedToPlan, plusDays, customField);
        }

        [HttpGetAttribute]
        public ManagerPlanAssignModel.OptionDefaults GetOptionDefaults(string planIDs)
        {
            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");


            return ManagerPlanAssignModel.GetOptionDefaults(planIDs, "assign");
        }


        [HttpPostAttribute]
        [HttpGetAttribute]
        public ManagerPlanNotificationsModel.NotificationPreview AssignToPlans(ManagerPlanAssignModel.AssignmentsToSave assignments)
        {
            // Replaces whatever ManagerID the client sent with the session user's ID, and does so
            // before the role check.
            assignments.ManagerID = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            return ManagerPlanAssignModel.AssignToPlans(currentUser, assignments);
        }


        [HttpPostAttribute]
        public void SendNotifications(ManagerPlanNotificationsModel.NotificationPreview notificationPreview)
        {
            // As in AssignToPlans, the preview's ManagerID is forced to the session user before
            // anything is sent.
            notificationPreview.ManagerID = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            ManagerPlanNotificationsModel.SendNotifications(currentUser, notificationPreview);

        }
    }
}
