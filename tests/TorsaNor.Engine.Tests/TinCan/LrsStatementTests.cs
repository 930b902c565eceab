/*
 * Saves an enabled Basic-auth activity provider with root permissions, once per process, then
 * exercises the LRS endpoint through HttpHarness with its credential. The tests post, put, read
 * singly, page through more links and void statements, and check id conflicts and the refusal of
 * bad input and a wrong secret. They also cover state documents merged and guarded by ETags,
 * activity and agent profiles, and the older 0.95 and 0.9 forms chosen by the version header.
 * Fresh activity or state ids keep each test's results apart from statements other tests leave
 * behind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Util;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// A client with a credential made through the engine stores and queries statements and
    /// documents at the LRS endpoint (TCAPIHandler), in the versions its header asks for.
    /// </summary>
    public class LrsStatementTests
    {
        private const string Key = "lrs-client";
        private const string Secret = "lrs-secret";
        /// <summary>
        /// Static and set under a lock on the type, so the credential is saved once in the process
        /// rather than once per test instance.
        /// </summary>
        private static bool credentialMade;

        public LrsStatementTests()
        {
            EngineDatabase.Use();
            lock (typeof(LrsStatementTests))
            {
                if (!credentialMade)
                {
                    TCAPIContext context = Integration.Implementation.TinCanBuildContext(Integration.Implementation.GetExternalConfigurationObject(), true);
                    var storage = context.TinCanImplementation.GetStorageFacilities();
                    var provider = new ActivityProvider { Id = Key, Secret = Secret, AuthType = ActivityProviderAuthType.BASICAUTH, Enabled = true };
                    provider.Name = new LangDictionary("en", "LRS client");
                    storage.SaveActivityProviders(new[] { provider });
                    storage.SaveActivityProviderPermissions(new Dictionary<string, TinCanPermissions> { { Key, TinCanPermissions.GetRootPermissions() } });
                    credentialMade = true;
                }
            }
        }

        /// <summary>
        /// Sends with the X-Experience-API-Version header and a Basic credential, the base64 of
        /// key:secret in UTF-8. A JSON Content-Type is added only with a body, and more's headers
        /// go last so they can override either.
        /// </summary>
        private static HttpHarness.Exchange Send(string verb, string path, string query, string body, string version = "1.0.3", string secret = Secret, IDictionary<string, string> more = null)
        {
            var headers = new Dictionary<string, string>
            {
                { "X-Experience-API-Version", version },
                { "Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Key + ":" + secret)) },
            };
            if (body != null)
            {
                headers["Content-Type"] = "application/json";
            }
            if (more != null)
            {
                foreach (var h in more) headers[h.Key] = h.Value;
            }
            return HttpHarness.Send(verb, path, query, headers, body);
        }

        /// <summary>
        /// A minimal statement: an mbox actor, an ADL verb id and an activity object.
        /// </summary>
        private static string Statement(string verb, string activity)
        {
            return "{\"actor\":{\"mbox\":\"mailto:learner@example.com\"},\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/" + verb + "\"}," +
                   "\"object\":{\"id\":\"" + activity + "\"}}";
        }

        [Fact]
        public void StatementsAreStoredQueriedPagedAndVoided()
        {
            string activity = "http://example.com/activities/" + Guid.NewGuid().ToString("N");
            var posted = Send("POST", "/lrs/statements", null, "[" + Statement("attempted", activity) + "," + Statement("completed", activity) + "]");
            Assert.True(200 == posted.Status, posted.Status + ": " + posted.Body);

            string id = Guid.NewGuid().ToString();
            // A PUT carries its id in statementId; 204 means stored, with no body.
            var put = Send("PUT", "/lrs/statements", "statementId=" + id, Statement("passed", activity));
            Assert.True(204 == put.Status, put.Status + ": " + put.Body);

            var single = Send("GET", "/lrs/statements", "statementId=" + id, null);
            Assert.True(200 == single.Status, single.Status + ": " + single.Body);
            Assert.Contains(id, single.Body);

            // Three statements share the activity and the limit is 2, so a more link, a path
            // beginning with /, has to come back.
            var page = Send("GET", "/lrs/statements", "activity=" + Uri.EscapeDataString(activity) + "&limit=2", null);
            Assert.True(200 == page.Status, page.Status + ": " + page.Body);
            Assert.Contains("\"more\":\"/", page.Body.Replace(" ", ""));

            string voiding = "{\"actor\":{\"mbox\":\"mailto:admin@example.com\"},\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/voided\"}," +
                             "\"object\":{\"objectType\":\"StatementRef\",\"id\":\"" + id + "\"}}";
            // A voided statement is no longer found by statementId but is still found by
            // voidedStatementId.
            var voided = Send("POST", "/lrs/statements", null, voiding);
            Assert.True(200 == voided.Status, voided.Status + ": " + voided.Body);
            Assert.Equal(404, Send("GET", "/lrs/statements", "statementId=" + id, null).Status);
            var asVoided = Send("GET", "/lrs/statements", "voidedStatementId=" + id, null);
            Assert.True(200 == asVoided.Status, asVoided.Status + ": " + asVoided.Body);
        }

        [Fact]
        public void PagesReturnEveryStatementOfOneBatch()
        {
            string activity = "http://example.com/activities/" + Guid.NewGuid().ToString("N");
            var batch = new List<string>();
            for (int i = 0; i < 5; i++) batch.Add(Statement("experienced", activity));
            var posted = Send("POST", "/lrs/statements", null, "[" + string.Join(",", batch) + "]");
            Assert.True(200 == posted.Status, posted.Status + ": " + posted.Body);
            // Statements stored within the same millisecond share their stored time.
            var factory = EngineDatabase.Use().DataHelperFactory;
            factory.UseTenancyWrapper = false;
            var dataHelper = factory.CreateDataHelper();
            // The POST answers with a JSON array of the new ids; each is kept as binary, so its
            // hex form without dashes is converted for the update. All five get the same stored
            // time, 1700000000000, so paging must not lose statements that tie on it.
            foreach (var id in Newtonsoft.Json.Linq.JArray.Parse(posted.Body))
            {
                dataHelper.ExecuteSQLNonQuery("UPDATE TinCanStatementIndex SET stored = @stored WHERE statement_id = @id", new System.Collections.ArrayList
                {
                    new SPParam("@stored", 1700000000000L, SPParamType.BIGINT),
                    new SPParam("@id", EncryptUtils.ConvertHexStringToData(((string)id).Replace("-", "")), SPParamType.BINARY),
                });
            }

            var seen = new HashSet<string>();
            string query = "activity=" + Uri.EscapeDataString(activity) + "&limit=1";
            // Follows the more links one statement per page, for at most 10 pages: the part after
            // ? becomes the next query, and paging stops when more is empty or has no query. Five
            // distinct ids mean no statement was skipped, and the set ignores any repeated page.
            for (int pageNo = 0; query != null && pageNo < 10; pageNo++)
            {
                var page = Send("GET", "/lrs/statements", query, null);
                Assert.True(200 == page.Status, page.Status + ": " + page.Body);
                var json = Newtonsoft.Json.Linq.JObject.Parse(page.Body);
                foreach (var s in json["statements"]) seen.Add((string)s["id"]);
                string more = (string)json["more"];
                query = string.IsNullOrEmpty(more) || more.IndexOf('?') < 0 ? null : more.Substring(more.IndexOf('?') + 1);
            }
            Assert.Equal(5, seen.Count);
        }

        [Fact]
        public void StoredIdWithOtherContentIsAConflict()
        {
            string activity = "http://example.com/activities/" + Guid.NewGuid().ToString("N");
            string id = Guid.NewGuid().ToString();
            // The same id stored twice with the same content is accepted both times; different
            // content under that id is a 409.
            var put = Send("PUT", "/lrs/statements", "statementId=" + id, Statement("passed", activity));
            Assert.True(204 == put.Status, put.Status + ": " + put.Body);
            var same = Send("PUT", "/lrs/statements", "statementId=" + id, Statement("passed", activity));
            Assert.True(204 == same.Status, same.Status + ": " + same.Body);
            var other = Send("PUT", "/lrs/statements", "statementId=" + id, Statement("failed", activity));
            Assert.True(409 == other.Status, other.Status + ": " + other.Body);
        }

        [Fact]
        public void MalformedStatementsAndWrongSecretsAreRefused()
        {
            // A statement without an actor and a cut-off JSON body are both 400; a wrong secret is
            // 401.
            var noActor = Send("POST", "/lrs/statements", null, "{\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/attempted\"},\"object\":{\"id\":\"http://example.com/a\"}}");
            Assert.True(400 == noActor.Status, noActor.Status + ": " + noActor.Body);
            var badJson = Send("POST", "/lrs/statements", null, "{\"actor\":");
            Assert.True(400 == badJson.Status, badJson.Status + ": " + badJson.Body);
            var wrongSecret = Send("GET", "/lrs/statements", null, null, secret: "wrong");
            Assert.True(401 == wrongSecret.Status, wrongSecret.Status + ": " + wrongSecret.Body);
        }

        [Fact]
        public void StateDocumentsFollowTheirETags()
        {
            string query = "activityId=" + Uri.EscapeDataString("http://example.com/activities/state") +
                           "&agent=" + Uri.EscapeDataString("{\"mbox\":\"mailto:learner@example.com\"}") + "&stateId=" + Guid.NewGuid().ToString("N");
            // PUT sets the document and POST merges another JSON object into it, so the read holds
            // both a and b.
            var put = Send("PUT", "/lrs/activities/state", query, "{\"a\":1}");
            Assert.True(204 == put.Status, put.Status + ": " + put.Body);
            var merged = Send("POST", "/lrs/activities/state", query, "{\"b\":2}");
            Assert.True(204 == merged.Status, merged.Status + ": " + merged.Body);
            var read = Send("GET", "/lrs/activities/state", query, null);
            Assert.True(200 == read.Status, read.Status + ": " + read.Body);
            Assert.Contains("\"a\"", read.Body);
            Assert.Contains("\"b\"", read.Body);
            Assert.True(read.Headers.ContainsKey("ETag"), string.Join(",", read.Headers.Keys));

            // An If-Match that is not the current ETag is refused with 412; the ETag from the read
            // lets the PUT through.
            var stale = Send("PUT", "/lrs/activities/state", query, "{\"c\":3}", more: new Dictionary<string, string> { { "If-Match", "\"0000\"" } });
            Assert.True(412 == stale.Status, stale.Status + ": " + stale.Body);
            var current = Send("PUT", "/lrs/activities/state", query, "{\"c\":3}", more: new Dictionary<string, string> { { "If-Match", read.Headers["ETag"] } });
            Assert.True(204 == current.Status, current.Status + ": " + current.Body);
        }

        [Fact]
        public void ProfilesAreStoredAndRead()
        {
            string activityProfile = "activityId=" + Uri.EscapeDataString("http://example.com/activities/profiled") + "&profileId=p1";
            // If-None-Match * asks that the profile be written only if none exists yet.
            var putActivityProfile = Send("PUT", "/lrs/activities/profile", activityProfile, "{\"x\":1}", more: new Dictionary<string, string> { { "If-None-Match", "*" } });
            Assert.True(204 == putActivityProfile.Status, putActivityProfile.Status + ": " + putActivityProfile.Body);
            Assert.Contains("\"x\"", Send("GET", "/lrs/activities/profile", activityProfile, null).Body);

            string agentProfile = "agent=" + Uri.EscapeDataString("{\"mbox\":\"mailto:learner@example.com\"}") + "&profileId=p1";
            var putAgentProfile = Send("PUT", "/lrs/agents/profile", agentProfile, "{\"y\":2}", more: new Dictionary<string, string> { { "If-None-Match", "*" } });
            Assert.True(204 == putAgentProfile.Status, putAgentProfile.Status + ": " + putAgentProfile.Body);
            Assert.Contains("\"y\"", Send("GET", "/lrs/agents/profile", agentProfile, null).Body);
        }

        [Fact]
        public void OlderVersionsStoreAndReadTheirOwnForm()
        {
            // 0.95 takes the current statement form.
            var posted095 = Send("POST", "/lrs/statements", null, Statement("attempted", "http://example.com/activities/v095"), version: "0.95");
            Assert.True(200 == posted095.Status, posted095.Status + ": " + posted095.Body);

            // The 0.9 form: mbox is an array and the verb is a bare word.
            string v09 = "{\"actor\":{\"mbox\":[\"mailto:learner@example.com\"]},\"verb\":\"completed\",\"object\":{\"id\":\"legacy-course\"}}";
            var posted09 = Send("POST", "/lrs/statements", null, v09, version: "0.9");
            Assert.True(200 == posted09.Status, posted09.Status + ": " + posted09.Body);
            // The POST answers with the new id in a JSON array; trimming brackets, quotes, spaces
            // and newlines leaves the id, e.g. ["abc"] becomes abc.
            string id = posted09.Body.Trim('[', ']', '"', ' ', '\n');
            var read09 = Send("GET", "/lrs/statements", "statementId=" + id, null, version: "0.9");
            Assert.True(200 == read09.Status, read09.Status + ": " + read09.Body);
            // Read back in 0.9, the verb is still the bare word.
            Assert.Contains("\"verb\":\"completed\"", read09.Body.Replace(" ", ""));
        }

        [Fact]
        public void V09StateDocumentsAreSavedAndReplaced()
        {
            // In 0.9 the state query names the learner with actor rather than agent, and its mbox
            // is an array.
            string query = "activityId=" + Uri.EscapeDataString("http://example.com/activities/state09") +
                           "&actor=" + Uri.EscapeDataString("{\"mbox\":[\"mailto:learner@example.com\"]}") + "&stateId=" + Guid.NewGuid().ToString("N");
            var put = Send("PUT", "/lrs/activities/state", query, "{\"a\":1}", version: "0.9");
            Assert.True(204 == put.Status, put.Status + ": " + put.Body);
            // A second 0.9 PUT replaces the document, so the read must show b.
            var replaced = Send("PUT", "/lrs/activities/state", query, "{\"b\":2}", version: "0.9");
            Assert.True(204 == replaced.Status, replaced.Status + ": " + replaced.Body);
            var read = Send("GET", "/lrs/activities/state", query, null, version: "0.9");
            Assert.True(200 == read.Status, read.Status + ": " + read.Body);
            Assert.Contains("\"b\"", read.Body);
        }
    }
}
