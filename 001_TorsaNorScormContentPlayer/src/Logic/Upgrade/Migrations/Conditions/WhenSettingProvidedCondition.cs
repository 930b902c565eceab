using System;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
  /// <summary>
  /// Matches only when a given setting has been given a value in the upgrade configuration (its default does not
  /// count).
  /// </summary>
  public class WhenSettingProvidedCondition : IMigrationCondition
  {
    public WhenSettingProvidedCondition(string settingId)
    {
      if(String.IsNullOrEmpty(settingId))
      {
        throw new ArgumentNullException("settingId");
      }
      SettingId = settingId;
    }

    public string SettingId { get; private set; }

    public string ConditionName
    {
      get { return "WhenSettingProvided (" + SettingId + ")"; }
    }

    public bool Match(MigrationContext migrationContext)
    {
      return ConfigurationManager.GetUpgradeSettings().IsSettingProvided(SettingId);
    }
  }
}
