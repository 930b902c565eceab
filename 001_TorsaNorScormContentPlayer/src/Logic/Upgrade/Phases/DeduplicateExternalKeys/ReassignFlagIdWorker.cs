/*
 * Resolves duplicate groups by giving each casualty a new flag value above the largest one already
 * stored for the survivor's external key. For each group, MaxFlagValue reads that maximum once,
 * then the casualties are updated one by one by primary key with consecutive values. The data
 * helper and query helper are created once per batch and shared by every group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    /// <summary>
    /// The REASSIGN mode: each casualty gets a flag value (version or instance number) past the largest one
    /// its external key already has, so the keys become unique and every row is kept.
    /// </summary>
    public class ReassignFlagIdWorker : AbstractBatchWorker<DeduplicationPayload>
    {
        private readonly DataHelperFactory dataHelperFactory;

        public ReassignFlagIdWorker(DataHelperFactory dataHelperFactory)
        {
            if (dataHelperFactory == null) { throw new ArgumentNullException("dataHelperFactory"); }
            this.dataHelperFactory = dataHelperFactory;
        }

        public override WorkerType Type
        {
            get { return WorkerType.WritesToSource; }
        }

        public override void ProcessBatch(Batch<DeduplicationPayload> batch)
        {
            DeduplicationMetadata metadata = batch.Payload.Metadata;
            IDataHelper dataHelper = dataHelperFactory.CreateDataHelper();
            SimpleQueryHelper helper = SimpleQueryHelper.GetRawQueryHelper(dataHelperFactory, metadata.TableName);
            foreach (DeduplicationResult duplicate in batch.Payload.Duplicates)
            {
                // Numbering restarts for each group: if the largest stored value is 3 and the
                // group has two casualties, they get 4 and 5.
                int next = MaxFlagValue(dataHelper, metadata, duplicate.Survivor) + 1;
                foreach (DbRow casualty in duplicate.Casualties)
                {
                    helper.Update(metadata.ExtractPrimaryKeyColumns(casualty),
                        new SPParam(metadata.FlagColumn, next++, SPParamType.INT));
                }
            }
        }

        private static int MaxFlagValue(IDataHelper dataHelper, DeduplicationMetadata metadata, DbRow survivor)
        {
            var conditions = new List<string>();
            var parameters = new ArrayList();
            foreach (SPParam key in metadata.ExtractExternalKeyColumns(survivor))
            {
                // The flag column is left out of the match so the maximum spans every flag value
                // under the same remaining key columns. Case is ignored when comparing the column
                // names.
                if (string.Equals(key.ParamBaseName, metadata.FlagColumn, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                conditions.Add(key.ParamBaseName + " = " + key.ParamPrefixedName);
                parameters.Add(key);
            }
            // With no other key columns the WHERE clause is dropped, and the maximum is taken over
            // the whole table.
            string sql = "SELECT MAX(" + metadata.FlagColumn + ") FROM " + metadata.TableName
                         + (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : "");
            return dataHelper.ExecuteSQLReturnInt(sql, parameters);
        }
    }
}
