/*
 * Reads a learning-object metadata block (a lom or record element) from a content package manifest
 * into typed fields, and exposes each field through a property whose setter cuts its text to a
 * fixed length as it is stored. Parse walks the sections in a set order: general, lifecycle,
 * meta-metadata, technical, educational, rights, relation, annotation and classification. It
 * builds helper objects from each element and mostly assigns them through the property setters, so
 * the setters' trimming applies to parsed data as well as to data set by callers. Problems inside
 * a section become parser warnings rather than exceptions. A failed item drops only that item,
 * while any other exception stops parsing with a warning and keeps the fields already assigned.
 * Length limits come from two places: the configured maximum persistable string length, which
 * covers the raw XML, the general description and the combined keywords, and the fixed per-field
 * limits inside the setters.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic {
    /// <summary>
    /// Object that represents the meta-data section in a SCORM 1.3 content package
    /// </summary>
    [Serializable, XmlInclude(typeof(Scorm11MetaData)), XmlInclude(typeof(ScormMetaData)), XmlInclude(typeof(AiccMetaData))]
    public class MetaDataInstance : ScormContentPlayerObject {
        /// <summary>
        /// Logger shared by every instance; in this class it only records that a Parse call has
        /// started.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(MetaDataInstance));
        /// <summary>
        /// Parse never assigns these four identifying values. They stay null or zero unless a
        /// caller sets them through ScormPackageId, ScormObjectId, ScormFileHref and MetadataIndex.
        /// </summary>
        private string scormPackageId;
        private string scormObjectId;
        private string scormFileHref;
        private int metadataIndex;
        /// <summary>
        /// Stays null when the raw outer XML given to Parse is longer than the configured maximum
        /// persistable string length.
        /// </summary>
        private string metadataXml;
        /// <summary>
        /// Array fields start as empty arrays and object fields start as fresh instances, so the
        /// getters return non-null values before Parse runs and for manifest sections that are
        /// absent.
        /// </summary>
        private CatalogEntry[] catalogEntries = new CatalogEntry[0];
        private LangString title = new LangString();
        private string[] languages = new string[0];
        private LangString descriptionOfLearningObject = new LangString();
        private LangString[] keywords = new LangString[0];
        private LangString[] coverages = new LangString[0];
        private SourcedVocabulary structure = new SourcedVocabulary();
        private SourcedVocabulary aggregationLevel = new SourcedVocabulary();
        private LangString versionNumber = new LangString();
        private SourcedVocabulary status = new SourcedVocabulary();
        private Contributor[] contributors = new Contributor[0];
        private CatalogEntry[] metadataCatalogEntries = new CatalogEntry[0];
        private Contributor[] metadataContributors = new Contributor[0];
        private string[] metadataSchemas = new string[0];
        private string metadataLanguage = "";
        private string[] formats = new string[0];
        private string technicalSize = "";
        private string[] technicalLocations = new string[0];
        private TechnicalRequirement[] technicalRequirements = new TechnicalRequirement[0];
        private LangString installationRemarks = new LangString();
        private LangString otherPlatformRequirements = new LangString();
        /// <summary>
        /// Zero-length default, kept when the manifest has no usable technical duration or when its
        /// text fails to parse.
        /// </summary>
        private ScormTimeSpan duration = new ScormTimeSpan(0);

        /// <summary>
        /// Educational-section values, filled by the educational block of Parse.
        /// </summary>
        private SourcedVocabulary interactivityType = new SourcedVocabulary();
        private SourcedVocabulary[] learningResourceTypes = new SourcedVocabulary[0];
        private SourcedVocabulary interactivityLevel = new SourcedVocabulary();
        private SourcedVocabulary semanticDensity = new SourcedVocabulary();
        private SourcedVocabulary[] intendedEndUserRoles = new SourcedVocabulary[0];
        private SourcedVocabulary[] educationalContexts = new SourcedVocabulary[0];
        private string[] typicalAgeRanges = new string[0];
        private SourcedVocabulary difficulty = new SourcedVocabulary();
        /// <summary>
        /// Starts as a zero span. Parse may attach a description to whatever span this field holds,
        /// even when the duration text itself did not parse.
        /// </summary>
        private ScormTimeSpan typicalLearningTime = new ScormTimeSpan(0);
        private string[] educationalDescriptions = new string[0];
        private string[] educationalLanguages = new string[0];

        private SourcedVocabulary cost = new SourcedVocabulary();
        private SourcedVocabulary copyrightAndOtherRestrictions = new SourcedVocabulary();
        private string rightsDescription = "";

        /// <summary>
        /// Relation-section values. relationResources can be built from either of the two relation
        /// layouts that Parse recognises.
        /// </summary>
        private SourcedVocabulary relationKind = new SourcedVocabulary();
        private RelationResource[] relationResources = new RelationResource[0];

        /// <summary>
        /// Annotation-section values. The vCard text can come from either a person/vcard element or
        /// an entity element.
        /// </summary>
        private string annotationPersonVcard = "";
        private ScormTime annotationDate = new ScormTime();
        private string annotationDescription = "";

        /// <summary>
        /// Classification-section values, taken from the first classification element only.
        /// </summary>
        private SourcedVocabulary classificationPurpose = new SourcedVocabulary();
        private LangString classificationDescription = new LangString();
        private LangString[] classificationKeywords = new LangString[0];
        private TaxonomicPath[] taxonomicPaths = new TaxonomicPath[0];

        /// <summary>
        /// Boolean flag indicating whether or not there is any data in this Metadata row
        /// </summary>
        private bool hasBeenInitialized = false;

        /// <summary>
        /// Null unless Parse finds one of the two recognised package-properties children under the
        /// technical element. It is overwritten, possibly with null, each time a technical element
        /// is parsed.
        /// </summary>
        private XmlElement packagePropertiesElement = null;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public MetaDataInstance() {
        }

        /// <summary>
        /// Method to parse the metadata portion of a course xml document and pull out the main bits <br/>
        /// into our custom built object model.
        /// </summary>
        /// <param name="elRoot">Root node of the metadata block of the imsmanifest</param>
        public void Parse(XmlElement elRoot) {
            // Parse is meant to be called once per block. Each section overwrites only the fields
            // it finds, so fields missing from the XML keep their earlier values.
            Logger.Info("Parsing metadata");
            // Running total of keyword text lengths from the general section. It is compared
            // against the configured limit once all keywords have been read.
            int totalKeySize = 0;
            // Set before any validation, so an instance reports itself initialized even when the
            // root is rejected or parsing aborts part way through.
            hasBeenInitialized = true;
            // This check sits outside the try block, so a null elRoot throws to the caller here
            // instead of becoming a warning. Text that is too long records a warning and leaves
            // metadataXml unchanged, but parsing continues.
            if (ValidateMaximumLength("Raw Metadata XML", elRoot.OuterXml)) {
                metadataXml = elRoot.OuterXml;
            }
            try {
                // LocalName ignores any namespace prefix, so lom and prefixed forms such as lom
                // with a prefix both pass. The exception thrown for other names is caught by this
                // method's final catch and becomes an aborted-parse warning, so the caller never
                // sees it.
                if (elRoot.LocalName != "lom" && elRoot.LocalName != "record") {
                    throw new ScormContentPlayerApplicationException("The Metadata.Parse method was passed an invalid node of type '" + elRoot.LocalName + "'. The valid nodes are 'lom' and 'record'.");
                }

                // Only the first general element is used. Each lookup is made once for the count
                // test and again to fetch the element.
                if (XmlFunctions.GetImmediateChildrenByName(elRoot, "general").Count > 0) {
                    XmlElement elGeneral = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRoot, "general")[0];
                    if (XmlFunctions.GetImmediateChildrenByName(elGeneral, "title").Count > 0) {
                        XmlElement elTitle = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elGeneral, "title")[0];
                        // The Title setter trims surrounding whitespace and cuts the text to 200
                        // characters.
                        Title = new LangString(elTitle);
                    }
                    if (XmlFunctions.GetImmediateChildrenByName(elGeneral, "description").Count > 0) {
                        XmlElement elDescription = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elGeneral, "description")[0];
                        LangString description = new LangString(elDescription);
                        // The description is checked against the configured maximum before
                        // assignment. When it is too long, a warning is added and Description
                        // keeps its previous value.
                        if (ValidateMaximumLength("Description", description.Text)) {
                            Description = description;
                        }
                    }

                    // Each language element contributes its text. The Languages setter then writes
                    // a copy cut to 100 characters back into this array.
                    ArrayList pNodes = XmlFunctions.GetImmediateChildrenByName(elGeneral, "language");
                    ArrayList languagesArray = new ArrayList();
                    foreach (XmlElement el in pNodes) {
                        languagesArray.Add(XmlFunctions.GetElementText(el));
                    }
                    Languages = languagesArray.ToArray(typeof (string)) as string[];

                    ArrayList elKeywordNodes = XmlFunctions.GetImmediateChildrenByName(elGeneral, "keyword");
                    // Note that according to SCORM the keyword element is by definition a langstring
                    // but all of the content packages we have seen have it as simply a string
                    languagesArray = new ArrayList();
                    // The keyword element itself is not used as a LangString. Each element child
                    // inside it becomes one, and non-element nodes such as whitespace text are
                    // skipped. A keyword holding two child elements therefore adds two entries.
                    foreach (XmlElement child in elKeywordNodes) {
                        foreach (XmlNode n in child) {
                            if (n.NodeType == XmlNodeType.Element) {
                                XmlElement el = (XmlElement)n;
                                LangString keyword = new LangString(el);
                                totalKeySize += keyword.Text.Length;
                                languagesArray.Add(keyword);
                            }
                        }
                    }
                    // With a configured maximum of 1000 and keyword texts of 600 and 500, the
                    // total is 1100, which exceeds 1000. No keywords are stored, Keywords keeps
                    // its earlier value, and the warning reports 1100 and 1000.
                    int max = ConfigurationManager.GetBaseSettings().MaxPersistableStringLength;
                    if (totalKeySize <= max) {
                        Keywords = languagesArray.ToArray(typeof (LangString)) as LangString[];
                    } else {
                        ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ResourceKeywordTooLongError), totalKeySize, max));
                    }

                    // Both element names are accepted for catalog entries. The CatalogEntries
                    // setter then cuts each entry's Catalog and Entry to 1000 characters.
                    ArrayList elCatalogEntryNodes = XmlFunctions.GetElementsByTagNameList(elGeneral, "catalogentry,identifier");
                    ArrayList catalogEntries = new ArrayList();
                    foreach (XmlElement el in elCatalogEntryNodes) {
                        catalogEntries.Add(new CatalogEntry(el));
                    }
                    CatalogEntries = catalogEntries.ToArray(typeof (CatalogEntry)) as CatalogEntry[];

                    // Every coverage element becomes a LangString. The Coverages setter trims each
                    // to 1000 characters but does not set the initialized flag.
                    ArrayList elCoverageNodes = XmlFunctions.GetImmediateChildrenByName(elGeneral, "coverage");
                    languagesArray = new ArrayList();
                    foreach (XmlElement el in elCoverageNodes) {
                        languagesArray.Add(new LangString(el));
                    }
                    Coverages = languagesArray.ToArray(typeof (LangString)) as LangString[];

                    // Only the first structure element is kept. Any further ones are ignored.
                    ArrayList elStructureNodes = XmlFunctions.GetImmediateChildrenByName(elGeneral, "structure");
                    if (elStructureNodes.Count > 0) {
                        XmlElement el = (XmlElement)elStructureNodes[0];
                        Structure = new SourcedVocabulary(el);
                    }

                    // The aggregation level accepts both capitalisations, and only the first match
                    // is used.
                    ArrayList elAggregationLevelNodes = XmlFunctions.GetElementsByTagNameList(elGeneral, "aggregationlevel,aggregationLevel");
                    if (elAggregationLevelNodes.Count > 0) {
                        XmlElement el = (XmlElement)elAggregationLevelNodes[0];
                        AggregationLevel = new SourcedVocabulary(el);
                    }
                }

                // The lifecycle section is accepted under either spelling. Only the first match
                // supplies version, status and contributors.
                ArrayList elLifecycleNodes = XmlFunctions.GetElementsByTagNameList(elRoot, "lifecycle,lifeCycle");
                if (elLifecycleNodes.Count > 0) {
                    XmlElement elLifecycle = (XmlElement)elLifecycleNodes[0];
                    if (XmlFunctions.GetImmediateChildrenByName(elLifecycle, "version").Count > 0) {
                        XmlElement elVersion = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elLifecycle, "version")[0];
                        // The Version setter cuts the text to 50 characters and then stores it
                        // through VersionNumber.
                        Version = new LangString(elVersion);
                    }
                    if (XmlFunctions.GetImmediateChildrenByName(elLifecycle, "status").Count > 0) {
                        XmlElement elStatus = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elLifecycle, "status")[0];
                        Status = new SourcedVocabulary(elStatus);
                    }

                    ArrayList elContributeNodes = XmlFunctions.GetImmediateChildrenByName(elLifecycle, "contribute");
                    ArrayList contributors = new ArrayList();
                    foreach (XmlElement el in elContributeNodes) {
                        // Each contributor is built first with the true flag and then, if that
                        // throws, with the false flag. If both throw, that contributor is dropped
                        // with a warning and the loop moves on to the rest.
                        try {
                            contributors.Add(new Contributor(el, true));
                        } catch {
                            try {
                                contributors.Add(new Contributor(el, false));
                            } catch {
                                ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ResourceContributorDatetimeError)));
                            }
                        }
                    }
                    // The Contributors setter cuts every entity string to 1000 characters and the
                    // role source and vocabulary to 255.
                    Contributors = contributors.ToArray(typeof (Contributor)) as Contributor[];
                }

                // Meta-metadata is accepted under either capitalisation. Its catalog entries and
                // contributors are stored apart from the general ones.
                ArrayList elMetametadataNodes = XmlFunctions.GetElementsByTagNameList(elRoot, "metaMetadata,metametadata");
                if (elMetametadataNodes.Count > 0) {
                    XmlElement elMetaMetadata = (XmlElement)elMetametadataNodes[0];
                    // Same element names as the general catalog entries, but the results go to
                    // MetadataCatalogEntries, whose setter uses MetaData-prefixed labels.
                    ArrayList elCatalogEntryNodes = XmlFunctions.GetElementsByTagNameList(elMetaMetadata, "catalogentry,identifier");
                    ArrayList catalogEntries = new ArrayList();
                    foreach (XmlElement el in elCatalogEntryNodes) {
                        catalogEntries.Add(new CatalogEntry(el));
                    }
                    MetadataCatalogEntries = catalogEntries.ToArray(typeof (CatalogEntry)) as CatalogEntry[];

                    // The same two-step construction as lifecycle contributors, but it reports a
                    // different error code so the warning shows which section failed.
                    ArrayList elContributeNodes = XmlFunctions.GetImmediateChildrenByName(elMetaMetadata, "contribute");
                    ArrayList contributors = new ArrayList();
                    foreach (XmlElement el in elContributeNodes) {
                        try {
                            contributors.Add(new Contributor(el, true));
                        } catch {
                            try {
                                contributors.Add(new Contributor(el, false));
                            } catch {
                                ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MetadataContributorDatetimeError)));
                            }
                        }
                    }
                    MetadataContributors = contributors.ToArray(typeof (Contributor)) as Contributor[];

                    // Schema names are accepted under both spellings. The MetadataSchemas setter
                    // cuts each one to 30 characters.
                    ArrayList elMetadataSchemaNodes = XmlFunctions.GetElementsByTagNameList(elMetaMetadata, "metadataSchema,metadatascheme");
                    ArrayList metaDataSchemas = new ArrayList();
                    foreach (XmlElement el in elMetadataSchemaNodes) {
                        metaDataSchemas.Add(XmlFunctions.GetElementText(el));
                    }
                    MetadataSchemas = metaDataSchemas.ToArray(typeof (string)) as string[];
                    // Only the first language element under meta-metadata is kept, cut to 100
                    // characters by MetadataLanguage.
                    if (XmlFunctions.GetImmediateChildrenByName(elMetaMetadata, "language").Count > 0) {
                        XmlElement elLanguage = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elMetaMetadata, "language")[0];
                        MetadataLanguage = XmlFunctions.GetElementText(elLanguage);
                    }
                }

                ////// Technical
                if (XmlFunctions.GetImmediateChildrenByName(elRoot, "technical").Count > 0) {
                    // Only the first technical element supplies formats, size, locations,
                    // requirements, remarks, duration and package properties.
                    XmlElement elTechnical = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRoot, "technical")[0];

                    // Every format element's text is collected. The Formats setter then cuts each
                    // to 500 characters.
                    ArrayList elFormatNodes = XmlFunctions.GetImmediateChildrenByName(elTechnical, "format");
                    ArrayList formatsArray = new ArrayList();
                    foreach (XmlElement el in elFormatNodes) {
                        formatsArray.Add(XmlFunctions.GetElementText(el));
                    }
                    Formats = formatsArray.ToArray(typeof (string)) as string[];

                    // Only the first size element counts. TechnicalSize stores its text cut to 30
                    // characters.
                    if (XmlFunctions.GetImmediateChildrenByName(elTechnical, "size").Count > 0) {
                        XmlElement elSize = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elTechnical, "size")[0];
                        TechnicalSize = XmlFunctions.GetElementText(elSize);
                    }

                    // Every location's text is kept, each cut to 1000 characters by the
                    // TechnicalLocations setter.
                    ArrayList elLocationNodes = XmlFunctions.GetImmediateChildrenByName(elTechnical, "location");
                    ArrayList locationsArray = new ArrayList();
                    foreach (XmlElement el in elLocationNodes) {
                        locationsArray.Add(XmlFunctions.GetElementText(el));
                    }
                    TechnicalLocations = locationsArray.ToArray(typeof (string)) as string[];

                    // Each requirement element becomes a TechnicalRequirement. A constructor
                    // exception here is not caught locally, so it aborts the rest of the parse
                    // through the final catch.
                    ArrayList elRequirementNodes = XmlFunctions.GetImmediateChildrenByName(elTechnical, "requirement");
                    ArrayList technicalRequirements = new ArrayList();
                    foreach (XmlElement el in elRequirementNodes) {
                        technicalRequirements.Add(new TechnicalRequirement(el));
                    }
                    TechnicalRequirements = technicalRequirements.ToArray(typeof (TechnicalRequirement)) as TechnicalRequirement[];

                    // Installation remarks accept both capitalisations. The first match is cut to
                    // 1000 characters.
                    ArrayList elInstallationRemarksNodes = XmlFunctions.GetElementsByTagNameList(elTechnical, "installationremarks,installationRemarks");
                    if (elInstallationRemarksNodes.Count > 0) {
                        XmlElement elInstallationRemarks = (XmlElement)elInstallationRemarksNodes[0];
                        InstallationRemarks = new LangString(elInstallationRemarks);
                    }

                    ArrayList elOtherPlatformRequirementsNodes = XmlFunctions.GetElementsByTagNameList(elTechnical, "otherplatformrequirements,otherPlatformRequirements");
                    if (elOtherPlatformRequirementsNodes.Count > 0) {
                        XmlElement elOtherPlatformRequirements = (XmlElement)elOtherPlatformRequirementsNodes[0];
                        OtherPlatformRequirements = new LangString(elOtherPlatformRequirements);
                    }

                    // The duration value can come from one of two layouts. durationValueElement
                    // stays null when neither yields an element, and Duration is then left
                    // unchanged.
                    if (XmlFunctions.GetImmediateChildrenByName(elTechnical, "duration").Count > 0) {
                        XmlElement elDuration = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elTechnical, "duration")[0];
                        XmlElement durationValueElement = null;
                        // When a date child exists, only its datetime child is consulted and every
                        // other child of duration is ignored. A date without a datetime child
                        // leaves the duration unset.
                        if (XmlFunctions.GetImmediateChildrenByName(elDuration, "date").Count > 0) {
                            //Support the commonly malformed duration like this:
                            //<duration>
                            //  <date>
                            //      <datetime>P90M</datetime>
                            //  </date>
                            //</duration>
                            XmlElement elDate = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elDuration, "date")[0];
                            if (XmlFunctions.GetImmediateChildrenByName(elDate, "datetime").Count > 0) {
                                durationValueElement = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elDate, "datetime")[0];
                            }
                        } else {
                            // Without a date child, the first element named datetime or duration
                            // under the duration element supplies the value.
                            ArrayList els = XmlFunctions.GetElementsByTagNameList(elDuration, "datetime,duration");
                            if (els.Count > 0) {
                                durationValueElement = (XmlElement)els[0];
                            }
                        }
                        // The inner text is trimmed before parsing. A ManifestFormatException
                        // becomes a warning that quotes the raw text and the message, and Duration
                        // keeps its old value; other exception types reach the final catch.
                        if (durationValueElement != null) {
                            try {
                                Duration = new ScormTimeSpan(durationValueElement.InnerText.Trim());
                            } catch (ManifestFormatException e) {
                                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MetadataDurationParsingError), durationValueElement.InnerText, e.Message));
                            }
                        }
                    }

                    //Using GetImmediateChildByName instead of GetElementsByTagNameList to keep it from finding
                    //sub-elements inside the package properties element.
                    PackagePropertiesElement = XmlFunctions.GetImmediateChildByName(elTechnical, "ScormEnginePackageProperties");
                    // This test reads the field just set through the property. When the first
                    // recognised element is missing, the second name is tried, and if both are
                    // missing the field ends up null.
                    if (packagePropertiesElement == null) {
                        PackagePropertiesElement = XmlFunctions.GetImmediateChildByName(elTechnical, "HSTMConfiguration");
                    }
                }

                ////// Educational
                if (XmlFunctions.GetImmediateChildrenByName(elRoot, "educational").Count > 0) {
                    // Only the first educational element is read. Most child names are accepted in
                    // both lower and camel case.
                    XmlElement elEducational = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRoot, "educational")[0];

                    // Only the first interactivity type element is used, whichever spelling it
                    // has.
                    ArrayList interactivityTypeNodes = XmlFunctions.GetElementsByTagNameList(elEducational, "interactivitytype,interactivityType");
                    if (interactivityTypeNodes.Count > 0) {
                        InteractivityType = new SourcedVocabulary((XmlElement)interactivityTypeNodes[0]);
                    }

                    // Every learning resource type becomes a SourcedVocabulary. The setter trims
                    // each source and vocabulary to 255 characters.
                    ArrayList elLearningResourceTypeNodes = XmlFunctions.GetElementsByTagNameList(elEducational, "learningresourcetype,learningResourceType");
                    ArrayList learningResourceTypes = new ArrayList();
                    foreach (XmlElement el in elLearningResourceTypeNodes) {
                        learningResourceTypes.Add(new SourcedVocabulary(el));
                    }
                    LearningResourceTypes = learningResourceTypes.ToArray(typeof (SourcedVocabulary)) as SourcedVocabulary[];

                    // The first interactivity level match is kept and any others are ignored.
                    ArrayList interactivityLevelNodes = XmlFunctions.GetElementsByTagNameList(elEducational, "interactivitylevel,interactivityLevel");
                    if (interactivityLevelNodes.Count > 0) {
                        InteractivityLevel = new SourcedVocabulary((XmlElement)interactivityLevelNodes[0]);
                    }

                    // The first semantic density match is kept and any others are ignored.
                    ArrayList semanticDensityNodes = XmlFunctions.GetElementsByTagNameList(elEducational, "semanticdensity,semanticDensity");
                    if (semanticDensityNodes.Count > 0) {
                        SemanticDensity = new SourcedVocabulary((XmlElement)semanticDensityNodes[0]);
                    }

                    // Every intended end user role is kept, with each source and vocabulary
                    // trimmed to 255 characters by the setter.
                    ArrayList elIntendedEndUserRoleNodes = XmlFunctions.GetElementsByTagNameList(elEducational, "intendedenduserrole,intendedEndUserRole");
                    ArrayList intendedEndUserRoles = new ArrayList();
                    foreach (XmlElement el in elIntendedEndUserRoleNodes) {
                        intendedEndUserRoles.Add(new SourcedVocabulary(el));
                    }
                    IntendedEndUserRoles = intendedEndUserRoles.ToArray(typeof (SourcedVocabulary)) as SourcedVocabulary[];

                    // Context is looked up under a single spelling only, among the child elements
                    // of educational.
                    ArrayList elContextNodes = XmlFunctions.GetImmediateChildrenByName(elEducational, "context");
                    ArrayList educationalContexts = new ArrayList();
                    foreach (XmlElement el in elContextNodes) {
                        educationalContexts.Add(new SourcedVocabulary(el));
                    }
                    EducationalContexts = educationalContexts.ToArray(typeof (SourcedVocabulary)) as SourcedVocabulary[];

                    // Age ranges are stored as plain text, each cut to 1000 characters by the
                    // TypicalAgeRanges setter.
                    ArrayList elTypicalAgeRangeNodes = XmlFunctions.GetElementsByTagNameList(elEducational, "typicalagerange,typicalAgeRange");
                    ArrayList typicalAgeRanges = new ArrayList();
                    foreach (XmlElement el in elTypicalAgeRangeNodes) {
                        typicalAgeRanges.Add(XmlFunctions.GetElementText(el));
                    }
                    TypicalAgeRanges = typicalAgeRanges.ToArray(typeof (string)) as string[];

                    // Only the first difficulty element is used.
                    ArrayList difficultyNodes = XmlFunctions.GetImmediateChildrenByName(elEducational, "difficulty");
                    if (difficultyNodes.Count > 0) {
                        Difficulty = new SourcedVocabulary((XmlElement)difficultyNodes[0]);
                    }
                    //"typicalLearningTime" and "typicallearningtime" are both accepted,
                    //as different SCORM 2004 editions spell the element differently
                    ArrayList typicalLearningTimeNodes = XmlFunctions.GetElementsByTagNameList(elEducational, "typicallearningtime,typicalLearningTime");
                    // Only the first typical learning time element is read. Its value element may
                    // be named duration or datetime.
                    if (typicalLearningTimeNodes.Count > 0) {
                        XmlElement typicalLearningTimeNode = (XmlElement)typicalLearningTimeNodes[0];
                        ArrayList durationNodes = XmlFunctions.GetElementsByTagNameList(typicalLearningTimeNode, "duration,datetime");
                        if (durationNodes.Count > 0) {
                            String durationStr = XmlFunctions.GetElementText((XmlElement)durationNodes[0]);
                            try {
                                // A parse failure records a warning with the raw text and leaves
                                // TypicalLearningTime at its previous value.
                                TypicalLearningTime = new ScormTimeSpan(durationStr);
                            } catch (ManifestFormatException e) {
                                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MetadataLearningTimeParsingError), durationStr, e.Message));
                            }
                        }
                        // The description is written onto whichever span the field holds after the
                        // parse attempt, bypassing the property. If PT1H parsed, it lands on the
                        // new span; if the text failed, it lands on the old zero span.
                        if (XmlFunctions.GetImmediateChildrenByName(typicalLearningTimeNode, "description").Count > 0) {
                            XmlElement elDescription = (XmlElement)XmlFunctions.GetImmediateChildrenByName(typicalLearningTimeNode, "description")[0];
                            typicalLearningTime.Description = new LangString(elDescription);
                        }
                    }

                    // Educational descriptions are kept as plain text rather than LangString, each
                    // cut to 1000 characters.
                    ArrayList elDescriptionNodes = XmlFunctions.GetImmediateChildrenByName(elEducational, "description");
                    ArrayList descriptions = new ArrayList();
                    foreach (XmlElement el in elDescriptionNodes) {
                        descriptions.Add(XmlFunctions.GetElementText(el));
                    }
                    EducationalDescriptions = descriptions.ToArray(typeof (string)) as string[];

                    // Educational languages are stored apart from the general Languages list, each
                    // cut to 100 characters.
                    ArrayList elEducationalLanguageNodes = XmlFunctions.GetImmediateChildrenByName(elEducational, "language");
                    ArrayList educationalLanguages = new ArrayList();
                    foreach (XmlElement el in elEducationalLanguageNodes) {
                        educationalLanguages.Add(XmlFunctions.GetElementText(el));
                    }
                    EducationalLanguages = educationalLanguages.ToArray(typeof (string)) as string[];
                }

                ////// Rights
                if (XmlFunctions.GetImmediateChildrenByName(elRoot, "rights").Count > 0) {
                    XmlElement elRights = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRoot, "rights")[0];

                    if (XmlFunctions.GetImmediateChildrenByName(elRights, "cost").Count > 0) {
                        XmlElement elCost = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRights, "cost")[0];
                        Cost = new SourcedVocabulary(elCost);
                    }

                    // Both capitalisations are accepted, and the first match is used.
                    ArrayList copyrightAndOtherRestrictionsNodes = XmlFunctions.GetElementsByTagNameList(elRights, "copyrightAndOtherRestrictions,copyrightandotherrestrictions");
                    if (copyrightAndOtherRestrictionsNodes.Count > 0) {
                        CopyrightAndOtherRestrictions = new SourcedVocabulary((XmlElement)copyrightAndOtherRestrictionsNodes[0]);
                    }
                }

                ////// Relation
                if (XmlFunctions.GetImmediateChildrenByName(elRoot, "relation").Count > 0) {
                    XmlElement elRelation = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRoot, "relation")[0];

                    if (XmlFunctions.GetImmediateChildrenByName(elRelation, "kind").Count > 0) {
                        XmlElement elKind = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRelation, "kind")[0];
                        // A failure to build the kind is recorded with the element's outer XML and
                        // the exception message. RelationKind then keeps its previous value and
                        // parsing continues.
                        try {
                            RelationKind = new SourcedVocabulary(elKind);
                        } catch (Exception e) {
                            ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.RelationKindError), elKind.OuterXml, e.Message));
                        }
                    }

                    ArrayList relationResources = new ArrayList();
                    bool isCatalogEntryFormat = false;
                    // The presence of any catalogentry child selects the catalog-entry layout.
                    // Otherwise each resource element is parsed as a complete relation resource.
                    ArrayList catalogEntryNodes = XmlFunctions.GetImmediateChildrenByName(elRelation, "catalogentry");
                    if (catalogEntryNodes.Count > 0) {
                        isCatalogEntryFormat = true;
                    }
                    if (isCatalogEntryFormat) {
                        // In the catalog-entry layout, the description comes from the first
                        // description element of the first resource. It stays an empty LangString
                        // when there is none.
                        LangString description = new LangString();
                        ArrayList resourceNodes = XmlFunctions.GetImmediateChildrenByName(elRelation, "resource");
                        if (resourceNodes.Count > 0) {
                            XmlElement resourceElement = resourceNodes[0] as XmlElement;
                            ArrayList descriptionList = XmlFunctions.GetImmediateChildrenByName(resourceElement, "description");
                            if (descriptionList.Count > 0) {
                                XmlElement descriptionNode = descriptionList[0] as XmlElement;
                                description = new LangString(descriptionNode);
                            }
                        }

                        // One RelationResource is made per catalog entry, and all of them share
                        // the same description object. Two catalog entries and one resource with a
                        // description therefore give two entries that point at one LangString.
                        foreach (XmlElement catalogEntryNode in catalogEntryNodes) {
                            RelationResource rr = new RelationResource();
                            rr.Description = description;
                            rr.Identifier = new CatalogEntry(catalogEntryNode);
                            relationResources.Add(rr);
                        }
                    } else {
                        // Each resource is built on its own. Ones that throw are skipped with a
                        // warning that includes their XML, and the rest are still kept.
                        ArrayList resourceNodes = XmlFunctions.GetImmediateChildrenByName(elRelation, "resource");
                        foreach (XmlElement resourceNode in resourceNodes) {
                            try {
                                RelationResource relationResource = new RelationResource(resourceNode);
                                relationResources.Add(relationResource);
                            } catch (Exception e) {
                                ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.RelationResourceError), resourceNode.OuterXml, e.Message));
                            }
                        }
                    }
                    // The RelationResources setter cuts identifier catalog and entry to 1000
                    // characters and descriptions to 1000.
                    RelationResources = relationResources.ToArray(typeof (RelationResource)) as RelationResource[];
                }

                ////// Annotation
                if (XmlFunctions.GetImmediateChildrenByName(elRoot, "annotation").Count > 0) {
                    // Only the first annotation element is read.
                    XmlElement elAnnotation = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRoot, "annotation")[0];

                    // The vCard text is taken from person/vcard when that pair exists.
                    if (XmlFunctions.GetImmediateChildrenByName(elAnnotation, "person").Count > 0) {
                        XmlElement elAnnotationEntity = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elAnnotation, "person")[0];
                        if (XmlFunctions.GetImmediateChildrenByName(elAnnotationEntity, "vcard").Count > 0) {
                            XmlElement elAnnotationVcard = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elAnnotationEntity, "vcard")[0];
                            AnnotationPersonVcard = XmlFunctions.GetElementText(elAnnotationVcard);
                        }
                    }
                    // An entity element's text is assigned after the person vCard, so it replaces
                    // that value when both are present.
                    if (XmlFunctions.GetImmediateChildrenByName(elAnnotation, "entity").Count > 0) {
                        XmlElement elAnnotationEntity = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elAnnotation, "entity")[0];
                        AnnotationPersonVcard = XmlFunctions.GetElementText(elAnnotationEntity);
                    }

                    // Takes the text of the first description whose parent is the annotation
                    // element and stops there, cut to 1000 characters by the setter.
                    if (XmlFunctions.GetImmediateChildrenByName(elAnnotation, "description").Count > 0) {
                        foreach (XmlElement elAnnotationDescription in XmlFunctions.GetImmediateChildrenByName(elAnnotation, "description")) {
                            if (elAnnotationDescription.ParentNode == elAnnotation) {
                                AnnotationDescription = XmlFunctions.GetElementText(elAnnotationDescription);
                                break;
                            }
                        }
                    }

                    if (XmlFunctions.GetImmediateChildrenByName(elAnnotation, "date").Count > 0) {
                        XmlElement elAnnotationDate = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elAnnotation, "date")[0];
                        // AnnotationDate is assigned directly, without trimming and without
                        // setting the initialized flag.
                        AnnotationDate = new ScormTime(elAnnotationDate, false);
                    }


                }

                ////// Classification
                if (XmlFunctions.GetImmediateChildrenByName(elRoot, "classification").Count > 0) {
                    // Only the first classification element is read.
                    XmlElement elClassification = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elRoot, "classification")[0];

                    if (XmlFunctions.GetImmediateChildrenByName(elClassification, "purpose").Count > 0) {
                        XmlElement elPurpose = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elClassification, "purpose")[0];
                        ClassificationPurpose = new SourcedVocabulary(elPurpose);
                    }

                    // The classification description is cut to 2000 characters, the largest fixed
                    // limit in this class.
                    if (XmlFunctions.GetImmediateChildrenByName(elClassification, "description").Count > 0) {
                        XmlElement elDescription = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elClassification, "description")[0];
                        ClassificationDescription = new LangString(elDescription);
                    }

                    // Unlike general keywords, each keyword element itself becomes the LangString,
                    // and no combined size limit is applied. Each one is cut to 1000 characters.
                    ArrayList elKeywordNodes = XmlFunctions.GetImmediateChildrenByName(elClassification, "keyword");
                    ArrayList keywords = new ArrayList();
                    foreach (XmlElement el in elKeywordNodes) {
                        keywords.Add(new LangString(el));
                    }
                    ClassificationKeywords = keywords.ToArray(typeof (LangString)) as LangString[];

                    // Taxon paths are accepted under both capitalisations. Paths whose constructor
                    // throws are skipped with a warning, and the rest are kept.
                    ArrayList elTaxonomicPathNodes = XmlFunctions.GetElementsByTagNameList(elClassification, "taxonpath,taxonPath");
                    ArrayList taxonomicPathsArray = new ArrayList();
                    foreach (XmlElement elTaxonomicPath in elTaxonomicPathNodes) {
                        try {
                            TaxonomicPath taxonomicPath = new TaxonomicPath(elTaxonomicPath);
                            taxonomicPathsArray.Add(taxonomicPath);
                        } catch (Exception e) {
                            ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.TaxonomicPathError), elTaxonomicPath.OuterXml, e.Message));
                        }
                    }
                    TaxonomicPaths = taxonomicPathsArray.ToArray(typeof (TaxonomicPath)) as TaxonomicPath[];
                }
            } catch (Exception e) {
                // Catch-all for the whole parse. A rejected root named metadata, for example,
                // yields a single aborted-parse warning carrying the invalid-node message, with no
                // section parsed.
                ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MetadataParsingAbortedError), e.Message));
            }
        }

        /// <summary>
        /// Returns true when value fits within the configured maximum persistable string length.
        /// Otherwise it records a warning naming the field and both lengths and returns false.
        /// </summary>
        private bool ValidateMaximumLength(string name, string value) {
            int max = ConfigurationManager.GetBaseSettings().MaxPersistableStringLength;
            // The comparison is strictly greater-than. With a maximum of 4000, a value of 4000
            // characters passes and one of 4001 fails. A null value throws here.
            if (value.Length > max) {
                ParserWarnings.Add(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ObjectLengthTooLongError), name, value.Length, max));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Method to produce a javascript object to represent a metadata instance. 
        /// </summary>
        /// <param name="tabPrefix">Tab string to be used before each line.</param>
        /// <returns>A javascript object string to represent a metadata instance.</returns>
        public override string ToJavaScriptObject(string tabPrefix) {
            throw new NotImplementedException("This is not used at the moment.");
        }

        /// <summary>Gets or sets the raw xml of the metadata block.</summary>
        public string MetadataXml {
            // The raw XML can be replaced without the length check that Parse applies and without
            // setting the initialized flag.
            get {
                return metadataXml;
            }
            set {
                metadataXml = value;
            }
        }

        /// <summary>Gets or sets the LOM Title of the corresponding SCO.</summary>
        public LangString Title {
            get {
                return title;
            }

            // The text is trimmed before it is stored, and the same LangString instance the caller
            // passed in is kept.
            set {
                hasBeenInitialized = true;
                TrimLangStringToLength(value, 200, "Title");
                title = value;
            }
        }

        /// <summary>Gets or sets the LOM Description of the corresponding SCO.</summary>
        public LangString Description {
            get {
                return DescriptionOfLearningObject;
            }

            // Sets the initialized flag and then stores the value through
            // DescriptionOfLearningObject, which applies no length limit.
            set {
                hasBeenInitialized = true;
                DescriptionOfLearningObject = value;
            }
        }

        /// <summary>Gets or sets the LOM Version number of the corresponding SCO.</summary>
        public LangString Version {
            get {
                return VersionNumber;
            }

            // Cuts the text to 50 characters and marks the instance initialized before handing it
            // to VersionNumber.
            set {
                hasBeenInitialized = true;
                TrimLangStringToLength(value, 50, "Version");
                VersionNumber = value;
            }
        }

        /// <summary>Gets or sets the LOM Catalog Entries of the corresponding SCO.</summary>
        public CatalogEntry[] CatalogEntries {
            get {
                return catalogEntries;
            }

            // Catalog and Entry are replaced on the entries inside the caller's array, each cut to
            // 1000 characters. A null array throws at value.Length.
            set {
                hasBeenInitialized = true;
                for (int i = 0; i < value.Length; i++) {
                    value[i].Catalog = TrimToLength(value[i].Catalog, 1000, "Catalog");
                    value[i].Entry = TrimToLength(value[i].Entry, 1000, "Entry");
                }
                catalogEntries = value;
            }
        }

        /// <summary>Gets or sets the LOM Duration of the corresponding SCO.</summary>
        public ScormTimeSpan Duration {
            get {
                return duration;
            }

            // The value is stored as given. The only effect beyond assignment is marking the
            // instance initialized.
            set {
                hasBeenInitialized = true;
                duration = value;
            }
        }

        /// <summary>Gets or sets the LOM Languages of the corresponding SCO.</summary>
        public string[] Languages {
            get {
                return languages;
            }

            // The trimmed strings are written back into the array that was passed in, which is
            // then kept as the field.
            set {
                hasBeenInitialized = true;
                for (int i = 0; i < value.Length; i++) {
                    value[i] = TrimToLength(value[i], 100, "Language");
                }
                languages = value;
            }
        }

        /// <summary>Gets or sets the LOM Description of the Object as a whole.</summary>
        public LangString DescriptionOfLearningObject {
            get {
                return descriptionOfLearningObject;
            }

            // No trimming and no flag change here. Description is the route that also marks the
            // instance initialized.
            set {
                descriptionOfLearningObject = value;
            }
        }

        /// <summary>Gets or sets the LOM Keywords of the corresponding SCO.</summary>
        public LangString[] Keywords {
            get {
                return keywords;
            }

            // Each keyword is cut to 1000 characters. This is separate from the combined
            // configured limit that Parse checks before calling this setter.
            set {
                hasBeenInitialized = true;
                for (int i = 0; i < value.Length; i++) {
                    TrimLangStringToLength(value[i], 1000, "Keyword");
                }
                keywords = value;
            }
        }

        /// <summary>Gets or sets the LOM Coverages of the corresponding SCO.</summary>
        public LangString[] Coverages {
            get {
                return coverages;
            }

            // Trims each coverage to 1000 characters but, unlike Keywords, does not mark the
            // instance initialized.
            set {
                for (int i = 0; i < value.Length; i++) {
                    TrimLangStringToLength(value[i], 1000, "Coverage");
                }
                coverages = value;
            }
        }

        /// <summary>Gets or sets the LOM Structure of the corresponding SCO.</summary>
        public SourcedVocabulary Structure {
            get {
                return structure;
            }

            // Source and Vocabulary are each cut to 255 characters. A null value throws when
            // Source is read.
            set {
                TrimLangStringToLength(value.Source, 255, "Structure Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Structure Value");
                structure = value;
            }
        }

        /// <summary>Gets or sets the LOM Aggregation Level of the corresponding SCO.</summary>
        public SourcedVocabulary AggregationLevel {
            get {
                return aggregationLevel;
            }

            set {
                TrimLangStringToLength(value.Source, 255, "Aggregation Level Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Aggregation Level Value");
                aggregationLevel = value;
            }
        }

        /// <summary>Gets or sets the LOM Version Number of the corresponding SCO.</summary>
        public LangString VersionNumber {
            get {
                return versionNumber;
            }

            // Stores the value without trimming. The Version setter applies the 50-character limit
            // before it calls this.
            set {
                versionNumber = value;
            }
        }

        /// <summary>Gets or sets the LOM Status of the corresponding SCO.</summary>
        public SourcedVocabulary Status {
            get {
                return status;
            }

            // Status source and vocabulary are each cut to 255 characters, and the instance itself
            // is stored.
            set {
                TrimLangStringToLength(value.Source, 255, "Status Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Status Value");
                status = value;
            }
        }

        /// <summary>Gets or sets the LOM Contributors of the corresponding SCO.</summary>
        public Contributor[] Contributors {
            get {
                return contributors;
            }

            // Each contributor needs non-null Entities and Role. Entities are replaced in place,
            // cut to 1000 characters, and the role parts are cut to 255.
            set {
                for (int i = 0; i < value.Length; i++) {
                    for (int j = 0; j < value[i].Entities.Length; j++) {
                        value[i].Entities[j] = TrimToLength(value[i].Entities[j], 1000, "Contributor Entity");
                    }
                    TrimLangStringToLength(value[i].Role.Source, 255, "Contributor Role Source");
                    TrimLangStringToLength(value[i].Role.Vocabulary, 255, "Contributor Role Value");
                }
                contributors = value;
            }
        }

        /// <summary>Gets or sets the LOM Meta Metadata Catalog Entries of the corresponding SCO.</summary>
        public CatalogEntry[] MetadataCatalogEntries {
            get {
                return metadataCatalogEntries;
            }

            // Same trimming as CatalogEntries, but under MetaData-prefixed labels and without
            // marking the instance initialized.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i].Catalog = TrimToLength(value[i].Catalog, 1000, "MetaData Catalog");
                    value[i].Entry = TrimToLength(value[i].Entry, 1000, "MetaData Entry");
                }
                metadataCatalogEntries = value;
            }
        }

        /// <summary>Gets or sets the LOM Meta Metadata Contributors of the corresponding SCO.</summary>
        public Contributor[] MetadataContributors {
            get {
                return metadataContributors;
            }

            // Same rules as Contributors, applied to the meta-metadata contributor list.
            set {
                for (int i = 0; i < value.Length; i++) {
                    for (int j = 0; j < value[i].Entities.Length; j++) {
                        value[i].Entities[j] = TrimToLength(value[i].Entities[j], 1000, "MetaData Contributor Entity");
                    }
                    TrimLangStringToLength(value[i].Role.Source, 255, "MetaData Contributor Role Source");
                    TrimLangStringToLength(value[i].Role.Vocabulary, 255, "MetaData Contributor Role Value");
                }
                metadataContributors = value;
            }
        }

        /// <summary>Gets or sets the LOM Meta Metadata Schemas of the corresponding SCO.</summary>
        public string[] MetadataSchemas {
            get {
                return metadataSchemas;
            }

            // Each schema name is cut to 30 characters, and the result is written back into the
            // passed array.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i] = TrimToLength(value[i], 30, "MetaData Schema");
                }
                metadataSchemas = value;
            }
        }

        /// <summary>Gets or sets the LOM Meta Metadata Language of the corresponding SCO.</summary>
        public string MetadataLanguage {
            get {
                return metadataLanguage;
            }

            // The stored value is the result of TrimToLength with a 100-character limit.
            set {
                metadataLanguage = TrimToLength(value, 100, "MetaData Language");
            }
        }

        /// <summary>Gets or sets the LOM Formats of the corresponding SCO.</summary>
        public string[] Formats {
            get {
                return formats;
            }

            // Each format string is cut to 500 characters, in place in the given array.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i] = TrimToLength(value[i], 500, "Format");
                }
                formats = value;
            }
        }

        /// <summary>Gets or sets the LOM Size of the corresponding SCO.</summary>
        public string TechnicalSize {
            get {
                return technicalSize;
            }

            // The stored size text is cut to 30 characters.
            set {
                technicalSize = TrimToLength(value, 30, "Size");
            }
        }

        /// <summary>Gets or sets the LOM Locations of the corresponding SCO.</summary>
        public string[] TechnicalLocations {
            get {
                return technicalLocations;
            }

            // Each location is cut to 1000 characters, in place in the given array.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i] = TrimToLength(value[i], 1000, "Location");
                }
                technicalLocations = value;
            }
        }

        /// <summary>Gets or sets the LOM Technical Requirements of the corresponding SCO.</summary>
        public TechnicalRequirement[] TechnicalRequirements {
            get {
                return technicalRequirements;
            }

            // Version bounds are cut to 30 characters and the name and type vocabularies to 255.
            // Each requirement needs non-null Name and Type.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i].MaximumVersion = TrimToLength(value[i].MaximumVersion, 30, "Technical Req Max Version");
                    value[i].MinimumVersion = TrimToLength(value[i].MinimumVersion, 30, "Technical Req Min Version");
                    TrimLangStringToLength(value[i].Name.Source, 255, "Technical Req Name Source");
                    TrimLangStringToLength(value[i].Name.Vocabulary, 255, "Technical Req Name Value");
                    TrimLangStringToLength(value[i].Type.Source, 255, "Technical Req Type Source");
                    TrimLangStringToLength(value[i].Type.Vocabulary, 255, "Technical Type Name Value");
                }
                technicalRequirements = value;
            }
        }

        /// <summary>Gets or sets the LOM Installation Remarks of the corresponding SCO.</summary>
        public LangString InstallationRemarks {
            get {
                return installationRemarks;
            }

            // Installation remarks are cut to 1000 characters, and the same instance is then
            // stored.
            set {
                TrimLangStringToLength(value, 1000, "Installation Remarks");
                installationRemarks = value;
            }
        }

        /// <summary>Gets or sets the LOM Other Platform Requirements of the corresponding SCO.</summary>
        public LangString OtherPlatformRequirements {
            get {
                return otherPlatformRequirements;
            }

            // Other platform requirements are cut to 1000 characters, and the same instance is
            // then stored.
            set {
                TrimLangStringToLength(value, 1000, "Other Platform Requirements");
                otherPlatformRequirements = value;
            }
        }

        //PUBLIC ACCESSORS to private member variables
        /// <summary>Gets or sets the LOM Learning Resource Types of the corresponding SCO.</summary>
        public SourcedVocabulary[] LearningResourceTypes {
            get {
                return learningResourceTypes;
            }

            // Each learning resource type has its source and vocabulary cut to 255 characters.
            set {
                for (int i = 0; i < value.Length; i++) {
                    TrimLangStringToLength(value[i].Source, 255, "Learning Resource Type Source");
                    TrimLangStringToLength(value[i].Vocabulary, 255, "Learning Resource Type Value");
                }
                learningResourceTypes = value;
            }
        }

        /// <summary>Gets or sets the LOM Interactivity Type of the corresponding SCO.</summary>
        public SourcedVocabulary InteractivityType {
            get {
                return interactivityType;
            }

            // Interactivity type source and vocabulary are cut to 255 characters before storage.
            set {
                TrimLangStringToLength(value.Source, 255, "Interactivity Type Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Interactivity Type Value");
                interactivityType = value;
            }
        }

        /// <summary>Gets or sets the LOM Interactivity Level of the corresponding SCO.</summary>
        public SourcedVocabulary InteractivityLevel {
            get {
                return interactivityLevel;
            }

            // Interactivity level source and vocabulary are cut to 255 characters before storage.
            set {
                TrimLangStringToLength(value.Source, 255, "Interactivity Level Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Interactivity Level Value");
                interactivityLevel = value;
            }
        }

        /// <summary>Gets or sets the LOM Semantic Density of the corresponding SCO.</summary>
        public SourcedVocabulary SemanticDensity {
            get {
                return semanticDensity;
            }

            // Semantic density source and vocabulary are cut to 255 characters before storage.
            set {
                TrimLangStringToLength(value.Source, 255, "Semantic Density Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Semantic Density Value");
                semanticDensity = value;
            }
        }

        /// <summary>Gets or sets the LOM Difficulty of the corresponding SCO.</summary>
        public SourcedVocabulary Difficulty {
            get {
                return difficulty;
            }

            // Difficulty source and vocabulary are cut to 255 characters before storage.
            set {
                TrimLangStringToLength(value.Source, 255, "Difficulty Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Difficulty Value");
                difficulty = value;
            }
        }

        /// <summary>Gets or sets the LOM Intended End User Roles of the corresponding SCO.</summary>
        public SourcedVocabulary[] IntendedEndUserRoles {
            get {
                return intendedEndUserRoles;
            }

            // Each role's source and vocabulary is cut to 255 characters.
            set {
                for (int i = 0; i < value.Length; i++) {
                    TrimLangStringToLength(value[i].Source, 255, "Intended End User Role Source");
                    TrimLangStringToLength(value[i].Vocabulary, 255, "Intended End User Role Value");
                }
                intendedEndUserRoles = value;
            }
        }

        /// <summary>Gets or sets the LOM Educational Contexts of the corresponding SCO.</summary>
        public SourcedVocabulary[] EducationalContexts {
            get {
                return educationalContexts;
            }

            // Each context's source and vocabulary is cut to 255 characters.
            set {
                for (int i = 0; i < value.Length; i++) {
                    TrimLangStringToLength(value[i].Source, 255, "Educational Context Source");
                    TrimLangStringToLength(value[i].Vocabulary, 255, "Educational Context Value");
                }
                educationalContexts = value;
            }
        }

        /// <summary>Gets or sets the LOM Typical Age Ranges of the corresponding SCO.</summary>
        public string[] TypicalAgeRanges {
            get {
                return typicalAgeRanges;
            }

            // Each age range is cut to 1000 characters, in place in the given array.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i] = TrimToLength(value[i], 1000, "Typical Age Range");
                }

                typicalAgeRanges = value;
            }
        }

        /// <summary>Gets or sets the LOM Educational Descriptions of the corresponding SCO.</summary>
        public string[] EducationalDescriptions {
            get {
                return educationalDescriptions;
            }

            // Each description is cut to 1000 characters, in place in the given array.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i] = TrimToLength(value[i], 1000, "Educational Description");
                }
                educationalDescriptions = value;
            }
        }

        /// <summary>Gets or sets the LOM Educational Languages of the corresponding SCO.</summary>
        public string[] EducationalLanguages {
            get {
                return educationalLanguages;
            }

            // Each language code is cut to 100 characters, matching the limit used for the general
            // Languages list.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i] = TrimToLength(value[i], 100, "Educational Language");
                }
                educationalLanguages = value;
            }
        }

        /// <summary>Gets or sets the LOM Rights Description of the corresponding SCO.</summary>
        public string RightsDescription {
            get {
                return rightsDescription;
            }

            // The only route that fills rightsDescription, cut to 1000 characters.
            set {
                rightsDescription = TrimToLength(value, 1000, "Rights Description");
            }
        }

        /// <summary>Gets or sets the LOM typicalLearningTime of the corresponding SCO.</summary>
        public ScormTimeSpan TypicalLearningTime {
            get {
                return typicalLearningTime;
            }

            // The span is stored as given and the instance is marked initialized. Parse can later
            // set its Description through the field.
            set {
                hasBeenInitialized = true;
                typicalLearningTime = value;
            }
        }

        /// <summary>Gets or sets the LOM Cost of the corresponding SCO.</summary>
        public SourcedVocabulary Cost {
            get {
                return cost;
            }

            // Cost source and vocabulary are cut to 255 characters before storage.
            set {
                TrimLangStringToLength(value.Source, 255, "Cost Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Cost Value");
                cost = value;
            }
        }

        /// <summary>Gets or sets the LOM CopyrightAndOtherRestrictions of the corresponding SCO.</summary>
        public SourcedVocabulary CopyrightAndOtherRestrictions {
            get {
                return copyrightAndOtherRestrictions;
            }

            set {
                TrimLangStringToLength(value.Source, 255, "Copyright Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Copyright Value");
                copyrightAndOtherRestrictions = value;
            }
        }

        /// <summary>Gets or sets the LOM Classification Purpose of the corresponding SCO.</summary>
        public SourcedVocabulary ClassificationPurpose {
            get {
                return classificationPurpose;
            }

            // Purpose source and vocabulary are cut to 255 characters before storage.
            set {
                TrimLangStringToLength(value.Source, 255, "Classification Purpose Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Classification Purpose Value");
                classificationPurpose = value;
            }
        }

        /// <summary>Gets or sets the LOM Relation Kind of the corresponding SCO.</summary>
        public SourcedVocabulary RelationKind {
            get {
                return relationKind;
            }

            // Kind source and vocabulary are cut to 255 characters before storage.
            set {
                TrimLangStringToLength(value.Source, 255, "Relation Kind Source");
                TrimLangStringToLength(value.Vocabulary, 255, "Relation Kind Value");
                relationKind = value;
            }
        }

        /// <summary>Gets or sets the LOM Relations of the corresponding SCO.</summary>
        public RelationResource[] RelationResources {
            get {
                return relationResources;
            }

            // Each resource needs non-null Identifier and Description. Identifier parts are
            // replaced in place, and each description is cut to 1000 characters.
            set {
                for (int i = 0; i < value.Length; i++) {
                    value[i].Identifier.Catalog = TrimToLength(value[i].Identifier.Catalog, 1000, "Relation Resource Id Catalog");
                    value[i].Identifier.Entry = TrimToLength(value[i].Identifier.Entry, 1000, "Relation Resource Id Entry");
                    TrimLangStringToLength(value[i].Description, 1000, "Relation Resource Description");
                }
                relationResources = value;
            }
        }

        /// <summary>Gets or sets the LOM Annotation Entity Vcard of the corresponding SCO.</summary>
        public string AnnotationPersonVcard {
            get {
                return annotationPersonVcard;
            }

            // The stored vCard text is cut to 1000 characters.
            set {
                annotationPersonVcard = TrimToLength(value, 1000, "Annotation Entity Vcard");
            }
        }

        /// <summary>Gets or sets the LOM Annotation Date of the corresponding SCO.</summary>
        public ScormTime AnnotationDate {
            get {
                return annotationDate;
            }

            // The date is stored as given, with no length handling.
            set {
                annotationDate = value;
            }
        }

        /// <summary>Gets or sets the LOM Annotation Description of the corresponding SCO.</summary>
        public string AnnotationDescription {
            get {
                return annotationDescription;
            }

            // The stored annotation description is cut to 1000 characters.
            set {
                annotationDescription = TrimToLength(value, 1000, "Annotation Description");
            }
        }

        /// <summary>Gets or sets the LOM Classification Description of the corresponding SCO.</summary>
        public LangString ClassificationDescription {
            get {
                return classificationDescription;
            }

            // The 2000-character limit here is larger than the other description fields use.
            set {
                TrimLangStringToLength(value, 2000, "Annotation Description");
                classificationDescription = value;
            }
        }

        /// <summary>Gets or sets the LOM Classification Keywords of the corresponding SCO.</summary>
        public LangString[] ClassificationKeywords {
            get {
                return classificationKeywords;
            }

            // Each classification keyword is cut to 1000 characters.
            set {
                for (int i = 0; i < value.Length; i++) {
                    TrimLangStringToLength(value[i], 1000, "Classification Keyword");
                }
                classificationKeywords = value;
            }
        }

        /// <summary>Gets or sets the LOM Taxonomic Paths of the corresponding SCO.</summary>
        public TaxonomicPath[] TaxonomicPaths {
            get {
                return taxonomicPaths;
            }

            // Term ids are cut to 100 characters, term entries to 500 and each path source to
            // 1000. Every path needs a non-null TaxonomyTerms array.
            set {
                for (int i = 0; i < value.Length; i++) {
                    for (int j = 0; j < value[i].TaxonomyTerms.Length; j++) {
                        value[i].TaxonomyTerms[j].Id = TrimToLength(value[i].TaxonomyTerms[j].Id, 100, "Taxonomy Term Id");
                        TrimLangStringToLength(value[i].TaxonomyTerms[j].Entry, 500, "Taxonomy Term Entry");
                    }
                    TrimLangStringToLength(value[i].Source, 1000, "Taxonomic Path Source");
                }
                taxonomicPaths = value;
            }
        }

        /// <summary>Gets or sets a flag that indicates whether the metadata has been initialized.</summary>
        public bool HasBeenInitialized {
            // True after Parse starts or after any setter that marks initialization, such as
            // Title, Languages or Keywords.
            get {
                return hasBeenInitialized;
            }

            // Callers can clear or set the flag directly, independent of the data actually held.
            set {
                hasBeenInitialized = value;
            }
        }

        /// <summary>
        /// Exposes the package-properties element that Parse located under technical, or null.
        /// </summary>
        public XmlElement PackagePropertiesElement {
            get {
                return packagePropertiesElement;
            }

            set {
                packagePropertiesElement = value;
            }
        }

        /// <summary>
        /// Stored as given and never set by Parse.
        /// </summary>
        public String ScormPackageId {
            get {
                return scormPackageId;
            }

            set {
                scormPackageId = value;
            }
        }

        /// <summary>
        /// Stored as given and never set by Parse.
        /// </summary>
        public String ScormObjectId {
            get {
                return scormObjectId;
            }

            set {
                scormObjectId = value;
            }
        }

        /// <summary>
        /// Stored as given and never set by Parse.
        /// </summary>
        public String ScormFileHref {
            get {
                return scormFileHref;
            }

            set {
                scormFileHref = value;
            }
        }

        /// <summary>
        /// Stored as given. Parse leaves it at zero.
        /// </summary>
        public int MetadataIndex {
            get {
                return metadataIndex;
            }

            set {
                metadataIndex = value;
            }
        }

        /// <summary>
        /// Shared by the setters to limit LangString text. It changes the object passed in rather
        /// than returning a new one.
        /// </summary>
        protected void TrimLangStringToLength(LangString langString, int length, string elementDesc) {
            // A LangString reporting IsNull is left untouched, so empty defaults pass through
            // without change.
            if (!langString.IsNull) {
                // Surrounding whitespace is removed even when the text is short enough. A
                // 250-character title becomes its first 200 characters after trimming.
                string s = langString.Text.Trim();
                if (s.Length > length) {
                    s = s.Substring(0, length);
                }

                // The result is written back through Text, which is how callers see the limit
                // applied without reassigning.
                langString.Text = s;
            }
        }
    }
}
