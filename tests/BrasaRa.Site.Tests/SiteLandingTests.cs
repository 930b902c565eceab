using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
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
        public SiteLandingTests()
        {
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
        }

        [Fact]
        public void SignedInLearnerAtTheStartPageIsSentToTheLearnerSite()
        {
            SiteDataTests.UseDatabase();
            var user = new User { FirstName = "Lana", LastName = "Tester", eMail = "lana" + Guid.NewGuid().ToString("N") + "@example.test" };
            user.Save();
            var context = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
            context.User = new GenericPrincipal(new GenericIdentity(user.ID.ToString(), "Forms"), User.Get(user.ID, true).RoleNames());
            HttpContext.Current = context;

            // the page's role map lets any user in (else the page transfers to AccessDenied.aspx)
            new Default().ProcessRequest(context);
            Assert.EndsWith("learner/home", context.Response.RedirectLocation);
            HttpContext.Current = null;
        }

        [Fact]
        public void LowerCaseLinkReachesTheFolderAndPageAsTheSiteSpellsThem()
        {
            string folder = "H4Learner" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Directory.CreateDirectory(Path.Combine(HttpRuntime.AppDomainAppPath, folder));
            File.WriteAllText(Path.Combine(HttpRuntime.AppDomainAppPath, folder, "Default.aspx"), "");
            MethodInfo serve = typeof(Global).Assembly.GetType("BrasaRa.Helpers").GetMethod("ServePathAsOnDisk", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                foreach (string asked in new[] { folder.ToLower() + "/", folder.ToLower() + "/default.ASPX" })
                {
                    // at the request's start (Application_BeginRequest); the query string stays
                    HttpContext.Current = new HttpContext(new SimpleWorkerRequest(asked, "logout", TextWriter.Null));
                    serve.Invoke(null, null);
                    Assert.Equal("/" + folder + "/Default.aspx", HttpContext.Current.Request.FilePath);
                    Assert.Equal("logout", HttpContext.Current.Request.QueryString.ToString());
                }

                // a path that the site has not stays as it is (Application_EndRequest sends it on, or answers 404)
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest(folder.ToLower() + "/home", "", TextWriter.Null));
                serve.Invoke(null, null);
                Assert.Equal("/" + folder.ToLower() + "/home", HttpContext.Current.Request.Path);
            }
            finally
            {
                Directory.Delete(Path.Combine(HttpRuntime.AppDomainAppPath, folder), true);
                HttpContext.Current = null;
            }
        }
    }
}
