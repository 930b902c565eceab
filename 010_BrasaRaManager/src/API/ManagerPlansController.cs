/*
 * Serves the manager's plans as a model or as a downloaded file, filtered by depth, location,
 * department, search text and tags.
 */
using System.Net.Http;
using System.Security;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.Manager.Models;

namespace BrasaRa.Manager.API
{
    public class ManagerPlansController : _ApiControllerBase
    {
        [HttpGet]
        public ManagerPlansModel Get(int depth = -1, int location = -1, string searchText = "", string department = "", string tags = "")
        {
            // A null search text is turned into an empty string before it reaches the model.
            if (searchText == null)
                searchText = string.Empty;
            return new ManagerPlansModel(depth, location, searchText, department, tags);
        }

        [HttpGet]
        public HttpResponseMessage Download(int manager = -1, int depth = -1, int location = -1, string department = "", string searchtext = "")
        {
            // The download first loads the signed-in user and raises SecurityException unless that
            // user is an administrator or a manager.
            var user = User.GetCurrentUser(true);

            if (!UserRole.userIsAdministrator() && !user.IsManager)
            {
                throw new SecurityException("You do not have access to the manager functions");
            }

            if (searchtext == null)
                searchtext = string.Empty;
            return ManagerPlansModel.Download(user, manager, depth, location, department, searchtext);
        }
    }
}
