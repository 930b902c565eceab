/*
 * Turns a course package's entry file, or an ad hoc request with no package, into a Manifest
 * subclass for the detected or requested learning standard. ParseManifest follows a fixed order:
 * apply the certificate policy, detect the standard from the file extension and XML root, and
 * validate the optional metadata schema against that standard. It then builds the manifest and
 * copies the metadata onto it. CreateManifest takes the standard from the request instead,
 * validates metadata the same way, and builds a minimal activity tree around the given launch URL.
 * ValidateMetadataSchema and ApplyMetadataValues are public and used by both paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable()]
    public class ManifestFactory
    {
        public static Manifest ParseManifest(ManifestPath manifestPath, Engine.api.v2.Models.MediaFileMetadataSchema metadataSchema, ExternalConfiguration externalConfig)
        {
            // Assign security protocols, and set our security cert policy
            Integration.Implementation.AssignSecurityCertificatePolicy(externalConfig);

            // Detection runs first because schema validation depends on which standard the package
            // uses.
            LearningStandard learningStandard = DetermineManifestType(manifestPath.Path);

            // Validation runs before any manifest is built, so a bad schema fails without parsing
            // the package. Passing false means a cmi5 package may not carry ActivityType or
            // XAPIActivityId metadata.
            ValidateMetadataSchema(learningStandard, metadataSchema, false, externalConfig);

            Manifest returnManifest = null;

            // DetermineManifestType as shown returns only AICC, SCORM 1.1, SCORM 1.2, the three
            // 2004 editions, TINCAN or CMI5, so each result has a case here. UNKNOWN would be
            // thrown on rather than left as a null manifest.
            switch (learningStandard.Value)
            {
                case LearningStandardValue.AICC:
                    returnManifest = new AiccManifest(manifestPath, learningStandard, externalConfig);
                    break;
                case LearningStandardValue.SCORM_11:
                    returnManifest = new Scorm11Manifest(manifestPath, learningStandard, externalConfig);
                    break;
                case LearningStandardValue.SCORM_12:
                // SCORM 1.2 and the 2004 editions share one class, which receives the detected
                // standard to tell them apart.
                case LearningStandardValue.SCORM_2004_4TH_EDITION:
                case LearningStandardValue.SCORM_2004_3RD_EDITION:
                case LearningStandardValue.SCORM_2004_2ND_EDITION:
                    returnManifest = new ScormManifest(manifestPath, learningStandard, externalConfig);
                    break;
                case LearningStandardValue.TINCAN:
                    returnManifest = new TinCanManifest(manifestPath, true, externalConfig);
                    break;
                case LearningStandardValue.CMI5:
                    returnManifest = new Cmi5Manifest(manifestPath, true, metadataSchema, externalConfig);
                    break;
                case LearningStandardValue.UNKNOWN:
                    throw new ManifestFormatException("The manifest format was not recognized.");
            }

            // Cmi5Manifest takes care of applying metadata values itself
            if (!learningStandard.IsCmi5())
            {
                // ApplyMetadataValues returns at once when the schema is null or carries no title,
                // description, language or duration.
                ApplyMetadataValues(returnManifest, metadataSchema);
            }

            return returnManifest;
        }

        public static Manifest ParseManifest(String manifestPath, ExternalConfiguration externalConfig)
        {
            // A null schema makes both validation and ApplyMetadataValues return at once, so only
            // detection and construction do any work.
            return ParseManifest(new ManifestPath(false, manifestPath), null, externalConfig);
        }

        public static Manifest CreateManifest(Engine.api.v2.Models.ImportAdHocReferenceRequestSchema adHocManifestInformation, IDictionary<String, String> additionalContentProperties, String serializedLaunchParameters, ExternalConfiguration externalConfig)
        {

            LearningStandard learningStandard;
            try
            {
                // An unsupported standard name surfaces from LearningStandard as
                // NotImplementedException and is rethrown as ArgumentException naming the value.
                learningStandard = new LearningStandard(adHocManifestInformation.LearningStandard);
            }
            catch (NotImplementedException)
            {
                throw new System.ArgumentException("Error creating manifest from provided JSON: LearningStandard " + adHocManifestInformation.LearningStandard + " is not implemented");
            }

            Manifest manifest;

            Engine.api.v2.Models.MediaFileMetadataSchema metadataSchema = null;
            // Metadata, when present, arrives as a JSON string under the "metadata" key and is
            // deserialized into the schema type. Without that key the schema stays null and
            // validation checks nothing.
            if (additionalContentProperties.ContainsKey("metadata"))
            {
                metadataSchema = (Engine.api.v2.Models.MediaFileMetadataSchema) new JsonConverter().DeserializeJSON(
                                                     additionalContentProperties["metadata"],
                                                     typeof(Engine.api.v2.Models.MediaFileMetadataSchema));
            }

            // A non-empty serializedLaunchParameters marks the request as media-file content,
            // which relaxes the cmi5 ActivityType and xAPI id checks.
            ValidateMetadataSchema(learningStandard, metadataSchema, !String.IsNullOrEmpty(serializedLaunchParameters),
                                   externalConfig);

            if (learningStandard.IsAICC())
            {
                manifest = new AiccManifest();

                // A new LearningStandard is built from the value, so the manifest does not hold
                // the same object as this method.
                manifest.LearningStandard = new LearningStandard(learningStandard.Value);
            }
            else if (learningStandard.IsTinCan())
            {
                if (String.IsNullOrEmpty(adHocManifestInformation.XapiActivityId))
                {
                    throw new ArgumentException("Must include XapiActivityId when creating Xapi manifest");
                }
                manifest = new TinCanManifest(adHocManifestInformation.XapiActivityId);

                // The single activity takes the request's title, launch URL and activity id. The
                // final else branch below sets its title again.
                manifest.DefaultOrganization = new LearningObjectWrapper(
                                                             new ActivityMetaData(
                                                                     adHocManifestInformation.Title,
                                                                     adHocManifestInformation.LaunchUrl,
                                                                     adHocManifestInformation.XapiActivityId));
            }
            else if (learningStandard.IsCmi5())
            {
                if (String.IsNullOrEmpty(adHocManifestInformation.Cmi5PublisherId))
                {
                    throw new ArgumentException("Must include Cmi5PublisherId when creating cmi5 manifest");
                }
                // The publisher id must be non-empty and an absolute URI. Metadata and launch
                // parameters then go straight to the cmi5 constructor, and this method never calls
                // ApplyMetadataValues.
                if (!AbsoluteUri.IsValid(adHocManifestInformation.Cmi5PublisherId))
                {
                    throw new InvalidArgumentException("Cmi5PublisherId " + adHocManifestInformation.Cmi5PublisherId + " is not a valid URI");
                }

                manifest = new Cmi5Manifest(adHocManifestInformation.Cmi5PublisherId,
                                            adHocManifestInformation.LaunchUrl,
                                            metadataSchema,
                                            serializedLaunchParameters,
                                            externalConfig);
            }
            else if (learningStandard.Is12OrGreater())
            {
                // TinCan and cmi5 are tested before Is12OrGreater, so they take their own branches
                // whatever Is12OrGreater would return for them.
                manifest = new ScormManifest();
                manifest.LearningStandard = new LearningStandard(learningStandard.Value);
            }
            else if (learningStandard.IsLti11())
            {
                manifest = new LTI11Manifest(externalConfig);
            }
            else if (learningStandard.IsLti13())
            {
                manifest = new LTI13Manifest(externalConfig);
            }
            else
            {
                // Any standard that none of the tests above accept ends here.
                throw new InvalidArgumentException("Error creating manifest from provided JSON: LearningStandard " + adHocManifestInformation.LearningStandard + " is not implemented");
            }
            // Built from manifest.LearningStandard, so every branch above must leave that set. The
            // AICC and SCORM branches set it directly, and the other branches rely on their
            // constructors.
            manifest.PackageProperties = new PackageProperties(manifest.LearningStandard, true, externalConfig);

            if (learningStandard.IsLti())
            {
                LearningObject lo = new LearningObject();
                lo.Title = adHocManifestInformation.Title;
                lo.Href = adHocManifestInformation.LaunchUrl;
                // The LTI item's parameters are all the additional properties serialized to JSON,
                // including the "metadata" entry when present.
                lo.Parameters = JsonConverterHelper.DefaultInstance.SerializeToJSON(additionalContentProperties);
                lo.Type = new ScormType(ScormTypeValue.SCO);
                manifest.DefaultOrganization = lo;
            }
            else if (!learningStandard.IsTinCan() && !learningStandard.IsCmi5())
            {
                // AICC and SCORM get a two-level tree: an aggregation root with one SCO child.
                // Both get new GUID identifiers and the request's title, and only the child
                // carries the launch URL.
                LearningObject innerLo = new LearningObject();
                innerLo.Title = adHocManifestInformation.Title;
                innerLo.Href = adHocManifestInformation.LaunchUrl;
                innerLo.Type = new ScormType(ScormTypeValue.SCO);
                innerLo.ItemIdentifier = Guid.NewGuid().ToString();

                LearningObject lo = new LearningObject();
                lo.Title = adHocManifestInformation.Title;
                lo.ItemIdentifier = Guid.NewGuid().ToString();
                lo.Type = new ScormType(ScormTypeValue.AGGREGATION);

                lo.AddChild(innerLo);

                manifest.DefaultOrganization = lo;
            }
            else
            {
                // TinCan and cmi5 already have a default organization at this point. Only its
                // title is overwritten, plus the first child's URL and title when a child exists.
                manifest.DefaultOrganization.Title = adHocManifestInformation.Title;
                if (manifest.DefaultOrganization.Children.Length > 0)
                {
                    manifest.DefaultOrganization.Children[0].Href = adHocManifestInformation.LaunchUrl;
                    manifest.DefaultOrganization.Children[0].Title = adHocManifestInformation.Title;
                }
            }

            return manifest;
        }

        /// <summary>
        /// Decides from the extension first and, for .xml only, from the root element name. It
        /// throws rather than returning UNKNOWN.
        /// </summary>
        public static LearningStandard DetermineManifestType(String filePath)
        {
            String path = null;

            // Strip query params from the path
            if (filePath.Contains("?"))
            {
                // Everything from the first "?" is dropped before the extension is read. For
                // example, "pkg/imsmanifest.xml?v=2" gives "pkg/imsmanifest.xml" and so ".xml".
                path = filePath.Split('?')[0];
            }
            else
            {
                path = filePath;
            }

            String manifestExtension = null;
            try
            {
                // With no dot, LastIndexOf gives -1 and Substring throws
                // ArgumentOutOfRangeException, which is reported as ManifestFormatException. A dot
                // only in a folder name, as in "a.b/file", gives ".b/file", which falls to the
                // default case.
                manifestExtension = path.Substring(path.LastIndexOf('.'));
            }
            catch (Exception ex)
            {
                throw new ManifestFormatException(
                    "The manifest file extension could not be determined from-" + HttpUtilities.GetRedactedPath(filePath), ex);
            }

            LearningStandard learningStandard = new LearningStandard(LearningStandardValue.UNKNOWN);
            //Look at the extension...
            switch (manifestExtension.ToLowerInvariant())
            {
                case ".au":
                case ".crs":
                case ".des":
                case ".cst":
                    learningStandard = new LearningStandard(LearningStandardValue.AICC);
                    break;

                case ".xml":
                    XmlNode xmlBaseNodeToInspect = null;
                    try
                    {
                        ArrayList possibleRootNodeNames = new ArrayList();
                        possibleRootNodeNames.Add("manifest");
                        possibleRootNodeNames.Add("content");
                        possibleRootNodeNames.Add("tincan");
                        possibleRootNodeNames.Add("courseStructure");

                        // The XML is loaded from the full filePath, query string included, not
                        // from the stripped path.
                        XmlDocument xmlDoc = XmlFunctions.LoadPotentiallyDifficultXMLDoc(filePath, possibleRootNodeNames);
                        // Starts at the document's first child, which may be a declaration or a
                        // comment. The loop then walks siblings until it finds a known root.
                        xmlBaseNodeToInspect = xmlDoc.FirstChild;
                    }
                    catch (Exception e)
                    {
                        throw new ScormContentPlayerApplicationException(
                            "Error opening the manifest file. Could not load manifest from-" + HttpUtilities.GetRedactedPath(filePath) +
                            " Possible causes of this problem include a bad file location, insufficient permissions, or an invalid XML document (check for un-encoded special XML characters such as & > <). The specific error message is: " + e.Message, e);
                    }
                    String nodeName = "";
                    bool validNodeNameFound = false;
                    while (xmlBaseNodeToInspect != null && !validNodeNameFound)
                    {
                        // LocalName ignores any namespace prefix, and lower-casing lets
                        // "courseStructure" match "coursestructure".
                        nodeName = xmlBaseNodeToInspect.LocalName.ToLowerInvariant();

                        // Is this a content package?
                        if (nodeName == "manifest" && xmlBaseNodeToInspect is XmlElement)
                        {
                            validNodeNameFound = true;
                            // Extract the schmea version...
                            ArrayList elements = XmlFunctions.GetAllDecendentsByName(xmlBaseNodeToInspect, "schemaversion");

                            if (elements.Count > 0)
                            {
                                XmlElement el = (XmlElement) elements[0];

                                if (el.InnerText.ToUpperInvariant().Trim() == "CAM 1.3")
                                {
                                    learningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_2ND_EDITION);
                                    // Clearing the node ends the loop together with
                                    // validNodeNameFound.
                                    xmlBaseNodeToInspect = null;
                                }
                                else if (el.InnerText.ToUpperInvariant().Trim() == "1.3")
                                {
                                    learningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_2ND_EDITION);
                                    xmlBaseNodeToInspect = null;
                                }
                                else if (el.InnerText.ToUpperInvariant().Trim() == "2004 3RD EDITION")
                                {
                                    learningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_3RD_EDITION);
                                    xmlBaseNodeToInspect = null;
                                }
                                else if (el.InnerText.ToUpperInvariant().Trim() == "3RD")
                                {
                                    learningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_3RD_EDITION);
                                    xmlBaseNodeToInspect = null;
                                }
                                else if (el.InnerText.ToUpperInvariant().Trim() == "2004 4TH EDITION")
                                {
                                    learningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_4TH_EDITION);
                                    xmlBaseNodeToInspect = null;
                                }
                                else if (el.InnerText.ToUpperInvariant().Trim() == "4TH")
                                {
                                    learningStandard = new LearningStandard(LearningStandardValue.SCORM_2004_4TH_EDITION);
                                    xmlBaseNodeToInspect = null;
                                }
                            }
                            // Any other or missing schemaversion, such as "1.2", falls back to
                            // SCORM 1.2.
                            if (learningStandard.Value == LearningStandardValue.UNKNOWN)
                            {
                                learningStandard = new LearningStandard(LearningStandardValue.SCORM_12);
                                xmlBaseNodeToInspect = null;
                            }
                        }
                        // Is this a SCORM 1.1 package?
                        else if (nodeName == "content")
                        {
                            validNodeNameFound = true;
                            learningStandard = new LearningStandard(LearningStandardValue.SCORM_11);
                        }
                        else if (nodeName == "tincan")
                        {
                            // TinCan and cmi5 roots return at once and skip the validNodeNameFound
                            // check.
                            return new LearningStandard(LearningStandardValue.TINCAN);
                        }
                        else if (nodeName == "coursestructure")
                        {
                            return new LearningStandard(LearningStandardValue.CMI5);
                        }
                        else
                        {
                            xmlBaseNodeToInspect = xmlBaseNodeToInspect.NextSibling;
                        }
                    }
                    // Reached when no sibling has a known name, or when a "manifest" node is not
                    // an element.
                    if (!validNodeNameFound)
                    {
                        throw new ManifestFormatException(
                            "The manifest format could not be determined because it was missing required XML elements.");
                    }
                    break;

                default:
                    throw new ManifestFormatException("The manifest format could not be determined.");
            }

            return learningStandard;
        }

        /// <summary>
        /// Rejects fields that do not belong to the standard first, then checks value formats. The
        /// first broken rule throws ArgumentException, so each call reports one problem.
        /// </summary>
        public static void ValidateMetadataSchema(LearningStandard standard,
                                                  Engine.api.v2.Models.MediaFileMetadataSchema schema,
                                                  bool isMediaFileContent,
                                                  ExternalConfiguration extCfg)
        {
            // A null schema means no metadata was supplied, so every check is skipped.
            if (schema == null)
            {
                return;
            }

            //Cmi5 has a special additional metadata property just for cmi5, so make sure using it only with cmi5
            //(unless it's MediaFile content, which can have activity types as well)
            if (standard.IsCmi5())
            {
                // Media-file content may carry ActivityType and XAPIActivityId even under cmi5,
                // and both still face the URI checks below.
                if (!isMediaFileContent)
                {
                    if (!String.IsNullOrEmpty(schema.ActivityType))
                    {
                        throw new ArgumentException("An ActivityType metadata schema value should only be provided with MediaFile content.");
                    }
                    if (!String.IsNullOrEmpty(schema.XAPIActivityId))
                    {
                        throw new ArgumentException("An xAPIActivityId metadata schema value should not be provided with cmi5 content.");
                    }
                }
            }
            else
            {
                // Outside cmi5, ActivityType is rejected whatever isMediaFileContent says, and
                // xAPI content may not carry its own xAPIActivityId.
                if (!String.IsNullOrEmpty(schema.Cmi5PublisherId))
                {
                    throw new ArgumentException(
                        "A Cmi5PublisherId metadata schema value should not be provided when the course learning standard is not cmi5.");
                }
                if (!String.IsNullOrEmpty(schema.MoveOn))
                {
                    throw new ArgumentException(
                        "A MoveOn metadata schema value should not be provided when the course learning standard is not cmi5.");
                }
                if (!String.IsNullOrEmpty(schema.ActivityType))
                {
                    throw new ArgumentException("An ActivityType metadata schema value should only be provided with MediaFile content.");
                }
                if (standard.IsTinCan() && !String.IsNullOrEmpty(schema.XAPIActivityId))
                {
                    throw new ArgumentException(
                        "An xAPIActivityId metadata schema value should not be provided with xAPI content.");
                }
            }

            // bad format for xapiActivityId
            if (!String.IsNullOrEmpty(schema.XAPIActivityId) && !AbsoluteUri.IsValid(schema.XAPIActivityId))
            {
                throw new ArgumentException("The contentMetadata's xAPIActivityId property value '" + schema.XAPIActivityId +
                                    "' is not an absolute URI.");
            }

            // bad format for activityType
            if (!String.IsNullOrEmpty(schema.ActivityType) && !AbsoluteUri.IsValid(schema.ActivityType))
            {
                throw new ArgumentException("The contentMetadata's ActivityType property value '" + schema.ActivityType +
                                    "' is not an absolute URI.");
            }

            // Validate estimated duration is positive
            if (schema.EstimatedDuration != null && schema.EstimatedDuration < 0)
            {
                throw new ArgumentException("The contentMetadata's EstimatedDuration property value '" + schema.EstimatedDuration +
                                            "' is a negative value. Estimated time should be positive number of seconds.");
            }

            // bad format for Cmi5PublisherId
            if (!String.IsNullOrEmpty(schema.Cmi5PublisherId) && !AbsoluteUri.IsValid(schema.Cmi5PublisherId))
            {
                throw new ArgumentException("The contentMetadata's Cmi5PublisherId property value '" + schema.Cmi5PublisherId +
                                    "' is not an absolute URI.");
            }

            if (!String.IsNullOrEmpty(schema.MoveOn))
            {
                try
                {
                    // The MoveOn object is built only for its parse check. A rejected value
                    // becomes ArgumentException, with the original exception as its inner
                    // exception.
                    new MoveOn(schema.MoveOn);
                }
                catch (ScormContentPlayerApplicationException e)
                {
                    throw new ArgumentException("The contentMetadata's MoveOne property value '" + schema.MoveOn +
                                        "' is not a valid cmi5 MoveOn value.", e);
                }
            }

        }

        public static void ApplyMetadataValues(Manifest manifest, Engine.api.v2.Models.MediaFileMetadataSchema schema)
        {
            // Returns without touching the manifest when there is nothing to copy. A schema
            // holding only cmi5 fields such as MoveOn also returns here.
            if (schema == null ||
                (String.IsNullOrEmpty(schema.Title) &&
                                   String.IsNullOrEmpty(schema.Description) &&
                                   String.IsNullOrEmpty(schema.ContentLanguage) &&
                                   schema.EstimatedDuration == null))
            {
                return;
            }

            MetaDataInstance mdi = new MetaDataInstance();

            //Take the first existing instance, or start with an empty one
            if (manifest.MetaData.AllMetaData.Length > 0)
            {
                // The first existing metadata instance is edited in place. Without one, the new
                // empty instance is filled instead.
                mdi = manifest.MetaData.AllMetaData[0];
            }

            if (!String.IsNullOrEmpty(schema.Title))
            {

                // A title also renames the default organization, so that organization must already
                // exist.
                manifest.DefaultOrganization.Title = schema.Title;
                mdi.Title = new LangString(schema.Title);
            }

            if (!String.IsNullOrEmpty(schema.Description))
            {
                mdi.Description = new LangString(schema.Description);
            }

            if (!String.IsNullOrEmpty(schema.ContentLanguage))
            {
                // Copies the current languages into an array one longer and puts the new language
                // last. For example, en plus fr gives en, fr, and with no languages the result
                // holds just fr.
                int newLength = (mdi.Languages == null ? 0 : mdi.Languages.Length) + 1;
                String[] newLanguages = new String[newLength];

                int i = 0;
                for (; mdi.Languages != null && i < mdi.Languages.Length; i++)
                {
                    newLanguages[i] = mdi.Languages[i];
                }

                newLanguages[i] = schema.ContentLanguage;

                mdi.Languages = newLanguages;
            }

            if (schema.EstimatedDuration != null)
            {
                // Seconds are multiplied by 100 and cast to long, so 90 gives 9000. Any fraction
                // left after scaling is dropped by the cast.
                mdi.TypicalLearningTime = new ScormTimeSpan((long)(schema.EstimatedDuration.Value * 100));
            }

            manifest.MetaData.AddMetadataInstance(mdi, true);
        }
    }
}
