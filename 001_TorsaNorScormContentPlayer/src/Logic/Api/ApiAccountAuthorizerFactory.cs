using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Api {
    public class ApiAccountAuthorizerFactory {
        /// <summary>
        /// A new authorizer is built on every call; system accounts are always added, tenant
        /// accounts come from the tenant when it exists, otherwise from system settings.
        /// </summary>
        public static ConfiguredAccountAuthorizer Build(ExternalConfiguration config, bool allowTenant) {
            ConfiguredAccountAuthorizer auth = new ConfiguredAccountAuthorizer();

            //add the system ones
            ISystemSettings sysSettings = ConfigurationManager.GetSystemSettings();
            auth.AddAccounts(sysSettings.ApiBasicSystemAccounts);

            //add the tenant ones
            if (config != null && config.EngineTenantExists) {
                auth.AddAccounts(config.Settings.ApiBasicTenantAccounts);
            } else {
                auth.AddAccounts(((ConfigurationSettings)sysSettings).ApiBasicTenantAccounts);
            }

            //always allow root - root has access to all functions
            auth.AllowRole("root");

            //config call allows tenant
            if (allowTenant) {
                // The tenant role is admitted only when the caller asks for it; root is always
                // admitted.
                auth.AllowRole("tenant");
            }

            return auth;
        }
    }
}
