using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using System.Web.Security;
using BrasaRa.DataObjects;

namespace BrasaRa
{
    /// <summary>
    /// Helper functions are moved here to reduce code in Application_*/Session_* methods.
    /// Makes it easier to read the actual request workflow.
    /// </summary>
    internal static class Helpers
    {
        internal static void RedirectToTermsOfService(string path)
        {
            // Only signed-in users on a page of the five sites are held at the terms page. API
            // calls and the terms page itself are exempt, so the transfer cannot loop.
            if (!HttpContext.Current.Request.IsAuthenticated) return;
            if (path.Contains("/instructor/api")
                || path.Contains("/learner/api")
                || path.Contains("/manager/api")
                || path.Contains("/cle/api")
                || path.Contains("/cpd/api")
                || path.Contains("/login/tos")) return;
            if (!path.Contains("/instructor/")
                && !path.Contains("/learner/")
                && !path.Contains("/manager/")
                && !path.Contains("/cle/")
                && !path.Contains("/cpd/")) return;
            var config = new SystemConfiguration();
            if (!config.TermsOfServiceEnabled) return;
            var user = User.GetCurrentUser(true);
            if (user.TermsOfServiceAccepted) return;
            // The terms page replaces the requested one with acceptance required, and End stops
            // the rest of the request.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Server.Transfer("~/Login/TOS.aspx?requireAcceptance=true");
            HttpContext.Current.Response.End();
        }

        internal static void TransitionToHttps()
        {
            var response = HttpContext.Current.Response;
            // Headers and body are cleared so that only RedirectToHttps's output is sent.
            response.Clear();
            response.ClearContent();
            response.ClearHeaders();
            HttpContext.Current.Server.Transfer("~/anonymous/RedirectToHttps.aspx");
            response.End();
        }

        internal static void PreserveHashOnFormsAuthenticationRedirect()
        {
            var request = HttpContext.Current.Request;
            var response = HttpContext.Current.Response;
            // Requests for the login page itself are skipped; the login URL is compared without
            // its '?'.
            if (request.Path.ToLower().Contains(FormsAuthentication.LoginUrl.Replace("?", "").ToLower())) return;
            if (!response.IsRequestBeingRedirected) return;
            if (!response.RedirectLocation.ToLower().Contains(FormsAuthentication.LoginUrl.ToLower())) return;
            response.Clear();
            response.ClearContent();
            response.ClearHeaders();
            HttpContext.Current.Server.Transfer("~/anonymous/RedirectToLoginPage.aspx");
            response.End();
        }

        /// <summary>
        /// The site's own links and transfers are written for a case-insensitive host ("/login/?logout", "~/learner"), while
        /// Mono's paths are case-sensitive: the virtual path as the site's files and folders spell it, each part compared
        /// ignoring case; the path unchanged when the site has no such file or folder.
        /// </summary>
        internal static string PathAsOnDisk(string virtualPath)
        {
            // Example with the app at "/": "/LEARNER/default.aspx", where the disk has
            // learner/Default.aspx, gives "/learner/Default.aspx".
            string root = VirtualPathUtility.AppendTrailingSlash(HttpRuntime.AppDomainAppVirtualPath);
            virtualPath = VirtualPathUtility.ToAbsolute(virtualPath);
            // Paths outside the application are returned unchanged.
            if (!virtualPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)) return virtualPath;
            string[] parts = virtualPath.Substring(root.Length).Split('/');
            string folder = HttpRuntime.AppDomainAppPath;
            // The walk stops at the first empty part, so a trailing slash ends it and later parts
            // keep their spelling.
            for (int i = 0; i < parts.Length && parts[i].Length > 0; i++)
            {
                string path = Path.Combine(folder, parts[i]);
                // An exact-case match is kept. Otherwise the first entry equal ignoring case is
                // taken; none means the path is returned as given.
                if (!File.Exists(path) && !Directory.Exists(path))
                {
                    parts[i] = Directory.Exists(folder) ? Directory.EnumerateFileSystemEntries(folder).Select(Path.GetFileName)
                        .FirstOrDefault(name => string.Equals(name, parts[i], StringComparison.OrdinalIgnoreCase)) : null;
                    if (parts[i] == null) return virtualPath;
                    path = Path.Combine(folder, parts[i]);
                }
                folder = path;
            }
            // root ends in '/', so joining the parts yields an absolute virtual path.
            return root + string.Join("/", parts);
        }

        /// <summary>
        /// At the start of a request for a path that the site's files spell otherwise: serves it with that file, or with the
        /// folder's default page (as Mono's server does for a folder it finds itself).
        /// </summary>
        internal static void ServePathAsOnDisk()
        {
            var context = HttpContext.Current;
            string path = PathAsOnDisk(context.Request.Path);
            if (path == context.Request.Path) return;
            // A folder is served by its Default.aspx, and only when that file exists.
            if (Directory.Exists(context.Server.MapPath(path))) path = VirtualPathUtility.AppendTrailingSlash(path) + "Default.aspx";
            if (File.Exists(context.Server.MapPath(path))) context.RewritePath(path, string.Empty, null, true); // the query string stays
        }

        /// <summary>The site's pages found by PathAsOnDisk, also where the site transfers to or executes them ("~/learner/default.aspx").</summary>
        internal class PathAsOnDiskProvider : VirtualPathProvider
        {
            /// <summary>
            /// Every lookup, cache dependencies included, is passed to the previous provider with
            /// the path as the disk spells it.
            /// </summary>
            public override bool FileExists(string virtualPath) { return Previous.FileExists(PathAsOnDisk(virtualPath)); }
            public override VirtualFile GetFile(string virtualPath) { return Previous.GetFile(PathAsOnDisk(virtualPath)); }
            public override bool DirectoryExists(string virtualDir) { return Previous.DirectoryExists(PathAsOnDisk(virtualDir)); }
            public override VirtualDirectory GetDirectory(string virtualDir) { return Previous.GetDirectory(PathAsOnDisk(virtualDir)); }
            public override CacheDependency GetCacheDependency(string virtualPath, System.Collections.IEnumerable virtualPathDependencies, DateTime utcStart)
            {
                return Previous.GetCacheDependency(PathAsOnDisk(virtualPath), virtualPathDependencies?.Cast<string>().Select(PathAsOnDisk).ToArray(), utcStart);
            }
        }
    }
}
