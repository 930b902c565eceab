using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using com.torsanor.scormengine.dispatch;
using Newtonsoft.Json.Linq;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using Xunit;

namespace TorsaNor.Engine.Api.Tests
{
    /// <summary>Jobs of the engine's own application, with the integration its start creates (ApiIntegration).</summary>
    public class EngineAppTests
    {
        private static readonly string Auth = CourseTests.Auth;

        private static ApiReply Json(string method, string path, string body)
        {
            return ApiHost.Send(method, path, body, "application/json", Auth);
        }

        private static JToken[] Registrations(string courseId)
        {
            return JObject.Parse(ApiHost.Send("GET", "/api/v2/registrations?courseId=" + courseId, authorization: Auth).Body)["registrations"].ToArray();
        }

        /// <summary>Runs a page of the engine's (launch.aspx, DispatchRequest.aspx) for the address; gives where it sends the learner.</summary>
        private static string Page(string url, Action<HttpRequest, HttpResponse> page)
        {
            var context = new HttpContext(new WorkerRequest("GET", new Uri(url), new Dictionary<string, IEnumerable<string>>()));
            HttpContext.Current = context;
            try
            {
                page(context.Request, context.Response);
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            return context.Response.RedirectLocation;
        }

        [ApiFact]
        public void TwoLearnersRegistrationsLaunchIntoTheCourseContent()
        {
            ApiHost.Send("GET", "/api/v2/ping", authorization: Auth);
            Assert.IsType<ApiIntegration>(Integration.Implementation);
            Assert.Equal("COMPLETE", (string)CourseTests.ImportUploaded("h14launch", "Launched Course")["status"]);
            foreach (var learner in new[] { "h14l1\",\"firstName\":\"Ada\",\"lastName\":\"Lovelace", "h14l2\",\"firstName\":\"Grace\",\"lastName\":\"Hopper" })
            {
                var created = Json("POST", "/api/v2/registrations",
                    "{\"courseId\":\"h14launch\",\"registrationId\":\"reg-" + learner.Substring(0, 5) + "\",\"learner\":{\"id\":\"" + learner + "\"}}");
                Assert.True(created.Status == 204, created.Body);
            }
            // Each learner keeps its own id and name.
            var learners = Registrations("h14launch").ToDictionary(r => (string)r["id"], r => r["learner"]);
            Assert.Equal("Lovelace", (string)learners["reg-h14l1"]["lastName"]);
            Assert.Equal("h14l2", (string)learners["reg-h14l2"]["id"]);
            Assert.Equal("Grace", (string)learners["reg-h14l2"]["firstName"]);

            string link = (string)JObject.Parse(Json("POST", "/api/v2/registrations/reg-h14l1/launchLink", "{\"redirectOnExitUrl\":\"http://127.0.0.1/done\"}").Body)["launchLink"];
            // The launch page sends the learner to the player (a redirect, or a page that opens it, as the launch type says).
            string page = null;
            string redirect = Page(link, (request, response) => page = LaunchRequest.Process(request, response).RenderedLaunchResponse);
            string player = Regex.Match(redirect ?? page, "[^'\"]*player/modern\\.html[^'\"]*").Value;
            Assert.Contains("reg-h14l1", player);

            // The player asks for its configuration with its launch's parameters: it gets the exit address the launch link
            // was given, and the settings' one (about:blank) for a launch that gave none.
            var configuration = Json("POST", "/api/v2/player/configuration" + new Uri(player).Query, "{\"registrationId\":\"reg-h14l1\"}");
            Assert.True(configuration.Status == 200, configuration.Body);
            Assert.Contains("redirectOnExitUrl: 'http://127.0.0.1/done'", (string)JObject.Parse(configuration.Body)["legacyData"]);
            configuration = Json("POST", "/api/v2/player/configuration", "{\"registrationId\":\"reg-h14l2\"}");
            Assert.Contains("redirectOnExitUrl: 'about:blank'", (string)JObject.Parse(configuration.Body)["legacyData"]);

            // The player plays the launched registration's course from where the import unpacked it.
            var registration = Integration.Implementation.GetExternalRegistrationIdObject();
            registration.ParseFromString(HttpUtility.ParseQueryString(new Uri(player).Query)["registration"]);
            var config = new ApiExternalConfiguration { EngineTenantName = "default" };
            string webPath = (string)JObject.Parse(ApiHost.Send("GET", "/api/v2/courses/h14launch", authorization: Auth).Body)["webPath"];
            Assert.Equal(webPath, Delivery.Implementation.GetAttemptInfo(registration, config).PathToCourse);
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "torsanor-api-tests", "content", "h14launch", "0", "index.html")));
        }

        /// <summary>The content address of the SCORM 1.2 zip of a new, enabled dispatch of a new course (cap 0: none).</summary>
        private static string DispatchedContentUrl(string prefix, int registrationCap)
        {
            Assert.Equal("COMPLETE", (string)CourseTests.ImportUploaded(prefix + "course", "Dispatched Course")["status"]);
            Assert.True(Json("POST", "/api/v1/default/destinations", "{\"destinations\":[{\"id\":\"" + prefix + "dest\",\"data\":{\"name\":\"Partner LMS\"}}]}").Status < 300);
            Assert.True(Json("POST", "/api/v1/default/dispatches", "{\"dispatches\":[{\"id\":\"" + prefix + "disp\",\"data\":{\"destinationId\":\"" + prefix + "dest\"," +
                "\"courseId\":\"" + prefix + "course\",\"allowNewRegistrations\":true,\"instanced\":false,\"registrationCap\":" + registrationCap + "}}]}").Status < 300);
            Assert.Equal(204, ApiHost.Send("PUT", "/api/v1/default/dispatches/" + prefix + "disp/enabled", "true", "application/json", Auth).Status);
            var zip = ApiHost.Send("GET", "/api/v1/default/dispatches/" + prefix + "disp/zip?type=SCORM12", authorization: Auth);
            using (var package = new ZipArchive(new MemoryStream(zip.Bytes)))
            using (var reader = new StreamReader(package.GetEntry("configuration.js").Open()))
            {
                return Regex.Match(reader.ReadToEnd(), "contentUrl: \"([^\"]*)\"").Groups[1].Value;
            }
        }

        /// <summary>The dispatch zip's launch of a new registration for the learner, as the other LMS fills it in.</summary>
        private static string LaunchDispatch(string contentUrl, string learner, string pipeUrl = "http%3A%2F%2F127.0.0.1%2Fpipe")
        {
            return Page(contentUrl.Replace("LEARNER_ID", learner).Replace("LEARNER_FNAME", "Ada").Replace("LEARNER_LNAME", "Byron")
                .Replace("PIPE_URL", pipeUrl).Replace("REDIRECT_URL_REGISTRATION_ARGUMENT", "http%3A%2F%2F127.0.0.1%2Fdone") + "&regid=_new_&dispatchtype=scorm12",
                DispatchRequestProcessor.Process);
        }

        [ApiFact]
        public void DispatchLaunchWithANewRegistrationRegistersTheLearner()
        {
            string launch = LaunchDispatch(DispatchedContentUrl("h14disp", 0), "l9");
            Assert.Contains("defaultui/launch", launch);
            var registration = Assert.Single(Registrations("h14dispcourse"));
            Assert.Contains((string)registration["id"], launch);
            Assert.Equal("h14dispdest_l9", (string)registration["learner"]["id"]);
            Assert.Equal("Byron", (string)registration["learner"]["lastName"]);
        }

        [ApiFact]
        public void DispatchCappedAtTwoRegistersTwoLearnersAndRefusesAThird()
        {
            string contentUrl = DispatchedContentUrl("h21cap", 2);
            Assert.Contains("defaultui/launch", LaunchDispatch(contentUrl, "c1"));
            Assert.Contains("defaultui/launch", LaunchDispatch(contentUrl, "c2"));
            Assert.Equal(2, (int)JObject.Parse(ApiHost.Send("GET", "/api/v1/default/dispatches/h21capdisp", authorization: Auth).Body)["registrationCount"]);
            // The cap is reached: a third learner is refused and not registered.
            Assert.Null(LaunchDispatch(contentUrl, "c3"));
            Assert.Equal(2, Registrations("h21capcourse").Length);
        }

        [ApiFact]
        public void DisabledDispatchLaunchedWithARelativePipeUrlGivesTheErrorPage()
        {
            string contentUrl = DispatchedContentUrl("h7pipe", 0);
            Assert.Equal(204, ApiHost.Send("PUT", "/api/v1/default/dispatches/h7pipedisp/enabled", "false", "application/json", Auth).Status);
            // The other LMS passes a relative pipe address: the learner still gets the error page, and is not registered.
            Assert.Null(LaunchDispatch(contentUrl, "p1", "lms%2Fpipe"));
            Assert.Equal(200, HttpContext.Current.Response.StatusCode);
            Assert.Empty(Registrations("h7pipecourse"));
        }

        [ApiFact]
        public void Lti13AuthorizationResponseCarryingTheStateOfItsLoginPassesTheStateCheck()
        {
            var platform = new Lti13DestinationPersistedConfiguration
            {
                ClientId = "h7client", PlatformIssuer = "http://127.0.0.1/platform", DeploymentId = "h7deploy",
                PlatformOpenIdConnectAuthorizationUrl = "http://127.0.0.1/platform/auth", PlatformJsonWebKeySetUrl = "http://127.0.0.1/platform/jwks"
            };
            var tool = new Lti13ToolHelper(new ApiExternalConfiguration { EngineTenantName = "default" }, platform, "h7lti13dest");
            // The login sends the state to the platform and keeps it in the browser's tool_session cookie.
            string redirect = Page("http://127.0.0.1/login", (request, response) =>
                tool.PerformOidcLoginInitiation("h7hint", platform.PlatformIssuer, "http://127.0.0.1/target", null, null, platform.ClientId));
            string state = HttpUtility.ParseQueryString(new Uri(redirect).Query)["state"];
            HttpContext.Current = new HttpContext(new WorkerRequest("POST", new Uri("http://127.0.0.1/launches"),
                new Dictionary<string, IEnumerable<string>> { { "Cookie", new[] { "tool_session=" + state } } }));
            // The platform answers with that state: the token is checked next, and this one is refused.
            var refused = Assert.Throws<ArgumentException>(() => tool.ProcessAuthorizationResponse("h7-not-a-token", state));
            Assert.StartsWith("Token must contain 3 sections", refused.Message);
        }
    }
}
