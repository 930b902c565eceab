/*
 * Maps role names to IDs by their position in RoleNames, reads and changes a user's role
 * memberships, and checks whether the signed-in user holds given roles. Memberships are stored by
 * role name. getRolesForUser turns the stored names back into UserRole objects, and
 * assignRoleToUser and removeUserFromRole act on the instance's Name.
 */
using System;
using System.Linq;
using System.Web;

namespace BrasaRa.DataObjects
{
    /// <summary>Role checks for the signed-in user, against the roles stored for that user.</summary>
    public class UserRole
    {
        /// <summary>The site's roles; a role's ID is its position here (the user manager's role rows follow this order).</summary>
        public static readonly string[] RoleNames =
        {
            "SS Administrator", "US Administrator", "US Audience Manager", "US Department Manager", "US Credit Manager",
            "US Catalog Manager", "US Learning Plan Manager", "US Scheduler", "Training", "US Reporter", "SS Operator",
            "SS Reporter", "SS Courtesy Caller", "SS Alert Manager", "SS Server Manager", "SS Note Manager", "User",
            "US Third Party Credit Editor", "CLE Site Administrator", "CPD Site Administrator"
        };

        /// <summary>
        /// ID -1 stands for no role and Name stays null, so only a role built from an ID has a Name
        /// to assign or remove.
        /// </summary>
        public UserRole()
        {
            ID = -1;
        }

        /// <summary>The role with this ID; throws when there is none.</summary>
        public UserRole(int id)
        {
            // Valid IDs run from 0 to 19, one for each of the 20 names; for example, 9 gives "US
            // Reporter".
            if (id < 0 || id >= RoleNames.Length)
            {
                throw new ArgumentOutOfRangeException("id", "No role has the ID " + id + ".");
            }
            ID = id;
            Name = RoleNames[id];
        }

        public int ID { get; private set; }
        public string Name { get; private set; }

        /// <summary>The roles the user holds (UserRole objects).</summary>
        public System.Collections.ArrayList getRolesForUser(int userId)
        {
            var roles = new System.Collections.ArrayList();
            // Stored names are matched ignoring case, and a name not in RoleNames is skipped.
            // Roles come back in the order the user's names are returned.
            foreach (string name in User.Get(userId, false).RoleNames())
            {
                int id = Array.FindIndex(RoleNames, r => string.Equals(r, name, StringComparison.OrdinalIgnoreCase));
                if (id >= 0)
                {
                    roles.Add(new UserRole(id));
                }
            }
            return roles;
        }

        public void assignRoleToUser(int userId)
        {
            using (Entities.DataContext dc = Database.DataContext())
            {
                string name = Name;
                // The insert happens only when no row has this user and name, so calling twice
                // leaves one row.
                if (!dc.UserRoleMemberships.Any(r => r.UserID == userId && r.RoleName == name))
                {
                    dc.UserRoleMemberships.InsertOnSubmit(new Entities.UserRoleMembership { UserID = userId, RoleName = name });
                    dc.SubmitChanges();
                }
            }
        }

        public void removeUserFromRole(int userId)
        {
            using (Entities.DataContext dc = Database.DataContext())
            {
                string name = Name;
                // Deletes every matching row, so duplicates go too. When no row matches, nothing
                // is deleted and no error is raised.
                dc.UserRoleMemberships.DeleteAllOnSubmit(dc.UserRoleMemberships.Where(r => r.UserID == userId && r.RoleName == name).ToList());
                dc.SubmitChanges();
            }
        }

        private static bool CurrentUserIsInRole(params string[] roles)
        {
            // A negative current ID means no one is signed in, and then every check below is
            // false.
            int userId = User.CurrentUserID;
            if (userId < 0)
            {
                return false;
            }
            string[] userRoles = User.Get(userId, true).RoleNames();
            // True when any of the user's roles equals any of the given names, ignoring case.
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

        /// <summary>
        /// Either administrator role also passes this check.
        /// </summary>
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
