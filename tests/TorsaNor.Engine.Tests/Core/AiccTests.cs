/*
 * Sends AICC HACP form posts through an in-process HTTP harness to the engine's AICC processor and
 * checks the text answers. Post builds the request, runs the processor and returns what it wrote.
 * PreviewSession imports a SCORM 1.2 package and builds a preview session id. RegisterAiccCourse
 * and LaunchedSessionId write a one-AU AICC course, register it and launch it to obtain a tracked
 * session. The tests then check GetParam on a preview, a PutParam followed by a GetParam that
 * reads it back, and PutInteractions.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    /// <summary>
    /// AICC HACP exchanges posted to the engine's ProcessAiccRequest processor as a content player's form post
    /// (a preview session of an imported course: answered from the package, nothing saved).
    /// </summary>
    [Collection("Engine database")]
    public class AiccTests
    {
        /// <summary>
        /// Posts without a query, which is the form used for the preview session.
        /// </summary>
        private static string Post(string form)
        {
            return Post(form, "");
        }

        /// <summary>Posts to the AICC results page the player gives the content (its query says whether the launch tracks).</summary>
        private static string Post(string form, string query)
        {
            // The form is URL-encoded text, so its ASCII byte count is the Content-Length.
            byte[] body = Encoding.ASCII.GetBytes(form);
            var headers = new Dictionary<string, string>
            {
                { "Content-Type", "application/x-www-form-urlencoded" },
                { "Content-Length", body.Length.ToString() }
            };
            var output = new StringWriter();
            var worker = new TorsaNor.Engine.Tests.TinCan.HttpHarness.WorkerRequest("ProcessAiccRequest.aspx", query, output, "POST", headers, body,
                new TorsaNor.Engine.Tests.TinCan.HttpHarness.Exchange());
            // The response is flushed before reading, so the processor's answer has reached the
            // StringWriter.
            var context = new HttpContext(worker);
            AiccWebRequest.Process(context.Request, context.Response);
            context.Response.Flush();
            return output.ToString();
        }

        private static string PreviewSession(ExternalConfiguration config)
        {
            ApiExternalPackageId package = RegistrationTests.ImportPackage(ImportTests.Scorm12, config);
            string packageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(package, config);
            string scoId = null;
            // Keeps the database id of the last activity that has an Href, meaning one that can be
            // launched. If no activity has one, scoId stays null and the Length call below throws.
            foreach (Activity activity in new Registration("", Retrieve.Implementation.GetPackageInfo(packageId, config), false, false).Activities)
            {
                if (!string.IsNullOrEmpty(activity.ScormObject.Href))
                {
                    scoId = activity.ScormObject.DatabaseIdentifier;
                }
            }
            // For example, package id "123" and SCO id "9a" give "PREVIEW03123029a", followed by
            // the persisted configuration.
            return "PREVIEW" + packageId.Length.ToString("00") + packageId + scoId.Length.ToString("00") + scoId + config.PersistToString();
        }

        [Fact]
        public void GetParamAnswersWithTheCoreData()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            // The session id is URL-encoded so that whatever characters the persisted
            // configuration holds reach the processor as one field.
            string answer = Post("command=GetParam&version=4.0&session_id=" + HttpUtility.UrlEncode(PreviewSession(config)) + "&AICC_Data=");

            // Answer lines end with CRLF. The preview answers as student "preview" in review mode.
            Assert.StartsWith("error=0\r\nerror_text=Successful\r\nversion=4.0\r\naicc_data=[core]\r\nstudent_id=preview\r\n", answer);
            Assert.Contains("lesson_mode=review\r\n", answer);
            Assert.Contains("[student_data]\r\nmastery_score=80\r\n", answer);
        }

        private static ApiExternalRegistrationId RegisterAiccCourse(ExternalConfiguration config)
        {
            // A new temp folder is used each time so that runs do not share course files.
            string dir = Path.Combine(Path.GetTempPath(), "h5aicc-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The four AICC course files are all tied together by System_ID A1: its launch file
            // index.html is named in the .au file, its titles in the .des file, and its membership
            // in the root block in the .cst file.
            File.WriteAllText(Path.Combine(dir, "course.crs"), "[Course]\r\nCourse_Creator=h5\r\nCourse_ID=C1\r\nCourse_System=HTML\r\nCourse_Title=AICC Course\r\n" +
                "Level=1\r\nMax_Fields_CST=2\r\nTotal_AUs=1\r\nTotal_Blocks=0\r\nVersion=4.0\r\n[Course_Behavior]\r\nMax_Normal=1\r\n[Course_Description]\r\nAn AICC course.\r\n");
            File.WriteAllText(Path.Combine(dir, "course.au"), "\"System_ID\",\"Type\",\"Command_Line\",\"File_Name\",\"Core_Vendor\",\"Mastery_Score\",\"Web_Launch\",\"AU_Password\"\r\n" +
                "\"A1\",\"\",\"\",\"index.html\",\"\",\"80\",\"\",\"\"\r\n");
            File.WriteAllText(Path.Combine(dir, "course.des"), "\"System_ID\",\"Developer_ID\",\"Title\",\"Description\"\r\n\"A1\",\"AU1\",\"Lesson\",\"The lesson\"\r\n");
            File.WriteAllText(Path.Combine(dir, "course.cst"), "\"Block\",\"Member\"\r\n\"root\",\"A1\"\r\n");
            File.WriteAllText(Path.Combine(dir, "index.html"), "<html><body>AU</body></html>");

            Manifest manifest = Import.Implementation.ParseManifest(Path.Combine(dir, "course.crs"), config);
            // A new course id each time, so creating the package never meets an existing course.
            var package = new ApiExternalPackageId { ApiCourseId = "h5-aicc-" + System.Guid.NewGuid().ToString("N") };
            ImportResult result = ScormEngineManager.Implementation.CreatePackage(package, manifest, dir, config);
            // Shows the import's message if creating the package fails.
            Assert.True(result.WasSuccessful, result.Message);
            return RegistrationTests.Register(package, config);
        }

        // Registers the AICC course and launches it; gives the AICC session id of its launched activity.
        private static string LaunchedSessionId()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            ApiExternalRegistrationId registration = RegisterAiccCourse(config);
            HttpContext launched;
            // Launching is what gives an activity its AICC session id. The loop keeps the last
            // non-null one it finds.
            LaunchTests.Launch(registration, config, out launched);
            string sessionId = null;
            foreach (Activity activity in Delivery.Implementation.GetRegistration(registration, config).Activities)
            {
                if (activity.AiccSessionId != null)
                {
                    sessionId = activity.AiccSessionId;
                }
            }
            Assert.NotNull(sessionId);
            return sessionId;
        }

        [Fact]
        public void PutParamOnTrackedSessionIsSaved()
        {
            string sessionId = LaunchedSessionId();

            // The data puts a location, a passed status, a score of 85 and five minutes of time
            // into the core section.
            string answer = Post("command=PutParam&version=4.0&session_id=" + HttpUtility.UrlEncode(sessionId) + "&AICC_Data=" +
                HttpUtility.UrlEncode("[core]\r\nlesson_location=page2\r\nlesson_status=passed\r\nscore=85\r\ntime=00:05:00\r\n"), "tracking=True");
            Assert.StartsWith("error=0\r\nerror_text=Successful\r\n", answer);

            // What was put is read back by the next GetParam of the session.
            string data = Post("command=GetParam&version=4.0&session_id=" + HttpUtility.UrlEncode(sessionId) + "&AICC_Data=", "tracking=True");
            Assert.StartsWith("error=0\r\n", data);
            // The saved location and score come back in a GetParam on the same session.
            Assert.Contains("lesson_location=page2\r\n", data);
            Assert.Contains("score=85", data);
        }

        [Fact]
        public void PutInteractionsRowEndingInAnEmptyFieldIsSaved()
        {
            string sessionId = LaunchedSessionId();

            // The last column (latency) is left empty, so the row ends with a comma.
            string answer = Post("command=PutInteractions&version=4.0&session_id=" + HttpUtility.UrlEncode(sessionId) + "&AICC_Data=" +
                HttpUtility.UrlEncode("course_id,student_id,lesson_id,date,time,interaction_id,objective_id,type_interaction,correct_response,student_response,result,weighting,latency\r\n" +
                "C1,s1,A1,2026/12/14,10:00:00,q1,o1,choice,a,a,correct,1,\r\n"), "tracking=True");
            Assert.StartsWith("error=0\r\n", answer);
        }
    }
}
