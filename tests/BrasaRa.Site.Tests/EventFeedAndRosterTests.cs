/*
 * Checks three parts of the site against the test database: the training events RSS feed shows an
 * event's times in each reader's own time zone; an attendance import places the user among the
 * event's registrants, and an unknown event is refused access; and the manager plan controller
 * proposes a plan name that ends in the default deadline's year. AddUser and AddCourseAndEvent
 * insert the users and a single New York event through one DataContext. Feed runs the feed handler
 * for one user and returns what it wrote. Each test first resets the database through
 * DataImportTests.UseDatabase.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.DBImport;
using BrasaRa.DataObjects.Entities;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// The training events RSS feed (Feeds/TrainingEvents.ashx) in each reader's time zone, and the attendance import's
    /// attendees on the event's sign-in sheet (US/USD/CalendarEventSignInSheet.aspx), and the name the manager's new-plan
    /// page proposes from the global resources.
    /// </summary>
    public class EventFeedAndRosterTests
    {
        /// <summary>
        /// The e-mail gets six GUID characters, so two users with the same first name don't
        /// collide. The time zone is found by name, and First throws if no such zone exists.
        /// </summary>
        private static int AddUser(DataContext dc, string first, string timeZone)
        {
            var user = new DataImportUser { FirstName = first, LastName = "Tester", EMail = first.ToLower() + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.test", TimeZoneID = dc.TimeZones.First(z => z.Name == timeZone).ID };
            dc.DataImportUsers.InsertOnSubmit(user);
            dc.SubmitChanges();
            return user.ID;
        }

        /// <summary>
        /// Adds an instructor-led course and one event an hour long, and returns the event's ID.
        /// </summary>
        private static int AddCourseAndEvent(DataContext dc, DateTime startUtc)
        {
            var course = new BrasaRa.DataObjects.Entities.TrainingCourse { Title = "Forklift", IsActive = true, InstructorLed = true, DateEdited = DateTime.UtcNow };
            dc.TrainingCourses.InsertOnSubmit(course);
            dc.SubmitChanges();
            dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = course.ID, AudienceID = -9999 });
            // 09:00 in New York: the event's own time zone keeps its local time, the UTC columns the instant
            var live = new CalendarEvent { TrainingCourseID = course.ID, Title = "Forklift day", Description = "", StartTime = startUtc.AddHours(-5), EndTime = startUtc.AddHours(-4), StartTimeUTC = startUtc, EndTimeUTC = startUtc.AddHours(1), TimeZoneID = dc.TimeZones.First(z => z.Name == "America/New_York").ID, PhysicalMeetingEnabled = true };
            dc.CalendarEvents.InsertOnSubmit(live);
            dc.SubmitChanges();
            return live.ID;
        }

        private static string Feed(int userId)
        {
            var output = new StringWriter();
            // The rss value is the user id, encrypted and then URL-encoded so it survives as one
            // query value. The response is written into the StringWriter this method returns.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Feeds/TrainingEvents.ashx", "rss=" + HttpUtility.UrlEncode(Encryption.Encrypt(userId.ToString()))), new HttpResponse(output));
            new Feeds.TrainingEvents().ProcessRequest(HttpContext.Current);
            return output.ToString();
        }

        [Fact]
        public void EventFeedShowsTheEventsTimeInEachReadersTimeZone()
        {
            DataImportTests.UseDatabase();
            // January 15, two years ahead, so the event is still upcoming and both zones are on
            // standard time: New York is UTC-5 and Berlin UTC+1.
            DateTime startUtc = new DateTime(DateTime.UtcNow.Year + 2, 1, 15, 14, 0, 0);
            int newYork, berlin;
            using (var dc = Database.DataContext())
            {
                newYork = AddUser(dc, "Emil", "America/New_York");
                berlin = AddUser(dc, "Pia", "Europe/Berlin");
                AddCourseAndEvent(dc, startUtc);
            }
            // 14:00 UTC gives 09:00 ~ 10:00 for the New York reader.
            Assert.Contains(string.Format("{0:t} ~ {1:t}", startUtc.AddHours(-5), startUtc.AddHours(-4)), Feed(newYork));
            // The same instant gives 15:00 ~ 16:00 for the Berlin reader.
            Assert.Contains(string.Format("{0:t} ~ {1:t}", startUtc.AddHours(1), startUtc.AddHours(2)), Feed(berlin));
        }

        [Fact]
        public void ImportedAttendeeIsOnTheSignInSheetAndAnUnknownEventIsRefused()
        {
            DataImportTests.UseDatabase();
            int eventId, admin;
            string email;
            using (var dc = Database.DataContext())
            {
                admin = AddUser(dc, "Ada", "America/New_York");
                int attendee = AddUser(dc, "Otto", "America/New_York");
                // Reads the e-mail back, because AddUser randomizes it.
                email = dc.DataImportUsers.Single(u => u.ID == attendee).EMail;
                eventId = AddCourseAndEvent(dc, DateTime.UtcNow.AddDays(3));
            }
            var import = new CourseAttendanceImport(admin);
            import.LoadData(new MemoryStream(Encoding.UTF8.GetBytes("EventID,UserEMail,Attended\r\n" + eventId + "," + email + ",true\r\n")));
            import.ValidateData();
            import.ImportData();
            Assert.Equal("1 rows added, 0 rows updated, 0 rows not imported.", import.GetImportCountHtml());

            DataTable classroom = new CalendarEvent().RetrieveRegistrants(eventId, false).Tables[0];
            // Only Otto is listed; the admin who ran the import is not registered for the event.
            Assert.Equal(new object[] { "Otto" }, classroom.Rows.Cast<DataRow>().Select(r => r["FirstName"]).ToArray());

            // the sheet's page sends an event that is not there to the access-denied page, which the site holds
            Assert.False(new Departments().CheckUserAccessForCalendarEvent(int.MaxValue));
            string site = Path.GetDirectoryName(new Uri(typeof(EventFeedAndRosterTests).Assembly.CodeBase).LocalPath);
            // Walks up from the test assembly's folder to the one holding the 013_BrasaRa folder.
            while (!Directory.Exists(Path.Combine(site, "013_BrasaRa")))
            {
                site = Path.GetDirectoryName(site);
            }
            Assert.True(File.Exists(Path.Combine(site, "013_BrasaRa", "src", "Anonymous", "DepartmentalAccessDenied.html")));
        }

        [Fact]
        public void NewPlanIsProposedANameForTheDefaultDeadlinesYear()
        {
            DataImportTests.UseDatabase();
            int manager;
            using (var dc = Database.DataContext())
            {
                manager = AddUser(dc, "Nils", "America/New_York");
                // The inner AddUser commits Rut first. Single then loads her, and setting
                // DirectManagerID before SubmitChanges makes Nils her manager.
                dc.DataImportUsers.Single(u => u.ID == AddUser(dc, "Rut", "America/New_York")).DirectManagerID = manager;
                dc.SubmitChanges();
            }
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/manager/", ""), new HttpResponse(new StringWriter()));
            // The controller takes the manager from HttpContext.Current, so the user is set there
            // as a Forms identity.
            HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(manager.ToString(), "Forms"), new string[0]);
            string name = new Manager.API.ManagerPlanCreateController().Get(-1, -1).ProposedNameForNewLearningPlan;
            // "<base name> For 2026" (a deadline of 31 December), else "<base name> For 2025-2026"
            Assert.EndsWith(" " + new SystemConfiguration().LearningPlansDefaultDeadlineDate.Year, name);
            // Only the year and the "For " part are checked, so the test holds whether or not the
            // proposed name covers two years.
            Assert.Contains("For ", name);
        }
    }
}
