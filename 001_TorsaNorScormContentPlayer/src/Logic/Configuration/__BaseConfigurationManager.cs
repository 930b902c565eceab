using System;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Provides access to the primary configuration object and several
    /// special purpose configuration objects
    /// </summary>
    public static class __BaseConfigurationManager
    {
        /// <summary>
        /// Default store for base settings. It can be swapped through BaseSettingsStore. A null
        /// replacement is rejected, so BaseSettings always has a store to read.
        /// </summary>
        private static IKeyValueStore _baseSettingsStore = new EnvironmentVariableKeyValueStore(
            new IntegrationKeyValueStore());

        /// <summary>
        /// Gets or sets the store used when reading base settings.
        /// Must not be null.
        /// </summary>
        public static IKeyValueStore BaseSettingsStore
        {
            get
            {
                return _baseSettingsStore;
            }
            set
            {
                if ( value == null ) {
                    throw new ArgumentNullException("value");
                }
                _baseSettingsStore = value;
            }
        }

        /// <summary>
        /// Gets the settings object associated with settings that may only
        /// exist in the application configuration--AppSettings
        /// </summary>
        public static ISpecialSettings ConfigFileSettings
        {
            get
            {
                // A new settings object is built on every read, over the application-configuration
                // store rather than BaseSettingsStore.
                return new ConfigurationSettings(new EnvironmentVariableKeyValueStore(new AppSettingsKeyValueStore()),
                                                      ConfigurationSettingsLevel.Base);
            }
        }

        /// <summary>
        /// The <see cref="ConfigurationSettings"/> object associated with settings at the
        /// base level
        /// </summary>
        public static IBaseSettings BaseSettings { 
            get { 
                // Built on every read from the current BaseSettingsStore, so replacing the store
                // affects subsequent reads only.
                return new ConfigurationSettings(BaseSettingsStore, 
                                                      ConfigurationSettingsLevel.Base);
            }
        }
    }
}
