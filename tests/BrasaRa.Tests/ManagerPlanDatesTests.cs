/*
 * Checks that the start and deadline dates a manager enters as localized strings come back in the
 * same form on the plan page. One test assigns a group plan to a report, and the other edits the
 * deadline of a personal plan. Signed.In makes the manager the request's user before any
 * controller is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.Manager.API;
using BrasaRa.Manager.Models;
using Xunit;

namespace BrasaRa.Tests
{
    /// <summary>
    /// The shared "database" collection and TestDatabase.Use point every test at one provisioned
    /// database, and xUnit runs the tests of one collection one at a time.
    /// </summary>
    [Collection("database")]
    public class ManagerPlanDatesTests
    {
        public ManagerPlanDatesTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void GroupPlanAssignedWithAStartAndDeadlineShowsThemOnThePlanPage()
        {
            User manager = Signed.NewUser("Gail");
            User report = Signed.NewUser("Hank", manager.ID);
            var group = new TrainingLearningPlan { Name = "Crane safety", Public = true };
            group.Save();
            group.AddTrainingCourse(LearnerJobsTests.NewCourse("Cranes").ID);
            Signed.In(manager);
            // Next year's number builds both the entered and the expected strings, so they always
            // name the same year.
            int year = DateTime.UtcNow.Year + 1;

            new ManagerPlanAssignController().AssignToPlans(new ManagerPlanAssignModel.AssignmentsToSave
            {
                Assignments = new List<ManagerPlanAssignModel.PlanAssignment>
                {
                    new ManagerPlanAssignModel.PlanAssignment { PlanID = group.ID, EmployeeID = report.ID, StartDateStringLocalizedToPlan = "Mar 1, " + year, DeadlineDateStringLocalizedToPlan = "Oct 15, " + year }
                }
            });

            var status = new ManagerPlanController().Get(group.ID).LearnersEnrolled.Single(l => l.LearnerID == report.ID);
            Assert.Equal("Mar 1, " + year, status.StartDateLocalized);
            // Only the deadline is checked with StartsWith, which lets more text follow the date;
            // the start must match exactly.
            Assert.StartsWith("Oct 15, " + year, status.DeadlineDateLocalized);
        }

        [Fact]
        public void EditedDeadlineOfAPersonalPlanShowsOnThePlanPage()
        {
            User manager = Signed.NewUser("Ivan");
            User report = Signed.NewUser("Jana", manager.ID);
            var course = LearnerJobsTests.NewCourse("Hoists");
            Signed.In(manager);
            int year = DateTime.UtcNow.Year + 1;
            // The plan is first saved with a 30 November deadline, so the edit below has a
            // different date to show.
            int planId = new TrainingLearningPlans().SaveNewPersonalLearningPlan("Hoist plan", new DateTime(year, 1, 5), new DateTime(year, 11, 30, 23, 59, 59), new[] { course.ID }, report.ID, 0, false, true, manager.ID);

            new ManagerPlanEditController().UpdatePlan(new ManagerPlanEditModel.PlanToUpdate
            {
                LearnerID = report.ID, ID = planId, Name = "Hoist plan", StartDateStringLocalizedToPlan = "Jan 5, " + year, DeadlineDateStringLocalizedToPlan = "Dec 15, " + year, Courses = new List<int> { course.ID }
            });

            // Seeing Dec 15 on the page shows that the edit replaced the saved deadline.
            Assert.StartsWith("Dec 15, " + year, new ManagerPlanController().Get(planId).LearnerStatusForPersonalPlan.Single().DeadlineDateLocalized);
        }
    }
}
