using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Configuration service for writing configuration
    /// using the more structured, database oriented configuration
    /// service.
    /// </summary>
    public class ConfigurationWriter
    {
        /// <summary>
        /// Add a single setting pair to a collection
        /// </summary>
        /// <param name="id">id of a setting</param>
        /// <param name="value">value of a setting</param>
        /// <returns>the collection containing just the set value</returns>
        public static ICollection<KeyValuePair<string, string>> SettingAsCollection(string id, string value)
        {
            var ret = new List<KeyValuePair<string, string>>(1);
            ret.Add(new KeyValuePair<string, string>(id, value));
            return ret;
        }


        private readonly ConfigurationScope _scope;

        /// <summary>
        /// Access to the scope used by the writer
        /// </summary>
        public ConfigurationScope Scope {
            get {
                return _scope;
            }
        }



        /// <summary>
        /// Constructor which accepts the configuration
        /// scope for the writer.
        /// </summary>
        /// <param name="scope"></param>
        public ConfigurationWriter(ConfigurationScope scope)
        {
            _scope = scope;
        }

        /// <summary>
        /// Write a collection of key/value pairs to the currently scoped configuration location.
        /// May raise configuration validation exceptions.
        /// </summary>
        /// <param name="settings">collection of settings to write</param>
        public void WriteSettings(ICollection<KeyValuePair<string, string>> settings)
        {
            // Defaults to rejecting empty values rather than skipping them.
            WriteSettings(settings, false);
        }

        /// <summary>
        /// Write a collection of key/value pairs to the currently scoped configuration location.
        /// May raise configuration validation exceptions.
        /// </summary>
        /// <param name="settings">collection of settings to write</param>
        /// <param name="ignoreEmpty">if true, any empty value settings will be ignored, vs causing a validation failure</param>
        public void WriteSettings(ICollection<KeyValuePair<string, string>> settings, bool ignoreEmpty)
        {
            // The whole collection is validated before anything is written. One invalid entry
            // throws, and nothing from this call is stored.
            var newSettings = GetValidatedSettingsToWrite(settings, ignoreEmpty);
            SystemDataAccess.Configuration.WriteSettings(_scope, newSettings);
        }

        /// <summary>
        /// Delete a setting from the currently scoped configuration location.
        /// Returns a value indicating whether the setting was successfully
        /// removed.
        /// </summary>
        /// <param name="settingId">id of the setting to delete</param>
        /// <returns>true if the setting is successfully deleted, false if there were no items to delete</returns>
        public bool DeleteSetting(string settingId)
        {
            return SystemDataAccess.Configuration.DeleteSetting(_scope, settingId);
        }


        private ICollection<KeyValuePair<string, string>> GetValidatedSettingsToWrite(ICollection<KeyValuePair<string, string>> settings, bool ignoreEmpty)
        {
            var validated = new List<KeyValuePair<string, string>>();
            // Tracks the position used in the ArgumentException parameter name, e.g. the third
            // entry reports "settings[2].value".
            int index = -1;
            foreach (var s in settings)
            {
                index++;
                var definition = GeneratedConfigurationSettings.GetDefinition(s.Key);
                if (definition == null)
                {
                    throw new ArgumentException(string.Format("\"{0}\" is not a valid configuration setting id.", s.Key), string.Format("settings[{0}].settingId", index));
                }
                // Whitespace-only values count as empty. With ignoreEmpty they are skipped, not
                // written.
                if (string.IsNullOrWhiteSpace(s.Value))
                {
                    if (!ignoreEmpty)
                    {
                        throw new ArgumentException("Configuration values may not be explicitly set to an empty string. If you are trying to revert a setting back to its default value, try the DELETE endpoint.", string.Format("settings[{0}].value", index));
                    }
                    continue;
                }

                // Stored under definition.Id rather than the key as supplied.
                var newSetting = new KeyValuePair<string, string>(definition.Id, s.Value);
                var writeLevel = Scope.SettingsLevel;
                // The write-level check runs before the value validation, so a level error is
                // reported even for a valid value.
                if (!definition.IsWriteLevelValid(writeLevel))
                {
                    throw new ArgumentException(string.Format("'{0}' is a {1} setting but was written at the {2} level", definition.Id, definition.Level, Scope.Level));
                }

                // May throw for a value the definition rejects. That aborts the whole write.
                GeneratedConfigurationSettings.ValidateSetting(newSetting.Key, newSetting.Value);
                validated.Add(newSetting);
            }
            return validated;
        }


    }
}
