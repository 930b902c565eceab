/*
 * Upgrade phase that checks the upgrade configuration. When the settings store can be enumerated,
 * each key is logged at debug level, and any key that is not a known setting either gives a
 * warning or stops the upgrade, depending on AllowUnrecognizedSettings. It then stops the upgrade
 * in three cases: neither table set is selected; only system tables are selected while distinct
 * tenant connection strings are set; or the three integration queries are only partly provided.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class ValidateAndLogConfigurationSettingsPhase
        : IUpgradePhase
    {
        public string Name
        {
            get { return "Validate and Log Configuration Settings"; }
        }

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (ValidateAndLogConfigurationSettingsPhase));
        
        public void Execute()
        {
            var settings = ConfigurationManager.GetUpgradeSettings();
            // The direct cast requires settings to be an UpgradeSettings and throws otherwise; the
            // as yields null for a non-enumerable store, which only turns off the logging and
            // unknown-key checks.
            var enumerableStore = ((UpgradeSettings)settings).UnderlyingStore as IEnumerableKeyValueStore;
            if (enumerableStore == null)
            {
                Logger.Warning("Using a non-enumerable configuration setting store for the upgrade; cannot log settings");
            }
            else
            {
                // Each setting is logged only at debug level; the unrecognized-setting check runs
                // whatever the log level.
                foreach (string key in enumerableStore.Keys)
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("Found setting '{0}': {1}", key, enumerableStore[key].Value);
                    }
                    if (!settings.IsKnownSetting(key))
                    {
                        string message = string.Format("Found unrecognized configuration setting {0} with " +
                                                       "value {1}", key, enumerableStore[key].Value);
                        if (settings.AllowUnrecognizedSettings)
                        {
                            Logger.Warning(message);
                        }
                        else
                        {
                            Logger.Error(message);
                            UpgradeFacilities.Instance.StopForError(message);
                        }
                    }
                }
            }

            // Because this is an else-if chain, the tenant connection string check runs only when
            // at least one table set is selected; for example, system true and tenant false with
            // differing tenant strings stops at the second branch.
            if (!settings.UpgradeTenantTables && !settings.UpgradeSystemTables)
            {
                UpgradeFacilities.Instance.StopForError("Neither system nor tenant tables configured to be upgraded.");
            }
            else if (!settings.UpgradeTenantTables && TenantConnectionStringIsSet(settings))
            {
                UpgradeFacilities.Instance.StopForError("System upgrade was specified, but a tenant connection string " +
                                                        "was set. A tenant connection string cannot be specified when " +
                                                        "upgrading only the system database.");
            }

            if (!IntegrationMigrationSettingsValid(settings))
            {
                UpgradeFacilities.Instance.StopForError(
                    "An unsupported combination of {0}, {1}, and {2} was detected. "+
                    "When specifying any of these settings, make sure that they are all given a value.", 
                    "IntegrationToApiCourseIdQuery", 
                    "IntegrationToApiRegistrationIdQuery",
                    "RegistrationToApiLearnerQuery");
            }
        }

        private bool TenantConnectionStringIsSet(IUpgradeSettings settings)
        {
            // Counts as set only when the tenant string differs from the system string on both the
            // source and the target; if only the target pair differs, this returns false and no
            // stop occurs.
            return !string.Equals(settings.SourceSystemDatabaseConnectionString,
                                  settings.SourceTenantDatabaseConnectionString) &&
                   !string.Equals(settings.TargetSystemDatabaseConnectionString,
                                  settings.TargetTenantDatabaseConnectionString);
        }

        private bool IntegrationMigrationSettingsValid(IUpgradeSettings settings)
        {
            // Intergration Id to API Course Id Query, Integration Id to API Registration Id Query, and Registration
            // to API Learner Id Query must all be either all set or all not set.
            return settings.IsSettingProvided("IntegrationToApiCourseIdQuery")
                   == settings.IsSettingProvided("RegistrationToApiLearnerQuery")
                   && settings.IsSettingProvided("IntegrationToApiCourseIdQuery")
                   == settings.IsSettingProvided("IntegrationToApiRegistrationIdQuery");
        }
    }
}
