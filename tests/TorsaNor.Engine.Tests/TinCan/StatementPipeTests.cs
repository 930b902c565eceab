/*
 * Both tests register a BASIC-auth activity provider with root permissions, post statements to the
 * engine's LRS through HttpHarness, and then create a pipe. The pipe's local source is filtered to
 * one fresh activity id, and its target is a listener on a free loopback port. Each test waits up
 * to 60 seconds for the engine's background pipe processor to deliver, then deletes the pipe. The
 * first test checks the delivered statements through LocalServiceHost; the second captures the raw
 * request body with an HttpListener. The collection attribute puts this class with the other
 * classes that share the engine database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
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
        /// Binding to port 0 lets the OS pick an unused port, which is read back and released for
        /// the caller's server.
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
        /// Example: user "a" and password "b" give "a:b", which becomes "Basic YTpi".
        /// </summary>
        private static string Basic(string user, string password)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
        }

        /// <summary>The engine's database, with the pipe client saved as an activity provider that may do everything.</summary>
        private static ExternalConfiguration UseEngineWithPipeClient()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            TCAPIContext context = Integration.Implementation.TinCanBuildContext(config, true);
            var storage = context.TinCanImplementation.GetStorageFacilities();
            // Id and Secret are the same Key and Secret used in the Authorization header of the
            // posts.
            var provider = new ActivityProvider { Id = Key, Secret = Secret, AuthType = ActivityProviderAuthType.BASICAUTH, Enabled = true };
            provider.Name = new LangDictionary("en", "Pipe client");
            storage.SaveActivityProviders(new[] { provider });
            storage.SaveActivityProviderPermissions(new Dictionary<string, TinCanPermissions> { { Key, TinCanPermissions.GetRootPermissions() } });
            return config;
        }

        [Fact]
        public void APipeForwardsStoredStatementsToTheRemoteStore()
        {
            ExternalConfiguration config = UseEngineWithPipeClient();

            // The GUID suffix makes the activity unique, so the pipe's activity filter picks only
            // this test's statements out of the shared database.
            string activity = "http://example.com/activities/piped-" + Guid.NewGuid().ToString("N");
            // Builds a JSON array of two statements that differ only in their verb.
            string statements = "[" + string.Join(",", new[] { "attempted", "completed" }.Select(verb =>
                "{\"actor\":{\"mbox\":\"mailto:learner@example.com\"},\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/" + verb + "\"},\"object\":{\"id\":\"" + activity + "\"}}")) + "]";
            var posted = HttpHarness.Send("POST", "/lrs/statements", null, new Dictionary<string, string>
            {
                { "X-Experience-API-Version", "1.0.3" }, { "Authorization", Basic(Key, Secret) }, { "Content-Type", "application/json" },
            }, statements);
            Assert.True(200 == posted.Status, posted.Status + ": " + posted.Body);

            using (var remote = new LocalServiceHost(FreePort()))
            {
                // The remote service is given the Basic header built from the target user name and
                // password set at 368.
                remote.Statements.RequiredAuthorization = Basic("remote-user", "remote-password");
                // The returned Result is the value later passed to DeleteStatementPipe.
                var pipe = new XapiServiceImplementation().CreateStatementPipe(config, new XapiStatementPipePostSchema
                {
                    LocalSource = new XapiSelfSourcedPipeSchema { Params = new List<ItemValuePairSchema> { new ItemValuePairSchema { Item = "activity", Value = activity } } },
                    Target = new XapiEndpointSchema { Url = remote.BaseUrl + "xapi/", UserName = "remote-user", Password = "remote-password" },
                });
                Assert.False(string.IsNullOrEmpty(pipe.Result));

                // The pipe processor runs in the background from the engine's start; the new pipe is due at once.
                DateTime deadline = DateTime.UtcNow.AddSeconds(60);
                // Polls every 500 ms until two statements arrive or the deadline passes. The exact
                // count is asserted afterwards, so extra statements also fail the test.
                while (remote.Statements.Statements.Count < 2 && DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(500);
                }
                var forwarded = remote.Statements.Statements;
                Assert.Equal(2, forwarded.Count);
                // Sorted before comparing, because delivery order is not checked.
                Assert.Equal(new[] { "http://adlnet.gov/expapi/verbs/attempted", "http://adlnet.gov/expapi/verbs/completed" },
                    forwarded.Select(s => (string)s["verb"]["id"]).OrderBy(v => v).ToArray());
                Assert.All(forwarded, s => Assert.Equal(activity, (string)s["object"]["id"]));
                // The forwarded copies must carry no authority.
                Assert.All(forwarded, s => Assert.Null(s["authority"]));

                new XapiServiceImplementation().DeleteStatementPipe(config, pipe.Result);
            }
        }

        [Fact]
        public void APipeForwardsAStoredAttachmentByteForByte()
        {
            ExternalConfiguration config = UseEngineWithPipeClient();

            // A text file saved with a byte order mark, as many editors save one.
            byte[] content = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("hello")).ToArray();
            string sha2;
            using (var sha = SHA256.Create())
            {
                // Lowercase hex SHA-256 of the eight bytes (three BOM bytes plus "hello"). It is
                // used both as the statement's sha2 and as the part's X-Experience-API-Hash.
                sha2 = string.Concat(sha.ComputeHash(content).Select(b => b.ToString("x2")));
            }
            string activity = "http://example.com/activities/piped-" + Guid.NewGuid().ToString("N");
            string statement = "{\"actor\":{\"mbox\":\"mailto:learner@example.com\"},\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/attempted\"},\"object\":{\"id\":\"" + activity + "\"}," +
                "\"attachments\":[{\"usageType\":\"http://example.com/usage\",\"display\":{\"en\":\"notes\"},\"contentType\":\"text/plain\",\"length\":" + content.Length + ",\"sha2\":\"" + sha2 + "\"}]}";
            // A multipart/mixed body with boundary "part": the JSON statement first, then the
            // attachment. U+FEFF encodes in UTF-8 to the same three bytes as the preamble.
            var posted = HttpHarness.Send("POST", "/lrs/statements", null, new Dictionary<string, string>
            {
                { "X-Experience-API-Version", "1.0.3" }, { "Authorization", Basic(Key, Secret) }, { "Content-Type", "multipart/mixed; boundary=part" },
            }, "--part\r\nContent-Type: application/json\r\n\r\n" + statement + "\r\n--part\r\nContent-Type: text/plain\r\nContent-Transfer-Encoding: binary\r\n" +
               "X-Experience-API-Hash: " + sha2 + "\r\n\r\n\uFEFFhello\r\n--part--\r\n");
            Assert.True(200 == posted.Status, posted.Status + ": " + posted.Body);

            int port = FreePort();
            // A bare HttpListener is used so the exact bytes of the forwarded request can be seen.
            var remote = new HttpListener();
            remote.Prefixes.Add("http://127.0.0.1:" + port + "/");
            remote.Start();
            try
            {
                // Accepts a single request, copies its body, answers with an empty JSON array, and
                // returns the body bytes.
                var received = System.Threading.Tasks.Task.Run(() =>
                {
                    HttpListenerContext exchange = remote.GetContext();
                    var body = new System.IO.MemoryStream();
                    exchange.Request.InputStream.CopyTo(body);
                    byte[] answer = Encoding.UTF8.GetBytes("[]");
                    exchange.Response.ContentType = "application/json";
                    exchange.Response.OutputStream.Write(answer, 0, answer.Length);
                    exchange.Response.Close();
                    return body.ToArray();
                });
                var pipe = new XapiServiceImplementation().CreateStatementPipe(config, new XapiStatementPipePostSchema
                {
                    LocalSource = new XapiSelfSourcedPipeSchema { Params = new List<ItemValuePairSchema> { new ItemValuePairSchema { Item = "activity", Value = activity } } },
                    Target = new XapiEndpointSchema { Url = "http://127.0.0.1:" + port + "/xapi/", UserName = "remote-user", Password = "remote-password" },
                });
                // Wait returns false if no request arrived within 60 seconds.
                Assert.True(received.Wait(TimeSpan.FromSeconds(60)));
                new XapiServiceImplementation().DeleteStatementPipe(config, pipe.Result);

                // Bytes as they are, one character each: the attachment part's body is the stored content unchanged.
                Encoding bytes = Encoding.GetEncoding("iso-8859-1");
                // ISO-8859-1 maps each byte to one character, so byte sequences compare as
                // strings. The match requires the blank line ending the part headers, the content,
                // then CRLF and the next boundary.
                Assert.Contains("\r\n\r\n" + bytes.GetString(content) + "\r\n--", bytes.GetString(received.Result));
            }
            finally
            {
                // Closing in finally releases the port even when an assertion fails.
                remote.Close();
            }
        }
    }
}
