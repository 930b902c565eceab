/*
 * Handles the application, session and request lifecycle events. Startup stores shared objects in
 * Application state and registers Web API, friendly URLs and a virtual path provider that corrects
 * letter case. Each request passes through BeginRequest (CORS preflight, lazy startup, case
 * correction, the HTTPS move and retired page redirects) and PostAuthenticateRequest, which
 * rebuilds the principal's roles. It then passes through EndRequest, which handles terms of
 * service, login redirects and the 404s of the single-page sites. Application_Error turns 404
 * exceptions into 404 statuses for that last step, and shutdown stops Hangfire and tears down
 * Integration.
 */
using Profiscience.DataAccess;
using TorsaNor.ScormContentPlayer.Logic;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Jobs;
using BrasaRa.WebComponents;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.Routing;
using System.Web.Security;
using Microsoft.AspNet.FriendlyUrls;

namespace BrasaRa
{
    public class Global : HttpApplication
    {
        /// <summary>
        /// Name of the cookie holding the ASP.NET session id; Session_Start looks it up in
        /// Response.Cookies to mark it SameSite=None and Secure.
        /// </summary>
        public const string AspNetSessionId = "ASP.NET_SessionId";

        protected void Application_Start(object sender, EventArgs e)
        {
            Logger.Debug("Application_Start: STARTED");
            Application["AppID"] = "BrasaRa/VelreVio";
            // the mobile app's start screen (LearnerDroidController) reads the stored functions through these
            Application["ObjectDataSource"] = new DataObjects.SchoolCenterPortalPrototypeObjectDataSource();
            // The object stored here is shared by every request that reads this Application key.
            Application["EventsKickstarterData"] = DataObjects.Database.LinqDataContext();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            // From here on, virtual file and folder lookups, Server.Transfer targets included, go
            // through PathAsOnDisk before reaching the previously registered provider.
            System.Web.Hosting.HostingEnvironment.RegisterVirtualPathProvider(new Helpers.PathAsOnDiskProvider());
            RouteTable.Routes.EnableFriendlyUrls();
            Logger.Debug("Application_Start: FINISHED");
        }

