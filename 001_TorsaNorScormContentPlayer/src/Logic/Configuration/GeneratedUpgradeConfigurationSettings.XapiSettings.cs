using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
// Used so that doc comments can include <see cref=""/> elements
using System.Security.Policy;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    // This file is GENERATED -- DO NOT EDIT.
    public partial class GeneratedUpgradeConfigurationSettings: BaseConfigurationSettings {

        // --- SETTINGS INTERFACE METHODS ---

public virtual bool XapiEnabled {
            get {
                string settingValue = InternalGetSettingById(XapiEnabledSettingId, true);
                try {
                    return Boolean.Parse(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiEnabledSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiEnabledSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiEnabledSettingId, serializedValue);
                writeableStore.Put(XapiEnabledSettingId, serializedValue);
            }
        }
public virtual JObject XapiRewriteStatementModifier {
            get {
                string localSettingValue = InternalGetSettingById(XapiRewriteStatementModifierSettingId, false);
                IList<SettingValueInfo> allSettings = UnderlyingStore.GetAll(XapiRewriteStatementModifierSettingId);
                try {
                    return BaseConfigurationSettings.ParseMergedJson(localSettingValue, allSettings);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiRewriteStatementModifierSettingId + " value: " + localSettingValue, e);
                    throw new ConfigurationSettingException(XapiRewriteStatementModifierSettingId, localSettingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiRewriteStatementModifierSettingId, serializedValue);
                writeableStore.Put(XapiRewriteStatementModifierSettingId, serializedValue);
            }
        }
public virtual string XapiRewriteStatementSchemeId {
            get {
                string settingValue = InternalGetSettingById(XapiRewriteStatementSchemeIdSettingId, true);
                try {
                    return settingValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiRewriteStatementSchemeIdSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiRewriteStatementSchemeIdSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiRewriteStatementSchemeIdSettingId, serializedValue);
                writeableStore.Put(XapiRewriteStatementSchemeIdSettingId, serializedValue);
            }
        }
public virtual string XapiFacilitiesFactoryClassName {
            get {
                string settingValue = InternalGetSettingById(XapiFacilitiesFactoryClassNameSettingId, true);
                try {
                    return settingValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiFacilitiesFactoryClassNameSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiFacilitiesFactoryClassNameSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiFacilitiesFactoryClassNameSettingId, serializedValue);
                writeableStore.Put(XapiFacilitiesFactoryClassNameSettingId, serializedValue);
            }
        }
public virtual string XapiFacilitiesFactoryAssemblyName {
            get {
                string settingValue = InternalGetSettingById(XapiFacilitiesFactoryAssemblyNameSettingId, true);
                try {
                    return settingValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiFacilitiesFactoryAssemblyNameSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiFacilitiesFactoryAssemblyNameSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiFacilitiesFactoryAssemblyNameSettingId, serializedValue);
                writeableStore.Put(XapiFacilitiesFactoryAssemblyNameSettingId, serializedValue);
            }
        }
public virtual int XapiMaxRequestSizeInBytes {
            get {
                string settingValue = InternalGetSettingById(XapiMaxRequestSizeInBytesSettingId, true);
                try {
                    return BaseConfigurationSettings.ParseNonNegativeInteger(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiMaxRequestSizeInBytesSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiMaxRequestSizeInBytesSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiMaxRequestSizeInBytesSettingId, serializedValue);
                writeableStore.Put(XapiMaxRequestSizeInBytesSettingId, serializedValue);
            }
        }
public virtual IFlags<ObjectKeyRepairTypes> XapiObjectStoreRepairs {
            get {
                string settingValue = InternalGetSettingById(XapiObjectStoreRepairsSettingId, true);
                try {
                    return new Flags<ObjectKeyRepairTypes>(settingValue, typeof(ObjectKeyRepairTypes));
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiObjectStoreRepairsSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiObjectStoreRepairsSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiObjectStoreRepairsSettingId, serializedValue);
                writeableStore.Put(XapiObjectStoreRepairsSettingId, serializedValue);
            }
        }
public virtual bool XapiEnablePublicEndpoint {
            get {
                string settingValue = InternalGetSettingById(XapiEnablePublicEndpointSettingId, true);
                try {
                    return Boolean.Parse(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiEnablePublicEndpointSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiEnablePublicEndpointSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiEnablePublicEndpointSettingId, serializedValue);
                writeableStore.Put(XapiEnablePublicEndpointSettingId, serializedValue);
            }
        }
public virtual int XapiLaunchTokenLifeInSeconds {
            get {
                string settingValue = InternalGetSettingById(XapiLaunchTokenLifeInSecondsSettingId, true);
                try {
                    return Int32.Parse(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiLaunchTokenLifeInSecondsSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiLaunchTokenLifeInSecondsSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiLaunchTokenLifeInSecondsSettingId, serializedValue);
                writeableStore.Put(XapiLaunchTokenLifeInSecondsSettingId, serializedValue);
            }
        }
public virtual int XapiLaunchTokenUpdateLifeInSeconds {
            get {
                string settingValue = InternalGetSettingById(XapiLaunchTokenUpdateLifeInSecondsSettingId, true);
                try {
                    return Int32.Parse(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiLaunchTokenUpdateLifeInSecondsSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiLaunchTokenUpdateLifeInSecondsSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiLaunchTokenUpdateLifeInSecondsSettingId, serializedValue);
                writeableStore.Put(XapiLaunchTokenUpdateLifeInSecondsSettingId, serializedValue);
            }
        }
public virtual int XapiLaunchTokenCleanupIntervalInSeconds {
            get {
                string settingValue = InternalGetSettingById(XapiLaunchTokenCleanupIntervalInSecondsSettingId, true);
                try {
                    return BaseConfigurationSettings.ParsePositiveInteger(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiLaunchTokenCleanupIntervalInSecondsSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiLaunchTokenCleanupIntervalInSecondsSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiLaunchTokenCleanupIntervalInSecondsSettingId, serializedValue);
                writeableStore.Put(XapiLaunchTokenCleanupIntervalInSecondsSettingId, serializedValue);
            }
        }
public virtual bool UsePlayerForTinCanLaunches {
            get {
                string settingValue = InternalGetSettingById(UsePlayerForTinCanLaunchesSettingId, true);
                try {
                    return Boolean.Parse(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + UsePlayerForTinCanLaunchesSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(UsePlayerForTinCanLaunchesSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(UsePlayerForTinCanLaunchesSettingId, serializedValue);
                writeableStore.Put(UsePlayerForTinCanLaunchesSettingId, serializedValue);
            }
        }
        
        private static void InitializeXapiSettings() {
            // Register setting XapiEnabled
var settingXapiEnabledDefinition = new SettingDefinition(
    id:"xAPIEnabled",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"bool",
    aliases:"TinCanEnabled,XapiEnabled",
    defaultValue:"true",
    fallbackSettingId:null,
    isHidden:false,
    description:""); //@XapiEnabled
AllSettings.Add("xAPIEnabled", settingXapiEnabledDefinition);
AllAliases.Add("xAPIEnabled", settingXapiEnabledDefinition);
AllAliases["TinCanEnabled"] = settingXapiEnabledDefinition; // noop when same as official name
AllAliases["XapiEnabled"] = settingXapiEnabledDefinition; // noop when same as official name

            // Register setting XapiRewriteStatementModifier
var settingXapiRewriteStatementModifierDefinition = new SettingDefinition(
    id:"xAPIRewriteStatementModifier",
    level:ConfigurationSettingsLevel.Registration,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"mergedJson",
    aliases:"XapiRewriteStatementModifier", // this is an alias from a previous release name
    defaultValue:null,
    fallbackSettingId:null,
    isHidden:false,
    description: "If cyririoRewrite=true is passed on the statements request, then this " +
                    "setting will be used to modify statements as they are returned. It is expected " +
                    "to be a JSON object with an 'overlay' and/or a 'knownRegistrationOverlay' property. " +
                    "These overlays, from each configuration level (eg: system, tenant, and registration) will be merged into " +
                    "any statements read from this tenant (the knownRegistrationOverlay will only be applied to statements for " +
                    "which the registration can be looked up). The ID for the statement will be changed and the original ID " +
                    "will be noted in an extension property. See 'Dynamic Setting Values'" )
; //@XapiRewriteStatementModifier
AllSettings.Add("xAPIRewriteStatementModifier", settingXapiRewriteStatementModifierDefinition);
AllAliases.Add("xAPIRewriteStatementModifier", settingXapiRewriteStatementModifierDefinition);
AllAliases["XapiRewriteStatementModifier"] = settingXapiRewriteStatementModifierDefinition; // noop when same as official name

            // Register setting XapiRewriteStatementSchemeId
var settingXapiRewriteStatementSchemeIdDefinition = new SettingDefinition(
    id:"xAPIRewriteStatementSchemeId",
    level:ConfigurationSettingsLevel.Tenant,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"string",
    aliases:"XapiRewriteStatementSchemeId", // this is an alias from a previous release name
    defaultValue:"",
    fallbackSettingId:null,
    isHidden:true,
    description: "An identifier for the overall scheme used to rewrite statements, for use in determining rewritten " +
                    "statement IDs. This setting is included in the hash used to create new statement IDs. So as long as " +
                    "this setting is not changed, a given statement ID will always generate the same new statement ID, both " +
                    "for creating the rewritten statement and for re-targeting referenced statement IDs in the rewritten " +
                    "statement. If this is changed, a different new statement ID will now be generated."
); //@XapiRewriteStatementSchemeId
AllSettings.Add("xAPIRewriteStatementSchemeId", settingXapiRewriteStatementSchemeIdDefinition);
AllAliases.Add("xAPIRewriteStatementSchemeId", settingXapiRewriteStatementSchemeIdDefinition);
AllAliases["XapiRewriteStatementSchemeId"] = settingXapiRewriteStatementSchemeIdDefinition; // noop when same as official name

            // Register setting XapiFacilitiesFactoryClassName
var settingXapiFacilitiesFactoryClassNameDefinition = new SettingDefinition(
    id:"xAPIFacilitiesFactoryClassName",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Server,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"string",
    aliases:"TinCanFacilitiesFactoryClassName,XapiFacilitiesFactoryClassName",
    defaultValue:"TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.DefaultTinCanFacilitiesFactory",
    fallbackSettingId:null,
    isHidden:true,
    description: "The name of the class to use when building a set of xAPI facilities."
); //@XapiFacilitiesFactoryClassName
AllSettings.Add("xAPIFacilitiesFactoryClassName", settingXapiFacilitiesFactoryClassNameDefinition);
AllAliases.Add("xAPIFacilitiesFactoryClassName", settingXapiFacilitiesFactoryClassNameDefinition);
AllAliases["TinCanFacilitiesFactoryClassName"] = settingXapiFacilitiesFactoryClassNameDefinition; // noop when same as official name
AllAliases["XapiFacilitiesFactoryClassName"] = settingXapiFacilitiesFactoryClassNameDefinition; // noop when same as official name

            // Register setting XapiFacilitiesFactoryAssemblyName
var settingXapiFacilitiesFactoryAssemblyNameDefinition = new SettingDefinition(
    id:"xAPIFacilitiesFactoryAssemblyName",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Server,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"string",
    aliases:"TinCanFacilitiesFactoryAssemblyName,XapiFacilitiesFactoryAssemblyName",
    defaultValue:"TorsaNor.Engine",
    fallbackSettingId:null,
    isHidden:true,
    description: "The name of the assembly to use when loading xAPIFacilitiesFactoryClassName. Ignored on Java."
); //@XapiFacilitiesFactoryAssemblyName
AllSettings.Add("xAPIFacilitiesFactoryAssemblyName", settingXapiFacilitiesFactoryAssemblyNameDefinition);
AllAliases.Add("xAPIFacilitiesFactoryAssemblyName", settingXapiFacilitiesFactoryAssemblyNameDefinition);
AllAliases["TinCanFacilitiesFactoryAssemblyName"] = settingXapiFacilitiesFactoryAssemblyNameDefinition; // noop when same as official name
AllAliases["XapiFacilitiesFactoryAssemblyName"] = settingXapiFacilitiesFactoryAssemblyNameDefinition; // noop when same as official name

            // Register setting XapiMaxRequestSizeInBytes
var settingXapiMaxRequestSizeInBytesDefinition = new SettingDefinition(
    id:"xAPIMaxRequestSizeInBytes",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"nonNegativeInt",
    aliases:"TinCanMaxRequestSizeInBytes,XapiMaxRequestSizeInBytes",
    defaultValue:"5242880",
    fallbackSettingId:null,
    isHidden:false,
    description:"The maximum number of bytes to accept in an xAPI request before returning an error. The default is 5 mebibytes."); //@XapiMaxRequestSizeInBytes
AllSettings.Add("xAPIMaxRequestSizeInBytes", settingXapiMaxRequestSizeInBytesDefinition);
AllAliases.Add("xAPIMaxRequestSizeInBytes", settingXapiMaxRequestSizeInBytesDefinition);
AllAliases["TinCanMaxRequestSizeInBytes"] = settingXapiMaxRequestSizeInBytesDefinition; // noop when same as official name
AllAliases["XapiMaxRequestSizeInBytes"] = settingXapiMaxRequestSizeInBytesDefinition; // noop when same as official name

            // Register setting XapiObjectStoreRepairs
var settingXapiObjectStoreRepairsDefinition = new SettingDefinition(
    id:"xAPIObjectStoreRepairs",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"DelimitedEnum.TinCan.Implementation.ObjectKeyRepairTypes",
    aliases:"XapiObjectStoreRepairs", // this is an alias from a previous release name
    defaultValue:"",
    fallbackSettingId:null,
    isHidden:false,
    description: "Some customers who upgraded to Engine 2015.1 from earlier versions of Engine and were using xAPI may" +
                    " experience bugs arising from the keys in the upgraded object store not matching the scheme used in 2015.1 and later." +
                    " Setting this allows customers to fix this issue by automatically searching for certain objects based on the location" +
                    " they would have had in 2014. The valid choices here are UriHashCase and DocumentHashCase. Both options should be enabled" +
                    " for Java customers with this problem; only UriHashCase is necessary for .NET customers. In both cases, be sure to consult" +
                    " with Engine support before enabling, so we can confirm this problem applies to you." ); //@XapiObjectStoreRepairs
AllSettings.Add("xAPIObjectStoreRepairs", settingXapiObjectStoreRepairsDefinition);
AllAliases.Add("xAPIObjectStoreRepairs", settingXapiObjectStoreRepairsDefinition);
AllAliases["XapiObjectStoreRepairs"] = settingXapiObjectStoreRepairsDefinition; // noop when same as official name

            // Register setting XapiEnablePublicEndpoint
var settingXapiEnablePublicEndpointDefinition = new SettingDefinition(
    id:"xAPIEnablePublicEndpoint",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"bool",
    aliases:"TinCanEnablePublicEndpoint,XapiEnablePublicEndpoint",
    defaultValue:"false",
    fallbackSettingId:null,
    isHidden:false,
    description:"If set, allows unauthenticated access to a public xAPI endpoint."); //@XapiEnablePublicEndpoint
AllSettings.Add("xAPIEnablePublicEndpoint", settingXapiEnablePublicEndpointDefinition);
AllAliases.Add("xAPIEnablePublicEndpoint", settingXapiEnablePublicEndpointDefinition);
AllAliases["TinCanEnablePublicEndpoint"] = settingXapiEnablePublicEndpointDefinition; // noop when same as official name
AllAliases["XapiEnablePublicEndpoint"] = settingXapiEnablePublicEndpointDefinition; // noop when same as official name

            // Register setting XapiLaunchTokenLifeInSeconds
var settingXapiLaunchTokenLifeInSecondsDefinition = new SettingDefinition(
    id:"xAPILaunchTokenLifeInSeconds",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"int",
    aliases:"TinCanLaunchTokenLifeInSeconds,XapiLaunchTokenLifeInSeconds",
    defaultValue:"28800",
    fallbackSettingId:null,
    isHidden:false,
    description:"Sets the initial life of the TinCan Launch Token. This time is only set when the token is first created. Default is 8 hours."); //@XapiLaunchTokenLifeInSeconds
AllSettings.Add("xAPILaunchTokenLifeInSeconds", settingXapiLaunchTokenLifeInSecondsDefinition);
AllAliases.Add("xAPILaunchTokenLifeInSeconds", settingXapiLaunchTokenLifeInSecondsDefinition);
AllAliases["TinCanLaunchTokenLifeInSeconds"] = settingXapiLaunchTokenLifeInSecondsDefinition; // noop when same as official name
AllAliases["XapiLaunchTokenLifeInSeconds"] = settingXapiLaunchTokenLifeInSecondsDefinition; // noop when same as official name

            // Register setting XapiLaunchTokenUpdateLifeInSeconds
var settingXapiLaunchTokenUpdateLifeInSecondsDefinition = new SettingDefinition(
    id:"xAPILaunchTokenUpdateLifeInSeconds",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"int",
    aliases:"TinCanLaunchTokenUpdateLifeInSeconds,XapiLaunchTokenUpdateLifeInSeconds",
    defaultValue:"0",
    fallbackSettingId:null,
    isHidden:false,
    description:"Sets the updated life of the TinCan Launch Token. This time will be added to the expiry every time the token is accessed. Default is 0."); //@XapiLaunchTokenUpdateLifeInSeconds
AllSettings.Add("xAPILaunchTokenUpdateLifeInSeconds", settingXapiLaunchTokenUpdateLifeInSecondsDefinition);
AllAliases.Add("xAPILaunchTokenUpdateLifeInSeconds", settingXapiLaunchTokenUpdateLifeInSecondsDefinition);
AllAliases["TinCanLaunchTokenUpdateLifeInSeconds"] = settingXapiLaunchTokenUpdateLifeInSecondsDefinition; // noop when same as official name
AllAliases["XapiLaunchTokenUpdateLifeInSeconds"] = settingXapiLaunchTokenUpdateLifeInSecondsDefinition; // noop when same as official name

            // Register setting XapiLaunchTokenCleanupIntervalInSeconds
var settingXapiLaunchTokenCleanupIntervalInSecondsDefinition = new SettingDefinition(
    id:"xAPILaunchTokenCleanupIntervalInSeconds",
    level:ConfigurationSettingsLevel.System,
    permission:ConfigurationSettingPermission.Server,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"positiveInt",
    aliases:"XapiLaunchTokenCleanupIntervalInSeconds", // this is an alias from a previous release name
    defaultValue:"7200",
    fallbackSettingId:null,
    isHidden:false,
    description:"How long to wait between each execution of the background task that cleans up expired xAPI launch tokens. Default is 2 hours."); //@XapiLaunchTokenCleanupIntervalInSeconds
AllSettings.Add("xAPILaunchTokenCleanupIntervalInSeconds", settingXapiLaunchTokenCleanupIntervalInSecondsDefinition);
AllAliases.Add("xAPILaunchTokenCleanupIntervalInSeconds", settingXapiLaunchTokenCleanupIntervalInSecondsDefinition);
AllAliases["XapiLaunchTokenCleanupIntervalInSeconds"] = settingXapiLaunchTokenCleanupIntervalInSecondsDefinition; // noop when same as official name

            // Register setting UsePlayerForTinCanLaunches
var settingUsePlayerForTinCanLaunchesDefinition = new SettingDefinition(
    id:"UsePlayerForTinCanLaunches",
    level:ConfigurationSettingsLevel.Registration,
    permission:ConfigurationSettingPermission.Application,
    learningStandards:new LearningStandardValue[] {
},
    settingType:"bool",
    aliases:"UsePlayerForTinCanLaunches", // this is an alias from a previous release name
    defaultValue:"true",
    fallbackSettingId:null,
    isHidden:false,
    description:"Sets whether Tin Can launches should use Engine's player rather than launching the course directly."); //@UsePlayerForTinCanLaunches
AllSettings.Add("UsePlayerForTinCanLaunches", settingUsePlayerForTinCanLaunchesDefinition);
AllAliases.Add("UsePlayerForTinCanLaunches", settingUsePlayerForTinCanLaunchesDefinition);
AllAliases["UsePlayerForTinCanLaunches"] = settingUsePlayerForTinCanLaunchesDefinition; // noop when same as official name

            // All done
        }

        // --- SETTINGS INTERFACE METHODS ---

public virtual string SystemHomepageUrl {
            get {
                string settingValue = InternalGetSettingById(SystemHomepageUrlSettingId, true);
                try {
                    return settingValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse " + SystemHomepageUrlSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(SystemHomepageUrlSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(SystemHomepageUrlSettingId, serializedValue);
                writeableStore.Put(SystemHomepageUrlSettingId, serializedValue);
            }
        }
public virtual string XapiFilesPath {
            get {
                string settingValue = InternalGetSettingById(XapiFilesPathSettingId, true);
                try {
                    return BaseConfigurationSettings.ParseFileStore(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiFilesPathSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiFilesPathSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiFilesPathSettingId, serializedValue);
                writeableStore.Put(XapiFilesPathSettingId, serializedValue);
            }
        }
public virtual string XapiLargeDocumentsPath {
            get {
                string settingValue = InternalGetSettingById(XapiLargeDocumentsPathSettingId, true);
                try {
                    return BaseConfigurationSettings.ParseFileStore(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiLargeDocumentsPathSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiLargeDocumentsPathSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiLargeDocumentsPathSettingId, serializedValue);
                writeableStore.Put(XapiLargeDocumentsPathSettingId, serializedValue);
            }
        }
public virtual string XapiLargeAttachmentsPath {
            get {
                string settingValue = InternalGetSettingById(XapiLargeAttachmentsPathSettingId, true);
                try {
                    return BaseConfigurationSettings.ParseFileStore(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiLargeAttachmentsPathSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiLargeAttachmentsPathSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiLargeAttachmentsPathSettingId, serializedValue);
                writeableStore.Put(XapiLargeAttachmentsPathSettingId, serializedValue);
            }
        }
public virtual string TinCanRootAccount {
            get {
                string settingValue = InternalGetSettingById(TinCanRootAccountSettingId, true);
                try {
                    return settingValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse " + TinCanRootAccountSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(TinCanRootAccountSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(TinCanRootAccountSettingId, serializedValue);
                writeableStore.Put(TinCanRootAccountSettingId, serializedValue);
            }
        }
public virtual bool HashContentFilesForActivityId {
            get {
                string settingValue = InternalGetSettingById(HashContentFilesForActivityIdSettingId, true);
                try {
                    return Boolean.Parse(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + HashContentFilesForActivityIdSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(HashContentFilesForActivityIdSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(HashContentFilesForActivityIdSettingId, serializedValue);
                writeableStore.Put(HashContentFilesForActivityIdSettingId, serializedValue);
            }
        }
public virtual IFlags<XapiValidation> XapiValidations {
            get {
                string settingValue = InternalGetSettingById(XapiValidationsSettingId, true);
                try {
                    return new Flags<XapiValidation>(settingValue, typeof(XapiValidation));
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiValidationsSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiValidationsSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiValidationsSettingId, serializedValue);
                writeableStore.Put(XapiValidationsSettingId, serializedValue);
            }
        }
public virtual string[] XapiPostProcessContextParameters {
            get {
                string settingValue = InternalGetSettingById(XapiPostProcessContextParametersSettingId, true);
                try {
                    return BaseConfigurationSettings.ParseDelimitedString(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiPostProcessContextParametersSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiPostProcessContextParametersSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeAsDelimitedString((object[])value);
                ValidateSetting(XapiPostProcessContextParametersSettingId, serializedValue);
                writeableStore.Put(XapiPostProcessContextParametersSettingId, serializedValue);
            }
        }
public virtual bool EnableExistingActivityIdParserWarnings {
            get {
                string settingValue = InternalGetSettingById(EnableExistingActivityIdParserWarningsSettingId, true);
                try {
                    return Boolean.Parse(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + EnableExistingActivityIdParserWarningsSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(EnableExistingActivityIdParserWarningsSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(EnableExistingActivityIdParserWarningsSettingId, serializedValue);
                writeableStore.Put(EnableExistingActivityIdParserWarningsSettingId, serializedValue);
            }
        }
public virtual int XapiMaxSizeForDatabaseInBytes {
            get {
                string settingValue = InternalGetSettingById(XapiMaxSizeForDatabaseInBytesSettingId, true);
                try {
                    return BaseConfigurationSettings.ParseNonNegativeInteger(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse " + XapiMaxSizeForDatabaseInBytesSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiMaxSizeForDatabaseInBytesSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(XapiMaxSizeForDatabaseInBytesSettingId, serializedValue);
                writeableStore.Put(XapiMaxSizeForDatabaseInBytesSettingId, serializedValue);
            }
        }
public virtual string xAPIUrlPrefix {
            get {
                string settingValue = InternalGetSettingById(xAPIUrlPrefixSettingId, true);
                try {
                    return settingValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse " + xAPIUrlPrefixSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(xAPIUrlPrefixSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(xAPIUrlPrefixSettingId, serializedValue);
                writeableStore.Put(xAPIUrlPrefixSettingId, serializedValue);
            }
        }
public virtual string xAPIUrl {
            get {
                string settingValue = InternalGetSettingById(xAPIUrlSettingId, true);
                try {
                    return settingValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse " + xAPIUrlSettingId + " value: " + settingValue, e);
                    throw new ConfigurationSettingException(xAPIUrlSettingId, settingValue, "The value is not valid", e);
                }
            }
            set {
                string serializedValue = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(xAPIUrlSettingId, serializedValue);
                writeableStore.Put(xAPIUrlSettingId, serializedValue);
            }
        }
    }
}
