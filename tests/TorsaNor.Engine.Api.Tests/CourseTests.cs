/*
 * Builds a one-lesson SCORM 1.2 zip in memory, imports it through a v2 import job (uploaded, or
 * fetched from a local listener), and polls the job until it stops running. The tests then drive
 * one imported course through the course, configuration, asset, paging and xAPI statement
 * endpoints. Every call authenticates with the shared static Auth header. Each test imports under
 * its own course id, and the tests run one at a time. Statements are stored by calling
 * TCAPIHandler directly with a hand-built HttpContext instead of going through ApiHost. The paging
 * test changes a system-wide setting and deletes it again in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using Xunit;

namespace TorsaNor.Engine.Api.Tests
{
    /// <summary>Courses through the v2 API (import jobs, course, versions, title, configuration, zip, preview, assets, xAPI statements) and v1.</summary>
    public class CourseTests
    {
        /// <summary>
        /// The Basic header is built once from the engine database's key and secret. EngineAppTests
        /// reuses it, so every call in both classes acts as the same client.
        /// </summary>
        internal static readonly string Auth = ApiHost.Basic(EngineDatabase.Key, EngineDatabase.Secret);

        /// <summary>A one-SCO SCORM 1.2 package.</summary>
        internal static byte[] CourseZip(string title)
        {
            // leaveOpen is true, and ToArray must come after the using block, because disposing
            // the archive is what writes the zip's central directory into output.
            var output = new MemoryStream();
            using (var zip = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                // The title goes into the XML without escaping, so callers pass plain text. The
                // single item points at resource r1, whose only file is the index.html written
                // next.
                Write(zip, "imsmanifest.xml",
                    "<?xml version=\"1.0\"?><manifest identifier=\"m1\" version=\"1.0\" xmlns=\"http://www.imsproject.org/xsd/imscp_rootv1p1p2\" " +
                    "xmlns:adlcp=\"http://www.adlnet.org/xsd/adlcp_rootv1p2\"><metadata><schema>ADL SCORM</schema><schemaversion>1.2</schemaversion></metadata>" +
                    "<organizations default=\"o1\"><organization identifier=\"o1\"><title>" + title + "</title>" +
                    "<item identifier=\"i1\" identifierref=\"r1\"><title>Lesson</title></item></organization></organizations>" +
                    "<resources><resource identifier=\"r1\" type=\"webcontent\" adlcp:scormtype=\"sco\" href=\"index.html\"><file href=\"index.html\"/></resource></resources></manifest>");
                Write(zip, "index.html", "<html><body>lesson</body></html>");
            }
            return output.ToArray();
        }

        /// <summary>
        /// Disposing the writer flushes the text and closes the entry's stream. In Create mode that
        /// has to happen before the next CreateEntry.
        /// </summary>
        private static void Write(ZipArchive zip, string name, string text)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(text);
            }
        }

        /// <summary>Imports the package as courseId through POST /courses/importJobs/upload and waits for the job.</summary>
        internal static JObject ImportUploaded(string courseId, string title)
        {
            // The multipart body is assembled by hand as the head, the raw zip bytes, then the
            // closing boundary. The same boundary value goes into the Content-Type header below.
            const string boundary = "h7boundary";
            var body = new MemoryStream();
            var head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"course.zip\"\r\n" +
                                              "Content-Type: application/zip\r\n\r\n");
            body.Write(head, 0, head.Length);
            var zip = CourseZip(title);
            body.Write(zip, 0, zip.Length);
            var tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(tail, 0, tail.Length);

            // courseId is appended to the query unescaped. The reply's result field is the job id
            // that WaitForJob polls.
            var started = ApiHost.Send("POST", "/api/v2/courses/importJobs/upload?courseId=" + courseId, body.ToArray(),
                "multipart/form-data; boundary=" + boundary, Auth);
            // The reply body is the assertion message, so a refused import shows the server's
            // reason.
            Assert.True(started.Status == 200, started.Body);
            return WaitForJob((string)JObject.Parse(started.Body)["result"]);
        }

        internal static JObject WaitForJob(string jobId)
        {
            // Polls at most 60 times, 500 ms apart, which gives a job about 30 seconds. Any status
            // other than RUNNING, failure included, is returned for the caller to assert on.
            for (int i = 0; i < 60; i++)
            {
                var status = ApiHost.Send("GET", "/api/v2/courses/importJobs/" + jobId, authorization: Auth);
                Assert.True(status.Status == 200, status.Body);
                var job = JObject.Parse(status.Body);
                if ((string)job["status"] != "RUNNING")
                {
                    return job;
                }
                Thread.Sleep(500);
            }
            // Reached only after all 60 polls still saw RUNNING.
            throw new TimeoutException("import job " + jobId + " still running");
        }

        [ApiFact]
        public void UploadedCourseIsImportedListedRetitledConfiguredPreviewedZippedAndDeleted()
        {
            // The since value is one minute before the import, in UTC with milliseconds and a
            // trailing Z.
            string since = DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            var job = ImportUploaded("h7upload", "Uploaded Course");
            Assert.Equal("COMPLETE", (string)job["status"]);

            // Other tests' courses fill the list's first page without since: list those updated since this test began.
            Assert.Contains("h7upload", ApiHost.Send("GET", "/api/v2/courses?since=" + Uri.EscapeDataString(since), authorization: Auth).Body);
            var course = JObject.Parse(ApiHost.Send("GET", "/api/v2/courses/h7upload", authorization: Auth).Body);
            Assert.Equal("Uploaded Course", (string)course["title"]);
            Assert.Contains("\"version\"", ApiHost.Send("GET", "/api/v2/courses/h7upload/versions", authorization: Auth).Body);
            // The first import of a course is version 0.
            Assert.Equal(200, ApiHost.Send("GET", "/api/v2/courses/h7upload/versions/0", authorization: Auth).Status);

            // Retitling answers 204 with no body, so the change is checked by reading the course
            // back.
            var retitled = ApiHost.Send("PUT", "/api/v2/courses/h7upload/title", "{\"title\":\"Renamed\"}", "application/json", Auth);
            Assert.True(retitled.Status == 204, retitled.Body);
            Assert.Equal("Renamed", (string)JObject.Parse(ApiHost.Send("GET", "/api/v2/courses/h7upload", authorization: Auth).Body)["title"]);

            // Each setting is an id/value pair, and values are strings even for the boolean one.
            // The GET that follows only checks that the id appears.
            var configured = ApiHost.Send("POST", "/api/v2/courses/h7upload/configuration",
                "{\"settings\":[{\"settingId\":\"PlayerLaunchType\",\"value\":\"NEW_WINDOW\"},{\"settingId\":\"PlayerIsAvailableOffline\",\"value\":\"true\"}]}", "application/json", Auth);
            Assert.True(configured.Status == 204, configured.Body);
            Assert.Contains("PlayerLaunchType", ApiHost.Send("GET", "/api/v2/courses/h7upload/configuration", authorization: Auth).Body);

            var preview = ApiHost.Send("POST", "/api/v2/courses/h7upload/preview", "{\"redirectOnExitUrl\":\"http://127.0.0.1/done\"}", "application/json", Auth);
            Assert.True(preview.Status == 200, preview.Body);
            Assert.Contains("launchLink", preview.Body);

            // Only the 200 status is checked, not the archive's contents.
            var zip = ApiHost.Send("GET", "/api/v2/courses/h7upload/zip?exportType=OFFLINE", authorization: Auth);
            Assert.True(zip.Status == 200, zip.Body);

            // After the delete, reading the course must give 404.
            Assert.Equal(204, ApiHost.Send("DELETE", "/api/v2/courses/h7upload", authorization: Auth).Status);
            Assert.Equal(404, ApiHost.Send("GET", "/api/v2/courses/h7upload", authorization: Auth).Status);
        }

        [ApiFact]
        public void CourseIsImportedFromAUrl()
        {
            var zip = CourseZip("Fetched Course");
            // A listener on fixed port 8097 serves the zip to the engine's import job. Its thread
            // answers exactly one request.
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8097/");
            listener.Start();
            var server = new Thread(() =>
            {
                // Blocks until the engine fetches the URL given in the import request.
                var context = listener.GetContext();
                context.Response.ContentType = "application/zip";
                context.Response.OutputStream.Write(zip, 0, zip.Length);
                context.Response.Close();
            });
            server.Start();
            try
            {
                var started = ApiHost.Send("POST", "/api/v2/courses/importJobs?courseId=h7fetch",
                    "{\"url\":\"http://127.0.0.1:8097/course.zip\"}", "application/json", Auth);
                Assert.True(started.Status == 200, started.Body);
                var job = WaitForJob((string)JObject.Parse(started.Body)["result"]);
                Assert.Equal("COMPLETE", (string)job["status"]);
                Assert.Equal("Fetched Course", (string)JObject.Parse(ApiHost.Send("GET", "/api/v2/courses/h7fetch", authorization: Auth).Body)["title"]);
            }
            finally
            {
                // Closing the listener frees port 8097 whether or not the asserts passed.
                listener.Close();
            }
        }

        [ApiFact]
        public void PagingTheCourseListListsEachCourseOnce()
        {
            // Three courses are imported first so that, with a page size of two, more than one
            // page exists.
            foreach (string id in new[] { "h14page1", "h14page2", "h14page3" })
            {
                Assert.Equal("COMPLETE", (string)ImportUploaded(id, "Paged " + id)["status"]);
            }
            // A page of two courses (the list's page size without since).
            var writer = new ConfigurationWriter(new SystemConfigurationScope());
            writer.WriteSettings(ConfigurationWriter.SettingAsCollection("ApiResultLimitSinceNotSpecified", "2"));
            try
            {
                var listed = new List<string>();
                int pages = 0;
                // more is the continuation token. It is null for the first request and again once
                // the last page has been returned, which ends the loop.
                string more = null;
                do
                {
                    var page = ApiHost.Send("GET", "/api/v2/courses" + (more == null ? "" : "?more=" + Uri.EscapeDataString(more)), authorization: Auth);
                    Assert.True(page.Status == 200, page.Body);
                    var body = JObject.Parse(page.Body);
                    var ids = body["courses"].Select(c => (string)c["id"]).ToList();
                    // A page holds one or two courses: never empty, never over the limit of 2.
                    Assert.InRange(ids.Count, 1, 2);
                    listed.AddRange(ids);
                    pages++;
                    more = (string)body["more"];
                } while (more != null);

                Assert.True(pages >= 2, "one page of " + listed.Count);
                // Equality with Distinct fails if any course appears on two pages. Subset then
                // requires all three new ids to appear somewhere in the listing.
                Assert.Equal(listed.Distinct(), listed);
                Assert.Subset(new HashSet<string>(listed), new HashSet<string> { "h14page1", "h14page2", "h14page3" });
            }
            finally
            {
                // Deleting the setting restores the default page size even when an assertion above
                // fails.
                writer.DeleteSetting("ApiResultLimitSinceNotSpecified");
            }
        }

        /// <summary>Posts a statement to the engine's xAPI store as a caller does (TCAPIHandler at its lrs/ address).</summary>
        private static int PostStatement(string authorization, string statement)
        {
            // The handler runs in process on a hand-built context, so nothing is sent to this
            // host. Only the path matters, and it is stored under RequestUrl below.
            var url = new Uri("http://127.0.0.1/Engine/lrs/statements");
            var body = Encoding.UTF8.GetBytes(statement);
            // Content-Length is the encoded byte count, not the string length.
            var headers = new Dictionary<string, IEnumerable<string>>
            {
                { "X-Experience-API-Version", new[] { "1.0.3" } }, { "Authorization", new[] { authorization } },
                { "Content-Type", new[] { "application/json" } }, { "Content-Length", new[] { body.Length.ToString() } }
            };
            var context = new HttpContext(new WorkerRequest("POST", url, headers, body));
            // HttpContext.Current is replaced for the whole thread and is not put back after the
            // call.
            HttpContext.Current = context;
            context.Items["RequestUrl"] = url.AbsolutePath;
            new TorsaNor.ScormContentPlayer.Util.TCAPIHandler().ProcessRequest(context);
            // The status is read from the response after processing. The tests expect 200.
            return context.Response.StatusCode;
        }

        [ApiFact]
        public void StatementsAboutTheCourseAreListedForItAndThoseInARegistrationForTheRegistration()
        {
            Assert.Equal("COMPLETE", (string)ImportUploaded("h27stmt", "Statements Course")["status"]);
            string activity = (string)JObject.Parse(ApiHost.Send("GET", "/api/v2/courses/h27stmt", authorization: Auth).Body)["xapiActivityId"];
            Assert.Equal(204, ApiHost.Send("POST", "/api/v2/registrations", "{\"courseId\":\"h27stmt\",\"registrationId\":\"h27stmtreg\",\"learner\":{\"id\":\"h27learner\",\"firstName\":\"Ada\",\"lastName\":\"Lovelace\"}}", "application/json", Auth).Status);
            // createXapiRegistrationIdIfAbsent=true makes the progress reply carry an xAPI
            // registration id, which Bob's statement then puts in its context.
            string registration = (string)JObject.Parse(ApiHost.Send("GET", "/api/v2/registrations/h27stmtreg/progress?createXapiRegistrationIdIfAbsent=true", authorization: Auth).Body)["xapiRegistrationId"];
            // Creates a ROOT, BASICAUTH xAPI credential. Its id from result, with the secret given
            // here, becomes the Basic login for PostStatement.
            string credential = (string)JObject.Parse(ApiHost.Send("POST", "/api/v2/xapi/credentials", "{\"name\":\"h27lrs\",\"secret\":\"h27secret\",\"isEnabled\":true," +
                "\"auth\":{\"xapiCredentialAuthType\":\"BASICAUTH\"},\"permissionsLevel\":{\"xapiCredentialPermissionsLevel\":\"ROOT\"}}", "application/json", Auth).Body)["result"];
            foreach (var name in new[] { "h27ann", "h27bob" })
            {
                // Both statements name the course's activity, but only h27bob's carries the
                // registration. Course lists should therefore show both actors, and registration
                // lists only Bob.
                string statement = "{\"actor\":{\"mbox\":\"mailto:" + name + "@example.com\"},\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/experienced\"}," +
                    "\"object\":{\"id\":\"" + activity + "\"}" + (name == "h27bob" ? ",\"context\":{\"registration\":\"" + registration + "\"}" : "") + "}";
                Assert.Equal(200, PostStatement(ApiHost.Basic(credential, "h27secret"), statement));
            }

            foreach (var path in new[] { "/api/v2/courses/h27stmt/xAPIStatements", "/api/v2/courses/h27stmt/versions/0/xAPIStatements" })
            {
                var listed = ApiHost.Send("GET", path, authorization: Auth);
                Assert.True(listed.Status == 200, listed.Body);
                Assert.Contains("mailto:h27ann@example.com", listed.Body);
                Assert.Contains("mailto:h27bob@example.com", listed.Body);
            }
            // Both the registration and its instance 0 must list exactly Bob's statement, in a
            // one-element sequence.
            foreach (var path in new[] { "/api/v2/registrations/h27stmtreg/xAPIStatements", "/api/v2/registrations/h27stmtreg/instances/0/xAPIStatements" })
            {
                var listed = ApiHost.Send("GET", path, authorization: Auth);
                Assert.True(listed.Status == 200, listed.Body);
                Assert.Equal(new[] { "mailto:h27bob@example.com" }, JObject.Parse(listed.Body)["statements"].Select(st => (string)st["actor"]["mbox"]));
            }
        }

        [ApiFact]
        public void StatementIsListedWithTheAuthorityThatStoredItNotItsActor()
        {
            Assert.Equal("COMPLETE", (string)ImportUploaded("h7auth", "Authority Course")["status"]);
            string activity = (string)JObject.Parse(ApiHost.Send("GET", "/api/v2/courses/h7auth", authorization: Auth).Body)["xapiActivityId"];
            // A separate ROOT credential is created, so the authority the store records is this
            // credential and not the learner.
            string credential = (string)JObject.Parse(ApiHost.Send("POST", "/api/v2/xapi/credentials", "{\"name\":\"h7lrs\",\"secret\":\"h7secret\",\"isEnabled\":true," +
                "\"auth\":{\"xapiCredentialAuthType\":\"BASICAUTH\"},\"permissionsLevel\":{\"xapiCredentialPermissionsLevel\":\"ROOT\"}}", "application/json", Auth).Body)["result"];
            Assert.Equal(200, PostStatement(ApiHost.Basic(credential, "h7secret"), "{\"actor\":{\"mbox\":\"mailto:h7ann@example.com\"}," +
                "\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/experienced\"},\"object\":{\"id\":\"" + activity + "\"}}"));

            var listed = ApiHost.Send("GET", "/api/v2/courses/h7auth/xAPIStatements", authorization: Auth);
            // Single fails unless the course has exactly one statement.
            var statement = JObject.Parse(listed.Body)["statements"].Single();
            // The store names the credential that sent the statement as its authority, not the learner.
            Assert.True(statement["authority"] != null && statement["authority"].Type == JTokenType.Object, listed.Body);
            Assert.NotEqual("mailto:h7ann@example.com", (string)statement["authority"]["mbox"]);
        }

        [ApiFact]
        public void AssetPostedOrUploadedWithoutAPolicyIsWritten()
        {
            Assert.Equal("COMPLETE", (string)ImportUploaded("h27asset", "Asset Course")["status"]);
            var listener = new HttpListener();
            // Port 8096 serves the one fetch for the fetchUrl asset. If the route never fetches,
            // closing the listener makes GetContext throw, and the catch below ends the thread
            // quietly.
            listener.Prefixes.Add("http://127.0.0.1:8096/");
            listener.Start();
            var server = new Thread(() =>
            {
                try
                {
                    var context = listener.GetContext();
                    // 7 is the UTF-8 byte length of "fetched".
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("fetched"), 0, 7);
                    context.Response.Close();
                }
                catch (HttpListenerException)
                {
                    // Closed unasked: the route fetched nothing.
                }
            });
            server.Start();
            try
            {
                var posted = ApiHost.Send("POST", "/api/v2/courses/h27asset/asset", "{\"fetchUrl\":\"http://127.0.0.1:8096/a.txt\",\"destination\":\"assets/fetched.txt\"}", "application/json", Auth);
                Assert.True(posted.Status == 200, posted.Body);
            }
            finally
            {
                listener.Close();
            }
            // The form carries the destination field before the file part, separated by boundary
            // h27, with the file's text as its body.
            string multipart = "--h27\r\nContent-Disposition: form-data; name=\"destination\"\r\n\r\nassets/uploaded.txt\r\n" +
                "--h27\r\nContent-Disposition: form-data; name=\"file\"; filename=\"a.txt\"\r\nContent-Type: text/plain\r\n\r\nuploaded\r\n--h27--\r\n";
            var uploaded = ApiHost.Send("POST", "/api/v2/courses/h27asset/asset/upload", multipart, "multipart/form-data; boundary=h27", Auth);
            Assert.True(uploaded.Status == 200, uploaded.Body);

            // Assets are written under the course's version 0 folder in the tests' temporary
            // content root, beside the unpacked package.
            string assets = Path.Combine(Path.GetTempPath(), "torsanor-api-tests", "content", "h27asset", "0", "assets");
            Assert.Equal("fetched", File.ReadAllText(Path.Combine(assets, "fetched.txt")));
            Assert.Equal("uploaded", File.ReadAllText(Path.Combine(assets, "uploaded.txt")));
        }

        [ApiFact]
        public void CourseConfigurationReplacesTokensUnlessAskedNotTo()
        {
            Assert.Equal("COMPLETE", (string)ImportUploaded("h27config", "Configured Course")["status"]);
            // ${CourseId} is stored as typed. Reading the configuration replaces it unless
            // processReplacementTokens=false is passed.
            var configured = ApiHost.Send("POST", "/api/v2/courses/h27config/configuration",
                "{\"settings\":[{\"settingId\":\"RedirectOnExitUrl\",\"value\":\"http://127.0.0.1/done?course=${CourseId}\"}]}", "application/json", Auth);
            Assert.True(configured.Status == 204, configured.Body);
            // Picks the effectiveValue of the RedirectOnExitUrl item. Single fails if that id
            // appears zero or several times.
            Func<string, string> redirect = query => (string)JObject.Parse(ApiHost.Send("GET", "/api/v2/courses/h27config/configuration" + query, authorization: Auth).Body)
                ["settingItems"].Single(setting => (string)setting["id"] == "RedirectOnExitUrl")["effectiveValue"];
            Assert.Equal("http://127.0.0.1/done?course=h27config", redirect(""));
            Assert.Equal("http://127.0.0.1/done?course=${CourseId}", redirect("?processReplacementTokens=false"));
        }

        [ApiFact]
        public void ImportWithoutABodyIsRefusedAsAMissingParameter()
        {
            // The POST has neither body nor content type, so the import request parameter counts
            // as missing.
            var refused = ApiHost.Send("POST", "/api/v2/courses?courseId=h27nobody", authorization: Auth);
            Assert.Equal(400, refused.Status);
            Assert.Contains("Required parameter: 'importRequest' is missing", (string)JObject.Parse(refused.Body)["message"]);
        }

        [ApiFact]
        public void UnknownCourseIsNotFoundAndABadDateIsABadRequest()
        {
            // An unknown id gives 404, while a since that does not parse as a date is rejected
            // with 400 before any listing.
            Assert.Equal(404, ApiHost.Send("GET", "/api/v2/courses/noSuchCourse", authorization: Auth).Status);
            Assert.Equal(400, ApiHost.Send("GET", "/api/v2/courses?since=notADate", authorization: Auth).Status);
        }
    }
}
