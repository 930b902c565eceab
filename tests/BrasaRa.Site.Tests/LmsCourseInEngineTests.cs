using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml;
using BrasaRa.DataObjects;
using BrasaRa.ScormEngineIntegration;
using Npgsql;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// An LMS course launched in the engine: the engine and the LMS share the site's database, the site's integration
    /// (VelreVioIntegration) answers the engine, the package is the LMS course's package number 1, the registration is the
    /// learner's first attempt; the player's runtime data rolls the result up into the LMS's attempt and the course's completions,
    /// and a passed course is reported to the site's Training service (completion notices, learning-plan progress).
    /// </summary>
    public class LmsCourseInEngineTests
    {
        internal const string Scorm12 =
            "<?xml version='1.0'?><manifest identifier='lms12' version='1' xmlns='http://www.imsproject.org/xsd/imscp_rootv1p1p2' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_rootv1p2'>" +
            "<metadata><schema>ADL SCORM</schema><schemaversion>1.2</schemaversion></metadata>" +
            "<organizations default='o1'><organization identifier='o1'><title>Safety</title>" +
            "<item identifier='i1' identifierref='r1'><title>Lesson</title></item></organization></organizations>" +
            "<resources><resource identifier='r1' type='webcontent' adlcp:scormtype='sco' href='index.html'><file href='index.html'/></resource></resources></manifest>";

        /// <summary>
        /// The site's integration with the settings the site's Web.config gives it (the test host has no Web.config).
        /// </summary>
        internal class SiteIntegration : VelreVioIntegration
        {
            internal readonly Dictionary<string, string> WebConfig = new Dictionary<string, string>();

            public override string GetConfigurationSetting(string settingName)
            {
                string value;
                return WebConfig.TryGetValue(settingName, out value) ? value : base.GetConfigurationSetting(settingName);
            }
        }

        /// <summary>
        /// A new database of the name given with the engine's tables and the LMS's, and the site as the engine sees it: its
        /// Web.config settings (the engine's content under the folder given) and its integration. Answers the connection string.
        /// </summary>
        internal static string UseSite(string name, string content)
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            Assert.False(string.IsNullOrEmpty(server), "Set BRASARA_TEST_PG");
            using (var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server) { Database = "postgres" }.ConnectionString))
            {
                connection.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS " + name, connection).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE " + name, connection).ExecuteNonQuery();
            }
            string connectionString = new NpgsqlConnectionStringBuilder(server) { Database = name, Pooling = false }.ConnectionString;
            var parsed = ConsoleAppArguments.Parse(new List<string> { "postgresql", connectionString });
            if (Integration.HasIntegrationLoaded)
            {
                // another test's engine has left the engine's system repositories on its own database
                SystemDataAccess.ClearAll();
            }
            using (var upgrade = new EngineUpgradeManager(new SimpleKeyValueStore("Base")))
            {
                foreach (string setting in parsed.SettingOverrides.Keys)
                {
                    upgrade.SafeConfigurationSet(setting, parsed.SettingOverrides[setting]);
                }
                var status = upgrade.RunUpgrade(parsed.UpgradeType);
                Assert.False(status.HasErrors, string.Join("; ", status.Errors));
            }
            Database.ConnectionString = connectionString;
            new DatabaseProvisioning().ProvisionDatabase(false, false);
            Migrations.Run();

            // the integration loads the engine's plugins as it is made: until it holds its settings, the engine reads its database here
            __BaseConfigurationManager.BaseSettingsStore = new SimpleKeyValueStore(new Dictionary<string, string>
            {
                { "SystemDatabaseConnectionString", connectionString }, { "TenantDatabaseConnectionString", connectionString }, { "DataPersistenceEngine", "postgresql" }
            }, "Base");
            var site = new SiteIntegration();
            site.WebConfig["SystemDatabaseConnectionString"] = connectionString;
            site.WebConfig["TenantDatabaseConnectionString"] = connectionString;
            site.WebConfig["DataPersistenceEngine"] = "postgresql";
            site.WebConfig["WebPathToContentRoot"] = "http://127.0.0.1/Data/Engine/Courses";
            site.WebConfig["FilePathToUploadedZippedPackage"] = Path.Combine(content, "Uploads");
            site.WebConfig["FilePathToContentRoot"] = Path.Combine(content, "Courses");
            foreach (string url in new[] { "RedirectOnExitUrl", "ModernPlayerCustomizationScriptUrl", "CyririoEngineUrl", "CyririoEngineScriptsUrl", "UrlToLaunchHistoryControlResources", "CentralAiccRequestProcessorUrl" })
            {
                site.WebConfig[url] = "http://127.0.0.1/Engine/";
            }
            // the engine's settings as on the site: asked of the integration
            __BaseConfigurationManager.BaseSettingsStore = new EnvironmentVariableKeyValueStore(new IntegrationKeyValueStore());
            Integration.SetImplementation(site, true);
            return connectionString;
        }

        [Fact]
        public void PassedRuntimeDataOfTheLearnersAttemptRollsUpIntoTheLms()
        {
            // The site as the engine sees it: its Web.config settings and its integration.
            string content = Path.Combine(Path.GetTempPath(), "brasara-site-tests-" + Guid.NewGuid().ToString("N"));
            string connectionString = UseSite("brasara_site_tests_lms_course", content);
            ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();

            int userId, courseId;
            using (var dc = Database.DataContext())
            {
                var learner = new DataObjects.Entities.DataImportUser { NetworkAlias = "kofi", EMail = "kofi@example.test", FirstName = "Kofi", LastName = "Mensah", LocationID = -9999, PreferredOfficeLocationID = -9999 };
                var course = new DataObjects.Entities.TrainingCourse { Title = "Safety", IsActive = true, ELearningContent = true };
                dc.Users.InsertOnSubmit(learner);
                dc.TrainingCourses.InsertOnSubmit(course);
                dc.SubmitChanges();
                userId = learner.ID;
                courseId = course.ID;
            }

            // The course's package 1 in the engine, and the learner's first attempt of it.
            string dir = Path.Combine(content, "package");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "imsmanifest.xml"), Scorm12);
            File.WriteAllText(Path.Combine(dir, "index.html"), "<html><body>SCO</body></html>");
            var package = new VelreVioPackageId { TrainingCourseId = courseId, TrainingCoursePackageNumber = 1 };
            ImportResult imported = ScormEngineManager.Implementation.CreatePackage(package, Import.Implementation.ParseManifest(Path.Combine(dir, "imsmanifest.xml"), config), dir, config);
            Assert.True(imported.WasSuccessful, imported.Message);
            var registration = new VelreVioRegistrationId { TrainingCourseId = courseId, TrainingCoursePackageNumber = 1, UserId = userId, AttemptId = 1 };
            ScormEngineManager.Implementation.CreateRegistration(true, registration, package, config);
            Assert.Equal("kofi", Integration.Implementation.GetLearnerInformation(registration, config).Id);

            // The player posts the registration's runtime document back: the SCO passed with 85%, and the learner exits.
            XmlDocument runtime = Delivery.Implementation.GetRegistration(registration, config).GetRuntimeXml();
            foreach (XmlElement activity in runtime.SelectNodes("//Activity"))
            {
                activity.SetAttribute("AttemptProgressStatus", "1");
                activity.SetAttribute("AttemptCompletionStatus", "1");
            }
            foreach (XmlElement rt in runtime.SelectNodes("//ActivityRunTime"))
            {
                rt.SetAttribute("CompletionStatus", "2");
                rt.SetAttribute("SuccessStatus", "2");
                rt.SetAttribute("ScoreScaled", "0.85");
                XmlElement interaction = runtime.CreateElement("ActivityRunTimeInteraction");
                interaction.SetAttribute("ActivityId", rt.GetAttribute("ActivityId"));
                interaction.SetAttribute("Index", "0");
                interaction.SetAttribute("Id", "q1");
                interaction.SetAttribute("Type", "1");
                interaction.SetAttribute("Result", "1");
                interaction.SetAttribute("TimestampUtc", "2026-12-13T15:00:00.0Z");
                rt.AppendChild(interaction);
            }
            // the site's Training service (WebServices/Training.asmx at the site's hostname) as the integration calls it
            var training = new HttpListener();
            int port = new Random().Next(20000, 40000);
            training.Prefixes.Add("http://127.0.0.1:" + port + "/");
            training.Start();
            var calls = new List<string>();
            var service = System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext call = training.GetContext();
                    string method = call.Request.Headers["SOAPAction"].Trim('"').Split('/').Last();
                    calls.Add(method + " " + new StreamReader(call.Request.InputStream).ReadToEnd());
                    byte[] reply = Encoding.UTF8.GetBytes("<?xml version='1.0' encoding='utf-8'?><soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body>"
                        + "<" + method + "Response xmlns='http://learning-portal.example/webservices/' /></soap:Body></soap:Envelope>");
                    call.Response.ContentType = "text/xml; charset=utf-8";
                    call.Response.OutputStream.Write(reply, 0, reply.Length);
                    call.Response.Close();
                }
            });

            var answer = new StringWriter();
            using (var body = new MemoryStream(Encoding.UTF8.GetBytes(runtime.OuterXml)))
            {
                // the player's request, on the site whose Web.config names its hostname
                if (AppDomain.CurrentDomain.GetData(".appPath") == null)
                {
                    AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                    AppDomain.CurrentDomain.SetData(".appVPath", "/");
                }
                var request = new HttpRequest("RecordResults.aspx", "http://127.0.0.1/Engine/RecordResults.aspx", "");
                HttpContext.Current = new HttpContext(request, new HttpResponse(answer));
                var settings = System.Configuration.ConfigurationManager.AppSettings;
                typeof(System.Collections.Specialized.NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false);
                string hostname = settings["hostname"];
                settings["hostname"] = "127.0.0.1:" + port;
                new ScormRuntimeUpdateRequest().Process(body, true, registration, config, 1, request, new HttpResponse(answer), false);
                HttpContext.Current = null;
                settings["hostname"] = hostname;
            }
            Assert.Contains("<error present=\"false\">", answer.ToString());
            bool served = service.Wait(10000);
            training.Stop();
            Assert.True(served);
            Assert.Equal(new[] { "SendCourseCompletionNotifications", "UpdateLearningPlanProgressForCourseCompletion" }, calls.Select(c => c.Split(' ')[0]).ToArray());
            Assert.All(calls, c => Assert.Contains("<trainingCourseID>" + courseId + "</trainingCourseID><userID>" + userId + "</userID>", c));

            using (var dc = Database.DataContext())
            {
                var attempt = dc.Scorm_SS_Completions.Single(c => c.user_id == userId && c.training_course_id == courseId && c.attempt_id == 1);
                Assert.Equal(101, attempt.CompletionStatusID);
                Assert.Equal(85m, Math.Round(attempt.Score.Value, 2));
                Assert.Equal(101, dc.TrainingCourseCompletions.Single(c => c.UserID == userId && c.TrainingCourseID == courseId).TrainingCourseCompletionStatusID);
            }
            // at the exit, the attempt's interactions
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                Assert.Equal("q1", new NpgsqlCommand("SELECT \"InteractionID\" FROM \"Scorm_SS_Interactions\"", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void ThePlayersExitPageIsAPageOfTheSite()
        {
            // the player at Engine/defaultui/player/ goes to the integration's exit address when the content exits
            string page = "~" + new Uri(new Uri("http://127.0.0.1/Engine/defaultui/player/modern.html"), VelreVioIntegration.DefaultRedirectOnExitUrl).AbsolutePath;
            string root = Path.GetDirectoryName(new Uri(typeof(LmsCourseInEngineTests).Assembly.CodeBase).LocalPath);
            while (!Directory.Exists(Path.Combine(root, "013_BrasaRa")))
            {
                root = Path.GetDirectoryName(root);
            }
            // the site's Web.config maps it to the site's exit page
            string site = Path.Combine(root, "013_BrasaRa", "src");
            var mapping = System.Xml.Linq.XDocument.Load(Path.Combine(site, "Web.config")).Descendants("urlMappings").Single().Elements("add").Single(a => (string)a.Attribute("url") == page);
            Assert.Equal("~/Utilities/CloseCurrentBrowserWindow.htm", (string)mapping.Attribute("mappedUrl"));
            Assert.True(File.Exists(Path.Combine(site, "Utilities", "CloseCurrentBrowserWindow.htm")));
        }
    }
}
