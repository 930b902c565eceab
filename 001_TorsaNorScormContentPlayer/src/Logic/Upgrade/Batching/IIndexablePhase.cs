/*
 * Declares an upgrade phase that can count the rows it will process and list the indexes to add.
 */
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    public interface IIndexablePhase : IUpgradePhase
    {
        long CountRowsToProcess();

        ICollection<UpgradeAutoIndexInfo> GetIndexesToAdd();
    }
}
