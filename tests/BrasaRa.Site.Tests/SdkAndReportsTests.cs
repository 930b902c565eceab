/*
 * Tests the SDK's Web API routes and controller methods, plus the saved-report spreadsheet
 * download, against one shared database. Every test calls UseDatabase first. It points
 * Database.ConnectionString at that database and, under a lock, provisions it only once per
 * process. AddUser and AddCourse submit immediately, so the returned entities already carry their
 * IDs. GUIDs make test data unique, so rows left by other tests or runs don't change what is
 * asserted.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using Entities = BrasaRa.DataObjects.Entities;
using BrasaRa.SDK;
using Npgsql;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>The SDK API (its licence refusal, the report views it reads, the user import and export) and the saved report download.</summary>
    public class SdkAndReportsTests
    {
        /// <summary>
        /// Guards the static connection string and the provisioned flag when tests run at the same
        /// time.
        /// </summary>
        private static readonly object DatabaseLock = new object();
        /// <summary>
        /// Set only after provisioning, migrations and the first user have succeeded, so if any of
        /// them throws, the next test tries again.
        /// </summary>
        private static bool provisioned;

        private static void UseDatabase()
        {
            lock (DatabaseLock)
            {
                string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
                Assert.False(string.IsNullOrEmpty(server), "Set BRASARA_TEST_PG");
                Database.ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "brasara_site_tests_sdk_reports" }.ConnectionString;
                if (!provisioned)
                {
                    new DatabaseProvisioning().ProvisionDatabase(true, false);
                    Migrations.Run();
                    using (var dc = Database.DataContext())
                    {
                        // User 1 is the site's own account, which the SDK's export leaves out.
                        if (!dc.Users.Any())
                        {
                            AddUser(dc, "system");
                        }
                    }
                    provisioned = true;
                }
            }
        }

        private static DataImportUser AddUser(DataContext dc, string alias)
        {
            // Every name is derived from the alias; for example, 'system' gives first name
            // 'Fsystem' and last name 'Lsystem'.
            var user = new DataImportUser { NetworkAlias = alias, EMail = alias + "@example.test", FirstName = "F" + alias, LastName = "L" + alias, LocationID = -9999, PreferredOfficeLocationID = -9999 };
            dc.Users.InsertOnSubmit(user);
            dc.SubmitChanges();
            return user;
        }

        private static Entities.TrainingCourse AddCourse(DataContext dc, string title)
        {
            // Only the title varies; both dates are the current UTC time.
            var course = new Entities.TrainingCourse { Prefix = "T", Number = 1, Title = title, IsActive = true, DateCreated = DateTime.UtcNow, DateEdited = DateTime.UtcNow };
            dc.TrainingCourses.InsertOnSubmit(course);
            dc.SubmitChanges();
            return course;
        }

        [Fact]
        public void SdkApiAnswersItsLicenceRefusalBeforeAnyTokenOrData()
        {
            UseDatabase();
            var config = new HttpConfiguration();
            // Registers the site's own routes and configuration, so the in-memory HttpServer
            // answers as the site would, without a network.
            WebApiConfig.Register(config);
            using (var server = new HttpServer(config))
            using (var client = new HttpClient(server))
            {
                // A greeting, a paged list and a token request with random credentials: each must
                // get 403 with the licence message, so the refusal comes whatever the route or
                // credentials.
                foreach (string url in new[] { "sdk/v1/hello", "sdk/v1/plans?page=1", "sdk/v1/token?client_id=" + Guid.NewGuid() + "&client_secret=" + Guid.NewGuid() })
                {
                    HttpResponseMessage response = client.GetAsync("http://127.0.0.1/" + url).Result;
                    Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
                    Assert.Contains("not licensed for the SDK API", response.Content.ReadAsStringAsync().Result);
                }
            }
        }

        [Fact]
        public void SdkCoursesAndPlanProgressComeFromTheReportViews()
        {
            UseDatabase();
            int courseId, planId, userId;
            using (var dc = Database.DataContext())
            {
                Entities.TrainingCourse course = AddCourse(dc, "Views " + Guid.NewGuid().ToString("N"));
                var tag = new TagRow { Name = "zeta" };
                var audience = new AudienceRow { Name = "Lawyers" };
                dc.Tags.InsertOnSubmit(tag);
                dc.Audiences.InsertOnSubmit(audience);
                // Tag and audience are submitted first so their IDs exist for the link rows below.
                dc.SubmitChanges();
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = course.ID, TagID = tag.ID });
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = course.ID, AudienceID = audience.ID });
                var plan = new LearningPlanRow { Name = "Plan " + course.ID, Public = true, DateCreated = DateTime.UtcNow };
                dc.LearningPlans.InsertOnSubmit(plan);
                DataImportUser user = AddUser(dc, "views" + course.ID);
                // Submits the plan and the user so both IDs are known for the plan's course link
                // and the enrolment.
                dc.SubmitChanges();
                dc.LearningPlanCourses.InsertOnSubmit(new LearningPlanCourse { LearningPlanID = plan.ID, TrainingCourseID = course.ID });
                dc.LearningPlanEnrolledUsers.InsertOnSubmit(new LearningPlanEnrolledUser { LearningPlanID = plan.ID, UserID = user.ID, DateCreated = DateTime.UtcNow });
                // This completion, with status 102, is what makes the plan count as complete
                // below.
                dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion { TrainingCourseID = course.ID, UserID = user.ID, TrainingCourseCompletionStatusID = 102, DateCompleted = DateTime.UtcNow });
                dc.SubmitChanges();
                courseId = course.ID;
                planId = plan.ID;
                userId = user.ID;
            }

            var sdk = new SdkDefaultController();
            SdkDefaultController.CourseData data = sdk.Course(courseId);
            Assert.Equal(courseId, data.Attributes.CourseID);
            Assert.True(data.Attributes.CourseIsVisibleToLearningSite);
            Assert.Equal(new[] { "zeta" }, data.Relationships.Tags.Select(t => t.Tag));
            Assert.Equal(new[] { "Lawyers" }, data.Relationships.Audiences.Select(a => a.Audience));
            Assert.Equal(planId, sdk.Plan(planId).Attributes.PlanID);

            // The learner finished the plan's only course, so the plan counts as complete.
            SdkDefaultController.UserPlanData progress = sdk.UserPlan(userId, planId);
            // IsComplete is an int flag, where 1 means complete.
            Assert.Equal(1, progress.Attributes.IsComplete);
            Assert.Equal(new[] { courseId }, progress.Relationships.Courses.Where(c => c.IsComplete == 1).Select(c => c.CourseID));
        }

        [Fact]
        public void SdkImportAddsThenUpdatesUsersAndExportListsThem()
        {
            UseDatabase();
            string alias = "imp" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var sdk = new SdkDefaultController();
            // 'Phone' is not accepted as an identifier field, so Import throws even with an empty
            // user list.
            Assert.Throws<Exception>(() => sdk.Import(new SdkDefaultController.ImportModel { IdentifierField = "Phone", Users = new System.Collections.Generic.List<UserImportModelForSdk>() }));

            var record = new UserImportModelForSdk { NetworkAlias = alias, Email = alias + "@example.test", FirstName = "Ima", LastName = "Port", Company = "Acme", Manager = "nobody-" + alias };
            // Matching by NetworkAlias finds no user with this new alias, so the record is added.
            SdkDefaultController.ImportResult added = sdk.Import(new SdkDefaultController.ImportModel { IdentifierField = "NetworkAlias", Users = new System.Collections.Generic.List<UserImportModelForSdk> { record } });
            Assert.Equal(1, added.Added);
            // An unknown manager is a warning, written for plain-text callers.
            Assert.Equal("WARNING Manager 'nobody-" + alias + "' was not found.", added.Details.Single().WarningMessage);

            // Clearing the manager removes the warning, and JobTitle is the change the update must
            // carry.
            record.Manager = null;
            record.JobTitle = "Partner";
            // The identifier field is given in lower case as 'email', and the same record is found
            // by its e-mail, so it is counted as an update rather than an add.
            SdkDefaultController.ImportResult updated = sdk.Import(new SdkDefaultController.ImportModel { IdentifierField = "email", Users = new System.Collections.Generic.List<UserImportModelForSdk> { record } });
            Assert.Equal(1, updated.Updates);

            // Export is searched by alias because the shared database holds users from other
            // tests.
            UserImportModelForSdk exported = sdk.Export().Single(u => u.NetworkAlias == alias);
            Assert.Equal("Partner", exported.JobTitle);
            Assert.Equal("Acme", exported.Company);
        }

        [Fact]
        public void SavedReportDownloadsAsAnXlsxWorkbookOfTheReportsRows()
        {
            UseDatabase();
            Guid guid = Guid.NewGuid();
            string title = "Report " + guid.ToString("N");
            using (var dc = Database.DataContext())
            {
                Entities.TrainingCourse course = AddCourse(dc, title);
                DataImportUser user = AddUser(dc, "rep" + course.ID);
                dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion { TrainingCourseID = course.ID, UserID = user.ID, TrainingCourseCompletionStatusID = 102, DateCompleted = DateTime.UtcNow, Score = 91 });
                // The query is the report's filter as JSON, such as {"CourseID":42}, which limits
                // the CourseHistory report to this course.
                dc.SavedReports.InsertOnSubmit(new SavedReportRow { GUID = guid, Name = "mine", Report = "CourseHistory", Query = "{\"CourseID\":" + course.ID + "}", DateCreated = DateTime.UtcNow });
                dc.SubmitChanges();
            }

            var report = new SavedReport();
            Assert.True(report.RetrieveByGuid(guid));
            // The spreadsheet builder is private and static, so it is reached by reflection and
            // invoked with no instance.
            MethodInfo build = typeof(Learner.ReportViewer).GetMethod("GetSpreadsheetStreamForReport", BindingFlags.NonPublic | BindingFlags.Static);
            var workbook = (MemoryStream)build.Invoke(null, new object[] { report });

            // An xlsx file is a zip archive, and the first worksheet's XML holds the cells.
            using (var zip = new ZipArchive(new MemoryStream(workbook.ToArray())))
            using (var sheet = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
            {
                string xml = sheet.ReadToEnd();
                Assert.Contains(title, xml);
                Assert.Contains("Passed", xml);
                // The title and 'Passed' appear in the sheet's XML itself, and the score appears
                // as the numeric cell value 91.
                Assert.Contains("<v>91</v>", xml);
            }
        }
    }
}
