using Newtonsoft.Json.Linq;
using Xunit;

namespace TorsaNor.Engine.Api.Tests
{
    /// <summary>Registrations through the v2 API (RegistrationModule).</summary>
    public class RegistrationV2Tests
    {
        private static readonly string Auth = CourseTests.Auth;

        [ApiFact("TorsaNor.Engine.api.v2.Modules.RegistrationModule")]
        public void RegistrationIsCreatedReadLaunchedAndDeletedThroughV2()
        {
            // The registration created below names this course id, so the import has to reach
            // COMPLETE first.
            Assert.Equal("COMPLETE", (string)CourseTests.ImportUploaded("h7bcourse", "V2 Registration Course")["status"]);
            var created = ApiHost.Send("POST", "/api/v2/registrations",
                "{\"courseId\":\"h7bcourse\",\"registrationId\":\"h7breg\",\"learner\":{\"id\":\"learner2\",\"firstName\":\"Grace\",\"lastName\":\"Hopper\"}}",
                "application/json", Auth);
            // The reply body is the assertion message, so a refused create shows the server's own
            // reason.
            Assert.True(created.Status == 204, created.Body);

            // While the registration exists this read answers 204 with no body. After the delete
            // below, the same read answers 404.
            Assert.Equal(204, ApiHost.Send("GET", "/api/v2/registrations/h7breg", authorization: Auth).Status);
            var progress = ApiHost.Send("GET", "/api/v2/registrations/h7breg/progress", authorization: Auth);
            Assert.True(progress.Status == 200, progress.Body);
            Assert.Equal("h7bcourse", (string)JObject.Parse(progress.Body)["course"]["id"]);
            var link = ApiHost.Send("POST", "/api/v2/registrations/h7breg/launchLink", "{\"redirectOnExitUrl\":\"http://127.0.0.1/done\"}",
                "application/json", Auth);
            Assert.True(link.Status == 200, link.Body);
            // Only the launch path is checked, because the rest of the link varies from run to
            // run.
            Assert.Contains("defaultui/launch", (string)JObject.Parse(link.Body)["launchLink"]);

            Assert.Equal(204, ApiHost.Send("DELETE", "/api/v2/registrations/h7breg", authorization: Auth).Status);
            Assert.Equal(404, ApiHost.Send("GET", "/api/v2/registrations/h7breg", authorization: Auth).Status);
        }

        [ApiFact("TorsaNor.Engine.api.v2.Modules.RegistrationModule")]
        public void UnknownRegistrationIsNotFound()
        {
            Assert.Equal(404, ApiHost.Send("GET", "/api/v2/registrations/noSuchRegistration/progress", authorization: Auth).Status);
        }
    }
}
