using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    /// <summary>
    /// Integration used while the upgrade runs.
    /// </summary>
    public class UpgradeIntegration : DefaultIntegration {
        /// <summary>
        /// Our upgrade requires external keys which neither 1.3 or 2.0 support
        /// </summary>
        /// <returns></returns>
        public override ExternalConfiguration GetExternalConfigurationObject() {
            // A new configuration object is returned on every call.
            return new UpgradeExternalConfig();
        }

        /// <summary>
        /// The upgrade should not track any activity
        /// </summary>
        /// <param name="rollup"></param>
        public override void RollupRegistration(RollupRegistrationData rollup) {
        }

        /// <summary>
        /// Custom external config for the upgrade
        /// </summary>
        public override ExternalPackageId GetExternalPackageIdObject() {
            return new UpgradeExternalPackageId();
        }

        public override ExternalRegistrationId GetExternalRegistrationIdObject() {
            return new UpgradeExternalRegistrationId();
        }

        private class UpgradeExternalConfig : ExternalConfiguration {
        }

        private class UpgradeExternalPackageId : ExternalPackageId {
        }

        private class UpgradeExternalRegistrationId : ExternalRegistrationId {
        }
    }
}
