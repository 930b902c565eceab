using System.Collections.Generic;
using System.Threading;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    /// <summary>
    /// One batch of source rows read by a Batcher, with the payload the pipeline's workers fill in as the batch
    /// passes through them.
    /// </summary>
    public class Batch<T>
    {
        private int skippedRows;

        public Batch(T payload, IList<DbRow> sourceRows, string progressIdentifier, string tableName, int sequence,
                     IList<SPParam> nextBatchKeyParameters)
        {
            Payload = payload;
            SourceRows = sourceRows;
            ProgressIdentifier = progressIdentifier;
            TableName = tableName;
            Sequence = sequence;
            NextBatchKeyParameters = nextBatchKeyParameters;
        }

        public T Payload { get; private set; }

        public IList<DbRow> SourceRows { get; private set; }

        public string ProgressIdentifier { get; private set; }

        public string TableName { get; private set; }

        public int Sequence { get; private set; }

        /// <summary>The keys of the batch's last row: the next batch starts after them.</summary>
        public IList<SPParam> NextBatchKeyParameters { get; private set; }

        public int SkippedRows
        {
            get { return skippedRows; }
        }

        /// <summary>Counts a source row that the upgrade leaves out on purpose.</summary>
        public void MarkSkippedSourceRow()
        {
            Interlocked.Increment(ref skippedRows);
        }

        public ProgressInfo ProgressInfo
        {
            get
            {
                var info = new ProgressInfo(ProgressIdentifier, TableName, Sequence, SourceRows.Count, NextBatchKeyParameters);
                info.SkippedRows = SkippedRows;
                return info;
            }
        }
    }
}
