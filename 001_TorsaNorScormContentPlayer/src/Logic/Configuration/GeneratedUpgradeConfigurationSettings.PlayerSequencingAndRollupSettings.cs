/*
 * Gives typed read and write access to string-backed player settings: exit actions for SCOs that
 * end in different ways, status display, score and status rollup, and two yes/no switches. Each
 * getter reads the raw string for its setting id with InternalGetSettingById and converts it with
 * ParseEnum, Int32.Parse or ParseDouble. Any failure in that conversion is logged and rethrown as
 * a ConfigurationSettingException that carries the id and the raw text. Each setter turns the
 * value into text with SerializeObject, passes it to ValidateSetting, and only then writes it with
 * writeableStore.Put. The static InitializePlayerRudimentarySequencingSettings fills the shared
 * AllSettings and AllAliases tables with a SettingDefinition for each exit-action id.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// For settings that can be upgraded over versions, or where the settings may 
    /// vary with the course, this section contains custom getter and setters
    /// that have overridden type signatures.
    /// 
    /// Most of the time these will be settings that are not edited directly by a
    /// user in the advanced options. Instead they are populated by other parts
    /// of the packaging workflow.
    /// 
    /// </summary>
    public partial class GeneratedUpgradeConfigurationSettings: BaseConfigurationSettings
    {
        /// <summary>
        /// Exit action for a satisfied SCO in the middle of a course that exits with a timeout exit
        /// type, as the matching registration below describes. Each get calls
        /// InternalGetSettingById and parses the result again, so nothing is cached in this
        /// property.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoSatisfiedTimeoutExitAction {
            get{
                // The raw string is read outside the try so it is still in scope for the log
                // message and the exception. A failure inside InternalGetSettingById itself is not
                // wrapped by this catch.
                string playerIntermediateScoSatisfiedTimeoutExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, true);
                try {
                    // The enum type is passed twice, as the generic argument and as a Type object.
                    // Any exception ParseEnum raises, of whatever kind, falls into the catch
                    // below.
                    return ParseEnum<ExitActionValue>(playerIntermediateScoSatisfiedTimeoutExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    // The bad raw value is logged before the rethrow, so it is recorded even if a
                    // caller catches and ignores the exception.
                    Logger.Error("Could not parse PlayerIntermediateScoSatisfiedTimeoutExitAction value: " + playerIntermediateScoSatisfiedTimeoutExitActionSetting, ex);
                    // The wrapper keeps the setting id, the unparsed text and the original
                    // exception as inner. A caller can then report which setting held which value
                    // instead of seeing only a bare parse error.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, playerIntermediateScoSatisfiedTimeoutExitActionSetting, "The value is not valid", ex);
                }
            }
            // The setter runs three steps in order: serialize, validate, store. The string written
            // is exactly the one ValidateSetting checked, and if ValidateSetting throws, Put is
            // never reached and nothing is written.
            set {
                // SerializeObject must produce text that ParseEnum accepts for ExitActionValue.
                // Otherwise a value written here would make the getter throw on the next read.
                String playerIntermediateScoSatisfiedTimeoutExitActionSetting = SerializeObject(value);
                // Validation is keyed by the same id as the write, so the checks applied are the
                // ones for this setting.
                ValidateSetting(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, playerIntermediateScoSatisfiedTimeoutExitActionSetting);
                // The write goes to writeableStore, while reads go through InternalGetSettingById.
                // Both use the same id constant, which is what lets a value written here come back
                // through the getter.
                writeableStore.Put(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, playerIntermediateScoSatisfiedTimeoutExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for a satisfied SCO in the middle of a course that exits with logout. Its id
        /// appears as the lookup key, inside the exception and as the Put key. All three must be
        /// the same constant, or reads and writes would address different entries.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoSatisfiedLogoutExitAction {
            get{
                // The second argument is true here, as in every getter in this file except
                // PlayerStatusRollupModeThresholdScore.
                string playerIntermediateScoSatisfiedLogoutExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerIntermediateScoSatisfiedLogoutExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    // The property name is in the log text because the catch cannot otherwise tell
                    // from the message which setting failed.
                    Logger.Error("Could not parse PlayerIntermediateScoSatisfiedLogoutExitAction value: " + playerIntermediateScoSatisfiedLogoutExitActionSetting, ex);
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, playerIntermediateScoSatisfiedLogoutExitActionSetting, "The value is not valid", ex);
                }
            }
            // The setter mirrors the getter: the string stored here is what InternalGetSettingById
            // is expected to hand back to ParseEnum later.
            set {
                String playerIntermediateScoSatisfiedLogoutExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, playerIntermediateScoSatisfiedLogoutExitActionSetting);
                // Put is reached only after ValidateSetting has returned normally.
                writeableStore.Put(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, playerIntermediateScoSatisfiedLogoutExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for an SCO in the middle of a course that is not satisfied and exits
        /// normally. With a value v, set stores SerializeObject(v) under this id, and the next get
        /// parses that same string back into an ExitActionValue.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoNotSatisfiedNormalExitAction {
            get{
                // This reads the not-satisfied normal-exit id, which differs from the satisfied
                // ids above only in the constant used.
                string playerIntermediateScoNotSatisfiedNormalExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, true);
                try {
                    // A string that ParseEnum rejects, for example one with no matching
                    // ExitActionValue, throws here and is turned into a
                    // ConfigurationSettingException.
                    return ParseEnum<ExitActionValue>(playerIntermediateScoNotSatisfiedNormalExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerIntermediateScoNotSatisfiedNormalExitAction value: " + playerIntermediateScoNotSatisfiedNormalExitActionSetting, ex);
                    // The message text is the same for every setting in this file. Only the id and
                    // the raw value tell the failures apart.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, playerIntermediateScoNotSatisfiedNormalExitActionSetting, "The value is not valid", ex);
                }
            }
            // This setter follows the same serialize, validate, store order as every setter in
            // this file.
            set {
                String playerIntermediateScoNotSatisfiedNormalExitActionSetting = SerializeObject(value);
                // If validation rejects the string by throwing, the exception reaches the caller
                // as thrown, with no logging or wrapping here.
                ValidateSetting(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, playerIntermediateScoNotSatisfiedNormalExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, playerIntermediateScoNotSatisfiedNormalExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for an SCO in the middle of a course that is not satisfied and exits with
        /// suspend.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoNotSatisfiedSuspendExitAction {
            get{
                // The raw value may be whatever the store holds for this id. Conversion errors
                // only surface when this getter runs, not when the value was stored by other
                // means.
                string playerIntermediateScoNotSatisfiedSuspendExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerIntermediateScoNotSatisfiedSuspendExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    // The log entry comes first, then the typed exception, so each bad read is
                    // logged once at this point.
                    Logger.Error("Could not parse PlayerIntermediateScoNotSatisfiedSuspendExitAction value: " + playerIntermediateScoNotSatisfiedSuspendExitActionSetting, ex);
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, playerIntermediateScoNotSatisfiedSuspendExitActionSetting, "The value is not valid", ex);
                }
            }
            // The suspend variant is stored separately from the normal and timeout variants.
            // Changing one does not affect the others.
            set {
                String playerIntermediateScoNotSatisfiedSuspendExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, playerIntermediateScoNotSatisfiedSuspendExitActionSetting);
                // The same id constant as the getter, so the value written here is the one read
                // back.
                writeableStore.Put(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, playerIntermediateScoNotSatisfiedSuspendExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for an SCO in the middle of a course that is not satisfied and exits with a
        /// timeout.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoNotSatisfiedTimeoutExitAction {
            get{
                // The getter performs no default or fallback of its own. Whatever string comes
                // back is handed straight to ParseEnum.
                string playerIntermediateScoNotSatisfiedTimeoutExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerIntermediateScoNotSatisfiedTimeoutExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerIntermediateScoNotSatisfiedTimeoutExitAction value: " + playerIntermediateScoNotSatisfiedTimeoutExitActionSetting, ex);
                    // The inner exception is kept, so the original parse error is still available
                    // to whoever catches the wrapper.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, playerIntermediateScoNotSatisfiedTimeoutExitActionSetting, "The value is not valid", ex);
                }
            }
            // Setting this property validates and stores only the timeout case of the
            // not-satisfied intermediate group.
            set {
                String playerIntermediateScoNotSatisfiedTimeoutExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, playerIntermediateScoNotSatisfiedTimeoutExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, playerIntermediateScoNotSatisfiedTimeoutExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for an SCO in the middle of a course that is not satisfied and exits with
        /// logout. It completes the intermediate properties here.
        /// </summary>
        public virtual ExitActionValue PlayerIntermediateScoNotSatisfiedLogoutExitAction {
            get{
                // This reads the not-satisfied logout id.
                string playerIntermediateScoNotSatisfiedLogoutExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, true);
                try {
                    // The parse result is returned directly from inside the try, so the catch runs
                    // only when ParseEnum throws.
                    return ParseEnum<ExitActionValue>(playerIntermediateScoNotSatisfiedLogoutExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerIntermediateScoNotSatisfiedLogoutExitAction value: " + playerIntermediateScoNotSatisfiedLogoutExitActionSetting, ex);
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, playerIntermediateScoNotSatisfiedLogoutExitActionSetting, "The value is not valid", ex);
                }
            }
            // The getter and setter both use ExitActionValue, so the stored text must round-trip
            // through SerializeObject and ParseEnum for that enum.
            set {
                String playerIntermediateScoNotSatisfiedLogoutExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, playerIntermediateScoNotSatisfiedLogoutExitActionSetting);
                // The write uses the same id as the ValidateSetting call one line above.
                writeableStore.Put(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, playerIntermediateScoNotSatisfiedLogoutExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for a satisfied SCO at the end of the course that exits normally. This
        /// starts the final-SCO group, which is keyed by distinct ids from the intermediate group.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseSatisfiedNormalExitAction {
            get{
                // The final-SCO ids are separate constants, so final and intermediate exits for
                // the same exit type can hold different actions.
                string playerFinalScoCourseSatisfiedNormalExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerFinalScoCourseSatisfiedNormalExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFinalScoCourseSatisfiedNormalExitAction value: " + playerFinalScoCourseSatisfiedNormalExitActionSetting, ex);
                    // A failed parse of this final-SCO value names
                    // PlayerFinalScoCourseSatisfiedNormalExitActionSettingId in the exception.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, playerFinalScoCourseSatisfiedNormalExitActionSetting, "The value is not valid", ex);
                }
            }
            // Writing this does not change the intermediate satisfied-normal setting, since each
            // property writes only its own id.
            set {
                String playerFinalScoCourseSatisfiedNormalExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, playerFinalScoCourseSatisfiedNormalExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, playerFinalScoCourseSatisfiedNormalExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for a satisfied SCO at the end of the course that exits with suspend.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseSatisfiedSuspendExitAction {
            get{
                // Passing true matches the other enum getters. The threshold score getter is the
                // only one that passes false.
                string playerFinalScoCourseSatisfiedSuspendExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerFinalScoCourseSatisfiedSuspendExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFinalScoCourseSatisfiedSuspendExitAction value: " + playerFinalScoCourseSatisfiedSuspendExitActionSetting, ex);
                    // The setting id and raw string are passed in the same order as in every other
                    // catch here: id, value, message, inner exception.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, playerFinalScoCourseSatisfiedSuspendExitActionSetting, "The value is not valid", ex);
                }
            }
            // Validation runs before the store write, so an input ValidateSetting refuses for this
            // id is never written.
            set {
                String playerFinalScoCourseSatisfiedSuspendExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, playerFinalScoCourseSatisfiedSuspendExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, playerFinalScoCourseSatisfiedSuspendExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for a satisfied SCO at the end of the course that exits with a timeout.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseSatisfiedTimeoutExitAction {
            get{
                // This reads the final satisfied timeout id.
                string playerFinalScoCourseSatisfiedTimeoutExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerFinalScoCourseSatisfiedTimeoutExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFinalScoCourseSatisfiedTimeoutExitAction value: " + playerFinalScoCourseSatisfiedTimeoutExitActionSetting, ex);
                    // The wrapped exception lets a caller tell a bad timeout action apart from a
                    // bad suspend or logout action through the id it carries.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, playerFinalScoCourseSatisfiedTimeoutExitActionSetting, "The value is not valid", ex);
                }
            }
            // The serialized form is computed once and used for both validation and storage, so
            // the two steps cannot see different text.
            set {
                String playerFinalScoCourseSatisfiedTimeoutExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, playerFinalScoCourseSatisfiedTimeoutExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, playerFinalScoCourseSatisfiedTimeoutExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for a satisfied SCO at the end of the course that exits with logout.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseSatisfiedLogoutExitAction {
            get{
                // No caching is done here: two gets with a write between them return different
                // values if the read reflects that write.
                string playerFinalScoCourseSatisfiedLogoutExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerFinalScoCourseSatisfiedLogoutExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFinalScoCourseSatisfiedLogoutExitAction value: " + playerFinalScoCourseSatisfiedLogoutExitActionSetting, ex);
                    // The exception carries the raw text so the stored value can be inspected
                    // without re-reading it.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, playerFinalScoCourseSatisfiedLogoutExitActionSetting, "The value is not valid", ex);
                }
            }
            // This setter closes out the final satisfied group: normal, suspend, timeout and
            // logout each store under their own id.
            set {
                String playerFinalScoCourseSatisfiedLogoutExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, playerFinalScoCourseSatisfiedLogoutExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, playerFinalScoCourseSatisfiedLogoutExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for an SCO at the end of the course that is not satisfied and exits
        /// normally.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseNotSatisfiedNormalExitAction {
            get{
                // This reads the final not-satisfied normal id.
                string playerFinalScoCourseNotSatisfiedNormalExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerFinalScoCourseNotSatisfiedNormalExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFinalScoCourseNotSatisfiedNormalExitAction value: " + playerFinalScoCourseNotSatisfiedNormalExitActionSetting, ex);
                    // The failure is reported against this id even though the same ParseEnum call
                    // is used by the neighbouring properties.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, playerFinalScoCourseNotSatisfiedNormalExitActionSetting, "The value is not valid", ex);
                }
            }
            // The not-satisfied and satisfied final actions are written independently. Setting one
            // leaves the other unchanged.
            set {
                String playerFinalScoCourseNotSatisfiedNormalExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, playerFinalScoCourseNotSatisfiedNormalExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, playerFinalScoCourseNotSatisfiedNormalExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for an SCO at the end of the course that is not satisfied and exits with
        /// suspend.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseNotSatisfiedSuspendExitAction {
            get{
                // Same lookup pattern as the others. Only the id constant changes.
                string playerFinalScoCourseNotSatisfiedSuspendExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerFinalScoCourseNotSatisfiedSuspendExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFinalScoCourseNotSatisfiedSuspendExitAction value: " + playerFinalScoCourseNotSatisfiedSuspendExitActionSetting, ex);
                    // The exception is thrown, not returned, so callers that read this property
                    // must be ready to catch ConfigurationSettingException.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, playerFinalScoCourseNotSatisfiedSuspendExitActionSetting, "The value is not valid", ex);
                }
            }
            // Serialize, then validate, then put. Reordering Put before ValidateSetting would let
            // rejected text into the store.
            set {
                String playerFinalScoCourseNotSatisfiedSuspendExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, playerFinalScoCourseNotSatisfiedSuspendExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, playerFinalScoCourseNotSatisfiedSuspendExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for an SCO at the end of the course that is not satisfied and exits with a
        /// timeout.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseNotSatisfiedTimeoutExitAction {
            get{
                // This reads the final not-satisfied timeout id.
                string playerFinalScoCourseNotSatisfiedTimeoutExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerFinalScoCourseNotSatisfiedTimeoutExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFinalScoCourseNotSatisfiedTimeoutExitAction value: " + playerFinalScoCourseNotSatisfiedTimeoutExitActionSetting, ex);
                    // The raw value in the exception is the exact text that failed to parse,
                    // before any conversion.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, playerFinalScoCourseNotSatisfiedTimeoutExitActionSetting, "The value is not valid", ex);
                }
            }
            // The stored text for this id is replaced only when ValidateSetting returns without
            // throwing.
            set {
                String playerFinalScoCourseNotSatisfiedTimeoutExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, playerFinalScoCourseNotSatisfiedTimeoutExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, playerFinalScoCourseNotSatisfiedTimeoutExitActionSetting);
            }
        }
        /// <summary>
        /// Exit action for an SCO at the end of the course that is not satisfied and exits with
        /// logout. It is the last exit-action property before the registration method.
        /// </summary>
        public virtual ExitActionValue PlayerFinalScoCourseNotSatisfiedLogoutExitAction {
            get{
                // This reads the final not-satisfied logout id.
                string playerFinalScoCourseNotSatisfiedLogoutExitActionSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, true);
                try {
                    return ParseEnum<ExitActionValue>(playerFinalScoCourseNotSatisfiedLogoutExitActionSetting, typeof(ExitActionValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFinalScoCourseNotSatisfiedLogoutExitAction value: " + playerFinalScoCourseNotSatisfiedLogoutExitActionSetting, ex);
                    // As with the other exit actions, any parse failure is wrapped here with this
                    // setting's id.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, playerFinalScoCourseNotSatisfiedLogoutExitActionSetting, "The value is not valid", ex);
                }
            }
            // The setter writes only this id. The registration of its SettingDefinition happens
            // separately in the static method below.
            set {
                String playerFinalScoCourseNotSatisfiedLogoutExitActionSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, playerFinalScoCourseNotSatisfiedLogoutExitActionSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, playerFinalScoCourseNotSatisfiedLogoutExitActionSetting);
            }
        }

        /// <summary>
        /// Registers the exit-action setting definitions. For each id, one SettingDefinition is
        /// added to AllSettings and the same object to AllAliases under that id. The sixteen
        /// entries cover intermediate and final SCOs, satisfied and not satisfied, each with
        /// normal, suspend, timeout and logout exits. Every entry shares the Registration level,
        /// Application permission, SCORM 1.1 and 1.2 standards and the Enum.ExitActionValue type
        /// name; only the id and description differ.
        /// </summary>
        private static void InitializePlayerRudimentarySequencingSettings() {
            // One local is reused for all entries. This works because both Add calls store the
            // reference before the next assignment replaces the local.
            SettingDefinition setting;
            // Arguments in order: setting id, configuration level, permission, the learning
            // standards the setting applies to, the type name, then fixed positional values shared
            // by every entry here, and the description text.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedNormalExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of normal.");
            // AllSettings and AllAliases are static, so this registration affects every instance,
            // not one configuration object.
            AllSettings.Add(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedNormalExitActionSettingId, setting);
            // The alias table receives the same definition object under the same id as
            // AllSettings, so a lookup in either table returns one shared instance.
            AllAliases.Add(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedNormalExitActionSettingId, setting);

            // Intermediate satisfied with suspend exit. Same shape as the entry above; only the id
            // and description change.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of suspend.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, setting);

            // Intermediate satisfied with timeout exit. This id is the one
            // PlayerIntermediateScoSatisfiedTimeoutExitAction reads and writes.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of timeout.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, setting);

            // Intermediate satisfied with logout exit, the last of the four satisfied intermediate
            // entries.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of logout.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, setting);

            // The not-satisfied intermediate entries start here, in the same normal, suspend,
            // timeout, logout order as the satisfied group.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO in the middle of a course that has not been satisfied exits with an exit type of normal.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, setting);

            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of suspend.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, setting);

            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of timeout.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, setting);

            // Intermediate not-satisfied with logout exit, which ends the intermediate half of the
            // registrations.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of logout.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, setting);

            // The final-SCO entries start here: satisfied first, then not satisfied, again in
            // normal, suspend, timeout, logout order.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of normal.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, setting);

            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of suspend.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, setting);

            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of timeout.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, setting);

            // Final satisfied with logout exit, the last of the satisfied final entries.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of logout.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, setting);

            // The final not-satisfied entries begin, still restricted to SCORM 1.1 and 1.2 like
            // every entry in this method.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of normal.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, setting);

            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of suspend.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, setting);

            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of timeout.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, setting);

            // The last registration: final not-satisfied with logout exit, matching
            // PlayerFinalScoCourseNotSatisfiedLogoutExitAction.
            setting = new SettingDefinition(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12}, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of logout.");
            AllSettings.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, setting);
            AllAliases.Add(GeneratedConfigurationSettings.PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, setting);
        }
        /// <summary>
        /// Status display preference, stored as a string and parsed into StatusDisplayValue on each
        /// read.
        /// </summary>
        public virtual StatusDisplayValue PlayerStatusDisplayPreference {
            get{
                // This reads the status display id with the same true flag the exit-action getters
                // use.
                string playerStatusDisplayPreferenceSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerStatusDisplayPreferenceSettingId, true);
                try {
                    return ParseEnum<StatusDisplayValue>(playerStatusDisplayPreferenceSetting, typeof(StatusDisplayValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerStatusDisplayPreference value: " + playerStatusDisplayPreferenceSetting, ex);
                    // A stored string that ParseEnum cannot map to StatusDisplayValue surfaces
                    // here, tagged with the status display id.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerStatusDisplayPreferenceSettingId, playerStatusDisplayPreferenceSetting, "The value is not valid", ex);
                }
            }
            // The StatusDisplayValue is serialized and validated before it is stored, following
            // the same path as the exit-action setters.
            set {
                String playerStatusDisplayPreferenceSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerStatusDisplayPreferenceSettingId, playerStatusDisplayPreferenceSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerStatusDisplayPreferenceSettingId, playerStatusDisplayPreferenceSetting);
            }
        }
        /// <summary>
        /// Score rollup method, parsed into ScoreRollupMethodValue.
        /// </summary>
        public virtual ScoreRollupMethodValue PlayerScoreRollupModeValue {
            get{
                // The score rollup mode and its count are separate ids, so each is read, parsed
                // and stored on its own.
                string playerScoreRollupModeValueSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerScoreRollupModeValueSettingId, true);
                try {
                    // Only the enum is parsed here. The related count is read through
                    // PlayerScoreRollupModeNumberOfScoringObjects.
                    return ParseEnum<ScoreRollupMethodValue>(playerScoreRollupModeValueSetting, typeof(ScoreRollupMethodValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerScoreRollupModeValue value: " + playerScoreRollupModeValueSetting, ex);
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerScoreRollupModeValueSettingId, playerScoreRollupModeValueSetting, "The value is not valid", ex);
                }
            }
            // Writing the rollup method does not touch the count setting, so callers that change
            // both must set both properties.
            set {
                String playerScoreRollupModeValueSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerScoreRollupModeValueSettingId, playerScoreRollupModeValueSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerScoreRollupModeValueSettingId, playerScoreRollupModeValueSetting);
            }
        }
        /// <summary>
        /// Number of scoring objects for the score rollup, stored as text and returned as an int.
        /// </summary>
        public virtual int PlayerScoreRollupModeNumberOfScoringObjects {
            get{
                // The raw string comes from the store unchanged and goes straight to Int32.Parse.
                string playerScoreRollupModeNumberOfScoringObjectsSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerScoreRollupModeNumberOfScoringObjectsSettingId, true);
                try {
                    // Worked cases: a stored "4" returns 4, and "-1" returns -1 because no range
                    // check is made here. "4.5" throws FormatException, "3000000000" throws
                    // OverflowException, and null throws ArgumentNullException; all three are
                    // wrapped by the catch.
                    return Int32.Parse(playerScoreRollupModeNumberOfScoringObjectsSetting);
                }catch (Exception ex){
                    // This catch handles format, overflow and null failures from Int32.Parse alike
                    // and does not tell them apart.
                    Logger.Error("Could not parse PlayerScoreRollupModeNumberOfScoringObjects value: " + playerScoreRollupModeNumberOfScoringObjectsSetting, ex);
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerScoreRollupModeNumberOfScoringObjectsSettingId, playerScoreRollupModeNumberOfScoringObjectsSetting, "The value is not valid", ex);
                }
            }
            // The int is converted to text by SerializeObject. That text must be something
            // Int32.Parse accepts, or the next read will throw.
            set {
                // Negative or zero counts reach ValidateSetting unchanged. Whether they are
                // accepted depends on the validation for this id.
                String playerScoreRollupModeNumberOfScoringObjectsSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerScoreRollupModeNumberOfScoringObjectsSettingId, playerScoreRollupModeNumberOfScoringObjectsSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerScoreRollupModeNumberOfScoringObjectsSettingId, playerScoreRollupModeNumberOfScoringObjectsSetting);
            }
        }
        /// <summary>
        /// Status rollup method, parsed into StatusRollupMethodValue.
        /// </summary>
        public virtual StatusRollupMethodValue PlayerStatusRollupModeValue {
            get{
                // This reads the status rollup mode id with the true flag.
                string playerStatusRollupModeValueSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerStatusRollupModeValueSettingId, true);
                try {
                    // This conversion is independent of the threshold score. Each property reads
                    // only its own id.
                    return ParseEnum<StatusRollupMethodValue>(playerStatusRollupModeValueSetting, typeof(StatusRollupMethodValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerStatusRollupModeValue value: " + playerStatusRollupModeValueSetting, ex);
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerStatusRollupModeValueSettingId, playerStatusRollupModeValueSetting, "The value is not valid", ex);
                }
            }
            // Setting the rollup method does not change the stored threshold score.
            set {
                String playerStatusRollupModeValueSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerStatusRollupModeValueSettingId, playerStatusRollupModeValueSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerStatusRollupModeValueSettingId, playerStatusRollupModeValueSetting);
            }
        }
        /// <summary>
        /// Threshold score used with the status rollup, returned as a double.
        /// </summary>
        public virtual double PlayerStatusRollupModeThresholdScore {
            get{
                // Unlike every other getter in this file, this one passes false as the second
                // argument to InternalGetSettingById.
                string playerStatusRollupModeThresholdScoreSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerStatusRollupModeThresholdScoreSettingId, false);
                try {
                    // ParseDouble is called with true as its second argument. Any exception it
                    // raises is wrapped like the other conversion failures.
                    return ParseDouble(playerStatusRollupModeThresholdScoreSetting, true);
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerStatusRollupModeThresholdScore value: " + playerStatusRollupModeThresholdScoreSetting, ex);
                    // The raw threshold text is kept in the exception so an unparsable score can
                    // be traced to the stored value.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerStatusRollupModeThresholdScoreSettingId, playerStatusRollupModeThresholdScoreSetting, "The value is not valid", ex);
                }
            }
            // The double goes through SerializeObject, validation and Put in the same order as the
            // other setters.
            set {
                // The text SerializeObject produces for the double must be parseable by
                // ParseDouble for the value to read back.
                String playerStatusRollupModeThresholdScoreSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerStatusRollupModeThresholdScoreSettingId, playerStatusRollupModeThresholdScoreSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerStatusRollupModeThresholdScoreSettingId, playerStatusRollupModeThresholdScoreSetting);
            }
        }
        /// <summary>
        /// Yes/no switch for applying the rollup status to success, parsed into YesNoValue.
        /// </summary>
        public virtual YesNoValue PlayerApplyRollupStatusToSuccess {
            get{
                // This reads the apply-rollup-to-success id.
                string playerApplyRollupStatusToSuccessSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerApplyRollupStatusToSuccessSettingId, true);
                try {
                    // The value is an enum, not a bool, so it parses through ParseEnum like the
                    // other enum settings.
                    return ParseEnum<YesNoValue>(playerApplyRollupStatusToSuccessSetting, typeof(YesNoValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerApplyRollupStatusToSuccess value: " + playerApplyRollupStatusToSuccessSetting, ex);
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerApplyRollupStatusToSuccessSettingId, playerApplyRollupStatusToSuccessSetting, "The value is not valid", ex);
                }
            }
            // The YesNoValue is serialized and validated before it is written.
            set {
                String playerApplyRollupStatusToSuccessSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerApplyRollupStatusToSuccessSettingId, playerApplyRollupStatusToSuccessSetting);
                writeableStore.Put(GeneratedConfigurationSettings.PlayerApplyRollupStatusToSuccessSettingId, playerApplyRollupStatusToSuccessSetting);
            }
        }
        /// <summary>
        /// Yes/no switch for treating the first SCO as a pretest, also stored as a YesNoValue.
        /// </summary>
        public virtual YesNoValue PlayerFirstScoIsPretest {
            get{
                // This reads the first-SCO-is-pretest id with the true flag, like the other enum
                // getters.
                string playerFirstScoIsPretestSetting = InternalGetSettingById(GeneratedConfigurationSettings.PlayerFirstScoIsPretestSettingId, true);
                try {
                    return ParseEnum<YesNoValue>(playerFirstScoIsPretestSetting, typeof(YesNoValue));
                }catch (Exception ex){
                    Logger.Error("Could not parse PlayerFirstScoIsPretest value: " + playerFirstScoIsPretestSetting, ex);
                    // A bad value is wrapped with this id, in the same way as the other yes/no
                    // setting.
                    throw new ConfigurationSettingException(GeneratedConfigurationSettings.PlayerFirstScoIsPretestSettingId, playerFirstScoIsPretestSetting, "The value is not valid", ex);
                }
            }
            // The last setter in the file follows the same serialize, validate, store order as the
            // others.
            set {
                String playerFirstScoIsPretestSetting = SerializeObject(value);
                ValidateSetting(GeneratedConfigurationSettings.PlayerFirstScoIsPretestSettingId, playerFirstScoIsPretestSetting);
                // Put writes under the same id the getter reads, which completes the round trip
                // for this setting.
                writeableStore.Put(GeneratedConfigurationSettings.PlayerFirstScoIsPretestSettingId, playerFirstScoIsPretestSetting);
            }
        }
    }
}
