using System;
using System.Linq;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
  /// <summary>
  /// Manage the IncludeApiIntegration and various ExternalKey settings.
  /// <para />
  /// This phase modifies configuration to auto-detect the IncludeApiIntegration value for cases where it isn't provided (<see cref="errorOnAutoDetect" />),
  /// and to infer external key column values when IncludeApiIntegration is true but the key columns aren't provided, or vice versa.
  /// <para />
  /// The phase may also halt an upgrade (<see cref="UpgradeFacilities.StopForError" />) in semi-nonsensical configuration combinations, like IncludeApiIntegration = false and
  /// ExternalPackageKeyColumns and ExternalRegistrationKeyColumns are *not* provided.
  /// <para />
  /// The phase will also validate that if IncludeApiIntegration = false, the source database doesn't actually include API-esque columns -- if they are present,
  /// then IncludeApiIntegration should be true, as this is not something we really support for that configuration.
  /// <para />
  /// The phase will also validate that if IncludeApiIntegration = false, the source database doesn't actually include columns unknown to RR's external key validator, and, if
  /// IncludeApiIntegration, that if such columns exist in the table, that the API CourseId/RegistrationId/Learner queries are also present. If those queries are not present in this case,
  /// it is not a supported configuration of migration, as we will need to actually run certain custom integration SQL queries at runtime in order to actually retrieve the
  /// CourseIds rather than the API combinations.
  /// </summary>
  public class ConfigureExternalKeysPhase : IUpgradePhase
  {
    /// <summary>
    /// When true, having no key columns and no IncludeApiIntegration setting stops the upgrade
    /// instead of auto-detecting.
    /// </summary>
    private readonly bool errorOnAutoDetect;
    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ConfigureExternalKeysPhase));

    public ConfigureExternalKeysPhase(bool errorOnAutoDetect)
    {
      this.errorOnAutoDetect = errorOnAutoDetect;
    }

    public string Name
    {
      get { return "Configure External Keys"; }
    }

    public void Execute()
    {
      var upgradeSettings = ConfigurationManager.GetUpgradeSettings();
      bool hasExternalPackageKeyColumns = upgradeSettings.ExternalPackageKeyColumns.Length > 0;
      bool hasExternalRegistrationKeyColumns = upgradeSettings.ExternalRegistrationKeyColumns.Length > 0;

      // Fires when exactly one of the two key-column settings is non-empty.
      if (hasExternalPackageKeyColumns != hasExternalRegistrationKeyColumns)
      {
        UpgradeFacilities.Instance.StopForError("Got one of {0} and {1} without the other. Both settings must be present or neither.",
                                                "ExternalPackageKeyColumns", "ExternalRegistrationKeyColumns");
      }

      // Captured before either branch below assigns IncludeApiIntegration.
      bool isIncludeApiIntegrationSettingProvided = upgradeSettings.IsSettingProvided("IncludeApiIntegration");
      // After the check above, both are true or both are false, so testing one would give the same
      // result.
      if (hasExternalPackageKeyColumns && hasExternalRegistrationKeyColumns)
      {
        // Use the column configuration
        if (!isIncludeApiIntegrationSettingProvided)
          upgradeSettings.IncludeApiIntegration = false;

        // Because of the default just applied, this fires only when the user explicitly set
        // IncludeApiIntegration to true.
        if (upgradeSettings.IncludeApiIntegration)
        {
          UpgradeFacilities.Instance.StopForError("Got both {0} and a combination of {1} and {2}. You cannot specify custom package and registration key columns in combination with the default external key columns.",
                                                  "IncludeApiIntegration", "ExternalPackageKeyColumns",
                                                  "ExternalRegistrationKeyColumns");
        }

        // If the source database contains the API columns, the user really shouldn't be configuring this to disable the API columns.
        if (SourceSchemaHasApiColumns() && upgradeSettings.ValidateIntegrationColumns)
          throw new InvalidOperationException("Integration columns were defined, but API integration columns were detected in the source database. This is not a supported behavior.");
      }
      else
      {
        // Neither key-column setting is present here.
        if (!isIncludeApiIntegrationSettingProvided)
        {
          if (errorOnAutoDetect)
          {
            string message = string.Format("You must specify both {0} and {1} or set {2} to true.", "ExternalPackageKeyColumns",
                                           "ExternalRegistrationKeyColumns", "IncludeApiIntegration");
            Logger.Error(message);
            UpgradeFacilities.Instance.StopForError(message);
            // Returns so that auto-detection below is skipped once the error is raised.
            return;
          }

		  SchemaInfo sourceSchema = UpgradeFacilities.Instance.Source.Tenant.ActualSchema;
          bool hasRegistrationTable = sourceSchema.HasTable("ScormRegistration");
          bool hasApiColumns = sourceSchema.HasApiTablesAndColumns;
          // Auto-detected as true when the source has no ScormRegistration table, has API tables
          // and columns, or MigratingFromIntegrationToApi is set. For example, a registration
          // table with no API columns and no migration flag gives false.
          upgradeSettings.IncludeApiIntegration = !hasRegistrationTable || hasApiColumns || upgradeSettings.MigratingFromIntegrationToApi;
        }
        else
        {
          // An install may switch the API tables off (-noapi) without key columns; an upgrade may not.
          if (errorOnAutoDetect && !upgradeSettings.IncludeApiIntegration)
          {
            UpgradeFacilities.Instance.StopForError("You must specify both {0} and {1} or set {2} to true.", "ExternalPackageKeyColumns",
                                                    "ExternalRegistrationKeyColumns", "IncludeApiIntegration");
            return;
          }

          // Runs for an explicit IncludeApiIntegration of true, or of false on an install. Custom columns are
          // tolerated only when all three API query settings are provided or
          // ValidateIntegrationColumns is off.
          if (SourceSchemaHasIntegrationColumns() && !IsMigratingToApiIntegration() && upgradeSettings.ValidateIntegrationColumns)
          {
            throw new InvalidOperationException(
              "An API integration was configured, but custom integration columns were detected. Please contact Cyririo support if you are interested in migrating away from a customer integration layer. Otherwise, you will need to disable IncludeApiIntegration and configure values for ExternalRegistrationKeyColumns and ExternalPackageKeyColumns.");
          }
        }
      }
    }

    /// <summary>
    /// This method tries to identify if the source schema contains columns that are presumed to be from a custom integration.
    /// It may be a false positive at times. In that case...I guess something is slightly apis-y in the db even though its not?
    /// Whatever it is, the importer needs to be configured differently.
    /// </summary>
    /// <remarks>
    /// Not supported in LWS, because LWS doesn't use keys at all.
    /// </remarks>
    private bool SourceSchemaHasIntegrationColumns()
    {
      // A missing ScormRegistration table or an LWS upgrade always reports no integration columns.
      var tenant = UpgradeFacilities.Instance.Source.Tenant;
      if (!tenant.HasTable("ScormRegistration") || UpgradeFacilities.Instance.IsLws)
        return false;

      var sourceTable = tenant.GetTable("ScormRegistration");
      var targetTable = SchemaInfo.Current.GetTable("ScormRegistration");
      // Any source column that the discoverer does not recognise against the target definition
      // counts, even a single one.
      return ExternalKeyColumnDiscoverer.GetUnrecognizedColumns(sourceTable, targetTable).Count > 0;
    }

    private bool IsMigratingToApiIntegration()
    {
      var upgradeSettings = ConfigurationManager.GetUpgradeSettings();
      // All three settings must be provided; any two are not enough.
      return upgradeSettings.IsSettingProvided("IntegrationToApiCourseIdQuery") && upgradeSettings.IsSettingProvided("IntegrationToApiRegistrationIdQuery") && upgradeSettings.IsSettingProvided("RegistrationToApiLearnerQuery");
    }

    private bool SourceSchemaHasApiColumns()
    {
      var tenant = UpgradeFacilities.Instance.Source.Tenant;

      // api_registration_id is the only marker checked.
      return tenant.HasTable("ScormRegistration") && tenant.GetTable("ScormRegistration").HasColumn("api_registration_id");
    }
  }
}
