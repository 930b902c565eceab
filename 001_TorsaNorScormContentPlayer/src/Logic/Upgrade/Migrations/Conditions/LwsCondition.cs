/*
 * Ignores the context and matches whenever UpgradeFacilities.Instance.IsLws is true.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public class LwsCondition : IMigrationCondition
    {
        public string ConditionName
        {
            get { return "ApplyWhenLws"; }
        }

        public bool Match(MigrationContext migrationContext)
        {
            return UpgradeFacilities.Instance.IsLws;
        }
    }
}
