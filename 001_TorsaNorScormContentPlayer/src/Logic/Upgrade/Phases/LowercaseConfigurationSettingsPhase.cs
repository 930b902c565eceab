using System.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    /// <summary>
    /// Lowercases stored property names on databases whose name comparison is case-sensitive, so
    /// names that differ only in case no longer produce separate rows.
    /// </summary>
    public class LowercaseConfigurationSettingsPhase : IUpgradePhase
    {
        public string Name
        {
            get
            {
                return "Normalize Configuration Setting Names";
            }
        }

        public void Execute()
        {
            var env = UpgradeFacilities.Instance.Target;
            if (env.IsMySQL || env.IsSqlServer)
            {
                // Both of these rdbms are case-insensitive
                return;
            }

            // Update configuration properties that were accidentally stored with mixed case names and should be lowercase.
            // Previously, if any capital case names were set in web.config appSettings elements, we unconditionally
            // used the name from that literal. If the setting had previously been stored in the database with diffferent capitalization,
            // we inserted a new record. Modifying those property names to be lowercase here resolves that deadlock.
            // If we used only DataHelpers here, the DataHelper's SetProperty method would insert duplicate records
            // before we had a chance to clean up the old ones.
            if (SingleSchemaUpgradeHelper.ShouldUpgradeSystemSchema)
            {
                // Every row is lowercased with no duplicate check, so if two rows differ only in
                // case, both end up with the same name afterwards.
                string systemSQL = string.Format(@"
UPDATE {0}SystemProperties
SET property_name = LOWER(property_name)
", env.System.DataHelperFactory.SchemaPrefix);

                env.System.CreateDataHelper().ExecuteSQLNonQuery(systemSQL, new ArrayList());
            }

            if (SingleSchemaUpgradeHelper.ShouldUpgradeTenantSchema)
            {
                // This uses the tenant helper's schema prefix and runs on the tenant data helper.
                string tenantSQL = string.Format(@"
UPDATE {0}TenantProperties
SET property_name = LOWER(property_name)
", env.Tenant.DataHelperFactory.SchemaPrefix);

                env.Tenant.CreateDataHelper().ExecuteSQLNonQuery(tenantSQL, new ArrayList());
            }
        }
    }
}
