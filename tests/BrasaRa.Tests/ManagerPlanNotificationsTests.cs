/*
 * Tests the team-plan messages of ManagerPlanCreateController. A manager with two reports signs
 * in, and CreateNewPlan saves the plan and returns a preview with one recipient entry per
 * employee, carrying that person's subject, body and plan ID. SendNotifications takes that preview
 * back and queues one mail per recipient in NotificationQueue, which the first test reads.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.Manager.API;
using BrasaRa.Manager.Models;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class ManagerPlanNotificationsTests
    {
        public ManagerPlanNotificationsTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void EachEmployeeOfANewPlanIsMailedTheirPlanByName()
        {
            User manager = Signed.NewUser("Dora");
            User first = Signed.NewUser("Eddie", manager.ID);
            User second = Signed.NewUser("Fiona", manager.ID);
            var course = LearnerJobsTests.NewCourse("Scaffolds");
            Signed.In(manager);

            var controller = new ManagerPlanCreateController();
            // The preview returned here is passed straight to SendNotifications, so the two calls
            // go in this order.
            var preview = controller.CreateNewPlan(new ManagerPlanEditorModel.PlanToSave
            {
                Name = "Scaffold safety",
                SelectedCourses = new List<ManagerPlanEditorModel.Course> { new ManagerPlanEditorModel.Course { ID = course.ID } },
                SelectedEmployees = new List<ManagerPlanEditorModel.Employee> { new ManagerPlanEditorModel.Employee { ID = first.ID }, new ManagerPlanEditorModel.Employee { ID = second.ID } }
            });
            controller.SendNotifications(preview);

            using (var dc = Database.DataContext())
            {
                foreach (User employee in new[] { first, second })
                {
                    // Single means each employee must have exactly one queued mail.
                    var mail = dc.NotificationQueue.Single(n => n.RecipientUserID == employee.ID);
                    Assert.Contains("Scaffold safety", mail.Subject);
                    // The body must name the employee it goes to, so each employee's mail is built
                    // separately.
                    Assert.Contains(employee.FullName, mail.Body);
                    Assert.Contains("Scaffold safety", mail.Body);
                }
            }
        }

        [Fact]
        public void ThePreviewOfANewPlanShowsEachEmployeeTheMessageForTheirPlan()
        {
            User manager = Signed.NewUser("Gus");
            User first = Signed.NewUser("Hana", manager.ID);
            User second = Signed.NewUser("Ivan", manager.ID);
            var course = LearnerJobsTests.NewCourse("Ropes");
            Signed.In(manager);

            var preview = new ManagerPlanCreateController().CreateNewPlan(new ManagerPlanEditorModel.PlanToSave
            {
                Name = "Rope access",
                SelectedCourses = new List<ManagerPlanEditorModel.Course> { new ManagerPlanEditorModel.Course { ID = course.ID } },
                SelectedEmployees = new List<ManagerPlanEditorModel.Employee> { new ManagerPlanEditorModel.Employee { ID = first.ID }, new ManagerPlanEditorModel.Employee { ID = second.ID } }
            });

            // One entry for each of the two selected employees.
            Assert.Equal(2, preview.Recipients.Count);
            foreach (var recipient in preview.Recipients)
            {
                Assert.Contains("Rope access", recipient.Subject);
                // The quote after the ID means the link ends there, so plan 12 would not pass for
                // a link to plan 123.
                Assert.Contains("learner/plans/" + recipient.PlanID + "\"", recipient.MessageBody);
            }
        }
    }
}
