/*
 * Records activity entries one at a time: AddLogEntry opens its own data context, inserts one row
 * stamped with the current UTC time and submits it before returning. The numbers in ActivityTypeID
 * are the values that get stored and later filtered on.
 */
using System;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>The log of what people do on the site (sign-ins, subscriptions, plan assignments...), kept in the ActivityLogs table.</summary>
    public class ActivityLog
    {
        /// <summary>
        /// Each member's number is what lands in the ActivityTypeID column, so renumbering a member
        /// separates it from the rows already logged under the old number.
        /// </summary>
        public enum ActivityTypeID
        {
            Login = 1,
            LoginFailed = 2,
            AddSubscription = 10,
            RemoveSubscription = 11,
            LearningPlanAdd = 20,
            LearningPlanRemoveByManager = 21,
            AssignedLearningPlan = 22,
            UserAssignedPlan = 23,
            UserAssignedFreePlan = 24,
            ResourceView = 30,
            DroidKickstarter = 90
        }

        public void AddLogEntry(int userId, int objectId, int? subjectUserId, ActivityTypeID activityType, int? targetUserId, string description)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ActivityLogs.InsertOnSubmit(new ActivityLogEntry
                {
                    UserID = userId,
                    ObjectID = objectId,
                    SubjectUserID = subjectUserId,
                    ActivityTypeID = (int)activityType,
                    TargetUserID = targetUserId,
                    Description = description,
                    DateCreated = DateTime.UtcNow
                });
                // Submitting inside the using block writes the row at once; no other changes share
                // this context.
                dc.SubmitChanges();
            }
        }
    }
}
