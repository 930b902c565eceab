using System;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
  /// <summary>
  /// Matches only when a given setting is enabled; useful for determining whether to upgrade when features from one version
  /// are not present in another.
  /// </summary>
  public class WhenSettingEnabledCondition : IMigrationCondition
  {
    public WhenSettingEnabledCondition(string settingId)
    {
      // An empty id is rejected as well as null, and both raise ArgumentNullException.
      if(String.IsNullOrEmpty(settingId))
      {
        throw new ArgumentNullException("settingId");
      }
      SettingId = settingId;
    }

    public string SettingId { get; private set; }

    public string ConditionName
    {
      get { return "WhenSettingEnabled (" + SettingId + ")"; }
    }

    public bool Match(MigrationContext migrationContext)
    {
      // The parsed value is cast straight to bool. A null or non-boolean setting makes this throw
      // rather than return false.
      return (bool)ConfigurationManager.GetUpgradeSettings().GetParsedSettingById(SettingId);
    }
  }
}
