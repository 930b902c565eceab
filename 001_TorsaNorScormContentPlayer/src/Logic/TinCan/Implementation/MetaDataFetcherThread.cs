/*
 * Runs queued MetaDataFetcher jobs one at a time, in submission order, on a single background
 * loop. The first read of Instance creates the one instance and starts its loop on the thread
 * pool. SubmitJob only adds a job to the queue.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    public class MetaDataFetcherThread : AbstractRunnable
    {
        public static MetaDataFetcherThread Instance
        {
            get
            {
                if (instance == null)
                {
                    // The double-checked lock on the type makes sure that concurrent first calls
                    // create and start only one loop.
                    lock (typeof (MetaDataFetcherThread))
                    {
                        if (instance == null)
                        {
                            instance = new MetaDataFetcherThread ();
                            ThreadUtil.ThreadPoolRun (instance);
                        }
                    }
                }
                return instance;
            }
        }
        private static readonly ILogger Logger = LoggingFacade.GetLogger (typeof (MetaDataFetcherThread));
        
        private Queue<MetaDataFetcher> fetchers = new Queue<MetaDataFetcher> ();
        protected MetaDataFetcherThread ()
        {}

        private static int SLEEP_INTERVAL_MS = 30000;

        private static MetaDataFetcherThread instance = null;

        public void SubmitJob (MetaDataFetcher fetcher) {
            lock (fetchers) {
                fetchers.Enqueue (fetcher);
            }
        }

        public override void DoRun () {
            MetaDataFetcher fetcher;
            while (true) {
                fetcher = null;
                try {
                    lock (fetchers) {
                        fetcher = fetchers.Count > 0 ? fetchers.Dequeue () : null;
                    }
                    if (fetcher != null) {
                        // Run is called outside the lock so that SubmitJob is not blocked while a
                        // job works. A failing job is logged and the loop goes on.
                        fetcher.Run ();
                    }
                } catch (Exception ex) {
                    Logger.Info ("MetaDataFetcherThread caught exception", ex);
                }
                // The loop sleeps 30 seconds only after finding the queue empty, so queued jobs
                // run back to back. A job submitted during the sleep can wait up to that long.
                if (fetcher == null) {
                    Thread.Sleep (SLEEP_INTERVAL_MS);
                }
            }
        }
    }
}
