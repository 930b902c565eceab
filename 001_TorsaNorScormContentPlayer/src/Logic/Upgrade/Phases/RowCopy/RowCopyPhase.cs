/*
 * Copies rows in batches from source to target, either as the normal row copy or as deferred
 * processing. The constructor's flag picks which one. The flag selects the table set, the phase
 * name, the progress ids and whether a start-after filter applies. Each batch payload is a list of
 * parameter rows. The payload first passes through a ConvertingBatchWorker that holds the
 * conversions for every listed table, and then through RowCopyWriteWorker, which writes it to the
 * target environment.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.RowCopy;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.RowCopy
{
    public class RowCopyPhase : BatchedUpgradePhase<IList<IList<SPParam>>>
    {
        /// <summary>
        /// Set once in the constructor. It controls every mode-dependent choice in this class.
        /// </summary>
        private readonly bool deferred;

        public RowCopyPhase(bool deferred) { this.deferred = deferred; }


        protected override bool Deferred
        {
            get
            {
                return deferred;
            }
        }

        public override string Name
        {
            get { return Deferred ? "Row-based Deferred Processing" : "Row Copy"; }
        }

        protected override string GenerateProgressId(string tableName)
        {
            return Deferred ? UpgradeFacilities.DeferredProgressId(tableName) : UpgradeFacilities.RowCopyProgressId(tableName);
        }

        protected override IList<IList<SPParam>> CreatePayload(string table)
        {
            return new List<IList<SPParam>>();
        }
        public override string[] TablesToBatch()
        {
            var tables = Deferred ? UpgradeFacilities.Instance.DeferredTables
                                  : UpgradeFacilities.Instance.AllRowCopyTables;
            // Comparison ignores case, so names that differ only in case, such as "Foo" and "foo",
            // are batched once.
            ICollection<string> toBatch = new HashSet<string>(tables, System.StringComparer.OrdinalIgnoreCase);
            // Removal loops over this separate copy, because removing from toBatch while
            // enumerating it would throw InvalidOperationException.
            var lessUpgradedTables = new List<string>(toBatch);

            if (!Deferred)
            {
                // we don't want to bother carrying forward some tables if
                // they're just going to be replaced
                foreach(var tableName in lessUpgradedTables)
                {
                    // In non-deferred mode, tables marked for custom row copy are left out of this
                    // batching.
                    if (UpgradeFacilities.Instance.Migrations.ShouldTableBeCustomRowCopied(tableName))
                    {
                        toBatch.Remove(tableName);
                    }
                }
            }


            // Array order follows the HashSet's enumeration, not the order of the configured table
            // list.
            var result = new string[toBatch.Count];
            var index = 0;
            foreach (var tableName in toBatch)
            {
                result[index++] = tableName;
            }
            return result;
        }

        protected override RowFetcher CreateRowFetcher(string tableName)
        {
            // The cast needs the base fetcher to be a KeyOrderedRowFetcher.
            var retVal = ((KeyOrderedRowFetcher)base.CreateRowFetcher(tableName));
            var settings = ConfigurationManager.GetUpgradeSettings();
            // Only the non-deferred copy with RowCopyStartAfter set limits rows to update_dt >=
            // that value. Deferred processing fetches every row.
            if (!Deferred && settings.RowCopyStartAfter != null)
            {
                retVal.AddWhereCondition("update_dt >= @start_after",
                                    new SPParam("start_after",
                                    settings.RowCopyStartAfter.Value));
            }
            return retVal;
        }

        private System.Collections.Generic.ICollection<string> GetTableNames()
        {
            return Deferred ? UpgradeFacilities.Instance.DeferredTables : UpgradeFacilities.Instance.AllRowCopyTables;
        }

        protected override IList<AbstractBatchWorker<IList<IList<SPParam>>>> CreateProcessingSteps()
        {
            IList<AbstractBatchWorker<IList<IList<SPParam>>>> processingSteps = new List<AbstractBatchWorker<IList<IList<SPParam>>>>();
            ConvertingBatchWorker batchWorker = new ConvertingBatchWorker();
            // Uses the unfiltered table set, so conversions are also registered for tables that
            // TablesToBatch dropped for custom row copy.
            foreach (var tableName in GetTableNames())
            {
                batchWorker.RegisterConversion(UpgradeFacilities.Instance.Migrations.DetermineTableConversions(tableName, Deferred));
            }
            // Order matters: rows are converted before the write worker sees them.
            processingSteps.Add(batchWorker);
            processingSteps.Add(new RowCopyWriteWorker(UpgradeFacilities.Instance.Target, Deferred));
            return processingSteps;
        }
    }
}
