/*
 * Runs the import wizard's classes end to end against a freshly provisioned PostgreSQL database.
 * Each test loads a CSV stream, validates it and imports it. It then checks the staged rows, the
 * error list, the count summary, and the records or files the import left behind. Calls follow the
 * wizard's order: LoadData, then ValidateRequiredColumnNames or ValidateData, then ImportData, and
 * only after that GetImportCountHtml or Rollback. UseDatabase, AddUser and Csv give each test its
 * database, an admin user id for the importer's constructor and the input stream. The SCORM test
 * follows a learner's launch through the player page to the engine's content path.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Hosting;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.DBImport;
using BrasaRa.DataObjects.Entities;
using BrasaRa.ScormEngineIntegration;
using Npgsql;
using TorsaNor.ScormContentPlayer.Logic;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// The admin data-import wizard (AdminDataImport.aspx) and its error window (AdminDataImportErrorWindow.aspx): a user
    /// file is staged, validated, imported and rolled back through the import classes the wizard uses.
    /// </summary>
    public class DataImportTests
    {
        /// <summary>
        /// Shared with EventFeedAndRosterTests, and called first by every database test. It points
        /// Database at a fixed test database, provisions it and runs the migrations, in that order,
        /// before any data is written.
        /// </summary>
        internal static void UseDatabase()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            // Stops with a setup message at once, rather than letting a later data call fail on a
            // missing connection string.
            if (string.IsNullOrEmpty(server))
            {
                throw new InvalidOperationException("Set BRASARA_TEST_PG to a PostgreSQL connection string, e.g. Host=127.0.0.1;Username=postgres;Password=postgres");
            }
            // The builder keeps the host and credentials from the variable but replaces the
            // database name. Tests therefore never write to the database the variable itself
            // names.
            Database.ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "brasara_site_h10a_tests" }.ConnectionString;
            new DatabaseProvisioning().ProvisionDatabase(true, false);
            Migrations.Run();
        }

        /// <summary>
        /// Inserts a bare DataImportUser whose network alias is the e-mail, and returns the ID. The
        /// ID is read only after SubmitChanges, because it is assigned by that insert.
        /// </summary>
        private static int AddUser(string first, string last, string email)
        {
            using (var dc = Database.DataContext())
            {
                var user = new DataImportUser { FirstName = first, LastName = last, EMail = email, NetworkAlias = email };
                dc.DataImportUsers.InsertOnSubmit(user);
                dc.SubmitChanges();
                return user.ID;
            }
        }

        /// <summary>
        /// Gives LoadData and CsvReader.Read their input as UTF-8 bytes in a MemoryStream.
        /// </summary>
        private static Stream Csv(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void AdminImportsUsersFromAFileTheBadRowsShowInTheErrorWindowAndTheImportRollsBack()
        {
            UseDatabase();
            int admin = AddUser("Ada", "Admin", "admin@example.test");

            var import = new UserImport(admin);
            import.LoadData(Csv("EMail,FirstName,LastName,JobTitle,DateHired,ManagerEMail\r\n"
                + "mara@example.test,Mara,Lind,Partner,2020-03-01,admin@example.test\r\n"
                + "not-an-email,Kari,Bergum,Clerk,2021-05-05,\r\n"
                + "per@example.test,Per,Berget,Clerk,someday,\r\n"));
            // An empty string means no required column is missing; a non-empty one is the message
            // shown for the file.
            Assert.Equal(string.Empty, import.ValidateRequiredColumnNames());
            import.ValidateData();

            Assert.True(import.HasErrors);
            // Only Mara's row is insertable. The other two rows carry cell errors and are held
            // back rather than failing the whole file.
            Assert.Single(import.GetInsertRows());
            // what the error window lists: line, column and message of each bad cell
            var errors = DataImportBase.GetErrors(import.StagingData);
            Assert.Equal(new[] { "3 EMail Not a valid e-mail address.", "4 DateHired Not a valid date." },
                errors.Select(e => e.RowNumber + " " + e.ColumnName + " " + e.Message).ToArray());

            import.ImportData();
            // The two rows with errors are reported as not imported, while the good row is still
            // added.
            Assert.Equal("1 rows added, 0 rows updated, 2 rows not imported.", import.GetImportCountHtml());
            User mara = new User(new User.UserArguments { Email = "mara@example.test" });
            Assert.True(mara.Retrieved);
            Assert.Equal("Partner", mara.JobTitle);
            // The ManagerEMail cell was resolved to the existing admin user's ID.
            Assert.Equal(admin, mara.DirectManagerID);

            var record = new DataImport();
            // Relies on this run's import being the first row RetrieveAll returns in the fresh
            // database.
            int importId = (int)record.RetrieveAll().Tables[0].Rows[0]["ID"];
            Assert.True(record.Retrieve(importId));
            Assert.True(record.CanRollback);
            // A new UserImport is enough to roll back, because the stored import record tells it
            // what to undo: the added user is gone and the record is marked as rolled back.
            new UserImport(admin).Rollback(record);
            Assert.False(new User(new User.UserArguments { Email = "mara@example.test" }).Retrieved);
            Assert.True(record.WasRolledBack);
        }

        [Fact]
        public void RowsMatchExistingUsersByEmailInAnyCaseRepeatsAreRejectedAndMissingRequiredColumnsStopTheFile()
        {
            UseDatabase();
            int admin = AddUser("Ada", "Admin", "admin@example.test");
            int ola = AddUser("Ola", "Berg", "ola@example.test");

            // LoadData succeeds on a file missing columns; only ValidateRequiredColumnNames
            // reports them, naming each missing one.
            var missing = new UserImport(admin);
            missing.LoadData(Csv("EMail,JobTitle\r\nola@example.test,Counsel\r\n"));
            Assert.Equal("The file lacks the required column(s): FirstName, LastName.", missing.ValidateRequiredColumnNames());

            var import = new UserImport(admin);
            import.LoadData(Csv("EMail,FirstName,LastName,JobTitle\r\nOLA@example.test,Ola,Berg,Counsel\r\nnew@example.test,Ny,Bruker,Clerk\r\nNEW@example.test,Ny,Igjen,Clerk\r\n"));
            import.ValidateData();
            Assert.Equal(ola.ToString(), import.GetUpdateRows().Single()["ID"]);
            Assert.Equal("new@example.test", import.GetInsertRows().Single()["EMail"]);
            Assert.Equal("Repeats row 3.", import.GetErrorRows().Single().GetColumnError("EMail"));

            // the wizard's column choice: an unticked column is left as it is on update
            import.ExpectedColumns["JobTitle"].IncludeInUpdate = false;
            import.ImportData();
            // JobTitle was unticked for updates, so Ola's title stays null as AddUser left it
            // instead of becoming "Counsel".
            Assert.Null(User.Get(ola, true).JobTitle);
            Assert.Equal("1 rows added, 1 rows updated, 1 rows not imported.", import.GetImportCountHtml());
        }

        /// <summary>
        /// A minimal SCORM 2004 manifest with a single SCO resource. Its href, content/start.html,
        /// is the file the launch test later expects to find.
        /// </summary>
        private const string Scorm2004 =
            "<?xml version='1.0'?><manifest identifier='lms2004' version='1' xmlns='http://www.imsglobal.org/xsd/imscp_v1p1' xmlns:adlcp='http://www.adlnet.org/xsd/adlcp_v1p3'>" +
            "<metadata><schema>ADL SCORM</schema><schemaversion>2004 4th Edition</schemaversion></metadata>" +
            "<organizations default='o1'><organization identifier='o1'><title>First aid</title>" +
            "<item identifier='i1' identifierref='r1'><title>Lesson</title></item></organization></organizations>" +
            "<resources><resource identifier='r1' type='webcontent' adlcp:scormType='sco' href='content/start.html'><file href='content/start.html'/></resource></resources></manifest>";

        /// <summary>A zip of the files given as name, text, name, text…</summary>
        private static void Zip(string path, params string[] namesAndTexts)
        {
            // Takes arguments in pairs of entry name and text. Disposing the archive writes the
            // zip's central directory, so the file is only complete once this block ends.
            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                for (int i = 0; i < namesAndTexts.Length; i += 2)
                {
                    // Disposing the writer flushes and closes each entry before the next one is
                    // created, which ZipArchive's create mode requires.
                    using (var writer = new StreamWriter(zip.CreateEntry(namesAndTexts[i]).Open()))
                    {
                        writer.Write(namesAndTexts[i + 1]);
                    }
                }
            }
        }

        [Fact]
        public void AdminGivesTwoCoursesTheirScormPackagesAndALearnersLaunchOfEachFindsItsContent()
        {
            // A unique folder per run, so zips from earlier runs cannot collide.
            string content = Path.Combine(Path.GetTempPath(), "brasara-site-tests-" + Guid.NewGuid().ToString("N"));
            // Sets up the site with that database and uses the folder as the content location.
            LmsCourseInEngineTests.UseSite("brasara_site_tests_course_content", content);
            int admin = AddUser("Ada", "Admin", "admin@example.test");
            int learner = AddUser("Kofi", "Mensah", "kofi@example.test");
            var courses = new[] { new DataObjects.Entities.TrainingCourse { Title = "Fire safety", IsActive = true }, new DataObjects.Entities.TrainingCourse { Title = "First aid", IsActive = true } };
            using (var dc = Database.DataContext())
            {
                dc.TrainingCourses.InsertAllOnSubmit(courses);
                dc.SubmitChanges();
            }
            Directory.CreateDirectory(content);
            // the courses' folders of an earlier run (the new database numbers its courses from 1 again)
            if (Directory.Exists(Path.Combine(Paths.ApplicationFolder(), "Data", "TrainingCourses"))) Directory.Delete(Path.Combine(Paths.ApplicationFolder(), "Data", "TrainingCourses"), true);
            // The SCORM 1.2 package keeps its manifest at the zip's root.
            Zip(Path.Combine(content, "fire12.zip"), "imsmanifest.xml", LmsCourseInEngineTests.Scorm12, "index.html", "<html>SCORM 1.2</html>");
            // a zip of the course's folder: its files sit in that folder inside the zip
            Zip(Path.Combine(content, "aid2004.zip"), "aid2004/imsmanifest.xml", Scorm2004, "aid2004/content/start.html", "<html>SCORM 2004</html>");

            // ImportFilesTempPath is where the importer looks up each row's FileName.
            var import = new CourseContentImport(admin) { ImportFilesTempPath = content };
            import.LoadData(Csv("CourseID,PackageNumber,FileName,IsScormPackage\r\n" + courses[0].ID + ",1,fire12.zip,true\r\n" + courses[1].ID + ",1,aid2004.zip,yes\r\n"));
            import.ValidateData();
            import.ImportData();
            // "yes" is accepted as a true IsScormPackage value, since both rows are added.
            Assert.Equal("2 rows added, 0 rows updated, 0 rows not imported.", import.GetImportCountHtml());

            // each course's launch link as the learner's course page makes it, opened by the learner (Learner/Player.aspx): the
            // engine's content path of the configuration it hands the engine, resolved from the player's page as a browser does,
            // holds the SCO's file
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                // HttpRuntime reads the application path from these AppDomain values when running
                // outside IIS. They are set once, so a value already present is kept.
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            foreach (var sco in new[] { Tuple.Create(courses[0].ID, "index.html"), Tuple.Create(courses[1].ID, "content/start.html") })
            {
                // Builds the launch URL for package 1, attempt 1, of the course's attachment
                // folder, as the learner.
                string launch = new ScormUtils().GetScormPackageUrLs(sco.Item1, 1, 1, Paths.GetCourseAttachmentFileFolderRelativePath(sco.Item1), learner, true, "");
                // The player page runs on the launch URL's query string, with its output
                // discarded; only the redirect it issues is used.
                var context = new HttpContext(new SimpleWorkerRequest("Learner/Player.aspx", new Uri(launch).Query.TrimStart('?'), TextWriter.Null));
                // Authenticates the request as the learner, by user id, under the Forms scheme.
                context.User = new GenericPrincipal(new GenericIdentity(learner.ToString(), "Forms"), new string[0]);
                context.ApplicationInstance = new HttpApplication();
                HttpContext.Current = context;
                new Learner.Player().ProcessRequest(context);
                HttpContext.Current = null;
                var config = new VelreVioConfiguration();
                // The page redirects to the engine, passing the serialized configuration in its
                // "configuration" query value. That value is parsed back here.
                config.ParseFromString(HttpUtility.ParseQueryString(new Uri(context.Response.RedirectLocation).Query)["configuration"]);

                var package = new VelreVioPackageId { TrainingCourseId = sco.Item1, TrainingCoursePackageNumber = 1 };
                // A registration is created for the learner before the engine is asked for the
                // package's content path.
                ScormEngineManager.Implementation.CreateRegistration(true, new VelreVioRegistrationId { TrainingCourseId = sco.Item1, TrainingCoursePackageNumber = 1, UserId = learner, AttemptId = 1 }, package, config);
                string path = ScormEngineManager.Implementation.GetWebPathToPackageContent(package, config);
                var player = new Uri(Integration.Implementation.GetConfigurationSetting("CyririoEngineUrl") + "defaultui/player/modern.html");
                // Resolves the content path against the player page's URL, as a browser would
                // resolve it. The result is mapped under the application folder. The path itself
                // is the failure message.
                Assert.True(File.Exists(Paths.ApplicationFolder() + new Uri(player, path + "/" + sco.Item2).AbsolutePath), path);
            }
        }

        [Fact]
        public void AnImportedFileResourcesAddressFindsItsFile()
        {
            UseDatabase();
            int admin = AddUser("Ada", "Admin", "admin@example.test");
            string folder = Path.Combine(Path.GetTempPath(), "brasara-site-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "gloves.txt"), "Wear gloves.");

            var import = new ResourceImport(admin) { ImportFilesTempPath = folder };
            import.LoadData(Csv("DisplayName,FileName\r\nGloves,gloves.txt\r\n"));
            import.ValidateData();
            import.ImportData();
            Assert.Equal("1 rows added, 0 rows updated, 0 rows not imported.", import.GetImportCountHtml());

            var resource = new DataObjects.Resource();
            // ImportData writes each new record's ID back into its staging row, under
            // IDColumnName.
            Assert.True(resource.Retrieve(int.Parse(import.StagingData.Rows[0][DataImportBase.IDColumnName].ToString())));
            // Unescapes ViewUrl's path and appends it to the application folder; the file found
            // there must hold the text of the imported file.
            Assert.Equal("Wear gloves.", File.ReadAllText(Paths.ApplicationFolder() + Uri.UnescapeDataString(new Uri(resource.ViewUrl).AbsolutePath)));
        }

        [Fact]
        public void APackageThatIsNoZipOrHasNoManifestIsRefusedWithItsMessage()
        {
            string folder = Path.Combine(Path.GetTempPath(), "brasara-site-tests-" + Guid.NewGuid().ToString("N"));
            LmsCourseInEngineTests.UseSite("brasara_site_tests_course_content", folder);
            int admin = AddUser("Ada", "Admin", "admin@example.test");
            Directory.CreateDirectory(folder);
            // A plain text file named .zip, so that opening it as an archive fails.
            File.WriteAllText(Path.Combine(folder, "notazip.zip"), "not a zip");
            Zip(Path.Combine(folder, "nomanifest.zip"), "readme.txt", "no manifest");
            int course;
            using (var dc = Database.DataContext())
            {
                var row = new DataObjects.Entities.TrainingCourse { Title = "Fire safety", IsActive = true };
                dc.TrainingCourses.InsertOnSubmit(row);
                dc.SubmitChanges();
                course = row.ID;
            }

            var import = new CourseContentImport(admin) { ImportFilesTempPath = folder };
            import.LoadData(Csv("CourseID,PackageNumber,FileName,IsScormPackage\r\n" + course + ",1,notazip.zip,true\r\n" + course + ",2,nomanifest.zip,true\r\n"));
            import.ValidateData();
            Assert.Equal(new[] { "2 FileName Error opening zip file: Central Directory corrupt.", "3 FileName Specified zip does not contain a manifest." },
                DataImportBase.GetErrors(import.StagingData).Select(e => e.RowNumber + " " + e.ColumnName + " " + e.Message).ToArray());
        }

        [Fact]
        public void ImportFilesReadQuotedFieldsSkipBlankLinesAndRefuseRowsLongerThanTheHeaders()
        {
            // The first record uses a quoted field with a doubled quote, a comma and a line break
            // inside it. A blank line follows, and the last line ends with a bare LF.
            DataTable table = CsvReader.Read(Csv("EMail,LastName\r\n\"a@example.test\",\"O\"\"Neil, Jr.\r\nline two\"\r\n\r\nb@example.test,Berg\n"));
            // The reader adds its own row-number column in front of the header columns.
            Assert.Equal(new[] { CsvReader.RowNumberColumnName, "EMail", "LastName" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.Equal("O\"Neil, Jr.\r\nline two", table.Rows[0]["LastName"]);
            // rows are numbered as a spreadsheet shows them: a quoted line break stays in its row, a blank row counts
            Assert.Equal(new object[] { 2, 4 }, table.Rows.Cast<DataRow>().Select(r => r[CsvReader.RowNumberColumnName]).ToArray());
            // A row with more fields than the header throws instead of being truncated.
            Assert.Throws<InvalidDataException>(() => CsvReader.Read(Csv("EMail\r\na@example.test,extra\r\n")));
        }
    }
}
