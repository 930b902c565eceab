/*
 * Imports a one-AU cmi5 course from a temporary folder, registers a learner for it and plays the
 * launch through the engine's own handlers. The AU launch request redirects to the AU with the
 * cmi5 launch parameters, and the fetch URL among them is posted to for an auth token. That token,
 * used as the Basic credential, reads the LMS.LaunchData state and stores the AU's statements at
 * the LRS through HttpHarness. The statements take their context from the launch data's
 * contextTemplate, with AuStatement setting the cmi5 and moveOn categories, and a second fetch
 * shows the token is handed out only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.Tests.Core;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// A cmi5 AU launched through the engine's AU launch request: the learner is sent to the AU with the
    /// cmi5 launch parameters, the AU's fetch URL hands out its auth token once, and the token is a
    /// credential at the LRS.
    /// </summary>
    [Collection("Engine database")]
    public class Cmi5LaunchTests
    {
        /// <summary>
        /// Course structure with one AU whose moveOn is Completed, whose launch method is AnyWindow
        /// and whose url is index.html; a test swaps the moveOn attribute by string replacement, so
        /// that text must stay exactly as written here.
        /// </summary>
        private const string Cmi5Xml =
            "<?xml version='1.0' encoding='utf-8'?><courseStructure xmlns='https://w3id.org/xapi/profiles/cmi5/v1/CourseStructure.xsd'>" +
            "<course id='http://example.com/cmi5/launch-course'><title><langstring lang='en-US'>Course</langstring></title>" +
            "<description><langstring lang='en-US'>A cmi5 course</langstring></description></course>" +
            "<au id='http://example.com/cmi5/launch-au' moveOn='Completed' launchMethod='AnyWindow'><title><langstring lang='en-US'>AU 1</langstring></title>" +
            "<description><langstring lang='en-US'>First AU</langstring></description><url>index.html</url></au>" +
            "</courseStructure>";

        private static ApiExternalRegistrationId RegisterCmi5Course(ExternalConfiguration config, out Package package)
        {
            return RegisterCmi5Course(config, Cmi5Xml, out package);
        }

        /// <summary>
        /// Writes the course structure and the AU's page into a new uniquely named temp folder,
        /// parses it as a manifest, creates a package under a fresh course id and registers a
        /// learner for it. The fresh ids keep runs against the same database apart, and the package
        /// comes back through the out parameter for its learning objects.
        /// </summary>
        private static ApiExternalRegistrationId RegisterCmi5Course(ExternalConfiguration config, string cmi5Xml, out Package package)
        {
            string dir = Path.Combine(Path.GetTempPath(), "h6cmi5-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "cmi5.xml"), cmi5Xml);
            File.WriteAllText(Path.Combine(dir, "index.html"), "<html><body>AU</body></html>");
            Manifest manifest = Import.Implementation.ParseManifest(Path.Combine(dir, "cmi5.xml"), config);
            var packageId = new ApiExternalPackageId { ApiCourseId = "h6-cmi5-" + Guid.NewGuid().ToString("N") };
            ImportResult result = ScormEngineManager.Implementation.CreatePackage(packageId, manifest, dir, config);
            Assert.True(result.WasSuccessful, result.Message);
            ApiExternalRegistrationId registration = RegistrationTests.Register(packageId, config);
            package = registration.GetPackage(config);
            return registration;
        }

        /// <summary>
        /// Depth-first search for the first learning object with a non-empty Href, the launchable
        /// AU, returning its item identifier; null when no object at any depth has one.
        /// </summary>
        private static string FindAu(IEnumerable<LearningObject> objects)
        {
            foreach (LearningObject lo in objects)
            {
                if (!string.IsNullOrEmpty(lo.Href))
                {
                    return lo.ItemIdentifier;
                }
                string child = FindAu(lo.Children.Cast<LearningObject>());
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Posts to the fetch URL the launch handed out: the path loses its leading slash and the
        /// query its question mark, as the worker request takes them, and the verb is always POST.
        /// </summary>
        private static HttpHarness.Exchange Fetch(string fetchUrl)
        {
            var uri = new Uri(fetchUrl);
            var exchange = new HttpHarness.Exchange();
            var output = new StringWriter();
            var worker = new HttpHarness.WorkerRequest(uri.AbsolutePath.TrimStart('/'), uri.Query.TrimStart('?'), output, "POST", new Dictionary<string, string>(), new byte[0], exchange);
            var context = new HttpContext(worker);
            FetchRequest.Process(context.Request, context.Response);
            context.Response.Flush();
            exchange.Body = output.ToString();
            // 0 means no status passed through SendStatus, so the response's status code is taken.
            if (exchange.Status == 0)
            {
                exchange.Status = context.Response.StatusCode;
            }
            return exchange;
        }

        [Fact]
        public void AnAuRegistrationsPlayerConfigurationGivesItsAusLaunchMethods()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            Package package;
            ApiExternalRegistrationId registration = RegisterCmi5Course(config, out package);
            // ASP.NET's configuration system reads the application's paths from the AppDomain, as a host sets them.
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            // The player configuration is built while a current request for the player
            // configuration URL is set; it is cleared in finally so later tests on this thread see
            // none.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/api/v2/player/configuration", ""), new HttpResponse(new StringWriter()));
            try
            {
                var player = new PlayerServiceImplementation().BuildPlayerConfiguration(config,
                    new PlayerConfigurationSchema { RegistrationId = registration.IdAsStringForV2Api() });
                // The AU's launchMethod from the course structure has to reach the configuration's
                // legacy data.
                Assert.Contains("AnyWindow", player.LegacyData);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void ALaunchedAuFetchesItsTokenOnceAndUsesItAtTheLrs()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            Package package;
            ApiExternalRegistrationId registration = RegisterCmi5Course(config, out package);
            string auId = FindAu(package.LearningObjects.Cast<LearningObject>());
            Assert.NotNull(auId);

            // The launch request's three parameters, each URL-encoded: the persisted engine
            // configuration, the persisted registration and the AU's item identifier.
            string query = "configuration=" + HttpUtility.UrlEncode(config.PersistToString()) +
                           "&registration=" + HttpUtility.UrlEncode(registration.PersistToString()) +
                           "&auId=" + HttpUtility.UrlEncode(auId);
            var context = new HttpContext(new HttpRequest("cmi5AuLaunch.aspx", "http://127.0.0.1/Engine/cmi5AuLaunch.aspx", query), new HttpResponse(new StringWriter()));
            try
            {
                new AuLaunchRequest(context.Request, context.Response).Process();
            }
            catch (ThreadAbortException)
            {
                // A redirect that ends the response raises ThreadAbortException; ResetAbort
                // cancels the abort so the thread goes on to the assertions.
                Thread.ResetAbort();
            }
            // The launch answers with a 302 to the AU's page, index.html, carrying the cmi5 launch
            // parameters in its query.
            Assert.Equal(302, context.Response.StatusCode);
            var launch = new Uri(context.Response.RedirectLocation);
            Assert.EndsWith("/index.html", launch.AbsolutePath);
            var parameters = HttpUtility.ParseQueryString(launch.Query);
            // The AU's activity id for this registration, which the engine makes (the publisher's id stays in the course structure).
            Assert.StartsWith("http", parameters["activityId"]);
            Assert.False(string.IsNullOrEmpty(parameters["registration"]));
            // actor is the learner as a JSON agent, so it opens with a brace.
            Assert.StartsWith("{", parameters["actor"]);
            Assert.StartsWith("http", parameters["endpoint"]);

            // fetch is an absolute URL, which Fetch splits into path and query.
            var fetched = Fetch(parameters["fetch"]);
            Assert.True(200 == fetched.Status, fetched.Status + ": " + fetched.Body);
            // The token is the auth-token field of the fetch response's JSON.
            string token = new ScormContentPlayer.Logic.Json.JsonConverter().DeserializeJSONToMap(fetched.Body)["auth-token"].ToString();

            // The token is the AU's Basic credential: it reads the launch data the launch stored for it.
            string state = "activityId=" + Uri.EscapeDataString(parameters["activityId"]) + "&agent=" + Uri.EscapeDataString(parameters["actor"]) +
                           "&registration=" + parameters["registration"] + "&stateId=LMS.LaunchData";
            // The token goes after Basic exactly as it came, without further encoding.
            var launchData = HttpHarness.Send("GET", "/lrs/activities/state", state,
                new Dictionary<string, string> { { "X-Experience-API-Version", "1.0.3" }, { "Authorization", "Basic " + token } }, null);
            Assert.True(200 == launchData.Status, launchData.Status + ": " + launchData.Body);
            Assert.Contains("\"launchMode\"", launchData.Body.Replace(" ", ""));

            // With it the AU records its session: initialized, then completed (its moveOn category is an activity the LRS has not
            // seen yet), each in the context the launch data gives it.
            var statementContext = Newtonsoft.Json.Linq.JObject.Parse(launchData.Body)["contextTemplate"];
            // Every statement's context carries the launch's registration; AuStatement then sets
            // the categories on this same token.
            statementContext["registration"] = parameters["registration"];
            foreach (string verb in new[] { "initialized", "completed" })
            {
                // Only completed meets this AU's moveOn, so only it gets the moveOn category.
                var statement = AuStatement(parameters, statementContext, verb, verb == "completed");
                if (verb == "completed")
                {
                    // completed carries a result with completion true and a one-minute duration.
                    statement["result"] = new Newtonsoft.Json.Linq.JObject { { "completion", true }, { "duration", "PT1M" } };
                }
                var stored = HttpHarness.Send("POST", "/lrs/statements", null, new Dictionary<string, string>
                {
                    { "X-Experience-API-Version", "1.0.3" }, { "Authorization", "Basic " + token }, { "Content-Type", "application/json" },
                }, statement.ToString());
                // A store failure names the verb that failed.
                Assert.True(200 == stored.Status, verb + " " + stored.Status + ": " + stored.Body);
            }

            // A second fetch of the single-use token is refused.
            var again = Fetch(parameters["fetch"]);
            Assert.True(400 == again.Status, again.Status + ": " + again.Body);
            // Error code 1 sets this refusal apart from the unknown-session refusal, which carries
            // code 2.
            Assert.Contains("\"error-code\":\"1\"", again.Body.Replace(" ", ""));
        }

        /// <summary>
        /// Same launch and fetch as above, for an AU whose moveOn is Passed with a mastery score of
        /// 0.5, the course structure changed by string replacement.
        /// </summary>
        [Fact]
        public void APassWithARawScoreOnlyIsStoredForAnAuWithAMasteryScore()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            Package package;
            ApiExternalRegistrationId registration = RegisterCmi5Course(config,
                Cmi5Xml.Replace("moveOn='Completed'", "moveOn='Passed' masteryScore='0.5'"), out package);
            string query = "configuration=" + HttpUtility.UrlEncode(config.PersistToString()) +
                           "&registration=" + HttpUtility.UrlEncode(registration.PersistToString()) +
                           "&auId=" + HttpUtility.UrlEncode(FindAu(package.LearningObjects.Cast<LearningObject>()));
            var context = new HttpContext(new HttpRequest("cmi5AuLaunch.aspx", "http://127.0.0.1/Engine/cmi5AuLaunch.aspx", query), new HttpResponse(new StringWriter()));
            try
            {
                new AuLaunchRequest(context.Request, context.Response).Process();
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            var parameters = HttpUtility.ParseQueryString(new Uri(context.Response.RedirectLocation).Query);
            string token = new ScormContentPlayer.Logic.Json.JsonConverter().DeserializeJSONToMap(Fetch(parameters["fetch"]).Body)["auth-token"].ToString();
            var headers = new Dictionary<string, string> { { "X-Experience-API-Version", "1.0.3" }, { "Authorization", "Basic " + token } };
            string state = "activityId=" + Uri.EscapeDataString(parameters["activityId"]) + "&agent=" + Uri.EscapeDataString(parameters["actor"]) +
                           "&registration=" + parameters["registration"] + "&stateId=LMS.LaunchData";
            var statementContext = Newtonsoft.Json.Linq.JObject.Parse(HttpHarness.Send("GET", "/lrs/activities/state", state, headers, null).Body)["contextTemplate"];
            statementContext["registration"] = parameters["registration"];
            // headers is shared by the state GET and the statement POSTs, so Content-Type joins it
            // only after the bodiless GET.
            headers.Add("Content-Type", "application/json");

            // The score has raw, min and max but no scaled value, which cmi5 allows.
            foreach (string verb in new[] { "initialized", "passed" })
            {
                if (verb == "passed")
                {
                    // The mastery score is set on the shared context only before the passed
                    // statement, so initialized goes without it.
                    statementContext["extensions"]["https://w3id.org/xapi/cmi5/context/extensions/masteryscore"] = 0.5;
                }
                // Only passed meets this AU's moveOn, so only it gets the moveOn category.
                var statement = AuStatement(parameters, statementContext, verb, verb == "passed");
                if (verb == "passed")
                {
                    // Raw 8 on a 0 to 10 range is 0.8 of the range, above the 0.5 mastery score,
                    // so success true agrees with the score though no scaled value is sent.
                    statement["result"] = new Newtonsoft.Json.Linq.JObject { { "success", true }, { "duration", "PT1M" },
                        { "score", new Newtonsoft.Json.Linq.JObject { { "raw", 8 }, { "min", 0 }, { "max", 10 } } } };
                }
                var stored = HttpHarness.Send("POST", "/lrs/statements", null, headers, statement.ToString());
                Assert.True(200 == stored.Status, verb + " " + stored.Status + ": " + stored.Body);
            }
        }

        // A statement of the launched AU in its launch's context; the statement that meets the AU's moveOn carries the moveOn category.
        private static Newtonsoft.Json.Linq.JObject AuStatement(System.Collections.Specialized.NameValueCollection parameters,
            Newtonsoft.Json.Linq.JToken statementContext, string verb, bool moveOn)
        {
            var categories = new Newtonsoft.Json.Linq.JArray(new Newtonsoft.Json.Linq.JObject { { "id", "https://w3id.org/xapi/cmi5/context/categories/cmi5" } });
            if (moveOn)
            {
                categories.Add(new Newtonsoft.Json.Linq.JObject { { "id", "https://w3id.org/xapi/cmi5/context/categories/moveon" } });
            }
            // The categories are written into the caller's context token, replacing any it had, so
            // each call sets them anew for its own statement.
            statementContext["contextActivities"]["category"] = categories;
            return new Newtonsoft.Json.Linq.JObject
            {
                { "actor", Newtonsoft.Json.Linq.JObject.Parse(parameters["actor"]) },
                { "verb", new Newtonsoft.Json.Linq.JObject { { "id", "http://adlnet.gov/expapi/verbs/" + verb } } },
                { "object", new Newtonsoft.Json.Linq.JObject { { "id", parameters["activityId"] }, { "objectType", "Activity" } } },
                { "context", statementContext },
                { "timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") },
            };
        }
    }
}
