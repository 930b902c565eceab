/*
 * Estimates how many characters each upsert row adds to a multi-row VALUES list and supplies that
 * as the row's score, with the constructor's limit as the maximum, for the
 * AbstractUpsertAccumulator base class to compare against. Lengths are counted in characters of
 * the SQL text, not in bytes of the parameter data.
 */
using System;
using System.Text;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public class SizeInBytesTracker : AbstractUpsertAccumulator
    {
        private const int comma = 1;
        private const int whiteSpace = 1;
        private const int parentheses = 2;
        private const int quotes = 2;

        private readonly int maxSize;

        public SizeInBytesTracker(int maxSize)
        {
            // Zero or negative limits are rejected, so MaxScore is always at least 1.
            if (maxSize <= 0)
            {
                throw new ArgumentOutOfRangeException("maxSize", maxSize, "maxSize must be > 0");
            }

            this.maxSize = maxSize;
        }

        protected override int MaxScore
        {
            get { return maxSize; }
        }

        protected override int ScoreUpsert(UpsertOperation upsert)
        {
            // 2 for the row's parentheses plus 1 for the comma before it. Example: a row with a
            // single numeric value 42 scores 3 + 2 + 1 + 1 = 7.
            int currentRowTotal = 3; // Parentheses + 1 for previous comma

            foreach (SPParam p in upsert.Parameters)
            {
                if (p.ParamValue == null || p.ParamValue == DBNull.Value)
                {
                    currentRowTotal += "NULL".Length;
                }
                else if (p.ParamType == SPParamType.BINARY || p.ParamType == SPParamType.BLOB)
                {
                    var imageVal = (byte[]) p.ParamValue;
                    // Binary values are counted as their bytes decoded as UTF-8 text with each
                    // double quote escaped, plus two quotes and the length of the "_binary"
                    // marker.
                    var hexImageVal = Encoding.UTF8.GetString(imageVal).Replace("\"", "\\\"");
                    currentRowTotal += hexImageVal.Length + quotes + "_binary".Length;
                }
                else
                {
                    // Non-numeric values are counted with surrounding quotes, so the string abc
                    // scores 2 + 3 before the trailing comma and space.
                    if (!SPParamTypeHelper.IsNumericType(p.ParamType))
                    {
                        currentRowTotal += quotes;
                    }
                    currentRowTotal += p.ParamValue.ToString().Length;
                }

                // comma + whitespace
                currentRowTotal += comma + whiteSpace;
            }

            return currentRowTotal;
        }
    }
}
