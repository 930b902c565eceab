using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using TorsaNor.ScormContentPlayer.Util;
using System.Collections;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Levels run from 1 upward in the listed order, from HardCodedDefault up to Registration;
    /// comparisons between levels depend on this order, so new levels must be placed by number and
    /// not only by name.
    /// </summary>
    public enum ConfigurationLevel
    {
        HardCodedDefault = 1,
        SystemConfigurationFile,
        System,
        SystemLearningStandard,
        ConfigurationFile,
        Tenant,
        LearningStandard,
        Package,
        Registration,
    }

    /// <summary>
    /// Server is 0, so an unset permission reads as Server. None, as the caller's permission, means no
    /// restriction; Instance marks settings of one engine instance.
    /// </summary>
    public enum ConfigurationSettingPermission
    {
        Server = 0,
        Application,
        None,
        Instance,
    }

    /// <summary>
    /// This enum is separate from ConfigurationLevel and uses a different numbering, Special = 0,
    /// so values must not be cast from one to the other.
    /// </summary>
    public enum ConfigurationSettingsLevel
    {
        Special = 0,
        Base,
        Upgrade,
        System,
        Tenant,
        Registration,
    }

    /// <summary>
    /// Defines the kinds of settings that can be opaquely stored and read
    /// </summary>
    public interface IConfigurationStorage
    {
        /// <summary>
        /// Gets the full scoped setting store. When requesting translated settings, this corresponds with ConfigurationSettingsLevel.Tenant
        /// </summary>
        IEnumerableKeyValueStore GetScopedSettings(ConfigurationScope scope);
        /// <summary>
        /// Upserts the given settings to the given scope
        /// </summary>
        void WriteSettings(ConfigurationScope scope, ICollection<KeyValuePair<string, string>> settings);
        /// <summary>
        /// Deletes a setting from the given scoped settings
        /// </summary>
        /// <returns>true if operation succeeds</returns>
        bool DeleteSetting(ConfigurationScope scope, string settingId);
        /// <summary>
        /// Clears all scoped settings from the store
        /// </summary>
        void Clear();
    }
    /// <summary>
    /// The indexer throws when the key exists more than once at the current level; GetAll is the
    /// way to read duplicates.
    /// </summary>
    public interface IKeyValueStore
    {
        /// <summary>
        /// Gets a setting value by key
        /// </summary>
        /// <param name="key">The case-insensitive key to find.</param>
        /// <exception cref="System.ArgumentException">Thrown if multiple settings of the given key exist in current configuration level</exception>
        /// <returns>The value of the setting</returns>
        SettingValueInfo this[string key] { get; }
        /// <summary>
        /// Gets all setting values by key.  If one is defined at the current level, includes it as well as anything from a lower level.  If no setting is defined at the current level, it does not return anything lower.
        /// </summary>
        /// <param name="key">The case-insensitive key to find.</param>
        IList<SettingValueInfo> GetAll(string key);
        /// <summary>
        /// Specifies whether this key-value store might retrieve some values for some keys (as opposed to returning null, always)
        /// </summary>
        bool MayHaveEntries { get; }
    }
    /// <summary>
    /// Keys are case-insensitive, so Put with "Key" and then with "KEY" refers to the same entry.
    /// </summary>
    public interface IWriteableKeyValueStore : IKeyValueStore
    {
        /// <summary>
        /// Writes the key/value pair to the underlying store
        /// </summary>
        /// <param name="key">The case-insensitive key to write</param>
        /// <param name="value">The value to write</param>
        void Put(string key, string value);
    }

    /// <summary>
    /// Expands the standard key value source interface to allow iterating over all of the key/value pairs when unknown keys are need
    /// </summary>
    public interface IEnumerableKeyValueStore : IKeyValueStore
    {
        /// <summary>
        /// Get a collection of keys that were set in the store
        /// </summary>
        ICollection<string> Keys { get; }
    }
    /// <summary>
    /// IsSettingProvided answers false both for settings that are unset and for unknown ids, so
    /// IsKnownSetting is the way to tell the two apart.
    /// </summary>
    public interface IGetSetting
    {
        /// <summary>
        /// Indicates whether a setting had been provided.  If the setting can not be resolved, returns false.
        /// </summary>
        /// <param name="id">The id of the setting, case-insensitive</param>
        /// <returns>true if the setting is provided, false if it's not provided or is undefined in the code</returns>
        bool IsSettingProvided(string id);

        /// <summary>
        /// Indicates whether a setting is defined in code.
        /// </summary>
        /// <param name="id">The id of the setting, case-insensitive</param>
        /// <returns>true if the setting is defined in code, false if it's not</returns>
        bool IsKnownSetting(string id);

        /// <summary>
        /// Gets the parsed value of a setting
        /// </summary>
        /// <param name="id">The id of the setting, case-insensitive</param>
        /// <returns>The setting</returns>
        /// <exception cref="VariableNotSetException">Thrown if the setting has not been provided, translation is disabled, or if an exception thrown by a setting defined translator</exception>
        SettingValueInfo GetSettingById(string id);

        /// <summary>
        /// Gets the parsed value of a setting with the ability to turn off the level check  
        /// </summary>
        /// <param name="id">The id of the setting, case-insensitive</param>
        /// <param name="validateLevel">If true, performs level and permission checking to throw if the permissions are not valid to be set.</param>
        /// <returns>The setting</returns>
        /// <exception cref="VariableNotSetException">Thrown if the setting has not been provided, translation is disabled, or if an exception thrown by a setting defined translator</exception>
        SettingValueInfo GetSettingById(string id, bool validateLevel);

        /// <summary>
        /// Gets the parsed value of a setting
        /// </summary>
        /// <param name="id">The id of the setting, case-insensitive</param>
        /// <returns>The setting</returns>
        /// <exception cref="VariableNotSetException">Thrown if the setting has not been provided, translation is disabled, or if an exception thrown by a setting defined translator</exception>
        object GetParsedSettingById(string id);

        /// <summary>
        /// Gets the parsed value of a setting with the ability to turn off the level check  
        /// </summary>
        /// <param name="id">The id of the setting, case-insensitive</param>
        /// <param name="validateLevel">If true, performs level and permission checking to throw if the permissions are not valid to be set.</param>
        /// <returns>The setting</returns>
        /// <exception cref="VariableNotSetException">Thrown if the setting has not been provided, translation is disabled, or if an exception thrown by a setting defined translator</exception>
        object GetParsedSettingById(string id, bool validateLevel);

        /// <summary>
        /// Gets the set of settings for the current level, or at the current level and lower levels
        /// </summary>
        /// <param name="includeLowerLevel">true to include settings from a level lower than the current setting, false to only return settings at the current level.</param>
        /// <returns>IDictionary set of settings at the current level by the requested inclusion</returns>
        IDictionary<string, SettingValueInfo> GetEffectiveSettingsAtThisLevel(bool includeLowerLevel);

    }


    /// <summary>
    /// LaunchPageUrl is put together from the protocol and host base settings and is not stored on
    /// its own.
    /// </summary>
    public interface ISystemSettings : GeneratedConfigurationSettings.ISystemSettings, IBaseSettings
    {
        /// <summary>
        /// Convenience property combining the LaunchPageProtocol value and LaunchPageHost value from BaseSettings
        /// </summary>
        string LaunchPageUrl { get; }

        /// <summary>
        /// Convenience property that checks to see if ImportXapiFilesPath is provided
        /// </summary>
        bool IsXapiFilesPathProvided { get; }

        /// <summary>
        /// Follows the same pattern as IsXapiFilesPathProvided: it reports whether the setting has
        /// a value, not whether the location is reachable.
        /// </summary>
        bool IsPlayerDebugLogsStorageLocationProvided { get; }
    }

    /// <summary>
    /// Settings read at registration (launch) scope. Settings cascade, so the tenant, system and base settings a
    /// registration runs under are readable through it too.
    /// </summary>
    public interface IRegistrationSettings : GeneratedConfigurationSettings.IRegistrationSettings, GeneratedConfigurationSettings.ITenantSettings, ISystemSettings
    {
    }

    /// <summary>
    /// Settings read at tenant scope. A tenant also sets the registration runtime settings its registrations start
    /// from, so tenant settings serve wherever registration settings are asked for.
    /// </summary>
    public interface ITenantSettings : IRegistrationSettings
    {
    }

    /// <summary>
    /// Settings read at package or learning-standard scope. They are the registration runtime settings as a
    /// package defines them, so a package's settings serve a launch that has no registration of its own.
    /// </summary>
    public interface IPackageSettings : IRegistrationSettings
    {
    }

    /// <summary>
    /// Settings that only exist in the application configuration (appSettings).
    /// </summary>
    public interface ISpecialSettings : GeneratedConfigurationSettings.ISpecialSettings, IGetSetting
    {
    }

    /// <summary>
    /// Settings that are reasonable to use in an upgrade, including settings from system-level, upgrade-level and new required hard-coded values
    /// </summary>
    public interface IUpgradeSettings : GeneratedUpgradeConfigurationSettings.IUpgradeSettings, IGetSetting
    {
        /// <summary>
        /// These three flags are read-only here; IWriteableUpgradeSettings is the variant that
        /// exposes setters.
        /// </summary>
        bool IsSingleTenantUpgrade { get; }
        bool S3FileStoreEnabled { get; }
        bool MigratingFromIntegrationToApi { get; }
        /// <summary>
        /// A convenience property to get the source DB configuration, of the known settings DB values are provided by the
        /// setting provider
        /// </summary>
        UpgradeDBConfiguration SourceDbConfiguration { get; }
        /// <summary>
        /// A convenience property to get the target DB configuration, of the known settings DB values are provided by the
        /// setting provider
        /// </summary>
        UpgradeDBConfiguration TargetDbConfiguration { get; }
        /// <summary>
        /// The XML document definition of the upgrade from the master configuration XML file
        /// </summary>
        XmlDocument UpgradeDefinitionDocument { get; }
    }

    public interface IBaseSettings : GeneratedConfigurationSettings.IBaseSettings, IGetSetting
    {
        /// <summary>
        /// Added on top of the generated base settings for callers that need the schema name
        /// prefix.
        /// </summary>
        string SchemaPrefix { get; }
    }

    /// <summary>
    /// Configuration settings that are writeable, used for upgrades that require write access to system level settings
    /// </summary>
    public interface IWriteableUpgradeSettings : GeneratedUpgradeConfigurationSettings.IBaseSettings, GeneratedUpgradeConfigurationSettings.IUpgradeSettings, GeneratedUpgradeConfigurationSettings.ISystemSettings, IGetSetting
    {
        /// <summary>
        /// Gets or sets the target instance connection string
        /// </summary>
        string TenantDatabaseConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the Xapi Documents path
        /// </summary>
        string XapiFilesPath { get; set; }

        /// <summary>
        /// Sets DatabaseConnectionString and TenantDatabaseConnectionString  default values based on DatabaseTypeName
        /// </summary>
        void SetConnectionDefaults();
    }

    /// <summary>
    /// Implementers supply a PackageConfigurationScope so settings can be resolved per package.
    /// </summary>
    public interface IHasPackageScope
    {
        /// <summary>
        /// Gets the PackageConfigurationScope, which defines a scope to be interpreted by the extant plugin
        /// to resolve settings on a package basis.
        /// </summary>
        PackageConfigurationScope PackageScope { get; }
    }

    /// <summary>
    /// IsSet returns false both when the flag is off and when it is not of this set's type.
    /// </summary>
    public interface IFlags<T>
    {
        /// <summary>
        /// If flag is of the type of this flag set, and the flag is enabled, return true, otherwise false.
        /// </summary>
        /// <param name="flag">A flag of the type of this flag set</param>
        bool IsSet(T flag);
    }
}
