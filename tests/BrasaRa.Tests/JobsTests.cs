/*
 * Checks the engine's background-job side. The Hangfire bootstrapper starts and stops, and the
 * recurring notification job is registered in Hangfire's storage. Queued notifications that cannot
 * be sent keep their error and are retried a bounded number of times. The constructor switches
 * each test to the tests' database first.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Jobs;
using Hangfire;
using Hangfire.Storage;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class JobsTests
    {
        public JobsTests()
        {
            TestDatabase.Use();
        }

        [Fact]
        public void HangfireStartsAndTheRecurringJobIsRegisteredButNoLicenceAuthorizesIt()
        {
            Signed.Out();
            Assert.False(new SystemConfiguration().VelreVioAuthorizedForBackgroundJobs());
            // Hangfire is started inside the test and stopped in the finally block, so a failed
            // assertion never leaves it running for the next test.
            HangfireBootstrapper.Instance.Start();
            try
            {
                Assert.True(HangfireBootstrapper.Instance.IsStarted);
                // Registration is read back from Hangfire's own job storage, using the job id the
                // engine exposes.
                Recurring.Start();
                using (IStorageConnection connection = JobStorage.Current.GetConnection())
                {
                    Assert.Contains(connection.GetRecurringJobs(), j => j.Id == Recurring.SendQueuedNotificationsJobId);
                }
            }
            finally
            {
                HangfireBootstrapper.Instance.Stop();
            }
            Assert.False(HangfireBootstrapper.Instance.IsStarted);
        }

        [Fact]
        public void QueuedNotificationThatCannotBeSentKeepsItsErrorAndIsRetriedAtMostFiveTimes()
        {
            using (var dc = Database.DataContext())
            {
                // Two recipients are offered: one with an address and Selected set, and one with
                // an empty address. Only the first is expected in the queue.
                TrainingLearningPlans.QueueNotificationsToBeSent(dc, "Boss <boss@example.test>", 1, new System.Collections.Generic.List<TrainingLearningPlans.Recipient>
                {
                    new TrainingLearningPlans.Recipient { UserID = 2, Email = "learner@example.test", Subject = "Plan", MessageBody = "<p>Hi</p>", Selected = true },
                    new TrainingLearningPlans.Recipient { UserID = 3, Email = "", Subject = "skipped" }
                }, null);
            }
            // Six rounds against a cap of five: after the sixth round Attempts must still be 5,
            // which shows a failing item stops being retried.
            for (int i = 0; i < 6; i++)
            {
                // no mail server listens here: every attempt fails
                Assert.Equal(0, NotificationQueue.SendQueued());
            }
            using (var dc = Database.DataContext())
            {
                var item = dc.NotificationQueue.Single(n => n.Email == "learner@example.test");
                Assert.Null(item.DateSent);
                Assert.Equal(5, item.Attempts);
                Assert.False(string.IsNullOrEmpty(item.LastError));
                Assert.False(dc.NotificationQueue.Any(n => n.Subject == "skipped"));
            }
        }
    }
}
