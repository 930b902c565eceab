using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    /// <summary>
    /// Helper class used by upgrade code to determine if it should upgrade
    /// system and/or tenant schemas.
    /// </summary>
    public static class SingleSchemaUpgradeHelper
    {
        public static bool ShouldUpgradeSystemSchema
        {
            get
            {
                return ConfigurationManager.GetUpgradeSettings().UpgradeSystemTables;
            }
        }

        public static bool ShouldUpgradeTenantSchema
        {
            get
            {
                return ConfigurationManager.GetUpgradeSettings().UpgradeTenantTables;
            }
        }

        /// <summary>
        /// Convenience method equivalent to checking the appropriate ShouldUpgrade* property
        /// </summary>
        /// <param name="isSystem">Whether the schema in question is a system schema</param>
        /// <returns>true/false as appropriate</returns>
        public static bool ShouldUpgradeSchema(bool isSystem)
        {
            // isSystem true checks UpgradeSystemTables; false checks UpgradeTenantTables.
            return isSystem ? ShouldUpgradeSystemSchema : ShouldUpgradeTenantSchema;
        }

        /// <summary>
        /// Convenience method for checking ShouldUpgradeSchema, using a result of
        /// <see cref="TableInfo.LookupIsSystemTable"/>
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <returns>true/false as appropriate</returns>
        public static bool ShouldUpgradeTable(string tableName)
        {
            return ShouldUpgradeSchema(TableInfo.LookupIsSystemTable(tableName));
        }
    }
}
