/*
 * Turns uploaded content packages into imported courses. ParseManifest reads a manifest through
 * ManifestFactory and appends warnings, and ImportCourse registers an external package and
 * persists a Package built from the manifest, catching exceptions into an ImportResult. Zip
 * handling decides whether an upload is one package or a zip of zips, extracts each package into
 * its own content directory and, for a zip of zips, removes partial output if extraction fails.
 * GetAllManifestFilePaths walks a folder tree for manifest files, DetermineManifestPathForImport
 * picks one by format rank, and InitializeVersionId chooses the version number a package is stored
 * under.
 */
using System;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;

using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util;
using NodaTime;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class DefaultImportImplementation : IImportImplementation
    {
        /// <summary>
        /// Same as the three-argument overload with no metadata schema.
        /// </summary>
        public virtual Manifest ParseManifest(ManifestPath mPath, ExternalConfiguration externalConfig)
        {
            return ParseManifest(mPath, null, externalConfig);
        }

        public virtual Manifest ParseManifest(ManifestPath mPath, TorsaNor.Engine.api.v2.Models.MediaFileMetadataSchema metadataSchema, ExternalConfiguration externalConfig)
        {
            // Paths starting with "http" in any case, "https" included, are not checked on disk;
            // any other path must name an existing file.
            if (!mPath.Path.ToLowerInvariant().StartsWith("http") && !File.Exists(mPath.Path))
            {
                throw new FileNotFoundException("There was an error opening the manifest file. Check that the file exists and that the ASP.NET user has the required permissions to read it.", mPath.Path);
            }

            Manifest manifest = ManifestFactory.ParseManifest(mPath, metadataSchema, externalConfig);

            // Optionally warn that they've uploaded a 2004 package but neglected to update the content player
            if (manifest.LearningStandard.IsScorm2004())
            {
                // The setting is read as text with "true" as its default; when it is false the
                // package is still parsed and only a warning is added.
                bool scorm2004enabled = CommonFunctions.ConvertStringToBoolean(Integration.Implementation.GetConfigurationSetting("2004Enabled", "true"));
                if (!scorm2004enabled)
                {
                    manifest.ParserWarnings.Add(ErrorCodes.Scorm2004ManifestWithOlderContentPlayerError);
                }
            }

            // Resource listing checks run only for formats other than AICC, Tin Can and cmi5, and
            // only when the integration enables them; missing files become parser warnings, not
            // errors.
            if (!manifest.LearningStandard.IsAICC()
                && !manifest.LearningStandard.IsTinCan()
                && !manifest.LearningStandard.IsCmi5()
                && Integration.Implementation.IsManifestResourceVerificationEnabled())
            {
                ArrayList missingObjects = ScormResourceVerifier.VerifyResourceFileListing(mPath.Path, false);
                manifest.ParserWarnings.AddRange((ICollection)missingObjects);
            }

            return manifest;
        }

        public virtual Manifest ParseManifest(string manifestFilePath, ExternalConfiguration externalConfig)
        {
            // Wraps the path with the flag false, the value AddManifestsInAndBelowDir gives a
            // manifest found in the starting directory itself.
            return ParseManifest(new ManifestPath(false, manifestFilePath), externalConfig);
        }

        public virtual Manifest CreateManifest(TorsaNor.Engine.api.v2.Models.ImportAdHocReferenceRequestSchema adHocManifestInformation, IDictionary<string, string> additionalContentProperties, string serializedLaunchParameters, ExternalConfiguration externalConfig)
        {
            Manifest mk = ManifestFactory.CreateManifest(adHocManifestInformation, additionalContentProperties, serializedLaunchParameters, externalConfig);

            return mk;
        }


        /// <summary>
        /// A parse failure is caught here and returned as a failed result; PerformPostImportActions
        /// is then not reached, since only the Manifest overload calls it.
        /// </summary>
        public virtual ImportResult ImportCourse(string manifestFilePath, string webPathToCourse, string updateBy, ExternalConfiguration externalConfig)
        {
            ImportResult ir = new ImportResult();
            ir.ManifestFilePath = manifestFilePath;

            try
            {
                if (string.IsNullOrEmpty(webPathToCourse))
                {
                    // Without a web path the manifest's folder is used, final '/' included:
                    // "/courses/a/imsmanifest.xml" gives "/courses/a/". A path with no '/' gives
                    // an empty string.
                    webPathToCourse = manifestFilePath.Substring(0, manifestFilePath.LastIndexOf('/') + 1);
                }
                Manifest manifest = ParseManifest(manifestFilePath, externalConfig);
                ir = ImportCourse(manifest, webPathToCourse, updateBy, externalConfig);
            }
            catch (Exception e)
            {
                ir.WasSuccessful = false;
                // The message carries both the exception text and its stack trace.
                ir.Message = "ERROR: " + e.Message.ToString() + ", " + e.StackTrace.ToString();
            }

            return ir;
        }

        /// <summary>
        /// Exceptions become a failed result in the same message format as the path overload, and
        /// post-import actions run afterwards in every case.
        /// </summary>
        public virtual ImportResult ImportCourse(Manifest manifest, string webPathToCourse, string updateBy, ExternalConfiguration externalConfig)
        {
            ImportResult ir = new ImportResult();
            ir.ManifestFilePath = manifest.BaseLocation;
            ir.Title = manifest.DefaultOrganization != null ? manifest.DefaultOrganization.Title : null;
            ir.Manifest = manifest;

            try
            {
                bool xapiEnabled = Configuration.ConfigurationManager.GetSystemSettings().XapiEnabled;

                // Tin Can and cmi5 packages need xAPI to be enabled in the system settings.
                if ((manifest.LearningStandard.IsTinCan() || manifest.LearningStandard.IsCmi5()) && !xapiEnabled) {
                    throw new ScormContentPlayerApplicationException("Cannot import this " + manifest.LearningStandard.ToString() + " package.  Tin Can API functionality is not enabled/licensed by this installation");
                }

                // Import needs a default organization and a parse without fatal errors; the web
                // path is checked only in this branch and only for null, so an empty string
                // passes.
                if (manifest.DefaultOrganization != null && !manifest.HasParseFailed)
                {
                    if (webPathToCourse == null)
                    {
                        throw new ScormContentPlayerApplicationException("ImportCourse failed:  webPathToCourse is null");
                    }

                    // Registered first because the external package id is passed to AddPackage and
                    // serialized into the result.
                    ExternalPackageId externalPackage = Integration.Implementation.AddExternalPackage(manifest, webPathToCourse, externalConfig);

                    Package p = new Package(manifest);
                    p.WebPath = webPathToCourse;

                    Persist.Implementation.AddPackage(externalPackage, p, updateBy, externalConfig);

                    ir.WasSuccessful = true;
                    ir.Message = "Import Successful";
                    ir.SerializedExternalPackageId = externalPackage.PersistToString();
                }
                else
                {
                    ir.WasSuccessful = false;
                    // A parse failure is reported in preference to a missing organization when
                    // both apply.
                    ir.Message = Integration.Implementation.GetString(manifest.HasParseFailed ? "There were unrecoverable errors parsing the manifest, Import failed." : "The course was not imported because no default organization was found.");
                }
            }
            catch (Exception e)
            {
                ir.WasSuccessful = false;
                ir.Message = "ERROR: " + e.Message.ToString() + ", " + e.StackTrace.ToString();
            }

            // Called after success, failure and caught exceptions alike, so it sees every result
            // this overload returns.
            Integration.Implementation.PerformPostImportActions(ir, externalConfig);

            return ir;
        }

        /// <summary>
        /// Sets externalPackage.VersionId in place or throws. A version already set is kept but
        /// must not exist yet. Otherwise the highest known version is looked up: if it exists, the
        /// next number is used when the integration allows a new version, else the import is
        /// refused; if it does not exist, 0 is used. Example: version 3 exists and a new version is
        /// allowed, so the package gets 4.
        /// </summary>
        public virtual void InitializeVersionId(LearningObject newLearningObjectToImport, ExternalConfiguration externalConfig, ExternalPackageId externalPackage)
        {
            if (externalPackage.IsVersionInitialized)
            {
                if (Integration.Implementation.DoesPackageExist(externalPackage, externalConfig))
                {
                    throw new ScormContentPlayerApplicationException("Unable to import course into Cyririo Engine because duplicate external package id and version id exists");
                }
            }
            else
            {
                externalPackage.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(externalPackage, externalConfig);
                if (Integration.Implementation.DoesPackageExist(externalPackage, externalConfig))
                {
                    if (Integration.Implementation.ShouldCreateNewPackageVersion(newLearningObjectToImport, externalPackage, externalConfig))
                    {
                        externalPackage.VersionId = externalPackage.VersionId + 1;
                    }
                    else
                    {
                        throw new ScormContentPlayerApplicationException("Unable to import course into Cyririo Engine because duplicate external package id and version id exists and Integration.Implementation.ShouldCreateNewPackageVersion returned false");
                    }
                }
                else
                {
                    externalPackage.VersionId = 0;
                }
            }
        }

        /// <summary>
        /// Returns the content directories that were filled: one per child zip for a zip of zips,
        /// or a single entry otherwise.
        /// </summary>
        public virtual ArrayList ExtractZipFileAndChildZipFiles(string zipFilePath, ExternalConfiguration externalConfig)
        {
            ArrayList extractedBaseDirs = new ArrayList();

            if (IsZipofZips(zipFilePath))
            {
                string zipOfZipsTempDir = null;
                ArrayList extractedBaseDirsToCleanUpIfFailure = new ArrayList();

                // handle zip of zip packages
                try
                {

                    // Extract the child zip files into a temp directory
                    zipOfZipsTempDir = Path.Combine(Integration.Implementation.GetFilePathToUploadedZippedPackage(externalConfig), "temp");
                    // A fresh GUID folder under "temp" keeps concurrent uploads from sharing one
                    // working directory.
                    zipOfZipsTempDir = Path.Combine(zipOfZipsTempDir, Guid.NewGuid().ToString());

                    if (Directory.Exists(zipOfZipsTempDir))
                    {
                        Directory.Delete(zipOfZipsTempDir, true);
                    }
                    Directory.CreateDirectory(zipOfZipsTempDir);
                    ExtractZipFile(zipFilePath, zipOfZipsTempDir);
                    
                    // Extract each child zip file into the content directory
                    foreach (string childZip in Directory.GetFiles(zipOfZipsTempDir, "*.zip"))
                    {
                        string extractChildZipTo = RemoveExtension(Path.GetFileName(childZip));
                        string extractChildZipToDir = Integration.Implementation.GetFilePathToContent(extractChildZipTo, externalConfig);

                        ExtractZipFile(childZip, extractChildZipToDir);

                        extractedBaseDirs.Add(extractChildZipToDir);
                        // Kept separately so a failure can remove the directories whose extraction
                        // already finished.
                        extractedBaseDirsToCleanUpIfFailure.Add(extractChildZipToDir);
                    }

                    // Clean up
                    if (zipOfZipsTempDir != null
                        && Directory.Exists(zipOfZipsTempDir))
                    {
                        Directory.Delete(zipOfZipsTempDir, true);
                    }
                }
                catch
                {
                    // Something went wrong, try to cleanup after ourselves

                    // Clean up the temporary files
                    if (zipOfZipsTempDir != null
                        && Directory.Exists(zipOfZipsTempDir))
                    {
                        // On any failure the temp folder and each finished content directory are
                        // removed, and the exception is rethrown with its original stack.
                        Directory.Delete(zipOfZipsTempDir, true);
                    }

                    // Clean up the extracted directories
                    foreach (string extractedBaseDirToClean in extractedBaseDirsToCleanUpIfFailure)
                    {
                        if (Directory.Exists(extractedBaseDirToClean))
                        {
                            Directory.Delete(extractedBaseDirToClean, true);
                        }
                    }

                    throw;
                }
            }
            else
            {
                // handle single package zip

                string extractTo = RemoveExtension(Path.GetFileName(zipFilePath));
                // A single package goes to a content directory named after the zip file without
                // its extension.
                string extractToDir = Integration.Implementation.GetFilePathToContent(extractTo, externalConfig);

                ExtractZipFile(zipFilePath, extractToDir);

                extractedBaseDirs.Add(extractToDir);
            }

            return extractedBaseDirs;
        }

        /// <summary>
        /// Cuts at the last '.': "course.v2.zip" gives "course.v2"; a name with no '.' makes
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private static string RemoveExtension(string name) { return name.Substring(0, name.LastIndexOf('.')); }

        public virtual void ExtractZipFile(string filePath, string extractedFilesBaseDir)
        {
            // The target directory gets a trailing slash before extraction.
            ZipFunctions.ExtractZipFile(filePath, CommonFunctions.EnsureTrailingSlash(extractedFilesBaseDir));
        }

        /// <summary>
        /// An archive counts as a zip of zips only when no root-level entry is a manifest
        /// (imsmanifest.xml, *.au or *.crs) and at least one root-level entry is a .zip. Example:
        /// "a.zip" and "b.zip" give true; "imsmanifest.xml" plus "a.zip" give false; zips only
        /// inside subfolders give false.
        /// </summary>
        public virtual bool IsZipofZips(string filePath)
        {
            bool manifestFound = false;
            bool rootLevelEmptyDirsWithZipFiles = false;

            using (ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(Path.GetFullPath(filePath))))
            {
                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    // An entry such as "a.zip" has an empty directory name, which marks it as root
                    // level.
                    bool isRootLevel = String.IsNullOrEmpty(directoryName);

                    string fileName = Path.GetFileName(theEntry.Name);
                    bool isZip = fileName.ToLowerInvariant().EndsWith(".zip");
                    bool isManifest = fileName.ToLowerInvariant() == "imsmanifest.xml"
                                        || fileName.ToLowerInvariant().EndsWith(".au")
                                        || fileName.ToLowerInvariant().EndsWith(".crs");

                    // Each flag latches: once true it is not reset by later entries.
                    if (!manifestFound)
                    {
                        manifestFound = isManifest && isRootLevel;
                    }

                    if (!rootLevelEmptyDirsWithZipFiles)
                    {
                        rootLevelEmptyDirsWithZipFiles = isZip && isRootLevel;
                    }
                }
                s.Close();
            }

            if (manifestFound)
            {
                return false;
            }

            return rootLevelEmptyDirsWithZipFiles;
        }

        /// <summary>
        /// The search starts at level 0, so manifests directly in the starting directory get the
        /// false flag.
        /// </summary>
        public virtual List<ManifestPath> GetAllManifestFilePaths(string startingDirectoryPath)
        {
            var list = new List<ManifestPath>();
            AddManifestsInAndBelowDir(CommonFunctions.EnsureTrailingSlash(startingDirectoryPath),
                                      list,
                                      0);
            return list;
        }

        /// <summary>
        /// A single path is returned without checks and an empty list yields null. Otherwise all
        /// paths must sit in one folder, compared without case, and the lowest rank wins: cmi5.xml
        /// 0, imsmanifest.xml 1, AICC .crs 2, tincan.xml 3, csf.xml 4. Example: imsmanifest.xml
        /// with tincan.xml gives imsmanifest.xml.
        /// </summary>
        public virtual ManifestPath DetermineManifestPathForImport(List<ManifestPath> manifestPaths)
        {
            if (manifestPaths.Count == 1)
            {
                return manifestPaths[0];
            }

            ManifestPath bestSoFar = null;
            int bestSoFarRank = -1;

            string dirPath = null;

            foreach (ManifestPath mp in manifestPaths)
            {
                // The first path's folder becomes the reference each later path is compared with.
                if (string.IsNullOrEmpty(dirPath))
                {
                    dirPath = new FileInfo(mp.Path).DirectoryName.ToLowerInvariant();
                }

                // Make sure all the manifest paths are in the same directory
                string currentDirPath = new FileInfo(mp.Path).DirectoryName.ToLowerInvariant();
                if (!dirPath.Equals(currentDirPath))
                {
                    throw new ScormContentPlayer.Util.Exceptions.InvalidArgumentException(
                        String.Format("Specified zip is invalid as it contains manifests in multiple folders at the same level. ({0} and {1})", mp.Path, currentDirPath)
                    );
                }

                int rank = -1;

                if (IsScormManifestPath(mp.Path))
                {
                    rank = 1;
                }
                else if (IsCmi5ManifestPath(mp.Path))
                {
                    rank = 0;
                }
                else if (IsTinCanManifestPath(mp.Path))
                {
                    rank = 3;
                }
                else if (IsAiccManifestPath(mp.Path))
                {
                    rank = 2;
                }
                else if (IsScorm11ManifestPath(mp.Path))
                {
                    rank = 4;
                }

                // Takes the new path while nothing ranked has been picked yet or when its rank is
                // lower; an unrecognized file (-1) can win only before a ranked one is found.
                if (bestSoFarRank == -1 || (rank != -1 && rank < bestSoFarRank))
                {
                    bestSoFarRank = rank;
                    bestSoFar = mp;
                }
            }

            return bestSoFar;
        }

        /// <summary>
        /// At most one file per format is added for each directory, in the order imsmanifest.xml,
        /// csf.xml, .crs, tincan.xml, cmi5.xml. Subdirectories are searched only when this
        /// directory has none, so a manifest hides everything below it.
        /// </summary>
        private static void AddManifestsInAndBelowDir(string dirPath, List<ManifestPath> manifests, int level)
        {
            var fileList = new DirectoryInfo(dirPath);
            var foundInThisDir = false;

            FileInfo[] fiArr = fileList.GetFiles();
            if (fiArr != null)
            {
                foreach (FileInfo file in fiArr)
                {
                    // Paths are built by concatenation, which relies on dirPath ending in a slash.
                    if (IsScormManifestPath(dirPath + file.Name))
                    {
                        foundInThisDir = true;
                        manifests.Add(new ManifestPath(level != 0, dirPath + file.Name));
                        break;
                    }
                }

                foreach (FileInfo file in fiArr)
                {
                    if (IsScorm11ManifestPath(dirPath + file.Name))
                    {
                        foundInThisDir = true;
                        manifests.Add(new ManifestPath(level != 0, dirPath + file.Name));
                        break;
                    }
                }

                foreach (FileInfo file in fileList.GetFiles())
                {
                    if (IsAiccManifestPath(dirPath + file.Name))
                    {
                        foundInThisDir = true;
                        manifests.Add(new ManifestPath(level != 0, dirPath + file.Name));
                        break;
                    }
                }

                foreach (FileInfo file in fileList.GetFiles())
                {
                    if (IsTinCanManifestPath(dirPath + file.Name))
                    {
                        foundInThisDir = true;
                        manifests.Add(new ManifestPath(level != 0, dirPath + file.Name));
                        break;
                    }
                }

                foreach (FileInfo file in fileList.GetFiles())
                {
                    if (IsCmi5ManifestPath(dirPath + file.Name))
                    {
                        foundInThisDir = true;
                        manifests.Add(new ManifestPath(level != 0, dirPath + file.Name));
                        break;
                    }
                }
            }

            if (!foundInThisDir)
            {
                var dirArr = fileList.GetDirectories();
                if (dirArr != null)
                {
                    foreach (DirectoryInfo childDir in dirArr)
                    {
                        // ++level also grows across siblings, but level is only compared with 0,
                        // so any manifest found below the start gets the true flag.
                        AddManifestsInAndBelowDir(CommonFunctions.EnsureTrailingSlash(dirPath + childDir.Name), manifests, ++level);
                    }
                }
            }
        }

        private static bool IsScormManifestPath(string path)
        {
            // Only the file name is compared, without case; the file itself is not read.
            var fileInfo = new FileInfo(path);
            if (fileInfo.Name.ToLowerInvariant() == "imsmanifest.xml")
            {
                return true;
            }
            return false;
        }

        private static bool IsScorm11ManifestPath(string path)
        {
            var fileInfo = new FileInfo(path);
            if (fileInfo.Name.ToLowerInvariant() == "csf.xml")
            {
                return true;
            }
            return false;
        }
        
        private static bool IsTinCanManifestPath(string path)
        {
            var fileInfo = new FileInfo(path);
            if (fileInfo.Name.ToLowerInvariant() == "tincan.xml")
            {
                return true;
            }
            return false;
        }
        
        private static bool IsCmi5ManifestPath(string path)
        {
            var fileInfo = new FileInfo(path);
            if (fileInfo.Name.ToLowerInvariant() == "cmi5.xml")
            {
                return true;
            }
            return false;
        }

        private static bool IsAiccManifestPath(string path)
        {
            var fileInfo = new FileInfo(path);
            // AICC course files are recognized by the .crs extension alone.
            if (fileInfo.Name.ToLowerInvariant().EndsWith(".crs"))
            {
                return true;
            }
            return false;
        }
    }
}
