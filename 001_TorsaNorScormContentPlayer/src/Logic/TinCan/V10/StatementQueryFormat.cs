namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10
{
    /// <summary>
    /// Format to return Statements in.
    /// </summary>
    public enum StatementQueryFormat
    {
        /// <summary>
        /// IDS, EXACT or CANONICAL statement output.
        /// </summary>
        IDS,
        EXACT,
        CANONICAL
    }

}
