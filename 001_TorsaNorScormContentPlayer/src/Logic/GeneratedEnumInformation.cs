/*
 * Builds one lookup table, once per process, that maps a setting enumeration name to the ordered
 * list of SettingValidValue entries allowed for it. Each entry pairs a token string in Value with
 * a readable ValueDescription. The static constructor fills the shared dictionary before the first
 * call to GetEnumValidValues, so callers need no setup call and never see a half-built table.
 * GetEnumValidValues is the only read path: it returns the stored list for a known name and null
 * for an unknown one. Nothing in the class edits the table after construction.
 */
using TorsaNor.Engine.api.v2.Models;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Every member is static, so callers go through the class name. The class is not marked
    /// static, so it can be instantiated, but an instance holds no data of its own.
    /// </summary>
    public class GeneratedEnumInformation
    {
        /// <summary>
        /// Uses the default string comparer, so keys match ordinally and case-sensitively. Only the
        /// static constructor assigns it. Each value list stored here is the same object handed to
        /// every caller who asks for that name.
        /// </summary>
        private static Dictionary<string, List<SettingValidValue>> enumValidValues;

        /// <summary>
        /// Returns the list registered under enumName, or null when the name is absent, so callers
        /// must check for null before iterating. For example, "LaunchTypeValue" yields five entries
        /// starting with FRAMESET, while "launchtypevalue" and "LaunchType" both yield null. A null
        /// enumName makes ContainsKey throw ArgumentNullException instead of returning null.
        /// </summary>
        public static List<SettingValidValue> GetEnumValidValues(string enumName)
        {
            // ContainsKey guards the indexer. On an unknown key the indexer would throw
            // KeyNotFoundException, so checking first turns a miss into a null result.
            if (enumValidValues.ContainsKey(enumName))
            {
                // The stored list is returned itself, not a copy. An Add, Remove or change to an
                // entry's Value made by one caller is seen by every later lookup of the same name.
                return enumValidValues[enumName];
            }
            // Null means the name is not registered. No key in this table maps to an empty list,
            // so an empty list and a null result never stand for the same thing.
            return null;
        }

        /// <summary>
        /// The runtime runs this static constructor once, before the first use of
        /// GetEnumValidValues, and makes other threads wait until it finishes. If any statement
        /// here throws, such as Dictionary.Add meeting a repeated key, the type fails to initialise
        /// and every later use of the class throws TypeInitializationException.
        /// </summary>
        static GeneratedEnumInformation()
        {
            // Created before anything else because every block below adds into it. By the end of
            // the constructor it holds 22 keys, one for each block.
            enumValidValues = new Dictionary<string, List<SettingValidValue>>();

            // Every block follows one pattern: create a list, create one SettingValidValue per
            // allowed token, set Value and ValueDescription, append it, then register the list
            // under its name. Append order becomes list order, so for this key index 0 is NEVER
            // and index 8 is the last FAILED entry.
            var valuesRegistrationInstanceIncrementTimingValue = new List<SettingValidValue>();
            // Each entry is a new object set through its property setters. Entries are never
            // shared between lists, even when two lists use the same token text.
            SettingValidValue RegistrationInstanceIncrementTimingValue_NEVER = new SettingValidValue();
            // The token NEVER also appears in the ResetRunTimeDataTimingValue list. The two do not
            // clash because each name has its own list and its own entry objects.
            RegistrationInstanceIncrementTimingValue_NEVER.Value = "NEVER";
            RegistrationInstanceIncrementTimingValue_NEVER.ValueDescription = "Never restart an existing registration (never increment instance id)";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_NEVER);
            // Conditions are combined with newer-package checks in pairs. COMPLETE, SATISFIED and
            // FAILED each appear alone and with _AND_NEWER_PACKAGE_VERSION_EXISTS. INCOMPLETE
            // appears only in the combined form, and the bare newer-version check stands alone.
            SettingValidValue RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS = new SettingValidValue();
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS.Value = "WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS";
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS.ValueDescription = "Restart course (increment instance id) when the overall course when a newer version of the associated course package exists and course status is 'Complete'";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS);
            // This token restarts on a newer package version whatever the registration's status.
            // It sits between the two COMPLETE entries, so list order does not group tokens by
            // condition.
            SettingValidValue RegistrationInstanceIncrementTimingValue_WHEN_NEWER_PACKAGE_VERSION_EXISTS = new SettingValidValue();
            RegistrationInstanceIncrementTimingValue_WHEN_NEWER_PACKAGE_VERSION_EXISTS.Value = "WHEN_NEWER_PACKAGE_VERSION_EXISTS";
            RegistrationInstanceIncrementTimingValue_WHEN_NEWER_PACKAGE_VERSION_EXISTS.ValueDescription = "Restart course (increment instance id) when a newer version of the associated course package exists";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_WHEN_NEWER_PACKAGE_VERSION_EXISTS);
            // By its description this entry looks at completion only, so a registration that is
            // complete but failed still matches. The SATISFIED entry below is the one keyed on
            // satisfaction.
            SettingValidValue RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_COMPLETE = new SettingValidValue();
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_COMPLETE.Value = "WHEN_EXISTING_REG_IS_COMPLETE";
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_COMPLETE.ValueDescription = "Restart course (increment instance id) when the course has been completed, regardless of satisfaction (pass/fail).";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_COMPLETE);
            SettingValidValue RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_SATISFIED = new SettingValidValue();
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_SATISFIED.Value = "WHEN_EXISTING_REG_IS_SATISFIED";
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_SATISFIED.ValueDescription = "Restart course (increment instance id) when the overall course status is 'Satisfied'";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_SATISFIED);
            // The combined SATISFIED form needs both a satisfied status and a newer package
            // version. With only one of the two, this token's described condition is not met.
            SettingValidValue RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS = new SettingValidValue();
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS.Value = "WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS";
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS.ValueDescription = "Restart course (increment instance id) when the overall course is satisfied and a newer version of the associated course package exists and course status is 'Satisfied'";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS);
            // INCOMPLETE has no single-condition counterpart in this list. A caller looking for a
            // plain "restart when incomplete" token finds none among the nine entries.
            SettingValidValue RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS = new SettingValidValue();
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS.Value = "WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS";
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS.ValueDescription = "Restart course (increment instance id) when the overall course is incomplete and a newer version of the associated course package exists.";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS);
            // This description writes "instance ID" in capitals where earlier entries write
            // "instance id". The description text is stored exactly as written and nothing here
            // normalises it.
            SettingValidValue RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_FAILED = new SettingValidValue();
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_FAILED.Value = "WHEN_EXISTING_REG_IS_FAILED";
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_FAILED.ValueDescription = "Restart course (increment instance ID) when the overall course is failed.";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_FAILED);
            SettingValidValue RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS = new SettingValidValue();
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS.Value = "WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS";
            RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS.ValueDescription = "Restart course (increment instance ID) when the overall course is failed and a newer version of of the associated course package exists.";
            valuesRegistrationInstanceIncrementTimingValue.Add(RegistrationInstanceIncrementTimingValue_WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS);
            // Registers the nine-entry list. The key string must match callers exactly, so a
            // trailing space or a different case in a caller's name yields null.
            enumValidValues.Add("RegistrationInstanceIncrementTimingValue", valuesRegistrationInstanceIncrementTimingValue);
            // Five launch modes. The four NEW_WINDOW variants vary along two axes, a click prompt
            // and toolbar removal, and cover all four combinations: neither, click only, toolbar
            // only, and both.
            var valuesLaunchTypeValue = new List<SettingValidValue>();
            // FRAMESET is the only mode that does not open a popup window, by its description. It
            // is added first, at index 0.
            SettingValidValue LaunchTypeValue_FRAMESET = new SettingValidValue();
            LaunchTypeValue_FRAMESET.Value = "FRAMESET";
            LaunchTypeValue_FRAMESET.ValueDescription = "Display the player or SCO in a child frameset.";
            valuesLaunchTypeValue.Add(LaunchTypeValue_FRAMESET);
            SettingValidValue LaunchTypeValue_NEW_WINDOW = new SettingValidValue();
            LaunchTypeValue_NEW_WINDOW.Value = "NEW_WINDOW";
            LaunchTypeValue_NEW_WINDOW.ValueDescription = "Display the player or SCO in a popup window.";
            valuesLaunchTypeValue.Add(LaunchTypeValue_NEW_WINDOW);
            // The AFTER_CLICK variants, per their text, wait for the user to click a link so that
            // the window opening is not stopped by a popup blocker.
            SettingValidValue LaunchTypeValue_NEW_WINDOW_AFTER_CLICK = new SettingValidValue();
            LaunchTypeValue_NEW_WINDOW_AFTER_CLICK.Value = "NEW_WINDOW_AFTER_CLICK";
            LaunchTypeValue_NEW_WINDOW_AFTER_CLICK.ValueDescription = "Display the player or SCO in a popup window after prompting the user to click a link to avoid popup blocker restrictions.";
            valuesLaunchTypeValue.Add(LaunchTypeValue_NEW_WINDOW_AFTER_CLICK);
            SettingValidValue LaunchTypeValue_NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR = new SettingValidValue();
            LaunchTypeValue_NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR.Value = "NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR";
            LaunchTypeValue_NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR.ValueDescription = "Display the player or SCO in a popup window (without toolbar).";
            valuesLaunchTypeValue.Add(LaunchTypeValue_NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR);
            // Combines the click prompt with toolbar removal and is the fifth and last entry, at
            // index 4.
            SettingValidValue LaunchTypeValue_NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR = new SettingValidValue();
            LaunchTypeValue_NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR.Value = "NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR";
            LaunchTypeValue_NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR.ValueDescription = "Display the player or SCO in a popup window (without toolbar) after prompting the user to click a link to avoid popup blocker restrictions.";
            valuesLaunchTypeValue.Add(LaunchTypeValue_NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR);
            // Registered under LaunchTypeValue in the order FRAMESET, NEW_WINDOW,
            // NEW_WINDOW_AFTER_CLICK, NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR,
            // NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR.
            enumValidValues.Add("LaunchTypeValue", valuesLaunchTypeValue);
            // This key and XapiValidation are the two keys without the Value suffix, so a caller
            // asking for "ApiVersionValue" gets null.
            var valuesApiVersion = new List<SettingValidValue>();
            SettingValidValue ApiVersion_v1 = new SettingValidValue();
            // The tokens here are lower-case, v1 and v2, unlike the upper-case tokens of most
            // other lists. Token case is kept as written.
            ApiVersion_v1.Value = "v1";
            ApiVersion_v1.ValueDescription = "Version 1 of the API";
            valuesApiVersion.Add(ApiVersion_v1);
            SettingValidValue ApiVersion_v2 = new SettingValidValue();
            ApiVersion_v2.Value = "v2";
            ApiVersion_v2.ValueDescription = "Version 2 of the API";
            valuesApiVersion.Add(ApiVersion_v2);
            // Two entries, with v1 at index 0 and v2 at index 1.
            enumValidValues.Add("ApiVersion", valuesApiVersion);
            // Three actions for a menu item. SHOW leaves it fully usable, while HIDE and DISABLE
            // differ in whether the item is still displayed.
            var valuesInvalidMenuItemActionValue = new List<SettingValidValue>();
            SettingValidValue InvalidMenuItemActionValue_SHOW = new SettingValidValue();
            InvalidMenuItemActionValue_SHOW.Value = "SHOW";
            InvalidMenuItemActionValue_SHOW.ValueDescription = "Show the menu item and have it fully enabled";
            valuesInvalidMenuItemActionValue.Add(InvalidMenuItemActionValue_SHOW);
            SettingValidValue InvalidMenuItemActionValue_HIDE = new SettingValidValue();
            InvalidMenuItemActionValue_HIDE.Value = "HIDE";
            InvalidMenuItemActionValue_HIDE.ValueDescription = "Hide the menu item completely";
            valuesInvalidMenuItemActionValue.Add(InvalidMenuItemActionValue_HIDE);
            // DISABLE keeps the item visible but removes its link. This is the one state between
            // fully shown and fully hidden.
            SettingValidValue InvalidMenuItemActionValue_DISABLE = new SettingValidValue();
            InvalidMenuItemActionValue_DISABLE.Value = "DISABLE";
            InvalidMenuItemActionValue_DISABLE.ValueDescription = "Show the menu item, but disable its link";
            valuesInvalidMenuItemActionValue.Add(InvalidMenuItemActionValue_DISABLE);
            // Registered in the order SHOW, HIDE, DISABLE.
            enumValidValues.Add("InvalidMenuItemActionValue", valuesInvalidMenuItemActionValue);
            // Three modes in order from off to most active. REALTIME is described as ENABLED plus
            // real-time status updates.
            var valuesLookaheadSequencerModeValue = new List<SettingValidValue>();
            SettingValidValue LookaheadSequencerModeValue_DISABLED = new SettingValidValue();
            LookaheadSequencerModeValue_DISABLED.Value = "DISABLED";
            LookaheadSequencerModeValue_DISABLED.ValueDescription = "Completely Disabled";
            valuesLookaheadSequencerModeValue.Add(LookaheadSequencerModeValue_DISABLED);
            SettingValidValue LookaheadSequencerModeValue_ENABLED = new SettingValidValue();
            LookaheadSequencerModeValue_ENABLED.Value = "ENABLED";
            LookaheadSequencerModeValue_ENABLED.ValueDescription = "Fully Enabled";
            valuesLookaheadSequencerModeValue.Add(LookaheadSequencerModeValue_ENABLED);
            // REALTIME is the only mode here that adds behaviour on top of another mode, per its
            // description.
            SettingValidValue LookaheadSequencerModeValue_REALTIME = new SettingValidValue();
            LookaheadSequencerModeValue_REALTIME.Value = "REALTIME";
            LookaheadSequencerModeValue_REALTIME.ValueDescription = "Enabled, with real-time status updates";
            valuesLookaheadSequencerModeValue.Add(LookaheadSequencerModeValue_REALTIME);
            // Registered with DISABLED at index 0 and REALTIME at index 2.
            enumValidValues.Add("LookaheadSequencerModeValue", valuesLookaheadSequencerModeValue);
            // Three timings for clearing runtime data. NEVER keeps the data for good, and
            // ON_EACH_NEW_SEQUENCING_ATTEMPT clears it every time an attempt starts.
            var valuesResetRunTimeDataTimingValue = new List<SettingValidValue>();
            SettingValidValue ResetRunTimeDataTimingValue_NEVER = new SettingValidValue();
            ResetRunTimeDataTimingValue_NEVER.Value = "NEVER";
            ResetRunTimeDataTimingValue_NEVER.ValueDescription = "Never reset the runtime data";
            valuesResetRunTimeDataTimingValue.Add(ResetRunTimeDataTimingValue_NEVER);
            // The token ties the reset to the exit flag. Going by its name, an exit marked as
            // suspend keeps the data and any other exit value clears it.
            SettingValidValue ResetRunTimeDataTimingValue_WHEN_EXIT_IS_NOT_SUSPEND = new SettingValidValue();
            ResetRunTimeDataTimingValue_WHEN_EXIT_IS_NOT_SUSPEND.Value = "WHEN_EXIT_IS_NOT_SUSPEND";
            ResetRunTimeDataTimingValue_WHEN_EXIT_IS_NOT_SUSPEND.ValueDescription = "Use the RunTime data's exit flag to determine when to reset the data";
            valuesResetRunTimeDataTimingValue.Add(ResetRunTimeDataTimingValue_WHEN_EXIT_IS_NOT_SUSPEND);
            SettingValidValue ResetRunTimeDataTimingValue_ON_EACH_NEW_SEQUENCING_ATTEMPT = new SettingValidValue();
            ResetRunTimeDataTimingValue_ON_EACH_NEW_SEQUENCING_ATTEMPT.Value = "ON_EACH_NEW_SEQUENCING_ATTEMPT";
            ResetRunTimeDataTimingValue_ON_EACH_NEW_SEQUENCING_ATTEMPT.ValueDescription = "Reset the data whenever a new sequencing attempt begins";
            valuesResetRunTimeDataTimingValue.Add(ResetRunTimeDataTimingValue_ON_EACH_NEW_SEQUENCING_ATTEMPT);
            // Registered as a three-entry list under ResetRunTimeDataTimingValue.
            enumValidValues.Add("ResetRunTimeDataTimingValue", valuesResetRunTimeDataTimingValue);
            // Four choices. SuspendAll and ExitAll name the navigation requests given in their
            // descriptions, Selectable leaves the choice to the user, and Legacy sits at index 0.
            var valuesReturnToLmsActionValue = new List<SettingValidValue>();
            // These tokens use PascalCase, such as SuspendAll, where most lists use upper case
            // with underscores. Callers must match that exact spelling.
            SettingValidValue ReturnToLmsActionValue_Legacy = new SettingValidValue();
            ReturnToLmsActionValue_Legacy.Value = "Legacy";
            ReturnToLmsActionValue_Legacy.ValueDescription = "Legacy - The behavior matches Engine 2008.1 and prior";
            valuesReturnToLmsActionValue.Add(ReturnToLmsActionValue_Legacy);
            SettingValidValue ReturnToLmsActionValue_SuspendAll = new SettingValidValue();
            ReturnToLmsActionValue_SuspendAll.Value = "SuspendAll";
            ReturnToLmsActionValue_SuspendAll.ValueDescription = "SUSPEND ALL Navigation Request";
            valuesReturnToLmsActionValue.Add(ReturnToLmsActionValue_SuspendAll);
            SettingValidValue ReturnToLmsActionValue_ExitAll = new SettingValidValue();
            ReturnToLmsActionValue_ExitAll.Value = "ExitAll";
            ReturnToLmsActionValue_ExitAll.ValueDescription = "EXIT ALL Navigation Request";
            valuesReturnToLmsActionValue.Add(ReturnToLmsActionValue_ExitAll);
            // Selectable is the only entry here that does not settle on one request in advance.
            SettingValidValue ReturnToLmsActionValue_Selectable = new SettingValidValue();
            ReturnToLmsActionValue_Selectable.Value = "Selectable";
            ReturnToLmsActionValue_Selectable.ValueDescription = "Selectable by the user";
            valuesReturnToLmsActionValue.Add(ReturnToLmsActionValue_Selectable);
            // Registered in the order Legacy, SuspendAll, ExitAll, Selectable.
            enumValidValues.Add("ReturnToLmsActionValue", valuesReturnToLmsActionValue);
            // Six ways to roll up a course score. Going by their descriptions, the three
            // AVERAGE_SCORE variants share the same sum and differ only in the divisor.
            var valuesScoreRollupMethodValue = new List<SettingValidValue>();
            // This method is described for single-SCO courses, where the one reported score is
            // passed through unchanged.
            SettingValidValue ScoreRollupMethodValue_SCORE_PROVIDED_BY_COURSE = new SettingValidValue();
            ScoreRollupMethodValue_SCORE_PROVIDED_BY_COURSE.Value = "SCORE_PROVIDED_BY_COURSE";
            ScoreRollupMethodValue_SCORE_PROVIDED_BY_COURSE.ValueDescription = "For use with single SCO courses, uses whatever score is provided by the SCO.";
            valuesScoreRollupMethodValue.Add(ScoreRollupMethodValue_SCORE_PROVIDED_BY_COURSE);
            // Divides by every SCO. Example: three SCOs reporting 80, 0 and nothing sum to 80, and
            // 80 divided by 3 is about 26.7.
            SettingValidValue ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS = new SettingValidValue();
            ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS.Value = "AVERAGE_SCORE_OF_ALL_UNITS";
            ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS.ValueDescription = "Adds up all reported scores and divides by the number of SCOs in the course.";
            valuesScoreRollupMethodValue.Add(ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS);
            // Divides only by SCOs that reported any score. For the same three SCOs that is 80
            // divided by 2, giving 40.
            SettingValidValue ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES = new SettingValidValue();
            ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES.Value = "AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES";
            ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES.ValueDescription = "Adds up all reported scores and divides by the number of SCOs that actually reported a score.";
            valuesScoreRollupMethodValue.Add(ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES);
            // Divides by a fixed number. That number is not part of this entry, which carries only
            // the token and its text.
            SettingValidValue ScoreRollupMethodValue_FIXED_AVERAGE = new SettingValidValue();
            ScoreRollupMethodValue_FIXED_AVERAGE.Value = "FIXED_AVERAGE";
            ScoreRollupMethodValue_FIXED_AVERAGE.ValueDescription = "Adds up all reported scores and divides by a fixed number.";
            valuesScoreRollupMethodValue.Add(ScoreRollupMethodValue_FIXED_AVERAGE);
            // Leaves out both missing and zero scores. For the same three SCOs the divisor drops
            // to 1, giving 80.
            SettingValidValue ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES = new SettingValidValue();
            ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES.Value = "AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES";
            ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES.ValueDescription = "Adds up all reported scores and divides by the number of SCOs that reported a score greater than zero.";
            valuesScoreRollupMethodValue.Add(ScoreRollupMethodValue_AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES);
            // Takes the last SCO's score on its own and does no averaging.
            SettingValidValue ScoreRollupMethodValue_LAST_SCO_SCORE = new SettingValidValue();
            ScoreRollupMethodValue_LAST_SCO_SCORE.Value = "LAST_SCO_SCORE";
            ScoreRollupMethodValue_LAST_SCO_SCORE.ValueDescription = "Use the score of the last SCO.";
            valuesScoreRollupMethodValue.Add(ScoreRollupMethodValue_LAST_SCO_SCORE);
            // Registered with six entries, SCORE_PROVIDED_BY_COURSE first and LAST_SCO_SCORE last.
            enumValidValues.Add("ScoreRollupMethodValue", valuesScoreRollupMethodValue);
            // Six ways to roll up course status. Two of them refer to the Score Rollup Method, so
            // their result depends on the ScoreRollupMethodValue in force. This table stores no
            // link between the two keys.
            var valuesStatusRollupMethodValue = new List<SettingValidValue>();
            SettingValidValue StatusRollupMethodValue_STATUS_PROVIDED_BY_COURSE = new SettingValidValue();
            StatusRollupMethodValue_STATUS_PROVIDED_BY_COURSE.Value = "STATUS_PROVIDED_BY_COURSE";
            StatusRollupMethodValue_STATUS_PROVIDED_BY_COURSE.ValueDescription = "For use with single SCO courses, just takes whatever status is reported by the course.";
            valuesStatusRollupMethodValue.Add(StatusRollupMethodValue_STATUS_PROVIDED_BY_COURSE);
            // This entry and the next differ only on failed SCOs. With three SCOs all complete and
            // one of them failed, this description marks the course complete and the next one does
            // not.
            SettingValidValue StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE = new SettingValidValue();
            StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE.Value = "COMPLETE_WHEN_ALL_UNITS_COMPLETE";
            StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE.ValueDescription = "Marks the course complete whenever all of the SCOs are complete, even if the SCO is failed.";
            valuesStatusRollupMethodValue.Add(StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE);
            SettingValidValue StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED = new SettingValidValue();
            StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED.Value = "COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED";
            StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED.ValueDescription = "Marks the course complete whenever all of the SCOs are complete and not failed.";
            valuesStatusRollupMethodValue.Add(StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED);
            // Uses only the rolled-up score against a threshold and ignores how many SCOs are
            // complete. The threshold value itself is not held here.
            SettingValidValue StatusRollupMethodValue_COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET = new SettingValidValue();
            StatusRollupMethodValue_COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET.Value = "COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET";
            StatusRollupMethodValue_COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET.ValueDescription = "Marks the course complete whenever a certain score has been obtained as calculated by the Score Rollup Method.";
            valuesStatusRollupMethodValue.Add(StatusRollupMethodValue_COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET);
            // The strictest combined rule. It needs all SCOs complete, none failed, and the
            // threshold score met.
            SettingValidValue StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET = new SettingValidValue();
            StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET.Value = "COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET";
            StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET.ValueDescription = "Marks the course complete whenever all of the SCOs are complete and not failed and a certain score has been obtained as calculated by the Score Rollup Method.";
            valuesStatusRollupMethodValue.Add(StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET);
            // Its description notes that under 1.2 a passed SCO is also complete, so this rule
            // implies the all-complete condition there, but the reverse does not hold.
            SettingValidValue StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_ARE_PASSED = new SettingValidValue();
            StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_ARE_PASSED.Value = "COMPLETE_WHEN_ALL_UNITS_ARE_PASSED";
            StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_ARE_PASSED.ValueDescription = "Marks the course complete whenever all of the SCOs are satisfied(passed). In 1.2, any SCO that is passed will also be complete (but not necessarily the other way around).";
            valuesStatusRollupMethodValue.Add(StatusRollupMethodValue_COMPLETE_WHEN_ALL_UNITS_ARE_PASSED);
            // Registered as a six-entry list under StatusRollupMethodValue.
            enumValidValues.Add("StatusRollupMethodValue", valuesStatusRollupMethodValue);
            // Five ways to show status icons: success only, completion only, two separate icons,
            // one combined icon, or none at all.
            var valuesStatusDisplayValue = new List<SettingValidValue>();
            SettingValidValue StatusDisplayValue_SUCCESS_ONLY = new SettingValidValue();
            StatusDisplayValue_SUCCESS_ONLY.Value = "SUCCESS_ONLY";
            StatusDisplayValue_SUCCESS_ONLY.ValueDescription = "Only display an icon to represent the success status of the activity.";
            valuesStatusDisplayValue.Add(StatusDisplayValue_SUCCESS_ONLY);
            SettingValidValue StatusDisplayValue_COMPLETION_ONLY = new SettingValidValue();
            StatusDisplayValue_COMPLETION_ONLY.Value = "COMPLETION_ONLY";
            StatusDisplayValue_COMPLETION_ONLY.ValueDescription = "Only display an icon to represent the completion status of the activity.";
            valuesStatusDisplayValue.Add(StatusDisplayValue_COMPLETION_ONLY);
            // SEPARATE is the only mode that shows two icons per activity. COMBINED folds both
            // statuses into a single icon.
            SettingValidValue StatusDisplayValue_SEPARATE = new SettingValidValue();
            StatusDisplayValue_SEPARATE.Value = "SEPARATE";
            StatusDisplayValue_SEPARATE.ValueDescription = "Display two icons, one to represent the completion status of the activity, another to represent the success status.";
            valuesStatusDisplayValue.Add(StatusDisplayValue_SEPARATE);
            SettingValidValue StatusDisplayValue_COMBINED = new SettingValidValue();
            StatusDisplayValue_COMBINED.Value = "COMBINED";
            StatusDisplayValue_COMBINED.ValueDescription = "Display a single icon that represents both the success and completion status of an activity.";
            valuesStatusDisplayValue.Add(StatusDisplayValue_COMBINED);
            // NONE is added last, at index 4. It is not at index 0 as it is in the
            // InternetExplorerCompatibilityModeValue list.
            SettingValidValue StatusDisplayValue_NONE = new SettingValidValue();
            StatusDisplayValue_NONE.Value = "NONE";
            StatusDisplayValue_NONE.ValueDescription = "Do not display any status representation icons.";
            valuesStatusDisplayValue.Add(StatusDisplayValue_NONE);
            // Registered under StatusDisplayValue.
            enumValidValues.Add("StatusDisplayValue", valuesStatusDisplayValue);
            // Nine tokens for the X-UA-Compatible meta tag. NONE, at index 0, means no tag at all.
            // For 7, 8 and 9 the tokens come in pairs, where the EMULATE_ form follows the page
            // DOCTYPE and the bare form forces standards mode.
            var valuesInternetExplorerCompatibilityModeValue = new List<SettingValidValue>();
            SettingValidValue InternetExplorerCompatibilityModeValue_NONE = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_NONE.Value = "NONE";
            InternetExplorerCompatibilityModeValue_NONE.ValueDescription = "No X-UA-Compatible meta tag should be used.";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_NONE);
            // The EMULATE_ form falls back to quirks mode when the page has no DOCTYPE. The bare
            // IE7 entry that follows ignores the DOCTYPE.
            SettingValidValue InternetExplorerCompatibilityModeValue_EMULATE_IE7 = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_EMULATE_IE7.Value = "EMULATE_IE7";
            InternetExplorerCompatibilityModeValue_EMULATE_IE7.ValueDescription = "IE7 Mode, use DOCTYPE if present, otherwise use Quirks Mode";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_EMULATE_IE7);
            SettingValidValue InternetExplorerCompatibilityModeValue_IE7 = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_IE7.Value = "IE7";
            InternetExplorerCompatibilityModeValue_IE7.ValueDescription = "IE7 Mode, use Standards Mode regardless of DOCTYPE";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_IE7);
            SettingValidValue InternetExplorerCompatibilityModeValue_EMULATE_IE8 = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_EMULATE_IE8.Value = "EMULATE_IE8";
            InternetExplorerCompatibilityModeValue_EMULATE_IE8.ValueDescription = "IE8 Mode, use DOCTYPE if present, otherwise use Quirks Mode";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_EMULATE_IE8);
            SettingValidValue InternetExplorerCompatibilityModeValue_IE8 = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_IE8.Value = "IE8";
            InternetExplorerCompatibilityModeValue_IE8.ValueDescription = "IE8 Mode, use Standards Mode regardless of DOCTYPE";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_IE8);
            // The third and last pair. The list runs 7, 8, 9 in pairs before the two unpaired
            // tokens.
            SettingValidValue InternetExplorerCompatibilityModeValue_EMULATE_IE9 = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_EMULATE_IE9.Value = "EMULATE_IE9";
            InternetExplorerCompatibilityModeValue_EMULATE_IE9.ValueDescription = "IE9 Mode, use DOCTYPE if present, otherwise use Quirks Mode";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_EMULATE_IE9);
            SettingValidValue InternetExplorerCompatibilityModeValue_IE9 = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_IE9.Value = "IE9";
            InternetExplorerCompatibilityModeValue_IE9.ValueDescription = "IE9 Mode, use Standards Mode regardless of DOCTYPE";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_IE9);
            // EDGE asks for the highest rendering mode available and has no EMULATE_ partner.
            SettingValidValue InternetExplorerCompatibilityModeValue_EDGE = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_EDGE.Value = "EDGE";
            InternetExplorerCompatibilityModeValue_EDGE.ValueDescription = "Use the highest rendering mode available.";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_EDGE);
            // IE10 comes after EDGE and has no EMULATE_ partner, so list order is not version
            // order. Its description ties it to vbscript support.
            SettingValidValue InternetExplorerCompatibilityModeValue_IE10 = new SettingValidValue();
            InternetExplorerCompatibilityModeValue_IE10.Value = "IE10";
            InternetExplorerCompatibilityModeValue_IE10.ValueDescription = "Use IE10 mode. Early indicators are that this is necessary for vbscript support in IE11.";
            valuesInternetExplorerCompatibilityModeValue.Add(InternetExplorerCompatibilityModeValue_IE10);
            // Registered with nine entries under InternetExplorerCompatibilityModeValue.
            enumValidValues.Add("InternetExplorerCompatibilityModeValue", valuesInternetExplorerCompatibilityModeValue);
            // Five actions on exit. The first two leave the whole player, and the other three keep
            // the learner in the course.
            var valuesExitActionValue = new List<SettingValidValue>();
            SettingValidValue ExitActionValue_EXIT_COURSE = new SettingValidValue();
            ExitActionValue_EXIT_COURSE.Value = "EXIT_COURSE";
            ExitActionValue_EXIT_COURSE.ValueDescription = "Exit the entire course player";
            valuesExitActionValue.Add(ExitActionValue_EXIT_COURSE);
            // Differs from EXIT_COURSE only in asking the learner's permission first. If
            // permission is refused, this entry does not say what happens next.
            SettingValidValue ExitActionValue_EXIT_COURSE_AFTER_CONFIRM = new SettingValidValue();
            ExitActionValue_EXIT_COURSE_AFTER_CONFIRM.Value = "EXIT_COURSE_AFTER_CONFIRM";
            ExitActionValue_EXIT_COURSE_AFTER_CONFIRM.ValueDescription = "Exit the entire course player after asking the learner's permission";
            valuesExitActionValue.Add(ExitActionValue_EXIT_COURSE_AFTER_CONFIRM);
            SettingValidValue ExitActionValue_GO_TO_NEXT_SCO = new SettingValidValue();
            ExitActionValue_GO_TO_NEXT_SCO.Value = "GO_TO_NEXT_SCO";
            ExitActionValue_GO_TO_NEXT_SCO.ValueDescription = "Immediately go to the next SCO";
            valuesExitActionValue.Add(ExitActionValue_GO_TO_NEXT_SCO);
            // DISPLAY_MESSAGE and DO_NOTHING both stay on the current SCO. Only GO_TO_NEXT_SCO
            // moves on without exiting.
            SettingValidValue ExitActionValue_DISPLAY_MESSAGE = new SettingValidValue();
            ExitActionValue_DISPLAY_MESSAGE.Value = "DISPLAY_MESSAGE";
            ExitActionValue_DISPLAY_MESSAGE.ValueDescription = "Display a status message to the learner";
            valuesExitActionValue.Add(ExitActionValue_DISPLAY_MESSAGE);
            SettingValidValue ExitActionValue_DO_NOTHING = new SettingValidValue();
            ExitActionValue_DO_NOTHING.Value = "DO_NOTHING";
            ExitActionValue_DO_NOTHING.ValueDescription = "Do not take any action";
            valuesExitActionValue.Add(ExitActionValue_DO_NOTHING);
            // Registered with EXIT_COURSE at index 0 and DO_NOTHING at index 4.
            enumValidValues.Add("ExitActionValue", valuesExitActionValue);
            // Seven validation tokens in PascalCase. The key has no Value suffix, so lookups must
            // use "XapiValidation" exactly.
            var valuesXapiValidation = new List<SettingValidValue>();
            // This description states that the requirement applies to the attachment itself and
            // that the record store has no matching must-validate rule.
            SettingValidValue XapiValidation_AttachmentContentTransferEncoding = new SettingValidValue();
            XapiValidation_AttachmentContentTransferEncoding.Value = "AttachmentContentTransferEncoding";
            XapiValidation_AttachmentContentTransferEncoding.ValueDescription = "(attachments) MUST include a Content-Transfer-Encoding field with a value of 'binary' in each part's header after the first (statements) part. Note the above MUST applies to the attachment itself, the LRS does not have a 'MUST' for validating this header";
            valuesXapiValidation.Add(XapiValidation_AttachmentContentTransferEncoding);
            SettingValidValue XapiValidation_SignatureContentType = new SettingValidValue();
            XapiValidation_SignatureContentType.Value = "SignatureContentType";
            XapiValidation_SignatureContentType.ValueDescription = "xAPI signatures have a content type of application/octet-stream";
            valuesXapiValidation.Add(XapiValidation_SignatureContentType);
            SettingValidValue XapiValidation_NoUnexpectedParameters = new SettingValidValue();
            XapiValidation_NoUnexpectedParameters.Value = "NoUnexpectedParameters";
            XapiValidation_NoUnexpectedParameters.ValueDescription = "no unexpected parameters are sent on xAPI request";
            valuesXapiValidation.Add(XapiValidation_NoUnexpectedParameters);
            // This entry and NewDocumentsRequireETag both tighten ETag concurrency checks on
            // document PUT requests. This one covers the same document being PUT again, which it
            // may reject as a conflict.
            SettingValidValue XapiValidation_IdenticalDocumentsCanConflict = new SettingValidValue();
            XapiValidation_IdenticalDocumentsCanConflict.Value = "IdenticalDocumentsCanConflict";
            XapiValidation_IdenticalDocumentsCanConflict.ValueDescription = "xAPI does not make an exception to the concurrency rules for document PUT requests for identical documents (the same document PUT multiple times). This setting will enable checking identical documents for concurrency E-Tags, and possibly reject them as a conflict";
            valuesXapiValidation.Add(XapiValidation_IdenticalDocumentsCanConflict);
            // The narrower of the two schema checks. It validates statements but, unlike the next
            // entry, does not cover interaction activity details.
            SettingValidValue XapiValidation_StatementSchemaValidation = new SettingValidValue();
            XapiValidation_StatementSchemaValidation.Value = "StatementSchemaValidation";
            XapiValidation_StatementSchemaValidation.ValueDescription = "Validate xAPI statements against 'tin-can-json-schema'";
            valuesXapiValidation.Add(XapiValidation_StatementSchemaValidation);
            // The wider schema check, which also covers interaction activity details carried
            // inside statements.
            SettingValidValue XapiValidation_StatementSchemaValidationIncludingInteractions = new SettingValidValue();
            XapiValidation_StatementSchemaValidationIncludingInteractions.Value = "StatementSchemaValidationIncludingInteractions";
            XapiValidation_StatementSchemaValidationIncludingInteractions.ValueDescription = "Validate xAPI statements, including interaction activity details included in those statements, against 'tin-can-json-schema'";
            valuesXapiValidation.Add(XapiValidation_StatementSchemaValidationIncludingInteractions);
            // Applies the ETag requirement to documents written for the first time, which
            // otherwise have no ETag to compare against.
            SettingValidValue XapiValidation_NewDocumentsRequireETag = new SettingValidValue();
            XapiValidation_NewDocumentsRequireETag.Value = "NewDocumentsRequireETag";
            XapiValidation_NewDocumentsRequireETag.ValueDescription = "xAPI does not make an exception to the concurrency rules for document PUT requests where a new document is being written This setting will enable checking new documents for concurrency E-Tags, and possibly reject them";
            valuesXapiValidation.Add(XapiValidation_NewDocumentsRequireETag);
            // Registered as a seven-entry list under XapiValidation.
            enumValidValues.Add("XapiValidation", valuesXapiValidation);
            // Five completion statuses in mixed-case tokens such as Completed and Not_Attempted.
            var valuesCompletionStatusValue = new List<SettingValidValue>();
            // Unknown is a defined token meaning the status is not set yet. Its description keeps
            // this apart from the enumeration itself being null, so "no value" and Unknown are
            // separate cases.
            SettingValidValue CompletionStatusValue_Unknown = new SettingValidValue();
            CompletionStatusValue_Unknown.Value = "Unknown";
            CompletionStatusValue_Unknown.ValueDescription = "The completion status is unknown and has not been set yet. Note this is a different than the enumeration being undefined, which indicates that the enumeration itself is 'null'";
            valuesCompletionStatusValue.Add(CompletionStatusValue_Unknown);
            SettingValidValue CompletionStatusValue_Completed = new SettingValidValue();
            CompletionStatusValue_Completed.Value = "Completed";
            CompletionStatusValue_Completed.ValueDescription = "The learner has completed the activity";
            valuesCompletionStatusValue.Add(CompletionStatusValue_Completed);
            SettingValidValue CompletionStatusValue_Incomplete = new SettingValidValue();
            CompletionStatusValue_Incomplete.Value = "Incomplete";
            CompletionStatusValue_Incomplete.ValueDescription = "The learner has started, but not finished the activity";
            valuesCompletionStatusValue.Add(CompletionStatusValue_Incomplete);
            // Browsed records a view that was only browsing and not an attempt, which puts it
            // apart from both Incomplete and Not_Attempted.
            SettingValidValue CompletionStatusValue_Browsed = new SettingValidValue();
            CompletionStatusValue_Browsed.Value = "Browsed";
            CompletionStatusValue_Browsed.ValueDescription = "The learner viewed the activity, but just to browse it, not as an attempt";
            valuesCompletionStatusValue.Add(CompletionStatusValue_Browsed);
            // Not_Attempted is the only token here with an underscore. A caller writing
            // NotAttempted gets no match in this list.
            SettingValidValue CompletionStatusValue_Not_Attempted = new SettingValidValue();
            CompletionStatusValue_Not_Attempted.Value = "Not_Attempted";
            CompletionStatusValue_Not_Attempted.ValueDescription = "The learner has not started the activity";
            valuesCompletionStatusValue.Add(CompletionStatusValue_Not_Attempted);
            // Registered with Unknown at index 0 and Not_Attempted at index 4.
            enumValidValues.Add("CompletionStatusValue", valuesCompletionStatusValue);
            // Four rules for choosing between the root activity and the lookahead sequencer. The
            // two single-source _Preferred entries mirror each other, Learner_Preferred takes the
            // better of the two, and Root_Only never consults the lookahead.
            var valuesDispatchStatusAuthoritativeSourceValue = new List<SettingValidValue>();
            // Root_Preferred falls back to the lookahead only when the root's values are null.
            // Example: root completion null and lookahead completion Completed gives Completed.
            SettingValidValue DispatchStatusAuthoritativeSourceValue_Root_Preferred = new SettingValidValue();
            DispatchStatusAuthoritativeSourceValue_Root_Preferred.Value = "Root_Preferred";
            DispatchStatusAuthoritativeSourceValue_Root_Preferred.ValueDescription = "Intended to be the original default of how Dispatch worked prior to this Enum existing, treats the root activity as the authoritative source unless it's values are `null` in which case it falls back to the lookahead sequencer's state.";
            valuesDispatchStatusAuthoritativeSourceValue.Add(DispatchStatusAuthoritativeSourceValue_Root_Preferred);
            // The mirror of Root_Preferred. Example: lookahead success null and root success
            // Passed gives Passed.
            SettingValidValue DispatchStatusAuthoritativeSourceValue_Lookahead_Preferred = new SettingValidValue();
            DispatchStatusAuthoritativeSourceValue_Lookahead_Preferred.Value = "Lookahead_Preferred";
            DispatchStatusAuthoritativeSourceValue_Lookahead_Preferred.ValueDescription = "Treats the lookahead sequencer as the authoritative source unless it's values are `null` in which case it falls back to the root activity's state.";
            valuesDispatchStatusAuthoritativeSourceValue.Add(DispatchStatusAuthoritativeSourceValue_Lookahead_Preferred);
            // Compares both sources and keeps whichever favours the learner. Example: root Failed
            // and lookahead Passed gives Passed.
            SettingValidValue DispatchStatusAuthoritativeSourceValue_Learner_Preferred = new SettingValidValue();
            DispatchStatusAuthoritativeSourceValue_Learner_Preferred.Value = "Learner_Preferred";
            DispatchStatusAuthoritativeSourceValue_Learner_Preferred.ValueDescription = "Looks for the most advantageous result for the learner in the root activity and the lookahead sequencer and uses it.";
            valuesDispatchStatusAuthoritativeSourceValue.Add(DispatchStatusAuthoritativeSourceValue_Learner_Preferred);
            // Uses the root only, so a null root value stays null even when the lookahead holds a
            // value.
            SettingValidValue DispatchStatusAuthoritativeSourceValue_Root_Only = new SettingValidValue();
            DispatchStatusAuthoritativeSourceValue_Root_Only.Value = "Root_Only";
            DispatchStatusAuthoritativeSourceValue_Root_Only.ValueDescription = "Uses only the root activity to determine the status to be sent, ignores the lookahead sequencer.";
            valuesDispatchStatusAuthoritativeSourceValue.Add(DispatchStatusAuthoritativeSourceValue_Root_Only);
            // Registered as a four-entry list under DispatchStatusAuthoritativeSourceValue.
            enumValidValues.Add("DispatchStatusAuthoritativeSourceValue", valuesDispatchStatusAuthoritativeSourceValue);
            // Three rules for the initial launch state. Never sends no update from it,
            // Learner_Preferred sends one only when the status improves, and
            // Content_Root_Preferred always sends it.
            var valuesDispatchLaunchStateOverrideValue = new List<SettingValidValue>();
            SettingValidValue DispatchLaunchStateOverrideValue_Never = new SettingValidValue();
            DispatchLaunchStateOverrideValue_Never.Value = "Never";
            DispatchLaunchStateOverrideValue_Never.ValueDescription = "Intended to be the original default of how Dispatch worked prior to this Enum existing. The launch state will never trigger a status update.";
            valuesDispatchLaunchStateOverrideValue.Add(DispatchLaunchStateOverrideValue_Never);
            // Example: the LMS holds incomplete and the launch reports completed, so this entry
            // updates. The LMS holds completed and the launch reports incomplete, so it does not.
            SettingValidValue DispatchLaunchStateOverrideValue_Learner_Preferred = new SettingValidValue();
            DispatchLaunchStateOverrideValue_Learner_Preferred.Value = "Learner_Preferred";
            DispatchLaunchStateOverrideValue_Learner_Preferred.ValueDescription = "When processing the initial launch state from Engine, only trigger an update of the LMS in cases where the status (completion, success, score) passed by Engine is an improvement to what the learner currently has in the LMS.";
            valuesDispatchLaunchStateOverrideValue.Add(DispatchLaunchStateOverrideValue_Learner_Preferred);
            // For the same two cases this entry updates both times, including the one that lowers
            // the status.
            SettingValidValue DispatchLaunchStateOverrideValue_Content_Root_Preferred = new SettingValidValue();
            DispatchLaunchStateOverrideValue_Content_Root_Preferred.Value = "Content_Root_Preferred";
            DispatchLaunchStateOverrideValue_Content_Root_Preferred.ValueDescription = "When processing the initial launch state from Engine, always trigger an update to the LMS with the status (completion, success, score) passed by Engine.";
            valuesDispatchLaunchStateOverrideValue.Add(DispatchLaunchStateOverrideValue_Content_Root_Preferred);
            // Registered with Never at index 0.
            enumValidValues.Add("DispatchLaunchStateOverrideValue", valuesDispatchLaunchStateOverrideValue);
            // Three privacy levels for launch data. The full name is described as first name, a
            // space, then last name, so first "A" and last "B" give "A B".
            var valuesLti11PrivacySettingValue = new List<SettingValidValue>();
            SettingValidValue Lti11PrivacySettingValue_LEARNER_NAME_ONLY = new SettingValidValue();
            Lti11PrivacySettingValue_LEARNER_NAME_ONLY.Value = "LEARNER_NAME_ONLY";
            Lti11PrivacySettingValue_LEARNER_NAME_ONLY.ValueDescription = "The learner's first name, last name, and full name will be sent to the tool during launch. The full name is determined by concatenating the first and last name with a space in between.";
            valuesLti11PrivacySettingValue.Add(Lti11PrivacySettingValue_LEARNER_NAME_ONLY);
            // Also sends the email. Its description says the email is taken from the learner id
            // given when the registration is created.
            SettingValidValue Lti11PrivacySettingValue_LEARNER_NAME_AND_EMAIL = new SettingValidValue();
            Lti11PrivacySettingValue_LEARNER_NAME_AND_EMAIL.Value = "LEARNER_NAME_AND_EMAIL";
            Lti11PrivacySettingValue_LEARNER_NAME_AND_EMAIL.ValueDescription = "The learner's first name, last name, full name, and email will be sent to the tool during launch. The full name is determined by concatenating the first and last name with a space in between. The email should be passed in the id property of the learner schema when a registration is created.";
            valuesLti11PrivacySettingValue.Add(Lti11PrivacySettingValue_LEARNER_NAME_AND_EMAIL);
            // Sends no identifying data at all. It comes last here, after the two levels that send
            // a name.
            SettingValidValue Lti11PrivacySettingValue_NO_LEARNER_INFO = new SettingValidValue();
            Lti11PrivacySettingValue_NO_LEARNER_INFO.Value = "NO_LEARNER_INFO";
            Lti11PrivacySettingValue_NO_LEARNER_INFO.ValueDescription = "No identifying information about the user will be sent to the tool during launch.";
            valuesLti11PrivacySettingValue.Add(Lti11PrivacySettingValue_NO_LEARNER_INFO);
            // Registered as a three-entry list under Lti11PrivacySettingValue.
            enumValidValues.Add("Lti11PrivacySettingValue", valuesLti11PrivacySettingValue);
            // Two entries only. The LEARNER_NAME_AND_EMAIL token from the Lti11 list has no entry
            // here, so a token valid for one key is not always valid for the other.
            var valuesLti13PrivacySettingValue = new List<SettingValidValue>();
            SettingValidValue Lti13PrivacySettingValue_LEARNER_NAME_ONLY = new SettingValidValue();
            Lti13PrivacySettingValue_LEARNER_NAME_ONLY.Value = "LEARNER_NAME_ONLY";
            Lti13PrivacySettingValue_LEARNER_NAME_ONLY.ValueDescription = "The learner's first name, last name, and full name will be sent to the tool during launch. The full name is determined by concatenating the first and last name with a space in between.";
            valuesLti13PrivacySettingValue.Add(Lti13PrivacySettingValue_LEARNER_NAME_ONLY);
            SettingValidValue Lti13PrivacySettingValue_NO_LEARNER_INFO = new SettingValidValue();
            Lti13PrivacySettingValue_NO_LEARNER_INFO.Value = "NO_LEARNER_INFO";
            Lti13PrivacySettingValue_NO_LEARNER_INFO.ValueDescription = "No identifying information about the user will be sent to the tool during launch.";
            valuesLti13PrivacySettingValue.Add(Lti13PrivacySettingValue_NO_LEARNER_INFO);
            // Registered under Lti13PrivacySettingValue with separate entry objects, even where
            // its text matches the Lti11 list.
            enumValidValues.Add("Lti13PrivacySettingValue", valuesLti13PrivacySettingValue);
            // Five responses to a failed status poll: three keep the course running and two end in
            // an exit, with one of those letting the user choose.
            var valuesDispatchPollingFailureActionValue = new List<SettingValidValue>();
            // Continue_Without_Poll differs from Continue only in also stopping further status
            // fetches, per its description.
            SettingValidValue DispatchPollingFailureActionValue_Continue_Without_Poll = new SettingValidValue();
            DispatchPollingFailureActionValue_Continue_Without_Poll.Value = "Continue_Without_Poll";
            DispatchPollingFailureActionValue_Continue_Without_Poll.ValueDescription = "Allow course to continue, only alert on first failure, and don't try to fetch new status information (original mode, not recommended)";
            valuesDispatchPollingFailureActionValue.Add(DispatchPollingFailureActionValue_Continue_Without_Poll);
            SettingValidValue DispatchPollingFailureActionValue_Continue = new SettingValidValue();
            DispatchPollingFailureActionValue_Continue.Value = "Continue";
            DispatchPollingFailureActionValue_Continue.ValueDescription = "Allow course to continue, only alert on first failure";
            valuesDispatchPollingFailureActionValue.Add(DispatchPollingFailureActionValue_Continue);
            // Keeps showing the alert on every failure, where the two earlier Continue entries
            // alert only on the first.
            SettingValidValue DispatchPollingFailureActionValue_Continue_With_Alert = new SettingValidValue();
            DispatchPollingFailureActionValue_Continue_With_Alert.Value = "Continue_With_Alert";
            DispatchPollingFailureActionValue_Continue_With_Alert.ValueDescription = "Allow course to continue, but continue to display alert about the issue";
            valuesDispatchPollingFailureActionValue.Add(DispatchPollingFailureActionValue_Continue_With_Alert);
            SettingValidValue DispatchPollingFailureActionValue_Exit = new SettingValidValue();
            DispatchPollingFailureActionValue_Exit.Value = "Exit";
            DispatchPollingFailureActionValue_Exit.ValueDescription = "Display an alert to the user and then exit immediately";
            valuesDispatchPollingFailureActionValue.Add(DispatchPollingFailureActionValue_Exit);
            // The only entry that lets the user pick between continuing and exiting, unlike Exit,
            // which leaves at once after its alert.
            SettingValidValue DispatchPollingFailureActionValue_Exit_With_Confirmation = new SettingValidValue();
            DispatchPollingFailureActionValue_Exit_With_Confirmation.Value = "Exit_With_Confirmation";
            DispatchPollingFailureActionValue_Exit_With_Confirmation.ValueDescription = "Display a confirmation to the user allowing them to either continue or exit immediately";
            valuesDispatchPollingFailureActionValue.Add(DispatchPollingFailureActionValue_Exit_With_Confirmation);
            // Registered as a five-entry list under DispatchPollingFailureActionValue.
            enumValidValues.Add("DispatchPollingFailureActionValue", valuesDispatchPollingFailureActionValue);
            // Five PDF scaling modes. Page_Actual keeps the original size, Page_Width and
            // Page_Height scale along one axis, and the last two choose an axis.
            var valuesPDFContentScalingValue = new List<SettingValidValue>();
            SettingValidValue PDFContentScalingValue_Page_Actual = new SettingValidValue();
            PDFContentScalingValue_Page_Actual.Value = "Page_Actual";
            PDFContentScalingValue_Page_Actual.ValueDescription = "Renders the PDF according to its original dimensions.";
            valuesPDFContentScalingValue.Add(PDFContentScalingValue_Page_Actual);
            SettingValidValue PDFContentScalingValue_Page_Width = new SettingValidValue();
            PDFContentScalingValue_Page_Width.Value = "Page_Width";
            PDFContentScalingValue_Page_Width.ValueDescription = "Scales the PDF by width.";
            valuesPDFContentScalingValue.Add(PDFContentScalingValue_Page_Width);
            SettingValidValue PDFContentScalingValue_Page_Height = new SettingValidValue();
            PDFContentScalingValue_Page_Height.Value = "Page_Height";
            PDFContentScalingValue_Page_Height.ValueDescription = "Scales the PDF by height.";
            valuesPDFContentScalingValue.Add(PDFContentScalingValue_Page_Height);
            // Fitting means using the smaller of the two scale factors. Example: a 1000 by 500
            // page in an 800 by 600 viewer has factors 0.8 and 1.2, so it uses 0.8.
            SettingValidValue PDFContentScalingValue_Page_Fit = new SettingValidValue();
            PDFContentScalingValue_Page_Fit.Value = "Page_Fit";
            PDFContentScalingValue_Page_Fit.ValueDescription = "Scales the PDF by either height or width until it fits the available size of the viewer.";
            valuesPDFContentScalingValue.Add(PDFContentScalingValue_Page_Fit);
            // Example: a 600 by 800 portrait page in an 800 by 600 viewer scales by 600/800 = 0.75
            // to a width of 450, which fits, so it is fitted by height.
            SettingValidValue PDFContentScalingValue_Auto = new SettingValidValue();
            PDFContentScalingValue_Auto.Value = "Auto";
            PDFContentScalingValue_Auto.ValueDescription = "For pages in portrait mode, fits by height unless the page is too wide to fit horizontally. Otherwise, fits by width.";
            valuesPDFContentScalingValue.Add(PDFContentScalingValue_Auto);
            // Registered with Page_Actual at index 0 and Auto at index 4.
            enumValidValues.Add("PDFContentScalingValue", valuesPDFContentScalingValue);
            // Two playback choices for audio and video: the native HTML5 video element, or the
            // video.js player.
            var valuesAudioVideoPlayerValue = new List<SettingValidValue>();
            SettingValidValue AudioVideoPlayerValue_Native = new SettingValidValue();
            AudioVideoPlayerValue_Native.Value = "Native";
            AudioVideoPlayerValue_Native.ValueDescription = "Video content should be loaded and played back in a native Html5 video element.";
            valuesAudioVideoPlayerValue.Add(AudioVideoPlayerValue_Native);
            SettingValidValue AudioVideoPlayerValue_VideoJS = new SettingValidValue();
            AudioVideoPlayerValue_VideoJS.Value = "VideoJS";
            AudioVideoPlayerValue_VideoJS.ValueDescription = "Video content should be loaded and played back in a video.js player.";
            valuesAudioVideoPlayerValue.Add(AudioVideoPlayerValue_VideoJS);
            // Registered as a two-entry list under AudioVideoPlayerValue.
            enumValidValues.Add("AudioVideoPlayerValue", valuesAudioVideoPlayerValue);
            // Three ways to treat a mastery score sent from the LMS. DoNothing ignores it, and the
            // other two compare the score against it with greater-than-or-equal.
            var valuesDispatchMasteryScoreOverrideBehaviorValue = new List<SettingValidValue>();
            SettingValidValue DispatchMasteryScoreOverrideBehaviorValue_DoNothing = new SettingValidValue();
            DispatchMasteryScoreOverrideBehaviorValue_DoNothing.Value = "DoNothing";
            DispatchMasteryScoreOverrideBehaviorValue_DoNothing.ValueDescription = "Default behavior, ignore mastery score from LMS.";
            valuesDispatchMasteryScoreOverrideBehaviorValue.Add(DispatchMasteryScoreOverrideBehaviorValue_DoNothing);
            // Example: with a mastery score of 80, a score of 80 sets passed because the test is
            // greater than or equal, and a score of 79 sets failed.
            SettingValidValue DispatchMasteryScoreOverrideBehaviorValue_SetSuccess = new SettingValidValue();
            DispatchMasteryScoreOverrideBehaviorValue_SetSuccess.Value = "SetSuccess";
            DispatchMasteryScoreOverrideBehaviorValue_SetSuccess.ValueDescription = "If the score is greater than or equal to the mastery score, override the success status to 'passed'. If the score is less than the mastery score, override the success status to 'failed'.";
            valuesDispatchMasteryScoreOverrideBehaviorValue.Add(DispatchMasteryScoreOverrideBehaviorValue_SetSuccess);
            // Also sets completed on a pass. On a fail it changes only the success status and
            // leaves completion as it was.
            SettingValidValue DispatchMasteryScoreOverrideBehaviorValue_SetSuccessAndCompletion = new SettingValidValue();
            DispatchMasteryScoreOverrideBehaviorValue_SetSuccessAndCompletion.Value = "SetSuccessAndCompletion";
            DispatchMasteryScoreOverrideBehaviorValue_SetSuccessAndCompletion.ValueDescription = "If the score is greater than or equal to the mastery score, override the success status to 'passed' and the completion status to 'completed'. If the score is less than the mastery score, override the success status to 'failed'.";
            valuesDispatchMasteryScoreOverrideBehaviorValue.Add(DispatchMasteryScoreOverrideBehaviorValue_SetSuccessAndCompletion);
            // The last registration. After it the constructor returns with 22 keys. A key added
            // here must use a name not already present, or Add throws during type initialisation.
            enumValidValues.Add("DispatchMasteryScoreOverrideBehaviorValue", valuesDispatchMasteryScoreOverrideBehaviorValue);
        }
    }
}
