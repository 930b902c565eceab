/*
 * Defines the player's navigation and launch settings and reads them back as typed values. Two
 * static initializers each build one SettingDefinition per setting id and add it to the shared
 * AllSettings and AllAliases collections under that id; one setting is also added under a second
 * name. The virtual getters fetch the raw string for an id through InternalGetSettingById and
 * convert it with the parser that matches the type string in its definition: non-negative integer,
 * enum, bool or regex. Any conversion failure is logged with the raw text and rethrown as a
 * ConfigurationSettingException that carries the id and the original exception.
 */
using System;
using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {
        #region PlayerNavigationSettings

        /// <summary>
        /// Builds and registers the definitions for the player interface switches (finish, close,
        /// help, progress bar, course outline, nav bar and title bar), the outline width,
        /// right-click blocking, the handling of invalid menu items and navbar suppression. Every
        /// entry in this method uses Registration level and Application permission. Each inner
        /// brace block has its own settingDefinition local, so the next block can declare the same
        /// name again. The method is static and writes to class-wide collections, so what it adds
        /// is shared by every instance that later reads settings.
        /// </summary>
        private static void InitializePlayerNavigationSettings()
        {
            {
                // Arguments in order: setting id, level, permission, a list of learning standards
                // (empty for this id), the value type string, an alternate name (empty when there
                // is none), a seventh string value, two more values and the help text. The type
                // string Enum.YesNoValue matches the ParseEnum<YesNoValue> call that YesNo getters
                // such as PlayerDesiredFullScreen make. If one of these type strings changes, the
                // matching getter's parser has to change with it.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerShowFinishButtonSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should show a button that allows the learner to return to the LMS"
                );

                // Adds the definition to the full settings collection under its own id. For a
                // Dictionary, calling Add a second time with the same key throws, so each id may
                // be registered only once across all initializers.
                AllSettings.Add(PlayerShowFinishButtonSettingId, settingDefinition);
                // The same object also goes into the alias collection under its id. That way the
                // alias collection finds every setting by its own name, not only by extra names
                // like the one registered at the end of this method.
                AllAliases.Add(PlayerShowFinishButtonSettingId, settingDefinition);
            }

            {
                // Same shape as the finish-button entry, with only the id and help text changed. A
                // change to the shared pattern above should be made here too.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerShowCloseItemSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should show a button that allows the learner to exit the SCO"
                );

                AllSettings.Add(PlayerShowCloseItemSettingId, settingDefinition);
                AllAliases.Add(PlayerShowCloseItemSettingId, settingDefinition);
            }

            {
                // The help text says this applies only to the legacy player's controls. Nothing in
                // the definition itself records that restriction.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerShowHelpSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should show a help button. Applies to the legacy player's navigation controls only."
                );

                AllSettings.Add(PlayerShowHelpSettingId, settingDefinition);
                AllAliases.Add(PlayerShowHelpSettingId, settingDefinition);
            }

            {
                // Plain YesNo switch with no learning standards listed. It decides only whether
                // the bar is shown. How progress is computed is a separate setting that follows.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerShowProgressBarSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should show a progress bar"
                );

                AllSettings.Add(PlayerShowProgressBarSettingId, settingDefinition);
                AllAliases.Add(PlayerShowProgressBarSettingId, settingDefinition);
            }

            {
                // Chooses between measure rollup and per-SCO completion as the source of progress.
                // It is registered on its own and is not linked to the show-progress-bar switch,
                // so setting it while the bar is hidden is not rejected here.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerUseMeasureProgressBarSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should determine progress bar progress using Measure Rollup or individual SCO completion."
                );

                AllSettings.Add(PlayerUseMeasureProgressBarSettingId, settingDefinition);
                AllAliases.Add(PlayerUseMeasureProgressBarSettingId, settingDefinition);
            }

            {
                // Unlike the entries above, this one lists seven standards: SCORM 1.1, SCORM 1.2,
                // the three SCORM 2004 editions, AICC and cmi5.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerShowCourseStructureSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION, LearningStandardValue.AICC, LearningStandardValue.CMI5 },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should show the course outline to the learner"
                );

                // Registered like the rest. The standards list travels inside the definition, and
                // this method does not filter on it.
                AllSettings.Add(PlayerShowCourseStructureSettingId, settingDefinition);
                AllAliases.Add(PlayerShowCourseStructureSettingId, settingDefinition);
            }

            {
                // Lists the same seven standards as the outline switch above. The help text says
                // it depends on ShowCourseStructure being true, but registration here neither
                // checks nor links the two settings.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerCourseStructureStartsOpenSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION, LearningStandardValue.AICC, LearningStandardValue.CMI5 },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should show the course outline when the course loads or if it should initially be collaspsed and hidden. Only valid if ShowCourseStructure is true."
                );

                AllSettings.Add(PlayerCourseStructureStartsOpenSettingId, settingDefinition);
                AllAliases.Add(PlayerCourseStructureStartsOpenSettingId, settingDefinition);
            }

            {
                // YesNo switch for the whole navigation bar. The suppression setting at the end of
                // this method acts on the same navbar but is a separate definition of bool type.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerShowNavBarSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should show the navigation bar containing buttons like Prev, Next, Exit, etc"
                );

                AllSettings.Add(PlayerShowNavBarSettingId, settingDefinition);
                AllAliases.Add(PlayerShowNavBarSettingId, settingDefinition);
            }

            {
                // YesNo switch with no standards listed. Its seventh argument is UNDEFINED, like
                // every other YesNo entry in this file.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerShowTitleBarSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should show the title bar containing the name of the package being delivered"
                );

                AllSettings.Add(PlayerShowTitleBarSettingId, settingDefinition);
                AllAliases.Add(PlayerShowTitleBarSettingId, settingDefinition);
            }

            {
                // Lists four standards: SCORM 1.1, SCORM 1.2, AICC and cmi5. It leaves out the
                // SCORM 2004 editions that the outline entries include.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerEnableFlowNavSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.AICC, LearningStandardValue.CMI5 },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should allow the learner to use Previous and Next navigation elements to go through the course"
                );

                AllSettings.Add(PlayerEnableFlowNavSettingId, settingDefinition);
                AllAliases.Add(PlayerEnableFlowNavSettingId, settingDefinition);
            }
            {
                // Lists the same four standards as flow navigation. The block above this one is
                // not followed by a blank line, but it is still a separate scope, so this
                // settingDefinition local does not clash with the one above.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerEnableChoiceNavSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.AICC, LearningStandardValue.CMI5 },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the interface should allow the learner to choose specific parts to the course to take in any order from the course outline"
                );

                AllSettings.Add(PlayerEnableChoiceNavSettingId, settingDefinition);
                AllAliases.Add(PlayerEnableChoiceNavSettingId, settingDefinition);
            }

            {
                // Uses the nonNegativeInt type string, the same as the desired and required width
                // and height definitions, whose getters parse with ParseNonNegativeInteger. The
                // seventh argument is null here, where the YesNo entries pass UNDEFINED.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerCourseStructureWidthSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "nonNegativeInt",
                    "",
                    null,
                    null,
                    false,
                    "Specifies the default width in pixels for the course outline when shown in the legacy player. This setting does not apply to the modern player."
                );

                AllSettings.Add(PlayerCourseStructureWidthSettingId, settingDefinition);
                AllAliases.Add(PlayerCourseStructureWidthSettingId, settingDefinition);
            }

            {
                // Another YesNo switch at Registration level. Its help text is the only
                // description in this method that speaks of the player's frames rather than the
                // interface.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerPreventRightClickSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the player should allow the learner to right click within its frames. This setting can add a small measure of security to the application by making it harder to view the source."
                );

                AllSettings.Add(PlayerPreventRightClickSettingId, settingDefinition);
                AllAliases.Add(PlayerPreventRightClickSettingId, settingDefinition);
            }

            {
                // The only entry in this file typed Enum.InvalidMenuItemActionValue. Like the
                // integer and launch-type entries, it passes null in seventh position.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerInvalidMenuItemActionSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.InvalidMenuItemActionValue",
                    "",
                    null,
                    null,
                    false,
                    "Specifies the method of disabling items in the course outline which for which a request would not succeed."
                );

                AllSettings.Add(PlayerInvalidMenuItemActionSettingId, settingDefinition);
                AllAliases.Add(PlayerInvalidMenuItemActionSettingId, settingDefinition);
            }

            {
                // The only entry in this method with the plain bool type and a non-empty sixth
                // argument. The value NoNavbarWhenForcedFrameset is also added as an extra key in
                // AllAliases after the two usual adds. The seventh argument is the string false,
                // which Boolean.Parse accepts.
                SettingDefinition settingDefinition = new SettingDefinition(
                    SuppressNavbarWhenForcedFramesetSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "bool",
                    "NoNavbarWhenForcedFrameset",
                    "false",
                    null,
                    false,
                    "When enabled, prevents the navbar from showing for requests with the forceFrameset parameter"
                );

                // The usual two registrations come first, so the id itself resolves in both
                // collections before the alternate name is added.
                AllSettings.Add(SuppressNavbarWhenForcedFramesetSettingId, settingDefinition);
                AllAliases.Add(SuppressNavbarWhenForcedFramesetSettingId, settingDefinition);
                // Adds a second key that points to the same definition, so configuration that uses
                // the alternate name reaches this setting. On a Dictionary, assignment through the
                // indexer replaces an existing entry for the key, where Add would throw on a
                // duplicate.
                AllAliases["NoNavbarWhenForcedFrameset"] = settingDefinition;
            }
        }

        /// <summary>
        /// Reads the raw string for the desired width and converts it to an int with
        /// ParseNonNegativeInteger. Its definition, registered in
        /// InitializePlayerLaunchBehaviorSettings, uses the nonNegativeInt type with null in
        /// seventh position. What an unset value produces therefore depends on what
        /// InternalGetSettingById returns and how the parser treats it. The property is virtual, so
        /// a subclass can supply the value another way.
        /// </summary>
        public virtual int PlayerDesiredWidth
        {
            get
            {
                // Every getter in this file passes true as the second argument. Only the id varies
                // between them.
                string value = InternalGetSettingById(PlayerDesiredWidthSettingId, true);
                // The catch is for Exception, so any failure inside the parser becomes the same
                // wrapped exception, not just a format error. That includes a null argument.
                try
                {
                    return ParseNonNegativeInteger(value);
                }
                catch (Exception ex)
                {
                    // Logs before wrapping, so the raw text reaches the log even if a caller
                    // catches and swallows the ConfigurationSettingException.
                    Logger.Error("Could not parse PlayerDesiredWidth value: " + value, ex);
                    // Wraps the failure with the setting id and raw value and keeps the parse
                    // exception as the inner exception. Callers handle one exception type for
                    // every getter in this file, and the original cause and its stack trace stay
                    // reachable.
                    throw new ConfigurationSettingException(PlayerDesiredWidthSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Same read, parse and wrap steps as PlayerDesiredWidth, but for the desired height id. A
        /// width and height are read independently, so one can fail while the other succeeds.
        /// </summary>
        public virtual int PlayerDesiredHeight
        {
            get
            {
                string value = InternalGetSettingById(PlayerDesiredHeightSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(value);
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerDesiredHeight value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerDesiredHeightSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Parses the raw string into YesNoValue. The definition for this id gives UNDEFINED as its
        /// seventh argument, and if that string reaches this getter it is parsed like any other
        /// YesNoValue text.
        /// </summary>
        public virtual YesNoValue PlayerDesiredFullScreen
        {
            get
            {
                string value = InternalGetSettingById(PlayerDesiredFullScreenSettingId, true);
                try
                {
                    return ParseEnum<YesNoValue>(value, typeof(YesNoValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerDesiredFullScreen value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerDesiredFullScreenSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Same conversion as PlayerDesiredWidth, but for the width the course needs rather than
        /// would like. Both are plain non-negative integers, and nothing here compares the required
        /// value with the desired one.
        /// </summary>
        public virtual int PlayerRequiredWidth
        {
            get
            {
                string value = InternalGetSettingById(PlayerRequiredWidthSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(value);
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerRequiredWidth value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerRequiredWidthSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Height counterpart of PlayerRequiredWidth. The two are separate ids, parsed and checked
        /// one at a time.
        /// </summary>
        public virtual int PlayerRequiredHeight
        {
            get
            {
                string value = InternalGetSettingById(PlayerRequiredHeightSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(value);
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerRequiredHeight value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerRequiredHeightSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// YesNo getter for the required full-screen id. It works like PlayerDesiredFullScreen, and
        /// nothing in this file ties the desired and required flags together.
        /// </summary>
        public virtual YesNoValue PlayerRequiredFullScreen
        {
            get
            {
                string value = InternalGetSettingById(PlayerRequiredFullScreenSettingId, true);
                try
                {
                    return ParseEnum<YesNoValue>(value, typeof(YesNoValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerRequiredFullScreen value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerRequiredFullScreenSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Parses into LaunchTypeValue, the enum named by the Enum.LaunchTypeValue type string in
        /// its definition. The help text of ForceFramesetUserAgentRegex says a matching User-Agent
        /// overrides this value with FRAMESET. This getter does not apply that override and returns
        /// only the stored value.
        /// </summary>
        public virtual LaunchTypeValue PlayerScoLaunchType
        {
            get
            {
                string value = InternalGetSettingById(PlayerScoLaunchTypeSettingId, true);
                try
                {
                    return ParseEnum<LaunchTypeValue>(value, typeof(LaunchTypeValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerScoLaunchType value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerScoLaunchTypeSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Same enum as PlayerScoLaunchType, but read from the id for launching the player as a
        /// whole. The two launch types are stored and parsed separately.
        /// </summary>
        public virtual LaunchTypeValue PlayerLaunchType
        {
            get
            {
                string value = InternalGetSettingById(PlayerLaunchTypeSettingId, true);
                try
                {
                    return ParseEnum<LaunchTypeValue>(value, typeof(LaunchTypeValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerLaunchType value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerLaunchTypeSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Returns a Regex built by ParseRegex from the stored pattern. ParseRegex is called on
        /// every read, and no compiled result is kept in this class. Whether the pattern is used at
        /// all is governed by ForceFramesetByRegex, per the help text in the definitions.
        /// </summary>
        public virtual Regex ForceFramesetUserAgentRegex
        {
            get
            {
                string value = InternalGetSettingById(ForceFramesetUserAgentRegexSettingId, true);
                try
                {
                    return ParseRegex(value);
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse ForceFramesetUserAgentRegex value: " + value, ex);
                    throw new ConfigurationSettingException(ForceFramesetUserAgentRegexSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Parsed with Boolean.Parse, which accepts only true or false, ignoring case and
        /// surrounding white space. For example, True and " false " parse, while yes, 1 or null
        /// throw and are logged and rethrown as a ConfigurationSettingException. Its definition's
        /// seventh argument is the string true, which this parser accepts.
        /// </summary>
        public virtual bool ForceFramesetByRegex
        {
            get
            {
                string value = InternalGetSettingById(ForceFramesetByRegexSettingId, true);
                try
                {
                    return Boolean.Parse(value);
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse ForceFramesetByRegex value: " + value, ex);
                    throw new ConfigurationSettingException(ForceFramesetByRegexSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// YesNo getter for the window-resize id. Its definition lists six learning standards, but
        /// the getter does not look at them and parses whatever string is stored.
        /// </summary>
        public virtual YesNoValue PlayerPreventWindowResize
        {
            get
            {
                string value = InternalGetSettingById(PlayerPreventWindowResizeSettingId, true);
                try
                {
                    return ParseEnum<YesNoValue>(value, typeof(YesNoValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerPreventWindowResize value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerPreventWindowResizeSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Same Boolean.Parse rules as ForceFramesetByRegex. Its definition's seventh argument is
        /// the string false.
        /// </summary>
        public virtual bool UseLegacyMobileFramesetBehavior
        {
            get
            {
                string value = InternalGetSettingById(UseLegacyMobileFramesetBehaviorSettingId, true);
                try
                {
                    return Boolean.Parse(value);
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse UseLegacyMobileFramesetBehavior value: " + value, ex);
                    throw new ConfigurationSettingException(UseLegacyMobileFramesetBehaviorSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Builds the regex for the cmi5 content path replacement on every read, with the same
        /// log-and-wrap handling as ForceFramesetUserAgentRegex.
        /// </summary>
        public virtual Regex MediaContentPathReplacementRegex
        {
            get
            {
                string value = InternalGetSettingById(MediaContentPathReplacementRegexSettingId, true);
                try
                {
                    return ParseRegex(value);
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse MediaContentPathReplacementRegex value: " + value, ex);
                    throw new ConfigurationSettingException(MediaContentPathReplacementRegexSettingId, value, "The value is not valid", ex);
                }
            }
        }
        #endregion

        #region PlayerLaunchBehaviorSettings

        /// <summary>
        /// Registers the definitions read by the getters earlier in this class. These cover desired
        /// and required dimensions and full-screen flags, the two launch types, the
        /// frameset-forcing pair, window-resize prevention, the legacy mobile frameset behaviour
        /// and the media content path regex. Each block builds one definition and adds it to
        /// AllSettings and AllAliases under its id. No alternate names are added in this method.
        /// Its entries also use Registration level and Application permission.
        /// </summary>
        private static void InitializePlayerLaunchBehaviorSettings()
        {
            {
                // nonNegativeInt type, matching the ParseNonNegativeInteger call in
                // PlayerDesiredWidth. The seventh argument is null, and no standards are listed.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerDesiredWidthSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "nonNegativeInt",
                    "",
                    null,
                    null,
                    false,
                    "The number of pixels in width the course would like to have available, if possible, during delivery."
                );

                AllSettings.Add(PlayerDesiredWidthSettingId, settingDefinition);
                AllAliases.Add(PlayerDesiredWidthSettingId, settingDefinition);
            }

            {
                // Height counterpart of the desired width entry, with the same type and null
                // seventh argument.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerDesiredHeightSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "nonNegativeInt",
                    "",
                    null,
                    null,
                    false,
                    "The number of pixels in height the course would like to have available, if possible, during delivery."
                );

                AllSettings.Add(PlayerDesiredHeightSettingId, settingDefinition);
                AllAliases.Add(PlayerDesiredHeightSettingId, settingDefinition);
            }

            {
                // Enum.YesNoValue with UNDEFINED in seventh position, matching
                // ParseEnum<YesNoValue> in PlayerDesiredFullScreen.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerDesiredFullScreenSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies that the course is best experienced when it occupies the full screen."
                );

                AllSettings.Add(PlayerDesiredFullScreenSettingId, settingDefinition);
                AllAliases.Add(PlayerDesiredFullScreenSettingId, settingDefinition);
            }

            {
                // Same type and arguments as the desired width entry. Only the id and help text,
                // which describes a hard requirement, differ.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerRequiredWidthSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "nonNegativeInt",
                    "",
                    null,
                    null,
                    false,
                    "The number of pixels in width the course must occupy to function correctly."
                );

                AllSettings.Add(PlayerRequiredWidthSettingId, settingDefinition);
                AllAliases.Add(PlayerRequiredWidthSettingId, settingDefinition);
            }

            {
                // Required height, with the same nonNegativeInt type as the other three dimension
                // entries.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerRequiredHeightSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "nonNegativeInt",
                    "",
                    null,
                    null,
                    false,
                    "The number of pixels in height the course must occupy to function correctly."
                );

                AllSettings.Add(PlayerRequiredHeightSettingId, settingDefinition);
                AllAliases.Add(PlayerRequiredHeightSettingId, settingDefinition);
            }

            {
                // YesNo definition read by PlayerRequiredFullScreen. Apart from its id and text,
                // it is identical to the desired full-screen entry.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerRequiredFullScreenSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies that the course must be experienced in full screen mode to function correctly."
                );

                AllSettings.Add(PlayerRequiredFullScreenSettingId, settingDefinition);
                AllAliases.Add(PlayerRequiredFullScreenSettingId, settingDefinition);
            }

            {
                // Enum.LaunchTypeValue with null in seventh position, matching
                // ParseEnum<LaunchTypeValue> in PlayerScoLaunchType.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerScoLaunchTypeSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.LaunchTypeValue",
                    "",
                    null,
                    null,
                    false,
                    "Specifies how the individual parts of the course should be launched"
                );

                AllSettings.Add(PlayerScoLaunchTypeSettingId, settingDefinition);
                AllAliases.Add(PlayerScoLaunchTypeSettingId, settingDefinition);
            }

            {
                // Same type as the SCO launch type entry, but for the player as a whole. It is
                // read by PlayerLaunchType.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerLaunchTypeSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "Enum.LaunchTypeValue",
                    "",
                    null,
                    null,
                    false,
                    "Specifies how the player as a whole should be launched for this course."
                );

                AllSettings.Add(PlayerLaunchTypeSettingId, settingDefinition);
                AllAliases.Add(PlayerLaunchTypeSettingId, settingDefinition);
            }

            {
                // Typed regex, with an empty string as the seventh argument. The ninth argument is
                // true here, as it is for ForceFramesetByRegex and
                // MediaContentPathReplacementRegex, and for no other entry in this file. The help
                // text names ForceFramesetByRegex as the switch that turns this check off.
                SettingDefinition settingDefinition = new SettingDefinition(
                    ForceFramesetUserAgentRegexSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "regex",
                    "",
                    "",
                    null,
                    true,
                    "The regex used to determine if a learner's User-Agent should force the course to launch as though the PlayerScoLaunchType were set to FRAMESET, ignoring the configured value. The default value of this setting will not match any User-Agent. This check can be disabled by setting ForceFramesetByRegex to false."
                );

                AllSettings.Add(ForceFramesetUserAgentRegexSettingId, settingDefinition);
                AllAliases.Add(ForceFramesetUserAgentRegexSettingId, settingDefinition);
            }

            {
                // Bool type with the string true in seventh position, a form that Boolean.Parse in
                // the ForceFramesetByRegex getter accepts. It is paired with
                // ForceFramesetUserAgentRegex, and the two definitions are registered next to each
                // other but not linked in code.
                SettingDefinition settingDefinition = new SettingDefinition(
                    ForceFramesetByRegexSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "bool",
                    "",
                    "true",
                    null,
                    true,
                    "If a learner's User-Agent matches the regex defined by ForceFramesetByRegex, then the SCO will be launched in a frameset, ignoring the PlayerScoLaunchType. These settings can be used to force a package to launch within a frameset on mobile devices while launching the SCO in a new window for desktops."
                );

                AllSettings.Add(ForceFramesetByRegexSettingId, settingDefinition);
                AllAliases.Add(ForceFramesetByRegexSettingId, settingDefinition);
            }

            {
                // Lists six standards: SCORM 1.1, SCORM 1.2, the three SCORM 2004 editions and
                // AICC. It leaves out cmi5, which the outline entries in the navigation
                // initializer include.
                SettingDefinition settingDefinition = new SettingDefinition(
                    PlayerPreventWindowResizeSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION, LearningStandardValue.AICC },
                    "Enum.YesNoValue",
                    "",
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the player should allow the learner to resize its windows."
                );

                AllSettings.Add(PlayerPreventWindowResizeSettingId, settingDefinition);
                AllAliases.Add(PlayerPreventWindowResizeSettingId, settingDefinition);
            }

            {
                // Bool type with false in seventh position. The help text refers to forceFrameset
                // and SuppressNavbarWhenForcedFrameset, which the navigation initializer
                // registers, but no code here links these definitions.
                SettingDefinition settingDefinition = new SettingDefinition(
                    UseLegacyMobileFramesetBehaviorSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "bool",
                    "",
                    "false",
                    null,
                    false,
                    "Determines how to handle mobile launches. When set to true, then Engine will use the old behavior (where forceFrameset is needed to do a frameset launch, and SuppressNavbarWhenForcedFrameset is needed to hide the navbar). When set to false, mobile launches will be treated the same way as desktop launches."
                );

                AllSettings.Add(UseLegacyMobileFramesetBehaviorSettingId, settingDefinition);
                AllAliases.Add(UseLegacyMobileFramesetBehaviorSettingId, settingDefinition);
            }

            {
                // Regex type with an empty seventh argument and true in ninth position, like
                // ForceFramesetUserAgentRegex. The help text says matches in the cmi5 contentPath
                // are replaced by what GetPathToPackage returns, and that this replacement is done
                // elsewhere.
                SettingDefinition settingDefinition = new SettingDefinition(
                    MediaContentPathReplacementRegexSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[] { },
                    "regex",
                    "",
                    "",
                    null,
                    true,
                    "The regex used to replace a section of the contentPath in the cmi5 launchParams. When this is set, any section of the contentPath that matches this regex will be replaced with the value returned from the integration method GetPathToPackage (if it returns a value)."
                );

                AllSettings.Add(MediaContentPathReplacementRegexSettingId, settingDefinition);
                AllAliases.Add(MediaContentPathReplacementRegexSettingId, settingDefinition);
            }
        }
        #endregion

        #region PlayerNavigationExitActionsSettings

        /// <summary>
        /// The exit-action getters each read one id that combines SCO position (intermediate or
        /// final), satisfaction state and exit kind (normal, suspend, timeout or logout). Each
        /// parses the stored string into ExitActionValue, with the same log-and-wrap handling as
        /// the other getters. This one covers a satisfied intermediate SCO on a normal exit.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoSatisfiedNormalExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerIntermediateScoSatisfiedNormalExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Satisfied intermediate SCO on a suspend exit. The code matches the getter above and
        /// differs only in its id and log text.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoSatisfiedSuspendExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerIntermediateScoSatisfiedSuspendExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Satisfied intermediate SCO on a timeout exit. Each combination is a separate id, so
        /// changing one never affects another.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoSatisfiedTimeoutExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerIntermediateScoSatisfiedTimeoutExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Satisfied intermediate SCO on a logout exit. This is the last of the four satisfied
        /// intermediate cases.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoSatisfiedLogoutExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerIntermediateScoSatisfiedLogoutExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Not-satisfied intermediate SCO on a normal exit. It mirrors the satisfied group, with
        /// its own id.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoNotSatisfiedNormalExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerIntermediateScoNotSatisfiedNormalExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Not-satisfied intermediate SCO on a suspend exit. It uses the same
        /// ParseEnum&lt;ExitActionValue&gt; conversion.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoNotSatisfiedSuspendExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerIntermediateScoNotSatisfiedSuspendExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Not-satisfied intermediate SCO on a timeout exit. It reads and parses its own id the
        /// same way.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoNotSatisfiedTimeoutExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerIntermediateScoNotSatisfiedTimeoutExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Not-satisfied intermediate SCO on a logout exit. This completes the not-satisfied
        /// intermediate group.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoNotSatisfiedLogoutExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerIntermediateScoNotSatisfiedLogoutExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// The final-SCO getters name course satisfaction, where the intermediate getters name SCO
        /// satisfaction. Each still reads one id of its own. This one covers a satisfied course on
        /// a normal exit.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseSatisfiedNormalExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerFinalScoCourseSatisfiedNormalExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Satisfied course at the final SCO on a suspend exit. It uses the same log-and-wrap
        /// handling on a bad value.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseSatisfiedSuspendExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerFinalScoCourseSatisfiedSuspendExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Satisfied course at the final SCO on a timeout exit. It parses into ExitActionValue like
        /// the rest.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseSatisfiedTimeoutExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerFinalScoCourseSatisfiedTimeoutExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Satisfied course at the final SCO on a logout exit. This is the last of the satisfied
        /// final-SCO cases.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseSatisfiedLogoutExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerFinalScoCourseSatisfiedLogoutExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Not-satisfied course at the final SCO on a normal exit. It follows the same pattern with
        /// its own id.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseNotSatisfiedNormalExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerFinalScoCourseNotSatisfiedNormalExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        /// <summary>
        /// Not-satisfied course at the final SCO on a suspend exit. It is the last getter in this
        /// class section, and it has the same read, parse and wrap steps as every other getter
        /// here.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseNotSatisfiedSuspendExitAction
        {
            get
            {
                string value = InternalGetSettingById(PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, true);
                try
                {
                    return ParseEnum<ExitActionValue>(value, typeof(ExitActionValue));
                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PlayerFinalScoCourseNotSatisfiedSuspendExitAction value: " + value, ex);
                    throw new ConfigurationSettingException(PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, value, "The value is not valid", ex);
                }
            }
        }
        #endregion
    }
}
