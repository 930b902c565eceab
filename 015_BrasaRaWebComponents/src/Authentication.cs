/*
 * Signs users in and out of a site that uses ASP.NET Forms Authentication. Each sign-in entry
 * point looks the user up by GUID, user id, network alias, SAML identity or email and password. A
 * missing or disabled user stops the sign-in: most paths throw, and the SAML path adds an
 * exception cookie and returns null when no user is found. Every successful path ends in
 * SignIn(User, bool). That method can save an encrypted email cookie, stores the user id in
 * session, and issues an encrypted forms ticket that carries the user's roles. Sign-out clears the
 * forms ticket, abandons the session and expires the authentication and session cookies.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Security;
using Profiscience.DataAccess;
using BrasaRa.DataObjects;
using SamlData = BrasaRa.DataObjects.SamlData;
using System.Security.Principal;
using System.Web.UI;

namespace BrasaRa.WebComponents
{
    public static class Authentication
    {
        /// <summary>
        /// Stores the user's UserID as the current user id on a new Framework's session object.
        /// Callers check that a session exists before calling this.
        /// </summary>
        public static void CreateSession(User user)
        {
            Framework framework = new Framework();
            framework.session.currentUser.Id = user.UserID;
        }

        public static void CreateAuthenticationTicket(User user, bool isPersistent = false)
        {
            // The role names are joined with commas into the ticket's user data, and the same
            // array feeds the principal built below.
            string[] rolesArray = user.RoleNames();
            string roles = String.Join(",", rolesArray);

            var systemConfiguration = new SystemConfiguration();
            // The ticket is version 2 and its name is user.ID as a string. It expires at UTC
            // midnight RememberMeDuration days from today, not a full duration from now. For
            // example, with a duration of 14 and a sign-in at 15:00 on day D, it expires at 00:00
            // on day D+14, 13 hours and 9 hours short of 14 days.
            var ticket = new FormsAuthenticationTicket(2, user.ID.ToString(), DateTime.UtcNow, DateTime.UtcNow.Date.AddDays(systemConfiguration.RememberMeDuration), isPersistent, roles);
            var cookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket))
            {
                Path = "/",
                HttpOnly = true
            };
            // Only a persistent login gets an explicit Expires. Without one, the cookie is a
            // browser-session cookie that is dropped when the browser closes.
            if (isPersistent)
            {
                cookie.Expires = DateTime.UtcNow.Date.AddDays(systemConfiguration.RememberMeDuration);
            }

            // Browsers accept SameSite=None only on cookies that are also marked Secure, so both
            // flags are set together.
            if (systemConfiguration.IsSameSiteCookieEnabled)
            {
                CookieSameSite.SetNone(cookie);
                cookie.Secure = true;
            }

            HttpContext.Current.Response.Cookies.Add(cookie);

            // The principal is built directly from the new ticket, so role checks work for the
            // rest of this request without waiting for the cookie to come back on the next
            // request.
            var gPric = new GenericPrincipal(new FormsIdentity(ticket), rolesArray);
            HttpContext.Current.User = gPric;
            Thread.CurrentPrincipal = gPric;
        }

        /// <summary>
        /// Reissues the ticket, for example after roles change, while keeping the current
        /// persistence choice.
        /// </summary>
        public static void RefreshAuthenticationTicket(User user)
        {
            var isPersistent = false;
            // A Windows identity has no forms ticket, so it is reissued as non-persistent. Any
            // other identity is cast to FormsIdentity, and the cast throws InvalidCastException if
            // the identity is some other type.
            if (HttpContext.Current.User.Identity.GetType().Name != "WindowsIdentity")
            {
                var originalIdentity = (FormsIdentity)HttpContext.Current.User.Identity;
                isPersistent = originalIdentity.Ticket.IsPersistent;
            }

            Authentication.CreateAuthenticationTicket(user, isPersistent);
        }

        /// <summary>
        /// Returns the ReturnUrl query value only when IsLocalUrl accepts it. Otherwise it returns
        /// the application root "~/".
        /// </summary>
        public static string UrlForRedirectionFromLoginPage
        {
            get
            {
                string returnUrl = HttpContext.Current.Request.QueryString["ReturnUrl"];
                return IsLocalUrl(returnUrl) ? returnUrl : "~/";
            }
        }

        private static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            if (url.StartsWith("~/"))
            {
                url = url.Substring(1);
            }

            return url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\' && !char.IsWhiteSpace(url[1]) && !char.IsControl(url[1])));
        }

        public static void TestConnectionString()
        {
            // The {0} placeholder receives "number - message" from the SqlException. The HTML text
            // includes the physical path of the application's web.config.
            string MESSAGE = @"
<strong>Database is not valid</strong><br /><br />
An error occurred while attempting to connect to the SQL database.<br /><br />
Invalid database connection string in the file located at " + HttpContext.Current.Server.MapPath(HttpContext.Current.Request.ApplicationPath) + @"\web.config on the web server.<br /><br />
Use Configuration Manager on the web server to test the database.  This program is usually located at Start Menu->Program Files->Examplesoft->Configuration Manager.<br /><br />
Error Message: {0}";

            Users users = new Users();

            // Only SqlException is rewrapped. Any other exception from the connection test
            // propagates unchanged.
            try
            {
                users.TestConnectionString();
            }
            catch(SqlException ex)
            {
                throw new Exception(string.Format(MESSAGE, ex.Number.ToString() + " - " + ex.Message));
            }
        }

        public static bool PermissionToLogin(User user)
        {
            // The Disabled flag is the only rule checked here.
            return !user.Disabled;
        }

        public static void SignOut()
        {
            // The forms ticket is cleared first. Then the session is abandoned and the cookies are
            // expired in the same response.
            FormsAuthenticationSignOut();
            AbandonSession();
        }

        public static void FormsAuthenticationSignOut()
        {
            FormsAuthentication.SignOut();
        }

        public static void AbandonSession()
        {
            // Session can be null, for example in a handler without session state. The cookie
            // clearing below runs either way.
            if (HttpContext.Current.Session != null)
            {
                HttpContext.Current.Session.Abandon();
            }

            Authentication.Cookie.ClearAuthenticationCookies();
        }

        public static User SignInWithGuid(string GUID, bool PersistLoginWithCookie = false)
        {
            // Looks the user up through User.LoginViaDisposableGUID. The result must report
            // Retrieved and must not be disabled before it is passed to SignIn.
            User user = User.LoginViaDisposableGUID(GUID);

            if (!user.Retrieved)
            {
                // ExceptionLogging.IsEnabled is a static setting. It is turned off before each
                // expected sign-in failure is thrown and is not turned back on in this class.
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                throw new Exception(string.Format(DataUtils.GetGlobalResource("UserNotFound"), GUID));
            }

            if (!PermissionToLogin(user))
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                throw new Exception(string.Format(DataUtils.GetGlobalResource("UserDisabled"), user.eMail));
            }

            return SignIn(user, PersistLoginWithCookie);
        }

        /// <summary>
        /// Loads the user by id, then performs a second login through that user's network alias.
        /// The object returned is the one from LoginViaNetworkAlias, not the one from User.Get.
        /// </summary>
        public static User SignIn(int UserId, bool PersistLoginWithCookie = false)
        {
            User user = User.Get(UserId, true);

            if (!user.Retrieved)
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                throw new Exception(string.Format(DataUtils.GetGlobalResource("UserNotFound"), UserId));
            }

            if (!PermissionToLogin(user))
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                throw new Exception(string.Format(DataUtils.GetGlobalResource("UserDisabled"), UserId));
            }

            // This step needs the user's stored network alias to resolve. Otherwise the method
            // throws the LoginFailed resource text even though the id was valid.
            User loginUser = User.LoginViaNetworkAlias(user.NetworkAlias);

            if (!loginUser.Retrieved)
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                throw new Exception(DataUtils.GetGlobalResource("LoginFailed"));
            }

            return SignIn(loginUser, PersistLoginWithCookie);
        }

        /// <summary>
        /// Follows the same steps as SignIn(int), but starts from a network alias. Its not-found
        /// message is literal English text rather than a global resource.
        /// </summary>
        public static User SignInWithNetworkAlias(string NetworkAlias, bool PersistLoginWithCookie = false)
        {
            var arguments = new User.UserArguments();

            arguments.NetworkAlias = NetworkAlias;

            var user = new User(arguments);

            if (!user.Retrieved)
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                throw new Exception("User not found with network alias: \"" + NetworkAlias + "\"");
            }

            if (!PermissionToLogin(user))
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                throw new Exception(string.Format(DataUtils.GetGlobalResource("UserDisabled"), NetworkAlias));
            }

            User loginUser = User.LoginViaNetworkAlias(user.NetworkAlias);

            if (!loginUser.Retrieved)
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                throw new Exception(DataUtils.GetGlobalResource("LoginFailed"));
            }

            return SignIn(loginUser, PersistLoginWithCookie);
        }

        /// <summary>
        /// Resolves a SAML identity to a user by trying a series of lookups in order, and the first
        /// hit wins. If every lookup fails, it sets a SAML exception cookie and returns null rather
        /// than throwing. A disabled user still causes a throw.
        /// </summary>
        public static User SignInWithSamlIdentity(string samlIdentity, string samlEmail, bool PersistLoginWithCookie = false)
        {
            if (string.IsNullOrWhiteSpace(samlIdentity))
            {
                // A blank identity returns before any activity-log entry is written.
                HttpContext.Current.Response.Cookies.Add(SamlData.CreateSamlExceptionCookie("SAML identity is null or blank. Ensure claim issuance is defined correctly."));
                return null;
            }

            // Only the identity is trimmed. samlEmail is used as given.
            samlIdentity = samlIdentity.Trim();

            // Try Saml Email -> Saml Email
            User user = new User(new User.UserArguments { Email = samlIdentity });
            if (!user.Retrieved)
            {
                // Try Saml Email -> Network Alias
                user = new User(new User.UserArguments { NetworkAlias = samlIdentity });
                if (!user.Retrieved)
                {
                    // Try Saml Email -> External ID
                    user = new User(new User.UserArguments { ExternalId = samlIdentity });
                    if (!user.Retrieved)
                    {
                        // Try Saml Email -> GUID
                        user = new User(new User.UserArguments { Guid = samlIdentity });
                        if (!user.Retrieved)
                        {
                            // if all else fails, try using the actual email address, not the string sent as Saml Email
                            if (!string.IsNullOrWhiteSpace(samlEmail))
                            {
                                user = new User(new User.UserArguments { Email = samlEmail });
                            }

                            // When samlEmail is blank, user still holds the failed GUID lookup, so
                            // this branch is taken.
                            if (!user.Retrieved)
                            {
                                HttpContext.Current.Response.Cookies.Add(SamlData.CreateSamlExceptionCookie("User not found for SAML identity: \"" + samlIdentity + "\" or SAML email: \"" + samlEmail + "\""));
                                // A failed SAML sign-in is logged with the SAML email rather than
                                // the identity, and without a user id.
                                LogSignInSuccessForSEIM(samlEmail, false);
                                return null;
                            }
                        }
                    }
                }
            }

            if (!PermissionToLogin(user))
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                LogSignInSuccessForSEIM(samlEmail, false);
                throw new Exception(string.Format(DataUtils.GetGlobalResource("UserDisabled"), user.NetworkAlias));
            }

            // The last-login update and the success log entry are both written before the ticket
            // is issued.
            user.UpdateLastLogin();

            LogSignInSuccessForSEIM(samlEmail, true, user.UserID);

            return SignIn(user, PersistLoginWithCookie);
        }

        /// <summary>
        /// Checks existence and the disabled flag before checking the password, so each case throws
        /// its own message. Each failure writes a failed-login entry for the email.
        /// </summary>
        public static User SignIn(string Email, string Password, bool PersistLoginWithCookie = false)
        {
            User user = new User(new User.UserArguments { Email = Email });

            if (!user.Retrieved)
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                LogSignInSuccessForSEIM(Email, false);
                throw new Exception(string.Format(DataUtils.GetGlobalResource("UserNotFound"), Email));
            }

            if (!PermissionToLogin(user))
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                LogSignInSuccessForSEIM(Email, false);
                throw new Exception(string.Format(DataUtils.GetGlobalResource("UserDisabled"), Email));
            }

            // The user is replaced by the result of User.Login, and only that object goes on to
            // SignIn.
            user = User.Login(Email, Password);

            if (!user.Retrieved)
            {
                BrasaRa.DataObjects.ExceptionLogging.IsEnabled = false;
                LogSignInSuccessForSEIM(Email, false);
                throw new Exception(DataUtils.GetGlobalResource("LoginFailed"));
            }

            LogSignInSuccessForSEIM(Email, true, user.UserID);

            return SignIn(user, PersistLoginWithCookie);
        }

        /// <summary>
        /// Writes a Login or LoginFailed activity entry that carries the email. When no user id is
        /// passed, -666 is recorded as the user id. The other arguments are fixed at 0 and null.
        /// </summary>
        public static void LogSignInSuccessForSEIM(string email, bool isSuccess = true, int userId = -666)
        {
            ActivityLog log = new ActivityLog();
            log.AddLogEntry(userId, 0, default(int?), isSuccess ? ActivityLog.ActivityTypeID.Login : ActivityLog.ActivityTypeID.LoginFailed, default(int?), email);
        }

        /// <summary>
        /// Shared final step for every sign-in path. createCookie both saves the email cookie and
        /// makes the forms ticket persistent.
        /// </summary>
        public static User SignIn(User user, bool createCookie = false)
        {
            if (createCookie)
            {
                Authentication.Cookie.SaveEmailToCookie(user.eMail);
            }
            
            if (HttpContext.Current.Session != null)
            {
                CreateSession(user);
            }
        
            CreateAuthenticationTicket(user, createCookie);

            return user;
        }

        public static class Cookie
        {
            private const string EMAIL_COOKIE_NAME = "Email";

            /// <summary>
            /// Each cookie is expired by sending a cookie with the same name and Path "/" and an
            /// Expires date a year in the past, which tells the browser to delete it. This is done
            /// for the forms cookie and for ASP.NET_SessionId.
            /// </summary>
            public static void ClearAuthenticationCookies()
            {
                var cookie = new HttpCookie(FormsAuthentication.FormsCookieName, "");
                cookie.Expires = DateTime.Now.AddYears(-1);
                cookie.Path = "/";
                cookie.HttpOnly = false;
                var systemConfiguration = new SystemConfiguration();
                // The SameSite and Secure flags match those used when the cookie was issued.
                if(systemConfiguration.IsSameSiteCookieEnabled)
                {
                    CookieSameSite.SetNone(cookie);
                    cookie.Secure = true;
                }

                HttpContext.Current.Response.Cookies.Add(cookie);

                var sessionCookie = new HttpCookie("ASP.NET_SessionId", "");
                sessionCookie.Expires = DateTime.Now.AddYears(-1);
                sessionCookie.Path = "/";
                sessionCookie.HttpOnly = false;

                if (systemConfiguration.IsSameSiteCookieEnabled)
                {
                    CookieSameSite.SetNone(sessionCookie);
                    sessionCookie.Secure = true;
                }

                HttpContext.Current.Response.Cookies.Add(sessionCookie);
            }

            /// <summary>
            /// Decrypts the email cookie if one was sent with the request. Otherwise it returns an
            /// empty string.
            /// </summary>
            public static string Email
            {
                get
                {
                    if (HttpContext.Current.Request.Cookies[EMAIL_COOKIE_NAME] != null)
                    {
                        return Encryption.Decrypt(HttpContext.Current.Request.Cookies[EMAIL_COOKIE_NAME].Value);
                    }
                    return "";
                }
            }

            /// <summary>
            /// The email is encrypted and expires at UTC midnight RememberMeDuration days ahead,
            /// like the ticket. Because HttpOnly is false, page script can read the encrypted
            /// value.
            /// </summary>
            public static void SaveEmailToCookie(string EmailAddress)
            {            
                SystemConfiguration systemConfiguration = new SystemConfiguration();

                HttpCookie cookie = new HttpCookie(EMAIL_COOKIE_NAME, Encryption.Encrypt(EmailAddress))
                {
                    Expires = DateTime.UtcNow.Date.AddDays(systemConfiguration.RememberMeDuration),
                    Path = "/",
                    HttpOnly = false
                };

                if(systemConfiguration.IsSameSiteCookieEnabled)
                {
                    CookieSameSite.SetNone(cookie);
                    cookie.Secure = true;
                }

                HttpContext.Current.Response.Cookies.Add(cookie);
            }
        }
    }
}
