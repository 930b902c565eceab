using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    /// <summary>
    /// Cuts one table's rows into batches of batchSize rows, starting after the saved progress keys when they
    /// fit the row fetcher, else at the first row. Finished once a page comes back short.
    /// </summary>
    public class Batcher<T>
    {
        private readonly int batchSize;
        private readonly string progressIdentifier;
        private IList<SPParam> currentKeyParameters;
        private int sequence;

        public Batcher(RowFetcher rowFetcher, int batchSize, string progressIdentifier, IList<SPParam> startParameters)
        {
            RowFetcher = rowFetcher;
            this.batchSize = batchSize;
            this.progressIdentifier = progressIdentifier;
            currentKeyParameters = startParameters != null && startParameters.Count > 0 && rowFetcher.ValidateKeyParameters(startParameters)
                ? startParameters
                : new List<SPParam>();
        }

        public RowFetcher RowFetcher { get; private set; }

        public string TableName
        {
            get { return RowFetcher.TableName; }
        }

        public bool Finished { get; private set; }

        public int CountRemainingRows()
        {
            return RowFetcher.CountRemainingRows(currentKeyParameters);
        }

        /// <summary>
        /// The next batch carrying the given payload, or null when no rows remain.
        /// </summary>
        public Batch<T> GetNextBatch(T payload)
        {
            if (Finished)
            {
                return null;
            }
            DbRow[] rows = RowFetcher.FetchRows(currentKeyParameters, batchSize);
            if (batchSize <= 0 || rows.Length < batchSize)
            {
                Finished = true;
            }
            if (rows.Length == 0)
            {
                return null;
            }

            IList<SPParam> nextKeys = GetKeyParameters(rows[rows.Length - 1]);
            currentKeyParameters = nextKeys;
            return new Batch<T>(payload, rows, progressIdentifier, TableName, sequence++, nextKeys);
        }

        private IList<SPParam> GetKeyParameters(DbRow lastRow)
        {
            TableInfo table = RowFetcher.TableDefinition;
            var keys = new List<SPParam>();
            foreach (string column in RowFetcher.IndexColumnNames)
            {
                keys.Add(new UpgradeSPParam(column, lastRow.GetObject(column), table.GetColumn(column).TypeDefinition.ParamType));
            }
            return keys;
        }
    }
}
