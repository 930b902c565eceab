/*
 * Drives the learner's landing pages, the learner search and two manager endpoints through their
 * controllers. Each test seeds rows straight through a DataContext, signs a user in with Signed,
 * and reads the controller's model back. Courses come from the local NewCourse helper, which links
 * each one to an audience. Results are matched by the ids captured while seeding.
 */
using System;
using System.Linq;
using System.Security;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using BrasaRa.Manager.API;
using Xunit;

namespace BrasaRa.Tests
{
    /// <summary>
    /// The learner's landing pages (audience, credit, sponsor, tag), the learner search, and the manager's settings and plans
    /// download, through their controllers.
    /// </summary>
    [Collection("database")]
    public class LandingPagesTests
    {
        public LandingPagesTests()
        {
            TestDatabase.Use();
        }

        /// <summary>
        /// Inserts an active course linked to one audience. The first SubmitChanges assigns
        /// course.ID, which the audience link needs. ELearningContent is the opposite of
        /// instructorLed, so each course is either classroom or online. Number is random, from 100
        /// to 998.
        /// </summary>
        private static DataObjects.Entities.TrainingCourse NewCourse(DataContext dc, string title, bool instructorLed, int audienceId)
        {
            var course = new DataObjects.Entities.TrainingCourse { Prefix = "L", Number = new Random().Next(100, 999), Title = title, Description = "", IsActive = true, InstructorLed = instructorLed, ELearningContent = !instructorLed, DateCreated = DateTime.UtcNow, DateEdited = DateTime.UtcNow };
            dc.TrainingCourses.InsertOnSubmit(course);
            dc.SubmitChanges();
            dc.TrainingCourseAudiences.InsertOnSubmit(new TrainingCourseAudience { TrainingCourseID = course.ID, AudienceID = audienceId });
            dc.SubmitChanges();
            return course;
        }

        [Fact]
        public void AudienceAndCreditPagesListInstructorLedCoursesAsCoursesAndELearningAsVideos()
        {
            User learner = Signed.NewUser("Ines");
            var config = new SystemConfiguration();
            int audienceId, creditId, classroomId, onlineId;
            using (var dc = Database.DataContext())
            {
                var audience = new AudienceRow { Name = "Drivers", Description = "Drive at work" };
                dc.Audiences.InsertOnSubmit(audience);
                var credit = new RegulatoryAgencyCreditRow { Name = "Road hours" };
                dc.RegulatoryAgencyCredits.InsertOnSubmit(credit);
                dc.SubmitChanges();
                audienceId = audience.ID;
                creditId = credit.ID;
                // The learner joins the audience whose page is read below.
                dc.UserAudiences.InsertOnSubmit(new UserAudience { UserID = learner.ID, AudienceID = audienceId });
                classroomId = NewCourse(dc, "Road day", true, audienceId).ID;
                onlineId = NewCourse(dc, "Road online", false, audienceId).ID;
                // Both courses award the same credit, so the credit page has one course of each
                // kind to sort.
                dc.TrainingCourseCredits.InsertOnSubmit(new TrainingCourseCredit { TrainingCourseID = classroomId, CreditID = creditId, CreditsAwarded = 1 });
                dc.TrainingCourseCredits.InsertOnSubmit(new TrainingCourseCredit { TrainingCourseID = onlineId, CreditID = creditId, CreditsAwarded = 1 });
                dc.SubmitChanges();
            }
            Signed.In(learner);
            // videos are courses while the learning site's resources are off
            config.isEnabledLearningSiteResources = false;
            try
            {
                // With resources off, the instructor-led course lands in Courses and the
                // e-learning one in Videos, on both the audience page and the credit page.
                var audiencePage = new LearnerAudienceController().Get(audienceId);
                Assert.Equal(audienceId, audiencePage.ID);
                Assert.Equal(new[] { classroomId }, audiencePage.Courses.Select(c => c.ID).ToArray());
                Assert.Equal(new[] { onlineId }, audiencePage.Videos.Select(c => c.ID).ToArray());

                var creditPage = new LearnerCreditController().Get(creditId);
                Assert.Equal(new[] { classroomId }, creditPage.Courses.Select(c => c.ID).ToArray());
                Assert.Equal(new[] { onlineId }, creditPage.Videos.Select(c => c.ID).ToArray());
            }
            finally
            {
                config.isEnabledLearningSiteResources = false;
            }
        }

