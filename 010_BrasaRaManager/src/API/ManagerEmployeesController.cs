/*
 * Returns one page of employees as a ManagerEmployeesModel, but only to administrators or users
 * marked as managers; anyone else gets a SecurityException.
 */
using BrasaRa.DataObjects;
using BrasaRa.Manager.Models;
using BrasaRa.Manager.Models.learningActivities;
using System.Security;
using System.Web.Http;

namespace BrasaRa.Manager.API
{
    public class ManagerEmployeesController : _ApiControllerBase
    {
        [HttpGetAttribute]
        public ManagerEmployeesModel Get(int page = 1, int depth = -1, int location = -1, string searchtext = "")
        {
            var currentUser = User.GetCurrentUser(currentUserOnly: true);
            // Either role is enough: the request is refused only when the caller is neither an
            // administrator nor a manager.
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
                throw new SecurityException("You do not have access to the manager dashboard");

            return new ManagerEmployeesModel(depth, location, searchtext, page);
        }
    }
}
