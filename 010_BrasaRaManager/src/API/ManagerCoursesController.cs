/*
 * Web API endpoints for the manager course list. Get builds a paged ManagerCoursesModel from
 * filter arguments. Download first checks that the caller is an administrator or a manager, then
 * passes the same kind of filters to ManagerCoursesModel.Download. Both endpoints double each
 * single quote in the search text before handing it on.
 */
using System;
using System.Net.Http;
using System.Security;
using System.Web.Http;
using System.Web.Http.Description;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Functions;
using BrasaRa.Manager.Models;
using BrasaRa.WebComponents;

namespace BrasaRa.Manager.API
{
    public class ManagerCoursesController : _ApiControllerBase
    {
        [HttpGet]
        public ManagerCoursesModel Get(int depth = -1, int location = -1, string searchText = "", string department = "", int numDesiredItems = 20, int page = 1)
        {
            // A null searchText would make Replace throw, so it is turned into an empty string
            // first. Each quote is then doubled, so O'Neil is passed on as O''Neil.
            if (searchText == null)
                searchText = string.Empty;
            return new ManagerCoursesModel(depth, location, searchText.Replace("'", "''"), department, numDesiredItems, page);
        }

        [HttpGet]
        public HttpResponseMessage Download(int depth = -1, int location = -1, string department = "", string searchtext = "")
        {
            // Both calls fetch the current user, and manager starts as that user's ID.
            int manager = User.GetCurrentUser(true).ID;
            var user = User.GetCurrentUser(true);

            if (!UserRole.userIsAdministrator() && !user.IsManager)
            {
                throw new SecurityException("You do not have access to the manager functions");
            }

            if (!UserRole.userIsAdministrator() || manager <= 0)
            {
                manager = user.ID;
            }

            // Download applies the same null guard and quote doubling as Get before calling the
            // model.
            if (searchtext == null)
                searchtext = string.Empty;
            return ManagerCoursesModel.Download(user, manager, depth, location, department, searchtext.Replace("'", "''"));
        }
    }
}
