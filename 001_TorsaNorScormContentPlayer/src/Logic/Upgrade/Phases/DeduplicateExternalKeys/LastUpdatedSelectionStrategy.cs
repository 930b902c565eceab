/*
 * Picks the duplicate row with the latest update_dt by scanning forward from the first row.
 */
using System;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    /// <summary>
    /// The most recently updated row survives (update_dt); without that column, the first row.
    /// </summary>
    public class LastUpdatedSelectionStrategy : ISurvivorSelectionStrategy
    {
        public int SelectSurvivor(DbRow[] candidates)
        {
            int survivor = 0;
            for (int i = 1; i < candidates.Length; i++)
            {
                // A row without update_dt stops the scan, so the survivor found so far is
                // returned.
                if (!candidates[i].HasColumn("update_dt"))
                {
                    break;
                }
                // Only a strictly later date replaces the survivor, so ties keep the earlier row.
                if (candidates[i].GetNullableDateTime("update_dt") > candidates[survivor].GetNullableDateTime("update_dt"))
                {
                    survivor = i;
                }
            }
            return survivor;
        }
    }
}
