/*
 * Static conversion functions used while migrating column values from older schemas. They turn
 * dates into epoch milliseconds, rows and keys into tenant ids, old object-store keys into new
 * ones, and hex strings into binary. The tenant lookups, the query helper and the warning helper
 * go through UpgradeFacilities.Instance, so they work only between UpgradeFacilities.Initialize
 * and Clear, as EngineUpgradeManager.RunUpgrade arranges. Several helpers split pipe-separated
 * identifiers and pick segments by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching.Observers;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
    public static class ColumnMigrationHelper
    {
        #region Date/Time Conversion

        /// <summary>
        /// DateTime.Parse uses the current culture and throws FormatException on text it cannot
        /// read; DateUtil turns the result into milliseconds.
        /// </summary>
        public static long DateStringToEpoch(string date)
        {
            return DateUtil.GetUnixEpochMS(DateTime.Parse(date));
        }

        #endregion
 
        #region Multi-tenant Helpers
        /// <summary>
        /// Single-tenant upgrades resolve the configured TargetTenant name to its id; every other
        /// upgrade returns tenant 0.
        /// </summary>
        public static int GetDefaultTenantIdForTarget()
        {
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            return upgradeSettings.IsSingleTenantUpgrade
                ? UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName(
                    upgradeSettings.TargetTenant)
                : 0;
        }

        /// <summary>
        /// The tenant name is the first '|' segment, so "t1|x|s9" gives "t1"; a value with no '|'
        /// is used whole.
        /// </summary>
        public static int GetTenantIdFromStatementItemName(string value)
        {
            string tenantName = value.Split('|')[0];
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName(tenantName);
        }

        public static int GetTenantIdFrom2013AppId(string value)
        {
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName(value);
        }

        public static int GetTenantIdFrom2014SurrogateKey(string value)
        {
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFrom2014SurrogateKey(value);
        }

        public static int GetTenantIdFromPackageId(string packageId)
        {
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromScormPackageId(packageId);
        }

        public static int GetTenantIdFromObjectId(string objectId)
        {
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromScormObjectId(objectId);
        }

        public static int GetTenantIdFromRegistrationId(string registrationId)
        {
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromScormRegistrationId(registrationId);
        }

        public static int GetTenantIdFromActivityId(string activityId)
        {
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromScormActivityId(activityId);
        }

        public static int GetZeroTenantId()
        {
            return 0;
        }

        /// <summary>
        /// Takes the third '|' segment, so "t1|x|s9" gives "s9"; fewer than three segments throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string GetStatementIdFromStatementItemName(string value)
        {
            string[] chunks = value.Split('|');
            return chunks[2];
        }
        #endregion

        /// <summary>
        /// Null, empty, a single quote and two quotes all become null; anything else is returned
        /// unchanged.
        /// </summary>
        public static string FixPensCommandLockId(string lockId)
        {
            if(string.IsNullOrEmpty(lockId) || lockId == "'" || lockId == "''")
                return null;
            return lockId;
        }

        /// <summary>
        /// Whitespace is trimmed first; "0" maps to V0_9 and every other value goes to
        /// TinCanVersionHelper.Parse. A null string throws at Trim.
        /// </summary>
        public static TinCanVersion ParseXapiVersion(string versionString2013)
        {
            versionString2013 = versionString2013.Trim();
            if(versionString2013 == "0") return TinCanVersion.V0_9;
            return TinCanVersionHelper.Parse(versionString2013);
        }

        public static DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }
        public static DateTime Now()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Subtracts the local zone's offset at that moment, so with an offset of +02:00, 12:00
        /// becomes 10:00; the Kind of the input is kept.
        /// </summary>
        public static DateTime LocalDatetimeToUtc(DateTime local)
        {
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(local);                    
            return local.Subtract(offset);
        }

        /// <summary>
        /// Null and DBNull both become empty strings here. A registration id wins when present;
        /// only when it is empty is the global objective scope used, by the LWS rule or the
        /// standard rule. If both are empty the method throws.
        /// </summary>
        public static int GetTenantIdFromSharedData(IDictionary row)
        {            
            string registrationId = (row["scorm_registration_id"] ?? "").ToString();
            string globalObjectiveScope = (row["global_objective_scope"] ?? "").ToString();

            if (string.IsNullOrEmpty(registrationId) && string.IsNullOrEmpty(globalObjectiveScope))
            {
                throw new Exception(
                    "ScormRegistrationSharedDataVal had both a null registration and scope");
            }
            if (!String.IsNullOrEmpty(registrationId))
            {
                return GetTenantIdFromRegistrationId(registrationId);
            } 
            return UpgradeFacilities.Instance.IsLws
                       ? GetAppIdFromLwsGlobalObjectiveScope(globalObjectiveScope)
                       : GetAppIdFromGlobalObjectiveScope(globalObjectiveScope);
        }

        /// <summary>
        /// A scope with exactly three '|' segments returns -1; any other scope uses its first
        /// segment as the tenant name, so "t1|s" resolves t1.
        /// </summary>
        private static int GetAppIdFromLwsGlobalObjectiveScope(string globalObjectiveScope)
        {
            string [] parts = globalObjectiveScope.Split('|');
            if (parts.Length == 3 )
            {
                return -1;    
            }
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName( parts[0] );
        }

        private static int GetAppIdFromGlobalObjectiveScope(string globalObjectiveScope)
        {
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromGlobalObjectiveScope( globalObjectiveScope );
        }

        /// <summary>
        /// The SQL comes from the setting named by settingId. After the prefix is substituted,
        /// parameters are taken from the row and the query's string result is returned.
        /// </summary>
        public static string MapIntegrationRowToApiId(IDictionary<string, object> row, string settingId)
        {
            DataHelperFactory helperFactory = UpgradeFacilities.Instance.Source.System.DataHelperFactory;
            IDataHelper helper = helperFactory.CreateDataHelper();
            string queryString = SettingValueInfo.GetValueIfNotNull(
                ConfigurationManager.GetUpgradeSettings().GetSettingById(settingId));
            //instead of actually executing the query which might have aliased columns in it
            //do a raw replace here on the string itself, maybe not the cleanest way to do it but I think
            //the alternative would just be unnecessarily complicated.	
            queryString = queryString.Replace("SCHEMA_PREFIX.", helperFactory.SchemaPrefix);
            ArrayList queryArgs = SqlUtilities.ExtractQueryParamsFromRow(queryString, row);
            string apiValue = helper.ExecuteSQLReturnString(queryString, queryArgs);
            return apiValue;
        }

        /// <summary>
        /// Returns the last '|' segment, or the whole string when it has no '|'.
        /// </summary>
        public static string ConvertLwsGlobalObjectiveScopeToApi(string globalObjectiveScope)
        {
            string[] chunks = globalObjectiveScope.Split('|');
            return chunks[chunks.Length - 1];
        }

        #region Object Store Stuff
        /// <summary>
        /// Rewrites the key using the default tenant id as the starting tenant and keeps only the
        /// rewritten key.
        /// </summary>
        public static string GetNewObjectStoreKeyFromOldKey(string oldKey)
        {
            ITenancyHelper tHelper = UpgradeFacilities.Instance.TenancyHelper;
            ObjectKeyInfo info = new ObjectKeyRewriter(tHelper).ConvertToModernKey(tHelper.DefaultTenantId, oldKey);
            return info.Key;
        }

        /// <summary>
        /// SHA-1 of the rewritten key string, so it matches GetNewObjectStoreKeyFromOldKey for the
        /// same old key.
        /// </summary>
        public static byte[] GetNewObjectStoreKeyHashFromOldKey(string oldKey)
        {
            return EncryptUtils.GetSha1Hash(GetNewObjectStoreKeyFromOldKey(oldKey));
        }

        /// <summary>
        /// Runs the same conversion as GetNewObjectStoreKeyFromOldKey but keeps the tenant id
        /// instead of the key.
        /// </summary>
        public static int GetTenantIdFromOldKey(string oldKey)
        {
            ITenancyHelper tHelper = UpgradeFacilities.Instance.TenancyHelper;
            ObjectKeyInfo info = new ObjectKeyRewriter(tHelper).ConvertToModernKey(tHelper.DefaultTenantId, oldKey);
            return info.TenantId;
        }
        #endregion

        #region Impersonation Stuff
        /// <summary>
        /// Dashes are stripped before validation. The non-hex check runs first, so "ab-zz" is
        /// reported as non-hex, while "--" passes that check and is reported as empty. Each
        /// rejection logs a warning and returns null, and a null input throws at Replace.
        /// </summary>
        public static byte[] StringToPaddedBytesIfHex(string tableName, string columnName, string input, int minLength)
        {
            var valueWithoutDashes = input.Replace("-", string.Empty);
            foreach (var c in valueWithoutDashes)
            {
                if (!CharIsHex(c))
                {
                    ReportBadData("a non-hex value of " + valueWithoutDashes, tableName, columnName);
                    return null;
                }
            }

            if (valueWithoutDashes.Length == 0)
            {
                ReportBadData("an empty string value", tableName, columnName);
                return null;
            }
            return CommonFunctions.HexStringToPaddedBytes(input, minLength);
        }

        /// <summary>
        /// Accepts only ASCII 0-9, a-f and A-F.
        /// </summary>
        private static bool CharIsHex(char c)
        {
            return ((c >= '0' && c <= '9') ||
                    (c >= 'a' && c <= 'f') ||
                    (c >= 'A' && c <= 'F'));
        }
        /// <summary>
        /// The warning tells the operator that the column will be written as null.
        /// </summary>
        private static void ReportBadData(string found, string tableName, string columnName)
        {
            UpgradeFacilities.Instance.ReportWarning(string.Format(
                "Found {0} while trying to convert {1}.{2} to binary data. Will write value as null to the upgraded table.",
                found, tableName, columnName));
        }
        #endregion
    }
}
