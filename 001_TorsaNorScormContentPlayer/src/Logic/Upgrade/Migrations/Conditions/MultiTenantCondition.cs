/*
 * Ignores the context and matches whenever UpgradeFacilities reports a multi-tenant upgrade.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class MultiTenantCondition : IMigrationCondition
    {
        public string ConditionName
        {
            get { return "ApplyWhenIsMultiTenant"; }
        }

        public bool Match(MigrationContext migrationContext)
        {
            return UpgradeFacilities.Instance.IsMultiTenantUpgrade;
        }
    }
}
