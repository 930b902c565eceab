/*
 * Defines the catalogue of configuration settings and typed read accessors over a key-value store.
 * The static constructor builds two shared dictionaries: one keyed by canonical id, and one keyed
 * by id and alias with case ignored. It then runs each group initializer, and each initializer
 * registers a SettingDefinition under its id and its aliases. HasDefinition and GetDefinition look
 * only in the alias table, so a TinCan-prefixed name resolves to the same definition as its
 * Xapi-prefixed name. Each instance property reads the raw string for its id through
 * InternalGetSettingById and converts it to the property's type. If conversion fails, it logs the
 * raw value and rethrows the error as ConfigurationSettingException with the setting id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {

        /// <summary>
        /// Runs once before the class is first used, so both definition tables are fully built
        /// before any static lookup or instance property runs. If any initializer throws, for
        /// example on a duplicate id, the runtime wraps the error in TypeInitializationException
        /// and the type cannot be used for the rest of the process.
        /// </summary>
        static GeneratedConfigurationSettings()
        {
            // Canonical table keyed by setting id with the default case-sensitive comparer. Each
            // id may be added only once across all the initializers below, because Dictionary.Add
            // throws ArgumentException on a duplicate key.
            AllSettings = new Dictionary<string, SettingDefinition>();
            // Lookup table keyed by id and by every alias, compared with OrdinalIgnoreCase, so
            // "tincanenabled" and "TinCanEnabled" reach the same entry. Both dictionaries must
            // exist before the initializers run, because every initializer writes into them.
            AllAliases = new Dictionary<string, SettingDefinition>(StringComparer.OrdinalIgnoreCase);

            // Initializers run in this fixed order. Alias entries are written with the indexer, so
            // a later group that reuses an alias name replaces the earlier entry instead of
            // failing.
            InitializeIntegrationLayerSettings();
            InitializeXapiSettings();
            InitializeLrsSettings();
            InitializeLrsAuthSettings();
            InitializeApiSettings();
            InitializeCORSSettings();
            InitializeApiRollupSettings();
            InitializeDatabaseSettings();
            InitializeUpsertSettings();
            InitializeJdbcSettings();
            InitializeTenancySettings();
            InitializeProxiedRequestsSettings();
            InitializeEncryptionSettings();
            InitializeExternalIdSerializationSettings();
            InitializeMiscSettings();
            InitializeConfigurationCacheSettings();
            InitializeOfflineSettings();
            InitializeConcurrentLaunchSettings();
            InitializeLaunchHistoryExpirationSettings();
            InitializexApiStatementPipeSettings();
            InitializeDeliverCustomizationSettings();
            InitializePlayerSettings();
            InitializePlayerNavigationSettings();
            InitializePlayerLaunchBehaviorSettings();
            InitializePlayerRudimentarySequencingSettings();
            InitializePlayerRudimentaryRollupSettings();
            InitializePlayerCompatibilitySettings();
            InitializePlayerDebugSettings();
            InitializePlayerCommunicationSettings();
            InitializeDispatchSettings();
            InitializeContentConnectorsSettings();
            InitializeMediaContentSettings();
            InitializeLTISettings();
            InitializeContentVaultSettings();
            InitializeExperimentalSettings();
        }

        /// <summary>
        /// True when the id matches a registered id or alias, ignoring case. A null id makes
        /// Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        public static bool HasDefinition(String id) {
            return AllAliases.ContainsKey(id);
        }

        /// <summary>
        /// Resolves an id or alias to its definition and returns null when nothing is registered
        /// under it, so callers must check for null. For example, "TINCANENABLED" returns the same
        /// object that was registered under XapiEnabledSettingId.
        /// </summary>
        public static SettingDefinition GetDefinition(String id) {
            // The ContainsKey check stops the indexer from throwing KeyNotFoundException for an
            // unknown id.
            if(AllAliases.ContainsKey(id)) {
                return AllAliases[id];
            }
            return null;
        }

        /// <summary>
        /// Instance properties read through the store and level given here. The static definition
        /// tables are shared by every instance, whatever its store or level.
        /// </summary>
        public GeneratedConfigurationSettings(IKeyValueStore store, ConfigurationSettingsLevel level)
            : base(store, level)
        {
        }
    
        /// <summary>
        /// Returned exactly as stored, with no conversion. The definition registered for it carries
        /// the default "TorsaNor.Engine.api".
        /// </summary>
        public virtual String LogicIntegrationAssemblyName
        {
            get         {
                String rawValue = InternalGetSettingById(LogicIntegrationAssemblyNameSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse LogicIntegrationAssemblyName value: " + rawValue, ex);
                     throw new ConfigurationSettingException(LogicIntegrationAssemblyNameSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Pairs with LogicIntegrationAssemblyName: that one names the assembly and this one names
        /// the class inside it. Both are read as plain strings.
        /// </summary>
        public virtual String LogicIntegrationClassName
        {
            get         {
                String rawValue = InternalGetSettingById(LogicIntegrationClassNameSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse LogicIntegrationClassName value: " + rawValue, ex);
                     throw new ConfigurationSettingException(LogicIntegrationClassNameSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }
            
        /// <summary>
        /// Registers the two integration-layer settings at the Special level with Server
        /// permission. Their alias lists are empty, so each gets exactly one entry in each table.
        /// </summary>
        private static void InitializeIntegrationLayerSettings()
        {
            SettingDefinition setDef;

            // Arguments in order: id, level, permission, an empty set of learning standards, the
            // type tag "string", an empty alias list, the default value, a null, a flag, and the
            // description. The "string" tag matches the accessor, which returns the raw value
            // unchanged.
            setDef = new SettingDefinition(LogicIntegrationAssemblyNameSettingId, ConfigurationSettingsLevel.Special, ConfigurationSettingPermission.Server, new LearningStandardValue[] { }, "string", "", "TorsaNor.Engine.api", null, true, "The name of the assembly used to reference the integration class.");
            AllSettings.Add(LogicIntegrationAssemblyNameSettingId, setDef);
            // The id is also written into AllAliases because HasDefinition and GetDefinition
            // consult only that table; without this line the setting could not be found by its own
            // id.
            AllAliases.Add(LogicIntegrationAssemblyNameSettingId, setDef);
 
            setDef = new SettingDefinition(LogicIntegrationClassNameSettingId, ConfigurationSettingsLevel.Special, ConfigurationSettingPermission.Server, new LearningStandardValue[] { }, "string", "", "TorsaNor.Engine.api.implementation.ApiIntegration", null, true, "The name of the integration class to use.");
            AllSettings.Add(LogicIntegrationClassNameSettingId, setDef);
            AllAliases.Add(LogicIntegrationClassNameSettingId, setDef);
 
        }
    
        /// <summary>
        /// Boolean.Parse accepts "true" or "false" in any case with surrounding whitespace, so "
        /// True " gives true. "1", "yes", an empty string or null all throw and are rewrapped
        /// below.
        /// </summary>
        public virtual Boolean XapiEnabled
        {
            get         {
                String rawValue = InternalGetSettingById(XapiEnabledSettingId);
                
                try {
                    return Boolean.Parse(rawValue);
                } catch (Exception ex) {
                     // Every accessor ends this way: the raw value is logged with the exception,
                     // then rethrown as ConfigurationSettingException with the setting id and raw
                     // text. Callers therefore see one exception type whatever the parser threw.
                     Logger.Error("Could not parse xAPIEnabled value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiEnabledSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Unlike the single-value settings, this value is built from the raw value plus every
        /// stored value for the id, which matches the "mergedJson" type tag of its definition.
        /// </summary>
        public virtual JObject XapiRewriteStatementModifier
        {
            get         {
                String rawValue = InternalGetSettingById(XapiRewriteStatementModifierSettingId,false);
                // GetAll returns every value stored for this id, one SettingValueInfo each. This
                // list is what lets overlays from several configuration levels be combined, as the
                // definition's description states, instead of one level hiding the others.
                IList<SettingValueInfo> allValues = UnderlyingStore.GetAll(XapiRewriteStatementModifierSettingId);
                
                try {
                    // ParseMergedJson receives both the single raw value and the full list. Any
                    // error it raises, such as malformed JSON, is wrapped like the other parse
                    // failures.
                    return ParseMergedJson(rawValue,allValues);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIRewriteStatementModifier value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiRewriteStatementModifierSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Read as plain text. Its definition is registered at the Tenant level with an empty
        /// default. Per the description, the value feeds the hash for rewritten statement IDs, so
        /// changing it changes every generated ID.
        /// </summary>
        public virtual String XapiRewriteStatementSchemeId
        {
            get         {
                String rawValue = InternalGetSettingById(XapiRewriteStatementSchemeIdSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIRewriteStatementSchemeId value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiRewriteStatementSchemeIdSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returned as a plain string. The registered default is the full type name of
        /// DefaultTinCanFacilitiesFactory.
        /// </summary>
        public virtual String XapiFacilitiesFactoryClassName
        {
            get         {
                String rawValue = InternalGetSettingById(XapiFacilitiesFactoryClassNameSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIFacilitiesFactoryClassName value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiFacilitiesFactoryClassNameSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returned as a plain string. The registered default is "TorsaNor.Engine", the assembly
        /// used with XapiFacilitiesFactoryClassName.
        /// </summary>
        public virtual String XapiFacilitiesFactoryAssemblyName
        {
            get         {
                String rawValue = InternalGetSettingById(XapiFacilitiesFactoryAssemblyNameSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIFacilitiesFactoryAssemblyName value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiFacilitiesFactoryAssemblyNameSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Parsed with ParseNonNegativeInteger, which matches the "nonNegativeInt" tag. The default
        /// 5242880 is 5 × 1024 × 1024, that is 5 MiB.
        /// </summary>
        public virtual Int32 XapiMaxRequestSizeInBytes
        {
            get         {
                String rawValue = InternalGetSettingById(XapiMaxRequestSizeInBytesSettingId);
                
                try {
                    return ParseNonNegativeInteger(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIMaxRequestSizeInBytes value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiMaxRequestSizeInBytesSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Builds a Flags set over ObjectKeyRepairTypes from the raw string, which matches the
        /// "DelimitedEnum" type tag. The registered default is an empty string.
        /// </summary>
        public virtual IFlags<ObjectKeyRepairTypes> XapiObjectStoreRepairs
        {
            get         {
                String rawValue = InternalGetSettingById(XapiObjectStoreRepairsSettingId);
                
                try {
                    return new Flags<ObjectKeyRepairTypes>(rawValue,typeof(ObjectKeyRepairTypes));
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIObjectStoreRepairs value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiObjectStoreRepairsSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Parsed with Boolean.Parse like XapiEnabled. The registered default is "false".
        /// </summary>
        public virtual Boolean XapiEnablePublicEndpoint
        {
            get         {
                String rawValue = InternalGetSettingById(XapiEnablePublicEndpointSettingId);
                
                try {
                    return Boolean.Parse(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIEnablePublicEndpoint value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiEnablePublicEndpointSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Uses plain Int32.Parse, so unlike the size and interval settings a negative value such
        /// as "-60" is accepted. A value beyond Int32.MaxValue, such as "3000000000", throws
        /// OverflowException and is rewrapped.
        /// </summary>
        public virtual Int32 XapiLaunchTokenLifeInSeconds
        {
            get         {
                String rawValue = InternalGetSettingById(XapiLaunchTokenLifeInSecondsSettingId);
                
                try {
                    return Int32.Parse(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPILaunchTokenLifeInSeconds value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiLaunchTokenLifeInSecondsSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Parsed the same way as XapiLaunchTokenLifeInSeconds, so negatives pass here too. The
        /// registered default is "0".
        /// </summary>
        public virtual Int32 XapiLaunchTokenUpdateLifeInSeconds
        {
            get         {
                String rawValue = InternalGetSettingById(XapiLaunchTokenUpdateLifeInSecondsSettingId);
                
                try {
                    return Int32.Parse(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPILaunchTokenUpdateLifeInSeconds value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiLaunchTokenUpdateLifeInSecondsSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Parsed with ParsePositiveInteger, which matches the "positiveInt" tag. The default 7200
        /// seconds is 2 × 3600, two hours.
        /// </summary>
        public virtual Int32 XapiLaunchTokenCleanupIntervalInSeconds
        {
            get         {
                String rawValue = InternalGetSettingById(XapiLaunchTokenCleanupIntervalInSecondsSettingId);
                
                try {
                    return ParsePositiveInteger(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPILaunchTokenCleanupIntervalInSeconds value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiLaunchTokenCleanupIntervalInSecondsSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Registered at the Registration level with default "true" and parsed with Boolean.Parse.
        /// </summary>
        public virtual Boolean UsePlayerForTinCanLaunches
        {
            get         {
                String rawValue = InternalGetSettingById(UsePlayerForTinCanLaunchesSettingId);
                
                try {
                    return Boolean.Parse(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse UsePlayerForTinCanLaunches value: " + rawValue, ex);
                     throw new ConfigurationSettingException(UsePlayerForTinCanLaunchesSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Registers each xAPI setting: an Add for the canonical id, then indexer writes for each
        /// name in the definition's comma-separated alias string. The indexer overwrites instead of
        /// throwing, so an alias equal to the id when case is ignored does no harm.
        /// </summary>
        private static void InitializeXapiSettings()
        {
            SettingDefinition setDef;

            // System level, Application permission, tag "bool", default "true". The alias string
            // names the same two keys that are written just below.
            setDef = new SettingDefinition(XapiEnabledSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "bool", "TinCanEnabled,XapiEnabled", "true", null, false, "");
            AllSettings.Add(XapiEnabledSettingId, setDef);
            AllAliases.Add(XapiEnabledSettingId, setDef);
 
            // After these two writes, both names return the object registered under
            // XapiEnabledSettingId.
            AllAliases["TinCanEnabled"] = setDef;
            AllAliases["XapiEnabled"] = setDef;

            // Registration level, no default (null), and the "mergedJson" tag that the
            // XapiRewriteStatementModifier accessor relies on when it merges stored values.
            setDef = new SettingDefinition(XapiRewriteStatementModifierSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "mergedJson", "XapiRewriteStatementModifier", null, null, false, "If cyririoRewrite=true is passed on the statements request, then this setting will be used to modify statements as they are returned. It is expected to be a JSON object with an 'overlay' and/or a 'knownRegistrationOverlay' property. These overlays, from each configuration level (eg: system, tenant, and registration) will be merged into any statements read from this tenant (the knownRegistrationOverlay will only be applied to statements for which the registration can be looked up). The ID for the statement will be changed and the original ID will be noted in an extension property. See 'Dynamic Setting Values'");
            AllSettings.Add(XapiRewriteStatementModifierSettingId, setDef);
            AllAliases.Add(XapiRewriteStatementModifierSettingId, setDef);
 
            // setDef is reused for every definition, so each alias write must come before setDef
            // is reassigned on the next line; otherwise the alias would point at the next setting.
            AllAliases["XapiRewriteStatementModifier"] = setDef;
            // Tenant level, "string" tag and an empty default. Only its Xapi-prefixed alias is
            // registered.
            setDef = new SettingDefinition(XapiRewriteStatementSchemeIdSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "string", "XapiRewriteStatementSchemeId", "", null, true, "An identifier for the overall scheme used to rewrite statements, for use in determining rewritten statement IDs. This setting is included in the hash used to create new statement IDs. So as long as this setting is not changed, a given statement ID will always generate the same new statement ID, both for creating the rewritten statement and for re-targeting referenced statement IDs in the rewritten statement. If this is changed, a different new statement ID will now be generated.");
            AllSettings.Add(XapiRewriteStatementSchemeIdSettingId, setDef);
            AllAliases.Add(XapiRewriteStatementSchemeIdSettingId, setDef);
 
            AllAliases["XapiRewriteStatementSchemeId"] = setDef;

            // System level with Server permission. The default is a full type name, which the
            // accessor returns as a plain string.
            setDef = new SettingDefinition(XapiFacilitiesFactoryClassNameSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] { }, "string", "TinCanFacilitiesFactoryClassName,XapiFacilitiesFactoryClassName", "TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.DefaultTinCanFacilitiesFactory", null, true, "The name of the class to use when building a set of xAPI facilities.");
            AllSettings.Add(XapiFacilitiesFactoryClassNameSettingId, setDef);
            AllAliases.Add(XapiFacilitiesFactoryClassNameSettingId, setDef);
 
            AllAliases["TinCanFacilitiesFactoryClassName"] = setDef;
            AllAliases["XapiFacilitiesFactoryClassName"] = setDef;
            // Default "TorsaNor.Engine". The description notes that this setting is ignored on
            // Java.
            setDef = new SettingDefinition(XapiFacilitiesFactoryAssemblyNameSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] { }, "string", "TinCanFacilitiesFactoryAssemblyName,XapiFacilitiesFactoryAssemblyName", "TorsaNor.Engine", null, true, "The name of the assembly to use when loading xAPIFacilitiesFactoryClassName. Ignored on Java.");
            AllSettings.Add(XapiFacilitiesFactoryAssemblyNameSettingId, setDef);
            AllAliases.Add(XapiFacilitiesFactoryAssemblyNameSettingId, setDef);
 
            AllAliases["TinCanFacilitiesFactoryAssemblyName"] = setDef;
            AllAliases["XapiFacilitiesFactoryAssemblyName"] = setDef;
            // Tag "nonNegativeInt" and default "5242880" bytes. Both the TinCan- and Xapi-prefixed
            // names are aliases.
            setDef = new SettingDefinition(XapiMaxRequestSizeInBytesSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "nonNegativeInt", "TinCanMaxRequestSizeInBytes,XapiMaxRequestSizeInBytes", "5242880", null, false, "The maximum number of bytes to accept in an xAPI request before returning an error. The default is 5 mebibytes.");
            AllSettings.Add(XapiMaxRequestSizeInBytesSettingId, setDef);
            AllAliases.Add(XapiMaxRequestSizeInBytesSettingId, setDef);
 
            AllAliases["TinCanMaxRequestSizeInBytes"] = setDef;
            AllAliases["XapiMaxRequestSizeInBytes"] = setDef;
            // The type tag names the ObjectKeyRepairTypes enum that the accessor passes to Flags.
            // The description lists UriHashCase and DocumentHashCase as the valid choices.
            setDef = new SettingDefinition(XapiObjectStoreRepairsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "DelimitedEnum.TinCan.Implementation.ObjectKeyRepairTypes", "XapiObjectStoreRepairs", "", null, false, "Some customers who upgraded to Engine 2015.1 from earlier versions of Engine and were using xAPI may experience bugs arising from the keys in the upgraded object store not matching the scheme used in 2015.1 and later. Setting this allows customers to fix this issue by automatically searching for certain objects based on the location they would have had in 2014. The valid choices here are UriHashCase and DocumentHashCase. Both options should be enabled for Java customers with this problem; only UriHashCase is necessary for .NET customers. In both cases, be sure to consult with Engine support before enabling, so we can confirm this problem applies to you.");
            AllSettings.Add(XapiObjectStoreRepairsSettingId, setDef);
            AllAliases.Add(XapiObjectStoreRepairsSettingId, setDef);
 
            AllAliases["XapiObjectStoreRepairs"] = setDef;
            // Default "false", with both TinCan- and Xapi-prefixed aliases pointing here.
            setDef = new SettingDefinition(XapiEnablePublicEndpointSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "bool", "TinCanEnablePublicEndpoint,XapiEnablePublicEndpoint", "false", null, false, "If set, allows unauthenticated access to a public xAPI endpoint.");
            AllSettings.Add(XapiEnablePublicEndpointSettingId, setDef);
            AllAliases.Add(XapiEnablePublicEndpointSettingId, setDef);
 
            AllAliases["TinCanEnablePublicEndpoint"] = setDef;
            AllAliases["XapiEnablePublicEndpoint"] = setDef;
            // Default 28800 is 8 × 3600, the eight hours the description gives.
            setDef = new SettingDefinition(XapiLaunchTokenLifeInSecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "int", "TinCanLaunchTokenLifeInSeconds,XapiLaunchTokenLifeInSeconds", "28800", null, false, "Sets the initial life of the TinCan Launch Token. This time is only set when the token is first created. Default is 8 hours.");
            AllSettings.Add(XapiLaunchTokenLifeInSecondsSettingId, setDef);
            AllAliases.Add(XapiLaunchTokenLifeInSecondsSettingId, setDef);
 
            AllAliases["TinCanLaunchTokenLifeInSeconds"] = setDef;
            AllAliases["XapiLaunchTokenLifeInSeconds"] = setDef;
            // Tag "int" and default "0". Both prefixed aliases resolve to this definition.
            setDef = new SettingDefinition(XapiLaunchTokenUpdateLifeInSecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "int", "TinCanLaunchTokenUpdateLifeInSeconds,XapiLaunchTokenUpdateLifeInSeconds", "0", null, false, "Sets the updated life of the TinCan Launch Token. This time will be added to the expiry every time the token is accessed. Default is 0.");
            AllSettings.Add(XapiLaunchTokenUpdateLifeInSecondsSettingId, setDef);
            AllAliases.Add(XapiLaunchTokenUpdateLifeInSecondsSettingId, setDef);
 
            AllAliases["TinCanLaunchTokenUpdateLifeInSeconds"] = setDef;
            AllAliases["XapiLaunchTokenUpdateLifeInSeconds"] = setDef;
            // Server permission, unlike the other launch token settings, and only the
            // Xapi-prefixed alias is registered. The default 7200 is 2 × 3600.
            setDef = new SettingDefinition(XapiLaunchTokenCleanupIntervalInSecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] { }, "positiveInt", "XapiLaunchTokenCleanupIntervalInSeconds", "7200", null, false, "How long to wait between each execution of the background task that cleans up expired xAPI launch tokens. Default is 2 hours.");
            AllSettings.Add(XapiLaunchTokenCleanupIntervalInSecondsSettingId, setDef);
            AllAliases.Add(XapiLaunchTokenCleanupIntervalInSecondsSettingId, setDef);
 
            AllAliases["XapiLaunchTokenCleanupIntervalInSeconds"] = setDef;
            // Here the alias argument is the id constant itself, not a literal list. The indexer
            // write below therefore targets the key that Add has just created and stores the same
            // definition there.
            setDef = new SettingDefinition(UsePlayerForTinCanLaunchesSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { }, "bool", UsePlayerForTinCanLaunchesSettingId, "true", null, false, "Sets whether Tin Can launches should use Engine's player rather than launching the course directly.");
            AllSettings.Add(UsePlayerForTinCanLaunchesSettingId, setDef);
            AllAliases.Add(UsePlayerForTinCanLaunchesSettingId, setDef);
 
            AllAliases[UsePlayerForTinCanLaunchesSettingId] = setDef;
 
        }
    
        /// <summary>
        /// Returned as stored, with no conversion or URL check.
        /// </summary>
        public virtual String SystemHomepageUrl
        {
            get         {
                String rawValue = InternalGetSettingById(SystemHomepageUrlSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse SystemHomepageUrl value: " + rawValue, ex);
                     throw new ConfigurationSettingException(SystemHomepageUrlSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// ParseFileStore converts the raw value before it is returned. All three path settings use
        /// this helper, and a failure is reported under the id of the specific path setting.
        /// </summary>
        public virtual String XapiFilesPath
        {
            get         {
                String rawValue = InternalGetSettingById(XapiFilesPathSettingId);
                
                try {
                    return ParseFileStore(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIFilesPath value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiFilesPathSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Converted through ParseFileStore, the same as XapiFilesPath.
        /// </summary>
        public virtual String XapiLargeDocumentsPath
        {
            get         {
                String rawValue = InternalGetSettingById(XapiLargeDocumentsPathSettingId);
                
                try {
                    return ParseFileStore(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPILargeDocumentsPath value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiLargeDocumentsPathSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Converted through ParseFileStore, the same as the other two path settings.
        /// </summary>
        public virtual String XapiLargeAttachmentsPath
        {
            get         {
                String rawValue = InternalGetSettingById(XapiLargeAttachmentsPathSettingId);
                
                try {
                    return ParseFileStore(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPILargeAttachmentsPath value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiLargeAttachmentsPathSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returned as stored, with no conversion.
        /// </summary>
        public virtual String TinCanRootAccount
        {
            get         {
                String rawValue = InternalGetSettingById(TinCanRootAccountSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse TinCanRootAccount value: " + rawValue, ex);
                     throw new ConfigurationSettingException(TinCanRootAccountSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Boolean.Parse: anything other than true or false, in any case, throws and is rewrapped.
        /// </summary>
        public virtual Boolean HashContentFilesForActivityId
        {
            get         {
                String rawValue = InternalGetSettingById(HashContentFilesForActivityIdSettingId);
                
                try {
                    return Boolean.Parse(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse HashContentFilesForActivityId value: " + rawValue, ex);
                     throw new ConfigurationSettingException(HashContentFilesForActivityIdSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Builds a Flags set over XapiValidation from the raw string, the same way
        /// XapiObjectStoreRepairs does.
        /// </summary>
        public virtual IFlags<XapiValidation> XapiValidations
        {
            get         {
                String rawValue = InternalGetSettingById(XapiValidationsSettingId);
                
                try {
                    return new Flags<XapiValidation>(rawValue,typeof(XapiValidation));
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIValidations value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiValidationsSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// ParseDelimitedString turns the raw value into a String array; the delimiter rules are
        /// handled inside that helper.
        /// </summary>
        public virtual String[] XapiPostProcessContextParameters
        {
            get         {
                String rawValue = InternalGetSettingById(XapiPostProcessContextParametersSettingId);
                
                try {
                    return ParseDelimitedString(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIPostProcessContextParameters value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiPostProcessContextParametersSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        public virtual Boolean EnableExistingActivityIdParserWarnings
        {
            get         {
                String rawValue = InternalGetSettingById(EnableExistingActivityIdParserWarningsSettingId);
                
                try {
                    return Boolean.Parse(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse EnableExistingActivityIdParserWarnings value: " + rawValue, ex);
                     throw new ConfigurationSettingException(EnableExistingActivityIdParserWarningsSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Parsed with ParseNonNegativeInteger, like XapiMaxRequestSizeInBytes, so both byte limits
        /// go through the same check.
        /// </summary>
        public virtual Int32 XapiMaxSizeForDatabaseInBytes
        {
            get         {
                String rawValue = InternalGetSettingById(XapiMaxSizeForDatabaseInBytesSettingId);
                
                try {
                    return ParseNonNegativeInteger(rawValue);
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIMaxSizeForDatabaseInBytes value: " + rawValue, ex);
                     throw new ConfigurationSettingException(XapiMaxSizeForDatabaseInBytesSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returned as stored. The lowercase x in this property name differs from the Xapi prefix
        /// used elsewhere, so callers must use this exact spelling.
        /// </summary>
        public virtual String xAPIUrlPrefix
        {
            get         {
                String rawValue = InternalGetSettingById(xAPIUrlPrefixSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIUrlPrefix value: " + rawValue, ex);
                     throw new ConfigurationSettingException(xAPIUrlPrefixSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returned exactly as stored; no URL validation happens in this accessor.
        /// </summary>
        public virtual String xAPIUrl
        {
            get         {
                String rawValue = InternalGetSettingById(xAPIUrlSettingId);
                
                try {
                    return rawValue;
                } catch (Exception ex) {
                     Logger.Error("Could not parse xAPIUrl value: " + rawValue, ex);
                     throw new ConfigurationSettingException(xAPIUrlSettingId, rawValue, "The value is not valid", ex);
                }
            }
        }
            
    }
}
