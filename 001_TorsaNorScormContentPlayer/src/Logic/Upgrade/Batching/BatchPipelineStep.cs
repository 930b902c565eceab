using System.Collections.Generic;
using System.Threading;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    /// <summary>
    /// One step of a batch pipeline: a queue of batches, segmented by table, in front of one worker. A processed
    /// batch goes on to the next step. When a step reaches a table's first batch it runs the worker's
    /// PreprocessTable and opens the table at the next step; once the table is finished and drained it runs
    /// PostprocessTable and finishes the table at the next step. Several threads may call ProcessNextBatch.
    /// </summary>
    public class BatchPipelineStep<T>
    {
        private readonly object sync = new object();
        private readonly SegmentedQueue<Batch<T>> queue = new SegmentedQueue<Batch<T>>();
        private int inFlight;

        public BatchPipelineStep(AbstractBatchWorker<T> batchWorker)
        {
            BatchWorker = batchWorker;
        }

        public AbstractBatchWorker<T> BatchWorker { get; private set; }

        public BatchPipelineStep<T> NextPipelineStep { get; set; }

        /// <summary>Queued batches above this count make Enqueue wait (0: no limit).</summary>
        public int MaxQueueLength { get; set; }

        /// <summary>This step and the ones after it, in order.</summary>
        public IEnumerable<BatchPipelineStep<T>> Pipeline
        {
            get
            {
                for (BatchPipelineStep<T> step = this; step != null; step = step.NextPipelineStep)
                {
                    yield return step;
                }
            }
        }

        public int Count
        {
            get { lock (sync) { return queue.Count; } }
        }

        /// <summary>True when nothing is queued, running or waiting for its table to be closed.</summary>
        public bool Finished
        {
            get
            {
                lock (sync)
                {
                    return queue.Count == 0 && inFlight == 0 && !queue.IsFrontSegmentSelected && queue.IsBackSegmentFinalized;
                }
            }
        }

        public void StartNewTable(string tableName)
        {
            lock (sync)
            {
                queue.StartNewSegment(tableName);
                Monitor.PulseAll(sync);
            }
        }

        public void FinishCurrentTable()
        {
            lock (sync)
            {
                queue.FinalizeBackSegment();
                Monitor.PulseAll(sync);
            }
        }

        public void Enqueue(Batch<T> batch)
        {
            lock (sync)
            {
                while (MaxQueueLength > 0 && queue.Count >= MaxQueueLength && !UpgradeFacilities.Instance.UpgradeState.ShouldStop)
                {
                    Monitor.Wait(sync, 500);
                }
                queue.Enqueue(batch);
            }
        }

        /// <summary>
        /// Processes one queued batch, opening or closing tables on the way. False when there was nothing to do.
        /// </summary>
        public bool ProcessNextBatch()
        {
            Batch<T> batch;
            lock (sync)
            {
                if (inFlight == 0 && queue.CanAdvanceFrontSegment && queue.SegmentCount > 0)
                {
                    if (queue.IsFrontSegmentSelected)
                    {
                        string finishedTable = queue.FrontSegmentName;
                        BatchWorker.PostprocessTable(finishedTable);
                        if (NextPipelineStep != null)
                        {
                            NextPipelineStep.FinishCurrentTable();
                        }
                    }
                    string table = queue.AdvanceFrontSegment();
                    if (table != null)
                    {
                        BatchWorker.PreprocessTable(table);
                        if (NextPipelineStep != null)
                        {
                            NextPipelineStep.StartNewTable(table);
                        }
                    }
                }
                if (!queue.FrontSegmentHasItems)
                {
                    return false;
                }
                batch = queue.Dequeue();
                inFlight++;
                Monitor.PulseAll(sync);
            }

            try
            {
                BatchWorker.ProcessBatch(batch);
                if (NextPipelineStep != null)
                {
                    NextPipelineStep.Enqueue(batch);
                }
            }
            finally
            {
                lock (sync)
                {
                    inFlight--;
                }
            }
            return true;
        }

        /// <summary>Drops whatever is still queued along the pipeline.</summary>
        public void Cleanup()
        {
            foreach (BatchPipelineStep<T> step in Pipeline)
            {
                lock (step.sync)
                {
                    step.queue.Clear();
                }
            }
        }
    }
}
