using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using BrasaRa.DataObjects;
using ComponentSpace.SAML2;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// SAML sign-in (SAML/Login.aspx → identity provider → SAML/AssertionConsumerService.aspx): the service provider's
    /// request reaches the stand-in identity provider, which answers with the person who signs in; and SAML sign-out
    /// (Logout.aspx → identity provider → SAML/SLOService.aspx).
    /// </summary>
    public class SamlStandInTests
    {
        /// <summary>One request to a handler or page, as the server hands it over (method, URL, form body).</summary>
        private class Request : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// Verb returned to ASP.NET through GetHttpVerbName; it also decides whether a form
            /// content type is reported.
            /// </summary>
            private readonly string method;
            /// <summary>
            /// Form body as UTF-8 bytes, served whole as the preloaded entity body, so ASP.NET
            /// finds the entire body already present.
            /// </summary>
            private readonly byte[] body;
            private readonly StringWriter output;

            /// <summary>
            /// The public constructor parses the URL and creates the writer here, so the private
            /// constructor can both pass the writer to the base class and keep it for Output.
            /// </summary>
            public Request(string method, string url, string form) : this(method, new Uri(url), form, new StringWriter())
            {
            }

            /// <summary>
            /// The base class takes the page path without its leading slash and the query without
            /// its '?'; for example, a URL ending in /saml-idp/sso?SAMLRequest=x gives
            /// 'saml-idp/sso' and 'SAMLRequest=x'.
            /// </summary>
            private Request(string method, Uri url, string form, StringWriter output) : base(url.AbsolutePath.TrimStart('/'), url.Query.TrimStart('?'), output)
            {
                this.method = method;
                this.output = output;
                // A null form (every GET here) becomes an empty body, so Content-Length is
                // reported as 0.
                body = Encoding.UTF8.GetBytes(form ?? "");
            }

            /// <summary>
            /// The tests flush the response before reading this, since the response body reaches
            /// the writer on flush.
            /// </summary>
            public string Output { get { return output.ToString(); } }
            public override string GetHttpVerbName() { return method; }
            public override string GetKnownRequestHeader(int index)
            {
                // Only POSTs claim a URL-encoded form content type, which lets ASP.NET parse the
                // body into Request.Form; GETs fall through to the base header.
                if (index == HeaderContentType && method == "POST") return "application/x-www-form-urlencoded";
                if (index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        }

        /// <summary>
        /// Pulls a hidden input's value by regex, assuming name comes directly before value, both
        /// in double quotes. The value is HTML-decoded so it can be URL-encoded again for the next
        /// POST. A missing field gives an empty string, since an unmatched group's Value is empty.
        /// </summary>
        private static string Field(string html, string name)
        {
            return HttpUtility.HtmlDecode(Regex.Match(html, "name=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value);
        }

        [Fact]
        public void SignInRequestReachesTheStandInIdentityProviderAndItsAnswerNamesThePersonForTheServiceProvider()
        {
            // an application path for the requests, as the server gives one
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                // ASP.NET reads these AppDomain keys for the application's physical and virtual
                // paths. They are set only when nothing has set them yet, so both tests can run in
                // either order.
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            // The library's configuration is static, so each test replaces it whole. The partner
            // name added next must match the name passed to InitiateSSO and the one ReceiveSSO
            // reports.
            SAMLController.Configuration = new Configuration { ServiceProviderName = "http://127.0.0.1/", AssertionConsumerServiceUrl = "http://127.0.0.1/SAML/AssertionConsumerService.aspx" };
            SAMLController.Configuration.PartnerIdentityProviders["StandInIdentityProvider"] = new PartnerIdentityProvider { Name = "StandInIdentityProvider", SingleSignOnServiceUrl = "http://127.0.0.1/saml-idp/sso" };

            // the service provider (SAML/Login.aspx through SAML.Utilities) sends the browser to the identity provider
            var login = new HttpContext(new Request("GET", "http://127.0.0.1/SAML/Login.aspx", null));
            HttpContext.Current = login;
            // '/learner/' is the relay state; it travels through the identity provider and comes
            // back from ReceiveSSO unchanged.
            SAMLServiceProvider.InitiateSSO(login.Response, "/learner/", "StandInIdentityProvider");
            string location = login.Response.RedirectLocation;
            // The request travels in the query string of the identity provider's SSO URL, so that
            // URL can be replayed directly as the next GET.
            Assert.StartsWith("http://127.0.0.1/saml-idp/sso?SAMLRequest=", location);

            // the identity provider asks who signs in, then answers for that person
            var idp = new StandInIdentityProvider();
            var ask = new Request("GET", location, null);
            var askContext = new HttpContext(ask);
            // The first visit carries only the SAMLRequest query, so the identity provider renders
            // a form asking for the user; flushing pushes that HTML into the request's output.
            idp.ProcessRequest(askContext);
            askContext.Response.Flush();
            Assert.Contains("name=\"user\"", ask.Output);
            // The second visit posts that form back with the same SAMLRequest, the relay state
            // URL-encoded ('/learner/' becomes %2flearner%2f) and the user's e-mail with '@'
            // encoded as %40.
            string form = "SAMLRequest=" + HttpUtility.UrlEncode(Field(ask.Output, "SAMLRequest")) + "&RelayState=%2flearner%2f&user=mara%40example.test";
            var answer = new Request("POST", "http://127.0.0.1/saml-idp/sso", form);
            var answerContext = new HttpContext(answer);
            idp.ProcessRequest(answerContext);
            answerContext.Response.Flush();
            string page = answer.Output;
            // The answer is a page whose form targets the assertion consumer service, carrying
            // SAMLResponse and RelayState as hidden fields that are scraped for the final POST.
            Assert.Contains("action=\"http://127.0.0.1/SAML/AssertionConsumerService.aspx\"", page);

            // the assertion consumer service reads the answer: the identity provider, the person and the e-mail attribute
            var acs = new HttpContext(new Request("POST", "http://127.0.0.1/SAML/AssertionConsumerService.aspx",
                "SAMLResponse=" + HttpUtility.UrlEncode(Field(page, "SAMLResponse")) + "&RelayState=" + HttpUtility.UrlEncode(Field(page, "RelayState"))));
            HttpContext.Current = acs;
            bool inResponseTo;
            string partner, format, userName, relayState;
            IDictionary<string, string> attributes;
            // ReceiveSSO reads the posted SAMLResponse and returns the partner, the name, the
            // attributes and the relay state through out parameters; inResponseTo and format are
            // not checked here.
            SAMLServiceProvider.ReceiveSSO(acs.Request, out inResponseTo, out partner, out format, out userName, out attributes, out relayState);
            Assert.Equal("StandInIdentityProvider", partner);
            Assert.Equal("mara@example.test", userName);
            Assert.Equal("mara@example.test", attributes["email"]);
            Assert.Equal("/learner/", relayState);
            // Cleared so later tests on the same thread don't see this request as current.
            HttpContext.Current = null;
        }

        [Fact]
        public void SamlSignOutGoesThroughTheIdentityProviderAndEndsSignedOutOnTheLoginPage()
        {
            // Sign-out needs a real user row, because its outcome is checked by reading a stored
            // preference of that user.
            SiteDataTests.UseDatabase();
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            SAMLController.Configuration = new Configuration { ServiceProviderName = "http://127.0.0.1/", AssertionConsumerServiceUrl = "http://127.0.0.1/SAML/AssertionConsumerService.aspx" };
            // This time the partner also has a single logout URL, which the asserted redirect
            // after Logout starts with.
            SAMLController.Configuration.PartnerIdentityProviders["StandInIdentityProvider"] = new PartnerIdentityProvider { Name = "StandInIdentityProvider", SingleSignOnServiceUrl = "http://127.0.0.1/saml-idp/sso", SingleLogoutServiceUrl = "http://127.0.0.1/saml-idp/slo" };

            // a learner signed in through SAML, with the session the site keeps for them
            var user = new User { FirstName = "Sam", LastName = "Tester", eMail = "sam" + Guid.NewGuid().ToString("N") + "@example.test" };
            // Saved so the user has an ID for the principal and the session; the GUID in the
            // e-mail keeps each run's user distinct.
            user.Save();
            // One in-process session is shared by every request below, so values put in at
            // Logout.aspx are still there at the SLO service.
            var session = new HttpSessionStateContainer("s", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            // a request of the learner's browser
            Func<string, HttpContext> signedIn = url =>
            {
                // Each call builds a new context for the URL and makes it current, giving every
                // step the same signed-in user and session.
                HttpContext.Current = new HttpContext(new Request("GET", url, null));
                // the site's settings (Web.config): its identity provider, and where that one answers a LogoutRequest
                NameValueCollection settings = System.Configuration.ConfigurationManager.AppSettings;
                // AppSettings is read-only, so reflection clears NameObjectCollectionBase's
                // non-public IsReadOnly flag to let the test set keys; the change holds for the
                // whole process.
                typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false);
                settings["SamlIdProvider"] = "StandInIdentityProvider";
                settings["SamlStandInServiceProviderLogoutUrl"] = "http://127.0.0.1/SAML/SLOService.aspx";
                // A Forms principal whose name is the user's ID and whose only role is 'User'.
                HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(user.ID.ToString(), "Forms"), new[] { "User" });
                SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, session);
                return HttpContext.Current;
            };

            // sign-out hands over to the identity provider, which answers at the site's single logout service
            HttpContext logout = signedIn("http://127.0.0.1/Logout.aspx");
            // These session entries stand for a learner signed in through SAML; with them, Logout
            // is expected to redirect to the identity provider's logout URL.
            logout.Session["CurrentUser_UserID"] = user.ID;
            logout.Session["CurrentUser_Preferences_SamlAuthenticated"] = true;
            new Logout().ProcessRequest(logout);
            Assert.StartsWith("http://127.0.0.1/saml-idp/slo?SAMLRequest=", logout.Response.RedirectLocation);
            // The redirect URL becomes the identity provider's request, still under the same
            // session and user.
            HttpContext idp = signedIn(logout.Response.RedirectLocation);
            new StandInIdentityProvider().ProcessRequest(idp);
            // The identity provider answers by redirecting to the URL set in
            // SamlStandInServiceProviderLogoutUrl, with the response in the query.
            Assert.StartsWith("http://127.0.0.1/SAML/SLOService.aspx?SAMLResponse=", idp.Response.RedirectLocation);

            // its answer signs the learner out here too, on the login page
            HttpContext slo = signedIn(idp.Response.RedirectLocation);
            new SAML.SLOService().ProcessRequest(slo);
            Assert.EndsWith("/login/?logout", slo.Response.RedirectLocation);
            // A Forms cookie whose expiry is in the past tells the browser to delete it.
            Assert.True(slo.Response.Cookies[FormsAuthentication.FormsCookieName].Expires < DateTime.Now);
            // The stored SAML preference is read back as the string 'False'.
            Assert.Equal("False", new User().Preferences(user.ID, "CurrentUser_Preferences_SamlAuthenticated"));
            HttpContext.Current = null;
        }
    }
}
