/*
 * Runs install and upgrade operations against a settings store that it installs as the
 * process-wide base configuration for its lifetime. Each constructor saves the current base store,
 * installs the new one through the ConfigurationStore setter and registers an UpgradeIntegration.
 * Dispose undoes all three, so the previous configuration returns only when Dispose runs.
 * RunUpgrade adjusts settings for the requested type, forces a few fixed values, initialises
 * UpgradeFacilities, executes the upgrade built by UpgradeFactory and returns its final status.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class EngineUpgradeManager : IDisposable
    {
        #region Fields

        /// <summary>
        /// Captured before the store is replaced so that Dispose can put it back.
        /// </summary>
        private readonly IKeyValueStore originalSettings;

        #endregion Fields

        private IWriteableKeyValueStore configurationStore;

        #region Constructors (3)

        /// <summary>
        /// With inheritConfiguration true the new store starts from the values of
        /// ScormEngineConfiguration.AsDictionary(); otherwise it starts empty. Both stores are
        /// named "Base".
        /// </summary>
        public EngineUpgradeManager(bool inheritConfiguration)
        {
            originalSettings = __BaseConfigurationManager.BaseSettingsStore;
            ConfigurationStore = inheritConfiguration
                                  ? new SimpleKeyValueStore(ScormEngineConfiguration.AsDictionary(), "Base")
                                  : new SimpleKeyValueStore("Base");
            Integration.SetImplementation(new UpgradeIntegration(), true);
        }

        /// <summary>
        /// Uses the caller's store as is, so the caller holds a reference to the same store that
        /// becomes global.
        /// </summary>
        public EngineUpgradeManager(IWriteableKeyValueStore settings)
        {
            originalSettings = __BaseConfigurationManager.BaseSettingsStore;
            ConfigurationStore = settings;
            Integration.SetImplementation(new UpgradeIntegration(), true);
        }

        public EngineUpgradeManager() : this(false)
        {
            
        }
        #endregion Constructors

        /// <summary>
        /// Setting this replaces the global base settings store immediately, not only this
        /// manager's field; null is rejected.
        /// </summary>
        public IWriteableKeyValueStore ConfigurationStore
        {
            get { return configurationStore; }
            set
            {
                if (value == null) { throw new ArgumentNullException("value"); }
                configurationStore = value;
                __BaseConfigurationManager.BaseSettingsStore = configurationStore;
            }
        }
        /// <summary>
        /// A new wrapper is built on each access, but every wrapper reads and writes the same
        /// ConfigurationStore, so a value set through one access is seen by the next.
        /// </summary>
        public IWriteableUpgradeSettings Settings
        {
            get { return new UpgradeSettings(ConfigurationStore); }
        }
        #region Methods

        // Private Methods (1) 

        private void ForceHardcodedConfigurationSettings()
        {
            // Applied on every run after the type-specific settings. These values overwrite
            // whatever the store held, except DatabaseTimeoutSeconds, which is set to 7200 only
            // when not already provided.
            Settings.XapiEnablePublicEndpoint = true;
            Settings.MaxPersistableStringLength = int.MaxValue;
            if(! Settings.IsSettingProvided("DatabaseTimeoutSeconds"))
                Settings.DatabaseTimeoutSeconds = 7200;
            Settings.SetConnectionDefaults();
        }

        /// <summary>
        /// Refuses to replace a setting that is already provided, validates the string form and
        /// then stores it; a null value throws NullReferenceException at ToString.
        /// </summary>
        public void SafeConfigurationSet(string settingId, object value)
        {
            if(Settings.IsSettingProvided(settingId))
                throw new InvalidOperationException("Tried to overwrite already-set setting.");
            var asString = value.ToString();
            GeneratedUpgradeConfigurationSettings.ValidateSetting(settingId, value.ToString());
            ConfigurationStore.Put(settingId, asString);
        }

        /// <summary>
        /// Runs the upgrade specified by the configuration provided.
        /// </summary>
        public UpgradeStatus RunUpgrade(UpgradeFactory.UpgradeType type)
        {
            // The index and row-copy phases turn on OnlineMode and limit rows by start time. The
            // finalize and deferred phases turn on OnlineMode with that limit off. FullUpgrade
            // leaves both as configured.
            switch(type)
            {
                case UpgradeFactory.UpgradeType.Install:
                    // An install without a target tenant falls back to ZeroTenantOverride.
                    if (string.IsNullOrEmpty(Settings.TargetTenant))
                    {
                        Settings.TargetTenant = Settings.ZeroTenantOverride;
                    }
                    break;
                case UpgradeFactory.UpgradeType.IndexUpgrade:
                    Settings.OnlineMode = true;
                    Settings.LimitRowsByStartTime = true;
                    break;
                case UpgradeFactory.UpgradeType.RowCopyUpgrade:
                    Settings.OnlineMode = true;
                    Settings.LimitRowsByStartTime = true;
                    break;
                case UpgradeFactory.UpgradeType.FinalizeSchemaUpgrade:
                    Settings.OnlineMode = true;
                    Settings.LimitRowsByStartTime = false;
                    break;
                case UpgradeFactory.UpgradeType.DeferredUpgrade:
                    Settings.OnlineMode = true;
                    Settings.LimitRowsByStartTime = false;
                    break;
                case UpgradeFactory.UpgradeType.FullUpgrade:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, "Unrecognized Upgrade Type");
            }
            // All settings are in the store before the facilities are initialised and the upgrade
            // is created.
            ForceHardcodedConfigurationSettings();
            UpgradeFacilities.Initialize();
            UpgradeFacilities.Instance.CompositeBatchObserver.RegisterObserver(new Upgrade.Batching.Observers.LoggingBatchCommitObserver());
            
            var upgrade = UpgradeFactory.CreateUpgrade(type);
            upgrade.Execute();
            // Status is read before Clear discards the facilities. If Execute throws, this Clear
            // is skipped and the facilities remain until Dispose clears them.
            var status = UpgradeFacilities.Instance.UpgradeState.Status;
            UpgradeFacilities.Clear();
            return status;
        }

        public UpgradeStatus Install()
        {
            return RunUpgrade(UpgradeFactory.UpgradeType.Install);
        }

        public UpgradeStatus FullUpgrade()
        {
            return RunUpgrade(UpgradeFactory.UpgradeType.FullUpgrade);
        }

        public UpgradeStatus AddIndices()
        {
            return RunUpgrade(UpgradeFactory.UpgradeType.IndexUpgrade);
        }
        public UpgradeStatus RowCopy()
        {
            return RunUpgrade(UpgradeFactory.UpgradeType.RowCopyUpgrade);
        }
        public UpgradeStatus FinalizeSchema()
        {
            return RunUpgrade(UpgradeFactory.UpgradeType.FinalizeSchemaUpgrade);
        }

        public UpgradeStatus DeferredProcessing()
        {
            return RunUpgrade(UpgradeFactory.UpgradeType.DeferredUpgrade);
        }

        /// <summary>
        /// Clears the integration and the facilities first, then puts back the base store captured
        /// at construction.
        /// </summary>
        public void Dispose()
        {
            Integration.ClearImplementation();
            UpgradeFacilities.Clear();
            __BaseConfigurationManager.BaseSettingsStore = originalSettings;
        }

        #endregion Methods
    }
}
