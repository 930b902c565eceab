/*
 * Base class for postback senders. Subclasses supply a queue definition and ProcessEntry, and this
 * class decides when entries run and on which thread. HandleSubmittedTask either tries an entry
 * immediately on the caller's thread and queues it if that fails, or places it in a one-entry slot
 * for a new thread whose DoRun takes it. When DoRun finds the slot empty it runs in batch mode: it
 * drains every tenant queue in batches and sleeps after passes with no successes, until Cleanup
 * sets terminated. Each outcome is acked or nacked, marked as a queue event and counted in meters
 * tagged with the queue id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Metrics;

namespace TorsaNor.Engine.api.implementation
{
    /// <summary>
    /// Base class for processors that run postbacks asynchronously with an optional
    /// ability to synchronously attempt once, and wait for it to finish, then queue it
    /// off if that fails.
    /// </summary>
    public abstract class PostbackQueueProcessor : AbstractRunnable, IBackgroundProcessor
    {
        /// <summary>
        /// Created the first time Start is called. Start only calls Thread.Start when the thread is
        /// not alive.
        /// </summary>
        private Thread pollingThread;

        /// <summary>
        /// Hand-off slot between HandleSubmittedTask and DoRun. It holds at most one waiting entry
        /// and is read and written only under singleEntryLock.
        /// </summary>
        private MessageQueueEntry singleEntryToProcess;

        private readonly object singleEntryLock = new object();

        protected static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(PostbackQueueProcessor));

        protected static ISystemSettings systemSettings = ConfigurationManager.GetSystemSettings();

        /// <summary>
        /// Set by Cleanup. It is checked between queues and between batches, so batch mode stops
        /// after the current batch finishes, not in the middle of an entry.
        /// </summary>
        protected bool terminated;

        /// <summary>
        /// Maps each tenant name to its queue. In single-tenant mode it holds only the default
        /// queue (see GetQueueForTenant).
        /// </summary>
        protected IDictionary<string, MessageQueue> queues;

        protected JsonConverter jsonConverter = new JsonConverter();

        public PostbackQueueProcessor()
        {
            // Reads the abstract QueueDefinition from the base constructor, before the subclass
            // constructor has run. Both subclasses here return a static field, which is already
            // set by then.
            queues = Implementation.GetMessageQueues(QueueDefinition);
        }

        public string Name { get { return GetType().Name; } }

        public abstract MessageQueueDefinition QueueDefinition { get; }

        public void Start()
        {
            if (pollingThread == null)
            {
                pollingThread = ThreadUtil.Create(this);
                Logger.Debug(string.Format("Created {0} Polling Thread", Name));
            }
            if (!pollingThread.IsAlive)
            {
                Logger.Debug(string.Format("Starting {0} Thread", Name));
                pollingThread.Start();
            }
        }

        /// <summary>
        /// Precondition: the processor must not be running. Synchronous mode tries once on the
        /// calling thread; asynchronous mode hands the entry to a new thread.
        /// </summary>
        protected void HandleSubmittedTask(MessageQueueEntry entry, bool synchronousRun)
        {
            bool synchronousRunSuccess = false;

            if (Running)
            {
                throw new InvalidOperationException(
                    "SubmitTask may Start() this processor in a new thread so it can't be called on a running processor.");
            }
            if (synchronousRun)
            {
                try
                {
                    ProcessEntry(entry);
                    synchronousRunSuccess = true;
                    Logger.Debug(string.Format("{0} synchronous postback succeeded for {1}", Name, entry));
                }
                catch (Exception ex)
                {
                    Logger.Warning(
                        string.Format("{0} synchronous postback failed, will be queued to retry later: {1}",
                                      Name, 
                                      entry),
                        ex);
                }

                // The meter is marked for the synchronous attempt only; the immediate asynchronous
                // attempt in DoRun does not mark it.
                MarkMeter(synchronousRunSuccess);
            }

            if (!synchronousRunSuccess)
            {
                if (synchronousRun)
                {
                    AddEntryToQueue(entry);
                }
                else
                {
                    // If a previous entry still sits in the slot, this waits until DoRun takes it
                    // and pulses, then fills the slot and starts a thread.
                    lock (singleEntryLock)
                    {
                        while (singleEntryToProcess != null)
                        {
                            Monitor.Wait(singleEntryLock);
                        }
                        singleEntryToProcess = entry;
                        // The new thread's DoRun finds the slot filled, makes a single attempt and
                        // returns without entering the batch loop.
                        ThreadUtil.Create(this)
                                  .Start();
                    }
                }
            }
        }

        protected abstract void ProcessEntry(MessageQueueEntry entry);

        public override void DoRun()
        {
            MessageQueueEntry singleEntry;
            lock (singleEntryLock)
            {
                singleEntry = singleEntryToProcess;
                singleEntryToProcess = null;
                // Emptying the slot and pulsing inside the lock wakes any HandleSubmittedTask call
                // that is waiting to place its entry.
                Monitor.PulseAll(singleEntryLock);
            }

            // if called as a Task to process a single item, do that and return
            if (singleEntry != null)
            {
                try
                {
                    ProcessEntry(singleEntry);
                    Logger.Debug(string.Format("{0} immediate async postback succeeded for {1}", Name, singleEntry));
                }
                catch (Exception ex)
                {
                    Logger.Warning(string.Format("{0} immediate async postback failed, will be queued to retry later: {1}",
                                                 Name,
                                                 singleEntry),
                                   ex);
                    // The failed entry is queued for the batch loop. If its tenant has no queue,
                    // AddEntryToQueue throws and the exception leaves DoRun.
                    AddEntryToQueue(singleEntry);
                }

                return;
            }

            // if called to run in batch mode, do that
            var anyQueueHadItems = true;

            do
            {
                if (!anyQueueHadItems)
                {
                    var timeout = systemSettings.ApiPostbackProcessorSleepSeconds;
                    Logger.DebugFormat("{0} Sleeping for {1} seconds.", Name, timeout);
                    // With the setting at 10 this sleeps 10000 ms. A pass counts as empty when no
                    // entry succeeded, so a pass in which every entry failed also leads to a
                    // sleep.
                    Thread.Sleep(1000 * timeout);
                }
                anyQueueHadItems = false;
                // process each queue until there are no more results
                foreach (var q in queues.Values)
                {
                    var queueHadItems = ProcessEntriesForQueue(q);
                    // ProcessEntriesForQueue returns true only if at least one entry in that queue
                    // succeeded.
                    anyQueueHadItems = anyQueueHadItems || queueHadItems;
                    if (terminated)
                    {
                        break;
                    }
                }
            }
            while (!terminated);
        }

        private bool ProcessEntriesForQueue(MessageQueue queue)
        {
            // process each entry for this queue until there are no more entries
            var anyProcessed = false;
            IDictionary<string, IMessageQueueEntry> entries = null;
            // Keeps consuming until a batch comes back empty, ConsumeEntries throws, or
            // termination is requested. With a batch size of 50 and 120 waiting entries, it takes
            // batches of 50, 50, 20 and 0, then exits.
            do
            {
                try
                {
                    entries = null;
                    entries = queue.ConsumeEntries(systemSettings.ApiPostbackProcessorMaxBatchSize);

                    Logger.DebugFormat("{0} Found {1} items to process.", Name, entries.Count);

                    foreach (var key in entries.Keys)
                    {
                        var entry = (MessageQueueEntry) entries[key];
                        // Each entry has its own try, so one entry's failure is nacked without
                        // stopping the rest of the batch.
                        try
                        {
                            queue.MarkEvent(entry, MessageQueueEventType.BeganProcessing);

                            ProcessEntry(entry);

                            ReportSuccess(queue, entry);
                            anyProcessed = true;
                        }
                        catch (Exception ex)
                        {
                            ReportFailure(queue, entry, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(Name + ": Error processing queue", ex);
                    // Null whenever ConsumeEntries throws, so only the batch that was consumed is
                    // reported as failed.
                    if (entries != null)
                    {
                        foreach (var key in entries.Keys)
                        {
                            ReportFailure(queue, (MessageQueueEntry) entries[key], ex);
                        }
                    }
                }
            } while (!terminated && entries != null && entries.Count > 0);

            return anyProcessed;
        }

        private MessageQueue GetQueueForTenant(string tenantName)
        {
            if (queues.ContainsKey(tenantName))
            {
                return queues[tenantName];
            }
            // The default queue is used only when it is the sole queue. A tenant missing in
            // multi-tenant mode throws instead of falling back.
            if (queues.Count == 1 &&
                queues.ContainsKey(""))
            {
                // single tenant mode, use the default queue
                return queues[""];
            }

            throw new InvalidOperationException(
                string.Format(
                    "No queue defined for tenant: '{0}', please add it to your 'AddMultiTenantExternalConfigurations' implementation.",
                    tenantName));
        }

        /// <summary>
        /// Acks first and then records the event.
        /// </summary>
        private void ReportSuccess(MessageQueue queue, MessageQueueEntry entry)
        {
            MarkMeter(true);
            queue.Ack(entry, "Processed");
            queue.MarkEvent(entry, MessageQueueEventType.ProcessedSuccessfully);
            Logger.DebugFormat("{0} processed {1} successfully.", Name, entry);
        }

        private void ReportFailure(MessageQueue queue, MessageQueueEntry entry, Exception ex)
        {
            MarkMeter(false);
            queue.Nack(entry, "Error processing batch", ex);
            queue.MarkEvent(entry, MessageQueueEventType.ProcessedUnsuccessfully);
            Logger.DebugFormat("{0}: failed to process {1}.", Name, entry.Contents);
        }

        /// <summary>
        /// Meters are tagged with the queue id, so import results and rollups are counted
        /// separately.
        /// </summary>
        private void MarkMeter(bool successful)
        {
            if (successful)
            {
                MetricsHelper.MarkMeter("api_postback_successful_responses",
                                        "postbackType",
                                        QueueDefinition.QueueId);
            }
            else
            {
                MetricsHelper.MarkMeter("api_postback_failed_responses",
                                        "postbackType",
                                        QueueDefinition.QueueId);
            }
        }

        /// <summary>
        /// Wraps the entry in a one-item list because SubmitEntries takes a collection. It throws
        /// if the entry's tenant has no queue.
        /// </summary>
        private void AddEntryToQueue(MessageQueueEntry entry)
        {
            var queue = GetQueueForTenant(entry.ExternalConfig.EngineTenantName);

            IList<IMessageQueueEntry> entries = new List<IMessageQueueEntry>();
            entries.Add(entry);

            queue.SubmitEntries(entries);
            Logger.DebugFormat("{0} queued {1}.", Name, entry);
        }

        /// <summary>
        /// Only sets the flag; DoRun notices it at its next check.
        /// </summary>
        public void Cleanup()
        {
            terminated = true;
        }
    }
}
