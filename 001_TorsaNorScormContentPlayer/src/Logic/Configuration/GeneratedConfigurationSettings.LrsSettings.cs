/*
 * Defines the xAPI/LRS and LRS auth-callback settings and exposes typed getters for them and for
 * API, import and web hook settings. The two static initializers each build SettingDefinition
 * objects and register them in the shared static tables AllSettings, keyed by setting id, and
 * AllAliases, keyed by the id plus every legacy or alternate name. A lookup by id or alias in
 * those tables finds a setting only after the initializer that registers it has run. Each getter
 * reads the raw string with InternalGetSettingById and converts it with Int32.Parse,
 * Boolean.Parse, ConfiguredAccount.ParseAccounts or ParseMergedJson. A conversion failure is
 * logged and rethrown as ConfigurationSettingException naming the setting id and raw value.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using Newtonsoft.Json.Linq;

namespace  TorsaNor.ScormContentPlayer.Logic.Configuration
{

	public partial class GeneratedConfigurationSettings : BaseConfigurationSettings 
	{
	
		/// <summary>
		/// Registers one definition per xAPI setting, each under its id in AllSettings and
		/// AllAliases. The comma-separated string after the type name lists alternate names, and
		/// each of those names is then also mapped in AllAliases by the indexer lines that follow.
		/// The next argument holds a value of the setting's type, such as "lrs", "true" or "64000",
		/// or null. Every definition here passes an empty learning-standard array.
		/// </summary>
		private static void InitializeLrsSettings()
		{
			// No alternate names. Passes null where most other settings pass a value, and its help
			// text makes it required for building xAPI actor objects and SCORM-to-xAPI activity
			// ids.
			SettingDefinition SystemHomepageUrl = new SettingDefinition(SystemHomepageUrlSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "string", "", null, null, false, "The absolute URL of the canonical, permanent, homepage for this system. Ideally this really is the homepage a user would use to access the system, but this must be canonical and permanent: that is, it is a single URL the system can be identified by. This setting is required for xAPI, in order to create actor objects for users in the system. It is also used to construct activity IDs during SCORM to xAPI conversion.");
			AllSettings.Add(SystemHomepageUrlSettingId, SystemHomepageUrl);
			AllAliases.Add(SystemHomepageUrlSettingId, SystemHomepageUrl);
			
			// The value slot holds a fully qualified file store class name rather than a path. Its
			// help text makes it the fallback for the two large-path settings below, and both of
			// those pass null in that slot.
			SettingDefinition XapiFilesPath = new SettingDefinition(XapiFilesPathSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, "fileStore", "TinCanFilesPath,XapiFilesPath", "TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage.NullStreamingFileStore", null, false, "This setting is a fallback for both xAPILargeDocumentsPath and xAPILargeAttachmentsPath. If those settings are not given, this setting will be used instead.");
			AllSettings.Add(XapiFilesPathSettingId, XapiFilesPath);
			AllAliases.Add(XapiFilesPathSettingId, XapiFilesPath);
			// These indexer lines mirror the comma-separated alias list in the constructor call. A
			// name added to only one of the two places will not reach this definition through
			// AllAliases.
			AllAliases["TinCanFilesPath"] = XapiFilesPath;
			AllAliases["XapiFilesPath"] = XapiFilesPath;
			
			SettingDefinition XapiLargeDocumentsPath = new SettingDefinition(XapiLargeDocumentsPathSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, "fileStore", "TinCanLargeDocumentsPath,XapiLargeDocumentsPath", null, null, false, "The root path or file store (see file stores) where large xAPI documents will be stored (see xAPIMaxDocumentSizeForDatabaseInBytes to define \"large\").");
			AllSettings.Add(XapiLargeDocumentsPathSettingId, XapiLargeDocumentsPath);
			AllAliases.Add(XapiLargeDocumentsPathSettingId, XapiLargeDocumentsPath);
			AllAliases["TinCanLargeDocumentsPath"] = XapiLargeDocumentsPath;
			AllAliases["XapiLargeDocumentsPath"] = XapiLargeDocumentsPath;
			
			// Four legacy and current names all map to this one definition, so a value stored
			// under any of them is reached through the same setting.
			SettingDefinition XapiLargeAttachmentsPath = new SettingDefinition(XapiLargeAttachmentsPathSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, "fileStore", "TinCanAttachmentsPath,xAPIAttachmentsPath,TinCanLargeAttachmentsPath,XapiLargeAttachmentsPath", null, null, false, "The root path or file store (see file stores) where large xAPI attachments will be stored (see xAPIMaxDocumentSizeForDatabaseInBytes to define \"large\").");
			AllSettings.Add(XapiLargeAttachmentsPathSettingId, XapiLargeAttachmentsPath);
			AllAliases.Add(XapiLargeAttachmentsPathSettingId, XapiLargeAttachmentsPath);
			AllAliases["TinCanAttachmentsPath"] = XapiLargeAttachmentsPath;
			AllAliases["xAPIAttachmentsPath"] = XapiLargeAttachmentsPath;
			AllAliases["TinCanLargeAttachmentsPath"] = XapiLargeAttachmentsPath;
			AllAliases["XapiLargeAttachmentsPath"] = XapiLargeAttachmentsPath;
			
			// The only definition in this file that passes true in the slot before the help text,
			// and that help text calls the setting deprecated. Its value slot is an empty string.
			SettingDefinition TinCanRootAccount = new SettingDefinition(TinCanRootAccountSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "string", "", "", null, true, "Deprecated setting to specify an xAPI root account.");
			AllSettings.Add(TinCanRootAccountSettingId, TinCanRootAccount);
			AllAliases.Add(TinCanRootAccountSettingId, TinCanRootAccount);
			
			// The value slot is "true" in bool form. The help text ties the choice to import:
			// either every content file or only the manifest is hashed to form the activity id.
			SettingDefinition HashContentFilesForActivityId = new SettingDefinition(HashContentFilesForActivityIdSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "bool", "", "true", null, false, "Specifies whether or not non-xAPI content files should be hashed to generate an activity ID during import. If true, then all of the files in the content directory are hashed to generate the activity ID. If false, then only the manifest file is hashed.");
			AllSettings.Add(HashContentFilesForActivityIdSettingId, HashContentFilesForActivityId);
			AllAliases.Add(HashContentFilesForActivityIdSettingId, HashContentFilesForActivityId);
			
			// The type name "DelimitedEnum.XapiValidation" pairs the list format with an enum. The
			// seven names in the value slot are separated by a comma and a space, and the help
			// text reserves "none" to turn all of them off.
			SettingDefinition XapiValidations = new SettingDefinition(XapiValidationsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "DelimitedEnum.XapiValidation", "XapiOptionalValidations,XapiValidations", "AttachmentContentTransferEncoding, SignatureContentType, NoUnexpectedParameters, IdenticalDocumentsCanConflict, StatementSchemaValidation, StatementSchemaValidationIncludingInteractions, NewDocumentsRequireETag", null, false, "xAPI validations that are required to pass the conformance test (and indeed to conform to xAPI), but were not present in prior releases of Engine. These should be left on if possible, but are provided as a setting to enable non-conforming requests to work if needed. To disable all xAPI validations, use the value \"none\".");
			AllSettings.Add(XapiValidationsSettingId, XapiValidations);
			AllAliases.Add(XapiValidationsSettingId, XapiValidations);
			AllAliases["XapiOptionalValidations"] = XapiValidations;
			AllAliases["XapiValidations"] = XapiValidations;
			
			// The value slot spaces its commas unevenly and ends with "Content-Length". The help
			// text states that the list is case sensitive, so names added here must match the
			// request parameter's casing exactly.
			SettingDefinition XapiPostProcessContextParameters = new SettingDefinition(XapiPostProcessContextParametersSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "delimitedString", "XapiPostProcessContextParameters", "top , left , content_token , width , content_endpoint , height, Content-Length", null, false, "Only relevant if TinCanPostProcessContext is overriden, or as a way to consume extraneous parameters so they are not flagged as 'unexpected'. Comma-delimited, case sensitive list of xAPI parameters to pass to the TinCanPostProcessContext integration method requestParameters collection. This is needed because xAPI requires us to consider any unexpected parameters an error, so if an integration uses parameters from the xAPI call it needs to declare that usage. The default value contains extra parameters the combination of the Engine player and the TinCan launch process recomendation typically cause to be sent.");
			AllSettings.Add(XapiPostProcessContextParametersSettingId, XapiPostProcessContextParameters);
			AllAliases.Add(XapiPostProcessContextParametersSettingId, XapiPostProcessContextParameters);
			AllAliases["XapiPostProcessContextParameters"] = XapiPostProcessContextParameters;
			
			SettingDefinition EnableExistingActivityIdParserWarnings = new SettingDefinition(EnableExistingActivityIdParserWarningsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "bool", "", "true", null, false, "When enabled (default), parser warnings will be generated during import of packages with activities that are either already mapped to a package, or recorderd in the LRS.");
			AllSettings.Add(EnableExistingActivityIdParserWarningsSettingId, EnableExistingActivityIdParserWarnings);
			AllAliases.Add(EnableExistingActivityIdParserWarningsSettingId, EnableExistingActivityIdParserWarnings);
			
			// Worked example with the value "64000": a 100000-byte document is over the limit, so
			// per the help text it goes to the large-documents file store, or to XapiFilesPath if
			// that store is unset. The alias "xAPIMaxDocumentSizeForDatabaseInBytes" is the name
			// the two large-path help texts refer to.
			SettingDefinition XapiMaxSizeForDatabaseInBytes = new SettingDefinition(XapiMaxSizeForDatabaseInBytesSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, "nonNegativeInt", "TinCanMaxSizeForDbInBytes,xAPIMaxDocumentSizeForDatabaseInBytes,TinCanMaxDocSizeForDbInBytes,XapiMaxSizeForDatabaseInBytes", "64000", null, false, "Setting that determines the max number of bytes to put into a DB for a document or attachment before trying to store the document in a file store (see xAPILargeDocumentsPath and xAPILargeAttachmentsPath). Unfortunately, documents and attachments stored in the database must be kept entirely in memory, and so it is advantageous to put larger documents and attachments in the filestore, which supports streaming (low memory usage).");
			AllSettings.Add(XapiMaxSizeForDatabaseInBytesSettingId, XapiMaxSizeForDatabaseInBytes);
			AllAliases.Add(XapiMaxSizeForDatabaseInBytesSettingId, XapiMaxSizeForDatabaseInBytes);
			AllAliases["TinCanMaxSizeForDbInBytes"] = XapiMaxSizeForDatabaseInBytes;
			AllAliases["xAPIMaxDocumentSizeForDatabaseInBytes"] = XapiMaxSizeForDatabaseInBytes;
			AllAliases["TinCanMaxDocSizeForDbInBytes"] = XapiMaxSizeForDatabaseInBytes;
			AllAliases["XapiMaxSizeForDatabaseInBytes"] = XapiMaxSizeForDatabaseInBytes;
			
			// The only System-level definition in this file. Every other definition here is
			// Tenant-level.
			SettingDefinition xAPIUrlPrefix = new SettingDefinition(xAPIUrlPrefixSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, "string", "", "lrs", null, false, "The URL prefix that is used for xAPI requests.");
			AllSettings.Add(xAPIUrlPrefixSettingId, xAPIUrlPrefix);
			AllAliases.Add(xAPIUrlPrefixSettingId, xAPIUrlPrefix);
			
			// The value slot is null. The help text derives a fallback from the engine URL plus
			// the prefix above: with prefix "lrs", the URL must contain "/lrs/" or xAPI requests
			// fail.
			SettingDefinition xAPIUrl = new SettingDefinition(xAPIUrlSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, "string", "", null, null, false, "The full URL that is used for xAPI requests. If the value is not specified, a default value of {CyririoEngineUrl}/{xAPIUrlPrefix}/ will be used. Note: xAPI requests will fail if xAPIUrl does not contain /{xAPIUrlPrefix}/");
			AllSettings.Add(xAPIUrlSettingId, xAPIUrl);
			AllAliases.Add(xAPIUrlSettingId, xAPIUrl);
		}
		
		
		
		/// <summary>
		/// Converts with Int32.Parse. With the value "500" it returns 500, and a value such as "-1"
		/// also parses. Null, non-numeric text and values outside Int32 such as "3000000000" throw,
		/// and the throw is logged and wrapped with the original exception as the inner one. The
		/// read itself sits outside the try, so any exception from InternalGetSettingById reaches
		/// the caller unwrapped.
		/// </summary>
		public virtual int LrsAuthCallbackMaxCacheSize
		{
			get 
			{
				String LrsAuthCallbackMaxCacheSizeStr = InternalGetSettingById(LrsAuthCallbackMaxCacheSizeSettingId, true);
				try 
				{
					return Int32.Parse(LrsAuthCallbackMaxCacheSizeStr);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse LrsAuthCallbackMaxCacheSize value: " + LrsAuthCallbackMaxCacheSizeStr, e);
					throw new ConfigurationSettingException(LrsAuthCallbackMaxCacheSizeSettingId, LrsAuthCallbackMaxCacheSizeStr, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Returns the stored string with no conversion, so an empty or null value reaches the
		/// caller unchanged. Its definition is typed "secretString".
		/// </summary>
		public virtual String LrsAuthCallbackUrl
		{
			get 
			{
				String LrsAuthCallbackUrlStr = InternalGetSettingById(LrsAuthCallbackUrlSettingId, true);
				try 
				{
					return LrsAuthCallbackUrlStr;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse LrsAuthCallbackUrl value: " + LrsAuthCallbackUrlStr, e);
					throw new ConfigurationSettingException(LrsAuthCallbackUrlSettingId, LrsAuthCallbackUrlStr, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Parsed like the cache size. With the value "1800" it returns 1800 seconds, which is 30
		/// minutes.
		/// </summary>
		public virtual int LrsAuthCacheSecondsSuccess
		{
			get 
			{
				String LrsAuthCacheSecondsSuccessStr = InternalGetSettingById(LrsAuthCacheSecondsSuccessSettingId, true);
				try 
				{
					return Int32.Parse(LrsAuthCacheSecondsSuccessStr);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse LrsAuthCacheSecondsSuccess value: " + LrsAuthCacheSecondsSuccessStr, e);
					throw new ConfigurationSettingException(LrsAuthCacheSecondsSuccessSettingId, LrsAuthCacheSecondsSuccessStr, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// With the value "60" it returns 60 seconds, one minute. The help text relies on this to
		/// throttle repeated callback attempts after a failure.
		/// </summary>
		public virtual int LrsAuthCacheSecondsFailure
		{
			get 
			{
				String LrsAuthCacheSecondsFailureStr = InternalGetSettingById(LrsAuthCacheSecondsFailureSettingId, true);
				try 
				{
					return Int32.Parse(LrsAuthCacheSecondsFailureStr);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse LrsAuthCacheSecondsFailure value: " + LrsAuthCacheSecondsFailureStr, e);
					throw new ConfigurationSettingException(LrsAuthCacheSecondsFailureSettingId, LrsAuthCacheSecondsFailureStr, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Builds a fresh role array on each read and passes it, with "read-only" as the default
		/// role, to ParseAccounts. These four roles match the roles listed in the definition's help
		/// text, so the two lists must change together. The log message on failure leaves out the
		/// raw value, but the exception still carries it.
		/// </summary>
		public virtual ConfiguredAccount[] XapiBasicAccounts
		{
			get 
			{
				String val = InternalGetSettingById(XapiBasicAccountsSettingId, true);
				String[] roles = {"user", "root", "read-only", "write-only"};
				String defaultRole = "read-only";
				try 
				{
				
					return ConfiguredAccount.ParseAccounts(val, roles, defaultRole);
				
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse xAPIBasicAccounts value", e);
					throw new ConfigurationSettingException(XapiBasicAccountsSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Registers the auth-callback definitions. Unlike the group above, each passes its own
		/// setting id as the alias list. Each then assigns that same id in AllAliases by indexer
		/// right after Add, mapping it to the same definition Add stored. All four numeric ones are
		/// typed "int".
		/// </summary>
		private static void InitializeLrsAuthSettings()
		{
			SettingDefinition LrsAuthCallbackMaxCacheSize = new SettingDefinition(LrsAuthCallbackMaxCacheSizeSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "int", LrsAuthCallbackMaxCacheSizeSettingId, "500", null, false, "The number of cache entries at which to obliterate the auth callback cache to prevent excessive memory usage.");
			AllSettings.Add(LrsAuthCallbackMaxCacheSizeSettingId, LrsAuthCallbackMaxCacheSize);
			AllAliases.Add(LrsAuthCallbackMaxCacheSizeSettingId, LrsAuthCallbackMaxCacheSize);
			AllAliases[LrsAuthCallbackMaxCacheSizeSettingId] = LrsAuthCallbackMaxCacheSize;
			
			// Typed "secretString". The help text says a username:password@hostname form is
			// converted to basic authentication.
			SettingDefinition LrsAuthCallbackUrl = new SettingDefinition(LrsAuthCallbackUrlSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "secretString", LrsAuthCallbackUrlSettingId, "", null, false, "Call back URL that will provide basic auth authorization. Will convert username:password@hostname to basic authentication if provided.");
			AllSettings.Add(LrsAuthCallbackUrlSettingId, LrsAuthCallbackUrl);
			AllAliases.Add(LrsAuthCallbackUrlSettingId, LrsAuthCallbackUrl);
			AllAliases[LrsAuthCallbackUrlSettingId] = LrsAuthCallbackUrl;
			
			SettingDefinition LrsAuthCacheSecondsSuccess = new SettingDefinition(LrsAuthCacheSecondsSuccessSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "int", LrsAuthCacheSecondsSuccessSettingId, "1800", null, false, "The default amount of time to cache a successful LRS auth callback. Can be overridden via auth callback response for each individual request if necessary");
			AllSettings.Add(LrsAuthCacheSecondsSuccessSettingId, LrsAuthCacheSecondsSuccess);
			AllAliases.Add(LrsAuthCacheSecondsSuccessSettingId, LrsAuthCacheSecondsSuccess);
			AllAliases[LrsAuthCacheSecondsSuccessSettingId] = LrsAuthCacheSecondsSuccess;
			
			SettingDefinition LrsAuthCacheSecondsFailure = new SettingDefinition(LrsAuthCacheSecondsFailureSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "int", LrsAuthCacheSecondsFailureSettingId, "60", null, false, "The default amount of time to cache an unsuccessful LRS auth callback. This value acts as a timeout that will prevent multiple quick requests (eg, DoS) to the callback page should there be an issue connecting or getting a response.");
			AllSettings.Add(LrsAuthCacheSecondsFailureSettingId, LrsAuthCacheSecondsFailure);
			AllAliases.Add(LrsAuthCacheSecondsFailureSettingId, LrsAuthCacheSecondsFailure);
			AllAliases[LrsAuthCacheSecondsFailureSettingId] = LrsAuthCacheSecondsFailure;
			
			// Typed "accounts" with an empty value slot. The help text requires newline-separated
			// username:password:role entries and allows a bcrypt hash as the password. Its role
			// names must stay in step with the array in the XapiBasicAccounts getter.
			SettingDefinition XapiBasicAccounts = new SettingDefinition(XapiBasicAccountsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "accounts", "TinCanBasicAccounts,XapiBasicAccounts", "", null, false, "A set of xAPI accounts can be optionally specified. To use one of these accounts, the same username and password must be sent over HTTP basic auth to the xAPI endpoint. These should be separated by newlines, and must be of the form username:password:role. A bcrypt password hash may be used for the password portion. The roles are as follows:\n* user : typical, default permissions, allowing the account to assert any statement, and read only those statements they have asserted or play some role in\n* read-only : allowed to read all statements and state documents, but not write anything\n* write-only : allowed to write any statement or xAPI document, but not read anything\n* root : allowed to read and write any statement or xAPI document");
			AllSettings.Add(XapiBasicAccountsSettingId, XapiBasicAccounts);
			AllAliases.Add(XapiBasicAccountsSettingId, XapiBasicAccounts);
			AllAliases["TinCanBasicAccounts"] = XapiBasicAccounts;
			AllAliases["XapiBasicAccounts"] = XapiBasicAccounts;
		}
		
		
		
		/// <summary>
		/// This and the other String getters below return the raw value without conversion. Their
		/// catch blocks follow the same shape as the parsed getters.
		/// </summary>
		public virtual String ApiAlternateIdDelimiter
		{
			get 
			{
				String val = InternalGetSettingById(ApiAlternateIdDelimiterSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiAlternateIdDelimiter value: " + val, e);
					throw new ConfigurationSettingException(ApiAlternateIdDelimiterSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual String ApiRoot
		{
			get 
			{
				String val = InternalGetSettingById(ApiRootSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiRoot value: " + val, e);
					throw new ConfigurationSettingException(ApiRootSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual String NancyConsolePassword
		{
			get 
			{
				String val = InternalGetSettingById(NancyConsolePasswordSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse NancyConsolePassword value: " + val, e);
					throw new ConfigurationSettingException(NancyConsolePasswordSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual String ApiImportResultsPostBackUrl
		{
			get 
			{
				String val = InternalGetSettingById(ApiImportResultsPostBackUrlSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiImportResultsPostBackUrl value: " + val, e);
					throw new ConfigurationSettingException(ApiImportResultsPostBackUrlSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Parsed with Int32.Parse like the LRS numbers, so a negative value is accepted and a
		/// non-numeric value throws a wrapped exception.
		/// </summary>
		public virtual Int32 ApiPostbackProcessorSleepSeconds
		{
			get 
			{
				String val = InternalGetSettingById(ApiPostbackProcessorSleepSecondsSettingId, true);
				try 
				{
					return Int32.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiPostbackProcessorSleepSeconds value: " + val, e);
					throw new ConfigurationSettingException(ApiPostbackProcessorSleepSecondsSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		
		/// <summary>
		/// Same Int32 conversion and failure handling as the other numeric getters.
		/// </summary>
		public virtual Int32 ApiResultLimit
		{
			get 
			{
				String val = InternalGetSettingById(ApiResultLimitSettingId, true);
				try 
				{
					return Int32.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiResultLimit value: " + val, e);
					throw new ConfigurationSettingException(ApiResultLimitSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual Int32 ApiResultLimitSinceNotSpecified
		{
			get 
			{
				String val = InternalGetSettingById(ApiResultLimitSinceNotSpecifiedSettingId, true);
				try 
				{
					return Int32.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiResultLimitSinceNotSpecified value: " + val, e);
					throw new ConfigurationSettingException(ApiResultLimitSinceNotSpecifiedSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Boolean.Parse accepts "true" or "false" in any casing, with surrounding whitespace.
		/// Values such as "1" or "yes" throw and are wrapped like the numeric failures. The other
		/// Boolean getters below behave the same way.
		/// </summary>
		public virtual Boolean ApiDoNotCheckAuthentication
		{
			get 
			{
				String val = InternalGetSettingById(ApiDoNotCheckAuthenticationSettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiDoNotCheckAuthentication value: " + val, e);
					throw new ConfigurationSettingException(ApiDoNotCheckAuthenticationSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual Boolean ApiEnableV1
		{
			get 
			{
				String val = InternalGetSettingById(ApiEnableV1SettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiEnableV1 value: " + val, e);
					throw new ConfigurationSettingException(ApiEnableV1SettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual Boolean ApiEnableV2
		{
			get 
			{
				String val = InternalGetSettingById(ApiEnableV2SettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiEnableV2 value: " + val, e);
					throw new ConfigurationSettingException(ApiEnableV2SettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual Boolean ApiIndentJson
		{
			get 
			{
				String val = InternalGetSettingById(ApiIndentJsonSettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiIndentJson value: " + val, e);
					throw new ConfigurationSettingException(ApiIndentJsonSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Accepts only the role "root", which is also the default, so every account parsed from
		/// this value gets root.
		/// </summary>
		public virtual ConfiguredAccount[] ApiBasicSystemAccounts
		{
			get 
			{
				String val = InternalGetSettingById(ApiBasicSystemAccountsSettingId, true);
				String[] roles = {"root"};
				String defaultRole = "root";
				try 
				{
				
					return ConfiguredAccount.ParseAccounts(val, roles, defaultRole);
				
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiBasicSystemAccounts value", e);
					throw new ConfigurationSettingException(ApiBasicSystemAccountsSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Accepts only the role "tenant", which is also the default.
		/// </summary>
		public virtual ConfiguredAccount[] ApiBasicTenantAccounts
		{
			get 
			{
				String val = InternalGetSettingById(ApiBasicTenantAccountsSettingId, true);
				String[] roles = {"tenant"};
				String defaultRole = "tenant";
				try 
				{
				
					return ConfiguredAccount.ParseAccounts(val, roles, defaultRole);
				
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiBasicTenantAccounts value", e);
					throw new ConfigurationSettingException(ApiBasicTenantAccountsSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Returned as stored, like the other String getters.
		/// </summary>
		public virtual String ApiTokenSecret
		{
			get 
			{
				String val = InternalGetSettingById(ApiTokenSecretSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiTokenSecret value: " + val, e);
					throw new ConfigurationSettingException(ApiTokenSecretSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// A whole number of hours parsed with Int32.Parse, so fractional text such as "1.5"
		/// throws.
		/// </summary>
		public virtual Int32 ApiTokenPostbackValidHours
		{
			get 
			{
				String val = InternalGetSettingById(ApiTokenPostbackValidHoursSettingId, true);
				try 
				{
					return Int32.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiTokenPostbackValidHours value: " + val, e);
					throw new ConfigurationSettingException(ApiTokenPostbackValidHoursSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual Boolean ApiUseSignedLaunchLinks
		{
			get 
			{
				String val = InternalGetSettingById(ApiUseSignedLaunchLinksSettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiUseSignedLaunchLinks value: " + val, e);
					throw new ConfigurationSettingException(ApiUseSignedLaunchLinksSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual String ImportLinkLocation
		{
			get 
			{
				String val = InternalGetSettingById(ImportLinkLocationSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ImportLinkLocation value: " + val, e);
					throw new ConfigurationSettingException(ImportLinkLocationSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual String DefaultImportRedirectLocation
		{
			get 
			{
				String val = InternalGetSettingById(DefaultImportRedirectLocationSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse DefaultImportRedirectLocation value: " + val, e);
					throw new ConfigurationSettingException(DefaultImportRedirectLocationSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual String PackagePropertiesLocation
		{
			get 
			{
				String val = InternalGetSettingById(PackagePropertiesLocationSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse PackagePropertiesLocation value: " + val, e);
					throw new ConfigurationSettingException(PackagePropertiesLocationSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual Boolean ApiManifestImportIsSynchronous
		{
			get 
			{
				String val = InternalGetSettingById(ApiManifestImportIsSynchronousSettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiManifestImportIsSynchronous value: " + val, e);
					throw new ConfigurationSettingException(ApiManifestImportIsSynchronousSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual String ApiImportManifestValidationOnlyCourseId
		{
			get 
			{
				String val = InternalGetSettingById(ApiImportManifestValidationOnlyCourseIdSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiImportManifestValidationOnlyCourseId value: " + val, e);
					throw new ConfigurationSettingException(ApiImportManifestValidationOnlyCourseIdSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual String ApiConfigurationSystemTenantName
		{
			get 
			{
				String val = InternalGetSettingById(ApiConfigurationSystemTenantNameSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiConfigurationSystemTenantName value: " + val, e);
					throw new ConfigurationSettingException(ApiConfigurationSystemTenantNameSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual Boolean ApiPingCheckDatabase
		{
			get 
			{
				String val = InternalGetSettingById(ApiPingCheckDatabaseSettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiPingCheckDatabase value: " + val, e);
					throw new ConfigurationSettingException(ApiPingCheckDatabaseSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		public virtual Boolean ApiCourseDeleteAttemptDeleteFiles
		{
			get 
			{
				String val = InternalGetSettingById(ApiCourseDeleteAttemptDeleteFilesSettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiCourseDeleteAttemptDeleteFiles value: " + val, e);
					throw new ConfigurationSettingException(ApiCourseDeleteAttemptDeleteFilesSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// A whole number of seconds with the same Int32 parsing and wrapping as the other numeric
		/// getters.
		/// </summary>
		public virtual Int32 ApiMaxAuthTokenLifetimeSeconds
		{
			get 
			{
				String val = InternalGetSettingById(ApiMaxAuthTokenLifetimeSecondsSettingId, true);
				try 
				{
					return Int32.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiMaxAuthTokenLifetimeSeconds value: " + val, e);
					throw new ConfigurationSettingException(ApiMaxAuthTokenLifetimeSecondsSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Unlike the other getters, this one passes false to InternalGetSettingById. It also
		/// fetches every stored value for the id from UnderlyingStore, and ParseMergedJson combines
		/// the merge value with that list into one JObject. Both reads happen before the try, so
		/// only the merge step's failures are wrapped, and the exception carries mergeValue.
		/// </summary>
		public virtual JObject WebHookAuthConfiguration
		{
			get 
			{
				String mergeValue = InternalGetSettingById(WebHookAuthConfigurationSettingId, false);
				IList<SettingValueInfo>  allValues = UnderlyingStore.GetAll(WebHookAuthConfigurationSettingId);
				try 
				{
					return ParseMergedJson(mergeValue, allValues);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse WebHookAuthConfiguration value", e);
					throw new ConfigurationSettingException(WebHookAuthConfigurationSettingId, mergeValue, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Returned as stored. An empty or null value is passed through unchanged.
		/// </summary>
		public virtual String WebHookCustomUserAgent
		{
			get 
			{
				String val = InternalGetSettingById(WebHookCustomUserAgentSettingId, true);
				try 
				{
					return val;
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse WebHookCustomUserAgent value: " + val, e);
					throw new ConfigurationSettingException(WebHookCustomUserAgentSettingId, val, "The value is not valid", e);
				}
			}
		}
		
		/// <summary>
		/// Parsed with Boolean.Parse like the other Boolean getters.
		/// </summary>
		public virtual Boolean ApiAllowUnauthorizedPing
		{
			get 
			{
				String val = InternalGetSettingById(ApiAllowUnauthorizedPingSettingId, true);
				try 
				{
					return Boolean.Parse(val);
				} 
				catch ( Exception e ) 
				{
					Logger.Error("Could not parse ApiAllowUnauthorizedPing value: " + val, e);
					throw new ConfigurationSettingException(ApiAllowUnauthorizedPingSettingId, val, "The value is not valid", e);
				}
			}
		}
	}
}
