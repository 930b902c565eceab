/*
 * Base class for one step in a batch upgrade pipeline; each step handles whole batches of payload
 * type T.
 */
using System;
using System.Data.SqlClient;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
	public abstract class AbstractBatchWorker<T>
	{
		/// <summary>
		/// Sets how many threads run this step unless a per-class override exists; SingleThreaded
		/// means exactly one.
		/// </summary>
		public abstract WorkerType Type { get; }

		public abstract void ProcessBatch(Batch<T> batch);

		public virtual void PreprocessTable(string tableName) { }
		public virtual void PostprocessTable(string tableName) { }
	}
}
