/*
 * Builds the two halves of a multi-row parameterized INSERT. ExtractParameters flattens every
 * row's parameters into one list and renames each with a 1-based row suffix.
 * PrepareInsertFromUpsert writes the SQL text with placeholders that use the same suffixes. Both
 * must be given the same rows in the same order so that parameter names and placeholders match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public static class UpsertUtil
    {
        public static ArrayList ExtractParameters(IList<UpsertOperation> upserts)
        {
            ArrayList combinedParams = new ArrayList();

            for (int i = 0; i < upserts.Count; i++)
            {
                UpsertOperation upsert = upserts[i];
                foreach (SPParam p in upsert.Parameters)
                {
                    // The suffix is the row's 1-based position, so base name id in the second
                    // upsert becomes id2.
                    combinedParams.Add(p.GetRenamedCopy(p.ParamBaseName + (i + 1)));
                }
            }

            return combinedParams;
        }

        public static string PrepareInsertFromUpsert(IDataHelper dh, UpsertOperation firstRowUpsert, int rowCount)
        {
            var builder = new StringBuilder("INSERT INTO " + firstRowUpsert.Table);
            var headerBuilder = new StringBuilder();
            var valuesBuilder = new StringBuilder();

            foreach (SPParam p in firstRowUpsert.Parameters)
            {
                headerBuilder.Append(dh.QuoteColumn(p.ParamBaseName) + ",");
            }

            // Column list and placeholders come only from the first row, so every row must carry
            // the same parameters in the same order. With prefixed names p and q and rowCount 2,
            // the values text becomes p1,q1), (p2,q2.
            for (var r = 1; r <= rowCount; r++)
            {
                if (r > 1)
                {
                    // Rows are joined by "), (" so the outer "VALUES(" and ")" close the first and
                    // last rows.
                    valuesBuilder.Append("), (");
                }

                foreach (SPParam p in firstRowUpsert.Parameters)
                {
                    valuesBuilder.Append(p.ParamPrefixedName + r + ",");
                }

                // Remove the last comma
                valuesBuilder = valuesBuilder.Remove(valuesBuilder.Length - 1, 1);
            }

            // Remove the last comma
            headerBuilder = headerBuilder.Remove(headerBuilder.Length - 1, 1);

            builder.Append("(" + headerBuilder + ")" + Environment.NewLine +
                "VALUES(" + valuesBuilder + ")" + Environment.NewLine);

            return builder.ToString();
        }
    }
}
