/*
 * Holds table names, a base domain name, and a size limit with a row-key prefix for large JSON
 * fields. The const members are compiled into callers, while the public static string fields are
 * read at run time and can be reassigned by any code.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    public class TinCanConstants
    {
        public const string ACTIVITY_PROVIDER_TABLE = "TinCanActivityProvider";
        public const string ACTIVITY_PROVIDER_MAP_TABLE = "TinCanActivityProviderMap";
        public const string APPID_TABLE = "TinCanAppId";
        public const string PERMISSIONS_TABLE = "TinCanPermissions";

        public static string TINCAN_BASE_DOMAIN = "TinCan";

        public static String STATEMENTS_TABLE = "TinCanStatementIndex";
        public static String ACTOR_PROPERTIES_TABLE = "TinCanActorProperties";
        public static String TARGET_STATEMENTS_TABLE = "TinCanTargetStatement";
        public static String TARGET_STATEMENTS_VIRT_TABLE = "Virtual_Table_TinCanTargetStatements";
        public static String DOCUMENTS_TABLE = "TinCanDocuments";

        /// <summary>
        /// The size limit and the prefix are kept side by side; the prefix's own comment says it
        /// marks where large blobs are stored.
        /// </summary>
        public const int MAX_JSON_FIELD_SIZE = 1000;
        public const string LARGE_JSON_FIELD_ROW_KEY_PREFIX = "object_key:";  //Prefix for where large blobs get stored

        public static String TINCAN_OBJECT_STORE_TABLE = "TinCanObjectStore";
    }
}
