/*
 * Runs the SharePoint web-part service against the shared site test database and checks the parts
 * of its XML answers that the web parts read. Each test starts with Reader, which calls
 * SiteDataTests.UseDatabase and stores the access ID. Reader then adds one learner whose alias and
 * time zone the service looks up, and returns that alias encrypted the way the web parts send it.
 * Each test then seeds activity, learning plans or events, calls one service method and parses the
 * answer with XElement.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.DBImport;
using BrasaRa.DataObjects.Entities;
using BrasaRa.WebServices;
using Xunit;

namespace BrasaRa.Site.Tests
{
    /// <summary>
    /// The SharePoint web parts' service (WebServices/SharePointV2.asmx): the recent-activity web part's list, the count
    /// the deadlines web part reads for its "More..." button, and the events web part's times.
    /// </summary>
    public class WebPartServiceTests
    {
        /// <summary>A reader in New York, as the web parts name them: the alias encrypted with the access ID.</summary>
        private static string Reader(out int newYork)
        {
            SiteDataTests.UseDatabase();
            new SystemConfiguration().SetSystemConfigurationValue("SharePointAccessID", "spoc-key");
            using (var dc = Database.DataContext())
            {
                // The time zone is found by name, because its ID comes from the provisioned table
                // and the caller needs it for the expected times.
                newYork = dc.TimeZones.First(z => z.Name == "America/New_York").ID;
                dc.DataImportUsers.InsertOnSubmit(new DataImportUser { ID = 1, FirstName = "Mara", LastName = "Lind", EMail = "mara@example.test", NetworkAlias = "DOMAIN\\mara", TimeZoneID = newYork });
                dc.SubmitChanges();
            }
            return Encryption.Encrypt("DOMAIN\\mara", "spoc-key");
        }

        [Fact]
        public void RecentActivityListsTheLearnersLearningWithoutTheirSignIns()
        {
            string alias = Reader(out int newYork);
            new ActivityLog().AddLogEntry(1, 0, null, ActivityLog.ActivityTypeID.Login, null, "mara@example.test");
            new ActivityLog().AddLogEntry(1, 10, 1, ActivityLog.ActivityTypeID.AddSubscription, 1, "Ethics");
            // A sign-in and a subscription are logged, but only the subscription counts. So
            // numActivities is 1, and the one Activity is described by the course's name.
            XElement recent = XElement.Parse(new SharePointV2().GetRecentActivityForUser("DOMAIN\\mara", 10, "-1", "false", alias));
            Assert.Equal("1", recent.Element("numActivities").Value);
            Assert.Equal("Ethics", recent.Element("Activity").Element("Description").Value);
        }

        [Fact]
        public void DeadlinesGiveTheCountTheWebPartReadsForMore()
        {
            string alias = Reader(out int newYork);
            using (var dc = Database.DataContext())
            {
                foreach (string name in new[] { "Safety", "Ethics" })
                {
                    var plan = new LearningPlanRow { Name = name, DateCreated = DateTime.UtcNow };
                    dc.LearningPlans.InsertOnSubmit(plan);
                    // Each row is saved before the row that refers to it, so the generated plan
                    // ID, and then the enrolment ID, are filled in when the next row needs them.
                    dc.SubmitChanges();
                    var enrolment = new LearningPlanEnrolledUser { LearningPlanID = plan.ID, UserID = 1, DateCreated = DateTime.UtcNow };
                    dc.LearningPlanEnrolledUsers.InsertOnSubmit(enrolment);
                    dc.SubmitChanges();
                    dc.LearningPlanEnrolledUserPeriods.InsertOnSubmit(new LearningPlanEnrolledUserPeriod { LearningPlanEnrolledUserID = enrolment.ID, StartDate = DateTime.UtcNow, DeadlineDate = DateTime.UtcNow.AddDays(30) });
                    dc.SubmitChanges();
                }
            }
            // spoc/ImportantDeadlines shows "More..." when NumPlans exceeds the items it asked for
            Assert.Equal("2", XElement.Parse(new SharePointV2().GetImportantDeadlines(1, alias)).Element("NumPlans")?.Value);
        }

        [Fact]
        public void EventsWebPartShowsABerlinEventAtTheReadersTime()
        {
            string alias = Reader(out int newYork);
            int berlin, courseId;
            using (var dc = Database.DataContext())
            {
                berlin = dc.TimeZones.First(z => z.Name == "Europe/Berlin").ID;
                var course = new BrasaRa.DataObjects.Entities.TrainingCourse { Title = "Autobahn", IsActive = true, InstructorLed = true, DateEdited = DateTime.UtcNow };
                dc.TrainingCourses.InsertOnSubmit(course);
                // The course ID is generated on save, and the import below needs it in its
                // CourseID column.
                dc.SubmitChanges();
                courseId = course.ID;
            }
            // 09:00 in Berlin, as the data-import wizard takes it
            DateTime nine = new DateTime(DateTime.UtcNow.Year + 1, 1, 15, 9, 0, 0);
            // The event falls in next year, so it is still upcoming when GetCurrentEvents runs.
            // LoadData, ValidateData and ImportData are called in turn on the one-row CSV.
            var import = new CalendarEventImport(1);
            import.LoadData(new MemoryStream(Encoding.UTF8.GetBytes("CourseID,Title,StartTime,EndTime,TimeZoneID\r\n"
                + courseId + ",Autobahn day," + nine.ToString("yyyy-MM-dd HH:mm") + "," + nine.AddHours(1).ToString("yyyy-MM-dd HH:mm") + "," + berlin + "\r\n")));
            import.ValidateData();
            import.ImportData();
            XElement events = XElement.Parse(new SharePointV2().GetCurrentEvents(10, alias));
            // The expected start is the Berlin wall time converted to UTC and then to New York
            // local time, formatted with the sortable "s" pattern. An error in either conversion
            // changes the hour and fails the test.
            DateTime readers = TimeZoneUtils.ToLocalTime(SSTimeZone.Get(newYork), TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(berlin), nine));
            Assert.Equal(readers.ToString("s"), events.Element("Event").Element("StartTime").Value);
        }
    }
}
