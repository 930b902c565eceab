/*
 * Builds one shared lookup from each ErrorCodes value to a MessageWithCode, which pairs a numeric
 * code with message text. The messages describe problems found while importing course packages:
 * manifests, resources, files, metadata, package properties, sequencing data and SSP bucket
 * declarations. The static constructor creates the dictionary and fills it once, before the first
 * access to any static member. Callers then read MappedValues by enum key. Numeric codes are
 * grouped by leading digit (1xxx parsing, 2xxx resource, 3xxx file, 4xxx metadata, 5xxx package
 * properties, 6xxx sequencing, 7xxx SSP), plus codes 1 and 2 for generic value errors. Many texts
 * carry numbered {0}-style slots that are filled in order.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Holds no instance state. Every member is static, so the class is used through MappedValues
    /// and never needs to be constructed.
    /// </summary>
    public class MappedErrorCodes
    {
        /// <summary>
        /// Keyed by the ErrorCodes enum, not by the numeric code. Two entries may therefore share a
        /// number (6003 appears twice), while each enum value maps to exactly one message. The
        /// field is public and assignable, so any code can replace the dictionary or edit its
        /// entries after initialization. Reading an absent key through the indexer throws
        /// KeyNotFoundException; TryGetValue returns false instead.
        /// </summary>
        public static Dictionary<ErrorCodes, MessageWithCode> MappedValues;
        /// <summary>
        /// Runs once, before the first read of MappedValues or the first call to
        /// PopulateErrorCodesDict. If any Add inside it throws, the runtime wraps the failure in
        /// TypeInitializationException. Every later use of the class then fails the same way, so
        /// one duplicate key added below disables the whole table.
        /// </summary>
        static MappedErrorCodes()
        {
            // Must come before the populate call, which adds straight into this field and would
            // hit a null reference if the dictionary did not exist yet.
            MappedValues = new Dictionary<ErrorCodes, MessageWithCode>();
            // Entries go in the order written, but order has no effect on lookups because every
            // entry is found by its key.
            PopulateErrorCodesDict();
        }

        /// <summary>
        /// Adds every mapping with Dictionary.Add, which throws ArgumentException for a key already
        /// present. An outside call first triggers the static constructor, which has already filled
        /// the table. The first Add of such a call therefore finds InvalidValueError taken and
        /// throws before anything new is stored. New entries belong inside this method, each with
        /// an ErrorCodes value not used elsewhere in it.
        /// </summary>
        public static void PopulateErrorCodesDict()
        {
            //Parsing Errors
            MappedValues.Add(ErrorCodes.InvalidValueError,                          new MessageWithCode(1, "An invalid {0} was detected, the specific error was: {1}"));
            // Codes 1 and 2 sit below the thousand-based groups. Here {0} names the kind of value
            // being read and {1} is the text that failed to convert. For example, ("score", "abc")
            // gives "An invalid score was detected. The value 'abc' could not be converted to a
            // double."
            MappedValues.Add(ErrorCodes.InvalidDoubleError,                         new MessageWithCode(2, "An invalid {0} was detected. The value '{1}' could not be converted to a double."));
            // The 10xx codes continue the parsing group, starting at 1002.
            MappedValues.Add(ErrorCodes.MultipleOrganizationsError,                 new MessageWithCode(1002, "Multiple organizations were found in this manifest but only the default organization was imported. Only SCORM Content Objects used within the default organization of the SCORM manifest were imported."));
            // This text has no slot for the error it announces; it stops after "Error was: ". Any
            // specific detail a caller reports has to follow the message rather than be formatted
            // into it.
            MappedValues.Add(ErrorCodes.TinCanXmlError,                             new MessageWithCode(1003, "The given tincan.xml was incompatible with latest version of the Tin Can API specification. Error was: ")); 
            // {0} takes all the already-existing Activity IDs as one string, so whoever joins
            // several IDs also chooses the separator.
            MappedValues.Add(ErrorCodes.ActivityIdAlreadyExistsError,               new MessageWithCode(1004, "The following Activity IDs defined in the imported package already exist in the system. This could be because statments targeting those activities have been persisted to the LRS, or because a package with those activities has already been imported. Existing IDs: {0}"));
            MappedValues.Add(ErrorCodes.IncorrectlyPackagedZipError,                new MessageWithCode(1005, "The zip file was incorrectly packaged. The manifest was not in the base level."));
            // Two slots. {0} is the activity ID, shown in quotes, and {1} is the packages it is
            // already mapped to, shown without quotes. For example, ("urn:x", "P1, P2") ends with
            // "Activity ID: 'urn:x'.  Mapped To: P1, P2."
            MappedValues.Add(ErrorCodes.ActivityIdAlreadyMappedError,               new MessageWithCode(1006, "The activity ID associated with the package being imported is already mapped to at least one other package on the system. Activity ID: '{0}'.  Mapped To: {1}."));
            MappedValues.Add(ErrorCodes.XmlBaseWithAbsoluteUrlError,                new MessageWithCode(1007, "xml:base value ignored for href attribute with absolute url."));
            // A general best-match notice. {0} names the kind of value, {1} the value that will be
            // used and {2} the one requested. For example, ("Language", "en", "en-GB") reads
            // "Language 'en' will be used instead of 'en-GB'". It is stored with a numeric code
            // like every error entry.
            MappedValues.Add(ErrorCodes.BestMatchWarning,                           new MessageWithCode(1008, "{0} '{1}' will be used instead of '{2}'"));
            // {0} is the element name and {1} the length limit, so ("title", 200) reports a trim
            // to 200 characters. Code 7002 near the end of the table uses the same sentence
            // without quotes around the element.
            MappedValues.Add(ErrorCodes.TrimmedToMaxLengthError,                    new MessageWithCode(1009, "The value for element '{0}' was trimmed to its max length of {1} characters."));
            
            // The 11xx codes cover schema and manifest validation. Here {0} is the schema being
            // loaded and {1} the exception text.
            MappedValues.Add(ErrorCodes.SchemaLoadingError,                         new MessageWithCode(1101, "Exception thrown loading schema {0} for validation: {1}"));
            // Like 1003, this message has no slot and ends in a colon and space, so the exception
            // detail is not part of the stored text.
            MappedValues.Add(ErrorCodes.XmlLoadingError,                            new MessageWithCode(1102, "Exception thrown loading xml for validation: "));
            MappedValues.Add(ErrorCodes.ObjectivesGlobalToSystemInvalidBooleanError, new MessageWithCode(1103, "An ObjectivesGlobalToSystem attribute was not recognized as a valid boolean value."));
            MappedValues.Add(ErrorCodes.SharedDataGlobalToSystemInvalidBooleanError, new MessageWithCode(1104, "A sharedDataGlobalToSystem attribute was not recognized as a valid boolean value."));
            MappedValues.Add(ErrorCodes.IsVisibleInvalidBooleanError,               new MessageWithCode(1105, "An isvisible attribute was not recognized as a valid boolean value."));
            // The 1000-character limit is written into the text rather than passed as a slot, so
            // changing the limit also means changing this string. Unlike the trimming notices,
            // this message says parsing stops.
            MappedValues.Add(ErrorCodes.ItemParametersExceedsMaxLengthError,        new MessageWithCode(1106, "The parameters for item with identifier '{0}' exceeded the maximum length of 1000 characters. Unable to continue parsing because truncating parameters may cause fatal content errors."));
            MappedValues.Add(ErrorCodes.NonScoNotAllowedError,                      new MessageWithCode(1107, "{0} is not allowed for non-SCO resources. The {1} element on item {2} has been ignored."));
            MappedValues.Add(ErrorCodes.CompletedByMeasureInvalidBooleanError,      new MessageWithCode(1108, "A completedByMeasure attribute was not recognized as a valid boolean value."));
            MappedValues.Add(ErrorCodes.CompletionThresholdElementAndAttributeValuesError, new MessageWithCode(1109, "The element '{0}' has an element value '{1}' but also attribute values. The element value is not allowed if the attributes are used."));
            // The 200-character limit is fixed in the text. The message states that the
            // prerequisites are dropped, not trimmed.
            MappedValues.Add(ErrorCodes.ScormItemIdentifierExceedsMaxLengthError,   new MessageWithCode(1110, "The prerequisites for item with identifier '{0}' exceeded the maximum length of 200 characters. These prerequisites will not be used."));
            MappedValues.Add(ErrorCodes.ItemMissingTitleError,                      new MessageWithCode(1111, "An organization or item element is missing a title element. This is okay if the item references a submanifest. (Item '{0}')"));
            MappedValues.Add(ErrorCodes.IdAttributeIsInvalidOnSequencingError,      new MessageWithCode(1112, "ID attribute is invalid on sequencing definition of an Item or Organization. Item '{0}', ID '{1}'"));
            MappedValues.Add(ErrorCodes.ItemCannotContainPresentationElement,       new MessageWithCode(1113, "An aggregation item contains a Presentation element. Only items that reference resources are able to control presentation attributes."));
            MappedValues.Add(ErrorCodes.InvalidPostConditionActionError,            new MessageWithCode(1114, "The top level activity contains an invalid post condition action. The '{0}' action is not allowed on the root."));
            // Covers an item that has neither a resource reference nor children. Unlike 1111, it
            // has no slot naming the item.
            MappedValues.Add(ErrorCodes.ItemWithNoIdentifierRefOrChildrenError,         new MessageWithCode(1115, "An item was encountered that does not have an identifierref or any children."));
            MappedValues.Add(ErrorCodes.CantReadPackagePropertiesMetadataError,     new MessageWithCode(1116, "Unable to properly read the Cyririo Engine Package Properties metadata. The specific error was: {0}."));
            MappedValues.Add(ErrorCodes.SSPNotSupportedError,                       new MessageWithCode(1117, "The manifest you imported uses IMS Sharable State Persistence (SSP) which is not supported in this version of the Cyririo Engine. You will need to upgrade your player to run this content."));
            MappedValues.Add(ErrorCodes.ScormManifestMissingIdentifier,             new MessageWithCode(1118, "A manifest element is missing its required identifier."));
            MappedValues.Add(ErrorCodes.ManifestMalformedError,                     new MessageWithCode(1119, "CONFORMANCE ERROR - The manifest is malformed, '{0}' node not found."));
            MappedValues.Add(ErrorCodes.ManifestUsesSubmanifestsError,              new MessageWithCode(1120, "Caution, this manifest uses submanifests. While supported, this practice is not recommended and may lead to unexpected results."));
            MappedValues.Add(ErrorCodes.ResourcesUseSameIdentifierError,            new MessageWithCode(1121, "There are two resources with the same identifier '{0}'. If these are referenced at a higher scope level (i.e. a parent manifest) the intended reference may not be selected."));
            MappedValues.Add(ErrorCodes.SequencingCollectionsUseSameIdentifierError,new MessageWithCode(1122, "There are two sequencing collections with the same identifier. If these are referenced at a higher scope level (i.e. a parent manifest) the intended reference may not be selected."));
            // Codes 1123 and 1124 are mirror cases, told apart only by attribute case. "scormType"
            // with a capital T points toward SCORM 2004; "scormtype" in lower case points toward
            // SCORM 1.2.
            MappedValues.Add(ErrorCodes.ManifestIs12ButMayBeIntendedFor2004Error,   new MessageWithCode(1123, "The importer determined that this manifest is most likely compatible with the SCORM 1.2 standard, however there is a resource node with a scormType (capital 'T') attribute indicating that this manifest may have been intended to be a SCORM 2004 manifest and thus may not play correctly."));
            MappedValues.Add(ErrorCodes.ManifestIs2004ButMayBeIntendedFor12Error,   new MessageWithCode(1124, "The importer determined that this manifest is most likely compatible with the SCORM 2004 standard, however there is a resource node with a scormtype (lower case 't') attribute indicating that this manifest may have been intended to be a SCORM 1.2 manifest and thus may not play correctly."));
            // Same wording as 1121 under a different key and code. A reader who sees only the
            // message text cannot tell which of the two was raised; only the number differs.
            MappedValues.Add(ErrorCodes.ScormManifestIdenticalResourcesError,       new MessageWithCode(1125, "There are two resources with the same identifier '{0}'. If these are referenced at a higher scope level (i.e. a parent manifest) the intended reference may not be selected."));
            MappedValues.Add(ErrorCodes.ScormManifestCircularResourcesError,        new MessageWithCode(1126, "The following resources have circular dependencies: {0}."));
            // Same wording as 1122 under a different key and code, with no slot for the shared
            // identifier.
            MappedValues.Add(ErrorCodes.ScormManifestIdenticalSequencingCollectionsError, new MessageWithCode(1127, "There are two sequencing collections with the same identifier. If these are referenced at a higher scope level (i.e. a parent manifest) the intended reference may not be selected."));
            MappedValues.Add(ErrorCodes.ScormManifestDefaultOrgDoesntExist,         new MessageWithCode(1128, "A manifest references a default organization of {0} which does not exist."));
            MappedValues.Add(ErrorCodes.ScormManifestNotLaunchableError,            new MessageWithCode(1129, "No SCOs or launchable assets were found in the manifest at '{0}'.  The course will not be deliverable."));
            // Pairs with 1131. This entry covers an identifier repeated exactly; 1131 covers
            // identifiers that are equal only when case is ignored, such as "Item1" and "ITEM1".
            MappedValues.Add(ErrorCodes.ScormManifestDuplicateIdentifiersError,     new MessageWithCode(1130, "Duplicate identifiers were found in the manifest. The identifier '{0}' is used more than once."));
            MappedValues.Add(ErrorCodes.ScormManifestDuplicateIdentifiersDifferentCaseError, new MessageWithCode(1131, "Two identifiers were used that differ only in their use of upper case vs lower case letters. There may be a typo, look for identifier '{0}'."));
            MappedValues.Add(ErrorCodes.AggregationWithIdentifierRefError,          new MessageWithCode(1132, "An aggregation item was encountered that has an 'identifierref' attribute. This is not supported by SCORM 2004.(Item '{0}')"));
            // The {0} slot comes after a complete sentence, so it adds detail rather than
            // completing the wording.
            MappedValues.Add(ErrorCodes.XmlBaseDoesNotContainTrailingSlashError,    new MessageWithCode(1133, "The xml:base attribute for the element in the manifest does not contain a trailing slash. {0}"));
            MappedValues.Add(ErrorCodes.ScoAliasNoTargetIdError,                    new MessageWithCode(1134, "Found a SCO Alias element without the required Target ID attribute."));
            MappedValues.Add(ErrorCodes.BlockAliasNoTargetIdError,                  new MessageWithCode(1135, "Found a Block Alias element without the required Target ID attribute."));
            MappedValues.Add(ErrorCodes.ScoOrBlockMissingIdError,                   new MessageWithCode(1136, "A SCO or Block is missing its required identification element."));
            MappedValues.Add(ErrorCodes.ScoOrBlockMissingTitleError,                new MessageWithCode(1137, "A SCO or Block is missing its required title element."));
            MappedValues.Add(ErrorCodes.Scorm11LaunchElementMissingLocationError,   new MessageWithCode(1138, "The Launch element is missing the required location element."));
            MappedValues.Add(ErrorCodes.Scorm11MissingExternalMetadataError,        new MessageWithCode(1139, "The SCORM 1.1 manifest is missing a reference to valid external metadata which is required when the globalProperties node is used."));

            // Code 1201 forms a group with a single entry. Like 1003 and 1102, it ends with ": "
            // and has no slot for the activity it reports.
            MappedValues.Add(ErrorCodes.AdditionalLaunchableActivityError,          new MessageWithCode(1201, "Additional launchable activity found, ignoring: "));

            // The 13xx range holds the single cmi5 entry. {0} names the file and {1} gives the
            // specific error; the sentence supplies its own closing period.
            MappedValues.Add(ErrorCodes.Cmi5BadLineError,                           new MessageWithCode(1301, "Encountered a bad line in the {0} file. The specific error was: {1}."));

            // The 14xx codes cover AU, DES and CST course files. The 200-character limit is fixed
            // in the text, not passed as a slot.
            MappedValues.Add(ErrorCodes.AiccTitleTooLongError,                      new MessageWithCode(1401, "The title for the root of the course exceeded the maximum length of 200 characters. The title was truncated to 200 characters."));
            // Codes 1402 and 1403 share slot order: {0} is the raw value from the AU file and {1}
            // the parse error. Both texts end with a trailing space.
            MappedValues.Add(ErrorCodes.AuFileTimeLimitActionError,                 new MessageWithCode(1402, "The time limit action specified in the AU file as '{0}' could not be parsed into a time limit action. The specific error was: {1} "));
            MappedValues.Add(ErrorCodes.AuFileMaxTimeError,                         new MessageWithCode(1403, "The max time allowed specified in the AU file as '{0}' could not be parsed into a valid time span. The specific error was: {1} "));
            MappedValues.Add(ErrorCodes.DesTitleExceedsMaximumLength,               new MessageWithCode(1404, "The title for item with identifier '{0}' exceeded the maximum length of 200 characters. The title was truncated to 200 characters."));
            // Codes 1405 and 1406 both report a CST reference missing from the DES file. 1405
            // quotes the System ID of a child AU or Block; 1406 quotes a parent block.
            MappedValues.Add(ErrorCodes.ChildAUDoesntExistInDESError,               new MessageWithCode(1405, "The CST file contains a reference to the AU or Block with System ID '{0}' which does not exist in the DES file."));
            MappedValues.Add(ErrorCodes.ParentAUDoenstExistInDESError,              new MessageWithCode(1406, "The CST file contains a reference to the block '{0}' which does not exist in the DES file."));

            //Resource parsing errors
            MappedValues.Add(ErrorCodes.ResourceCircularDependencyError,            new MessageWithCode(2001, "Resource '{0}' contains a circular dependency to itself via resource '{1}'."));
            // {0} is the measured length and {1} the limit. For example, (1200, 1000) reads
            // "Keywords length of 1200 exceeds maximum of 1000 characters, not stored." Code 2009
            // is the same sentence with the field name as an extra leading slot.
            MappedValues.Add(ErrorCodes.ResourceKeywordTooLongError,                new MessageWithCode(2002, "Keywords length of {0} exceeds maximum of {1} characters, not stored."));
            MappedValues.Add(ErrorCodes.ResourceContributorDatetimeError,           new MessageWithCode(2003, "Contributor datetime is invalid and was left undefined."));
            MappedValues.Add(ErrorCodes.MetadataContributorDatetimeError,           new MessageWithCode(2004, "Metadata Contributor datetime is invalid and was left undefined."));
            // Codes 2005 to 2007 share one shape: {0} is what was being parsed and {1} the error
            // detail.
            MappedValues.Add(ErrorCodes.RelationKindError,                          new MessageWithCode(2005, "Unable to parse Relation Kind for {0}: {1}"));
            MappedValues.Add(ErrorCodes.RelationResourceError,                      new MessageWithCode(2006, "Unable to parse Relation Resource for {0}: {1}"));
            MappedValues.Add(ErrorCodes.TaxonomicPathError,                         new MessageWithCode(2007, "Unable to parse Taxonomic Path for {0}: {1}"));
            MappedValues.Add(ErrorCodes.MetadataParsingAbortedError,                new MessageWithCode(2008, "MetaData parsing aborted, not all MetaData was read: {0}"));
            MappedValues.Add(ErrorCodes.ObjectLengthTooLongError,                   new MessageWithCode(2009, "{0} length of {1} exceeds maximum of {2} characters, not stored."));
            MappedValues.Add(ErrorCodes.ResourceMissingIdentifierError,             new MessageWithCode(2010, "There is a resource missing its identifier."));
            MappedValues.Add(ErrorCodes.MissingAdlcpPrefixError,                    new MessageWithCode(2011, "A resources was missing the 'adlcp:' prefix on a scormtype attribute. Is this manifest really a SCORM manifest, or is it an older IMS Content Packaging manifest?"));
            MappedValues.Add(ErrorCodes.MissingScormtypeIdentifierError,            new MessageWithCode(2012, "There is a resource missing its scorm type identifier. Is this manifest really a SCORM manifest, or is it an older IMS Content Packaging manifest?"));
            MappedValues.Add(ErrorCodes.ScoMissingHrefError,                        new MessageWithCode(2013, "There is a SCO resource that has a missing or empty href attribute."));
            // The 2000-character limit is fixed in the text. Per the message, it applies to the
            // href after any xml:base values are combined with it.
            MappedValues.Add(ErrorCodes.ResourceHrefExceedsMaximumLength,           new MessageWithCode(2014, "The href for resource with identifier '{0}' exceeded the maximum length of 2000 characters (when combined with all appropriate xml:base attributes). The href was truncated to 2000 characters."));
            MappedValues.Add(ErrorCodes.ResourceHrefAbsolutePathError,              new MessageWithCode(2015, "The href for resouce with identifier '{0}' begins with a slash. Absolute paths such as this are not likely to work across platforms."));
            MappedValues.Add(ErrorCodes.PersistStateUsedError,                      new MessageWithCode(2016, "A resource uses the persistState attribute which is not supported and no longer part of the SCORM specification."));
            MappedValues.Add(ErrorCodes.ResourcePersistStateInvalidBooleanError,    new MessageWithCode(2017, "Unable to convert a resource's persist state to a valid boolean. The specific error was: {0}."));
            MappedValues.Add(ErrorCodes.DependencyElementMissingIdentifierRefError, new MessageWithCode(2018, "There is a dependency element that is missing its required identifierref attribute."));
            // Slot order is value first, then resource: {0} is the repeated bucket id and {1} the
            // resource id that holds the duplicates.
            MappedValues.Add(ErrorCodes.DuplicateSSPBucketsError,                   new MessageWithCode(2019, "Duplicate SSP bucket ids having the value '{0}' were detected in resource id '{1}'"));
            MappedValues.Add(ErrorCodes.DependencyReferencesNonexistentResource,    new MessageWithCode(2020, "A dependency element references a resource with identifier {0} that does not exist."));

            //File Processing Errors
            MappedValues.Add(ErrorCodes.Scorm11NoRootNamespaceURIError,             new MessageWithCode(3001, "SCORM 1.1 CSF XML does not contain a root namespace URI"));
            // Codes 3002 and 3003 are opposite checks: a file that is present but not listed, and
            // a file that is listed but absent. Both end with ": " and have no slot for the file
            // name.
            MappedValues.Add(ErrorCodes.FileNotReferencedError,                     new MessageWithCode(3002, "Found a file in the package directory that was not referenced in the SCORM manifest: "));
            MappedValues.Add(ErrorCodes.ReferencedFileNotFoundError,                new MessageWithCode(3003, "Found resource file listed in the SCORM manifest that was not found in package directory: "));
            MappedValues.Add(ErrorCodes.ResourceHrefNoFileNameError,                new MessageWithCode(3004, "The href attribute for this resource does not contain a file name."));
            // Codes 3005 and 3006 end with "href = " and carry no slot, so the href value is not
            // part of the stored text.
            MappedValues.Add(ErrorCodes.ResourceHrefCaseMismatchError,              new MessageWithCode(3005, "The case of the href attribute does not match the case of the file it references.  href = "));
            MappedValues.Add(ErrorCodes.ResourceHrefFileNotFoundError,              new MessageWithCode(3006, "The file referenced by the href attribute could not be found.  href = "));
            MappedValues.Add(ErrorCodes.FileElementMissingHrefError,                new MessageWithCode(3007, "There is a file element that is missing its required href attribute."));
            MappedValues.Add(ErrorCodes.SubmanifestMissingDefaultOrgError,          new MessageWithCode(3008, "An item references a submanifest which is missing the required default organization. The submanifest's identifier is: {0}."));
            // The single slot holds an identifier that may name either a resource or a
            // submanifest, as the text says.
            MappedValues.Add(ErrorCodes.SubmanifestDoesntExistError,                new MessageWithCode(3009, "An item element was found that references a resource/submanifest with the identifier '{0}' that does not exist."));

            //Metadata errors
            MappedValues.Add(ErrorCodes.CouldNotOpenExternalMetadataError,          new MessageWithCode(4001, "The external metadata referenced at {0} could not be opened. The specific exception was: {1}."));
            // Codes 4002 and 4003 share slot order: {0} is the raw field value, shown in quotes,
            // and {1} the parse error.
            MappedValues.Add(ErrorCodes.MetadataDurationParsingError,               new MessageWithCode(4002, "Error parsing the metadata's duration field ('{0}'): {1}"));
            MappedValues.Add(ErrorCodes.MetadataLearningTimeParsingError,           new MessageWithCode(4003, "Error parsing the metadata's typical learning time field ('{0}'): {1}"));

            //Package properties errors
            MappedValues.Add(ErrorCodes.PackagePropertiesInvalidError,              new MessageWithCode(5001, "The value specified for {0} ({1}) is not a valid {2} field. The specific error was: {3}."));
            MappedValues.Add(ErrorCodes.PackagePropertiesInvalidUseDefaultRollupError, new MessageWithCode(5002, "The value specified for {0} ({1}) is not a valid {2} field. Using default scoreRollupMode. The specific error was: {3}."));
            MappedValues.Add(ErrorCodes.NumberOfScoringObjectsMissingError,         new MessageWithCode(5003, "The value for Number Of Scoring Objects is missing.  Using default scoreRollupMode. This must be specified when scoreRollupMode = 'fixed average'"));
            // The range 0 to 1.0 is fixed in the text. {0} is the value supplied and {1} the value
            // it was changed to; for example, an input of 1.5 fills {0} with 1.5 and {1} with
            // whatever replacement the caller applied.
            MappedValues.Add(ErrorCodes.ThresholdScoreForCompletionConvertedWarning, new MessageWithCode(5004, "The value supplied for Threshhold Score for Completion ({0}) was outside the acceptable range of 0 - 1.0 and has been converted to {1}."));
            MappedValues.Add(ErrorCodes.ThresholdScoreForCompletionMissingError,    new MessageWithCode(5005, "The value for Threshold Score for Completion is missing. Will use default statusRollupMode. This must be specified when thresholdScoreForCompletion = 'complete when threshold score is met'."));

            //Sequencing Errors
            MappedValues.Add(ErrorCodes.SequencingCollectionNotParsedError,         new MessageWithCode(6001, "Sequencing data references sequencing collection ({0}) that was not parsed."));
            MappedValues.Add(ErrorCodes.SequencingDataCollectionCrossReferenceError,new MessageWithCode(6002, "Sequencing data collection references another sequencing collection. This is not allowed."));
            MappedValues.Add(ErrorCodes.SequencingAttributeInvalidError,            new MessageWithCode(6003, "An invalid value was detected for a {0}."));
            // Shares the number 6003 with the entry above. The two texts differ only by the
            // article before {0}, so the caller picks the key whose wording fits the noun it
            // passes.
            MappedValues.Add(ErrorCodes.SequencingAttributeInvalidNoAError,         new MessageWithCode(6003, "An invalid value was detected for {0}."));
            MappedValues.Add(ErrorCodes.SequencingAttributeInvalidForwardOnlyError, new MessageWithCode(6004, "An invalid value was detected for the Forward Only attribute."));
            MappedValues.Add(ErrorCodes.AttemptAbsoluteDurationLimitInvalidTimespanError,new MessageWithCode(6005, "The format of attemptAbsoluteDurationLimit is not a valid timespan."));
            // The message states that the value is still carried into the runtime's max time
            // allowed field, even though SCORM 2004 sequencing does not support it.
            MappedValues.Add(ErrorCodes.AttemptAbsoluteDurationLimitUnsupportedError, new MessageWithCode(6006, "Manifest uses the attemptAbsoluteDurationLimit which is not supported by SCORM 2004 sequencing (but it will be used to populate the runtime's max time allowed field)."));
            MappedValues.Add(ErrorCodes.SequencingValueInvalidError,                new MessageWithCode(6007, "An invalid value was detected for a {0}, the specific error was: {1}"));
            // The text states that only the first primary objective is kept. The keeping itself is
            // up to the code that raises this error.
            MappedValues.Add(ErrorCodes.MultiplePrimaryObjectivesError,             new MessageWithCode(6008, "More than one primary objective element was defined on an item. Only the first one will be imported."));
            MappedValues.Add(ErrorCodes.ObjectiveMissingIdError,                    new MessageWithCode(6009, "An objective was detected with no id attribute. Only primary objectives are allowed to omit the id attribute."));
            // {0} is what the objectives write and {1} the global objective id they all target.
            MappedValues.Add(ErrorCodes.MultipleObjectivesWriteToGlobalError,       new MessageWithCode(6010, "Multiple objectives in one item write {0} to global objective {1}"));
            MappedValues.Add(ErrorCodes.ObjectivesElementDoesnotContainPrimaryObjective,new MessageWithCode(6011, "An objectives element was detected to not contain a primaryobjective child element."));
            MappedValues.Add(ErrorCodes.ObjectiveIdMatchesButNotInCaseError,        new MessageWithCode(6012, "An adlseq:objective's objectiveID matches an existing imsss:primaryobjective's objectiveID but differs by case. These are seen as two different objectives because ID's are case-sensitive."));
            MappedValues.Add(ErrorCodes.TargetObjectiveIdMatchesButNotInCaseError,  new MessageWithCode(6013, "An adlseq:mapInfo's targetObjectiveID matches an existing imsss:mapInfo's targetObjectiveID but differs by case. These are seen as two different maps because ID's are case-sensitive."));
            MappedValues.Add(ErrorCodes.ObjectiveIdDoesnotMatchError,               new MessageWithCode(6014, "An invalid adlseq:objective was detected, objectiveID does not match an existing imsss:objective objectiveID"));
            MappedValues.Add(ErrorCodes.MapInfoWithoutTargetIdError,                new MessageWithCode(6015, "An invalid adlseq:mapInfo was detected, required attribute targetID not defined"));

            // Both this entry and 6017 take {0} as the kind of sequencing element. Both texts say
            // the rule is skipped.
            MappedValues.Add(ErrorCodes.ReferencedGlobalObjectiveNotDefined,        new MessageWithCode(6016, "A sequencing {0} references a global objective ('{1}') that is not defined. Check that the appropriate objective maps are in place. The rule will not be executed."));
            MappedValues.Add(ErrorCodes.SequenceWithoutValidAction,                 new MessageWithCode(6017, "A sequencing {0} does not have a valid action defined. The rule will be ignored."));
            // {0} is the action given in the manifest and {1} the rule type it did not match. The
            // text states that the rule type is changed on import.
            MappedValues.Add(ErrorCodes.SequencingActionDoesNotMatchRuleTypeError,  new MessageWithCode(6018, "In the manifest, the '{0}' sequencing action was given for a non-corresponding sequence rule of type '{1}'. The sequence rule type has been modified upon import to correctly represent the action given in the manifest."));
            MappedValues.Add(ErrorCodes.RollupConsiderationUnderSequencingRulesError, new MessageWithCode(6019, "A rollupConsiderations element was detected under the sequencingRules element. RollupConsiderations belong directoy underneath the Sequencing element, despite the improper example in Code Illustration 5-24."));
            MappedValues.Add(ErrorCodes.SelectionTimingUndefinedBehaviorError,      new MessageWithCode(6020, "A selectionTiming value of 'On Each New Attempt' was detected.  The behavior of this value is currently undefined."));
            // The four accepted names are listed in the text itself, so recognizing another
            // element also means updating this string.
            MappedValues.Add(ErrorCodes.InvalidPresentationElementToHideError,      new MessageWithCode(6021, "A presentation element specified an invalid element to hide. The element '{0}' was not recognized, valid choices are 'previous', 'continue', 'exit' and 'abandon'."));
            // Code 6022 quotes both the kind and the value through {0} and {1}; 6023 takes only
            // the setting name. Code 6026 below is the leaf-only counterpart of 6022.
            MappedValues.Add(ErrorCodes.SequencingLeafNodeError,                    new MessageWithCode(6022, "The {0} '{1}' was detected on a leaf node, but is only applicable to cluster nodes."));
            MappedValues.Add(ErrorCodes.SequencingSetLeafNodeError,                 new MessageWithCode(6023, "'{0}' was set on a leaf node, but is only applicable to cluster nodes."));
            MappedValues.Add(ErrorCodes.ExitActionLeafNodeError,                    new MessageWithCode(6024, "An Exit Action was detected in a sequencing rule on a leaf node, but they are only applicable to cluster nodes."));
            MappedValues.Add(ErrorCodes.RollupRuleLeafNodeError,                    new MessageWithCode(6025, "A Rollup Rule was detected on a leaf node, but they are only applicable to cluster nodes.  Leaf nodes may contain Rollup Controls, but not Rollup Rules."));
            MappedValues.Add(ErrorCodes.SequencingClusterNodeError,                 new MessageWithCode(6026, "The {0} '{1}' was detected on a cluster node, but is only applicable to leaf nodes."));
            // Codes 6027 to 6029 cover minNormalizedMeasure. In 6027 the value is out of range but
            // looks like a 100-point scale, and {2} is the replacement used. In 6028 it is out of
            // range with no replacement. In 6029 the element is present but empty, and the text
            // states it becomes 1.
            MappedValues.Add(ErrorCodes.MinNormalizedValue100PointRangeError,       new MessageWithCode(6027, "An invalid {0} was detected. The value '{1}' is outside of the allowed range of -1.0 to 1.0. It appears to be on a 100 point scale, using the value '{2}' instead."));
            MappedValues.Add(ErrorCodes.MinNormalizedValueInvalidRangeError,        new MessageWithCode(6028, "An invalid {0} was detected. The value '{1}' is outside of the allowed range of -1.0 to 1.0."));
            MappedValues.Add(ErrorCodes.MinNormalizedValueMissingValueError,        new MessageWithCode(6029, "An item's minNormalizedMeasure element is present but missing a value in the manifest. The minNormalizedMeasure has been defaulted to 1 upon import."));

            // States an ordering rule: the imsss:mapInfo that defines a targetID must appear
            // before the adlseq:mapInfo that names it. {0} is that targetID.
            MappedValues.Add(ErrorCodes.MapInfoNotPreviouslyDefined,                new MessageWithCode(6030, "An invalid adlseq:mapInfo was detected, the specified targetID {0} must be previously defined as the targetID of an imsss:mapInfo element"));
            MappedValues.Add(ErrorCodes.ObjectiveMapWithoutObjectiveIdError,        new MessageWithCode(6031, "An objective with a map must have an objective ID in order for the map to function."));
            // Ends with ": " and has no slot, so the list of unrecognized attributes is not part
            // of the stored text.
            MappedValues.Add(ErrorCodes.MapInfoElementsNotRecognizedAttribute,      new MessageWithCode(6032, "The following attributes in the primaryObjective.mapInfo element were not recognized: "));
            MappedValues.Add(ErrorCodes.RollupActionInvalidSyntaxError,             new MessageWithCode(6033, "An invalid syntax for rollup action was detected, but handled. The desired rollup action should be an attribute of the rollupAction element, not a text child."));
            MappedValues.Add(ErrorCodes.MultipleRuleConditionsError,                new MessageWithCode(6034, "Multiple sets of Rule Conditions were detected on a Sequencing Rule. A valid manifest should only contain one ruleConditions element per rule."));
            MappedValues.Add(ErrorCodes.InvalidConditionCombinationError,           new MessageWithCode(6035, "An invalid Condition Combination attribute was detected on a Sequencing Rule. The specific error was: {0}"));
            // Adds an "Error: " prefix to the same two-slot wording as 6007.
            MappedValues.Add(ErrorCodes.SequencingRollupInvalidError,               new MessageWithCode(6036, "Error: An invalid {0} was detected, the specific error was: {1}"));

            //SSP Errors
            MappedValues.Add(ErrorCodes.SSPEmptyBucketIdError,                      new MessageWithCode(7001, "A declared SSP Bucket has an empty bucketID attribute"));
            // Same wording as 1009 except that the element name is not quoted. {0} is the element
            // and {1} the limit.
            MappedValues.Add(ErrorCodes.SSPBucketIdTooLongError,                    new MessageWithCode(7002, "The value for element {0} was trimmed to its max length of {1} characters."));
            MappedValues.Add(ErrorCodes.SSPMissingRequiredError,                    new MessageWithCode(7003, "A declared SSP Bucket is missing the required {0}."));
            // Four slots: parameter name, bucket id, value given, value used. For example,
            // ("minimum", "b1", 5, 6) reads "The 'minimum' parameter for an SSP bucket (id: 'b1')
            // must be an even number. The value '5' was incremented to '6'."
            MappedValues.Add(ErrorCodes.SSPBucketOddNumberError,                    new MessageWithCode(7004, "The '{0}' parameter for an SSP bucket (id: '{1}') must be an even number. The value '{2}' was incremented to '{3}'."));
        }
    }
}
