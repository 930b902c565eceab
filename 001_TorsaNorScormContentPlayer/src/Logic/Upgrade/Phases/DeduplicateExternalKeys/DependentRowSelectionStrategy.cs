/*
 * Picks which of several duplicate rows survives by asking the database how many rows of the
 * dependent table refer to each candidate through its primary key values. SelectSurvivor runs one
 * COUNT query per candidate through CountDependents and keeps the index of the highest count.
 */
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    /// <summary>
    /// The row that most rows of the dependent table point at survives (they refer to it by the primary key
    /// columns); ties go to the earlier row.
    /// </summary>
    public class DependentRowSelectionStrategy : ISurvivorSelectionStrategy
    {
        private readonly IDataHelper dataHelper;
        private readonly IList<string> primaryKeyColumns;
        private readonly string dependentTable;

        public DependentRowSelectionStrategy(IDataHelper dataHelper, IList<string> primaryKeyColumns, string dependentTable)
        {
            this.dataHelper = dataHelper;
            this.primaryKeyColumns = primaryKeyColumns;
            this.dependentTable = dependentTable;
        }

        public int SelectSurvivor(DbRow[] candidates)
        {
            int survivor = 0;
            // Starting below zero lets the first candidate win even with no dependents. The strict
            // comparison keeps the earlier index on ties, so counts 2, 5, 5 give index 1. An empty
            // array yields 0.
            int mostDependents = -1;
            for (int i = 0; i < candidates.Length; i++)
            {
                int dependents = CountDependents(candidates[i]);
                if (dependents > mostDependents)
                {
                    mostDependents = dependents;
                    survivor = i;
                }
            }
            return survivor;
        }

        private int CountDependents(DbRow candidate)
        {
            var conditions = new List<string>();
            var parameters = new ArrayList();
            // Builds one equality per primary key column, such as id = @id AND seq = @seq, with
            // the candidate's values as parameters.
            foreach (string column in primaryKeyColumns)
            {
                conditions.Add(column + " = @" + column);
                parameters.Add(new SPParam(column, candidate.GetObject(column)));
            }
            string sql = "SELECT COUNT(*) FROM " + dependentTable + " WHERE " + string.Join(" AND ", conditions);
            return dataHelper.ExecuteSQLReturnInt(sql, parameters);
        }
    }
}
