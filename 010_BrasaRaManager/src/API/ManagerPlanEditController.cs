/*
 * Serves editing of an existing learning plan and the course pickers the editor uses. Get builds
 * the edit model, and UpdatePlan saves one learner's plan and returns an UpdateReview.
 * DuplicateChanges applies the edit to further plans and returns a notification preview, while
 * GetUpdateNotificationPreview and SendNotifications build and send plan-updated notices.
 * GetCourseSelect and GetCourseSelectForDropdown return course {id, text} pairs for the given
 * employees.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.Manager.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Web.Http;


namespace BrasaRa.Manager.API
{
    [CamelCasingOptOut]
    public class ManagerPlanEditController : _ApiControllerBase
    {
        [HttpGetAttribute]
        public ManagerPlanEditModel Get(int depth, int location, int id = -1)
        {
            var myAuthUserId = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");



            return new ManagerPlanEditModel(currentUser, myAuthUserId, depth, location, id);
        }

        [HttpGetAttribute]
        [HttpPostAttribute]
        public ManagerPlanEditModel.UpdateReview UpdatePlan(ManagerPlanEditModel.PlanToUpdate plan)
        {
            // The ManagerID from the client is replaced by the session user's ID, and that ID is
            // what Update receives.
            plan.ManagerID = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");


            return ManagerPlanEditModel.Update(currentUser, plan.ManagerID, plan.LearnerID, plan.ID, plan.Name, plan.StartDateStringLocalizedToPlan, plan.DeadlineDateStringLocalizedToPlan, plan.Courses);
        }


        [HttpGetAttribute]
        [HttpPostAttribute]
        public ManagerPlanNotificationsModel.NotificationPreview DuplicateChanges(ManagerPlanEditModel.DuplicateUpdates plans)
        {
            plans.ManagerID = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            // Every field of the posted DuplicateUpdates is unpacked into separate arguments; only
            // ManagerID comes from the session.
            return ManagerPlanEditModel.DuplicateChanges(currentUser, plans.ManagerID, plans.ID, plans.Name, plans.NewStartDateStringLocalizedToPlan, plans.NewDeadlineStringLocalizedToPlan, plans.Courses, plans.DuplicatePlans, plans.ChangeSummary);
        }

        [HttpGetAttribute]
        [HttpPostAttribute]
        public ManagerPlanNotificationsModel.NotificationPreview GetUpdateNotificationPreview(ManagerPlanEditModel.UpdateNotificationInfo notificationInfo)
        {
            notificationInfo.ManagerID = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            // A single plan is wrapped in a list because GetNotificationPreview takes plan IDs as
            // a list; the notice type is fixed to PlanUpdated.
            var planIDs = new List<int>() { notificationInfo.PlanID };
            return ManagerPlanNotificationsModel.GetNotificationPreview(notificationInfo.ManagerID, planIDs, TrainingLearningPlans.NotificationTypes.PlanUpdated, notificationInfo.ChangeSummary, null);

        }

        [HttpPostAttribute]
        public void SendNotifications(ManagerPlanNotificationsModel.NotificationPreview notificationPreview)
        {
            notificationPreview.ManagerID = User.GetCurrentUser(currentUserOnly: true).ID;

            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager functions ");

            ManagerPlanNotificationsModel.SendNotifications(currentUser, notificationPreview);
        }



        /// <summary>
        /// Filter strings default to "0", which means no filter; tags and sponsors are
        /// comma-separated ID lists, for example tags "3,7".
        /// </summary>
        [HttpGetAttribute]
        public IEnumerable GetCourseSelect(string employees, string courseTypes = "0", string sponsors = "0", string tags = "0", string searchText = "", int pageSize = 40, int page = 1)
        {
            if (searchText == null)
                searchText = "";

            // courseTypes "1" selects classroom courses and "2" online ones; any other value,
            // including "0", searches all types.
            TrainingCourses.TrainingCourseTypes typesToSearch = TrainingCourses.TrainingCourseTypes.All;
            if (courseTypes == "1")
                typesToSearch = TrainingCourses.TrainingCourseTypes.ClassroomLocation;
            else if (courseTypes == "2")
                typesToSearch = TrainingCourses.TrainingCourseTypes.OnlineClass;

            // Asks for page 0 with int.MaxValue records, so the whole match set comes back in one
            // call.
            int pageIndex = 0;
            int pageRecords = int.MaxValue;


            // Each row becomes an {id, text} pair with the ID kept as a string, which is why the
            // filters below cast it back and convert it to an int.
            IEnumerable<dynamic> courses = (from DataRow row in new TrainingCourses().GetPage(pageIndex, pageRecords, searchText, typesToSearch, true, employees, true, true).Tables[0].Rows
                                            select new { id = row["ID"].ToString(), text = row["CourseTitle"].ToString() }).ToList();


            // A course stays if any of its tag IDs, as a string, equals an entry in the list.
            // Matching is exact, so "3, 7" looks for " 7". Each course costs one tag lookup.
            if (tags != "0" && tags != null)
            {

                var tagsList = tags.Split(',').ToList();
                courses = courses.Where((c) =>
                {
                    return Tags.RetrieveAllForTrainingCourse(((string)c.id).ToInt(), false, false).Any((t) => (tagsList.Contains(t.ID.ToString())));
                }).ToList();
            }

            if (sponsors != "0" && sponsors != null)
            {
                var sponsorsList = sponsors.Split(',').ToList();

                // Same idea for sponsors: a course stays if any of its departments' DepartmentID
                // appears in the list, with one department query per course.
                courses = courses.Where((c) =>
                {
                    return (from DataRow d in new Departments().RetrieveAllForTrainingCourse(((string)c.id).ToInt(), true).Tables[0].AsEnumerable().ToList()
                            select d).Any((d) => (sponsorsList.Contains(d["DepartmentID"].ToString())));
                }).ToList();
            }


            // The filters run one after the other, so when both are given a course must pass both
            // the tag filter and the sponsor filter.
            return courses;
        }

        /// <summary>
        /// Dropdown variant: the first page of at most recordLimit courses of all types for the
        /// given users, with no tag or sponsor filtering.
        /// </summary>
        [HttpGetAttribute]
        public IEnumerable GetCourseSelectForDropdown(string userIDs, string search, int recordLimit)
        {
            IEnumerable<dynamic> courses = (from DataRow row in new TrainingCourses().GetPage(0, recordLimit, search, TrainingCourses.TrainingCourseTypes.All, true, userIDs, true, true).Tables[0].Rows
                                            select new { id = row["ID"].ToString(), text = row["CourseTitle"].ToString() }).ToList();

            return courses;
        }

    }

}
