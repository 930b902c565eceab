/*
 * Exposes configuration settings as typed, overridable, read-only properties on the partial
 * GeneratedConfigurationSettings class. Each getter fetches the raw string for its setting id
 * through InternalGetSettingById, passing true as the second argument. It then converts the string
 * with int.Parse, bool.Parse, ParseFileStore, ParseDelimitedString or ParseEnum, or returns it
 * unchanged. A conversion failure is logged with the id and raw text, then rethrown as
 * ConfigurationSettingException carrying the id, the raw value and the original exception. No
 * value is cached in these getters, so every property read repeats both the lookup and the
 * conversion.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
	public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
	{
		/// <summary>
		/// Integer setting following the common pattern: lookup, parse, and on a bad value log and
		/// wrap. No range check is made here, so "0" or "-3" come back as 0 and -3, and callers
		/// must cope with them.
		/// </summary>
		public virtual int UserCountReportDaysBetweenReports
		{
			get
			{
				// The lookup sits outside the try block. An exception thrown by
				// InternalGetSettingById therefore reaches the caller as is, without the log line
				// or the ConfigurationSettingException wrapper; only conversion errors are
				// wrapped.
				string value = InternalGetSettingById(UserCountReportDaysBetweenReportsSettingId, true);
				try
				{
					// int.Parse uses the default integer style and the current culture. " 7 "
					// gives 7 because surrounding whitespace is allowed. "7.5", "seven" or an
					// empty string raise FormatException, "3000000000" raises OverflowException
					// and null raises ArgumentNullException, and each of these is caught below.
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					// The error is logged before the throw, so the setting id and offending raw
					// text are recorded even if a caller later catches and ignores the exception.
					Logger.Error("Could not parse " + UserCountReportDaysBetweenReportsSettingId + " value: " + value, exception);
					// The caught exception is passed as the inner exception, so handlers can still
					// see whether a FormatException, an OverflowException or another failure
					// caused the rejection.
					throw new ConfigurationSettingException(UserCountReportDaysBetweenReportsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// String settings are handed back exactly as looked up, with no trimming or validation, so
		/// whatever the lookup returns, empty or null included, passes straight through to the
		/// caller.
		/// </summary>
		public virtual string UserCountReportCustomerId
		{
			get
			{
				string value = InternalGetSettingById(UserCountReportCustomerIdSettingId, true);
				try
				{
					return value;
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UserCountReportCustomerIdSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UserCountReportCustomerIdSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Returned as raw text without checking that it is a well-formed URL; a caller that builds
		/// a Uri from it gets any format error at that point rather than as a
		/// ConfigurationSettingException.
		/// </summary>
		public virtual string UserCountReportTargetUrl
		{
			get
			{
				string value = InternalGetSettingById(UserCountReportTargetUrlSettingId, true);
				try
				{
					return value;
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UserCountReportTargetUrlSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UserCountReportTargetUrlSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Parsed like the other integers: "2500" returns 2500, with no upper or lower bound
		/// applied.
		/// </summary>
		public virtual int UserCountReportMaxOffsetMS
		{
			get
			{
				string value = InternalGetSettingById(UserCountReportMaxOffsetMSSettingId, true);
				try
				{
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UserCountReportMaxOffsetMSSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UserCountReportMaxOffsetMSSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// The value is returned as an unparsed string, so turning it into a date, and choosing the
		/// format and culture for that, is left to the caller.
		/// </summary>
		public virtual string UserCountReportContractPeriodEndDate
		{
			get
			{
				string value = InternalGetSettingById(UserCountReportContractPeriodEndDateSettingId, true);
				try
				{
					return value;
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UserCountReportContractPeriodEndDateSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UserCountReportContractPeriodEndDateSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Integer setting: "30" yields 30, and a negative value such as "-30" is accepted by
		/// int.Parse and returned unchanged.
		/// </summary>
		public virtual int UserCountReportLookBackDays
		{
			get
			{
				string value = InternalGetSettingById(UserCountReportLookBackDaysSettingId, true);
				try
				{
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UserCountReportLookBackDaysSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UserCountReportLookBackDaysSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// No caching happens in this getter; whether a changed stored value shows up on the next
		/// read depends only on InternalGetSettingById.
		/// </summary>
		public virtual int SimpleQueueRetryInitialDelaySeconds
		{
			get
			{
				string value = InternalGetSettingById(SimpleQueueRetryInitialDelaySecondsSettingId, true);
				try
				{
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + SimpleQueueRetryInitialDelaySecondsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(SimpleQueueRetryInitialDelaySecondsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// "0" parses successfully to 0 and is returned; this getter does not reject zero or
		/// negative counts.
		/// </summary>
		public virtual int SimpleQueueMaxTries
		{
			get
			{
				string value = InternalGetSettingById(SimpleQueueMaxTriesSettingId, true);
				try
				{
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + SimpleQueueMaxTriesSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(SimpleQueueMaxTriesSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Integer setting with the same parse and wrap behaviour; an empty stored value fails with
		/// FormatException rather than falling back to a default.
		/// </summary>
		public virtual int ApiPostbackProcessorMaxBatchSize
		{
			get
			{
				string value = InternalGetSettingById(ApiPostbackProcessorMaxBatchSizeSettingId, true);
				try
				{
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + ApiPostbackProcessorMaxBatchSizeSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(ApiPostbackProcessorMaxBatchSizeSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Conversion is delegated to ParseFileStore. Whatever that method throws for the stored
		/// text is caught and wrapped like a parse error, with the unconverted text kept in the
		/// exception.
		/// </summary>
		public virtual string FilePathToContentRoot
		{
			get
			{
				string value = InternalGetSettingById(FilePathToContentRootSettingId, true);
				try
				{
					return ParseFileStore(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + FilePathToContentRootSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(FilePathToContentRootSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Uses the same ParseFileStore conversion as FilePathToContentRoot, but the two settings
		/// are read independently, each with its own lookup and conversion.
		/// </summary>
		public virtual string FilePathToUploadedZippedPackage
		{
			get
			{
				string value = InternalGetSettingById(FilePathToUploadedZippedPackageSettingId, true);
				try
				{
					return ParseFileStore(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + FilePathToUploadedZippedPackageSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(FilePathToUploadedZippedPackageSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean setting following the common pattern.
		/// </summary>
		public virtual bool StorePlayerDebugLogsInFileStoreOnExit
		{
			get
			{
				string value = InternalGetSettingById(StorePlayerDebugLogsInFileStoreOnExitSettingId, true);
				try
				{
					// bool.Parse compares case-insensitively against "True" and "False", so "true"
					// or "FALSE" work. "1", "yes" or an empty string raise FormatException and end
					// in ConfigurationSettingException.
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + StorePlayerDebugLogsInFileStoreOnExitSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(StorePlayerDebugLogsInFileStoreOnExitSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// The stored location goes through ParseFileStore, the same conversion used for the two
		/// file path settings above.
		/// </summary>
		public virtual string PlayerDebugLogsStorageLocation
		{
			get
			{
				string value = InternalGetSettingById(PlayerDebugLogsStorageLocationSettingId, true);
				try
				{
					return ParseFileStore(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + PlayerDebugLogsStorageLocationSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(PlayerDebugLogsStorageLocationSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Raw string returned; an empty stored value comes back as an empty string, not as an
		/// error.
		/// </summary>
		public virtual string RedirectOnExitUrl
		{
			get
			{
				string value = InternalGetSettingById(RedirectOnExitUrlSettingId, true);
				try
				{
					return value;
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + RedirectOnExitUrlSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(RedirectOnExitUrlSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean flag: any text other than a case-insensitive true or false throws rather than
		/// being treated as false.
		/// </summary>
		public virtual bool UseModernPlayer
		{
			get
			{
				string value = InternalGetSettingById(UseModernPlayerSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UseModernPlayerSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UseModernPlayerSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Returned verbatim; nothing here checks the text against any list of known values.
		/// </summary>
		public virtual string DefaultModernPlayerTheme
		{
			get
			{
				string value = InternalGetSettingById(DefaultModernPlayerThemeSettingId, true);
				try
				{
					return value;
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + DefaultModernPlayerThemeSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(DefaultModernPlayerThemeSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean flag parsed with bool.Parse; an unreadable value stops the read with
		/// ConfigurationSettingException instead of picking either state.
		/// </summary>
		public virtual bool RedactLogs
		{
			get
			{
				string value = InternalGetSettingById(RedactLogsSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + RedactLogsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(RedactLogsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Integer setting: "0" parses to 0 and "-1" to -1, and both are returned as is.
		/// </summary>
		public virtual int SQLDebugLogMinimumExecutionMS
		{
			get
			{
				string value = InternalGetSettingById(SQLDebugLogMinimumExecutionMSSettingId, true);
				try
				{
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + SQLDebugLogMinimumExecutionMSSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(SQLDebugLogMinimumExecutionMSSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean flag with the same strict true/false parsing as the others.
		/// </summary>
		public virtual bool SQLLogDBTotals
		{
			get
			{
				string value = InternalGetSettingById(SQLLogDBTotalsSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + SQLLogDBTotalsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(SQLLogDBTotalsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Read separately from SQLLogDBTotals; the two flags are never compared or combined in
		/// this getter.
		/// </summary>
		public virtual bool SQLDBTotalsHeader
		{
			get
			{
				string value = InternalGetSettingById(SQLDBTotalsHeaderSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + SQLDBTotalsHeaderSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(SQLDBTotalsHeaderSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// ParseDelimitedString splits the stored text into an array. The delimiter and the
		/// handling of blank entries are decided there, and each read returns the array produced by
		/// that call.
		/// </summary>
		public virtual string[] RedactedItems
		{
			get
			{
				string value = InternalGetSettingById(RedactedItemsSettingId, true);
				try
				{
					return ParseDelimitedString(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + RedactedItemsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(RedactedItemsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Same delimited-string conversion as RedactedItems, applied to its own setting id.
		/// </summary>
		public virtual string[] UnRedactedColumns
		{
			get
			{
				string value = InternalGetSettingById(UnRedactedColumnsSettingId, true);
				try
				{
					return ParseDelimitedString(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UnRedactedColumnsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UnRedactedColumnsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Array-valued setting converted by ParseDelimitedString; a failure inside it is wrapped
		/// with this setting's id.
		/// </summary>
		public virtual string[] RedactedTables
		{
			get
			{
				string value = InternalGetSettingById(RedactedTablesSettingId, true);
				try
				{
					return ParseDelimitedString(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + RedactedTablesSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(RedactedTablesSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Returned as one unsplit string, unlike the array-valued settings above that go through
		/// ParseDelimitedString; splitting it is up to callers.
		/// </summary>
		public virtual string RTLCultureCodes
		{
			get
			{
				string value = InternalGetSettingById(RTLCultureCodesSettingId, true);
				try
				{
					return value;
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + RTLCultureCodesSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(RTLCultureCodesSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Enum-valued setting; the stored text must map to a
		/// RegistrationInstanceIncrementTimingValue member through ParseEnum.
		/// </summary>
		public virtual RegistrationInstanceIncrementTimingValue WhenToRestartRegistration
		{
			get
			{
				string value = InternalGetSettingById(WhenToRestartRegistrationSettingId, true);
				try
				{
					// ParseEnum receives the target enum both as the type argument and as a Type
					// object. Any exception it raises for text it cannot map is wrapped like other
					// parse failures.
					return ParseEnum<RegistrationInstanceIncrementTimingValue>(value, typeof(RegistrationInstanceIncrementTimingValue));
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + WhenToRestartRegistrationSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(WhenToRestartRegistrationSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean flag read without reference to WhenToRestartRegistration; any link between the
		/// two settings is handled elsewhere.
		/// </summary>
		public virtual bool AssignLatestVersionInsteadOfRestartRegistration
		{
			get
			{
				string value = InternalGetSettingById(AssignLatestVersionInsteadOfRestartRegistrationSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + AssignLatestVersionInsteadOfRestartRegistrationSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(AssignLatestVersionInsteadOfRestartRegistrationSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Array-valued setting produced by ParseDelimitedString, with the same wrap-on-failure
		/// behaviour as the redaction lists.
		/// </summary>
		public virtual string[] AllowedRequests
		{
			get
			{
				string value = InternalGetSettingById(AllowedRequestsSettingId, true);
				try
				{
					return ParseDelimitedString(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + AllowedRequestsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(AllowedRequestsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean flag parsed strictly; "True" and "false" are accepted, while "on" or "0" are
		/// rejected.
		/// </summary>
		public virtual bool AiccSessionPerLaunch
		{
			get
			{
				string value = InternalGetSettingById(AiccSessionPerLaunchSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + AiccSessionPerLaunchSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(AiccSessionPerLaunchSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Integer setting; its value is not checked against UpdateRunTimeDataLockWaitSeconds or
		/// any other setting here.
		/// </summary>
		public virtual int UpdateRunTimeDataLockExpireSeconds
		{
			get
			{
				string value = InternalGetSettingById(UpdateRunTimeDataLockExpireSecondsSettingId, true);
				try
				{
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UpdateRunTimeDataLockExpireSecondsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UpdateRunTimeDataLockExpireSecondsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Integer setting parsed independently of UpdateRunTimeDataLockExpireSeconds; a value such
		/// as "10" returns 10.
		/// </summary>
		public virtual int UpdateRunTimeDataLockWaitSeconds
		{
			get
			{
				string value = InternalGetSettingById(UpdateRunTimeDataLockWaitSecondsSettingId, true);
				try
				{
					return int.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + UpdateRunTimeDataLockWaitSecondsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(UpdateRunTimeDataLockWaitSecondsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Kept as pattern text and not compiled here, so an invalid regular expression surfaces
		/// only where a caller builds a Regex from it, not as a ConfigurationSettingException.
		/// </summary>
		public virtual string ManifestDirPathAcceptedRegex
		{
			get
			{
				string value = InternalGetSettingById(ManifestDirPathAcceptedRegexSettingId, true);
				try
				{
					return value;
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + ManifestDirPathAcceptedRegexSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(ManifestDirPathAcceptedRegexSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Returned verbatim, with no format or length check in this getter.
		/// </summary>
		public virtual string Cmi5EntitlementKeyAlternate
		{
			get
			{
				string value = InternalGetSettingById(Cmi5EntitlementKeyAlternateSettingId, true);
				try
				{
					return value;
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + Cmi5EntitlementKeyAlternateSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(Cmi5EntitlementKeyAlternateSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean flag with strict true/false parsing.
		/// </summary>
		public virtual bool EnableRecordingMetrics
		{
			get
			{
				string value = InternalGetSettingById(EnableRecordingMetricsSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + EnableRecordingMetricsSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(EnableRecordingMetricsSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean flag; re-read and re-parsed on each access like every other property here.
		/// </summary>
		public virtual bool IsPackageVersioningEnabled
		{
			get
			{
				string value = InternalGetSettingById(IsPackageVersioningEnabledSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + IsPackageVersioningEnabledSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(IsPackageVersioningEnabledSettingId, value, "The value is not valid", exception);
				}
			}
		}

		/// <summary>
		/// Boolean flag; an empty stored value throws through bool.Parse rather than defaulting to
		/// false.
		/// </summary>
		public virtual bool CreateRegistrationIfNeeded
		{
			get
			{
				string value = InternalGetSettingById(CreateRegistrationIfNeededSettingId, true);
				try
				{
					return bool.Parse(value);
				}
				catch (System.Exception exception)
				{
					Logger.Error("Could not parse " + CreateRegistrationIfNeededSettingId + " value: " + value, exception);
					throw new ConfigurationSettingException(CreateRegistrationIfNeededSettingId, value, "The value is not valid", exception);
				}
			}
		}
	}
}
