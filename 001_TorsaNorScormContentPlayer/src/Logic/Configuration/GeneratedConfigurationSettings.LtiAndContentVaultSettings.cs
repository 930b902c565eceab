/*
 * Registers the definitions of the LTI and content vault configuration settings, and gives typed
 * read access to content vault and assorted X_ settings on the partial
 * GeneratedConfigurationSettings class. The two static initializers build one SettingDefinition
 * per setting. Each definition goes into both AllSettings and AllAliases under its own id, so a
 * lookup through either collection with that id finds the same definition. Each property getter
 * fetches the raw text with InternalGetSettingById and then converts it with Boolean.Parse,
 * Int32.Parse or ParseEnum, or returns it as is. A conversion failure is logged through Logger and
 * rethrown as a ConfigurationSettingException that carries the setting id, the raw text and the
 * original exception.
 */
#region

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using log4net;
using NodaTime;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    #region Custom Annotated Configuration Setting Section

    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings {

        #region LTI Setting Initialization

        /// <summary>
        /// Builds the fourteen LTI setting definitions and registers each one in AllSettings and in
        /// AllAliases, keyed by its own id. The method is static and uses both collections without
        /// an instance, so the entries it adds live in static members shared by every instance of
        /// the class, not in per-object state.
        /// </summary>
        private static void InitializeLTISettings () {
            // Every definition in this file passes its arguments in the same order: id, level,
            // permission, an empty LearningStandardValue array, a type name, an empty string, a
            // seventh value text, null, a flag and a description. The consumer entries from here
            // through the email entry all use the Tenant level and the "string" type.
            SettingDefinition ltiConsumerProductFamilySetting = new SettingDefinition(
                                                                                      LtiConsumerProductFamilySettingId,
                                                                                      ConfigurationSettingsLevel.Tenant,
                                                                                      ConfigurationSettingPermission.Application,
                                                                                      new LearningStandardValue[] { },
                                                                                      "string",
                                                                                      "",
                                                                                      "",
                                                                                      null,
                                                                                      false,
                                                                                      "Company or brand name of the product providing LTI support.");
            // The definition is keyed by its id here, and the next line adds it to the alias
            // collection under that same id, so the id serves as its own alias and no other alias
            // text is registered.
            AllSettings.Add(LtiConsumerProductFamilySettingId, ltiConsumerProductFamilySetting);
            AllAliases.Add(LtiConsumerProductFamilySettingId, ltiConsumerProductFamilySetting);

            // The description asks for a major release number followed by a period, for example
            // "5.2" or "5.beta". The declared type is plain "string", so that shape is stated only
            // in the description text and not through the type name.
            SettingDefinition ltiConsumerVersionSetting = new SettingDefinition(
                                                                                LtiConsumerVersionSettingId,
                                                                                ConfigurationSettingsLevel.Tenant,
                                                                                ConfigurationSettingPermission.Application,
                                                                                new LearningStandardValue[] { },
                                                                                "string",
                                                                                "",
                                                                                "",
                                                                                null,
                                                                                false,
                                                                                "Version of the instance of the product providing LTI support. Should have a major release number followed by a period, the format of minor releases is flexible.");
            // Registration follows the same pair of Add calls as the product family entry, and
            // every later entry repeats this pairing.
            AllSettings.Add(LtiConsumerVersionSettingId, ltiConsumerVersionSetting);
            AllAliases.Add(LtiConsumerVersionSettingId, ltiConsumerVersionSetting);

            // Name entry with the same Tenant level, "string" type and empty seventh argument as
            // the product family and version entries; only the id and description differ.
            SettingDefinition ltiConsumerNameSetting = new SettingDefinition(
                                                                             LtiConsumerNameSettingId,
                                                                             ConfigurationSettingsLevel.Tenant,
                                                                             ConfigurationSettingPermission.Application,
                                                                             new LearningStandardValue[] { },
                                                                             "string",
                                                                             "",
                                                                             "",
                                                                             null,
                                                                             false,
                                                                             "Short, user-friendly name for the product providing LTI support.");
            AllSettings.Add(LtiConsumerNameSettingId, ltiConsumerNameSetting);
            AllAliases.Add(LtiConsumerNameSettingId, ltiConsumerNameSetting);

            // The identifier is the one consumer entry whose seventh argument is null instead of
            // an empty string. Its description marks it as required, unchanging once set and
            // limited to 255 ASCII characters. Those limits appear only in the description,
            // because the type is plain "string".
            SettingDefinition ltiConsumerIdentifierSetting = new SettingDefinition(
                                                                                   LtiConsumerIdentifierSettingId,
                                                                                   ConfigurationSettingsLevel.Tenant,
                                                                                   ConfigurationSettingPermission.Application,
                                                                                   new LearningStandardValue[] { },
                                                                                   "string",
                                                                                   "",
                                                                                   null,
                                                                                   null,
                                                                                   false,
                                                                                   "A unique identifier for the product providing LTI support. This identifier is required and should not change once set. Must be no larger than 255 ASCII characters in length. A UUID is recommended.");
            AllSettings.Add(LtiConsumerIdentifierSettingId, ltiConsumerIdentifierSetting);
            AllAliases.Add(LtiConsumerIdentifierSettingId, ltiConsumerIdentifierSetting);


            // Description entry, a one-line text at Tenant level, shaped exactly like the name
            // entry apart from its id and description.
            SettingDefinition ltiConsumerDescriptionSetting = new SettingDefinition(
                                                                                    LtiConsumerDescriptionSettingId,
                                                                                    ConfigurationSettingsLevel.Tenant,
                                                                                    ConfigurationSettingPermission.Application,
                                                                                    new LearningStandardValue[] { },
                                                                                    "string",
                                                                                    "",
                                                                                    "",
                                                                                    null,
                                                                                    false,
                                                                                    "One-line description of the product providing LTI support.");
            AllSettings.Add(LtiConsumerDescriptionSettingId, ltiConsumerDescriptionSetting);
            AllAliases.Add(LtiConsumerDescriptionSettingId, ltiConsumerDescriptionSetting);

            // Although this entry holds a website URL, it is typed "string", unlike the issuer and
            // base URL entries below, which use "absoluteHttpUri".
            SettingDefinition ltiConsumerUrlSetting = new SettingDefinition(
                                                                            LtiConsumerUrlSettingId,
                                                                            ConfigurationSettingsLevel.Tenant,
                                                                            ConfigurationSettingPermission.Application,
                                                                            new LearningStandardValue[] { },
                                                                            "string",
                                                                            "",
                                                                            "",
                                                                            null,
                                                                            false,
                                                                            "Url to the website of the product providing LTI support.");
            AllSettings.Add(LtiConsumerUrlSettingId, ltiConsumerUrlSetting);
            AllAliases.Add(LtiConsumerUrlSettingId, ltiConsumerUrlSetting);

            // Support contact entry, also a Tenant-level "string" with an empty seventh argument.
            SettingDefinition ltiConsumerEmailSetting = new SettingDefinition(
                                                                              LtiConsumerEmailSettingId,
                                                                              ConfigurationSettingsLevel.Tenant,
                                                                              ConfigurationSettingPermission.Application,
                                                                              new LearningStandardValue[] { },
                                                                              "string",
                                                                              "",
                                                                              "",
                                                                              null,
                                                                              false,
                                                                              "Url to a support email address for the product providing LTI support.");
            AllSettings.Add(LtiConsumerEmailSettingId, ltiConsumerEmailSetting);
            AllAliases.Add(LtiConsumerEmailSettingId, ltiConsumerEmailSetting);

            // Typed "positiveInt" with "300" as the seventh argument. That is 300 seconds, or five
            // minutes: per the description, a token issued at time t with this value expires at t
            // + 300 seconds.
            SettingDefinition ltiJsonWebTokenExpirySetting = new SettingDefinition(
                                                                                   LtiJsonWebTokenExpirySettingId,
                                                                                   ConfigurationSettingsLevel.Tenant,
                                                                                   ConfigurationSettingPermission.Application,
                                                                                   new LearningStandardValue[] { },
                                                                                   "positiveInt",
                                                                                   "",
                                                                                   "300",
                                                                                   null,
                                                                                   false,
                                                                                   "Number of seconds from now that JSON Web Tokens sent as part of the LTI launch process should expire in.");
            AllSettings.Add(LtiJsonWebTokenExpirySettingId, ltiJsonWebTokenExpirySetting);
            AllAliases.Add(LtiJsonWebTokenExpirySettingId, ltiJsonWebTokenExpirySetting);

            // Issuer is the only entry in this method at the System level rather than Tenant or
            // Registration. Like the identifier, it has null as its seventh argument. It is typed
            // "absoluteHttpUri", and its description limits it to HTTPS with a scheme and host, an
            // optional port and path, and no query or fragment. A value ending in "?a=1", for
            // instance, falls outside that description.
            SettingDefinition ltiPlatformIssuerSetting = new SettingDefinition(
                                                                               LtiPlatformIssuerSettingId,
                                                                               ConfigurationSettingsLevel.System,
                                                                               ConfigurationSettingPermission.Application,
                                                                               new LearningStandardValue[] { },
                                                                               "absoluteHttpUri",
                                                                               "",
                                                                               null,
                                                                               null,
                                                                               false,
                                                                               "A case-sensitive URL identifying the LTI 1.3 platform. Needs to be an HTTPS scheme that must contain: scheme and host, may contain port number and path components and may not contain query or fragment components. Required for LTI 1.3.");
            AllSettings.Add(LtiPlatformIssuerSettingId, ltiPlatformIssuerSetting);
            AllAliases.Add(LtiPlatformIssuerSettingId, ltiPlatformIssuerSetting);

            // Tenant-level "absoluteHttpUri" with a null seventh argument. The description ties
            // the absolute endpoint URLs of LTI 1.1 and 1.3 tools to this value, so changing it
            // can require reconfiguring tools that were already set up.
            SettingDefinition ltiBaseUrlSetting = new SettingDefinition(
                                                                        LtiBaseUrlSettingId,
                                                                        ConfigurationSettingsLevel.Tenant,
                                                                        ConfigurationSettingPermission.Application,
                                                                        new LearningStandardValue[] { },
                                                                        "absoluteHttpUri",
                                                                        "",
                                                                        null,
                                                                        null,
                                                                        false,
                                                                        "The fully-qualified URL to the '/api' path under the Engine application. This value is used for determining absolute URLs for endpoints LTI 1.1 and 1.3 tools need to access, so the URL *must* be fully-qualified and accessible from LTI tools. If this value ever changes, then LTI tools may need to be re-configured.");
            AllSettings.Add(LtiBaseUrlSettingId, ltiBaseUrlSetting);
            AllAliases.Add(LtiBaseUrlSettingId, ltiBaseUrlSetting);

            // The privacy and role entries from here on use the Registration level, so they can
            // differ per registration. The type text "Enum.Lti11PrivacySettingValue" names an
            // enumeration by string. Both privacy entries carry "LEARNER_NAME_ONLY" as their
            // seventh argument.
            SettingDefinition lti11PrivacySettingsSetting = new SettingDefinition(
                                                                                  Lti11PrivacySettingsSettingId,
                                                                                  ConfigurationSettingsLevel.Registration,
                                                                                  ConfigurationSettingPermission.Application,
                                                                                  new LearningStandardValue[] { },
                                                                                  "Enum.Lti11PrivacySettingValue",
                                                                                  "",
                                                                                  "LEARNER_NAME_ONLY",
                                                                                  null,
                                                                                  false,
                                                                                  "Determines which user-identifying information will be sent during launch.");
            AllSettings.Add(Lti11PrivacySettingsSettingId, lti11PrivacySettingsSetting);
            AllAliases.Add(Lti11PrivacySettingsSettingId, lti11PrivacySettingsSetting);

            // Matches the LTI 1.1 privacy entry except for its id and enum type name,
            // Lti13PrivacySettingValue, so the two LTI versions hold separate privacy values.
            SettingDefinition lti13PrivacySettingsSetting = new SettingDefinition(
                                                                                  Lti13PrivacySettingsSettingId,
                                                                                  ConfigurationSettingsLevel.Registration,
                                                                                  ConfigurationSettingPermission.Application,
                                                                                  new LearningStandardValue[] { },
                                                                                  "Enum.Lti13PrivacySettingValue",
                                                                                  "",
                                                                                  "LEARNER_NAME_ONLY",
                                                                                  null,
                                                                                  false,
                                                                                  "Determines which user-identifying information will be sent during launch.");
            AllSettings.Add(Lti13PrivacySettingsSettingId, lti13PrivacySettingsSetting);
            AllAliases.Add(Lti13PrivacySettingsSettingId, lti13PrivacySettingsSetting);

            // LTI 1.1 roles are plain "string" with "Learner" as the seventh argument. Per the
            // description, the whole comma-separated text, such as "Learner,Instructor", is sent
            // as is in the launch's roles field and changes nothing else.
            SettingDefinition lti11RolesSetting = new SettingDefinition(
                                                                        Lti11RolesSettingId,
                                                                        ConfigurationSettingsLevel.Registration,
                                                                        ConfigurationSettingPermission.Application,
                                                                        new LearningStandardValue[] { },
                                                                        "string",
                                                                        "",
                                                                        "Learner",
                                                                        null,
                                                                        false,
                                                                        "A comma-separated list of roles to associate with a registration. The value of this setting will be sent during launch in the 'roles' field. Changing this value has no other effect on platform behavior.");
            AllSettings.Add(Lti11RolesSettingId, lti11RolesSetting);
            AllAliases.Add(Lti11RolesSettingId, lti11RolesSetting);

            // LTI 1.3 roles use the "delimitedString" type instead of "string", matching the
            // description's comma or whitespace separators. The seventh argument is a single role
            // URI, so it holds exactly one role.
            SettingDefinition lti13RolesSetting = new SettingDefinition(
                                                                        Lti13RolesSettingId,
                                                                        ConfigurationSettingsLevel.Registration,
                                                                        ConfigurationSettingPermission.Application,
                                                                        new LearningStandardValue[] { },
                                                                        "delimitedString",
                                                                        "",
                                                                        "http://purl.imsglobal.org/vocab/lis/v2/institution/person#Student",
                                                                        null,
                                                                        false,
                                                                        "A comma/whitespace delimited list of roles to associate with a registration. The value of this setting will be sent during launch in the 'https://purl.imsglobal.org/spec/lti/claim/roles' claim. Changing this value has no other effect on platform behavior.");
            // Last LTI entry. After this pair of calls, all fourteen LTI ids are present in both
            // AllSettings and AllAliases.
            AllSettings.Add(Lti13RolesSettingId, lti13RolesSetting);
            AllAliases.Add(Lti13RolesSettingId, lti13RolesSetting);
        }

        #endregion

        #region Content Vault Setting Getters

        /// <summary>
        /// The configuration value for 'ContentVaultEnabled'
        /// 
        /// Whether to use content vault to authenticate access to the content
        /// </summary>
        public virtual Boolean ContentVaultEnabled {
            // Every getter in this file except X_MitigateBrokenXapiAgentIds passes true as the
            // second argument of InternalGetSettingById. The property is virtual, so a subclass
            // can replace the whole read-and-parse step.
            get {
                // The lookup sits outside the try block. An exception raised by
                // InternalGetSettingById therefore reaches the caller unwrapped and unlogged; only
                // conversion failures become ConfigurationSettingException.
                String valueStr = InternalGetSettingById(ContentVaultEnabledSettingId, true);

                try {
                    // Boolean.Parse accepts "true" or "false" in any letter case and ignores
                    // surrounding whitespace, so " TRUE " yields true. Text such as "1" or "yes"
                    // throws FormatException, and null throws ArgumentNullException; both land in
                    // the catch below.
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    // The raw text is written to the log together with the exception before
                    // rethrowing, so the offending value is recorded even if a caller later
                    // catches and discards the wrapped exception.
                    Logger.Error("Could not parse ContentVaultEnabled value: " + valueStr, e);
                    // The wrapper keeps the setting id, the raw string and the original exception
                    // as its inner exception. Callers can catch this one exception type for any
                    // malformed setting, whichever Parse call failed.
                    throw new ConfigurationSettingException(ContentVaultEnabledSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'ApiAllowUnauthorizedContentVaultVerify'
        /// 
        /// If true, will override the /plugin/contentVault/{accessGuid}/verify API resource's authorization requirement and allow for reaching the endpoint without credentials.
        /// </summary>
        public virtual Boolean ApiAllowUnauthorizedContentVaultVerify {
            // Same lookup, Boolean.Parse and wrap sequence as ContentVaultEnabled. Its definition
            // below is the only one in this file at the Base level and the only one whose ninth
            // argument is true.
            get {
                String valueStr = InternalGetSettingById(ApiAllowUnauthorizedContentVaultVerifySettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiAllowUnauthorizedContentVaultVerify value: " + valueStr, e);
                    throw new ConfigurationSettingException(ApiAllowUnauthorizedContentVaultVerifySettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'ContentVaultAuthExpiry'
        /// 
        /// An integer value greater than 300 seconds and less than 31540000 seconds that defines the number of seconds content should be made available for a launch
        /// </summary>
        public virtual Int32 ContentVaultAuthExpiry {
            // The summary's range of 300 to 31540000 seconds is not applied in this getter. Any
            // text that Int32.Parse accepts, such as "100" or "-5", is returned unchanged.
            get {
                String valueStr = InternalGetSettingById(ContentVaultAuthExpirySettingId, true);

                try {
                    // Int32.Parse uses the current culture and allows surrounding whitespace and a
                    // leading sign, so "28800" gives 28800, which is eight hours. "8h" throws
                    // FormatException, and "3000000000" exceeds Int32.MaxValue and throws
                    // OverflowException; both are wrapped below.
                    return Int32.Parse(valueStr);
                } catch (Exception e) {
                    // A failed expiry read is logged with its raw text, so a value such as "8h"
                    // shows up in the log next to the stack trace.
                    Logger.Error("Could not parse ContentVaultAuthExpiry value: " + valueStr, e);
                    throw new ConfigurationSettingException(ContentVaultAuthExpirySettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'ContentVaultSlidingAuthExpiryEnabled'
        /// 
        /// Whether content vault's sliding expiry window is enabled
        /// </summary>
        public virtual Boolean ContentVaultSlidingAuthExpiryEnabled {
            // Boolean flag read like ContentVaultEnabled. Its definition's seventh argument is
            // "false", and the window length it relates to is read separately through
            // ContentVaultSlidingAuthExpiry.
            get {
                String valueStr = InternalGetSettingById(ContentVaultSlidingAuthExpiryEnabledSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse ContentVaultSlidingAuthExpiryEnabled value: " + valueStr, e);
                    throw new ConfigurationSettingException(ContentVaultSlidingAuthExpiryEnabledSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'ContentVaultSlidingAuthExpiry'
        /// 
        /// An integer value greater than 60 seconds and less than 31540000 seconds that defines how large the 'sliding window' of content should be available
        /// </summary>
        public virtual Int32 ContentVaultSlidingAuthExpiry {
            // Parsed exactly like ContentVaultAuthExpiry, with the same lack of a range check. The
            // definition's seventh argument "60" parses to 60, which is one minute.
            get {
                String valueStr = InternalGetSettingById(ContentVaultSlidingAuthExpirySettingId, true);

                try {
                    // Overflow, bad format and null all surface as ConfigurationSettingException
                    // through the catch, never as a default number.
                    return Int32.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse ContentVaultSlidingAuthExpiry value: " + valueStr, e);
                    throw new ConfigurationSettingException(ContentVaultSlidingAuthExpirySettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'ContentVaultAuthFingerprintValidationEnabled'
        /// 
        /// Tells if fingerprint validation should be enabled or disabled
        /// </summary>
        public virtual Boolean ContentVaultAuthFingerprintValidationEnabled {
            // Flag whose definition carries "true" as its seventh argument. It is one of two
            // content vault flags that do so, along with IP address validation; the others carry
            // "false".
            get {
                String valueStr = InternalGetSettingById(ContentVaultAuthFingerprintValidationEnabledSettingId, true);

                try {
                    // "True", "false" and whitespace-padded forms parse, while anything else
                    // raises the wrapped exception rather than quietly leaving validation on or
                    // off.
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse ContentVaultAuthFingerprintValidationEnabled value: " + valueStr, e);
                    throw new ConfigurationSettingException(ContentVaultAuthFingerprintValidationEnabledSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'ContentVaultIpAddressValidationEnabled'
        /// 
        /// Tells if IP address validation should be enabled or disabled
        /// </summary>
        public virtual Boolean ContentVaultIpAddressValidationEnabled {
            // Read the same way as the fingerprint flag, and independently of it: each validation
            // flag comes from its own setting id, so either can be true while the other is false.
            get {
                String valueStr = InternalGetSettingById(ContentVaultIpAddressValidationEnabledSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse ContentVaultIpAddressValidationEnabled value: " + valueStr, e);
                    throw new ConfigurationSettingException(ContentVaultIpAddressValidationEnabledSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'ContentVaultPathModifyingPrefix'
        /// 
        /// Prefix the path modifying content vault plugin will add to content paths
        /// </summary>
        public virtual String ContentVaultPathModifyingPrefix {
            // The prefix is handed back without conversion, so whatever text the lookup returns,
            // such as "/vault", reaches the caller unchanged, including any leading or trailing
            // slash.
            get {
                String valueStr = InternalGetSettingById(ContentVaultPathModifyingPrefixSettingId, true);

                try {
                    return valueStr;
                } catch (Exception e) {
                    Logger.Error("Could not parse ContentVaultPathModifyingPrefix value: " + valueStr, e);
                    throw new ConfigurationSettingException(ContentVaultPathModifyingPrefixSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        #endregion

        #region Content Vault Setting Initialization

        /// <summary>
        /// Registers the eight content vault definitions in AllSettings and AllAliases under their
        /// own ids, in the same way as InitializeLTISettings. Seven of the eight use the
        /// Registration level; the unauthorized verify override uses Base.
        /// </summary>
        private static void InitializeContentVaultSettings () {
            // Type names in this method are "bool", "int" and "string", matching the
            // Boolean.Parse, Int32.Parse and pass-through handling in the getters above. Every
            // seventh argument here, such as "false", "28800" and "/vault", is text those
            // conversions accept.
            SettingDefinition contentVaultEnabledSetting = new SettingDefinition(
                                                                                 ContentVaultEnabledSettingId,
                                                                                 ConfigurationSettingsLevel.Registration,
                                                                                 ConfigurationSettingPermission.Application,
                                                                                 new LearningStandardValue[] { },
                                                                                 "bool",
                                                                                 "",
                                                                                 "false",
                                                                                 null,
                                                                                 false,
                                                                                 "Whether to use content vault to authenticate access to the content");
            AllSettings.Add(ContentVaultEnabledSettingId, contentVaultEnabledSetting);
            AllAliases.Add(ContentVaultEnabledSettingId, contentVaultEnabledSetting);

            // The only definition in this file at ConfigurationSettingsLevel.Base and the only one
            // whose ninth argument is true. Its description states that turning it on lets the
            // verify endpoint be reached without credentials.
            SettingDefinition apiAllowUnauthorizedContentVaultVerifySetting = new SettingDefinition(
                                                                                                    ApiAllowUnauthorizedContentVaultVerifySettingId,
                                                                                                    ConfigurationSettingsLevel.Base,
                                                                                                    ConfigurationSettingPermission.Application,
                                                                                                    new LearningStandardValue[] { },
                                                                                                    "bool",
                                                                                                    "",
                                                                                                    "false",
                                                                                                    null,
                                                                                                    true,
                                                                                                    "If true, will override the /plugin/contentVault/{accessGuid}/verify API resource's authorization requirement and allow for reaching the endpoint without credentials.");
            AllSettings.Add(ApiAllowUnauthorizedContentVaultVerifySettingId, apiAllowUnauthorizedContentVaultVerifySetting);
            AllAliases.Add(ApiAllowUnauthorizedContentVaultVerifySettingId, apiAllowUnauthorizedContentVaultVerifySetting);

            // The seventh argument "28800" is eight hours (28800 / 3600) and lies within the
            // description's 300 to 31540000 seconds. The upper figure is about one year (31540000
            // / 86400 is roughly 365 days).
            SettingDefinition contentVaultAuthExpirySetting = new SettingDefinition(
                                                                                    ContentVaultAuthExpirySettingId,
                                                                                    ConfigurationSettingsLevel.Registration,
                                                                                    ConfigurationSettingPermission.Application,
                                                                                    new LearningStandardValue[] { },
                                                                                    "int",
                                                                                    "",
                                                                                    "28800",
                                                                                    null,
                                                                                    false,
                                                                                    "An integer value greater than 300 seconds and less than 31540000 seconds that defines the number of seconds content should be made available for a launch");
            AllSettings.Add(ContentVaultAuthExpirySettingId, contentVaultAuthExpirySetting);
            AllAliases.Add(ContentVaultAuthExpirySettingId, contentVaultAuthExpirySetting);

            // Its seventh argument is "false". The length of the sliding window is a separate
            // setting, defined next, so turning this flag on or off does not change that number.
            SettingDefinition contentVaultSlidingAuthExpiryEnabledSetting = new SettingDefinition(
                                                                                                  ContentVaultSlidingAuthExpiryEnabledSettingId,
                                                                                                  ConfigurationSettingsLevel.Registration,
                                                                                                  ConfigurationSettingPermission.Application,
                                                                                                  new LearningStandardValue[] { },
                                                                                                  "bool",
                                                                                                  "",
                                                                                                  "false",
                                                                                                  null,
                                                                                                  false,
                                                                                                  "Whether content vault's sliding expiry window is enabled");
            AllSettings.Add(ContentVaultSlidingAuthExpiryEnabledSettingId, contentVaultSlidingAuthExpiryEnabledSetting);
            AllAliases.Add(ContentVaultSlidingAuthExpiryEnabledSettingId, contentVaultSlidingAuthExpiryEnabledSetting);

            // The seventh argument "60" parses to 60 seconds. This entry is typed "int" like the
            // launch expiry, and the getter reads it the same way.
            SettingDefinition contentVaultSlidingAuthExpirySetting = new SettingDefinition(
                                                                                           ContentVaultSlidingAuthExpirySettingId,
                                                                                           ConfigurationSettingsLevel.Registration,
                                                                                           ConfigurationSettingPermission.Application,
                                                                                           new LearningStandardValue[] { },
                                                                                           "int",
                                                                                           "",
                                                                                           "60",
                                                                                           null,
                                                                                           false,
                                                                                           "An integer value greater than 60 seconds and less than 31540000 seconds that defines how large the 'sliding window' of content should be available");
            AllSettings.Add(ContentVaultSlidingAuthExpirySettingId, contentVaultSlidingAuthExpirySetting);
            AllAliases.Add(ContentVaultSlidingAuthExpirySettingId, contentVaultSlidingAuthExpirySetting);

            // Carries "true" as its seventh argument, unlike the content vault enable and sliding
            // flags, which carry "false".
            SettingDefinition contentVaultAuthFingerprintValidationEnabledSetting = new SettingDefinition(
                                                                                                          ContentVaultAuthFingerprintValidationEnabledSettingId,
                                                                                                          ConfigurationSettingsLevel.Registration,
                                                                                                          ConfigurationSettingPermission.Application,
                                                                                                          new LearningStandardValue[] { },
                                                                                                          "bool",
                                                                                                          "",
                                                                                                          "true",
                                                                                                          null,
                                                                                                          false,
                                                                                                          "Tells if fingerprint validation should be enabled or disabled");
            AllSettings.Add(ContentVaultAuthFingerprintValidationEnabledSettingId, contentVaultAuthFingerprintValidationEnabledSetting);
            AllAliases.Add(ContentVaultAuthFingerprintValidationEnabledSettingId, contentVaultAuthFingerprintValidationEnabledSetting);

            // Also "true" in its seventh argument; it is kept as a separate entry from fingerprint
            // validation so the two checks can be set per registration independently.
            SettingDefinition contentVaultIpAddressValidationEnabledSetting = new SettingDefinition(
                                                                                                    ContentVaultIpAddressValidationEnabledSettingId,
                                                                                                    ConfigurationSettingsLevel.Registration,
                                                                                                    ConfigurationSettingPermission.Application,
                                                                                                    new LearningStandardValue[] { },
                                                                                                    "bool",
                                                                                                    "",
                                                                                                    "true",
                                                                                                    null,
                                                                                                    false,
                                                                                                    "Tells if IP address validation should be enabled or disabled");
            AllSettings.Add(ContentVaultIpAddressValidationEnabledSettingId, contentVaultIpAddressValidationEnabledSetting);
            AllAliases.Add(ContentVaultIpAddressValidationEnabledSettingId, contentVaultIpAddressValidationEnabledSetting);

            // Typed "string" with "/vault" as its seventh argument; the
            // ContentVaultPathModifyingPrefix getter returns this text without parsing it.
            SettingDefinition contentVaultPathModifyingPrefixSetting = new SettingDefinition(
                                                                                             ContentVaultPathModifyingPrefixSettingId,
                                                                                             ConfigurationSettingsLevel.Registration,
                                                                                             ConfigurationSettingPermission.Application,
                                                                                             new LearningStandardValue[] { },
                                                                                             "string",
                                                                                             "",
                                                                                             "/vault",
                                                                                             null,
                                                                                             false,
                                                                                             "Prefix the path modifying content vault plugin will add to content paths");
            // Last content vault entry. After this pair of calls, all eight content vault ids are
            // present in both collections.
            AllSettings.Add(ContentVaultPathModifyingPrefixSettingId, contentVaultPathModifyingPrefixSetting);
            AllAliases.Add(ContentVaultPathModifyingPrefixSettingId, contentVaultPathModifyingPrefixSetting);
        }

        #endregion

        #region Miscellaneous Setting Getters

        /// <summary>
        /// The configuration value for 'X_Use403ResponseForExpiredTokens'
        /// </summary>
        public virtual Boolean X_Use403ResponseForExpiredTokens {
            // The X_ getters follow the same pattern as the content vault flags: the lookup runs
            // outside the try, Boolean.Parse runs inside, and unparseable text becomes a
            // ConfigurationSettingException.
            get {
                String valueStr = InternalGetSettingById(X_Use403ResponseForExpiredTokensSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_Use403ResponseForExpiredTokens value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_Use403ResponseForExpiredTokensSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_Use400ResponseForRecordResultsOnExitedLaunch'
        /// </summary>
        public virtual Boolean X_Use400ResponseForRecordResultsOnExitedLaunch {
            // Independent of the 403 flag above; each response-code choice is read from its own id
            // and parsed on every access.
            get {
                String valueStr = InternalGetSettingById(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_Use400ResponseForRecordResultsOnExitedLaunch value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_AllowDeleteAllData'
        /// 
        /// Allows For Deletion Of All Data Via API And SCORM Engine Admin Site
        /// </summary>
        public virtual Boolean X_AllowDeleteAllData {
            // Text such as "True" or "false" parses. Anything else raises
            // ConfigurationSettingException instead of falling back to false, so a mistyped value
            // stops the read rather than silently choosing whether deletion is allowed.
            get {
                String valueStr = InternalGetSettingById(X_AllowDeleteAllDataSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_AllowDeleteAllData value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_AllowDeleteAllDataSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_LimitPackageInfoInRegistrationResults'
        /// </summary>
        public virtual Boolean X_LimitPackageInfoInRegistrationResults {
            // Boolean read with the standard lookup and wrap steps; nothing is cached in this
            // getter, so each access reads and parses the setting again.
            get {
                String valueStr = InternalGetSettingById(X_LimitPackageInfoInRegistrationResultsSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_LimitPackageInfoInRegistrationResults value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_LimitPackageInfoInRegistrationResultsSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_MostSpecificConfigurationScopeUsedInDB'
        /// </summary>
        public virtual ConfigurationLevel X_MostSpecificConfigurationScopeUsedInDB {
            // Returns a ConfigurationLevel instead of a bool or int. ConfigurationLevel is a
            // different type from the ConfigurationSettingsLevel used in the definitions above.
            // The enum type is passed to ParseEnum both as the generic argument and as a Type
            // object, and any exception ParseEnum raises is logged and wrapped in the same way as
            // the Parse failures elsewhere.
            get {
                String valueStr = InternalGetSettingById(X_MostSpecificConfigurationScopeUsedInDBSettingId, true);

                try {
                    return ParseEnum<ConfigurationLevel>(valueStr, typeof(ConfigurationLevel));
                } catch (Exception e) {
                    Logger.Error("Could not parse X_MostSpecificConfigurationScopeUsedInDB value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_MostSpecificConfigurationScopeUsedInDBSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_DeleteXAPIDataOnRegistrationDelete'
        /// </summary>
        public virtual Boolean X_DeleteXAPIDataOnRegistrationDelete {
            // Boolean flag parsed and wrapped in the standard way; a value such as "yes" throws
            // instead of being read as true.
            get {
                String valueStr = InternalGetSettingById(X_DeleteXAPIDataOnRegistrationDeleteSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_DeleteXAPIDataOnRegistrationDelete value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_DeleteXAPIDataOnRegistrationDeleteSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_RequireIdForDestinationAndDispatchDelete'
        /// </summary>
        public virtual Boolean X_RequireIdForDestinationAndDispatchDelete {
            // Same read and parse steps. Because each access calls InternalGetSettingById again, a
            // value changed between two reads can produce different results.
            get {
                String valueStr = InternalGetSettingById(X_RequireIdForDestinationAndDispatchDeleteSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_RequireIdForDestinationAndDispatchDelete value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_RequireIdForDestinationAndDispatchDeleteSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_TenantCacheLifetimeMS'
        /// </summary>
        public virtual Int32 X_TenantCacheLifetimeMS {
            // Int32 value with no range check. The largest text accepted is "2147483647", about
            // 24.8 days when counted in milliseconds (2147483647 / 86400000). A larger number
            // throws OverflowException, which is wrapped below.
            get {
                String valueStr = InternalGetSettingById(X_TenantCacheLifetimeMSSettingId, true);

                try {
                    return Int32.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_TenantCacheLifetimeMS value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_TenantCacheLifetimeMSSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_PackagePropertiesFirst'
        /// </summary>
        public virtual Boolean X_PackagePropertiesFirst {
            // Boolean flag read with the standard lookup; the getter only parses it and applies no
            // ordering itself.
            get {
                String valueStr = InternalGetSettingById(X_PackagePropertiesFirstSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_PackagePropertiesFirst value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_PackagePropertiesFirstSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_EnableSkipLaunchPage'
        /// </summary>
        public virtual Boolean X_EnableSkipLaunchPage {
            // X_EnableSkipLaunchPage and X_SkipLaunchPage are read by separate getters; neither
            // one consults the other.
            get {
                String valueStr = InternalGetSettingById(X_EnableSkipLaunchPageSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_EnableSkipLaunchPage value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_EnableSkipLaunchPageSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_SkipLaunchPage'
        /// </summary>
        public virtual Boolean X_SkipLaunchPage {
            // Parsed alone from its own id; combining it with X_EnableSkipLaunchPage, if needed,
            // is up to the caller.
            get {
                String valueStr = InternalGetSettingById(X_SkipLaunchPageSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_SkipLaunchPage value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_SkipLaunchPageSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_ValidateApiTokenSub'
        /// </summary>
        public virtual Boolean X_ValidateApiTokenSub {
            // Boolean flag read with the standard lookup, parse and wrap steps.
            get {
                String valueStr = InternalGetSettingById(X_ValidateApiTokenSubSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_ValidateApiTokenSub value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_ValidateApiTokenSubSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_PreventTinCanTokenDeletion'
        /// </summary>
        public virtual Boolean X_PreventTinCanTokenDeletion {
            // Boolean flag; unparseable text raises ConfigurationSettingException with this
            // setting's id and raw value.
            get {
                String valueStr = InternalGetSettingById(X_PreventTinCanTokenDeletionSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_PreventTinCanTokenDeletion value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_PreventTinCanTokenDeletionSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_StoreAICCRuntimeDataAsLob'
        /// </summary>
        public virtual Boolean X_StoreAICCRuntimeDataAsLob {
            // Same Boolean.Parse conversion, so "TRUE" and "true" give the same result.
            get {
                String valueStr = InternalGetSettingById(X_StoreAICCRuntimeDataAsLobSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_StoreAICCRuntimeDataAsLob value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_StoreAICCRuntimeDataAsLobSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage'
        /// </summary>
        public virtual Boolean X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage {
            // Boolean flag read like the others; leading or trailing spaces in the stored text do
            // not affect the result.
            get {
                String valueStr = InternalGetSettingById(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_MitigateBrokenXapiAgentIds'
        /// </summary>
        public virtual Boolean X_MitigateBrokenXapiAgentIds {
            // Unlike every other getter in this file, this one passes false as the second argument
            // of InternalGetSettingById. The parse, log and wrap steps are unchanged.
            get {
                String valueStr = InternalGetSettingById(X_MitigateBrokenXapiAgentIdsSettingId, false);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_MitigateBrokenXapiAgentIds value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_MitigateBrokenXapiAgentIdsSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// The configuration value for 'X_PreventNonPENSImportPostbacks'
        /// </summary>
        public virtual Boolean X_PreventNonPENSImportPostbacks {
            // Last getter. It uses true for the lookup's second argument and the same
            // Boolean.Parse, log and wrap sequence as the other flags.
            get {
                String valueStr = InternalGetSettingById(X_PreventNonPENSImportPostbacksSettingId, true);

                try {
                    return Boolean.Parse(valueStr);
                } catch (Exception e) {
                    Logger.Error("Could not parse X_PreventNonPENSImportPostbacks value: " + valueStr, e);
                    throw new ConfigurationSettingException(X_PreventNonPENSImportPostbacksSettingId, valueStr, "The value is not valid", e);
                }
            }
        }

        #endregion
    }

    #endregion
}
