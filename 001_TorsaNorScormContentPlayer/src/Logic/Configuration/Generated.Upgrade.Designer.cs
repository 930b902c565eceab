using System;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// Initialize the definitions for the settings on this class of knowledge.
        /// </summary>
	    private static void InitializeLrsSettings()
        {
            SettingDefinition xapiRootUrl = new SettingDefinition(
                SystemHomepageUrlSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] 
                {
                },
                "string",
                "", // aliases
                null, // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"The absolute URL of the canonical, permanent, homepage for this system. Ideally this really is the homepage a user would use to access the system, but this must be canonical and permanent: that is, it is a single URL the system can be identified by. This setting is required for xAPI, in order to create actor objects for users in the system. It is also used to construct activity IDs during SCORM to xAPI conversion.");
            AllSettings.Add(xapiRootUrl.Id, xapiRootUrl);      
            AllAliases.Add(xapiRootUrl.Id, xapiRootUrl); 
      
            SettingDefinition xapiFilesPath = new SettingDefinition(
                XapiFilesPathSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[] 
                {
                },
                "fileStore", 
                "TinCanFilesPath,XapiFilesPath", // aliases
                "TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage.NullStreamingFileStore", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"This setting is a fallback for both xAPILargeDocumentsPath and xAPILargeAttachmentsPath. If those settings are not given, this setting will be used instead.");
            
            AllSettings.Add(xapiFilesPath.Id, xapiFilesPath);      
            AllAliases.Add(xapiFilesPath.Id, xapiFilesPath);   
            AllAliases["TinCanFilesPath"] = xapiFilesPath;
            AllAliases["XapiFilesPath"] = xapiFilesPath;
                
        

            SettingDefinition xapiLargeDocumentsPath = new SettingDefinition(
                XapiLargeDocumentsPathSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[] 
                {
                },
                "fileStore", 
                "TinCanLargeDocumentsPath,XapiLargeDocumentsPath", // aliases
                null, // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"The root path or file store (see file stores) where large xAPI documents will be stored (see xAPIMaxDocumentSizeForDatabaseInBytes to define ""large"").");
            
            AllSettings.Add(xapiLargeDocumentsPath.Id, xapiLargeDocumentsPath);      
            AllAliases.Add(xapiLargeDocumentsPath.Id, xapiLargeDocumentsPath);   
            AllAliases["TinCanLargeDocumentsPath"] = xapiLargeDocumentsPath;
            AllAliases["XapiLargeDocumentsPath"] = xapiLargeDocumentsPath;
                
        

            SettingDefinition xapiLargeAttachmentsPath = new SettingDefinition(
                XapiLargeAttachmentsPathSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[] 
                {
                },
                "fileStore", 
                "TinCanAttachmentsPath,xAPIAttachmentsPath,TinCanLargeAttachmentsPath,XapiLargeAttachmentsPath", // aliases
                null, // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"The root path or file store (see file stores) where large xAPI attachments will be stored (see xAPIMaxDocumentSizeForDatabaseInBytes to define ""large"").");
            
            AllSettings.Add(xapiLargeAttachmentsPath.Id, xapiLargeAttachmentsPath);      
            AllAliases.Add(xapiLargeAttachmentsPath.Id, xapiLargeAttachmentsPath);   
            AllAliases["TinCanAttachmentsPath"] = xapiLargeAttachmentsPath;
            AllAliases["xAPIAttachmentsPath"] = xapiLargeAttachmentsPath;
            AllAliases["TinCanLargeAttachmentsPath"] = xapiLargeAttachmentsPath;
            AllAliases["XapiLargeAttachmentsPath"] = xapiLargeAttachmentsPath;
                
        
            
            SettingDefinition tincanrootaccount = new SettingDefinition(
                TinCanRootAccountSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "string", 
                "", // aliases
                "", // defaultValue
                null, // notValidDefaultValueRegexMatch
                true, // sensitive
                @"Deprecated setting to specify an xAPI root account.");
            
            AllSettings.Add(tincanrootaccount.Id, tincanrootaccount);      
            AllAliases.Add(tincanrootaccount.Id, tincanrootaccount);   
            
            SettingDefinition ccHashContentFilesForActivityId = new SettingDefinition(
                HashContentFilesForActivityIdSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "bool", 
                "", // aliases
                "true", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"Specifies whether or not non-xAPI content files should be hashed to generate an activity ID during import. If true, then all of the files in the content directory are hashed to generate the activity ID. If false, then only the manifest file is hashed.");
            
            AllSettings.Add(ccHashContentFilesForActivityId.Id, ccHashContentFilesForActivityId);      
            AllAliases.Add(ccHashContentFilesForActivityId.Id, ccHashContentFilesForActivityId);   
            
            SettingDefinition xapiOptionalValidations = new SettingDefinition(
                XapiValidationsSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "DelimitedEnum.XapiValidation", 
                "XapiOptionalValidations,XapiValidations", // aliases
                "AttachmentContentTransferEncoding, SignatureContentType, NoUnexpectedParameters, IdenticalDocumentsCanConflict, StatementSchemaValidation, StatementSchemaValidationIncludingInteractions, NewDocumentsRequireETag", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"xAPI validations that are required to pass the conformance test (and indeed to conform to xAPI), but were not present in prior releases of Engine. These should be left on if possible, but are provided as a setting to enable non-conforming requests to work if needed. To disable all xAPI validations, use the value ""none"".");
            
            AllSettings.Add(xapiOptionalValidations.Id, xapiOptionalValidations);      
            AllAliases.Add(xapiOptionalValidations.Id, xapiOptionalValidations);   
            AllAliases["XapiOptionalValidations"] = xapiOptionalValidations;
            AllAliases["XapiValidations"] = xapiOptionalValidations;
                
        
            SettingDefinition xapiPostProcessContextParameters = new SettingDefinition(
                XapiPostProcessContextParametersSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "delimitedString", 
                "XapiPostProcessContextParameters", // aliases
                @"top , left , content_token , width , content_endpoint , height, Content-Length", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"Only relevant if TinCanPostProcessContext is overriden, or as a way to consume extraneous parameters so they are not flagged as 'unexpected'. Comma-delimited, case sensitive list of xAPI parameters to pass to the TinCanPostProcessContext integration method requestParameters collection. This is needed because xAPI requires us to consider any unexpected parameters an error, so if an integration uses parameters from the xAPI call it needs to declare that usage. The default value contains extra parameters the combination of the Engine player and the TinCan launch process recomendation typically cause to be sent.");
            
            AllSettings.Add(xapiPostProcessContextParameters.Id, xapiPostProcessContextParameters);      
            AllAliases.Add(xapiPostProcessContextParameters.Id, xapiPostProcessContextParameters);   
            AllAliases["XapiPostProcessContextParameters"] = xapiPostProcessContextParameters;
                
        

            SettingDefinition ccEnableExistingActivityIdParserWarningsSettingId = new SettingDefinition(
                EnableExistingActivityIdParserWarningsSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "bool", 
                "", // aliases
                "true", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"When enabled (default), parser warnings will be generated during import of packages with activities that are either already mapped to a package, or recorderd in the LRS.");
            
            AllSettings.Add(ccEnableExistingActivityIdParserWarningsSettingId.Id, ccEnableExistingActivityIdParserWarningsSettingId);      
            AllAliases.Add(ccEnableExistingActivityIdParserWarningsSettingId.Id, ccEnableExistingActivityIdParserWarningsSettingId);   
            
            SettingDefinition xapiMaxSizeForDatabaseInBytes = new SettingDefinition(
                XapiMaxSizeForDatabaseInBytesSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[] 
                {
                },
                "nonNegativeInt", 
                "TinCanMaxSizeForDbInBytes,xAPIMaxDocumentSizeForDatabaseInBytes,TinCanMaxDocSizeForDbInBytes,XapiMaxSizeForDatabaseInBytes", // aliases
                "64000", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"Setting that determines the max number of bytes to put into a DB for a document or attachment before trying to store the document in a file store (see xAPILargeDocumentsPath and xAPILargeAttachmentsPath). Unfortunately, documents and attachments stored in the database must be kept entirely in memory, and so it is advantageous to put larger documents and attachments in the filestore, which supports streaming (low memory usage).");
            
            AllSettings.Add(xapiMaxSizeForDatabaseInBytes.Id, xapiMaxSizeForDatabaseInBytes);      
            AllAliases.Add(xapiMaxSizeForDatabaseInBytes.Id, xapiMaxSizeForDatabaseInBytes);   
            AllAliases["TinCanMaxSizeForDbInBytes"] = xapiMaxSizeForDatabaseInBytes;
            AllAliases["xAPIMaxDocumentSizeForDatabaseInBytes"] = xapiMaxSizeForDatabaseInBytes;
            AllAliases["TinCanMaxDocSizeForDbInBytes"] = xapiMaxSizeForDatabaseInBytes;
            AllAliases["XapiMaxSizeForDatabaseInBytes"] = xapiMaxSizeForDatabaseInBytes;
                
        
            
            SettingDefinition xapiurlprefix = new SettingDefinition(
                xAPIUrlPrefixSettingId, 
                ConfigurationSettingsLevel.System, 
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[] 
                {
                },
                "string", 
                "", // aliases
                "lrs", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"The URL prefix that is used for xAPI requests.");
            
            AllSettings.Add(xapiurlprefix.Id, xapiurlprefix);      
            AllAliases.Add(xapiurlprefix.Id, xapiurlprefix);   
            
            SettingDefinition xapiUrl = new SettingDefinition(
                xAPIUrlSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[] 
                {
                },
                "string", 
                "", // aliases
                null, // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"The full URL that is used for xAPI requests. If the value is not specified, a default value of {CyririoEngineUrl}/{xAPIUrlPrefix}/ will be used. Note: xAPI requests will fail if xAPIUrl does not contain /{xAPIUrlPrefix}/");
            
            AllSettings.Add(xapiUrl.Id, xapiUrl);      
            AllAliases.Add(xapiUrl.Id, xapiUrl);         
    }    
     

		/// <summary>
        ///	How many entries we should cache from LRS auth callback requests. (Integer)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual int LrsAuthCallbackMaxCacheSize
        {
            get
            {
								var value = InternalGetSettingById(LrsAuthCallbackMaxCacheSizeSettingId, true);
                try
                {
                    return int.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse LrsAuthCallbackMaxCacheSize value: " + value, ex);
                    throw new ConfigurationSettingException(LrsAuthCallbackMaxCacheSizeSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(LrsAuthCallbackMaxCacheSizeSettingId, sValue);
                writeableStore.Put(LrsAuthCallbackMaxCacheSizeSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	The URL to GET for LRS auth callback requests. (URL)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string LrsAuthCallbackUrl
        {
            get
            {
								var value = InternalGetSettingById(LrsAuthCallbackUrlSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse LrsAuthCallbackUrl value: " + value, ex);
                    throw new ConfigurationSettingException(LrsAuthCallbackUrlSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(LrsAuthCallbackUrlSettingId, sValue);
                writeableStore.Put(LrsAuthCallbackUrlSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	Number of seconds to cache a successful LRS auth request. (Integer)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual int LrsAuthCacheSecondsSuccess
        {
            get
            {
								var value = InternalGetSettingById(LrsAuthCacheSecondsSuccessSettingId, true);
                try
                {
                    return int.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse LrsAuthCacheSecondsSuccess value: " + value, ex);
                    throw new ConfigurationSettingException(LrsAuthCacheSecondsSuccessSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(LrsAuthCacheSecondsSuccessSettingId, sValue);
                writeableStore.Put(LrsAuthCacheSecondsSuccessSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	Number of seconds to cache an unsuccessful LRS auth request. This resolves into a timeout that prevents multiple requests during a set period if the callback fails. (Integer)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual int LrsAuthCacheSecondsFailure
        {
            get
            {
								var value = InternalGetSettingById(LrsAuthCacheSecondsFailureSettingId, true);
                try
                {
                    return int.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse LrsAuthCacheSecondsFailure value: " + value, ex);
                    throw new ConfigurationSettingException(LrsAuthCacheSecondsFailureSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(LrsAuthCacheSecondsFailureSettingId, sValue);
                writeableStore.Put(LrsAuthCacheSecondsFailureSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	A collection of basic authentication accounts that will be allowed to access the xAPI service. (DelimitedString)
        ///Properties and their defaults:
        ///	TrimValues : true
        ///	BoolTrueString : true
        ///	BoolFalseString : false
        ///	AddNewlineCharacterWhenSeparating : true
        ///	CaseInsensitive : false
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual ConfiguredAccount[] XapiBasicAccounts
        {
            get
            {
                var value = InternalGetSettingById(XapiBasicAccountsSettingId, true);
                var allRoles = new string[]{"user","root","read-only","write-only"};
                var defaultRole = "read-only";
                try
                {
                    return ConfiguredAccount.ParseAccounts(value, allRoles, defaultRole);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse xAPIBasicAccounts value", ex);
                    throw new ConfigurationSettingException(XapiBasicAccountsSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeAsDelimitedString(value);
								ValidateSetting(XapiBasicAccountsSettingId, sValue);
                writeableStore.Put(XapiBasicAccountsSettingId, sValue);
            }
        }
              

        /// <summary>
        /// Initialize the definitions for the settings on this class of knowledge.
        /// </summary>
	    private static void InitializeLrsAuthSettings()
        {
            SettingDefinition ccLrsAuthCallbackMaxCacheSizeSetting = new SettingDefinition(
                LrsAuthCallbackMaxCacheSizeSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "int", 
                LrsAuthCallbackMaxCacheSizeSettingId, // aliases
                "500", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"The number of cache entries at which to obliterate the auth callback cache to prevent excessive memory usage.");
            
            AllSettings.Add(ccLrsAuthCallbackMaxCacheSizeSetting.Id, ccLrsAuthCallbackMaxCacheSizeSetting);      
            AllAliases.Add(ccLrsAuthCallbackMaxCacheSizeSetting.Id, ccLrsAuthCallbackMaxCacheSizeSetting);   
            AllAliases[LrsAuthCallbackMaxCacheSizeSettingId] = ccLrsAuthCallbackMaxCacheSizeSetting;
                
        
            
            SettingDefinition ccLrsAuthCallbackUrlSetting = new SettingDefinition(
                LrsAuthCallbackUrlSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "secretString", 
                LrsAuthCallbackUrlSettingId, // aliases
                "", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"Call back URL that will provide basic auth authorization. Will convert username:password@hostname to basic authentication if provided.");
            
            AllSettings.Add(ccLrsAuthCallbackUrlSetting.Id, ccLrsAuthCallbackUrlSetting);      
            AllAliases.Add(ccLrsAuthCallbackUrlSetting.Id, ccLrsAuthCallbackUrlSetting);   
            AllAliases[LrsAuthCallbackUrlSettingId] = ccLrsAuthCallbackUrlSetting;
                
        
            
            SettingDefinition ccLrsAuthCacheSecondsSuccessSetting = new SettingDefinition(
                LrsAuthCacheSecondsSuccessSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "int", 
                LrsAuthCacheSecondsSuccessSettingId, // aliases
                "1800", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"The default amount of time to cache a successful LRS auth callback. Can be overridden via auth callback response for each individual request if necessary");
            
            AllSettings.Add(ccLrsAuthCacheSecondsSuccessSetting.Id, ccLrsAuthCacheSecondsSuccessSetting);      
            AllAliases.Add(ccLrsAuthCacheSecondsSuccessSetting.Id, ccLrsAuthCacheSecondsSuccessSetting);   
            AllAliases[LrsAuthCacheSecondsSuccessSettingId] = ccLrsAuthCacheSecondsSuccessSetting;
                
        
            
            SettingDefinition ccLrsAuthCacheSecondsFailureSetting = new SettingDefinition(
                LrsAuthCacheSecondsFailureSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "int", 
                LrsAuthCacheSecondsFailureSettingId, // aliases
                "60", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                @"The default amount of time to cache an unsuccessful LRS auth callback. This value acts as a timeout that will prevent multiple quick requests (eg, DoS) to the callback page should there be an issue connecting or getting a response.");
            
            AllSettings.Add(ccLrsAuthCacheSecondsFailureSetting.Id, ccLrsAuthCacheSecondsFailureSetting);      
            AllAliases.Add(ccLrsAuthCacheSecondsFailureSetting.Id, ccLrsAuthCacheSecondsFailureSetting);   
            AllAliases[LrsAuthCacheSecondsFailureSettingId] = ccLrsAuthCacheSecondsFailureSetting;
                
        
            
            SettingDefinition basicAccounts = new SettingDefinition(
                XapiBasicAccountsSettingId, 
                ConfigurationSettingsLevel.Tenant, 
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[] 
                {
                },
                "accounts", 
                "TinCanBasicAccounts,XapiBasicAccounts", // aliases
                "", // defaultValue
                null, // notValidDefaultValueRegexMatch
                false, // sensitive
                "A set of xAPI accounts can be optionally specified. To use one of these accounts, the same username and password must be sent over HTTP basic auth to the xAPI endpoint. These should be separated by newlines, and must be of the form username:password:role. A bcrypt password hash may be used for the password portion. The roles are as follows:\n" +
                "* user : typical, default permissions, allowing the account to assert any statement, and read only those statements they have asserted or play some role in\n" +
                "* read-only : allowed to read all statements and state documents, but not write anything\n" +
                "* write-only : allowed to write any statement or xAPI document, but not read anything\n" +
                "* root : allowed to read and write any statement or xAPI document");
            
            AllSettings.Add(basicAccounts.Id, basicAccounts);      
            AllAliases.Add(basicAccounts.Id, basicAccounts);   
            AllAliases["TinCanBasicAccounts"] = basicAccounts;
            AllAliases["XapiBasicAccounts"] = basicAccounts;
                
                }
                

 
		/// <summary>
        ///	The string to use as a delimiter when putting multiple user IDs into a course via the API. (String)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string ApiAlternateIdDelimiter
        {
            get
            {
								var value = InternalGetSettingById(ApiAlternateIdDelimiterSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiAlternateIdDelimiter value: " + value, ex);
                    throw new ConfigurationSettingException(ApiAlternateIdDelimiterSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiAlternateIdDelimiterSettingId, sValue);
                writeableStore.Put(ApiAlternateIdDelimiterSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	This is the root of the API url endpoints. (Url)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string ApiRoot
        {
            get
            {
								var value = InternalGetSettingById(ApiRootSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiRoot value: " + value, ex);
                    throw new ConfigurationSettingException(ApiRootSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiRootSettingId, sValue);
                writeableStore.Put(ApiRootSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	The URL to access NancyConsole will be http:[ApiRoot]/[NancyConsolePassword].(secret string)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string NancyConsolePassword
        {
            get
            {
								var value = InternalGetSettingById(NancyConsolePasswordSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse NancyConsolePassword value: " + value, ex);
                    throw new ConfigurationSettingException(NancyConsolePasswordSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(NancyConsolePasswordSettingId, sValue);
                writeableStore.Put(NancyConsolePasswordSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	All content imports via the API will attempt to post a notice to this URL after they have completed. (URL)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string ApiImportResultsPostBackUrl
        {
            get
            {
								var value = InternalGetSettingById(ApiImportResultsPostBackUrlSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiImportResultsPostBackUrl value: " + value, ex);
                    throw new ConfigurationSettingException(ApiImportResultsPostBackUrlSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiImportResultsPostBackUrlSettingId, sValue);
                writeableStore.Put(ApiImportResultsPostBackUrlSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	How many seconds to sleep between processing postbacks. (Integer)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual int ApiPostbackProcessorSleepSeconds
        {
            get
            {
								var value = InternalGetSettingById(ApiPostbackProcessorSleepSecondsSettingId, true);
                try
                {
                    return int.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiPostbackProcessorSleepSeconds value: " + value, ex);
                    throw new ConfigurationSettingException(ApiPostbackProcessorSleepSecondsSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiPostbackProcessorSleepSecondsSettingId, sValue);
                writeableStore.Put(ApiPostbackProcessorSleepSecondsSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	How many results to return from request endpoints by default. (Integer)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///100
        ///500
        ///1000
        ///5000</remarks>
        public virtual int ApiResultLimit
        {
            get
            {
								var value = InternalGetSettingById(ApiResultLimitSettingId, true);
                try
                {
                    return int.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiResultLimit value: " + value, ex);
                    throw new ConfigurationSettingException(ApiResultLimitSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiResultLimitSettingId, sValue);
                writeableStore.Put(ApiResultLimitSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	A value to use for API result limit on requests that don't supply a since param. (Integer)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///100
        ///500
        ///1000
        ///5000</remarks>
        public virtual int ApiResultLimitSinceNotSpecified
        {
            get
            {
								var value = InternalGetSettingById(ApiResultLimitSinceNotSpecifiedSettingId, true);
                try
                {
                    return int.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiResultLimitSinceNotSpecified value: " + value, ex);
                    throw new ConfigurationSettingException(ApiResultLimitSinceNotSpecifiedSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiResultLimitSinceNotSpecifiedSettingId, sValue);
                writeableStore.Put(ApiResultLimitSinceNotSpecifiedSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	Stop the basic authentication from checking against the basic system accounts. (True/false)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///true
        ///false</remarks>
        public virtual bool ApiDoNotCheckAuthentication
        {
            get
            {
								var value = InternalGetSettingById(ApiDoNotCheckAuthenticationSettingId, true);
                try
                {
                    return bool.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiDoNotCheckAuthentication value: " + value, ex);
                    throw new ConfigurationSettingException(ApiDoNotCheckAuthenticationSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiDoNotCheckAuthenticationSettingId, sValue);
                writeableStore.Put(ApiDoNotCheckAuthenticationSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	Enable version1 endpoints (eventually will be deprecated). (True/false)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///true
        ///false</remarks>
        public virtual bool ApiEnableV1
        {
            get
            {
								var value = InternalGetSettingById(ApiEnableV1SettingId, true);
                try
                {
                    return bool.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiEnableV1 value: " + value, ex);
                    throw new ConfigurationSettingException(ApiEnableV1SettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiEnableV1SettingId, sValue);
                writeableStore.Put(ApiEnableV1SettingId, sValue);
            }
        }
              
		/// <summary>
        ///	Enable version2 endpoints. (True/false)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///true
        ///false</remarks>
        public virtual bool ApiEnableV2
        {
            get
            {
								var value = InternalGetSettingById(ApiEnableV2SettingId, true);
                try
                {
                    return bool.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiEnableV2 value: " + value, ex);
                    throw new ConfigurationSettingException(ApiEnableV2SettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiEnableV2SettingId, sValue);
                writeableStore.Put(ApiEnableV2SettingId, sValue);
            }
        }
              
		/// <summary>
        ///	Indents JSON results (nice but adds extra whitespace). (True/false)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///true
        ///false</remarks>
        public virtual bool ApiIndentJson
        {
            get
            {
								var value = InternalGetSettingById(ApiIndentJsonSettingId, true);
                try
                {
                    return bool.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiIndentJson value: " + value, ex);
                    throw new ConfigurationSettingException(ApiIndentJsonSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiIndentJsonSettingId, sValue);
                writeableStore.Put(ApiIndentJsonSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	A collection of basic authentication accounts. (DelimitedString)
        ///Properties and their defaults:
        ///	TrimValues : true
        ///	BoolTrueString : true
        ///	BoolFalseString : false
        ///	AddNewlineCharacterWhenSeparating : true
        ///	CaseInsensitive : false
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual ConfiguredAccount[] ApiBasicSystemAccounts
        {
            get
            {
                var value = InternalGetSettingById(ApiBasicSystemAccountsSettingId, true);
                var allRoles = new string[]{"root"};
                var defaultRole = "root";
                try
                {
                    return ConfiguredAccount.ParseAccounts(value, allRoles, defaultRole);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiBasicSystemAccounts value", ex);
                    throw new ConfigurationSettingException(ApiBasicSystemAccountsSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeAsDelimitedString(value);
								ValidateSetting(ApiBasicSystemAccountsSettingId, sValue);
                writeableStore.Put(ApiBasicSystemAccountsSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	A collection of basic authentication accounts tied to the current tenant. (DelimitedString)
        ///Properties and their defaults:
        ///	TrimValues : true
        ///	BoolTrueString : true
        ///	BoolFalseString : false
        ///	AddNewlineCharacterWhenSeparating : true
        ///	CaseInsensitive : false
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual ConfiguredAccount[] ApiBasicTenantAccounts
        {
            get
            {
                var value = InternalGetSettingById(ApiBasicTenantAccountsSettingId, true);
                var allRoles = new string[]{"tenant"};
                var defaultRole = "tenant";
                try
                {
                    return ConfiguredAccount.ParseAccounts(value, allRoles, defaultRole);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiBasicTenantAccounts value", ex);
                    throw new ConfigurationSettingException(ApiBasicTenantAccountsSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeAsDelimitedString(value);
								ValidateSetting(ApiBasicTenantAccountsSettingId, sValue);
                writeableStore.Put(ApiBasicTenantAccountsSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	We will need to take the token and then hash it with a secret key. This, along with the timestamp is what is passed in as a parameter with the token. (String)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string ApiTokenSecret
        {
            get
            {
								var value = InternalGetSettingById(ApiTokenSecretSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiTokenSecret value: " + value, ex);
                    throw new ConfigurationSettingException(ApiTokenSecretSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiTokenSecretSettingId, sValue);
                writeableStore.Put(ApiTokenSecretSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	This specifies how many hours a postback token will be valid.  (Integer)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting should fall into the following range: [0-24]</remarks>
        public virtual int ApiTokenPostbackValidHours
        {
            get
            {
								var value = InternalGetSettingById(ApiTokenPostbackValidHoursSettingId, true);
                try
                {
                    return int.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiTokenPostbackValidHours value: " + value, ex);
                    throw new ConfigurationSettingException(ApiTokenPostbackValidHoursSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiTokenPostbackValidHoursSettingId, sValue);
                writeableStore.Put(ApiTokenPostbackValidHoursSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	Use signed launch links instead of using basic auth (True/false)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///true
        ///false</remarks>
        public virtual bool ApiUseSignedLaunchLinks
        {
            get
            {
								var value = InternalGetSettingById(ApiUseSignedLaunchLinksSettingId, true);
                try
                {
                    return bool.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiUseSignedLaunchLinks value: " + value, ex);
                    throw new ConfigurationSettingException(ApiUseSignedLaunchLinksSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiUseSignedLaunchLinksSettingId, sValue);
                writeableStore.Put(ApiUseSignedLaunchLinksSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	When you do an API course import, and if there is no specific postback url provided, it will redirect you to this import link. (String Format)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string ImportLinkLocation
        {
            get
            {
								var value = InternalGetSettingById(ImportLinkLocationSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ImportLinkLocation value: " + value, ex);
                    throw new ConfigurationSettingException(ImportLinkLocationSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ImportLinkLocationSettingId, sValue);
                writeableStore.Put(ImportLinkLocationSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	When course to content import completes, it will redirect you here. (String Format)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string DefaultImportRedirectLocation
        {
            get
            {
								var value = InternalGetSettingById(DefaultImportRedirectLocationSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse DefaultImportRedirectLocation value: " + value, ex);
                    throw new ConfigurationSettingException(DefaultImportRedirectLocationSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(DefaultImportRedirectLocationSettingId, sValue);
                writeableStore.Put(DefaultImportRedirectLocationSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	This is the URL to retrieve the package properties from. (String Format)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string PackagePropertiesLocation
        {
            get
            {
								var value = InternalGetSettingById(PackagePropertiesLocationSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse PackagePropertiesLocation value: " + value, ex);
                    throw new ConfigurationSettingException(PackagePropertiesLocationSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(PackagePropertiesLocationSettingId, sValue);
                writeableStore.Put(PackagePropertiesLocationSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	True will make the call for ManifestImport syncronous, false will make it asynchronous. (True/false)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///true
        ///false</remarks>
        public virtual bool ApiManifestImportIsSynchronous
        {
            get
            {
								var value = InternalGetSettingById(ApiManifestImportIsSynchronousSettingId, true);
                try
                {
                    return bool.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiManifestImportIsSynchronous value: " + value, ex);
                    throw new ConfigurationSettingException(ApiManifestImportIsSynchronousSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiManifestImportIsSynchronousSettingId, sValue);
                writeableStore.Put(ApiManifestImportIsSynchronousSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	The course ID given to perform an API manifest import validation only. (String)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string ApiImportManifestValidationOnlyCourseId
        {
            get
            {
								var value = InternalGetSettingById(ApiImportManifestValidationOnlyCourseIdSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiImportManifestValidationOnlyCourseId value: " + value, ex);
                    throw new ConfigurationSettingException(ApiImportManifestValidationOnlyCourseIdSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiImportManifestValidationOnlyCourseIdSettingId, sValue);
                writeableStore.Put(ApiImportManifestValidationOnlyCourseIdSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	Name for the "system level" configuration tenant. This tenant will be added to your system when it is upgraded and every time the RollUpRules are loaded. (String)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.</remarks>
        public virtual string ApiConfigurationSystemTenantName
        {
            get
            {
								var value = InternalGetSettingById(ApiConfigurationSystemTenantNameSettingId, true);
                try
                {
                    return value;
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiConfigurationSystemTenantName value: " + value, ex);
                    throw new ConfigurationSettingException(ApiConfigurationSystemTenantNameSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiConfigurationSystemTenantNameSettingId, sValue);
                writeableStore.Put(ApiConfigurationSystemTenantNameSettingId, sValue);
            }
        }
              
		/// <summary>
        ///	When true, the health check endpoint will connect to your DB (True/false)
        /// </summary>
        /// <remarks>A default value for this setting is specified in the configuration.
        ///This setting has an expected set of valid values:
        ///true
        ///false</remarks>
        public virtual bool ApiPingCheckDatabase
        {
            get
            {
								var value = InternalGetSettingById(ApiPingCheckDatabaseSettingId, true);
                try
                {
                    return bool.Parse(value);
                }
                catch(Exception ex)
                {
                    Logger.Error("Could not parse ApiPingCheckDatabase value: " + value, ex);
                    throw new ConfigurationSettingException(ApiPingCheckDatabaseSettingId, value, "The value is not valid", ex);
                }
            }
            
            set
            {
								var sValue = SerializeObject(value);
								ValidateSetting(ApiPingCheckDatabaseSettingId, sValue);
                writeableStore.Put(ApiPingCheckDatabaseSettingId, sValue);
            }
        }
    }    
}
