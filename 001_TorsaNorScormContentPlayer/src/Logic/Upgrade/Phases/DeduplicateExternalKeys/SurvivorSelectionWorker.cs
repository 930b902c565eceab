/*
 * For each source row naming a duplicated external key, queries the table for all rows carrying
 * that key and asks a strategy which one survives. The rest become casualties in a
 * DeduplicationResult, which is added to the batch payload. Tables with a dependent table get a
 * strategy built on the primary key columns and that dependent table; all others fall back to a
 * last-updated strategy. A cap on casualties per key, read from the upgrade settings, stops the
 * batch with an exception when it is exceeded.
 */
using System;
using System.Linq;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    public class SurvivorSelectionWorker : AbstractBatchWorker<DeduplicationPayload>
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SurvivorSelectionWorker));

        public SurvivorSelectionWorker(DataHelperFactory dataHelperFactory)
        {
            if (dataHelperFactory == null) { throw new ArgumentNullException("dataHelperFactory"); }
            DataHelperFactory = dataHelperFactory;
        }

        public DataHelperFactory DataHelperFactory { get; private set; }

        private ISurvivorSelectionStrategy GetSelector(DeduplicationMetadata metadata)
        {
            // The strategy is built once per batch and reused for every row in it. The
            // dependent-table variant holds its own data helper from the factory.
            if (metadata.HasDependentTable)
            {
                return (new DependentRowSelectionStrategy(
                        DataHelperFactory.CreateDataHelper(),
                        metadata.SourceDefinition.PrimaryKey.Columns,
                        metadata.DependentTable));
            }

            return (new LastUpdatedSelectionStrategy());
        }

        public override WorkerType Type
        {
            get { return WorkerType.ReadsFromSourceDatabase; }
        }

        public override void ProcessBatch(Batch<DeduplicationPayload> batch)
        {
            // Read once per batch, so each key in the batch is checked against the same limit.
            int maxCasualtiesPerSurvivor = ConfigurationManager.GetUpgradeSettings().MaxCasualtiesPerDuplicate;
            DeduplicationMetadata metadata = batch.Payload.Metadata;

            SimpleQueryHelper helper = SimpleQueryHelper.GetRawQueryHelper(
                DataHelperFactory,
                metadata.TableName);

            ISurvivorSelectionStrategy selector = GetSelector(batch.Payload.Metadata);

            foreach (DbRow row in batch.SourceRows)
            {
                // Passes the row's external key values, with "*" for all columns, to the raw query
                // helper for the table. The returned array holds the candidates, and the
                // selector's index picks the survivor from it.
                DbRow[] rows = helper.Query(
                    metadata.ExtractExternalKeyColumns(row),
                    new string[] { "*" });

                int selectedSurvivorIndex = selector.SelectSurvivor(rows);

                DeduplicationResult result = new DeduplicationResult(rows, selectedSurvivorIndex);

                // The logged count adds one for the survivor. For example, four matching rows with
                // one survivor log "(4)".
                string logString = "Discovered duplicate external key (" + (result.Casualties.Count + 1) + ") on " + batch.TableName + ".";
                foreach (string keyColumn in metadata.SourceExternalKeyColumns)
                {
                    logString += " " + keyColumn + ": " + row.GetString(keyColumn) + ".";
                }
                Logger.InfoFormat(logString);

                // The check comes after logging and is strictly greater-than, so a count equal to
                // the limit passes. With a limit of 5 and 7 rows found, there are 6 casualties and
                // the batch throws. Results added for earlier rows stay in the payload.
                if (result.Casualties.Count > maxCasualtiesPerSurvivor)
                {
                    throw new Exception(String.Format(
                        "Encountered {0} casualty rows, more than the maximum of {1}. " +
                        "If this is expected, increase the value of {2} in your upgrade configuration file.",
                        result.Casualties.Count,
                        maxCasualtiesPerSurvivor,
                        "MaxCasualtiesPerDuplicate"));
                }

                batch.Payload.Duplicates.Add(result);
            }
        }
    }
}
