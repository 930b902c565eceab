/*
 * Tests the learner's way into the site through System.Web, with no web server: the start page's
 * redirect, the site's non-public Helpers routine that maps a lower-cased request onto the folder
 * and page as spelled on disk, and the learner login page served inside its own ASP.NET
 * application domain. The constructor seeds the AppDomain data that HttpRuntime reads for the
 * application path, so contexts can be built in the test process. The first two tests read and set
 * HttpContext.Current and clear it afterwards. SignedInPageHost runs in the hosted domain, where
 * its SignedInRequest supplies a forms cookie and whole-path values, and signals when the request
 * ends.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using BrasaRa.DataObjects;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// A signed-in learner lands at the site's start page (Default.aspx), which sends them on by the site's own lower-case
    /// link (learner/home), which reaches the folder as the site spells it (Learner) under Mono's case-sensitive paths.
    /// </summary>
    public class SiteLandingTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test; the null
        /// check keeps values already set by an earlier instance in the same domain.
        /// </summary>
        public SiteLandingTests()
        {
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                // HttpRuntime.AppDomainAppPath comes from this slot, so the test output folder
                // becomes the application root where the second test creates its folder and the
                // third starts its search.
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
        }

        [Fact]
        public void SignedInLearnerAtTheStartPageIsSentToTheLearnerSite()
        {
            // Data access must point at the tests' database before the user below is saved.
            SiteDataTests.UseDatabase();
            // The GUID keeps the address different on every run.
            var user = new User { FirstName = "Lana", LastName = "Tester", eMail = "lana" + Guid.NewGuid().ToString("N") + "@example.test" };
            user.Save();
            // The response is written to a StringWriter that is never read; only the redirect
            // location is checked.
            var context = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
            // The identity name is the user's ID as text, with the roles read back from the stored
            // user, so the page sees an authenticated user with roles.
            context.User = new GenericPrincipal(new GenericIdentity(user.ID.ToString(), "Forms"), User.Get(user.ID, true).RoleNames());
            HttpContext.Current = context;

            // the page's role map lets any user in (else the page transfers to AccessDenied.aspx)
            new Default().ProcessRequest(context);
            // The second test checks that such a lower-case link still reaches a mixed-case
            // folder.
            Assert.EndsWith("learner/home", context.Response.RedirectLocation);
            // Cleared so later tests do not see this request.
            HttpContext.Current = null;
        }

        [Fact]
        public void LowerCaseLinkReachesTheFolderAndPageAsTheSiteSpellsThem()
        {
            // A mixed-case name with a random part, so the lower-cased request differs from the
            // disk spelling and is new on each run.
            string folder = "H4Learner" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(Path.Combine(HttpRuntime.AppDomainAppPath, folder));
            // An empty page file is enough; only its presence and spelling on disk matter.
            File.WriteAllText(Path.Combine(HttpRuntime.AppDomainAppPath, folder, "Default.aspx"), "");
            // The routine is static and non-public, so it is found by reflection on the site
            // assembly's BrasaRa.Helpers type.
            MethodInfo serve = typeof(Global).Assembly.GetType("BrasaRa.Helpers").GetMethod("ServePathAsOnDisk", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                // Two spellings: the folder with a trailing slash, which must reach its
                // Default.aspx, and the page with a lower-case name and upper-case extension.
                foreach (string asked in new[] { folder.ToLower() + "/", folder.ToLower() + "/default.ASPX" })
                {
                    // at the request's start (Application_BeginRequest); the query string stays
                    HttpContext.Current = new HttpContext(new SimpleWorkerRequest(asked, "logout", TextWriter.Null));
                    // No arguments: the routine reads and rewrites HttpContext.Current's request.
                    serve.Invoke(null, null);
                    // For example "h4learnerab12cd34/" becomes "/H4Learnerab12cd34/Default.aspx".
                    Assert.Equal("/" + folder + "/Default.aspx", HttpContext.Current.Request.FilePath);
                    Assert.Equal("logout", HttpContext.Current.Request.QueryString.ToString());
                }

                // a path that the site has not stays as it is (Application_EndRequest sends it on, or answers 404)
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest(folder.ToLower() + "/home", "", TextWriter.Null));
                serve.Invoke(null, null);
                // No "home" page exists on disk, so the path keeps its lower case.
                Assert.Equal("/" + folder.ToLower() + "/home", HttpContext.Current.Request.Path);
            }
            finally
            {
                // Deleted recursively, with the page file inside, even when an assertion fails.
                Directory.Delete(Path.Combine(HttpRuntime.AppDomainAppPath, folder), true);
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void SignedInLearnerLoginPageSendsTheBrowserToTheLoginPageWithItsAddressAndHash()
        {
            // Walks up from the test output folder until a parent holds 013_BrasaRa; if none does,
            // root ends as null and Path.Combine below throws ArgumentNullException.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (root != null && !Directory.Exists(Path.Combine(root, "013_BrasaRa")))
            {
                root = Path.GetDirectoryName(root);
            }
            string src = Path.Combine(root, "013_BrasaRa", "src");

            // the site's pages and Web.config (without the OWIN module, which would start the whole site), hosted with this test's bin
            string site = Path.Combine(Path.GetTempPath(), "brasara-login-" + Guid.NewGuid().ToString("N"));
            // The bin folder is where the hosted application loads this test's assemblies from.
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            string config = File.ReadAllText(Path.Combine(src, "Web.config"));
            // Cuts the text from "<httpModules>" through the end of "</httpModules>": with the
            // start at 100 and the end tag at 150, 150 + 14 - 100 = 64 characters go. If either
            // tag is missing, IndexOf gives -1 and Remove throws.
            int modules = config.IndexOf("<httpModules>", StringComparison.Ordinal);
            File.WriteAllText(Path.Combine(site, "Web.config"), config.Remove(modules, config.IndexOf("</httpModules>", StringComparison.Ordinal) + "</httpModules>".Length - modules));
            // A page missing from the source is skipped, so the request for it would then fail the
            // status check.
            foreach (string page in new[] { Path.Combine("Learner", "login.aspx"), Path.Combine("Anonymous", "RedirectToLoginPage.aspx") })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, page)));
                if (File.Exists(Path.Combine(src, page))) File.Copy(Path.Combine(src, page), Path.Combine(site, page));
            }
            // Every DLL of the test output is copied, this test assembly among them, so
            // SignedInPageHost can be loaded in the new domain.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));
            }
            try
            {
                // The host object lives in a new application domain rooted at the temporary site;
                // the call returns a proxy to it.
                var host = (SignedInPageHost)ApplicationHost.CreateApplicationHost(typeof(SignedInPageHost), "/", site);
                string answer = host.Get("Learner/login.aspx", "x=1");

                // the page's script, run by the browser at Learner/login.aspx?x=1#f, goes to /Login/Default.aspx?ReturnUrl=%2FLearner%2Flogin.aspx%3Fx%3D1%23f
                Assert.True(answer.StartsWith("200"), answer);
                // The page has to build its return address in the browser from pathname, search
                // and hash; the hash never reaches the server, so the server cannot build it.
                Assert.Contains("window.location.replace(\"/Login/Default.aspx?ReturnUrl=\" + encodeURIComponent(window.location.pathname + window.location.search + window.location.hash))", answer);
            }
            finally
            {
                // Removes the temporary site even when the request or an assertion fails.
                Directory.Delete(site, true);
            }
        }
    }

    /// <summary>Answers a request of the site's pages made by a signed-in user, as the site's pages see it (paths as the site spells them).</summary>
    public class SignedInPageHost : MarshalByRefObject
    {
        /// <summary>
        /// Runs inside the hosted domain and returns the status code, a space, then the response
        /// body, for example "200 &lt;html&gt;...".
        /// </summary>
        public string Get(string page, string query)
        {
            // The provider type is a non-public nested class of Helpers, so Activator is asked to
            // use a non-public constructor; registering it lets paths resolve as they are spelled
            // on disk.
            HostingEnvironment.RegisterVirtualPathProvider((VirtualPathProvider)Activator.CreateInstance(typeof(Global).Assembly.GetType("BrasaRa.Helpers+PathAsOnDiskProvider"), true));
            var output = new StringWriter();
            // A non-persistent forms cookie for the user name "1"; the request sends it as its
            // cookie header.
            var request = new SignedInRequest(page, query, output, FormsAuthentication.GetAuthCookie("1", false));
            HttpRuntime.ProcessRequest(request);
            // HttpRuntime.ProcessRequest can return before the response is done, so this waits for
            // EndOfRequest for up to a minute; if time runs out, the status is whatever was sent
            // by then, 0 if nothing.
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            return request.Status + " " + output;
        }

        /// <summary>
        /// A SimpleWorkerRequest that reports the page's whole path, sends the forms cookie,
        /// records the status and signals when it ends.
        /// </summary>
        private class SignedInRequest : SimpleWorkerRequest
        {
            private readonly HttpCookie _cookie;
            private readonly string _path;
            /// <summary>
            /// Set once, in EndOfRequest; Get waits on it.
            /// </summary>
            public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
            public int Status;

            public SignedInRequest(string page, string query, TextWriter output, HttpCookie cookie) : base(page, query, output)
            {
                _cookie = cookie;
                // Kept with a leading "/", so "Learner/login.aspx" becomes "/Learner/login.aspx".
                _path = "/" + page;
            }

            // the page's whole path (SimpleWorkerRequest takes what follows a page's first "/" as path info)
            public override string GetUriPath() { return _path; }
            public override string GetFilePath() { return _path; }
            public override string GetPathInfo() { return string.Empty; }
            /// <summary>
            /// Drops the leading "/" and switches separators: "/Learner/login.aspx" maps to the
            /// application path plus Learner and login.aspx joined with the platform's separator.
            /// </summary>
            public override string GetFilePathTranslated() { return HttpRuntime.AppDomainAppPath + _path.Substring(1).Replace('/', Path.DirectorySeparatorChar); }

            public override string GetKnownRequestHeader(int index)
            {
                // Only the cookie header is replaced, as "name=value"; every other known header
                // comes from the base request.
                return index == HeaderCookie ? _cookie.Name + "=" + _cookie.Value : base.GetKnownRequestHeader(index);
            }

            public override void SendStatus(int statusCode, string statusDescription)
            {
                // Kept so Get can put the code in front of the body.
                Status = statusCode;
                base.SendStatus(statusCode, statusDescription);
            }

            public override void EndOfRequest()
            {
                // The base work runs first, so the waiting thread reads a finished response.
                base.EndOfRequest();
                Done.Set();
            }
        }
    }
}
