/*
 * Checks the Web API routes that WebApiConfig.Register adds, by matching URLs against the
 * configured route table without sending requests or running controllers.
 */
using System.Net.Http;
using System.Web.Http;
using Xunit;

namespace BrasaRa.Site.Tests
{
    public class WebApiConfigTests
    {
        private static HttpConfiguration Configure()
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // EnsureInitialized finishes the configuration, so the route table is complete before
            // any URL is matched.
            config.EnsureInitialized();
            return config;
        }

        private static System.Web.Http.Routing.IHttpRouteData Route(HttpConfiguration config, string url)
        {
            // Only the path decides the match, so the host is a fixed local address and the verb
            // is always GET.
            return config.Routes.GetRouteData(new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1" + url));
        }

        [Fact]
        public void LearnerAndManagerApisRouteByActionNameAndIdOnlyUrlsByVerb()
        {
            var config = Configure();

            var byAction = Route(config, "/learner/api/LearnerCourses/Courses");
            Assert.NotNull(byAction);
            Assert.Equal("LearnerCourses", byAction.Values["controller"]);
            Assert.Equal("Courses", byAction.Values["action"]);

            // With an action segment and a trailing number, the route keeps all three values:
            // controller, action and id.
            var withId = Route(config, "/manager/api/ManagerPlan/Get/12");
            Assert.Equal("ManagerPlan", withId.Values["controller"]);
            Assert.Equal("Get", withId.Values["action"]);
            Assert.Equal("12", withId.Values["id"]);

            // A number where the action goes is an id: the action comes from the HTTP verb.
            var idOnly = Route(config, "/learner/api/LearnerCourse/7");
            Assert.Equal("LearnerCourse", idOnly.Values["controller"]);
            Assert.False(idOnly.Values.ContainsKey("action"));
            Assert.Equal("7", idOnly.Values["id"]);
        }

        [Fact]
        public void SiteApiRootIsLeftToTheEngine()
        {
            // /api/ is the engine's REST API (Nancy), not a Web API route of the site.
            Assert.Null(Route(Configure(), "/api/LearnerCourses/Courses"));
        }
    }
}
