/*
 * Integration tests that run the site's data-backed features against a real PostgreSQL database:
 * registration tokens, the SharePoint web-part service, the RSS course and event lists, role
 * assignment, the network activity feed, incoming NBI xAPI statements and learning-plan progress.
 * Each test first calls UseDatabase, which points the static Database.ConnectionString at one test
 * database, provisions it and runs the migrations. The test then seeds rows through a
 * Database.DataContext and checks what the data-layer classes return. The seeded rows use fixed
 * IDs such as 1, so the tests expect each call to UseDatabase to leave tables without rows from
 * earlier tests.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.WebServices;
using Npgsql;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// The site's jobs that rest on the data layer: self-registration (Login/Register.aspx), the SharePoint web parts'
    /// service (WebServices/SharePointV2.asmx), the RSS feeds, the user manager's role changes and the network activity feed.
    /// </summary>
    public class SiteDataTests
    {
        /// <summary>
        /// Builds the connection string from BRASARA_TEST_PG but replaces its database name, so
        /// every caller works in the same database, WebPartServiceTests included.
        /// Database.ConnectionString is static, so this setting holds for all later data access in
        /// the process until another test sets it again.
        /// </summary>
        internal static void UseDatabase()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            // Throws rather than skipping, so a run without the variable fails every database test
            // with this message instead of passing silently.
            if (string.IsNullOrEmpty(server))
            {
                throw new InvalidOperationException("Set BRASARA_TEST_PG to a PostgreSQL connection string, e.g. Host=127.0.0.1;Username=postgres;Password=postgres");
            }
            Database.ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "brasara_site_data_tests" }.ConnectionString;
            new DatabaseProvisioning().ProvisionDatabase(true, false);
            // Migrations run only after provisioning, on the database that ProvisionDatabase has
            // just set up.
            Migrations.Run();
        }

        [Fact]
        public void RegistrationCreatesTheAccountOnceAndRefusesUnknownUsedAndExpiredTokens()
        {
            UseDatabase();
            using (var dc = Database.DataContext())
            {
                // Two tokens: one valid for another day and one that expired a day ago. The third
                // case, a used token, comes from registering with the first one.
                dc.RegistrationTokens.InsertOnSubmit(new RegistrationTokenRow { TokenValue = "t-open", DateCreated = DateTime.UtcNow, DateExpires = DateTime.UtcNow.AddDays(1) });
                dc.RegistrationTokens.InsertOnSubmit(new RegistrationTokenRow { TokenValue = "t-old", DateCreated = DateTime.UtcNow.AddDays(-2), DateExpires = DateTime.UtcNow.AddDays(-1) });
                dc.SubmitChanges();
            }

            // An unknown value gives null rather than an exception, and Validate turns that null
            // into the "not valid" message. For t-old only expiry applies, since it has never been
            // used.
            Assert.Null(RegistrationToken.FindByTokenValue("t-none"));
            Assert.Equal("The registration link is not valid.", Assert.Throws<Exception>(() => RegistrationToken.Validate(null)).Message);
            Assert.Equal("The registration link has expired.", Assert.Throws<Exception>(() => RegistrationToken.Validate(RegistrationToken.FindByTokenValue("t-old"))).Message);

            RegistrationToken token = RegistrationToken.FindByTokenValue("t-open");
            RegistrationToken.Validate(token);
            // Register consumes the token. Afterwards the token row carries the new user's ID and
            // the company name passed here, and that is what makes a later Validate report the
            // token as used.
            User user = new User().Register(token, "new@example.test", "Nina", "Ny", "Acme", 5, "hash");
            Assert.True(user.ID > 0);

            // Looking up an upper-cased address still finds the account, so the email match
            // ignores case. The network alias is the address as registered, and the time-zone ID
            // is the 5 passed to Register.
            User stored = new User(new User.UserArguments { Email = "NEW@example.test" });
            Assert.True(stored.Retrieved);
            Assert.Equal("new@example.test", stored.NetworkAlias);
            Assert.Equal(5, stored.TimeZoneID);
            using (var dc = Database.DataContext())
            {
                RegistrationTokenRow row = dc.RegistrationTokens.Single(t => t.TokenValue == "t-open");
                Assert.Equal(user.ID, row.UserID);
                Assert.Equal("Acme", row.CompanyName);
            }
            // the token is used up: a second registration with it is refused
            Assert.Equal("The registration link has already been used.", Assert.Throws<Exception>(() => RegistrationToken.Validate(RegistrationToken.FindByTokenValue("t-open"))).Message);
            // Register refuses the spent token on its own as well, even when Validate is not
            // called first.
            Assert.Throws<Exception>(() => new User().Register(token, "other@example.test", "O", "T", "", 0, "hash"));
        }

        [Fact]
        public void WebPartServiceAnswersOnlyAnAliasEncryptedWithTheAccessIDAndCountsTheWholeList()
        {
            UseDatabase();
            // The access ID is the key that the web parts use to encrypt the user's network alias.
            // Every service call below passes such an encrypted alias as its last argument.
            new SystemConfiguration().SetSystemConfigurationValue("SharePointAccessID", "spoc-key");
            using (var dc = Database.DataContext())
            {
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Mara", LastName = "Lind", EMail = "mara@example.test", NetworkAlias = "DOMAIN\\mara" });
                dc.Tags.InsertOnSubmit(new TagRow { ID = 1, Name = "Featured" });
                for (int i = 1; i <= 3; i++)
                {
                    // Course i is created i days ago, so course 1 is the newest and course 3 the
                    // oldest. Course 4 is both deleted and tagged, which shows that deleted
                    // courses stay out of the count and out of the featured list.
                    dc.TrainingCourses.InsertOnSubmit(new BrasaRa.DataObjects.Entities.TrainingCourse { ID = i, Title = "Course " + i, IsActive = true, DateCreated = DateTime.UtcNow.AddDays(-i), DateEdited = DateTime.UtcNow });
                }
                dc.TrainingCourses.InsertOnSubmit(new BrasaRa.DataObjects.Entities.TrainingCourse { ID = 4, Title = "Deleted", IsActive = true, Deleted = true, DateCreated = DateTime.UtcNow, DateEdited = DateTime.UtcNow });
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = 2, TagID = 1 });
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = 4, TagID = 1 });
                dc.SubmitChanges();
            }
            var service = new SharePointV2();

            // an alias encrypted with another key, or a user that does not exist, is refused
            Assert.Equal(SharePointV2.CannotAuthenticate, service.GetNewCourses(10, Encryption.Encrypt("DOMAIN\\mara", "other-key")));
            Assert.Equal(SharePointV2.CannotAuthenticate, service.GetNewCourses(10, Encryption.Encrypt("DOMAIN\\nobody", "spoc-key")));

            string alias = Encryption.Encrypt("DOMAIN\\mara", "spoc-key");
            // Asking for 2 returns the two newest courses, 1 and then 2. NumCourses still counts
            // all 3 active, undeleted courses, so a caller can see that more exist than it
            // received.
            XElement newCourses = XElement.Parse(service.GetNewCourses(2, alias));
            Assert.Equal("3", newCourses.Element("NumCourses").Value);
            Assert.Equal(new[] { "1", "2" }, newCourses.Elements("Course").Select(c => c.Element("ID").Value).ToArray());

            // Only course 2 is featured: course 4 carries the same tag but is deleted.
            XElement featured = XElement.Parse(service.GetFeaturedCourses(10, alias));
            Assert.Equal(new[] { "2" }, featured.Elements("Course").Select(c => c.Element("ID").Value).ToArray());
            // Unlike the course calls, GetAllTags answers with a bare tag element of "ID,Name"
            // text and no count or document root.
            Assert.Equal("<tag>1,Featured</tag>", service.GetAllTags(alias));
        }

        [Fact]
        public void RssFeedsListTheCoursesAndFutureEventsOfTheLearnersAudiences()
        {
            UseDatabase();
            using (var dc = Database.DataContext())
            {
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Mara", LastName = "Lind", EMail = "mara@example.test" });
                // The learner is in audience 7 only. Course 1 is in audience 7, course 2 in
                // audience -9999 and course 3 in audience 8.
                dc.UserAudiences.InsertOnSubmit(new UserAudience { UserID = 1, AudienceID = 7 });
                dc.TrainingCourses.InsertOnSubmit(new BrasaRa.DataObjects.Entities.TrainingCourse { ID = 1, Prefix = "LAW", Number = 101, Title = "Ethics", IsActive = true, DateEdited = DateTime.UtcNow });
                dc.TrainingCourses.InsertOnSubmit(new BrasaRa.DataObjects.Entities.TrainingCourse { ID = 2, Title = "For everyone", IsActive = true, DateEdited = DateTime.UtcNow.AddDays(-1) });
                dc.TrainingCourses.InsertOnSubmit(new BrasaRa.DataObjects.Entities.TrainingCourse { ID = 3, Title = "Other audience", IsActive = true, DateEdited = DateTime.UtcNow });
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = 1, AudienceID = 7 });
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = 2, AudienceID = -9999 });
                dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = 3, AudienceID = 8 });
                dc.CalendarEvents.InsertOnSubmit(new CalendarEvent { ID = 1, TrainingCourseID = 1, Title = "Past", StartTimeUTC = DateTime.UtcNow.AddDays(-1), EndTimeUTC = DateTime.UtcNow.AddDays(-1) });
                dc.CalendarEvents.InsertOnSubmit(new CalendarEvent { ID = 2, TrainingCourseID = 1, Title = "Next", StartTimeUTC = DateTime.UtcNow.AddDays(2), EndTimeUTC = DateTime.UtcNow.AddDays(2) });
                dc.CalendarEvents.InsertOnSubmit(new CalendarEvent { ID = 3, TrainingCourseID = 3, Title = "Not mine", StartTimeUTC = DateTime.UtcNow.AddDays(2), EndTimeUTC = DateTime.UtcNow.AddDays(2) });
                dc.CalendarEvents.InsertOnSubmit(new CalendarEvent { ID = 4, TrainingCourseID = 1, Title = "Cancelled", Cancelled = true, StartTimeUTC = DateTime.UtcNow.AddDays(3), EndTimeUTC = DateTime.UtcNow.AddDays(3) });
                dc.SubmitChanges();
            }

            // Courses 1 and 2 are listed and course 3 is not. FullName joins prefix, number and
            // title, giving "LAW - 101 Ethics" for course 1.
            DataTable courses = new TrainingCourses().RetrieveForUserID(1).Tables[0];
            Assert.Equal(new object[] { 1, 2 }, courses.Rows.Cast<DataRow>().Select(r => r["ID"]).ToArray());
            Assert.Equal("LAW - 101 Ethics", courses.Rows[0]["FullName"]);

            // Of the four events only event 2 is listed. Event 1 has already passed, event 3
            // belongs to course 3, which is outside the learner's audiences, and event 4 is
            // cancelled.
            DataTable events = new CalendarEvents().RetrieveFutureDetailsForUser(1, -1).Tables[0];
            Assert.Equal(new object[] { 2 }, events.Rows.Cast<DataRow>().Select(r => r["CalendarEventID"]).ToArray());
        }

        [Fact]
        public void UserManagerGrantsAndRevokesRolesByTheirPosition()
        {
            UseDatabase();
            using (var dc = Database.DataContext())
            {
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Mara", LastName = "Lind", EMail = "mara@example.test" });
                dc.SubmitChanges();
            }
            // position 1 is the US administrator (the user manager's rbUSAdministrator row)
            var admin = new UserRole(1);
            // UserRole(1) picks a role by its position in RoleNames. Assigning it twice must still
            // leave a single holding, which held() shows by listing 1 only once.
            admin.assignRoleToUser(1);
            admin.assignRoleToUser(1);
            // held lists the role positions that user 1 holds, sorted so that the assertions do
            // not depend on query order.
            Func<int[]> held = () => new UserRole().getRolesForUser(1).Cast<UserRole>().Select(r => r.ID).OrderBy(i => i).ToArray();
            // every user holds "User" (position 16)
            Assert.Equal(new[] { 1, 16 }, held());
            // Removing the administrator role leaves only the role that every user holds.
            admin.removeUserFromRole(1);
            Assert.Equal(new[] { 16 }, held());
            // RoleNames.Length is one past the last position, so the constructor rejects it as out
            // of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => new UserRole(UserRole.RoleNames.Length));
        }

        [Fact]
        public void NetworkActivityShowsTheUsersNetworkUnlessEveryoneIsAskedFor()
        {
            UseDatabase();
            using (var dc = Database.DataContext())
            {
                // User 1 manages users 2 and 3, and user 4 has no manager. Seen from user 2, users
                // 1 and 3 are in the network and user 4 is not.
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Boss", LastName = "A", EMail = "a@example.test" });
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 2, FirstName = "Ola", LastName = "B", EMail = "b@example.test", DirectManagerID = 1 });
                // User 3's settings mark them as anonymous in the social feed.
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 3, FirstName = "Kari", LastName = "C", EMail = "c@example.test", DirectManagerID = 1, Settings = "{\"Social_IsAnonymous\":true}" });
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 4, FirstName = "Per", LastName = "D", EMail = "d@example.test" });
                dc.SubmitChanges();
            }
            var log = new ActivityLog();
            // Three entries are logged: user 3 adds a subscription, user 4 adds a learning-plan
            // item and user 2 signs in.
            log.AddLogEntry(3, 10, null, ActivityLog.ActivityTypeID.AddSubscription, null, "Ethics");
            log.AddLogEntry(4, 11, null, ActivityLog.ActivityTypeID.LearningPlanAdd, null, "Onboarding");
            log.AddLogEntry(2, 0, null, ActivityLog.ActivityTypeID.Login, null, "b@example.test");

            var social = new SocialActivities(Activities.LINK_TYPES.Learner);
            // posters runs the feed for user 2 and returns the IDs of the posting users, sorted.
            // Only the eighth argument, everyone, varies between calls; every other argument is
            // the same in both.
            Func<bool, int[]> posters = everyone => social.RetrieveActivities(2, true, 1, 50, null, false, -1, everyone, true, true, true, true, true, true, true, true, true, true, false, 0)
                .Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["UserID"]).OrderBy(i => i).ToArray();
            // Ola's network is the manager and the manager's reports; sign-ins are never shown
            Assert.Equal(new[] { 3 }, posters(false));
            // Asking for everyone adds user 4's entry, but user 2's own sign-in is still left out.
            Assert.Equal(new[] { 3, 4 }, posters(true));

            // With everyone false the only row is user 3's subscription, so Rows[0] is that entry.
            DataRow entry = social.RetrieveActivities(2, true, 1, 50, null, false, -1, false, true, true, true, true, true, true, true, true, true, true, false, 0).Tables[0].Rows[0];
            Assert.True((bool)entry["Social_IsAnonymous"]);
            // The message is built from the entry's activity type and format values, with the
            // anonymity flag passed in. The HTML is the return value and the plain text comes back
            // through an out parameter. With isAnonymous true, the plain text starts with
            // "Someone" and the HTML leaves out the poster's first name.
            string html = social.GetFormattedMessage(out int? location, out string token, out string plain, (int)entry["ActivityType"], 3, 10, formatValues: entry["FormatValues"].ToString(), isAnonymous: true);
            Assert.Equal("Someone added to the wish list Ethics", plain);
            Assert.DoesNotContain("Kari", html);
        }
    
        [Fact]
        public void NbiStatementRecordsTheCompletionOfTheCourseWithThatExternalIdAndKeepsTheAddressOfAnUnknownLearner()
        {
            UseDatabase();
            using (var dc = Database.DataContext())
            {
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Mara", LastName = "Lind", EMail = "mara@example.test" });
                dc.TrainingCourses.InsertOnSubmit(new BrasaRa.DataObjects.Entities.TrainingCourse { ID = 1, Title = "Ethics", IsActive = true, ExternalID = "nbi-42", DateEdited = DateTime.UtcNow });
                dc.SubmitChanges();
            }
            // statement builds a minimal NBI statement: the actor's mailbox, an object ID that is
            // matched to a course's ExternalID, and a completed result.
            Func<string, string, BrasaRa.DataObjects.XAPI.NBI.NbiXapiStatement> statement = (mbox, id) => new BrasaRa.DataObjects.XAPI.NBI.NbiXapiStatement
            {
                Actor = new BrasaRa.DataObjects.XAPI.NBI.NbiXapiStatement.NbiActor { Mbox = mbox },
                Object = new BrasaRa.DataObjects.XAPI.NBI.NbiXapiStatement.NbiObject { Id = id },
                Result = new BrasaRa.DataObjects.XAPI.NBI.NbiXapiStatement.NbiResult { Completion = true }
            };

            // The mailbox keeps its "mailto:" prefix and its upper-case letters, yet it is matched
            // to user 1, so the lookup ignores both.
            Assert.True(BrasaRa.DataObjects.XAPI.NBI.NbiXapi.ProcessStatement(statement("mailto:MARA@example.test", "nbi-42")).Success);
            // An unknown address is not a success, but the statement is still stored, with no user
            // and with the address stripped of its "mailto:" prefix.
            Assert.False(BrasaRa.DataObjects.XAPI.NBI.NbiXapi.ProcessStatement(statement("mailto:nobody@example.test", "nbi-42")).Success);
            // A null mailbox fails as well and leaves no row, since only two statements are found
            // below.
            Assert.False(BrasaRa.DataObjects.XAPI.NBI.NbiXapi.ProcessStatement(statement(null, "nbi-42")).Success);

            using (var dc = Database.DataContext())
            {
                Assert.Equal(new int?[] { 1, null }, dc.XApiStatements.OrderBy(x => x.ID).Select(x => x.UserID).ToArray());
                Assert.Equal("nobody@example.test", dc.XApiStatements.Single(x => x.UserID == null).UserEmail);
                // Only the matched statement yields a completion for course 1, with status 101.
                Assert.Equal(new[] { 101 }, dc.TrainingCourseCompletions.Where(c => c.UserID == 1 && c.TrainingCourseID == 1).Select(c => c.TrainingCourseCompletionStatusID).ToArray());
            }
        }
    
        [Fact]
        public void CourseCompletionCompletesOnlyThePlanPeriodsWhoseCoursesAreAllDone()
        {
            UseDatabase();
            using (var dc = Database.DataContext())
            {
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Mara", LastName = "Lind", EMail = "mara@example.test" });
                dc.TrainingCourses.InsertOnSubmit(new BrasaRa.DataObjects.Entities.TrainingCourse { ID = 10, Title = "Ethics", IsActive = true, DateEdited = DateTime.UtcNow });
                dc.TrainingCourses.InsertOnSubmit(new BrasaRa.DataObjects.Entities.TrainingCourse { ID = 11, Title = "Billing", IsActive = true, DateEdited = DateTime.UtcNow });
                // Plan 1 holds course 10 only, and plan 2 holds courses 10 and 11. The learner is
                // enrolled in both plans, with one open period each.
                dc.LearningPlans.InsertOnSubmit(new LearningPlanRow { ID = 1, Name = "One course", DateCreated = DateTime.UtcNow });
                dc.LearningPlans.InsertOnSubmit(new LearningPlanRow { ID = 2, Name = "Two courses", DateCreated = DateTime.UtcNow });
                dc.LearningPlanCourses.InsertOnSubmit(new LearningPlanCourse { LearningPlanID = 1, TrainingCourseID = 10 });
                dc.LearningPlanCourses.InsertOnSubmit(new LearningPlanCourse { LearningPlanID = 2, TrainingCourseID = 10 });
                dc.LearningPlanCourses.InsertOnSubmit(new LearningPlanCourse { LearningPlanID = 2, TrainingCourseID = 11 });
                dc.LearningPlanEnrolledUsers.InsertOnSubmit(new LearningPlanEnrolledUser { ID = 1, LearningPlanID = 1, UserID = 1, DateCreated = DateTime.UtcNow });
                dc.LearningPlanEnrolledUsers.InsertOnSubmit(new LearningPlanEnrolledUser { ID = 2, LearningPlanID = 2, UserID = 1, DateCreated = DateTime.UtcNow });
                dc.LearningPlanEnrolledUserPeriods.InsertOnSubmit(new LearningPlanEnrolledUserPeriod { ID = 1, LearningPlanEnrolledUserID = 1, StartDate = DateTime.UtcNow.AddDays(-1) });
                dc.LearningPlanEnrolledUserPeriods.InsertOnSubmit(new LearningPlanEnrolledUserPeriod { ID = 2, LearningPlanEnrolledUserID = 2, StartDate = DateTime.UtcNow.AddDays(-1) });
                dc.SubmitChanges();
            }
            var done = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);
            // Completing course 10 fills period 1, whose plan has no other course. It leaves
            // period 2 open, because course 11 has no completion yet.
            new Training().UpdateLearningPlanProgressForCourseCompletion(10, 1, done);

            Func<int, DateTime?> completed = id => { using (var dc = Database.DataContext()) { return dc.LearningPlanEnrolledUserPeriods.Single(p => p.ID == id).DateCompleted; } };
            Assert.Equal(done, completed(1));
            Assert.Null(completed(2));

            // the second course completed (passed) earlier: completing the first now completes the two-course plan too
            using (var dc = Database.DataContext())
            {
                // The completion is inserted directly without a progress update, so period 2 stays
                // open until the next call.
                dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion { TrainingCourseID = 11, UserID = 1, TrainingCourseCompletionStatusID = 102, DateCompleted = done });
                dc.SubmitChanges();
            }
            // A second completion of course 10 a day later keeps period 1's first completion date.
            // It now completes period 2 with the new date, because both of that plan's courses are
            // done.
            new Training().UpdateLearningPlanProgressForCourseCompletion(10, 1, done.AddDays(1));
            Assert.Equal(done, completed(1));
            Assert.Equal(done.AddDays(1), completed(2));
        }
    }
}
