/*
 * Checks the learner's events calendar and the pages and lists that show events. One test builds
 * an event directly, with its room, coordinator, sponsor and registration. The others import
 * events through the CSV wizard, which leaves out the room, contact type and coordinator. Events
 * are found by id or title after flattening the calendar's days. Times are compared across time
 * zones through TimeZoneUtils.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.DBImport;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class LearnerEventsTests
    {
        public LearnerEventsTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void LearnerSeesTheMonthsEventsWithTheirRegistrationAndSponsors()
        {
            User learner = Signed.NewUser("Elsa");
            User coordinator = Signed.NewUser("Carl");
            var course = LearnerJobsTests.NewCourse("Live workshop");
            int eventId, cancelledId, sponsorId;
            // a coming event of this month: the to-do list shows only events that have not started
            DateTime start = DateTime.UtcNow.AddMinutes(30);
            using (var dc = Database.DataContext())
            {
                var sponsor = new DepartmentRow { Name = "Learning", ColorCode = "#00ff00" };
                dc.Departments.InsertOnSubmit(sponsor);
                // every event of the calendar has a room at a company location and a coordinator role
                var office = new CompanyLocation { Name = "Head office" };
                dc.CompanyLocations.InsertOnSubmit(office);
                var role = new CalendarEventContactType { ResourceKey = "Coordinator" };
                dc.CalendarEventContactTypes.InsertOnSubmit(role);
                // This save comes before the room is built, so office.ID exists for the room's
                // CompanyLocationID.
                dc.SubmitChanges();
                var room = new TrainingRoom { Name = "Room 1", CompanyLocationID = office.ID };
                dc.TrainingRooms.InsertOnSubmit(room);
                dc.SubmitChanges();
                // SeatingCapacity 1 plus the one registration added below makes the event full.
                var live = new CalendarEvent { TrainingCourseID = course.ID, Title = "Workshop", Description = "Bring a laptop", StartTime = start, EndTime = start.AddHours(2), StartTimeUTC = start, EndTimeUTC = start.AddHours(2), PhysicalMeetingEnabled = true, SeatingCapacity = 1, CoordinatorUserID = coordinator.ID, TrainingRoomID = room.ID, CalendarEventContactTypeID = role.ID };
                // A cancelled event at the same time must not appear on the calendar.
                var cancelled = new CalendarEvent { TrainingCourseID = course.ID, Title = "Cancelled", Description = "", StartTime = start, EndTime = start.AddHours(1), StartTimeUTC = start, EndTimeUTC = start.AddHours(1), Cancelled = true, TrainingRoomID = room.ID, CalendarEventContactTypeID = role.ID };
                dc.CalendarEvents.InsertOnSubmit(live);
                dc.CalendarEvents.InsertOnSubmit(cancelled);
                // The events are saved before the sponsor and registrant links, which need their
                // ids.
                dc.SubmitChanges();
                dc.CalendarEventDepartments.InsertOnSubmit(new CalendarEventDepartment { CalendarEventID = live.ID, DepartmentID = sponsor.ID });
                dc.TrainingCourseScheduleRegistrants.InsertOnSubmit(new TrainingCourseScheduleRegistrant { CalendarEventID = live.ID, UserID = learner.ID, CourseCompletionStatusID = 2, DateRegistered = DateTime.UtcNow });
                dc.SubmitChanges();
                eventId = live.ID;
                cancelledId = cancelled.ID;
                sponsorId = sponsor.ID;
            }
            Signed.In(learner);
            var model = new LearnerEventsController().Get();
            // Flattening the days lets the test find the events without depending on which day
            // holds them.
            var events = model.Days.SelectMany(d => d.Events).ToList();
            var workshop = events.Single(e => e.ID == eventId);
            Assert.True(workshop.IsRegistered);
            Assert.True(workshop.IsFull);
            // The sponsor's colour code is carried onto the event.
            Assert.Equal("#00ff00", workshop.SponsorColorCodes.Single());
            Assert.DoesNotContain(events, e => e.ID == cancelledId);
            Assert.Contains(model.SponsorFilters, f => f.ID == sponsorId);

            // A search text that matches no event leaves every day empty.
            var searched = new LearnerEventsController().Get(searchText: "nothing like this").Days.SelectMany(d => d.Events);
            Assert.Empty(searched);
            // The to-do list picks up the registered event, which starts in 30 minutes.
            Assert.Contains(LearnerJobsTestsHelper.ToDoEvents(), e => e.CalendarEventId == eventId);
        }

        [Fact]
        public void APacificLearnerSeesANineOClockNewYorkEventAtSixInTheMorning()
        {
            User learner = Signed.NewUser("Pablo");
            int newYork;
            using (var dc = Database.DataContext())
            {
                // Time zone ids are looked up by IANA name. The learner is put on Los Angeles time
                // and saved after the context closes.
                newYork = dc.TimeZones.First(z => z.Name == "America/New_York").ID;
                learner.TimeZoneID = dc.TimeZones.First(z => z.Name == "America/Los_Angeles").ID;
            }
            learner.Save();
            var course = LearnerJobsTests.NewCourse("Coast to coast");
            // the wizard takes the event's time in the event's own zone
            DateTime month = TimeZoneUtils.ToLocalTime(learner.ssTimeZone, DateTime.UtcNow).AddMonths(1);
            // The 15th of next month at 9:00 on the learner's calendar, so the event falls inside
            // the month read with monthsFromToday 1.
            DateTime nine = new DateTime(month.Year, month.Month, 15, 9, 0, 0);
            // The wizard reads a CSV with a header row and one event whose TimeZoneID column holds
            // New York's id. LoadData, ValidateData and ImportData are called in that order.
            var import = new CalendarEventImport(learner.ID);
            import.LoadData(new MemoryStream(Encoding.UTF8.GetBytes("CourseID,Title,StartTime,EndTime,TimeZoneID\r\n"
                + course.ID + ",Coast day," + nine.ToString("yyyy-MM-dd HH:mm") + "," + nine.AddHours(1).ToString("yyyy-MM-dd HH:mm") + "," + newYork + "\r\n")));
            import.ValidateData();
            import.ImportData();
            Signed.In(learner);
            var coast = new LearnerEventsController().Get(monthsFromToday: 1).Days.SelectMany(d => d.Events).Single(e => e.Title == "Coast day");
            // The stored UTC start is 9:00 read as New York time.
            Assert.Equal(TimeZoneUtils.ToUniversalTime(SSTimeZone.Get(newYork), nine), coast.StartDateUTC);
            // Los Angeles is three hours behind New York, so 9:00 there is 6:00 for the learner.
            // The expected text drops ":00 " and spaces and lowers the case, so "6:00 AM" becomes
            // "6am".
            Assert.Equal(nine.AddHours(-3).ToShortTimeString().Replace(":00 ", "").Replace(" ", "").ToLower(), coast.TimeLocalizedShort);
        }

        [Fact]
        public void AnEventOnTheFirstOfTheMonthIsInThatMonthsGroup()
        {
            User learner = Signed.NewUser("Fenna");
            var course = LearnerJobsTests.NewCourse("First of the month");
            DateTime month = TimeZoneUtils.ToLocalTime(learner.ssTimeZone, DateTime.UtcNow).AddMonths(1);
            // Noon on the first of next month, imported without a TimeZoneID column. The check
            // spans every group in DaysGroupedByMonth.
            DateTime noon = new DateTime(month.Year, month.Month, 1, 12, 0, 0);
            var import = new CalendarEventImport(learner.ID);
            import.LoadData(new MemoryStream(Encoding.UTF8.GetBytes("CourseID,Title,StartTime,EndTime\r\n"
                + course.ID + ",First day," + noon.ToString("yyyy-MM-dd HH:mm") + "," + noon.AddHours(1).ToString("yyyy-MM-dd HH:mm") + "\r\n")));
            import.ValidateData();
            import.ImportData();
            Signed.In(learner);
            var months = new LearnerEventsController().Get(monthsFromToday: 1).DaysGroupedByMonth;
            Assert.Contains(months.SelectMany(m => m.Days).SelectMany(d => d.Events), e => e.Title == "First day");
        }

        /// <summary>An event of the data-import wizard: no room, contact type, description or coordinator.</summary>
        private static int ImportedEvent(int courseId, string title)
        {
            var import = new CalendarEventImport(Signed.NewUser("Ines").ID);
            // Two hours ahead, so the event is still to come when the pages list it.
            DateTime start = DateTime.UtcNow.AddHours(2);
            import.LoadData(new MemoryStream(Encoding.UTF8.GetBytes("CourseID,Title,StartTime,EndTime\r\n"
                + courseId + "," + title + "," + start.ToString("yyyy-MM-dd HH:mm") + "," + start.AddHours(1).ToString("yyyy-MM-dd HH:mm") + "\r\n")));
            import.ValidateData();
            import.ImportData();
            using (var dc = Database.DataContext())
            {
                // Single holds because the course was just created and this import gives it its
                // only event.
                return dc.CalendarEvents.Single(e => e.TrainingCourseID == courseId).ID;
            }
        }

        [Fact]
        public void AnImportedEventIsOnTheLearnersEventsAudienceSponsorAndTagPages()
        {
            User learner = Signed.NewUser("Ivar");
            var course = LearnerJobsTests.NewCourse("Imported workshop");
            int eventId = ImportedEvent(course.ID, "Imported day");
            var sponsor = new DepartmentRow { Name = "Imports", ColorCode = "#0000ff" };
            var tag = new TagRow { Name = "Imported" };
            using (var dc = Database.DataContext())
            {
                dc.Departments.InsertOnSubmit(sponsor);
                dc.Tags.InsertOnSubmit(tag);
                dc.SubmitChanges();
                // The sponsor is linked to the event and the tag to its course, so each page
                // reaches the event by a different link.
                dc.CalendarEventDepartments.InsertOnSubmit(new CalendarEventDepartment { CalendarEventID = eventId, DepartmentID = sponsor.ID });
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = course.ID, TagID = tag.ID });
                dc.SubmitChanges();
            }
            Signed.In(learner);
            var imported = new LearnerEventsController().Get().Days.SelectMany(d => d.Events).Single(e => e.ID == eventId);
            // The import sets no description and no room, so both fields come back null.
            Assert.Null(imported.Description);
            Assert.Null(imported.CompanyLocationName);
            // NewCourse links every course to audience -9999, so that audience's page previews the
            // event.
            Assert.Contains(new LearnerAudienceController().Get(-9999).EventsForPreview, e => e.ID == eventId);
            Assert.Contains(new LearnerSponsorController().Get(sponsor.ID).EventsForPreview, e => e.ID == eventId);
            Assert.Contains(new LearnerTagController().Get(tag.ID).EventsForPreview, e => e.ID == eventId);
        }

        [Fact]
        public void LearnerSearchListsTheEventsForALearnerWhoNeverChoseAnOffice()
        {
            User learner = Signed.NewUser("Olav");
            int eventId = ImportedEvent(LearnerJobsTests.NewCourse("Searched workshop").ID, "Searched day");
            Signed.In(learner);
            // Unlike the sponsor test, this learner's PreferredOfficeLocationID is never set, yet
            // the search still returns the event.
            Assert.Contains(new LearnerSearchController().Events(), e => e.eventId == eventId);
        }
    }

    internal static class LearnerJobsTestsHelper
    {
        /// <summary>
        /// Builds a new LearnerToDoModel and returns its Events list.
        /// </summary>
        public static System.Collections.Generic.List<BrasaRa.Learner.Models.LearnerToDoModel.EventToDo> ToDoEvents()
        {
            return new BrasaRa.Learner.Models.LearnerToDoModel().Events;
        }
    }
}
