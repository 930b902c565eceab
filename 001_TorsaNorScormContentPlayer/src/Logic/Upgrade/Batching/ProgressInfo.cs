using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    /// <summary>
    /// What the commit observers learn of a finished batch: which progress record and table it belongs to, its
    /// place in the sequence, how many source rows it held and skipped, and the keys to resume after it.
    /// </summary>
    public class ProgressInfo
    {
        public ProgressInfo(string progressIdentifier, string tableName, int sequence, int totalRows, IList<SPParam> nextBatchKeyParameters)
        {
            ProgressIdentifier = progressIdentifier;
            TableName = tableName;
            Sequence = sequence;
            TotalRows = totalRows;
            NextBatchKeyParameters = nextBatchKeyParameters;
        }

        public string ProgressIdentifier { get; private set; }

        public string TableName { get; private set; }

        public int Sequence { get; private set; }

        public int TotalRows { get; private set; }

        public IList<SPParam> NextBatchKeyParameters { get; private set; }

        public int SkippedRows { get; internal set; }
    }
}
