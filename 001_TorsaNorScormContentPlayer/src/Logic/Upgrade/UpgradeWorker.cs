/*
 * Runs one batch pipeline step on the Worker polling loop, tying its stop flag and error handling
 * to a SharedUpgradeState. DoWork delegates to the processor, so the loop keeps pulling batches
 * while ProcessNextBatch returns true, then sleeps before polling again.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class UpgradeWorker<T> : Worker
    {
        private BatchPipelineStep<T> processor;

        /// <summary>
        /// The base constructor used here sets a 10 ms sleep timeout and turns on pause-on-error.
        /// </summary>
        public UpgradeWorker(SharedUpgradeState upgradeState, BatchPipelineStep<T> processor, string id)
            : base(10, id)
        {
            if (upgradeState == null) throw new ArgumentNullException("upgradeState");
            UpgradeState = upgradeState;
            Processor = processor;
        }

        public SharedUpgradeState UpgradeState { get; private set; }

        public BatchPipelineStep<T> Processor
        {
            get { return processor; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");

                // The processor may be replaced only once the current one reports Finished. The
                // first assignment, made from the constructor, is always accepted.
                if (processor == null)
                {
                    processor = value;
                }
                else if (!processor.Finished)
                {
                    throw new InvalidOperationException("Attempted to change UpgradeWorker's processor before finishing the original one");
                }
                else
                {
                    processor = value;
                }
            }
        }

        public override bool ShouldStop
        {
            // Stops when either this worker or the shared state asks for a stop. The setter
            // touches only this worker's own flag.
            get { return base.ShouldStop || UpgradeState.ShouldStop; }
            set { base.ShouldStop = value; }
        }

        protected override void HandleException(Exception ex)
        {
            // Runs after the base loop has paused the worker and logged the error, and tells the
            // shared state to stop for this exception.
            UpgradeState.StopForError(ex);
        }

        public override bool DoWork()
        {
            return Processor.ProcessNextBatch();
        }
    }
}
