/*
 * Adds the number of rows that each registered indexable phase reports into the shared
 * UpgradeFacilities.Instance.TotalRowsToProcess. Phases must be registered through
 * AddIndexablePhase before Execute runs. Execute asks them in the order they were registered.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using System;
    using System.Collections.Generic;

    using Batching;
    using Logging;

    public class CountUpgradeableRowsPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(CountUpgradeableRowsPhase));
        private readonly IList<IIndexablePhase> indexablePhases = new List<IIndexablePhase>();
        public string Name => "Count Upgradeable Rows";

        public void AddIndexablePhase(IIndexablePhase indexable)
        {
            // A null phase is rejected when it is registered, so Execute never meets a null entry.
            if (indexable == null)
            {
                throw new ArgumentNullException(nameof(indexable));
            }
            indexablePhases.Add(indexable);
        }

        public void Execute()
        {
            foreach (IIndexablePhase ip in indexablePhases)
            {
                Logger.DebugFormat("Counting rows to process for '{0}' phase.", ip.Name);
                // The count is added to whatever the total already held; it does not replace it.
                // For example, counts of 100 and 250 on top of 0 leave 350.
                UpgradeFacilities.Instance.TotalRowsToProcess += ip.CountRowsToProcess();
                Logger.DebugFormat("Setting total rows to process to '{0}'",UpgradeFacilities.Instance.TotalRowsToProcess);
            }

            Logger.InfoFormat("Found {0} total rows to process.", UpgradeFacilities.Instance.TotalRowsToProcess);
        }
    }
}
