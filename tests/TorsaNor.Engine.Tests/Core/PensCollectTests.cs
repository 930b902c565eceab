/*
 * Exercises the engine's PENS collect handling against a local HttpListener that plays the PENS
 * client. A credential is first created through the app management API. The collect command is
 * built as a Hashtable naming the listener's zip, receipt and alert URLs. The engine's
 * PensCollect, or a PensManager worker, then runs it. Afterwards the tests check the stored
 * PensCommand rows and their package association, the requests the listener recorded, or the
 * failure times a substitute integration logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    /// <summary>
    /// A PENS collect command signed with a credential the engine's API created (its own hashed store, scope
    /// pens:collect): the engine fetches the package from the package URL, sends its receipt, and imports it.
    /// </summary>
    [Collection("Engine database")]
    public class PensCollectTests
    {
        /// <summary>The PENS client's side: serves the package zip and takes the receipt and alerts.</summary>
        private sealed class PensClient : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly byte[] package;
            /// <summary>
            /// Holds the path and query of every non-zip request, that is receipts and alerts. The
            /// serving thread writes to it, so readers lock it just as Serve does.
            /// </summary>
            public readonly List<string> Messages = new List<string>();
            public readonly string Root;

            public PensClient(byte[] package)
            {
                this.package = package;
                // Binding to port 0 lets the system pick a free port. That port is read back and
                // released so HttpListener can take it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Root = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(Root);
                listener.Start();
                // A background thread, so a listener still blocked in GetContext does not keep the
                // test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContext blocks until a request arrives. Closing the listener in
                        // Dispose makes it throw, and the catch then ends the loop.
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    byte[] body = new byte[0];
                    // Any path ending in .zip gets the package bytes. Every other request is
                    // recorded and answered with an empty body.
                    if (context.Request.Url.AbsolutePath.EndsWith(".zip"))
                    {
                        body = package;
                        context.Response.ContentType = "application/zip";
                    }
                    else
                    {
                        lock (Messages)
                        {
                            Messages.Add(context.Request.Url.PathAndQuery);
                        }
                    }
                    // Close ends the response, which lets the engine's outgoing request complete.
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
            }
        }

        /// <summary>
        /// A host that runs PENS commands in the background, not within the collect request, and after a failed step
        /// retries it once, two seconds later.
        /// </summary>
        private sealed class BackgroundPensIntegration : ApiIntegration
        {
            /// <summary>
            /// The time of each failed step reported to the host; the retry test compares these
            /// times.
            /// </summary>
            public readonly List<DateTime> Failures = new List<DateTime>();
            public DateTime RetryAfter;

            public override string GetConfigurationSetting(string settingName)
            {
                // Only this one setting is overridden; every other setting falls through to
                // ApiIntegration.
                return settingName == "Pens_Process_Sync" ? "false" : base.GetConfigurationSetting(settingName);
            }

            public override PensShouldRetry PensShouldRetryAfter(Exception ex, PensStepInfo info, PensInternalStep step, bool isPostProcessError, ExternalConfiguration config)
            {
                Failures.Add(DateTime.Now);
                // The count includes the call being handled. At count 1 it asks for a retry at now
                // plus two seconds and stores that time; at count 2 or more it gives up.
                if (Failures.Count > 1)
                {
                    return new PensShouldRetry(PensShouldRetryAction.fail);
                }
                RetryAfter = DateTime.Now.AddSeconds(2);
                return new PensShouldRetry(PensShouldRetryAction.retry, RetryAfter);
            }
        }

        /// <summary>Creates a credential through the engine's API, as an unrestricted API user would.</summary>
        private static CredentialCreatedSchema CreateCredential(ExternalConfiguration config, string scope)
        {
            // CreateCredential runs with a current HTTP context for the credentials endpoint and a
            // root credential in context storage. The finally block clears the context so no later
            // code inherits it.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/api/v2/appManagement/credentials", ""), new HttpResponse(new StringWriter()));
            try
            {
                CredentialContextStorage.SetCredential(Credential.BuildRootCredential("h5-admin"));
                return new AppManagementServiceImplementation().CreateCredential(new CredentialRequestSchema
                {
                    Name = "pens client",
                    Permissions = new PermissionsSchema { Scopes = new List<string> { scope } }
                }, config);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        private static Hashtable Collect(PensClient client, string packageId, string userId, string password)
        {
            // The fields of a PENS collect command. package-url, receipt and alerts point at the
            // listener, and the URL expiry is one day ahead in the sortable "s" format. Callers
            // may overwrite single entries, such as package-url, after building it.
            return new Hashtable
            {
                { "command", "collect" },
                { "pens-version", "1.0.0" },
                { "package-type", "scorm-pif" },
                { "package-type-version", "1.2" },
                { "package-format", "zip" },
                { "package-id", packageId },
                { "package-url", client.Root + "course.zip" },
                { "package-url-expiry", DateTime.Now.AddDays(1).ToString("s") },
                { "client", "h5 authoring tool" },
                { "system-user-id", userId },
                { "system-password", password },
                { "receipt", client.Root + "receipt" },
                { "alerts", client.Root + "alerts" }
            };
        }

        private static byte[] Scorm12Zip()
        {
            // Writes the 1.2 package to a temp folder, zips that folder into a sibling file named
            // after it with .zip, and returns the zip's bytes.
            string dir = Path.GetDirectoryName(ImportTests.WritePackage(ImportTests.Scorm12));
            string zip = dir + ".zip";
            ZipFunctions.ZipUpDir(zip, dir);
            return File.ReadAllBytes(zip);
        }

        [Fact]
        public void CollectWithStoredCredentialImportsThePackage()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            CredentialCreatedSchema credential = CreateCredential(config, "pens:collect");
            // A fresh package-id lets the stored command be loaded by that id afterwards without
            // picking up rows from other runs.
            string packageId = "urn:h5:pens:" + Guid.NewGuid().ToString("N");

            using (var client = new PensClient(Scorm12Zip()))
            {
                Hashtable vars = Collect(client, packageId, credential.Id, credential.Secret);
                var request = new HttpRequest("Pens.aspx", "http://127.0.0.1/Engine/Pens.aspx", "");

                PensResponse response = ScormEngineManager.Implementation.PensCollect(request, vars);

                // On failure, the response body is shown as the assert message.
                Assert.True(0 == response.Error.Number, response.Body);
                Assert.StartsWith("error=0\r\n", response.Body);
                // Serve adds to Messages on its own thread, so this read takes the same lock.
                lock (client.Messages)
                {
                    // Asserts that a receipt request reached the listener by the time PensCollect
                    // returned.
                    Assert.Contains(client.Messages, m => m.StartsWith("/receipt?"));
                }
            }

            // The command went through every step and its package was imported into this tenant.
            PensCommand[] commands = SystemDataAccess.PensCommands.Load(packageId, false);
            Assert.Single(commands);
            // The stored command must have reached DONE, and its association must lead to a
            // package that this configuration can resolve to an external id.
            Assert.Equal(PensInternalStep.DONE, commands[0].InternalStep);
            string scormPackageId = SystemDataAccess.PensCommands.GetAssociation(commands[0].Id).ScormPackageId;
            Assert.NotNull(Integration.Implementation.GetExternalPackageIdFromScormPackageId(scormPackageId, config));
        }

        [Fact]
        public void InTheBackgroundAFailedDownloadIsRetriedAtItsRetryTime()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            CredentialCreatedSchema credential = CreateCredential(config, "pens:collect");
            var integration = new BackgroundPensIntegration();
            // Installs the substitute integration for everything the engine asks next. The finally
            // block runs EngineDatabase.Use again whether or not the asserts pass.
            Integration.SetImplementation(integration, true);
            try
            {
                using (var client = new PensClient(Scorm12Zip()))
                {
                    Hashtable vars = Collect(client, "urn:h5:pens:" + Guid.NewGuid().ToString("N"), credential.Id, credential.Secret);
                    // Nothing listens where the package is said to be, so its download fails.
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    // The probe takes a free port and releases it at once, so the URL names a port
                    // with no listener.
                    vars["package-url"] = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/course.zip";
                    probe.Stop();

                    // What the thread the collect request hands the command to runs.
                    var worker = (PensManagerImplementation)PensManagerFactory.Create(PensCommand.Create(vars), null, "PensManager");
                    worker.DoRun();

                    // Two failures means the first download failed, a retry was asked for, the
                    // retry failed as well, and the second answer ended the command.
                    Assert.Equal(2, integration.Failures.Count);
                    // The retry must not come before the time the first answer set. The message
                    // shows both times to the millisecond.
                    Assert.True(integration.Failures[1] >= integration.RetryAfter,
                        "retried at " + integration.Failures[1].ToString("HH:mm:ss.fff") + ", before " + integration.RetryAfter.ToString("HH:mm:ss.fff"));
                }
            }
            finally
            {
                EngineDatabase.Use();
            }
        }

        [Fact]
        public void CollectWithWrongSecretOrScopeIsNotAuthenticated()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            CredentialCreatedSchema pens = CreateCredential(config, "pens:collect");
            // A valid credential whose scope is not pens:collect.
            CredentialCreatedSchema other = CreateCredential(config, "configure:server");

            using (var client = new PensClient(Scorm12Zip()))
            {
                var request = new HttpRequest("Pens.aspx", "http://127.0.0.1/Engine/Pens.aspx", "");
                foreach (Hashtable vars in new[]
                {
                    Collect(client, "urn:h5:pens:" + Guid.NewGuid().ToString("N"), pens.Id, pens.Secret + "x"),
                    Collect(client, "urn:h5:pens:" + Guid.NewGuid().ToString("N"), other.Id, other.Secret)
                })
                {
                    PensResponse response = ScormEngineManager.Implementation.PensCollect(request, vars);
                    Assert.Equal(PensError.GetInstance(PensError.Error.NOT_AUTHENTICATED).Number, response.Error.Number);
                }
            }
        }
    }
}
