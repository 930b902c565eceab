/*
 * Sorts the given list of upsert operations in place using UpsertOperation's own ordering.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;

namespace TorsaNor.ScormContentPlayer.Util
{
    public class UpsertSorter
    {
        public static void Sort(List<UpsertOperation> operations)
        {
            operations.Sort();
        }
    }
}
