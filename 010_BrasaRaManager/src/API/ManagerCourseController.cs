using System;
using System.ComponentModel.Design.Serialization;
using System.Net.Http;
using System.Security;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.Manager.Models;

namespace BrasaRa.Manager.API
{
    [CamelCasingOptOut]
    public class ManagerCourseController : _ApiControllerBase
    {
        /// <summary>
        /// Search text is treated as empty when null and has single quotes doubled, e.g. it's
        /// becomes it''s, before it reaches the model.
        /// </summary>
        [HttpGet]
        public ManagerCourseModel Get(int id, int manager = -1, int depth = -1, int location = -1, string department = "", string searchtext = "")
        {
            // Always use the current user's ID as manager. This is intentional.
            manager = User.GetCurrentUser(true).ID;

            // Authenticate the call.
            var user = User.GetCurrentUser(true);
            if (!UserRole.userIsAdministrator() && !user.IsManager)
            {
                throw new SecurityException("You do not have access to the manager ");
            }

            // Return an instance of the class.
            return new ManagerCourseModel(user, id, manager, depth, location, department, (searchtext ?? "").Replace("'", "''"));
        }

        /// <summary>
        /// The manager argument never reaches the model as given: it is replaced with the caller's
        /// ID first. Search text gets the same null and quote handling as Get.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage Download(int id, int manager, int depth, int location, string department = "", string searchtext = "")
        {
            // Always use the current user's ID as manager. This is intentional.
            manager = User.GetCurrentUser(true).ID;

            // Authenticate the call.
            var user = User.GetCurrentUser(true);
            if (!UserRole.userIsAdministrator() && !user.IsManager)
            {
                throw new SecurityException("You do not have access to the manager functions");
            }

            if (!UserRole.userIsAdministrator() || manager <= 0)
            {
                manager = user.ID;
            }

            // Return an HTTP response representing the download.
            return ManagerCourseModel.Download(user, manager, depth, id, location, department, (searchtext ?? "").Replace("'", "''"));
        }
    }
}
