namespace TorsaNor.ScormContentPlayer.DataHelp
{
    /// <summary>
    /// Operators available to be used in Update, Insert and Where clauses
    /// </summary>
    public enum OperatingParamType
    {
        /// <summary>
        /// EQUALS is the first member, so it is the value of an unset operator.
        /// </summary>
        EQUALS,
        NOT_EQUALS,

        // Utilized in Where Clauses
        GREATER_THAN,
        GREATER_THAN_OR_EQUAL,
        LESS_THAN,
        LESS_THAN_OR_EQUAL,
        IS_NULL,
        IN,
        LIKE
    }
}
