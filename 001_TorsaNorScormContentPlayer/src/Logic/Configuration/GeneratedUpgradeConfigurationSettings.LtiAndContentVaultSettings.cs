/*
 * Exposes typed read/write properties over string-valued configuration settings for LTI launches,
 * content vault access and a set of X_-prefixed switches, and registers setting definitions for
 * the LTI and content vault groups. Every getter follows one path: it fetches the stored text with
 * InternalGetSettingById, converts it (URI check, enum, bool, int, delimited list, or no
 * conversion), and on any conversion exception logs the raw text and rethrows it wrapped in
 * ConfigurationSettingException. Every setter runs the reverse path: it serializes the typed value
 * to a string, passes that string through ValidateSetting, and only then writes it to
 * writeableStore. The two static initializers fill the static AllSettings and AllAliases
 * collections. They add each definition to both collections under the same id constant that the
 * matching property reads and writes, which pairs a property with its declared type name such as
 * "absoluteHttpUri" or "bool".
 */
using System;
using System.Linq;

using NodaTime;
using Metrics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// The issuer URL comes back as a string only after it passes the absolute HTTP URI parse.
        /// The getter never hands back a value that failed that parse, so malformed stored text
        /// surfaces as ConfigurationSettingException when this property is read.
        /// </summary>
        public virtual String LtiPlatformIssuer
        {
            get
            {
                // Reads the raw stored text for this id. Every getter in this class passes true as
                // the second argument.
                String val = InternalGetSettingById(LtiPlatformIssuerSettingId, true);
                try
                {
                    // ParseAbsoluteHttpUri returns text that is handed straight back as a String,
                    // not a Uri object. Any exception it raises is what the catch below turns into
                    // a configuration error.
                    return ParseAbsoluteHttpUri(val);
                }
                catch (Exception e)
                {
                    // The raw value is concatenated into the log message, so the offending text
                    // appears verbatim in the error log next to the original exception.
                    Logger.Error("Could not parse LtiPlatformIssuer value: " + val, e);
                    // Wrapping keeps the setting id and the raw text together, with the parser's
                    // exception as the inner exception. Callers can catch this one exception type
                    // for any bad setting, whichever parser failed.
                    throw new ConfigurationSettingException(LtiPlatformIssuerSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                // Serialization happens first, so ValidateSetting checks exactly the text that
                // will be stored rather than the typed value.
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                // If ValidateSetting throws, the Put below is never reached, so this setter leaves
                // the previously stored value untouched.
                ValidateSetting(LtiPlatformIssuerSettingId, serVal);
                // Put is keyed by the same id constant that the getter reads, which keeps the
                // get/set pair symmetric.
                writeableStore.Put(LtiPlatformIssuerSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Follows the same get/parse/wrap and serialize/validate/put path as LtiPlatformIssuer,
        /// with the same absolute-HTTP-URI check, but under its own id. Its definition below is
        /// Tenant level, while the issuer's definition is System level.
        /// </summary>
        public virtual String LtiBaseUrl
        {
            get
            {
                String val = InternalGetSettingById(LtiBaseUrlSettingId, true);
                try
                {
                    // This is the same parse the issuer uses, so both URL settings accept and
                    // reject the same forms of text.
                    return ParseAbsoluteHttpUri(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse LtiBaseUrl value: " + val, e);
                    throw new ConfigurationSettingException(LtiBaseUrlSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(LtiBaseUrlSettingId, serVal);
                writeableStore.Put(LtiBaseUrlSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Holds the privacy level for LTI 1.1 launches. It is stored as text and converted back to
        /// Lti11PrivacySettingValue on each read. The definition below supplies LEARNER_NAME_ONLY
        /// as its literal, and that literal reads back only if ParseEnum accepts it as a member of
        /// this enum.
        /// </summary>
        public virtual TorsaNor.ScormContentPlayer.Logic.Lti11PrivacySettingValue Lti11PrivacySettings
        {
            get
            {
                String val = InternalGetSettingById(Lti11PrivacySettingsSettingId, true);
                try
                {
                    // The generic argument and the Type argument name the same enum, so both must
                    // change together if the property's type ever changes.
                    return ParseEnum<Lti11PrivacySettingValue>(val, 
                        typeof(Lti11PrivacySettingValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse Lti11PrivacySettings value: " + val, e);
                    throw new ConfigurationSettingException(Lti11PrivacySettingsSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                // The enum value goes through SerializeObject. Reading it back depends on
                // ParseEnum accepting whatever text that call produces.
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(Lti11PrivacySettingsSettingId, serVal);
                writeableStore.Put(Lti11PrivacySettingsSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Mirrors Lti11PrivacySettings for LTI 1.3, with its own enum type and its own id. The two
        /// settings are read and stored independently, so setting one never changes the other.
        /// </summary>
        public virtual TorsaNor.ScormContentPlayer.Logic.Lti13PrivacySettingValue Lti13PrivacySettings
        {
            get
            {
                String val = InternalGetSettingById(Lti13PrivacySettingsSettingId, true);
                try
                {
                    return ParseEnum<Lti13PrivacySettingValue>(val, 
                        typeof(Lti13PrivacySettingValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse Lti13PrivacySettings value: " + val, e);
                    throw new ConfigurationSettingException(Lti13PrivacySettingsSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(Lti13PrivacySettingsSettingId, serVal);
                writeableStore.Put(Lti13PrivacySettingsSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Returns the raw stored string without parsing, unlike Lti13Roles, which splits its value
        /// into an array. A comma-separated value such as Learner,Instructor comes back as one
        /// string with the commas still in it.
        /// </summary>
        public virtual String Lti11Roles
        {
            get
            {
                String val = InternalGetSettingById(Lti11RolesSettingId, true);
                try
                {
                    return val;
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse Lti11Roles value: " + val, e);
                    throw new ConfigurationSettingException(Lti11RolesSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                // Stored through SerializeObject like the other scalar settings rather than
                // through SerializeAsDelimitedString, which matches the getter returning the text
                // unsplit.
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(Lti11RolesSettingId, serVal);
                writeableStore.Put(Lti11RolesSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Holds the LTI 1.3 role list as a String[]. Storage and retrieval use the paired
        /// delimited-string helpers, so the array round-trips through a single stored string.
        /// </summary>
        public virtual String[] Lti13Roles
        {
            get
            {
                String val = InternalGetSettingById(Lti13RolesSettingId, true);
                try
                {
                    // ParseDelimitedString splits the stored text into the returned array. The
                    // definition below declares this setting as "delimitedString", and its literal
                    // is a single role URI with no comma or whitespace in it.
                    return ParseDelimitedString(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse Lti13Roles value: " + val, e);
                    throw new ConfigurationSettingException(Lti13RolesSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                // SerializeAsDelimitedString is the counterpart of ParseDelimitedString above.
                // ValidateSetting sees the joined text, not the array, so any rule it applies
                // works on the joined string.
                String serVal = BaseConfigurationSettings.SerializeAsDelimitedString(value);
                ValidateSetting(Lti13RolesSettingId, serVal);
                writeableStore.Put(Lti13RolesSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Builds one SettingDefinition per LTI setting and registers each one in both AllSettings
        /// and AllAliases under its own id. Each constructor call passes, in order: the id, a
        /// configuration level, a permission, a learning-standard array, a type name, an empty
        /// string, a literal value, null, a boolean flag and a help text. The method touches only
        /// static collections and reads no instance state.
        /// </summary>
        private static void InitializeLTISettings()
        {
            // The Application permission, the empty LearningStandardValue array, the empty string
            // after the type name and the null after the literal recur in every definition in this
            // document. The per-setting differences are the level, the type name, the literal
            // value, the flag and the help text.
            var have_LtiConsumerProductFamilySetting = new SettingDefinition(
                LtiConsumerProductFamilySettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", "", null, false, 
                @"Company or brand name of the product providing LTI support.");
            // The same definition instance goes into both collections under the same id, so a
            // lookup by the plain id finds it through either collection.
            AllSettings.Add(LtiConsumerProductFamilySettingId, have_LtiConsumerProductFamilySetting);
            AllAliases.Add(LtiConsumerProductFamilySettingId, have_LtiConsumerProductFamilySetting);
        
            var have_LtiConsumerVersionSetting = new SettingDefinition(
                LtiConsumerVersionSettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", "", null, false, 
                @"Version of the instance of the product providing LTI support. Should have a major release number followed by a period, the format of minor releases is flexible.");
            AllSettings.Add(LtiConsumerVersionSettingId, have_LtiConsumerVersionSetting);
            AllAliases.Add(LtiConsumerVersionSettingId, have_LtiConsumerVersionSetting);
        
            var have_LtiConsumerNameSetting = new SettingDefinition(
                LtiConsumerNameSettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", "", null, false, 
                @"Short, user-friendly name for the product providing LTI support.");
            AllSettings.Add(LtiConsumerNameSettingId, have_LtiConsumerNameSetting);
            AllAliases.Add(LtiConsumerNameSettingId, have_LtiConsumerNameSetting);
        
            // Passes null where the other consumer string settings in this method pass an empty
            // string as the literal value. The type is still plain "string", the same as its
            // neighbours.
            var have_LtiConsumerIdentifierSetting = new SettingDefinition(
                LtiConsumerIdentifierSettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", null, null, false, 
                @"A unique identifier for the product providing LTI support. This identifier is required and should not change once set. Must be no larger than 255 ASCII characters in length. A UUID is recommended.");
            AllSettings.Add(LtiConsumerIdentifierSettingId, have_LtiConsumerIdentifierSetting);
            AllAliases.Add(LtiConsumerIdentifierSettingId, have_LtiConsumerIdentifierSetting);
        
            var have_LtiConsumerDescriptionSetting = new SettingDefinition(
                LtiConsumerDescriptionSettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", "", null, false, 
                @"One-line description of the product providing LTI support.");
            AllSettings.Add(LtiConsumerDescriptionSettingId, have_LtiConsumerDescriptionSetting);
            AllAliases.Add(LtiConsumerDescriptionSettingId, have_LtiConsumerDescriptionSetting);
        
            var have_LtiConsumerUrlSetting = new SettingDefinition(
                LtiConsumerUrlSettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", "", null, false, 
                @"Url to the website of the product providing LTI support.");
            AllSettings.Add(LtiConsumerUrlSettingId, have_LtiConsumerUrlSetting);
            AllAliases.Add(LtiConsumerUrlSettingId, have_LtiConsumerUrlSetting);
        
            var have_LtiConsumerEmailSetting = new SettingDefinition(
                LtiConsumerEmailSettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", "", null, false, 
                @"Url to a support email address for the product providing LTI support.");
            AllSettings.Add(LtiConsumerEmailSettingId, have_LtiConsumerEmailSetting);
            AllAliases.Add(LtiConsumerEmailSettingId, have_LtiConsumerEmailSetting);
        
            // Declared as "positiveInt" with literal 300. By the help text this value is in
            // seconds, so 300 works out to 300 / 60 = 5 minutes of token lifetime.
            var have_LtiJsonWebTokenExpirySetting = new SettingDefinition(
                LtiJsonWebTokenExpirySettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "positiveInt", "", @"300", null, false, 
                @"Number of seconds from now that JSON Web Tokens sent as part of the LTI launch process should expire in.");
            AllSettings.Add(LtiJsonWebTokenExpirySettingId, have_LtiJsonWebTokenExpirySetting);
            AllAliases.Add(LtiJsonWebTokenExpirySettingId, have_LtiJsonWebTokenExpirySetting);
        
            // This is the only System-level definition in this document; the others are Tenant,
            // Registration or Base level. The type name "absoluteHttpUri" matches the
            // ParseAbsoluteHttpUri call in the LtiPlatformIssuer getter. Like LtiBaseUrl, this
            // definition passes null as its literal value.
            var have_LtiPlatformIssuerSetting = new SettingDefinition(
                LtiPlatformIssuerSettingId, 
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "absoluteHttpUri", "", null, null, false, 
                @"A case-sensitive URL identifying the LTI 1.3 platform. Needs to be an HTTPS scheme that must contain: scheme and host, may contain port number and path components and may not contain query or fragment components. Required for LTI 1.3.");
            AllSettings.Add(LtiPlatformIssuerSettingId, have_LtiPlatformIssuerSetting);
            AllAliases.Add(LtiPlatformIssuerSettingId, have_LtiPlatformIssuerSetting);
        
            // Shares the "absoluteHttpUri" type with the issuer but is Tenant level. By its help
            // text, the stored value feeds the absolute endpoint URLs that tools are given, so
            // changing it can require those tools to be reconfigured.
            var have_LtiBaseUrlSetting = new SettingDefinition(
                LtiBaseUrlSettingId, 
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "absoluteHttpUri", "", null, null, false, 
                @"The fully-qualified URL to the '/api' path under the Engine application. This value is used for determining absolute URLs for endpoints LTI 1.1 and 1.3 tools need to access, so the URL *must* be fully-qualified and accessible from LTI tools. If this value ever changes, then LTI tools may need to be re-configured.");
            AllSettings.Add(LtiBaseUrlSettingId, have_LtiBaseUrlSetting);
            AllAliases.Add(LtiBaseUrlSettingId, have_LtiBaseUrlSetting);
        
            // Registration level, with the type name "Enum.Lti11PrivacySettingValue". The part
            // after "Enum." matches the enum that the getter passes to ParseEnum, and
            // LEARNER_NAME_ONLY is the literal value.
            var have_Lti11PrivacySettingsSetting = new SettingDefinition(
                Lti11PrivacySettingsSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "Enum.Lti11PrivacySettingValue", "", @"LEARNER_NAME_ONLY", null, false, 
                @"Determines which user-identifying information will be sent during launch.");
            AllSettings.Add(Lti11PrivacySettingsSettingId, have_Lti11PrivacySettingsSetting);
            AllAliases.Add(Lti11PrivacySettingsSettingId, have_Lti11PrivacySettingsSetting);
        
            // Identical in shape to the LTI 1.1 privacy definition, with the same literal. Only
            // the id and the enum type name differ, and the enum type name matches the
            // Lti13PrivacySettings getter.
            var have_Lti13PrivacySettingsSetting = new SettingDefinition(
                Lti13PrivacySettingsSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "Enum.Lti13PrivacySettingValue", "", @"LEARNER_NAME_ONLY", null, false, 
                @"Determines which user-identifying information will be sent during launch.");
            AllSettings.Add(Lti13PrivacySettingsSettingId, have_Lti13PrivacySettingsSetting);
            AllAliases.Add(Lti13PrivacySettingsSettingId, have_Lti13PrivacySettingsSetting);
        
            // Declares type "string" with literal Learner, which matches the unparsed String
            // getter. Compare Lti13Roles, which uses "delimitedString" and an array property.
            var have_Lti11RolesSetting = new SettingDefinition(
                Lti11RolesSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", "Learner", null, false, 
                @"A comma-separated list of roles to associate with a registration. The value of this setting will be sent during launch in the 'roles' field. Changing this value has no other effect on platform behavior.");
            AllSettings.Add(Lti11RolesSettingId, have_Lti11RolesSetting);
            AllAliases.Add(Lti11RolesSettingId, have_Lti11RolesSetting);
        
            // Declared as "delimitedString", the type that pairs with ParseDelimitedString in the
            // Lti13Roles getter. The literal is a single role URI, so under the help text's
            // comma/whitespace rule it amounts to one role.
            var have_Lti13RolesSetting = new SettingDefinition(
                Lti13RolesSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "delimitedString", "", "http://purl.imsglobal.org/vocab/lis/v2/institution/person#Student", null, false, 
                @"A comma/whitespace delimited list of roles to associate with a registration. The value of this setting will be sent during launch in the 'https://purl.imsglobal.org/spec/lti/claim/roles' claim. Changing this value has no other effect on platform behavior.");
            AllSettings.Add(Lti13RolesSettingId, have_Lti13RolesSetting);
            AllAliases.Add(Lti13RolesSettingId, have_Lti13RolesSetting);
        }
        
        /// <summary>
        /// A bool flag that is parsed on every access. Stored text in any form that bool.Parse
        /// rejects raises ConfigurationSettingException instead of falling back to false.
        /// </summary>
        public virtual bool ContentVaultEnabled
        {
            get
            {
                String val = InternalGetSettingById(ContentVaultEnabledSettingId, true);
                try
                {
                    // bool.Parse accepts only "True" or "False", ignoring case and surrounding
                    // whitespace. Values such as "1", "yes" or null throw and are wrapped below.
                    // The definition's literal "false" parses to false.
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ContentVaultEnabled value: " + val, e);
                    throw new ConfigurationSettingException(ContentVaultEnabledSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                // SerializeObject turns the bool into text. The getter can read that text back
                // only if it is a form bool.Parse accepts.
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(ContentVaultEnabledSettingId, serVal);
                writeableStore.Put(ContentVaultEnabledSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Read and written like the other bool settings. Its definition below is Base level and is
        /// the only one in this document with true in the flag position after null.
        /// </summary>
        public virtual bool ApiAllowUnauthorizedContentVaultVerify
        {
            get
            {
                String val = InternalGetSettingById(ApiAllowUnauthorizedContentVaultVerifySettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ApiAllowUnauthorizedContentVaultVerify value: " + val, e);
                    throw new ConfigurationSettingException(ApiAllowUnauthorizedContentVaultVerifySettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(ApiAllowUnauthorizedContentVaultVerifySettingId, serVal);
                writeableStore.Put(ApiAllowUnauthorizedContentVaultVerifySettingId, serVal);
            }
        }
        
        /// <summary>
        /// Holds a whole number of seconds as an int. The help text gives the allowed range as
        /// above 300 and below 31540000. The literal 28800 is 28800 / 3600 = 8 hours.
        /// </summary>
        public virtual int ContentVaultAuthExpiry
        {
            get
            {
                String val = InternalGetSettingById(ContentVaultAuthExpirySettingId, true);
                try
                {
                    // int.Parse uses the current culture with integer style. For example, "28800"
                    // gives 28800, and " 28800 " also parses because surrounding whitespace is
                    // allowed. Values such as "28800.5", "8h" or "2147483648" (beyond
                    // int.MaxValue) throw and are wrapped below.
                    return int.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ContentVaultAuthExpiry value: " + val, e);
                    throw new ConfigurationSettingException(ContentVaultAuthExpirySettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(ContentVaultAuthExpirySettingId, serVal);
                writeableStore.Put(ContentVaultAuthExpirySettingId, serVal);
            }
        }
        
        /// <summary>
        /// An independent bool switch. This getter reads neither ContentVaultSlidingAuthExpiry nor
        /// ContentVaultAuthExpiry, so combining those values is left to the code that reads these
        /// properties.
        /// </summary>
        public virtual bool ContentVaultSlidingAuthExpiryEnabled
        {
            get
            {
                String val = InternalGetSettingById(ContentVaultSlidingAuthExpiryEnabledSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ContentVaultSlidingAuthExpiryEnabled value: " + val, e);
                    throw new ConfigurationSettingException(ContentVaultSlidingAuthExpiryEnabledSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(ContentVaultSlidingAuthExpiryEnabledSettingId, serVal);
                writeableStore.Put(ContentVaultSlidingAuthExpiryEnabledSettingId, serVal);
            }
        }
        
        /// <summary>
        /// The sliding window length in seconds, as an int, parsed the same way as
        /// ContentVaultAuthExpiry. The help text's upper bound of 31540000 seconds is about 365
        /// days (31540000 / 86400 ≈ 365.05).
        /// </summary>
        public virtual int ContentVaultSlidingAuthExpiry
        {
            get
            {
                String val = InternalGetSettingById(ContentVaultSlidingAuthExpirySettingId, true);
                try
                {
                    return int.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ContentVaultSlidingAuthExpiry value: " + val, e);
                    throw new ConfigurationSettingException(ContentVaultSlidingAuthExpirySettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(ContentVaultSlidingAuthExpirySettingId, serVal);
                writeableStore.Put(ContentVaultSlidingAuthExpirySettingId, serVal);
            }
        }
        
        /// <summary>
        /// Read under the same strict bool.Parse rules. Its definition's literal is "true", unlike
        /// ContentVaultEnabled and the sliding expiry switch, whose literals are "false".
        /// </summary>
        public virtual bool ContentVaultAuthFingerprintValidationEnabled
        {
            get
            {
                String val = InternalGetSettingById(ContentVaultAuthFingerprintValidationEnabledSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ContentVaultAuthFingerprintValidationEnabled value: " + val, e);
                    throw new ConfigurationSettingException(ContentVaultAuthFingerprintValidationEnabledSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(ContentVaultAuthFingerprintValidationEnabledSettingId, serVal);
                writeableStore.Put(ContentVaultAuthFingerprintValidationEnabledSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Same shape as the fingerprint switch, and its definition likewise carries the literal
        /// "true". The two validation flags are stored under separate ids and are never read
        /// together in this class.
        /// </summary>
        public virtual bool ContentVaultIpAddressValidationEnabled
        {
            get
            {
                String val = InternalGetSettingById(ContentVaultIpAddressValidationEnabledSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ContentVaultIpAddressValidationEnabled value: " + val, e);
                    throw new ConfigurationSettingException(ContentVaultIpAddressValidationEnabledSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(ContentVaultIpAddressValidationEnabledSettingId, serVal);
                writeableStore.Put(ContentVaultIpAddressValidationEnabledSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Returned as stored text with no parsing. The definition's literal "/vault" comes back
        /// unchanged, including its leading slash, and this class checks no particular shape for
        /// values that are set.
        /// </summary>
        public virtual String ContentVaultPathModifyingPrefix
        {
            get
            {
                String val = InternalGetSettingById(ContentVaultPathModifyingPrefixSettingId, true);
                try
                {
                    return val;
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ContentVaultPathModifyingPrefix value: " + val, e);
                    throw new ConfigurationSettingException(ContentVaultPathModifyingPrefixSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(ContentVaultPathModifyingPrefixSettingId, serVal);
                writeableStore.Put(ContentVaultPathModifyingPrefixSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Registers the content vault definitions the same way InitializeLTISettings registers the
        /// LTI ones: one SettingDefinition per setting, each added to AllSettings and AllAliases
        /// under its id. All but one are Registration level; the unauthorized-verify switch is Base
        /// level.
        /// </summary>
        private static void InitializeContentVaultSettings()
        {
            var have_ContentVaultEnabledSetting = new SettingDefinition(
                ContentVaultEnabledSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "bool", "", @"false", null, false, 
                @"Whether to use content vault to authenticate access to the content");
            AllSettings.Add(ContentVaultEnabledSettingId, have_ContentVaultEnabledSetting);
            AllAliases.Add(ContentVaultEnabledSettingId, have_ContentVaultEnabledSetting);
        
            // Base level, and the only definition in either initializer that passes true in the
            // flag position after null. Its literal is "false", and its type is "bool", matching
            // the property's bool.Parse.
            var have_ApiAllowUnauthorizedContentVaultVerifySetting = new SettingDefinition(
                ApiAllowUnauthorizedContentVaultVerifySettingId, 
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "bool", "", @"false", null, true, 
                @"If true, will override the /plugin/contentVault/{accessGuid}/verify API resource's authorization requirement and allow for reaching the endpoint without credentials.");
            AllSettings.Add(ApiAllowUnauthorizedContentVaultVerifySettingId, have_ApiAllowUnauthorizedContentVaultVerifySetting);
            AllAliases.Add(ApiAllowUnauthorizedContentVaultVerifySettingId, have_ApiAllowUnauthorizedContentVaultVerifySetting);
        
            // Declared as type "int" rather than "positiveInt", unlike the LTI token expiry. The
            // literal 28800 lies inside the help text's range: 300 < 28800 < 31540000.
            var have_ContentVaultAuthExpirySetting = new SettingDefinition(
                ContentVaultAuthExpirySettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "int", "", @"28800", null, false, 
                @"An integer value greater than 300 seconds and less than 31540000 seconds that defines the number of seconds content should be made available for a launch");
            AllSettings.Add(ContentVaultAuthExpirySettingId, have_ContentVaultAuthExpirySetting);
            AllAliases.Add(ContentVaultAuthExpirySettingId, have_ContentVaultAuthExpirySetting);
        
            // A "bool" with literal "false". The ContentVaultSlidingAuthExpiryEnabled getter
            // parses it to false.
            var have_ContentVaultSlidingAuthExpiryEnabledSetting = new SettingDefinition(
                ContentVaultSlidingAuthExpiryEnabledSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "bool", "", @"false", null, false, 
                @"Whether content vault's sliding expiry window is enabled");
            AllSettings.Add(ContentVaultSlidingAuthExpiryEnabledSettingId, have_ContentVaultSlidingAuthExpiryEnabledSetting);
            AllAliases.Add(ContentVaultSlidingAuthExpiryEnabledSettingId, have_ContentVaultSlidingAuthExpiryEnabledSetting);
        
            // A plain "int" with literal 60, which is 60 seconds, or one minute.
            var have_ContentVaultSlidingAuthExpirySetting = new SettingDefinition(
                ContentVaultSlidingAuthExpirySettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "int", "", @"60", null, false, 
                @"An integer value greater than 60 seconds and less than 31540000 seconds that defines how large the 'sliding window' of content should be available");
            AllSettings.Add(ContentVaultSlidingAuthExpirySettingId, have_ContentVaultSlidingAuthExpirySetting);
            AllAliases.Add(ContentVaultSlidingAuthExpirySettingId, have_ContentVaultSlidingAuthExpirySetting);
        
            // The literal "true" here parses to true through the
            // ContentVaultAuthFingerprintValidationEnabled getter's bool.Parse.
            var have_ContentVaultAuthFingerprintValidationEnabledSetting = new SettingDefinition(
                ContentVaultAuthFingerprintValidationEnabledSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "bool", "", @"true", null, false, 
                @"Tells if fingerprint validation should be enabled or disabled");
            AllSettings.Add(ContentVaultAuthFingerprintValidationEnabledSettingId, have_ContentVaultAuthFingerprintValidationEnabledSetting);
            AllAliases.Add(ContentVaultAuthFingerprintValidationEnabledSettingId, have_ContentVaultAuthFingerprintValidationEnabledSetting);
        
            var have_ContentVaultIpAddressValidationEnabledSetting = new SettingDefinition(
                ContentVaultIpAddressValidationEnabledSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "bool", "", @"true", null, false, 
                @"Tells if IP address validation should be enabled or disabled");
            AllSettings.Add(ContentVaultIpAddressValidationEnabledSettingId, have_ContentVaultIpAddressValidationEnabledSetting);
            AllAliases.Add(ContentVaultIpAddressValidationEnabledSettingId, have_ContentVaultIpAddressValidationEnabledSetting);
        
            // A "string" with literal "/vault". The ContentVaultPathModifyingPrefix getter hands
            // this text back untouched.
            var have_ContentVaultPathModifyingPrefixSetting = new SettingDefinition(
                ContentVaultPathModifyingPrefixSettingId, 
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[]{}, 
                "string", "", @"/vault", null, false, 
                @"Prefix the path modifying content vault plugin will add to content paths");
            AllSettings.Add(ContentVaultPathModifyingPrefixSettingId, have_ContentVaultPathModifyingPrefixSetting);
            AllAliases.Add(ContentVaultPathModifyingPrefixSettingId, have_ContentVaultPathModifyingPrefixSetting);
        }
        
        /// <summary>
        /// A bool switch read and written like the others. The getter only reports the stored flag;
        /// it chooses no response code itself.
        /// </summary>
        public virtual bool X_Use403ResponseForExpiredTokens
        {
            get
            {
                String val = InternalGetSettingById(X_Use403ResponseForExpiredTokensSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_Use403ResponseForExpiredTokens value: " + val, e);
                    throw new ConfigurationSettingException(X_Use403ResponseForExpiredTokensSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_Use403ResponseForExpiredTokensSettingId, serVal);
                writeableStore.Put(X_Use403ResponseForExpiredTokensSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Same bool parse and serialize/validate/put path, under its own id. A stored value that
        /// is neither true nor false in any letter case throws ConfigurationSettingException on
        /// read.
        /// </summary>
        public virtual bool X_Use400ResponseForRecordResultsOnExitedLaunch
        {
            get
            {
                String val = InternalGetSettingById(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_Use400ResponseForRecordResultsOnExitedLaunch value: " + val, e);
                    throw new ConfigurationSettingException(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, serVal);
                writeableStore.Put(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, serVal);
            }
        }
        
        /// <summary>
        /// A bool switch whose setter passes through ValidateSetting like every other setter here.
        /// If validation throws, the flag keeps its prior stored value.
        /// </summary>
        public virtual bool X_AllowDeleteAllData
        {
            get
            {
                String val = InternalGetSettingById(X_AllowDeleteAllDataSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_AllowDeleteAllData value: " + val, e);
                    throw new ConfigurationSettingException(X_AllowDeleteAllDataSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_AllowDeleteAllDataSettingId, serVal);
                writeableStore.Put(X_AllowDeleteAllDataSettingId, serVal);
            }
        }
        
        /// <summary>
        /// A bool flag read and parsed fresh on each access. This class does no caching, so each
        /// read calls InternalGetSettingById again.
        /// </summary>
        public virtual bool X_LimitPackageInfoInRegistrationResults
        {
            get
            {
                String val = InternalGetSettingById(X_LimitPackageInfoInRegistrationResultsSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_LimitPackageInfoInRegistrationResults value: " + val, e);
                    throw new ConfigurationSettingException(X_LimitPackageInfoInRegistrationResultsSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_LimitPackageInfoInRegistrationResultsSettingId, serVal);
                writeableStore.Put(X_LimitPackageInfoInRegistrationResultsSettingId, serVal);
            }
        }
        
        /// <summary>
        /// An enum setting typed as ConfigurationLevel, read through ParseEnum like the privacy
        /// settings. The stored text must therefore name a member of ConfigurationLevel.
        /// </summary>
        public virtual TorsaNor.ScormContentPlayer.Logic.Configuration.ConfigurationLevel X_MostSpecificConfigurationScopeUsedInDB
        {
            get
            {
                String val = InternalGetSettingById(X_MostSpecificConfigurationScopeUsedInDBSettingId, true);
                try
                {
                    // The generic and Type arguments both name ConfigurationLevel. If the
                    // property's type changes, both must change with it.
                    return ParseEnum<ConfigurationLevel>(val, 
                        typeof(ConfigurationLevel));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_MostSpecificConfigurationScopeUsedInDB value: " + val, e);
                    throw new ConfigurationSettingException(X_MostSpecificConfigurationScopeUsedInDBSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_MostSpecificConfigurationScopeUsedInDBSettingId, serVal);
                writeableStore.Put(X_MostSpecificConfigurationScopeUsedInDBSettingId, serVal);
            }
        }
        
        /// <summary>
        /// A bool switch with the standard strict parse. Text such as "on" or "1" is rejected on
        /// read, not coerced.
        /// </summary>
        public virtual bool X_DeleteXAPIDataOnRegistrationDelete
        {
            get
            {
                String val = InternalGetSettingById(X_DeleteXAPIDataOnRegistrationDeleteSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_DeleteXAPIDataOnRegistrationDelete value: " + val, e);
                    throw new ConfigurationSettingException(X_DeleteXAPIDataOnRegistrationDeleteSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_DeleteXAPIDataOnRegistrationDeleteSettingId, serVal);
                writeableStore.Put(X_DeleteXAPIDataOnRegistrationDeleteSettingId, serVal);
            }
        }
        
        /// <summary>
        /// A bool switch under its own id. Reading and writing it affects no other setting in this
        /// class.
        /// </summary>
        public virtual bool X_RequireIdForDestinationAndDispatchDelete
        {
            get
            {
                String val = InternalGetSettingById(X_RequireIdForDestinationAndDispatchDeleteSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_RequireIdForDestinationAndDispatchDelete value: " + val, e);
                    throw new ConfigurationSettingException(X_RequireIdForDestinationAndDispatchDeleteSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_RequireIdForDestinationAndDispatchDeleteSettingId, serVal);
                writeableStore.Put(X_RequireIdForDestinationAndDispatchDeleteSettingId, serVal);
            }
        }
        
        /// <summary>
        /// An int read with int.Parse. The getter applies no range check of its own, so "-1" parses
        /// to -1 and 0 parses to 0.
        /// </summary>
        public virtual int X_TenantCacheLifetimeMS
        {
            get
            {
                String val = InternalGetSettingById(X_TenantCacheLifetimeMSSettingId, true);
                try
                {
                    // Text outside the int range, for example "3000000000", raises
                    // OverflowException, which the catch below wraps in the same configuration
                    // error as a format failure.
                    return int.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_TenantCacheLifetimeMS value: " + val, e);
                    throw new ConfigurationSettingException(X_TenantCacheLifetimeMSSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_TenantCacheLifetimeMSSettingId, serVal);
                writeableStore.Put(X_TenantCacheLifetimeMSSettingId, serVal);
            }
        }
        
        /// <summary>
        /// A bool switch under the standard parse. Like every getter here, it logs and wraps a
        /// parse failure rather than returning a fallback value.
        /// </summary>
        public virtual bool X_PackagePropertiesFirst
        {
            get
            {
                String val = InternalGetSettingById(X_PackagePropertiesFirstSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_PackagePropertiesFirst value: " + val, e);
                    throw new ConfigurationSettingException(X_PackagePropertiesFirstSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_PackagePropertiesFirstSettingId, serVal);
                writeableStore.Put(X_PackagePropertiesFirstSettingId, serVal);
            }
        }
        
        /// <summary>
        /// Stored under its own id and read independently of X_SkipLaunchPage. Nothing in this
        /// class combines the two flags.
        /// </summary>
        public virtual bool X_EnableSkipLaunchPage
        {
            get
            {
                String val = InternalGetSettingById(X_EnableSkipLaunchPageSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_EnableSkipLaunchPage value: " + val, e);
                    throw new ConfigurationSettingException(X_EnableSkipLaunchPageSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_EnableSkipLaunchPageSettingId, serVal);
                writeableStore.Put(X_EnableSkipLaunchPageSettingId, serVal);
            }
        }
        
        /// <summary>
        /// A separate bool from X_EnableSkipLaunchPage. Setting this one does not touch the
        /// enabling flag, and reading it does not consult that flag.
        /// </summary>
        public virtual bool X_SkipLaunchPage
        {
            get
            {
                String val = InternalGetSettingById(X_SkipLaunchPageSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_SkipLaunchPage value: " + val, e);
                    throw new ConfigurationSettingException(X_SkipLaunchPageSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_SkipLaunchPageSettingId, serVal);
                writeableStore.Put(X_SkipLaunchPageSettingId, serVal);
            }
        }
        
        /// <summary>
        /// A bool switch with the same serialize/validate/put setter and strict bool.Parse getter
        /// as the other X_ settings.
        /// </summary>
        public virtual bool X_ValidateApiTokenSub
        {
            get
            {
                String val = InternalGetSettingById(X_ValidateApiTokenSubSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_ValidateApiTokenSub value: " + val, e);
                    throw new ConfigurationSettingException(X_ValidateApiTokenSubSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_ValidateApiTokenSubSettingId, serVal);
                writeableStore.Put(X_ValidateApiTokenSubSettingId, serVal);
            }
        }
        
        /// <summary>
        /// A bool switch. As with the other bools, SerializeObject must produce text that
        /// bool.Parse accepts for the value to read back.
        /// </summary>
        public virtual bool X_PreventTinCanTokenDeletion
        {
            get
            {
                String val = InternalGetSettingById(X_PreventTinCanTokenDeletionSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_PreventTinCanTokenDeletion value: " + val, e);
                    throw new ConfigurationSettingException(X_PreventTinCanTokenDeletionSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_PreventTinCanTokenDeletionSettingId, serVal);
                writeableStore.Put(X_PreventTinCanTokenDeletionSettingId, serVal);
            }
        }
        
        /// <summary>
        /// The last bool switch in this class. It follows the same get/parse/wrap and
        /// serialize/validate/put steps as the others, under its own id.
        /// </summary>
        public virtual bool X_StoreAICCRuntimeDataAsLob
        {
            get
            {
                String val = InternalGetSettingById(X_StoreAICCRuntimeDataAsLobSettingId, true);
                try
                {
                    return bool.Parse(val);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse X_StoreAICCRuntimeDataAsLob value: " + val, e);
                    throw new ConfigurationSettingException(X_StoreAICCRuntimeDataAsLobSettingId, val, "The value is not valid", e);
                }
            }

            set
            {
                String serVal = BaseConfigurationSettings.SerializeObject(value);
                ValidateSetting(X_StoreAICCRuntimeDataAsLobSettingId, serVal);
                writeableStore.Put(X_StoreAICCRuntimeDataAsLobSettingId, serVal);
            }
        }
    }
}
