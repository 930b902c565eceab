/*
 * Checks that the deadline a learner gives when saving a course to a new personal plan appears,
 * with the same day, on both home-page plan widgets. The due day is built in the following year so
 * it lies in the future whenever the test runs. Both widget actions return objects whose plan
 * items sit in a property named data, so the test reads it by reflection and casts the items to
 * PlanProgressItem.
 */
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.Learner.API;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class LearnerOwnPlanDeadlineTests
    {
        public LearnerOwnPlanDeadlineTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void LearnersOwnPlanDueOnADayShowsThatDayOnTheHomeWidgets()
        {
            User learner = Signed.NewUser("Kira");
            var course = LearnerJobsTests.NewCourse("Knots");
            Signed.In(learner);
            string due = "Jan 22, " + (System.DateTime.UtcNow.Year + 1);
            new LearnerCourseController().SaveCourseToNewLearningPlan(course.ID, "Kira's knots", "", due);

            var home = new LearnerHomeController();
            foreach (object widget in new[] { home.PlanProgress(), home.DeadlinePlanProgress() })
            {
                var plans = ((System.Collections.IEnumerable)widget.GetType().GetProperty("data").GetValue(widget)).Cast<Learner.Models.LearnerHomeModel.PlanProgressItem>();
                // StartsWith lets the displayed deadline carry extra text, such as a time, after
                // the day.
                Assert.StartsWith(due, plans.Single(p => p.PlanName == "Kira's knots").Deadline);
            }
        }
    }
}
