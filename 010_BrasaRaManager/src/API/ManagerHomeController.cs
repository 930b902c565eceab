/*
 * Feeds the manager home page. Get returns the whole model, while Schedules and Activities return
 * paged, filtered lists of learner registrations and learning activities. The two list actions
 * share the same gate, which refuses callers who are neither administrators nor managers. They
 * also share the same translation of the signed depth argument into a LearningActivity.Depth scope
 * plus an ID, before everything is handed to static ManagerHomeModel methods.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.Manager.Models;
using System;
using System.Collections.Generic;
using System.Security;
using System.Web.Http;

namespace BrasaRa.Manager.API
{
    public class ManagerHomeController : _ApiControllerBase
    {
        [HttpGetAttribute]
        public ManagerHomeModel Get()
        {
            return ManagerHomeModel.Get();
        }


        [HttpGetAttribute]
        public ManagerHomeModel.LearnerRegistrations Schedules(
            int location = 0,
            int depth = 0,
            string searchText = "",
            int page = 1,
            int pageSize = 20,
            bool employeeScheduleShowPriorDate = false,
            string employeeScheduleCurrentTimelineDate = "")
        {

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager dashboard");


            // The sign picks the scope: negative means MyEmployees, zero means Location, positive
            // means Team. For example, depth -42 gives MyEmployees with depthID 42, and depth 3
            // gives Team with depthID 0.
            var d = (depth < 0) ? LearningActivity.Depth.MyEmployees : ((depth == 0) ? LearningActivity.Depth.Location : LearningActivity.Depth.Team);
            // Only the MyEmployees scope carries an ID, recovered by flipping the sign; the other
            // scopes send 0.
            var depthID = (d == LearningActivity.Depth.MyEmployees) ? depth * -1 : 0;


            return ManagerHomeModel.GetEvents(d, depthID, location, searchText, page, pageSize, employeeScheduleShowPriorDate, employeeScheduleCurrentTimelineDate);
        }

        [HttpGetAttribute]
        public IEnumerable<LearningActivity> Activities(
            DateTime startDate,
            DateTime endDate,
            int location = 0,
            int depth = 0,
            string searchText = "",
            int page = 1,
            int pageSize = 20)
        {
            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager dashboard");

            var d = (depth < 0) ? LearningActivity.Depth.MyEmployees : ((depth == 0) ? LearningActivity.Depth.Location : LearningActivity.Depth.Team);
            var depthID = (d == LearningActivity.Depth.MyEmployees) ? depth * -1 : 0;


            return ManagerHomeModel.GetLearningActivities(startDate, endDate, d, depthID, location, searchText, page, pageSize);
        }
    }
}
