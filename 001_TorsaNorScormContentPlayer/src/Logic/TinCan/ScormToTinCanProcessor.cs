/*
 * Converts each queued tenant's unconverted SCORM registrations into xAPI statements on one
 * background worker, fetching up to 100 registrations per query. QueueConfig and DoRun share the
 * queue, the waiting-tenant set and the worker reference, and every access to them holds the lock
 * on Queued. A tenant leaves the set when it is dequeued, so it can be queued again while its
 * conversion runs. The worker clears its reference once the queue is empty, and the next
 * QueueConfig then starts a new one.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Converts the historical SCORM registrations of a tenant into xAPI statements in the
    /// background (ConvertTinCanFromScormHistorical): queued configurations are worked through in
    /// batches until no unconverted registration is left. One worker runs at a time.
    /// </summary>
    public class ScormToTinCanProcessor : AbstractRunnable
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ScormToTinCanProcessor));
        private const int BatchSize = 100;

        /// <summary>
        /// Also the lock object for QueuedTenants and worker.
        /// </summary>
        private static readonly Queue<ExternalConfiguration> Queued = new Queue<ExternalConfiguration>();
        /// <summary>
        /// Tenants now waiting in Queued; a null tenant name counts as "".
        /// </summary>
        private static readonly HashSet<string> QueuedTenants = new HashSet<string>();
        private static ScormToTinCanProcessor worker;

        /// <summary>
        /// Queues the tenant of the configuration (once while it waits) and starts the worker if
        /// none runs.
        /// </summary>
        public static void QueueConfig(ExternalConfiguration externalConfig)
        {
            lock (Queued)
            {
                string tenant = externalConfig.InvariantEngineTenantName ?? "";
                // Add returns false when the tenant is already waiting, so the second config is
                // dropped rather than queued.
                if (!QueuedTenants.Add(tenant))
                {
                    return;
                }
                Queued.Enqueue(externalConfig);
                if (worker == null)
                {
                    worker = new ScormToTinCanProcessor();
                    ThreadUtil.ThreadPoolRun(worker);
                }
            }
        }

        public override void DoRun()
        {
            try
            {
                while (true)
                {
                    ExternalConfiguration config;
                    lock (Queued)
                    {
                        if (Queued.Count == 0)
                        {
                            // Cleared under the same lock as the empty check, so no config can be
                            // enqueued without a worker to take it.
                            worker = null;
                            return;
                        }
                        config = Queued.Dequeue();
                        QueuedTenants.Remove(config.InvariantEngineTenantName ?? "");
                    }
                    Convert(config);
                }
            }
            finally
            {
                lock (Queued)
                {
                    // Reached when Convert throws; the reference is cleared only if it still
                    // points at this worker, so later queuing can start another.
                    if (worker == this)
                    {
                        worker = null;
                    }
                }
            }
        }

        private static void Convert(ExternalConfiguration config)
        {
            List<ExternalRegistrationId> registrations;
            // The query runs again after each batch and the loop ends only when it returns no
            // rows.
            while ((registrations = Retrieve.Implementation.GetUnconvertedScormRegistrationRows(BatchSize, config)).Count > 0)
            {
                int converted = 0;
                foreach (ExternalRegistrationId registration in registrations)
                {
                    try
                    {
                        ScormEngineManager.Implementation.MakeTinCanStatements(registration, config);
                        converted++;
                    }
                    catch (Exception e)
                    {
                        Logger.Error("Could not convert registration " + registration + " to xAPI statements", e);
                        // Marked anyway, so one bad registration does not stop the rest.
                        Persist.Implementation.TinCanRegistrationConverted(registration, config);
                    }
                }
                // Counts only the registrations whose conversion did not throw in this batch.
                Logger.InfoFormat("Converted {0} SCORM registrations to xAPI statements", converted);
            }
        }
    }
}
