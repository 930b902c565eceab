/*
 * Checks what a manager's search and plans pages offer: courses, the personal plans of the
 * manager's team, and the team members, but no plan or person outside the team. Plan statuses are
 * grouped by year, exported as a spreadsheet and refused to a user who manages nobody. A third
 * test moves the configured first day of the year to check that a plan started today still lands
 * in the current year's group, and it restores the setting afterwards.
 */
using System;
using System.Linq;
using System.Security;
using BrasaRa.DataObjects;
using BrasaRa.Manager.Models;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class ManagerSearchTests
    {
        public ManagerSearchTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void ManagerSearchOffersCoursesTheTeamsPlansAndTheTeamOnly()
        {
            User manager = Signed.NewUser("Nadia");
            User report = Signed.NewUser("Otto", manager.ID);
            User stranger = Signed.NewUser("Pia");
            var course = LearnerJobsTests.NewCourse("Conflict resolution");
            var plans = new TrainingLearningPlans();
            plans.SaveNewPersonalLearningPlan("Otto's growth", null, null, new[] { course.ID }, report.ID, 1, false, true, manager.ID);
            // The stranger's plan is saved for themselves, outside the manager's team, so it must
            // not appear among the manager's plans.
            plans.SaveNewPersonalLearningPlan("Pia's private plan", null, null, new[] { course.ID }, stranger.ID, 1, true, false, stranger.ID);
            Signed.In(manager);

            var found = ManagerSearchModel.Courses(manager.ID).Single(c => c.courseId == course.ID);
            Assert.Equal("Conflict resolution", found.title);
            // The test expects the title to be split into searchable words.
            Assert.Contains("resolution", found.tokens);

            var planData = ManagerSearchModel.Plans(manager.ID);
            var personal = planData.Single(p => p.value == "Otto's growth");
            Assert.Equal("Personal Plan", personal.planType);
            // The learner name joins the first name with the Tester surname that Signed.NewUser
            // gives every user.
            Assert.Equal("Otto Tester", personal.learnerName);
            Assert.DoesNotContain(planData, p => p.value == "Pia's private plan");

            Assert.Equal(new[] { report.ID }, ManagerSearchModel.Users(manager.ID).Select(u => u.userId).ToArray());
            Signed.In(stranger);
            // For a user with no reports, the user list is null rather than empty.
            Assert.Null(ManagerSearchModel.Users(stranger.ID));
        }

        [Fact]
        public void ManagerSeesTheTeamsPlanStatusesAndExportsThem()
        {
            User manager = Signed.NewUser("Quinn");
            User report = Signed.NewUser("Rita", manager.ID);
            User stranger = Signed.NewUser("Saul");
            var course = LearnerJobsTests.NewCourse("Budgeting");
            var plans = new TrainingLearningPlans();
            plans.SaveNewPersonalLearningPlan("Rita's budget plan", null, null, new[] { course.ID }, report.ID, 1, false, true, manager.ID);
            plans.SaveNewPersonalLearningPlan("Saul's plan", null, null, new[] { course.ID }, stranger.ID, 1, true, false, stranger.ID);
            Signed.In(manager);

            var model = new ManagerPlansModel();
            var statuses = model.StatusesForYear.SelectMany(y => y.PlanStatuses).ToList();
            // Single fails if the stranger's plan leaked into the team's statuses.
            var mine = statuses.Single();
            Assert.Equal("Rita's budget plan", mine.LearningPlanName);
            Assert.Equal(report.ID, mine.LearnerID);
            // No completion was recorded, so progress is 0.
            Assert.Equal(0, mine.PercentComplete);

            var export = ManagerPlansModel.Download(manager, 0, -1, -1, "", "");
            // The media type is the Office Open XML spreadsheet type.
            Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", export.Content.Headers.ContentType.MediaType);

            Signed.In(stranger);
            // A user who manages nobody cannot even build the model.
            Assert.Throws<SecurityException>(() => new ManagerPlansModel());
        }

        [Fact]
        public void PlanStartedTodayIsInTheCurrentYearWhenTheYearStartsLaterInTheCalendar()
        {
            var config = new SystemConfiguration();
            DateTime firstDay = config.FirstDayOfYear;
            // the stored start keeps no year of its own; 31 December is still to come this year (except on that day)
            config.FirstDayOfYear = new DateTime(2000, 12, 31);
            try
            {
                User manager = Signed.NewUser("Tove");
                User report = Signed.NewUser("Ulf", manager.ID);
                var course = LearnerJobsTests.NewCourse("Negotiation");
                new TrainingLearningPlans().SaveNewPersonalLearningPlan("Ulf's plan", null, null, new[] { course.ID }, report.ID, 1, false, true, manager.ID);
                Signed.In(manager);

                var years = new ManagerPlansModel().StatusesForYear;
                // years[0] is the group the test expects for the current year.
                Assert.Contains(years[0].PlanStatuses, s => s.LearningPlanName == "Ulf's plan");
            }
            finally
            {
                // The setting is restored in finally, so later tests in the shared database see
                // the original first day even when an assertion fails.
                config.FirstDayOfYear = firstDay;
            }
        }
    }
}
