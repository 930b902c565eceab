/*
 * Matches when the context's AlreadyUpgrading flag is true; table-only contexts leave that flag
 * null, so Match throws for them.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class AlreadyUpgradingCondition : IMigrationCondition
    {
        public string ConditionName
        {
            get { return "ApplyWhenAlreadyUpgrading"; }
        }

        public bool Match(MigrationContext migrationContext)
        {
            return migrationContext.AlreadyUpgrading.Value;
        }
    }
}
