/*
 * Exposes a set of typed settings, each as a virtual read-write property over one string stored
 * under a setting id. Every getter fetches the raw string with InternalGetSettingById and converts
 * it with a parser chosen for its type: bool.Parse, int.Parse, a path, file-store, implementation,
 * delimited-list or enum helper, or no conversion for plain strings. On any exception the getter
 * logs the raw value and rethrows it wrapped in a ConfigurationSettingException that carries the
 * id. Every setter goes the other way: it serializes the value to a string, passes it to
 * ValidateSetting, and only then writes it to writeableStore with Put. No property keeps a cached
 * copy, so each read goes back to InternalGetSettingById and each write goes straight to the
 * store.
 */
using System;
using System.Configuration;

using log4net;


namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
	 public partial class GeneratedUpgradeConfigurationSettings: BaseConfigurationSettings
	 {
		/// <summary>
		/// Boolean setting stored as text. The getter accepts exactly what bool.Parse accepts, so
		/// "True", "false" or " TRUE " parse because case and surrounding whitespace are ignored,
		/// while "1", "yes" or an empty string do not.
		/// </summary>
		public virtual bool SSPEnabled
		{
			get
			{
				// Reads the raw string for this id on every access; every getter in this class
				// passes the second argument as true in the same way.
				string strVal = InternalGetSettingById(SSPEnabledSettingId, true);
				try {
						// bool.Parse throws FormatException for unrecognised text and
						// ArgumentNullException for null, and the catch below takes either.
						return bool.Parse(strVal);
				} catch (Exception e) {
					// The raw text is logged before wrapping so the stored value that failed is
					// visible in the log, e.g. "Could not parse SSPEnabled value: yes".
					Logger.Error("Could not parse SSPEnabled value: " + strVal, e);
					// Callers see a ConfigurationSettingException naming the setting id and the
					// bad value, with the parser's exception kept as the inner exception, rather
					// than a bare FormatException.
					throw new ConfigurationSettingException(SSPEnabledSettingId, strVal, "The value is not valid", e);
				}
			}
			// Writes follow a fixed order: serialize, validate, store.
			set
			{
				// SerializeObject turns the bool into the string form that the getter later hands
				// to bool.Parse.
				string strVal = SerializeObject(value);
				// Validation runs before the write, so if ValidateSetting throws, Put is never
				// reached and the stored value stays as it was.
				ValidateSetting(SSPEnabledSettingId, strVal);
				// Only after validation passes is the serialized string put into writeableStore,
				// under the same id the getter reads.
				writeableStore.Put(SSPEnabledSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting that follows the same read, parse, log-and-wrap pattern as the boolean
		/// ones, using int.Parse.
		/// </summary>
		public virtual int SSPSizeAllocation
		{
			get
			{
				// As in every getter here, a missing or null string is not defaulted; it goes
				// straight to the parser and fails there.
				string strVal = InternalGetSettingById(SSPSizeAllocationSettingId, true);
				try {
						// int.Parse uses the current culture and accepts surrounding whitespace
						// and a leading sign, so "512" gives 512 and " -3 " gives -3. "512MB"
						// throws FormatException, and "3000000000" throws OverflowException
						// because it exceeds Int32.MaxValue (2147483647).
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse SSPSizeAllocation value: " + strVal, e);
					throw new ConfigurationSettingException(SSPSizeAllocationSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(SSPSizeAllocationSettingId, strVal);
				writeableStore.Put(SSPSizeAllocationSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting read and written exactly like SSPSizeAllocation; any text int.Parse
		/// rejects surfaces as a ConfigurationSettingException for this id.
		/// </summary>
		public virtual int DefaultCommCommitFrequency
		{
			get
			{
				// The id passed here must match the one used in the setter below, or writes would
				// land where reads never look.
				string strVal = InternalGetSettingById(DefaultCommCommitFrequencySettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse DefaultCommCommitFrequency value: " + strVal, e);
					throw new ConfigurationSettingException(DefaultCommCommitFrequencySettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(DefaultCommCommitFrequencySettingId, strVal);
				writeableStore.Put(DefaultCommCommitFrequencySettingId, strVal);
			}
		}

		/// <summary>
		/// Plain string setting: the stored text is handed back with no conversion.
		/// </summary>
		public virtual string CyririoEngineUrl
		{
			get
			{
				string strVal = InternalGetSettingById(CyririoEngineUrlSettingId, true);
				try {
						// No parser runs, so whatever InternalGetSettingById returned, including
						// an empty string, reaches the caller unchanged.
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse CyririoEngineUrl value: " + strVal, e);
					throw new ConfigurationSettingException(CyririoEngineUrlSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(CyririoEngineUrlSettingId, strVal);
				writeableStore.Put(CyririoEngineUrlSettingId, strVal);
			}
		}

		/// <summary>
		/// Unconverted string setting; its setter still serializes and validates under its own id
		/// before storing.
		/// </summary>
		public virtual string CyririoEngineScriptsUrl
		{
			get
			{
				string strVal = InternalGetSettingById(CyririoEngineScriptsUrlSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse CyririoEngineScriptsUrl value: " + strVal, e);
					throw new ConfigurationSettingException(CyririoEngineScriptsUrlSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(CyririoEngineScriptsUrlSettingId, strVal);
				writeableStore.Put(CyririoEngineScriptsUrlSettingId, strVal);
			}
		}

		/// <summary>
		/// String setting whose stored text is passed through ParseWebPath before it is returned,
		/// so callers get that helper's result rather than the raw stored value.
		/// </summary>
		public virtual string WebPathToContentRoot
		{
			get
			{
				string strVal = InternalGetSettingById(WebPathToContentRootSettingId, true);
				try {
						// Any exception ParseWebPath raises is caught below, logged with the raw
						// text and rethrown as a ConfigurationSettingException for this id.
						return ParseWebPath(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse WebPathToContentRoot value: " + strVal, e);
					throw new ConfigurationSettingException(WebPathToContentRootSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				// The setter stores the value through SerializeObject, not through any reverse of
				// ParseWebPath, so what is written is the serialized form of the value given, and
				// a later read runs it through ParseWebPath again.
				string strVal = SerializeObject(value);
				ValidateSetting(WebPathToContentRootSettingId, strVal);
				writeableStore.Put(WebPathToContentRootSettingId, strVal);
			}
		}

		/// <summary>
		/// List setting: one stored string is turned into an array on read, and an array is
		/// flattened into one string on write.
		/// </summary>
		public virtual string[] WebPathToContentRootHistory
		{
			get
			{
				string strVal = InternalGetSettingById(WebPathToContentRootHistorySettingId, true);
				try {
						// ParseDelimitedWebPath splits the stored string into the array returned
						// to the caller; the delimiter and the handling of each item are that
						// helper's.
						return ParseDelimitedWebPath(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse WebPathToContentRootHistory value: " + strVal, e);
					throw new ConfigurationSettingException(WebPathToContentRootHistorySettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				// Arrays are written with SerializeAsDelimitedString instead of SerializeObject,
				// pairing with the delimited parser the getter uses.
				string strVal = SerializeAsDelimitedString(value);
				ValidateSetting(WebPathToContentRootHistorySettingId, strVal);
				writeableStore.Put(WebPathToContentRootHistorySettingId, strVal);
			}
		}

		/// <summary>
		/// String setting read through ParseImplementation; callers receive that helper's result,
		/// not the raw stored text.
		/// </summary>
		public virtual string ContentAuthCookieFactory
		{
			get
			{
				string strVal = InternalGetSettingById(ContentAuthCookieFactorySettingId, true);
				try {
						// If ParseImplementation throws on a value, the throw becomes a
						// ConfigurationSettingException for this id.
						return ParseImplementation(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse ContentAuthCookieFactory value: " + strVal, e);
					throw new ConfigurationSettingException(ContentAuthCookieFactorySettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(ContentAuthCookieFactorySettingId, strVal);
				writeableStore.Put(ContentAuthCookieFactorySettingId, strVal);
			}
		}

		/// <summary>
		/// Unconverted string setting, with the same shape as CyririoEngineUrl.
		/// </summary>
		public virtual string JavaScriptLoggerAccount
		{
			get
			{
				string strVal = InternalGetSettingById(JavaScriptLoggerAccountSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse JavaScriptLoggerAccount value: " + strVal, e);
					throw new ConfigurationSettingException(JavaScriptLoggerAccountSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(JavaScriptLoggerAccountSettingId, strVal);
				writeableStore.Put(JavaScriptLoggerAccountSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting with the same bool.Parse rules as SSPEnabled.
		/// </summary>
		public virtual bool UseCompressedJavascript
		{
			get
			{
				string strVal = InternalGetSettingById(UseCompressedJavascriptSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UseCompressedJavascript value: " + strVal, e);
					throw new ConfigurationSettingException(UseCompressedJavascriptSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UseCompressedJavascriptSettingId, strVal);
				writeableStore.Put(UseCompressedJavascriptSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting despite its name; the stored text must be a bool.Parse value such as
		/// "true" or "False".
		/// </summary>
		public virtual bool FuzzEngineVersion
		{
			get
			{
				string strVal = InternalGetSettingById(FuzzEngineVersionSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse FuzzEngineVersion value: " + strVal, e);
					throw new ConfigurationSettingException(FuzzEngineVersionSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(FuzzEngineVersionSettingId, strVal);
				writeableStore.Put(FuzzEngineVersionSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting in the UserCountReport group; each member of that group is read and
		/// stored independently under its own id.
		/// </summary>
		public virtual bool UserCountReportEnabled
		{
			get
			{
				string strVal = InternalGetSettingById(UserCountReportEnabledSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UserCountReportEnabled value: " + strVal, e);
					throw new ConfigurationSettingException(UserCountReportEnabledSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UserCountReportEnabledSettingId, strVal);
				writeableStore.Put(UserCountReportEnabledSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting. int.Parse sets no range beyond Int32, so 0 or a negative count parses
		/// successfully here, and any range rule can only come from ValidateSetting on write.
		/// </summary>
		public virtual int UserCountReportDaysBetweenReports
		{
			get
			{
				string strVal = InternalGetSettingById(UserCountReportDaysBetweenReportsSettingId, true);
				try {
						// For example, a stored "7" yields 7, while "7.5" throws FormatException
						// because int.Parse accepts no decimal point by default.
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UserCountReportDaysBetweenReports value: " + strVal, e);
					throw new ConfigurationSettingException(UserCountReportDaysBetweenReportsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UserCountReportDaysBetweenReportsSettingId, strVal);
				writeableStore.Put(UserCountReportDaysBetweenReportsSettingId, strVal);
			}
		}

		/// <summary>
		/// Unconverted string setting.
		/// </summary>
		public virtual string UserCountReportCustomerId
		{
			get
			{
				string strVal = InternalGetSettingById(UserCountReportCustomerIdSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse UserCountReportCustomerId value: " + strVal, e);
					throw new ConfigurationSettingException(UserCountReportCustomerIdSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UserCountReportCustomerIdSettingId, strVal);
				writeableStore.Put(UserCountReportCustomerIdSettingId, strVal);
			}
		}

		/// <summary>
		/// Unconverted string setting; no URL parsing happens here, so a malformed value is
		/// returned as stored.
		/// </summary>
		public virtual string UserCountReportTargetUrl
		{
			get
			{
				string strVal = InternalGetSettingById(UserCountReportTargetUrlSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse UserCountReportTargetUrl value: " + strVal, e);
					throw new ConfigurationSettingException(UserCountReportTargetUrlSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UserCountReportTargetUrlSettingId, strVal);
				writeableStore.Put(UserCountReportTargetUrlSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting limited only by Int32 at read time, so "2147483648" fails with
		/// OverflowException and is wrapped.
		/// </summary>
		public virtual int UserCountReportMaxOffsetMS
		{
			get
			{
				string strVal = InternalGetSettingById(UserCountReportMaxOffsetMSSettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UserCountReportMaxOffsetMS value: " + strVal, e);
					throw new ConfigurationSettingException(UserCountReportMaxOffsetMSSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UserCountReportMaxOffsetMSSettingId, strVal);
				writeableStore.Put(UserCountReportMaxOffsetMSSettingId, strVal);
			}
		}

		/// <summary>
		/// Held as plain text, not a DateTime: no date parsing occurs on read, so any string comes
		/// back unchanged.
		/// </summary>
		public virtual string UserCountReportContractPeriodEndDate
		{
			get
			{
				string strVal = InternalGetSettingById(UserCountReportContractPeriodEndDateSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse UserCountReportContractPeriodEndDate value: " + strVal, e);
					throw new ConfigurationSettingException(UserCountReportContractPeriodEndDateSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UserCountReportContractPeriodEndDateSettingId, strVal);
				writeableStore.Put(UserCountReportContractPeriodEndDateSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting parsed with int.Parse like the other UserCountReport counts.
		/// </summary>
		public virtual int UserCountReportLookBackDays
		{
			get
			{
				string strVal = InternalGetSettingById(UserCountReportLookBackDaysSettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UserCountReportLookBackDays value: " + strVal, e);
					throw new ConfigurationSettingException(UserCountReportLookBackDaysSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UserCountReportLookBackDaysSettingId, strVal);
				writeableStore.Put(UserCountReportLookBackDaysSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting. Zero and negatives pass int.Parse, so they reach callers unless
		/// ValidateSetting stopped them when they were written.
		/// </summary>
		public virtual int SimpleQueueRetryInitialDelaySeconds
		{
			get
			{
				string strVal = InternalGetSettingById(SimpleQueueRetryInitialDelaySecondsSettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse SimpleQueueRetryInitialDelaySeconds value: " + strVal, e);
					throw new ConfigurationSettingException(SimpleQueueRetryInitialDelaySecondsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(SimpleQueueRetryInitialDelaySecondsSettingId, strVal);
				writeableStore.Put(SimpleQueueRetryInitialDelaySecondsSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting parsed the same way.
		/// </summary>
		public virtual int SimpleQueueMaxTries
		{
			get
			{
				string strVal = InternalGetSettingById(SimpleQueueMaxTriesSettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse SimpleQueueMaxTries value: " + strVal, e);
					throw new ConfigurationSettingException(SimpleQueueMaxTriesSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(SimpleQueueMaxTriesSettingId, strVal);
				writeableStore.Put(SimpleQueueMaxTriesSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting parsed the same way; a blank stored value throws FormatException and is
		/// wrapped.
		/// </summary>
		public virtual int ApiPostbackProcessorMaxBatchSize
		{
			get
			{
				string strVal = InternalGetSettingById(ApiPostbackProcessorMaxBatchSizeSettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse ApiPostbackProcessorMaxBatchSize value: " + strVal, e);
					throw new ConfigurationSettingException(ApiPostbackProcessorMaxBatchSizeSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(ApiPostbackProcessorMaxBatchSizeSettingId, strVal);
				writeableStore.Put(ApiPostbackProcessorMaxBatchSizeSettingId, strVal);
			}
		}

		/// <summary>
		/// String setting whose stored text goes through ParseFileStore on read.
		/// </summary>
		public virtual string FilePathToContentRoot
		{
			get
			{
				string strVal = InternalGetSettingById(FilePathToContentRootSettingId, true);
				try {
						// The getter returns ParseFileStore's output, not the raw text;
						// FilePathToUploadedZippedPackage and PlayerDebugLogsStorageLocation use
						// the same helper.
						return ParseFileStore(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse FilePathToContentRoot value: " + strVal, e);
					throw new ConfigurationSettingException(FilePathToContentRootSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(FilePathToContentRootSettingId, strVal);
				writeableStore.Put(FilePathToContentRootSettingId, strVal);
			}
		}

		/// <summary>
		/// Read through ParseFileStore like FilePathToContentRoot, and written through
		/// SerializeObject.
		/// </summary>
		public virtual string FilePathToUploadedZippedPackage
		{
			get
			{
				string strVal = InternalGetSettingById(FilePathToUploadedZippedPackageSettingId, true);
				try {
						return ParseFileStore(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse FilePathToUploadedZippedPackage value: " + strVal, e);
					throw new ConfigurationSettingException(FilePathToUploadedZippedPackageSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(FilePathToUploadedZippedPackageSettingId, strVal);
				writeableStore.Put(FilePathToUploadedZippedPackageSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting with the usual bool.Parse rules.
		/// </summary>
		public virtual bool StorePlayerDebugLogsInFileStoreOnExit
		{
			get
			{
				string strVal = InternalGetSettingById(StorePlayerDebugLogsInFileStoreOnExitSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse StorePlayerDebugLogsInFileStoreOnExit value: " + strVal, e);
					throw new ConfigurationSettingException(StorePlayerDebugLogsInFileStoreOnExitSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(StorePlayerDebugLogsInFileStoreOnExitSettingId, strVal);
				writeableStore.Put(StorePlayerDebugLogsInFileStoreOnExitSettingId, strVal);
			}
		}

		/// <summary>
		/// String read through ParseFileStore; failures are logged and wrapped under this id.
		/// </summary>
		public virtual string PlayerDebugLogsStorageLocation
		{
			get
			{
				string strVal = InternalGetSettingById(PlayerDebugLogsStorageLocationSettingId, true);
				try {
						return ParseFileStore(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse PlayerDebugLogsStorageLocation value: " + strVal, e);
					throw new ConfigurationSettingException(PlayerDebugLogsStorageLocationSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(PlayerDebugLogsStorageLocationSettingId, strVal);
				writeableStore.Put(PlayerDebugLogsStorageLocationSettingId, strVal);
			}
		}

		/// <summary>
		/// Unconverted string setting.
		/// </summary>
		public virtual string RedirectOnExitUrl
		{
			get
			{
				string strVal = InternalGetSettingById(RedirectOnExitUrlSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse RedirectOnExitUrl value: " + strVal, e);
					throw new ConfigurationSettingException(RedirectOnExitUrlSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(RedirectOnExitUrlSettingId, strVal);
				writeableStore.Put(RedirectOnExitUrlSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting.
		/// </summary>
		public virtual bool UseModernPlayer
		{
			get
			{
				string strVal = InternalGetSettingById(UseModernPlayerSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UseModernPlayer value: " + strVal, e);
					throw new ConfigurationSettingException(UseModernPlayerSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UseModernPlayerSettingId, strVal);
				writeableStore.Put(UseModernPlayerSettingId, strVal);
			}
		}

		/// <summary>
		/// Unconverted string setting; an empty stored value comes back empty, because nothing here
		/// substitutes a default.
		/// </summary>
		public virtual string DefaultModernPlayerTheme
		{
			get
			{
				string strVal = InternalGetSettingById(DefaultModernPlayerThemeSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse DefaultModernPlayerTheme value: " + strVal, e);
					throw new ConfigurationSettingException(DefaultModernPlayerThemeSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(DefaultModernPlayerThemeSettingId, strVal);
				writeableStore.Put(DefaultModernPlayerThemeSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting. The getter's error log includes the raw stored text whatever this
		/// flag's value is.
		/// </summary>
		public virtual bool RedactLogs
		{
			get
			{
				string strVal = InternalGetSettingById(RedactLogsSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse RedactLogs value: " + strVal, e);
					throw new ConfigurationSettingException(RedactLogsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(RedactLogsSettingId, strVal);
				writeableStore.Put(RedactLogsSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer threshold parsed with int.Parse.
		/// </summary>
		public virtual int SQLDebugLogMinimumExecutionMS
		{
			get
			{
				string strVal = InternalGetSettingById(SQLDebugLogMinimumExecutionMSSettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse SQLDebugLogMinimumExecutionMS value: " + strVal, e);
					throw new ConfigurationSettingException(SQLDebugLogMinimumExecutionMSSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(SQLDebugLogMinimumExecutionMSSettingId, strVal);
				writeableStore.Put(SQLDebugLogMinimumExecutionMSSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting.
		/// </summary>
		public virtual bool SQLLogDBTotals
		{
			get
			{
				string strVal = InternalGetSettingById(SQLLogDBTotalsSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse SQLLogDBTotals value: " + strVal, e);
					throw new ConfigurationSettingException(SQLLogDBTotalsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(SQLLogDBTotalsSettingId, strVal);
				writeableStore.Put(SQLLogDBTotalsSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting.
		/// </summary>
		public virtual bool SQLDBTotalsHeader
		{
			get
			{
				string strVal = InternalGetSettingById(SQLDBTotalsHeaderSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse SQLDBTotalsHeader value: " + strVal, e);
					throw new ConfigurationSettingException(SQLDBTotalsHeaderSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(SQLDBTotalsHeaderSettingId, strVal);
				writeableStore.Put(SQLDBTotalsHeaderSettingId, strVal);
			}
		}

		/// <summary>
		/// List setting read with ParseDelimitedString rather than the web-path variant used by
		/// WebPathToContentRootHistory.
		/// </summary>
		public virtual string[] RedactedItems
		{
			get
			{
				string strVal = InternalGetSettingById(RedactedItemsSettingId, true);
				try {
						// ParseDelimitedString splits the stored string; RedactedItems,
						// UnRedactedColumns, RedactedTables and AllowedRequests all use this same
						// helper.
						return ParseDelimitedString(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse RedactedItems value: " + strVal, e);
					throw new ConfigurationSettingException(RedactedItemsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				// Written with SerializeAsDelimitedString, the counterpart of the parser in the
				// getter.
				string strVal = SerializeAsDelimitedString(value);
				ValidateSetting(RedactedItemsSettingId, strVal);
				writeableStore.Put(RedactedItemsSettingId, strVal);
			}
		}

		/// <summary>
		/// List setting using the same delimited read and write helpers as RedactedItems.
		/// </summary>
		public virtual string[] UnRedactedColumns
		{
			get
			{
				string strVal = InternalGetSettingById(UnRedactedColumnsSettingId, true);
				try {
						return ParseDelimitedString(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UnRedactedColumns value: " + strVal, e);
					throw new ConfigurationSettingException(UnRedactedColumnsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeAsDelimitedString(value);
				ValidateSetting(UnRedactedColumnsSettingId, strVal);
				writeableStore.Put(UnRedactedColumnsSettingId, strVal);
			}
		}

		/// <summary>
		/// List setting using the same helpers as RedactedItems.
		/// </summary>
		public virtual string[] RedactedTables
		{
			get
			{
				string strVal = InternalGetSettingById(RedactedTablesSettingId, true);
				try {
						return ParseDelimitedString(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse RedactedTables value: " + strVal, e);
					throw new ConfigurationSettingException(RedactedTablesSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeAsDelimitedString(value);
				ValidateSetting(RedactedTablesSettingId, strVal);
				writeableStore.Put(RedactedTablesSettingId, strVal);
			}
		}

		/// <summary>
		/// Kept as a single unconverted string rather than an array, unlike the list settings
		/// above, so any separators inside it are left for the caller to handle.
		/// </summary>
		public virtual string RTLCultureCodes
		{
			get
			{
				string strVal = InternalGetSettingById(RTLCultureCodesSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse RTLCultureCodes value: " + strVal, e);
					throw new ConfigurationSettingException(RTLCultureCodesSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(RTLCultureCodesSettingId, strVal);
				writeableStore.Put(RTLCultureCodesSettingId, strVal);
			}
		}

		/// <summary>
		/// Enum setting of type RegistrationInstanceIncrementTimingValue.
		/// </summary>
		public virtual RegistrationInstanceIncrementTimingValue WhenToRestartRegistration
		{
			get
			{
				string strVal = InternalGetSettingById(WhenToRestartRegistrationSettingId, true);
				try {
						// ParseEnum receives the enum both as the type parameter and as a Type
						// argument. Text it cannot map to a member is reported as a
						// ConfigurationSettingException for this id.
						return ParseEnum<RegistrationInstanceIncrementTimingValue>(strVal, typeof(RegistrationInstanceIncrementTimingValue));
				} catch (Exception e) {
					Logger.Error("Could not parse WhenToRestartRegistration value: " + strVal, e);
					throw new ConfigurationSettingException(WhenToRestartRegistrationSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				// The enum value is stored through SerializeObject, the same path the other scalar
				// settings use.
				string strVal = SerializeObject(value);
				ValidateSetting(WhenToRestartRegistrationSettingId, strVal);
				writeableStore.Put(WhenToRestartRegistrationSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting.
		/// </summary>
		public virtual bool AssignLatestVersionInsteadOfRestartRegistration
		{
			get
			{
				string strVal = InternalGetSettingById(AssignLatestVersionInsteadOfRestartRegistrationSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse AssignLatestVersionInsteadOfRestartRegistration value: " + strVal, e);
					throw new ConfigurationSettingException(AssignLatestVersionInsteadOfRestartRegistrationSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(AssignLatestVersionInsteadOfRestartRegistrationSettingId, strVal);
				writeableStore.Put(AssignLatestVersionInsteadOfRestartRegistrationSettingId, strVal);
			}
		}

		/// <summary>
		/// List setting read with ParseDelimitedString and written with SerializeAsDelimitedString.
		/// </summary>
		public virtual string[] AllowedRequests
		{
			get
			{
				string strVal = InternalGetSettingById(AllowedRequestsSettingId, true);
				try {
						return ParseDelimitedString(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse AllowedRequests value: " + strVal, e);
					throw new ConfigurationSettingException(AllowedRequestsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeAsDelimitedString(value);
				ValidateSetting(AllowedRequestsSettingId, strVal);
				writeableStore.Put(AllowedRequestsSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting.
		/// </summary>
		public virtual bool AiccSessionPerLaunch
		{
			get
			{
				string strVal = InternalGetSettingById(AiccSessionPerLaunchSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse AiccSessionPerLaunch value: " + strVal, e);
					throw new ConfigurationSettingException(AiccSessionPerLaunchSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(AiccSessionPerLaunchSettingId, strVal);
				writeableStore.Put(AiccSessionPerLaunchSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting parsed with int.Parse. It is paired by name with
		/// UpdateRunTimeDataLockWaitSeconds, but each is read and stored independently, so nothing
		/// here checks one against the other.
		/// </summary>
		public virtual int UpdateRunTimeDataLockExpireSeconds
		{
			get
			{
				string strVal = InternalGetSettingById(UpdateRunTimeDataLockExpireSecondsSettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UpdateRunTimeDataLockExpireSeconds value: " + strVal, e);
					throw new ConfigurationSettingException(UpdateRunTimeDataLockExpireSecondsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UpdateRunTimeDataLockExpireSecondsSettingId, strVal);
				writeableStore.Put(UpdateRunTimeDataLockExpireSecondsSettingId, strVal);
			}
		}

		/// <summary>
		/// Integer setting parsed the same way.
		/// </summary>
		public virtual int UpdateRunTimeDataLockWaitSeconds
		{
			get
			{
				string strVal = InternalGetSettingById(UpdateRunTimeDataLockWaitSecondsSettingId, true);
				try {
						return int.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse UpdateRunTimeDataLockWaitSeconds value: " + strVal, e);
					throw new ConfigurationSettingException(UpdateRunTimeDataLockWaitSecondsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(UpdateRunTimeDataLockWaitSecondsSettingId, strVal);
				writeableStore.Put(UpdateRunTimeDataLockWaitSecondsSettingId, strVal);
			}
		}

		/// <summary>
		/// Held as plain text; no Regex is constructed here, so an invalid pattern is not detected
		/// on read.
		/// </summary>
		public virtual string ManifestDirPathAcceptedRegex
		{
			get
			{
				string strVal = InternalGetSettingById(ManifestDirPathAcceptedRegexSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse ManifestDirPathAcceptedRegex value: " + strVal, e);
					throw new ConfigurationSettingException(ManifestDirPathAcceptedRegexSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(ManifestDirPathAcceptedRegexSettingId, strVal);
				writeableStore.Put(ManifestDirPathAcceptedRegexSettingId, strVal);
			}
		}

		/// <summary>
		/// Unconverted string setting.
		/// </summary>
		public virtual string Cmi5EntitlementKeyAlternate
		{
			get
			{
				string strVal = InternalGetSettingById(Cmi5EntitlementKeyAlternateSettingId, true);
				try {
						return strVal;
				} catch (Exception e) {
					Logger.Error("Could not parse Cmi5EntitlementKeyAlternate value: " + strVal, e);
					throw new ConfigurationSettingException(Cmi5EntitlementKeyAlternateSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(Cmi5EntitlementKeyAlternateSettingId, strVal);
				writeableStore.Put(Cmi5EntitlementKeyAlternateSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting.
		/// </summary>
		public virtual bool EnableRecordingMetrics
		{
			get
			{
				string strVal = InternalGetSettingById(EnableRecordingMetricsSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse EnableRecordingMetrics value: " + strVal, e);
					throw new ConfigurationSettingException(EnableRecordingMetricsSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(EnableRecordingMetricsSettingId, strVal);
				writeableStore.Put(EnableRecordingMetricsSettingId, strVal);
			}
		}

		/// <summary>
		/// Boolean setting. Like every property here it is virtual, so a subclass can override the
		/// read or the write.
		/// </summary>
		public virtual bool IsPackageVersioningEnabled
		{
			get
			{
				string strVal = InternalGetSettingById(IsPackageVersioningEnabledSettingId, true);
				try {
						return bool.Parse(strVal);
				} catch (Exception e) {
					Logger.Error("Could not parse IsPackageVersioningEnabled value: " + strVal, e);
					throw new ConfigurationSettingException(IsPackageVersioningEnabledSettingId, strVal, "The value is not valid", e);
				}
			}
			set
			{
				string strVal = SerializeObject(value);
				ValidateSetting(IsPackageVersioningEnabledSettingId, strVal);
				writeableStore.Put(IsPackageVersioningEnabledSettingId, strVal);
			}
		}
	 }
}
