/*
 * Declares post, get, put and delete operations on configuration settings, each taking the
 * ExternalConfiguration first. Single settings are addressed by a String settingId, lists come
 * back as ConfigListSchema, and post takes a SettingsPostSchema.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.definition
{
    public interface IConfiguration
    {
        [ExcludeFromCodeCoverage] // Totally generated interface
        void postConfiguration(ExternalConfiguration configuration, SettingsPostSchema entity );


        [ExcludeFromCodeCoverage] // Totally generated interface
        ConfigListSchema getConfiguration(ExternalConfiguration configuration );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void putConfiguration(ExternalConfiguration configuration, SettingSchema entity, String settingId );


        /// <summary>
        /// Overload of getConfiguration: adding a settingId returns one SettingSchema instead of
        /// the ConfigListSchema list.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingSchema getConfiguration(ExternalConfiguration configuration, String settingId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void deleteConfigurationAtThisLevel(ExternalConfiguration configuration, String settingId );


        /// <summary>
        /// Same parameters as the settingId overload of getConfiguration, so only the method name
        /// tells the two lookups apart.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingSchema getConfigurationAtThisLevel(ExternalConfiguration configuration, String settingId );


        [ExcludeFromCodeCoverage] // Totally generated interface
        void postConfigurationUpdateEncryptedSettings(ExternalConfiguration configuration);

    }
}
