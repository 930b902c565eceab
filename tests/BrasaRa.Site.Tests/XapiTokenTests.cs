/*
 * Checks the OAuth2 guard of the xAPI endpoints and the licence filters by calling the token
 * controller and the filter attributes directly on hand-built action contexts, without HTTP. The
 * token test points Database.ConnectionString at a database of its own, provisions and migrates
 * it, and stores a client ID and secret before asking for tokens. The licence test only builds
 * contexts and runs each filter's OnAuthorization.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Attributes.FilterAttributes;
using BrasaRa.DataObjects.OAuth2;
using Npgsql;
using Xunit;

namespace BrasaRa.Site.Tests
{
    public class XapiTokenTests
    {
        /// <summary>
        /// An empty controller whose Post method exists only to give the action descriptor a real
        /// method to describe.
        /// </summary>
        public class ProbeController : ApiController
        {
            public void Post()
            {
            }
        }

        /// <summary>
        /// Builds the context that a filter sees for a POST to the xAPI route; a null bearer leaves
        /// the Authorization header off. The request gets its own HttpConfiguration, so filters
        /// that build responses from the request find one.
        /// </summary>
        private static HttpActionContext Context(string bearer)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1/xapi/linked-in-learning");
            request.SetConfiguration(new HttpConfiguration());
            if (bearer != null)
            {
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", bearer);
            }
            var configuration = new HttpConfiguration();
            var controller = new HttpControllerDescriptor(configuration, "Probe", typeof(ProbeController));
            var descriptor = new ReflectedHttpActionDescriptor(controller, typeof(ProbeController).GetMethod("Post"));
            return new HttpActionContext(new HttpControllerContext { Request = request, ControllerDescriptor = controller }, descriptor);
        }

        [Fact]
        public void XapiTokenIsIssuedOnlyForTheServicesClientAndOpensOnlyThatService()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            Assert.False(string.IsNullOrEmpty(server), "Set BRASARA_TEST_PG");
            // This test works in a database separate from the one that SiteDataTests uses.
            Database.ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "brasara_site_tests_oauth" }.ConnectionString;
            new DatabaseProvisioning().ProvisionDatabase(true, false);
            Migrations.Run();

            Guid id = Guid.NewGuid(), secret = Guid.NewGuid();
            var config = new SystemConfiguration();
            config.SetSystemConfigurationValue("OAuth2.Xapi.ClientId", id.ToString());
            config.SetSystemConfigurationValue("OAuth2.Xapi.ClientSecret", secret.ToString());

            // The XapiOAuthController's GET xapi/token: wrong secret → 401 (for both services it tries).
            var refused = Assert.Throws<HttpResponseException>(() => new XAPI.XapiOAuthController().Token(id, Guid.NewGuid()));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.Response.StatusCode);

            TokenData token = new XAPI.XapiOAuthController().Token(id, secret);
            Assert.Equal("bearer", token.token_type);

            var xapi = new RequireOAuth2Attribute(ServiceTypes.Xapi);
            var withToken = Context(token.access_token);
            // A passing filter leaves Response null, which lets the action run.
            xapi.OnActionExecuting(withToken);
            Assert.Null(withToken.Response);

            var lil = Context(token.access_token);
            // The filter of another service refuses the same token, so a token opens only the
            // service it was issued for.
            new RequireOAuth2Attribute(ServiceTypes.LinkedInLearning).OnActionExecuting(lil);
            Assert.Equal(HttpStatusCode.Unauthorized, lil.Response.StatusCode);

            var none = Context(null);
            xapi.OnActionExecuting(none);
            // A request with no Authorization header at all is refused with 401 as well.
            Assert.Equal(HttpStatusCode.Unauthorized, none.Response.StatusCode);
        }

        [Fact]
        public void XapiAndSdkAnswerTheirLicenceRefusalWithoutALicence()
        {
            foreach (var attribute in new RequireLicenseAttribute[] { new RequireXapiLicenseAttribute(), new RequireLinkedInLearningLicenseAttribute(), new RequireSdkLicenseAttribute() })
            {
                var context = Context(null);
                // Without a licence, each filter sets a 403 answer whose body says the feature is
                // not licensed, rather than throwing.
                attribute.OnAuthorization(context);
                Assert.Equal(HttpStatusCode.Forbidden, context.Response.StatusCode);
                Assert.Contains("not licensed", context.Response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
