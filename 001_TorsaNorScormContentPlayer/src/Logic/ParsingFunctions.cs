using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// A class of common functions
    /// </summary>
    public class ParsingFunctions
    {
        /// <summary>
        /// Matches a '?' inside a value that is followed by another name=, such as "a=1?b=2", where
        /// the second '?' should have been '&amp;'.
        /// </summary>
        private static readonly Regex doubleQuestionMarkExp = new Regex("=[^=\\?&]*(\\?)[^=\\?&]+=");

        #region Split functions for reading CSV data

        /// <summary>
        /// Takes a CSV (comma delimited string) and splits it into an ArrayList with respect for quoted
        /// values that have commas in them.
        /// Code modified from http://support.microsoft.com/kb/q315731 and enhanced accordingly
        /// </summary>
        /// <param name="strLine">The string to split into an ArrayList</param>
        /// <returns>An ArrayList containing the split values</returns>
        public static ArrayList SplitCommaDelimitedStringWithOptionalQuotes(string strLine)
        {
            // Quote characters toggle quoted mode and are never kept. A comma inside quotes is
            // data, so 'a,"b,c"' gives "a" and "b,c".
            char qualifier = '"';
            char delimiter = ',';

            ArrayList al = new ArrayList();

            bool inQual = false;
            StringBuilder sbValue = new StringBuilder();

            foreach (char c in strLine.ToCharArray())
            {
                if (c == qualifier)
                {
                    inQual = !inQual;
                }
                else if (c == delimiter)
                {
                    if (inQual)
                    {
                        sbValue.Append(c.ToString());
                    }
                    else
                    {
                        // Inner fields keep their surrounding spaces; only the last field is
                        // trimmed.
                        al.Add(sbValue.ToString().Replace(qualifier.ToString(), ""));

                        sbValue = new StringBuilder();
                    }
                }
                else
                {
                    sbValue.Append(c.ToString());
                }
            }


            // The last field is always added, so an empty line yields one empty string and a
            // trailing comma yields a trailing empty item.
            al.Add(sbValue.ToString().Replace(qualifier.ToString(), "").Trim());

            return al;
        }

        public static string FixQSDoubleQuestionMark(string qs)
        {
            if (String.IsNullOrEmpty(qs))
            {
                return qs;
            }

            Match match = doubleQuestionMarkExp.Match(qs);
            if (match.Success)
            {
                // Only the first such '?' is replaced. Example: "?x=1?y=2" becomes "?x=1&y=2".
                int indexOfDoubleQMarkStart = Util.RegexUtil.GetMatchStartIndex(match, 1);

                qs = qs.Substring(0, indexOfDoubleQMarkStart) + "&" + qs.Substring(indexOfDoubleQMarkStart + 1);
            }

            return qs;
        }

        #endregion

        /// <summary>
        /// Checks if the passed in line is a option block, like
        /// [BLOCKNAME]
        /// </summary>
        /// <param name="line">Line to check</param>
        /// <returns>bool if line is an option block or not</returns>
        public static bool IsLineBlock(string line)
        {
            line = line.Trim();
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the name of a block by dropping the []
        /// </summary>
        /// <param name="line">Line to drop block from</param>
        /// <returns>Name of the block</returns>
        public static string GetBlockName(string line)
        {
            line = line.Trim();
            // Assumes IsLineBlock returned true; a one-character line throws.
            return line.Substring(1, line.Length - 2);
        }

        /// <summary>
        /// Checks to see if passed in line is a name value pair
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNameValuePair(string s)
        {
            // The '=' must come after position 0, so "=x" is not a pair because its name would be
            // empty.
            if (s.IndexOf("=") > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Given a list of node ids, return the index of the closest by
        /// checking the full exact match, and then the string search
        /// </summary>
        /// <param name="search">Term to search for</param>
        /// <param name="keys">List of keys to use for search</param>
        /// <returns>Index of the best matching key</returns>
        public static int FindBestMatch(string search, string[] keys)
        {
            //See if we have an exact match
            int index = FindExactMatch(search, keys);

            // Falls back to substring containment in either direction, case-sensitive. Two or more
            // partial matches give -1 because the result would be ambiguous. An empty search term
            // contains and is contained by everything, so it matches when exactly one key exists.
            if (index < 0)
                //We didnt find an exact search, so look through
                //for a similar match. If there is more than 1 similar
                //match, dont take one.
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i].Contains(search) || search.Contains(keys[i]))
                    {
                        if (index < 0)
                        {
                            index = i;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Given a index of node ids, return the index of the exact match
        /// </summary>
        /// <param name="search">Term to search for</param>
        /// <param name="keys">List of keys to use for search</param>
        /// <returns>Index of the exact match key</returns>
        private static int FindExactMatch(string search, string[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (search.Equals(keys[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
