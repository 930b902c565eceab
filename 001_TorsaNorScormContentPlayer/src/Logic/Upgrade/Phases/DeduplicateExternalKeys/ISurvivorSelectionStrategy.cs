/*
 * Declares how to pick one survivor among duplicate candidate rows, returning an int that
 * identifies it.
 */
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    public interface ISurvivorSelectionStrategy
    {

        int SelectSurvivor(DbRow[] candidates);

    }
}
