/*
 * Describes configuration settings and exposes typed getters for them. Each private static
 * Initialize method builds one SettingDefinition per setting in a group (JDBC, tenancy, proxied
 * requests, encryption, external ID serialization). It registers each definition in the shared
 * static AllSettings and AllAliases tables under its setting id, and also under an extra alias
 * name where one is given. Each virtual instance property reads the raw string with
 * InternalGetSettingById, converts it to bool, int, string or string array, and returns it. On a
 * conversion failure it logs the raw value and throws a ConfigurationSettingException that carries
 * the setting id, the raw value and the original exception.
 */
using Metrics;
using System;
using NodaTime;


namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    //This entire file is generated. Do not modify.
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// Registers the JDBC and connection-pool settings. All of them are at Base level with
        /// Server permission, and each uses an empty LearningStandardValue array. Every definition
        /// goes into AllSettings and AllAliases under the same id. Only the eviction-interval
        /// setting also gets a second alias key.
        /// </summary>
        private static void InitializeJdbcSettings()
        {
            // The seventh constructor argument is the textual default. Here it is an empty string,
            // while the user-name and password definitions below pass null instead, so the two
            // forms are not interchangeable in this call.
            var setting0 = new SettingDefinition(DatabaseJdbcClassSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"string","", "", null, true, "If the database connection string is a JDBC URL rather than a JNDI resource name, this setting allows the user to specify the class to use for JDBC connections.");
            // AllSettings is keyed by the canonical id, and AllAliases is keyed by every name that
            // should resolve to the same definition object. The id itself is one of those names,
            // so both tables receive this entry.
            AllSettings.Add(DatabaseJdbcClassSettingId, setting0);
            AllAliases.Add(DatabaseJdbcClassSettingId, setting0);

            // Null default, unlike the empty-string default of the class setting above.
            var setting1 = new SettingDefinition(DatabaseUserNameSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"string","", null, null, true, "Used for the database user in some situations where a JDBC URL is used instead of a JNDI resource name.");
            AllSettings.Add(DatabaseUserNameSettingId, setting1);
            AllAliases.Add(DatabaseUserNameSettingId, setting1);

            // The type string is "secretString" rather than "string". The
            // EncryptConfigurationSettings definition further down refers to this type name for
            // the settings it encrypts.
            var setting2 = new SettingDefinition(DatabasePasswordSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"secretString","", null, null, true, "Used for the database user in some situations where a JDBC URL is used instead of a JNDI resource name.");
            AllSettings.Add(DatabasePasswordSettingId, setting2);
            AllAliases.Add(DatabasePasswordSettingId, setting2);

            // Defaults are stored as text, "true" here, and are only converted to bool by
            // whichever getter reads them.
            var setting3 = new SettingDefinition(DatabaseUsePoolingSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"bool","", "true", null, true, "Enables or disables connection pooling when using JDBC. Enabled by default.");
            AllSettings.Add(DatabaseUsePoolingSettingId, setting3);
            AllAliases.Add(DatabaseUsePoolingSettingId, setting3);

            // Default "20" is kept as a string and typed "int". A value that int.Parse cannot read
            // would fail only when it is read, not when it is registered here.
            var setting4 = new SettingDefinition(DatabasePoolingMaxActiveSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"int","", "20", null, true, "The number of JDBC connections that be used by Engine if connection pooling is enabled, including both checked-out and idle connections.");
            AllSettings.Add(DatabasePoolingMaxActiveSettingId, setting4);
            AllAliases.Add(DatabasePoolingMaxActiveSettingId, setting4);

            // This is the only definition in the file whose seventh argument is null and whose
            // eighth argument names another setting id, DatabasePoolingMaxActiveSettingId. Its own
            // description text states that it takes that setting's current value, so with no
            // explicit value it follows MaxActive: 20 with the defaults above.
            var setting5 = new SettingDefinition(DatabasePoolingMaxIdleSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"int","", null, DatabasePoolingMaxActiveSettingId, true, "The maximum number of connections that can sit idle in the connection pool at any time. Above this number, idle threads will be released. If negative, there is no limit to the number of idle connections. This setting defaults to the current value of DatabasePoolingMaxActive.");
            AllSettings.Add(DatabasePoolingMaxIdleSettingId, setting5);
            AllAliases.Add(DatabasePoolingMaxIdleSettingId, setting5);

            // Typed "long" with default "60000", so the value may go beyond the int range that the
            // "int" settings allow.
            var setting6 = new SettingDefinition(DatabasePoolingMinEvictableIdleTimeMillisSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"long","", "60000", null, true, "Specifies the minimum amount of time that a connection may sit idle in the connection pool before it is eligible for eviction due to idle time. Specify 0 or below to disable this feature.");
            AllSettings.Add(DatabasePoolingMinEvictableIdleTimeMillisSettingId, setting6);
            AllAliases.Add(DatabasePoolingMinEvictableIdleTimeMillisSettingId, setting6);

            // The sixth argument, "DatabasePoolingTimeBetweenEvictionRunMillis", differs from the
            // id by one letter. It is the same string registered as a second alias key below.
            var setting7 = new SettingDefinition(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"long","DatabasePoolingTimeBetweenEvictionRunMillis", "5000", null, true, "Specifies how long the JDBC eviction thread should sleep before 'runs' of examining idle connections. If this setting is negative (e.g., -1), this feature will be disabled.");
            AllSettings.Add(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, setting7);
            AllAliases.Add(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, setting7);
            // Indexer assignment is used for the extra alias instead of Add. Lookups by either the
            // id or this alternate spelling then resolve to the same setting7 object.
            AllAliases["DatabasePoolingTimeBetweenEvictionRunMillis"] = setting7;

            // Type "nonNegativeInt" with default "0"; the description assigns a special meaning to
            // zero.
            var setting8 = new SettingDefinition(OracleBytesPerCharacterSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"nonNegativeInt","", "0", null, true, "Specifies how many bytes per character to use when calculating the size of a string for Oracle persistence. A value of zero will indicate that UTF-8 should be used. This is only used for Java and affects JDBC-specific behavior.");
            AllSettings.Add(OracleBytesPerCharacterSettingId, setting8);
            AllAliases.Add(OracleBytesPerCharacterSettingId, setting8);

            // Boolean default "true"; setting it to false changes driver behaviour as its
            // description explains.
            var setting9 = new SettingDefinition(DatabaseUseReadOnlySettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"bool","", "true", null, true, "Some database drivers or JNDI containers (e.g., WebSphere) do not implement JDBC's setReadOnly method on connections; this setting can be set to false to skip setting the read-only hint as a workaround.");
            AllSettings.Add(DatabaseUseReadOnlySettingId, setting9);
            AllAliases.Add(DatabaseUseReadOnlySettingId, setting9);

            // Type "implementation" with an empty default. Values of this type are read through
            // ParseImplementation by the getters in this file that handle implementation settings.
            var setting10 = new SettingDefinition(JdbcConnectionProviderSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"implementation","", "", null, true, "Allows the user to supply their own method of getting a java.sql.Connection object for our data helpers to use. entries must implement TorsaNor.ScormContentPlayer.DataHelp.JdbcConnectionProvider.");
            AllSettings.Add(JdbcConnectionProviderSettingId, setting10);
            AllAliases.Add(JdbcConnectionProviderSettingId, setting10);
        }

        /// <summary>
        /// Reads the tenancy flag. The definition below registers it with default "true".
        /// </summary>
        public virtual bool TenancyEnabled
        {
            get
            {
                // Fetches the raw string value; the second argument is always true in every getter
                // in this file.
                var settingValue = InternalGetSettingById(TenancyEnabledSettingId, true);
                try
                {
                    // bool.Parse ignores case and surrounding white space, so " TRUE " gives true.
                    // "yes", "1" or an empty string throw FormatException, and a null value throws
                    // ArgumentNullException.
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    // The raw value goes into the log message before the exception is wrapped, so
                    // the log shows exactly the text that could not be converted.
                    Logger.Error("Could not parse TenancyEnabled value: " + settingValue,ex);
                    // Wraps the parse failure with the setting id and raw value and keeps the
                    // original exception as the inner one. Callers therefore see a single
                    // exception type for any bad value.
                    throw new ConfigurationSettingException(TenancyEnabledSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the tenant-name list, converted by ParseDelimitedString from the raw value. Any
        /// exception from that helper is logged and rethrown wrapped, like the bool getters.
        /// </summary>
        public virtual string[] AllowedTenantNames
        {
            get
            {
                var settingValue = InternalGetSettingById(AllowedTenantNamesSettingId, true);
                try
                {
                    // The default registered below is an empty string, so the array returned for
                    // an unset value depends entirely on ParseDelimitedString.
                    return ParseDelimitedString(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse AllowedTenantNames value: " + settingValue,ex);
                    throw new ConfigurationSettingException(AllowedTenantNamesSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Same bool pattern as TenancyEnabled; its default is also "true".
        /// </summary>
        public virtual bool TenantSettingSyntaxEnabled
        {
            get
            {
                var settingValue = InternalGetSettingById(TenantSettingSyntaxEnabledSettingId, true);
                try
                {
                    // A value such as "false " still parses, because bool.Parse trims white space.
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse TenantSettingSyntaxEnabled value: " + settingValue,ex);
                    throw new ConfigurationSettingException(TenantSettingSyntaxEnabledSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the regex text unchanged. It is not compiled or checked here, so an invalid
        /// pattern is not caught by this getter.
        /// </summary>
        public virtual string AllowedTenantNameRegex
        {
            get
            {
                var settingValue = InternalGetSettingById(AllowedTenantNameRegexSettingId, true);
                try
                {
                    // The string getters return the raw value exactly as InternalGetSettingById
                    // supplies it, with no conversion step.
                    return settingValue;

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse AllowedTenantNameRegex value: " + settingValue,ex);
                    throw new ConfigurationSettingException(AllowedTenantNameRegexSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Registers the four tenancy settings, all with Application permission.
        /// TenantSettingSyntaxEnabled is at Base level, while the other three are at System level.
        /// </summary>
        private static void InitializeTenancySettings()
        {
            // The description argument is an empty string for this setting; every other definition
            // in this file supplies text.
            var setting0 = new SettingDefinition(TenancyEnabledSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0],"bool","", "true", null, false, "");
            AllSettings.Add(TenancyEnabledSettingId, setting0);
            AllAliases.Add(TenancyEnabledSettingId, setting0);

            // Type "delimitedString" pairs with the ParseDelimitedString call in the
            // AllowedTenantNames getter.
            var setting1 = new SettingDefinition(AllowedTenantNamesSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0],"delimitedString","", "", null, false, "Applies to v1 API automatic tenant creation only. A comma- and/or whitespace-delimited string enumerating all valid tenant names that, if given, prevents tenants with names not contained therein from being created. Note that this setting does not prevent previously-created tenants from being accessed; this setting only restricts what new tenants can be created.");
            AllSettings.Add(AllowedTenantNamesSettingId, setting1);
            AllAliases.Add(AllowedTenantNamesSettingId, setting1);

            // Registered at Base level, unlike its System-level neighbours in this group.
            var setting2 = new SettingDefinition(TenantSettingSyntaxEnabledSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Application, new LearningStandardValue[0],"bool","", "true", null, false, "Enable tenant setting prefix syntax (tenantName.settingId) for configuring tenant specific settings in the configuration file. Disabling this when not in use can save memory on systems with a large number of tenants.");
            AllSettings.Add(TenantSettingSyntaxEnabledSettingId, setting2);
            AllAliases.Add(TenantSettingSyntaxEnabledSettingId, setting2);

            // Plain "string" type with an empty default, which the AllowedTenantNameRegex getter
            // returns as-is.
            var setting3 = new SettingDefinition(AllowedTenantNameRegexSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0],"string","", "", null, false, "Applies to v1 API automatic tenant creation only. A regular expression matching only allowed tenant names that, if given, restricts tenant creation to only those names that match. This setting uses the .NET reguandlar expression language (even on Java). If AllowedTenantNames is also given, it will be checked first, and only names not matched there will be validated against this regex. Note that this setting does not prevent previously-created tenants from being accessed; this setting only restricts what new tenants can be created.");
            AllSettings.Add(AllowedTenantNameRegexSettingId, setting3);
            AllAliases.Add(AllowedTenantNameRegexSettingId, setting3);
        }

        /// <summary>
        /// Returns the configured forwarded host text without any parsing or validation.
        /// </summary>
        public virtual string ForwardedHost
        {
            get
            {
                var settingValue = InternalGetSettingById(ForwardedHostSettingId, true);
                try
                {
                    return settingValue;

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse ForwardedHost value: " + settingValue,ex);
                    throw new ConfigurationSettingException(ForwardedHostSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the configured forwarded protocol text unchanged; no check limits it to
        /// particular scheme names.
        /// </summary>
        public virtual string ForwardedProtocol
        {
            get
            {
                var settingValue = InternalGetSettingById(ForwardedProtocolSettingId, true);
                try
                {
                    return settingValue;

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse ForwardedProtocol value: " + settingValue,ex);
                    throw new ConfigurationSettingException(ForwardedProtocolSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Registers the two proxied-request settings at System level with Server permission. Only
        /// the protocol setting has an extra alias.
        /// </summary>
        private static void InitializeProxiedRequestsSettings()
        {
            // Empty-string default, so ForwardedHost returns "" when nothing is configured and the
            // default applies.
            var setting0 = new SettingDefinition(ForwardedHostSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"string","", "", null, false, "The original (before proxying) value of the \"Host\" header field in Engine requests (i.e. the targeted host of a request at its origin). As with the \"Host\" HTTP header, this value may come with a port number appended.");
            AllSettings.Add(ForwardedHostSettingId, setting0);
            AllAliases.Add(ForwardedHostSettingId, setting0);

            // The sixth argument, "ForwardedProto", is the alias also registered by the indexer
            // assignment below.
            var setting1 = new SettingDefinition(ForwardedProtocolSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"string","ForwardedProto", "", null, false, "The original (before proxying) protocl used to send requests to Engine. If the Engine server is behind an SSL Offloading proxy, this value will likely be HTTPS.");
            AllSettings.Add(ForwardedProtocolSettingId, setting1);
            AllAliases.Add(ForwardedProtocolSettingId, setting1);
            // The shorter name "ForwardedProto" now resolves to the same definition as
            // ForwardedProtocolSettingId.
            AllAliases["ForwardedProto"] = setting1;
        }

        /// <summary>
        /// Reads the external-ID encryption flag, registered with default "false".
        /// </summary>
        public virtual bool EnableExternalIdEncryption
        {
            get
            {
                var settingValue = InternalGetSettingById(EnableExternalIdEncryptionSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse EnableExternalIdEncryption value: " + settingValue,ex);
                    throw new ConfigurationSettingException(EnableExternalIdEncryptionSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the encryption password text exactly as stored. Any interpretation of its format
        /// happens elsewhere, not in this getter.
        /// </summary>
        public virtual string EncryptionPassword
        {
            get
            {
                var settingValue = InternalGetSettingById(EncryptionPasswordSettingId, true);
                try
                {
                    return settingValue;

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse EncryptionPassword value: " + settingValue,ex);
                    throw new ConfigurationSettingException(EncryptionPasswordSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the previous password text unchanged. Its default is an empty string.
        /// </summary>
        public virtual string PreviousEncryptionPassword
        {
            get
            {
                var settingValue = InternalGetSettingById(PreviousEncryptionPasswordSettingId, true);
                try
                {
                    return settingValue;

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PreviousEncryptionPassword value: " + settingValue,ex);
                    throw new ConfigurationSettingException(PreviousEncryptionPasswordSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the encryptor implementation name as produced by ParseImplementation. The
        /// registered default names the AES GCM encryptor class.
        /// </summary>
        public virtual string Encryptor
        {
            get
            {
                var settingValue = InternalGetSettingById(EncryptorSettingId, true);
                try
                {
                    // Failures inside ParseImplementation reach the catch below and are reported
                    // under EncryptorSettingId.
                    return ParseImplementation(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse Encryptor value: " + settingValue,ex);
                    throw new ConfigurationSettingException(EncryptorSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Same as Encryptor, but for the previous implementation. Its default is empty, so
        /// ParseImplementation receives "" when nothing is configured.
        /// </summary>
        public virtual string PreviousEncryptor
        {
            get
            {
                var settingValue = InternalGetSettingById(PreviousEncryptorSettingId, true);
                try
                {
                    return ParseImplementation(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse PreviousEncryptor value: " + settingValue,ex);
                    throw new ConfigurationSettingException(PreviousEncryptorSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Reads the list of setting-id exceptions through ParseDelimitedString. Entries keep
        /// whatever prefix characters the raw text contains, because no prefix handling happens
        /// here.
        /// </summary>
        public virtual string[] ConfigurationEncryptionExceptions
        {
            get
            {
                var settingValue = InternalGetSettingById(ConfigurationEncryptionExceptionsSettingId, true);
                try
                {
                    // The registered default is an empty string, so the result for an unset value
                    // depends entirely on ParseDelimitedString.
                    return ParseDelimitedString(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse ConfigurationEncryptionExceptions value: " + settingValue,ex);
                    throw new ConfigurationSettingException(ConfigurationEncryptionExceptionsSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter with registered default "false".
        /// </summary>
        public virtual bool EncryptConfigurationSettings
        {
            get
            {
                var settingValue = InternalGetSettingById(EncryptConfigurationSettingsSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse EncryptConfigurationSettings value: " + settingValue,ex);
                    throw new ConfigurationSettingException(EncryptConfigurationSettingsSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter with registered default "true".
        /// </summary>
        public virtual bool EncryptStatementForwardingPassword
        {
            get
            {
                var settingValue = InternalGetSettingById(EncryptStatementForwardingPasswordSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse EncryptStatementForwardingPassword value: " + settingValue,ex);
                    throw new ConfigurationSettingException(EncryptStatementForwardingPasswordSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter with registered default "true".
        /// </summary>
        public virtual bool HashAccountPasswords
        {
            get
            {
                var settingValue = InternalGetSettingById(HashAccountPasswordsSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse HashAccountPasswords value: " + settingValue,ex);
                    throw new ConfigurationSettingException(HashAccountPasswordsSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Registers nine encryption-related settings, all with Server permission. The external-ID
        /// flag, the statement-forwarding flag and the account-hashing flag are at System level,
        /// and the remaining six are at Special level, the only use of that level in this file.
        /// </summary>
        private static void InitializeEncryptionSettings()
        {
            // Default "false", so EnableExternalIdEncryption returns false unless it is
            // configured.
            var setting0 = new SettingDefinition(EnableExternalIdEncryptionSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"bool","", "false", null, true, "If enabled, external IDs will be encrypted after serialization and decrypted before deserialization. Requires either that EncryptionPassword is set or that the Encrypt and Decrypt methods of the integration be overridden.");
            AllSettings.Add(EnableExternalIdEncryptionSettingId, setting0);
            AllAliases.Add(EnableExternalIdEncryptionSettingId, setting0);

            // The sixth argument, "IntegrationEncryptionPassword", is registered as a second alias
            // key just below.
            var setting1 = new SettingDefinition(EncryptionPasswordSettingId, ConfigurationSettingsLevel.Special, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"string","IntegrationEncryptionPassword", "", null, false, "This setting gives the secret key used for encryption of configuration settings, and xAPI pipe passwords. If this is set to a 128 bit value expressed as hex in the format '0xABCD...', it will be used as the encryption key. If not, it will be used to generate a key, which will introduce a small delay the first time the key is needed.");
            AllSettings.Add(EncryptionPasswordSettingId, setting1);
            AllAliases.Add(EncryptionPasswordSettingId, setting1);
            // Either EncryptionPasswordSettingId or "IntegrationEncryptionPassword" then looks up
            // this same definition.
            AllAliases["IntegrationEncryptionPassword"] = setting1;

            // Default is an empty string, which the PreviousEncryptionPassword getter returns
            // unchanged when it is not configured.
            var setting2 = new SettingDefinition(PreviousEncryptionPasswordSettingId, ConfigurationSettingsLevel.Special, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"string","", "", null, false, "For use when changing passwords. Set this to the prior value of EncryptionPassword so values encrypted with it can continue to be decrypted until encrypted with the new password.  Note: for fallback to a previous password to work, the Encryptor must detect and throw an exception when decryption fails.");
            AllSettings.Add(PreviousEncryptionPasswordSettingId, setting2);
            AllAliases.Add(PreviousEncryptionPasswordSettingId, setting2);

            // The default is a fully qualified class name in "implementation" form, which the
            // Encryptor getter passes through ParseImplementation.
            var setting3 = new SettingDefinition(EncryptorSettingId, ConfigurationSettingsLevel.Special, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"implementation","", "TorsaNor.ScormContentPlayer.Logic.Encryption.AES128bitGCMNoPaddingEncryptor", null, false, "An implementation of TorsaNor.ScormContentPlayer.Logic.Encryption.IEncryptor to be used for encryption and decryption of configuration settings and/or external IDs.");
            AllSettings.Add(EncryptorSettingId, setting3);
            AllAliases.Add(EncryptorSettingId, setting3);

            // Empty default, so PreviousEncryptor hands "" to ParseImplementation when it is
            // unset.
            var setting4 = new SettingDefinition(PreviousEncryptorSettingId, ConfigurationSettingsLevel.Special, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"implementation","", "", null, false, "The previously used implementation of TorsaNor.ScormContentPlayer.Logic.Encryption.IEncryptor used, so values encrypted with it can continue to be decrypted until encrypted with the new encryptor. Note: for fallback to a previous encryptor to work, the main Encryptor must detect and throw an exception when decryption fails.");
            AllSettings.Add(PreviousEncryptorSettingId, setting4);
            AllAliases.Add(PreviousEncryptorSettingId, setting4);

            // Typed "delimitedString" to match the ParseDelimitedString call in its getter.
            var setting5 = new SettingDefinition(ConfigurationEncryptionExceptionsSettingId, ConfigurationSettingsLevel.Special, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"delimitedString","", "", null, false, "A comma delimited list of setting ids to encrypt or avoid encrypting, ignoring the default for that setting. Prefix settings to encrypt with '+' and settings to avoid encrypting with '-'.");
            AllSettings.Add(ConfigurationEncryptionExceptionsSettingId, setting5);
            AllAliases.Add(ConfigurationEncryptionExceptionsSettingId, setting5);

            // Default "false"; registered at Special level like the other key-related settings.
            var setting6 = new SettingDefinition(EncryptConfigurationSettingsSettingId, ConfigurationSettingsLevel.Special, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"bool","", "false", null, false, "If true (and encryption passsword is specified), configuration settings of type 'secretString' will be encrypted.");
            AllSettings.Add(EncryptConfigurationSettingsSettingId, setting6);
            AllAliases.Add(EncryptConfigurationSettingsSettingId, setting6);

            // Registered at System level with default "true".
            var setting7 = new SettingDefinition(EncryptStatementForwardingPasswordSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"bool","", "true", null, true, "If true (and encryption passsword is specified), the passwords provided for statement forwarding will be encrypted. Hidden from documentation because ideally no one will ever want to disable this.");
            AllSettings.Add(EncryptStatementForwardingPasswordSettingId, setting7);
            AllAliases.Add(EncryptStatementForwardingPasswordSettingId, setting7);

            // Registered at System level with default "true".
            var setting8 = new SettingDefinition(HashAccountPasswordsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"bool","", "true", null, false, "If true then when storing configuration settings of type 'accounts', any passwords provided that are not bcrypt hashes will be converted to bcrypt hashes.");
            AllSettings.Add(HashAccountPasswordsSettingId, setting8);
            AllAliases.Add(HashAccountPasswordsSettingId, setting8);
        }

        /// <summary>
        /// Reads the exclusion list through ParseDelimitedString. Its definition is the only one in
        /// this file registered at Tenant level.
        /// </summary>
        public virtual string[] AiccSessionIdExternalConfigExclusions
        {
            get
            {
                var settingValue = InternalGetSettingById(AiccSessionIdExternalConfigExclusionsSettingId, true);
                try
                {
                    return ParseDelimitedString(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse AiccSessionIdExternalConfigExclusions value: " + settingValue,ex);
                    throw new ConfigurationSettingException(AiccSessionIdExternalConfigExclusionsSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter with registered default "true".
        /// </summary>
        public virtual bool AbbreviatedExternalIdSerializationEnabled
        {
            get
            {
                var settingValue = InternalGetSettingById(AbbreviatedExternalIdSerializationEnabledSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse AbbreviatedExternalIdSerializationEnabled value: " + settingValue,ex);
                    throw new ConfigurationSettingException(AbbreviatedExternalIdSerializationEnabledSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Registers the two external-ID serialization settings with Server permission: one at
        /// Tenant level and one at System level.
        /// </summary>
        private static void InitializeExternalIdSerializationSettings()
        {
            // The sixth argument, "ExternalConfigurationParamExclusionsForAiccSID", is added as a
            // second alias key right after.
            var setting0 = new SettingDefinition(AiccSessionIdExternalConfigExclusionsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"delimitedString","ExternalConfigurationParamExclusionsForAiccSID", "", null, true, "If the aicc url, with SID included is too long, this setting can be used to excluded non-essential external configuration parameters from serialization. To disable this feature, you can specify \"none\" and no fields will be excluded. If you supply an empty string (which is also the default), all fields except EngineTenantId will be excluded.");
            AllSettings.Add(AiccSessionIdExternalConfigExclusionsSettingId, setting0);
            AllAliases.Add(AiccSessionIdExternalConfigExclusionsSettingId, setting0);
            // The longer alternate name maps to the same definition object as
            // AiccSessionIdExternalConfigExclusionsSettingId.
            AllAliases["ExternalConfigurationParamExclusionsForAiccSID"] = setting0;

            // System-level bool setting with default "true", read by
            // AbbreviatedExternalIdSerializationEnabled.
            var setting1 = new SettingDefinition(AbbreviatedExternalIdSerializationEnabledSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[0],"bool","", "true", null, true, "If true (default), external IDs serializations can be abbreviated by leaving off default values and even field names if possible. If false, Engine will always include defaults in serializations (but will still accept missing default fields when deserializing), and Engine will never exclude field names from serializations, nor will it deserialize external IDs without field names.");
            AllSettings.Add(AbbreviatedExternalIdSerializationEnabledSettingId, setting1);
            AllAliases.Add(AbbreviatedExternalIdSerializationEnabledSettingId, setting1);
        }

        /// <summary>
        /// Returns plugin implementation names converted by ParseDelimitedImplementation. Any
        /// helper failure is logged and rethrown as a ConfigurationSettingException for
        /// PluginsSettingId.
        /// </summary>
        public virtual string[] Plugins
        {
            get
            {
                var settingValue = InternalGetSettingById(PluginsSettingId, true);
                try
                {
                    // One raw string becomes an array, so a single bad entry fails the whole read
                    // instead of being skipped.
                    return ParseDelimitedImplementation(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse Plugins value: " + settingValue,ex);
                    throw new ConfigurationSettingException(PluginsSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter. Any text other than a case-insensitive "true" or "false" is logged and
        /// wrapped.
        /// </summary>
        public virtual bool GenerateTinCanLaunchStatements
        {
            get
            {
                var settingValue = InternalGetSettingById(GenerateTinCanLaunchStatementsSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse GenerateTinCanLaunchStatements value: " + settingValue,ex);
                    throw new ConfigurationSettingException(GenerateTinCanLaunchStatementsSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Same bool conversion and error wrapping as the other flag getters.
        /// </summary>
        public virtual bool TinCanInteractionsEnabled
        {
            get
            {
                var settingValue = InternalGetSettingById(TinCanInteractionsEnabledSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse TinCanInteractionsEnabled value: " + settingValue,ex);
                    throw new ConfigurationSettingException(TinCanInteractionsEnabledSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Same bool conversion; a null raw value would surface as a wrapped ArgumentNullException.
        /// </summary>
        public virtual bool UseStatementTimestampInRegistrationUpdates
        {
            get
            {
                var settingValue = InternalGetSettingById(UseStatementTimestampInRegistrationUpdatesSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse UseStatementTimestampInRegistrationUpdates value: " + settingValue,ex);
                    throw new ConfigurationSettingException(UseStatementTimestampInRegistrationUpdatesSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Reads the value as a 32-bit int.
        /// </summary>
        public virtual int GeneratedKeyLength
        {
            get
            {
                var settingValue = InternalGetSettingById(GeneratedKeyLengthSettingId, true);
                try
                {
                    // int.Parse uses the current culture. "32" gives 32, "32.0" throws
                    // FormatException, and "3000000000" throws OverflowException; both exceptions
                    // are logged and wrapped.
                    return int.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse GeneratedKeyLength value: " + settingValue,ex);
                    throw new ConfigurationSettingException(GeneratedKeyLengthSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter using the shared parse-and-wrap pattern.
        /// </summary>
        public virtual bool ValidateManifestsUsingXsd
        {
            get
            {
                var settingValue = InternalGetSettingById(ValidateManifestsUsingXsdSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse ValidateManifestsUsingXsd value: " + settingValue,ex);
                    throw new ConfigurationSettingException(ValidateManifestsUsingXsdSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter using the shared parse-and-wrap pattern.
        /// </summary>
        public virtual bool SSPEnabled
        {
            get
            {
                var settingValue = InternalGetSettingById(SSPEnabledSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse SSPEnabled value: " + settingValue,ex);
                    throw new ConfigurationSettingException(SSPEnabledSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// int getter. Values outside the int range, or with a decimal point, fail as in
        /// GeneratedKeyLength.
        /// </summary>
        public virtual int SSPSizeAllocation
        {
            get
            {
                var settingValue = InternalGetSettingById(SSPSizeAllocationSettingId, true);
                try
                {
                    return int.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse SSPSizeAllocation value: " + settingValue,ex);
                    throw new ConfigurationSettingException(SSPSizeAllocationSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// int getter. Negative text such as "-1" parses successfully, because no range check is
        /// made here.
        /// </summary>
        public virtual int DefaultCommCommitFrequency
        {
            get
            {
                var settingValue = InternalGetSettingById(DefaultCommCommitFrequencySettingId, true);
                try
                {
                    return int.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse DefaultCommCommitFrequency value: " + settingValue,ex);
                    throw new ConfigurationSettingException(DefaultCommCommitFrequencySettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the URL text unchanged; nothing checks that it is a well-formed URL.
        /// </summary>
        public virtual string CyririoEngineUrl
        {
            get
            {
                var settingValue = InternalGetSettingById(CyririoEngineUrlSettingId, true);
                try
                {
                    return settingValue;

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse CyririoEngineUrl value: " + settingValue,ex);
                    throw new ConfigurationSettingException(CyririoEngineUrlSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the scripts URL text unchanged, like CyririoEngineUrl.
        /// </summary>
        public virtual string CyririoEngineScriptsUrl
        {
            get
            {
                var settingValue = InternalGetSettingById(CyririoEngineScriptsUrlSettingId, true);
                try
                {
                    return settingValue;

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse CyririoEngineScriptsUrl value: " + settingValue,ex);
                    throw new ConfigurationSettingException(CyririoEngineScriptsUrlSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the content-root path as normalised by ParseWebPath; errors from that helper are
        /// logged and wrapped.
        /// </summary>
        public virtual string WebPathToContentRoot
        {
            get
            {
                var settingValue = InternalGetSettingById(WebPathToContentRootSettingId, true);
                try
                {
                    // The conversion is delegated entirely to ParseWebPath, so the result format
                    // depends on that helper.
                    return ParseWebPath(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse WebPathToContentRoot value: " + settingValue,ex);
                    throw new ConfigurationSettingException(WebPathToContentRootSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the path history, split and converted by ParseDelimitedWebPath.
        /// </summary>
        public virtual string[] WebPathToContentRootHistory
        {
            get
            {
                var settingValue = InternalGetSettingById(WebPathToContentRootHistorySettingId, true);
                try
                {
                    // One malformed entry makes the whole call throw, because the helper's
                    // exception is caught and rethrown for the entire setting.
                    return ParseDelimitedWebPath(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse WebPathToContentRootHistory value: " + settingValue,ex);
                    throw new ConfigurationSettingException(WebPathToContentRootHistorySettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the cookie factory implementation name via ParseImplementation, the same helper
        /// used by Encryptor.
        /// </summary>
        public virtual string ContentAuthCookieFactory
        {
            get
            {
                var settingValue = InternalGetSettingById(ContentAuthCookieFactorySettingId, true);
                try
                {
                    return ParseImplementation(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse ContentAuthCookieFactory value: " + settingValue,ex);
                    throw new ConfigurationSettingException(ContentAuthCookieFactorySettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Returns the account text unchanged with no parsing.
        /// </summary>
        public virtual string JavaScriptLoggerAccount
        {
            get
            {
                var settingValue = InternalGetSettingById(JavaScriptLoggerAccountSettingId, true);
                try
                {
                    return settingValue;

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse JavaScriptLoggerAccount value: " + settingValue,ex);
                    throw new ConfigurationSettingException(JavaScriptLoggerAccountSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter using the shared parse-and-wrap pattern.
        /// </summary>
        public virtual bool UseCompressedJavascript
        {
            get
            {
                var settingValue = InternalGetSettingById(UseCompressedJavascriptSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse UseCompressedJavascript value: " + settingValue,ex);
                    throw new ConfigurationSettingException(UseCompressedJavascriptSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter using the shared parse-and-wrap pattern.
        /// </summary>
        public virtual bool FuzzEngineVersion
        {
            get
            {
                var settingValue = InternalGetSettingById(FuzzEngineVersionSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse FuzzEngineVersion value: " + settingValue,ex);
                    throw new ConfigurationSettingException(FuzzEngineVersionSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }

        /// <summary>
        /// Bool getter. Because it is virtual, like every property here, a subclass can replace how
        /// the flag is obtained.
        /// </summary>
        public virtual bool UserCountReportEnabled
        {
            get
            {
                var settingValue = InternalGetSettingById(UserCountReportEnabledSettingId, true);
                try
                {
                    return bool.Parse(settingValue);

                }
                catch (Exception ex)
                {
                    Logger.Error("Could not parse UserCountReportEnabled value: " + settingValue,ex);
                    throw new ConfigurationSettingException(UserCountReportEnabledSettingId, settingValue, "The value is not valid", ex);
                }
            }
        }
    }
}
