using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// learner's first attempt; the player's runtime data rolls the result up into the LMS's attempt and the course's completions.
    /// </summary>
    public class LmsCourseInEngineTests
    {
        private const string Scorm12 =
            "<?xml version='1.0'?><manifest identifier='lms12' version='1' xmlns='http://www.imsproject.org/xsd/imscp_rootv1p1p2' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_rootv1p2'>" +
            "<metadata><schema>ADL SCORM</schema><schemaversion>1.2</schemaversion></metadata>" +
            "<organizations default='o1'><organization identifier='o1'><title>Safety</title>" +
            "<item identifier='i1' identifierref='r1'><title>Lesson</title></item></organization></organizations>" +
            "<resources><resource identifier='r1' type='webcontent' adlcp:scormtype='sco' href='index.html'><file href='index.html'/></resource></resources></manifest>";

        /// <summary>
        /// The site's integration with the settings the site's Web.config gives it (the test host has no Web.config).
        /// </summary>
        private class SiteIntegration : VelreVioIntegration
        {
            internal readonly Dictionary<string, string> WebConfig = new Dictionary<string, string>();

            public override string GetConfigurationSetting(string settingName)
            {
                string value;
                return WebConfig.TryGetValue(settingName, out value) ? value : base.GetConfigurationSetting(settingName);
            }
        }

        [Fact]
        public void PassedRuntimeDataOfTheLearnersAttemptRollsUpIntoTheLms()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            Assert.False(string.IsNullOrEmpty(server), "Set BRASARA_TEST_PG");
            const string name = "brasara_site_tests_lms_course";
            using (var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server) { Database = "postgres" }.ConnectionString))
            {
                connection.Open();
                new NpgsqlCommand("DROP DATABASE IF EXISTS " + name, connection).ExecuteNonQuery();
                new NpgsqlCommand("CREATE DATABASE " + name, connection).ExecuteNonQuery();
            }
            string connectionString = new NpgsqlConnectionStringBuilder(server) { Database = name, Pooling = false }.ConnectionString;
            var parsed = ConsoleAppArguments.Parse(new List<string> { "postgresql", connectionString });
            using (var upgrade = new EngineUpgradeManager(new SimpleKeyValueStore("Base")))
            {
                foreach (string setting in parsed.SettingOverrides.Keys)
                {
                    upgrade.SafeConfigurationSet(setting, parsed.SettingOverrides[setting]);
                }
                Assert.False(upgrade.RunUpgrade(parsed.UpgradeType).HasErrors);
            }
            Database.ConnectionString = connectionString;
            new DatabaseProvisioning().ProvisionDatabase(false, false);
            Migrations.Run();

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

            // The site as the engine sees it: its Web.config settings and its integration.
            string content = Path.Combine(Path.GetTempPath(), "brasara-site-tests-" + Guid.NewGuid().ToString("N"));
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
            ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();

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
            var answer = new StringWriter();
            using (var body = new MemoryStream(Encoding.UTF8.GetBytes(runtime.OuterXml)))
            {
                var request = new HttpRequest("RecordResults.aspx", "http://127.0.0.1/Engine/RecordResults.aspx", "");
                new ScormRuntimeUpdateRequest().Process(body, true, registration, config, 1, request, new HttpResponse(answer), false);
            }
            Assert.Contains("<error present=\"false\">", answer.ToString());

            using (var dc = Database.DataContext())
            {
                var attempt = dc.Scorm_SS_Completions.Single(c => c.user_id == userId && c.training_course_id == courseId && c.attempt_id == 1);
                Assert.Equal(102, attempt.CompletionStatusID);
                Assert.Equal(85m, Math.Round(attempt.Score.Value, 2));
                Assert.Equal(102, dc.TrainingCourseCompletions.Single(c => c.UserID == userId && c.TrainingCourseID == courseId).TrainingCourseCompletionStatusID);
            }
            // at the exit, the attempt's interactions
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                Assert.Equal("q1", new NpgsqlCommand("SELECT \"InteractionID\" FROM \"Scorm_SS_Interactions\"", connection).ExecuteScalar());
            }
        }
    }
}
