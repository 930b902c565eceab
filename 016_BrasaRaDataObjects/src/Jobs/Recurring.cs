using Hangfire;

namespace BrasaRa.DataObjects.Jobs
{
    /// <summary>The site's recurring background jobs (started only for an installation licensed for them).</summary>
    public static class Recurring
    {
        public const string SendQueuedNotificationsJobId = "send-queued-notifications";

        public static void Start()
        {
            RecurringJob.AddOrUpdate(SendQueuedNotificationsJobId, () => NotificationQueue.SendQueued(), Cron.Minutely());
        }
    }
}
