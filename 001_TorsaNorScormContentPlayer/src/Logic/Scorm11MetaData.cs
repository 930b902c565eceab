/*
 * Checks the external metadata reference of a SCORM 1.1 package. It builds a path from the first
 * "location" child and the package folder, refuses paths that lead outside that folder, and tries
 * to load the file. Each failure, whether a path outside the folder or an exception while loading,
 * becomes a parser warning rather than an exception. A reference with no location child does
 * nothing.
 */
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
    public class Scorm11MetaData : MetaData
    {
        public Scorm11MetaData()
        {
        }

        public Scorm11MetaData(XmlElement externalMetaDataElement, string baseLocation)
        {
            XmlElement elLocation = null;

            //Check to see that there is one location element
            if (XmlFunctions.GetImmediateChildrenByName(externalMetaDataElement, "location").Count > 0)
            {
                elLocation = (XmlElement) XmlFunctions.GetImmediateChildrenByName(externalMetaDataElement, "location")[0];

                try
                {
                    // Example: baseLocation C:\pkg and location ..\other.xml give
                    // C:\pkg\..\other.xml, which normalizes to a path outside the folder and is
                    // refused below.
                    var metadataPath = baseLocation + "\\" + elLocation.InnerText.Trim();
                    if (!IsWithinFolder(metadataPath, baseLocation))
                    {
                        AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.CouldNotOpenExternalMetadataError), baseLocation,
                            "The external metadata location is outside the package folder."));
                        return;
                    }
                    XmlFunctions.LoadPotentiallyDifficultXMLDoc(metadataPath, "record");
                }
                catch (Exception e)
                {
                    AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.CouldNotOpenExternalMetadataError), baseLocation, e.ToString()));
                    return;
                }
            }
        }

        private static bool IsWithinFolder(string path, string folder)
        {
            // Both paths are normalized, so ".." segments are resolved before the case-insensitive
            // prefix test. The separator is forced onto the end so that C:\pkg2\a.xml does not
            // count as lying inside C:\pkg.
            var fullFolder = Path.GetFullPath(folder + "\\");
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullFolder += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
