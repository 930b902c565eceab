using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Regular expression helpers.
    /// </summary>
    public static class RegexUtil
    {
        /// <summary>
        /// Where group number groupIndex of the match starts in the input.
        /// </summary>
        public static int GetMatchStartIndex(Match match, int groupIndex)
        {
            return match.Groups[groupIndex].Index;
        }
    }
}
