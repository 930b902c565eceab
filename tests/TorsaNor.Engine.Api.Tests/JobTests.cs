using Newtonsoft.Json.Linq;
using Xunit;

namespace TorsaNor.Engine.Api.Tests
{
    /// <summary>One test per job group of the engine API, each through HTTP-shaped requests into the API's own modules.</summary>
    public class JobTests
    {
        private static readonly string Auth = CourseTests.Auth;

        private static ApiReply Json(string method, string path, string body)
        {
            return ApiHost.Send(method, path, body, "application/json", Auth);
        }

        [ApiFact]
        public void PingAndAboutAnswerOnBothVersions()
        {
            Assert.Equal(200, ApiHost.Send("GET", "/api/v1/default/ping", authorization: Auth).Status);
            var ping = ApiHost.Send("GET", "/api/v2/ping", authorization: Auth);
            Assert.True(ping.Status == 200, ping.Body);
            Assert.Contains("apiMessage", ping.Body);
            var about = ApiHost.Send("GET", "/api/v2/about", authorization: Auth);
            Assert.True(about.Status == 200, about.Body);
            Assert.Contains("version", about.Body);
            Assert.Equal(200, ApiHost.Send("GET", "/api/v1/default/about", authorization: Auth).Status);
        }

        [ApiFact]
        public void RegistrationIsCreatedListedLaunchedInstancedConfiguredAndDeleted()
        {
            Assert.Equal("COMPLETE", (string)CourseTests.ImportUploaded("h7regcourse", "Registration Course")["status"]);
            var created = Json("POST", "/api/v1/default/registrations",
                "{\"courseId\":\"h7regcourse\",\"registrationId\":\"h7reg\",\"learner\":{\"id\":\"learner1\",\"firstName\":\"Ada\",\"lastName\":\"Byron\"}}");
            Assert.True(created.Status == 200 || created.Status == 204, created.Body);

            Assert.Contains("h7reg", ApiHost.Send("GET", "/api/v1/default/registrations", authorization: Auth).Body);
            Assert.Equal(200, ApiHost.Send("GET", "/api/v1/default/registrations/h7reg", authorization: Auth).Status);
            var progress = ApiHost.Send("GET", "/api/v1/default/registrations/h7reg/progress", authorization: Auth);
            Assert.True(progress.Status == 200, progress.Body);
            var link = ApiHost.Send("GET", "/api/v1/default/registrations/h7reg/launchLink?redirectOnExitUrl=http://127.0.0.1/done", authorization: Auth);
            Assert.True(link.Status == 200, link.Body);
            Assert.Contains("defaultui/launch", link.Body);
            Assert.Equal(200, ApiHost.Send("GET", "/api/v1/default/registrations/h7reg/instances", authorization: Auth).Status);
            Assert.Contains("configurationItems", ApiHost.Send("GET", "/api/v1/default/registrations/h7reg/configuration", authorization: Auth).Body);

            Assert.True(ApiHost.Send("DELETE", "/api/v1/default/registrations/h7reg", authorization: Auth).Status < 300);
            Assert.Equal(404, ApiHost.Send("GET", "/api/v1/default/registrations/h7reg", authorization: Auth).Status);
        }

        [ApiFact]
        public void TenantConfigurationSettingIsWrittenAndRead()
        {
            var posted = Json("POST", "/api/v1/default/configuration", "{\"settings\":[{\"settingId\":\"PlayerLaunchType\",\"value\":\"NEW_WINDOW\"}]}");
            Assert.True(posted.Status < 300, posted.Body);
            var setting = ApiHost.Send("GET", "/api/v1/default/configuration/PlayerLaunchType", authorization: Auth);
            Assert.True(setting.Status == 200, setting.Body);
            Assert.Contains("NEW_WINDOW", setting.Body);
        }

