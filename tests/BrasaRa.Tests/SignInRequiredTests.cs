/*
 * Hosts the Web API in memory with one route and an anonymous caller, then sends a learner GET and
 * a manager POST through that host and expects each to answer 401 Unauthorized.
 */
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Web.Http;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class SignInRequiredTests
    {
        [Fact]
        public void ApiRequestWithoutSignInIsRefused()
        {
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("api", "api/{controller}/{action}/{id}", new { id = RouteParameter.Optional });
            // Naming each controller type loads its assembly, so the server's controller lookup
            // can find both.
            typeof(Learner.API.LearnerCoursesController).ToString();
            typeof(Manager.API.ManagerApprovalsController).ToString();
            // An identity with an empty name is not authenticated, so the request comes from
            // nobody signed in.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            using (var server = new HttpServer(config))
            using (var client = new HttpClient(server))
            {
                HttpResponseMessage learner = client.GetAsync("http://127.0.0.1/api/LearnerCourses/Get").Result;
                Assert.Equal(HttpStatusCode.Unauthorized, learner.StatusCode);
                HttpResponseMessage manager = client.PostAsync("http://127.0.0.1/api/ManagerApprovals/ApproveAll", null).Result;
                Assert.Equal(HttpStatusCode.Unauthorized, manager.StatusCode);
            }
        }
    }
}
