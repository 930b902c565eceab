using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {
        /// <inheritdoc />
        protected override object ParseSettingById(string id, string stringValue)
        {
            // Settings are parsed by id alone, so this override passes the raw string straight to
            // ParseSetting; the result is whatever that parser produces for the id.
            return ParseSetting(id, stringValue);
        }

        /// <summary>
        /// Map from setting id to <see cref="SettingDefinition"/> for all known settings
        /// </summary>
        public static IDictionary<string, SettingDefinition> AllSettings { get; private set; }

        #region Settings interfaces
        /// <summary>
        /// Interface encompassing all settings with category BaseSettings
        /// </summary>
        public interface IBaseSettings
        {
            /// <summary>
            /// Value of setting with id Api.DoNotCheckAuthentication
            /// </summary>
            [Obsolete("This setting is deprecated and its functionality has been consolidated with Api.IsPublic. Marking a tenant as public will imply that its API permissions are disabled. The setting is still accepted for backwards-compatibility and behaves like Api.IsPublic", false)]
            bool ApiDoNotCheckAuthentication { get; }

            /// <summary>
            /// Value of setting with id Api.EnableV1
            /// </summary>
            [Obsolete("Support for API v1 has been removed", false)]
            bool ApiEnableV1 { get; }

            /// <summary>
            /// Value of setting with id Api.EnableV2
            /// </summary>
            [Obsolete("Support for API v2 has been removed", false)]
            bool ApiEnableV2 { get; }

            /// <summary>
            /// Value of setting with id Api.IndentJson
            /// </summary>
            bool ApiIndentJson { get; }

            /// <summary>
            /// Value of setting with id API.ConfigurationSystemTenantName
            /// </summary>
            string ApiConfigurationSystemTenantName { get; }

            /// <summary>
            /// Value of setting with id Api.AllowUnauthorizedPing
            /// </summary>
            bool ApiAllowUnauthorizedPing { get; }

            /// <summary>
            /// Value of setting with id Database.SystemDBEnabled
            /// </summary>
            bool SystemDatabaseEnabled { get; }

            /// <summary>
            /// Value of setting with id Database.UseSystemDBForTenantSettings
            /// </summary>
            bool UseSystemDatabaseForTenantSettings { get; }

            /// <summary>
            /// Value of setting with id Database.SystemConnectionString
            /// </summary>
            string SystemDatabaseConnectionString { get; }

            /// <summary>
            /// Value of setting with id Database.Schema
            /// </summary>
            string DatabaseSchema { get; }

            /// <summary>
            /// Value of setting with id Database.DataPersistenceEngine
            /// </summary>
            string DataPersistenceEngine { get; }

            /// <summary>
            /// Value of setting with id Database.Timeout
            /// </summary>
            int DatabaseTimeoutSeconds { get; }

            /// <summary>
            /// Value of setting with id Database.RetryCount
            /// </summary>
            [Obsolete("This setting is not used at the moment", false)]
            int DatabaseRetryCount { get; }

            /// <summary>
            /// Value of setting with id DB.Helper.AssemblyName
            /// </summary>
            [Obsolete("This setting is deprecated because you are using a built-in persistence engine.", false)]
            string DataHelperAssemblyName { get; }

            /// <summary>
            /// Value of setting with id DB.Helper.ClassName
            /// </summary>
            [Obsolete("This setting is deprecated because you are using a built-in persistence engine.", false)]
            string DataHelperClassName { get; }

            /// <summary>
            /// Value of setting with id DB.Persist.AssemblyName
            /// </summary>
            string DataPersistenceAssemblyName { get; }

            /// <summary>
            /// Value of setting with id DB.Persist.PersistClass
            /// </summary>
            string DataPersistencePersistClassName { get; }

            /// <summary>
            /// Value of setting with id DB.Persist.RetrieveClass
            /// </summary>
            string DataPersistenceRetrieveClassName { get; }

            /// <summary>
            /// Value of setting with id DB.Persist.MaxStringSize
            /// </summary>
            int MaxPersistableStringLength { get; }

            /// <summary>
            /// Value of setting with id DB.Persist.TenantIdLength
            /// </summary>
            int TenantIdLength { get; }

            /// <summary>
            /// Value of setting with id DB.Persist.UseGuid
            /// </summary>
            bool UseGuidAsObjectId { get; }

            /// <summary>
            /// Value of setting with id DB.Persist.TableNameMapping
            /// </summary>
            TableMapping TableNameMapping { get; }

            /// <summary>
            /// Value of setting with id DB.Persist.UseLOBsForRuntimeData
            /// </summary>
            [Obsolete("This setting does not yet have an effect.", false)]
            bool StoreRuntimeDataAsLob { get; }

            /// <summary>
            /// Value of setting with id App.UseNativePostgreSqlUpserts
            /// </summary>
            [Obsolete("This setting is no longer needed since PostgreSQL 9.5 was released.", false)]
            bool UseNativePostgreSqlUpserts { get; }

            /// <summary>
            /// Value of setting with id App.ServerTimeSynchronizationThreshold
            /// </summary>
            int ServerTimeSynchronizationThreshold { get; }

            /// <summary>
            /// Value of setting with id JDBC.Class
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            string DatabaseJdbcClass { get; }

            /// <summary>
            /// Value of setting with id JDBC.Username
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            string DatabaseUserName { get; }

            /// <summary>
            /// Value of setting with id JDBC.Password
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            string DatabasePassword { get; }

            /// <summary>
            /// Value of setting with id JDBC.Pooling.Use
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            bool DatabaseUsePooling { get; }

            /// <summary>
            /// Value of setting with id JDBC.Pooling.MaxActive
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            int DatabasePoolingMaxActive { get; }

            /// <summary>
            /// Value of setting with id JDBC.Pooling.MaxIdle
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            int DatabasePoolingMaxIdle { get; }

            /// <summary>
            /// Value of setting with id JDBC.Pooling.MinEvictableIdleTimeMillis
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            long DatabasePoolingMinEvictableIdleTimeMillis { get; }

            /// <summary>
            /// Value of setting with id JDBC.Pooling.TimeBetweenEvictionRunsMillis
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            long DatabasePoolingTimeBetweenEvictionRunsMillis { get; }

            /// <summary>
            /// Value of setting with id Database.Oracle.BytesPerCharacter
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            int OracleBytesPerCharacter { get; }

            /// <summary>
            /// Value of setting with id JDBC.UseReadOnly
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            bool DatabaseUseReadOnly { get; }

            /// <summary>
            /// Value of setting with id JDBC.ConnectionProvider
            /// </summary>
            [Obsolete("This setting is deprecated and no longer used.", false)]
            string JdbcConnectionProvider { get; }

            /// <summary>
            /// Value of setting with id Database.TenantSettings.SyntaxEnabled
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            bool TenantSettingSyntaxEnabled { get; }

            /// <summary>
            /// Value of setting with id App.Plugins
            /// </summary>
            [Obsolete("This setting is no longer used.", false)]
            string[] Plugins { get; }

            /// <summary>
            /// Value of setting with id app.CyririoEngineURL
            /// </summary>
            string CyririoEngineUrl { get; }

            /// <summary>
            /// Value of setting with id app.CyririoEngineScriptsURL
            /// </summary>
            string CyririoEngineScriptsUrl { get; }

            /// <summary>
            /// Value of setting with id app.FuzzEngineVersion
            /// </summary>
            bool FuzzEngineVersion { get; }

            /// <summary>
            /// Value of setting with id app.RedactLogs
            /// </summary>
            [Obsolete("This setting does not yet have any functionality", false)]
            bool RedactLogs { get; }

            /// <summary>
            /// Value of setting with id App.SQLDebugLogMinimumExecutionMS
            /// </summary>
            [Obsolete("This setting is no longer used", false)]
            int SQLDebugLogMinimumExecutionMS { get; }

            /// <summary>
            /// Value of setting with id App.SQLLogDBTotals
            /// </summary>
            [Obsolete("This setting is no longer used", false)]
            bool SQLLogDBTotals { get; }

            /// <summary>
            /// Value of setting with id App.SQLDBTotalsHeader
            /// </summary>
            [Obsolete("This setting is no longer used", false)]
            bool SQLDBTotalsHeader { get; }

            /// <summary>
            /// Value of setting with id App.RedactedItems
            /// </summary>
            [Obsolete("This setting is no longer used", false)]
            string[] RedactedItems { get; }

            /// <summary>
            /// Value of setting with id App.UnRedactedColumns
            /// </summary>
            [Obsolete("This setting is no longer used", false)]
            string[] UnRedactedColumns { get; }

            /// <summary>
            /// Value of setting with id App.RedactedTables
            /// </summary>
            [Obsolete("This setting is no longer used", false)]
            string[] RedactedTables { get; }

            /// <summary>
            /// Value of setting with id App.EnableMetricRecording
            /// </summary>
            bool EnableRecordingMetrics { get; }

            /// <summary>
            /// Value of setting with id app.isPackageVersioningAvailiable
            /// </summary>
            bool IsPackageVersioningEnabled { get; }

            /// <summary>
            /// Value of setting with id App.CreateRegistrationIfNeeded
            /// </summary>
            bool CreateRegistrationIfNeeded { get; }

            /// <summary>
            /// Value of setting with id App.ConfigurationCacheMaxEntries
            /// </summary>
            int ConfigurationCacheMaxEntries { get; }

            /// <summary>
            /// Value of setting with id App.ConfigurationCacheSeconds
            /// </summary>
            int ConfigurationCacheSeconds { get; }

            /// <summary>
            /// Value of setting with id FilePathToEngineRoot
            /// </summary>
            [Obsolete("This setting is never read at runtime", false)]
            string FilePathToEngineRoot { get; }

            /// <summary>
            /// Value of setting with id App.HeuristicPackagePropertiesEnabled
            /// </summary>
            [Obsolete("This setting is no longer used. The same behavior can be achieved by setting the xAPI activity provider to CyririoActivityProvider in the content runtime xAPI properties.", false)]
            bool HeuristicPackagePropertiesEnabled { get; }

            /// <summary>
            /// Value of setting with id Api.AllowUnauthorizedContentVaultVerify
            /// </summary>
            bool ApiAllowUnauthorizedContentVaultVerify { get; }

            /// <summary>
            /// Value of setting with id API.X_Use403ResponseForExpiredTokens
            /// </summary>
            bool X_Use403ResponseForExpiredTokens { get; }

            /// <summary>
            /// Value of setting with id API.X_Use400ResponseForRecordResultsOnExitedLaunch
            /// </summary>
            bool X_Use400ResponseForRecordResultsOnExitedLaunch { get; }

            /// <summary>
            /// Value of setting with id API.X_AllowDeleteAllData
            /// </summary>
            bool X_AllowDeleteAllData { get; }

            /// <summary>
            /// Value of setting with id API.X_MostSpecificConfigurationScopeUsedInDB
            /// </summary>
            ConfigurationLevel X_MostSpecificConfigurationScopeUsedInDB { get; }

            /// <summary>
            /// Value of setting with id API.X_DeleteXAPIDataOnRegistrationDelete
            /// </summary>
            bool X_DeleteXAPIDataOnRegistrationDelete { get; }

            /// <summary>
            /// Value of setting with id API.X_TenantCacheLifetimeMS
            /// </summary>
            int X_TenantCacheLifetimeMS { get; }

            /// <summary>
            /// Value of setting with id API.X_ValidateApiTokenSub
            /// </summary>
            bool X_ValidateApiTokenSub { get; }

        }

        /// <summary>
        /// Interface encompassing all settings with category RegistrationRuntimeSettings
        /// </summary>
        public interface IRegistrationSettings
        {
            /// <summary>
            /// Value of setting with id App.Behavior.XapiRewriteStatementModifier
            /// </summary>
            Newtonsoft.Json.Linq.JObject XapiRewriteStatementModifier { get; }

            /// <summary>
            /// Value of setting with id App.Behavior.DirectlyUriHostedTinCanActivities
            /// </summary>
            bool UsePlayerForTinCanLaunches { get; }

            /// <summary>
            /// Value of setting with id API.CourseDeleteAttemptsDeleteFiles
            /// </summary>
            bool ApiCourseDeleteAttemptDeleteFiles { get; }

            /// <summary>
            /// Value of setting with id API.RollupRegistrationPostbackUrl
            /// </summary>
            string ApiRollupRegistrationPostBackUrl { get; }

            /// <summary>
            /// Value of setting with id API.RollupRegistrationSynchronous
            /// </summary>
            bool ApiRollupRegistrationSynchronous { get; }

            /// <summary>
            /// Value of setting with id API.RollupRegistrationAuthType
            /// </summary>
            string ApiRollupRegistrationAuthType { get; }

            /// <summary>
            /// Value of setting with id API.RollupRegistrationAuthUser
            /// </summary>
            string ApiRollupRegistrationAuthUser { get; }

            /// <summary>
            /// Value of setting with id API.RollupRegistrationAuthPassword
            /// </summary>
            string ApiRollupRegistrationAuthPassword { get; }

            /// <summary>
            /// Value of setting with id API.RollupRegistrationFormat
            /// </summary>
            string ApiRollupRegistrationFormat { get; }

            /// <summary>
            /// Value of setting with id API.RollupRegistrationDuringSession
            /// </summary>
            bool ApiRollupRegistrationDuringSession { get; }

            /// <summary>
            /// Value of setting with id App.Behavior.GenerateTinCanStatements
            /// </summary>
            bool GenerateTinCanLaunchStatements { get; }

            /// <summary>
            /// Value of setting with id App.Behavior.TinCanInteractionsEnabled
            /// </summary>
            bool TinCanInteractionsEnabled { get; }

            /// <summary>
            /// Value of setting with id App.DebugLogging.StorePlayerDebugLogsInFileStoreOnExit
            /// </summary>
            bool StorePlayerDebugLogsInFileStoreOnExit { get; }

            /// <summary>
            /// Value of setting with id app.RedirectOnExitUrl
            /// </summary>
            string RedirectOnExitUrl { get; }

            /// <summary>
            /// Value of setting with id App.UseModernPlayer
            /// </summary>
            bool UseModernPlayer { get; }

            /// <summary>
            /// Value of setting with id App.DefaultModernPlayerTheme
            /// </summary>
            string DefaultModernPlayerTheme { get; }

            /// <summary>
            /// Value of setting with id App.Behavior.WhenToRestartRegistration
            /// </summary>
            RegistrationInstanceIncrementTimingValue WhenToRestartRegistration { get; }

            /// <summary>
            /// Value of setting with id App.Behavior.AssignLatestVersionInsteadOfRestartRegistration
            /// </summary>
            bool AssignLatestVersionInsteadOfRestartRegistration { get; }

            /// <summary>
            /// Value of setting with id LaunchLink.Cmi5.EntitlementKeyAlternate
            /// </summary>
            string Cmi5EntitlementKeyAlternate { get; }

            /// <summary>
            /// Value of setting with id app.ConcurrentLaunchDetectionEnabled
            /// </summary>
            bool ConcurrentLaunchDetectionEnabled { get; }

            /// <summary>
            /// Value of setting with id app.ConcurrentLaunchDetectionHistoryRows
            /// </summary>
            int ConcurrentLaunchDetectionHistoryRows { get; }

            /// <summary>
            /// Value of setting with id app.ForceExitConcurrentLaunches
            /// </summary>
            bool ForceExitConcurrentLaunches { get; }

            /// <summary>
            /// Value of setting with id app.RemoteDeliverPageUrl
            /// </summary>
            string RemoteDeliverPageUrl { get; }

            /// <summary>
            /// Value of setting with id app.RemoteDeliverPageUrlMap
            /// </summary>
            string[] RemoteDeliverPageUrlMap { get; }

            /// <summary>
            /// Value of setting with id App.Player.PlayerCustomization.LegacyCustomizationScriptUrl
            /// </summary>
            string LegacyPlayerCustomizationScriptUrl { get; }

            /// <summary>
            /// Value of setting with id App.Player.PlayerCustomization.LegacyCustomizationStylesheetUrl
            /// </summary>
            string LegacyPlayerCustomizationStylesheetUrl { get; }

            /// <summary>
            /// Value of setting with id App.Player.PlayerCustomization.ModernCustomizationScriptUrl
            /// </summary>
            string ModernPlayerCustomizationScriptUrl { get; }

            /// <summary>
            /// Value of setting with id App.Player.PlayerCustomization.ModernCustomizationStylesheetUrl
            /// </summary>
            string ModernPlayerCustomizationStylesheetUrl { get; }

            /// <summary>
            /// Value of setting with id App.Player.PlayerCustomization.Logo
            /// </summary>
            string ModernPlayerCustomizationLogo { get; }

            /// <summary>
            /// Value of setting with id App.Player.PlayerCustomization.PrivacyPolicyUrl
            /// </summary>
            string PrivacyPolicyUrl { get; }

            /// <summary>
            /// Value of setting with id app.UseIntermediatePageAtStart
            /// </summary>
            bool IntermediatePageLoadAtStart { get; }

            /// <summary>
            /// Value of setting with id App.Behavior.OriginTrialTokens
            /// </summary>
            string[] OriginTrialTokens { get; }

            /// <summary>
            /// Value of setting with id app.ExitPlayerOnSingleScoClose
            /// </summary>
            bool ExitPlayerOnSingleScoClose { get; }

            /// <summary>
            /// Value of setting with id App.IsPlayerAvailableOffline
            /// </summary>
            YesNoValue PlayerIsAvailableOffline { get; }

            /// <summary>
            /// Value of setting with id App.RedirectOnRefreshUrl
            /// </summary>
            string RedirectOnRefreshUrl { get; }

            /// <summary>
            /// Value of setting with id app.RedirectLaunchPageOnExit
            /// </summary>
            bool RedirectLaunchPageOnExit { get; }

            /// <summary>
            /// Value of setting with id app.SupplementalQueryStringParametersForAllActivities
            /// </summary>
            string[] SupplementalQueryStringParametersForAllActivities { get; }

            /// <summary>
            /// Value of setting with id version.CompressRecordResults
            /// </summary>
            bool CompressRecordResultsPayload { get; }

            /// <summary>
            /// Value of setting with id version.UseDeltaRecordResults
            /// </summary>
            bool UseDeltaRecordResultsPayload { get; }

            /// <summary>
            /// Value of setting with id API.X_RollupOnTerminate
            /// </summary>
            bool X_RollupOnTerminate { get; }

            /// <summary>
            /// Value of setting with id API.X_RecordResultsMaxPayloadSizeInBytes
            /// </summary>
            int RecordResultsMaxPayloadSizeInBytes { get; }

            /// <summary>
            /// Value of setting with id app.PlayerShowFinishButton
            /// </summary>
            YesNoValue PlayerShowFinishButton { get; }

            /// <summary>
            /// Value of setting with id app.PlayerShowCloseItem
            /// </summary>
            YesNoValue PlayerShowCloseItem { get; }

            /// <summary>
            /// Value of setting with id app.PlayerShowHelp
            /// </summary>
            YesNoValue PlayerShowHelp { get; }

            /// <summary>
            /// Value of setting with id app.PlayerShowProgressBar
            /// </summary>
            YesNoValue PlayerShowProgressBar { get; }

            /// <summary>
            /// Value of setting with id app.PlayerUseMeasureProgress
            /// </summary>
            YesNoValue PlayerUseMeasureProgressBar { get; }

            /// <summary>
            /// Value of setting with id app.PlayerShowCourseStructure
            /// </summary>
            YesNoValue PlayerShowCourseStructure { get; }

            /// <summary>
            /// Value of setting with id app.PlayerCourseStructureStartsOpen
            /// </summary>
            YesNoValue PlayerCourseStructureStartsOpen { get; }

            /// <summary>
            /// Value of setting with id app.PlayerShowNavBar
            /// </summary>
            YesNoValue PlayerShowNavBar { get; }

            /// <summary>
            /// Value of setting with id app.PlayerShowTitleBar
            /// </summary>
            YesNoValue PlayerShowTitleBar { get; }

            /// <summary>
            /// Value of setting with id app.PlayerEnableFlowNav
            /// </summary>
            YesNoValue PlayerEnableFlowNav { get; }

            /// <summary>
            /// Value of setting with id app.PlayerEnableChoiceNav
            /// </summary>
            YesNoValue PlayerEnableChoiceNav { get; }

            /// <summary>
            /// Value of setting with id app.PlayerCourseStructureWidth
            /// </summary>
            int PlayerCourseStructureWidth { get; }

            /// <summary>
            /// Value of setting with id app.PlayerPreventRightClick
            /// </summary>
            YesNoValue PlayerPreventRightClick { get; }

            /// <summary>
            /// Value of setting with id app.PlayerInvalidMenuItemAction
            /// </summary>
            InvalidMenuItemActionValue PlayerInvalidMenuItemAction { get; }

            /// <summary>
            /// Value of setting with id App.Player.SuppressNavbarWhenForcedFrameset
            /// </summary>
            bool SuppressNavbarWhenForcedFrameset { get; }

            /// <summary>
            /// Value of setting with id App.Player.DesiredWidth
            /// </summary>
            int PlayerDesiredWidth { get; }

            /// <summary>
            /// Value of setting with id App.Player.DesiredHeight
            /// </summary>
            int PlayerDesiredHeight { get; }

            /// <summary>
            /// Value of setting with id App.Player.DesiredFullScreen
            /// </summary>
            YesNoValue PlayerDesiredFullScreen { get; }

            /// <summary>
            /// Value of setting with id App.Player.RequiredWidth
            /// </summary>
            int PlayerRequiredWidth { get; }

            /// <summary>
            /// Value of setting with id App.Player.RequiredHeight
            /// </summary>
            int PlayerRequiredHeight { get; }

            /// <summary>
            /// Value of setting with id App.Player.RequiredFullScreen
            /// </summary>
            YesNoValue PlayerRequiredFullScreen { get; }

            /// <summary>
            /// Value of setting with id app.PlayerScoLaunchType
            /// </summary>
            [Obsolete("This setting was only used by the flash player and no longer has any effect.", false)]
            LaunchTypeValue PlayerScoLaunchType { get; }

            /// <summary>
            /// Value of setting with id app.PlayerLaunchType
            /// </summary>
            LaunchTypeValue PlayerLaunchType { get; }

            /// <summary>
            /// Value of setting with id app.ForceFramesetUserAgentRegex
            /// </summary>
            [Obsolete("This setting is never read at runtime. Use Player.UseLegacyMobileFramesetBehavior to use the user agent regex from v21.3 and earlier runtimes.", false)]
            System.Text.RegularExpressions.Regex ForceFramesetUserAgentRegex { get; }

            /// <summary>
            /// Value of setting with id app.ForceFramesetByRegex
            /// </summary>
            [Obsolete("This setting is never read at runtime. Use Player.UseLegacyMobileFramesetBehavior to use the user agent regex from v21.3 and earlier runtimes.", false)]
            bool ForceFramesetByRegex { get; }

            /// <summary>
            /// Value of setting with id app.PlayerPreventWindowResize
            /// </summary>
            [Obsolete("This setting no longer has any effect and has been deprecated.", false)]
            YesNoValue PlayerPreventWindowResize { get; }

            /// <summary>
            /// Value of setting with id App.Player.UseLegacyMobileFramesetBehavior
            /// </summary>
            bool UseLegacyMobileFramesetBehavior { get; }

            /// <summary>
            /// Value of setting with id Player.MediaContentPathReplacementRegex
            /// </summary>
            System.Text.RegularExpressions.Regex MediaContentPathReplacementRegex { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIntermediateScoSatisfiedNormalExitAction
            /// </summary>
            ExitActionValue PlayerIntermediateScoSatisfiedNormalExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIntermediateScoSatisfiedSuspendExitAction
            /// </summary>
            ExitActionValue PlayerIntermediateScoSatisfiedSuspendExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIntermediateScoSatisfiedTimeoutExitAction
            /// </summary>
            ExitActionValue PlayerIntermediateScoSatisfiedTimeoutExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIntermediateScoSatisfiedLogoutExitAction
            /// </summary>
            ExitActionValue PlayerIntermediateScoSatisfiedLogoutExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIntermediateScoNotSatisfiedNormalExitAction
            /// </summary>
            ExitActionValue PlayerIntermediateScoNotSatisfiedNormalExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIntermediateScoNotSatisfiedSuspendExitAction
            /// </summary>
            ExitActionValue PlayerIntermediateScoNotSatisfiedSuspendExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIntermediateScoNotSatisfiedTimeoutExitAction
            /// </summary>
            ExitActionValue PlayerIntermediateScoNotSatisfiedTimeoutExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIntermediateScoNotSatisfiedLogoutExitAction
            /// </summary>
            ExitActionValue PlayerIntermediateScoNotSatisfiedLogoutExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinalScoCourseSatisfiedNormalExitAction
            /// </summary>
            ExitActionValue PlayerFinalScoCourseSatisfiedNormalExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinalScoCourseSatisfiedSuspendExitAction
            /// </summary>
            ExitActionValue PlayerFinalScoCourseSatisfiedSuspendExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinalScoCourseSatisfiedTimeoutExitAction
            /// </summary>
            ExitActionValue PlayerFinalScoCourseSatisfiedTimeoutExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinalScoCourseSatisfiedLogoutExitAction
            /// </summary>
            ExitActionValue PlayerFinalScoCourseSatisfiedLogoutExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinalScoCourseNotSatisfiedNormalExitAction
            /// </summary>
            ExitActionValue PlayerFinalScoCourseNotSatisfiedNormalExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinalScoCourseNotSatisfiedSuspendExitAction
            /// </summary>
            ExitActionValue PlayerFinalScoCourseNotSatisfiedSuspendExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinalScoCourseNotSatisfiedTimeoutExitAction
            /// </summary>
            ExitActionValue PlayerFinalScoCourseNotSatisfiedTimeoutExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinalScoCourseNotSatisfiedLogoutExitAction
            /// </summary>
            ExitActionValue PlayerFinalScoCourseNotSatisfiedLogoutExitAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerStatusDisplayPreferance
            /// </summary>
            StatusDisplayValue PlayerStatusDisplayPreference { get; }

            /// <summary>
            /// Value of setting with id app.PlayerScoreRollupModeValue
            /// </summary>
            ScoreRollupMethodValue PlayerScoreRollupModeValue { get; }

            /// <summary>
            /// Value of setting with id app.PlayerScoreRollupModeNumberOfScoringObjects
            /// </summary>
            int PlayerScoreRollupModeNumberOfScoringObjects { get; }

            /// <summary>
            /// Value of setting with id app.PlayerStatusRollupModeValue
            /// </summary>
            StatusRollupMethodValue PlayerStatusRollupModeValue { get; }

            /// <summary>
            /// Value of setting with id app.PlayerStatusRollupModeThresholdScore
            /// </summary>
            double PlayerStatusRollupModeThresholdScore { get; }

            /// <summary>
            /// Value of setting with id app.PlayerApplyRollupStatusToSuccess
            /// </summary>
            YesNoValue PlayerApplyRollupStatusToSuccess { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFirstScoIsPretest
            /// </summary>
            YesNoValue PlayerFirstScoIsPretest { get; }

            /// <summary>
            /// Value of setting with id app.PlayerWrapScoWindowsWithAPI
            /// </summary>
            YesNoValue PlayerWrapScoWindowWithApi { get; }

            /// <summary>
            /// Value of setting with id app.PlayerFinishCausesImmediateCommit
            /// </summary>
            YesNoValue PlayerFinishCausesImmediateCommit { get; }

            /// <summary>
            /// Value of setting with id app.PlayerAlwaysFlowToFirstSCO
            /// </summary>
            YesNoValue PlayerAlwaysFlowToFirstSco { get; }

            /// <summary>
            /// Value of setting with id app.PlayerLogoutCausesPlayerExit
            /// </summary>
            YesNoValue PlayerLogoutCausesPlayerExit { get; }

            /// <summary>
            /// Value of setting with id app.PlayerResetRunTimeData
            /// </summary>
            ResetRunTimeDataTimingValue PlayerResetRunTimeData { get; }

            /// <summary>
            /// Value of setting with id app.PlayerOfflineSynchMode
            /// </summary>
            RsopSynchModeType PlayerOfflineSynchMode { get; }

            /// <summary>
            /// Value of setting with id app.PlayerValidateInteractionResponses
            /// </summary>
            YesNoValue PlayerValidateInteractionResponses { get; }

            /// <summary>
            /// Value of setting with id app.PlayerLookaheadSequencerMode
            /// </summary>
            LookaheadSequencerModeValue PlayerLookaheadSequencerMode { get; }

            /// <summary>
            /// Value of setting with id app.PlayerScoreOverridesStatus
            /// </summary>
            YesNoValue PlayerScoreOverridesStatus { get; }

            /// <summary>
            /// Value of setting with id app.PlayerAllowCompleteStatusChange
            /// </summary>
            YesNoValue PlayerAllowCompleteStatusChange { get; }

            /// <summary>
            /// Value of setting with id app.PlayerScaleRawScore
            /// </summary>
            YesNoValue PlayerScaleRawScore { get; }

            /// <summary>
            /// Value of setting with id app.PlayerRollupEmptySetToUnknown
            /// </summary>
            YesNoValue PlayerRollupEmptySetToUnknown { get; }

            /// <summary>
            /// Value of setting with id app.PlayerReturnToLmsAction
            /// </summary>
            ReturnToLmsActionValue PlayerReturnToLmsAction { get; }

            /// <summary>
            /// Value of setting with id app.PlayerUseQuickLookaheadSequencer
            /// </summary>
            YesNoValue PlayerUseQuickLookaheadSequencer { get; }

            /// <summary>
            /// Value of setting with id app.PlayerForceDisableRootChoice
            /// </summary>
            YesNoValue PlayerForceDisableRootChoice { get; }

            /// <summary>
            /// Value of setting with id app.PlayerRollupRuntimeAtScoUnload
            /// </summary>
            YesNoValue PlayerRollupRuntimeAtScoUnload { get; }

            /// <summary>
            /// Value of setting with id app.PlayerForceObjectiveCompletionSetByContent
            /// </summary>
            YesNoValue PlayerForceObjectiveCompletionSetByContent { get; }

            /// <summary>
            /// Value of setting with id app.PlayerInvokeRollupAtSuspendAll
            /// </summary>
            YesNoValue PlayerInvokeRollupAtSuspendAll { get; }

            /// <summary>
            /// Value of setting with id app.PlayerCompletionStatOfFailedSuccessStat
            /// </summary>
            CompletionStatusValue PlayerCompletionStatOfFailedSuccessStat { get; }

            /// <summary>
            /// Value of setting with id app.PlayerSatisfiedCausesCompletion
            /// </summary>
            YesNoValue PlayerSatisfiedCausesCompletion { get; }

            /// <summary>
            /// Value of setting with id app.PlayerMakeStudentPrefsGlobalToCourse
            /// </summary>
            YesNoValue PlayerMakeStudentPrefsGlobalToCourse { get; }

            /// <summary>
            /// Value of setting with id app.PlayerLaunchCompletedRegsAsNoCredit
            /// </summary>
            YesNoValue PlayerLaunchCompletedRegsAsNoCredit { get; }

            /// <summary>
            /// Value of setting with id app.PlayerSuspendDataMaxLength
            /// </summary>
            int PlayerSuspendDataMaxLength { get; }

            /// <summary>
            /// Value of setting with id app.PlayerTimeLimit
            /// </summary>
            [Obsolete("The time limit is now pulled from the parent course configuration, and the default "
       + "value of -1 is treated as unlimited", false)]
            int PlayerTimeLimit { get; }

            /// <summary>
            /// Value of setting with id App.Player.IsCompletionTracked
            /// </summary>
            YesNoValue PlayerIsCompletionTracked { get; }

            /// <summary>
            /// Value of setting with id App.Player.IsSatisfactionTracked
            /// </summary>
            YesNoValue PlayerIsSatisfactionTracked { get; }

            /// <summary>
            /// Value of setting with id app.PlayerIsScoreTracked
            /// </summary>
            YesNoValue PlayerIsScoreTracked { get; }

            /// <summary>
            /// Value of setting with id App.MeaningfulResetData.IncompleteScore
            /// </summary>
            YesNoValue PlayerIsIncompleteScoreMeaningful { get; }

            /// <summary>
            /// Value of setting with id App.MeaningfulResetData.IncompleteSatisfaction
            /// </summary>
            YesNoValue PlayerIsIncompleteSatisfactionMeaningful { get; }

            /// <summary>
            /// Value of setting with id app.PlayerInternetExplorerCompatibilityMode
            /// </summary>
            InternetExplorerCompatibilityModeValue PlayerInternetExplorerCompatibilityMode { get; }

            /// <summary>
            /// Value of setting with id app.PromptOnPlayerClose
            /// </summary>
            bool PromptOnPlayerClose { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebuggingUsed
            /// </summary>
            bool PlayerDebugControlAudit { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugControlDetailed
            /// </summary>
            bool PlayerDebugControlDetailed { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugRTEAudit
            /// </summary>
            bool PlayerDebugRteAudit { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugRTEDetailed
            /// </summary>
            bool PlayerDebugRteDetailed { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugSequencingAudit
            /// </summary>
            bool PlayerDebugSequencingAudit { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugSequencingDetailed
            /// </summary>
            bool PlayerDebugSequencingDetailed { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugSequencingSimple
            /// </summary>
            bool PlayerDebugSequencingSimple { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugLookAheadAudit
            /// </summary>
            bool PlayerDebugLookAheadAudit { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugLookAheadDetailed
            /// </summary>
            bool PlayerDebugLookAheadDetailed { get; }

            /// <summary>
            /// Value of setting with id app.PlayerDebugIncludeTimestamps
            /// </summary>
            bool PlayerDebugIncludeTimestamps { get; }

            /// <summary>
            /// Value of setting with id app.EnableClientDebugger
            /// </summary>
            bool EnableClientDebugger { get; }

            /// <summary>
            /// Value of setting with id app.PlayerCaptureHistory
            /// </summary>
            YesNoValue PlayerCaptureHistory { get; }

            /// <summary>
            /// Value of setting with id app.PlayerCaptureHistoryDetailed
            /// </summary>
            YesNoValue PlayerCaptureHistoryDetailed { get; }

            /// <summary>
            /// Value of setting with id app.PlayerMaxFailedSubmissions
            /// </summary>
            int PlayerCommMaxFailedSubmissions { get; }

            /// <summary>
            /// Value of setting with id app.PlayerCommitFrequency
            /// </summary>
            int PlayerCommCommitFrequency { get; }

            /// <summary>
            /// Value of setting with id app.PreferSendBeacon
            /// </summary>
            bool PreferSendBeacon { get; }

            /// <summary>
            /// Value of setting with id App.MaxPersistRuntimeDataAttempts
            /// </summary>
            int MaxPersistRuntimeDataAttempts { get; }

            /// <summary>
            /// Value of setting with id App.DispatchLaunchStateOverride
            /// </summary>
            DispatchLaunchStateOverrideValue DispatchLaunchStateOverride { get; }

            /// <summary>
            /// Value of setting with id App.DispatchPollingFrequency
            /// </summary>
            int DispatchPollingFrequency { get; }

            /// <summary>
            /// Value of setting with id App.DispatchHideGetRegistrationErrorDuringTeardown
            /// </summary>
            bool DispatchHideGetRegistrationErrorDuringTeardown { get; }

            /// <summary>
            /// Value of setting with id App.DispatchMasteryScoreOverrideBehavior
            /// </summary>
            DispatchMasteryScoreOverrideBehaviorValue DispatchMasteryScoreOverrideBehavior { get; }

            /// <summary>
            /// Value of setting with id app.MediaContentCompletionThreshold
            /// </summary>
            int MediaContentCompletionThreshold { get; }

            /// <summary>
            /// Value of setting with id App.WebContentForceNewWindow
            /// </summary>
            bool WebContentForceNewWindow { get; }

            /// <summary>
            /// Value of setting with id app.MediaContentStylesheetPath
            /// </summary>
            string MediaContentStylesheetPath { get; }

            /// <summary>
            /// Value of setting with id app.AudioVideoContentStylesheetPath
            /// </summary>
            string AudioVideoContentStylesheetPath { get; }

            /// <summary>
            /// Value of setting with id app.PDFContentStylesheetPath
            /// </summary>
            string PDFContentStylesheetPath { get; }

            /// <summary>
            /// Value of setting with id app.PDFContentPageDurationThreshold
            /// </summary>
            int PDFContentPageDurationThreshold { get; }

            /// <summary>
            /// Value of setting with id app.Lang.ContentLangToURL
            /// </summary>
            ContentLanguageDefinition[] ContentLangToUrl { get; }

            /// <summary>
            /// Value of setting with id app.PDFContentScaling
            /// </summary>
            PDFContentScalingValue PDFContentScaling { get; }

            /// <summary>
            /// Value of setting with id app.PDFDownloadButton
            /// </summary>
            bool PDFDownloadButton { get; }

            /// <summary>
            /// Value of setting with id App.AudioVideoPlayer
            /// </summary>
            AudioVideoPlayerValue AudioVideoPlayer { get; }

            /// <summary>
            /// Value of setting with id app.AudioVideoPlayerQualitySourceList
            /// </summary>
            MultiQualitySource[] AudioVideoPlayerQualitySourceList { get; }

            /// <summary>
            /// Value of setting with id app.AudioVideoPlayerSeekForward
            /// </summary>
            int AudioVideoPlayerSeekForward { get; }

            /// <summary>
            /// Value of setting with id app.AudioVideoPlayerSeekBackward
            /// </summary>
            int AudioVideoPlayerSeekBackward { get; }

            /// <summary>
            /// Value of setting with id app.AudioVideoPlayerPlaybackRates
            /// </summary>
            string[] AudioVideoPlayerPlaybackRates { get; }

            /// <summary>
            /// Value of setting with id App.LTI.PrivacySettings
            /// </summary>
            [Obsolete("This setting is deprecated and no longer used by the runtime. Use App.LTI.Launch.LaunchRequest.* instead", false)]
            Lti11PrivacySettingValue Lti11PrivacySettings { get; }

            /// <summary>
            /// Value of setting with id App.LTI.Role.v13.DefaultDataSharingSetting
            /// </summary>
            Lti13PrivacySettingValue Lti13PrivacySettings { get; }

            /// <summary>
            /// Value of setting with id LTI.Roles
            /// </summary>
            string Lti11Roles { get; }

            /// <summary>
            /// Value of setting with id App.LTI.Role.v13.Roles
            /// </summary>
            string[] Lti13Roles { get; }

            /// <summary>
            /// Value of setting with id ContentVault.Enabled
            /// </summary>
            bool ContentVaultEnabled { get; }

            /// <summary>
            /// Value of setting with id ContentVault.AuthExpiry
            /// </summary>
            int ContentVaultAuthExpiry { get; }

            /// <summary>
            /// Value of setting with id ContentVault.SlidingAuthExpiryEnabled
            /// </summary>
            bool ContentVaultSlidingAuthExpiryEnabled { get; }

            /// <summary>
            /// Value of setting with id ContentVault.SlidingAuthExpiry
            /// </summary>
            int ContentVaultSlidingAuthExpiry { get; }

            /// <summary>
            /// Value of setting with id ContentVault.AuthFingerprintValidationEnabled
            /// </summary>
            bool ContentVaultAuthFingerprintValidationEnabled { get; }

            /// <summary>
            /// Value of setting with id ContentVault.IpAddressValidationEnabled
            /// </summary>
            bool ContentVaultIpAddressValidationEnabled { get; }

            /// <summary>
            /// Value of setting with id ContentVault.PathModifyingPrefix
            /// </summary>
            string ContentVaultPathModifyingPrefix { get; }

            /// <summary>
            /// Value of setting with id API.X_SkipLaunchPage
            /// </summary>
            bool X_SkipLaunchPage { get; }
        }
        /// <summary>
        /// Interface encompassing all settings with category SpecialSettings
        /// </summary>
        public interface ISpecialSettings
        {
            /// <summary>
            /// Value of setting with id LogicIntegrationClassloaderContext.AssemblyName
            /// </summary>
            [Obsolete("This setting is never read at runtime. To use a custom login, see https://docs.example/18.2.0/addingacustomusermanagementplugin.html", false)]
            string LogicIntegrationAssemblyName { get; }

            /// <summary>
            /// Value of setting with id LogicIntegrationClassloaderContext.ClassName
            /// </summary>
            [Obsolete("This setting is never read at runtime. To use a custom login, see https://docs.example/18.2.0/addingacustomusermanagementplugin.html", false)]
            string LogicIntegrationClassName { get; }

            /// <summary>
            /// Value of setting with id Encryption.Password
            /// </summary>
            string EncryptionPassword { get; }

            /// <summary>
            /// Value of setting with id Encryption.PreviousPassword
            /// </summary>
            string PreviousEncryptionPassword { get; }

            /// <summary>
            /// Value of setting with id Encryption.Encryptor
            /// </summary>
            string Encryptor { get; }

            /// <summary>
            /// Value of setting with id Encryption.PreviousEncryptor
            /// </summary>
            string PreviousEncryptor { get; }

            /// <summary>
            /// Value of setting with id Setting.EncryptConfigurationSettings.Exceptions
            /// </summary>
            string[] ConfigurationEncryptionExceptions { get; }

            /// <summary>
            /// Value of setting with id Setting.EncryptConfigurationSettings
            /// </summary>
            bool EncryptConfigurationSettings { get; }
        }
        /// <summary>
        /// Interface encompassing all settings with category SystemSettings
        /// </summary>
        public interface ISystemSettings
        {
            /// <summary>
            /// Value of setting with id app.xAPIEnabled
            /// </summary>
            bool XapiEnabled { get; }

            /// <summary>
            /// Value of setting with id xAPI.FacilitiesFactoryClass
            /// </summary>
            string XapiFacilitiesFactoryClassName { get; }

            /// <summary>
            /// Value of setting with id xAPI.FacilitiesFactory.AssemblyName
            /// </summary>
            string XapiFacilitiesFactoryAssemblyName { get; }

            /// <summary>
            /// Value of setting with id xAPI.MaxRequestSizeInBytes
            /// </summary>
            int XapiMaxRequestSizeInBytes { get; }

            /// <summary>
            /// Value of setting with id xAPI.ObjectStoreRepairs
            /// </summary>
            IFlags<TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.ObjectKeyRepairTypes> XapiObjectStoreRepairs { get; }

            /// <summary>
            /// Value of setting with id xAPI.EnablePublicEndpoint
            /// </summary>
            bool XapiEnablePublicEndpoint { get; }

            /// <summary>
            /// Value of setting with id xAPI.LaunchToken.LifeInSeconds
            /// </summary>
            int XapiLaunchTokenLifeInSeconds { get; }

            /// <summary>
            /// Value of setting with id xAPI.LaunchToken.UpdateLifeInSeconds
            /// </summary>
            int XapiLaunchTokenUpdateLifeInSeconds { get; }

            /// <summary>
            /// Value of setting with id xAPI.LaunchToken.CleanupEveryNSeconds
            /// </summary>
            int XapiLaunchTokenCleanupIntervalInSeconds { get; }

            /// <summary>
            /// Value of setting with id app.xAPIURLPrefix
            /// </summary>
            string xAPIUrlPrefix { get; }

            /// <summary>
            /// Value of setting with id API.AlternateIDDelimiter
            /// </summary>
            string ApiAlternateIdDelimiter { get; }

            /// <summary>
            /// Value of setting with id Api.Root
            /// </summary>
            string ApiRoot { get; }

            /// <summary>
            /// Value of setting with id NancyConsole.Password
            /// </summary>
            string NancyConsolePassword { get; }

            /// <summary>
            /// Value of setting with id API.PostbackProcessorSleepInSeconds
            /// </summary>
            int ApiPostbackProcessorSleepSeconds { get; }

            /// <summary>
            /// Value of setting with id API.ResultLimit
            /// </summary>
            int ApiResultLimit { get; }

            /// <summary>
            /// Value of setting with id API.ResultLimitSinceNotSpecified
            /// </summary>
            int ApiResultLimitSinceNotSpecified { get; }

            /// <summary>
            /// Value of setting with id API.BasicAuth.User
            /// </summary>
            ConfiguredAccount[] ApiBasicSystemAccounts { get; }

            /// <summary>
            /// Value of setting with id app.ImportResultsLocation
            /// </summary>
            string ImportLinkLocation { get; }

            /// <summary>
            /// Value of setting with id App.DefaultImportRedirectLocation
            /// </summary>
            string DefaultImportRedirectLocation { get; }

            /// <summary>
            /// Value of setting with id app.ConceptPackagePropsLoc
            /// </summary>
            string PackagePropertiesLocation { get; }

            /// <summary>
            /// Value of setting with id API.PingCheckDatabase
            /// </summary>
            bool ApiPingCheckDatabase { get; }

            /// <summary>
            /// Value of setting with id API.MaxAuthTokenLifetimeSeconds
            /// </summary>
            int ApiMaxAuthTokenLifetimeSeconds { get; }

            /// <summary>
            /// Value of setting with id App.MaximumRowsPerDBUpsert
            /// </summary>
            int MaxRowsPerDatabaseUpsert { get; }

            /// <summary>
            /// Value of setting with id App.MaximumBytesPerDBUpsert
            /// </summary>
            int MaxUpsertSizeInBytes { get; }

            /// <summary>
            /// Value of setting with id App.UpsertSizeOverheadPercent
            /// </summary>
            int UpsertSizeOverheadPercent { get; }

            /// <summary>
            /// Value of setting with id App.MaximumParametersPerDBUpsert
            /// </summary>
            int MaxParametersPerDatabaseUpsert { get; }

            /// <summary>
            /// Value of setting with id App.AttemptInsertBeforeUpsert
            /// </summary>
            NullableBoolean AttemptInsertBeforeUpsert { get; }

            /// <summary>
            /// Value of setting with id Tenancy.Use
            /// </summary>
            bool TenancyEnabled { get; }

            /// <summary>
            /// Value of setting with id Tenancy.AllowedTenantNames
            /// </summary>
            string[] AllowedTenantNames { get; }

            /// <summary>
            /// Value of setting with id Tenancy.tenantNewRegexOnly
            /// </summary>
            string AllowedTenantNameRegex { get; }

            /// <summary>
            /// Value of setting with id Websvc.forwardedhost
            /// </summary>
            string ForwardedHost { get; }

            /// <summary>
            /// Value of setting with id Websvc.forwardedprotocol
            /// </summary>
            string ForwardedProtocol { get; }

            /// <summary>
            /// Value of setting with id API.ExternalIds.encrypt
            /// </summary>
            bool EnableExternalIdEncryption { get; }

            /// <summary>
            /// Value of setting with id API.EncryptStatementForwardingPassword
            /// </summary>
            bool EncryptStatementForwardingPassword { get; }

            /// <summary>
            /// Value of setting with id API.HashAccountPasswords
            /// </summary>
            bool HashAccountPasswords { get; }

            /// <summary>
            /// Value of setting with id API.AbbreviatedExternalIdSerializationEnabled
            /// </summary>
            [Obsolete("Abbreviated serialization has been removed in favor of ExternalId and AlternateId members on all serialized resources", false)]
            bool AbbreviatedExternalIdSerializationEnabled { get; }

            /// <summary>
            /// Value of setting with id API.KeyLength
            /// </summary>
            int GeneratedKeyLength { get; }

            /// <summary>
            /// Value of setting with id feature.enableSSP
            /// </summary>
            bool SSPEnabled { get; }

            /// <summary>
            /// Value of setting with id feature.sspSizeAllocation
            /// </summary>
            int SSPSizeAllocation { get; }

            /// <summary>
            /// Value of setting with id app.CommitFrequency
            /// </summary>
            int DefaultCommCommitFrequency { get; }

            /// <summary>
            /// Value of setting with id app.JavaScriptLoggerAccount
            /// </summary>
            string JavaScriptLoggerAccount { get; }

            /// <summary>
            /// Value of setting with id app.UseCompressedJavascript
            /// </summary>
            bool UseCompressedJavascript { get; }

            /// <summary>
            /// Value of setting with id app.UserCountReportEnabled
            /// </summary>
            bool UserCountReportEnabled { get; }

            /// <summary>
            /// Value of setting with id app.UserCountReporting.daysBetweenReports
            /// </summary>
            int UserCountReportDaysBetweenReports { get; }

            /// <summary>
            /// Value of setting with id app.UserCountReporting.customerId
            /// </summary>
            string UserCountReportCustomerId { get; }

            /// <summary>
            /// Value of setting with id app.UserCountReporting.targetURL
            /// </summary>
            string UserCountReportTargetUrl { get; }

            /// <summary>
            /// Value of setting with id app.UserCountReporting.maxOffsetMS
            /// </summary>
            int UserCountReportMaxOffsetMS { get; }

            /// <summary>
            /// Value of setting with id app.UserCountReport.contractPeriodEndDate
            /// </summary>
            string UserCountReportContractPeriodEndDate { get; }

            /// <summary>
            /// Value of setting with id App.UserCountReport.LookBackDays
            /// </summary>
            int UserCountReportLookBackDays { get; }

            /// <summary>
            /// Value of setting with id App.SimpleQueue.RetryInitialDelaySeconds
            /// </summary>
            int SimpleQueueRetryInitialDelaySeconds { get; }

            /// <summary>
            /// Value of setting with id App.SimpleQueue.MaxOperationAttempts
            /// </summary>
            [Obsolete("This setting is deprecated and is no longer used.", false)]
            int SimpleQueueMaxTries { get; }

            /// <summary>
            /// Value of setting with id App.PostbackProcessorMaxBatchSize
            /// </summary>
            int ApiPostbackProcessorMaxBatchSize { get; }

            /// <summary>
            /// Value of setting with id app.RTLCultureCodes
            /// </summary>
            string RTLCultureCodes { get; }

            /// <summary>
            /// Value of setting with id app.AllowedRequests
            /// </summary>
            string[] AllowedRequests { get; }

            /// <summary>
            /// Value of setting with id App.OneSessionPerAICCLaunch
            /// </summary>
            bool AiccSessionPerLaunch { get; }

            /// <summary>
            /// Value of setting with id App.UpdateRunTimeDataLockExpireSeconds
            /// </summary>
            int UpdateRunTimeDataLockExpireSeconds { get; }

            /// <summary>
            /// Value of setting with id App.UpdateRunTimeDataLockWaitSeconds
            /// </summary>
            int UpdateRunTimeDataLockWaitSeconds { get; }

            /// <summary>
            /// Value of setting with id App.ManifestDirPathAcceptedRegex
            /// </summary>
            string ManifestDirPathAcceptedRegex { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.Enabled
            /// </summary>
            bool XapiStatementPipeEnabled { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.SleepTimeMilliseconds
            /// </summary>
            int XapiStatementPipeSleepTimeMilliseconds { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.MaxBackoffHours
            /// </summary>
            int XapiStatementPipeMaxBackoffHours { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.InactiveSourceMaxBackoffMilliseconds
            /// </summary>
            int XapiStatementPipeInactiveSourceMaxBackoffMilliseconds { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.BatchSize
            /// </summary>
            int XapiStatementPipeBatchSize { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.WebTimeoutMilliseconds
            /// </summary>
            int XapiStatementPipeWebTimeoutMilliseconds { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.LockTimeSeconds
            /// </summary>
            int XapiStatementPipeLockTimeSeconds { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.MaxAttempts
            /// </summary>
            int XapiStatementPipeMaxAttempts { get; }

            /// <summary>
            /// Value of setting with id App.StatementPipe.DestinationFilter
            /// </summary>
            string StatementPipeDestinationFilter { get; }

            /// <summary>
            /// Value of setting with id app.Dispatch.BaseUrl
            /// </summary>
            string DispatchBaseUrl { get; }

            /// <summary>
            /// Value of setting with id app.Dispatch.PollingBaseUrl
            /// </summary>
            string DispatchPollingBaseUrl { get; }

            /// <summary>
            /// Value of setting with id app.Dispatch.PrependDestinationIdForLearner
            /// </summary>
            bool DispatchPrependDestinationIdForLearner { get; }

            /// <summary>
            /// Value of setting with id app.Go1.PartnerPortalId
            /// </summary>
            int Go1PartnerPortalId { get; }

            /// <summary>
            /// Value of setting with id app.Go1.ProvisionRequestTimeoutSeconds
            /// </summary>
            int Go1ProvisionRequestTimeoutSeconds { get; }

            /// <summary>
            /// Value of setting with id App.ContentConnectorRemoteSearchTimeoutMS
            /// </summary>
            int ContentConnectorRemoteSearchTimeoutMS { get; }

            /// <summary>
            /// Value of setting with id App.LtiPlatformIssuer
            /// </summary>
            string LtiPlatformIssuer { get; }

            /// <summary>
            /// Value of setting with id Tenancy.X_PreventTinCanTokenDeletion
            /// </summary>
            [Obsolete("This setting is no longer used", false)]
            bool X_PreventTinCanTokenDeletion { get; }

            /// <summary>
            /// Value of setting with id API.X_StoreAICCRuntimeDataAsLob
            /// </summary>
            [Obsolete("This setting does not yet have an effect.", false)]
            bool X_StoreAICCRuntimeDataAsLob { get; }

            /// <summary>
            /// Value of setting with id Tenancy.X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage
            /// </summary>
            bool X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage { get; }

            /// <summary>
            /// Value of setting with id API.X_PreventNonPENSImportPostbacks
            /// </summary>
            bool X_PreventNonPENSImportPostbacks { get; }

        }

        /// <summary>
        /// Interface encompassing all settings with category TenantSettings
        /// </summary>
        public interface ITenantSettings
        {
            /// <summary>
            /// Value of setting with id App.Behavior.XapiRewriteStatementSchemeId
            /// </summary>
            string XapiRewriteStatementSchemeId { get; }

            /// <summary>
            /// Value of setting with id Player.Diagnostics.TenantHomePageURL
            /// </summary>
            [Obsolete("This setting is no longer used by the runtime code. Refer to content.Homepage.Url", false)]
            string SystemHomepageUrl { get; }

            /// <summary>
            /// Value of setting with id xAPI.FilesPath
            /// </summary>
            string XapiFilesPath { get; }

            /// <summary>
            /// Value of setting with id xAPI.LargeDocumentsPath
            /// </summary>
            string XapiLargeDocumentsPath { get; }

            /// <summary>
            /// Value of setting with id xAPI.LargeAttachmentsPath
            /// </summary>
            string XapiLargeAttachmentsPath { get; }

            /// <summary>
            /// Value of setting with id app.TinCanRootAccount
            /// </summary>
            [Obsolete("This setting has been deprecated in favor of using a registration creation post-processor", false)]
            string TinCanRootAccount { get; }

            /// <summary>
            /// Value of setting with id xAPI.HashContentFilesForActivityId
            /// </summary>
            bool HashContentFilesForActivityId { get; }

            /// <summary>
            /// Value of setting with id xAPI.XapiValidations
            /// </summary>
            IFlags<XapiValidation> XapiValidations { get; }

            /// <summary>
            /// Value of setting with id app.XapiPostProcessContextParameters
            /// </summary>
            [Obsolete("This setting is no longer used and has been deprecated.", false)]
            string[] XapiPostProcessContextParameters { get; }

            /// <summary>
            /// Value of setting with id app.BadPlayerXapiErrorMessages
            /// </summary>
            [Obsolete("This setting is never read at runtime and is outdated.", false)]
            string[] BadPlayerXapiErrorMessages { get; }

            /// <summary>
            /// Value of setting with id app.EnableExistingActivityIdParserWarnings
            /// </summary>
            bool EnableExistingActivityIdParserWarnings { get; }

            /// <summary>
            /// Value of setting with id xAPI.MaxSizeForDatabaseInBytes
            /// </summary>
            int XapiMaxSizeForDatabaseInBytes { get; }

            /// <summary>
            /// Value of setting with id app.xAPIURL
            /// </summary>
            string xAPIUrl { get; }

            /// <summary>
            /// Value of setting with id xAPI.LRSAuthCallbackCache.MaxSize
            /// </summary>
            int LrsAuthCallbackMaxCacheSize { get; }

            /// <summary>
            /// Value of setting with id LRS.AuthCallback.URL
            /// </summary>
            string LrsAuthCallbackUrl { get; }

            /// <summary>
            /// Value of setting with id xAPI.LRSAuthCallbackCache.SecondsSuccess
            /// </summary>
            int LrsAuthCacheSecondsSuccess { get; }

            /// <summary>
            /// Value of setting with id xAPI.LRSAuthCallbackCache.SecondsFailure
            /// </summary>
            int LrsAuthCacheSecondsFailure { get; }

            /// <summary>
            /// Value of setting with id xAPI.BasicAuth.User
            /// </summary>
            ConfiguredAccount[] XapiBasicAccounts { get; }

            /// <summary>
            /// Value of setting with id app.ImportResultsPostBackURL
            /// </summary>
            [Obsolete("This setting is no longer used and has been deprecated in favor of API.ResultsUploadNotificationUrl, XapiDocumentUploadNotificationUrl, and XapiAttachmentUploadNotificationUrl.", false)]
            string ApiImportResultsPostBackUrl { get; }

            /// <summary>
            /// Value of setting with id API.BasicAuth.Tenant.User
            /// </summary>
            ConfiguredAccount[] ApiBasicTenantAccounts { get; }

            /// <summary>
            /// Value of setting with id API.TokenSecret
            /// </summary>
            string ApiTokenSecret { get; }

            /// <summary>
            /// Value of setting with id API.TokenPostbackValidHours
            /// </summary>
            int ApiTokenPostbackValidHours { get; }

            /// <summary>
            /// Value of setting with id API.UseCookiesForLaunch
            /// </summary>
            bool ApiUseSignedLaunchLinks { get; }

            /// <summary>
            /// Value of setting with id API.Import.ManifestIsSynchronous
            /// </summary>
            bool ApiManifestImportIsSynchronous { get; }

            /// <summary>
            /// Value of setting with id API.Import.ManifestValidationOnlyCourseId
            /// </summary>
            string ApiImportManifestValidationOnlyCourseId { get; }

            /// <summary>
            /// Value of setting with id app.WebHooks.Auth
            /// </summary>
            Newtonsoft.Json.Linq.JObject WebHookAuthConfiguration { get; }

            /// <summary>
            /// Value of setting with id app.WebHooks.UserAgent
            /// </summary>
            string WebHookCustomUserAgent { get; }

            /// <summary>
            /// Value of setting with id API.CORS.OriginDomainWhitelist
            /// </summary>
            string[] CORSOriginDomainWhitelist { get; }

            /// <summary>
            /// Value of setting with id API.CORS.AllowCredentials
            /// </summary>
            bool CORSAllowCredentials { get; }

            /// <summary>
            /// Value of setting with id API.CORS.AdditionalAllowedHeaders
            /// </summary>
            string[] CORSAdditionalAllowedHeaders { get; }

            /// <summary>
            /// Value of setting with id API.PostbackTimeoutSeconds
            /// </summary>
            int ApiPostbackTimeoutSeconds { get; }

            /// <summary>
            /// Value of setting with id API.PostbackDataModelVersion
            /// </summary>
            ApiVersion ApiPostbackDataModelVersion { get; }

            /// <summary>
            /// Value of setting with id app.JDBC.ConnectionString
            /// </summary>
            string TenantDatabaseConnectionString { get; }

            /// <summary>
            /// Value of setting with id Tenant.DB.DataSourceURL.Reader
            /// </summary>
            string TenantDatabaseReadReplicaConnectionString { get; }

            /// <summary>
            /// Value of setting with id Tenant.DB.DataSourceURL.Reader.maxExpectedLagMS
            /// </summary>
            int ReadReplicaMaximumExpectedLagMS { get; }

            /// <summary>
            /// Value of setting with id App.AICCSessionIDExternalValueExclusions
            /// </summary>
            string[] AiccSessionIdExternalConfigExclusions { get; }

            /// <summary>
            /// Value of setting with id OFFLINE.UseServerTimestampForState
            /// </summary>
            bool UseStatementTimestampInRegistrationUpdates { get; }

            /// <summary>
            /// Value of setting with id app.ValidateManifestsUsingXSD
            /// </summary>
            bool ValidateManifestsUsingXsd { get; }

            /// <summary>
            /// Value of setting with id PathToContentRoot.Location
            /// </summary>
            string WebPathToContentRoot { get; }

            /// <summary>
            /// Value of setting with id PathToContentRoot.Location.History
            /// </summary>
            [Obsolete("This setting is never read at runtime or configured during tenant creation. It is likely unnecessary and the functionality will be removed.", false)]
            string[] WebPathToContentRootHistory { get; }

            /// <summary>
            /// Value of setting with id ContentAuthCookieFactoryName
            /// </summary>
            [Obsolete("This setting is set to a particular GUID, but is never read and all tenants are given a new GUID at creation, making it irrelevant.", false)]
            string ContentAuthCookieFactory { get; }

            /// <summary>
            /// Value of setting with id FilePathToContentRoot
            /// </summary>
            string FilePathToContentRoot { get; }

            /// <summary>
            /// Value of setting with id app.FilePath.PathToUploadedZippedPackage
            /// </summary>
            [Obsolete("This setting is not used.", false)]
            string FilePathToUploadedZippedPackage { get; }

            /// <summary>
            /// Value of setting with id FilePath.DebugFile.Location
            /// </summary>
            string PlayerDebugLogsStorageLocation { get; }

            /// <summary>
            /// Value of setting with id OFFLINE.contentPathAcceptedRegex
            /// </summary>
            string OfflineContentPathAcceptedRegex { get; }

            /// <summary>
            /// Value of setting with id OFFLINE.PathToContentRoot
            /// </summary>
            [Obsolete("This setting is deprecated in favor of OFFLINE.ContentAccess.Base.Path and OFFLINE.ContentAccess.Staging.Path", false)]
            string OfflinePathToContentRoot { get; }

            /// <summary>
            /// Value of setting with id OFFLINE.outputLocation
            /// </summary>
            string OfflineZipOutputLocation { get; }

            /// <summary>
            /// Value of setting with id OFFLINE.Exporter.XML.typeExclusions
            /// </summary>
            string[] OfflineExporterFileTypeExclusions { get; }

            /// <summary>
            /// Value of setting with id App.VacuumLaunchHistory
            /// </summary>
            bool ShouldExpireLaunchHistory { get; }

            /// <summary>
            /// Value of setting with id App.LaunchHistoryLifeLimitDays
            /// </summary>
            int ExpireLaunchHistoryAfterDays { get; }

            /// <summary>
            /// Value of setting with id App.XapiStatementPipe.CooldownMilliseconds
            /// </summary>
            int XapiStatementPipeCooldownMilliseconds { get; }

            /// <summary>
            /// Value of setting with id App.Dispatch.Debug.PreferLti10
            /// </summary>
            bool DispatchDebugPreferLti10 { get; }

            /// <summary>
            /// Value of setting with id App.Dispatch.LtiSessionTimeSeconds
            /// </summary>
            int DispatchLtiSessionTimeSeconds { get; }

            /// <summary>
            /// Value of setting with id App.Dispatch.StatusAuthoritativeSource
            /// </summary>
            DispatchStatusAuthoritativeSourceValue DispatchStatusAuthoritativeSource { get; }

            /// <summary>
            /// Value of setting with id App.Dispatch.PollingFailureAction
            /// </summary>
            DispatchPollingFailureActionValue DispatchPollingFailureAction { get; }

            /// <summary>
            /// Value of setting with id app.Dispatch.LaunchToken.ExpirySeconds
            /// </summary>
            int DispatchLaunchTokenExpiry { get; }

            /// <summary>
            /// Value of setting with id App.Go1.APIKey
            /// </summary>
            string Go1ApiKey { get; }

            /// <summary>
            /// Value of setting with id App.Go1.APISecret
            /// </summary>
            string Go1ApiSecret { get; }

            /// <summary>
            /// Value of setting with id App.Go1.PortalAdminEmail
            /// </summary>
            string Go1PortalAdminEmail { get; }

            /// <summary>
            /// Value of setting with id App.Go1.PortalAdminPassword
            /// </summary>
            string Go1PortalAdminPassword { get; }

            /// <summary>
            /// Value of setting with id App.Go1.UseDevServers
            /// </summary>
            bool Go1UseDevServers { get; }

            /// <summary>
            /// Value of setting with id feature.mediaContentActivityAUVersion
            /// </summary>
            string MediaContentAUVersion { get; }

            /// <summary>
            /// Value of setting with id App.LTI.ContentPackage.VendorSettings.ProductFamilyCode
            /// </summary>
            [Obsolete("This setting is a part of the native portion of the runtime and is never used by LTI.", false)]
            string LtiConsumerProductFamily { get; }

            /// <summary>
            /// Value of setting with id LTI.Consumer.VendorSettings.SchemaVersion
            /// </summary>
            string LtiConsumerVersion { get; }

            /// <summary>
            /// Value of setting with id LTI.Consumer.VendorSettings.ProductInfo.ProductName.DefaultValue
            /// </summary>
            string LtiConsumerName { get; }

            /// <summary>
            /// Value of setting with id App.LTI.Role.v13.ProductInfo.ProductIdentifier
            /// </summary>
            string LtiConsumerIdentifier { get; }

            /// <summary>
            /// Value of setting with id LTI.Consumer.VendorSettings.ProductInfo.Description.DefaultValue
            /// </summary>
            string LtiConsumerDescription { get; }

            /// <summary>
            /// Value of setting with id LTI.Consumer.VendorSettings.ProductInfo.Url.DefaultValue
            /// </summary>
            string LtiConsumerUrl { get; }

            /// <summary>
            /// Value of setting with id App.LTI.Role.v13.ProductInfo.TechnicalSupportEmail
            /// </summary>
            string LtiConsumerEmail { get; }

            /// <summary>
            /// Value of setting with id App.LTI.Role.Seed.ExpirySeconds
            /// </summary>
            int LtiJsonWebTokenExpiry { get; }

            /// <summary>
            /// Value of setting with id LTI.Launch.Base.Url
            /// </summary>
            string LtiBaseUrl { get; }

            /// <summary>
            /// Value of setting with id API.X_LimitPackageInfoInRegistrationResults
            /// </summary>
            bool X_LimitPackageInfoInRegistrationResults { get; }

            /// <summary>
            /// Value of setting with id API.X_RequireIdForDestinationAndDispatchDelete
            /// </summary>
            bool X_RequireIdForDestinationAndDispatchDelete { get; }

            /// <summary>
            /// Value of setting with id API.X_PackagePropertiesFirst
            /// </summary>
            bool X_PackagePropertiesFirst { get; }

            /// <summary>
            /// Value of setting with id API.X_EnableSkipLaunchPage
            /// </summary>
            bool X_EnableSkipLaunchPage { get; }

            /// <summary>
            /// Value of setting with id API.X_MitigateBrokenXapiAgentIds
            /// </summary>
            bool X_MitigateBrokenXapiAgentIds { get; }

        }

        #endregion

    }

    /// <summary>
    /// Storage for configuration settings which does nothing.
    /// </summary>
    /// <seealso cref="TorsaNor.ScormContentPlayer.Logic.Configuration.IConfigurationStorage" />
    public class NullConfigurationStorage : IConfigurationStorage
    {
        /// <summary>
        /// A single store serves every scope for the life of this instance, and nothing is ever
        /// added to it in this class. Anything a caller puts into it directly would show up under
        /// every scope.
        /// </summary>
        private IEnumerableKeyValueStore NullStore = new SimpleKeyValueStore("Null");

        /// <inheritdoc />
        public NullConfigurationStorage()
        {
        }

        /// <inheritdoc />
        public IEnumerableKeyValueStore GetScopedSettings(ConfigurationScope scope)
        {
            // The scope is never examined, so any scope gets the same shared store back, and a
            // null scope is not rejected here. The result is never null.
            return NullStore;
        }

        /// <inheritdoc />
        public void WriteSettings(ConfigurationScope scope, ICollection<KeyValuePair<string, string>> settings)
        {
            // This throws before looking at its arguments, so null or empty settings fail the same
            // way as real ones. Callers that persist settings must not be handed this storage.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public bool DeleteSetting(ConfigurationScope scope, string settingId)
        {
            // This never returns true or false; every delete throws, whether or not the id exists.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void Clear()
        {
            // Clearing is refused rather than ignored, so a reset against this storage fails
            // loudly instead of appearing to succeed.
            throw new NotSupportedException();
        }
    }

}
