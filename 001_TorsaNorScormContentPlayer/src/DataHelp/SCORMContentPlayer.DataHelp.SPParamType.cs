namespace TorsaNor.ScormContentPlayer.DataHelp
{
    /// <summary>
    /// Defines the supported types for setting a sp parameter type
    /// </summary>
    public enum SPParamType
    {
        /// <summary>
        /// Numbering starts at zero and follows declaration order, so inserting a member shifts
        /// every later value.
        /// </summary>
        BIGINT = 0,
        BINARY,
        BIT,
        BLOB,
        BYTE,
        CHAR,
        DATETIME,
        DECIMAL,
        ENUM,
        GUID,
        INT,
        MEDIUM,
        NTEXT,
        NVARCHAR,
        SHORT,
        TEXT,
        TIMESTAMP,
        VARCHAR,
        MULTISTRING,
        INVALID,
        UNKNOWN
    }
}
