/*
 * Drives personal learning plans, the achievements workbook and learner settings through the
 * learner API controllers as a signed-in user. Each change is checked by reading it back through a
 * fresh controller or model, so the assertions see what was saved and not what one instance holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using BrasaRa.Learner.Models;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class LearnerPlansTests
    {
        public LearnerPlansTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void LearnerSavesACourseToANewPersonalPlanAndSeesItsProgress()
        {
            User learner = Signed.NewUser("Paula");
            var first = LearnerJobsTests.NewCourse("Plan course one");
            var second = LearnerJobsTests.NewCourse("Plan course two");
            Signed.In(learner);
            var courseController = new LearnerCourseController();
            // Saving to a new plan returns the learner's plans; the new plan is picked out by name
            // to get its ID.
            var plans = courseController.SaveCourseToNewLearningPlan(first.ID, "My 2026 plan", "", "Dec 31, 2026");
            int planId = plans.Single(p => p.Name == "My 2026 plan").ID;
            courseController.SaveCourseToExistingLearningPlan(planId, second.ID);

            var details = new LearnerPlanController().Get(planId);
            Assert.True(details.IsEnrolled);
            // The plan is expected to hold its courses in the order they were added: the course
            // from the new-plan call first, then the one added to the existing plan.
            Assert.Equal(new[] { first.ID, second.ID }, details.Courses.Select(c => c.ID).ToArray());
            Assert.Equal(0, details.PercentComplete);

            // Completing one of the plan's two courses should give 1 of 2, which is 50 percent;
            // Wait blocks until the asynchronous action has finished.
            courseController.SetCourseAsCompleted(first.ID).Wait();
            Assert.Equal(50, new LearnerPlanController().Get(planId).PercentComplete);
            // The half-done plan is expected under status 2, flagged as personal, and not under
            // status 3.
            var list = new LearnerPlansController().Get(status: 2);
            Assert.Contains(list.LearningPlans, p => p.ID == planId && p.PercentComplete == 50 && p.IsPersonal);
            Assert.DoesNotContain(new LearnerPlansController().Get(status: 3).LearningPlans, p => p.ID == planId);
            // The list of courses that can still be added must leave out a course already in the
            // plan.
            Assert.DoesNotContain(LearnerPlanModel.GetCoursesNotInPlan(planId), c => c.Value == first.ID);

            // another learner may not read it
            Signed.In(Signed.NewUser("Quinn"));
            // Another signed-in learner who asks for the plan with its owner's ID is expected to
            // get a SecurityException.
            Assert.Throws<System.Security.SecurityException>(() => new LearnerPlanController().Get(planId, learner.ID));
        }

        [Fact]
        public void AchievementsWorkbookShowsThePlansOwnDeadline()
        {
            User learner = Signed.NewUser("Uma");
            // The learner's time zone is saved before the export, so the workbook is built with a
            // time zone set.
            learner.TimeZoneID = 1;
            learner.Save();
            var course = LearnerJobsTests.NewCourse("Plan course three");
            new TrainingLearningPlans().SaveNewPersonalLearningPlan("Uma's plan", new DateTime(2026, 1, 5), new DateTime(2027, 12, 31, 23, 59, 59), new[] { course.ID }, learner.ID, 1, false, true, learner.ID);
            Signed.In(learner);

            var export = new LearnerAchievementsController().Download();
            // The download is an xlsx package, which is a zip archive; the first worksheet's XML
            // is read as text.
            using (var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(export.Content.ReadAsByteArrayAsync().Result)))
            using (var reader = new System.IO.StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
            {
                // The deadline is expected in the sheet to the minute, exactly as it was stored.
                Assert.Contains("<t>2027-12-31 23:59</t>", reader.ReadToEnd());
            }
        }

        [Fact]
        public void LearnerSavesSettingsAndAssistants()
        {
            User learner = Signed.NewUser("Saul");
            User assistant = Signed.NewUser("Tina");
            Signed.In(learner);
            // A new learner starts with anonymous mode off.
            var settings = new LearnerSettingsController().Get();
            Assert.False(settings.social_isAnonymous);
            settings.social_isAnonymous = true;
            settings.timeZoneId = 2;
            // The assistants list is replaced by one filter item carrying only the assistant's
            // user ID.
            settings.assistants = new List<DataObjects.SharedModels.FilterItem> { new DataObjects.SharedModels.FilterItem { Id = assistant.ID } };
            new LearnerSettingsController().Save(settings);

            var reread = new LearnerSettingsController().Get();
            Assert.True(reread.social_isAnonymous);
            Assert.Equal(2, reread.timeZoneId);
            Assert.Equal(new[] { assistant.ID }, reread.assistants.Select(a => a.Id).ToArray());
            // A freshly loaded user is expected to resolve time zone ID 2 to the time zone info
            // checked here.
            Assert.Equal("America/Chicago", User.Get(learner.ID, true).ssTimeZone.TimeZoneInfo.Id);
        }
    }
}
