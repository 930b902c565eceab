using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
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
            // Every JSON call carries the same authorization that CourseTests uses.
            return ApiHost.Send(method, path, body, "application/json", Auth);
        }

        [ApiFact]
        public void PingAndAboutAnswerOnBothVersions()
        {
            // v1 routes carry the tenant segment "default"; v2 routes have none.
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
            // The import must reach COMPLETE before a registration can name the course.
            Assert.Equal("COMPLETE", (string)CourseTests.ImportUploaded("h7regcourse", "Registration Course")["status"]);
            var created = Json("POST", "/api/v1/default/registrations",
                "{\"courseId\":\"h7regcourse\",\"registrationId\":\"h7reg\",\"learner\":{\"id\":\"learner1\",\"firstName\":\"Ada\",\"lastName\":\"Byron\"}}");
            // Creation may answer with or without a body, so both 200 and 204 pass.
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

            // Any success status passes. The 404 below is what proves the registration is gone.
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
            // The new credential's id comes back in "result" and is used for the read and the
            // delete.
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

        [ApiFact]
        public void DestinationWithADispatchGivesADispatchZipAndLaunches()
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
            // The package: the template's launch page, its manifest with the course's title, and the dispatch's launch address.
            using (var package = new ZipArchive(new MemoryStream(zip.Bytes)))
            {
                Assert.NotNull(package.GetEntry("index.html"));
                Assert.Contains("<title>Dispatched Course</title>", Entry(package, "imsmanifest.xml"));
                Assert.Contains("methodName=Launch&tenant=default&dispatchid=h7disp", Entry(package, "configuration.js"));
            }
            var aicc = ApiHost.Send("GET", "/api/v1/default/dispatches/h7disp/zip?type=AICC", authorization: Auth);
            // The status isn't checked here. A reply that isn't a zip makes ZipArchive throw.
            using (var package = new ZipArchive(new MemoryStream(aicc.Bytes)))
            {
                Assert.Contains("Course_ID=h7disp", Entry(package, "dispatch.crs"));
            }

            // A dispatch made through v1 starts disabled; once enabled, a learner's launch gives the player's launch link.
            Assert.Equal(204, ApiHost.Send("PUT", "/api/v1/default/dispatches/h7disp/enabled", "true", "application/json", Auth).Status);
            var launch = ApiHost.Send("GET", "/api/v1/default/dispatches/h7disp/launchPage?dispatchtype=scorm12&learnerid=l1&fname=Ada&lname=Byron" +
                "&pipeurl=http://127.0.0.1/pipe&redirecturl=http://127.0.0.1/done&regid=_none_", authorization: Auth);
            Assert.True(launch.Status == 200, launch.Body);
            Assert.Contains("defaultui/launch", launch.Body);

            // The package's launch page opens its content address (with the learner filled in) on the engine's DispatchRequest
            // page, which sends the learner on to the player.
            string contentUrl;
            // The first archive was disposed, so the package is opened again from the same bytes.
            using (var package = new ZipArchive(new MemoryStream(zip.Bytes)))
            {
                // With no match, Value is empty and the Uri constructor below fails the test
                // instead of this line.
                contentUrl = Regex.Match(Entry(package, "configuration.js"), "contentUrl: \"([^\"]*)\"").Groups[1].Value;
            }
            // The pipe and redirect addresses go in already percent-encoded because they sit
            // inside a query string. The regid and dispatchtype pairs are appended after the
            // filled-in address.
            var url = new Uri(contentUrl.Replace("LEARNER_ID", "l1").Replace("LEARNER_FNAME", "Ada").Replace("LEARNER_LNAME", "Byron")
                .Replace("PIPE_URL", "http%3A%2F%2F127.0.0.1%2Fpipe").Replace("REDIRECT_URL_REGISTRATION_ARGUMENT", "http%3A%2F%2F127.0.0.1%2Fdone")
                + "&regid=_none_&dispatchtype=scorm12");
            var context = new HttpContext(new WorkerRequest("GET", url, new Dictionary<string, IEnumerable<string>>()));
            HttpContext.Current = context;
            // Process is static, so it is invoked with no target. It writes the redirect straight
            // into this context's response.
            ApiHost.EngineType("com.torsanor.scormengine.dispatch.DispatchRequestProcessor").GetMethod("Process").Invoke(null, new object[] { context.Request, context.Response });
            Assert.Equal(302, context.Response.StatusCode);
            Assert.Contains("defaultui/launch", context.Response.RedirectLocation);
        }

        [ApiFact]
        public void LtiToolConsumerLaunchesADispatchSignedWithItsLaunchSecret()
        {
            Assert.Equal("COMPLETE", (string)CourseTests.ImportUploaded("h7lticourse", "LTI Course")["status"]);
            Assert.True(Json("POST", "/api/v1/default/destinations", "{\"destinations\":[{\"id\":\"h7ltidest\",\"data\":{\"name\":\"Tool Consumer\"}}]}").Status < 300);
            Assert.True(Json("POST", "/api/v1/default/dispatches", "{\"dispatches\":[{\"id\":\"h7ltidisp\",\"data\":{\"destinationId\":\"h7ltidest\"," +
                "\"courseId\":\"h7lticourse\",\"allowNewRegistrations\":true,\"instanced\":false,\"registrationCap\":0}}]}").Status < 300);
            // The tool consumer is given the dispatch's LTI address, consumer key ("dispatchId#tenant") and launch secret.
            var lti = JObject.Parse(ApiHost.Send("GET", "/api/v1/default/dispatches/h7ltidisp/lti", authorization: Auth).Body);
            // The consumer key is "dispatchId#tenant": h7ltidisp with tenant default.
            Assert.Equal("h7ltidisp#default", (string)lti["consumerKey"]);
            Assert.EndsWith("/BltiRequest.aspx", (string)lti["url"]);

            Assert.Contains("ltiDispatch.html", LtiLaunch((string)lti["consumerKey"], (string)lti["sharedSecret"]));
            // The wrong secret yields a signature that doesn't match. The engine's exception
            // arrives wrapped because Respond is called by reflection.
            var refused = Assert.Throws<TargetInvocationException>(() => LtiLaunch((string)lti["consumerKey"], "not-the-secret"));
            Assert.Equal("UnauthorizedException", refused.InnerException.GetType().Name);
        }

        /// <summary>Posts a signed LTI 1.1 launch to the dispatch's LTI request (as the site's BltiRequest.aspx does); gives where it sends the learner.</summary>
        private static string LtiLaunch(string consumerKey, string secret)
        {
            var url = new Uri("http://127.0.0.1/engine/dispatch/BltiRequest.aspx");
            // OAuth 1.0 signs the parameters in byte order of their encoded names. Every name here
            // is plain ASCII letters and underscores, so ordinal order of the raw keys gives that
            // same order.
            var form = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "lti_message_type", "basic-lti-launch-request" }, { "lti_version", "LTI-1p0" }, { "resource_link_id", "link1" },
                { "user_id", "l1" }, { "lis_person_name_given", "Ada" }, { "lis_person_name_family", "Byron" },
                { "oauth_consumer_key", consumerKey }, { "oauth_signature_method", "HMAC-SHA1" }, { "oauth_version", "1.0" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_nonce", Guid.NewGuid().ToString("N") }
            };
            var headers = new Dictionary<string, IEnumerable<string>>
            {
                { "Content-Type", new[] { "application/x-www-form-urlencoded" } }
            };
            // The signature covers the address the request arrives at, as ASP.NET gives it.
            string arrivesAt = new HttpContext(new WorkerRequest("POST", url, headers)).Request.Url.GetLeftPart(UriPartial.Path);
            // OAuth base string: the method, the encoded address and the encoded parameter string
            // joined by "&". The parameter string is encoded a second time as a whole, so each "="
            // and "&" inside it becomes %3D and %26.
            string baseString = "POST&" + Encode(arrivesAt) + "&" + Encode(string.Join("&", form.Select(p => Encode(p.Key) + "=" + Encode(p.Value))));
            // The signing key is the encoded consumer secret, then "&", then an empty token
            // secret, because a launch carries no token.
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(secret) + "&")))
            {
                // The signature is added only after hashing, so it stays out of the string it
                // signs. Moving this above the base string would change the signature.
                form["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }
            // The body uses the same encoding as the base string, so the server's rebuilt base
            // string matches. Encoded output is ASCII, so the byte count equals the character
            // count.
            byte[] body = Encoding.ASCII.GetBytes(string.Join("&", form.Select(p => Encode(p.Key) + "=" + Encode(p.Value))));
            headers["Content-Length"] = new[] { body.Length.ToString() };
            var context = new HttpContext(new WorkerRequest("POST", url, headers, body));
            // Set so any engine code that reads HttpContext.Current sees this request rather than
            // an earlier one.
            HttpContext.Current = context;
            var request = Activator.CreateInstance(ApiHost.EngineType("com.torsanor.scormengine.dispatch.LtiRequest"), context.Request);
            // Only a ThreadAbortException is absorbed. Any other failure, such as a refused
            // signature, leaves as TargetInvocationException, and the test depends on that.
            try
            {
                request.GetType().GetMethod("Respond").Invoke(request, new object[] { context.Response });
            }
            catch (TargetInvocationException e) when (e.InnerException is ThreadAbortException)
            {
                // Response.Redirect ends the response as ASP.NET does.
                Thread.ResetAbort();
            }
            return context.Response.RedirectLocation;
        }

        /// <summary>OAuth 1.0 percent-encoding (RFC 3986 unreserved characters kept).</summary>
        private static string Encode(string value)
        {
            // Letters, digits and "-._~" are kept. Every other byte becomes %XX with uppercase
            // hex. Keys, values, the address and the secret must all go through this one function.
            return Uri.EscapeDataString(value);
        }

        private static string Entry(ZipArchive package, string name)
        {
            using (var reader = new StreamReader(package.GetEntry(name).Open()))
            {
                return reader.ReadToEnd();
            }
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
            // The job is started for an unknown learner with no agents. It must still be accepted
            // and reported.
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
            // A connector's content refresh keeps its last refresh time in the connector's own object store.
            var connector = Json("POST", "/api/v2/contentConnectors", "{\"contentConnectorType\":\"ContentConnector.Lti11\",\"configuration\":{\"key\":\"k\",\"sharedSecret\":\"s\"},\"enabled\":true}");
            Assert.True(connector.Status == 200, connector.Body);
            var refresh = Json("POST", "/api/v2/contentConnectors/availableContent/refreshJobs", "{}");
            Assert.True(refresh.Status == 200, refresh.Body);
            string refreshJobId = (string)JObject.Parse(refresh.Body)["result"];
            string refreshStatus = null;
            // Polls at most 60 times at 500 ms, about 30 s, and stops at COMPLETE or ERROR. A
            // non-200 reply or an empty results array leaves the status null, so polling goes on.
            for (int i = 0; i < 60 && refreshStatus != "COMPLETE" && refreshStatus != "ERROR"; i++)
            {
                Thread.Sleep(500);
                var job = ApiHost.Send("GET", "/api/v2/contentConnectors/availableContent/refreshJobs/" + refreshJobId, authorization: Auth);
                var results = job.Status == 200 ? (JArray)JObject.Parse(job.Body)["results"] : null;
                refreshStatus = results != null && results.Count > 0 ? (string)results[0]["refreshStatus"] : null;
                // Fails at once with the job's body rather than waiting out the remaining tries.
                if (refreshStatus == "ERROR")
                {
                    Assert.Fail(job.Body);
                }
            }
            Assert.Equal("COMPLETE", refreshStatus);
            var player = ApiHost.Send("POST", "/api/v2/player/configuration", "{}", "application/json", Auth);
            // Only a server error fails here. Any 4xx reply passes.
            Assert.True(player.Status < 500, player.Body);
        }
    }
}
