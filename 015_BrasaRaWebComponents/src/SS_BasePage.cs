/*
 * Base page for the site's web forms. It sets the request culture, adds shared script and
 * stylesheet includes to the page head, then checks access. A request that fails the check is
 * transferred to AccessDenied.aspx with the reason in the query string. Exempt pages,
 * unauthenticated requests, administrators and US reporters on report paths pass the check. Other
 * authenticated requests must hold a role listed for the page in a role map cached in application
 * state. Helpers build and follow ReturnURL parameters.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using System.Web.UI;
using System.Collections;
using System.Text;
using System.Linq;

namespace BrasaRa.WebComponents
{
    public class SS_BasePage : System.Web.UI.Page
    {
        protected override void InitializeCulture()
        {
            // The culture is set before the base class initializes the page culture, so the page's
            // culture handling uses it.
            SS_Culture.Initialize();

            base.InitializeCulture();
        }

        /// <summary>
        /// Reason shown on the access-denied page. UserCanAccess overwrites it when it denies
        /// access.
        /// </summary>
        private string _noAccessReason = "Access Denied";

        protected static string GetConnectionString()
        {
            string connectionString = Database.GetVelreVioConnectionString();

            if (connectionString == null)
            {
                // Throws when no connection string is found, and names the expected setting in the
                // message.
                throw new Exception("Could not find the configuration setting 'ConnectionString'. Check that it exists in all required web.config files.");
            }

            return connectionString;
        }

        protected override void OnInit(EventArgs e)
        {
            DoOnInitProcessing(e);
        }

        /// <summary>
        /// The includes are added before base.OnInit. Server.Transfer ends execution of this page,
        /// so a denied page never attaches the PreRender header binding.
        /// </summary>
        protected void DoOnInitProcessing(EventArgs e, bool skipCSS = false)
        {
            LoadIncludesIntoHeader(skipCSS);
            base.OnInit(e);

            if (!UserCanAccess())
            {
                Server.Transfer(Request.ApplicationPath + "/AccessDenied.aspx?Reason=" + Server.UrlEncode(_noAccessReason));
            }

            this.PreRender += new EventHandler(BindPageHeader);
        }

        private bool UserCanAccess()
        {
            if (Request.AppRelativeCurrentExecutionFilePath == null)
            {
                return false;
            }

            // Paths are lowercased, so the exemption checks and role-map lookups match regardless
            // of case.
            string filepath = Request.AppRelativeCurrentExecutionFilePath.ToLower();

            // The first two pages must match exactly. Any path containing "~/logout" or "~/spoc/"
            // is also exempt.
            if (filepath.Equals("~/accessdenied.aspx") ||
                filepath.Equals("~/loginviawindows.aspx") ||
                filepath.Contains("~/logout") ||
                filepath.Contains("~/spoc/"))
            {
                return true;
            }

            // Role checks apply only to authenticated requests.
            if (Request.IsAuthenticated)
            {
                if (this.Context.User.IsInRole("US Administrator") ||
                    this.Context.User.IsInRole("SS Administrator"))
                {
                    return true;
                }

                // Allow US Reporters to do just about anything they want.
                if (UserRole.userIsUSReporter() && filepath.Contains("us/usd/reports/"))
                {
                    return true;
                }

                // Check the role map

                Hashtable rolesForPage =
                    (Hashtable)Application["PageRoles"];

                // The role map is loaded once from PageRoles and kept in application state for
                // later requests.
                if (rolesForPage == null)
                {
                    Application["PageRoles"] =
                        new PageRoles().getPageRoles();
                    rolesForPage =
                        (Hashtable)Application["PageRoles"];
                }

                if (rolesForPage != null)
                {
                    // Keys are page paths such as "~/admin/users.aspx". An extensionless path like
                    // "~/admin/users" is retried with ".aspx" appended.
                    Hashtable roles = (Hashtable)rolesForPage[filepath];
                    if (roles == null)
                    {
                        roles = (Hashtable)rolesForPage[filepath + ".aspx"];
                        if (roles == null)
                        {
                            _noAccessReason = "Page not found in role map: " + filepath;
                            return false;
                        }
                    }
                    int rolesCount = 0;
                    string rolesString = "";
                    // Only the role names (the keys) are used. Access is granted at the first role
                    // the user holds. Otherwise the names are collected for the reason: roles A
                    // and B give "User must be a member of one of the following roles: A, B".
                    foreach (string role in roles.Keys)
                    {
                        rolesCount++;
                        if (rolesCount > 1)
                        {
                            rolesString += ", ";
                        }
                        rolesString += role;
                        if (this.Context.User.IsInRole(role))
                        {
                            return true;
                        }
                    }
                    if (rolesCount > 1)
                    {
                        _noAccessReason = "User must be a member of one of the following roles: " + rolesString;
                    }
                    else
                    {
                        _noAccessReason = "User must be a member of the role: " + rolesString;
                    }
                    return false;
                }

                _noAccessReason = "No Role Map found for application";
                return false;
            }

            return true;
        }

        private void LoadIncludesIntoHeader(bool skipCSS = false)
        {
            // Nothing is injected when the page has no server-side head.
            if (Page.Header != null)
            {
                StringBuilder stringBuilder = new StringBuilder();

                // The stylesheets are skipped when skipCSS is true. The scripts are always added,
                // with jQuery first so the later scripts can use it.
                stringBuilder.Append("\n\n");
                if (!skipCSS)
                {                    
                    stringBuilder.AppendFormat("\t<link href=\"{0}\" rel=\"stylesheet\" />\n", ResolveClientUrl("~/ClientScripts/iFrameDialog.css"));
                }
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/Scripts/jquery-1.12.4.min.js"));
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/Scripts/jquery-migrate-1.2.1.js"));
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/Scripts/jquery-ui-1.10.3.min.js"));
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/ClientScripts/iFrameDialog.js"));
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/ClientScripts/$$.js"));
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/ClientScripts/$$_config.aspx"));
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/ClientScripts/$$_paths.aspx"));
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/Scripts/googleanalytics.min.js"));
                if (!skipCSS)
                {                    
                    stringBuilder.AppendFormat("\t<link href=\"{0}\" rel=\"stylesheet\" />\n", ResolveClientUrl("~/Legacy/Legacy.css"));
                }
                // Adding the culture name to the URL gives each culture its own URL, so a cached
                // script for one culture is not reused for another.
                stringBuilder.AppendFormat("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", ResolveClientUrl("~/ClientScripts/LR.aspx?cachebuster=" + System.Globalization.CultureInfo.CurrentCulture.Name));
                stringBuilder.Append("\n\n");

                // Inserted at index 0, so these includes come before any other content in the page
                // head.
                Page.Header.Controls.AddAt(0, new Literal { Text = stringBuilder.ToString() });
            }
        }

        /// <summary>
        /// Runs at PreRender so data-binding expressions in the head are evaluated.
        /// </summary>
        private void BindPageHeader(object sender, EventArgs e)
        {
            if (Page.Header != null)
            { Page.Header.DataBind(); }
        }

        /// <summary>
        /// Response.Redirect with endResponse true ends the request. So a missing or non-local
        /// ReturnURL reloads the current original URL, and only an accepted one reaches the second
        /// redirect.
        /// </summary>
        protected static void ReturnToURL()
        {
            string returnUrl = HttpContext.Current.Request.QueryString["ReturnURL"];

            if (returnUrl == null || !IsLocalUrl(returnUrl))
            {
                HttpContext.Current.Response.Redirect(HttpContext.Current.Request.Url.OriginalString, true); //reload the URL, but with URL params
            }

            HttpContext.Current.Response.Redirect(returnUrl.ToStringOrDefault(""), true);
        }

        /// <summary>
        /// Applies the same rule as Authentication's IsLocalUrl: a single leading '/' (or "~/"),
        /// with a second character that is not '/', '\', whitespace or a control character.
        /// </summary>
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

        protected static string ReturnURL()
        {
            return ReturnURL("");
        }

        /// <summary>
        /// The anchor is appended before encoding, so '#' ends up inside the parameter value. For
        /// example, "/app/page.aspx?id=5" with anchor "top" gives
        /// "ReturnURL=%2fapp%2fpage.aspx%3fid%3d5%23top".
        /// </summary>
        protected static string ReturnURL(string anchorName)
        {
            string url = HttpContext.Current.Request.Url.PathAndQuery;

            if (anchorName != "")
            {
                url = string.Format(url + "#{0}", anchorName);
            }

            string encodedUrl = HttpContext.Current.Server.UrlEncode(url);

            return "ReturnURL=" + encodedUrl;
        }
    }
}
