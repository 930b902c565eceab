using System;
using System.Collections.Concurrent;
using System.Threading;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Sends the user count report (UserCountReporterTask) at most once a day per tenant. The report
    /// covers whole days up to the last midnight, so a second report on the same day would repeat the
    /// first. The task runs on a pool thread so the caller (runtime saving, xAPI) does not wait on it.
    /// </summary>
    public class UserCountReporter
    {
        public static readonly UserCountReporter Instance = new UserCountReporter();

        private readonly ConcurrentDictionary<string, DateTime> lastReported = new ConcurrentDictionary<string, DateTime>();

        public void ReportUserCountIfDue(ExternalConfiguration externalConfig)
        {
            string key = externalConfig.EngineTenantName ?? string.Empty;
            DateTime today = DateTime.Now.Date;
            DateTime last;
            if (lastReported.TryGetValue(key, out last) && last >= today)
            {
                return;
            }
            if (last == default(DateTime) ? !lastReported.TryAdd(key, today) : !lastReported.TryUpdate(key, today, last))
            {
                return;
            }
            UserCountReporterTask task = new UserCountReporterTask(externalConfig);
            ThreadPool.QueueUserWorkItem(state => task.Run());
        }
    }
}
