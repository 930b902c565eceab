/*
 * Gathers the values the player shares across its code. These are sentinel values that mark a
 * field as unset, storage table names, and date format strings. They also include the keys used to
 * look up configuration settings. Every member is a compile-time const except NullDateTime, which
 * is a static field read from NullConstants. GetOrderedLanguagePreferences in CommonFunctions
 * reads the language setting through CONFIG_LANGUAGE_PREFERENCES.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class Constants
    {
        //-------------------------------------------------
        // null constants
        //
        //Default Null constants.  Sometimes the import
        //mechanism frowns on zero for dataypes... so this
        //allows "0" to be specified separately.
        public const double NullDouble      = double.MinValue;
        /// <summary>
        /// Callers detect "unset" by equality with these minimums. A real value equal to the type's
        /// minimum, such as -2147483648 for int, therefore cannot be told apart from unset.
        /// </summary>
        public const int    NullInt         = int.MinValue;
        /// <summary>
        /// This is a static field rather than a const because C# does not allow DateTime constants.
        /// Its value is taken from NullConstants when the class is initialized.
        /// </summary>
        public static System.DateTime NullDateTime = NullConstants.NullDateTime;
        
        /// <summary>
        /// This works like NullInt, but for 64-bit columns, where long.MinValue marks an absent
        /// value.
        /// </summary>
        public const long   NullLong        = long.MinValue;
        
        /// <summary>
        /// Zero is the default value of every enum field, so an enum that was never assigned reads
        /// as undefined.
        /// </summary>
        public const int  UndefinedEnum     = 0;

        /// <summary>
        /// These two names separate system-wide stored objects from SCORM-specific ones.
        /// </summary>
        public const string SYSTEM_OBJECT_STORE_TABLE = "SystemObjectStore";
        public const string SCORM_OBJECT_STORE_TABLE = "ScormObjectStore";

        /// <summary>
        /// System-level and tenant-level properties are kept in distinct tables named here.
        /// </summary>
        public const string SYSTEM_PROPERTIES_TABLE = "SystemProperties";
        public const string TENANT_PROPERTIES_TABLE = "TenantProperties";
        
        /// <summary>
        /// This is a marker string stored in place of a setting value, so a missing setting can be
        /// recognised by comparing against it.
        /// </summary>
        public const string SETTING_NOT_CONFIGURED    = "NOT_CONFIGURED";

        /// <summary>
        /// This is declared as a char, so it can be passed straight to string.Split or IndexOf.
        /// </summary>
        public const char AICC_SESSIONID_DELIMITER = '~';
        
        public const int HASH_ALL_SCOS = -1;
        
        /// <summary>
        /// This is placeholder text used where a value is unknown.
        /// </summary>
        public const string UNKNOWN_VALUE_STRING = "--";
        
        // full package contents are in a file with the url below
        public const string TCAPI_FULL_COURSE_ZIP_NAME = "archive.zip";

        //constants for Token authentication
        public const string TCAPI_CONTENT_TOKEN = "content_token";

        /// <summary>
        /// In .NET custom formats, T and Z are not specifiers and are copied literally. The Z
        /// suffix is written whatever the DateTime's Kind, so only UTC values format correctly. fff
        /// emits milliseconds as three digits.
        /// </summary>
        public const string ISO8601_DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffZ";
        /// <summary>
        /// This is the same layout without fractional seconds. ParseExact with one format rejects
        /// input written with the other.
        /// </summary>
        public const string ISO8601_DATE_FORMAT_NO_MS = "yyyy-MM-ddTHH:mm:ssZ";
        
        //Database Retry Constants
        public const int DB_RETRY_MAX_BACKOFF_MS = 500;
        
        /// <summary>
        /// This is the key under which a serialized external configuration is stored in a request's
        /// context items.
        /// </summary>
        public const string REQUEST_CONTEXT_KEY_SERIALIZED_EXTERNAL_CONFIG = "SerializedExternalConfiguration";
       
        /// <summary>
        /// This is the standard SQL inequality operator, kept as a constant for building query
        /// text.
        /// </summary>
        public const string SQL_NOTEQUAL = "<>";
           
        /// <summary>
        /// This is the interval in milliseconds, so a child window is checked twice per second.
        /// </summary>
        public const int CHILD_WINDOW_POLLING_INTERVAL_MILLISECONDS = 500;
        
        #region Configurations
        // General
        public const string CONFIG_2004_ENABLED = "2004Enabled";
        /// <summary>
        /// The CONFIG_ constants are setting names, not values. Each is passed as a key to
        /// configuration lookups.
        /// </summary>
        public const string CONFIG_AICC_USE_LEGACY_SID_FOR_EXISTING_REGISTRATIONS = "AiccUseLegacySidFormatForExistingRegs";
        /// <summary>
        /// The setting holds a comma-separated list like "fr;q=0.5,en". Entries are sorted by
        /// q-value, and the lookup defaults to "en".
        /// </summary>
        public const string CONFIG_LANGUAGE_PREFERENCES = "LanguagePreferences";
        public const string CONFIG_KEEP_SOAP_LOG = "KeepSoapLog";

        // Debug Logging
        public const string CONFIG_DEBUG_CONTROL_AUDIT = "DebugControlAudit";
        public const string CONFIG_DEBUG_CONTROL_DETAILED = "DebugControlDetailed";
        public const string CONFIG_DEBUG_RTE_AUDIT = "DebugRteAudit";
        public const string CONFIG_DEBUG_RTE_DETAILED = "DebugRteDetailed";
        public const string CONFIG_DEBUG_SEQUENCING_AUDIT = "DebugSequencingAudit";
        public const string CONFIG_DEBUG_SEQUENCING_DETAILED = "DebugSequencingDetailed";
        public const string CONFIG_DEBUG_LOOKAHEAD_AUDIT = "DebugLookAheadAudit";
        public const string CONFIG_DEBUG_LOOKAHEAD_DETAILED = "DebugLookAheadDetailed";
        public const string CONFIG_DEBUG_INCLUDE_TIMESTAMPS = "DebugIncludeTimestamps";
        public const string CONFIG_ENABLE_CLIENT_DEBUGGER = "EnableClientDebugger";

        // Protection
        public const string CONFIG_SHARED_KEY_PROTECTION_ENABLED = "SharedKeyProtectionEnabled";

        // Locations
        public const string CONFIG_REMOTE_LAUNCH_PAGE_URL = "RemoteLaunchPageUrl";
        public const string CONFIG_ENGINE_UTILS_HELPER_URL = "EngineUtilsHelperUrl";
        public const string CONFIG_CENTRAL_AICC_REQUEST_PROCESSOR_URL = "CentralAiccRequestProcessorUrl";
        public const string CONFIG_SCORM_RESULT_PROCESSOR_URL = "ScormResultProcessorUrl";
        public const string CONFIG_SERVER_LOGGER_URL = "ServerLoggerUrl";
        public const string CONFIG_DEBUG_LOG_PROCESSOR_URL = "DebugLogProcessorUrl";
        public const string CONFIG_DEFAULT_UI_STYLESHEET_URL = "StylesheetUrl";
        public const string CONFIG_URL_TO_LAUNCH_HISTORY_CONTROL_RESOURCES = "UrlToLaunchHistoryControlResources";
        public const string CONFIG_REPORTS_HELPER_PAGE_URL = "ReportsHelperPageUrl";

        // Import
        public const string CONFIG_URL_TO_CENTRAL_LAUNCH_PAGE = "UrlToCentralLaunchPage";
        public const string CONFIG_URL_TO_UPLOAD_RESOURCES = "UrlToUploadResources";
        public const string CONFIG_FILE_PATH_TO_FLOWVIDEO_RESOURCES = "FilePathToFlowVideoResources";
        public const string CONFIG_WEB_PATH_TO_FLOWVIDEO_FILES = "WebPathToFlowVideoFiles";
        
        // PENS settings
        public const string CONFIG_SMTP_HOST = "SMTP_Host"; // The SMTP sever to use
        public const string CONFIG_SMTP_PORT = "SMTP_Port"; // The SMTP server port
        public const string CONFIG_SMTP_USER = "SMTP_User"; // The SMTP server user
        public const string CONFIG_SMTP_PASSWORD = "SMTP_Password"; // The SMTP server password
        public const string CONFIG_SMTP_SECURE = "SMTP_UseSecureConnection"; // Use SSL/TLS for the mail connection
        public const string CONFIG_PENS_RECEIPT_FROM = "Pens_Mail_Receipt_From"; // The email address the receipts are sent from
        public const string CONFIG_PENS_ALERT_FROM = "Pens_Mail_Alert_From"; // The email address the alerts are sent from
        public const string CONFIG_PENS_PROCESS_SYNC = "Pens_Process_Sync"; // HTTP endpoint to process PENS requests synchronously
        public const string CONFIG_PENS_BYPASS_SSL_CERT_VALIDATION = "Pens_ByPass_SSL_Validation"; // Allows a PENS consumer on the same domain (but SSL termination on a different server) to successfully make requests without cert validation failure
        public const string CONFIG_PENS_WORKER_INTERVAL = "Pens_Worker_Interval"; // Interval in Seconds that the pens worker process runs

        // TinCan content
        public const string CONFIG_TINCAN_CONTENT_TOKEN_LIFE_IN_SECONDS = "TinCanContentTokenLifeInSeconds";
        /// <summary>
        /// These keys lack the CONFIG_ prefix but are still configuration setting names.
        /// </summary>
        public const string CONVERT_TINCAN_FROM_SCORM_REALTIME = "ConvertTinCanFromScormRealtime";
        public const string CONVERT_TINCAN_FROM_SCORM_HISTORICAL = "ConvertTinCanFromScormHistorical";
        public const string CONFIG_TINCAN_CONTENT_PROTECTED_MODE = "TinCanContentProtected";
        public const string CONFIG_TINCAN_PROTECTED_CONTENT_USE_AUTH_TOKEN_REDIRECT = "TinCanContentProtectedUseAuthTokenRedirect";
        public const string CONFIG_TINCAN_PROTECTED_CONTENT_USE_BASIC_AUTH_FORWARD = "TinCanContentProtectedUseBasicAuthForward";
        public const string CONFIG_TINCAN_PROTECTED_CONTENT_CUSTOM_PROXY = "TinCanContentProtectedUseCustomProxyAuth";
        public const string CONFIG_TINCAN_ALLOW_MULTIPLE_SIMULTANEOUS_ACTOR_IDS = "TinCanAllowMultipleSimultaneousActorIds";
        public const string CONFIG_TINCAN_HOSTED_METADATA_EXPIRE_SECONDS = "TinCanHostedMetadataExpireSeconds";
        public const string CONFIG_TINCAN_HOSTED_METADATA_EXCLUDES = "TinCanHostedMetadataExcludes";
        public const string CONFIG_TINCAN_MAX_QUERY_LIMIT = "TinCanMaxQueryLimit";
        public const string TINCAN_SCORM_CONVERSION_VERSION = "ConvertTinCanVersion";
        
        //OAuth Settings
        public const string CONFIG_SECURITY_OAUTH_AUTHORIZATIONPAGE = "OAuthAuthorizePage";
        
        public const string PREREQUISITE_SKIP_BLOCKED = "PREREQUISITE_SKIP_BLOCKED";

        //SCORM Persistence settings
        public const string SCORM_SYNC_COMMIT = "SCORMImmediateSyncCommit";
        
        /// <summary>
        /// Despite the CONFIG_ prefix, the value here is a table name used by the lock provider.
        /// </summary>
        public const string CONFIG_DBLOCKPROVIDER_TABLE = "CentralLock";

        public const string CONFIG_SCORM_PKG_ACTIVITY_ID_IS_URL = "ScormPackageActivityIdIsUrl";
        #endregion
    }
}
