/*
 * Defines upgrade-level configuration settings for migrations, external key deduplication,
 * debugging and the integration layer, as typed properties plus static routines that register
 * their definitions. Each property getter fetches the raw text for its setting id, converts it
 * with a parser matching its type (bool.Parse, ParseEnum, an integer or proportion parser,
 * ParseDelimitedString, or no conversion for plain strings), and on any failure logs the raw text
 * and rethrows a ConfigurationSettingException carrying the id. Each setter serializes the value,
 * validates it under the same id, and only then writes it to writeableStore. The static Initialize
 * methods build one SettingDefinition per setting and add it to both AllSettings and AllAliases
 * under its id, with legacy alias names added as extra AllAliases keys. The data type string in
 * each definition pairs with the parser its property uses, so changing one means changing the
 * other.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration;

public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
{
    #region Migration Settings

    /// <summary>
    /// Typed view of the MigrateLwsPostbackConfig setting; no value is kept in a field of this
    /// class, so every get goes through InternalGetSettingById and every set through
    /// writeableStore.
    /// </summary>
    public virtual bool MigrateLwsPostbackConfig {
        get {
            // Every getter in this file passes true as the second argument, along with its own
            // setting id constant.
            string rawSetting = InternalGetSettingById(MigrateLwsPostbackConfigSettingId, true);
            try {
                // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                // whitespace trimmed, so "TRUE" and " false " both parse; "1", "yes" and the empty
                // string throw FormatException, and a null string throws ArgumentNullException.
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                // The raw text is logged before wrapping, so a bad stored value shows up in the
                // log exactly as the store held it.
                Logger.Error("Could not parse MigrateLwsPostbackConfig value: " + rawSetting, e);
                // Callers catch a single exception type that names the setting id and the
                // offending text and keeps the parse error as its inner exception; a stored "yes",
                // for example, surfaces as a ConfigurationSettingException for this id wrapping a
                // FormatException.
                throw new ConfigurationSettingException(MigrateLwsPostbackConfigSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            // The text SerializeObject produces must be something bool.Parse accepts, or a value
            // written here could not be read back by the getter.
            string serializedSetting = SerializeObject(value);
            // Validation runs on the serialized text before anything is written, so if
            // ValidateSetting throws, writeableStore is never touched and the previous value stays
            // in place.
            ValidateSetting(MigrateLwsPostbackConfigSettingId, serializedSetting);
            // Written under the same id the getter passes to InternalGetSettingById.
            writeableStore.Put(MigrateLwsPostbackConfigSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Registers the migration definitions; every one of them uses level Upgrade, Server
    /// permission, an empty valid-values list, no regex and fromCluster false.
    /// </summary>
    private static void InitializeMigrationSettings()
    {
        // The definition is keyed by DropXapiTablesSettingId, while its alias string carries the
        // older "DropTinCanTables" name; once both alias entries below exist, a config key under
        // either name resolves to this definition.
        SettingDefinition dropTinCanTables = new SettingDefinition(
            DropXapiTablesSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "DropTinCanTables", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "If enabled, drops and recreates all xAPI-related tables instead of upgrading them."
        );

        // The AllSettings entry is keyed by the canonical id. AllAliases gets the id as well, so
        // an alias lookup succeeds with the canonical name and not only with the legacy ones.
        AllSettings.Add(DropXapiTablesSettingId, dropTinCanTables);
        AllAliases.Add(DropXapiTablesSettingId, dropTinCanTables);
        // The alias listed in the constructor is also put into AllAliases here, through the
        // indexer rather than Add, so renaming the alias means changing both the constructor's
        // alias string and this line.
        AllAliases["DropTinCanTables"] = dropTinCanTables;

        // Same shape as the xAPI drop setting: a bool with default "false", Upgrade level and a
        // single legacy alias.
        SettingDefinition dropLaunchHistory = new SettingDefinition(
            DropLaunchHistorySettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "DropScormLaunchHistory", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "If enabled, drops the ScormLaunchHistory table and recreates it instead of upgrading it. This table generally has a lot of data, and therefore this can result in significant time savings for the upgrade."
        );

        AllSettings.Add(DropLaunchHistorySettingId, dropLaunchHistory);
        AllAliases.Add(DropLaunchHistorySettingId, dropLaunchHistory);
        // Inserted the same way as DropTinCanTables above, through the indexer under the alias
        // name.
        AllAliases["DropScormLaunchHistory"] = dropLaunchHistory; // legacy support

        // This alias string holds two comma-separated names, and each one is registered separately
        // below, so neither depends on any splitting of the string.
        SettingDefinition skipTincanFsMigrations = new SettingDefinition(
            SkipXapiFileStoreMigrationsSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "SkipTinCanFileStoreMigrations,SkipXapiFileStoreMigrations", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "If enabled, skips any migration or phase related to xAPI File Store."
        );

        AllSettings.Add(SkipXapiFileStoreMigrationsSettingId, skipTincanFsMigrations);
        AllAliases.Add(SkipXapiFileStoreMigrationsSettingId, skipTincanFsMigrations);
        // The first of the two names from the alias string.
        AllAliases["SkipTinCanFileStoreMigrations"] = skipTincanFsMigrations; // legacy alias
        // The second name gets its own entry, so "SkipTinCanFileStoreMigrations" and
        // "SkipXapiFileStoreMigrations" both map to this one definition.
        AllAliases["SkipXapiFileStoreMigrations"] = skipTincanFsMigrations;

        // A delimitedString with no aliases and an empty default; per its description the value is
        // a comma-delimited list of phase names such as "PhaseA,PhaseB".
        SettingDefinition skipPhasesSetting = new SettingDefinition(
            SkippedPhasesSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "delimitedString", //data type
            "", //aliases
            "", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "A comma-delimited list of phases that the upgrade should skip entirely. Ask Cyririo Support for the name of particular steps you want to skip."
        );

        // Registered under its id only; no alias names are added for it.
        AllSettings.Add(SkippedPhasesSettingId, skipPhasesSetting);
        AllAliases.Add(SkippedPhasesSettingId, skipPhasesSetting);

        // Definition behind the MigrateLwsPostbackConfig property above: a bool with default
        // "false" and no aliases.
        SettingDefinition migrateLwsPostbackCfgSetting = new SettingDefinition(
            MigrateLwsPostbackConfigSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "If enabled for an LWS upgrade, upgrades the postback configuration for each registration to the new configuration schema."
        );

        AllSettings.Add(MigrateLwsPostbackConfigSettingId, migrateLwsPostbackCfgSetting);
        AllAliases.Add(MigrateLwsPostbackConfigSettingId, migrateLwsPostbackCfgSetting);
    }

    #endregion //Migration Settings


    #region Deduplication Settings

    /// <summary>
    /// Enum-typed setting; ParseEnum gets the enum type twice, once as the type argument and once
    /// as a Type object.
    /// </summary>
    public virtual DeduplicateExternalKeyMode DeduplicateExternalKeysMode {
        get {
            string rawSetting = InternalGetSettingById(DeduplicateExternalKeysModeSettingId, true);
            try {
                // If the stored text is not something ParseEnum can turn into a
                // DeduplicateExternalKeyMode, the exception it throws is logged and wrapped below
                // with this setting's id.
                return ParseEnum<DeduplicateExternalKeyMode>(rawSetting, typeof(DeduplicateExternalKeyMode));
            } catch (Exception _) {
                Logger.Error("Could not parse DeduplicateExternalKeysMode value: " + rawSetting, _);
                throw new ConfigurationSettingException(DeduplicateExternalKeysModeSettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            // The text SerializeObject produces for the enum has to round-trip through ParseEnum,
            // or reads after this write would fail.
            string serializedSetting = SerializeObject(value);
            ValidateSetting(DeduplicateExternalKeysModeSettingId, serializedSetting);
            writeableStore.Put(DeduplicateExternalKeysModeSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Integer setting with data type positiveInt and default "5". ParsePositiveInteger does the
    /// conversion, and anything it throws (for example on "abc") becomes a
    /// ConfigurationSettingException for this id.
    /// </summary>
    public virtual int MaxCasualtiesPerDuplicate {
        get {
            string rawSetting = InternalGetSettingById(MaxCasualtiesPerDuplicateSettingId, true);
            try {
                return ParsePositiveInteger(rawSetting);
            } catch (Exception _) {
                Logger.Error("Could not parse MaxCasualtiesPerDuplicate value: " + rawSetting, _);
                throw new ConfigurationSettingException(MaxCasualtiesPerDuplicateSettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            // The int is serialized and checked under this setting's id before it reaches the
            // store.
            string serializedSetting = SerializeObject(value);
            ValidateSetting(MaxCasualtiesPerDuplicateSettingId, serializedSetting);
            writeableStore.Put(MaxCasualtiesPerDuplicateSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Raw string setting: the stored text is returned without conversion, and its definition gives
    /// a null default rather than an empty string.
    /// </summary>
    public virtual string ScormPackageDeduplicationQuery {
        get {
            string rawSetting = InternalGetSettingById(ScormPackageDeduplicationQuerySettingId, true);
            try {
                // Nothing is parsed here, so whatever InternalGetSettingById returns, null
                // included, goes straight to the caller.
                return rawSetting;
            } catch (Exception _) {
                Logger.Error("Could not parse ScormPackageDeduplicationQuery value: " + rawSetting, _);
                throw new ConfigurationSettingException(ScormPackageDeduplicationQuerySettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(ScormPackageDeduplicationQuerySettingId, serializedSetting);
            writeableStore.Put(ScormPackageDeduplicationQuerySettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Works like the package query property, differing only in the setting id; its definition also
    /// defaults to null.
    /// </summary>
    public virtual string ScormRegistrationDeduplicationQuery {
        get {
            string rawSetting = InternalGetSettingById(ScormRegistrationDeduplicationQuerySettingId, true);
            try {
                return rawSetting;
            } catch (Exception _) {
                Logger.Error("Could not parse ScormRegistrationDeduplicationQuery value: " + rawSetting, _);
                throw new ConfigurationSettingException(ScormRegistrationDeduplicationQuerySettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(ScormRegistrationDeduplicationQuerySettingId, serializedSetting);
            writeableStore.Put(ScormRegistrationDeduplicationQuerySettingId, serializedSetting);
        }
    }

    /// <summary>
    /// List setting. ParseDelimitedString splits the stored text on read and
    /// SerializeAsDelimitedString joins the array on write, so the two helpers must agree on the
    /// delimiter for a set followed by a get to return the same array.
    /// </summary>
    public virtual string[] ScormPackageDeduplicationIndex {
        get {
            string rawSetting = InternalGetSettingById(ScormPackageDeduplicationIndexSettingId, true);
            try {
                return ParseDelimitedString(rawSetting);
            } catch (Exception _) {
                Logger.Error("Could not parse ScormPackageDeduplicationIndex value: " + rawSetting, _);
                throw new ConfigurationSettingException(ScormPackageDeduplicationIndexSettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            // Uses the delimited serializer rather than SerializeObject, because that is the
            // format the getter's ParseDelimitedString reads back; the
            // ScormRegistrationDeduplicationIndex and CtasTables setters do the same.
            string serializedSetting = SerializeAsDelimitedString(value);
            ValidateSetting(ScormPackageDeduplicationIndexSettingId, serializedSetting);
            writeableStore.Put(ScormPackageDeduplicationIndexSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Same shape as the package index property, keyed by the registration index id, with "" as its
    /// definition's default.
    /// </summary>
    public virtual string[] ScormRegistrationDeduplicationIndex {
        get {
            string rawSetting = InternalGetSettingById(ScormRegistrationDeduplicationIndexSettingId, true);
            try {
                return ParseDelimitedString(rawSetting);
            } catch (Exception _) {
                Logger.Error("Could not parse ScormRegistrationDeduplicationIndex value: " + rawSetting, _);
                throw new ConfigurationSettingException(ScormRegistrationDeduplicationIndexSettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            string serializedSetting = SerializeAsDelimitedString(value);
            ValidateSetting(ScormRegistrationDeduplicationIndexSettingId, serializedSetting);
            writeableStore.Put(ScormRegistrationDeduplicationIndexSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Registers the deduplication definitions; every one of them uses level Upgrade, Server
    /// permission, no aliases, no regex and fromCluster false.
    /// </summary>
    private static void InitializeDeduplicationSettings()
    {
        // The data type string names the enum by its full namespace path, and the default "ERROR"
        // is stored as text, so renaming the enum, its namespace or that member means updating
        // these strings too.
        SettingDefinition deduplicateExternalKeysMode = new SettingDefinition(
            DeduplicateExternalKeysModeSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "Enum.TorsaNor.ScormContentPlayer.Logic.Upgrade.DeduplicateExternalKeyMode", //data type
            "", //aliases
            "ERROR", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "The external key deduplication mode to use. Using this setting may result in lost data, so be warned! Recommended values are DELETE or REASSIGN."
        );

        AllSettings.Add(DeduplicateExternalKeysModeSettingId, deduplicateExternalKeysMode);
        AllAliases.Add(DeduplicateExternalKeysModeSettingId, deduplicateExternalKeysMode);

        // A positiveInt with default "5". Per the description, this caps how many duplicates may
        // be reassigned, so under the default a sixth reassignment for one duplicate exceeds the
        // limit.
        SettingDefinition maxCasualtiesPerDuplicate = new SettingDefinition(
            MaxCasualtiesPerDuplicateSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "positiveInt", //data type
            "", //aliases
            "5", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "When deduplicating external keys, imposes an upper limit on the number of duplicates that can be reassigned. If the limit is exceeded, the upgrade stops in error. If you are having problems, the limit can be raised, but be sure to clear this with the support team first."
        );

        AllSettings.Add(MaxCasualtiesPerDuplicateSettingId, maxCasualtiesPerDuplicate);
        AllAliases.Add(MaxCasualtiesPerDuplicateSettingId, maxCasualtiesPerDuplicate);

        // The default is null rather than empty text, unlike the index settings further down.
        SettingDefinition scormPackageDeduplicationQuery = new SettingDefinition(
            ScormPackageDeduplicationQuerySettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "string", //data type
            "", //aliases
            null, //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "If DeduplicateExternalKeys is enabled, this query will be run for each duplicated package row. Contact the Engine support team if you wish to use this setting."
        );

        AllSettings.Add(ScormPackageDeduplicationQuerySettingId, scormPackageDeduplicationQuery);
        AllAliases.Add(ScormPackageDeduplicationQuerySettingId, scormPackageDeduplicationQuery);

        // Mirrors the package query definition, with the registration query id and a null default.
        SettingDefinition scormRegistrationDeduplicationQuery = new SettingDefinition(
            ScormRegistrationDeduplicationQuerySettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "string", //data type
            "", //aliases
            null, //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "If DeduplicateExternalKeys is enabled, this query will be run for each duplicated registration row. Contact the Engine support team if you wish to use this setting."
        );

        AllSettings.Add(ScormRegistrationDeduplicationQuerySettingId, scormRegistrationDeduplicationQuery);
        AllAliases.Add(ScormRegistrationDeduplicationQuerySettingId, scormRegistrationDeduplicationQuery);

        // A list with an empty default; the description marks it as required when external key
        // columns are removed or renamed.
        SettingDefinition scormPackageDeduplicationIndex = new SettingDefinition(
            ScormPackageDeduplicationIndexSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "delimitedString", //data type
            "", //aliases
            "", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "The index to use for deduplication, if different from the index we are upgrading to. Required when external key columns are removed or renamed."
        );

        AllSettings.Add(ScormPackageDeduplicationIndexSettingId, scormPackageDeduplicationIndex);
        AllAliases.Add(ScormPackageDeduplicationIndexSettingId, scormPackageDeduplicationIndex);

        // Mirrors the package index definition, keyed by the registration index id.
        SettingDefinition scormRegistrationDeduplicationIndex = new SettingDefinition(
            ScormRegistrationDeduplicationIndexSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "delimitedString", //data type
            "", //aliases
            "", //default
            null, //regex validation a la DIRECT
            false, //fromCluster
            "The index to use for deduplication, if different from the index we are upgrading to. Required when external key columns are removed or renamed."
        );

        AllSettings.Add(ScormRegistrationDeduplicationIndexSettingId, scormRegistrationDeduplicationIndex);
        AllAliases.Add(ScormRegistrationDeduplicationIndexSettingId, scormRegistrationDeduplicationIndex);
    }

    #endregion //Deduplication Settings


    #region Debug Settings

    /// <summary>
    /// A bool whose definition defaults to "true"; it is one of two settings in this file that
    /// start enabled, the other being LwsEnabled.
    /// </summary>
    public virtual bool AsynchronousEnabled {
        get {
            string rawSetting = InternalGetSettingById(AsynchronousEnabledSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse AsynchronousEnabled value: " + rawSetting, e);
                throw new ConfigurationSettingException(AsynchronousEnabledSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(AsynchronousEnabledSettingId, serializedSetting);
            writeableStore.Put(AsynchronousEnabledSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// SkipRowCountAudit and IgnoreRowCountAudit are read independently in this class. The skip
    /// setting's description says it overrides the ignore setting, and that precedence is left to
    /// whatever code reads both.
    /// </summary>
    public virtual bool SkipRowCountAudit {
        get {
            string rawSetting = InternalGetSettingById(SkipRowCountAuditSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse SkipRowCountAudit value: " + rawSetting, e);
                throw new ConfigurationSettingException(SkipRowCountAuditSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(SkipRowCountAuditSettingId, serializedSetting);
            writeableStore.Put(SkipRowCountAuditSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A bool with default "false"; per its description, a failed row count audit then gives
    /// warnings instead of errors.
    /// </summary>
    public virtual bool IgnoreRowCountAudit {
        get {
            string rawSetting = InternalGetSettingById(IgnoreRowCountAuditSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse IgnoreRowCountAudit value: " + rawSetting, e);
                throw new ConfigurationSettingException(IgnoreRowCountAuditSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(IgnoreRowCountAuditSettingId, serializedSetting);
            writeableStore.Put(IgnoreRowCountAuditSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A double converted by ParseProportion with false as its second argument. The default
    /// "0.0078125" is 1/128: a table of 12,800 rows with 100 orphans gives 100/12800 = 0.0078125,
    /// which is not larger than the threshold, while 101 orphans gives about 0.00789, which is.
    /// </summary>
    public virtual double OrphanRowThreshold {
        get {
            string rawSetting = InternalGetSettingById(OrphanRowThresholdSettingId, true);
            try {
                // Failures from ParseProportion are logged and wrapped the same way as in the
                // other getters.
                return ParseProportion(rawSetting, false);
            } catch (Exception e) {
                Logger.Error("Could not parse OrphanRowThreshold value: " + rawSetting, e);
                throw new ConfigurationSettingException(OrphanRowThresholdSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            // Written in whatever text form SerializeObject gives a double, which ParseProportion
            // must then read back.
            string serializedSetting = SerializeObject(value);
            ValidateSetting(OrphanRowThresholdSettingId, serializedSetting);
            writeableStore.Put(OrphanRowThresholdSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Raw string setting with an empty default, returned without conversion.
    /// </summary>
    public virtual string UpgradeDefinitionFile {
        get {
            string rawSetting = InternalGetSettingById(UpgradeDefinitionFileSettingId, true);
            try {
                return rawSetting;
            } catch (Exception _) {
                Logger.Error("Could not parse UpgradeDefinitionFile value: " + rawSetting, _);
                throw new ConfigurationSettingException(UpgradeDefinitionFileSettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(UpgradeDefinitionFileSettingId, serializedSetting);
            writeableStore.Put(UpgradeDefinitionFileSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A bool with default "false"; the description says phased upgrades set it automatically and
    /// that setting it in an all-in-one upgrade makes that upgrade favour row copying.
    /// </summary>
    public virtual bool OnlineMode {
        get {
            string rawSetting = InternalGetSettingById(OnlineModeSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse OnlineMode value: " + rawSetting, e);
                throw new ConfigurationSettingException(OnlineModeSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(OnlineModeSettingId, serializedSetting);
            writeableStore.Put(OnlineModeSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A bool with default "false" and fromCluster true, converted with bool.Parse like the other
    /// flags.
    /// </summary>
    public virtual bool LimitRowsByStartTime {
        get {
            string rawSetting = InternalGetSettingById(LimitRowsByStartTimeSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse LimitRowsByStartTime value: " + rawSetting, e);
                throw new ConfigurationSettingException(LimitRowsByStartTimeSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(LimitRowsByStartTimeSettingId, serializedSetting);
            writeableStore.Put(LimitRowsByStartTimeSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A bool with default "false"; per its description, true turns the error for unrecognized
    /// stored settings into a warning.
    /// </summary>
    public virtual bool AllowUnrecognizedSettings {
        get {
            string rawSetting = InternalGetSettingById(AllowUnrecognizedSettingsSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse AllowUnrecognizedSettings value: " + rawSetting, e);
                throw new ConfigurationSettingException(AllowUnrecognizedSettingsSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(AllowUnrecognizedSettingsSettingId, serializedSetting);
            writeableStore.Put(AllowUnrecognizedSettingsSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// An int converted by ParseNonNegativeInteger, matching the nonNegativeInt data type, whereas
    /// MaxCasualtiesPerDuplicate uses positiveInt. The default "120" is two minutes between
    /// progress saves during row copy.
    /// </summary>
    public virtual int SaveProgressIntervalSeconds {
        get {
            string rawSetting = InternalGetSettingById(SaveProgressIntervalSecondsSettingId, true);
            try {
                return ParseNonNegativeInteger(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse SaveProgressIntervalSeconds value: " + rawSetting, e);
                throw new ConfigurationSettingException(SaveProgressIntervalSecondsSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(SaveProgressIntervalSecondsSettingId, serializedSetting);
            writeableStore.Put(SaveProgressIntervalSecondsSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A bool with default "false"; per its description, it skips counting rows before ALTER TABLE
    /// operations.
    /// </summary>
    public virtual bool SkipPreTransformationRowCount {
        get {
            string rawSetting = InternalGetSettingById(SkipPreTransformationRowCountSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse SkipPreTransformationRowCount value: " + rawSetting, e);
                throw new ConfigurationSettingException(SkipPreTransformationRowCountSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(SkipPreTransformationRowCountSettingId, serializedSetting);
            writeableStore.Put(SkipPreTransformationRowCountSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A bool with default "false"; per its description, it skips the orphan row search before
    /// foreign keys are added.
    /// </summary>
    public virtual bool SkipOrphanRowCleanup {
        get {
            string rawSetting = InternalGetSettingById(SkipOrphanRowCleanupSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse SkipOrphanRowCleanup value: " + rawSetting, e);
                throw new ConfigurationSettingException(SkipOrphanRowCleanupSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(SkipOrphanRowCleanupSettingId, serializedSetting);
            writeableStore.Put(SkipOrphanRowCleanupSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A bool with default "false"; per its description, row-copy upserts into ScormPackage and
    /// ScormRegistration then match on external keys instead of primary keys.
    /// </summary>
    public virtual bool UpsertUsingExternalKeys {
        get {
            string rawSetting = InternalGetSettingById(UpsertUsingExternalKeysSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse UpsertUsingExternalKeys value: " + rawSetting, e);
                throw new ConfigurationSettingException(UpsertUsingExternalKeysSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(UpsertUsingExternalKeysSettingId, serializedSetting);
            writeableStore.Put(UpsertUsingExternalKeysSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Raw string setting with an empty default; per its description, it is appended to progress
    /// tracking ids so that parallel multi-database upgrades do not share state.
    /// </summary>
    public virtual string ProgressTag {
        get {
            string rawSetting = InternalGetSettingById(ProgressTagSettingId, true);
            try {
                return rawSetting;
            } catch (Exception e) {
                Logger.Error("Could not parse ProgressTag value: " + rawSetting, e);
                throw new ConfigurationSettingException(ProgressTagSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(ProgressTagSettingId, serializedSetting);
            writeableStore.Put(ProgressTagSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// List setting handled with the same split-and-join pair as the deduplication indexes. A "*"
    /// entry is passed through as an ordinary list element; nothing in this class expands it into
    /// table names.
    /// </summary>
    public virtual string[] CtasTables {
        get {
            string rawSetting = InternalGetSettingById(CtasTablesSettingId, true);
            try {
                return ParseDelimitedString(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse CtasTables value: " + rawSetting, e);
                throw new ConfigurationSettingException(CtasTablesSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeAsDelimitedString(value);
            ValidateSetting(CtasTablesSettingId, serializedSetting);
            writeableStore.Put(CtasTablesSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// A bool whose definition defaults to "true", converted with bool.Parse.
    /// </summary>
    public virtual bool LwsEnabled {
        get {
            string rawSetting = InternalGetSettingById(LwsEnabledSettingId, true);
            try {
                return bool.Parse(rawSetting);
            } catch (Exception e) {
                Logger.Error("Could not parse LwsEnabled value: " + rawSetting, e);
                throw new ConfigurationSettingException(LwsEnabledSettingId, rawSetting, "The value is not valid", e);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(LwsEnabledSettingId, serializedSetting);
            writeableStore.Put(LwsEnabledSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// Registers the debug definitions; every one of them uses level Upgrade, Server permission, no
    /// aliases and no regex, with fromCluster true, unlike the migration and deduplication groups,
    /// which pass false.
    /// </summary>
    private static void InitializeDebugSettings()
    {
        SettingDefinition asynchronousEnabledSetting = new SettingDefinition(
            AsynchronousEnabledSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "true", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "If disabled, runs the upgrade in synchronous mode. Occasionally useful for debugging at the cost of performance."
        );

        AllSettings.Add(AsynchronousEnabledSettingId, asynchronousEnabledSetting);
        AllAliases.Add(AsynchronousEnabledSettingId, asynchronousEnabledSetting);

        // A bool with default "false"; the description says it overrides IgnoreRowCountAudit.
        SettingDefinition skipRowCountAuditSetting = new SettingDefinition(
            SkipRowCountAuditSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "If set, the row count audit will be skipped altogether. This is used when the row count audit would take too much time for the designated cutover window in phase 3. Use with caution, and preferably only after running a test cutover with the row count audit enabled first. Overrides IgnoreRowCountAudit."
        );

        AllSettings.Add(SkipRowCountAuditSettingId, skipRowCountAuditSetting);
        AllAliases.Add(SkipRowCountAuditSettingId, skipRowCountAuditSetting);

        SettingDefinition ignoreRowCountAuditSetting = new SettingDefinition(
            IgnoreRowCountAuditSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "If set, row count audit errors becaome warnings and the upgrade will proceed past a failed row count audit. This is intended for when the row count audit is expected to fail, but the information may still be valuable"
        );

        AllSettings.Add(IgnoreRowCountAuditSettingId, ignoreRowCountAuditSetting);
        AllAliases.Add(IgnoreRowCountAuditSettingId, ignoreRowCountAuditSetting);

        // The proportion default is written as decimal text, "0.0078125", and ParseProportion
        // reads it back as 1/128.
        SettingDefinition orphanRowThresholdSetting = new SettingDefinition(
            OrphanRowThresholdSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "proportion", //data type
            "", //aliases
            "0.0078125", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "The upgrade checks for foreign key violations. If it finds a number of orphaned rows on a table that expressed proportionally to the number of rows in the table is larger than this threshold, the upgrade will stop and raise an error. The default is 1 row out of every 128."
        );

        AllSettings.Add(OrphanRowThresholdSettingId, orphanRowThresholdSetting);
        AllAliases.Add(OrphanRowThresholdSettingId, orphanRowThresholdSetting);

        // An empty default for the definition file name.
        SettingDefinition upgradeDefinitionFileSetting = new SettingDefinition(
            UpgradeDefinitionFileSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "string", //data type
            "", //aliases
            "", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "Allows a user to override the default migration definitions file. One should use this setting only if instructed to do so by a TorsaNor support engineer."
        );

        AllSettings.Add(UpgradeDefinitionFileSettingId, upgradeDefinitionFileSetting);
        AllAliases.Add(UpgradeDefinitionFileSettingId, upgradeDefinitionFileSetting);

        SettingDefinition onlineModeSetting = new SettingDefinition(
            OnlineModeSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "This setting set automatically during phased upgrades. This setting can be set to true during an all-in-one upgrade to make it behave like a phased upgrade (in that it will aggressively choose row-copying over alter table), which can be useful for testing."
        );

        AllSettings.Add(OnlineModeSettingId, onlineModeSetting);
        AllAliases.Add(OnlineModeSettingId, onlineModeSetting);

        SettingDefinition limitRowsByStartTimeSetting = new SettingDefinition(
            LimitRowsByStartTimeSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "This setting is set automatically for phased upgrades (though not necessarily always to true). This setting can be set to true during an all-in-one upgrade to enable this feature in that upgrade type as well, which is useful for testing."
        );

        AllSettings.Add(LimitRowsByStartTimeSettingId, limitRowsByStartTimeSetting);
        AllAliases.Add(LimitRowsByStartTimeSettingId, limitRowsByStartTimeSetting);

        SettingDefinition allowUnrecognizedSettingsSetting = new SettingDefinition(
            AllowUnrecognizedSettingsSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "If false (default), raises an error and stops the upgrade if there is something in the configuration setting store that we don't recognize. If true, issue a warning instead."
        );

        AllSettings.Add(AllowUnrecognizedSettingsSettingId, allowUnrecognizedSettingsSetting);
        AllAliases.Add(AllowUnrecognizedSettingsSettingId, allowUnrecognizedSettingsSetting);

        // The default "120" is stored as text and converted to an int by ParseNonNegativeInteger
        // in the getter.
        SettingDefinition saveProgressIntervalSecondsSetting = new SettingDefinition(
            SaveProgressIntervalSecondsSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "nonNegativeInt", //data type
            "", //aliases
            "120", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "Progress will be saved during row copy at an periodic interval defined by this setting, as well as whenever the upgrade switches to a different table."
        );

        AllSettings.Add(SaveProgressIntervalSecondsSettingId, saveProgressIntervalSecondsSetting);
        AllAliases.Add(SaveProgressIntervalSecondsSettingId, saveProgressIntervalSecondsSetting);

        SettingDefinition skipPreTransformationRowCountSetting = new SettingDefinition(
            SkipPreTransformationRowCountSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "If enabled, do not count the number of rows before performing ALTER TABLE operations."
        );

        AllSettings.Add(SkipPreTransformationRowCountSettingId, skipPreTransformationRowCountSetting);
        AllAliases.Add(SkipPreTransformationRowCountSettingId, skipPreTransformationRowCountSetting);

        SettingDefinition skipOrphanRowCleanupSetting = new SettingDefinition(
            SkipOrphanRowCleanupSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "If enabled, do not look for orphan rows before trying to add foreign keys."
        );

        AllSettings.Add(SkipOrphanRowCleanupSettingId, skipOrphanRowCleanupSetting);
        AllAliases.Add(SkipOrphanRowCleanupSettingId, skipOrphanRowCleanupSetting);

        SettingDefinition upsertUsingExternalKeysSetting = new SettingDefinition(
            UpsertUsingExternalKeysSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "false", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "If enabled, when row-copying data to ScormPackage and ScormRegistration, use the external key columns as the keys when matching upserts instead of the primary key. This is meant to cover the rare situation where packages and registrations are deleted and recreated with the same external key while the row copy upgrade is in progress."
        );

        AllSettings.Add(UpsertUsingExternalKeysSettingId, upsertUsingExternalKeysSetting);
        AllAliases.Add(UpsertUsingExternalKeysSettingId, upsertUsingExternalKeysSetting);

        // An empty default, so by default no tag is appended.
        SettingDefinition progressTagSetting = new SettingDefinition(
            ProgressTagSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "string", //data type
            "", //aliases
            "", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "When given, this tag is appended to all progress tracking IDs, so multi-DB upgrades won't share state when run in parallel."
        );

        AllSettings.Add(ProgressTagSettingId, progressTagSetting);
        AllAliases.Add(ProgressTagSettingId, progressTagSetting);

        // An empty list by default; per the description, "*" selects every table.
        SettingDefinition ctasTablesSetting = new SettingDefinition(
            CtasTablesSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "delimitedString", //data type
            "", //aliases
            "", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "A list of tables to transform using 'CREATE TABLE AS SELECT' statements instead of ALTER TABLE statements. Set to '*' for all tables."
        );

        AllSettings.Add(CtasTablesSettingId, ctasTablesSetting);
        AllAliases.Add(CtasTablesSettingId, ctasTablesSetting);

        // Defaults to "true", so the LWS-specific migrations are available whenever LWS tables are
        // detected, unless this is turned off.
        SettingDefinition lwsEnabledSetting = new SettingDefinition(
            LwsEnabledSettingId,
            ConfigurationSettingsLevel.Upgrade,
            ConfigurationSettingPermission.Server,
            [], //valid values
            "bool", //data type
            "", //aliases
            "true", //default
            null, //regex validation a la DIRECT
            true, //fromCluster
            "If enabled and LWS tables are detected, enables LWS-specific upgrade migrations."
        );

        AllSettings.Add(LwsEnabledSettingId, lwsEnabledSetting);
        AllAliases.Add(LwsEnabledSettingId, lwsEnabledSetting);
    }

    #endregion //Debug Settings


    #region Integration Layer Settings

    /// <summary>
    /// The name of the assembly used to reference the integration class.
    /// </summary>
    public virtual string LogicIntegrationAssemblyName {
        // Returns the stored assembly name as raw text, with no conversion.
        get {
            string rawSetting = InternalGetSettingById(LogicIntegrationAssemblyNameSettingId, true);
            try {
                return rawSetting;
            } catch (Exception _) {
                Logger.Error("Could not parse LogicIntegrationAssemblyName value: " + rawSetting, _);
                throw new ConfigurationSettingException(LogicIntegrationAssemblyNameSettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            // The name is serialized and validated under its id before the write, as in every
            // other setter.
            string serializedSetting = SerializeObject(value);
            ValidateSetting(LogicIntegrationAssemblyNameSettingId, serializedSetting);
            writeableStore.Put(LogicIntegrationAssemblyNameSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// The name of the integration class to use.
    /// </summary>
    public virtual string LogicIntegrationClassName {
        // Returns the stored class name as raw text, with no conversion.
        get {
            string rawSetting = InternalGetSettingById(LogicIntegrationClassNameSettingId, true);
            try {
                return rawSetting;
            } catch (Exception _) {
                Logger.Error("Could not parse LogicIntegrationClassName value: " + rawSetting, _);
                throw new ConfigurationSettingException(LogicIntegrationClassNameSettingId, rawSetting, "The value is not valid", _);
            }
        }
        set {
            string serializedSetting = SerializeObject(value);
            ValidateSetting(LogicIntegrationClassNameSettingId, serializedSetting);
            writeableStore.Put(LogicIntegrationClassNameSettingId, serializedSetting);
        }
    }

    /// <summary>
    /// These two definitions use ConfigurationSettingsLevel.Special instead of Upgrade and
    /// fromCluster true, and pass their arguments positionally without per-argument comments; the
    /// order is the same as above: id, level, permission, valid values, data type, aliases,
    /// default, regex, fromCluster, description.
    /// </summary>
    private static void InitializeIntegrationLayerSettings()
    {
        // The two defaults form a pair: the class default begins with the assembly default's text,
        // followed by a further namespace and a class name.
        SettingDefinition logicAssemblySetting = new SettingDefinition(
            LogicIntegrationAssemblyNameSettingId,
            ConfigurationSettingsLevel.Special,
            ConfigurationSettingPermission.Server,
            [],
            "string",
            "",
            "TorsaNor.Engine.api",
            null,
            true,
            "The name of the assembly used to reference the integration class."
        );

        // Registered by id in both maps; no alias names are added for either integration setting.
        AllSettings.Add(LogicIntegrationAssemblyNameSettingId, logicAssemblySetting);
        AllAliases.Add(LogicIntegrationAssemblyNameSettingId, logicAssemblySetting);

        // The default is a fully qualified class name, stored as a plain string setting.
        SettingDefinition logicClassSetting = new SettingDefinition(
            LogicIntegrationClassNameSettingId,
            ConfigurationSettingsLevel.Special,
            ConfigurationSettingPermission.Server,
            [],
            "string",
            "",
            "TorsaNor.Engine.api.implementation.ApiIntegration",
            null,
            true,
            "The name of the integration class to use."
        );

        AllSettings.Add(LogicIntegrationClassNameSettingId, logicClassSetting);
        AllAliases.Add(LogicIntegrationClassNameSettingId, logicClassSetting);
    }

    #endregion // Integration Layer Settings
}
