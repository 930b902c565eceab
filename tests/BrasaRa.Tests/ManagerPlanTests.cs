/*
 * Tests the manager plan controllers against the tests' database: changing the courses of a
 * report's personal plan, who may change it, removing a group plan enrolment, renaming with a
 * change notice, changes to copies of a plan, the plan list by year, the two workbook exports, and
 * the proposed name and preview of a new plan. Plans are set up through TrainingLearningPlans or
 * ManagerPlanCreateController, then the manager is signed in with Signed.In before the controller
 * under test is called. Permission checks depend on who created a plan, so several tests store the
 * creating manager's ID. The workbook tests open the exported xlsx as a zip and read the first
 * sheet's XML.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.Manager.API;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class ManagerPlanTests
    {
        public ManagerPlanTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void ManagerEditsTheCoursesOfAPersonalPlanOfTheirReportAndRemovesAGroupPlanEnrolment()
        {
            User manager = Signed.NewUser("Milo");
            User report = Signed.NewUser("Rita", manager.ID);
            var first = LearnerJobsTests.NewCourse("Onboarding 1");
            var second = LearnerJobsTests.NewCourse("Onboarding 2");
            // the manager builds a personal plan for the report
            var plans = new TrainingLearningPlans();
            // This overload returns the enrolment's ID; the plan ID is looked up through that
            // enrolment below.
            int enrolmentId = plans.SaveNewPersonalLearningPlan("Rita's onboarding", DateTime.UtcNow.Date, null, first.ID, report.ID, 0, false);
            int planId;
            using (var dc = Database.DataContext())
            {
                planId = dc.LearningPlanEnrolledUsers.Single(e => e.ID == enrolmentId).LearningPlanID;
                var row = dc.LearningPlans.Single(p => p.ID == planId);
                // Recorded as made by the manager, because changes are allowed only to the plan's
                // creator.
                row.UserIDCreatedBy = manager.ID;
                row.CreatedByManager = true;
                dc.SubmitChanges();
            }
            Signed.In(manager);
            var controller = new ManagerPlanController();
            // The controller returns objects without a shared type, so each one's "id" property is
            // read by reflection.
            var notInPlan = controller.GetCoursesNotInPlan(planId).Select(o => (int)o.GetType().GetProperty("id").GetValue(o)).ToList();
            Assert.DoesNotContain(first.ID, notInPlan);
            Assert.Contains(second.ID, notInPlan);
            controller.AddCourse(planId, second.ID);
            var model = controller.Get(planId);
            Assert.True(model.CanEdit);
            // The courses come back in the order they were added: the first course, then the
            // second.
            Assert.Equal(new[] { first.ID, second.ID }, model.RequiredCourses.Select(c => c.ID).ToArray());
            // The report is enrolled and, with nothing done yet, at 0 percent.
            Assert.Contains(model.LearnerStatusForPersonalPlan, l => l.LearnerID == report.ID && l.IsEnrolled && l.PercentComplete == 0);

            controller.DropCourse(planId, first.ID);
            Assert.Equal(new[] { second.ID }, controller.Get(planId).RequiredCourses.Select(c => c.ID).ToArray());

            // someone who did not create the plan may not change it
            Signed.In(Signed.NewUser("Other", null, "SS Administrator"));
            Assert.Throws<System.Security.SecurityException>(() => new ManagerPlanController().AddCourse(planId, first.ID));

            // a group plan: the manager removes the report's enrolment
            var group = new TrainingLearningPlan { Name = "Safety", Public = true };
            group.Save();
            group.AddTrainingCourse(first.ID);
            // The enrolment is recorded as made by the manager, which lets that manager remove it.
            new TrainingLearningPlanEnrolledUser(group, report.ID) { CreatedByManager = true, UserIDCreatedBy = manager.ID }.Save();
            Signed.In(manager);
            controller.RemoveUser(new ManagerPlanController.RemoveUserParams { PlanID = group.ID, LearnerID = report.ID });
            // Retrieve gives false when no enrolment row is found for the user and plan.
            Assert.False(new TrainingLearningPlanEnrolledUser(group, report.ID).Retrieve());
        }

        [Fact]
        public void ManagerRenamesAPersonalPlanChangesItsCoursesAndQueuesTheLearnersNotice()
        {
            User manager = Signed.NewUser("Nina");
            User report = Signed.NewUser("Otto", manager.ID);
            var first = LearnerJobsTests.NewCourse("Edit 1");
            var second = LearnerJobsTests.NewCourse("Edit 2");
            Signed.In(manager);
            // This overload takes an array of courses and the creating manager's ID, and its
            // result is used as the plan's ID.
            int planId = new TrainingLearningPlans().SaveNewPersonalLearningPlan("Q3 plan", DateTime.UtcNow.Date, null, new[] { first.ID }, report.ID, 0, false, true, manager.ID);

            var editor = new ManagerPlanEditController();
            // Renames the plan and replaces its one course with the second course.
            var review = editor.UpdatePlan(new Manager.Models.ManagerPlanEditModel.PlanToUpdate { LearnerID = report.ID, ID = planId, Name = "Q3 onboarding", Courses = new System.Collections.Generic.List<int> { second.ID } });
            Assert.True(review.NameChanged);
            Assert.True(review.CoursesChanged);
            // The change summary keeps the old name for the notice built below.
            Assert.Equal("Q3 plan", review.ChangeSummary.PreviousName);

            var plan = new TrainingLearningPlan();
            plan.Retrieve(planId);
            Assert.Equal("Q3 onboarding", plan.Name);
            // The courses are read from the first table of the returned data set, one row per
            // course.
            Assert.Equal(new[] { second.ID }, plan.RetrieveTrainingCourses().Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r["TrainingCourseID"].ToInt()).ToArray());

            // The preview is built from the summary of the change just made, and goes only to the
            // report.
            var preview = editor.GetUpdateNotificationPreview(new Manager.Models.ManagerPlanEditModel.UpdateNotificationInfo { ManagerID = manager.ID, PlanID = planId, ChangeSummary = review.ChangeSummary });
            var recipient = preview.Recipients.Single();
            Assert.Equal(report.ID, recipient.UserID);
            editor.SendNotifications(preview);
            using (var dc = Database.DataContext())
            {
                // A null DateSent means the notice is queued but not yet sent.
                Assert.True(dc.NotificationQueue.Any(n => n.RecipientUserID == report.ID && n.DateSent == null));
            }
        }

        [Fact]
        public void ManagersChangeToTheCopiesOfAPlanLeavesAnotherManagersPlanAsItWas()
        {
            User manager = Signed.NewUser("Fred");
            User report = Signed.NewUser("Gina", manager.ID);
            User otherManager = Signed.NewUser("Hugo");
            User otherReport = Signed.NewUser("Ines", otherManager.ID);
            var first = LearnerJobsTests.NewCourse("Copies 1");
            var second = LearnerJobsTests.NewCourse("Copies 2");
            var plans = new TrainingLearningPlans();
            int mine = plans.SaveNewPersonalLearningPlan("Q1 plan", DateTime.UtcNow.Date, null, new[] { first.ID }, report.ID, 0, false, true, manager.ID);
            // Another manager's plan with the same name and courses, for their own report.
            int theirs = plans.SaveNewPersonalLearningPlan("Q1 plan", DateTime.UtcNow.Date, null, new[] { first.ID }, otherReport.ID, 0, false, true, otherManager.ID);
            Signed.In(manager);

            // ThrowsAny accepts any exception type: listing another manager's plan as a copy to
            // change must fail.
            Assert.ThrowsAny<Exception>(() => new ManagerPlanEditController().DuplicateChanges(new Manager.Models.ManagerPlanEditModel.DuplicateUpdates { ID = mine, Name = "Q1 onboarding", Courses = new System.Collections.Generic.List<int> { second.ID }, DuplicatePlans = new System.Collections.Generic.List<int> { theirs } }));
            var plan = new TrainingLearningPlan();
            plan.Retrieve(theirs);
            // The other manager's plan keeps its name and its single first course.
            Assert.Equal("Q1 plan", plan.Name);
            Assert.Equal(new[] { first.ID }, plan.RetrieveTrainingCourses().Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r["TrainingCourseID"].ToInt()).ToArray());
        }

        [Fact]
        public void ManagerPlansListThePlansStartedWhenAReportHasAPlanStartingNextYear()
        {
            User manager = Signed.NewUser("Vera");
            User report = Signed.NewUser("Walt", manager.ID);
            var course = LearnerJobsTests.NewCourse("Forklift");
            var plans = new TrainingLearningPlans();
            plans.SaveNewPersonalLearningPlan("Walt's current plan", DateTime.UtcNow.Date, null, new[] { course.ID }, report.ID, 0, false, true, manager.ID);
            // Starts in early January of next year, so it is not yet under way.
            plans.SaveNewPersonalLearningPlan("Walt's next plan", new DateTime(DateTime.UtcNow.Year + 1, 1, 5), null, new[] { course.ID }, report.ID, 0, false, true, manager.ID);
            Signed.In(manager);

            var model = new ManagerPlansController().Get();
            // Only the plan already under way is listed, across all years shown.
            Assert.Equal(new[] { "Walt's current plan" }, model.StatusesForYear.SelectMany(y => y.PlanStatuses).Select(p => p.LearningPlanName).ToArray());
        }

        [Fact]
        public void PlansWorkbookShowsThePlansOwnStartAndDeadline()
        {
            User manager = Signed.NewUser("Xena");
            // The manager has a time zone of their own, which the export must not apply to the
            // plan's times.
            manager.TimeZoneID = 1;
            manager.Save();
            User report = Signed.NewUser("Yuri", manager.ID);
            var course = LearnerJobsTests.NewCourse("Rigging");
            // The plan starts at midnight and ends at 23:59:59; the workbook must show these times
            // as stored, to the minute.
            new TrainingLearningPlans().SaveNewPersonalLearningPlan("Yuri's plan", new DateTime(2026, 1, 5), new DateTime(2026, 3, 31, 23, 59, 59), new[] { course.ID }, report.ID, 1, false, true, manager.ID);
            Signed.In(manager);

            var export = new ManagerPlansController().Download();
            // An xlsx file is a zip archive; the first sheet's XML is read as plain text.
            using (var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(export.Content.ReadAsByteArrayAsync().Result)))
            using (var reader = new System.IO.StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
            {
                string sheet = reader.ReadToEnd();
                Assert.Contains("<t>2026-01-05 00:00</t>", sheet);
                Assert.Contains("<t>2026-03-31 23:59</t>", sheet);
            }
        }

        [Fact]
        public void PlanUsersWorkbookShowsAPlanRowWithThePlansOwnTimesAndACourseRowPerCourse()
        {
            User manager = Signed.NewUser("Dora");
            manager.TimeZoneID = 1;
            manager.Save();
            User report = Signed.NewUser("Egon", manager.ID);
            var first = LearnerJobsTests.NewCourse("Hoists");
            var second = LearnerJobsTests.NewCourse("Cranes");
            Signed.In(manager);
            new ManagerPlanCreateController().CreateNewPlan(new Manager.Models.ManagerPlanEditorModel.PlanToSave
            {
                Name = "Lifting plan",
                SelectedCourses = new[] { first.ID, second.ID }.Select(id => new Manager.Models.ManagerPlanEditorModel.Course { ID = id }).ToList(),
                SelectedEmployees = new System.Collections.Generic.List<Manager.Models.ManagerPlanEditorModel.Employee> { new Manager.Models.ManagerPlanEditorModel.Employee { ID = report.ID, StartDateStringLocalizedToPlan = "Jan 5, 2026", DeadlineDateStringLocalizedToPlan = "Dec 31, 2027" } }
            });
            int planId;
            using (var dc = Database.DataContext())
            {
                planId = dc.LearningPlanEnrolledUsers.Single(e => e.UserID == report.ID).LearningPlanID;
            }
            Signed.In(report);
            // The report completes the first course, so its course row must read Completed.
            new Learner.API.LearnerCourseController().SetCourseAsCompleted(first.ID).Wait();
            Signed.In(manager);

            // The -1 arguments are passed as the controller's other two parameters.
            var export = new ManagerPlanController().Download(planId, -1, -1);
            using (var zip = new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(export.Content.ReadAsByteArrayAsync().Result)))
            using (var reader = new System.IO.StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
            {
                // Each row becomes its cells' values joined by "|", so an empty cell shows as two
                // bars side by side.
                var rows = System.Xml.Linq.XDocument.Parse(reader.ReadToEnd()).Descendants().Where(e => e.Name.LocalName == "row")
                    .Select(r => string.Join("|", r.Elements().Select(c => c.Value))).ToList();
                Assert.StartsWith("Record Type|Plan Name|Learner Name|Learner Email|Learner Job Title|Learner Office|Status|Date Enrolled|Plan % Complete|Deadline|Start Date|Plan Completion Date|Course Title|Course Completion Status|Course Completion Date|Course Score", rows[0]);
                // The first data row is the plan row, with the learner's name and address.
                Assert.StartsWith("Plan|Lifting plan|Egon Tester|" + report.eMail + "|", rows[1]);
                // The deadline column comes before the start date column, and both show the stored
                // times.
                Assert.Contains("|2027-12-31 23:59|2026-01-05 00:00|", rows[1]);
                // Ten bars after the learner name: columns four to twelve are empty on a course
                // row, up to the course title.
                Assert.StartsWith("Course|Lifting plan|Egon Tester" + new string('|', 10) + "Hoists|Completed|", rows[2]);
                // The second course, not yet begun, reads Not Started.
                Assert.StartsWith("Course|Lifting plan|Egon Tester" + new string('|', 10) + "Cranes|Not Started|", rows[3]);
            }
        }

        [Fact]
        public void NewManagerPlanProposesTheBaseNameForTheYear()
        {
            User manager = Signed.NewUser("Zack");
            Signed.NewUser("Abel", manager.ID);
            Signed.In(manager);

            // the site's global resources give the rest ("For 2026"); these tests have the resource keys
            Assert.StartsWith("Team Learning Plan For", new ManagerPlanCreateController().Get(-1, -1).ProposedNameForNewLearningPlan);
        }

        [Fact]
        public void NewManagerPlansPreviewNamesTheNewPlanAfterAGroupPlan()
        {
            User manager = Signed.NewUser("Bea");
            User report = Signed.NewUser("Cal", manager.ID);
            var course = LearnerJobsTests.NewCourse("Ladders");
            // A public group plan exists before the new plan is made.
            new TrainingLearningPlan { Name = "Everyone's safety", Public = true }.Save();
            Signed.In(manager);

            var preview = new ManagerPlanCreateController().CreateNewPlan(new Manager.Models.ManagerPlanEditorModel.PlanToSave
            {
                Name = "Cal's ladder plan",
                SelectedCourses = new System.Collections.Generic.List<Manager.Models.ManagerPlanEditorModel.Course> { new Manager.Models.ManagerPlanEditorModel.Course { ID = course.ID } },
                SelectedEmployees = new System.Collections.Generic.List<Manager.Models.ManagerPlanEditorModel.Employee> { new Manager.Models.ManagerPlanEditorModel.Employee { ID = report.ID } }
            });
            int planId;
            using (var dc = Database.DataContext())
            {
                // Looked up by name, which this test alone uses.
                planId = dc.LearningPlans.Single(p => p.Name == "Cal's ladder plan").ID;
            }
            var recipient = preview.Recipients.Single();
            Assert.Equal(planId, recipient.PlanID);
            Assert.Equal(report.ID, recipient.UserID);
            // HtmlDecode lets the apostrophe in the name match whether or not the subject and body
            // are HTML-encoded.
            Assert.Contains("Cal's ladder plan", System.Web.HttpUtility.HtmlDecode(recipient.Subject + recipient.MessageBody));
        }
    }
}
