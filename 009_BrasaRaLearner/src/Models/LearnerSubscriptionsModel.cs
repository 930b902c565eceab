/*
 * Lists and changes the signed-in user's course and learning plan subscriptions. The constructor
 * fills both lists for the current user. The static actions look up that same user themselves, so
 * they act only on the caller's own subscriptions or enrollments.
 */
using System.Collections.Generic;
using System.Linq;
using NinjaNye.SearchExtensions;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.DataObjects.SharedModels.Select2;
using StringExtensions = VelreVio.WebComponents.StringExtensions;

namespace BrasaRa.Learner.Models
{
    public class LearnerSubscriptionsModel
    {
        public List<CourseSubscription> CourseSubscriptions;
        public List<LearningPlanSubscription> LearningPlanSubscriptions;
        
        public LearnerSubscriptionsModel()
        {
            var u = User.GetCurrentUser(true);
            CourseSubscriptions = GetCourseSubscriptions(u);
            LearningPlanSubscriptions = GetLearningPlanSubscriptions(u);
        }

        /// <summary>
        /// Rows come from the first table of the returned data set, and missing ids become -1.
        /// </summary>
        private static List<CourseSubscription> GetCourseSubscriptions(User u)
        {
            return u.MyTrainingCourseSubscriptions(u.ID).Tables[0].Rows
                .Cast<System.Data.DataRow>()
                .Select(row => new CourseSubscription
                {
                    Title = row["Title"].ToString(),
                    CourseId = row["TrainingCourseID"].ToInt(-1),
                    SubscriptionId = row["ID"].ToInt(-1)
                }).ToList();
        }

        /// <summary>
        /// Every subscription the current user holds for the course is deleted, so duplicates are
        /// removed together. A course with no subscriptions is a silent no-op.
        /// </summary>
        public static void CourseUnsubscribe(int CourseID)
        {
            var subId = GetCourseSubscriptions(User.GetCurrentUser(true))
                .Where(o => o.CourseId == CourseID)
                .Select(o => o.SubscriptionId).ToList();
            foreach (var id in subId)
            {
                new DataObjects.TrainingCourse().DeleteSubscription(id);
            }
        }
        
        /// <summary>
        /// Subscribed comes from the row, so unsubscribed plans still appear, with IsSubscribed
        /// false.
        /// </summary>
        private List<LearningPlanSubscription> GetLearningPlanSubscriptions(User u)
        {
            return new TrainingLearningPlans().RetrieveSubscriptionsForUser(u.ID).Tables[0].Rows
                .Cast<System.Data.DataRow>()
                .Select(row => new LearningPlanSubscription()
                {
                    LearningPlanId = row["LearningPlanID"].ToInt(-1),
                    Title = row["Name"].ToString(),
                    IsSubscribed = row["Subscribed"].ToBool()
                }).ToList();
        }
        
        public static void LearningPlanUnsubscribe(int LearningPlanID)
        {
            // If there is no enrollment record for this plan and user, nothing changes and no
            // error is raised.
            var x = new TrainingLearningPlanEnrolledUser(LearningPlanID, User.CurrentUserID);
            if (!x.Retrieve()) return;
            x.Subscribed = false;
            x.Save(false, false);
        }

        public static void LearningPlanSubscribe(int LearningPlanID)
        {
            // Mirrors LearningPlanUnsubscribe but sets the flag back to true, so only an existing
            // enrollment can be resubscribed.
            var x = new TrainingLearningPlanEnrolledUser(LearningPlanID, User.CurrentUserID);
            if (!x.Retrieve()) return;
            x.Subscribed = true;
            x.Save(false, false);
        }
        
        public class CourseSubscription
        {
            public string Title;
            /// <summary>
            /// Defaults to true because each listed course row is an existing subscription.
            /// </summary>
            public bool IsSubscribed = true;
            public int CourseId;
            public int SubscriptionId;
        }
        public class LearningPlanSubscription
        {
            public string Title;
            public int LearningPlanId;
            public bool IsSubscribed;
        }
    }
}
