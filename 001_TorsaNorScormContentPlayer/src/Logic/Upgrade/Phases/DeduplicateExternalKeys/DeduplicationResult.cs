/*
 * Splits a set of duplicate rows into the row at survivorIndex and the others in their original
 * order. For example, three rows with index 1 keep row 1, and rows 0 and 2 become casualties.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
  public class DeduplicationResult
  {
    public DeduplicationResult(DbRow[] duplicates, int survivorIndex)
    {
      Survivor = duplicates[survivorIndex];
      Casualties = new List<DbRow>();
      for (int i = 0; i < duplicates.Length; i++)
      {
        if (i != survivorIndex)
        {
          Casualties.Add(duplicates[i]);
        }

      }
    }

    public DbRow Survivor { get; private set; }
    public IList<DbRow> Casualties { get; private set; }
  }
}
