using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Manages a set of configuration values
    /// </summary>
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// ID for the IntegrationLayer group of settings
        /// </summary>
        public const string IntegrationLayerGroupId = "IntegrationLayer";

        /// <summary>
        /// ID for the LogicIntegrationAssemblyName setting.
        /// </summary>
        public const string LogicIntegrationAssemblyNameSettingId = "LogicIntegrationAssemblyName";

        /// <summary>
        /// ID for the LogicIntegrationClassName setting.
        /// </summary>
        public const string LogicIntegrationClassNameSettingId = "LogicIntegrationClassName";

        /// <summary>
        /// ID for the Xapi group of settings
        /// </summary>
        public const string XapiGroupId = "Xapi";

        /// <summary>
        /// ID for the xAPIEnabled setting.
        /// </summary>
        public const string XapiEnabledSettingId = "xAPIEnabled";

        /// <summary>
        /// ID for the xAPIRewriteStatementModifier setting.
        /// </summary>
        public const string XapiRewriteStatementModifierSettingId = "xAPIRewriteStatementModifier";

        /// <summary>
        /// ID for the xAPIRewriteStatementSchemeId setting.
        /// </summary>
        public const string XapiRewriteStatementSchemeIdSettingId = "xAPIRewriteStatementSchemeId";

        /// <summary>
        /// ID for the xAPIFacilitiesFactoryClassName setting.
        /// </summary>
        public const string XapiFacilitiesFactoryClassNameSettingId = "xAPIFacilitiesFactoryClassName";

        /// <summary>
        /// ID for the xAPIFacilitiesFactoryAssemblyName setting.
        /// </summary>
        public const string XapiFacilitiesFactoryAssemblyNameSettingId = "xAPIFacilitiesFactoryAssemblyName";

        /// <summary>
        /// ID for the xAPIMaxRequestSizeInBytes setting.
        /// </summary>
        public const string XapiMaxRequestSizeInBytesSettingId = "xAPIMaxRequestSizeInBytes";

        /// <summary>
        /// ID for the xAPIObjectStoreRepairs setting.
        /// </summary>
        public const string XapiObjectStoreRepairsSettingId = "xAPIObjectStoreRepairs";

        /// <summary>
        /// ID for the xAPIEnablePublicEndpoint setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiEnablePublicEndpointSettingId = "xAPIEnablePublicEndpoint";

        /// <summary>
        /// ID for the xAPILaunchTokenLifeInSeconds setting.
        /// </summary>
        public const string XapiLaunchTokenLifeInSecondsSettingId = "xAPILaunchTokenLifeInSeconds";

        /// <summary>
        /// ID for the xAPILaunchTokenUpdateLifeInSeconds setting.
        /// </summary>
        public const string XapiLaunchTokenUpdateLifeInSecondsSettingId = "xAPILaunchTokenUpdateLifeInSeconds";

        /// <summary>
        /// ID for the xAPILaunchTokenCleanupIntervalInSeconds setting.
        /// </summary>
        public const string XapiLaunchTokenCleanupIntervalInSecondsSettingId = "xAPILaunchTokenCleanupIntervalInSeconds";

        /// <summary>
        /// ID for the UsePlayerForTinCanLaunches setting.
        /// </summary>
        public const string UsePlayerForTinCanLaunchesSettingId = "UsePlayerForTinCanLaunches";

        /// <summary>
        /// ID for the Lrs group of settings
        /// </summary>
        public const string LrsGroupId = "Lrs";

        /// <summary>
        /// ID for the SystemHomepageUrl setting.
        /// </summary>
        public const string SystemHomepageUrlSettingId = "SystemHomepageUrl";

        /// <summary>
        /// ID for the xAPIFilesPath setting.
        /// </summary>
        public const string XapiFilesPathSettingId = "xAPIFilesPath";

        /// <summary>
        /// ID for the xAPILargeDocumentsPath setting.
        /// </summary>
        public const string XapiLargeDocumentsPathSettingId = "xAPILargeDocumentsPath";

        /// <summary>
        /// ID for the xAPILargeAttachmentsPath setting.
        /// </summary>
        public const string XapiLargeAttachmentsPathSettingId = "xAPILargeAttachmentsPath";

        /// <summary>
        /// ID for the TinCanRootAccount setting.
        /// </summary>
        public const string TinCanRootAccountSettingId = "TinCanRootAccount";

        /// <summary>
        /// ID for the HashContentFilesForActivityId setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string HashContentFilesForActivityIdSettingId = "HashContentFilesForActivityId";

        /// <summary>
        /// ID for the xAPIValidations setting.
        /// </summary>
        public const string XapiValidationsSettingId = "xAPIValidations";

        /// <summary>
        /// ID for the xAPIPostProcessContextParameters setting.
        /// </summary>
        public const string XapiPostProcessContextParametersSettingId = "xAPIPostProcessContextParameters";

        /// <summary>
        /// ID for the EnableExistingActivityIdParserWarnings setting.
        /// </summary>
        public const string EnableExistingActivityIdParserWarningsSettingId = "EnableExistingActivityIdParserWarnings";

        /// <summary>
        /// ID for the xAPIMaxSizeForDatabaseInBytes setting.
        /// </summary>
        public const string XapiMaxSizeForDatabaseInBytesSettingId = "xAPIMaxSizeForDatabaseInBytes";

        /// <summary>
        /// ID for the xAPIUrlPrefix setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string xAPIUrlPrefixSettingId = "xAPIUrlPrefix";

        /// <summary>
        /// ID for the xAPIUrl setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string xAPIUrlSettingId = "xAPIUrl";

        /// <summary>
        /// ID for the LrsAuth group of settings
        /// </summary>
        public const string LrsAuthGroupId = "LrsAuth";

        /// <summary>
        /// ID for the LrsAuthCallbackMaxCacheSize setting.
        /// </summary>
        public const string LrsAuthCallbackMaxCacheSizeSettingId = "LrsAuthCallbackMaxCacheSize";

        /// <summary>
        /// ID for the LrsAuthCallbackUrl setting.
        /// </summary>
        public const string LrsAuthCallbackUrlSettingId = "LrsAuthCallbackUrl";

        /// <summary>
        /// ID for the LrsAuthCacheSecondsSuccess setting.
        /// </summary>
        public const string LrsAuthCacheSecondsSuccessSettingId = "LrsAuthCacheSecondsSuccess";

        /// <summary>
        /// ID for the LrsAuthCacheSecondsFailure setting.
        /// </summary>
        public const string LrsAuthCacheSecondsFailureSettingId = "LrsAuthCacheSecondsFailure";

        /// <summary>
        /// ID for the xAPIBasicAccounts setting.
        /// </summary>
        public const string XapiBasicAccountsSettingId = "xAPIBasicAccounts";

        /// <summary>
        /// ID for the Api group of settings
        /// </summary>
        public const string ApiGroupId = "Api";

        /// <summary>
        /// ID for the ApiAlternateIdDelimiter setting.
        /// </summary>
        public const string ApiAlternateIdDelimiterSettingId = "ApiAlternateIdDelimiter";

        /// <summary>
        /// ID for the ApiRoot setting.
        /// </summary>
        public const string ApiRootSettingId = "ApiRoot";

        /// <summary>
        /// ID for the NancyConsolePassword setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string NancyConsolePasswordSettingId = "NancyConsolePassword";

        /// <summary>
        /// ID for the ApiImportResultsPostBackUrl setting.
        /// </summary>
        public const string ApiImportResultsPostBackUrlSettingId = "ApiImportResultsPostBackUrl";

        /// <summary>
        /// ID for the ApiPostbackProcessorSleepSeconds setting.
        /// </summary>
        public const string ApiPostbackProcessorSleepSecondsSettingId = "ApiPostbackProcessorSleepSeconds";

        /// <summary>
        /// ID for the ApiResultLimit setting.
        /// </summary>
        public const string ApiResultLimitSettingId = "ApiResultLimit";

        /// <summary>
        /// ID for the ApiResultLimitSinceNotSpecified setting.
        /// </summary>
        public const string ApiResultLimitSinceNotSpecifiedSettingId = "ApiResultLimitSinceNotSpecified";

        /// <summary>
        /// ID for the ApiDoNotCheckAuthentication setting.
        /// </summary>
        public const string ApiDoNotCheckAuthenticationSettingId = "ApiDoNotCheckAuthentication";

        /// <summary>
        /// ID for the ApiEnableV1 setting.
        /// </summary>
        public const string ApiEnableV1SettingId = "ApiEnableV1";

        /// <summary>
        /// ID for the ApiEnableV2 setting.
        /// </summary>
        public const string ApiEnableV2SettingId = "ApiEnableV2";

        /// <summary>
        /// ID for the ApiIndentJson setting.
        /// </summary>
        public const string ApiIndentJsonSettingId = "ApiIndentJson";

        /// <summary>
        /// ID for the ApiBasicSystemAccounts setting.
        /// </summary>
        public const string ApiBasicSystemAccountsSettingId = "ApiBasicSystemAccounts";

        /// <summary>
        /// ID for the ApiBasicTenantAccounts setting.
        /// </summary>
        public const string ApiBasicTenantAccountsSettingId = "ApiBasicTenantAccounts";

        /// <summary>
        /// ID for the ApiTokenSecret setting.
        /// </summary>
        public const string ApiTokenSecretSettingId = "ApiTokenSecret";

        /// <summary>
        /// ID for the ApiTokenPostbackValidHours setting.
        /// </summary>
        public const string ApiTokenPostbackValidHoursSettingId = "ApiTokenPostbackValidHours";

        /// <summary>
        /// ID for the ApiUseSignedLaunchLinks setting.
        /// </summary>
        public const string ApiUseSignedLaunchLinksSettingId = "ApiUseSignedLaunchLinks";

        /// <summary>
        /// ID for the ImportLinkLocation setting.
        /// </summary>
        public const string ImportLinkLocationSettingId = "ImportLinkLocation";

        /// <summary>
        /// ID for the DefaultImportRedirectLocation setting.
        /// </summary>
        public const string DefaultImportRedirectLocationSettingId = "DefaultImportRedirectLocation";

        /// <summary>
        /// ID for the PackagePropertiesLocation setting.
        /// </summary>
        public const string PackagePropertiesLocationSettingId = "PackagePropertiesLocation";

        /// <summary>
        /// ID for the ApiManifestImportIsSynchronous setting.
        /// </summary>
        public const string ApiManifestImportIsSynchronousSettingId = "ApiManifestImportIsSynchronous";

        /// <summary>
        /// ID for the ApiImportManifestValidationOnlyCourseId setting.
        /// </summary>
        public const string ApiImportManifestValidationOnlyCourseIdSettingId = "ApiImportManifestValidationOnlyCourseId";

        /// <summary>
        /// ID for the ApiConfigurationSystemTenantName setting.
        /// </summary>
        public const string ApiConfigurationSystemTenantNameSettingId = "ApiConfigurationSystemTenantName";

        /// <summary>
        /// ID for the ApiPingCheckDatabase setting.
        /// </summary>
        public const string ApiPingCheckDatabaseSettingId = "ApiPingCheckDatabase";

        /// <summary>
        /// ID for the ApiCourseDeleteAttemptDeleteFiles setting.
        /// </summary>
        public const string ApiCourseDeleteAttemptDeleteFilesSettingId = "ApiCourseDeleteAttemptDeleteFiles";

        /// <summary>
        /// ID for the ApiMaxAuthTokenLifetimeSeconds setting.
        /// </summary>
        public const string ApiMaxAuthTokenLifetimeSecondsSettingId = "ApiMaxAuthTokenLifetimeSeconds";

        /// <summary>
        /// ID for the WebHookAuthConfiguration setting.
        /// </summary>
        public const string WebHookAuthConfigurationSettingId = "WebHookAuthConfiguration";

        /// <summary>
        /// ID for the WebHookCustomUserAgent setting.
        /// </summary>
        public const string WebHookCustomUserAgentSettingId = "WebHookCustomUserAgent";

        /// <summary>
        /// ID for the ApiAllowUnauthorizedPing setting.
        /// </summary>
        public const string ApiAllowUnauthorizedPingSettingId = "ApiAllowUnauthorizedPing";

        /// <summary>
        /// ID for the CORS group of settings
        /// </summary>
        public const string CORSGroupId = "CORS";

        /// <summary>
        /// ID for the CORSOriginDomainWhitelist setting.
        /// </summary>
        public const string CORSOriginDomainWhitelistSettingId = "CORSOriginDomainWhitelist";

        /// <summary>
        /// ID for the CORSAllowCredentials setting.
        /// </summary>
        public const string CORSAllowCredentialsSettingId = "CORSAllowCredentials";

        /// <summary>
        /// ID for the CORSAdditionalAllowedHeaders setting.
        /// </summary>
        public const string CORSAdditionalAllowedHeadersSettingId = "CORSAdditionalAllowedHeaders";

        /// <summary>
        /// ID for the ApiRollup group of settings
        /// </summary>
        public const string ApiRollupGroupId = "ApiRollup";

        /// <summary>
        /// ID for the ApiRollupRegistrationPostBackUrl setting.
        /// </summary>
        public const string ApiRollupRegistrationPostBackUrlSettingId = "ApiRollupRegistrationPostBackUrl";

        /// <summary>
        /// ID for the ApiRollupRegistrationSynchronous setting.
        /// </summary>
        public const string ApiRollupRegistrationSynchronousSettingId = "ApiRollupRegistrationSynchronous";

        /// <summary>
        /// ID for the ApiRollupRegistrationAuthType setting.
        /// </summary>
        public const string ApiRollupRegistrationAuthTypeSettingId = "ApiRollupRegistrationAuthType";

        /// <summary>
        /// ID for the ApiRollupRegistrationAuthUser setting.
        /// </summary>
        public const string ApiRollupRegistrationAuthUserSettingId = "ApiRollupRegistrationAuthUser";

        /// <summary>
        /// ID for the ApiRollupRegistrationAuthPassword setting.
        /// </summary>
        public const string ApiRollupRegistrationAuthPasswordSettingId = "ApiRollupRegistrationAuthPassword";

        /// <summary>
        /// ID for the ApiRollupRegistrationFormat setting.
        /// </summary>
        public const string ApiRollupRegistrationFormatSettingId = "ApiRollupRegistrationFormat";

        /// <summary>
        /// ID for the ApiPostbackTimeoutSeconds setting.
        /// </summary>
        public const string ApiPostbackTimeoutSecondsSettingId = "ApiPostbackTimeoutSeconds";

        /// <summary>
        /// ID for the ApiPostbackDataModelVersion setting.
        /// </summary>
        public const string ApiPostbackDataModelVersionSettingId = "ApiPostbackDataModelVersion";

        /// <summary>
        /// ID for the ApiRollupRegistrationDuringSession setting.
        /// </summary>
        public const string ApiRollupRegistrationDuringSessionSettingId = "ApiRollupRegistrationDuringSession";

        /// <summary>
        /// ID for the Database group of settings
        /// </summary>
        public const string DatabaseGroupId = "Database";

        /// <summary>
        /// ID for the SystemDatabaseEnabled setting.
        /// </summary>
        public const string SystemDatabaseEnabledSettingId = "SystemDatabaseEnabled";

        /// <summary>
        /// ID for the UseSystemDatabaseForTenantSettings setting.
        /// </summary>
        public const string UseSystemDatabaseForTenantSettingsSettingId = "UseSystemDatabaseForTenantSettings";

        /// <summary>
        /// ID for the SystemDatabaseConnectionString setting.
        /// </summary>
        public const string SystemDatabaseConnectionStringSettingId = "SystemDatabaseConnectionString";

        /// <summary>
        /// ID for the DatabaseSchema setting.
        /// </summary>
        public const string DatabaseSchemaSettingId = "DatabaseSchema";

        /// <summary>
        /// ID for the TenantDatabaseConnectionString setting.
        /// </summary>
        public const string TenantDatabaseConnectionStringSettingId = "TenantDatabaseConnectionString";

        /// <summary>
        /// ID for the TenantDatabaseReadReplicaConnectionString setting.
        /// </summary>
        public const string TenantDatabaseReadReplicaConnectionStringSettingId =
            "TenantDatabaseReadReplicaConnectionString";

        /// <summary>
        /// ID for the ReadReplicaMaximumExpectedLagMS setting.
        /// </summary>
        public const string ReadReplicaMaximumExpectedLagMSSettingId = "ReadReplicaMaximumExpectedLagMS";

        /// <summary>
        /// ID for the DataPersistenceEngine setting.
        /// </summary>
        public const string DataPersistenceEngineSettingId = "DataPersistenceEngine";

        /// <summary>
        /// ID for the DatabaseTimeoutSeconds setting.
        /// </summary>
        public const string DatabaseTimeoutSecondsSettingId = "DatabaseTimeoutSeconds";

        /// <summary>
        /// ID for the DatabaseRetryCount setting.
        /// </summary>
        public const string DatabaseRetryCountSettingId = "DatabaseRetryCount";

        /// <summary>
        /// ID for the DataHelperAssemblyName setting.
        /// </summary>
        public const string DataHelperAssemblyNameSettingId = "DataHelperAssemblyName";

        /// <summary>
        /// ID for the DataHelperClassName setting.
        /// </summary>
        public const string DataHelperClassNameSettingId = "DataHelperClassName";

        /// <summary>
        /// ID for the DataPersistenceAssemblyName setting.
        /// </summary>
        public const string DataPersistenceAssemblyNameSettingId = "DataPersistenceAssemblyName";

        /// <summary>
        /// ID for the DataPersistencePersistClassName setting.
        /// </summary>
        public const string DataPersistencePersistClassNameSettingId = "DataPersistencePersistClassName";

        /// <summary>
        /// ID for the DataPersistenceRetrieveClassName setting.
        /// </summary>
        public const string DataPersistenceRetrieveClassNameSettingId = "DataPersistenceRetrieveClassName";

        /// <summary>
        /// ID for the MaxPersistableStringLength setting.
        /// </summary>
        public const string MaxPersistableStringLengthSettingId = "MaxPersistableStringLength";

        /// <summary>
        /// ID for the TenantIdLength setting.
        /// </summary>
        public const string TenantIdLengthSettingId = "TenantIdLength";

        /// <summary>
        /// ID for the UseGuidAsObjectId setting.
        /// </summary>
        public const string UseGuidAsObjectIdSettingId = "UseGuidAsObjectId";

        /// <summary>
        /// ID for the TableNameMapping setting.
        /// </summary>
        public const string TableNameMappingSettingId = "TableNameMapping";

        /// <summary>
        /// ID for the StoreRuntimeDataAsLob setting.
        /// </summary>
        public const string StoreRuntimeDataAsLobSettingId = "StoreRuntimeDataAsLob";

        /// <summary>
        /// ID for the UseNativePostgreSqlUpserts setting.
        /// </summary>
        public const string UseNativePostgreSqlUpsertsSettingId = "UseNativePostgreSqlUpserts";

        /// <summary>
        /// ID for the ServerTimeSynchronizationThreshold setting.
        /// </summary>
        public const string ServerTimeSynchronizationThresholdSettingId = "ServerTimeSynchronizationThreshold";

        /// <summary>
        /// ID for the Upsert group of settings
        /// </summary>
        public const string UpsertGroupId = "Upsert";

        /// <summary>
        /// ID for the MaxRowsPerDatabaseUpsert setting.
        /// </summary>
        public const string MaxRowsPerDatabaseUpsertSettingId = "MaxRowsPerDatabaseUpsert";

        /// <summary>
        /// ID for the MaxUpsertSizeInBytes setting.
        /// </summary>
        public const string MaxUpsertSizeInBytesSettingId = "MaxUpsertSizeInBytes";

        /// <summary>
        /// ID for the UpsertSizeOverheadPercent setting.
        /// </summary>
        public const string UpsertSizeOverheadPercentSettingId = "UpsertSizeOverheadPercent";

        /// <summary>
        /// ID for the MaxParametersPerDatabaseUpsert setting.
        /// </summary>
        public const string MaxParametersPerDatabaseUpsertSettingId = "MaxParametersPerDatabaseUpsert";

        /// <summary>
        /// ID for the AttemptInsertBeforeUpsert setting.
        /// </summary>
        public const string AttemptInsertBeforeUpsertSettingId = "AttemptInsertBeforeUpsert";

        /// <summary>
        /// ID for the Jdbc group of settings
        /// </summary>
        public const string JdbcGroupId = "Jdbc";

        /// <summary>
        /// ID for the DatabaseJdbcClass setting.
        /// </summary>
        public const string DatabaseJdbcClassSettingId = "DatabaseJdbcClass";

        /// <summary>
        /// ID for the DatabaseUserName setting.
        /// </summary>
        public const string DatabaseUserNameSettingId = "DatabaseUserName";

        /// <summary>
        /// ID for the DatabasePassword setting.
        /// </summary>
        public const string DatabasePasswordSettingId = "DatabasePassword";

        /// <summary>
        /// ID for the DatabaseUsePooling setting.
        /// </summary>
        public const string DatabaseUsePoolingSettingId = "DatabaseUsePooling";

        /// <summary>
        /// ID for the DatabasePoolingMaxActive setting.
        /// </summary>
        public const string DatabasePoolingMaxActiveSettingId = "DatabasePoolingMaxActive";

        /// <summary>
        /// ID for the DatabasePoolingMaxIdle setting.
        /// </summary>
        public const string DatabasePoolingMaxIdleSettingId = "DatabasePoolingMaxIdle";

        /// <summary>
        /// ID for the DatabasePoolingMinEvictableIdleTimeMillis setting.
        /// </summary>
        public const string DatabasePoolingMinEvictableIdleTimeMillisSettingId =
            "DatabasePoolingMinEvictableIdleTimeMillis";

        /// <summary>
        /// ID for the DatabasePoolingTimeBetweenEvictionRunsMillis setting.
        /// </summary>
        public const string DatabasePoolingTimeBetweenEvictionRunsMillisSettingId =
            "DatabasePoolingTimeBetweenEvictionRunsMillis";

        /// <summary>
        /// ID for the OracleBytesPerCharacter setting.
        /// </summary>
        public const string OracleBytesPerCharacterSettingId = "OracleBytesPerCharacter";

        /// <summary>
        /// ID for the DatabaseUseReadOnly setting.
        /// </summary>
        public const string DatabaseUseReadOnlySettingId = "DatabaseUseReadOnly";

        /// <summary>
        /// ID for the JdbcConnectionProvider setting.
        /// </summary>
        public const string JdbcConnectionProviderSettingId = "JdbcConnectionProvider";

        /// <summary>
        /// ID for the Tenancy group of settings
        /// </summary>
        public const string TenancyGroupId = "Tenancy";

        /// <summary>
        /// ID for the TenancyEnabled setting.
        /// </summary>
        public const string TenancyEnabledSettingId = "TenancyEnabled";

        /// <summary>
        /// ID for the AllowedTenantNames setting.
        /// </summary>
        public const string AllowedTenantNamesSettingId = "AllowedTenantNames";

        /// <summary>
        /// ID for the TenantSettingSyntaxEnabled setting.
        /// </summary>
        public const string TenantSettingSyntaxEnabledSettingId = "TenantSettingSyntaxEnabled";

        /// <summary>
        /// ID for the AllowedTenantNameRegex setting.
        /// </summary>
        public const string AllowedTenantNameRegexSettingId = "AllowedTenantNameRegex";

        /// <summary>
        /// ID for the ProxiedRequests group of settings
        /// </summary>
        public const string ProxiedRequestsGroupId = "ProxiedRequests";

        /// <summary>
        /// ID for the ForwardedHost setting.
        /// </summary>
        public const string ForwardedHostSettingId = "ForwardedHost";

        /// <summary>
        /// ID for the ForwardedProtocol setting.
        /// </summary>
        public const string ForwardedProtocolSettingId = "ForwardedProtocol";

        /// <summary>
        /// ID for the Encryption group of settings
        /// </summary>
        public const string EncryptionGroupId = "Encryption";

        /// <summary>
        /// ID for the EnableExternalIdEncryption setting.
        /// </summary>
        public const string EnableExternalIdEncryptionSettingId = "EnableExternalIdEncryption";

        /// <summary>
        /// ID for the EncryptionPassword setting.
        /// </summary>
        public const string EncryptionPasswordSettingId = "EncryptionPassword";

        /// <summary>
        /// ID for the PreviousEncryptionPassword setting.
        /// </summary>
        [Obsolete(
            "This setting is no longer used, and will be removed in the future. Use PreviousEncryptor to rotate encryption strategies with your new password.")]
        public const string PreviousEncryptionPasswordSettingId = "PreviousEncryptionPassword";

        /// <summary>
        /// ID for the Encryptor setting.
        /// </summary>
        public const string EncryptorSettingId = "Encryptor";

        /// <summary>
        /// ID for the PreviousEncryptor setting.
        /// </summary>
        public const string PreviousEncryptorSettingId = "PreviousEncryptor";

        /// <summary>
        /// ID for the ConfigurationEncryptionExceptions setting.
        /// </summary>
        public const string ConfigurationEncryptionExceptionsSettingId = "ConfigurationEncryptionExceptions";

        /// <summary>
        /// ID for the EncryptConfigurationSettings setting.
        /// </summary>
        public const string EncryptConfigurationSettingsSettingId = "EncryptConfigurationSettings";

        /// <summary>
        /// ID for the EncryptStatementForwardingPassword setting.
        /// </summary>
        public const string EncryptStatementForwardingPasswordSettingId = "EncryptStatementForwardingPassword";

        /// <summary>
        /// ID for the HashAccountPasswords setting.
        /// </summary>
        public const string HashAccountPasswordsSettingId = "HashAccountPasswords";

        /// <summary>
        /// ID for the ExternalIdSerialization group of settings
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string ExternalIdSerializationGroupId = "ExternalIdSerialization";

        /// <summary>
        /// ID for the AiccSessionIdExternalConfigExclusions setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string AiccSessionIdExternalConfigExclusionsSettingId = "AiccSessionIdExternalConfigExclusions";

        /// <summary>
        /// ID for the AbbreviatedExternalIdSerializationEnabled setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string AbbreviatedExternalIdSerializationEnabledSettingId =
            "AbbreviatedExternalIdSerializationEnabled";

        /// <summary>
        /// ID for the Misc group of settings
        /// </summary>
        public const string MiscGroupId = "Misc";

        /// <summary>
        /// ID for the Plugins setting.
        /// </summary>
        public const string PluginsSettingId = "Plugins";

        /// <summary>
        /// ID for the GenerateTinCanLaunchStatements setting.
        /// </summary>
        public const string GenerateTinCanLaunchStatementsSettingId = "GenerateTinCanLaunchStatements";

        /// <summary>
        /// ID for the TinCanInteractionsEnabled setting.
        /// </summary>
        public const string TinCanInteractionsEnabledSettingId = "TinCanInteractionsEnabled";

        /// <summary>
        /// ID for the UseStatementTimestampInRegistrationUpdates setting.
        /// </summary>
        public const string UseStatementTimestampInRegistrationUpdatesSettingId =
            "UseStatementTimestampInRegistrationUpdates";

        /// <summary>
        /// ID for the GeneratedKeyLength setting.
        /// </summary>
        public const string GeneratedKeyLengthSettingId = "GeneratedKeyLength";

        /// <summary>
        /// ID for the ValidateManifestsUsingXsd setting.
        /// </summary>
        public const string ValidateManifestsUsingXsdSettingId = "ValidateManifestsUsingXsd";

        /// <summary>
        /// ID for the SSPEnabled setting.
        /// </summary>
        public const string SSPEnabledSettingId = "SSPEnabled";

        /// <summary>
        /// ID for the SSPSizeAllocation setting.
        /// </summary>
        public const string SSPSizeAllocationSettingId = "SSPSizeAllocation";

        /// <summary>
        /// ID for the DefaultCommCommitFrequency setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string DefaultCommCommitFrequencySettingId = "DefaultCommCommitFrequency";

        /// <summary>
        /// ID for the CyririoEngineUrl setting.
        /// </summary>
        public const string CyririoEngineUrlSettingId = "CyririoEngineUrl";

        /// <summary>
        /// ID for the CyririoEngineScriptsUrl setting.
        /// </summary>
        public const string CyririoEngineScriptsUrlSettingId = "CyririoEngineScriptsUrl";

        /// <summary>
        /// ID for the WebPathToContentRoot setting.
        /// </summary>
        public const string WebPathToContentRootSettingId = "WebPathToContentRoot";

        /// <summary>
        /// ID for the WebPathToContentRootHistory setting.
        /// </summary>
        public const string WebPathToContentRootHistorySettingId = "WebPathToContentRootHistory";

        /// <summary>
        /// ID for the ContentAuthCookieFactory setting.
        /// </summary>
        public const string ContentAuthCookieFactorySettingId = "ContentAuthCookieFactory";

        /// <summary>
        /// ID for the JavaScriptLoggerAccount setting.
        /// </summary>
        public const string JavaScriptLoggerAccountSettingId = "JavaScriptLoggerAccount";

        /// <summary>
        /// ID for the UseCompressedJavascript setting.
        /// </summary>
        public const string UseCompressedJavascriptSettingId = "UseCompressedJavascript";

        /// <summary>
        /// ID for the FuzzEngineVersion setting.
        /// </summary>
        public const string FuzzEngineVersionSettingId = "FuzzEngineVersion";

        /// <summary>
        /// ID for the UserCountReportEnabled setting.
        /// </summary>
        public const string UserCountReportEnabledSettingId = "UserCountReportEnabled";

        /// <summary>
        /// ID for the UserCountReportDaysBetweenReports setting.
        /// </summary>
        public const string UserCountReportDaysBetweenReportsSettingId = "UserCountReportDaysBetweenReports";

        /// <summary>
        /// ID for the UserCountReportCustomerId setting.
        /// </summary>
        public const string UserCountReportCustomerIdSettingId = "UserCountReportCustomerId";

        /// <summary>
        /// ID for the UserCountReportTargetUrl setting.
        /// </summary>
        public const string UserCountReportTargetUrlSettingId = "UserCountReportTargetUrl";

        /// <summary>
        /// ID for the UserCountReportMaxOffsetMS setting.
        /// </summary>
        public const string UserCountReportMaxOffsetMSSettingId = "UserCountReportMaxOffsetMS";

        /// <summary>
        /// ID for the UserCountReportContractPeriodEndDate setting.
        /// </summary>
        public const string UserCountReportContractPeriodEndDateSettingId = "UserCountReportContractPeriodEndDate";

        /// <summary>
        /// ID for the UserCountReportLookBackDays setting.
        /// </summary>
        public const string UserCountReportLookBackDaysSettingId = "UserCountReportLookBackDays";

        /// <summary>
        /// ID for the SimpleQueueRetryInitialDelaySeconds setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string SimpleQueueRetryInitialDelaySecondsSettingId = "SimpleQueueRetryInitialDelaySeconds";

        /// <summary>
        /// ID for the SimpleQueueMaxTries setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string SimpleQueueMaxTriesSettingId = "SimpleQueueMaxTries";

        /// <summary>
        /// ID for the ApiPostbackProcessorMaxBatchSize setting.
        /// </summary>
        public const string ApiPostbackProcessorMaxBatchSizeSettingId = "ApiPostbackProcessorMaxBatchSize";

        /// <summary>
        /// ID for the FilePathToContentRoot setting.
        /// </summary>
        public const string FilePathToContentRootSettingId = "FilePathToContentRoot";

        /// <summary>
        /// ID for the FilePathToUploadedZippedPackage setting.
        /// </summary>
        public const string FilePathToUploadedZippedPackageSettingId = "FilePathToUploadedZippedPackage";

        /// <summary>
        /// ID for the StorePlayerDebugLogsInFileStoreOnExit setting.
        /// </summary>
        public const string StorePlayerDebugLogsInFileStoreOnExitSettingId = "StorePlayerDebugLogsInFileStoreOnExit";

        /// <summary>
        /// ID for the PlayerDebugLogsStorageLocation setting.
        /// </summary>
        public const string PlayerDebugLogsStorageLocationSettingId = "PlayerDebugLogsStorageLocation";

        /// <summary>
        /// ID for the RedirectOnExitUrl setting.
        /// </summary>
        public const string RedirectOnExitUrlSettingId = "RedirectOnExitUrl";

        /// <summary>
        /// ID for the UseModernPlayer setting.
        /// </summary>
        public const string UseModernPlayerSettingId = "UseModernPlayer";

        /// <summary>
        /// ID for the DefaultModernPlayerTheme setting.
        /// </summary>
        public const string DefaultModernPlayerThemeSettingId = "DefaultModernPlayerTheme";

        /// <summary>
        /// ID for the RedactLogs setting.
        /// </summary>
        public const string RedactLogsSettingId = "RedactLogs";

        /// <summary>
        /// ID for the SQLDebugLogMinimumExecutionMS setting.
        /// </summary>
        [Obsolete("This setting currently has no effect.")]
        public const string SQLDebugLogMinimumExecutionMSSettingId = "SQLDebugLogMinimumExecutionMS";

        /// <summary>
        /// ID for the SQLLogDBTotals setting.
        /// </summary>
        public const string SQLLogDBTotalsSettingId = "SQLLogDBTotals";

        /// <summary>
        /// ID for the SQLDBTotalsHeader setting.
        /// </summary>
        public const string SQLDBTotalsHeaderSettingId = "SQLDBTotalsHeader";

        /// <summary>
        /// ID for the RedactedItems setting.
        /// </summary>
        public const string RedactedItemsSettingId = "RedactedItems";

        /// <summary>
        /// ID for the UnRedactedColumns setting.
        /// </summary>
        public const string UnRedactedColumnsSettingId = "UnRedactedColumns";

        /// <summary>
        /// ID for the RedactedTables setting.
        /// </summary>
        public const string RedactedTablesSettingId = "RedactedTables";

        /// <summary>
        /// ID for the RTLCultureCodes setting.
        /// </summary>
        public const string RTLCultureCodesSettingId = "RTLCultureCodes";

        /// <summary>
        /// ID for the WhenToRestartRegistration setting.
        /// </summary>
        public const string WhenToRestartRegistrationSettingId = "WhenToRestartRegistration";

        /// <summary>
        /// ID for the AssignLatestVersionInsteadOfRestartRegistration setting.
        /// </summary>
        public const string AssignLatestVersionInsteadOfRestartRegistrationSettingId =
            "AssignLatestVersionInsteadOfRestartRegistration";

        /// <summary>
        /// ID for the AllowedRequests setting.
        /// </summary>
        public const string AllowedRequestsSettingId = "AllowedRequests";

        /// <summary>
        /// ID for the AiccSessionPerLaunch setting.
        /// </summary>
        public const string AiccSessionPerLaunchSettingId = "AiccSessionPerLaunch";

        /// <summary>
        /// ID for the UpdateRunTimeDataLockExpireSeconds setting.
        /// </summary>
        public const string UpdateRunTimeDataLockExpireSecondsSettingId = "UpdateRunTimeDataLockExpireSeconds";

        /// <summary>
        /// ID for the UpdateRunTimeDataLockWaitSeconds setting.
        /// </summary>
        public const string UpdateRunTimeDataLockWaitSecondsSettingId = "UpdateRunTimeDataLockWaitSeconds";

        /// <summary>
        /// ID for the ManifestDirPathAcceptedRegex setting.
        /// </summary>
        public const string ManifestDirPathAcceptedRegexSettingId = "ManifestDirPathAcceptedRegex";

        /// <summary>
        /// ID for the Cmi5EntitlementKeyAlternate setting.
        /// </summary>
        public const string Cmi5EntitlementKeyAlternateSettingId = "Cmi5EntitlementKeyAlternate";

        /// <summary>
        /// ID for the EnableRecordingMetrics setting.
        /// </summary>
        [Obsolete("This setting currently has no effect.")]
        public const string EnableRecordingMetricsSettingId = "EnableRecordingMetrics";

        /// <summary>
        /// ID for the IsPackageVersioningEnabled setting.
        /// </summary>
        public const string IsPackageVersioningEnabledSettingId = "IsPackageVersioningEnabled";

        /// <summary>
        /// ID for the CreateRegistrationIfNeeded setting.
        /// </summary>
        public const string CreateRegistrationIfNeededSettingId = "CreateRegistrationIfNeeded";

        /// <summary>
        /// ID for the ConfigurationCache group of settings
        /// </summary>
        public const string ConfigurationCacheGroupId = "ConfigurationCache";

        /// <summary>
        /// ID for the ConfigurationCacheMaxEntries setting.
        /// </summary>
        public const string ConfigurationCacheMaxEntriesSettingId = "ConfigurationCacheMaxEntries";

        /// <summary>
        /// ID for the ConfigurationCacheSeconds setting.
        /// </summary>
        public const string ConfigurationCacheSecondsSettingId = "ConfigurationCacheSeconds";

        /// <summary>
        /// ID for the Offline group of settings
        /// </summary>
        public const string OfflineGroupId = "Offline";

        /// <summary>
        /// ID for the OfflineContentPathAcceptedRegex setting.
        /// </summary>
        public const string OfflineContentPathAcceptedRegexSettingId = "OfflineContentPathAcceptedRegex";

        /// <summary>
        /// ID for the OfflinePathToContentRoot setting.
        /// </summary>
        public const string OfflinePathToContentRootSettingId = "OfflinePathToContentRoot";

        /// <summary>
        /// ID for the OfflineZipOutputLocation setting.
        /// </summary>
        public const string OfflineZipOutputLocationSettingId = "OfflineZipOutputLocation";

        /// <summary>
        /// ID for the FilePathToEngineRoot setting.
        /// </summary>
        public const string FilePathToEngineRootSettingId = "FilePathToEngineRoot";

        /// <summary>
        /// ID for the OfflineExporterFileTypeExclusions setting.
        /// </summary>
        public const string OfflineExporterFileTypeExclusionsSettingId = "OfflineExporterFileTypeExclusions";

        /// <summary>
        /// ID for the ConcurrentLaunch group of settings
        /// </summary>
        public const string ConcurrentLaunchGroupId = "ConcurrentLaunch";

        /// <summary>
        /// ID for the ConcurrentLaunchDetectionEnabled setting.
        /// </summary>
        public const string ConcurrentLaunchDetectionEnabledSettingId = "ConcurrentLaunchDetectionEnabled";

        /// <summary>
        /// ID for the ConcurrentLaunchDetectionHistoryRows setting.
        /// </summary>
        public const string ConcurrentLaunchDetectionHistoryRowsSettingId = "ConcurrentLaunchDetectionHistoryRows";

        /// <summary>
        /// ID for the ForceExitConcurrentLaunches setting.
        /// </summary>
        public const string ForceExitConcurrentLaunchesSettingId = "ForceExitConcurrentLaunches";

        /// <summary>
        /// ID for the LaunchHistoryExpiration group of settings
        /// </summary>
        public const string LaunchHistoryExpirationGroupId = "LaunchHistoryExpiration";

        /// <summary>
        /// ID for the ShouldExpireLaunchHistory setting.
        /// </summary>
        public const string ShouldExpireLaunchHistorySettingId = "ShouldExpireLaunchHistory";

        /// <summary>
        /// ID for the ExpireLaunchHistoryAfterDays setting.
        /// </summary>
        public const string ExpireLaunchHistoryAfterDaysSettingId = "ExpireLaunchHistoryAfterDays";

        /// <summary>
        /// ID for the xApiStatementPipe group of settings
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string xApiStatementPipeGroupId = "xApiStatementPipe";

        /// <summary>
        /// ID for the xAPIStatementPipeEnabled setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeEnabledSettingId = "xAPIStatementPipeEnabled";

        /// <summary>
        /// ID for the xAPIStatementPipeSleepTimeMilliseconds setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeSleepTimeMillisecondsSettingId = "xAPIStatementPipeSleepTimeMilliseconds";

        /// <summary>
        /// ID for the xAPIStatementPipeCooldownMilliseconds setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeCooldownMillisecondsSettingId = "xAPIStatementPipeCooldownMilliseconds";

        /// <summary>
        /// ID for the xAPIStatementPipeMaxBackoffHours setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeMaxBackoffHoursSettingId = "xAPIStatementPipeMaxBackoffHours";

        /// <summary>
        /// ID for the xAPIStatementPipeInactiveSourceMaxBackoffMilliseconds setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId =
            "xAPIStatementPipeInactiveSourceMaxBackoffMilliseconds";

        /// <summary>
        /// ID for the xAPIStatementPipeBatchSize setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeBatchSizeSettingId = "xAPIStatementPipeBatchSize";

        /// <summary>
        /// ID for the xAPIStatementPipeWebTimeoutMilliseconds setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeWebTimeoutMillisecondsSettingId = "xAPIStatementPipeWebTimeoutMilliseconds";

        /// <summary>
        /// ID for the xAPIStatementPipeLockTimeSeconds setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeLockTimeSecondsSettingId = "xAPIStatementPipeLockTimeSeconds";

        /// <summary>
        /// ID for the xAPIStatementPipeMaxAttempts setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string XapiStatementPipeMaxAttemptsSettingId = "xAPIStatementPipeMaxAttempts";

        /// <summary>
        /// ID for the StatementPipeDestinationFilter setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string StatementPipeDestinationFilterSettingId = "StatementPipeDestinationFilter";

        /// <summary>
        /// ID for the DeliverCustomization group of settings
        /// </summary>
        public const string DeliverCustomizationGroupId = "DeliverCustomization";

        /// <summary>
        /// ID for the RemoteDeliverPageUrl setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string RemoteDeliverPageUrlSettingId = "RemoteDeliverPageUrl";

        /// <summary>
        /// ID for the RemoteDeliverPageUrlMap setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string RemoteDeliverPageUrlMapSettingId = "RemoteDeliverPageUrlMap";

        /// <summary>
        /// ID for the LegacyPlayerCustomizationScriptUrl setting.
        /// </summary>
        public const string LegacyPlayerCustomizationScriptUrlSettingId = "LegacyPlayerCustomizationScriptUrl";

        /// <summary>
        /// ID for the LegacyPlayerCustomizationStylesheetUrl setting.
        /// </summary>
        public const string LegacyPlayerCustomizationStylesheetUrlSettingId = "LegacyPlayerCustomizationStylesheetUrl";

        /// <summary>
        /// ID for the ModernPlayerCustomizationScriptUrl setting.
        /// </summary>
        public const string ModernPlayerCustomizationScriptUrlSettingId = "ModernPlayerCustomizationScriptUrl";

        /// <summary>
        /// ID for the ModernPlayerCustomizationStylesheetUrl setting.
        /// </summary>
        public const string ModernPlayerCustomizationStylesheetUrlSettingId = "ModernPlayerCustomizationStylesheetUrl";

        /// <summary>
        /// ID for the ModernPlayerCustomizationLogo setting.
        /// </summary>
        public const string ModernPlayerCustomizationLogoSettingId = "ModernPlayerCustomizationLogo";

        /// <summary>
        /// ID for the PrivacyPolicyUrl setting.
        /// </summary>
        public const string PrivacyPolicyUrlSettingId = "PrivacyPolicyUrl";

        /// <summary>
        /// ID for the IntermediatePageLoadAtStart setting.
        /// </summary>
        public const string IntermediatePageLoadAtStartSettingId = "IntermediatePageLoadAtStart";

        /// <summary>
        /// ID for the Player group of settings
        /// </summary>
        public const string PlayerGroupId = "Player";

        /// <summary>
        /// ID for the OriginTrialTokens setting.
        /// </summary>
        public const string OriginTrialTokensSettingId = "OriginTrialTokens";

        /// <summary>
        /// ID for the ExitPlayerOnSingleScoClose setting.
        /// </summary>
        public const string ExitPlayerOnSingleScoCloseSettingId = "ExitPlayerOnSingleScoClose";

        /// <summary>
        /// ID for the PlayerIsAvailableOffline setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string PlayerIsAvailableOfflineSettingId = "PlayerIsAvailableOffline";

        /// <summary>
        /// ID for the RedirectOnRefreshUrl setting.
        /// </summary>
        public const string RedirectOnRefreshUrlSettingId = "RedirectOnRefreshUrl";

        /// <summary>
        /// ID for the RedirectLaunchPageOnExit setting.
        /// </summary>
        public const string RedirectLaunchPageOnExitSettingId = "RedirectLaunchPageOnExit";

        /// <summary>
        /// ID for the SupplementalQueryStringParametersForAllActivities setting.
        /// </summary>
        public const string SupplementalQueryStringParametersForAllActivitiesSettingId =
            "SupplementalQueryStringParametersForAllActivities";

        /// <summary>
        /// ID for the HeuristicPackagePropertiesEnabled setting.
        /// </summary>
        public const string HeuristicPackagePropertiesEnabledSettingId = "HeuristicPackagePropertiesEnabled";

        /// <summary>
        /// ID for the CompressRecordResultsPayload setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string CompressRecordResultsPayloadSettingId = "CompressRecordResultsPayload";

        /// <summary>
        /// ID for the UseDeltaRecordResultsPayload setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string UseDeltaRecordResultsPayloadSettingId = "UseDeltaRecordResultsPayload";

        /// <summary>
        /// ID for the X_RollupOnTerminate setting.
        /// </summary>
        public const string X_RollupOnTerminateSettingId = "X_RollupOnTerminate";

        /// <summary>
        /// ID for the RecordResultsMaxPayloadSizeInBytes setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string RecordResultsMaxPayloadSizeInBytesSettingId = "RecordResultsMaxPayloadSizeInBytes";

        /// <summary>
        /// ID for the PlayerNavigation group of settings
        /// </summary>
        public const string PlayerNavigationGroupId = "PlayerNavigation";

        /// <summary>
        /// ID for the PlayerShowFinishButton setting.
        /// </summary>
        public const string PlayerShowFinishButtonSettingId = "PlayerShowFinishButton";

        /// <summary>
        /// ID for the PlayerShowCloseItem setting.
        /// </summary>
        public const string PlayerShowCloseItemSettingId = "PlayerShowCloseItem";

        /// <summary>
        /// ID for the PlayerShowHelp setting.
        /// </summary>
        public const string PlayerShowHelpSettingId = "PlayerShowHelp";

        /// <summary>
        /// ID for the PlayerShowProgressBar setting.
        /// </summary>
        public const string PlayerShowProgressBarSettingId = "PlayerShowProgressBar";

        /// <summary>
        /// ID for the PlayerUseMeasureProgressBar setting.
        /// </summary>
        public const string PlayerUseMeasureProgressBarSettingId = "PlayerUseMeasureProgressBar";

        /// <summary>
        /// ID for the PlayerShowCourseStructure setting.
        /// </summary>
        public const string PlayerShowCourseStructureSettingId = "PlayerShowCourseStructure";

        /// <summary>
        /// ID for the PlayerCourseStructureStartsOpen setting.
        /// </summary>
        public const string PlayerCourseStructureStartsOpenSettingId = "PlayerCourseStructureStartsOpen";

        /// <summary>
        /// ID for the PlayerShowNavBar setting.
        /// </summary>
        public const string PlayerShowNavBarSettingId = "PlayerShowNavBar";

        /// <summary>
        /// ID for the PlayerShowTitleBar setting.
        /// </summary>
        public const string PlayerShowTitleBarSettingId = "PlayerShowTitleBar";

        /// <summary>
        /// ID for the PlayerEnableFlowNav setting.
        /// </summary>
        public const string PlayerEnableFlowNavSettingId = "PlayerEnableFlowNav";

        /// <summary>
        /// ID for the PlayerEnableChoiceNav setting.
        /// </summary>
        public const string PlayerEnableChoiceNavSettingId = "PlayerEnableChoiceNav";

        /// <summary>
        /// ID for the PlayerCourseStructureWidth setting.
        /// </summary>
        public const string PlayerCourseStructureWidthSettingId = "PlayerCourseStructureWidth";

        /// <summary>
        /// ID for the PlayerPreventRightClick setting.
        /// </summary>
        public const string PlayerPreventRightClickSettingId = "PlayerPreventRightClick";

        /// <summary>
        /// ID for the PlayerInvalidMenuItemAction setting.
        /// </summary>
        public const string PlayerInvalidMenuItemActionSettingId = "PlayerInvalidMenuItemAction";

        /// <summary>
        /// ID for the SuppressNavbarWhenForcedFrameset setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string SuppressNavbarWhenForcedFramesetSettingId = "SuppressNavbarWhenForcedFrameset";

        /// <summary>
        /// ID for the PlayerLaunchBehavior group of settings
        /// </summary>
        public const string PlayerLaunchBehaviorGroupId = "PlayerLaunchBehavior";

        /// <summary>
        /// ID for the PlayerDesiredWidth setting.
        /// </summary>
        public const string PlayerDesiredWidthSettingId = "PlayerDesiredWidth";

        /// <summary>
        /// ID for the PlayerDesiredHeight setting.
        /// </summary>
        public const string PlayerDesiredHeightSettingId = "PlayerDesiredHeight";

        /// <summary>
        /// ID for the PlayerDesiredFullScreen setting.
        /// </summary>
        public const string PlayerDesiredFullScreenSettingId = "PlayerDesiredFullScreen";

        /// <summary>
        /// ID for the PlayerRequiredWidth setting.
        /// </summary>
        public const string PlayerRequiredWidthSettingId = "PlayerRequiredWidth";

        /// <summary>
        /// ID for the PlayerRequiredHeight setting.
        /// </summary>
        public const string PlayerRequiredHeightSettingId = "PlayerRequiredHeight";

        /// <summary>
        /// ID for the PlayerRequiredFullScreen setting.
        /// </summary>
        public const string PlayerRequiredFullScreenSettingId = "PlayerRequiredFullScreen";

        /// <summary>
        /// ID for the PlayerScoLaunchType setting.
        /// </summary>
        public const string PlayerScoLaunchTypeSettingId = "PlayerScoLaunchType";

        /// <summary>
        /// ID for the PlayerLaunchType setting.
        /// </summary>
        public const string PlayerLaunchTypeSettingId = "PlayerLaunchType";

        /// <summary>
        /// ID for the ForceFramesetUserAgentRegex setting.
        /// </summary>
        public const string ForceFramesetUserAgentRegexSettingId = "ForceFramesetUserAgentRegex";

        /// <summary>
        /// ID for the ForceFramesetByRegex setting.
        /// </summary>
        public const string ForceFramesetByRegexSettingId = "ForceFramesetByRegex";

        /// <summary>
        /// ID for the PlayerPreventWindowResize setting.
        /// </summary>
        public const string PlayerPreventWindowResizeSettingId = "PlayerPreventWindowResize";

        /// <summary>
        /// ID for the UseLegacyMobileFramesetBehavior setting.
        /// </summary>
        public const string UseLegacyMobileFramesetBehaviorSettingId = "UseLegacyMobileFramesetBehavior";

        /// <summary>
        /// ID for the MediaContentPathReplacementRegex setting.
        /// </summary>
        public const string MediaContentPathReplacementRegexSettingId = "MediaContentPathReplacementRegex";

        /// <summary>
        /// ID for the PlayerRudimentarySequencing group of settings
        /// </summary>
        public const string PlayerRudimentarySequencingGroupId = "PlayerRudimentarySequencing";

        /// <summary>
        /// ID for the PlayerIntermediateScoSatisfiedNormalExitAction setting.
        /// </summary>
        public const string PlayerIntermediateScoSatisfiedNormalExitActionSettingId =
            "PlayerIntermediateScoSatisfiedNormalExitAction";

        /// <summary>
        /// ID for the PlayerIntermediateScoSatisfiedSuspendExitAction setting.
        /// </summary>
        public const string PlayerIntermediateScoSatisfiedSuspendExitActionSettingId =
            "PlayerIntermediateScoSatisfiedSuspendExitAction";

        /// <summary>
        /// ID for the PlayerIntermediateScoSatisfiedTimeoutExitAction setting.
        /// </summary>
        public const string PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId =
            "PlayerIntermediateScoSatisfiedTimeoutExitAction";

        /// <summary>
        /// ID for the PlayerIntermediateScoSatisfiedLogoutExitAction setting.
        /// </summary>
        public const string PlayerIntermediateScoSatisfiedLogoutExitActionSettingId =
            "PlayerIntermediateScoSatisfiedLogoutExitAction";

        /// <summary>
        /// ID for the PlayerIntermediateScoNotSatisfiedNormalExitAction setting.
        /// </summary>
        public const string PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId =
            "PlayerIntermediateScoNotSatisfiedNormalExitAction";

        /// <summary>
        /// ID for the PlayerIntermediateScoNotSatisfiedSuspendExitAction setting.
        /// </summary>
        public const string PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId =
            "PlayerIntermediateScoNotSatisfiedSuspendExitAction";

        /// <summary>
        /// ID for the PlayerIntermediateScoNotSatisfiedTimeoutExitAction setting.
        /// </summary>
        public const string PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId =
            "PlayerIntermediateScoNotSatisfiedTimeoutExitAction";

        /// <summary>
        /// ID for the PlayerIntermediateScoNotSatisfiedLogoutExitAction setting.
        /// </summary>
        public const string PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId =
            "PlayerIntermediateScoNotSatisfiedLogoutExitAction";

        /// <summary>
        /// ID for the PlayerFinalScoCourseSatisfiedNormalExitAction setting.
        /// </summary>
        public const string PlayerFinalScoCourseSatisfiedNormalExitActionSettingId =
            "PlayerFinalScoCourseSatisfiedNormalExitAction";

        /// <summary>
        /// ID for the PlayerFinalScoCourseSatisfiedSuspendExitAction setting.
        /// </summary>
        public const string PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId =
            "PlayerFinalScoCourseSatisfiedSuspendExitAction";

        /// <summary>
        /// ID for the PlayerFinalScoCourseSatisfiedTimeoutExitAction setting.
        /// </summary>
        public const string PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId =
            "PlayerFinalScoCourseSatisfiedTimeoutExitAction";

        /// <summary>
        /// ID for the PlayerFinalScoCourseSatisfiedLogoutExitAction setting.
        /// </summary>
        public const string PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId =
            "PlayerFinalScoCourseSatisfiedLogoutExitAction";

        /// <summary>
        /// ID for the PlayerFinalScoCourseNotSatisfiedNormalExitAction setting.
        /// </summary>
        public const string PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId =
            "PlayerFinalScoCourseNotSatisfiedNormalExitAction";

        /// <summary>
        /// ID for the PlayerFinalScoCourseNotSatisfiedSuspendExitAction setting.
        /// </summary>
        public const string PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId =
            "PlayerFinalScoCourseNotSatisfiedSuspendExitAction";

        /// <summary>
        /// ID for the PlayerFinalScoCourseNotSatisfiedTimeoutExitAction setting.
        /// </summary>
        public const string PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId =
            "PlayerFinalScoCourseNotSatisfiedTimeoutExitAction";

        /// <summary>
        /// ID for the PlayerFinalScoCourseNotSatisfiedLogoutExitAction setting.
        /// </summary>
        public const string PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId =
            "PlayerFinalScoCourseNotSatisfiedLogoutExitAction";

        /// <summary>
        /// ID for the PlayerRudimentaryRollup group of settings
        /// </summary>
        public const string PlayerRudimentaryRollupGroupId = "PlayerRudimentaryRollup";

        /// <summary>
        /// ID for the PlayerStatusDisplayPreference setting.
        /// </summary>
        public const string PlayerStatusDisplayPreferenceSettingId = "PlayerStatusDisplayPreference";

        /// <summary>
        /// ID for the PlayerScoreRollupModeValue setting.
        /// </summary>
        public const string PlayerScoreRollupModeValueSettingId = "PlayerScoreRollupModeValue";

        /// <summary>
        /// ID for the PlayerScoreRollupModeNumberOfScoringObjects setting.
        /// </summary>
        public const string PlayerScoreRollupModeNumberOfScoringObjectsSettingId =
            "PlayerScoreRollupModeNumberOfScoringObjects";

        /// <summary>
        /// ID for the PlayerStatusRollupModeValue setting.
        /// </summary>
        public const string PlayerStatusRollupModeValueSettingId = "PlayerStatusRollupModeValue";

        /// <summary>
        /// ID for the PlayerStatusRollupModeThresholdScore setting.
        /// </summary>
        public const string PlayerStatusRollupModeThresholdScoreSettingId = "PlayerStatusRollupModeThresholdScore";

        /// <summary>
        /// ID for the PlayerApplyRollupStatusToSuccess setting.
        /// </summary>
        public const string PlayerApplyRollupStatusToSuccessSettingId = "PlayerApplyRollupStatusToSuccess";

        /// <summary>
        /// ID for the PlayerFirstScoIsPretest setting.
        /// </summary>
        public const string PlayerFirstScoIsPretestSettingId = "PlayerFirstScoIsPretest";

        /// <summary>
        /// ID for the PlayerCompatibility group of settings
        /// </summary>
        public const string PlayerCompatibilityGroupId = "PlayerCompatibility";

        /// <summary>
        /// ID for the PlayerWrapScoWindowWithApi setting.
        /// </summary>
        public const string PlayerWrapScoWindowWithApiSettingId = "PlayerWrapScoWindowWithApi";

        /// <summary>
        /// ID for the PlayerFinishCausesImmediateCommit setting.
        /// </summary>
        public const string PlayerFinishCausesImmediateCommitSettingId = "PlayerFinishCausesImmediateCommit";

        /// <summary>
        /// ID for the PlayerAlwaysFlowToFirstSco setting.
        /// </summary>
        public const string PlayerAlwaysFlowToFirstScoSettingId = "PlayerAlwaysFlowToFirstSco";

        /// <summary>
        /// ID for the PlayerLogoutCausesPlayerExit setting.
        /// </summary>
        public const string PlayerLogoutCausesPlayerExitSettingId = "PlayerLogoutCausesPlayerExit";

        /// <summary>
        /// ID for the PlayerResetRunTimeData setting.
        /// </summary>
        public const string PlayerResetRunTimeDataSettingId = "PlayerResetRunTimeData";

        /// <summary>
        /// ID for the PlayerOfflineSynchMode setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string PlayerOfflineSynchModeSettingId = "PlayerOfflineSynchMode";

        /// <summary>
        /// ID for the PlayerValidateInteractionResponses setting.
        /// </summary>
        public const string PlayerValidateInteractionResponsesSettingId = "PlayerValidateInteractionResponses";

        /// <summary>
        /// ID for the PlayerLookaheadSequencerMode setting.
        /// </summary>
        public const string PlayerLookaheadSequencerModeSettingId = "PlayerLookaheadSequencerMode";

        /// <summary>
        /// ID for the PlayerScoreOverridesStatus setting.
        /// </summary>
        public const string PlayerScoreOverridesStatusSettingId = "PlayerScoreOverridesStatus";

        /// <summary>
        /// ID for the PlayerAllowCompleteStatusChange setting.
        /// </summary>
        public const string PlayerAllowCompleteStatusChangeSettingId = "PlayerAllowCompleteStatusChange";

        /// <summary>
        /// ID for the PlayerScaleRawScore setting.
        /// </summary>
        public const string PlayerScaleRawScoreSettingId = "PlayerScaleRawScore";

        /// <summary>
        /// ID for the PlayerRollupEmptySetToUnknown setting.
        /// </summary>
        public const string PlayerRollupEmptySetToUnknownSettingId = "PlayerRollupEmptySetToUnknown";

        /// <summary>
        /// ID for the PlayerReturnToLmsAction setting.
        /// </summary>
        public const string PlayerReturnToLmsActionSettingId = "PlayerReturnToLmsAction";

        /// <summary>
        /// ID for the PlayerUseQuickLookaheadSequencer setting.
        /// </summary>
        public const string PlayerUseQuickLookaheadSequencerSettingId = "PlayerUseQuickLookaheadSequencer";

        /// <summary>
        /// ID for the PlayerForceDisableRootChoice setting.
        /// </summary>
        public const string PlayerForceDisableRootChoiceSettingId = "PlayerForceDisableRootChoice";

        /// <summary>
        /// ID for the PlayerRollupRuntimeAtScoUnload setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string PlayerRollupRuntimeAtScoUnloadSettingId = "PlayerRollupRuntimeAtScoUnload";

        /// <summary>
        /// ID for the PlayerForceObjectiveCompletionSetByContent setting.
        /// </summary>
        public const string PlayerForceObjectiveCompletionSetByContentSettingId =
            "PlayerForceObjectiveCompletionSetByContent";

        /// <summary>
        /// ID for the PlayerInvokeRollupAtSuspendAll setting.
        /// </summary>
        public const string PlayerInvokeRollupAtSuspendAllSettingId = "PlayerInvokeRollupAtSuspendAll";

        /// <summary>
        /// ID for the PlayerCompletionStatOfFailedSuccessStat setting.
        /// </summary>
        public const string PlayerCompletionStatOfFailedSuccessStatSettingId =
            "PlayerCompletionStatOfFailedSuccessStat";

        /// <summary>
        /// ID for the PlayerSatisfiedCausesCompletion setting.
        /// </summary>
        public const string PlayerSatisfiedCausesCompletionSettingId = "PlayerSatisfiedCausesCompletion";

        /// <summary>
        /// ID for the PlayerMakeStudentPrefsGlobalToCourse setting.
        /// </summary>
        public const string PlayerMakeStudentPrefsGlobalToCourseSettingId = "PlayerMakeStudentPrefsGlobalToCourse";

        /// <summary>
        /// ID for the PlayerLaunchCompletedRegsAsNoCredit setting.
        /// </summary>
        public const string PlayerLaunchCompletedRegsAsNoCreditSettingId = "PlayerLaunchCompletedRegsAsNoCredit";

        /// <summary>
        /// ID for the PlayerSuspendDataMaxLength setting.
        /// </summary>
        public const string PlayerSuspendDataMaxLengthSettingId = "PlayerSuspendDataMaxLength";

        /// <summary>
        /// ID for the PlayerTimeLimit setting.
        /// </summary>
        public const string PlayerTimeLimitSettingId = "PlayerTimeLimit";

        /// <summary>
        /// ID for the PlayerIsCompletionTracked setting.
        /// </summary>
        public const string PlayerIsCompletionTrackedSettingId = "PlayerIsCompletionTracked";

        /// <summary>
        /// ID for the PlayerIsSatisfactionTracked setting.
        /// </summary>
        public const string PlayerIsSatisfactionTrackedSettingId = "PlayerIsSatisfactionTracked";

        /// <summary>
        /// ID for the PlayerIsScoreTracked setting.
        /// </summary>
        public const string PlayerIsScoreTrackedSettingId = "PlayerIsScoreTracked";

        /// <summary>
        /// ID for the PlayerIsIncompleteScoreMeaningful setting.
        /// </summary>
        public const string PlayerIsIncompleteScoreMeaningfulSettingId = "PlayerIsIncompleteScoreMeaningful";

        /// <summary>
        /// ID for the PlayerIsIncompleteSatisfactionMeaningful setting.
        /// </summary>
        public const string PlayerIsIncompleteSatisfactionMeaningfulSettingId = "PlayerIsIncompleteSatisfactionMeaningful";

        /// <summary>
        /// ID for the PlayerInternetExplorerCompatibilityMode setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string PlayerInternetExplorerCompatibilityModeSettingId =
            "PlayerInternetExplorerCompatibilityMode";

        /// <summary>
        /// ID for the PromptOnPlayerClose setting.
        /// </summary>
        public const string PromptOnPlayerCloseSettingId = "PromptOnPlayerClose";

        /// <summary>
        /// ID for the PlayerDebug group of settings
        /// </summary>
        public const string PlayerDebugGroupId = "PlayerDebug";

        /// <summary>
        /// ID for the PlayerDebugControlAudit setting.
        /// </summary>
        public const string PlayerDebugControlAuditSettingId = "PlayerDebugControlAudit";

        /// <summary>
        /// ID for the PlayerDebugControlDetailed setting.
        /// </summary>
        public const string PlayerDebugControlDetailedSettingId = "PlayerDebugControlDetailed";

        /// <summary>
        /// ID for the PlayerDebugRteAudit setting.
        /// </summary>
        public const string PlayerDebugRteAuditSettingId = "PlayerDebugRteAudit";

        /// <summary>
        /// ID for the PlayerDebugRteDetailed setting.
        /// </summary>
        public const string PlayerDebugRteDetailedSettingId = "PlayerDebugRteDetailed";

        /// <summary>
        /// ID for the PlayerDebugSequencingAudit setting.
        /// </summary>
        public const string PlayerDebugSequencingAuditSettingId = "PlayerDebugSequencingAudit";

        /// <summary>
        /// ID for the PlayerDebugSequencingDetailed setting.
        /// </summary>
        public const string PlayerDebugSequencingDetailedSettingId = "PlayerDebugSequencingDetailed";

        /// <summary>
        /// ID for the PlayerDebugSequencingSimple setting.
        /// </summary>
        public const string PlayerDebugSequencingSimpleSettingId = "PlayerDebugSequencingSimple";

        /// <summary>
        /// ID for the PlayerDebugLookAheadAudit setting.
        /// </summary>
        public const string PlayerDebugLookAheadAuditSettingId = "PlayerDebugLookAheadAudit";

        /// <summary>
        /// ID for the PlayerDebugLookAheadDetailed setting.
        /// </summary>
        public const string PlayerDebugLookAheadDetailedSettingId = "PlayerDebugLookAheadDetailed";

        /// <summary>
        /// ID for the PlayerDebugIncludeTimestamps setting.
        /// </summary>
        public const string PlayerDebugIncludeTimestampsSettingId = "PlayerDebugIncludeTimestamps";

        /// <summary>
        /// ID for the EnableClientDebugger setting.
        /// </summary>
        public const string EnableClientDebuggerSettingId = "EnableClientDebugger";

        /// <summary>
        /// ID for the PlayerCaptureHistory setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string PlayerCaptureHistorySettingId = "PlayerCaptureHistory";

        /// <summary>
        /// ID for the PlayerCaptureHistoryDetailed setting.
        /// </summary>
        public const string PlayerCaptureHistoryDetailedSettingId = "PlayerCaptureHistoryDetailed";

        /// <summary>
        /// ID for the PlayerCommunication group of settings
        /// </summary>
        public const string PlayerCommunicationGroupId = "PlayerCommunication";

        /// <summary>
        /// ID for the PlayerCommMaxFailedSubmissions setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string PlayerCommMaxFailedSubmissionsSettingId = "PlayerCommMaxFailedSubmissions";

        /// <summary>
        /// ID for the PlayerCommCommitFrequency setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string PlayerCommCommitFrequencySettingId = "PlayerCommCommitFrequency";

        /// <summary>
        /// ID for the PreferSendBeacon setting.
        /// </summary>
        public const string PreferSendBeaconSettingId = "PreferSendBeacon";

        /// <summary>
        /// ID for the MaxPersistRuntimeDataAttempts setting.
        /// </summary>
        public const string MaxPersistRuntimeDataAttemptsSettingId = "MaxPersistRuntimeDataAttempts";

        /// <summary>
        /// ID for the Dispatch group of settings
        /// </summary>
        public const string DispatchGroupId = "Dispatch";

        /// <summary>
        /// ID for the DispatchBaseUrl setting.
        /// </summary>
        public const string DispatchBaseUrlSettingId = "DispatchBaseUrl";

        /// <summary>
        /// ID for the DispatchPollingBaseUrl setting.
        /// </summary>
        public const string DispatchPollingBaseUrlSettingId = "DispatchPollingBaseUrl";

        /// <summary>
        /// ID for the DispatchDebugPreferLti10 setting.
        /// </summary>
        public const string DispatchDebugPreferLti10SettingId = "DispatchDebugPreferLti10";

        /// <summary>
        /// ID for the DispatchLtiSessionTimeSeconds setting.
        /// </summary>
        public const string DispatchLtiSessionTimeSecondsSettingId = "DispatchLtiSessionTimeSeconds";

        /// <summary>
        /// ID for the DispatchStatusAuthoritativeSource setting.
        /// </summary>
        public const string DispatchStatusAuthoritativeSourceSettingId = "DispatchStatusAuthoritativeSource";

        /// <summary>
        /// ID for the DispatchLaunchStateOverride setting.
        /// </summary>
        public const string DispatchLaunchStateOverrideSettingId = "DispatchLaunchStateOverride";

        /// <summary>
        /// ID for the DispatchPrependDestinationIdForLearner setting.
        /// </summary>
        public const string DispatchPrependDestinationIdForLearnerSettingId =
            "DispatchPrependDestinationIdForLearner";

        /// <summary>
        /// ID for the DispatchPollingFrequency setting.
        /// </summary>
        public const string DispatchPollingFrequencySettingId = "DispatchPollingFrequency";

        /// <summary>
        /// ID for the DispatchPollingFailureAction setting.
        /// </summary>
        public const string DispatchPollingFailureActionSettingId = "DispatchPollingFailureAction";

        /// <summary>
        /// ID for the DispatchHideGetRegistrationErrorDuringTeardown setting.
        /// </summary>
        public const string DispatchHideGetRegistrationErrorDuringTeardownSettingId =
            "DispatchHideGetRegistrationErrorDuringTeardown";

        /// <summary>
        /// ID for the DispatchLaunchTokenExpiry setting.
        /// </summary>
        public const string DispatchLaunchTokenExpirySettingId = "DispatchLaunchTokenExpiry";

        /// <summary>
        /// ID for the DispatchMasteryScoreOverrideBehavior setting.
        /// </summary>
        public const string DispatchMasteryScoreOverrideBehaviorSettingId = "DispatchMasteryScoreOverrideBehavior";

        /// <summary>
        /// ID for the ContentConnectors group of settings
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string ContentConnectorsGroupId = "ContentConnectors";

        /// <summary>
        /// ID for the Go1ApiKey setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string Go1ApiKeySettingId = "Go1ApiKey";

        /// <summary>
        /// ID for the Go1ApiSecret setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string Go1ApiSecretSettingId = "Go1ApiSecret";

        /// <summary>
        /// ID for the Go1PortalAdminEmail setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string Go1PortalAdminEmailSettingId = "Go1PortalAdminEmail";

        /// <summary>
        /// ID for the Go1PortalAdminPassword setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string Go1PortalAdminPasswordSettingId = "Go1PortalAdminPassword";

        /// <summary>
        /// ID for the Go1UseDevServers setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string Go1UseDevServersSettingId = "Go1UseDevServers";

        /// <summary>
        /// ID for the Go1PartnerPortalId setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string Go1PartnerPortalIdSettingId = "Go1PartnerPortalId";

        /// <summary>
        /// ID for the Go1ProvisionRequestTimeoutSeconds setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string Go1ProvisionRequestTimeoutSecondsSettingId = "Go1ProvisionRequestTimeoutSeconds";

        /// <summary>
        /// ID for the ContentConnectorRemoteSearchTimeoutMS setting.
        /// </summary>
        [Obsolete("This setting is no longer used, and will be removed in the future.")]
        public const string ContentConnectorRemoteSearchTimeoutMSSettingId = "ContentConnectorRemoteSearchTimeoutMS";

        /// <summary>
        /// ID for the MediaContent group of settings
        /// </summary>
        public const string MediaContentGroupId = "MediaContent";

        /// <summary>
        /// ID for the MediaContentCompletionThreshold setting.
        /// </summary>
        public const string MediaContentCompletionThresholdSettingId = "MediaContentCompletionThreshold";

        /// <summary>
        /// ID for the MediaContentAUVersion setting.
        /// </summary>
        public const string MediaContentAUVersionSettingId = "MediaContentAUVersion";

        /// <summary>
        /// ID for the WebContentForceNewWindow setting.
        /// </summary>
        public const string WebContentForceNewWindowSettingId = "WebContentForceNewWindow";

        /// <summary>
        /// ID for the MediaContentStylesheetPath setting.
        /// </summary>
        public const string MediaContentStylesheetPathSettingId = "MediaContentStylesheetPath";

        /// <summary>
        /// ID for the AudioVideoContentStylesheetPath setting.
        /// </summary>
        public const string AudioVideoContentStylesheetPathSettingId = "AudioVideoContentStylesheetPath";

        /// <summary>
        /// ID for the PDFContentStylesheetPath setting.
        /// </summary>
        public const string PDFContentStylesheetPathSettingId = "PDFContentStylesheetPath";

        /// <summary>
        /// ID for the PDFContentPageDurationThreshold setting.
        /// </summary>
        public const string PDFContentPageDurationThresholdSettingId = "PDFContentPageDurationThreshold";

        /// <summary>
        /// ID for the ContentLangToUrl setting.
        /// </summary>
        public const string ContentLangToUrlSettingId = "ContentLangToUrl";

        /// <summary>
        /// ID for the PDFContentScaling setting.
        /// </summary>
        public const string PDFContentScalingSettingId = "PDFContentScaling";

        /// <summary>
        /// ID for the PDFDownloadButton setting.
        /// </summary>
        public const string PDFDownloadButtonSettingId = "PDFDownloadButton";

        /// <summary>
        /// ID for the AudioVideoPlayer setting.
        /// </summary>
        public const string AudioVideoPlayerSettingId = "AudioVideoPlayer";

        /// <summary>
        /// ID for the AudioVideoPlayerQualitySourceList setting.
        /// </summary>
        public const string AudioVideoPlayerQualitySourceListSettingId = "AudioVideoPlayerQualitySourceList";

        /// <summary>
        /// ID for the AudioVideoPlayerSeekForward setting.
        /// </summary>
        public const string AudioVideoPlayerSeekForwardSettingId = "AudioVideoPlayerSeekForward";

        /// <summary>
        /// ID for the AudioVideoPlayerSeekBackward setting.
        /// </summary>
        public const string AudioVideoPlayerSeekBackwardSettingId = "AudioVideoPlayerSeekBackward";

        /// <summary>
        /// ID for the AudioVideoPlayerPlaybackRates setting.
        /// </summary>
        public const string AudioVideoPlayerPlaybackRatesSettingId = "AudioVideoPlayerPlaybackRates";

        /// <summary>
        /// ID for the LTI group of settings
        /// </summary>
        public const string LTIGroupId = "LTI";

        /// <summary>
        /// ID for the LtiConsumerProductFamily setting.
        /// </summary>
        public const string LtiConsumerProductFamilySettingId = "LtiConsumerProductFamily";

        /// <summary>
        /// ID for the LtiConsumerVersion setting.
        /// </summary>
        public const string LtiConsumerVersionSettingId = "LtiConsumerVersion";

        /// <summary>
        /// ID for the LtiConsumerName setting.
        /// </summary>
        public const string LtiConsumerNameSettingId = "LtiConsumerName";

        /// <summary>
        /// ID for the LtiConsumerIdentifier setting.
        /// </summary>
        public const string LtiConsumerIdentifierSettingId = "LtiConsumerIdentifier";

        /// <summary>
        /// ID for the LtiConsumerDescription setting.
        /// </summary>
        public const string LtiConsumerDescriptionSettingId = "LtiConsumerDescription";

        /// <summary>
        /// ID for the LtiConsumerUrl setting.
        /// </summary>
        public const string LtiConsumerUrlSettingId = "LtiConsumerUrl";

        /// <summary>
        /// ID for the LtiConsumerEmail setting.
        /// </summary>
        public const string LtiConsumerEmailSettingId = "LtiConsumerEmail";

        /// <summary>
        /// ID for the LtiJsonWebTokenExpiry setting.
        /// </summary>
        public const string LtiJsonWebTokenExpirySettingId = "LtiJsonWebTokenExpiry";

        /// <summary>
        /// ID for the LtiPlatformIssuer setting.
        /// </summary>
        public const string LtiPlatformIssuerSettingId = "LtiPlatformIssuer";

        /// <summary>
        /// ID for the LtiBaseUrl setting.
        /// </summary>
        public const string LtiBaseUrlSettingId = "LtiBaseUrl";

        /// <summary>
        /// ID for the Lti11PrivacySettings setting.
        /// </summary>
        public const string Lti11PrivacySettingsSettingId = "Lti11PrivacySettings";

        /// <summary>
        /// ID for the Lti13PrivacySettings setting.
        /// </summary>
        public const string Lti13PrivacySettingsSettingId = "Lti13PrivacySettings";

        /// <summary>
        /// ID for the Lti11Roles setting.
        /// </summary>
        public const string Lti11RolesSettingId = "Lti11Roles";

        /// <summary>
        /// ID for the Lti13Roles setting.
        /// </summary>
        public const string Lti13RolesSettingId = "Lti13Roles";

        /// <summary>
        /// ID for the ContentVault group of settings
        /// </summary>
        public const string ContentVaultGroupId = "ContentVault";

        /// <summary>
        /// ID for the ContentVaultEnabled setting.
        /// </summary>
        public const string ContentVaultEnabledSettingId = "ContentVaultEnabled";

        /// <summary>
        /// ID for the ApiAllowUnauthorizedContentVaultVerify setting.
        /// </summary>
        public const string ApiAllowUnauthorizedContentVaultVerifySettingId = "ApiAllowUnauthorizedContentVaultVerify";

        /// <summary>
        /// ID for the ContentVaultAuthExpiry setting.
        /// </summary>
        public const string ContentVaultAuthExpirySettingId = "ContentVaultAuthExpiry";

        /// <summary>
        /// ID for the ContentVaultSlidingAuthExpiryEnabled setting.
        /// </summary>
        public const string ContentVaultSlidingAuthExpiryEnabledSettingId = "ContentVaultSlidingAuthExpiryEnabled";

        /// <summary>
        /// ID for the ContentVaultSlidingAuthExpiry setting.
        /// </summary>
        public const string ContentVaultSlidingAuthExpirySettingId = "ContentVaultSlidingAuthExpiry";

        /// <summary>
        /// ID for the ContentVaultAuthFingerprintValidationEnabled setting.
        /// </summary>
        public const string ContentVaultAuthFingerprintValidationEnabledSettingId =
            "ContentVaultAuthFingerprintValidationEnabled";

        /// <summary>
        /// ID for the ContentVaultIpAddressValidationEnabled setting.
        /// </summary>
        public const string ContentVaultIpAddressValidationEnabledSettingId = "ContentVaultIpAddressValidationEnabled";

        /// <summary>
        /// ID for the ContentVaultPathModifyingPrefix setting.
        /// </summary>
        public const string ContentVaultPathModifyingPrefixSettingId = "ContentVaultPathModifyingPrefix";

        /// <summary>
        /// ID for the Experimental group of settings
        /// </summary>
        public const string ExperimentalGroupId = "Experimental";

        /// <summary>
        /// ID for the X_Use403ResponseForExpiredTokens setting.
        /// </summary>
        public const string X_Use403ResponseForExpiredTokensSettingId = "X_Use403ResponseForExpiredTokens";

        /// <summary>
        /// ID for the X_Use400ResponseForRecordResultsOnExitedLaunch setting.
        /// </summary>
        public const string X_Use400ResponseForRecordResultsOnExitedLaunchSettingId =
            "X_Use400ResponseForRecordResultsOnExitedLaunch";

        /// <summary>
        /// ID for the X_AllowDeleteAllData setting.
        /// </summary>
        public const string X_AllowDeleteAllDataSettingId = "X_AllowDeleteAllData";

        /// <summary>
        /// ID for the X_LimitPackageInfoInRegistrationResults setting.
        /// </summary>
        public const string X_LimitPackageInfoInRegistrationResultsSettingId = "X_LimitPackageInfoInRegistrationResults";

        /// <summary>
        /// ID for the X_MostSpecificConfigurationScopeUsedInDB setting.
        /// </summary>
        public const string X_MostSpecificConfigurationScopeUsedInDBSettingId =
            "X_MostSpecificConfigurationScopeUsedInDB";

        /// <summary>
        /// ID for the X_DeleteXAPIDataOnRegistrationDelete setting.
        /// </summary>
        public const string X_DeleteXAPIDataOnRegistrationDeleteSettingId = "X_DeleteXAPIDataOnRegistrationDelete";

        /// <summary>
        /// ID for the X_RequireIdForDestinationAndDispatchDelete setting.
        /// </summary>
        public const string X_RequireIdForDestinationAndDispatchDeleteSettingId =
            "X_RequireIdForDestinationAndDispatchDelete";

        /// <summary>
        /// ID for the X_TenantCacheLifetimeMS setting.
        /// </summary>
        public const string X_TenantCacheLifetimeMSSettingId = "X_TenantCacheLifetimeMS";

        /// <summary>
        /// ID for the X_PackagePropertiesFirst setting.
        /// </summary>
        public const string X_PackagePropertiesFirstSettingId = "X_PackagePropertiesFirst";

        /// <summary>
        /// ID for the X_EnableSkipLaunchPage setting.
        /// </summary>
        public const string X_EnableSkipLaunchPageSettingId = "X_EnableSkipLaunchPage";

        /// <summary>
        /// ID for the X_SkipLaunchPage setting.
        /// </summary>
        public const string X_SkipLaunchPageSettingId = "X_SkipLaunchPage";

        /// <summary>
        /// ID for the X_ValidateApiTokenSub setting.
        /// </summary>
        public const string X_ValidateApiTokenSubSettingId = "X_ValidateApiTokenSub";

        /// <summary>
        /// ID for the X_PreventTinCanTokenDeletion setting.
        /// </summary>
        public const string X_PreventTinCanTokenDeletionSettingId = "X_PreventTinCanTokenDeletion";

        /// <summary>
        /// ID for the X_StoreAICCRuntimeDataAsLob setting.
        /// </summary>
        public const string X_StoreAICCRuntimeDataAsLobSettingId = "X_StoreAICCRuntimeDataAsLob";

        /// <summary>
        /// ID for the X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage setting.
        /// </summary>
        public const string X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId =
            "X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage";

        /// <summary>
        /// ID for the X_MitigateBrokenXapiAgentIds setting.
        /// </summary>
        public const string X_MitigateBrokenXapiAgentIdsSettingId = "X_MitigateBrokenXapiAgentIds";

        /// <summary>
        /// ID for the X_PreventNonPENSImportPostbacks setting.
        /// </summary>
        public const string X_PreventNonPENSImportPostbacksSettingId = "X_PreventNonPENSImportPostbacks";

        /// <summary>
        /// One logger is shared by every instance of this partial class. It is named by the class's
        /// full type name, so its log lines can be filtered under that name. It is static and
        /// readonly, so it is created once when the type is initialised and is never replaced.
        /// </summary>
        private static readonly ILogger Logger =
            LoggingFacade.GetLogger(typeof(GeneratedConfigurationSettings).FullName);

        /// <summary>
        /// Alias table that maps an alternate setting name to its setting definition. It starts as
        /// null rather than as an empty dictionary, so any code that reads it must handle null
        /// until a table has been assigned. The field is static and not readonly, so the whole
        /// process shares one table and it can be replaced after type initialisation.
        /// </summary>
        private static IDictionary<string, SettingDefinition> AllAliases = null;
    }
}
