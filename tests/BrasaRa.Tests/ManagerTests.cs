/*
 * Exercises the manager's views over a two-level team (a manager, a direct report and that
 * report's own report): approvals, employee lists, course progress, credits, schedule and
 * activity. Rows the controllers read are inserted straight through Database.DataContext. Parents
 * are submitted before children, so the children can use the generated IDs. Each test signs in as
 * the manager only after its data exists, and one test checks that a user who manages nobody is
 * refused with SecurityException. TwoLevelsOfReports builds the shared fixture for the shorter
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Manager.API;
using BrasaRa.Manager.Models;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class ManagerTests
    {
        public ManagerTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void ManagerApprovesARequestOfTheirTeamOnly()
        {
            User manager = Signed.NewUser("Maria");
            User report = Signed.NewUser("Rob", manager.ID);
            User stranger = Signed.NewUser("Stan");
            var course = LearnerJobsTests.NewCourse("Leadership");
            // Only this request belongs to someone in the manager's team; the stranger's otherwise
            // identical request is the control.
            var mine = new TrainingApproval { TrainingTypeID = TrainingApproval.TrainingTypes.Online, TrainingCourseID = course.ID, RegistrantUserID = report.ID, ApprovalCode = TrainingApproval.ApprovalCodes.Pending, EmployeeReason = "growth" };
            mine.Save();
            var theirs = new TrainingApproval { TrainingTypeID = TrainingApproval.TrainingTypes.Online, TrainingCourseID = course.ID, RegistrantUserID = stranger.ID, ApprovalCode = TrainingApproval.ApprovalCodes.Pending };
            theirs.Save();

            Signed.In(manager);
            var controller = new ManagerApprovalsController();
            var list = controller.Get();
            // The list holds the report's request alone.
            Assert.Equal(new[] { mine.ID }, list.Approvals.Select(a => a.ID).ToArray());
            Assert.Equal("Leadership", list.Approvals[0].CourseTitle);

            controller.Approve(new[] { mine.ID });
            var reread = new TrainingApproval();
            reread.Retrieve(mine.ID);
            Assert.Equal(TrainingApproval.ApprovalCodes.Approved, reread.ApprovalCode);

            // Approving a request outside the team throws a plain Exception whose message names
            // the missing access, not a SecurityException.
            var ex = Assert.Throws<Exception>(() => controller.Approve(new[] { theirs.ID }));
            Assert.Contains("does not have access", ex.Message);

            Signed.In(stranger);
            // A user with no reports is refused as soon as Get is called.
            Assert.Throws<SecurityException>(() => new ManagerApprovalsController().Get());
        }

        [Fact]
        public void ManagerSeesTheirEmployeesCoursesCreditsAndSchedule()
        {
            User manager = Signed.NewUser("Mona");
            User direct = Signed.NewUser("Dora", manager.ID);
            // The second report's manager is the direct report, which makes them an indirect
            // report of the manager.
            User indirect = Signed.NewUser("Igor", direct.ID);
            var course = LearnerJobsTests.NewCourse("Compliance");
            int creditId;
            using (var dc = Database.DataContext())
            {
                // The two completions carry different status IDs; the assertions below expect only
                // the direct report's row to count as completed.
                dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion { TrainingCourseID = course.ID, UserID = direct.ID, TrainingCourseCompletionStatusID = 101, DateCompleted = DateTime.UtcNow.AddHours(-2) });
                dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion { TrainingCourseID = course.ID, UserID = indirect.ID, TrainingCourseCompletionStatusID = 100, DateCompleted = DateTime.UtcNow.AddHours(-1) });
                var agency = new RegulatoryAgencyRow { Name = "Board" };
                dc.RegulatoryAgencies.InsertOnSubmit(agency);
                // SubmitChanges here gives the agency its ID before the credit row refers to it;
                // the credit and the event below are submitted early for the same reason.
                dc.SubmitChanges();
                var general = new RegulatoryAgencyCreditRow { AgencyID = agency.ID, Name = "General", IsEligibleToAward = true };
                dc.RegulatoryAgencyCredits.InsertOnSubmit(general);
                dc.SubmitChanges();
                creditId = general.ID;
                // The credit total of 3 asserted below comes from this row and the direct report's
                // one completed course.
                dc.TrainingCourseCredits.InsertOnSubmit(new TrainingCourseCredit { TrainingCourseID = course.ID, CreditID = creditId, CreditsAwarded = 3 });
                // The event runs from 15:00 to 16:00 UTC on today's date.
                var ev = new CalendarEvent { TrainingCourseID = course.ID, Title = "Compliance live", StartTimeUTC = DateTime.UtcNow.Date.AddHours(15), EndTimeUTC = DateTime.UtcNow.Date.AddHours(16) };
                dc.CalendarEvents.InsertOnSubmit(ev);
                dc.SubmitChanges();
                dc.TrainingCourseScheduleRegistrants.InsertOnSubmit(new TrainingCourseScheduleRegistrant { CalendarEventID = ev.ID, UserID = direct.ID, CourseCompletionStatusID = 2, DateRegistered = DateTime.UtcNow });
                dc.SubmitChanges();
            }
            Signed.In(manager);
            // IsManager is true here although NewUser was given no roles, so having a report is
            // what counts.
            Assert.True(User.GetCurrentUser(true).IsManager);

            // With -1 as the second argument both levels of reports are listed, and with -3 only
            // the direct one; the other arguments stay fixed.
            var all = new ManagerEmployeesController().Get(1, -1, -1, "").Employees.Select(e => e.ID).ToList();
            Assert.Equal(new[] { direct.ID, indirect.ID }.OrderBy(i => i), all.OrderBy(i => i));
            var directOnly = new ManagerEmployeesController().Get(1, -3, -1, "").Employees.Select(e => e.ID).ToList();
            Assert.Equal(new[] { direct.ID }, directOnly);

            var courses = new ManagerCoursesController().Get().Courses.Single(c => c.ID == course.ID);
            // Both reports have a completion row, so both count as learners, but only one counts
            // as completed.
            Assert.Equal(2, courses.LearnerCount);
            Assert.Equal(1, courses.CompletedCount);
            var oneCourse = new ManagerCourseController().Get(course.ID);
            Assert.True(oneCourse.Learners.Single(l => l.ID == direct.ID).Completed);

            var credit = new ManagerCreditController().Get(creditId);
            // The total is the 3 credits of the single completed course.
            Assert.Equal(3f, credit.Total);
            Assert.Equal(direct.ID, credit.Awards.Single().LearnerID);

            var schedule = new ManagerHomeController().Schedules(0, 1, "", 1, 20, false, "");
            // The direct report's registration for the event must show in the schedule.
            Assert.Contains(schedule.Registrations, r => r.LearnerName.StartsWith("Dora") && r.EventTitle == "Compliance live");
            var activities = new ManagerHomeController().Activities(DateTime.UtcNow.AddDays(-1), DateTime.UtcNow, 0, 0).ToList();
            // Both completions fall within the last day, so both appear as activity for the
            // course.
            Assert.Equal(2, activities.Count(a => a.CourseID == course.ID));
        }

        /// <summary>A direct report who completed a course and their own report who has it incomplete.</summary>
        private static DataObjects.Entities.TrainingCourse TwoLevelsOfReports(out User manager, out User direct, out User indirect)
        {
            manager = Signed.NewUser("Nora");
            direct = Signed.NewUser("Dana", manager.ID);
            indirect = Signed.NewUser("Ivan", direct.ID);
            var course = LearnerJobsTests.NewCourse("Safety");
            using (var dc = Database.DataContext())
            {
                dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion { TrainingCourseID = course.ID, UserID = direct.ID, TrainingCourseCompletionStatusID = 101, DateCompleted = DateTime.UtcNow.AddHours(-2) });
                dc.TrainingCourseCompletions.InsertOnSubmit(new TrainingCourseCompletion { TrainingCourseID = course.ID, UserID = indirect.ID, TrainingCourseCompletionStatusID = 100, DateCompleted = DateTime.UtcNow.AddHours(-1) });
                dc.SubmitChanges();
            }
            // The helper signs in as the manager itself, so callers can go straight to the
            // controllers.
            Signed.In(manager);
            return course;
        }

        [Fact]
        public void OnlyMyDirectReportsListsNoIndirectReportsActivity()
        {
            User manager, direct, indirect;
            var course = TwoLevelsOfReports(out manager, out direct, out indirect);
            // depth 1: "Only My Direct Reports"
            var activities = new ManagerHomeController().Activities(DateTime.UtcNow.AddDays(-1), DateTime.UtcNow, 0, 1).Where(a => a.CourseID == course.ID);
            // Depth 1 drops the indirect report's activity and leaves only the direct report's.
            Assert.Equal(new[] { direct.ID }, activities.Select(a => a.UserID));
        }

        [Fact]
        public void IncompleteLearnerShowsNoCompletionDate()
        {
            User manager, direct, indirect;
            var course = TwoLevelsOfReports(out manager, out direct, out indirect);
            var learners = new ManagerCourseController().Get(course.ID).Learners;
            // The completed row has a date to show, while the incomplete one shows an empty string
            // even though its row has a DateCompleted.
            Assert.NotEqual("", learners.Single(l => l.ID == direct.ID).DateCompletedLocalized);
            Assert.Equal("", learners.Single(l => l.ID == indirect.ID).DateCompletedLocalized);
        }

        [Fact]
        public void TodaysCreditIsInTheCurrentYearWhenTheYearStartsLaterInTheCalendar()
        {
            var config = new SystemConfiguration();
            DateTime firstDay = config.FirstDayOfYear;
            // the stored start keeps no year of its own; 31 December is still to come this year (except on that day)
            config.FirstDayOfYear = new DateTime(2000, 12, 31);
            try
            {
                User manager, direct, indirect;
                var course = TwoLevelsOfReports(out manager, out direct, out indirect);
                // The course's credit row is added after the fixture, so the direct report's
                // completion earns it.
                using (var dc = Database.DataContext())
                {
                    var agency = new RegulatoryAgencyRow { Name = "Yearly board" };
                    dc.RegulatoryAgencies.InsertOnSubmit(agency);
                    dc.SubmitChanges();
                    var credit = new RegulatoryAgencyCreditRow { AgencyID = agency.ID, Name = "Yearly", IsEligibleToAward = true };
                    dc.RegulatoryAgencyCredits.InsertOnSubmit(credit);
                    dc.SubmitChanges();
                    dc.TrainingCourseCredits.InsertOnSubmit(new TrainingCourseCredit { TrainingCourseID = course.ID, CreditID = credit.ID, CreditsAwarded = 1 });
                    dc.SubmitChanges();
                }
                var years = new ManagerCreditsController().Get().CreditsByYear;
                // years[0] is expected to be the current credit year, holding the credit earned
                // two hours ago.
                Assert.Contains(years[0].CreditsForYear, c => c.LearnerID == direct.ID);
            }
            finally
            {
                // The original first day is restored even if the assertion fails.
                config.FirstDayOfYear = firstDay;
            }
        }
    }
}
