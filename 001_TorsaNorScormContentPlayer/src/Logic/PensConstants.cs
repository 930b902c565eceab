/*
 * Holds the string keys shared by the PENS code: the parameter names of a command, the column
 * names of the stored command table, the tokens placed in messages, and the line break used in
 * text. Because these are const, each value is compiled into the code that uses it, so changing
 * one means rebuilding those callers too.
 */
using TorsaNor.ScormContentPlayer.Logic;


namespace TorsaNor.ScormContentPlayer.Logic {
    /// <summary>
    /// Constants used in Pens
    /// </summary>
    public class PensConstants {

        /// <summary>
        /// Parameter names of a PENS command, written as the hyphenated keys themselves.
        /// </summary>
        public const string version = "pens-version";
        public const string command = "command";
        public const string packageType = "package-type";
        public const string packageTypeVersion = "package-type-version";
        public const string packageFormat = "package-format";
        public const string packageId = "package-id";
        public const string packageUrl = "package-url";
        public const string packageUserId = "package-url-user-id";
        public const string packageAccount = "package-url-account";
        public const string packagePassword = "package-url-password";
        public const string packageExpiry = "package-url-expiry";
        public const string client = "client";
        public const string sysUser = "system-user-id";
        public const string sysPassword = "system-password";
        public const string receipt = "receipt";
        public const string alerts = "alerts";
        public const string vendorData = "vendor-data";
        public const string configuration = "configuration";
        public const string title = "title";
        public const string requestTime = "request-time";

        //PensTable vars
        public const string field_id = "CommandID";
        /// <summary>
        /// Column names for stored commands: the id, both steps, the processing flag, the
        /// processAfter time and the failure count.
        /// </summary>
        public const string field_internalStep = "InternalStep";
        public const string field_step = "Step";
        public const string field_shouldProcess = "ShouldProcess";
        public const string field_processAfter = "processAfter";
        public const string field_failedCount = "failedCount";

        //tokens for messages
        public const string token_error_number = "errorNumber";
        /// <summary>
        /// Keys for the values that are substituted into message text.
        /// </summary>
        public const string token_error_string = "errorString";
        public const string token_title_or_id = "titleOrId";

        public const string token_warnings = "warnings";
        public const string token_original_command = "original-command";

        /// <summary>
        /// Carriage return plus line feed, fixed here rather than taken from the platform.
        /// </summary>
        public const string NEW_LINE = "\r\n";
    }
}
