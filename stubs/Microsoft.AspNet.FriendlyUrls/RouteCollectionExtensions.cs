// Stand-in for the package Microsoft.AspNet.FriendlyUrls (no registry here serves it): extensionless URLs for WebForms pages.
using System;
using System.Web;
using System.Web.Hosting;
using System.Web.Routing;

namespace Microsoft.AspNet.FriendlyUrls
{
    public static class RouteCollectionExtensions
    {
        /// <summary>Serves "~/a/b" with the page "~/a/b.aspx" when that file exists; the segments after it stay in the URL.</summary>
        public static void EnableFriendlyUrls(this RouteCollection routes)
        {
            routes.Add(new FriendlyUrlRoute());
        }
    }

    /// <summary>Finds the longest leading part of an extensionless path that names an .aspx page of the site.</summary>
    public class FriendlyUrlRoute : RouteBase
    {
        public const string PageExtension = ".aspx";

        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            // AppRelativeCurrentExecutionFilePath is "~/a/b"; a path ending in '/' is a folder (its default page).
            string path = httpContext.Request.AppRelativeCurrentExecutionFilePath;
            if (string.IsNullOrEmpty(path) || path.EndsWith("/", StringComparison.Ordinal) || VirtualPathUtility.GetExtension(path).Length > 0)
            {
                return null;
            }

            string candidate = path;
            while (candidate.Length > 2)
            {
                string page = candidate + PageExtension;
                if (HostingEnvironment.VirtualPathProvider != null && HostingEnvironment.VirtualPathProvider.FileExists(page))
                {
                    var data = new RouteData(this, new PageRouteHandler(page, true));
                    data.Values["FriendlyUrlSegments"] = path.Substring(candidate.Length).Trim('/');
                    return data;
                }
                int slash = candidate.LastIndexOf('/');
                if (slash <= 1)
                {
                    break;
                }
                candidate = candidate.Substring(0, slash);
            }
            return null;
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }
    }
}
