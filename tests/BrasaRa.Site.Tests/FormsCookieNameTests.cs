using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Security;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>The installation's own forms cookie name (Startup.InitializeFormsAuthentication), as Mono's
    /// FormsAuthenticationModule reads it: from the authentication section of the path each HttpApplication serves first.</summary>
    public class FormsCookieNameTests
    {
        [Fact]
        public void EveryPathReadsTheTicketUnderTheNameItIsWrittenUnderWhenTheSiteStartsOnALocationPath()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (root != null && !Directory.Exists(Path.Combine(root, "013_BrasaRa")))
            {
                root = Path.GetDirectoryName(root);
            }
            Assert.NotNull(root);

            // the site's Web.config, hosted in its own application domain with this test's bin
            string site = Path.Combine(Path.GetTempPath(), "h10d-forms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            File.Copy(Path.Combine(root, "013_BrasaRa", "src", "Web.config"), Path.Combine(site, "Web.config"));
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(file, Path.Combine(site, "bin", Path.GetFileName(file)));
            }
            try
            {
                var host = (FormsCookieNameHost)ApplicationHost.CreateApplicationHost(typeof(FormsCookieNameHost), "/", site);
                string[] names = host.NamesReadAfterStartingOn("Login/Register.aspx", "Default.aspx", "Learner/Default.aspx", "Manager/Default.aspx", "api/x", "Login/Default.aspx", "SAML/x.aspx");

                Assert.StartsWith(".MONOAUTHhttp://", names[0]);
                Assert.All(names, name => Assert.Equal(names[0], name));
            }
            finally
            {
                Directory.Delete(site, true);
            }
        }
    }

    public class FormsCookieNameHost : MarshalByRefObject
    {
        /// <summary>The name the ticket is written under after the site started on the first path, then the names that
        /// the authentication sections of the other paths give.</summary>
        public string[] NamesReadAfterStartingOn(string first, params string[] paths)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest(first, "", TextWriter.Null));
            typeof(Startup).GetMethod("InitializeFormsAuthentication", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

            return new[] { FormsAuthentication.FormsCookieName }.Concat(paths.Select(path =>
            {
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest(path, "", TextWriter.Null));
                return ((AuthenticationSection)WebConfigurationManager.GetSection("system.web/authentication")).Forms.Name;
            })).ToArray();
        }
    }
}
