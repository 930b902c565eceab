/*
 * Drives the v2 app management API through ApiHost, one request at a time, covering tenants,
 * credentials, tokens, settings and PII deletion. Each test is an ApiFact, so it is skipped while
 * AppManagementModule or the bootstrapper is missing from the engine assembly. Requests go under
 * Root with the shared credential from CourseTests unless a test passes another Authorization
 * header, and a JSON body always carries the application/json type. New credentials and tokens are
 * then used as callers to check what their scopes allow.
 */
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TorsaNor.Engine.Api.Tests
{
    /// <summary>Tenants, credentials, tokens, application settings and PII deletion through the v2 API (AppManagementModule).</summary>
    public class AppManagementTests
    {
        private const string Module = "TorsaNor.Engine.api.v2.Modules.AppManagementModule";
        private const string Root = "/api/v2/appManagement";
        private static readonly string Auth = CourseTests.Auth;

        private static ApiReply Send(string method, string path, string body = null, string authorization = null)
        {
            // The content type is set only when there is a body, and authorization falls back to
            // the shared credential.
            return ApiHost.Send(method, Root + path, body, body == null ? null : "application/json", authorization ?? Auth);
        }

        /// <summary>A new credential with these scopes (JSON list), as the caller makes it; its Basic header.</summary>
        private static string NewCredential(string scopes, string authorization = null)
        {
            var created = Send("POST", "/credentials", "{\"name\":\"test\",\"permissions\":{\"scopes\":" + scopes + "}}", authorization);
            // The reply body becomes the assertion message, so a failure shows the API's error.
            Assert.True(created.Status == 200, created.Body);
            var json = JObject.Parse(created.Body);
            // The returned id and secret make a Basic header for calling as this credential.
            return ApiHost.Basic((string)json["id"], (string)json["secret"]);
        }

        [ApiFact(Module)]
        public void TenantIsCreatedDeactivatedListedAndDeleted()
        {
            Assert.Equal(204, Send("PUT", "/tenants/h2tenant", "{}").Status);
            // The second PUT on the same name is expected to succeed with 204 and deactivate the
            // tenant.
            Assert.Equal(204, Send("PUT", "/tenants/h2tenant", "{\"active\":false}").Status);

            // The default listing leaves deactivated tenants out.
            Assert.DoesNotContain("h2tenant", Send("GET", "/tenants").Body);
            var all = JObject.Parse(Send("GET", "/tenants?includeDeactivated=true").Body);
            Assert.False((bool)all["tenants"].Single(t => (string)t["name"] == "h2tenant")["active"]);

            Assert.Equal(204, Send("DELETE", "/tenants/h2tenant").Status);
            // After deletion the tenant is gone even from the full listing.
            Assert.DoesNotContain("h2tenant", Send("GET", "/tenants?includeDeactivated=true").Body);
        }

        [ApiFact(Module)]
        public void CredentialIsCreatedSignsInIsUpdatedGetsANewSecretAndIsDeleted()
        {
            var created = JObject.Parse(Send("POST", "/credentials", "{\"name\":\"reader\",\"permissions\":{\"scopes\":[\"admin:read\"]}}").Body);
            string id = (string)created["id"];
            Assert.Contains(id, Send("GET", "/credentials").Body);

            // The credential signs in with its id as made (mixed case) and sees itself.
            var self = Send("GET", "/authenticatedCredential", authorization: ApiHost.Basic(id, (string)created["secret"]));
            Assert.True(self.Status == 200, self.Body);
            Assert.Equal(id, (string)JObject.Parse(self.Body)["id"]);

            Assert.Equal(204, Send("PUT", "/credentials/" + id, "{\"name\":\"renamed\",\"permissions\":{\"scopes\":[\"admin:read\",\"read\"]}}").Status);
            Assert.Equal("renamed", (string)JObject.Parse(Send("GET", "/credentials/" + id).Body)["name"]);

            string secret = (string)JObject.Parse(Send("POST", "/credentials/" + id + "/resetSecret").Body)["result"];
            // Resetting the secret makes the old one fail with 401 and the returned one work.
            Assert.Equal(401, Send("GET", "/authenticatedCredential", authorization: ApiHost.Basic(id, (string)created["secret"])).Status);
            Assert.Equal(200, Send("GET", "/authenticatedCredential", authorization: ApiHost.Basic(id, secret)).Status);

            Assert.Equal(204, Send("DELETE", "/credentials/" + id).Status);
            // Reading a deleted credential gives 404.
            Assert.Equal(404, Send("GET", "/credentials/" + id).Status);
        }

        [ApiFact(Module)]
        public void TokenIsMadeInspectedAndServesOnlyItsScopes()
        {
            // The expiry is written in UTC ISO 8601 form, ten minutes ahead.
            string expiry = DateTime.UtcNow.AddMinutes(10).ToString("yyyy-MM-ddTHH:mm:ssZ");
            var made = Send("POST", "/token", "{\"permissions\":{\"scopes\":[\"read\"]},\"expiry\":\"" + expiry + "\"}");
            Assert.True(made.Status == 200, made.Body);
            string token = (string)JObject.Parse(made.Body)["result"];

            // The token is posted raw as text/plain rather than JSON, so ApiHost.Send is called
            // directly instead of the local Send.
            var info = ApiHost.Send("POST", Root + "/token/inspect", token, "text/plain", Auth);
            Assert.True(info.Status == 200, info.Body);
            Assert.Equal(new[] { "read" }, JObject.Parse(info.Body)["permissions"]["scopes"].Select(s => (string)s));

            Assert.Equal(200, ApiHost.Send("GET", "/api/v2/courses", authorization: "Bearer " + token).Status);
            // A token limited to read may list courses but is refused the credential list with
            // 403.
            Assert.Equal(403, Send("GET", "/credentials", authorization: "Bearer " + token).Status);
        }

        [ApiFact(Module)]
        public void ApplicationSettingIsSetReadBackAndDeleted()
        {
            // The lambda fetches the configuration anew on each call, so each assertion sees the
            // current state.
            Func<JToken> setting = () => JObject.Parse(Send("GET", "/configuration").Body)["settingItems"]
                .Single(s => (string)s["id"] == "PlayerCourseStructureStartsOpen");
            Assert.Equal(204, Send("POST", "/configuration", "{\"settings\":[{\"settingId\":\"PlayerCourseStructureStartsOpen\",\"value\":\"false\"}]}").Status);
            Assert.Equal("false", (string)setting()["effectiveValue"]);
            // A source of Tenant shows the value was stored at tenant level.
            Assert.Equal("Tenant", (string)setting()["effectiveValueSource"]);

            Assert.Equal(204, Send("DELETE", "/configuration/PlayerCourseStructureStartsOpen").Status);
            // Deleting the setting lets the effective value come from another source.
            Assert.NotEqual("Tenant", (string)setting()["effectiveValueSource"]);
        }

        [ApiFact(Module)]
        public void PiiDeletionJobDeletesTheLearnersRegistrations()
        {
            // A course must exist before a learner can be registered for it.
            Assert.Equal("COMPLETE", (string)CourseTests.ImportUploaded("h2piicourse", "PII Course")["status"]);
            Assert.Equal(204, ApiHost.Send("POST", "/api/v2/registrations",
                "{\"courseId\":\"h2piicourse\",\"registrationId\":\"h2piireg\",\"learner\":{\"id\":\"h2pii\",\"firstName\":\"Pat\",\"lastName\":\"Doe\"}}",
                "application/json", Auth).Status);

            var job = Send("POST", "/pii/deletionJob", "{\"learnerIds\":[\"h2pii\"]}");
            Assert.True(job.Status == 200, job.Body);
            string jobId = (string)JObject.Parse(job.Body)["jobId"];
            string status = null;
            // Polls at most 50 times, 200 ms apart (about 10 seconds in all), and stops once the
            // job reports COMPLETE.
            for (int i = 0; i < 50 && status != "COMPLETE"; i++)
            {
                Thread.Sleep(200);
                status = (string)JObject.Parse(Send("GET", "/pii/deletionJob/" + jobId).Body)["jobStatus"];
            }
            Assert.Equal("COMPLETE", status);
            // The learner's registration is gone once the job completes.
            Assert.Equal(404, ApiHost.Send("GET", "/api/v2/registrations/h2piireg", authorization: Auth).Status);
        }

        [ApiFact(Module)]
        public void CredentialCannotBeGivenAScopeOrAFreedomItsMakerLacks()
        {
            string writer = NewCredential("[\"admin:writeCredential\"]");

            // A maker holding only admin:writeCredential cannot grant a scope it lacks.
            Assert.Equal(403, Send("POST", "/credentials", "{\"name\":\"p\",\"permissions\":{\"scopes\":[\"pens:collect\"]}}", writer).Status);
            // Permissions with no scopes list are refused to this maker too.
            Assert.Equal(403, Send("POST", "/credentials", "{\"name\":\"any\",\"permissions\":{}}", writer).Status);
            // Granting the very scope the maker holds succeeds, since NewCredential asserts 200.
            NewCredential("[\"admin:writeCredential\"]", writer);
        }

        [ApiFact(Module)]
        public void UnknownTenantOrScopeIsABadRequest()
        {
            // Unknown names give 400 rather than 404.
            Assert.Equal(400, Send("DELETE", "/tenants/nosuchtenant").Status);
            Assert.Equal(400, Send("POST", "/credentials", "{\"name\":\"bad\",\"permissions\":{\"scopes\":[\"no:such\"]}}").Status);
        }
    }
}
