using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LocalServices;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// A statement pipe made through the engine's xAPI API, from the engine's own store to a remote store (the
    /// stand-in of stubs/LocalServices): the pipe processor the engine starts forwards the stored statements, without
    /// their authority, with the remote store's credential.
    /// </summary>
    [Collection("Engine database")]
    public class StatementPipeTests
    {
        private const string Key = "pipe-client";
        private const string Secret = "pipe-secret";

        /// <summary>
        /// Port 0 lets the OS pick a free loopback port, which is released at once so the remote
        /// host can bind it.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// HTTP Basic header: "Basic " plus base64 of the UTF-8 "user:password".
        /// </summary>
        private static string Basic(string user, string password)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
        }

        [Fact]
        public void APipeForwardsStoredStatementsToTheRemoteStore()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            TCAPIContext context = Integration.Implementation.TinCanBuildContext(config, true);
            var storage = context.TinCanImplementation.GetStorageFacilities();
            var provider = new ActivityProvider { Id = Key, Secret = Secret, AuthType = ActivityProviderAuthType.BASICAUTH, Enabled = true };
            provider.Name = new LangDictionary("en", "Pipe client");
            // The provider gets root permissions, so the POST signed with Key and Secret may write
            // statements.
            storage.SaveActivityProviders(new[] { provider });
            storage.SaveActivityProviderPermissions(new Dictionary<string, TinCanPermissions> { { Key, TinCanPermissions.GetRootPermissions() } });

            // A fresh activity id per run means the pipe's activity filter sees only these two
            // statements, even if the shared database holds earlier ones.
            string activity = "http://example.com/activities/piped-" + Guid.NewGuid().ToString("N");
            string statements = "[" + string.Join(",", new[] { "attempted", "completed" }.Select(verb =>
                "{\"actor\":{\"mbox\":\"mailto:learner@example.com\"},\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/" + verb + "\"},\"object\":{\"id\":\"" + activity + "\"}}")) + "]";
            var posted = HttpHarness.Send("POST", "/lrs/statements", null, new Dictionary<string, string>
            {
                { "X-Experience-API-Version", "1.0.3" }, { "Authorization", Basic(Key, Secret) }, { "Content-Type", "application/json" },
            }, statements);
            // The message carries status and body, so a failure shows the server's reason.
            Assert.True(200 == posted.Status, posted.Status + ": " + posted.Body);

            using (var remote = new LocalServiceHost(FreePort()))
            {
                // The remote store demands these credentials, distinct from Key/Secret, so a
                // forwarded statement shows the pipe used its Target credential.
                remote.Statements.RequiredAuthorization = Basic("remote-user", "remote-password");
                var pipe = new XapiServiceImplementation().CreateStatementPipe(config, new XapiStatementPipePostSchema
                {
                    LocalSource = new XapiSelfSourcedPipeSchema { Params = new List<ItemValuePairSchema> { new ItemValuePairSchema { Item = "activity", Value = activity } } },
                    Target = new XapiEndpointSchema { Url = remote.BaseUrl + "xapi/", UserName = "remote-user", Password = "remote-password" },
                });
                Assert.False(string.IsNullOrEmpty(pipe.Result));

                // The pipe processor runs in the background from the engine's start; the new pipe is due at once.
                DateTime deadline = DateTime.UtcNow.AddSeconds(60);
                // Poll every 500 ms for at most 60 s, leaving as soon as both statements arrive; a
                // timeout falls through to the count assert.
                while (remote.Statements.Statements.Count < 2 && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(500);
                }
                var forwarded = remote.Statements.Statements;
                Assert.Equal(2, forwarded.Count);
                // Sorted, so the check does not depend on the order the pipe forwards in.
                Assert.Equal(new[] { "http://adlnet.gov/expapi/verbs/attempted", "http://adlnet.gov/expapi/verbs/completed" },
                    forwarded.Select(s => (string)s["verb"]["id"]).OrderBy(v => v).ToArray());
                Assert.All(forwarded, s => Assert.Equal(activity, (string)s["object"]["id"]));
                // The stored statements had an authority locally; forwarding must drop it.
                Assert.All(forwarded, s => Assert.Null(s["authority"]));

                // Deleted inside the using block, so the pipe does not outlive the host it
                // targets.
                new XapiServiceImplementation().DeleteStatementPipe(config, pipe.Result);
            }
        }
    }
}