        [ApiFact]
        public void XapiCredentialAndStatementPipeAreCreatedReadAndDeleted()
        {
            var credential = Json("POST", "/api/v2/xapi/credentials",
                "{\"name\":\"h7cred\",\"info\":\"http://127.0.0.1/info\",\"secret\":\"h7secret\",\"isEnabled\":true,\"auth\":{\"xapiCredentialAuthType\":\"BASICAUTH\"},\"permissionsLevel\":{\"xapiCredentialPermissionsLevel\":\"USER\"}}");
            Assert.True(credential.Status == 200, credential.Body);
            string credentialId = (string)JObject.Parse(credential.Body)["result"];
            Assert.Contains("h7cred", ApiHost.Send("GET", "/api/v2/xapi/credentials/" + credentialId, authorization: Auth).Body);
            Assert.Equal(204, ApiHost.Send("DELETE", "/api/v2/xapi/credentials/" + credentialId, authorization: Auth).Status);

            var pipe = Json("POST", "/api/v2/xapi/statementPipes",
                "{\"source\":{\"url\":\"http://127.0.0.1:8097/lrs/\",\"userName\":\"a\",\"password\":\"b\"}," +
                "\"target\":{\"url\":\"http://127.0.0.1:8098/lrs/\",\"userName\":\"c\",\"password\":\"d\"}}");
            Assert.True(pipe.Status == 200, pipe.Body);
            string pipeId = (string)JObject.Parse(pipe.Body)["result"];
            Assert.Equal(200, ApiHost.Send("GET", "/api/v2/xapi/statementPipes/" + pipeId, authorization: Auth).Status);
            Assert.Equal(204, ApiHost.Send("DELETE", "/api/v2/xapi/statementPipes/" + pipeId, authorization: Auth).Status);
        }

        [ApiFact(Skip = "the dispatch packages' zip templates (assembly TorsaNor.Engine.Dispatch) are not in the tree yet")]
        public void DestinationWithADispatchGivesADispatchZip()
        {
            Assert.Equal("COMPLETE", (string)CourseTests.ImportUploaded("h7dispcourse", "Dispatched Course")["status"]);
            var destination = Json("POST", "/api/v1/default/destinations", "{\"destinations\":[{\"id\":\"h7dest\",\"data\":{\"name\":\"Partner LMS\"}}]}");
            Assert.True(destination.Status < 300, destination.Body);
            var dispatch = Json("POST", "/api/v1/default/dispatches",
                "{\"dispatches\":[{\"id\":\"h7disp\",\"data\":{\"destinationId\":\"h7dest\",\"courseId\":\"h7dispcourse\",\"allowNewRegistrations\":true," +
                "\"instanced\":false,\"registrationCap\":0,\"enabled\":true}}]}");
            Assert.True(dispatch.Status < 300, dispatch.Body);
            Assert.Contains("h7disp", ApiHost.Send("GET", "/api/v1/default/destinations/h7dest/dispatches", authorization: Auth).Body);

            var zip = ApiHost.Send("GET", "/api/v1/default/dispatches/h7disp/zip?type=SCORM12", authorization: Auth);
            Assert.True(zip.Status == 200, zip.Body);
            Assert.Contains("attachment", zip.Headers["Content-Disposition"]);
        }

        [ApiFact]
        public void LtiReporterIsSaved()
        {
            var reporter = Json("POST", "/api/v1/default/ltiReporters",
                "{\"sourcedId\":\"s1\",\"outcomeUrl\":\"http://127.0.0.1:8099/outcomes\",\"version\":\"1.1\"," +
                "\"credentials\":{\"consumerKey\":\"key\",\"sharedSecret\":\"secret\"}}");
            Assert.True(reporter.Status == 200, reporter.Body);
            Assert.False(string.IsNullOrEmpty((string)JObject.Parse(reporter.Body)["ltiReporterId"]));
        }

        [ApiFact]
        public void PiiDeletionJobIsStartedAndReported()
        {
            var job = Json("POST", "/api/v1/default/pii/deletionJob", "{\"learnerIds\":[\"nobody\"],\"agents\":[]}");
            Assert.True(job.Status == 200, job.Body);
            string jobId = (string)JObject.Parse(job.Body)["jobId"];
            var status = ApiHost.Send("GET", "/api/v1/default/pii/deletionJob/" + jobId, authorization: Auth);
            Assert.True(status.Status == 200, status.Body);
        }

        [ApiFact]
        public void ContentConnectorsAndPlayerAnswer()
        {
            var connectors = ApiHost.Send("GET", "/api/v2/contentConnectors", authorization: Auth);
            Assert.True(connectors.Status == 200, connectors.Body);
            var player = ApiHost.Send("POST", "/api/v2/player/configuration", "{}", "application/json", Auth);
            Assert.True(player.Status < 500, player.Body);
        }
    }
}
