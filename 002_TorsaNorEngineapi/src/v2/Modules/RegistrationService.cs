/*
 * Declares the v2 registration operations: creating, reading, configuring and deleting
 * registrations and their instances, plus launch links, launch history, progress, xAPI statements
 * and LTI outcomes. All methods except LtiBasicOutcomes take the engine's ExternalConfiguration
 * first, aliased here as ScormEngineConfiguration. The instance-level methods mirror the
 * registration-level ones with an added instanceId. Statement and instance queries take NodaTime
 * ZonedDateTime values for since and until, plus a more string.
 */
using System;
using NodaTime;
using TorsaNor.Engine.api.v2.Models;
using ScormEngineConfiguration = TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration;

namespace TorsaNor.Engine.api.v2.Modules
{
    #region Service Interface

    public interface RegistrationService
    {
        void CreateNewRegistrationInstance(ScormEngineConfiguration configuration,
            String registrationId);
        /// <summary>
        /// courseVersion is Int32?, so a caller can leave the course version out and pass only the
        /// registration schema.
        /// </summary>
        void CreateRegistration(ScormEngineConfiguration configuration,
            CreateRegistrationSchema registration, Int32? courseVersion);
        LaunchLinkSchema BuildRegistrationLaunchLink(ScormEngineConfiguration configuration,
            String registrationId, LaunchLinkRequestSchema launchLinkRequest);
        /// <summary>
        /// Takes the same nullable courseVersion as CreateRegistration, but returns a
        /// LaunchLinkSchema instead of void.
        /// </summary>
        LaunchLinkSchema CreateRegistrationWithLaunchLink(ScormEngineConfiguration configuration,
            CreateRegistrationWithLaunchLinkSchema createRequest, Int32? courseVersion);
        void DeleteRegistration(ScormEngineConfiguration configuration, 
            String registrationId);
        void DeleteRegistrationConfigurationSetting(ScormEngineConfiguration configuration, 
            String registrationId, String settingId);
        void DeleteRegistrationGlobalData(ScormEngineConfiguration configuration, 
            String registrationId);
        /// <summary>
        /// instanceId is declared Int32? here and in every other method that takes an instance id,
        /// so null is a legal argument at the signature level.
        /// </summary>
        void DeleteRegistrationInstance(ScormEngineConfiguration configuration, 
            String registrationId, Int32? instanceId);
        void DeleteRegistrationInstanceConfigurationSetting(ScormEngineConfiguration configuration, 
            String registrationId, Int32? instanceId, String settingId);
        void DeleteRegistrationProgress(ScormEngineConfiguration configuration, 
            String registrationId);
        void GetRegistration(ScormEngineConfiguration configuration, 
            String registrationId);
        /// <summary>
        /// Each of the four flags is Boolean?, so a caller can set any subset of them and leave the
        /// others null.
        /// </summary>
        SettingListSchema GetRegistrationConfiguration(ScormEngineConfiguration configuration, 
            String registrationId, Boolean? includeMetadata, Boolean? includeHiddenSettings, 
            Boolean? includeSecretSettings, Boolean? processReplacementTokens);
        SettingListSchema GetRegistrationInstanceConfiguration(ScormEngineConfiguration configuration, 
            String registrationId, Int32? instanceId, Boolean? includeMetadata, Boolean? includeHiddenSettings, 
            Boolean? includeSecretSettings, Boolean? processReplacementTokens);
        LaunchHistoryListSchema GetRegistrationInstanceLaunchHistory(ScormEngineConfiguration configuration, 
            String registrationId, Int32? instanceId, Boolean? includeHistoryLog);
        /// <summary>
        /// Takes the same flags as GetRegistrationProgress, with instanceId added to pick one
        /// instance of the registration.
        /// </summary>
        RegistrationSchema GetRegistrationInstanceProgress(ScormEngineConfiguration configuration, 
            String registrationId, Int32? instanceId, Boolean? includeChildResults, Boolean? includeInteractionsAndObjectives, 
            Boolean? includeRuntime, Boolean? createXapiRegistrationIdIfAbsent);
        /// <summary>
        /// since and until are nullable ZonedDateTime values, so each carries its own time zone.
        /// Either of them can be omitted.
        /// </summary>
        XapiStatementResult GetRegistrationInstanceStatements(ScormEngineConfiguration configuration, 
            String registrationId, Int32? instanceId, ZonedDateTime? since, ZonedDateTime? until, 
            String more);
        /// <summary>
        /// Combines the since, until and more arguments of the statement queries with the result
        /// flags of the progress queries, and has no instanceId.
        /// </summary>
        RegistrationListSchema GetRegistrationInstances(ScormEngineConfiguration configuration, 
            String registrationId, ZonedDateTime? since, ZonedDateTime? until, String more, 
            Boolean? includeChildResults, Boolean? includeInteractionsAndObjectives, Boolean? includeRuntime);
        LaunchHistoryListSchema GetRegistrationLaunchHistory(ScormEngineConfiguration configuration, 
            String registrationId, Boolean? includeHistoryLog);
        RegistrationSchema GetRegistrationProgress(ScormEngineConfiguration configuration, 
            String registrationId, Boolean? includeChildResults, Boolean? includeInteractionsAndObjectives, 
            Boolean? includeRuntime, Boolean? createXapiRegistrationIdIfAbsent);
        XapiStatementResult GetRegistrationStatements(ScormEngineConfiguration configuration, 
            String registrationId, ZonedDateTime? since, ZonedDateTime? until, 
            String more);
        /// <summary>
        /// This is the only query keyed by courseId and learnerId instead of a registrationId. The
        /// string and String parameters it mixes are the same C# type.
        /// </summary>
        RegistrationListSchema GetRegistrations(ScormEngineConfiguration configuration, 
            String courseId, string learnerId, ZonedDateTime? since, ZonedDateTime? until, string more, 
            Boolean? includeChildResults, Boolean? includeInteractionsAndObjectives, Boolean? includeRuntime);
        /// <summary>
        /// This is the only member without a configuration parameter. It takes the outcomes request
        /// as a raw string and returns a raw string.
        /// </summary>
        string LtiBasicOutcomes(string outcomesRequest);
        /// <summary>
        /// This is the write side of GetRegistrationConfiguration. The instance variant below
        /// differs only by its added instanceId.
        /// </summary>
        void SetRegistrationConfiguration(ScormEngineConfiguration configuration,
            String registrationId, SettingsPostSchema configurationSettings);
        void SetRegistrationInstanceConfiguration(ScormEngineConfiguration configuration,
            String registrationId, Int32? instanceId, SettingsPostSchema configurationSettings);
    }

    #endregion

}
