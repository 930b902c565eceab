using System;
using System.Linq;
using BrasaRa.DataObjects;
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
                dc.SubmitChanges();
                var room = new TrainingRoom { Name = "Room 1", CompanyLocationID = office.ID };
                dc.TrainingRooms.InsertOnSubmit(room);
                dc.SubmitChanges();
                var live = new CalendarEvent { TrainingCourseID = course.ID, Title = "Workshop", Description = "Bring a laptop", StartTime = start, EndTime = start.AddHours(2), StartTimeUTC = start, EndTimeUTC = start.AddHours(2), PhysicalMeetingEnabled = true, SeatingCapacity = 1, CoordinatorUserID = coordinator.ID, TrainingRoomID = room.ID, CalendarEventContactTypeID = role.ID };
                var cancelled = new CalendarEvent { TrainingCourseID = course.ID, Title = "Cancelled", Description = "", StartTime = start, EndTime = start.AddHours(1), StartTimeUTC = start, EndTimeUTC = start.AddHours(1), Cancelled = true, TrainingRoomID = room.ID, CalendarEventContactTypeID = role.ID };
                dc.CalendarEvents.InsertOnSubmit(live);
                dc.CalendarEvents.InsertOnSubmit(cancelled);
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
            var events = model.Days.SelectMany(d => d.Events).ToList();
            var workshop = events.Single(e => e.ID == eventId);
            Assert.True(workshop.IsRegistered);
            Assert.True(workshop.IsFull);
            Assert.Equal("#00ff00", workshop.SponsorColorCodes.Single());
            Assert.DoesNotContain(events, e => e.ID == cancelledId);
            Assert.Contains(model.SponsorFilters, f => f.ID == sponsorId);

            var searched = new LearnerEventsController().Get(searchText: "nothing like this").Days.SelectMany(d => d.Events);
            Assert.Empty(searched);
            Assert.Contains(LearnerJobsTestsHelper.ToDoEvents(), e => e.CalendarEventId == eventId);
        }
    }

    internal static class LearnerJobsTestsHelper
    {
        public static System.Collections.Generic.List<BrasaRa.Learner.Models.LearnerToDoModel.EventToDo> ToDoEvents()
        {
            return new BrasaRa.Learner.Models.LearnerToDoModel().Events;
        }
    }
}
