/*
 * Declares a named test that decides, from a migration context, whether it matches.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
    public interface IMigrationCondition
    {
        string ConditionName { get; }

        bool Match(MigrationContext migrationContext);
    }
}
