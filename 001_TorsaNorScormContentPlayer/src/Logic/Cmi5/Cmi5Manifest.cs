/*
 * Turns a cmi5 course structure into the engine's manifest model and later persists it as xAPI
 * activities plus per-AU launch data. The main constructor loads the XML, validating local files
 * against the embedded CourseStructure.xsd and reading remote ones through a shared validating
 * loader. parseDocument then builds the Course, reads top-level objectives before walking blocks
 * and AUs, so objective idrefs can be resolved, and overlays optional media-file metadata. Other
 * constructors start from an already-loaded document or build a one-AU course from a publisher id
 * and URL. PersistWithPackage and ValidateRelativeFilesExist both work from the objectives, blocks
 * and AUs collected during parsing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.Util;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System.IO;
using System.Web;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    /// <summary>
    /// Per-instance state is the objectives map keyed by publisher id and the AU and block lists
    /// filled during parsing; the XSD text and the validating loader are static, shared by all
    /// instances and created lazily under one lock.
    /// </summary>
    public class Cmi5Manifest : Manifest
    {
        #region Methods

        /// <summary>
        /// When the path is empty or the document is never loaded, no parsing happens and
        /// PackageProperties is left unset. A local file that fails schema validation sets
        /// ParseFailed and throws ManifestFormatException, citing the first XML error and otherwise
        /// the first schema error. If validation fails with neither kind of error, the constructor
        /// returns unparsed.
        /// </summary>
        public Cmi5Manifest(ManifestPath manifestPath, Boolean local, MediaFileMetadataSchema metadata, ExternalConfiguration cfg)
            : base(manifestPath)
        {
            // This limit is passed only to the loader used for non-local paths.
            int maxFileSize = 2000; // from the cmi5 specification's package file limitations

            XmlDocument doc = null;
            LearningStandard = new LearningStandard(LearningStandardValue.CMI5);

            this.cfg = cfg;

            try
            {
                // Empty paths and paths on the example.com or example.org hosts return before
                // BaseLocation is set or anything is loaded.
                if (string.IsNullOrEmpty(ManifestFilePath) || ManifestFilePath.Contains("://example.com") || ManifestFilePath.Contains("://example.org"))
                {
                    return;
                }

                BaseLocation = CommonFunctions.RemoveTrailingFilename(ManifestFilePath);

                // if the courseStructure.xml file is local and cannot contain external entity references, we'll load it directly;
                // otherwise use the custom loader that bounds XmlResolver 
                if (local)
                {
                    doc = XmlFunctions.LoadPotentiallyDifficultXMLDoc(ManifestFilePath, "cmi5");
                    XmlXsdValidator validator = new XmlXsdValidator(Schemas);
                    bool isValid = validator.IsDocumentValid(doc.OuterXml);
                    if (!isValid)
                    {
                        ParseFailed = true;

                        if (validator.XmlErrors.Count > 0)
                        {
                            throw new ManifestFormatException("Manifest did not validate against schema. Cause: " + validator.XmlErrors[0]);
                        }
                        else if (validator.SchemaErrors.Count > 0)
                        {
                            throw new ManifestFormatException("Manifest did not validate against schema. Cause: " + validator.SchemaErrors[0]);
                        }

                        return;
                    }
                }
                else
                {
                    // Reached only for non-local manifests, so the loader is always called with
                    // local=false here.
                    doc = XmlLoader.Load(ManifestFilePath, maxFileSize, local);
                }
            }
            catch (InvalidOperationException e)
            {
                // InvalidOperationException and its subclasses are rethrown.
                if (e is InvalidOperationException)
                {
                    throw;
                }
            }
            catch (Exception)
            {
                // Other load errors are rethrown for both local and remote manifests.
                throw;
            }

            if (doc != null)
            {
                parseDocument(doc, metadata, cfg);

                // Package-level moveOn is true only for zero or one AU, e.g. three AUs give false.
                bool moveon = true;
                if (aus.Count > 1)
                {
                    moveon = false;
                }

                PackageProperties = new PackageProperties(LearningStandard, moveon, cfg);
            }
        }

        /// <summary>
        /// Treats the manifest as non-local, so the document is loaded through the size-limited
        /// loader, with no metadata overlay.
        /// </summary>
        public Cmi5Manifest(ManifestPath manifestPath, ExternalConfiguration cfg)
            : this(manifestPath, false, null, cfg)
        {
        }

        /// <summary>
        /// Parses a document already in memory; LearningStandard, this.cfg, BaseLocation and
        /// PackageProperties are not set by this constructor.
        /// </summary>
        public Cmi5Manifest(XmlDocument metadataDocument, ExternalConfiguration cfg)
        {
            parseDocument(metadataDocument, null, cfg);
        }

        /// <summary>
        /// Builds a course with a single AU under the same publisher id. Launch parameters are
        /// applied only when non-empty, and metadata is applied after the AU is registered, so
        /// single-AU overrides such as activity id and moveOn take effect.
        /// </summary>
        public Cmi5Manifest(String publisherId, String url, MediaFileMetadataSchema metadata, String serializedLaunchParameters, ExternalConfiguration cfg)
        {
            LearningStandard = new LearningStandard(LearningStandardValue.CMI5);

            this.cfg = cfg;

            Au au = new Au(publisherId, url, cfg);
            if (!String.IsNullOrEmpty(serializedLaunchParameters))
            {
                au.LaunchParameters = serializedLaunchParameters;
            }

            course = new Course(publisherId, cfg);
            DefaultOrganization = course;
            MetaData = course.MetaData;
            course.AddChild(au);

            aus.Add(au);

            applyMetadataValues(metadata);

            PackageProperties = new PackageProperties(LearningStandard, true, cfg);
        }

        /// <summary>
        /// Each course, block, AU and objective yields two activities sharing one definition: one
        /// under its Id and one under its PublisherId. Each AU also gets launch data stored under
        /// its DatabaseIdentifier. All activities are sent in one StoreActivities call after launch
        /// data has been created, in the order course, blocks, AUs, objectives.
        /// </summary>
        public void PersistWithPackage(ExternalConfiguration cfg, Package pkg)
        {
            ActivityDefinition courseDef = new ActivityDefinition();
            courseDef.Type = course.ActivityType;
            courseDef.Name = course.TitleByLang;
            courseDef.Description = course.DescriptionByLang;

            TinCanActivity courseActivity = new TinCanActivity(course.Id);
            courseActivity.Definition = courseDef;

            TinCanActivity courseActivityAlternate = new TinCanActivity(course.PublisherId);
            courseActivityAlternate.Definition = courseDef;

            List<TinCanActivity> activityList = new List<TinCanActivity>();
            activityList.Add(courseActivity);
            activityList.Add(courseActivityAlternate);

            foreach (Block block in blocks)
            {
                ActivityDefinition blockDef = new ActivityDefinition();
                blockDef.Type = block.ActivityType;
                blockDef.Name = block.TitleByLang;
                blockDef.Description = block.DescriptionByLang;

                TinCanActivity blockActivity = new TinCanActivity(block.Id);
                blockActivity.Definition = blockDef;
                activityList.Add(blockActivity);

                TinCanActivity blockActivityAlternate = new TinCanActivity(block.PublisherId);
                blockActivityAlternate.Definition = blockDef;
                activityList.Add(blockActivityAlternate);
            }

            foreach (Au au in aus)
            {
                ActivityDefinition auDef = new ActivityDefinition();
                auDef.Type = au.ActivityType;
                auDef.Name = au.TitleByLang;
                auDef.Description = au.DescriptionByLang;

                TinCanActivity auActivity = new TinCanActivity(au.Id);
                auActivity.Definition = auDef;
                activityList.Add(auActivity);

                TinCanActivity auActivityAlternate = new TinCanActivity(au.PublisherId);
                auActivityAlternate.Definition = auDef;
                activityList.Add(auActivityAlternate);

                LaunchData data = new LaunchData(au.DatabaseIdentifier, cfg);
                data.LaunchMethod = au.LaunchMethod;
                data.LaunchParameters = au.LaunchParameters;
                data.MoveOn = au.MoveOn;
                data.MasteryScore = new NullableDouble(au.MasteryScore);
                data.EntitlementKey = au.EntitlementKey;
                Persist.Implementation.CreateCmi5AuLaunchData(data, "Cmi5.Cmi5Manifest.PersistWithPackage", cfg);
            }

            foreach (Cmi5Objective objective in objectives.Values)
            {
                ActivityDefinition objectiveDef = new ActivityDefinition();
                objectiveDef.Type = objective.ActivityType;
                objectiveDef.Name = objective.TitleByLang;
                objectiveDef.Description = objective.DescriptionByLang;

                TinCanActivity objectiveActivity = new TinCanActivity(objective.Id);
                objectiveActivity.Definition = objectiveDef;
                activityList.Add(objectiveActivity);

                TinCanActivity objectiveActivityAlternate = new TinCanActivity(objective.PublisherId);
                objectiveActivityAlternate.Definition = objectiveDef;
                activityList.Add(objectiveActivityAlternate);
            }

            // Copies the list into an array for StoreActivities, keeping insertion order.
            TinCanActivity[] activities = new TinCanActivity[activityList.Count];
            {
                int i = 0;
                foreach (TinCanActivity activity in activityList)
                {
                    activities[i++] = activity;
                }
                {
                    TCAPIContext tcCfg = Integration.Implementation.TinCanBuildContext(cfg);
                    tcCfg.TinCanImplementation.StoreActivities(tcCfg, activities, true);
                }
            }
        }

        /// <summary>
        /// AU URLs that are blank or start with "http" are skipped. Others have their query string
        /// cut and are URL-decoded, then resolved against the manifest's directory. For example,
        /// "media/a%20b.html?x=1" is checked as "&lt;dir&gt;/media/a b.html". The first missing
        /// file throws ValidationException.
        /// </summary>
        public void ValidateRelativeFilesExist()
        {
            var packageDirectory = Path.GetDirectoryName(ManifestFilePath);
            foreach (Au au in aus)
            {
                if (!string.IsNullOrWhiteSpace(au.Url))
                {
                    var url = HttpUtility.UrlDecode(au.Url.Split('?')[0]);
                    var fileName = Path.Combine(packageDirectory, url);

                    if (!url.ToLowerInvariant().StartsWith("http") && !File.Exists(fileName))
                    {
                        throw new Util.Exceptions.ValidationException("This cmi5 package references but does not include: " + url);
                    }
                }
            }
        }

        /// <summary>
        /// courseStructure must be an immediate child of the document, with course directly under
        /// it. Objectives are parsed before the tree because mapObjectiveReferences looks up idrefs
        /// in the objectives map, which must already be filled.
        /// </summary>
        private void parseDocument(XmlDocument doc, MediaFileMetadataSchema schema, ExternalConfiguration cfg)
        {
            XmlNode structureNode = XmlFunctions.GetImmediateChildByName(doc, "courseStructure");
            XmlNode courseNode = XmlFunctions.GetImmediateChildByName(structureNode, "course");
            course = new Course(courseNode, cfg);
            AddParserWarningCollection(course.ParserWarnings);
            MetaData = course.MetaData;
            DefaultOrganization = course;

            parseObjectives(structureNode, cfg);
            parseTree(structureNode, course, cfg);

            applyMetadataValues(schema);
        }

        /// <summary>
        /// Child names are compared case-insensitively, and children other than au and block are
        /// ignored; blocks recurse back into this method, so nesting of any depth is walked.
        /// </summary>
        private void parseTree(XmlNode node, LearningObject parent, ExternalConfiguration cfg)
        {
            foreach (XmlNode child in node)
            {
                String localName = child.LocalName.ToLowerInvariant();
                if (localName == "au")
                {
                    parseAu(child, parent, cfg);
                }
                else if (localName == "block")
                {
                    parseBlock(child, parent, cfg);
                }
            }
        }

        /// <summary>
        /// A missing objectives element leaves the course unchanged. Each objective is keyed by
        /// publisher id, so a repeated id makes Dictionary.Add throw. Objectives are appended after
        /// the course's existing children, and the Children array is replaced once at the end.
        /// </summary>
        private void parseObjectives(XmlNode structureNode, ExternalConfiguration cfg)
        {
            XmlNode objectivesNode = XmlFunctions.GetImmediateChildByName(structureNode, "objectives");
            if (objectivesNode == null)
            {
                return;
            }

            ArrayList tempChildren = new ArrayList(course.Children);
            ArrayList objectiveNodes = XmlFunctions.GetImmediateChildrenByName(objectivesNode, "objective");
            foreach (XmlNode node in objectiveNodes)
            {
                Cmi5Objective lo = new Cmi5Objective(node, cfg);
                AddParserWarningCollection(lo.ParserWarnings);

                objectives.Add(lo.PublisherId, lo);
                course.Objectives.Add(lo);
                tempChildren.Add(lo);
            }

            course.Children = (LearningObject[])tempChildren.ToArray(typeof(LearningObject));
        }

        private Au parseAu(XmlNode node, LearningObject parentLo, ExternalConfiguration cfg)
        {
            Au au = new Au(node, cfg);
            AddParserWarningCollection(au.ParserWarnings);

            // Attaching to the parent before mapping objectives keeps the AU in the tree even when
            // its idrefs are resolved afterwards.
            parentLo.AddChild(au);

            mapObjectiveReferences(au, node);

            aus.Add(au);
            return au;
        }

        /// <summary>
        /// The block is attached to its parent before its own children are parsed, so nested AUs
        /// and blocks attach under it.
        /// </summary>
        private Block parseBlock(XmlNode node, LearningObject parentLo, ExternalConfiguration cfg)
        {
            Block lo = new Block(node, cfg);
            blocks.Add(lo);

            AddParserWarningCollection(lo.ParserWarnings);

            parentLo.AddChild(lo);
            mapObjectiveReferences(lo, node);

            blocks.Add(lo);

            parseTree(node, lo, cfg);

            return lo;
        }

        /// <summary>
        /// Each idref must name a top-level objective; an unknown idref makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        private void mapObjectiveReferences(ICmi5ObjectiveHolder lo, XmlNode node)
        {
            XmlNode objectivesNode = XmlFunctions.GetImmediateChildByName(node, "objectives");
            if (objectivesNode != null)
            {
                ArrayList objRefs = XmlFunctions.GetImmediateChildrenByName(objectivesNode, "objective");
                foreach (XmlNode objRef in objRefs)
                {
                    lo.ObjectiveWrappers.Add(new Cmi5ObjectiveWrapper(objectives[XmlFunctions.GetStringAttribute((XmlElement)objRef, "idref")]));
                }
            }
        }
        /// <summary>
        /// A null metadata object leaves the manifest untouched. Title, description, language and
        /// duration go into a new metadata instance, and the title is also set on the organization.
        /// Activity id and publisher id update the organization for any AU count, but the AU itself
        /// only when exactly one exists.
        /// </summary>
        private void applyMetadataValues(MediaFileMetadataSchema metadata)
        {
            if (metadata == null)
            {
                return;
            }

            bool useMetaData = false;
            MetaDataInstance mdi = new MetaDataInstance();

            // Build meta data block
            if (!string.IsNullOrEmpty(metadata.Title))
            {
                useMetaData = true;
                mdi.Title = new LangString(metadata.Title);
                DefaultOrganization.Title = metadata.Title;
            }

            if (!string.IsNullOrEmpty(metadata.Description))
            {
                useMetaData = true;
                mdi.Description = new LangString(metadata.Description);
            }

            if (!string.IsNullOrEmpty(metadata.ContentLanguage))
            {
                useMetaData = true;
                // The instance is newly created, so len is 0 and langs ends up holding only the
                // content language.
                int len = ((mdi.Languages == null) ? 0 : mdi.Languages.Length);
                String[] langs = new String[len + 1];
                int idx = 0;
                for (idx = 0; idx < len; ++idx)
                    langs[idx] = mdi.Languages[idx];
                langs[idx] = metadata.ContentLanguage;
                mdi.Languages = langs;
            }

            if (metadata.EstimatedDuration != null)
            {
                useMetaData = true;
                // The duration is scaled by 100 and truncated to a long, e.g. 1.234 gives 123.
                mdi.TypicalLearningTime = new ScormTimeSpan((long)(metadata.EstimatedDuration * 100));
            }

            // XAPIActivityId is an optional metadata property.
            // no validation is performed that the name is in the form of an absolute URL, contains reserved characters
            // or is URL encoded.
            // Cmi5PublisherId is an optional metadata property.
            // no validation is performed that the name is in the form of an absolute URL, contains reserved characters
            // or is URL encoded.
            if (!string.IsNullOrEmpty(metadata.XAPIActivityId))
            {
                DefaultOrganization.ItemIdentifier = metadata.XAPIActivityId;
                DefaultOrganization.ExternalIdentifier = metadata.XAPIActivityId;
            }

            if (!string.IsNullOrEmpty(metadata.Cmi5PublisherId))
            {
                DefaultOrganization.ResourceIdentifier = metadata.Cmi5PublisherId;
            }

            // With several AUs only the organization-level overrides apply; with zero AUs neither
            // branch runs.
            if (aus.Count > 1)
            {
                LoggingFacade.GetLogger(typeof(Cmi5Manifest)).Debug("Unable to use certain metadata properties to update AU properties when working with multi-au content. The metadata properties XAPIActivityId, Cmi5PublisherId, and MoveOn will not be used to update AU properties for multi-au content.");
            }
            else if (aus.Count == 1)
            {
                Au au = aus[0];

                if (!string.IsNullOrEmpty(metadata.XAPIActivityId))
                {
                    au.Id = metadata.XAPIActivityId;
                }

                // if PublisherId was overidden via metadata, update Id
                // and ResourceIdentifier property on the AU.
                if (!string.IsNullOrEmpty(metadata.Cmi5PublisherId))
                {
                    au.PublisherId = metadata.Cmi5PublisherId;
                    au.ResourceIdentifier = metadata.Cmi5PublisherId; // only in Cmi5 parser/manifest
                }

                // moveOn was overidden via metadata, update MoveOn property on the AU.
                if (!string.IsNullOrEmpty(metadata.MoveOn))
                {
                    au.MoveOn = new MoveOn(metadata.MoveOn);
                }
            }

            // The instance is added only when at least one of title, description, language or
            // duration was set.
            if (useMetaData)
            {
                MetaData.AddMetadataInstance(mdi, true);
            }
        }
        #endregion

        #region Properites
        /// <summary>
        /// Double-checked lazy creation: the XSD text is loaded before the lock is taken, and the
        /// loader is built once and shared by all instances.
        /// </summary>
        private ValidatingXmlLoader XmlLoader
        {
            get
            {
                if (xmlLoader == null)
                {
                    getXsdString();
                    lock (lockTarget)
                    {
                        if (xmlLoader == null)
                        {
                            xmlLoader = new ValidatingXmlLoader(Schemas);
                        }
                    }
                }

                return xmlLoader;
            }
        }

        /// <summary>
        /// Builds a new dictionary on each access, holding the XSD under the name
        /// "CourseStructure.xsd".
        /// </summary>
        private IDictionary<string, string> Schemas
        {
            get
            {
                IDictionary<string, string> schemas = new Dictionary<string, string>();
                schemas.Add("CourseStructure.xsd", getXsdString());
                return schemas;
            }
        }

        /// <summary>
        /// Reads the embedded schema resource once, using the same lock as the loader.
        /// </summary>
        private String getXsdString()
        {
            if (xsdString == null)
            {
                lock (lockTarget)
                {
                    if (xsdString == null)
                    {
                        xsdString = ResourceUtil.GetResourceFileText("TorsaNor.Engine", "TorsaNor.ScormContentPlayer.Logic.Cmi5.xsd.v1.CourseStructure.xsd");
                    }
                }
            }

            return xsdString;
        }

        #endregion
        #region Data

        /// <summary>
        /// Set by the file-based and single-AU constructors only.
        /// </summary>
        private ExternalConfiguration cfg;

        private static ValidatingXmlLoader xmlLoader;

        /// <summary>
        /// Keyed by publisher id and filled before the course tree is parsed, so AU and block
        /// idrefs can be resolved.
        /// </summary>
        private Dictionary<String, Cmi5Objective> objectives = new Dictionary<String, Cmi5Objective>();

        private Course course;

        /// <summary>
        /// AUs in document order; its count drives the moveOn choice and the single-AU metadata
        /// overrides.
        /// </summary>
        private List<Au> aus = new List<Au>();

        private List<Block> blocks = new List<Block>();

        private static readonly ILogger logger = LoggingFacade.GetLogger(typeof(Cmi5Manifest));

        private static String xsdString = null;
        private static Object lockTarget = new Object();

        #endregion
    }
}
