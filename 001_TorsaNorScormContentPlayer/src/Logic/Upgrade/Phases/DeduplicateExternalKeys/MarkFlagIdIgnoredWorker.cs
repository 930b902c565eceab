/*
 * Resolves duplicate groups by writing the deleted flag value into each casualty row of the
 * batch's table, leaving survivors untouched. One query helper is built per batch, and each
 * casualty is updated by its primary key.
 */
using System;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    /// <summary>
    /// The DELETE mode: each casualty's flag column gets the value that makes the row copy leave the row out.
    /// </summary>
    public class MarkFlagIdIgnoredWorker : AbstractBatchWorker<DeduplicationPayload>
    {
        private readonly DataHelperFactory dataHelperFactory;

        public MarkFlagIdIgnoredWorker(DataHelperFactory dataHelperFactory)
        {
            if (dataHelperFactory == null) { throw new ArgumentNullException("dataHelperFactory"); }
            this.dataHelperFactory = dataHelperFactory;
        }

        /// <summary>
        /// Reports that this worker writes to the source table rather than only reading it.
        /// </summary>
        public override WorkerType Type
        {
            get { return WorkerType.WritesToSource; }
        }

        public override void ProcessBatch(Batch<DeduplicationPayload> batch)
        {
            DeduplicationMetadata metadata = batch.Payload.Metadata;
            SimpleQueryHelper helper = SimpleQueryHelper.GetRawQueryHelper(dataHelperFactory, metadata.TableName);
            foreach (DeduplicationResult duplicate in batch.Payload.Duplicates)
            {
                foreach (DbRow casualty in duplicate.Casualties)
                {
                    // The row is located by its primary key columns, so casualties sharing the
                    // external key are each updated separately. The flag is sent as an integer
                    // parameter.
                    helper.Update(metadata.ExtractPrimaryKeyColumns(casualty),
                        new SPParam(metadata.FlagColumn, metadata.FlagDeletedValue, SPParamType.INT));
                }
            }
        }
    }
}
