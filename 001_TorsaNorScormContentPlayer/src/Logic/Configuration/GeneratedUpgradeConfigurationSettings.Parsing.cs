/*
 * Converts the raw text of one named configuration setting into a typed value and returns it boxed
 * as object. A single static switch chooses the conversion by setting id. The text may be returned
 * as is, handed to a framework parser such as Boolean.Parse, Int32.Parse or Int64.Parse, or passed
 * to a base-class helper or a type-specific parse routine. Every branch uses the same try/catch: a
 * failure is logged at debug level and rethrown as the exception built by
 * BuildInvalidValueException, with the original error as its cause. An unmatched id raises
 * ArgumentException, and the method keeps no state between calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings {

        /// <summary>
        /// The runtime type of the returned object depends on the id: a string, a boxed bool, int
        /// or long, or whatever a helper returns. Callers must cast or unbox to that exact type.
        /// For example, a long from Int64.Parse unboxed as int throws InvalidCastException.
        /// Passthrough branches return a null stringValue unchanged, while Boolean.Parse and
        /// Int32.Parse throw ArgumentNullException on null, which the branch then rewraps.
        /// </summary>
        public static object ParseSetting(string id, string stringValue) {

            // C# compares string switch labels with ordinal, case-sensitive equality, so an id
            // that differs only in letter case falls through to default. Every label must be a
            // compile-time constant, and two labels with the same value will not compile. A new
            // setting therefore needs a distinct constant as well as a branch here.
            switch (id) {

                // Passthrough branch: the text comes back exactly as read. There is no trimming or
                // validation, so an empty or all-space value is returned unchanged and null stays
                // null.
                case SourceDataPersistenceEngineSettingId:
                    // Every branch repeats this try shape so that any conversion failure reaches
                    // one uniform catch directly below it.
                    try {
                        // Returning the parameter itself means the caller receives the same string
                        // instance it passed in.
                        return stringValue;
                    } catch (Exception e) {
                        // Logs the id and the raw text at debug level before rethrowing, so the
                        // failing setting can be found in the log even if the caller only reports
                        // the wrapped exception.
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        // BuildInvalidValueException returns an exception object, and that object
                        // is thrown here. The caught error e is passed to it together with the id,
                        // the raw text and the literal parameter name "stringValue".
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned untouched, so an empty string and null are indistinguishable from any
                // other value at this point.
                case SourceSystemDatabaseConnectionStringSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same passthrough as the source system connection string above. Any text,
                // including a blank one, is accepted here.
                case SourceTenantDatabaseConnectionStringSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned verbatim with its original letter case, since no normalisation happens
                // in this branch.
                case SourceDatabaseSchemaSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // The name is kept as plain text. Nothing here checks that it refers to anything
                // loadable, so a misspelling passes through.
                case SourceDataHelperAssemblyNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough like the assembly name before it. The two values arrive separately,
                // each exactly as read.
                case SourceDataHelperClassNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Target-side counterpart of the source persistence engine setting, handled
                // identically: the raw string is returned.
                case TargetDataPersistenceEngineSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Plain passthrough. The text is not inspected or split here, whatever its format.
                case TargetSystemDatabaseConnectionStringSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Handled exactly like the target system connection string: no conversion, and
                // null stays null.
                case TargetTenantDatabaseConnectionStringSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned unchanged, with the same handling as the source schema branch.
                case TargetDatabaseSchemaSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Kept as raw text, mirroring the source-side assembly name branch.
                case TargetDataHelperAssemblyNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw passthrough, paired with the target assembly name above.
                case TargetDataHelperClassNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as a string even if the text looks numeric, so "0" stays the string "0"
                // and is not converted to an int.
                case TargetTenantSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // A query text is returned whole. Embedded line breaks or semicolons are kept
                // exactly as they appear.
                case PackageToTenantQuerySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delegates to the base helper ParsePositiveInteger and returns its result
                // unchanged. Anything that helper throws is caught below and becomes the inner
                // exception of the rethrown error.
                case TenantIdCacheSizeSettingId:
                    try {
                        // Nothing else in this branch can fail, so any exception logged below
                        // originates in ParsePositiveInteger.
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as text, not parsed as a number, so leading zeros or spaces survive.
                case ZeroTenantOverrideSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse accepts only "true" or "false", ignoring letter case and
                // surrounding whitespace. " TRUE " yields true, while "1" or "yes" throws
                // FormatException and is rewrapped below.
                case UpgradeSystemTablesSettingId:
                    try {
                        // The bool is boxed into the object return value, so callers must unbox it
                        // as bool.
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same parser as the previous branch. An empty string throws FormatException and
                // null throws ArgumentNullException; both end in the invalid-value exception.
                case UpgradeTenantTablesSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Uses ParsePositiveInteger, the same helper as the tenant id cache size branch.
                // The returned object is whatever that helper produces.
                case BatchSizeSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseStringPositiveIntMapping turns the single text value into a mapping object.
                // Its result type, not a string, is what callers receive.
                case BatchSizeOverridesSettingId:
                    try {
                        // Whatever the mapping helper rejects surfaces here as an exception and is
                        // wrapped with this setting's id.
                        return BaseConfigurationSettings.ParseStringPositiveIntMapping(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Positive-integer helper again. The raw text, not the parsed number, is what
                // appears in the debug log on failure.
                case MaxProcessingQueueSizeSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Parsed with the same mapping helper as the batch size overrides, so both
                // settings share one text format.
                case ThreadCountOverridesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseStringPositiveIntMapping(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Goes through ParsePositiveInteger, like the thread count branches that follow.
                case ThreadCountMultiplierSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger result returned as is. The raw text is logged only when
                // parsing fails.
                case DatabaseReadThreadsSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same positive-integer parsing as the read threads branch just above.
                case ProcessingThreadsSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same helper as the other thread settings, so any input rule it applies holds for
                // all of them alike.
                case DatabaseWriteThreadsSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Last of the thread-count group, and parsed the same way as the rest of it.
                case FilesystemThreadsSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse: "False" and "false" both yield false, but "0" or "no" fail and
                // are wrapped as invalid values.
                case OnlineIndexingSupportedSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseNullableDateTime decides how the text becomes a date or a null result. The
                // branch returns the helper's value without further checks.
                case RowCopyStartAfterSettingId:
                    try {
                        // Any exception from the date helper, for instance on text it cannot read
                        // as a date, goes to the shared catch.
                        return BaseConfigurationSettings.ParseNullableDateTime(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough; the value is returned as read. Like every branch, a failure would
                // log the raw text in the debug message.
                case AwsSecretKeySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw string returned, paired with the previous key setting and handled the same
                // way.
                case AwsSecretIdSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as plain text. No bucket-name rules are checked in this branch.
                case S3BucketNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // The region name is returned untouched; mapping it to a region object, if done at
                // all, happens elsewhere.
                case S3RegionNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse with the usual rules: "  true" is accepted after trimming, while
                // "enabled" throws FormatException.
                case FailOnMissingXapiStatementsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard Boolean.Parse branch. A null value throws ArgumentNullException, which
                // is caught and rewrapped.
                case CleanUpFileStoreSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Only "true" or "false", in any letter case, succeed here. "T" alone fails.
                case SkipXapiSandboxesSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse: "FALSE" parses to false, and a trailing word such as "false;"
                // makes it throw.
                case DropObsoleteTablesSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as the raw string, with empty text allowed at this level.
                case CustomTargetSchemaSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Parsed with Boolean.Parse. The returned object is a boxed bool.
                case DropExternalForeignKeysSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseDelimitedString converts the text into its delimited-list form. The list
                // object, not the original string, is returned.
                case ExternalPackageKeyColumnsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same delimited parsing as the package key columns branch directly above.
                case ExternalRegistrationKeyColumnsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited-string helper. Its output is returned as the object value without
                // further filtering.
                case ExtraPackageColumnsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Mirrors the extra package columns branch, with the same helper and the same
                // error wrapping.
                case ExtraRegistrationColumnsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse: "True" works and "Y" throws FormatException, which becomes the
                // invalid-value exception.
                case HaltOnSchemaValidationErrorsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard bool branch. Whitespace around the word is tolerated; other characters
                // are not.
                case IncludeApiIntegrationSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse with identical handling to the two branches above.
                case ValidateIntegrationColumnsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Query text returned exactly as configured, and not split on any delimiter.
                case IntegrationToApiRegistrationIdQuerySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough, matching the registration-id query branch before it.
                case IntegrationToApiCourseIdQuerySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as one string, like the other query settings in this group.
                case RegistrationToApiLearnerQuerySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse: an empty value throws FormatException rather than defaulting to
                // false.
                case DropXapiTablesSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same bool parsing; "false " with trailing space still yields false.
                case DropLaunchHistorySettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch; "no" is not accepted and is reported through the
                // invalid-value exception.
                case SkipXapiFileStoreMigrationsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Parsed into a delimited list by ParseDelimitedString, so the caller receives the
                // helper's list form, not the raw text.
                case SkippedPhasesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse with the usual case-insensitive "true"/"false" rule.
                case MigrateLwsPostbackConfigSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum takes the enum both as its type argument and as a Type object. If the
                // enum type is changed, both occurrences must change together.
                case DeduplicateExternalKeysModeSettingId:
                    try {
                        // Which spellings are accepted is decided inside ParseEnum for
                        // DeduplicateExternalKeyMode; any rejection it throws is caught below.
                        return BaseConfigurationSettings.ParseEnum<DeduplicateExternalKeyMode>(stringValue, typeof(DeduplicateExternalKeyMode));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger again. The helper's value is boxed and returned unchanged.
                case MaxCasualtiesPerDuplicateSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // The query is kept verbatim as a string.
                case ScormPackageDeduplicationQuerySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough, the registration counterpart of the package deduplication query.
                case ScormRegistrationDeduplicationQuerySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // The index definition is parsed as a delimited string, unlike the query settings
                // above, which stay raw text.
                case ScormPackageDeduplicationIndexSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same delimited parsing as the package deduplication index.
                case ScormRegistrationDeduplicationIndexSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse: "TRUE" yields true, and "on" throws FormatException.
                case AsynchronousEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch with the standard failure path: log at debug level, then throw the
                // built exception.
                case SkipRowCountAuditSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse; null input yields ArgumentNullException, which is wrapped with
                // this id.
                case IgnoreRowCountAuditSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseProportion is called with false as its second argument. The value it
                // returns is passed back as the object result.
                case OrphanRowThresholdSettingId:
                    try {
                        // The meaning of the false flag is defined by ParseProportion; this branch
                        // only forwards it.
                        return BaseConfigurationSettings.ParseProportion(stringValue, false);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as the raw string, so a relative or absolute path text is kept exactly
                // as written.
                case UpgradeDefinitionFileSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse with standard handling.
                case OnlineModeSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch; " false" parses to false after whitespace trimming.
                case LimitRowsByStartTimeSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse: accepts only the two words, so "0" fails here as it does in every
                // bool branch.
                case AllowUnrecognizedSettingsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Uses ParseNonNegativeInteger, a different helper from the ParsePositiveInteger
                // calls above. The two helpers are not interchangeable when editing.
                case SaveProgressIntervalSecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard Boolean.Parse branch.
                case SkipPreTransformationRowCountSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse: "true" or "True" give true, and anything else besides "false" in
                // any letter case throws.
                case SkipOrphanRowCleanupSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch with the same wrapping of parse failures.
                case UpsertUsingExternalKeysSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // A tag string returned as is, spaces included.
                case ProgressTagSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Parsed into a delimited list of table names by ParseDelimitedString.
                case CtasTablesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse, handled like every other flag in this method.
                case LwsEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Kept as a raw string; nothing here loads or checks the named assembly.
                case LogicIntegrationAssemblyNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough, paired with the assembly name above.
                case LogicIntegrationClassNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse; "yes" throws FormatException and is rewrapped.
                case XapiEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Goes through ParseMergedJson rather than a plain parser, so the returned object
                // is whatever that helper builds from the JSON text.
                case XapiRewriteStatementModifierSettingId:
                    try {
                        // Declared as a typed local so the null argument has the
                        // List<SettingValueInfo> type. No SettingValueInfo entries are supplied
                        // from this branch.
                        List<SettingValueInfo> settingValueInfos = null;
                        // Any error ParseMergedJson raises while reading the text, such as
                        // malformed JSON, is caught and wrapped below.
                        return BaseConfigurationSettings.ParseMergedJson(stringValue, settingValueInfos);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as plain text.
                case XapiRewriteStatementSchemeIdSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Class name kept as a string; instantiation, if any, happens outside this method.
                case XapiFacilitiesFactoryClassNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough paired with the factory class name.
                case XapiFacilitiesFactoryAssemblyNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseNonNegativeInteger result returned. This is a different helper from the
                // positive-integer one used by the batch sizes.
                case XapiMaxRequestSizeInBytesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Builds a Flags<ObjectKeyRepairTypes> from the text. The generic argument and the
                // typeof argument name the same enum and must stay in step.
                case XapiObjectStoreRepairsSettingId:
                    try {
                        // Any exception thrown by the Flags constructor is caught by this branch's
                        // catch and rewrapped with the id.
                        return new Flags<ObjectKeyRepairTypes>(stringValue, typeof(ObjectKeyRepairTypes));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard Boolean.Parse branch.
                case XapiEnablePublicEndpointSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse accepts an optional sign and surrounding whitespace. "3600" yields
                // 3600, "-1" yields -1, and "1,000" or "1.5" throw FormatException.
                case XapiLaunchTokenLifeInSecondsSettingId:
                    try {
                        // Unlike the branches that call the positive or non-negative helpers,
                        // plain Int32.Parse lets zero and negative numbers through.
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse: "2147483648" exceeds Int32.MaxValue and throws OverflowException,
                // which is caught and wrapped like any format error.
                case XapiLaunchTokenUpdateLifeInSecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // This interval uses ParsePositiveInteger, whereas the two token lifetimes above
                // use plain Int32.Parse.
                case XapiLaunchTokenCleanupIntervalInSecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case UsePlayerForTinCanLaunchesSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // A URL kept as a raw string. Unlike the dispatch base URL settings further down,
                // it is not passed to ParseAbsoluteHttpUri.
                case SystemHomepageUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseFileStore turns the text into its file-store object; this branch returns
                // that object.
                case XapiFilesPathSettingId:
                    try {
                        // Failures inside ParseFileStore are wrapped with this id, so path errors
                        // name the setting.
                        return BaseConfigurationSettings.ParseFileStore(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same file-store parsing as the files path above.
                case XapiLargeDocumentsPathSettingId:
                    try {
                        return BaseConfigurationSettings.ParseFileStore(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Third file-store setting in this group, parsed identically.
                case XapiLargeAttachmentsPathSettingId:
                    try {
                        return BaseConfigurationSettings.ParseFileStore(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Account text returned as is.
                case TinCanRootAccountSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case HashContentFilesForActivityIdSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Builds Flags<XapiValidation> from the text, with the same need to keep the
                // generic and typeof arguments in step as the repair-types flags.
                case XapiValidationsSettingId:
                    try {
                        return new Flags<XapiValidation>(stringValue, typeof(XapiValidation));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseDelimitedString returns the list form of the parameter names.
                case XapiPostProcessContextParametersSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch; only "true"/"false" in any letter case are accepted.
                case EnableExistingActivityIdParserWarningsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer helper, like the request size setting above.
                case XapiMaxSizeForDatabaseInBytesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Prefix text returned unchanged, with no slash normalisation here.
                case xAPIUrlPrefixSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough URL string.
                case xAPIUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse: " 500 " yields 500, and "500MB" throws FormatException.
                case LrsAuthCallbackMaxCacheSizeSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as a raw string.
                case LrsAuthCallbackUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; zero and negatives are not rejected here. "0" returns boxed 0.
                case LrsAuthCacheSecondsSuccessSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same Int32.Parse handling as the success-cache seconds above.
                case LrsAuthCacheSecondsFailureSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Account definitions are parsed by ConfiguredAccount.ParseAccounts against a
                // fixed list of permission names, with a fallback permission.
                case XapiBasicAccountsSettingId:
                    try {
                        // The four permission names allowed for these accounts. ParseAccounts
                        // receives them as the accepted set.
                        var validPermissions = new[] {
                            "user",
                            "root",
                            "read-only",
                            "write-only"
                        };

                        // The default permission passed to ParseAccounts; it is one of the four
                        // valid names listed above.
                        var defaultPermissions = "read-only";
                        // Whatever ParseAccounts throws for an account it rejects is caught below
                        // and reported under this id.
                        return ConfiguredAccount.ParseAccounts(stringValue, validPermissions, defaultPermissions);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // A delimiter returned as a string, so a multi-character value is kept whole.
                case ApiAlternateIdDelimiterSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw passthrough.
                case ApiRootSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned untouched; blank text is allowed at this level.
                case NancyConsolePasswordSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // URL kept as plain text.
                case ApiImportResultsPostBackUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "-5" is accepted and returned as -5.
                case ApiPostbackProcessorSleepSecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse: "2147483647" is the largest value that parses, and one more
                // overflows.
                case ApiResultLimitSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same integer parsing as the result limit above.
                case ApiResultLimitSinceNotSpecifiedSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ApiDoNotCheckAuthenticationSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch; "True" yields true.
                case ApiEnableV1SettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same as the V1 flag: Boolean.Parse with standard failure wrapping.
                case ApiEnableV2SettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse; "indent" or any other word throws FormatException.
                case ApiIndentJsonSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Account parsing for this setting allows a single permission name, which is also
                // the default.
                case ApiBasicSystemAccountsSettingId:
                    try {
                        // A one-element valid list, so ParseAccounts is given only "root" as an
                        // allowed permission.
                        var validPermissions = new string [] {
                            "root"
                        };

                        // The default equals the only valid entry, so both arguments agree.
                        string defaultPermissions = "root";
                        // Errors from ParseAccounts are handled by the shared catch.
                        return ConfiguredAccount.ParseAccounts(stringValue, validPermissions, defaultPermissions);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same ParseAccounts call shape as the system accounts branch, but with "tenant"
                // as the only permission.
                case ApiBasicTenantAccountsSettingId:
                    try {
                        // The sole permission name accepted for these accounts.
                        var validPermissions = new string [] {
                            "tenant"
                        };

                        // The default matches the single valid permission.
                        string defaultPermissions = "tenant";
                        // Rejections from ParseAccounts are wrapped under this id.
                        return ConfiguredAccount.ParseAccounts(stringValue, validPermissions, defaultPermissions);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough string.
                case ApiTokenSecretSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; hours are not range-checked here, so "0" and "-24" both parse.
                case ApiTokenPostbackValidHoursSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ApiUseSignedLaunchLinksSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Location text returned as is.
                case ImportLinkLocationSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough, like the import link location.
                case DefaultImportRedirectLocationSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw string returned.
                case PackagePropertiesLocationSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse; "False" yields false.
                case ApiManifestImportIsSynchronousSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // A course id kept as a string, even if it is numeric.
                case ApiImportManifestValidationOnlyCourseIdSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Tenant name returned unchanged, with no tenant-name validation in this branch.
                case ApiConfigurationSystemTenantNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ApiPingCheckDatabaseSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard bool branch.
                case ApiCourseDeleteAttemptDeleteFilesSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "86400" yields 86400, and a decimal such as "3.5" fails.
                case ApiMaxAuthTokenLifetimeSecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same ParseMergedJson path as the xAPI statement modifier, again with a null info
                // list.
                case WebHookAuthConfigurationSettingId:
                    try {
                        // Typed null local so the call takes the List<SettingValueInfo> argument.
                        List<SettingValueInfo> settingValueInfos = null;
                        // JSON parsing errors from the helper are wrapped under this setting's id.
                        return BaseConfigurationSettings.ParseMergedJson(stringValue, settingValueInfos);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // User-agent text returned verbatim.
                case WebHookCustomUserAgentSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ApiAllowUnauthorizedPingSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Parsed into a delimited list, so the caller gets separate entries rather than
                // one string.
                case CORSOriginDomainWhitelistSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse; "yes" fails.
                case CORSAllowCredentialsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list of header names from ParseDelimitedString.
                case CORSAdditionalAllowedHeadersSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // URL kept as raw text.
                case ApiRollupRegistrationPostBackUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case ApiRollupRegistrationSynchronousSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as a string, not as an enum, so any text is accepted here.
                case ApiRollupRegistrationAuthTypeSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case ApiRollupRegistrationAuthUserSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as read.
                case ApiRollupRegistrationAuthPasswordSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Kept as text; unlike the postback data model version below, it does not go
                // through ParseEnum.
                case ApiRollupRegistrationFormatSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "30" yields 30, and "30s" throws FormatException.
                case ApiPostbackTimeoutSecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over ApiVersion. The type argument and typeof(ApiVersion) must name
                // the same enum.
                case ApiPostbackDataModelVersionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ApiVersion>(stringValue, typeof(ApiVersion));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ApiRollupRegistrationDuringSessionSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard bool parsing.
                case SystemDatabaseEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse; an empty string throws FormatException.
                case UseSystemDatabaseForTenantSettingsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Connection string returned unchanged.
                case SystemDatabaseConnectionStringSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough schema name.
                case DatabaseSchemaSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw connection string.
                case TenantDatabaseConnectionStringSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough, like the primary tenant connection string.
                case TenantDatabaseReadReplicaConnectionStringSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger result returned.
                case ReadReplicaMaximumExpectedLagMSSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Engine name kept as plain text.
                case DataPersistenceEngineSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer helper; whether zero passes is decided by
                // ParseNonNegativeInteger.
                case DatabaseTimeoutSecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same helper as the timeout above.
                case DatabaseRetryCountSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough assembly name.
                case DataHelperAssemblyNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough class name.
                case DataHelperClassNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw string.
                case DataPersistenceAssemblyNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw string, paired with the retrieve class name below.
                case DataPersistencePersistClassNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as read.
                case DataPersistenceRetrieveClassNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger branch.
                case MaxPersistableStringLengthSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Positive-integer helper, same as the string length limit above.
                case TenantIdLengthSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case UseGuidAsObjectIdSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseTableMapping builds the mapping object; its result is returned as is.
                case TableNameMappingSettingId:
                    try {
                        // Mapping parse errors are wrapped with this id.
                        return BaseConfigurationSettings.ParseTableMapping(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case StoreRuntimeDataAsLobSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch; "true" in any letter case gives true.
                case UseNativePostgreSqlUpsertsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; the sign is allowed, so "-100" gives -100.
                case ServerTimeSynchronizationThresholdSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseNonNegativeInteger, like the other upsert size limits that follow.
                case MaxRowsPerDatabaseUpsertSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer helper; values above Int32's range depend on how the helper
                // handles overflow.
                case MaxUpsertSizeInBytesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same non-negative helper; a percent is not capped at 100 in this branch.
                case UpsertSizeOverheadPercentSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer helper, the last of the upsert limits.
                case MaxParametersPerDatabaseUpsertSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseNullableBoolean rather than Boolean.Parse, so the result may differ from a
                // plain boxed bool; callers must expect the helper's type.
                case AttemptInsertBeforeUpsertSettingId:
                    try {
                        // The nullable parse is done entirely by the helper, and its exceptions
                        // are wrapped below.
                        return BaseConfigurationSettings.ParseNullableBoolean(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Class name kept as a string.
                case DatabaseJdbcClassSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case DatabaseUserNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as read.
                case DatabasePasswordSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case DatabaseUsePoolingSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "0" and negatives are returned as parsed.
                case DatabasePoolingMaxActiveSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse like the max-active count above.
                case DatabasePoolingMaxIdleSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int64.Parse returns a boxed long, not an int, so callers must unbox it as long.
                // "1800000" yields 1800000L.
                case DatabasePoolingMinEvictableIdleTimeMillisSettingId:
                    try {
                        // Int64.Parse rejects values past 9223372036854775807 with
                        // OverflowException, which is wrapped like other failures.
                        return Int64.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Second Int64 branch; the same unboxing-as-long rule applies to its result.
                case DatabasePoolingTimeBetweenEvictionRunsMillisSettingId:
                    try {
                        return Int64.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseNonNegativeInteger branch.
                case OracleBytesPerCharacterSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case DatabaseUseReadOnlySettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseImplementation converts the text into its implementation object; the branch
                // returns that object.
                case JdbcConnectionProviderSettingId:
                    try {
                        // Errors from ParseImplementation, such as text it cannot resolve, are
                        // caught and wrapped here.
                        return BaseConfigurationSettings.ParseImplementation(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case TenancyEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Tenant names are split by ParseDelimitedString into the helper's list form.
                case AllowedTenantNamesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard bool branch.
                case TenantSettingSyntaxEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Regex text returned as a plain string, not compiled. Contrast
                // ForceFramesetUserAgentRegex, which goes through ParseRegex.
                case AllowedTenantNameRegexSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Host text returned unchanged.
                case ForwardedHostSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case ForwardedProtocolSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case EnableExternalIdEncryptionSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as read; blank text is not rejected here.
                case EncryptionPasswordSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough, like the current value above.
                case PreviousEncryptionPasswordSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseImplementation, the same helper as the connection provider branch.
                case EncryptorSettingId:
                    try {
                        return BaseConfigurationSettings.ParseImplementation(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same implementation parsing as the current encryptor above.
                case PreviousEncryptorSettingId:
                    try {
                        return BaseConfigurationSettings.ParseImplementation(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list from ParseDelimitedString.
                case ConfigurationEncryptionExceptionsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case EncryptConfigurationSettingsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case EncryptStatementForwardingPasswordSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse; "1" fails.
                case HashAccountPasswordsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseDelimitedString branch.
                case AiccSessionIdExternalConfigExclusionsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard bool parsing.
                case AbbreviatedExternalIdSerializationEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseDelimitedImplementation handles a delimited list of implementations, the
                // list form of ParseImplementation.
                case PluginsSettingId:
                    try {
                        // A failure on any entry surfaces as one exception for the whole setting.
                        return BaseConfigurationSettings.ParseDelimitedImplementation(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case GenerateTinCanLaunchStatementsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case TinCanInteractionsEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case UseStatementTimestampInRegistrationUpdatesSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; a length of "0" or "-8" is not rejected at this level.
                case GeneratedKeyLengthSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ValidateManifestsUsingXsdSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Standard bool parsing.
                case SSPEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "1048576" parses, and "1 MB" throws FormatException.
                case SSPSizeAllocationSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case DefaultCommCommitFrequencySettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // URL kept as text.
                case CyririoEngineUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough URL.
                case CyririoEngineScriptsUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseWebPath turns the text into its web-path form, and that result is returned.
                case WebPathToContentRootSettingId:
                    try {
                        return BaseConfigurationSettings.ParseWebPath(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseDelimitedWebPath parses a delimited list of web paths, the list counterpart
                // of the branch above.
                case WebPathToContentRootHistorySettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedWebPath(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseImplementation branch.
                case ContentAuthCookieFactorySettingId:
                    try {
                        return BaseConfigurationSettings.ParseImplementation(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw string.
                case JavaScriptLoggerAccountSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case UseCompressedJavascriptSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse is used here too, so only "true"/"false" are accepted, not a
                // version number.
                case FuzzEngineVersionSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case UserCountReportEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "7" yields 7.
                case UserCountReportDaysBetweenReportsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as text.
                case UserCountReportCustomerIdSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // URL passthrough.
                case UserCountReportTargetUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case UserCountReportMaxOffsetMSSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Kept as a string, not parsed as a date, unlike RowCopyStartAfter, which uses
                // ParseNullableDateTime.
                case UserCountReportContractPeriodEndDateSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case UserCountReportLookBackDaysSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "-1" parses.
                case SimpleQueueRetryInitialDelaySecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case SimpleQueueMaxTriesSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case ApiPostbackProcessorMaxBatchSizeSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseFileStore branch, the same as the xAPI file paths.
                case FilePathToContentRootSettingId:
                    try {
                        return BaseConfigurationSettings.ParseFileStore(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // File-store parsing.
                case FilePathToUploadedZippedPackageSettingId:
                    try {
                        return BaseConfigurationSettings.ParseFileStore(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case StorePlayerDebugLogsInFileStoreOnExitSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseFileStore again.
                case PlayerDebugLogsStorageLocationSettingId:
                    try {
                        return BaseConfigurationSettings.ParseFileStore(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough URL.
                case RedirectOnExitUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case UseModernPlayerSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Theme name returned as read.
                case DefaultModernPlayerThemeSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case RedactLogsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "250" yields 250.
                case SQLDebugLogMinimumExecutionMSSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case SQLLogDBTotalsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case SQLDBTotalsHeaderSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list.
                case RedactedItemsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list, like the redacted items above.
                case UnRedactedColumnsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list.
                case RedactedTablesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as one string, not split into a list, even though it may hold several
                // codes.
                case RTLCultureCodesSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over RegistrationInstanceIncrementTimingValue, with the type argument
                // and typeof kept in step.
                case WhenToRestartRegistrationSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<RegistrationInstanceIncrementTimingValue>(stringValue, typeof(RegistrationInstanceIncrementTimingValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case AssignLatestVersionInsteadOfRestartRegistrationSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseDelimitedString branch.
                case AllowedRequestsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case AiccSessionPerLaunchSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "60" yields 60.
                case UpdateRunTimeDataLockExpireSecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse, paired with the expire seconds above.
                case UpdateRunTimeDataLockWaitSecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Regex text kept as a plain string, not compiled here.
                case ManifestDirPathAcceptedRegexSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case Cmi5EntitlementKeyAlternateSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case EnableRecordingMetricsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case IsPackageVersioningEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case CreateRegistrationIfNeededSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseNonNegativeInteger branch.
                case ConfigurationCacheMaxEntriesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same helper as the max entries above.
                case ConfigurationCacheSecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Regex text returned as a string.
                case OfflineContentPathAcceptedRegexSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseFileStore branch.
                case OfflinePathToContentRootSettingId:
                    try {
                        return BaseConfigurationSettings.ParseFileStore(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // File-store parsing.
                case OfflineZipOutputLocationSettingId:
                    try {
                        return BaseConfigurationSettings.ParseFileStore(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseDirectory, not ParseFileStore, so this path follows the directory helper's
                // rules.
                case FilePathToEngineRootSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDirectory(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list.
                case OfflineExporterFileTypeExclusionsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ConcurrentLaunchDetectionEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger branch.
                case ConcurrentLaunchDetectionHistoryRowsSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case ForceExitConcurrentLaunchesSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ShouldExpireLaunchHistorySettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger branch.
                case ExpireLaunchHistoryAfterDaysSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case XapiStatementPipeEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer helper.
                case XapiStatementPipeSleepTimeMillisecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same helper as the sleep time above.
                case XapiStatementPipeCooldownMillisecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseNonNegativeInteger.
                case XapiStatementPipeMaxBackoffHoursSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Plain Int32.Parse, unlike its neighbours that use the non-negative helper, so a
                // negative number parses here.
                case XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger branch.
                case XapiStatementPipeBatchSizeSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative helper.
                case XapiStatementPipeWebTimeoutMillisecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative helper.
                case XapiStatementPipeLockTimeSecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative helper; zero handling is decided inside it.
                case XapiStatementPipeMaxAttemptsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseImplementation branch.
                case StatementPipeDestinationFilterSettingId:
                    try {
                        return BaseConfigurationSettings.ParseImplementation(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // URL passthrough.
                case RemoteDeliverPageUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Parsed as a delimited list, unlike the single URL above.
                case RemoteDeliverPageUrlMapSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Raw URL string.
                case LegacyPlayerCustomizationScriptUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case LegacyPlayerCustomizationStylesheetUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case ModernPlayerCustomizationScriptUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case ModernPlayerCustomizationStylesheetUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as read.
                case ModernPlayerCustomizationLogoSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // URL kept as text.
                case PrivacyPolicyUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case IntermediatePageLoadAtStartSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list of tokens.
                case OriginTrialTokensSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case ExitPlayerOnSingleScoCloseSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over YesNoValue, not Boolean.Parse. Accepted spellings are decided by
                // ParseEnum, so "true" is not assumed to work.
                case PlayerIsAvailableOfflineSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseWebPath, as for the content root web path.
                case RedirectOnRefreshUrlSettingId:
                    try {
                        return BaseConfigurationSettings.ParseWebPath(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case RedirectLaunchPageOnExitSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list.
                case SupplementalQueryStringParametersForAllActivitiesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case HeuristicPackagePropertiesEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case CompressRecordResultsPayloadSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case UseDeltaRecordResultsPayloadSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case X_RollupOnTerminateSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseNonNegativeInteger branch.
                case RecordResultsMaxPayloadSizeInBytesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum<YesNoValue>, like the other player display switches that follow.
                case PlayerShowFinishButtonSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerShowCloseItemSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerShowHelpSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerShowProgressBarSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerUseMeasureProgressBarSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerShowCourseStructureSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerCourseStructureStartsOpenSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerShowNavBarSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerShowTitleBarSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerEnableFlowNavSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerEnableChoiceNavSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Width parsed by ParseNonNegativeInteger.
                case PlayerCourseStructureWidthSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerPreventRightClickSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over InvalidMenuItemActionValue.
                case PlayerInvalidMenuItemActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<InvalidMenuItemActionValue>(stringValue, typeof(InvalidMenuItemActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch, although the player settings around it use YesNoValue.
                case SuppressNavbarWhenForcedFramesetSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case PlayerDesiredWidthSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer, like the width above.
                case PlayerDesiredHeightSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerDesiredFullScreenSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case PlayerRequiredWidthSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case PlayerRequiredHeightSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerRequiredFullScreenSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over LaunchTypeValue.
                case PlayerScoLaunchTypeSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<LaunchTypeValue>(stringValue, typeof(LaunchTypeValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same LaunchTypeValue enum as the SCO launch type.
                case PlayerLaunchTypeSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<LaunchTypeValue>(stringValue, typeof(LaunchTypeValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseRegex builds the regex object from the text. Its failures, such as
                // unbalanced brackets, are wrapped below.
                case ForceFramesetUserAgentRegexSettingId:
                    try {
                        return BaseConfigurationSettings.ParseRegex(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case ForceFramesetByRegexSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerPreventWindowResizeSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case UseLegacyMobileFramesetBehaviorSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseRegex, like the frameset user-agent pattern.
                case MediaContentPathReplacementRegexSettingId:
                    try {
                        return BaseConfigurationSettings.ParseRegex(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum<ExitActionValue>. The sixteen branches that follow all share this
                // enum.
                case PlayerIntermediateScoSatisfiedNormalExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerIntermediateScoSatisfiedSuspendExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerIntermediateScoSatisfiedLogoutExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerFinalScoCourseSatisfiedNormalExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ExitActionValue parse.
                case PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ExitActionValue>(stringValue, typeof(ExitActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over StatusDisplayValue.
                case PlayerStatusDisplayPreferenceSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<StatusDisplayValue>(stringValue, typeof(StatusDisplayValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over ScoreRollupMethodValue.
                case PlayerScoreRollupModeValueSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ScoreRollupMethodValue>(stringValue, typeof(ScoreRollupMethodValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "3" yields 3, and "-3" also parses.
                case PlayerScoreRollupModeNumberOfScoringObjectsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over StatusRollupMethodValue.
                case PlayerStatusRollupModeValueSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<StatusRollupMethodValue>(stringValue, typeof(StatusRollupMethodValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseDouble is called with true as its second argument. The result is whatever
                // that helper returns.
                case PlayerStatusRollupModeThresholdScoreSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDouble(stringValue, true);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerApplyRollupStatusToSuccessSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerFirstScoIsPretestSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerWrapScoWindowWithApiSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerFinishCausesImmediateCommitSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerAlwaysFlowToFirstScoSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerLogoutCausesPlayerExitSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over ResetRunTimeDataTimingValue.
                case PlayerResetRunTimeDataSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ResetRunTimeDataTimingValue>(stringValue, typeof(ResetRunTimeDataTimingValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over RsopSynchModeType.
                case PlayerOfflineSynchModeSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<RsopSynchModeType>(stringValue, typeof(RsopSynchModeType));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerValidateInteractionResponsesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over LookaheadSequencerModeValue.
                case PlayerLookaheadSequencerModeSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<LookaheadSequencerModeValue>(stringValue, typeof(LookaheadSequencerModeValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerScoreOverridesStatusSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerAllowCompleteStatusChangeSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerScaleRawScoreSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerRollupEmptySetToUnknownSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over ReturnToLmsActionValue.
                case PlayerReturnToLmsActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ReturnToLmsActionValue>(stringValue, typeof(ReturnToLmsActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerUseQuickLookaheadSequencerSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerForceDisableRootChoiceSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerRollupRuntimeAtScoUnloadSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerForceObjectiveCompletionSetByContentSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerInvokeRollupAtSuspendAllSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over CompletionStatusValue.
                case PlayerCompletionStatOfFailedSuccessStatSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<CompletionStatusValue>(stringValue, typeof(CompletionStatusValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerSatisfiedCausesCompletionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerMakeStudentPrefsGlobalToCourseSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerLaunchCompletedRegsAsNoCreditSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case PlayerSuspendDataMaxLengthSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case PlayerTimeLimitSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerIsCompletionTrackedSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerIsSatisfactionTrackedSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerIsScoreTrackedSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerIsIncompleteScoreMeaningfulSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerIsIncompleteSatisfactionMeaningfulSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over InternetExplorerCompatibilityModeValue.
                case PlayerInternetExplorerCompatibilityModeSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<InternetExplorerCompatibilityModeValue>(stringValue, typeof(InternetExplorerCompatibilityModeValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case PromptOnPlayerCloseSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse; the debug flags from here down are all plain bools, not
                // YesNoValue.
                case PlayerDebugControlAuditSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugControlDetailedSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugRteAuditSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugRteDetailedSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugSequencingAuditSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugSequencingDetailedSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugSequencingSimpleSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugLookAheadAuditSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugLookAheadDetailedSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PlayerDebugIncludeTimestampsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case EnableClientDebuggerSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse, unlike the bool debug flags above.
                case PlayerCaptureHistorySettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // YesNoValue enum parse.
                case PlayerCaptureHistoryDetailedSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<YesNoValue>(stringValue, typeof(YesNoValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case PlayerCommMaxFailedSubmissionsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case PlayerCommCommitFrequencySettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Boolean.Parse branch.
                case PreferSendBeaconSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger branch.
                case MaxPersistRuntimeDataAttemptsSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseAbsoluteHttpUri parses the text as an absolute HTTP address; its rejections
                // are wrapped below.
                case DispatchBaseUrlSettingId:
                    try {
                        return BaseConfigurationSettings.ParseAbsoluteHttpUri(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Same absolute-URI helper as the base URL above.
                case DispatchPollingBaseUrlSettingId:
                    try {
                        return BaseConfigurationSettings.ParseAbsoluteHttpUri(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case DispatchDebugPreferLti10SettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "3600" yields 3600.
                case DispatchLtiSessionTimeSecondsSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over DispatchStatusAuthoritativeSourceValue.
                case DispatchStatusAuthoritativeSourceSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<DispatchStatusAuthoritativeSourceValue>(stringValue, typeof(DispatchStatusAuthoritativeSourceValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over DispatchLaunchStateOverrideValue.
                case DispatchLaunchStateOverrideSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<DispatchLaunchStateOverrideValue>(stringValue, typeof(DispatchLaunchStateOverrideValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case DispatchPrependDestinationIdForLearnerSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case DispatchPollingFrequencySettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over DispatchPollingFailureActionValue.
                case DispatchPollingFailureActionSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<DispatchPollingFailureActionValue>(stringValue, typeof(DispatchPollingFailureActionValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case DispatchHideGetRegistrationErrorDuringTeardownSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger branch.
                case DispatchLaunchTokenExpirySettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over DispatchMasteryScoreOverrideBehaviorValue.
                case DispatchMasteryScoreOverrideBehaviorSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<DispatchMasteryScoreOverrideBehaviorValue>(stringValue, typeof(DispatchMasteryScoreOverrideBehaviorValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case Go1ApiKeySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as read.
                case Go1ApiSecretSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case Go1PortalAdminEmailSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as read.
                case Go1PortalAdminPasswordSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case Go1UseDevServersSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; a numeric id such as "42" becomes boxed 42, not a string.
                case Go1PartnerPortalIdSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger branch.
                case Go1ProvisionRequestTimeoutSecondsSettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case ContentConnectorRemoteSearchTimeoutMSSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case MediaContentCompletionThresholdSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Kept as a version string.
                case MediaContentAUVersionSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case WebContentForceNewWindowSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Path text returned as is.
                case MediaContentStylesheetPathSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case AudioVideoContentStylesheetPathSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case PDFContentStylesheetPathSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case PDFContentPageDurationThresholdSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ContentLanguageDefinition.ParseDefinition builds this value, and its errors are
                // wrapped below.
                case ContentLangToUrlSettingId:
                    try {
                        return ContentLanguageDefinition.ParseDefinition(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over PDFContentScalingValue.
                case PDFContentScalingSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<PDFContentScalingValue>(stringValue, typeof(PDFContentScalingValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case PDFDownloadButtonSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over AudioVideoPlayerValue.
                case AudioVideoPlayerSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<AudioVideoPlayerValue>(stringValue, typeof(AudioVideoPlayerValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // MultiQualitySource.ParseDefinition builds the source list from the text.
                case AudioVideoPlayerQualitySourceListSettingId:
                    try {
                        return MultiQualitySource.ParseDefinition(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case AudioVideoPlayerSeekForwardSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Non-negative integer.
                case AudioVideoPlayerSeekBackwardSettingId:
                    try {
                        return BaseConfigurationSettings.ParseNonNegativeInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // A delimited list of strings; the rates are not converted to numbers here.
                case AudioVideoPlayerPlaybackRatesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case LtiConsumerProductFamilySettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case LtiConsumerVersionSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case LtiConsumerNameSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case LtiConsumerIdentifierSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case LtiConsumerDescriptionSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // A URL kept as text, not checked by ParseAbsoluteHttpUri.
                case LtiConsumerUrlSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Passthrough.
                case LtiConsumerEmailSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParsePositiveInteger branch.
                case LtiJsonWebTokenExpirySettingId:
                    try {
                        return BaseConfigurationSettings.ParsePositiveInteger(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Absolute HTTP URI helper.
                case LtiPlatformIssuerSettingId:
                    try {
                        return BaseConfigurationSettings.ParseAbsoluteHttpUri(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Absolute HTTP URI helper.
                case LtiBaseUrlSettingId:
                    try {
                        return BaseConfigurationSettings.ParseAbsoluteHttpUri(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over Lti11PrivacySettingValue.
                case Lti11PrivacySettingsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<Lti11PrivacySettingValue>(stringValue, typeof(Lti11PrivacySettingValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over Lti13PrivacySettingValue.
                case Lti13PrivacySettingsSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<Lti13PrivacySettingValue>(stringValue, typeof(Lti13PrivacySettingValue));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Returned as one string, while the 1.3 roles below are split into a list.
                case Lti11RolesSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Delimited list of roles.
                case Lti13RolesSettingId:
                    try {
                        return BaseConfigurationSettings.ParseDelimitedString(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case ContentVaultEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case ApiAllowUnauthorizedContentVaultVerifySettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case ContentVaultAuthExpirySettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case ContentVaultSlidingAuthExpiryEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse branch.
                case ContentVaultSlidingAuthExpirySettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case ContentVaultAuthFingerprintValidationEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case ContentVaultIpAddressValidationEnabledSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Prefix text returned as read.
                case ContentVaultPathModifyingPrefixSettingId:
                    try {
                        return stringValue;
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_Use403ResponseForExpiredTokensSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_Use400ResponseForRecordResultsOnExitedLaunchSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_AllowDeleteAllDataSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_LimitPackageInfoInRegistrationResultsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // ParseEnum over ConfigurationLevel.
                case X_MostSpecificConfigurationScopeUsedInDBSettingId:
                    try {
                        return BaseConfigurationSettings.ParseEnum<ConfigurationLevel>(stringValue, typeof(ConfigurationLevel));
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_DeleteXAPIDataOnRegistrationDeleteSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_RequireIdForDestinationAndDispatchDeleteSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Int32.Parse; "60000" yields 60000, and a value above 2147483647 overflows.
                case X_TenantCacheLifetimeMSSettingId:
                    try {
                        return Int32.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_PackagePropertiesFirstSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_EnableSkipLaunchPageSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_SkipLaunchPageSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_ValidateApiTokenSubSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_PreventTinCanTokenDeletionSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_StoreAICCRuntimeDataAsLobSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch.
                case X_MitigateBrokenXapiAgentIdsSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Bool branch, the last matched id before default.
                case X_PreventNonPENSImportPostbacksSettingId:
                    try {
                        return Boolean.Parse(stringValue);
                    } catch (Exception e) {
                        Logger.Debug("Could not parse " + id + " value: " + stringValue, e);
                        throw BaseConfigurationSettings.BuildInvalidValueException(id, stringValue, "stringValue", e);
                    }

                // Reached for any id with no case label, including ids that differ only in letter
                // case and null.
                default:
                    // Thrown outside any try block, so an unknown id is neither logged at debug
                    // level nor wrapped. Callers receive this ArgumentException directly, with
                    // "id" as its parameter name.
                    throw new ArgumentException(string.Format("No configuration setting found with id: \"{0}\"", id), "id");
            }
        }
    }
}
