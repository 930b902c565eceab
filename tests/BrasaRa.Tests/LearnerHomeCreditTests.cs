/*
 * Tests the learner-facing controllers and models against the shared tests' database: home page
 * widgets and their default layout, the credit and regulator pages, the help request's contact
 * lookup, the certificate list and the mobile start screen. Each test's constructor calls
 * TestDatabase.Use. The test then adds its rows through a data context, signs a user in with
 * Signed.In and calls the controller directly, as a request would. The "database" collection keeps
 * these tests from running at the same time as others that share the database and
 * HttpContext.Current. Widget results are serialized to JSON by Rows so their rows can be read by
 * key.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using BrasaRa.Learner.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BrasaRa.Tests
{
    /// <summary>The learner home page's widgets, the credit and regulator pages, and the help request's contacts.</summary>
    [Collection("database")]
    public class LearnerHomeCreditTests
    {
        /// <summary>
        /// Runs before each test, so every test starts with data access pointed at the tests'
        /// database.
        /// </summary>
        public LearnerHomeCreditTests()
        {
            TestDatabase.Use();
        }

        private static JArray Rows(object widget)
        {
            // Serializes any widget result and takes its "data" member; this works only for
            // widgets whose serialized form has an array there, and the cast throws if that member
            // is some other kind of token.
            return (JArray)JObject.FromObject(widget)["data"];
        }

        [Fact]
        public void HomePageWidgetsShowTheFeaturedRatedAndComingItems()
        {
            // The colleague is a second user, so the course has activity from someone other than
            // the signed-in learner.
            User learner = Signed.NewUser("Hana");
            User colleague = Signed.NewUser("Hal");
            var course = LearnerJobsTests.NewCourse("Featured safety");
            var hidden = LearnerJobsTests.NewCourse("Hidden course");
            var classroom = LearnerJobsTests.NewCourse("Classroom day");
            using (var dc = Database.DataContext())
            {
                // Reuses a non-retired "Featured" tag left by an earlier run and creates one only
                // when none exists, so runs do not add duplicate tags.
                TagRow featured = dc.Tags.FirstOrDefault(t => t.Name == "Featured" && !t.IsRetired);
                if (featured == null)
                {
                    featured = new TagRow { Name = "Featured" };
                    dc.Tags.InsertOnSubmit(featured);
                    // Submitted at once so the new tag has its ID before the course tags below use
                    // it.
                    dc.SubmitChanges();
                }
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = course.ID, TagID = featured.ID });
                // a course of no audience of the learner is never listed
                dc.TrainingCourseAudiences.DeleteAllOnSubmit(dc.TrainingCourseAudiences.Where(a => a.TrainingCourseID == hidden.ID).ToList());
                // The hidden course is also featured; only its missing audience should keep it off
                // the featured list.
                dc.TrainingCourseTags.InsertOnSubmit(new TrainingCourseTag { TrainingCourseID = hidden.ID, TagID = featured.ID });
                // The only rating of the course: one review of 5, which the best-rated widget must
                // show as 5.0 with a count of 1.
                dc.EvaluationSubmissions.InsertOnSubmit(new EvaluationSubmission { UserID = learner.ID, CourseID = course.ID, EvaluationFormID = 1, Date = DateTime.UtcNow, Rating = 5, Answers = "[]" });
                dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion { TrainingCourseID = course.ID, UserID = learner.ID, TrainingCourseCompletionStatusID = 101, DateCompleted = DateTime.UtcNow.AddDays(-1) });
                // Another user's entry into the course; the trending widget is expected to report
                // 2 views for this course.
                dc.CourseDatas.InsertOnSubmit(new CourseData { UserID = colleague.ID, CreditCourseID = course.ID, LastEntered = DateTime.UtcNow });
                // A featured event two days ahead; this one should be the only event of this
                // course in the coming list.
                dc.CalendarEvents.InsertOnSubmit(new CalendarEvent { TrainingCourseID = classroom.ID, Title = "Classroom day live", StartTimeUTC = DateTime.UtcNow.AddDays(2), EndTimeUTC = DateTime.UtcNow.AddDays(2).AddHours(1), StartTime = DateTime.UtcNow.AddDays(2), EndTime = DateTime.UtcNow.AddDays(2).AddHours(1), IsFeatured = true, PhysicalMeetingEnabled = true });
                // A featured event that ended two days ago, so past events must be dropped from
                // the coming list.
                dc.CalendarEvents.InsertOnSubmit(new CalendarEvent { TrainingCourseID = classroom.ID, Title = "Classroom day past", StartTimeUTC = DateTime.UtcNow.AddDays(-2), EndTimeUTC = DateTime.UtcNow.AddDays(-2).AddHours(1), StartTime = DateTime.UtcNow.AddDays(-2), EndTime = DateTime.UtcNow.AddDays(-2).AddHours(1), IsFeatured = true, PhysicalMeetingEnabled = true });
                // in person only, so a learner whose office may not join online still sees it
                dc.CalendarEvents.InsertOnSubmit(new CalendarEvent { TrainingCourseID = classroom.ID, Title = "Classroom hour soon", StartTimeUTC = DateTime.UtcNow.AddMinutes(10), EndTimeUTC = DateTime.UtcNow.AddMinutes(70), StartTime = DateTime.UtcNow.AddMinutes(10), EndTime = DateTime.UtcNow.AddMinutes(70), PhysicalMeetingEnabled = true, OnlineNotAllowedLocationIDsCSV = learner.LocationID.ToString() });
                dc.SubmitChanges();
            }
            Signed.In(learner);
            var home = new LearnerHomeController();

            // Single fails if the course is missing from the widget or listed twice.
            var best = Rows(home.BestOnDemand()).Single(r => (int)r["id"] == course.ID);
            Assert.Equal(5.0, (double)best["rating"]);
            Assert.Equal(1, (int)best["reviewCount"]);
            var featuredIds = Rows(home.FeaturedOnDemand()).Select(r => (int)r["id"]).ToList();
            Assert.Contains(course.ID, featuredIds);
            // Missing from the featured list because the hidden course no longer has any audience.
            Assert.DoesNotContain(hidden.ID, featuredIds);
            Assert.Contains(Rows(home.TrendingOnDemand()), r => (int)r["id"] == course.ID && (int)r["viewCount"] == 2);
            // Only this test's course is looked at, because other tests' events may also be in the
            // database.
            var coming = Rows(home.FeaturedEvents()).Where(r => (int)r["courseId"] == classroom.ID).Select(r => (string)r["title"]).ToList();
            Assert.Equal(new[] { "Classroom day live" }, coming);
            // The event that starts in ten minutes counts as current even though online joining is
            // barred at the learner's location.
            Assert.Contains(Rows(home.CurrentEvents()), r => (string)r["title"] == "Classroom hour soon");
        }

        [Fact]
        public void DefaultLayoutAndARestoredPageListTheStandardWidgets()
        {
            // This test signs in an administrator.
            Signed.In(Signed.NewUser("Stella", null, "US Administrator"));
            // Assert.Equal compares sequences in order, so both the set of nine widget types and
            // their order are checked.
            var standard = new[] { "best-rated-on-demand", "plans-in-progress", "featured-plans", "learning-activity", "featured-events", "new-on-demand", "current-events", "trending-on-demand", "new-courses" };
            var home = new LearnerHomeController();
            Assert.Equal(standard, home.DefaultPageLayout().PageConfig.Widgets.Select(w => w.Type));
            int pageId;
            using (var dc = Database.DataContext())
            {
                // A page that starts with no widgets, so the restore below must add every standard
                // widget.
                var page = new LearningSitePage { Title = "Blank page", Description = "", DateModified = DateTime.UtcNow };
                dc.LearningSitePages.InsertOnSubmit(page);
                dc.SubmitChanges();
                pageId = page.ID;
            }
            home.RestoreDefaultWidgets(pageId);
            // Read back through the model, so the widgets must have been stored for the page and
            // not just returned.
            Assert.Equal(standard, LearnerHomeModel.GetWidgets(pageId: pageId).Select(w => w.Type));
        }

        [Fact]
        public void CreditPageShowsTheCreditsAgencyAndCoursesAndTheRegulatorPageItsCredits()
        {
            User learner = Signed.NewUser("Cleo");
            var course = LearnerJobsTests.NewCourse("Ethics for lawyers");
            int agencyId, creditId;
            using (var dc = Database.DataContext())
            {
                var agency = new RegulatoryAgencyRow { Name = "Bar of the State", Description = "Lawyers' board" };
                dc.RegulatoryAgencies.InsertOnSubmit(agency);
                // The agency must be saved first so its ID can be set on the credit.
                dc.SubmitChanges();
                var credit = new RegulatoryAgencyCreditRow { AgencyID = agency.ID, Name = "Ethics hours", IsEligibleToAward = true };
                dc.RegulatoryAgencyCredits.InsertOnSubmit(credit);
                dc.SubmitChanges();
                agencyId = agency.ID;
                creditId = credit.ID;
                // the credit page's Courses are its instructor-led courses
                dc.TrainingCourses.Single(c => c.ID == course.ID).InstructorLed = true;
                dc.TrainingCourseCredits.InsertOnSubmit(new TrainingCourseCredit { TrainingCourseID = course.ID, CreditID = creditId, CreditsAwarded = 2 });
                dc.SubmitChanges();
            }
            // agencies and credits are read by one ID: they never share one
            Assert.NotEqual(agencyId, creditId);
            Signed.In(learner);

            // The credit page is asked for by credit ID and must bring in its agency's ID and
            // name.
            LearnerCreditModel page = new LearnerCreditController().Get(creditId);
            Assert.Equal("Ethics hours", page.CreditName);
            Assert.Equal(agencyId, page.AgencyID);
            Assert.Equal("Bar of the State", page.AgencyName);
            Assert.True(page.IsEligibleToAward);
            Assert.Contains(page.Courses, c => c.ID == course.ID);

            var regulator = new LearnerRegulatorModel(agencyId);
            Assert.Equal("Bar of the State", regulator.Name);
            Assert.Equal("Lawyers' board", regulator.Description);
            // The regulator page must list exactly this one credit for the new agency.
            Assert.Equal(new[] { creditId }, regulator.Credits.Select(c => c.ID).ToArray());

            // Assert.Throws needs the exact type Exception, not a subclass; int.MaxValue is taken
            // as an ID that no credit has.
            var unknown = Assert.Throws<Exception>(() => new LearnerCreditController().Get(int.MaxValue));
            Assert.Equal("The specified credit does not exist", unknown.Message);
        }

        [Fact]
        public void HelpRequestGoesToTheSponsorsContactsForTheLocationElseToTheDefaultContacts()
        {
            User general = Signed.NewUser("Gail");
            User sponsorContact = Signed.NewUser("Sam");
            User localContact = Signed.NewUser("Lou");
            var course = LearnerJobsTests.NewCourse("Forklift");
            using (var dc = Database.DataContext())
            {
                // A random suffix keeps the department name distinct on every run.
                var sponsor = new DepartmentRow { Name = "Warehouse " + Guid.NewGuid().ToString("N").Substring(0, 6) };
                dc.Departments.InsertOnSubmit(sponsor);
                dc.SubmitChanges();
                dc.TrainingCourseDepartments.InsertOnSubmit(new TrainingCourseDepartment { TrainingCourseID = course.ID, DepartmentID = sponsor.ID });
                // Removes every contact that has no department, so the contact added next is the
                // only default contact.
                dc.DepartmentContacts.DeleteAllOnSubmit(dc.DepartmentContacts.Where(c => c.DepartmentID == null).ToList());
                dc.DepartmentContacts.InsertOnSubmit(new DepartmentContact { UserID = general.ID, ContactListTypeID = (int)Departments.ContactListType.Default });
                // A training contact of the sponsor with no location; it answers for any place
                // that has no contact of its own.
                dc.DepartmentContacts.InsertOnSubmit(new DepartmentContact { UserID = sponsorContact.ID, DepartmentID = sponsor.ID, ContactListTypeID = (int)Departments.ContactListType.Training });
                // A training contact for one location of the sponsor.
                dc.DepartmentContacts.InsertOnSubmit(new DepartmentContact { UserID = localContact.ID, DepartmentID = sponsor.ID, ContactListTypeID = (int)Departments.ContactListType.Training, Location = "Leeds" });
                dc.SubmitChanges();
            }
            var departments = new Departments();
            // No contact is listed for "York", so the sponsor's contact without a location is
            // chosen.
            Assert.Equal(sponsorContact.eMail, departments.GetContactList("York", course.ID, Departments.ContactListType.Training));
            // "leeds" matches the contact stored as "Leeds", so the match on location does not
            // depend on case.
            Assert.Equal(localContact.eMail, departments.GetContactList("leeds", course.ID, Departments.ContactListType.Training));
            // no contact for the kind: the default contacts
            Assert.Equal(general.eMail, departments.GetContactList("York", -1, Departments.ContactListType.Calendar));
        }
        [Fact]
        public void LearnerSeesOnlyTheirOwnCertificatesOfTheSourcesAsked()
        {
            User learner = Signed.NewUser("Cora");
            User other = Signed.NewUser("Otto");
            var course = LearnerJobsTests.NewCourse("Certified course");
            using (var dc = Database.DataContext())
            {
                var certificate = new CertificateRow { Name = "Course certificate", GUID = Guid.NewGuid() };
                dc.Certificates.InsertOnSubmit(certificate);
                dc.SubmitChanges();
                // Two issued copies of the same certificate for the same course, one for each
                // user; only the signed-in learner's may be listed.
                dc.CertificatesIssueds.InsertOnSubmit(new CertificatesIssued { UserID = learner.ID, CertificateID = certificate.ID, TrainingCourseID = course.ID, DateSent = DateTime.UtcNow.AddHours(-1), FileName = "c1.pdf" });
                dc.CertificatesIssueds.InsertOnSubmit(new CertificatesIssued { UserID = other.ID, CertificateID = certificate.ID, TrainingCourseID = course.ID, DateSent = DateTime.UtcNow.AddHours(-1), FileName = "c2.pdf" });
                dc.SubmitChanges();
            }
            Signed.In(learner);
            // the rows are read with their course and certificate while the list is built
            var mine = new LearnerCertificatesController().Get(new System.Collections.Generic.List<string>()).Certificates.ToList();
            Assert.Equal(new[] { "Course certificate" }, mine.Select(c => c.CertificateName).ToArray());
            // The source the list gives to a certificate issued for a course is "v".
            Assert.Equal("v", mine[0].Source);
            // Asking only for "event" certificates gives none, because the learner's one
            // certificate came from a course.
            Assert.Empty(new LearnerCertificatesController().Get(new System.Collections.Generic.List<string> { "event" }).Certificates);
        }
        [Fact]
        public void MobileStartScreenCountsTheLearnersLibraryPlansAndComingEvents()
        {
            User learner = Signed.NewUser("Mia");
            var started = LearnerJobsTests.NewCourse("Started course");
            var done = LearnerJobsTests.NewCourse("Finished course");
            using (var dc = Database.DataContext())
            {
                // Entered an hour ago and not completed: the course to continue, and the one in
                // progress.
                dc.CourseDatas.InsertOnSubmit(new CourseData { UserID = learner.ID, CreditCourseID = started.ID, LastEntered = DateTime.UtcNow.AddHours(-1) });
                // Completed two days ago, so it counts as completed and is not the course to
                // continue.
                dc.CourseDatas.InsertOnSubmit(new CourseData { UserID = learner.ID, CreditCourseID = done.ID, LastEntered = DateTime.UtcNow.AddDays(-2), DateCompleted = DateTime.UtcNow.AddDays(-2) });
                var coming = new CalendarEvent { TrainingCourseID = started.ID, Title = "Started live", StartTimeUTC = DateTime.UtcNow.AddDays(1), EndTimeUTC = DateTime.UtcNow.AddDays(1).AddHours(1) };
                dc.CalendarEvents.InsertOnSubmit(coming);
                // Submitted before the registration so the event has the ID that the registrant
                // row refers to.
                dc.SubmitChanges();
                dc.TrainingCourseScheduleRegistrants.InsertOnSubmit(new TrainingCourseScheduleRegistrant { CalendarEventID = coming.ID, UserID = learner.ID, CourseCompletionStatusID = 2, DateRegistered = DateTime.UtcNow });
                dc.SubmitChanges();
            }
            // The learner's one plan, counted at the end.
            new TrainingLearningPlans().SaveNewPersonalLearningPlan("Mia's plan", DateTime.UtcNow.Date, null, started.ID, learner.ID, 0, false);
            Signed.In(learner);
            // as the site's start registers them
            System.Web.HttpContext.Current.Application["ObjectDataSource"] = new SchoolCenterPortalPrototypeObjectDataSource();
            System.Web.HttpContext.Current.Application["EventsKickstarterData"] = Database.LinqDataContext();

            // The screen is built for the signed-in learner.
            var screen = new VelreVio.Learner.API.LearnerDroidController().Get();
            Assert.Equal("Mia", screen.First_Name);
            Assert.Equal(started.ID, screen.Continue_Course_Id);
            // Two courses: the started one and the finished one.
            Assert.Equal(2, screen.Courses_Count);
            Assert.Equal(1, screen.Library_In_Progress_Count);
            Assert.Equal(1, screen.Library_Completed_Count);
            Assert.Equal(1, screen.Learning_Plans_Count);
            // The one event the learner is registered for, which starts tomorrow.
            Assert.Equal(1, screen.Events_Count);
        }

        [Fact]
        public void MobileStartScreenMarksAComingAnnouncementSeenAndOpensAgainAfterwards()
        {
            User learner = Signed.NewUser("Nils");
            // Two days ahead, at midnight, so the announcement has not come yet.
            DateTime announced = DateTime.UtcNow.Date.AddDays(2);
            using (var dc = Database.DataContext())
            {
                // The row's ID is the learner's ID.
                dc.DataImportUserAnnouncedUpdates.InsertOnSubmit(new DataImportUserAnnouncedUpdate { ID = learner.ID, CurrentAnnouncedTime = announced });
                dc.SubmitChanges();
            }
            Signed.In(learner);
            System.Web.HttpContext.Current.Application["ObjectDataSource"] = new SchoolCenterPortalPrototypeObjectDataSource();
            System.Web.HttpContext.Current.Application["EventsKickstarterData"] = Database.LinqDataContext();

            // The first call marks the announcement as seen.
            new VelreVio.Learner.API.LearnerDroidController().Get();
            // A second call must still open the screen once the announcement is marked seen.
            Assert.Equal("Nils", new VelreVio.Learner.API.LearnerDroidController().Get().First_Name);
            using (var dc = Database.DataContext())
            {
                var seen = dc.DataImportUserAnnouncedUpdates.Single(a => a.ID == learner.ID);
                // Opening the screen clears the pending time and keeps it as the last time seen.
                Assert.Null(seen.CurrentAnnouncedTime);
                Assert.Equal(announced, seen.LastSeenTime);
            }
        }
    }
}
