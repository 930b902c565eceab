using System;
using System.Linq;
using System.Reflection;
using System.Web.Services;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using Hangfire;

namespace BrasaRa.WebServices
{
    /// <summary>
    /// The LMS's training service: the engine integration (011) calls it when an e-learning course is completed, and the
    /// scheduler calls it for the site's periodic work. Its client is BrasaRa.VelreVioTrainingWS.Training.
    /// </summary>
    [WebService(Namespace = "http://learning-portal.example/webservices/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Training : System.Web.Services.WebService
    {
        /// <summary>The site's version (the BrasaRa assembly's).</summary>
        [WebMethod]
        public string GetVersion()
        {
            return typeof(Training).Assembly.GetName().Version.ToString();
        }

        /// <summary>Runs the periodic work now: sends the queued notifications.</summary>
        [WebMethod]
        public void DoScheduledWork()
        {
            NotificationQueue.SendQueued();
        }

        /// <summary>Hands the periodic work to Hangfire, which runs it in the background.</summary>
        [WebMethod]
        public void DoScheduledWorkForHangfire()
        {
            BackgroundJob.Enqueue(() => NotificationQueue.SendQueued());
        }

        /// <summary>Makes sure the third-party sources whose completions the site receives (xAPI sources) are known.</summary>
        [WebMethod]
        public void UpdateThirdPartySources()
        {
            using (DataContext dc = Database.DataContext())
            {
                XApiSource.Ensure(dc);
            }
        }

        /// <summary>
        /// After the learner completed the course: each of the learner's open plan periods that holds the course is completed
        /// (on completionDate) when every course of the plan now has a successful completion (completed or passed).
        /// </summary>
        [WebMethod]
        public void UpdateLearningPlanProgressForCourseCompletion(int trainingCourseID, int userID, DateTime completionDate)
        {
            using (DataContext dc = Database.DataContext())
            {
                var plansWithCourse = dc.LearningPlanCourses.Where(c => c.TrainingCourseID == trainingCourseID).Select(c => c.LearningPlanID).ToList();
                var openPeriods = dc.LearningPlanEnrolledUserPeriods
                    .Where(p => p.DateCompleted == null && p.LearningPlanEnrolledUser.UserID == userID && plansWithCourse.Contains(p.LearningPlanEnrolledUser.LearningPlanID))
                    .Select(p => new { Period = p, p.LearningPlanEnrolledUser.LearningPlanID })
                    .ToList();
                var completedCourses = dc.TrainingCourseCompletions
                    .Where(c => c.UserID == userID && (c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed))
                    .Select(c => c.TrainingCourseID).Distinct().ToList();
                completedCourses.Add(trainingCourseID);
                foreach (var open in openPeriods)
                {
                    int planId = open.LearningPlanID;
                    var planCourses = dc.LearningPlanCourses.Where(c => c.LearningPlanID == planId).Select(c => c.TrainingCourseID).ToList();
                    if (planCourses.All(completedCourses.Contains))
                    {
                        open.Period.DateCompleted = completionDate;
                    }
                }
                dc.SubmitChanges();
            }
        }

        /// <summary>Tells the people who follow the course's completions that the learner completed it.</summary>
        [WebMethod]
        public void SendCourseCompletionNotifications(int trainingCourseID, int userID, DateTime completionDateTime)
        {
            TrainingCourses.SendCompletionNotifications(trainingCourseID, userID, completionDateTime.ToUniversalTime(), null).Wait();
        }
    }
}
