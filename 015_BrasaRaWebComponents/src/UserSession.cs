/*
 * Gives typed access to the signed-in user's id, which is kept in session under
 * "CurrentUser_UserID". UserSession creates its current-user object on first use. If the session
 * value is missing while the request is authenticated, reading UserID rebuilds it from the
 * identity name through Authentication.CreateSession.
 */
using BrasaRa.DataObjects;
using System.Web;

namespace BrasaRa.WebComponents
{
    public class UserSession
    {
        private UserSessionCurrentUser _currentUser;
        public UserSessionCurrentUser currentUser
        {
            get
            {
                if (_currentUser == null)
                {
                    _currentUser = new UserSessionCurrentUser();
                }

                return _currentUser;
            }
            set => _currentUser = value;
        }
    }

    public class UserSessionCurrentUser : BaseUserSession
    {
        /// <summary>
        /// The identity name is the user id string that CreateAuthenticationTicket put in the
        /// ticket. For example, name "42" loads user 42 and refills the session. A name that is not
        /// numeric becomes 0.
        /// </summary>
        private static void checkForTimeout()
        {
            if (System.Web.HttpContext.Current.Session["CurrentUser_UserID"] != null)
            {
                return;
            }

            if (!System.Web.HttpContext.Current.User.Identity.IsAuthenticated)
            {
                return;
            }
            string name = System.Web.HttpContext.Current.User.Identity.Name;

            int userId = name.ToInt(0);
            User user = User.Get(userId, true);

            if (!user.Retrieved)
            {
                return;
            }

            Authentication.CreateSession(user);
        }

        public static object UserID
        {
            get
            {
                checkForTimeout();
                return HttpContext.Current.Session["CurrentUser_UserID"];
            }
            set => System.Web.HttpContext.Current.Session["CurrentUser_UserID"] = value;
        }

        public int Id
        {
            // Returns -1 when no user id is stored in session.
            get => UserID.ToInt(-1);
            set => UserID = value;
        }

        private UserSessionCurrentUserPreferences _preferences;
        public UserSessionCurrentUserPreferences preferences
        {
            get => _preferences ?? (_preferences = new UserSessionCurrentUserPreferences());
            set => _preferences = value;
        }
    }
}
