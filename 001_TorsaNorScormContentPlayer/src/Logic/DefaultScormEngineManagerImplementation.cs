using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth;
using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Json;
using UuidUtility = TorsaNor.ScormContentPlayer.Util.Encryption.UuidUtility;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// A default, shared instance of "ScormEngineManager".  This is an instance of the
    /// interface "ScormEngineManager" and can be used to access the main functionality of this API
    /// for basic use cases in which you don't want to implement a provider-based solution.
    /// <p/>
    /// This can be useful for consumers of this API or customers who only need to make process to a single repository and
    /// do not need to do anything special or custom.
    /// <p/>
    /// In most cases this should be used in addition to specifying a data provider for methods that accept
    /// them or return information - If you do not, you will get data from whatever portal is configured as the default portal.
    /// </summary>

    public class DefaultScormEngineManagerImplementation : IScormEngineManagerImplementation
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DefaultScormEngineManagerImplementation));
        #region Constants
        public static string DEFAULT_UPDATE_BY = "SCORM_ENGINE_MANAGER";

        #endregion Constants

        #region implementation

        #region ScormEngineManager interface

        #region Course/Package Methods

        #region Create Package methods

        /// <summary>
        /// Adds a SCORM package to the repository.  If there was a course that already
        /// existed in this repository given the course ID specified, a new package
        /// with a different version number will be created in the repository.
        /// </summary>
        /// <param name="manifest">the manifest document parsed into an object.</param>
        /// <param name="packageWebPath">the relative path from the web directory to the launchable versions of SCORM content, should match structure on the file system.</param>
        /// <param name="externalConfig"> additional settings/params to be used/passed in for you to supply stuff that would otherwise static config this will override defaults, and in some cluster based config, static config, this allows you to change the settings per tenant on the fly from a tenant portal </param>
        /// <returns>a Dictionary of results of the import (for details look at <see cref="ImportResult"/>).</returns>
        /// <exception cref="ArgumentNullException" > When both webPathToCourse is null AND filePathToCourse is null OR  courseData is null AND package file Path is null </exception>
        /// <exception cref="ArgumentException" > When packageWebPath is greater than 500 characters </exception>
        public virtual ImportResult CreatePackage(ExternalPackageId externalPackageId, Manifest manifest, string packageWebPath, ExternalConfiguration externalConfig)
        {
            return CreatePackage(externalPackageId, manifest, manifest.DefaultOrganization, packageWebPath, false, externalConfig, DEFAULT_UPDATE_BY);
        }

        public virtual ImportResult CreatePackage(ExternalPackageId externalPackageId, Manifest manifest, string packageWebPath, ExternalConfiguration externalConfig, string updateBy)
        {
            return CreatePackage(externalPackageId, manifest, manifest.DefaultOrganization, packageWebPath, false, externalConfig, updateBy);
        }

        /// <summary>
        /// Adds a SCORM package to the repository.  If there was a course that already
        /// existed in this repository given the course ID specified, a new package
        /// with a different version number will be created in the repository.
        /// </summary>
        /// <param name="manifest">the manifest document parsed into an object.</param>
        /// <param name="learningObjectToImport">the LearningObject in the manifest to import.</param>
        /// <param name="packageWebPath">the relative path from the web directory to the launchable versions of SCORM content, should match the structure on the file system.</param>
        /// <returns>a Dictionary of results of the import (for details look at <see cref="ImportResult"/>).</returns>
        /// <exception cref="ArgumentNullException"> When both webPathToCourse is null AND filePathToCourse is null OR  courseData is null AND package file Path is null </exception>
        /// <exception cref="ArgumentException"> When packageWebPath is greater than 500 characters </exception>
        public virtual ImportResult CreatePackage(ExternalPackageId externalPackageId, Manifest manifest, LearningObject learningObjectToImport, string packageWebPath, ExternalConfiguration externalConfig)
        {
            return CreatePackage(externalPackageId, manifest, learningObjectToImport, packageWebPath, false, externalConfig, DEFAULT_UPDATE_BY);
        }

        /// <summary>
        /// Adds a SCORM package to the repository.  If there was a course that already
        /// existed in this repository given the course ID specified, a new package
        /// with a different version number will be created in the repository.
        /// </summary>
        /// <param name="manifest">the manifest document parsed into an object.</param>
        /// <param name="learningObjectToImport">the LearningObject in the manifest to import.</param>
        /// <param name="packageWebPath">the relative path from the web directory to the launchable versions of SCORM content, should match the structure on the file system.</param>
        /// <param name="isDryRun">whether or not this is a dry-run test, or should be stored in the repository.</param>
        /// <returns>a Dictionary of results of the import (for details look at <see cref="ImportResult"/>).</returns>
        /// <exception cref="ArgumentNullException"> When both webPathToCourse is null AND filePathToCourse is null OR
        /// courseData is null AND package file Path is null </exception>
        /// <exception cref="ArgumentException"> When packageWebPath is greater than 500 characters </exception>
        public virtual ImportResult CreatePackage(ExternalPackageId externalPackageId, Manifest manifest, LearningObject learningObjectToImport, string packageWebPath, bool isDryRun, ExternalConfiguration externalConfig, string updateBy)
        {
            return CreatePackage(null, null, externalPackageId, manifest, learningObjectToImport, packageWebPath, isDryRun, externalConfig, updateBy);
        }

        public virtual ImportResult CreatePackage(
            string connectorId,
            string connectorContentId,
            ExternalPackageId externalPackageId,
            Manifest manifest,
            LearningObject learningObjectToImport,
            string packageWebPath,
            bool isDryRun,
            ExternalConfiguration externalConfig,
            string updateBy
            ) 
        {
            return CreatePackage(connectorId, connectorContentId, externalPackageId, manifest, 
                learningObjectToImport, packageWebPath, isDryRun, externalConfig, updateBy, null);
        }

        public virtual ImportResult CreatePackage(
            string connectorId,
            string connectorContentId,
            ExternalPackageId externalPackageId,
            Manifest manifest,
            LearningObject learningObjectToImport,
            string packageWebPath,
            bool isDryRun,
            ExternalConfiguration externalConfig,
            string updateBy,
            string xAPIActivityId
            )
        {
            ImportResult retData = new ImportResult();
            retData.ManifestFilePath = manifest.BaseLocation;
            
            // Not a parser fail, so simple warning rather than error
            if (manifest.AlternateOrganizations.Length > 0)
            {
                manifest.ParserWarnings.Add(ImportHelper.GetError(ErrorCodes.MultipleOrganizationsError));
            }

            // The null check must come before the length check and the trailing slash step, which
            // both dereference the path.
            if (packageWebPath == null)
            {
                throw new ArgumentNullException("ImportCourse failed:  webPathToCourse is null");
            }
            manifest.ParserWarnings.AddRange(ValidateActivityTitleLengths(learningObjectToImport));

            // 500 characters is the upper limit, checked before the trailing slash is added, so a
            // 500-character path becomes 501 characters when stored.
            if (packageWebPath.Length > 500)
            {
                throw new ArgumentException("Package web path given exceeds the maximum length of 500 characters.  Path: " + packageWebPath);
            }
            // Later code joins file names directly onto the web path, so it always ends with "/"
            // from here on.
            if (!packageWebPath.EndsWith("/"))
            {
                packageWebPath += "/";
            }
            retData.Manifest = manifest;
            // A null learning object means the default organization; title length validation above
            // has already run on the null and returned no warnings.
            if (learningObjectToImport == null)
            {
                learningObjectToImport = manifest.DefaultOrganization;
            }

            // Fixes the version of externalPackageId before anything is stored; later steps
            // compare against and persist this version.
            Import.Implementation.InitializeVersionId(learningObjectToImport, externalConfig, externalPackageId);

            try
            {
                // Only a manifest with a default organization and no fatal parse errors is
                // imported; otherwise the result explains which of the two conditions failed.
                if (manifest.DefaultOrganization != null && manifest.HasParseFailed == false)
                {
                    var tinCanIntegrationLicensed = ConfigurationManager.GetSystemSettings().XapiEnabled;

                    // xAPI and cmi5 packages need xAPI enabled in the system settings; for SCORM
                    // and AICC that setting only decides whether an activity ID is stored.
                    if (manifest.LearningStandard.IsTinCan() || manifest.LearningStandard.IsCmi5())
                    {
                        if (!tinCanIntegrationLicensed)
                        {
                            throw new ScormContentPlayerApplicationException("Cannot import this " + manifest.LearningStandard + " package.  Tin Can API functionality is not enabled/licensed by this installation");
                        }
                    }

                    // If the client failed to extract the AICC package into a directory that matched 
                    // the root content directory (CourseDirectoryNamingMethod=ApiCourseId), make 
                    // the the launch urls full-paths.
                    if (manifest.LearningStandard.IsAICC())
                    {
                        CommonFunctions.MakeAiccRelativeUrlsIntoFullUrls(packageWebPath, manifest, externalConfig);
                        packageWebPath = "";
                    }

                    Package newPackage = new Package(manifest, learningObjectToImport);
                    newPackage.WebPath = packageWebPath;
                    newPackage.ConnectorContentId = connectorContentId;
                    newPackage.ConnectorId = connectorId;
                    // A dry run builds the package object but persists nothing, and still reports
                    // success when the manifest is valid.
                    if (!isDryRun)
                    {
                        TinCanManifest tcMetadata = manifest as TinCanManifest;
                        TinCan.V09.TinCanMetaData oldMetaData = null;
                        bool importedTinCanDetailsSuccessfully = false;

                        if (tcMetadata != null)
                        {
                            TCAPIContext context = Integration.Implementation.TinCanBuildContext(externalConfig, true);
                            AddParserWarningWhenAnyActivityIdExistsInTheLrs(context, tcMetadata);

                            bool persistedOldMetadata = false;
                            // Packages that also carry 0.9 metadata have it persisted first, which
                            // lets the import survive a validation failure of the current format
                            // below.
                            if (tcMetadata.PreviousVersionObjects.ContainsKey(Logic.TinCan.TinCanVersion.V0_9))
                            {
                                Object pmd;
                                pmd = tcMetadata.PreviousVersionObjects[Logic.TinCan.TinCanVersion.V0_9];
                                oldMetaData = (Logic.TinCan.V09.TinCanMetaData)pmd;
                                oldMetaData.PersistToTinCanStorage(externalConfig, newPackage);
                                persistedOldMetadata = true;
                            }

                            // Validation errors in the current metadata are fatal only when no 0.9
                            // metadata was persisted first; otherwise the import goes on with the
                            // older metadata and the error is kept as a parser warning.
                            try
                            {
                                tcMetadata.PersistToTinCanStorage(externalConfig, newPackage);
                                // Marks that some metadata is stored, so a ValidationException
                                // thrown after this point is downgraded to a warning.
                                persistedOldMetadata = true;
                                importedTinCanDetailsSuccessfully = true;
                            }
                            catch (ValidationException vEx)
                            {
                                if (!persistedOldMetadata) throw vEx;

                                manifest.ParserWarnings.Add(ImportHelper.GetError(ErrorCodes.TinCanXmlError) + vEx.Message);
                            }
                            var rootActivityId = TinCanUtils.GetActivityId(newPackage);
                            AddParserWarningWhenActivityIdAlreadyMappedToPackages(manifest, externalConfig, rootActivityId);
                        }

                        Persist.Implementation.AddPackage(externalPackageId, newPackage, updateBy, externalConfig);

                        Cmi5Manifest cmi5Metadata = manifest as Cmi5Manifest;
                        if (cmi5Metadata != null)
                        {
                            cmi5Metadata.PersistWithPackage(externalConfig, newPackage);
                        }

                        // Only non-xAPI, non-cmi5 packages get an activity ID stored in the object
                        // store; a caller-supplied ID wins over a generated one.
                        if (!manifest.LearningStandard.IsTinCan() && !manifest.LearningStandard.IsCmi5())
                        {
                            // For SCORM packages, generate and store the xAPI activity ID that will be used to launch 
                            // statement data to the LRS.
                            if (tinCanIntegrationLicensed)
                            {
                                if (string.IsNullOrEmpty(xAPIActivityId))
                                {
                                    GenerateAndStoreActivityIdForNonTinCanPkg(
                                        externalPackageId, manifest, packageWebPath, externalConfig);
                                }
                                else
                                {
                                    StoreActivityId(xAPIActivityId, externalPackageId, externalConfig);
                                }
                            }
                        }

                        // The stored metadata is written a second time after AddPackage and the
                        // cmi5 step, so what ends up in Tin Can storage is linked to the package
                        // as it is after persisting; the parsed metadata is used when it passed
                        // validation, otherwise the 0.9 metadata written earlier.
                        if (tcMetadata != null)
                        {
                            if (importedTinCanDetailsSuccessfully)
                            {
                                tcMetadata.PersistToTinCanStorage(externalConfig, newPackage);
                            }
                            else
                            {
                                oldMetaData.PersistToTinCanStorage(externalConfig, newPackage);
                            }
                        }

                        //attempt to update latest package version to the settings of the previous package version
                        ArrayList packageVersionIds = GetAllPackageVersions(externalPackageId, externalConfig, Scope.ALL);
                        ArrayList otherVersions = new ArrayList();

                        foreach (ExternalPackageId pkgId in packageVersionIds)
                        {
                            if (pkgId.VersionId != externalPackageId.VersionId)
                            {
                                otherVersions.Add(pkgId);
                            }
                        }

                        if (otherVersions.Count > 0)
                        {
                            if (Integration.Implementation.ShouldNewPackageVersionInheritPreviousPackageProperties(externalPackageId, externalConfig))
                            {
                                // Example: stored versions 0, 1, 2 and importing 2 leaves [0, 1],
                                // so version 1 is copied from.
                                ExternalPackageId latestPkgId = (ExternalPackageId)otherVersions[otherVersions.Count - 1];

                                // The previous version may be listed yet have no stored package;
                                // in that case nothing is inherited.
                                if (Integration.Implementation.DoesPackageExist(latestPkgId, externalConfig))
                                {
                                    PackageProperties pkgProperties = GetPackageProperties(latestPkgId, externalConfig);
                                    UpdatePackageProperties(pkgProperties, externalPackageId, externalConfig, Scope.SPECIFIED_ON_EXTERNAL_ID);
                                    ConfigurationManager.CopySettings(new PackageConfigurationScope(latestPkgId, externalConfig),
                                                                        new PackageConfigurationScope(externalPackageId, externalConfig));
                                }
                            }
                        }
                    }

                    retData.Title = manifest.DefaultOrganization.Title;

                    // Version 0 is the first import of a course; any higher version is reported
                    // with a " - NEW VERSION" suffix in the title.
                    if (externalPackageId.VersionId != 0)
                    {
                        retData.Title = retData.Title + " - NEW VERSION";
                    }
                    retData.WasSuccessful = true;
                    if (isDryRun)
                    {
                        retData.Message = "Manifest Validation Successful";
                    }
                    else
                    {
                        retData.Message = "Import Successful";
                    }
                    retData.Manifest = manifest;
                    retData.SerializedExternalPackageId = externalPackageId.PersistToString();
                }
                else
                {
                    retData.WasSuccessful = false;
                    if (manifest.HasParseFailed)
                    {
                        retData.Message = Integration.Implementation.GetString("There were unrecoverable errors parsing the manifest, Import failed.");
                    }
                    else
                    {
                        retData.Message = Integration.Implementation.GetString("The course was not imported because no default organization was found.");
                    }
                }
            }
            catch (Exception ex)
            {
                retData.WasSuccessful = false;
                retData.Message = "ERROR: " + ex.Message;
                Logger.Error("Exception during import error: ", ex);
            }

            // Runs for successful, failed and dry-run imports alike, after the result is fully
            // filled in.
            Integration.Implementation.PerformPostImportActions(retData, externalConfig);
            
            return retData;
        }

        /// <summary>
        /// Walks the LO hierarchy verifying titles are valid, with a max length of 200 chars.
        /// </summary>
        /// <param name="learningObject">The learning object.</param>
        private ArrayList ValidateActivityTitleLengths(LearningObject learningObject)
        {
            var retList = new ArrayList();
            if (learningObject == null)
            {
                return retList;
            }
            if (learningObject.Title.Length > 200)
            {
                var message = string.Format(ImportHelper.GetError(ErrorCodes.DesTitleExceedsMaximumLength), learningObject.Title);
                learningObject.Title = learningObject.Title.Substring(0, 200);
                if (!retList.Contains(message))
                {
                    retList.Add(message);
                }
            }
            foreach (LearningObject lo in learningObject.Children)
            {
                retList.AddRange(ValidateActivityTitleLengths(lo));
            }
            return retList;
        }

        /// <summary>
        /// Adds one warning listing every manifest activity ID already present in the LRS, or
        /// nothing when the setting is off or none exist.
        /// </summary>
        private void AddParserWarningWhenAnyActivityIdExistsInTheLrs(
            TCAPIContext context,
            TinCanManifest tcMetadata)
        {
            if (!context.ExternalConfiguration.Settings.EnableExistingActivityIdParserWarnings)
                return;
            if (tcMetadata.Activities.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var activity in tcMetadata.Activities)
                {
                    if (GetStoredActivity(context, activity.Id) != null)
                    {
                        sb.Append("'" + activity.Id + "'");
                        sb.Append(", ");
                    }
                }
                if (sb.Length > 0)
                {
                    // The last two characters removed are the trailing ", " left by the loop.
                    tcMetadata.ParserWarnings.Add(string.Format(ImportHelper.GetError(ErrorCodes.ActivityIdAlreadyExistsError), sb.ToString(0, sb.Length - 2)));
                }
            }
        }

        /// <summary>
        /// Warns when the root activity ID is already mapped to other packages, listing their
        /// external IDs separated by commas.
        /// </summary>
        private void AddParserWarningWhenActivityIdAlreadyMappedToPackages(Manifest manifest, ExternalConfiguration externalConfig, string rootActivityId)
        {
            if (!externalConfig.Settings.EnableExistingActivityIdParserWarnings)
                return;
            IList<ExternalPackageId> futureDuplicatePackageIds = Retrieve.Implementation.GetExternalPackageIdsFromTinCanActivityId(rootActivityId, externalConfig);
            if (futureDuplicatePackageIds != null && futureDuplicatePackageIds.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (ExternalPackageId futureDuplicatePackageId in futureDuplicatePackageIds)
                {
                    sb.Append("'" + futureDuplicatePackageId + "'");
                    sb.Append(", ");
                }
                manifest.ParserWarnings.Add(
                    string.Format(
                        ImportHelper.GetError(ErrorCodes.ActivityIdAlreadyMappedError),
                        rootActivityId,
                        sb.ToString(0, sb.Length - 2)));
            }
        }

        /// <summary>
        /// Generates an activity ID for a non-tin-can package and stores it in the object store
        /// </summary>
        /// <param name="externalPackageId">The external ID for the package for gather package-specific properties</param>
        /// <param name="manifest">The locally parsed manifest - used for finding the package contents</param>
        /// <param name="packageWebPath">the path to the package</param>
        /// <param name="externalConfig">The external config for the overall processing</param>
        protected virtual void GenerateAndStoreActivityIdForNonTinCanPkg(
            ExternalPackageId externalPackageId,
            Manifest manifest,
            string packageWebPath,
            ExternalConfiguration externalConfig)
        {
            IRegistrationSettings settings = externalPackageId.GetSettings(externalConfig);
            byte[] contentHash = manifest.ManifestSha1;

            if (settings.HashContentFilesForActivityId)
            {
                string contentPath = null;
                // BaseLocation is used first when it is a directory on this machine; otherwise the
                // web path is mapped to a file path, but only when it lies under the content root
                // web path.
                if (Directory.Exists(manifest.BaseLocation))
                {
                    contentPath = manifest.BaseLocation;
                }
                else if (!string.IsNullOrEmpty(packageWebPath))
                {
                    var webPathToContentRoot = settings.WebPathToContentRoot;
                    if (packageWebPath.StartsWith(webPathToContentRoot))
                    {
                        // package is under content root web path - we should be able to check it's file path
                        try
                        {
                            contentPath = GetFilePathToPackageContent(packageWebPath, externalConfig);
                        }
                        catch (ArgumentException)
                        {
                            //ignore - if we can't find the right path on disk - we'll try to use the manifest mSha1 value.
                        }
                    }
                }

                // If no content directory is found, the manifest hash stays in use rather than
                // failing the import.
                if (contentPath != null && Directory.Exists(contentPath))
                {
                    contentHash = EncryptUtils.GetSha1HashOfDirectoryContents(contentPath);
                }
            }

            string uuid = GenerateActivityIdFromHash(contentHash, externalConfig);
            StoreActivityId(uuid, externalPackageId, externalConfig);
        }

        /// <summary>
        /// The ID is stored under a key derived from the internal package ID;
        /// GetTinCanActivityIdFromExternalPackageId reads the same key.
        /// </summary>
        private void StoreActivityId(string activityId, ExternalPackageId extPackage, ExternalConfiguration extCfg)
        {
            string scormPackageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(extPackage, extCfg);
            var objStore = ExpirableObjectStoreFactory.GetScormObjectStore(extCfg);
            var keyMapper = new Logic.TinCan.Implementation.ObjectKeyMapper();

            string activityIdKey = keyMapper.GeneratedActivityIdKey(scormPackageId);
            ((IObjectStore)objStore).set(activityIdKey, activityId);
        }

        /// <summary>
        /// Generates a ActivityId based on the hash of the content
        /// </summary>
        /// <param name="contentHash">The hash to use for the UUID.</param>
        /// <param name="externalConfig">The external config.</param>
        /// <returns></returns>
        public virtual string GenerateActivityIdFromHash(byte[] contentHash, ExternalConfiguration externalConfig)
        {
            bool upconvertToUrl = CommonFunctions.ConvertStringToBoolean(Integration.Implementation.GetConfigurationSetting("ScormPackageActivityIdIsUrl", "false"));

            string val = UuidUtility.Create(UuidUtility.ScormPackage, contentHash);
            if (upconvertToUrl)
            {
                string homepage = Integration.Implementation.GetSystemHomepageUrl(externalConfig);
                // Ensures exactly one "/" between homepage and UUID when the homepage has none at
                // its end.
                if (!homepage.EndsWith("/")) homepage += "/";
                return new Uri(homepage + val).ToString();
            }
            return "urn:uuid:" + val;
        }

        /// <summary>
        /// Retrieves a specific course from the repository for the specified version number.
        /// </summary>
        /// <param name="externalPackageId">the ID of the package.</param>
        /// <param name="externalConfig">the external configuration.</param>
        /// <returns>Package containing learningObjects, and data about the course.</returns>
        public virtual Package GetPackage(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {

            if (!externalPackageId.IsVersionInitialized)
            {
                // GetMaxVersionId returns -1 when no versions exist, which then becomes the
                // version looked up.
                externalPackageId.VersionId = GetMaxVersionId(externalPackageId, externalConfig);
            }

            var scormPackageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(externalPackageId, externalConfig);

            return Retrieve.Implementation.GetPackageInfo(scormPackageId, externalConfig);
        }

        /// <summary>
        /// Updates an already-existing SCORM course/package (updates all fields in the database package record, not the content).
        /// </summary>
        /// <param name="package">the SCORM course/package that needs updating.</param>
        public virtual void UpdateScormPackage(Package package, string updateBy, ExternalConfiguration externalConfig)
        {
            Persist.Implementation.UpdateScormPackage(package, updateBy, externalConfig);
        }

        /// <summary>
        /// Deletes the exported zips and the stored data of the affected versions of a SCORM package.
        /// </summary>
        /// <param name="externalPackageId">the ID of the package that needs deleting.</param>
        public virtual void DeletePackage(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, Scope affectedVersions)
        {

            Exporter exporter = new Exporter();
            // Scope.LATEST and Scope.ALL throw NotFoundException when the package has no versions.
            ArrayList versions = GetAllPackageVersions(externalPackageId, externalConfig, affectedVersions);

            foreach (ExternalPackageId pkgId in versions)
            {
                exporter.DeleteExportedZip(externalConfig, pkgId, CourseExportTypeDelete.ALL);
                var internalId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(pkgId, externalConfig);
                Persist.Implementation.DeleteScormPackage(internalId, externalConfig);
            }

        }

        /// <summary>
        /// Deletes SCORM Package files from a course that the engine can access after the course has been deleted.  If for
        /// whatever reason the engine cannot access the files, it will fail silently and leave the files in place.
        /// </summary>
        /// <param name="coursesToDelete">a dictionary of courses that need to have their files deleted, the key is a Package
        /// object that represents the data of the course, the value is the external ID of the package.</param>
        public virtual void TryToDeleteCourseFiles(Dictionary<Package, ExternalPackageId> coursesToDelete, ExternalConfiguration externalConfig)
        {

            string webPathToContentRoot = externalConfig.Settings.WebPathToContentRoot;

            foreach (Package package in coursesToDelete.Keys)
            {
                string pkgWebPath;
                // AICC packages are stored with an empty WebPath, so the directory is taken from
                // the first child's launch href, with the file name cut off after the last "/".
                if (package.LearningStandard.IsAICC())
                {
                    var launchHref = package.LearningObjects[0].Children[0].Href;
                    pkgWebPath = launchHref.Substring(0, launchHref.LastIndexOf('/'));
                }
                else
                {
                    pkgWebPath = package.WebPath;
                }

                if (pkgWebPath.Contains(webPathToContentRoot))
                {
                    var contentRootFileStore = ConfigurableImplementations.CreateFileStore(externalConfig.Settings.FilePathToContentRoot, "FilePathToContentRoot");

                    int walkBackUpDirTreeCounter = 0;
                    // For AICC the loop climbs at most three directory levels (counter 0, 1, 2)
                    // looking for the directory that holds the .au, .crs, .cst and .des files, and
                    // stops at or above the content root. Non-AICC packages run the body once.
                    do
                    {
                        IStreamingFileStore coursePathFileStore = ObtainFileStoreToPackageContent(contentRootFileStore, externalConfig.Settings.WebPathToContentRoot, pkgWebPath, externalConfig);

                        // Since package web path (and thus packagePathFileStore) is the directory of the SCO's, we walk to the parent dir if it's
                        // AICC, and if the dir does not contain any AICC file content.
                        if (!package.LearningStandard.IsAICC() || FileStoreDirectoryContainsAICCManifestFiles(coursePathFileStore))
                        {
                            // Deletes the directory recursively, then tries to remove its parent
                            // when that is left empty.
                            coursePathFileStore.Delete(string.Empty, true);
                            DeletePossiblyEmptyApiCourseIdParentDir(coursesToDelete[package], pkgWebPath, contentRootFileStore, externalConfig);
                            break;
                        }
                        else
                        {
                            // Course web path must have been retrieved from db, so add up the levels and try again
                            pkgWebPath = pkgWebPath.Substring(0, pkgWebPath.LastIndexOf('/'));
                            walkBackUpDirTreeCounter++;
                        }
                    }
                    while (package.LearningStandard.IsAICC() && walkBackUpDirTreeCounter <= 2 && pkgWebPath.Contains(webPathToContentRoot) && !pkgWebPath.Equals(webPathToContentRoot));
                }
            }
        }

        /// <summary>
        /// True only when the top level of the store holds files of all four AICC types; files in
        /// subdirectories are skipped.
        /// </summary>
        private bool FileStoreDirectoryContainsAICCManifestFiles(IStreamingFileStore fileStore)
        {
            bool foundAu = false;
            bool foundCrs = false;
            bool foundCst = false;
            bool foundDes = false;

            // IEnumerable, because if !fileStore.Exists it's empty anyway.
            foreach (string file in fileStore.AsEnumerable())
            {
                if (!file.Contains(fileStore.DirectorySeparator))
                {
                    // The extension starts at the first dot, so a name such as "course.v1.au"
                    // yields ".v1.au" and is not counted.
                    var dotIndex = file.IndexOf(".");
                    if (dotIndex < 0) continue;
                    var ext = file.Substring(dotIndex);
                    switch (ext)
                    {
                        case ".au":
                            foundAu = true;
                            break;
                        case ".crs":
                            foundCrs = true;
                            break;
                        case ".cst":
                            foundCst = true;
                            break;
                        case ".des":
                            foundDes = true;
                            break;
                    }
                    if (foundAu && foundCrs && foundCst && foundDes) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only applies when the deleted path contains the course's content directory name; the
        /// parent is removed only when it is empty, so other versions of the same course keep their
        /// directory.
        /// </summary>
        private void DeletePossiblyEmptyApiCourseIdParentDir(ExternalPackageId extPkg, string deletedCourseVersionUrl, IStreamingFileStore contentRootFileStore, ExternalConfiguration externalConfig)
        {
            if (!deletedCourseVersionUrl.Contains(Integration.Implementation.GetContentDirectoryName(extPkg, contentRootFileStore, externalConfig)))
            {
                Logger.Debug("The deletedCourseVersionUrl indicates that the directory was named with the legacy \"UploadName\" CourseDirectoryNamingMethod setting.");
                return;
            }

            // We want to preserve the courseId (content package ID) directory in the case of CourseDirectoryNamingMethod=ApiCourseId,
            // so we delete the parent directory if it's empty.
            var parentPath = deletedCourseVersionUrl.Substring(0, deletedCourseVersionUrl.LastIndexOf('/'));
            IStreamingFileStore parentFileStore = ObtainFileStoreToPackageContent(contentRootFileStore, externalConfig.Settings.WebPathToContentRoot, parentPath, externalConfig);
            if (parentFileStore.IsEmpty)
            {
                parentFileStore.Delete(string.Empty, false);
            }
        }
        #endregion Course/Package Methods

        #region Package Properties methods

        /// <summary>
        /// Given a package ID, will return some basic information about the course.
        /// </summary>
        /// <param name="externalPackageId">The ID of the package to get the properties of.</param>
        /// <param name="externalConfig">The external configuration to get the properties with.</param>
        /// <returns>a <see cref="PackageProperties"/> set of data about the course.</returns>
        public virtual PackageProperties GetPackageProperties(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            // The version of the passed ID is resolved before lookup, and the properties come from
            // that single version's settings.
            if (!externalPackageId.IsVersionInitialized)
            {
                externalPackageId.VersionId = GetMaxVersionId(externalPackageId, externalConfig);
            }

            ExternalPackageId[] pkgIds = (ExternalPackageId[])GetAllPackageVersions(externalPackageId, externalConfig, Scope.SPECIFIED_ON_EXTERNAL_ID).ToArray(typeof(ExternalPackageId));

            return new PackageProperties(pkgIds[0].GetSettings(externalConfig));
        }

        /// <summary>
        /// Updates some basic properties about a given package ID.
        /// </summary>
        /// <param name="packageProperties">The set of properties to update.</param>
        /// <param name="externalPackageId">The ID of the package to update the properties for.</param>
        /// <param name="externalConfig">The external configuration to update the properties with.</param>
        public virtual void UpdatePackageProperties(PackageProperties packageProperties, ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, Scope affectedVersions)
        {
            UpdatePackageProperties(packageProperties, externalPackageId, externalConfig, affectedVersions, DEFAULT_UPDATE_BY);
        }

        public virtual void UpdatePackageProperties(PackageProperties packageProperties, ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, Scope affectedVersions, string updateBy)
        {

            ArrayList versions = GetAllPackageVersions(externalPackageId, externalConfig, affectedVersions);

            foreach (ExternalPackageId pkgId in versions)
            {
                var scormPackageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(pkgId, externalConfig);
                Persist.Implementation.UpdateScormPackageProperties(scormPackageId, packageProperties, updateBy, externalConfig);
            }

        }
        /// <summary>
        /// Returns the last element of the version list, which is the largest only if versions are
        /// returned in ascending order; -1 means none exist.
        /// </summary>
        public virtual int GetMaxVersionId(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            int[] versionIds = Integration.Implementation.GetPackageVersionIds(externalPackageId, externalConfig);
            if (versionIds.Length == 0) return -1;

            return versionIds[versionIds.Length - 1];
        }

        /// <summary>
        /// Returns the web-path to the specified package's content. Uses the engine-configured default package content path if it exists, 
        /// if not it uses the data provider implementation to retrieve it.
        /// </summary>
        /// <param name="pkgId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        public virtual string GetWebPathToPackageContent(ExternalPackageId pkgId, ExternalConfiguration externalConfig)
        {
            var defaultPath = Integration.Implementation.GetPathToPackage(pkgId, externalConfig);
            if (defaultPath == null)
            {
                var scormPackageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(pkgId, externalConfig);
                var pkgInfo = Retrieve.Implementation.GetPackageInfo(scormPackageId, externalConfig);
                defaultPath = pkgInfo.WebPath;
            }

            return defaultPath;
        }

        /// <summary>
        /// Returns the file-path to the specified package's content. Uses the engine-configured default package content path if it exists, 
        /// if not it uses the data provider implementation to retrieve it, and converts it to a file-path.
        /// </summary>
        /// <param name="pkgId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        public virtual string GetFilePathToPackageContent(ExternalPackageId pkgId, ExternalConfiguration externalConfig)
        {
            var webPath = GetWebPathToPackageContent(pkgId, externalConfig);
            return GetFilePathToPackageContent(webPath, externalConfig);
        }

        /// <summary>
        /// Given a url path (e.g. "/courses/Beethoven/Sym3/Finale", or "http://content.example/courses/Beethoven/Sym3/Finale")
        /// returns the physical file representation (e.g. on windows, "C:\\inetpub\\wwwroot\\courses\\Beethoven\\Sym3\\Finale\\",
        /// note platform-specific syntax), using the configured values for `WebPathToContentRoot` and `FilePathToContentRoot`
        /// to determine the file system equivalent of content that's on a computer's file system but assigned a web path.
        /// This allows Engine to do operations that typically require file system access even
        /// when the content being targeted is on an external server accessible only through a Url (web path).
        /// </summary>
        /// <param name="packageWebPath"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">If the packageWebPath parameter is relative but the configured `WebPathToContentRoot` is absolute, and visa-versa</exception>
        public virtual string GetFilePathToPackageContent(string packageWebPath, ExternalConfiguration externalConfig)
        {
            if (String.IsNullOrEmpty(packageWebPath))
            {
                throw new ArgumentException("'packageWebPath' argument is null or empty.");
            }

            var settings = externalConfig.Settings;
            string rootContentWebPath = settings.WebPathToContentRoot;

            // Absolute and relative forms cannot be mixed, because the root replacement would then
            // not match.
            bool containsAbsWebP = AbsoluteUri.IsValid(packageWebPath);
            bool rootContentAbsWebP = AbsoluteUri.IsValid(rootContentWebPath);
            if ((containsAbsWebP && !rootContentAbsWebP) || (!containsAbsWebP && rootContentAbsWebP))
            {
                throw new ArgumentException("Both the packageWebPath param and the root content web path configured for this application must be absolute URIs or both must be relative URIs.");
            }

            string forwardSlashFilePath = packageWebPath.Replace(rootContentWebPath, settings.FilePathToContentRoot);

            // A trailing separator is added before slashes are converted, so on Windows a path
            // ending in "/" keeps one separator after conversion.
            if (!forwardSlashFilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                forwardSlashFilePath += Path.DirectorySeparatorChar;
            }

            if (Path.DirectorySeparatorChar == '\\')
            {
                forwardSlashFilePath = forwardSlashFilePath.Replace('/', Path.DirectorySeparatorChar);
            }

            return forwardSlashFilePath;
        }

        public IStreamingFileStore ObtainFileStoreToPackageContent(ExternalPackageId externalPackage, ExternalConfiguration externalConfig)
        {
            return ObtainFileStoreToPackageContent(null, false, externalPackage, externalConfig);
        }

        /// <summary>
        /// A path override is resolved under the configured content root store when one is set,
        /// otherwise as a path on its own. Without an override, a non-local store with a configured
        /// web root is addressed by the package web path; all other cases use the offline file path
        /// lookup.
        /// </summary>
        public IStreamingFileStore ObtainFileStoreToPackageContent(string packagePathOverride, bool forOfflinePackage, ExternalPackageId externalPackage, ExternalConfiguration externalConfig)
        {
            IRegistrationSettings settings = externalPackage.GetSettings(externalConfig);

            bool pathDefinedInSettings = settings.IsSettingProvided("FilePathToContentRoot");
            bool offlinePathDefinedInSettings = settings.IsSettingProvided("OfflinePathToContentRoot");
            bool webPathDefinedInSettings = settings.IsSettingProvided("WebPathToContentRoot");

            IStreamingFileStore baseFileStore = null;
            bool isLocalFileStore = false;

            if (offlinePathDefinedInSettings || pathDefinedInSettings)
            {
                // The offline root is used only for offline packages and only when it is
                // configured; otherwise the file root applies.
                if (forOfflinePackage && offlinePathDefinedInSettings)
                {
                    baseFileStore = ConfigurableImplementations.CreateFileStore(settings.OfflinePathToContentRoot, "OfflinePathToContentRoot");
                }
                else
                {
                    baseFileStore = ConfigurableImplementations.CreateFileStore(settings.FilePathToContentRoot, "FilePathToContentRoot");
                }

                if (baseFileStore is LocalStreamingFileStore) 
                {
                    isLocalFileStore = true;
                }
            }

            if (packagePathOverride != null)
            {
                if (baseFileStore != null)
                {
                    return baseFileStore.CreateSubPathFileStore(packagePathOverride);
                }
                else
                {
                    return FileStoreFactory.GetInstance(packagePathOverride);
                }
            }
            else
            {
                if (baseFileStore != null && !isLocalFileStore)
                {
                    if (webPathDefinedInSettings)
                    {
                        var scormPackageId = ScormEngineManager.Implementation.GetWebPathToPackageContent(externalPackage, externalConfig);
                        return ObtainFileStoreToPackageContent(baseFileStore, settings.WebPathToContentRoot, scormPackageId, externalConfig);   
                    }
                }

                var path = Integration.Implementation.X_OfflineGetFilePathToPackageContent(externalPackage, externalConfig);
                return FileStoreFactory.GetInstance(path);
            }
        }

        /// <summary>
        /// The sub-path is the package web path with the web root removed, using the same
        /// absolute/relative rule as the file path mapping.
        /// </summary>
        public IStreamingFileStore ObtainFileStoreToPackageContent(IStreamingFileStore baseFileStore, string webPathToContentRoot, string packageWebPath, ExternalConfiguration externalConfig)
        {
            if (String.IsNullOrEmpty(packageWebPath))
            {
                throw new ArgumentException("'packageWebPath' argument is null or empty.");
            }

            bool containsAbsWebP = AbsoluteUri.IsValid(packageWebPath);
            bool rootContentAbsWebP = AbsoluteUri.IsValid(webPathToContentRoot);
            if ((containsAbsWebP && !rootContentAbsWebP) || (!containsAbsWebP && rootContentAbsWebP))
            {
                throw new ArgumentException("Both the packageWebPath param and the root content web path configured for this application must be absolute URIs or both must be relative URIs.");
            }

            String optionalPathToPkg = packageWebPath.Replace(webPathToContentRoot, "");
            return baseFileStore.CreateSubPathFileStore(optionalPathToPkg);
        }
        #endregion Package Properties methods

        #endregion Package methods

        #region Registration Methods

        #region Registration Create / Retrieve / Update / Delete

        /// <summary>
        /// Creates a new registration for a specified course.
        /// </summary>
        /// <param name="forCredit">whether the registration is taken for credit.</param>
        /// <param name="externalReg">the registration ID.</param>
        /// <param name="externalPackageId">the ID of the package to register for.</param>
        /// <param name="externalConfig">the external configuration.</param>
        public virtual void CreateRegistration(bool forCredit, ExternalRegistrationId externalReg, ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            CreateRegistration(forCredit, externalReg, externalPackageId, externalConfig, DEFAULT_UPDATE_BY);
        }

        /// <summary>
        /// Delegates with no xAPI registration ID.
        /// </summary>
        public virtual void CreateRegistration(bool forCredit, ExternalRegistrationId externalReg, ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, string updateBy)
        {
            CreateRegistration(forCredit, externalReg, null, externalPackageId, externalConfig, updateBy);
        }

        /// <summary>
        /// A non-empty xAPI registration ID must be a valid UUID; the value is redacted in the
        /// error message.
        /// </summary>
        public virtual void CreateRegistration(bool forCredit, ExternalRegistrationId externalReg, string xApiRegistrationId, ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, string updateBy)
        {
            if (!string.IsNullOrEmpty(xApiRegistrationId) && !ValidationHelper.IsValidUUID(xApiRegistrationId))
            {
                throw new ArgumentException(
                    string.Format("xApiRegistrationId {0} is not a valid UUID",
                    LogRedactor.Redact(xApiRegistrationId, "@tincan_registration_id")),
                "xApiRegistrationId");
            }

            // A new registration gets the next instance after the highest stored one; with none
            // stored, -1 + 1 gives instance 0.
            if (!externalReg.IsInstanceInitialized)
            {
                externalReg.InstanceId = GetMaxInstanceId(externalReg, externalConfig) + 1;
            }

            // Without a version the registration is bound to the latest package version.
            if (!externalPackageId.IsVersionInitialized)
            {
                externalPackageId.VersionId = GetMaxVersionId(externalPackageId, externalConfig);
            }

            // The package ID is cached on the registration ID before the registration is created.
            externalReg.CacheExternalPackageId(externalPackageId);
            Delivery.Implementation.CreateNewRegistration(
                externalReg, xApiRegistrationId, externalPackageId, forCredit, updateBy, externalConfig);
        }
        #endregion

        #region Registration Update methods

        /// <summary>
        /// An uninitialized instance ID is set to the latest instance, changing the passed-in
        /// object.
        /// </summary>
        public virtual Registration GetRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            if (!externalReg.IsInstanceInitialized)
            {
                externalReg.InstanceId = GetMaxInstanceId(externalReg, externalConfig);
            }

            return Delivery.Implementation.GetRegistration(externalReg, externalConfig);
        }

        /// <summary>
        /// Completely deletes all data on a SCORM registration.
        /// </summary>
        /// <param name="externalReg">the registration ID to delete.</param>
        /// <param name="externalConfig">the external configuration.</param>
        public virtual void DeleteRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances)
        {
            ArrayList instances = GetAllRegistrationInstances(externalReg, externalConfig, affectedInstances);

            foreach (ExternalRegistrationId regId in instances)
            {
                var scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(regId, externalConfig);
                if (externalConfig.Settings.X_DeleteXAPIDataOnRegistrationDelete)
                {
                    var repository = new TinCanStatementRepository(externalConfig);
                    var xApiDel = new XApiDeleter(externalConfig);
                    var statementIds = repository.GetStatementIdsForRegistration(scormRegId);
                    xApiDel.DeleteAndAddressStatements(statementIds);
                }
                Persist.Implementation.DeleteScormRegistration(scormRegId, externalConfig);
            }

            if (affectedInstances == Scope.ALL && Integration.Implementation.IsApiIntegration())
            {
                var apiLearnerStore = new ApiLearnerRepository(externalConfig);
                apiLearnerStore.DeleteRegistrationToLearnerMapping(externalReg.CreateInstancelessCopy().PersistToString(false));
            }
        }

        /// <summary>
        /// Like DeleteRegistration, but does not delete Course Structure.
        /// </summary>
        /// <param name="externalConfig"></param>
        public virtual void DeleteAllRegistrationData(ExternalConfiguration externalConfig)
        {
            Persist.Implementation.DeleteAllRegistrationData(externalConfig);
        }

        public virtual void DeleteAllData(ExternalConfiguration externalConfig)
        {
            DeleteAllData(externalConfig, false);   
        }

        public virtual void DeleteAllData(ExternalConfiguration externalConfig, bool systemSchemaOnly)
        {
            Persist.Implementation.DeleteAllData(externalConfig, systemSchemaOnly);
        }

        public virtual void ResetGlobalObjectivesForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances)
        {
            ResetGlobalDataForRegistration(externalReg, externalConfig, affectedInstances, DEFAULT_UPDATE_BY);
        }

        public virtual void ResetGlobalObjectivesForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances, string updateBy)
        {
            ResetGlobalDataForRegistration(externalReg, externalConfig, affectedInstances, updateBy);
        }

        public virtual void ResetGlobalDataForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances)
        {
            ResetGlobalObjectivesForRegistration(externalReg, externalConfig, affectedInstances, DEFAULT_UPDATE_BY);
        }

        public virtual void ResetGlobalDataForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances, string updateBy)
        {
            ArrayList instances = GetAllRegistrationInstances(externalReg, externalConfig, affectedInstances);

            foreach (ExternalRegistrationId regId in instances)
            {
                Persist.Implementation.ResetGlobalDataForRegistration(GetRegistration(regId, externalConfig), externalConfig, updateBy);
            }
        }

        /// <summary>
        /// Clearing deletes and recreates the same registration instance, keeping its package,
        /// for-credit flag and scoped settings.
        /// </summary>
        public virtual void ClearRegistration(ExternalRegistrationId extRegId, ExternalConfiguration extConfig)
        {
            if (!extRegId.IsInstanceInitialized)
            {
                extRegId.InstanceId = GetMaxInstanceId(extRegId, extConfig);
            }

            // The package and the existing record are read before deletion, since both are gone
            // afterwards.
            ExternalPackageId extPkg = Integration.Implementation.GetExternalPackageIdFromExternalRegId(extRegId, extConfig, true);

            var scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(extRegId, extConfig);
            Registration existingReg = Retrieve.Implementation.GetRegistrationInfo(scormRegId, extConfig);

            bool forCredit;
            // Registrations without a stored CreatedForCredit value take it from the first
            // activity that has runtime data, and default to not for credit when none do.
            if (existingReg.CreatedForCredit != null)
            {
                forCredit = (bool)existingReg.CreatedForCredit;
            }
            else {
                Logger.DebugFormat("Clearing pre-2015.1.x registration '{0}', CreatedForCredit information not available so falling back to checking activity run time values", extRegId);
                forCredit = false;
                foreach (Activity act in existingReg.Activities)
                {
                    if (act.RunTime != null)
                    {
                        forCredit = act.RunTime.Credit.Value == CreditTypeValue.Credit;
                        break;
                    }
                }
            }

            var regConfigScope = new RegistrationConfigurationScope(extRegId, extConfig);
            // Scoped settings are captured before the delete and written back to a fresh scope
            // after the registration is recreated.
            var existingSettings = SystemDataAccess.Configuration.GetScopedSettings(regConfigScope);

            DeleteRegistration(extRegId, extConfig, Scope.SPECIFIED_ON_EXTERNAL_ID);
            CreateRegistration(forCredit, extRegId, extPkg, extConfig);

            regConfigScope = new RegistrationConfigurationScope(extRegId, extConfig);

            var nameValueCol = new List<KeyValuePair<string, string>>();
            foreach (string key in existingSettings.Keys)
            {
                nameValueCol.Add(new KeyValuePair<string, string>(key, existingSettings[key].Value));
            }
            var scopedSettingWriter = new ConfigurationWriter(regConfigScope);
            scopedSettingWriter.WriteSettings(nameValueCol);
        }


        #endregion Registration Update methods

        #region Registration Info methods

        /// <summary>
        /// Same rule as GetMaxVersionId: last element of the list, -1 when there are no instances.
        /// </summary>
        public virtual int GetMaxInstanceId(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            int[] instanceIds = Integration.Implementation.GetRegistrationInstanceIds(externalReg, externalConfig);
            if (instanceIds.Length == 0)
                return -1;

            return instanceIds[instanceIds.Length - 1];
        }

        /// <summary>
        /// Lightweight version of <code>GetRegistrationSummary(externalReg, externalConfig)</code>.
        /// </summary>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        public virtual RegistrationInfo GetRegistrationInfo(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            if (!externalReg.IsInstanceInitialized)
            {
                externalReg.InstanceId = GetMaxInstanceId(externalReg, externalConfig);
            }

            var scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalReg, externalConfig);
            return RegistrationInfo.FindByRegistrationId(scormRegId, externalConfig);
        }

        /// <summary>
        /// Heavyweight version of GetRegistrationInfo(externalReg, externalConfig).
        /// </summary>
        /// <param name="externalReg">The <code>ExternalRegistrationId</code> to retrieve the summary for.</param>
        /// <param name="externalConfig">The <code>ExternalConfiguration</code> to use for this request.</param>
        /// <returns></returns>
        public virtual RegistrationSummary GetRegistrationSummary(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            if (!externalReg.IsInstanceInitialized)
            {
                externalReg.InstanceId = GetMaxInstanceId(externalReg, externalConfig);
            }

            return Retrieve.Implementation.GetRegistrationSummary(externalReg, externalConfig);
        }

        /// <summary>
        /// Sets the final progress of a registration from the given <code>RegistrationSummary</code>.
        /// </summary>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        /// <param name="progress"></param>
        /// <param name="cascade"></param>
        /// <param name="authorizedBy"></param>
        public void SetFinalRegistrationProgress(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, RegistrationSummary progress, bool cascade, string authorizedBy)
        {
            // Uses the latest instance when none is set on the ID.
            if (!externalReg.IsInstanceInitialized)
            {
                externalReg.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(externalReg, externalConfig);
            }

            var updater = new RegistrationUpdater(externalReg, externalConfig, progress, cascade, authorizedBy);
            updater.SetFinalRegistrationProgress();
        }

    #endregion

        #region Launch History methods

        public virtual LaunchInfo[] GetLaunchHistory(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            return GetLaunchHistory(externalReg, externalConfig, 0);
        }

        /// <summary>
        /// A limit of 0 is passed through unchanged to the repository; the overload without a limit
        /// passes 0.
        /// </summary>
        public virtual LaunchInfo[] GetLaunchHistory(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, int limit)
        {
            if (!externalReg.IsInstanceInitialized)
            {
                externalReg.InstanceId = GetMaxInstanceId(externalReg, externalConfig);
            }
            var scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalReg, externalConfig);
            IList<LaunchInfo> launchInfoList = new LaunchHistoryRepository(externalConfig).GetForRegistration(scormRegId, limit);

            // Copies the repository list into a new array of the same length and order.
            LaunchInfo[] launchInfoArray = new LaunchInfo[launchInfoList.Count];

            for (int i = 0; i < launchInfoList.Count; i++)
            {
                launchInfoArray[i] = (LaunchInfo)launchInfoList[i];
            }
            return launchInfoArray;
        }

        #endregion

        #region Learner methods

        public void DeleteLearner(List<string> learnerUserNames, List<Actor> actorsToDelete, ExternalConfiguration externalConfig)
        {
            var deletion = new PIIDeletion(externalConfig, learnerUserNames, actorsToDelete);
            deletion.DeleteLearners();
        }

        #endregion Learner methods

        #endregion Registration Methods

        #region Import

        public virtual Manifest ParseManifest(string path, ExternalConfiguration externalConfig)
        {

            return Import.Implementation.ParseManifest(path, externalConfig);
        }

        #endregion Import

        #region Pens

        /// <summary>
        /// Generically handle parsing a PENS command uri, making the appropriate IPensManager instance
        /// and executing the command.  Returns the processed PENS response.
        /// </summary>
        /// <param name="httpRequest">The ASP.NET HttpRequest representing the PENS request.</param>
        /// <param name="vars">the command uri.</param>
        public virtual PensResponse PensCollect(HttpRequest httpRequest, IDictionary vars)
        {
            IPensManager pensRequestProcessor = null;

            try
            {
                LogPensRequest(httpRequest);
                pensRequestProcessor = PensManagerFactory.Create(PensCommand.Create(vars), httpRequest, "PensManager");
            }
            catch (Exception ex)
            {
                var sb = new StringBuilder();
                // Building the variable dump must not hide the original failure, so any error in
                // it is ignored.
                try
                {
                    sb.Append(Environment.NewLine);
                    foreach (string key in vars.Keys)
                    {
                        sb.AppendLine(key + " : " + vars[key] + Environment.NewLine);
                    }
                    sb.Append(Environment.NewLine);
                }
                catch
                {
                }
                Logger.Error("Failed to parse PENS command " + sb, ex);

                // Setup error response
                return new PensResponse(null, PensError.GetInstance(PensError.Error.GENERAL_ARGUMENT));
            }

            // Call command & return response
            return pensRequestProcessor.AcceptCommand();
        }

        public virtual IPensManager[] LoadPensCommands(PensInternalStep step, string userId, string updateBy)
        {
            return PensManagerFactory.LoadPensCommands(step, userId, updateBy);
        }

        public virtual void PensRecordWorkflowStepAndSendAlert(PensCommand cmd, string step, string updateBy)
        {
            PensManagerFactory.Create(cmd, null, updateBy).RecordStepAndSendAlert(step);
        }

        public virtual ImportResult ImportPackage(PensCommand cmd, string updateBy)
        {
            return PensManagerFactory.Create(cmd, null, updateBy).ImportPackage();
        }

        /// <summary>
        /// Moves a registration to another version of the same package; the new package ID is a
        /// copy of the current one with only the version changed, and the version must exist.
        /// </summary>
        public virtual void UpdatePackageVersionOfRegistration(ExternalRegistrationId externalRegistrationId, int newVersionId, ExternalConfiguration externalConfig)
        {
            if (!externalRegistrationId.IsInstanceInitialized)
            {
                externalRegistrationId.InstanceId = GetMaxInstanceId(externalRegistrationId, externalConfig);
            }

            ExternalPackageId packageId = Integration.Implementation.GetExternalPackageIdFromExternalRegId(externalRegistrationId, externalConfig, true);

            ExternalPackageId newVersionPackageId = Integration.Implementation.GetExternalPackageIdObject();
            newVersionPackageId.ParseFromString(packageId.PersistToString());
            newVersionPackageId.VersionId = newVersionId;

            if (!Integration.Implementation.DoesPackageExist(newVersionPackageId, externalConfig))
            {
                throw new ScormContentPlayerApplicationException("The given new version id does not exist for package.  ExternalPackageId = " + packageId + ", NewVersionId = " + newVersionId);
            }

            var scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalRegistrationId, externalConfig);
            var scormPkgId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(newVersionPackageId, externalConfig);

            Persist.Implementation.UpdateScormPackageOfScormRegistration(scormRegId, scormPkgId, externalConfig);
        }

        #endregion Pens

        #region TinCanAPI

        /// <summary>
        /// Load a token that was recently created with the given key value.
        /// </summary>
        /// <param name="token"></param>
        /// <returns>null if the token can't be found</returns>
        public virtual OAuthTokenInfo GetOAuthTokenInfo(string token, ExternalConfiguration externalConfig)
        {
            // Returns null rather than throwing when the token is unknown.
            Accessor foundTok = OAuthRequestHandler.GetAccessor(token, true);
            return foundTok == null ? null : new OAuthTokenInfo(token, foundTok);
        }

        /// <summary>
        /// Grants authorization for a token.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="userLogin"></param>
        /// <param name="permissionScopes"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public virtual OAuthTokenInfo AuthorizeOAuthToken(string token, string userLogin, string[] permissionScopes, ExternalConfiguration externalConfig)
        {
            // A token can be authorized only once; unknown and already-authorized tokens throw
            // InvalidOperationException before anything is stored.
            Accessor request_token = OAuthRequestHandler.GetAccessor(token, true);

            if (request_token == null)
                throw new InvalidOperationException("Specified token not found: " + token);

            if (request_token.Authorized)
                throw new InvalidOperationException("Token already authorized: " + token);

            request_token.Authorized = true;
            request_token.UserLogin = userLogin;

            OAuthRequestHandler.StoreAccessor(token, request_token, true);

            return new OAuthTokenInfo(token, request_token);
        }

        /// <summary>
        /// Convert a SCORM registration to a Tin Can API registration, and provided the registration is active with data in it,
        /// generate Tin Can API statement data for it.
        /// </summary>
        /// <param name="registrationId"></param>
        public virtual void MakeTinCanStatements(ExternalRegistrationId registrationId, ExternalConfiguration config)
        {
            var reg = GetRegistration(registrationId, config);

            if (reg is TinCanRegistration || registrationId == null)
            {
                return;
            }

            TinCanVersion conversionVersion = Integration.Implementation.GetTinCanScormConversionVersion(registrationId, config);

            Actor fromActor = Integration.Implementation.TinCanGetActor(registrationId, config);
            TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(conversionVersion, config, true);
            ctx.ExternalRegistrationId = registrationId;

            List<Statement> startToEndStatements = new List<Statement>();
            CommonFunctions.AddRange<Statement>(startToEndStatements, Integration.Implementation.MakeTinCanBaseStatement(registrationId, config, fromActor, ctx,
                                                                        conversionVersion));

            // The interaction statements take the first base statement as their parent, so the
            // base statement list must not be empty.
            CommonFunctions.AddRange<Statement>(startToEndStatements, Integration.Implementation.MakeTinCanInteractionStatements(registrationId, config, startToEndStatements[0],
                                                                        conversionVersion));

            Statement[] createdStatements = Integration.Implementation.CustomizeConvertedScormStatements(CollectionUtils.ToArray<Statement>(startToEndStatements, typeof(Statement)), config);

            TCAPIContext statementStoreCtx =
                Integration.Implementation.TinCanBuildContextForRegistrationStatementStorage(ctx, true);
            statementStoreCtx.TinCanImplementation.StoreStatements(statementStoreCtx, createdStatements);

            Persist.Implementation.TinCanRegistrationConverted(registrationId, config);
        }

        /// <summary>
        /// Retrieves (and creates if "createIfMissing" is given and true) a registration ID for a given registration that
        /// can be used for Tin Can Statements for that registration's Tin Can Statement data.
        /// </summary>
        /// <param name="externalReg">The registration.</param>
        /// <param name="externalConfig">The external configuration.</param>
        /// <param name="createIfMissing">whether or not this TinCan registration ID should be created if it could not be found.</param>
        /// <returns>A tin can registration ID, or null/empty if there isn't one and createIfMissing is false.</returns>
        public virtual string GetTinCanRegistrationIdFromExternalRegistrationId(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, bool createIfMissing)
        {
            if (!externalConfig.Settings.XapiEnabled)
                return null;

            if (externalReg.GetCachedTinCanRegistrationId() != null)
            {
                Logger.Debug("Default GetTinCanRegistrationIdFromExternalRegistrationId() called - cached id found, database bypassed");
                return externalReg.GetCachedTinCanRegistrationId();
            };

            if (!externalReg.IsInstanceInitialized)
            {
                externalReg.InstanceId = GetMaxInstanceId(externalReg, externalConfig);
            }

            var scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalReg, externalConfig);
            var tcRegistrationId = Retrieve.Implementation.GetTinCanRegistrationId(scormRegId, externalConfig);

            if (String.IsNullOrEmpty(tcRegistrationId))
            {
                if (createIfMissing)
                {
                    var tcReg = new TinCanRegistration();
                    tcReg.Id = scormRegId;
                    tcReg.TinCanRegistrationId = Guid.NewGuid().ToString();
                    tcRegistrationId = tcReg.TinCanRegistrationId;

                    var dataHelper = externalConfig.CreateDataHelper();
                    try
                    {
                        Persist.Implementation.AddTinCanRegistrationAssociation(tcReg, "GetTinCanRegistrationId", externalConfig, dataHelper);
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug("GetTinCanRegistrationIdFromExternalRegistrationId caught exception inserting, presumably due to a race condition.", ex);

                        tcRegistrationId = Retrieve.Implementation.GetTinCanRegistrationId(scormRegId, externalConfig);
                        if (String.IsNullOrEmpty(tcRegistrationId))
                        {   
                            throw new Exception("GetTinCanRegistrationIdFromExternalRegistrationId failed to create or find Tin Can Registration ID.", ex);
                        }
                    }
                }
            }

            // The result is cached on the registration ID even when it is null or empty.
            externalReg.CacheTinCanRegistrationId(tcRegistrationId);
            return tcRegistrationId;
        }

        /// <summary>
        /// Return the Tin Can activity ID for the given external package ID.  The stored Tin Can or cmi5 activity ID is used
        /// if there is one, then the generated one in the object store, and otherwise one built from the system homepage url.
        /// </summary>
        /// <param name="externalPackageId"></param>
        /// <returns>The activity ID, or null if xAPI is not enabled.</returns>
        public virtual string GetTinCanActivityIdFromExternalPackageId(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            if (!externalConfig.Settings.XapiEnabled)
                return null;

            var scormPackageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(externalPackageId, externalConfig);
            String activityId = Retrieve.Implementation.GetTinCanActivityId(scormPackageId, externalConfig);

            // A stored Tin Can activity ID that is not an absolute URI gets the upconvert prefix,
            // so callers always receive a URI.
            if (activityId != null)
            {
                if (!AbsoluteUri.IsValid(activityId, true))
                    return TinCan.V09.TinCanActivity.UPCONVERT_URI_PREFIX + activityId;
                else
                    return activityId;
            }

            activityId = Retrieve.Implementation.GetCmi5ActivityId(scormPackageId, externalConfig);
            if (activityId != null)
            {
                return activityId;
            }

            //check object store.  We prepend the "urn:uuid:" prefix when it gets stored to the objectstore.
            var objStore = ExpirableObjectStoreFactory.GetScormObjectStore(externalConfig);
            var keyMapper = new Logic.TinCan.Implementation.ObjectKeyMapper();

            string activityIdKey = keyMapper.GeneratedActivityIdKey(scormPackageId);
            activityId = (string)objStore.get(activityIdKey);
            if (activityId != null)
            {
                return activityId;
            }

            // Last fallback: homepage url plus an engine-built suffix, used when no activity ID is
            // stored anywhere.
            return GetTinCanActivityIdFromExternalPackageId_Deprecated(externalPackageId, externalConfig);
        }

        private string GetTinCanActivityIdFromExternalPackageId_Deprecated(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            string homepage = Integration.Implementation.GetSystemHomepageUrl(externalConfig);
            if (!homepage.EndsWith("/")) homepage += "/";
            string pkgIdSuffix = Integration.Implementation.TinCanGetEngineActivityIdSuffix(externalPackageId, externalConfig);
            return homepage + pkgIdSuffix;
        }

        #endregion TinCanAPI

        #region Logging

        public virtual void LogRequest(ILogger logger, HttpRequest request)
        {
            this.LogRequest(logger, new RequestLoggingPayload(request));
        }

        /// <summary>
        /// Errors while logging are caught and logged, so request logging never interrupts the
        /// request.
        /// </summary>
        public virtual void LogRequest(ILogger logger, RequestLoggingPayload payload)
        {
            try
            {
                // Log context should contain only interesting parameters for the lifetime of the request,
                // so clear it of old crap.
                LoggingFacade.ClearContext();
                Integration.Implementation.ModifyRequestLoggingPayload(payload);

                var logParameters = new Dictionary<string, object>();
                foreach (string interestingParamName in payload.InterestingParameters.Keys)
                {
                    string interestingParamVal = payload.InterestingParameters[interestingParamName];
                    // Only the "url" parameter is checked, and only its "agent" value is redacted
                    // before logging.
                    if (interestingParamName == "url" && interestingParamVal.Contains("agent="))
                    {
                        interestingParamVal = LogRedactor.Redact(interestingParamVal, "agent");
                    }
                    logParameters.Add(interestingParamName, interestingParamVal);
                }

                foreach (string contextParamName in payload.ContextParameters.Keys)
                {
                    string contextParamVal = payload.ContextParameters[contextParamName];
                    if (contextParamName == "url" && contextParamVal.Contains("agent="))
                    {
                        contextParamVal = LogRedactor.Redact(contextParamVal, "agent");
                    }
                    // Context parameters also go into the logging context so later log lines of
                    // the request carry them. Dictionary.Add throws on a name already added as an
                    // interesting parameter, which ends logging for that request through the catch
                    // below.
                    logParameters.Add(contextParamName, contextParamVal);
                    // Extra work to preserve the logging context across threads.
                    LoggingFacade.LoggingContext[contextParamName] = contextParamVal;
                }
                if (logger.IsInfoEnabled)
                {
                    logParameters["remaining_params"] = payload.ListBoringParameterNames();
                    logger.InfoFormat(
                            "{0} {1}: {2}",
                            payload.LogIntro,
                            payload.Request.Url.AbsolutePath,
                            JsonConverterHelper.DefaultInstance.SerializeToJSON(logParameters)
                    );
                }
            }
            catch (Exception ex)
            {
                // The url is reported as "unknown" when the payload or its request is null.
                var msgUrl = payload == null || payload.Request == null ? "unknown" : payload.Request.Url.ToString();
                logger.Error("Exception when attempting to log request to " + msgUrl, ex);
            }
        }

        #endregion Logging

        #endregion ScormEngineManager interface

        #region Private methods

        /// <summary>
        /// For 0.9 the activity is read through the 0.9 implementation and converted to the current
        /// form; other versions use the context's implementation. Null means the activity is not
        /// stored.
        /// </summary>
        private TinCanActivity GetStoredActivity(TCAPIContext context, Logic.TinCan.TinCanVersion tinCanVersion, String activityId)
        {
            List<string> activityIds = new List<string>(1);
            activityIds.Add(activityId);
            if (tinCanVersion == TinCanVersion.V0_9)
            {
                Logic.TinCan.V09.ITCAPI tinCan9Implementation = Logic.TinCan.V09.TCAPI.CreateImplementation(context.ExternalConfiguration);
                var storedActivities = tinCan9Implementation.GetActivities(activityIds);
                if (storedActivities != null && storedActivities.Count > 0)
                {
                    return storedActivities[activityId].UpConvert();
                }
                else
                {
                    return null;
                }
            }
            else
            {
                var storedActivities = context.TinCanImplementation.GetActivities(activityIds);
                if (storedActivities != null && storedActivities.Count > 0)
                {
                    return storedActivities[activityId];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// An ID with the upconvert prefix is first looked up without the prefix in 0.9 storage.
        /// Then the full ID is looked up in each known version, and every match is merged into the
        /// first found, so the result combines all stored forms.
        /// </summary>
        public virtual TinCanActivity GetStoredActivity(TCAPIContext context, String activityId)
        {
            TinCanActivity upconvertedStoredActivity = null;
            TinCanActivity nativeStoredActivity = null;
            String upconvertPrefix = TinCan.V09.TinCanActivity.UPCONVERT_URI_PREFIX;
            String natveActivityId = activityId;

            // Handle requests for upconverted activity ids that may or may not exist
            if (activityId.StartsWith(upconvertPrefix))
            {
                natveActivityId = activityId.Substring(upconvertPrefix.Length, activityId.Length - upconvertPrefix.Length);
                upconvertedStoredActivity = GetStoredActivity(context, TinCanVersion.V0_9, natveActivityId);
            }

            // Handle requests for native activity ids that may or may not exist
            foreach (TinCanVersion version in TinCanVersionHelper.Versions)
            {
                nativeStoredActivity = GetStoredActivity(context, version, activityId);
                if (nativeStoredActivity != null)
                {
                    if (upconvertedStoredActivity == null)
                    {
                        upconvertedStoredActivity = nativeStoredActivity;
                    }
                    else
                    {
                        upconvertedStoredActivity.Update(nativeStoredActivity);
                    }
                }
            }
            return upconvertedStoredActivity;
        }


        #endregion Private methods

        #region Private static methods

        /// <summary>
        /// LATEST sets the latest instance on the passed ID and returns it; ALL returns a fresh
        /// copy per stored instance; SPECIFIED_ON_EXTERNAL_ID returns the ID as given without
        /// checking storage.
        /// </summary>
        private static ArrayList GetAllRegistrationInstances(ExternalRegistrationId externalRegistrationId, ExternalConfiguration externalConfig, Scope scope)
        {
            ArrayList retData = new ArrayList();
            int[] registrationInstanceIds = Integration.Implementation.GetRegistrationInstanceIds(externalRegistrationId, externalConfig);

            switch (scope)
            {
                case Scope.LATEST:
                    // Unlike the package version list, an empty instance list is not checked here,
                    // so indexing it throws.
                    externalRegistrationId.InstanceId = registrationInstanceIds[registrationInstanceIds.Length - 1];
                    retData.Add(externalRegistrationId);
                    break;
                case Scope.ALL:
                    foreach (int id in registrationInstanceIds)
                    {
                        ExternalRegistrationId instanceRegId = Integration.Implementation.GetExternalRegistrationIdObject();
                        instanceRegId.ParseFromString(externalRegistrationId.PersistToString());
                        instanceRegId.InstanceId = id;
                        retData.Add(instanceRegId);
                    }
                    break;
                case Scope.SPECIFIED_ON_EXTERNAL_ID:
                    retData.Add(externalRegistrationId);
                    break;
            }
            return retData;
        }

        /// <summary>
        /// Same scopes as for registrations, but LATEST and ALL throw NotFoundException when the
        /// package has no stored versions.
        /// </summary>
        private static ArrayList GetAllPackageVersions(ExternalPackageId externalPackage, ExternalConfiguration externalConfig, Scope scope)
        {
            ArrayList retData = new ArrayList();
            int[] packageVersionIds = Integration.Implementation.GetPackageVersionIds(externalPackage, externalConfig);

            switch (scope)
            {
                case Scope.LATEST:
                    if (packageVersionIds.Length > 0)
                    {
                        externalPackage.VersionId = packageVersionIds[packageVersionIds.Length - 1];
                        retData.Add(externalPackage);
                    }
                    else
                    {
                        throw new NotFoundException("No package found matching serialized external package ID " + externalPackage);
                    }
                    break;
                case Scope.ALL:
                    if (packageVersionIds.Length > 0)
                    {
                        foreach (int id in packageVersionIds)
                        {
                            ExternalPackageId versionPkgId = Integration.Implementation.GetExternalPackageIdObject();
                            versionPkgId.ParseFromString(externalPackage.PersistToString());
                            versionPkgId.VersionId = id;
                            retData.Add(versionPkgId);
                        }
                    }
                    else
                    {
                        throw new NotFoundException("No packages found matching serialized external package ID " + externalPackage);
                    }
                    break;
                case Scope.SPECIFIED_ON_EXTERNAL_ID:
                    retData.Add(externalPackage);
                    break;
            }

            return retData;
        }

        #endregion Private static methods

        /// <summary>
        /// Logs selected PENS parameters under shorter names where a second argument is given;
        /// other request parameters are not listed.
        /// </summary>
        private void LogPensRequest(HttpRequest request)
        {
            var payload = new RequestLoggingPayload(request);

            payload.AddInterestingParameter("command", "method");
            payload.AddInterestingParameter("system-user-id", "app_id");
            payload.AddInterestingParameter("client", "origin");
            payload.AddInterestingParameter("target-system-url");
            payload.AddInterestingParameter("pens-version");
            payload.AddInterestingParameter("package-type");
            payload.AddInterestingParameter("package-type-version");
            payload.AddInterestingParameter("package-format");
            payload.AddInterestingParameter("package-url");
            payload.AddInterestingParameter("package-url-user-id");
            payload.AddInterestingParameter("package-url-account");
            payload.AddInterestingParameter("package-url-expiry");
            payload.AddInterestingParameter("receipt");
            payload.AddInterestingParameter("alerts");
            payload.AddInterestingParameter("vendor-data");
            // Joins the key/value pairs of the interesting parameters with ";".
            string paramStr = String.Join(";", payload.InterestingParameters);
            Logger.InfoFormat("Received PENS request: {0}", paramStr);
        }

        #endregion implementation
    }
}
