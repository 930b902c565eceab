/*
 * Writes a package's custom properties, as the XML from PackageProperties.ToXml, into the SCORM
 * metadata of a package manifest. The public entry parses the manifest to learn its learning
 * standard. For SCORM 2004 and 1.2 it calls WriteScormMetadata, which reloads the manifest as raw
 * XML. That method either edits the <technical> node inside an inline <lom>, or follows a
 * <location> child to an external metadata file, or creates a new metadata.xml and points the
 * manifest at it. SCORM 1.1 and AICC packages end in a NotImplementedException, and any other
 * standard in an ApplicationException.
 */
using System;
using System.Xml;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// All members are static and hold no state; each call reads and rewrites files on disk, and
    /// nothing is kept between calls.
    /// </summary>
    public class CustomPropertyHelper
    {

        public static void WriteCustomPropertyMetadataToManifest(string filePathToManifest, PackageProperties packageProperties)
        {
            Manifest manifest = ManifestFactory.ParseManifest(filePathToManifest, null);
            // The checks run in order: the SCORM 2004 family first, then 1.2, 1.1 and AICC. The
            // 1.1 and AICC routes throw after the manifest has been parsed, so those packages are
            // left unchanged.
            if (manifest.LearningStandard.IsScorm2004())
            {
                WriteScorm2004Metadata(manifest, filePathToManifest, packageProperties);
                return;
            }
            else if (manifest.LearningStandard.Value == LearningStandardValue.SCORM_12)
            {
                WriteScorm12Metadata(manifest, filePathToManifest, packageProperties);
                return;
            }
            else if (manifest.LearningStandard.Value == LearningStandardValue.SCORM_11)
            {
                WriteScorm11Metadata(filePathToManifest, packageProperties);
                return;
            }
            else if (manifest.LearningStandard.IsAICC())
            {
                WriteAiccMetadata(filePathToManifest, packageProperties);
                return;
            }
            else 
            {
                throw new ApplicationException("Learning Standard Not Supported");
            }
        }

        private static void WriteScormMetadata(string manifestPath, PackageProperties packageProperties, LearningStandard standard)
        {
            // The manifest is reloaded from disk as an XmlDocument, separate from the parsed
            // Manifest object, so that nodes can be edited and the file saved back in place.
            XmlDocument manifestXml = XmlSafety.LoadUntrustedXml(manifestPath);

            // GetElementsByTagName matches on the element's qualified name anywhere in the
            // document, and only the first match in document order is used.
            XmlNodeList metadataList = manifestXml.GetElementsByTagName("metadata");

            if (metadataList.Count > 0)
            {
                XmlElement metadataElement = (XmlElement)metadataList.Item(0);

                // Stays false when no child of <metadata> was an element whose name contains "lom"
                // or a node whose name contains "location". In that case a new external
                // metadata.xml is created below.
                bool saved = false;
                foreach (XmlNode childOfMetadata in metadataElement.ChildNodes)
                {
                    // This is a substring test on the qualified name, so a prefixed element such
                    // as "imsmd:lom" also matches.
                    if (childOfMetadata is XmlElement && childOfMetadata.Name.IndexOf("lom") > -1)
                    {
                        saved = true;
                        //need to add to the lom node
                        XmlNode technicalNode = null;

                        //search for initial <technical> node
                        foreach (XmlNode lomChild in childOfMetadata.ChildNodes)
                        {
                            if (lomChild is XmlElement && lomChild.Name.IndexOf("technical") > -1)
                            {
                                //need to add to more at the technical node
                                technicalNode = lomChild;
                                break;
                            }
                        }

                        if (technicalNode != null)
                        {
                            //check for Overwrite

                            foreach(XmlNode tempNode in technicalNode.ChildNodes)
                            {
                                // The loop stops after the first removal, so at most one earlier
                                // properties node is replaced. Breaking at once also keeps the
                                // enumeration from running on after the child list has changed.
                                if(tempNode is XmlElement && IsRootPackagePropertyNode(tempNode))
                                {
                                    technicalNode.RemoveChild(tempNode);
                                    break;
                                }
                            }
                            //append custom properties to the <technical> node
                            technicalNode.InnerXml += packageProperties.ToXml();
                        }
                        else
                        {
                            //add our configuration to the metadata
                            if (standard.Value == LearningStandardValue.SCORM_12)
                            {
                                // The new <technical> node uses the "lom" prefix and the namespace
                                // for the detected SCORM version, so it sits in the same metadata
                                // namespace as the surrounding <lom> content.
                                technicalNode = manifestXml.CreateElement("lom", "technical", "http://www.imsglobal.org/xsd/imsmd_rootv1p2p1");
                            }
                            else if (standard.IsScorm2004())
                            {
                                technicalNode = manifestXml.CreateElement("lom", "technical", "http://ltsc.ieee.org/xsd/LOM");
                            }
                            else
                            {
                                throw new NotImplementedException();
                            }

                            // The node is attached under the found <lom> element first, and its
                            // contents are then set from the package properties.
                            childOfMetadata.AppendChild(technicalNode);

                            technicalNode.InnerXml = packageProperties.ToXml();
                        }
                        //save the manifest file
                        manifestXml.Save(manifestPath);
                        // Only the first <lom> or <location> child is acted on; any later ones are
                        // ignored.
                        break;
                    }
                    else if (childOfMetadata.Name.IndexOf("location") > -1)
                    {
                        //need to do our updates in the metadata.xml file
                        string packageFolder = System.IO.Path.GetDirectoryName(manifestPath);
                        // The location text is taken as relative to the manifest's folder and
                        // joined to it with a backslash.
                        string metadataPath = packageFolder + @"\" + childOfMetadata.InnerText;

                        // This rejects a location that resolves outside the package folder, for
                        // example "..\\other\\meta.xml", before any file is read or written.
                        if (!IsPathInsideFolder(packageFolder, metadataPath))
                        {
                            throw new ScormContentPlayerApplicationException("Metadata location must refer to a file within the package folder");
                        }

                        saved = true;
                        // The manifest itself is not saved on this path; only the external
                        // metadata file is rewritten.
                        UpdateMetadataFile(metadataPath, packageProperties, standard);
                        break;
                    }
                }

                if (!saved)
                {
                    //need to create a new metadata file, save it, and save it to the manifest

                    XmlNode locationNode = null;

                    if (standard.Value == LearningStandardValue.SCORM_12)
                    {
                        locationNode = manifestXml.CreateElement("adlcp", "location", "http://www.adlnet.org/xsd/adlcp_rootv1p2");
                    }
                    else if (standard.IsScorm2004())
                    {
                        locationNode = manifestXml.CreateElement("adlcp", "location", "http://www.adlnet.org/xsd/adlcp_v1p3");
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }

                    // The relative name "metadata.xml" matches the file written next to the
                    // manifest at the step below.
                    locationNode.InnerText = "metadata.xml";

                    metadataElement.AppendChild(locationNode);

                    // The manifest is saved with its new <location> before the metadata file is
                    // created.
                    manifestXml.Save(manifestPath);

                    SaveNewMetadataFile(System.IO.Path.GetDirectoryName(manifestPath) + @"\metadata.xml", packageProperties, standard);
                }
            }
            else
            {
                // With no <metadata> element, metadata.xml is written first. For SCORM 2004 and
                // 1.2 the exception that follows is thrown after that file already exists, and the
                // manifest is not saved.
                SaveNewMetadataFile(System.IO.Path.GetDirectoryName(manifestPath) + @"\metadata.xml", packageProperties, standard);


                if (standard.IsScorm2004())
                {
                    throw new ScormContentPlayerApplicationException("SCORM Manifest missing required <metadata>, unable to distinguish SCORM version");
                }
                else if (standard.Value == LearningStandardValue.SCORM_12)
                {
                    throw new ScormContentPlayerApplicationException("SCORM Manifest missing required <metadata>, unable to distinguish SCORM version");
                }
                else if (standard.Value == LearningStandardValue.SCORM_11)
                {
                    //create a externalMetadata node
                    XmlNode externalMetadataNode = manifestXml.CreateElement("", "externalMetadata", "");

                    // The <externalMetadata> block is put before every other child of the root
                    // element.
                    manifestXml.DocumentElement.InsertBefore(externalMetadataNode, manifestXml.DocumentElement.FirstChild);

                    //SCORM 1.1 you must use the external metadata file

                    externalMetadataNode.InnerXml = "<source>ADL</source><model>ADL SCORM 1.1</model><location><![CDATA[metadata.xml]]></location>";

                }
                manifestXml.Save(manifestPath);
            }
        }

        /// <summary>
        /// Both paths are made absolute before they are compared. The base gets exactly one
        /// trailing separator, so a folder "C:\\pkg" gives "C:\\pkg\\" and does not match
        /// "C:\\pkg2\\meta.xml". An empty folder is taken as the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string baseFull = System.IO.Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(path);
            // The comparison ignores case, so "C:\\PKG\\meta.xml" counts as inside "c:\\pkg".
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsRootPackagePropertyNode(XmlNode node)
        {
            // Names are lowercased and searched as substrings, so prefixed or differently cased
            // element names of either kind are also treated as an earlier properties block.
            return node.Name.ToLowerInvariant().IndexOf("hstmconfiguration") > -1 || node.Name.ToLowerInvariant().IndexOf("scormenginepackageproperties") > -1;
        }

        /// <summary>
        /// The Manifest object is used only for its learning standard; WriteScormMetadata reloads
        /// the file from the path.
        /// </summary>
        private static void WriteScorm2004Metadata(Manifest manifest, string manifestPath, PackageProperties packageProperties)
        {
            WriteScormMetadata(manifestPath, packageProperties, manifest.LearningStandard);
        }

        private static void WriteScorm12Metadata(Manifest manifest, string manifestPath,  PackageProperties packageProperties)
        {
            WriteScormMetadata(manifestPath, packageProperties, manifest.LearningStandard);
        }

        /// <summary>
        /// Reached from the public entry for AICC packages. It always throws, so no file is
        /// changed.
        /// </summary>
        private static void WriteAiccMetadata(string manifestPath, PackageProperties packageProperties)
        {
            //Just dont do it 
            throw new NotImplementedException("AICC Cyririo Engine Package Properties Metadata file updates not supported");
        }

        /// <summary>
        /// Reached from the public entry for SCORM 1.1 packages. It always throws, so the 1.1
        /// branches in the shared helpers are not reached from there.
        /// </summary>
        private static void WriteScorm11Metadata(string manifestPath, PackageProperties packageProperties)
        {
            //Not supported
            throw new NotImplementedException("SCORM 1.1 Cyririo Engine Package Properties Metadata file updates not supported");
        }

        /// <summary>
        /// Creates a metadata file at the specified path, representing the values of the 
        /// package properties
        /// </summary>
        /// <param name="metadataPath"></param>
        private static void SaveNewMetadataFile(string metadataPath, PackageProperties packageProperties, LearningStandard standard)
        {
            // Each supported branch below replaces this document with one parsed from its starting
            // <lom> string.
            XmlDocument metadataXML = XmlSafety.CreateXmlDocumentForWriting();
            string startDocument = null;
            XmlElement technicalNode = null;

            if (standard.IsScorm2004())
            {
                startDocument = "<lom></lom>";

                metadataXML = XmlSafety.LoadUntrustedXmlFromString(startDocument);

                technicalNode = metadataXML.CreateElement("technical");

            }
            else if (standard.Value == LearningStandardValue.SCORM_12)
            {
                startDocument = "<lom xmlns=\"http://www.imsglobal.org/xsd/id_rootv1p2p1\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.imsglobal.org/xsd/imsmd_rootv1p2p1.xsd imsmd_rootv1p2p1.xsd\"></lom>";

                metadataXML = XmlSafety.LoadUntrustedXmlFromString(startDocument);

                // Giving <technical> the same default namespace as the root keeps it in that
                // namespace when saved, with no empty xmlns declaration added.
                technicalNode = metadataXML.CreateElement(null, "technical", "http://www.imsglobal.org/xsd/id_rootv1p2p1");

            }
            else if (standard.Value == LearningStandardValue.SCORM_11)
            {
                startDocument = "<lom></lom>";

                metadataXML = XmlSafety.LoadUntrustedXmlFromString(startDocument);

                technicalNode = metadataXML.CreateElement("technical");
            }
            else if (standard.Value == LearningStandardValue.AICC)
            {
                startDocument = "<lom></lom>";

                metadataXML = XmlSafety.LoadUntrustedXmlFromString(startDocument);

                technicalNode = metadataXML.DocumentElement;
            }
            else
            {
                throw new ApplicationException("Learning Standard Not Supported");
            }

            // The technical node is attached under the root before its contents are set.
            metadataXML.DocumentElement.AppendChild(technicalNode);

            // Any earlier file at metadataPath is replaced by this save.
            technicalNode.InnerXml = packageProperties.ToXml();

            //save the metadata file
            metadataXML.Save(metadataPath);
        }

        /// <summary>
        /// Updates a metadata file
        /// </summary>
        /// <param name="metadataPath"></param>
        private static void UpdateMetadataFile(string metadataPath, PackageProperties packageProperties, LearningStandard standard)
        {
            XmlDocument metadataXml = XmlSafety.LoadUntrustedXml(metadataPath);

            XmlNode technicalNode = null;
            // Only direct children of the root are searched, and the first element whose name
            // contains "technical" is used.
            foreach (XmlNode childOfMetadata in metadataXml.DocumentElement.ChildNodes)
            {
                if (childOfMetadata is XmlElement && childOfMetadata.Name.IndexOf("technical") > -1)
                {
                    technicalNode = childOfMetadata as XmlElement;
                    break;
                }
            }

            if (technicalNode != null)
            {
                //check for Overwrite
                foreach (XmlNode tempNode in technicalNode.ChildNodes)
                {
                    if (tempNode is XmlElement && IsRootPackagePropertyNode(tempNode))
                    {
                        technicalNode.RemoveChild(tempNode);
                        break;
                    }
                }
                //append custom properties to the <technical> node
                technicalNode.InnerXml += packageProperties.ToXml();
            }
            else
            {
                //add our configuration to the metadata

                if (standard.Value == LearningStandardValue.SCORM_12)
                {
                    // SCORM 1.2 and 2004 both get a <technical> element with no prefix and no
                    // namespace here. Any other standard throws, and the file is not saved.
                    technicalNode = metadataXml.CreateElement("", "technical", "");
                }
                else if (standard.IsScorm2004())
                {
                    technicalNode = metadataXml.CreateElement("", "technical", "");
                }
                else
                {
                    throw new NotImplementedException("Ability to create a technical metadata node not supported for this standard: " + standard);
                }

                metadataXml.DocumentElement.AppendChild(technicalNode);

                technicalNode.InnerXml = packageProperties.ToXml();
            }

            //save the metadata file
            metadataXml.Save(metadataPath);
        }

    }
}
