using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class DetectLwsUpgradePhase : IUpgradePhase {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (DetectLwsUpgradePhase));

        public string Name {
            get { return "Detect LWS Tables"; }
        }

        /// <summary>
        /// Runs only when the tenant schema is being upgraded. A HostedRegistration table in the
        /// source tenant marks a legacy hosted-service database.
        /// </summary>
        public void Execute() {
            if( !SingleSchemaUpgradeHelper.ShouldUpgradeTenantSchema ) {
                return;
            }

            SchemaUpgradeEnvironment sourceEnv = UpgradeFacilities.Instance.Source.Tenant;

            var discoverer = sourceEnv.CreateSchemaDiscoverer();

            if( discoverer.DoesTableExist("HostedRegistration") ) {
                IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
                // With LWS migrations disabled, the tables are left hidden and the upgrade goes on
                // as a normal one.
                if( !settings.LwsEnabled ) {
                    Logger.Info( "LWS tables found, but LWS migrations are explicitly disabled." );
                    return;
                }


                Logger.Info("LWS Upgrade detected.");
                UpgradeFacilities.Instance.IsLws = true;
                // Setting this flag drops the cached actual schema, so the next read rediscovers
                // it with the LWS tables included.
                sourceEnv.MakeLwsTablesVisible = true;
                // An explicit false for IncludeApiIntegration conflicts with an LWS upgrade and
                // stops the run. An unset value is turned on instead.
                if( settings.IsSettingProvided( "IncludeApiIntegration" ) &&
                    !settings.IncludeApiIntegration ) {
                    UpgradeFacilities.Instance.StopForError( "Detected LWS upgrade, but {0} was set to false", "IncludeApiIntegration" );
                    return;
                }
                settings.IncludeApiIntegration = true;
            }
        }
    }
}
