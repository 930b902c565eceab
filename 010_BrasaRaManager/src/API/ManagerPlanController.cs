/*
 * Serves a manager's view of one learning plan and small edits to it. Get and Download build or
 * export ManagerPlanModel data for managers and administrators, and RemoveUser detaches a learner.
 * DropCourse and AddCourse change the courses of a personal plan owned by its creator, and
 * GetCoursesNotInPlan lists the learner courses the plan lacks. GetLearningPlanDetails reuses the
 * learner-side plan controller.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using BrasaRa.Manager.Models;
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Web.Http;

namespace BrasaRa.Manager.API
{
    public class ManagerPlanController : _ApiControllerBase
    {
        [HttpGetAttribute]
        public ManagerPlanModel Get(int id, int manager = -1, int depth = -1, int location = -1, string searchtext = "")
        {
            // The manager query argument is replaced by the caller's own ID, so a value sent by
            // the client does not reach the model.
            manager = User.GetCurrentUser(currentUserOnly: true).ID;
            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager ");

            if (manager == -1)
                manager = currentUser.ID;

            // Same search handling as the credit endpoints: null becomes empty, and single quotes
            // are doubled.
            if (searchtext == null)
                searchtext = string.Empty;


            return new ManagerPlanModel(currentUser, id, manager, depth, location, searchtext.Replace("'", "''"));
        }

        /// <summary>
        /// Request body for RemoveUser: the plan, and the learner to take off it.
        /// </summary>
        public class RemoveUserParams
        {
            public int PlanID;
            public int LearnerID;
        }

        [HttpPostAttribute]
        public void RemoveUser(RemoveUserParams p)
        {
            ManagerPlanModel.RemoveUser(p.PlanID, p.LearnerID);
        }


        [HttpGetAttribute]
        public void DropCourse(int lpID, int tcID)
        {
            int userID = User.CurrentUserID;

            var lp = new TrainingLearningPlan();
            if (!lp.Retrieve(lpID))
            {
                throw new Exception("The specified learning plan does not exist.");
            }

            // Only personal plans qualify, and only when their creator matches either the plan's
            // CurrentUserID or the requesting user; anything else falls through to the
            // SecurityException below.
            if (lp.IsPersonal && (lp.UserIDCreatedBy == lp.CurrentUserID || lp.UserIDCreatedBy == userID))
            {
                // The course ID is checked only after ownership, so a caller who is not the owner
                // sees the permission error even when the ID is bad.
                if (tcID <= 0)
                    throw new Exception("The specified training course ID is not valid.");

                lp.RemoveTrainingCourse(tcID, 0);
                using (var context = Database.DataContext())
                {
                    // After removal, a refresh of this plan is queued for all users, inside a data
                    // context that is disposed right afterwards.
                    context.LearningPlans.EnqueueRefreshForAllUsers(lp.ID, context);
                }
                return;
            }

            throw new SecurityException("Permission denied because you did not create this learning plan.");
        }

        [HttpGetAttribute]
        public void AddCourse(int lpID, int tcID)
        {
            int userID = User.CurrentUserID;

            var lp = new TrainingLearningPlan();
            if (!lp.Retrieve(lpID))
            {
                throw new Exception("The specified learning plan does not exist.");
            }

            if (lp.IsPersonal && (lp.UserIDCreatedBy == lp.CurrentUserID || lp.UserIDCreatedBy == userID))
            {
                if (tcID <= 0)
                    throw new Exception("The specified training course ID is not valid.");

                lp.AddTrainingCourse(tcID, 0, -1d);
                return;
            }

            throw new SecurityException("Permission denied because you did not create this learning plan.");
        }

        [HttpGetAttribute]
        public System.Collections.Generic.List<object> GetCoursesNotInPlan(int lpID)
        {
            var lp = new TrainingLearningPlan();
            lp.Retrieve(lpID);

            // IDs of the courses already on the plan, read from the TrainingCourseID column of the
            // first table.
            var existingCourses = (from DataRow row in lp.RetrieveTrainingCourses().Tables[0].Rows select row["TrainingCourseID"].ToInt()).ToList();

            // Keeps each learner-visible course whose ID is not in that list, shaped as {text,
            // id}; a plan holding courses 4 and 9 gets every other course back.
            var allCourses = from DataRow row in new TrainingCourses().RetrieveListForLearner(true, false).Tables[0].Rows
                             where existingCourses.Contains(row["ID"].ToInt()) == false
                             select new
                             {
                                 text = row["fullname"].ToString(),
                                 id = row["ID"].ToInt()
                             };

            // Copied into a List<object> because the anonymous type can't be named in the return
            // type.
            return new System.Collections.Generic.List<object>(allCourses);
        }

        [HttpGetAttribute]
        public HttpResponseMessage Download(int id, int depth, int location, int statusID = -1, string searchText = "")
        {
            var myAuthUserId = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions");

            if (myAuthUserId == -1)
                myAuthUserId = currentUser.ID;

            if (searchText == null)
                searchText = string.Empty;


            // The export response comes entirely from ManagerPlanModel.Download; statusID defaults
            // to -1, and the search text is treated the same way as in Get.
            return ManagerPlanModel.Download(currentUser, id, myAuthUserId, depth, location, statusID, searchText.Replace("'", "''"));
        }

        [HttpGetAttribute]
        public object GetLearningPlanDetails(int learningPlanId, int userId)
        {
            // Delegates to a new LearnerPlanController, so the details come back in the
            // learner-side shape.
            return new LearnerPlanController().Get(learningPlanId, userId);
        }
    }
}
