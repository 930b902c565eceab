/*
 * Runs PENS processing on background threads when configuration does not ask for synchronous
 * processing. The constructor creates the workers: two for receipt, two for download and one for
 * import. Each worker is paired with a thread that has not been started, and the pairs are kept in
 * the workers table. Start launches the threads, and RequestStop raises each worker's ShouldStop
 * flag. Callers then poll AreAnyWorkersRunning until every thread has ended.
 */
using System.Collections;
using System.IO;
using System.Threading;
using log4net;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic {

    /// <summary>
    /// You guessed it, a processor for Pens. To use,
    /// create one of these and call start.
    /// </summary>
    public class PensAsyncProcessor : IBackgroundProcessor {

        private string processorName;

        /// <summary>
        /// Maps each PensStepWorker to the thread created for it. In synchronous mode it stays
        /// empty, so Start does nothing and AreAnyWorkersRunning returns false.
        /// </summary>
        IDictionary workers = new Hashtable();

        public PensAsyncProcessor(string processorName) {
            // Every worker is built with processorName, so it must be set before the workers are
            // added.
            this.processorName = processorName;

            if(!IsProcessingSync()) {
                AddWorker(PensInternalStep.RECEIPT, 0);
                AddWorker(PensInternalStep.RECEIPT, 1);
                AddWorker(PensInternalStep.DOWNLOAD, 0);
                AddWorker(PensInternalStep.DOWNLOAD, 1);
                AddWorker(PensInternalStep.IMPORT, 0);
            }
        }

        public PensAsyncProcessor() : this(EngineInstanceId.GetEngineInstanceId()) {}

        public static bool IsProcessingSync() {
            // The second argument, "true", is passed as the fallback value for Pens_Process_Sync.
            string sync_setting = Integration.Implementation.GetConfigurationSetting("Pens_Process_Sync", "true");
            return CommonFunctions.ConvertStringToBoolean(sync_setting);
        }

        private void AddWorker(PensInternalStep step, int instance) {
            PensStepWorker worker = new PensStepWorker(step, instance, processorName);
            Thread workerThread = ThreadUtil.Create(worker, 1);

            workers.Add(worker, workerThread);
        }

        /// <summary>
        /// Call this only once, because Thread.Start throws on a thread that has already been
        /// started.
        /// </summary>
        public void Start() {
            foreach(Thread workerThread in workers.Values) {
                workerThread.Start();
            }
        }

        /// <summary>
        /// Only sets flags and returns at once; each thread ends when its worker notices
        /// ShouldStop.
        /// </summary>
        public void RequestStop() {
            foreach(PensStepWorker worker in workers.Keys) {
                worker.ShouldStop = true;
            }
        }

        public bool AreAnyWorkersRunning() {
            foreach(Thread workerThread in workers.Values) {
                if(workerThread.IsAlive) {
                    return true;
                }
            }
            return false;
        }

        public IDictionary Workers {
            get { return workers;}
        }

        /// <summary>
        /// Does not wait for the threads to finish; poll AreAnyWorkersRunning for that.
        /// </summary>
        public void Cleanup() {
            RequestStop();
        }

        public void close() {
            Cleanup();
        }
    }
}
