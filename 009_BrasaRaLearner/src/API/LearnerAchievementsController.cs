/*
 * Serves a learner's achievement data over Web API: a profile summary, paged course, plan, event
 * and credit lists, and a download. Each action first resolves the target user through GetUser,
 * where an id of 0 means the signed-in user. It then runs CheckPermission before handing off to
 * the model or User methods, so that pair must stay ahead of any data access.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
{
    public class LearnerAchievementsController : _ApiControllerBase
    {
        [HttpGet]
        public LearnerAchievementsModel Get(int id = 0)
        {
            var user = GetUser(id);
            CheckPermission(user);
            // Viewing the summary records a visited-achievements badge for the viewed user,
            // stamped in UTC.
            new LearningSiteOnboarding().AddUserBadge(user.ID, LearningSiteOnboarding.BadgeID.VisitedYourAchievements, System.DateTime.UtcNow);
            return new LearnerAchievementsModel(user);
        }

        [HttpGet]
        public List<User.UserCourse> Courses(int id = 0, int page = 1, [FromUri]List<int> types = null, string searchText = "", string sort = "c", string order = "desc", int status = 2)
        {
            var user = GetUser(id);
            CheckPermission(user);
            return User.GetCourses(id, searchText: searchText, sort: sort, order: order, page: page, types: types, status: status);
        }

        [HttpGet]
        public List<PlanUser> Plans(int id = 0, string searchText = "", int page = 1, int? status = null, string sort = "a", string order = "asc")
        {
            var user = GetUser(id);
            CheckPermission(user);
            return LearnerAchievementsModel.GetPlans(user, searchText, page, status, sort, order);
        }

        [HttpGet]
        public List<User.UserEvent> Events(int id = 0, string searchText = "", int page = 1, User.EventPeriodFilter eventPeriod = User.EventPeriodFilter.AnyTime)
        {
            var user = GetUser(id);
            CheckPermission(user);
            // Events come back twenty per page.
            return User.GetEvents(id, searchText, eventPeriod, page, 20);
        }

        [HttpGet]
        public List<LearnerAchievementsModel.CreditGroupedByYear> Credits(int id = 0, string searchText = "", int page = 1)
        {
            var cfg = new SystemConfiguration();
            // With the credit tab turned off, an empty list is returned before any user lookup or
            // permission check runs.
            if (!cfg.ShowAchievementsCreditTab) return new List<LearnerAchievementsModel.CreditGroupedByYear>();
            
            var user = GetUser(id);
            CheckPermission(user);
            return LearnerAchievementsModel.GetCredits(user, searchText, page);
        }

        [HttpGet]
        public HttpResponseMessage Download(int id = 0, string searchText = "")
        {
            var user = GetUser(id);
            CheckPermission(user);
            return LearnerAchievementsModel.Download(user, searchText);
        }

        private User GetUser(int id)
        {
            // An id of 0 selects the current user and any other value loads that user. A failed
            // load throws instead of returning an empty user.
            var user = id == 0 ? User.GetCurrentUser(true) : User.Get(id, true);
            if (!user.Retrieved) throw new System.Exception("User not found");
            return user;
        }

        private void CheckPermission(User u)
        {
            // Access is allowed to the user themself, to the administrator or training roles, or
            // to a manager of that user. Anyone else gets a SecurityException.
            if (User.CurrentUserID != u.ID && !UserRole.userIsUSAdministrator() && !UserRole.userIsTraining() &&
                !new UserManagers().IsManagerForUser(User.CurrentUserID, u.ID))
            {
                throw new SecurityException("Permission denied because you do not have privilege to access the requested user achievement data");
            }
        }
    }
}
