using System;
using System.Collections.Generic;
using System.Threading;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching.Observers;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    /// <summary>
    /// Abstract upgrade phase that operates on a selection of rows from tables to be upgraded.
    /// 
    /// Uses the following lifecycle:
    /// 1. CheckPreconditions is called. If it returns false, the phase is skipped.
    /// 2. TablesToBatch is called. Every table returned is then upgraded using a single batcher.
    /// 3. GenerateProgressId and CreateRowFetcher are called for each table.
    /// 4. CreateProcessingSteps is called and the steps are chained into a pipeline.
    /// 5. For each table, CreatePayload is called once per batch, and each batch is passed through the pipeline.
    /// 6. At the end of the phase, PostExecutionHook is called.
    /// </summary>
    /// <typeparam name="T">Payload</typeparam>
    public abstract class BatchedUpgradePhase<T> : IIndexablePhase, IUpgradePhase
    {
		/// <summary>
		/// Each pipeline step has a bounded queue and, when asynchronous processing is on, its own
		/// worker threads.
		/// </summary>
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (BatchedUpgradePhase<T>));

        #region IUpgradePhase Members

        public abstract string Name { get; }

        #endregion

        #region IUpgradePhase Members

        protected abstract bool Deferred { get; }

        #endregion

        #region IIndexablePhase Members

        public abstract string[] TablesToBatch();

        #endregion

        protected abstract string GenerateProgressId(string tableName);

        /// <summary>
        /// Exposed in order to create fresh payload instance for each batch created.
        /// </summary>
        /// <param name="table"></param>
        /// <returns>one new instance of <code>T</code></returns>
        protected abstract T CreatePayload(string table);

        private SchemaUpgradeEnvironment GetEnvironment(string tableName)
        {
            UpgradeEnvironment currEnv = UpgradeFacilities.Instance.Current(Deferred);
            return currEnv.ForTable(tableName);
        }

        /// <summary>
        /// Create the collection of worker steps that this phase uses to process batches of data. 
        /// This method is called once per batch phase. If a different pipeline is necessary for a 
        /// subsequent phase, this implementation should be phase-aware, and should be prepared 
        /// to create a new list of workers upon receiving a different request.
        /// </summary>
        /// <returns>An ordered list of workers to process batches.</returns>
        protected abstract IList<AbstractBatchWorker<T>> CreateProcessingSteps();

        /// <summary>
        /// Controls whether this phase keeps track of the row it's most recently processed
        /// so that it can pick up where it last left off via the <code>UpgradeProgress</code> class.
        /// In the event that a single table may result from multiple batched phases, returning
        /// false here is useful so that one phase will not inadvertantly skip values that it had not
        /// processed simply due to another phase having processed up to that point.
        /// 
        /// For example, if <code>PhaseOne</code> and <code>PhaseTwo</code> both operate on <code>Table1</code>, and
        /// occur in that order, and <code>PhaseTwo</code> returns <code>false</code> here, then <code>PhaseTwo</code> 
        /// will always process every row of <code>Table1</code> regardless of what <code>PhaseOne</code> processed.
        /// 
        /// By default, this code assumes that any module that bothers to derive from BatchedUpgradePhase
        /// will want to use row tracking. The only obvious situation where this wouldn't be true would be
        /// when processing two or more distinct tables, in which case the tracking would be entirely
        /// redundant to start with.
        /// </summary>
        protected virtual bool TrackProgress
        {
            get { return true; }
        }

        /// <summary>
        /// Determine whether this phase should be executed. Implementing this method allows phases to
        /// perform conditional checks that decide whether or not to skip themselves. This can prevent 
        /// an upgrade failure when one phase has separate requirements from another.
        /// </summary>
        /// <returns>boolean</returns>
        public virtual bool CheckPreconditions()
        {
            return true;
        }

        /// <summary>
        /// Prepares the upgrade to process the new batches.
        /// </summary>
        /// <returns>The first step of the processing pipeline.</returns>
        private BatchPipelineStep<T> CreateProcessingChain()
        {
            IList<AbstractBatchWorker<T>> steps = CreateProcessingSteps();
            // A pipeline needs at least one step from the phase, because the notify step added
            // below must follow real work.
            if (steps.Count < 1)
            {
                throw new InvalidOperationException("BatchedUpgradePhase returned no implementations");
            }

            // The notify step goes last so progress is reported only after every other step has
            // handled the batch.
            steps.Add(new NotifyBatchCompleteWorker<T>(UpgradeFacilities.Instance.CompositeBatchObserver));

            IEnumerator<AbstractBatchWorker<T>> e = steps.GetEnumerator();
            e.MoveNext();
            var inputTask = new BatchPipelineStep<T>(e.Current);
            BatchPipelineStep<T> nextStep = inputTask;
            while (e.MoveNext())
            {
                BatchPipelineStep<T> newTask = new BatchPipelineStep<T>(e.Current);
                nextStep.NextPipelineStep = newTask;
                nextStep = newTask;
            }
            return inputTask;
        }

        /// <summary>
        /// Allows IUpgradePhases to quickly perform a bit of processing after the entiretay 
        /// of their given batchers to execute.
        /// </summary>
        protected virtual void PostExecutionHook()
        {
        }

        private class NotifyBatchCompleteWorker<T2> : AbstractBatchWorker<T2>
        {
            private readonly IBatchCommitObserver observer;

            public NotifyBatchCompleteWorker(IBatchCommitObserver observer)
            {
                this.observer = observer;
            }

            public override WorkerType Type
            {
                get { return WorkerType.SingleThreaded; }
            }

            public override void ProcessBatch(Batch<T2> batch)
            {
                // Since this worker is always singlethreaded, we get an order guarantee.
                // In that case, the row fetcher will assume that if it sees the batch's
                // progress info, then every row up to there is complete and it can
                // throw away all of its tracking info.

                observer.Notify(batch.ProgressInfo);
            }
        }

        /// <summary>
        /// Create a row-fetcher for the given table. This instance will not be distributed to multiple threads, so
        /// it doesn't need to behave as IThreadSafe.
        /// </summary>
        protected virtual RowFetcher CreateRowFetcher(string tableName)
        {
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            // Online mode applies only to phases that are not deferred.
            bool isOnline = !Deferred && settings.OnlineMode;
            SchemaUpgradeEnvironment env = GetEnvironment(tableName);
            KeyOrderedRowFetcher fetcher = new KeyOrderedRowFetcher(env, tableName, isOnline);
            if (isOnline && settings.LimitRowsByStartTime)
            {
                // In online mode, rows updated after the upgrade started are left out so that live
                // changes during the upgrade are not picked up.
                fetcher.AddWhereCondition("update_dt <= @start_time", new SPParam("start_time", UpgradeFacilities.Instance.LocalUpgradeStartTime, SPParamType.DATETIME));
            }
            return fetcher;
        }

        /// <summary>
        /// If this batched upgrade phase needs to operate on this table, create a batcher for it. If it shouldn't
        /// operate on the table, return null.
        /// </summary>
        private Batcher<T> CreateBatcher(string tableName)
        {
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            // Returning null here means the table is skipped quietly, either because this schema
            // is not upgraded or because the table does not exist.
            if (!SingleSchemaUpgradeHelper.ShouldUpgradeTable(tableName))
            {
                return null;
            }

            SchemaUpgradeEnvironment env = GetEnvironment(tableName);
            if (!env.HasTable(tableName))
            {
                return null;
            }
            TableInfo tableInfo = env.GetTable(tableName);

            bool isOnline = !Deferred && settings.OnlineMode;
            string progressId = GenerateProgressId(tableInfo.Name);
            UpgradeProgress progress = UpgradeFacilities.Instance.Progress;
            // Progress must be initialized before the fetcher and batcher are made, because the
            // batcher takes its start parameters from it.
            progress.Initialize(progressId, isOnline, tableInfo, TrackProgress);

            RowFetcher rowFetcher = CreateRowFetcher(tableInfo.Name);

            return new Batcher<T>(rowFetcher, BatchSize, progressId, progress[progressId].GetParameters());
        }

        protected virtual int BatchSize
        {
            get
            {
                IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();

                // Thread count benchmark test are possible from a resource perspective. 
                // Some phases, however, are very slow to create new batches of payloads to upload in the batch worker
                // In this case, a benchmark test is impossible because the worker returns immediately without payloads
                // to populate.
                // This hack allows per-phase overrides for strategic phases
                IDictionary<string, int> batchOverrides = settings.BatchSizeOverrides;
                string name = GetType().Name;
                Logger.DebugFormat("Checking batch size overrides for {0}", name);
                // The override key is the concrete class name, so renaming a phase class drops its
                // override.
                if (batchOverrides.ContainsKey(name))
                {
                    int batchSize = batchOverrides[name];
                    Logger.DebugFormat("Found batch size override for {0}: {1}", name, batchSize);
                    return batchSize;
                }
                return settings.BatchSize;
            }
        }

        #region Batcher creation

        /// <summary>
        /// For each table to batch, create a batcher to operate on its set of data.
        /// </summary>
        private IList<Batcher<T>> CreateBatchers()
        {
            IList<Batcher<T>> results = new List<Batcher<T>>();
            // Checking preconditions here also guards CountRowsToProcess and GetIndexesToAdd,
            // which call this without checking first.
            if (!CheckPreconditions())
            {
                Logger.DebugFormat("'{0}' phase failed precondition check; skipping batcher creation.", Name);
                return results;
            }
            foreach (string table in TablesToBatch())
            {
                Batcher<T> batcher = CreateBatcher(table);
                if (batcher != null)
                {
                    results.Add(batcher);
                }
            }
            return results;
        }

        #endregion

        #region Upgrade execution
        public void Execute()
        {
            if (!CheckPreconditions())
            {
                Logger.InfoFormat("Skipping '{0}' phase.", Name);
                return;
            }
            // This list is used only to see whether there is anything to do; the loop below
            // creates batchers again, which initializes progress a second time.
            ICollection<Batcher<T>> batchers = CreateBatchers();
            if (batchers.Count == 0)
            {
                Logger.InfoFormat("Found nothing to batch for '{0}' phase.", Name);
                return;
            }

            BatchPipelineStep<T> mainProcessor = CreateProcessingChain();

            // Now give each processing step a reasonable sized queue length
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            foreach (BatchPipelineStep<T> step in mainProcessor.Pipeline)
            {
                // Each queue holds the configured maximum plus one entry for each of the step's
                // threads, so every thread can have a batch waiting.
                step.MaxQueueLength = settings.MaxProcessingQueueSize +
                    ThreadsPerProcessor(step.BatchWorker);
            }

            // Threads are started before any batch is queued; in synchronous mode the list is
            // empty.
            IList<UpgradeWorker<T>> threads = CreateThreads(mainProcessor);
            try
            {
                foreach (Batcher<T> batcher in CreateBatchers())
                {
                    ProcessAllBatches(mainProcessor, batcher);
                }
                // Since we're operating in a batched mode, each thread should be done
                // processing its batches shortly after the final one is enqueued.
                while (!UpgradeFacilities.Instance.UpgradeState.ShouldStop && !AreAllProcessorsFinished(mainProcessor))
                {
                    // Not the most elegant solution here, but the dependencies in code
                    // make the only alternative a little more complex, and this really does work fine.
                    Thread.Sleep(500);
                }

                PostExecutionHook();
            }
            finally
            {
                foreach (UpgradeWorker<T> thread in threads)
                {
                    // Workers are told to stop even after a failure, and cleanup runs after that.
                    thread.ShouldStop = true;
                }
                mainProcessor.Cleanup();
            }
        }

        private void ProcessAllBatches(BatchPipelineStep<T> mainProcessor, Batcher<T> batcher)
        {
            if (UpgradeFacilities.Instance.UpgradeState.ShouldStop)
            {
                return;
            }
            mainProcessor.StartNewTable(batcher.TableName);
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();

            while (!batcher.Finished)
            {
                if (UpgradeFacilities.Instance.UpgradeState.ShouldStop)
                {
                    return;
                }
                // A fresh payload is made for every batch; the batcher may return null, and then
                // nothing is queued.
                Batch<T> batch = batcher.GetNextBatch(CreatePayload(batcher.TableName));
                if (batch != null)
                {
                    // Later steps may wish to execute against the full collection of 
                    // distributed processors. In that case, they should implement the
                    // Pipeline abstract class.
                    mainProcessor.Enqueue(batch);

                    if (!settings.AsynchronousEnabled)
                    {
                        foreach (BatchPipelineStep<T> processor in mainProcessor.Pipeline)
                        {
                            // In synchronous mode each step processes one batch in pipeline order,
                            // so one batch flows through the whole pipeline before the next is
                            // fetched.
                            processor.ProcessNextBatch();
                        }
                    }
                    else
                    {
                        foreach (BatchPipelineStep<T> processor in mainProcessor.Pipeline)
                        {
                            Logger.DebugFormat("Processing queue {0} size: {1}", 
                                processor.GetType().Name, processor.Count);

                        }
                    }
                }
            }

            mainProcessor.FinishCurrentTable();

            // there is no other thread to enqueue batches here, so we can go and clear out anything remaining in the
            // final queue now.
            if (settings.AsynchronousEnabled)
            {
                // In asynchronous mode the worker threads drain the queues, and Execute waits for
                // them.
                return;
            }

            foreach (BatchPipelineStep<T> processor in mainProcessor.Pipeline)
            {
                processor.ProcessNextBatch();
            }
        }

        /// <summary>
        /// Starts worker threads for each pipeline step when asynchronous processing is enabled.
        /// </summary>
        /// <returns>The started workers.</returns>
        private IList<UpgradeWorker<T>> CreateThreads(BatchPipelineStep<T> mainProcessor)
        {
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            if (!settings.AsynchronousEnabled)
            {
                return new List<UpgradeWorker<T>>();
            }
            IList<UpgradeWorker<T>> threads = new List<UpgradeWorker<T>>();
            foreach (BatchPipelineStep<T> processor in mainProcessor.Pipeline)
            {
                // Each thread is named by its index and the step type, so threads of one step are
                // told apart only by the index.
                for (int i = 0; i < ThreadsPerProcessor(processor.BatchWorker); i++)
                {
                    string name = i + "-" + processor.GetType().Name;
                    threads.Add(new UpgradeWorker<T>(UpgradeFacilities.Instance.UpgradeState, processor, name));
                }
            }
            foreach (UpgradeWorker<T> thread in threads)
            {
                ThreadUtil.Create(thread).Start();
            } 
            return threads;
        }

        /// <summary>
        /// If there are outstanding batches that might ever queue new batches, then they're not done.
        /// We have to walk the pipeline because this particular processor may be waiting on threads or other processors
        /// </summary>
        /// <returns></returns>
        private bool AreAllProcessorsFinished(BatchPipelineStep<T> mainProcessor)
        {
            foreach (BatchPipelineStep<T> processor in mainProcessor.Pipeline)
            {
                if (!processor.Finished)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Row Counting
        /// <summary>
        /// Given this batched upgrade phase, count up all outstanding rows that it will process.
        /// </summary>
        /// <returns></returns>
        public long CountRowsToProcess()
        {
            if (!CheckPreconditions())
            {
                Logger.DebugFormat("'{0}' phase failed precondition check; return 0 for counted rows", Name);
                return 0;
            }
            long tot = 0;
            foreach (Batcher<T> batcher in CreateBatchers())
            {
                tot += batcher.CountRemainingRows();
            }
            return tot;
        }
        #endregion

        public ICollection<UpgradeAutoIndexInfo> GetIndexesToAdd()
        {
            IList<UpgradeAutoIndexInfo> indexes = new List<UpgradeAutoIndexInfo>();
            foreach (Batcher<T> batcher in CreateBatchers())
            {
                // Deferred phases never ask for indexes, but batchers are still created, and that
                // initializes progress.
                if (!Deferred)
                {
                    indexes.Add(new UpgradeAutoIndexInfo(batcher.RowFetcher.TableName, batcher.RowFetcher.IndexColumnNames));   
                }
            }
            return indexes;
        }

        /// <summary>
        /// Benchmarking of thread pool sizes is presumably a representative sample of the resources we're really
        /// using in our market. However, in some cases (Heavy CPU usage in package storage, for example) there will
        /// likely need to be increased managual tuning of workers. So if this integer value is set explicitly, we will
        /// use it instead.
        /// </summary>
        /// <param name="worker"></param>
        /// <returns></returns>
        private int ThreadsPerProcessor(AbstractBatchWorker<T> worker)
        {
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            IDictionary<string, int> threadOverrides = upgradeSettings.ThreadCountOverrides;
            string name = worker.GetType().Name;
            Logger.DebugFormat("Checking for thread count override for {0}", name);
            if (threadOverrides.ContainsKey(name))
            {
                // The override key is the worker's class name, so one setting applies to that
                // worker in every phase.
                int threadCount = threadOverrides[worker.GetType().Name];
                Logger.DebugFormat("Found override for {0}: {1}", name, threadCount);
                return threadCount;
            }
            return ThreadsPerProcessor(worker.Type);
        }

        private int ThreadsPerProcessor(WorkerType workerType)
        {
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            int threadCount;
            switch (workerType)
            {
                case WorkerType.SingleThreaded:
                    // Single-threaded workers ignore the multiplier, which keeps the notify step
                    // running in order.
                    return 1;
                case WorkerType.ReadsFromTargetDatabase:
                case WorkerType.ReadsFromSourceDatabase:
                    threadCount = settings.DatabaseReadThreads;
                    break;
                case WorkerType.ProcessesDataInMemory:
                    threadCount = settings.ProcessingThreads;
                    break;
                case WorkerType.WritesToSource:
                case WorkerType.WritesToTarget:
                    threadCount = settings.DatabaseWriteThreads;
                    break;
                case WorkerType.AccessesFilesystem:
                    threadCount = settings.FilesystemThreads;
                    break;
                default:
                    throw new NotImplementedException("No handler for worker type " + workerType);
            }
            // For example, 2 database read threads with a multiplier of 3 give 6 threads.
            return threadCount * settings.ThreadCountMultiplier;
        }
    }

}
