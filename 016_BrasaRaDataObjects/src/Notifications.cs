/*
 * Plan e-mails go through a queue table in two steps. QueueNotificationsToBeSent adds one queue
 * row per recipient, filling in the {Name} placeholder, and saves them in one submit. SendQueued,
 * run later, takes the oldest waiting rows, tries to send each, and records the outcome on the
 * row. A row leaves the queue once it is sent or has used up its attempts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>What changed in a learning plan between versions, told to its learners.</summary>
    public class LearningPlanChangeSummary
    {
        public class ChangedVersion
        {
            public int Version { get; set; }
            public int RulesetId { get; set; }
            public bool IsActiveVersion { get; set; }
            public string CourseIDsAdded { get; set; }
            public string CourseIDsDeleted { get; set; }
        }

        public List<ChangedVersion> ChangedVersions { get; set; }
        public string PreviousName { get; set; }
        public string PreviousStartDate { get; set; }
        public string PreviousDeadline { get; set; }
        public TrainingLearningPlan.DeadlineType? PreviousDeadlineType { get; set; }
    }

    public partial class TrainingLearningPlans
    {
        /// <summary>
        /// The kinds of plan e-mail: to learners newly enrolled (All and PendingEnrollment are the same kind), and to all of a
        /// plan's learners (Completion; PlanUpdated is the same kind, sent with the plan's change summary).
        /// </summary>
        public enum NotificationTypes
        {
            PendingEnrollment = 1,
            /// <summary>
            /// Because All equals PendingEnrollment, a recipient of type All also passes the
            /// PendingEnrollment check below and has its pending flag cleared.
            /// </summary>
            All = PendingEnrollment,
            Completion = 2,
            /// <summary>
            /// PlanUpdated and PLAN_UPDATED both equal Completion, so code cannot tell the three
            /// apart.
            /// </summary>
            PlanUpdated = Completion,
            PLAN_UPDATED = Completion
        }

        public class Recipient
        {
            public int PlanID { get; set; }
            public int UserID { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public string Subject { get; set; }
            public string MessageBody { get; set; }
            public NotificationTypes NotificationType { get; set; }
            public bool Selected { get; set; }
        }

        /// <summary>
        /// Queues one e-mail per recipient, addressed to them; the background job sends them. A recipient without a message gets
        /// their plan's. Pending enrolment notices are cleared once queued.
        /// </summary>
        public static void QueueNotificationsToBeSent(DataContext dc, string senderName, int senderUserId, List<Recipient> recipients, LearningPlanChangeSummary changeSummary)
        {
            // Recipients with a blank or missing e-mail are skipped entirely, so their pending
            // enrolment flag stays set.
            foreach (Recipient recipient in recipients.Where(r => !string.IsNullOrWhiteSpace(r.Email)))
            {
                string subject = recipient.Subject, body = recipient.MessageBody;
                // Templates are used only when both subject and body are empty; if just one is
                // given, the other stays as it is, possibly null.
                if (string.IsNullOrEmpty(subject) && string.IsNullOrEmpty(body))
                {
                    var plan = new TrainingLearningPlan();
                    plan.Retrieve(recipient.PlanID);
                    LearningPlanUtils.GetNotificationMessageTemplates(recipient.NotificationType, recipient.UserID, plan, changeSummary, senderUserId, true, out subject, out body);
                }
                // The subject gets the raw name, while the body gets the HTML-encoded name because
                // it is markup. A null subject or body stays null.
                dc.NotificationQueue.InsertOnSubmit(new NotificationQueueItem
                {
                    SenderName = senderName,
                    SenderUserID = senderUserId,
                    RecipientUserID = recipient.UserID,
                    Email = recipient.Email,
                    Subject = subject?.Replace("{Name}", recipient.Name),
                    Body = body?.Replace("{Name}", System.Web.HttpUtility.HtmlEncode(recipient.Name)),
                    DateQueued = DateTime.UtcNow
                });
                if (recipient.NotificationType == NotificationTypes.PendingEnrollment)
                {
                    // Clears the flag on the learner's enrolment row for this plan; if there is no
                    // such row, nothing changes.
                    var enrolment = dc.LearningPlanEnrolledUsers.FirstOrDefault(e => e.LearningPlanID == recipient.PlanID && e.UserID == recipient.UserID);
                    if (enrolment != null)
                    {
                        enrolment.PendingEnrollmentNotification = false;
                    }
                }
            }
            // A single submit saves all queue rows and flag changes together, after the loop.
            dc.SubmitChanges();
        }
    }

    /// <summary>Sends the queued e-mails (the recurring background job).</summary>
    public static class NotificationQueue
    {
        private const int MaxAttempts = 5;

        /// <returns>how many were sent</returns>
        public static int SendQueued()
        {
            int sent = 0;
            using (DataContext dc = Database.DataContext())
            {
                // Works in batches of at most 100, oldest first; the rest wait for the next run.
                var waiting = dc.NotificationQueue.Where(n => n.DateSent == null && n.Attempts < MaxAttempts).OrderBy(n => n.DateQueued).Take(100).ToList();
                foreach (NotificationQueueItem item in waiting)
                {
                    // The count goes up before sending, so failures count too. For example, a row
                    // at 4 that fails reaches 5 and is never picked again.
                    item.Attempts++;
                    try
                    {
                        new Email().Send(null, item.Email, item.Subject, item.Body);
                        item.DateSent = DateTime.UtcNow;
                        item.LastError = null;
                        sent++;
                    }
                    catch (Exception ex)
                    {
                        // A failed row keeps DateSent null, so the next run retries it while
                        // attempts remain.
                        item.LastError = ex.Message;
                    }
                }
                // Attempts, send dates and errors for the whole batch are saved in one submit.
                dc.SubmitChanges();
            }
            return sent;
        }
    }
}