        /// <summary>
        /// For an authenticated user whose numeric id loads from the database, either opens the
        /// application session and renews the ticket, or signs the user out through SAML or plain
        /// forms authentication.
        /// </summary>
        protected void Session_Start(object sender, EventArgs e)
        {
            Logger.Debug("Session_Start: STARTED");
            var config = new SystemConfiguration();
            var cookie = Response.Cookies[AspNetSessionId];
            if (cookie != null && config.IsSameSiteCookieEnabled)
            {
                // Browsers accept SameSite=None cookies only when they are also Secure, hence both
                // settings together.
                CookieSameSite.SetNone(cookie);
                cookie.Secure = true;
            }

            if (!User.Identity.IsAuthenticated)
            {
                Logger.Debug("Session_Start: FINISHED");
                return;
            }

            // Expects the identity name to be the numeric user id; Retrieved tells whether such a
            // user was found.
            var user = DataObjects.User.Get(User.Identity.Name.ToInt(), true);
            if (!user.Retrieved)
            {
                Logger.Debug("Session_Start: FINISHED");
                return;
            }
            
            if (Authentication.PermissionToLogin(user))
            {
                Authentication.CreateSession(user);
                Authentication.RefreshAuthenticationTicket(user);
            }
            else if (config.IsSamlAuthenticationEnabled)
            {
                // The logout page starts the SAML logout through SAML.Utilities.InitiateLogout.
                Server.Transfer("~/logout.aspx");
            }
            else
            {
                //if session is created and permission to login is false use normal authentication
                FormsAuthentication.SignOut();
                Authentication.Cookie.ClearAuthenticationCookies();
                // Sends the browser to the forms login URL; at EndRequest,
                // PreserveHashOnFormsAuthenticationRedirect replaces such a redirect with a
                // transfer to anonymous/RedirectToLoginPage.aspx.
                FormsAuthentication.RedirectToLoginPage();
            }
            Logger.Debug("Session_Start: FINISHED");
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            // respond to CORS preflight
            if (HttpContext.Current.Request.HttpMethod == "OPTIONS")
            {
                // Preflight answers carry only the allowed methods and headers, cached by the
                // browser for 1728000 seconds (20 days). Response.End stops the request here, so
                // no later step runs.
                HttpContext.Current.Response.AddHeader("Access-Control-Allow-Methods", "GET, OPTIONS");
                HttpContext.Current.Response.AddHeader("Access-Control-Allow-Headers", "Content-Type, Accept");
                HttpContext.Current.Response.AddHeader("Access-Control-Max-Age", "1728000");
                HttpContext.Current.Response.End();
            }
            Logger.Debug("Application_BeginRequest: STARTED for " + Request.Path);

            // Startup.Start runs on any request that finds no "Startup.cs" entry in Application
            // state.
            if (Application["Startup.cs"] == null)
            {
                Startup.Start();
            }
            // A path spelled in another letter case than the site's files is rewritten to that
            // file, or to the folder's Default.aspx, and the query string is kept.
            Helpers.ServePathAsOnDisk();

            // The cast needs the AlwaysUseSSL key to be set before this line runs, since unboxing
            // a missing entry throws.
            if ((bool)Application["AlwaysUseSSL"]
                && Request.Url.Scheme == Uri.UriSchemeHttp
                && Request.Headers.Get("X-Dev-Server") != "yes")
            {
                // Only the folder is checked, because GetDirectoryName drops the file name. The
                // checks match substrings, so any folder whose lowered name contains one of the
                // exempt areas stays on HTTP.
                var path = Path.GetDirectoryName(Request.Url.AbsolutePath)?.ToLower();
                if (path != null
                    && !path.Contains("\\webservices")
                    && !path.Contains("\\rusticiengine")
                    && !path.Contains("\\data")
                    && !path.Contains("\\shared")
                    && !path.Contains("\\anonymous")
                    && !path.Contains("\\legacy"))
                {
                    Helpers.TransitionToHttps();
                }
            }

            var url = Request.Url.AbsolutePath.ToLower();
            // Retired page addresses are matched as substrings of the lowered path and sent to the
            // learner site; Response.Redirect ends the request.
            if (url.Contains("/selfservicecenter.aspx")
                || url.Contains("/us/ssc/")
                || url.Contains("/mytrainingcoursesubscriptions")
                || url.Contains("/calendareventregistrationwizard"))
            {
                Response.Redirect("~/learner");
            }

            Logger.Debug("Application_BeginRequest: FINISHED for " + Request.Path);
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            // Mono ends the request of an async Web API action on a thread that has no current context
            if (HttpContext.Current == null) HttpContext.Current = Context;
            Logger.Debug("Application_EndRequest: STARTED for " + Request.Path);

            // Runs first, so that a login redirect set for a request not already on the login page
            // is replaced before the terms and 404 handling.
            Helpers.PreserveHashOnFormsAuthenticationRedirect();

            var path = Request.Path.ToLower();
            // Authenticated users who have not accepted the terms are transferred to the terms
            // page for site paths other than the sites' APIs and the terms page itself.
            Helpers.RedirectToTermsOfService(path);
            // Log viewer requests leave untouched, whatever their status.
            if (path.EndsWith("/log/") || path.EndsWith("/log/default.aspx"))
            {
                return;
            }

            // Only 404 responses go on to the single-page site handling below.
            if (Response.StatusCode != 404)
            {
                Logger.Debug($"Application_EndRequest: FINISHED for ${Request.Path}\r\n");
                return;
            }

            // Don't try to process missing API files, they are either handled by Nancy or throw an error to display on client.
            if (path.Contains("/instructor/api"))
            {
                Logger.Debug($"Application_EndRequest: FINISHED for ${Request.Path}\r\n");
                return;
            }
            if (path.Contains("/cle/api") || path.Contains(@"/cpd/api"))
            {
                Logger.Debug($"Application_EndRequest: FINISHED for ${Request.Path}\r\n");
                return;
            }

            var isInstructorSite = path.Contains("/instructor/");
            var isLearningSite = path.Contains("/learner/");
            var isManagerSite = path.Contains("/manager/");
            // The bare paths /cle and /cpd count as well, while the other sites need the slash;
            // e.g. /cpd and /cpd/courses/12 both end at ~/cle/default.aspx.
            var isCleOrCpdSite = path.Contains("/cle/") || path.Contains(@"/cpd/") || path.Equals("/cle") || path.Equals("/cpd");

            // Picks the first match in instructor, learner, manager, cle/cpd order, e.g.
            // /learner/instructor/x gives the instructor page; it is only called once some flag is
            // true.
            Func<string> getDefaultFile = () =>
            {
                if (isInstructorSite) return "~/instructor/default.aspx";
                if (isLearningSite) return "~/learner/default.aspx";
                if (isManagerSite) return "~/manager/default.aspx";
                if (isCleOrCpdSite) return "~/cle/default.aspx";
                throw new Exception();
            };

            if (isInstructorSite || isLearningSite || isManagerSite || isCleOrCpdSite)
            {
                // The 404 body and headers are dropped before the site's default page is rendered
                // in place of the missing path, such as learner/home.
                Response.Clear();
                Response.ClearContent();
                Response.ClearHeaders();
                Response.StatusCode = 200; // as ClearHeaders does on .NET; Mono's keeps the 404
                Server.Transfer(getDefaultFile());
                Response.End();
            }

            Logger.Debug($"Application_EndRequest: FINISHED for ${Request.Path}\r\n");
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Replaces the request principal with one whose roles come from the forms ticket, or from
        /// the database when that list lacks User, so later role checks use current roles.
        /// </summary>
        protected void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            Logger.Debug("Application_PostAuthenticateRequest: STARTED for " + Request.Path);
            if (!Request.IsAuthenticated)
            {
                Logger.Debug("Application_PostAuthenticateRequest: FINISHED for " + Request.Path);
                return;
            }

            // The Windows sign-in page keeps its Windows identity, which the check below would
            // otherwise reject.
            if (Request.Path.ToLower().Contains("/loginviawindows"))
            {
                Logger.Debug("Application_PostAuthenticateRequest: FINISHED for " + Request.Path);
                return;
            }

            // Unless AllowWindowsAuthForEntireSite is true, a Windows identity anywhere but the
            // Windows sign-in page stops the request with an exception.
            if (!ConfigurationManager.AppSettings["AllowWindowsAuthForEntireSite"].ToBool(false) && HttpContext.Current.User.Identity.GetType().Name == "WindowsIdentity")
            {
                throw new Exception("Windows Authentication should be disabled for " + HttpContext.Current.Request.ApplicationPath + " in IIS.");
            }

            int userId;
            // A non-numeric name is looked up as a network alias, and a found user's ticket is
            // refreshed; TryParse leaves userId at 0 in that case.
            if (!int.TryParse(User.Identity.Name, out userId))
            {
                var tempUser = new User(new User.UserArguments { NetworkAlias = User.Identity.Name });
                if (tempUser.Retrieved) Authentication.RefreshAuthenticationTicket(tempUser);
            }

            // do not track logging polling requests, this is so we can view logs
            var path = Request.Path.ToLower();
            // For a network alias login, userId is 0 when passed to TrackSession.
            if (!path.EndsWith("/log/") && !path.EndsWith("/log/default.aspx"))
            {
                // record last request in database for user
                new User().TrackSession(userId);
            }

            var formsIdentity = User.Identity as FormsIdentity;
            // Ticket user data is a comma list, e.g. "User,Admin" gives two roles. Without a forms
            // identity the list is empty, so the database is asked.
            var roles = formsIdentity != null ? formsIdentity.Ticket.UserData.Split(',') : new string[0];
            if (!roles.Contains("User", StringComparer.OrdinalIgnoreCase))
            {
                var user = DataObjects.User.Get(User.Identity.Name.ToInt(), true);
                // If no user loads, the roles from the ticket, possibly none, are kept.
                if (user.Retrieved)
                {
                    Authentication.RefreshAuthenticationTicket(user);
                    roles = user.RoleNames();
                }
            }

            // ensure that roles are set properly for user, we will not trust outdated roles
            var principal = new GenericPrincipal(User.Identity, roles);
            // Setting both keeps role checks through HttpContext.User and Thread.CurrentPrincipal
            // in agreement.
            HttpContext.Current.User = principal;
            Thread.CurrentPrincipal = principal;

            Logger.Debug("Application_PostAuthenticateRequest: FINISHED for " + Request.Path);
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            // Code that runs when an unhandled error occurs
            var exc = Server.GetLastError();
            ExceptionLogging.Log("Application_Error Unhandled error " + HttpContext.Current.Request.Path, exc);
            // Mono's handlers throw a missing file's 404 where IIS answers it: answer it, so that Application_EndRequest sends the
            // paths of the single-page sites (e.g. learner/home) to their default pages
            if ((exc as HttpException)?.GetHttpCode() == 404)
            {
                // Clearing the error suppresses ASP.NET's error page, and the 404 status then
                // reaches Application_EndRequest.
                Server.ClearError();
                Response.StatusCode = 404;
            }
        }

        protected void Session_End(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {
            Logger.Debug("Application_End: STARTED");
            // Hangfire stops first; a TearDown failure is only logged, so shutdown still finishes.
            HangfireBootstrapper.Instance.Stop();
            try
            {
                Integration.TearDown();
            }
            catch (Exception x)
            {
                Logger.Error("Application_End Exception during TearDown", x);
            }

            Logger.Debug("Application_End: FINISHED");
        }
    }
}
