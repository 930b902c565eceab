#region

using System;
using System.IO;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class Scorm11Manifest : Manifest
    {
        public Scorm11Manifest()
        {
        }

        public Scorm11Manifest(ManifestPath manifestPath, LearningStandard manifestType, ExternalConfiguration externalConfig)
            : base(manifestPath)
        {
            //Set the Learning Standard
            LearningStandard = manifestType;

            //Set the Base Location of the Package based on the ManifestLocation
            BaseLocation = CommonFunctions.RemoveTrailingFilename(manifestPath.Path);

            //Set the Manifest Name based on the ManifestLocation
            var filename = Path.GetFileName(ManifestFilePath);
            // Everything from the first dot on is dropped, so "course.v2.xml" gives the name
            // "course".
            var manifestFilenameSplit = filename.Split('.');
            ManifestName = manifestFilenameSplit[0];

            //Find the hash of the file (used to uniquely identify a manifest/package)
            CalculateHash(ManifestFilePath);

            //Load in the XML document
            var xmlManifest = XmlFunctions.LoadPotentiallyDifficultXMLDoc(ManifestFilePath, "content");

            //Check to see that there is one and only one content element
            if (xmlManifest.GetElementsByTagName("content").Count != 1)
            {
                // More than one content element is rejected rather than silently picking one.
                throw new ManifestFormatException("A SCORM 1.1 Manifest must have one and only one <content> block");
            }

            //Get the actual content element
            var elContent = xmlManifest.GetElementsByTagName("content")[0];

            var elContentXML = (XmlElement) elContent;

            //Check to see if there is a global properties
            var globalProperties = elContentXML.GetElementsByTagName("globalProperties");
            XmlElement globalPropertiesXML;

            if (globalProperties.Count > 0)
            {
                globalPropertiesXML = (XmlElement) globalProperties[0];

                //Check to see if there is an external Metadata element
                if (XmlFunctions.GetImmediateChildrenByName(globalPropertiesXML, "externalMetadata").Count > 0)
                {
                    MetaData =
                        new Scorm11MetaData(
                            (XmlElement)
                                XmlFunctions.GetImmediateChildrenByName(globalPropertiesXML, "externalMetadata")[0], BaseLocation);
                    //Take the WarningsOccured flag from the newly created Metadata object, and roll it up into this one
                    Rollup(MetaData);
                }
                else
                {
                    // This warning is raised only when globalProperties exists without
                    // externalMetadata; with no globalProperties at all, nothing is reported.
                    AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.Scorm11MissingExternalMetadataError)));
                }
            }

            LearningObject headerObject;

            //Load in the Scorm11LearningObjects
            //Blocks are Organizations
            //All Leaf Blocks are PackageLaunches

            //If this is the first organization it will become the default
            var
                fFirstOrgFound = true;

            // The first block is the default organization and later blocks are alternates. With no
            // blocks, DefaultOrganization stays unset and the SCO lists stay empty.
            foreach (XmlElement block in XmlFunctions.GetImmediateChildrenByName(elContent, "block"))
            {
                headerObject = new Scorm11LearningObject(block, BaseLocation);

                Rollup(headerObject);

                if (fFirstOrgFound)
                {
                    DefaultOrganization = headerObject;
                }
                else
                {
                    AlternateOrganizations_.Add(headerObject);
                }
                fFirstOrgFound = false;

                Scos_.AddRange(GetAllScos(headerObject));

                Aggregations_.AddRange(GetAllAggregations(headerObject));
            }

            // Both names point to the same list instance, so changes through one show through the
            // other.
            ScosWithContext_ = Scos_;

            // Built last because IsSingleSco depends on the SCO list filled above.
            PackageProperties = new PackageProperties(LearningStandard, IsSingleSco(), externalConfig);
        }
    }
}
