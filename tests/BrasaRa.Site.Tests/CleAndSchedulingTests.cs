/*
 * Integration tests for the New York CLE year-end figures, sign-in sheet generation, the
 * scheduler's demand query and global resource lookup. The database tests call UseDatabase first:
 * it targets a fixed test database on the server named by BRASARA_TEST_PG, provisions it and runs
 * migrations, and only then do the tests insert rows through Database.DataContext. The sign-in
 * sheet test needs no database setup; it fills a temporary copy of a Word template found by
 * climbing from the test assembly's folder. The resource test calls DataUtils directly with no
 * setup.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.OpenXML;
using BrasaRa.DataObjects.OpenXML.SignInSheetTransforms;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Npgsql;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// The instructor's New York CLE reports (US/USD/Reports), the event sign-in sheet (US/USD/CalendarEventSignInSheet.aspx),
    /// the scheduler (US/USD/Scheduler.aspx) and the global resources the pages read.
    /// </summary>
    public class CleAndSchedulingTests
    {
        private static void UseDatabase()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            if (string.IsNullOrEmpty(server))
            {
                throw new InvalidOperationException("Set BRASARA_TEST_PG to a PostgreSQL connection string, e.g. Host=127.0.0.1;Username=postgres;Password=postgres");
            }
            Database.ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "brasara_site_h10c_tests" }.ConnectionString;
            new DatabaseProvisioning().ProvisionDatabase(true, false);
            Migrations.Run();
        }

        [Fact]
        public void CleReportsCountOnlyProgramsWithCertificatesIssuedInTheYearByFormatAndCategory()
        {
            UseDatabase();
            DateTime start, end;
            using (var dc = Database.DataContext())
            {
                // the reports compute the year in Eastern time: that zone must be in the time zones table
                var eastern = SSTimeZone.Get(dc.TimeZones.First(z => z.StandardAbbreviation == "EST").ID);
                // Midnight on 1 January 2024 in Eastern standard time (UTC-5) is 05:00 UTC, which
                // the Hour assertion checks. The end is 10 ms before midnight on 1 January 2025
                // Eastern, that is 2025-01-01 04:59:59.990 UTC.
                start = TimeZoneUtils.ToUniversalTime(eastern, new DateTime(2024, 1, 1));
                end = TimeZoneUtils.ToUniversalTime(eastern, new DateTime(2025, 1, 1).AddMilliseconds(-10));
                Assert.Equal(5, start.Hour);

                // Only the ethics program has a County, and the report counts it as the single
                // format-1 program in New York. Its financial aid figures (3 requested, 2 granted)
                // feed the totals below.
                var ethics = new CLE_NY_Program { Name = "Ethics in practice", County = "Kings", EthicsCreditIssued = true, NumberOfFinancialAidRequests = 3, NumberOfFinancialAidGranted = 2 };
                var recorded = new CLE_NY_Program { Name = "Recorded update", DiversityCreditIssued = true, NumberOfFinancialAidRequests = 1 };
                var lastYear = new CLE_NY_Program { Name = "Last year's program", EthicsCreditIssued = true };
                dc.CLE_NY_Programs.InsertAllOnSubmit(new[] { ethics, recorded, lastYear });
                // Submitted first so that the three programs have database IDs before the
                // certificates reference them.
                dc.SubmitChanges();
                // The ethics program gets certificates exactly at start and exactly at end, and
                // both are counted, so both bounds are inclusive. It also gets one format-5
                // certificate inside the year. The recorded program gets one format-5 certificate.
                // Last year's program has only a certificate one second before start, so it must
                // drop out everywhere.
                dc.CLE_NY_CertificatesOfAttendance.InsertAllOnSubmit(new[]
                {
                    new CLE_NY_CertificateOfAttendance { ProgramID = ethics.ID, UserID = 1, Format = 1, DateIssuedUTC = start },
                    new CLE_NY_CertificateOfAttendance { ProgramID = ethics.ID, UserID = 2, Format = 1, DateIssuedUTC = end },
                    new CLE_NY_CertificateOfAttendance { ProgramID = ethics.ID, UserID = 3, Format = 5, DateIssuedUTC = start.AddDays(30) },
                    new CLE_NY_CertificateOfAttendance { ProgramID = recorded.ID, UserID = 1, Format = 5, DateIssuedUTC = start.AddDays(40) },
                    new CLE_NY_CertificateOfAttendance { ProgramID = lastYear.ID, UserID = 1, Format = 1, DateIssuedUTC = start.AddSeconds(-1) }
                });
                dc.SubmitChanges();

                // Only programs with a certificate in the range come back, in the order ethics
                // then recorded. The ethics row counts 2 format-1 certificates (start and end) and
                // 1 format-5 certificate.
                var rows = dc.CLE_NY_RetrieveActivityTableEntries(start, end).ToList();
                Assert.Equal(new[] { "Ethics in practice", "Recorded update" }, rows.Select(r => r.Name).ToArray());
                Assert.Equal(2, rows[0].IssuedAsFormat1);
                Assert.Equal(1, rows[0].IssuedAsFormat5);
                Assert.Equal(0, rows[1].IssuedAsFormat1);
            }

            // Format 1 counts only ethics, since last year's program is outside the range, giving
            // 1 in New York and 0 outside. Format 5 counts ethics and recorded, giving 2. Ethics
            // credit counts only ethics, giving 1, and diversity credit only recorded, giving 1.
            // Aid requests are 3 + 1 = 4 and aid granted is 2 + 0 = 2, with last year's program
            // excluded from every figure.
            var report = YearEndReportNewYork.GetReportFieldValues(start, end);
            Assert.Equal(1, report.ProgramsWithFormatOneInNewYork);
            Assert.Equal(0, report.ProgramsWithFormatOneOutsideNewYork);
            Assert.Equal(2, report.ProgramsWithFormat5);
            Assert.Equal(1, report.ProgramsWithEthicsCredits);
            Assert.Equal(1, report.ProgramsWithDiversityCredits);
            Assert.Equal(4, report.NumberOfFinancialAidRequests);
            Assert.Equal(2, report.NumberOfFinancialAidGranted);
        }

        /// <summary>
        /// Climbs from the test assembly's folder until it finds a folder that contains
        /// 013_BrasaRa, then returns that folder's src path. For an assembly under
        /// /repo/013_BrasaRa/tests/BrasaRa.Site.Tests/bin/Debug, it stops at /repo and returns
        /// /repo/013_BrasaRa/src. If the filesystem root is passed without a match, Assert.NotNull
        /// fails the test.
        /// </summary>
        private static string SiteFolder()
        {
            var folder = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(CleAndSchedulingTests).Assembly.CodeBase).LocalPath));
            while (folder != null && !Directory.Exists(Path.Combine(folder.FullName, "013_BrasaRa")))
            {
                folder = folder.Parent;
            }
            Assert.NotNull(folder);
            return Path.Combine(folder.FullName, "013_BrasaRa", "src");
        }

        [Fact]
        public void SignInSheetFillsTheBuiltInTemplateWithTheEventAndOneRowPerAttendeeAndBlankRow()
        {
            // the site's pages run in the user's culture (en-US here)
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The previous culture is kept in culture and restored as the last step.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            string template = Path.Combine(SiteFolder(), "shared", "templates", "SignInSheets", "Standard", "Classroom.docx");
            // GetTempFileName creates an empty file, and the overwriting copy replaces it with the
            // template, so the fill below edits only the copy and never the site's template.
            string sheet = Path.GetTempFileName();
            File.Copy(template, sheet, true);
            // 14:00 UTC on 2 March 2026 falls before US daylight time, so it reads 9:00 AM EST;
            // the assertion expects time zone 1 to be Eastern. The title's angle brackets must
            // come out as literal text. With one additional blank registrant, the attendee table
            // gets exactly one empty row after the two attendees.
            var data = new TransformData
            {
                TimeZone = SSTimeZone.Get(1),
                CalendarEvent = new CalendarEvent { Title = "Contracts <basics>", StartTimeUTC = new DateTime(2026, 3, 2, 14, 0, 0), EndTimeUTC = new DateTime(2026, 3, 2, 16, 0, 0), RoomNumber = "12B" },
                CleAttendanceSheet = new CleAttendanceSheetTransformData { IsOnline = false },
                TrainingCourse = new BrasaRa.DataObjects.TrainingCourse(),
                Attendees =
                {
                    new AttendeeInfo { Name = "Lind, Mara", Email = "mara@example.test", JobTitle = "Partner" },
                    new AttendeeInfo { Name = "Olsen, Per", Email = "per@example.test", JobTitle = "Associate" }
                },
                Speakers = { new SpeakerInfo { Name = "Ada Admin", Phone = "555-0100" } },
                AdditionalBlankRegistrants = 1
            };

            // as the page's CreateSignInSheet does: each tagged control gets the transform its tag names
            var invoker = new TransformInvoker(template, data);
            // The copy is opened for editing, and disposing the document writes the changes back
            // before the read-only reopen below.
            using (var doc = WordprocessingDocument.Open(sheet, true))
            {
                foreach (var cc in doc.ContentControls())
                {
                    // Content controls without a Tag are skipped.
                    var tag = cc.Descendants<DocumentFormat.OpenXml.Wordprocessing.Tag>().FirstOrDefault();
                    if (tag != null)
                    {
                        // The transform writes into the control's first Text element; checkBox
                        // stays null for controls that are not check boxes.
                        var element = cc.Descendants<Text>().FirstOrDefault();
                        var checkBox = cc.Descendants<DocumentFormat.OpenXml.Office2010.Word.SdtContentCheckBox>().FirstOrDefault();
                        // GetTransform can give null for a tag it does not know, and such controls
                        // are left as the template has them.
                        var transform = invoker.GetTransform(tag.Val);
                        if (element != null && transform != null)
                        {
                            transform.Run(element, checkBox, data);
                        }
                    }
                }
            }

            using (var doc = WordprocessingDocument.Open(sheet, false))
            {
                string text = doc.MainDocumentPart.Document.Body.InnerText;
                Assert.Contains("Contracts <basics>", text);
                Assert.Contains("9:00 AM EST", text);
                // The speaker table is the body's first table and the attendee table its last.
                // Each attendee row joins its cells with "|": the signature cell is empty, and the
                // blank registrant row is four empty cells ("|||").
                var attendeeTable = doc.MainDocumentPart.Document.Body.Elements<Table>().Last();
                var rows = attendeeTable.Elements<TableRow>().Select(r => string.Join("|", r.Elements<TableCell>().Select(c => c.InnerText))).ToList();
                Assert.Equal(new[] { "Name|Job title|E-mail|Signature", "Lind, Mara|Partner|mara@example.test|", "Olsen, Per|Associate|per@example.test|", "|||" }, rows);
                var speakerTable = doc.MainDocumentPart.Document.Body.Elements<Table>().First();
                // Two rows: a header and the single speaker.
                Assert.Equal(2, speakerTable.Elements<TableRow>().Count());
                Assert.Contains("555-0100", speakerTable.InnerText);
            }
            // Removes the temporary sheet and puts back the culture saved at the start.
            File.Delete(sheet);
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        [Fact]
        public void SchedulerCountsWishListAndPlanDemandPerCourseAndOfficeLocation()
        {
            UseDatabase();
            using (var dc = Database.DataContext())
            {
                // Seeds two users in Boston and one in Denver; only Boston is added as a
                // CompanyLocation, yet Denver is still expected among the request locations.
                var room = new CompanyLocation { Name = "Boston" };
                dc.CompanyLocations.InsertOnSubmit(room);
                var users = new[]
                {
                    new DataImportUser { FirstName = "A", LastName = "One", EMail = "a@example.test", Location = "Boston" },
                    new DataImportUser { FirstName = "B", LastName = "Two", EMail = "b@example.test", Location = "Boston" },
                    new DataImportUser { FirstName = "C", LastName = "Three", EMail = "c@example.test", Location = "Denver" }
                };
                dc.DataImportUsers.InsertAllOnSubmit(users);
                var classroom = new BrasaRa.DataObjects.Entities.TrainingCourse { Title = "Negotiation", IsActive = true, InstructorLed = true };
                var online = new BrasaRa.DataObjects.Entities.TrainingCourse { Title = "Online only", IsActive = true, InstructorLed = false, ELearningContent = true };
                dc.TrainingCourses.InsertAllOnSubmit(new[] { classroom, online });
                // Submitted here so the courses and users have IDs before the plan links and
                // subscriptions below use them.
                dc.SubmitChanges();
                var plan = new LearningPlanRow { Name = "Litigation track" };
                dc.LearningPlans.InsertOnSubmit(plan);
                // The plan needs its ID before the plan-course and enrolment rows refer to it.
                dc.SubmitChanges();
                dc.LearningPlanCourses.InsertOnSubmit(new LearningPlanCourse { LearningPlanID = plan.ID, TrainingCourseID = classroom.ID });
                // User C (Denver) wants the classroom course only through the learning plan; users
                // A and B put it on their wish lists directly. User A's subscription to the online
                // course must not show up, because only the instructor-led course is expected
                // back.
                dc.LearningPlanEnrolledUsers.InsertOnSubmit(new LearningPlanEnrolledUser { LearningPlanID = plan.ID, UserID = users[2].ID, Subscribed = true, DateCreated = DateTime.UtcNow });
                dc.TrainingCourseSubscriptions.InsertAllOnSubmit(users.Take(2).Select(u => new TrainingCourseSubscription { TrainingCourseID = classroom.ID, UserID = u.ID, DateCreated = DateTime.UtcNow }));
                dc.TrainingCourseSubscriptions.InsertOnSubmit(new TrainingCourseSubscription { TrainingCourseID = online.ID, UserID = users[0].ID, DateCreated = DateTime.UtcNow });
                dc.SubmitChanges();
            }

            // With an empty location and -1 for the other four arguments, the query returns every
            // location. Table 0 must then hold exactly one course, because Single fails if the
            // e-learning-only course appears.
            DataSet all = new DataFrameworkTraining.CourseQueries().RetrieveSchedulingData("", -1, -1, -1, -1);
            DataRow course = all.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("Negotiation", course["CourseTitle"]);
            // Demand for Negotiation: 2 wish-list entries (A, B) and 1 plan subscriber (C), and
            // RequestCount is their sum, 3.
            Assert.Equal(2, course["WishListCount"]);
            Assert.Equal(1, course["LPSubscriptionCount"]);
            Assert.Equal(3, course["RequestCount"]);
            // Table 1 breaks the same demand down by each user's Location text, in the order
            // Boston then Denver. Boston has 2 wish-list entries and 0 plan subscribers; Denver
            // has 0 and 1.
            Assert.Equal(new[] { "Boston:2:0", "Denver:0:1" }, all.Tables[1].Rows.Cast<DataRow>().Select(r => r["RequestLocation"] + ":" + r["WishListCount"] + ":" + r["LPSubscriptionCount"]).ToArray());

            // Filtering by "Boston" leaves only Boston's row in the location table.
            DataSet boston = new DataFrameworkTraining.CourseQueries().RetrieveSchedulingData("Boston", -1, -1, -1, -1);
            Assert.Equal("Boston", boston.Tables[1].Rows.Cast<DataRow>().Single()["RequestLocation"]);
        }

        [Fact]
        public void GlobalResourcesAnswerTheKeysThePagesReadAndTheKeyItselfOtherwise()
        {
            // Known keys give their text, and XUsers is a format string taking the count as {0}.
            // An unknown key gives back the key itself instead of null or an exception.
            Assert.Equal("Any location", DataUtils.GetGlobalResource("AnyLocation"));
            Assert.Equal("5 users", string.Format(DataUtils.GetGlobalResource("XUsers"), 5));
            Assert.Equal("NoSuchResourceKey", DataUtils.GetGlobalResource("NoSuchResourceKey"));
        }
    }
}
