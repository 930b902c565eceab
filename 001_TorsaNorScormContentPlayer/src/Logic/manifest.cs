/*
 * Abstract base for a parsed package manifest. It holds the default and alternate organizations,
 * lists of SCOs, aggregations and assets, metadata, package properties and the learning standard.
 * The path constructor records the manifest's location, warns when it sits below the package root,
 * and for HTTP paths validates the URI and keeps its query string. CalculateHash fingerprints the
 * manifest from a local file, an HTTP resource or a zip entry. printManifestToFile writes the
 * organization tree out as AICC files or as a SCORM 1.1, 1.2 or 2004 XML manifest.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Xml.Serialization;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// XmlInclude registers these three derived types so XmlSerializer can write and read them
    /// through a Manifest-typed reference.
    /// </summary>
    [XmlInclude(typeof(AiccManifest))]
    [XmlInclude(typeof(Scorm11Manifest))]
    [XmlInclude(typeof(ScormManifest))]
    [Serializable()]
    public abstract class Manifest : ScormContentPlayerObject
    {
        /// <summary>
        /// Must be set before printManifestToFile, IsSingleSco or GetPersistFailures is called,
        /// since each reads it directly.
        /// </summary>
        public LearningObject DefaultOrganization;

        protected string ManifestFilePath { get; private set; }
        /// <summary>
        /// True when the path starts with "http" in any letter case, so https paths count too.
        /// </summary>
        public bool ManifestFilePathIsHttp;

        /// <summary>
        /// Backing lists filled by subclasses; the public array properties below return new typed
        /// arrays, so callers cannot change these lists through them.
        /// </summary>
        protected ArrayList AlternateOrganizations_ = new ArrayList();
        protected ArrayList UnreferencedScos_ = new ArrayList();
        protected ArrayList Scos_ = new ArrayList();
        protected ArrayList ScosWithContext_ = new ArrayList();
        protected ArrayList Aggregations_ = new ArrayList();
        protected ArrayList Assets_ = new ArrayList();

        public string BaseLocation = "";
        /// <summary>
        /// Holds "?" plus the text between the first '?' and any second '?' of an HTTP manifest
        /// path, and otherwise stays empty.
        /// </summary>
        public string ManifestUrlParameters = "";
        public string ManifestName = "";
        public bool SharedDataGlobalToSystem = true;
        /// <summary>
        /// Filled by CalculateHash and exposed through ManifestSha1; stays null when no source
        /// matches.
        /// </summary>
        protected byte[] Sha1;
        public bool ObjectivesGlobalToSystem;
        public MetaData MetaData = new MetaData();

        public PackageProperties PackageProperties;

        public LearningStandard LearningStandard;

        public Manifest()
        {
            //Technically here to make the serializer happy
        }

        public Manifest(ManifestPath manifestPath)
        {
            // The warning is recorded and construction goes on.
            if (manifestPath.IsBelowPackageRoot)
            {
                AddParserWarning(
                    Integration.Implementation.GetString(
                        ImportHelper.GetError(ErrorCodes.IncorrectlyPackagedZipError)
                        )
                    );
            }

            ManifestFilePath = manifestPath.Path;
            ManifestFilePathIsHttp = ManifestFilePath.ToLowerInvariant().StartsWith("http");
            if (ManifestFilePathIsHttp)
            {
                // Only paths that pass the http prefix test are validated, so a malformed local
                // path is not rejected here.
                if (!AbsoluteUri.IsValid(ManifestFilePath))
                {
                    throw new ArgumentException(string.Format("The filePath specified for the manifest '{0}' starts with 'http', but does not appear to be a valid Uri.", ManifestFilePath));
                }
                string[] urlSplit = ManifestFilePath.Split('?');
                if (urlSplit.Length > 1)
                {
                    ManifestUrlParameters = "?" + urlSplit[1];
                }
            }
        }

        public byte[] ManifestSha1
        {
            get { return Sha1; }
            set { Sha1 = value; }
        }

        /// <summary>
        /// A non-string argument throws InvalidCastException at the cast. Sources are tried in
        /// order: an existing local file, then an absolute http URI, then an entry inside a zip
        /// named by the parent path; if none applies, Sha1 keeps its previous value.
        /// </summary>
        protected virtual void CalculateHash(object manifestFilePath)
        {
            String filePath = (String)manifestFilePath;

            if (File.Exists(filePath))
            {
                // Wrapping the single file in a list reuses the multi-file hash helper.
                List<string> files = new List<string>();
                files.Add(filePath);
                Sha1 = EncryptUtils.GetSha1HashOfListOfLocalFiles(files);
            }
            else if (AbsoluteUri.IsValid(filePath) && filePath.ToLowerInvariant().StartsWith("http"))
            {
                List<Uri> files = new List<Uri>();
                files.Add(new Uri(filePath));
                Sha1 = EncryptUtils.GetSha1HashOfHttpResources(files);
            }
            else
            {
                if (File.Exists(ZipFunctions.GetParentPath(filePath)))
                {
                    string parent = ZipFunctions.GetParentPath(filePath);
                    // The child path starts one separator past the parent, so parent "/p/pkg.zip"
                    // and path "/p/pkg.zip/imsmanifest.xml" give "imsmanifest.xml".
                    string childPath = filePath.Substring(parent.Length + 1);
                    using (Stream resourceStream = ZipFunctions.GetZipEntryStream(parent, childPath))
                    {
                        Sha1 = EncryptUtils.GetSha1Hash(resourceStream);
                    }
                }
            }
        }

        // get a list of all SCOs in an arraylist
        protected ArrayList GetAllScos(LearningObject parentOrg)
        {
            ArrayList returnArray = new ArrayList();
            foreach (LearningObject temp in parentOrg.Children)
            {
                if (temp.Type.Value == ScormTypeValue.SCO)
                {
                    returnArray.Add(temp);
                }
                // Recursion runs for every child, so SCOs nested at any depth are found in
                // preorder, each before its descendants; the starting object itself is never
                // included.
                returnArray.AddRange(GetAllScos(temp));
            }

            return returnArray;
        }

        // get a list of all aggregations in an arraylist
        protected ArrayList GetAllAggregations(LearningObject parentOrg)
        {
            ArrayList returnArray = new ArrayList();
            foreach (LearningObject temp in parentOrg.Children)
            {
                if (temp.Type.Value == ScormTypeValue.AGGREGATION)
                {
                    returnArray.Add(temp);
                }
                // Same preorder walk as GetAllScos; the starting object itself is never included.
                returnArray.AddRange(GetAllAggregations(temp));
            }

            return returnArray;
        }

        // check whether the organization holds exactly one SCO or asset
        protected bool IsSingleSco()
        {
            if (DefaultOrganization.GetScoAndAssetCount() == 1)
                return true;
            else
                return false;
        }

        #region Output methods
        /// <summary>
        /// An XmlDocument is built for every version but saved only for non-AICC versions; AICC
        /// instead writes four text files named filename plus .au, .des, .crs and .cst.
        /// </summary>
        public void printManifestToFile(string filename, LearningStandardValue version)
        {
            XmlDocument xmldoc = XmlSafety.CreateXmlDocumentForWriting();
            XmlDeclaration xmldecl;
            // Empty encoding and standalone arguments leave those attributes out of the
            // declaration.
            xmldecl = xmldoc.CreateXmlDeclaration("1.0", String.Empty, String.Empty);
            xmldoc.AppendChild(xmldecl);

            XmlElement nl;

            switch (version)
            {
                case (LearningStandardValue.AICC):
                    {
                        // Nothing is inserted between this header and the appended AU text, and
                        // only the organization and its direct children contribute AU lines here.
                        string au = "\"system_id\",\"type\",\"command_line\",\"Max_Time_Allowed\",\"time_limit_action\",\"file_name\",\"max_score\",\"mastery_score\",\"system_vendor\",\"core_vendor\",\"web_launch\",\"au_password\"";
                        au = au + DefaultOrganization.ToAiccAuLine();
                        foreach (LearningObject lo in DefaultOrganization.Children)
                        {
                            au = au + lo.ToAiccAuLine();
                        }

                        // A single call on the organization builds all description text after the
                        // header.
                        string des = "\"system_id\",\"developer_id\",\"title\",\"description\"";
                        des = des + DefaultOrganization.ToAiccDesLines();

                        // The course file uses bracketed sections with CRLF line ends; Course_ID
                        // comes from the organization's external identifier.
                        string crs = "[Course]\r\n";
                        crs = crs + "Course_Creator=Company\r\n";
                        crs = crs + "Course_ID=" + DefaultOrganization.ExternalIdentifier + "\r\n";
                        crs = crs + "Course_System=HTML\r\n";
                        crs = crs + "Course_Title=" + (this.MetaData.Title.ToString().Length > 0 ? this.MetaData.Title.ToString() : "Title") + "\r\n";
                        crs = crs + "Level=1\r\n";
                        // One column for the block plus one per member of the widest block; for
                        // example, a maximum of 3 children gives numrows 4 and a CST header of
                        // "block" followed by three "member" columns.
                        int numrows = DefaultOrganization.CalcMaxCstChildren() + 1;
                        crs = crs + "Max_Fields_CST=" + numrows + "\r\n";
                        int numaus = DefaultOrganization.CalcNumAus();
                        crs = crs + "Total_Aus=" + numaus + "\r\n";
                        int numblocks = DefaultOrganization.CalcNumBlocks();
                        crs = crs + "Total_Blocks=" + numblocks + "\r\n";
                        // Version falls back to "1" when the metadata version is null or its text
                        // is empty.
                        crs = crs + "Version=" + ((!this.MetaData.Version.IsNull && this.MetaData.Version.ToString().Length != 0)
                                                                    ? this.MetaData.Version.ToString() : "1") + "\r\n";
                        crs = crs + "[Course_Behavior]\r\n";
                        crs = crs + "Max_Normal=" + numaus + "\r\n";
                        crs = crs + "[Course_Description]\r\n";
                        // The description is the last section and gets no trailing line break.
                        crs = crs + this.MetaData.Description.ToString();

                        string cst = "\"block\"";
                        for (int i = 0; i < numrows - 1; i++)
                        {
                            cst = cst + ",\"member\"";
                        }
                        cst = cst + "\r\n";
                        cst = cst + DefaultOrganization.ToAiccCstLines(numrows);

                        // Each writer is closed before the next file is opened; File.CreateText
                        // overwrites any existing file of that name.
                        StreamWriter sw = File.CreateText(filename + ".au");
                        sw.Write(au);
                        sw.Close();

                        sw = File.CreateText(filename + ".des");
                        sw.Write(des);
                        sw.Close();

                        sw = File.CreateText(filename + ".crs");
                        sw.Write(crs);
                        sw.Close();

                        sw = File.CreateText(filename + ".cst");
                        sw.Write(cst);
                        sw.Close();
                        break;
                    }
                // SCORM 1.1 output is a content root with fixed ADL SCORM 1.1 global properties,
                // followed by the block elements that the organization tree injects.
                case (LearningStandardValue.SCORM_11):
                    {
                        //put the root node into place.
                        nl = xmldoc.CreateElement("content");
                        xmldoc.AppendChild(nl);

                        nl = xmldoc.CreateElement("globalProperties");
                        XmlElement extmetadata = xmldoc.CreateElement("externalMetadata");
                        XmlElement source = xmldoc.CreateElement("source");
                        source.AppendChild(xmldoc.CreateTextNode("ADL"));
                        extmetadata.AppendChild(source);
                        XmlElement model = xmldoc.CreateElement("model");
                        model.AppendChild(xmldoc.CreateTextNode("ADL SCORM 1.1"));
                        extmetadata.AppendChild(model);
                        nl.AppendChild(extmetadata);
                        xmldoc.GetElementsByTagName("content")[0].AppendChild(nl);

                        //Add blocks/organizations as needed
                        DefaultOrganization.InjectBlockXmlElements(xmldoc, version);
                        break;
                    }
                case (LearningStandardValue.SCORM_12):
                case LearningStandardValue.SCORM_2004_2ND_EDITION:
                case LearningStandardValue.SCORM_2004_3RD_EDITION:
                case LearningStandardValue.SCORM_2004_4TH_EDITION:
                    {
                        nl = xmldoc.CreateElement("manifest");
                        nl.SetAttribute("identifier", BaseLocation + " " + this.LearningStandard.ToString());
                        // Version falls back to "1" only when the metadata version is null; an
                        // empty version string is written as it is.
                        nl.SetAttribute("version", !this.MetaData.Version.IsNull ? this.MetaData.Version.ToString() : "1");

                        XmlAttribute xsi = xmldoc.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
                        switch (version)
                        {
                            case (LearningStandardValue.SCORM_12):
                                {
                                    nl.SetAttribute("xmlns", "http://www.imsproject.org/xsd/imscp_rootv1p1p2");
                                    nl.SetAttribute("xmlns:adlcp", "http://www.adlnet.org/xsd/adlcp_rootv1p2");
                                    nl.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

                                    xsi.Value = "http://www.imsproject.org/xsd/imscp_rootv1p1p2 imscp_rootv1p1p2.xsd http://www.imsglobal.org/xsd/imsmd_rootv1p2p1 imsmd_rootv1p2p1.xsd http://www.adlnet.org/xsd/adlcp_rootv1p2 adlcp_rootv1p2.xsd";
                                    nl.SetAttributeNode(xsi);
                                    // The schemaLocation attribute carries the XML Schema instance
                                    // namespace, so the writer still declares the xsi prefix on
                                    // save after the plain attribute is removed.
                                    nl.RemoveAttribute("xmlns:xsi");
                                    break;
                                }
                            case LearningStandardValue.SCORM_2004_2ND_EDITION:
                            case LearningStandardValue.SCORM_2004_3RD_EDITION:
                            case LearningStandardValue.SCORM_2004_4TH_EDITION:
                                {
                                    nl.SetAttribute("xmlns", "http://www.imsglobal.org/xsd/imscp_v1p1");
                                    nl.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                                    nl.SetAttribute("xmlns:adlcp", "http://www.adlnet.org/xsd/adlcp_v1p3");
                                    nl.SetAttribute("xmlns:adlseq", "http://www.adlnet.org/xsd/adlseq_v1p3");
                                    nl.SetAttribute("xmlns:adlnav", "http://www.adlnet.org/xsd/adlnav_v1p3");
                                    nl.SetAttribute("xmlns:imsss", "http://www.imsglobal.org/xsd/imsss");

                                    // The 2004 editions share one namespace set and schema list;
                                    // the newlines between entries count as whitespace inside the
                                    // attribute value.
                                    xsi.Value = "http://www.imsglobal.org/xsd/imscp_v1p1 imscp_v1p1.xsd\n" +
                                                "http://www.adlnet.org/xsd/adlcp_v1p3 adlcp_v1p3.xsd\n" +
                                                "http://www.adlnet.org/xsd/adlseq_v1p3 adlseq_v1p3.xsd\n" +
                                                "http://www.adlnet.org/xsd/adlnav_v1p3 adlnav_v1p3.xsd\n" +
                                                "http://www.imsglobal.org/xsd/imsss imsss_v1p0.xsd";
                                    nl.SetAttributeNode(xsi);
                                    nl.RemoveAttribute("xmlns:xsi");
                                    break;
                                }
                        }

                        // The root is appended after its attributes are set; later steps find it
                        // again by tag name.
                        xmldoc.AppendChild(nl);

                        // Start metadata injection
                        nl = xmldoc.CreateElement("metadata");
                        // When source metadata XML exists, it is reused and only its first schema
                        // and schemaversion elements are overwritten with this version's values;
                        // otherwise a new metadata element containing just those two is built.
                        if (MetaData.MetadataXml != null)
                        {
                            nl.InnerXml = MetaData.MetadataXml;
                            // The element is attached before the searches below, because
                            // GetElementsByTagName only finds nodes that are already in the
                            // document.
                            xmldoc.GetElementsByTagName("manifest")[0].AppendChild(nl);
                            if (xmldoc.GetElementsByTagName("schema").Count > 0)
                            {
                                xmldoc.GetElementsByTagName("schema")[0].RemoveAll();
                                xmldoc.GetElementsByTagName("schema")[0].AppendChild(xmldoc.CreateTextNode("ADL SCORM"));
                            }
                            if (xmldoc.GetElementsByTagName("schemaversion").Count > 0)
                            {
                                xmldoc.GetElementsByTagName("schemaversion")[0].RemoveAll();
                                switch (version)
                                {
                                    case (LearningStandardValue.SCORM_12):
                                        xmldoc.GetElementsByTagName("schemaversion")[0].AppendChild(xmldoc.CreateTextNode("1.2"));
                                        break;
                                    case (LearningStandardValue.SCORM_2004_2ND_EDITION):
                                        xmldoc.GetElementsByTagName("schemaversion")[0].AppendChild(xmldoc.CreateTextNode("CAM 1.3"));
                                        break;
                                    case (LearningStandardValue.SCORM_2004_3RD_EDITION):
                                        xmldoc.GetElementsByTagName("schemaversion")[0].AppendChild(xmldoc.CreateTextNode("2004 3rd Edition"));
                                        break;
                                    case (LearningStandardValue.SCORM_2004_4TH_EDITION):
                                        xmldoc.GetElementsByTagName("schemaversion")[0].AppendChild(xmldoc.CreateTextNode("2004 4th Edition"));
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // Only schema and schemaversion are generated; no other metadata is
                            // written.
                            XmlElement schemaNode = xmldoc.CreateElement("schema");
                            schemaNode.AppendChild(xmldoc.CreateTextNode("ADL SCORM"));
                            nl.AppendChild(schemaNode);

                            schemaNode = xmldoc.CreateElement("schemaversion");
                            switch (version)
                            {
                                case (LearningStandardValue.SCORM_12):
                                    schemaNode.AppendChild(xmldoc.CreateTextNode("1.2"));
                                    break;
                                case (LearningStandardValue.SCORM_2004_2ND_EDITION):
                                    schemaNode.AppendChild(xmldoc.CreateTextNode("CAM 1.3"));
                                    break;
                                case (LearningStandardValue.SCORM_2004_3RD_EDITION):
                                    schemaNode.AppendChild(xmldoc.CreateTextNode("2004 3rd Edition"));
                                    break;
                                case (LearningStandardValue.SCORM_2004_4TH_EDITION):
                                    schemaNode.AppendChild(xmldoc.CreateTextNode("2004 4th Edition"));
                                    break;
                            }
                            nl.AppendChild(schemaNode);
                        }

                        // In the MetadataXml branch the element was already appended; appending
                        // the same node again moves it to the end rather than copying it, so it
                        // appears once.
                        xmldoc.GetElementsByTagName("manifest")[0].AppendChild(nl);
                        // End metadata injection

                        // Inject Organization Markup
                        nl = xmldoc.CreateElement("organizations");
                        // Only the default organization is written; alternate organizations are
                        // left out of the output.
                        nl.SetAttribute("default", DefaultOrganization.ItemIdentifier);
                        xmldoc.GetElementsByTagName("manifest")[0].AppendChild(nl);
                        nl = DefaultOrganization.ToOrganizationXmlElement(xmldoc, version, true);
                        xmldoc.GetElementsByTagName("organizations")[0].AppendChild(nl);

                        // Start block/resource injection
                        nl = xmldoc.CreateElement("resources");
                        // Resources are added after organizations, so the manifest's children come
                        // in the order metadata, organizations, resources.
                        xmldoc.GetElementsByTagName("manifest")[0].AppendChild(nl);

                        //Add blocks/organizations as needed
                        DefaultOrganization.InjectResourceXmlElements(xmldoc, version);
                        // End block/resource injection

                        nl = xmldoc.CreateElement("imsss:sequencingCollection");
                        break;
                    }
                // Any other standard, LTI values included, produces a document with a single error
                // element, which is then saved.
                default:
                    {
                        //we have an error.  Create an xml file that see's the error.
                        nl = xmldoc.CreateElement("error");
                        nl.AppendChild(xmldoc.CreateTextNode("Unable to convert imsmanifest file"));
                        xmldoc.AppendChild(nl);
                        break;
                    }
            } // end switch

            if (version != LearningStandardValue.AICC)
            {
                // Saves to the given path as it is, with no extension added, unlike the AICC
                // files.
                xmldoc.Save(filename);
            }
        } // end printManifestToFile
        #endregion

        public LearningObject[] AlternateOrganizations
        {
            // ToArray with the element type builds a typed array, so the as cast does not yield
            // null; a stored item that is not a LearningObject makes ToArray throw.
            get { return AlternateOrganizations_.ToArray(typeof(LearningObject)) as LearningObject[]; }
        }

        public LearningObject[] UnreferencedScos
        {
            get { return UnreferencedScos_.ToArray(typeof(LearningObject)) as LearningObject[]; }
        }

        public LearningObject[] Scos
        {
            get { return Scos_.ToArray(typeof(LearningObject)) as LearningObject[]; }
        }

        public LearningObject[] ScosWithContext
        {
            get { return ScosWithContext_.ToArray(typeof(LearningObject)) as LearningObject[]; }
        }

        public LearningObject[] Aggregations
        {
            get { return Aggregations_.ToArray(typeof(LearningObject)) as LearningObject[]; }
        }

        public LearningObject[] Assets
        {
            get { return Assets_.ToArray(typeof(LearningObject)) as LearningObject[]; }
        }

        public override ArrayList GetPersistFailures()
        {
            // The list from MetaData is extended in place with failures from the default
            // organization and then each alternate in stored order; this manifest's own persist
            // failure and the SCO and asset lists are not included.
            ArrayList all = MetaData.GetPersistFailures();
            all.AddRange(DefaultOrganization.GetPersistFailures());

            foreach (LearningObject alternate in AlternateOrganizations)
            {
                all.AddRange(alternate.GetPersistFailures());
            }

            return all;
        }
    }
}
