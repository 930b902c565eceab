/*
 * Registers setting definitions for JDBC database access, tenancy, proxied request headers,
 * encryption and external ID serialization in the shared AllSettings and AllAliases tables, and
 * exposes typed properties over the stored string values. Each Initialize method builds
 * SettingDefinition objects from positional arguments, each labelled by a comment, and adds every
 * definition under its id to both tables. Where the emptyMeansAlso slot holds a name, that name is
 * also mapped in AllAliases to the same definition. Each property getter reads the raw string
 * through InternalGetSettingById and either returns it unchanged or converts it with bool.Parse,
 * int.Parse or a parse helper, and it wraps any failure in a ConfigurationSettingException. Each
 * setter serializes the value, passes it to ValidateSetting and only then writes it to
 * writeableStore.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
	using System;
    using TorsaNor.ScormContentPlayer.DataHelp;
    using TorsaNor.ScormContentPlayer.Logic.Exceptions;
    using TorsaNor.ScormContentPlayer;
    using TorsaNor.ScormContentPlayer.Logic;
    using TorsaNor.ScormContentPlayer.Util;
    using log4net;
    using Velox = TorsaNor.ScormContentPlayer.Logic;
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings {
	
		/// <summary>
		/// Builds and registers the eleven JDBC-related definitions. All of them share level Base,
		/// permission Server, an empty onlyValidIn array and useInWebApi true, so they differ only
		/// in id, data type, default and alias. Defaults are given as strings even for bool, int
		/// and long settings, so any new entry here must use text such as "true" or "20" rather
		/// than a typed value.
		/// </summary>
		private static void InitializeJdbcSettings() {
			// define DatabaseJdbcClass
			SettingDefinition databaseJdbcClassSetting = new SettingDefinition(DatabaseJdbcClassSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"string",
				// emptyMeansAlso
				"",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"If the database connection string is a JDBC URL rather than a JNDI resource name, this setting allows the user to specify the class to use for JDBC connections.");

			// The same SettingDefinition instance goes into both tables, so a lookup by canonical
			// id in AllSettings and a lookup by name in AllAliases return one shared object. Every
			// definition in this file follows this two-line pattern, and a new setting needs both
			// lines to be found by either route.
			AllSettings.Add(DatabaseJdbcClassSettingId, databaseJdbcClassSetting);
			AllAliases.Add(DatabaseJdbcClassSettingId, databaseJdbcClassSetting);
			// define DatabaseUserName
			SettingDefinition databaseUserNameSetting = new SettingDefinition(DatabaseUserNameSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"string",
				// emptyMeansAlso
				"",
				// defaultValue
				null,
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"Used for the database user in some situations where a JDBC URL is used instead of a JNDI resource name.");

			// Unlike DatabaseJdbcClass, whose default is the empty string, this definition passes
			// null as its default, so it carries no literal default value at all.
			AllSettings.Add(DatabaseUserNameSettingId, databaseUserNameSetting);
			AllAliases.Add(DatabaseUserNameSettingId, databaseUserNameSetting);
			// define DatabasePassword
			SettingDefinition databaseUserPasswordSetting = new SettingDefinition(DatabasePasswordSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"secretString",
				// emptyMeansAlso
				"",
				// defaultValue
				null,
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"Used for the database user in some situations where a JDBC URL is used instead of a JNDI resource name.");

			// This definition uses the data type "secretString" where the user name above uses
			// "string". That is the type which the EncryptConfigurationSettings documentation text
			// names as the one that gets encrypted. The local variable is called
			// databaseUserPasswordSetting, but it is registered under DatabasePasswordSettingId.
			AllSettings.Add(DatabasePasswordSettingId, databaseUserPasswordSetting);
			AllAliases.Add(DatabasePasswordSettingId, databaseUserPasswordSetting);
			// define DatabaseUsePooling
			SettingDefinition databaseUsePoolingSetting = new SettingDefinition(DatabaseUsePoolingSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"true",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"Enables or disables connection pooling when using JDBC. Enabled by default.");

			// The default is the text "true" and the data type is "bool", so whatever reads it
			// later receives a string to parse rather than a boolean.
			AllSettings.Add(DatabaseUsePoolingSettingId, databaseUsePoolingSetting);
			AllAliases.Add(DatabaseUsePoolingSettingId, databaseUsePoolingSetting);
			// define DatabasePoolingMaxActive
			SettingDefinition databasePoolingMaxActiveSetting = new SettingDefinition(DatabasePoolingMaxActiveSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"int",
				// emptyMeansAlso
				"",
				// defaultValue
				"20",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"The number of JDBC connections that be used by Engine if connection pooling is enabled, including both checked-out and idle connections.");

			// Default "20" with data type "int". DatabasePoolingMaxIdle below names this setting's
			// id in its defaultUsesValueOf slot, so renaming or removing this id also affects that
			// definition.
			AllSettings.Add(DatabasePoolingMaxActiveSettingId, databasePoolingMaxActiveSetting);
			AllAliases.Add(DatabasePoolingMaxActiveSettingId, databasePoolingMaxActiveSetting);
			// define DatabasePoolingMaxIdle
			SettingDefinition databasePoolingMaxIdleSetting = new SettingDefinition(DatabasePoolingMaxIdleSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"int",
				// emptyMeansAlso
				"",
				// defaultValue
				null,
				// defaultUsesValueOf
				DatabasePoolingMaxActiveSettingId,
				// useInWebApi
				true,
				// documentation
				@"The maximum number of connections that can sit idle in the connection pool at any time. Above this number, idle threads will be released. If negative, there is no limit to the number of idle connections. This setting defaults to the current value of DatabasePoolingMaxActive.");

			// This is the only definition in the file whose default is null together with a
			// non-null defaultUsesValueOf. It points at DatabasePoolingMaxActiveSettingId instead
			// of supplying its own literal, which ties its default to the value of the setting
			// registered just before it.
			AllSettings.Add(DatabasePoolingMaxIdleSettingId, databasePoolingMaxIdleSetting);
			AllAliases.Add(DatabasePoolingMaxIdleSettingId, databasePoolingMaxIdleSetting);
			// define DatabasePoolingMinEvictableIdleTimeMillis
			SettingDefinition databasePoolingMinEvictableIdleTimeMillisSetting = new SettingDefinition(DatabasePoolingMinEvictableIdleTimeMillisSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"long",
				// emptyMeansAlso
				"",
				// defaultValue
				"60000",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"Specifies the minimum amount of time that a connection may sit idle in the connection pool before it is eligible for eviction due to idle time. Specify 0 or below to disable this feature.");

			// The default "60000" is held as a "long". Read in milliseconds, as the id says, it
			// comes to 60000 / 1000 = 60 seconds.
			AllSettings.Add(DatabasePoolingMinEvictableIdleTimeMillisSettingId, databasePoolingMinEvictableIdleTimeMillisSetting);
			AllAliases.Add(DatabasePoolingMinEvictableIdleTimeMillisSettingId, databasePoolingMinEvictableIdleTimeMillisSetting);
			// define DatabasePoolingTimeBetweenEvictionRunsMillis
			SettingDefinition databasePoolingTimeBetweenEvictionRunsMillisSetting = new SettingDefinition(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"long",
				// emptyMeansAlso
				"DatabasePoolingTimeBetweenEvictionRunMillis",
				// defaultValue
				"5000",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"Specifies how long the JDBC eviction thread should sleep before 'runs' of examining idle connections. If this setting is negative (e.g., -1), this feature will be disabled.");

			// This is the first definition here whose emptyMeansAlso slot is not empty. It holds
			// "DatabasePoolingTimeBetweenEvictionRunMillis", which lacks the "s" after "Run" that
			// the canonical id has.
			AllSettings.Add(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, databasePoolingTimeBetweenEvictionRunsMillisSetting);
			AllAliases.Add(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, databasePoolingTimeBetweenEvictionRunsMillisSetting);
			// The extra name from emptyMeansAlso is mapped to this same definition. Indexer
			// assignment is used here instead of Add, so this line writes the entry even though
			// the key differs from the one added just above. A value configured under either
			// spelling then reaches one definition.
			AllAliases[@"DatabasePoolingTimeBetweenEvictionRunMillis"] = databasePoolingTimeBetweenEvictionRunsMillisSetting;
			// define OracleBytesPerCharacter
			SettingDefinition oracleBytesPerCharacterSetting = new SettingDefinition(OracleBytesPerCharacterSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"nonNegativeInt",
				// emptyMeansAlso
				"",
				// defaultValue
				"0",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"Specifies how many bytes per character to use when calculating the size of a string for Oracle persistence. A value of zero will indicate that UTF-8 should be used. This is only used for Java and affects JDBC-specific behavior.");

			// Data type "nonNegativeInt" with default "0". The documentation text assigns zero a
			// special meaning (use UTF-8), so 0 is a meaningful choice here and not a blank.
			AllSettings.Add(OracleBytesPerCharacterSettingId, oracleBytesPerCharacterSetting);
			AllAliases.Add(OracleBytesPerCharacterSettingId, oracleBytesPerCharacterSetting);
			// define DatabaseUseReadOnly
			SettingDefinition databaseUseReadOnlySetting = new SettingDefinition(DatabaseUseReadOnlySettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"true",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"Some database drivers or JNDI containers (e.g., WebSphere) do not implement JDBC's setReadOnly method on connections; this setting can be set to false to skip setting the read-only hint as a workaround.");

			// Default "true", so the read-only hint is on unless a configuration sets this to
			// false.
			AllSettings.Add(DatabaseUseReadOnlySettingId, databaseUseReadOnlySetting);
			AllAliases.Add(DatabaseUseReadOnlySettingId, databaseUseReadOnlySetting);
			// define JdbcConnectionProvider
			SettingDefinition jdbcConnectionProviderSetting = new SettingDefinition(JdbcConnectionProviderSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"implementation",
				// emptyMeansAlso
				"",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"Allows the user to supply their own method of getting a java.sql.Connection object for our data helpers to use. entries must implement TorsaNor.ScormContentPlayer.DataHelp.JdbcConnectionProvider.");

			// Data type "implementation" with an empty default, the same type the Encryptor
			// setting uses. Matching getters elsewhere in this file read such values through
			// ParseImplementation.
			AllSettings.Add(JdbcConnectionProviderSettingId, jdbcConnectionProviderSetting);
			AllAliases.Add(JdbcConnectionProviderSettingId, jdbcConnectionProviderSetting);
		}

		/// <summary>
		/// Typed view of the TenancyEnabled setting. Reading it parses the stored text each time,
		/// and writing it replaces the stored text.
		/// </summary>
		public virtual bool TenancyEnabled {
			get {
				// Every getter in the file starts the same way: it fetches the raw string for its
				// own id and passes true as the second argument.
				string stringValue = InternalGetSettingById(TenancyEnabledSettingId, true);
				try {
					// bool.Parse ignores case and surrounding whitespace, so "True" and " false "
					// are accepted. "1", "yes" or an empty string throw FormatException, and null
					// throws ArgumentNullException. Either exception falls into the catch below.
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					// The raw text goes into the log message before the exception is rethrown, so
					// the log shows exactly what failed to parse.
					Logger.Error("Could not parse TenancyEnabled value: " + stringValue, e);
					// The original exception becomes the inner exception, and the setting id and
					// raw value are attached. Callers therefore get one exception type whether the
					// parse failed on format or on null.
					throw new ConfigurationSettingException(TenancyEnabledSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			// The order matters: SerializeObject turns the bool into text, ValidateSetting checks
			// that text against the id, and only then is it stored. If ValidateSetting throws,
			// writeableStore.Put is never reached and the stored value is unchanged.
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(TenancyEnabledSettingId, setVal);
				writeableStore.Put(TenancyEnabledSettingId, setVal);
			}
		}

		/// <summary>
		/// An array view of a delimited string. The getter splits the stored text with
		/// ParseDelimitedString, and the setter joins the array back with
		/// SerializeAsDelimitedString, so both directions use the matching delimited helpers and
		/// not SerializeObject.
		/// </summary>
		public virtual string[] AllowedTenantNames {
			get {
				string stringValue = InternalGetSettingById(AllowedTenantNamesSettingId, true);
				try {
					return ParseDelimitedString(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse AllowedTenantNames value: " + stringValue, e);
					throw new ConfigurationSettingException(AllowedTenantNamesSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				// The array is joined into a single string before validation, so ValidateSetting
				// and the store only ever see text, never the array itself.
				string setVal = SerializeAsDelimitedString(value);
				ValidateSetting(AllowedTenantNamesSettingId, setVal);
				writeableStore.Put(AllowedTenantNamesSettingId, setVal);
			}
		}

		/// <summary>
		/// Same shape as TenancyEnabled: the stored text must parse as a bool or the getter throws
		/// ConfigurationSettingException.
		/// </summary>
		public virtual bool TenantSettingSyntaxEnabled {
			get {
				string stringValue = InternalGetSettingById(TenantSettingSyntaxEnabledSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse TenantSettingSyntaxEnabled value: " + stringValue, e);
					throw new ConfigurationSettingException(TenantSettingSyntaxEnabledSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(TenantSettingSyntaxEnabledSettingId, setVal);
				writeableStore.Put(TenantSettingSyntaxEnabledSettingId, setVal);
			}
		}

		/// <summary>
		/// The getter returns the stored regex text unchanged. It is neither compiled nor checked
		/// as a pattern here, so a malformed expression passes through this property without error.
		/// </summary>
		public virtual string AllowedTenantNameRegex {
			get {
				string stringValue = InternalGetSettingById(AllowedTenantNameRegexSettingId, true);
				try {
					return stringValue;
				}
				catch (Exception e) {
					Logger.Error("Could not parse AllowedTenantNameRegex value: " + stringValue, e);
					throw new ConfigurationSettingException(AllowedTenantNameRegexSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				// The string passes through SerializeObject before validation and storage, the
				// same path the bool properties use.
				string setVal = SerializeObject(value);
				ValidateSetting(AllowedTenantNameRegexSettingId, setVal);
				writeableStore.Put(AllowedTenantNameRegexSettingId, setVal);
			}
		}

		/// <summary>
		/// Registers the four tenancy definitions, all with permission Application and useInWebApi
		/// false. Three of them use level System, while TenantSettingSyntaxEnabled uses level Base.
		/// </summary>
		private static void InitializeTenancySettings() {
			// define TenancyEnabled
			SettingDefinition tenancyEnabledSetting = new SettingDefinition(TenancyEnabledSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Application,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"true",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				"");

			// TenancyEnabled defaults to "true" as text, so the property above returns true when
			// nothing else is configured.
			AllSettings.Add(TenancyEnabledSettingId, tenancyEnabledSetting);
			AllAliases.Add(TenancyEnabledSettingId, tenancyEnabledSetting);
			// define AllowedTenantNames
			SettingDefinition allowedTenantNamesSetting = new SettingDefinition(AllowedTenantNamesSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Application,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"delimitedString",
				// emptyMeansAlso
				"",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"Applies to v1 API automatic tenant creation only. A comma- and/or whitespace-delimited string enumerating all valid tenant names that, if given, prevents tenants with names not contained therein from being created. Note that this setting does not prevent previously-created tenants from being accessed; this setting only restricts what new tenants can be created.");

			// Data type "delimitedString" with an empty default, which is the kind of value the
			// AllowedTenantNames property splits with ParseDelimitedString.
			AllSettings.Add(AllowedTenantNamesSettingId, allowedTenantNamesSetting);
			AllAliases.Add(AllowedTenantNamesSettingId, allowedTenantNamesSetting);
			// define TenantSettingSyntaxEnabled
			SettingDefinition tenantSettingSyntaxEnabledSetting = new SettingDefinition(TenantSettingSyntaxEnabledSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Base,
				// permission
				ConfigurationSettingPermission.Application,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"true",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"Enable tenant setting prefix syntax (tenantName.settingId) for configuring tenant specific settings in the configuration file. Disabling this when not in use can save memory on systems with a large number of tenants.");

			AllSettings.Add(TenantSettingSyntaxEnabledSettingId, tenantSettingSyntaxEnabledSetting);
			AllAliases.Add(TenantSettingSyntaxEnabledSettingId, tenantSettingSyntaxEnabledSetting);
			// define AllowedTenantNameRegex
			SettingDefinition allowedTenantNameRegexSetting = new SettingDefinition(AllowedTenantNameRegexSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Application,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"string",
				// emptyMeansAlso
				"",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"Applies to v1 API automatic tenant creation only. A regular expression matching only allowed tenant names that, if given, restricts tenant creation to only those names that match. This setting uses the .NET reguandlar expression language (even on Java). If AllowedTenantNames is also given, it will be checked first, and only names not matched there will be validated against this regex. Note that this setting does not prevent previously-created tenants from being accessed; this setting only restricts what new tenants can be created.");

			// The regex definition is a plain "string" type with an empty default, matching the
			// getter above that hands back the text without parsing.
			AllSettings.Add(AllowedTenantNameRegexSettingId, allowedTenantNameRegexSetting);
			AllAliases.Add(AllowedTenantNameRegexSettingId, allowedTenantNameRegexSetting);
		}

		/// <summary>
		/// Returns the forwarded host text as stored. Per the documentation text below, it may
		/// include a port (for example "example.org:8443"), and no splitting is done here.
		/// </summary>
		public virtual string ForwardedHost {
			get {
				string stringValue = InternalGetSettingById(ForwardedHostSettingId, true);
				try {
					return stringValue;
				}
				catch (Exception e) {
					Logger.Error("Could not parse ForwardedHost value: " + stringValue, e);
					throw new ConfigurationSettingException(ForwardedHostSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(ForwardedHostSettingId, setVal);
				writeableStore.Put(ForwardedHostSettingId, setVal);
			}
		}

		/// <summary>
		/// Returns the forwarded protocol text as stored, without normalising case or checking it
		/// against known protocol names.
		/// </summary>
		public virtual string ForwardedProtocol {
			get {
				string stringValue = InternalGetSettingById(ForwardedProtocolSettingId, true);
				try {
					return stringValue;
				}
				catch (Exception e) {
					Logger.Error("Could not parse ForwardedProtocol value: " + stringValue, e);
					throw new ConfigurationSettingException(ForwardedProtocolSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(ForwardedProtocolSettingId, setVal);
				writeableStore.Put(ForwardedProtocolSettingId, setVal);
			}
		}

		/// <summary>
		/// Registers the two forwarded-request definitions at level System with permission Server
		/// and useInWebApi false. Only the protocol definition carries an extra name.
		/// </summary>
		private static void InitializeProxiedRequestsSettings() {
			// define ForwardedHost
			SettingDefinition forwardedHostSetting = new SettingDefinition(ForwardedHostSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"string",
				// emptyMeansAlso
				"",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"The original (before proxying) value of the ""Host"" header field in Engine requests (i.e. the targeted host of a request at its origin). As with the ""Host"" HTTP header, this value may come with a port number appended.");

			AllSettings.Add(ForwardedHostSettingId, forwardedHostSetting);
			AllAliases.Add(ForwardedHostSettingId, forwardedHostSetting);
			// define ForwardedProtocol
			SettingDefinition forwardedProtocolSetting = new SettingDefinition(ForwardedProtocolSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"string",
				// emptyMeansAlso
				"ForwardedProto",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"The original (before proxying) protocl used to send requests to Engine. If the Engine server is behind an SSL Offloading proxy, this value will likely be HTTPS.");

			AllSettings.Add(ForwardedProtocolSettingId, forwardedProtocolSetting);
			AllAliases.Add(ForwardedProtocolSettingId, forwardedProtocolSetting);
			// Maps the extra name "ForwardedProto", taken from the emptyMeansAlso slot above, to
			// the same definition, so either name resolves to the ForwardedProtocol setting.
			AllAliases[@"ForwardedProto"] = forwardedProtocolSetting;
		}

		/// <summary>
		/// Bool view of the external-ID encryption switch. Its definition defaults to "false", so
		/// encryption of external IDs stays off unless it is configured.
		/// </summary>
		public virtual bool EnableExternalIdEncryption {
			get {
				string stringValue = InternalGetSettingById(EnableExternalIdEncryptionSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse EnableExternalIdEncryption value: " + stringValue, e);
					throw new ConfigurationSettingException(EnableExternalIdEncryptionSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(EnableExternalIdEncryptionSettingId, setVal);
				writeableStore.Put(EnableExternalIdEncryptionSettingId, setVal);
			}
		}

		/// <summary>
		/// Returns the stored password text directly with no conversion. Per the definition's
		/// documentation text, a value written as '0x' followed by hex is treated differently from
		/// other text, but this getter passes both forms through unchanged.
		/// </summary>
		public virtual string EncryptionPassword {
			get {
				string stringValue = InternalGetSettingById(EncryptionPasswordSettingId, true);
				try {
					return stringValue;
				}
				catch (Exception e) {
					Logger.Error("Could not parse EncryptionPassword value: " + stringValue, e);
					throw new ConfigurationSettingException(EncryptionPasswordSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(EncryptionPasswordSettingId, setVal);
				writeableStore.Put(EncryptionPasswordSettingId, setVal);
			}
		}

		/// <summary>
		/// Same plain string path as EncryptionPassword, for the password that held this role
		/// before.
		/// </summary>
		public virtual string PreviousEncryptionPassword {
			get {
				string stringValue = InternalGetSettingById(PreviousEncryptionPasswordSettingId, true);
				try {
					return stringValue;
				}
				catch (Exception e) {
					Logger.Error("Could not parse PreviousEncryptionPassword value: " + stringValue, e);
					throw new ConfigurationSettingException(PreviousEncryptionPasswordSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(PreviousEncryptionPasswordSettingId, setVal);
				writeableStore.Put(PreviousEncryptionPasswordSettingId, setVal);
			}
		}

		/// <summary>
		/// Reads the encryptor implementation name through ParseImplementation, the helper used for
		/// "implementation" typed settings.
		/// </summary>
		public virtual string Encryptor {
			get {
				string stringValue = InternalGetSettingById(EncryptorSettingId, true);
				try {
					return ParseImplementation(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse Encryptor value: " + stringValue, e);
					throw new ConfigurationSettingException(EncryptorSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(EncryptorSettingId, setVal);
				writeableStore.Put(EncryptorSettingId, setVal);
			}
		}

		/// <summary>
		/// Same as Encryptor, but for the previously used implementation. Its definition defaults
		/// to an empty string rather than a class name.
		/// </summary>
		public virtual string PreviousEncryptor {
			get {
				string stringValue = InternalGetSettingById(PreviousEncryptorSettingId, true);
				try {
					return ParseImplementation(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse PreviousEncryptor value: " + stringValue, e);
					throw new ConfigurationSettingException(PreviousEncryptorSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(PreviousEncryptorSettingId, setVal);
				writeableStore.Put(PreviousEncryptorSettingId, setVal);
			}
		}

		/// <summary>
		/// Splits the stored list with ParseDelimitedString. Per its documentation text, entries
		/// carry a '+' or '-' prefix, and nothing in this getter strips or interprets that prefix.
		/// </summary>
		public virtual string[] ConfigurationEncryptionExceptions {
			get {
				string stringValue = InternalGetSettingById(ConfigurationEncryptionExceptionsSettingId, true);
				try {
					return ParseDelimitedString(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse ConfigurationEncryptionExceptions value: " + stringValue, e);
					throw new ConfigurationSettingException(ConfigurationEncryptionExceptionsSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeAsDelimitedString(value);
				ValidateSetting(ConfigurationEncryptionExceptionsSettingId, setVal);
				writeableStore.Put(ConfigurationEncryptionExceptionsSettingId, setVal);
			}
		}

		/// <summary>
		/// Bool view defaulting to "false" per its definition, so configuration encryption is off
		/// unless it is switched on.
		/// </summary>
		public virtual bool EncryptConfigurationSettings {
			get {
				string stringValue = InternalGetSettingById(EncryptConfigurationSettingsSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse EncryptConfigurationSettings value: " + stringValue, e);
					throw new ConfigurationSettingException(EncryptConfigurationSettingsSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(EncryptConfigurationSettingsSettingId, setVal);
				writeableStore.Put(EncryptConfigurationSettingsSettingId, setVal);
			}
		}

		/// <summary>
		/// Bool view defaulting to "true" per its definition, the opposite default from
		/// EncryptConfigurationSettings.
		/// </summary>
		public virtual bool EncryptStatementForwardingPassword {
			get {
				string stringValue = InternalGetSettingById(EncryptStatementForwardingPasswordSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse EncryptStatementForwardingPassword value: " + stringValue, e);
					throw new ConfigurationSettingException(EncryptStatementForwardingPasswordSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(EncryptStatementForwardingPasswordSettingId, setVal);
				writeableStore.Put(EncryptStatementForwardingPasswordSettingId, setVal);
			}
		}

		/// <summary>
		/// Bool view defaulting to "true" per its definition.
		/// </summary>
		public virtual bool HashAccountPasswords {
			get {
				string stringValue = InternalGetSettingById(HashAccountPasswordsSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse HashAccountPasswords value: " + stringValue, e);
					throw new ConfigurationSettingException(HashAccountPasswordsSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(HashAccountPasswordsSettingId, setVal);
				writeableStore.Put(HashAccountPasswordsSettingId, setVal);
			}
		}

		/// <summary>
		/// Registers the nine encryption-related definitions, all with permission Server.
		/// EncryptionPassword, PreviousEncryptionPassword, Encryptor, PreviousEncryptor,
		/// ConfigurationEncryptionExceptions and EncryptConfigurationSettings use level Special,
		/// while the other three use System. Only EnableExternalIdEncryption and
		/// EncryptStatementForwardingPassword set useInWebApi to true.
		/// </summary>
		private static void InitializeEncryptionSettings() {
			// define EnableExternalIdEncryption
			SettingDefinition enableExternalIdEncryptionSetting = new SettingDefinition(EnableExternalIdEncryptionSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"false",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"If enabled, external IDs will be encrypted after serialization and decrypted before deserialization. Requires either that EncryptionPassword is set or that the Encrypt and Decrypt methods of the integration be overridden.");

			AllSettings.Add(EnableExternalIdEncryptionSettingId, enableExternalIdEncryptionSetting);
			AllAliases.Add(EnableExternalIdEncryptionSettingId, enableExternalIdEncryptionSetting);
			// define EncryptionPassword
			SettingDefinition encryptionPasswordSetting = new SettingDefinition(EncryptionPasswordSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Special,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"string",
				// emptyMeansAlso
				"IntegrationEncryptionPassword",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"This setting gives the secret key used for encryption of configuration settings, and xAPI pipe passwords. If this is set to a 128 bit value expressed as hex in the format '0xABCD...', it will be used as the encryption key. If not, it will be used to generate a key, which will introduce a small delay the first time the key is needed.");

			AllSettings.Add(EncryptionPasswordSettingId, encryptionPasswordSetting);
			AllAliases.Add(EncryptionPasswordSettingId, encryptionPasswordSetting);
			// Maps "IntegrationEncryptionPassword", the name held in this definition's
			// emptyMeansAlso slot, to the same definition, so configuration under either name
			// reaches EncryptionPassword.
			AllAliases[@"IntegrationEncryptionPassword"] = encryptionPasswordSetting;
			// define PreviousEncryptionPassword
			SettingDefinition previousEncryptionPasswordSetting = new SettingDefinition(PreviousEncryptionPasswordSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Special,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"string",
				// emptyMeansAlso
				"",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"For use when changing passwords. Set this to the prior value of EncryptionPassword so values encrypted with it can continue to be decrypted until encrypted with the new password.  Note: for fallback to a previous password to work, the Encryptor must detect and throw an exception when decryption fails.");

			// The previous password has no extra name and an empty default, so by default nothing
			// is set for it.
			AllSettings.Add(PreviousEncryptionPasswordSettingId, previousEncryptionPasswordSetting);
			AllAliases.Add(PreviousEncryptionPasswordSettingId, previousEncryptionPasswordSetting);
			// define Encryptor
			SettingDefinition encryptorSetting = new SettingDefinition(EncryptorSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Special,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"implementation",
				// emptyMeansAlso
				"",
				// defaultValue
				"TorsaNor.ScormContentPlayer.Logic.Encryption.AES128bitGCMNoPaddingEncryptor",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"An implementation of TorsaNor.ScormContentPlayer.Logic.Encryption.IEncryptor to be used for encryption and decryption of configuration settings and/or external IDs.");

			// This is the only "implementation" definition in the file with a non-empty default.
			// It names a class in the Encryption namespace, so the Encryptor property yields that
			// class name when nothing else is configured.
			AllSettings.Add(EncryptorSettingId, encryptorSetting);
			AllAliases.Add(EncryptorSettingId, encryptorSetting);
			// define PreviousEncryptor
			SettingDefinition previousEncryptorSetting = new SettingDefinition(PreviousEncryptorSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Special,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"implementation",
				// emptyMeansAlso
				"",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"The previously used implementation of TorsaNor.ScormContentPlayer.Logic.Encryption.IEncryptor used, so values encrypted with it can continue to be decrypted until encrypted with the new encryptor. Note: for fallback to a previous encryptor to work, the main Encryptor must detect and throw an exception when decryption fails.");

			// The previous encryptor defaults to empty, so by default nothing is named for the
			// earlier implementation.
			AllSettings.Add(PreviousEncryptorSettingId, previousEncryptorSetting);
			AllAliases.Add(PreviousEncryptorSettingId, previousEncryptorSetting);
			// define ConfigurationEncryptionExceptions
			SettingDefinition configurationEncryptionExceptionsSetting = new SettingDefinition(ConfigurationEncryptionExceptionsSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Special,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"delimitedString",
				// emptyMeansAlso
				"",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"A comma delimited list of setting ids to encrypt or avoid encrypting, ignoring the default for that setting. Prefix settings to encrypt with '+' and settings to avoid encrypting with '-'.");

			// Data type "delimitedString", read back through ParseDelimitedString by the
			// ConfigurationEncryptionExceptions property above.
			AllSettings.Add(ConfigurationEncryptionExceptionsSettingId, configurationEncryptionExceptionsSetting);
			AllAliases.Add(ConfigurationEncryptionExceptionsSettingId, configurationEncryptionExceptionsSetting);
			// define EncryptConfigurationSettings
			SettingDefinition encryptConfigurationSettingsSetting = new SettingDefinition(EncryptConfigurationSettingsSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Special,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"false",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"If true (and encryption passsword is specified), configuration settings of type 'secretString' will be encrypted.");

			// Default "false". Its documentation text ties it to settings of type "secretString",
			// such as DatabasePassword in InitializeJdbcSettings.
			AllSettings.Add(EncryptConfigurationSettingsSettingId, encryptConfigurationSettingsSetting);
			AllAliases.Add(EncryptConfigurationSettingsSettingId, encryptConfigurationSettingsSetting);
			// define EncryptStatementForwardingPassword
			SettingDefinition encryptStatementForwardingPasswordSetting = new SettingDefinition(EncryptStatementForwardingPasswordSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"true",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"If true (and encryption passsword is specified), the passwords provided for statement forwarding will be encrypted. Hidden from documentation because ideally no one will ever want to disable this.");

			// Default "true" and useInWebApi true, unlike most of the other definitions in this
			// method.
			AllSettings.Add(EncryptStatementForwardingPasswordSettingId, encryptStatementForwardingPasswordSetting);
			AllAliases.Add(EncryptStatementForwardingPasswordSettingId, encryptStatementForwardingPasswordSetting);
			// define HashAccountPasswords
			SettingDefinition hashAccountPasswordsSetting = new SettingDefinition(HashAccountPasswordsSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"true",
				// defaultUsesValueOf
				null,
				// useInWebApi
				false,
				// documentation
				@"If true then when storing configuration settings of type 'accounts', any passwords provided that are not bcrypt hashes will be converted to bcrypt hashes.");

			// Default "true" at level System with useInWebApi false.
			AllSettings.Add(HashAccountPasswordsSettingId, hashAccountPasswordsSetting);
			AllAliases.Add(HashAccountPasswordsSettingId, hashAccountPasswordsSetting);
		}

		/// <summary>
		/// Delimited-list view whose stored value may also arrive under the extra name registered
		/// in InitializeExternalIdSerializationSettings. Per the documentation text, an empty
		/// string and "none" mean different things, and this getter returns whatever
		/// ParseDelimitedString makes of each.
		/// </summary>
		public virtual string[] AiccSessionIdExternalConfigExclusions {
			get {
				string stringValue = InternalGetSettingById(AiccSessionIdExternalConfigExclusionsSettingId, true);
				try {
					return ParseDelimitedString(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse AiccSessionIdExternalConfigExclusions value: " + stringValue, e);
					throw new ConfigurationSettingException(AiccSessionIdExternalConfigExclusionsSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeAsDelimitedString(value);
				ValidateSetting(AiccSessionIdExternalConfigExclusionsSettingId, setVal);
				writeableStore.Put(AiccSessionIdExternalConfigExclusionsSettingId, setVal);
			}
		}

		/// <summary>
		/// Bool view defaulting to "true" per its definition below.
		/// </summary>
		public virtual bool AbbreviatedExternalIdSerializationEnabled {
			get {
				string stringValue = InternalGetSettingById(AbbreviatedExternalIdSerializationEnabledSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse AbbreviatedExternalIdSerializationEnabled value: " + stringValue, e);
					throw new ConfigurationSettingException(AbbreviatedExternalIdSerializationEnabledSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(AbbreviatedExternalIdSerializationEnabledSettingId, setVal);
				writeableStore.Put(AbbreviatedExternalIdSerializationEnabledSettingId, setVal);
			}
		}

		/// <summary>
		/// Registers the two external-ID serialization definitions, both with permission Server and
		/// useInWebApi true. AiccSessionIdExternalConfigExclusions is the only definition in this
		/// file set at level Tenant, while the other uses System.
		/// </summary>
		private static void InitializeExternalIdSerializationSettings() {
			// define AiccSessionIdExternalConfigExclusions
			SettingDefinition aiccSessionIdExternalConfigExclusionsSetting = new SettingDefinition(AiccSessionIdExternalConfigExclusionsSettingId,
				// levelToSet
				ConfigurationSettingsLevel.Tenant,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"delimitedString",
				// emptyMeansAlso
				"ExternalConfigurationParamExclusionsForAiccSID",
				// defaultValue
				"",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"If the aicc url, with SID included is too long, this setting can be used to excluded non-essential external configuration parameters from serialization. To disable this feature, you can specify ""none"" and no fields will be excluded. If you supply an empty string (which is also the default), all fields except EngineTenantId will be excluded.");

			AllSettings.Add(AiccSessionIdExternalConfigExclusionsSettingId, aiccSessionIdExternalConfigExclusionsSetting);
			AllAliases.Add(AiccSessionIdExternalConfigExclusionsSettingId, aiccSessionIdExternalConfigExclusionsSetting);
			// Maps "ExternalConfigurationParamExclusionsForAiccSID", copied from the
			// emptyMeansAlso slot, to the same definition, following the alias pattern used for
			// the other three definitions in this file that carry extra names.
			AllAliases[@"ExternalConfigurationParamExclusionsForAiccSID"] = aiccSessionIdExternalConfigExclusionsSetting;
			// define AbbreviatedExternalIdSerializationEnabled
			SettingDefinition abbreviatedExternalIdSerializationEnabledSetting = new SettingDefinition(AbbreviatedExternalIdSerializationEnabledSettingId,
				// levelToSet
				ConfigurationSettingsLevel.System,
				// permission
				ConfigurationSettingPermission.Server,
				// onlyValidIn
				new Velox.LearningStandardValue[] {},
				// dataType
				"bool",
				// emptyMeansAlso
				"",
				// defaultValue
				"true",
				// defaultUsesValueOf
				null,
				// useInWebApi
				true,
				// documentation
				@"If true (default), external IDs serializations can be abbreviated by leaving off default values and even field names if possible. If false, Engine will always include defaults in serializations (but will still accept missing default fields when deserializing), and Engine will never exclude field names from serializations, nor will it deserialize external IDs without field names.");

			// Registered with the same two-line pattern as every other definition, with no extra
			// name.
			AllSettings.Add(AbbreviatedExternalIdSerializationEnabledSettingId, abbreviatedExternalIdSerializationEnabledSetting);
			AllAliases.Add(AbbreviatedExternalIdSerializationEnabledSettingId, abbreviatedExternalIdSerializationEnabledSetting);
		}

		/// <summary>
		/// Reads a delimited list of implementation names through ParseDelimitedImplementation,
		/// while the setter writes it back with SerializeAsDelimitedString, the same helper the
		/// plain string lists use.
		/// </summary>
		public virtual string[] Plugins {
			get {
				string stringValue = InternalGetSettingById(PluginsSettingId, true);
				try {
					return ParseDelimitedImplementation(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse Plugins value: " + stringValue, e);
					throw new ConfigurationSettingException(PluginsSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeAsDelimitedString(value);
				ValidateSetting(PluginsSettingId, setVal);
				writeableStore.Put(PluginsSettingId, setVal);
			}
		}

		/// <summary>
		/// Bool view; the stored text must parse with bool.Parse or the getter throws
		/// ConfigurationSettingException.
		/// </summary>
		public virtual bool GenerateTinCanLaunchStatements {
			get {
				string stringValue = InternalGetSettingById(GenerateTinCanLaunchStatementsSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse GenerateTinCanLaunchStatements value: " + stringValue, e);
					throw new ConfigurationSettingException(GenerateTinCanLaunchStatementsSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(GenerateTinCanLaunchStatementsSettingId, setVal);
				writeableStore.Put(GenerateTinCanLaunchStatementsSettingId, setVal);
			}
		}

		/// <summary>
		/// Same bool parse-and-wrap path as the other switches in this file.
		/// </summary>
		public virtual bool TinCanInteractionsEnabled {
			get {
				string stringValue = InternalGetSettingById(TinCanInteractionsEnabledSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse TinCanInteractionsEnabled value: " + stringValue, e);
					throw new ConfigurationSettingException(TinCanInteractionsEnabledSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(TinCanInteractionsEnabledSettingId, setVal);
				writeableStore.Put(TinCanInteractionsEnabledSettingId, setVal);
			}
		}

		/// <summary>
		/// Same bool parse-and-wrap path. The setter validates before storing, like every other
		/// setter here.
		/// </summary>
		public virtual bool UseStatementTimestampInRegistrationUpdates {
			get {
				string stringValue = InternalGetSettingById(UseStatementTimestampInRegistrationUpdatesSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse UseStatementTimestampInRegistrationUpdates value: " + stringValue, e);
					throw new ConfigurationSettingException(UseStatementTimestampInRegistrationUpdatesSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(UseStatementTimestampInRegistrationUpdatesSettingId, setVal);
				writeableStore.Put(UseStatementTimestampInRegistrationUpdatesSettingId, setVal);
			}
		}

		/// <summary>
		/// The only int property in the file. int.Parse accepts " 42 " and returns 42, but "4.0"
		/// throws FormatException and "3000000000" throws OverflowException because it exceeds
		/// Int32.MaxValue (2147483647). Both failures are wrapped below in
		/// ConfigurationSettingException.
		/// </summary>
		public virtual int GeneratedKeyLength {
			get {
				string stringValue = InternalGetSettingById(GeneratedKeyLengthSettingId, true);
				try {
					return int.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse GeneratedKeyLength value: " + stringValue, e);
					throw new ConfigurationSettingException(GeneratedKeyLengthSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				// The int is turned into text with SerializeObject before ValidateSetting sees it,
				// so validation works on the string form, not on the number.
				string setVal = SerializeObject(value);
				ValidateSetting(GeneratedKeyLengthSettingId, setVal);
				writeableStore.Put(GeneratedKeyLengthSettingId, setVal);
			}
		}

		/// <summary>
		/// Bool view; a stored value such as "yes" fails bool.Parse and surfaces as
		/// ConfigurationSettingException instead of a false result.
		/// </summary>
		public virtual bool ValidateManifestsUsingXsd {
			get {
				string stringValue = InternalGetSettingById(ValidateManifestsUsingXsdSettingId, true);
				try {
					return bool.Parse(stringValue);
				}
				catch (Exception e) {
					Logger.Error("Could not parse ValidateManifestsUsingXsd value: " + stringValue, e);
					throw new ConfigurationSettingException(ValidateManifestsUsingXsdSettingId, stringValue,
						"The value is not valid", e);
				}
			}
			set {
				string setVal = SerializeObject(value);
				ValidateSetting(ValidateManifestsUsingXsdSettingId, setVal);
				writeableStore.Put(ValidateManifestsUsingXsdSettingId, setVal);
			}
		}
	}
}
