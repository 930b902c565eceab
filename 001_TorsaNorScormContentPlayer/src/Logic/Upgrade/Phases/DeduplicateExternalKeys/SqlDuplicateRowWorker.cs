/*
 * Runs a per-table deduplication SQL statement against the source database for each casualty row
 * of every duplicate group in a batch. ProcessBatch creates one data helper per batch and passes
 * each casualty, with its position in its group, to RunCasualtyQuery, which binds the row's
 * primary key values and, if the query mentions it, that position.
 */
using System;
using System.Collections;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    public class SqlDuplicateRowWorker : AbstractBatchWorker<DeduplicationPayload>
    {
        private readonly DataHelperFactory dataHelperFactory;
        public SqlDuplicateRowWorker(DataHelperFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            
            dataHelperFactory = factory;    
        }
        
        private void RunCasualtyQuery(IDataHelper dataHelper, DeduplicationMetadata metadata, DbRow casualty, int index)
        {
            // Primary key values are placed first; the optional index parameter is appended after
            // them.
            ArrayList parameters = new ArrayList(metadata.ExtractPrimaryKeyColumns(casualty));

            // The index is bound only when the query text contains @casualty_index, a
            // case-sensitive match, so other queries get no extra parameter.
            if (!String.IsNullOrEmpty(metadata.DeduplicationQuery) && metadata.DeduplicationQuery.Contains("@casualty_index"))
            {
                parameters.Add(new SPParam("casualty_index", index, SPParamType.INT));
            }
            
            // With no query configured, the error is reported through UpgradeFacilities and this
            // casualty is not executed.
            if (String.IsNullOrEmpty(metadata.DeduplicationQuery))
            {
                UpgradeFacilities.Instance.StopForError("Tried to run deduplication query for table {0}, but no value was provided for {0}DeduplicationQuery.", metadata.TableName);
                return;
            }
            
            dataHelper.ExecuteSQLNonQuery(metadata.DeduplicationQuery, parameters);
        }
        
        public override WorkerType Type
        {
            get { return WorkerType.WritesToSource; }
        }
        
        public override void ProcessBatch(Batch<DeduplicationPayload> batch)
        {
            DeduplicationMetadata metadata = batch.Payload.Metadata;
            IDataHelper dataHelper = dataHelperFactory.CreateDataHelper();
            
            foreach (DeduplicationResult duplicate in batch.Payload.Duplicates)
            {
                // The index restarts at 0 for each duplicate group, so a group with three
                // casualties passes 0, 1 and 2.
                for (int i = 0; i < duplicate.Casualties.Count; i++)
                {
                    RunCasualtyQuery(dataHelper, metadata, duplicate.Casualties[i], i);
                    
                }
            }

        }
    }
}
