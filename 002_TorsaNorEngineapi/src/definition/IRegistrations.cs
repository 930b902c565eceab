/*
 * Declares the registration operations: creating and deleting registrations, listing and counting
 * them, managing instances, reading and changing per-instance configuration, building launch
 * links, and reading progress and launch history. Parameters are ordered alphabetically by name
 * rather than with the configuration first, so getRegistrations and getRegistrationInstances take
 * the before string ahead of the ExternalConfiguration. Most reads take a long instance alongside
 * the ExternalRegistrationId, but deleteRegistration, deleteRegistrationProgress and
 * deleteRegistrationGlobalData take the registration id alone.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.definition
{
    public interface IRegistrations
    {
        /// <summary>
        /// Two postRegistrations overloads: one takes a whole RegistrationSchema, the other spells
        /// out forCredit, packageId and registration, and both take a long courseVersion.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void postRegistrations(ExternalConfiguration configuration, long courseVersion, RegistrationSchema entity );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void postRegistrations(ExternalConfiguration configuration, long courseVersion, bool forCredit, ExternalPackageId packageId, ExternalRegistrationId registration );


        /// <summary>
        /// A call reads getRegistrations(before, cfg, courseId, learnerId, more, since), with the
        /// configuration in second place.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        RegistrationListSchema getRegistrations(String before, ExternalConfiguration configuration, ExternalPackageId courseId, String learnerId, String more, String since );


        /// <summary>
        /// Counts by course only, with no learner filter unlike getRegistrations.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        IntegerResultSchema getRegistrationsCount(ExternalConfiguration configuration, ExternalPackageId courseId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteRegistration(ExternalConfiguration configuration, ExternalRegistrationId registrationId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        MinimalRegistrationSummarySchema getRegistration(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId );


        /// <summary>
        /// Takes no instance number, only forCredit and the registration id.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void postRegistrationInstances(ExternalConfiguration configuration, bool forCredit, ExternalRegistrationId registrationId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        RegistrationListSchema getRegistrationInstances(String before, ExternalConfiguration configuration, String more, ExternalRegistrationId registrationId, String since );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void postRegistrationConfiguration(ExternalConfiguration configuration, SettingsPostSchema entity, long instance, ExternalRegistrationId registrationId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        ConfigListSchema getRegistrationConfiguration(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void putRegistrationConfiguration(ExternalConfiguration configuration, SettingSchema entity, long instance, ExternalRegistrationId registrationId, String settingId );


        /// <summary>
        /// Overload of getRegistrationConfiguration: adding settingId returns one SettingSchema in
        /// place of the ConfigListSchema list.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingSchema getRegistrationConfiguration(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId, String settingId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteRegistrationConfigurationAtThisLevel(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId, String settingId );


        /// <summary>
        /// Same parameters as the settingId overload of getRegistrationConfiguration, so only the
        /// name separates the two.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingSchema getRegistrationConfigurationAtThisLevel(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId, String settingId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        IdSchema getRegistrationXapiRegistrationId(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId );


        /// <summary>
        /// Unlike getCoursePreview, this takes a tracking flag and no version; the positional order
        /// is expiry, forceReview, redirectOnExitUrl, registrationId, startSco, tracking.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        LaunchLinkSchema getRegistrationLaunchLink(ExternalConfiguration configuration, long expiry, bool forceReview, String redirectOnExitUrl, ExternalRegistrationId registrationId, String startSco, bool tracking );


        [ExcludeFromCodeCoverage] // Totally generated interface
        IntegerResultSchema getRegistrationLastInstance(ExternalConfiguration configuration, ExternalRegistrationId registrationId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteRegistrationProgress(ExternalConfiguration configuration, ExternalRegistrationId registrationId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        RegistrationSummarySchema getRegistrationProgress(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        RegistrationSummarySchema getRegistrationProgressDetail(ExternalConfiguration configuration, long instance, ExternalRegistrationId registrationId );


        /// <summary>
        /// includeHistoryLog comes before instance because of the alphabetical order, so swapping
        /// the bool and long positions fails to compile rather than binding the wrong value.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        LaunchHistoryListSchema getRegistrationLaunchHistory(ExternalConfiguration configuration, bool includeHistoryLog, long instance, ExternalRegistrationId registrationId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteRegistrationGlobalData(ExternalConfiguration configuration, ExternalRegistrationId registrationId );

    }
}
