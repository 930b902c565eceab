using System;
using TorsaNor.ScormContentPlayer.Util.Collections;
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    /// <summary>
    /// Captures all the information about a configuration setting beyond its
    /// current value.
    /// </summary>
    public class SettingDefinition
    {
        private IList<string> aliases;

        /// <summary>
        /// A unique string identifier associated with this setting
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// An instance of <see cref="ConfigurationSettingsLevel"/> indicating
        /// the configuration level for which this setting applies.
        /// </summary>
        public ConfigurationSettingsLevel Level { get; private set; }

        /// <summary>
        /// ConfigurationSettingPermission
        /// </summary>
        public ConfigurationSettingPermission Permission { get; private set; }

        /// <summary>
        /// Indicates just learning standards where this setting is valid
        /// </summary>
        public ICollection<LearningStandardValue> LearningStandards { get; private set; }

        /// <summary>
        /// Indicates the valid values that this setting will accept
        /// </summary>
        public List<SettingValidValue> ValidValues { get; private set; }

        /// <summary>
        /// Indicate whether access is allowed with the given permission set
        /// </summary>
        /// <param name="accessPermissions"></param>
        public bool AccessAllowed(ConfigurationSettingPermission accessPermissions) {
            return accessPermissions == ConfigurationSettingPermission.None || Permission == ConfigurationSettingPermission.Application;
        }

        /// <summary>
        /// Optional identifier indicating the setting to use as a default
        /// when this setting has no value provided by other means
        /// </summary>
        public string FallbackSettingId { get; private set; }

        /// <summary>
        /// A default value for the setting when no other source provides a value
        /// </summary>
        public string DefaultValue { get; private set; }

        /// <summary>
        /// A type hint for the setting.
        /// </summary>
        public string SettingType { get; private set; }

        /// <summary>
        /// Flag indicating whether or not this setting should be shown to users browsing through settings
        /// e.g., via the console. This is a hint and has no enforcement power in this class.
        /// </summary>
        public bool IsHidden { get; private set; }

        /// <summary>
        /// Description of the setting
        /// </summary>
        public string Description { get; private set; }

        public SettingDefinition(string id, ConfigurationSettingsLevel level, 
                                 ConfigurationSettingPermission permission, 
                                 LearningStandardValue[] learningStandards, string settingType,
                                 string aliases, string defaultValue, string fallbackSettingId,
                                 bool isHidden, string description)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("A non-empty id must be specified", "id");
            }
            // Null aliases are rejected, but an empty or blank string means no aliases.
            if ( aliases == null ) {
                throw new ArgumentNullException("aliases");
            } 
            // A fallback setting and a default value are mutually exclusive.
            if (fallbackSettingId != null && defaultValue != null)
            {
                throw new ArgumentException(
                    String.Format("Setting id {0} has both a fallback and default defined.", id),
                    "defaultValue");
            }
            SettingType = settingType;
            Id = id;
            FallbackSettingId = fallbackSettingId;
            DefaultValue = defaultValue;
            this.aliases = new List<string>();
            IsHidden = isHidden;
            Description = description;
            Permission = permission;
            LearningStandards = CollectionUtils.AsCollection(learningStandards);

            // Check for enums, which are delimited by a '.' instead of '+', due to compiling/referencing strategies
            if (SettingType.Contains("."))
            {
                // The segment after the last '.' names the enum, e.g. "A.B.Mode" gives "Mode".
                // ValidValues stays null for types without a '.'.
                var temp = SettingType.Substring(SettingType.LastIndexOf(".") + 1);
                ValidValues = GeneratedEnumInformation.GetEnumValidValues(temp);
            }

            // Parse out multiple aliases if some exist
            if (!String.IsNullOrEmpty(aliases.Trim()))
            {
                // Aliases are not trimmed, so "a, b" stores " b" with a leading space.
                foreach (string alias in aliases.Split(','))
                {
                    this.aliases.Add(alias);
                }
            }

            if (IsMergedJson){
                // The mergedJson type allows at most one alias and no fallback setting.
                if ( this.aliases.Count > 1) { 
                    throw new NotImplementedException(id + " : The mergedJson configuration type does not support aliases");
                }
                if (!String.IsNullOrEmpty(fallbackSettingId))
                {
                    throw new NotImplementedException(id + " : The mergedJson configuration type does not support a fallback setting ID");
                }
            }
            this.Level = level;
        }  

        /// <summary>
        /// Return a list of identifiers with aliases
        /// </summary>
        public IList<string> IdsWithAliases
        {
            get
            {
                IList<string> returnList = new List<string>();
                returnList.Add(Id);
                foreach (string alias in this.aliases)
                {
                    returnList.Add(alias);
                }
                return returnList;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the setting represents a secret that should be shielded from readable form.
        /// </summary>
        public bool IsSecret {
            get {
                // Any type beginning with "secret", in any case, is treated as secret.
                return SettingType.ToLowerInvariant().StartsWith("secret");
            }
        }

        /// <summary>
        /// Gets a value indicating whether merged JSON should be output to the console
        /// </summary>
        public bool IsMergedJson {
            get {
                return SettingType.Equals("mergedJson", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Returns whether or not the supplied read level has sufficient privileges to view the setting at the definition's level
        /// </summary>
        /// <param name="readLevel">Level to read the setting without errors</param>
        public Boolean IsReadLevelValid(ConfigurationSettingsLevel readLevel)
        {
            // The Upgrade level may read every setting.
            if (readLevel == ConfigurationSettingsLevel.Upgrade)
            {
                return true;
            }
            // A setting is readable at its own level and at any higher level.
            return readLevel >= this.Level;
        }

        /// <summary>
        /// Returns whether or not the supplied write level has sufficient privileges to modify the setting at the definition's level
        /// </summary>
        /// <param name="writeLevel">Level to write the setting without errors</param>
        public Boolean IsWriteLevelValid(ConfigurationSettingsLevel writeLevel)
        {
            // The Upgrade level may write every setting.
            if (writeLevel == ConfigurationSettingsLevel.Upgrade)
            {
                return true;
            }
            // A setting is writable at its own level and at any lower level.
            return writeLevel <= this.Level;
        }
    }
}
