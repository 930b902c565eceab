using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace BrasaRa.DataObjects
{
    /// <summary>The site's folders and addresses.</summary>
    public static partial class Paths
    {
        // kept at start for the background jobs, which run without a request
        private static string _persistedRootUrl;
        private static string _persistedFolder;

        /// <summary>The site's folder on disk.</summary>
        public static string ApplicationFolder()
        {
            return _persistedFolder ?? HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>The site's address with its virtual folder and a closing slash, e.g. "http://127.0.0.1:8080/" (callers append "Learner/...").</summary>
        public static string ApplicationRootUrl(bool withTrailingSlash = true)
        {
            string url = ApplicationUrl();
            return withTrailingSlash ? url + "/" : url;
        }

        /// <summary>The site's address without a closing slash.</summary>
        public static string ApplicationUrl()
        {
            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                try
                {
                    HttpRequest request = context.Request;
                    return (request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath).TrimEnd('/');
                }
                catch (Exception)
                {
                    // outside a hosted request (a background job, or a request's context without its application) the settings below give the address
                }
            }
            if (_persistedRootUrl != null)
            {
                return _persistedRootUrl;
            }
            string host = ConfigurationManager.AppSettings?["hostname"] ?? "127.0.0.1";
            string folder = ConfigurationManager.AppSettings?["VelreVioFolder"] ?? "/";
            return ("http://" + host + folder).TrimEnd('/');
        }

        /// <summary>The URL of one of the site's images (under ~/shared/images/), e.g. GetImage("grids/spacer.gif").</summary>
        public static string GetImage(string name)
        {
            return (HttpContext.Current != null ? VirtualPathUtility.ToAbsolute("~/") : ApplicationRootUrl(true)) + "shared/images/" + name;
        }

        /// <summary>Custom certificate templates, one folder each: ~/Data/Templates/Certificates/Custom (no closing separator).</summary>
        public static string GetCertificatesCustomTemplateFolder()
        {
            return Path.Combine(ApplicationFolder(), "Data", "Templates", "Certificates", "Custom");
        }

        /// <summary>Custom sign-in sheet templates, one folder each (with a closing separator: callers append the name).</summary>
        public static string GetSignInSheetsCustomTemplateFolder()
        {
            return Path.Combine(ApplicationFolder(), "Data", "Templates", "SignInSheets", "Custom") + Path.DirectorySeparatorChar;
        }

        /// <summary>The sign-in sheet templates shipped with the site: ~/shared/templates/SignInSheets (no closing separator).</summary>
        public static string GetSignInSheetsBuiltInTemplateFolder()
        {
            return Path.Combine(ApplicationFolder(), "shared", "templates", "SignInSheets");
        }

        /// <summary>Uploaded sign-in sheet templates waiting to be installed (no closing separator); made when missing, like ~/Data/Temp.</summary>
        public static string GetSignInSheetsTempTemplateFolder()
        {
            return Directory.CreateDirectory(Path.Combine(ApplicationFolder(), "Data", "Temp", "SignInSheets")).FullName;
        }

        /// <summary>An app-relative URL ("~/...") as an absolute URL of this site.</summary>
        public static string ResolveServerUrl(string url)
        {
            string path = url.StartsWith("~/", StringComparison.Ordinal) ? url.Substring(2) : url.TrimStart('/');
            return ApplicationRootUrl(true) + path;
        }

        public static string VelreVioUrl()
        {
            return ApplicationUrl();
        }

        public static void PersistApplicationPathsForHangfire()
        {
            _persistedRootUrl = ApplicationUrl();
            _persistedFolder = ApplicationFolder();
        }

        public static string DataDefaultFolder()
        {
            return Path.Combine(ApplicationFolder(), "Data", "Default");
        }

        /// <summary>The learning site's logos (no closing separator); made when missing, like ~/Data/Temp.</summary>
        public static string DataDefaultLogosFolder()
        {
            return Directory.CreateDirectory(Path.Combine(DataDefaultFolder(), "Logos")).FullName;
        }

        public static string DataDefaultLogosUrl()
        {
            return ApplicationUrl() + "/Data/Default/Logos/";
        }

        /// <summary>The folder of a course's attachments, relative to the site, e.g. "Data/TrainingCourses/12/Attachments".</summary>
        public static string GetCourseAttachmentFileFolderRelativePath(int trainingCourseId)
        {
            return "Data/TrainingCourses/" + trainingCourseId + "/Attachments";
        }
    }
}