        [Fact]
        public void SponsorAndTagPagesAndTheLearnerSearchShowTheSponsoredCourseAndItsComingEvent()
        {
            User learner = Signed.NewUser("Sven");
            User coordinator = Signed.NewUser("Cato");
            int sponsorId, tagId, courseId, eventId;
            // Ten days ahead at 14:00 UTC, so the event is still to come when the search lists it.
            DateTime startUtc = DateTime.UtcNow.Date.AddDays(10).AddHours(14);
            using (var dc = Database.DataContext())
            {
                // A random suffix keeps this sponsor's name apart from departments left behind by
                // earlier tests in the shared database.
                var sponsor = new DepartmentRow { Name = "Fleet " + Guid.NewGuid().ToString("N").Substring(0, 6) };
                dc.Departments.InsertOnSubmit(sponsor);
                var tag = new TagRow { Name = "Driving" };
                dc.Tags.InsertOnSubmit(tag);
                var office = new CompanyLocation { Name = "Depot" };
                dc.CompanyLocations.InsertOnSubmit(office);
                var role = new CalendarEventContactType { ResourceKey = "Coordinator" };
                dc.CalendarEventContactTypes.InsertOnSubmit(role);
                dc.SubmitChanges();
                var room = new TrainingRoom { Name = "Yard", CompanyLocationID = office.ID };
                dc.TrainingRooms.InsertOnSubmit(room);
                // Audience -9999 is passed as it stands; the course is looked up below by sponsor
                // id and tag id.
                courseId = NewCourse(dc, "Truck day", true, -9999).ID;
                dc.TrainingCourseDepartments.InsertOnSubmit(new TrainingCourseDepartment { TrainingCourseID = courseId, DepartmentID = sponsor.ID });
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = courseId, TagID = tag.ID });
                var coming = new CalendarEvent { TrainingCourseID = courseId, Title = "Truck day live", Description = "", StartTime = startUtc, EndTime = startUtc.AddHours(1), StartTimeUTC = startUtc, EndTimeUTC = startUtc.AddHours(1), PhysicalMeetingEnabled = true, CoordinatorUserID = coordinator.ID, TrainingRoomID = room.ID, CalendarEventContactTypeID = role.ID };
                dc.CalendarEvents.InsertOnSubmit(coming);
                dc.SubmitChanges();
                sponsorId = sponsor.ID;
                tagId = tag.ID;
                eventId = coming.ID;
                // The learner's preferred office is the one that holds the event's room.
                learner.PreferredOfficeLocationID = office.ID;
                learner.Save();
            }
            Signed.In(learner);

            Assert.Contains(new LearnerSponsorController().Get(sponsorId).Courses, c => c.ID == courseId);
            Assert.Contains(new LearnerTagController().Get(tagId).Courses, c => c.ID == courseId);
            var found = new LearnerSearchController().Events().Single(e => e.eventId == eventId);
            // The expected date is the UTC start converted into the learner's time zone and
            // formatted as a short month date-time. The location is the name of the room's company
            // location.
            Assert.Equal(DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(learner.ssTimeZone, startUtc)), found.date);
            Assert.Equal("Depot", found.location);
        }

        [Fact]
        public void ManagerKeepsTheirApprovalPoliciesAndOnlyManagersDownloadThePlans()
        {
            User manager = Signed.NewUser("Mona");
            User report = Signed.NewUser("Rolf", manager.ID);
            Signed.In(manager);
            var settings = new ManagerSettingsController();
            var mine = settings.Get();
            mine.CourseApprovalPolicy = "Always";
            mine.EventApprovalPolicy = "Never";
            // The saved policies must come back from a fresh Get.
            settings.Save(mine);
            Assert.Equal("Always", settings.Get().CourseApprovalPolicy);
            Assert.Equal("Never", settings.Get().EventApprovalPolicy);

            // Rolf was created with the manager's id as the second argument. Signed in as Rolf,
            // the plans download is refused with a SecurityException.
            Signed.In(report);
            Assert.Throws<SecurityException>(() => new ManagerPlansController().Download());
        }
    }
}
