namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    /// <summary>
    /// Kinds of work a worker does, which decide what it may run alongside.
    /// </summary>
    public enum WorkerType
    {
        /// <summary>
        /// When the worker is not runnable in parallel with any other phase.
        /// </summary>
        SingleThreaded,

        /// <summary>
        /// When the worker runs a query against the target database.
        /// </summary>
        ReadsFromTargetDatabase,

        /// <summary>
        /// When the worker runs a query against the source database.
        /// </summary>
        ReadsFromSourceDatabase,

        /// <summary>
        /// When the worker is CPU bound.
        /// </summary>
        ProcessesDataInMemory,

        /// <summary>
        /// When the worker writes to the source database.
        /// </summary>
        WritesToSource,

        /// <summary>
        /// When the worker writes to the target database.
        /// </summary>
        WritesToTarget,

        /// <summary>
        /// When the worker accesses the filesystem.
        /// </summary>
        AccessesFilesystem
    }
}
