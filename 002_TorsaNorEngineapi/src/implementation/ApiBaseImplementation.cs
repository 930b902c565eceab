/*
 * Shared base for API implementation classes: it builds paging URLs and reads, lists, deletes and
 * writes configuration settings at a given scope. Setting operations look each ID up in
 * GeneratedConfigurationSettings and filter it through the definition's AccessAllowed.
 * Single-setting reads and deletes also check IsWriteLevelValid against the scope's level before
 * touching storage. Secret access and the permission level come from the credential in
 * CredentialContextStorage, whose scope strings the static constructor registers with
 * AuthScopeHelper. Listing turns yes/no enum settings into "true", "false" or "" for the v2 API.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using static TorsaNor.ScormContentPlayer.Logic.SystemDataAccess;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

using SettingsPostSchema = TorsaNor.Engine.api.model.SettingsPostSchema;
using SettingsIndividualSchema = TorsaNor.Engine.api.model.SettingsIndividualSchema;
namespace TorsaNor.Engine.api.implementation
{
    public class ApiBaseImplementation
    {
        protected ILogger Logger
        {
            get { return _logger; }
        }
        /// <summary>
        /// Recomputed on every access from the credential stored for the current context;
        /// GetSettingAtScopeLevel passes it to AccessAllowed.
        /// </summary>
        protected ConfigurationSettingPermission ConfigurationPermissionLevel
        {
            get
            {
                return CredentialContextStorage.GetCredential().IsOneOfGranted(CollectionUtils.AsCollection(new[]
                {
                    scopeConfigureServer
                }))
                    ? ConfigurationSettingPermission.None
                    : ConfigurationSettingPermission.Application;
            }
        }
        /// <summary>
        /// True only when the current credential has been granted the 'request:secrets' scope;
        /// getSettingList reads it to decide whether includeSecretSettings may be honoured.
        /// </summary>
        protected bool CanRequestSecretSettings
        {
            get
            {
                return CredentialContextStorage.GetCredential().IsOneOfGranted(CollectionUtils.AsCollection(new[]
                {
                    scopeRequestSecrets
                }));
            }
        }

        protected string BuildMoreUrlV1(string path, string more,
            ExternalConfiguration configuration)
        {
            // Returns null before allocating a dictionary, so callers can pass an empty
            // continuation token straight through and get no URL.
            if (string.IsNullOrEmpty(more))
            {
                return null;
            }

            // Delegates with a fresh dictionary so the caller has nothing of its own that the
            // query parameters could be added to.
            return BuildMoreUrlV1(path, more, configuration, new Dictionary<string, string>());
        }

        protected string BuildMoreUrlV1(string path, string more,
            ExternalConfiguration configuration, IDictionary<string, string> queryParameters)
        {
            // The null return for an empty token comes before argument validation, so a null path
            // or configuration is tolerated when there is no continuation token.
            if (string.IsNullOrEmpty(more))
            {
                return null;
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (queryParameters == null)
            {
                throw new ArgumentNullException("queryParameters");
            }

            if (!path.StartsWith("/"))
            {
                path = "/" + path;
            }

            // The configuration is serialized into the URL only when it differs from defaults,
            // which keeps URLs short in the common case.
            if (!configuration.AllDefaultFieldsHaveDefaultValues())
            {
                // Add puts the entries into the caller's dictionary, and a dictionary that already
                // holds "configuration" or "more" makes Add throw.
                queryParameters.Add("configuration", configuration.PersistToString(false));
            }

            queryParameters.Add("more", more);

            // FullApiBaseUrl ends in "v1/", so the tenant name follows it directly; with tenant
            // "default" and path "courses" the result is base + "v1/default/courses?" + query
            // string.
            return string.Format("{0}{1}{2}?{3}",
                FullApiBaseUrl,
                configuration.EngineTenant.Name,
                path,
                UrlUtilities.MakeQueryString(queryParameters));
        }
        /// <summary>
        /// Rebuilt on each access from the system settings' ApiRoot with "v1/" appended, then
        /// passed through GetScormEngineUrl.
        /// </summary>
        protected string FullApiBaseUrl
        {
            get
            {
                return
                    Implementation.GetScormEngineUrl(
                        ConfigurationManager.GetSystemSettings().ApiRoot + "v1/");
            }
        }

        protected void DeleteSettingAtScopeLevel(ConfigurationScope scope, string settingId,
            ConfigurationSettingPermission permissionLevel)
        {
            // verify that the settingId provided is valid
            SettingDefinition definition = GeneratedConfigurationSettings.GetDefinition(settingId);
            // An unknown ID and an ID the caller may not access give the same message, so the
            // response does not reveal which settings exist.
            if (definition == null || !definition.AccessAllowed(permissionLevel))
            {
                throw new ArgumentException("no such configuration setting '" + settingId + "'");
            }

            IGetSetting settings = ConfigurationManager.GetArbitraryScopedSettings(scope);
            ConfigurationSettingsLevel level = scope.SettingsLevel;
            // Rejects deleting a setting at a scope level its definition does not allow to be
            // written.
            if (!definition.IsWriteLevelValid(level))
            {
                throw new ArgumentException(string.Format("'{0}' is a {1} setting but was accessed at the {2} level",
                    definition.Id, definition.Level, level), "settingId");
            }

            ConfigurationWriter writer = new ConfigurationWriter(scope);
            // DeleteSetting returns false when nothing is stored at this exact level, and that
            // case becomes a not-found error rather than a silent success.
            if (!writer.DeleteSetting(definition.Id))
            {
                throw new NotFoundException(string.Format("configuration setting '{0}' not set at this level",
                    definition.Id));
            }
        }

        public SettingSchema GetSettingAtScopeLevel(ConfigurationScope scope, string settingId)
        {
            IGetSetting settings = ConfigurationManager.GetArbitraryScopedSettings(scope);
            
            // Checked against the scope's settings before the definition lookup; both failures use
            // the same message.
            if (!settings.IsKnownSetting(settingId))
            {
                throw new ArgumentException(string.Format("no such configuration setting '{0}'", settingId));
            }

            SettingDefinition definition = GeneratedConfigurationSettings.GetDefinition(settingId);
            if (definition == null || !definition.AccessAllowed(ConfigurationPermissionLevel))
            {
                throw new ArgumentException(string.Format("no such configuration setting '{0}'", settingId));
            }

            ConfigurationSettingsLevel level = scope.SettingsLevel;
            // The write-level check also applies to reads, so a setting can only be fetched at a
            // level where it could be set.
            if (!definition.IsWriteLevelValid(level))
            {
                throw new ArgumentException(string.Format("'{0}' is a {1} setting but was accessed at the {2} level",
                    definition.Id, definition.Level, level), "settingId");
            }

            // Reads the value stored at this scope only, not the effective value inherited from
            // other levels; a null entry means nothing is set here.
            SettingValueInfo settingValue = ((IKeyValueStore)Configuration.GetScopedSettings(scope))[settingId];
            if (settingValue == null)
            {
                throw new NotFoundException("configuration setting '" + settingId + "' not set at this level");
            }

            return new SettingSchema
            {
                Value = settingValue.Value
            };
        }

        /// <summary>
        /// Builds the v2 setting list from the effective settings at this level, skipping hidden,
        /// inaccessible and unrequested secret settings.
        /// </summary>
        protected SettingListSchema getSettingList(IGetSetting settings, bool includeMetadata, bool includeHiddenSettings, bool includeSecretSettings, bool processReplacementTokens, ConfigurationSettingPermission permissionLevel)
        {
            var ret = new SettingListSchema();
            ret.SettingItems=new List<SettingItem>();
                                 
            // fetch the setting values (effective settings)
            IDictionary<string, SettingValueInfo> effectiveSettings = settings.GetEffectiveSettingsAtThisLevel(true);          
            foreach (string id in effectiveSettings.Keys)
            {
                // check that we give this setting metadata
                SettingDefinition definition = GeneratedConfigurationSettings.GetDefinition(id);
                if (!includeHiddenSettings && definition.IsHidden)
                {
                    continue;
                }

                if (!definition.AccessAllowed(permissionLevel))
                {
                    continue;
                }

                // This check runs inside the loop, so it throws only once some setting has passed
                // the hidden and access filters; an empty or fully filtered list returns without
                // error.
                if (includeSecretSettings && !CanRequestSecretSettings)
                {
                    throw new ForbiddenException(
                        "You do not have the scope 'request:secrets' which is required to specify includeSecretSettings");
                }

                if (definition.IsSecret && !includeSecretSettings)
                {
                    continue;
                }

                // get the settings loaded values into a param
                var setting = new SettingItem();
                setting.Id = definition.Id;

                // if we want effective settings after <RP> tokens are processed, 
                // else set the rawSetting
                if (processReplacementTokens)
                {
                    // Value is the token-processed form and RawValue the form before processing.
                    setting.EffectiveValue = effectiveSettings[id].Value;
                }
                else
                {
                    setting.EffectiveValue = effectiveSettings[id].RawValue;
                }
                setting.EffectiveValue = YesNoToTrueFalse(setting.EffectiveValue , definition);
                
                // Copies the source of the effective value (ValueSource) into the item's
                // EffectiveValueSource.
                EnumUtilities.SetEnum(setting, "EffectiveValueSource", effectiveSettings[id].ValueSource);

                // set the value/type/desc
                if (includeMetadata)
                {

                    setting.Metadata = new SettingMetadata();
                    setting.Metadata.DataType = definition.SettingType;
                    setting.Metadata.Default = definition.DefaultValue;
                    setting.Metadata.Fallback = definition.FallbackSettingId;
                    setting.Metadata.Level = definition.Level.ToString();
                    setting.Metadata.SettingDescription = definition.Description;
                    setting.Metadata.ValidValues = definition.ValidValues;

                    //Convert the common yes/no setting with allowed values (UNDEFINED, NO, YES) to a bool (true/false/"")
                    if (IsYesNoSetting(definition))
                    {
                        // For yes/no settings the metadata describes the converted bool form
                        // instead of the enum, so the enum's default and valid values are
                        // replaced.
                        setting.Metadata.DataType = "bool";
                        setting.Metadata.Default = "";
                        setting.Metadata.ValidValues = null;
                    }

                    // LearningStandards stays null when the definition lists none.
                    if (definition.LearningStandards.Count > 0)
                    {
                        setting.Metadata.LearningStandards = new List<string>();
                        foreach (var learningStandard in definition.LearningStandards)
                        {
                            //while the definition.LearningStandards is a list of the actual enum values, convert to the values as required by the v2 API
                            setting.Metadata.LearningStandards.Add(CourseSchemaFactory.convertStandardToV2(learningStandard.ToString()));
                        }
                    }


                }                

                // add it to the list
                ret.SettingItems.Add(setting);
            }
            return ret;
        }

        /// <summary>
        /// Non-empty yes/no values are mapped to v2 strings, for example "YES" gives "true", "NO"
        /// gives "false" and "UNDEFINED" gives "". Any other value, and any value YesNo cannot
        /// parse, comes back unchanged.
        /// </summary>
        private string YesNoToTrueFalse(string value , SettingDefinition def) {
            if ((!string.IsNullOrEmpty(value) && IsYesNoSetting(def))) {
                 //If the value isn't set, return a blank string (set via UI can return "UNDEFINED")
                if (value.Equals("UNDEFINED")) {
                    return "";
                }
                try {
                    //Convert the ScormContentPlayer enum to a string. Default to the existing value if the conversion fails.
                    YesNo yesNoValue = new YesNo(value);
                    if (yesNoValue.Value == YesNoValue.YES)
                    {
                        return "true";
                    }
                    else if (yesNoValue.Value == YesNoValue.NO)
                    {
                        return "false";
                    }
                    else
                    {
                        return value;
                    }
                }
                catch (Exception)
                {
                    return value;
                }
            }
            else
            {
                //Return the existing setting value in all other cases
                return value;
            }
        }

        private bool IsYesNoSetting(SettingDefinition def)
        {
            // Exact string comparison on the definition's type name; no other enum type is
            // converted.
            return  (def.SettingType == "Enum.YesNoValue");    
        }

        /// <summary>
        /// Unlike getSettingList, this applies no hidden, secret or permission filtering and no
        /// yes/no conversion; it returns every effective setting at this level with its
        /// token-processed Value.
        /// </summary>
        protected ConfigListSchema getConfigurationList(IGetSetting settings)
        {
            var ret = new ConfigListSchema();
            ret.ConfigurationItems = new List<ConfigurationItem>();

            // fetch the setting values (effective settings)
            IDictionary<string, SettingValueInfo> effectiveSettings = settings.GetEffectiveSettingsAtThisLevel(false);
            foreach (string id in effectiveSettings.Keys)
            {
                // create a new setting
                var config = new ConfigurationItem();
                config.Id = id;
                config.Value = effectiveSettings[id].Value;

                // add the new setting to the list
                ret.ConfigurationItems.Add(config);
            }

            return ret;
        }

        protected void applyConfigurationChanges(ConfigurationWriter writer, IGetSetting getSetting, SettingsPostSchema settings, ConfigurationSettingPermission permissionLevel)
        {
            List<KeyValuePair<string, string>> settingsToWrite = new List<KeyValuePair<string, string>>();
            // All entries are validated and collected before anything is written, so an invalid ID
            // throws and none of the batch reaches the writer.
            foreach (SettingsIndividualSchema setting in settings.Settings)
            {
                // make sure 'name' is a valid setting
                SettingDefinition definition = GeneratedConfigurationSettings.GetDefinition(setting.SettingId);
                if (definition == null || !definition.AccessAllowed(permissionLevel))
                {
                    throw new InvalidArgumentException(setting.SettingId + " is not a valid setting ID");
                }

                // only overwrite if the change is explicit, or if the value is different to the current one
                if (!setting.Explicit)
                {
                    // For non-explicit entries, the current effective value is compared with the
                    // incoming one, and an equal value is skipped so no redundant override is
                    // stored at this level.
                    SettingValueInfo currentSetting = getSetting.GetSettingById(setting.SettingId, false);
                    if(currentSetting != null && currentSetting.Value.Equals(setting.Value))
                    {
                        Logger.Debug("Setting " + setting.SettingId + " not set with value " + setting.Value + " as that value already applies and explicit=true was not supplied");
                        continue;
                    }
                }
                
                // write the setting
                settingsToWrite.Add(new KeyValuePair<string, string>(definition.Id, setting.Value));
            }

            // A single WriteSettings call covers the whole batch, including when every entry was
            // skipped and the list is empty.
            writer.WriteSettings(settingsToWrite);
        }

        /// <summary>
        /// Each instance holds a logger named for this base type, not for the derived class.
        /// </summary>
        private readonly ILogger _logger = LoggingFacade.GetLogger(typeof(ApiBaseImplementation));

        private const string scopeConfigureServer = "configure:server";
        private const string scopeRequestSecrets = "request:secrets";

        /// <summary>
        /// Registers both scope strings as valid before the type is first used, so credentials can
        /// be checked against them.
        /// </summary>
        static ApiBaseImplementation()
        {
            AuthScopeHelper.StoreValidScope(scopeConfigureServer);
            AuthScopeHelper.StoreValidScope(scopeRequestSecrets);
        }
    }
}
