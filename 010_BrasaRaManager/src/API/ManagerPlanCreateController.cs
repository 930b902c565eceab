/*
 * Drives creating a new learning plan for employees. Get builds the creation screen model, and
 * GetEmployeesForReview lists the chosen employees for review, with the start and deadline
 * options, through ManagerPlanEditorModel. CreateNewPlan saves and returns a notification preview,
 * and SendNotifications sends it. Every action refuses callers who are neither administrators nor
 * managers.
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
    public class ManagerPlanCreateController : _ApiControllerBase
    {
        [HttpGetAttribute]
        public ManagerPlanCreateModel Get(int depth, int location)
        {
            var myAuthUserId = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");



            return new ManagerPlanCreateModel(currentUser, myAuthUserId, depth, location);
        }

        /// <summary>
        /// The deadline arrives as deadlineType plus either a fixed date string or plusDays; all of
        /// these are passed through unchanged to ManagerPlanEditorModel.
        /// </summary>
        [HttpGetAttribute]
        public List<ManagerPlanEditorModel.Employee> GetEmployeesForReview(string employeeIDs, string startDateStringLocalizedToPlan, string deadlineType, string fixedDeadlineStringLocalizedToPlan, int plusDays, string customField)
        {
            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            return ManagerPlanEditorModel.GetEmployeesForReview(employeeIDs, startDateStringLocalizedToPlan, deadlineType, fixedDeadlineStringLocalizedToPlan, plusDays, customField);
        }



        [HttpGetAttribute]
        [HttpPostAttribute]
        public ManagerPlanNotificationsModel.NotificationPreview CreateNewPlan(ManagerPlanEditorModel.PlanToSave plan)
        {
            // ManagerID is taken from the session rather than from the client, before any check
            // runs.
            plan.ManagerID = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            // Besides the role gate, a non-administrator must match the plan's ManagerID;
            // administrators skip this comparison.
            if (!UserRole.userIsAdministrator() && currentUser.ID != plan.ManagerID)
                throw new SecurityException("You may not impersonate another manager ");


            // The returned preview is what SendNotifications later takes back.
            return ManagerPlanCreateModel.CreateNewPlan(currentUser, plan);
        }


        [HttpPostAttribute]
        public void SendNotifications(ManagerPlanNotificationsModel.NotificationPreview notificationPreview)
        {
            // The preview's ManagerID is reset to the session user before sending.
            notificationPreview.ManagerID = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            ManagerPlanNotificationsModel.SendNotifications(currentUser, notificationPreview);

        }
    }
}
