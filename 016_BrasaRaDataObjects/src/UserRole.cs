using System;
using System.Linq;
using System.Web;

namespace BrasaRa.DataObjects
{
    /// <summary>Role checks for the signed-in user, against the roles stored for that user.</summary>
    public class UserRole
    {
        private static bool CurrentUserIsInRole(params string[] roles)
        {
            int userId = User.CurrentUserID;
            if (userId < 0)
            {
                return false;
            }
            string[] userRoles = User.Get(userId, true).RoleNames();
            return userRoles.Any(r => roles.Contains(r, StringComparer.OrdinalIgnoreCase));
        }

        public static bool userIsUSAdministrator()
        {
            return CurrentUserIsInRole("US Administrator");
        }

        public static bool userIsAdministrator()
        {
            return CurrentUserIsInRole("US Administrator", "SS Administrator");
        }

        public static bool userIsTraining()
        {
            return CurrentUserIsInRole("US Administrator", "SS Administrator", "Training");
        }

        public static bool userIsUSReporter()
        {
            return CurrentUserIsInRole("US Reporter");
        }

        public static bool userIsCleSiteAdmin()
        {
            return CurrentUserIsInRole("CLE Site Administrator");
        }

        public static bool userIsCpdSiteAdmin()
        {
            return CurrentUserIsInRole("CPD Site Administrator");
        }
    }
}
