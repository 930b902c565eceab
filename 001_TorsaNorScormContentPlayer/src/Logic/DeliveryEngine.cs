using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using System.Xml;

using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using Exception = System.Exception;

using TinCanRegistration = TorsaNor.ScormContentPlayer.Logic.TinCan.TinCanRegistration;


namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Interface defining what must be implemented by delivery implementation classes.
    /// </summary>
    /// <remarks>
    /// Exists to cover all basics for reading/writing back a specific implementation of scorm-like data (scorm, aicc, etc.)
    /// </remarks>
    public interface IDeliveryImplementation
    {
        /// <summary>
        /// Defines whether or not a registration exists
        /// </summary>
        /// <param name="externalRegistrationId"></param>
        /// <param name="externalConfig"></param>
        /// <returns>true if it does exist, false if it doesn't</returns>
        bool DoesRegistrationExist(ExternalRegistrationId externalRegistrationId,
                                   ExternalConfiguration externalConfig);

        /// <summary>
        /// Creates a new registration in the database based on an external registration Id and a package Id
        /// </summary>
        /// <param name="externalRegistrationId"></param>
        /// <param name="xApiRegistrationId"></param>
        /// <param name="externalPackageId"></param>
        /// <param name="forCredit"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        Registration CreateNewRegistration(ExternalRegistrationId externalRegistrationId, String xApiRegistrationId,
                                           ExternalPackageId externalPackageId, bool forCredit, string updateBy,
                                           ExternalConfiguration externalConfig);

        /// <summary>
        /// Returns a package object containing metadata related to a package
        /// </summary>
        /// <param name="externalPackageId"></param>
        /// <param name="externalConfig"></param>
        /// <returns>Package</returns>
        Package GetPackageInfoFromExternalPackageId(ExternalPackageId externalPackageId,
                                                    ExternalConfiguration externalConfig);

        /// <summary>
        /// Retrieves all registration data
        /// </summary>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        Registration GetRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);
        
        /// <summary>
        /// Gets a snapshot of the important information that an activity provider uses to decide what scorm course
        ///  to provide to the API and what to put in for package properties, sco start (if there is one) and global data
        /// </summary>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        AttemptInfo GetAttemptInfo(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);

        /// <summary>
        /// Gets a snapshot of the important information that an activity provider uses to decide what scorm course
        ///  to provide to the API and what to put in for package properties, sco start (if there is one) and global data
        /// </summary>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        AttemptInfo GetAttemptInfo(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, bool isNewLaunch);
        
        /// <summary>
        /// Gets a snapshot of the important information that an activity provider uses to decide what scorm course
        ///  to provide to the API and what to put in for package properties, sco start (if there is one) and global data
        /// </summary>
        /// <param name="externalPackageId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        AttemptInfo GetAttemptInfoForPreview(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Reports whether another launch is active for the same registration.
        /// </summary>
        bool ConcurrentLaunchDetected(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);
    
        /// <summary>
        /// Gets a snapshot of the important information that an activity provider uses to decide what scorm course
        ///  to provide to the API and what to put in for package properties, sco start (if there is one) and global data
        /// </summary>
        /// <param name="manifest"></param>
        /// <param name="webPath"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        AttemptInfo GetAttemptInfoForPreviewWithManifest(Manifest manifest, string webPath, ExternalConfiguration externalConfig);

        /// <summary>
        /// Persists runtime data for a registration
        /// </summary>
        /// <param name="dataToPersist"></param>
        /// <param name="isExitScormPlayer"></param>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        void PersistRuntimeData(
            XmlDocument dataToPersist, 
            bool isExitScormPlayer, 
            ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig, 
            string updateBy
        );

        /// <summary>
        /// Persists runtime data for a registration
        /// </summary>
        /// <param name="dataToPersist"></param>
        /// <param name="isExitScormPlayer"></param>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        void PersistRuntimeData(
            XmlDocument dataToPersist,
            bool isExitScormPlayer,
            ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig,
            string updateBy,
            bool shouldRollup
        );

        /// <summary>
        /// Persists runtime data for a registration
        /// </summary>
        /// <param name="dataToPersist"></param>
        /// <param name="isExitScormPlayer"></param>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        void PersistRuntimeData(
            XmlDocument dataToPersist,
            bool isExitScormPlayer,
            ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig,
            string updateBy,
            bool shouldRollup,
            DbLock existingLock
        );

        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        /// <param name="updateBy"></param>
        void ResetGlobalObjectivesForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, string updateBy);

        /// <summary>
        /// Updates an AiccSession in the database with new data
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig"></param>
        /// <param name="launchHistoryId"></param>
        /// <param name="updateBy"></param>
        void UpdateAiccSession(Registration reg, ExternalRegistrationId externalReg,
                               ExternalConfiguration externalConfig, string launchHistoryId,
                               string updateBy);

        /// <summary>
        /// Applies to launches of this registration that still have no exit time recorded.
        /// </summary>
        void ForceExitTimeForOutstandingLaunches(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);

        /// <summary>
        /// Generates a redirect url to leave and persist gets information about the registration from the request
        /// and builds a re-launch position within that registration
        /// Also verifies the integrity of the url as delivered by an external service under the optional ext config
        /// </summary>
        /// <param name="request">HttpRequest request submitted by browser with query parameters for configuration, registrationId, etc</param>
        /// <param name="externalRegistrationId">Id of the registration</param>
        /// <param name="externalConfigurationId">id of the external configuration to look up in</param>
        /// <returns>a string containing the redirectUrl to use, using query params specified with key "redirectOnExitUrl"</returns>
        string GetRedirectOnExitUrl(
            HttpRequest request
            , ExternalRegistrationId externalRegistrationId
            , ExternalConfiguration externalConfigurationId);
    }


    /// <summary>
    /// Interface defining what must be implemented by import implementation classes.  Exists to cover all then features of
    /// importing a single packages contents
    /// </summary>
    public interface IImportImplementation
    {
        /// <summary>
        /// Parses a manifest's metadata using the MediaFileMetadataSchemaFromFile from previously uploaded zips
        /// </summary>
        /// <param name="mPath"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Manifest ParseManifest(ManifestPath mPath, ExternalConfiguration externalConfig);

        /// <summary>
        /// Parses a manifest's metadata using the MediaFileMetadataSchemaFromFile from previously uploaded zips
        /// </summary>
        /// <param name="mPath"></param>
        /// <param name="metadataSchema"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Manifest ParseManifest(ManifestPath mPath, TorsaNor.Engine.api.v2.Models.MediaFileMetadataSchema metadataSchema, ExternalConfiguration externalConfig);
        
        /// <summary>
        /// Converts the provided manifest file into a Manifest object
        /// </summary>
        /// <param name="manifestFilePath"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Manifest ParseManifest(string manifestFilePath, ExternalConfiguration externalConfig);

        /// <summary>
        /// Generates an in memory Manifest object from the provided ImportAdHocReferenceRequestSchema object
        /// </summary>
        /// <param name="adHocManifestInformation"></param>
        /// <param name="additionalContentProperties"></param>
        /// <param name="serializedLaunchParameters"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Manifest CreateManifest(
            TorsaNor.Engine.api.v2.Models.ImportAdHocReferenceRequestSchema adHocManifestInformation, 
            IDictionary<string, string> additionalContentProperties, 
            string serializedLaunchParameters, 
            ExternalConfiguration externalConfig
        );

        /// <summary>
        /// Wraps all of the responsibility of importing a course including parsing the manifest, analyzing package for 
        /// the game plan, persisting it in the database and copying it to the content delivery location
        /// </summary>
        /// <param name="manifestFilePath"></param>
        /// <param name="webPathToCourse"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        ImportResult ImportCourse(string manifestFilePath, string webPathToCourse, string updateBy, ExternalConfiguration externalConfig);

        /// <summary>
        /// Wraps all of the responsibility of importing a course including parsing the manifest, analyzing package for 
        /// the game plan, persisting it in the database and copying it to the content delivery location
        /// </summary>
        /// <param name="manifest"></param>
        /// <param name="webPathToCourse"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        ImportResult ImportCourse(Manifest manifest, string webPathToCourse, string updateBy, ExternalConfiguration externalConfig);


        /// <summary>
        /// Finds the next appropriate version number based on if this package already exists, and if it has been associated with a 
        /// different content connector than the one specified
        /// </summary>
        /// <param name="newLearningObjectToImport"></param>
        /// <param name="externalConfig"></param>
        /// <param name="externalPackage"></param>
        void InitializeVersionId(LearningObject newLearningObjectToImport, ExternalConfiguration externalConfig, ExternalPackageId externalPackage);

        /// <summary>
        /// Extracts the desired zip file along with child zip files(if provided) to the temporary directory
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        ArrayList ExtractZipFileAndChildZipFiles(string zipFilePath, ExternalConfiguration externalConfig);

        /// <summary>
        /// Extracts the desired zip file at the filepath to the provided filepath
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="extractedFilesBaseDir"></param>
        void ExtractZipFile(string filePath, string extractedFilesBaseDir);

        /// <summary>
        /// Determines if the provided zip file at the specified filepath is a zip of zip(s) package
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        bool IsZipofZips(string filePath);
        
        /// <summary>
        /// Collects every manifest path found under the starting directory, so a package can yield
        /// more than one.
        /// </summary>
        List<ManifestPath> GetAllManifestFilePaths(string startingDirectoryPath);

        /// <summary>
        /// Chooses the single manifest to import from the list that GetAllManifestFilePaths
        /// returns.
        /// </summary>
        ManifestPath DetermineManifestPathForImport(List<ManifestPath> manifestPaths);
    }


    /// <summary>
    /// Interface defining what must be implemented by a pens manager for a specific implementation.  
    /// Currently there is only way of calling pens, but this could be extended to another type like rest.
    /// </summary>
    public interface IPensManager : IDisposable
    {
        /// <summary>
        /// Determines what to do with the pens command and if processed successfully, begins processing it
        /// </summary>
        PensResponse AcceptCommand();
        
        /// <summary>
        /// Imports a package based on the specified PensCommand
        /// </summary>
        ImportResult ImportPackage();

        /// <summary>
        ///  Retrieves a package
        /// </summary>
        void RetrievePackage();

        /// <summary>
        /// Links the package described by the current command to the given external package id.
        /// </summary>
        void AssociatePackage(ExternalPackageId externalPackageId);

        /// <summary>
        /// Records the named workflow step for the current command and sends an alert about it.
        /// </summary>
        void RecordStepAndSendAlert(string step);

        /// <summary>
        /// The command that the other members of this manager act on.
        /// </summary>
        PensCommand Command { get; }
        string CourseName { get; }
        string LocalPackagePath { get; }

        /// <summary>
        /// Loads the manifest from the package at LocalPackagePath.
        /// </summary>
        Manifest LoadManifest();

        /// <summary>
        /// Who is recorded as the updater when this manager writes data.
        /// </summary>
        String UpdateBy { get; set; }

        /// <summary>
        /// Declared alongside IDisposable.Dispose, so a using block alone does not call this.
        /// </summary>
        void close();
    }


    /// <summary>
    /// A message of a MessageQueueImplementation
    /// </summary>
    public interface IMessageQueueEntry
    {
        // a string version of a 64bit guid, i.e. 585C909B-CE48-444a-AC00-CB923AFF791F
        string EntryId { get; }

        // the message body as a string - suggest to serialize and deserialize JSON in this format
        [Newtonsoft.Json.JsonIgnore]
        string Contents { get; }

        // a dictionary of specifics - i.e. key type and key tag - so that you can filter by those hints if desired
        [Newtonsoft.Json.JsonIgnore]
        IDictionary<string, string> MetaData { get; }
    }

    /// <summary>
    /// Persistence interface to handle metadata Tags on Packages, Registrations and Learners
    /// </summary>
    public interface IPersistImplementation
    {
        /// <summary>
        /// A call to add a package to the Engine database.  If a packages with that external id exists already no new one will be added
        /// </summary>
        /// <param name="externalId"></param>
        /// <param name="package"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        string AddPackage(ExternalPackageId externalId, Package package, string updateBy,
                          ExternalConfiguration externalConfig);

        /// <summary>
        /// Package deletion from the database by entering a specific package id
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="externalConfig"></param>
        void DeleteScormPackage(string packageId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Call to modify scorm packageProperties in the database
        /// </summary>
        /// <param name="scormPackageId"></param>
        /// <param name="packageProperties"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        void UpdateScormPackageProperties(string scormPackageId, PackageProperties packageProperties, string updateBy, ExternalConfiguration externalConfig);

        /// <summary>
        /// Call to modify scormPackage in the database
        /// </summary>
        /// <param name="package"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        void UpdateScormPackage(Package package, string updateBy, ExternalConfiguration externalConfig);

        /// <summary>
        /// Adds registration details that aren't dependent on the package contents into the database.  (things like globalToSystem attribute, learnerId, learnerName, firstAccessDate, lastLaunchDate etc.)
        /// </summary>
        /// <param name="newRegistration"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        /// <param name="dataHelper"></param>
        void AddRegistrationDetailsWithDefaults(Registration newRegistration, string updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper);

        /// <summary>
        /// Adds a piece of Scorm RunTime to the registration
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="activityId"></param>
        /// <param name="activityRunTime"></param>
        /// <param name="updateBy"></param>
        /// <param name="dh"></param>
        void AddActivityRunTime(int tenantId, string activityId, ActivityRunTime activityRunTime, string updateBy, IDataHelper dh);

        /// <summary>
        /// Ads a tin can registration that can be used for offline runtime processing
        /// </summary>
        /// <param name="registration"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        /// <param name="dataHelper"></param>
        string AddTinCanRegistrationAssociation(TinCanRegistration registration, string updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper);
        
        /// <summary>
        /// Deletes a registration based on the registrationId
        /// </summary>
        /// <param name="registrationId"></param>
        /// <param name="externalConfig "></param>
        void DeleteScormRegistration(string registrationId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Deletes all data directly related to a registration
        /// </summary>
        /// <param name="externalConfig "></param>
        void DeleteAllRegistrationData(ExternalConfiguration externalConfig);

        /// <summary>
        /// DELETES ALL DATA AND RECREATES EMPTY DATABASE
        /// </summary>
        /// <param name="externalConfig "></param>
        void DeleteAllData(ExternalConfiguration externalConfig);

        /// <summary>
        /// DELETES ALL DATA AND RECREATES EMPTY DATABASE
        /// </summary>
        /// <param name="externalConfig "></param>
        /// <param name="systemSchemaOnly"></param>
        void DeleteAllData(ExternalConfiguration externalConfig, bool systemSchemaOnly);

        /// <summary>
        /// updates the current activity on the registration record to match the provided runtime
        /// </summary>
        /// <param name="runtimeXmlDoc"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        void UpdateRunTimeData(XmlDocument runtimeXmlDoc, string updateBy, ExternalConfiguration externalConfig);

        /// <summary>
        /// Creates a new package property preset
        /// </summary>
        /// <param name="preset"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        void CreatePackagePropertyPreset(PackagePropertiesPreset preset, string updateBy, ExternalConfiguration externalConfig);

        /// <summary>
        /// Deletes a package property preset
        /// </summary>
        /// <param name="presetId"></param>
        /// <param name="externalConfig"></param>
        void DeletePackagePropertyPreset(string presetId, ExternalConfiguration externalConfig);

        /// <summary>
        ///  Resets the global data for a registration
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="externalConfig"></param>
        /// <param name="updateBy"></param>
        void ResetGlobalDataForRegistration(Registration reg, ExternalConfiguration externalConfig, string updateBy);
        /// <summary>
        /// Moves an existing registration onto another package id.
        /// </summary>
        void UpdateScormPackageOfScormRegistration(string scormRegistrationId, string newScormPackageId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the id of the session it creates.
        /// </summary>
        string CreateAiccSessionForExistingActivity(AiccSession aiccSession, Registration reg, Activity activity, string updateBy, ExternalConfiguration externalConfig);
        /// <summary>
        /// Writes the registration's bulk runtime data for the given data helper.
        /// </summary>
        void UpdateRegistrationClobData(Registration reg, string updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper);
        /// <summary>
        /// Overwrites the stored session with the given object.
        /// </summary>
        void UpdateAiccSession(AiccSession aiccSession, string updateBy, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the internal id of the new registration.
        /// </summary>
        string AddScormRegistration(ExternalRegistrationId externalRegistrationId, string packageId, bool forCredit, string updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper);

        #region Tags
        /// <summary>
        /// Tags are passed as an untyped ArrayList.
        /// </summary>
        void SavePackageTags(ArrayList tags, ExternalPackageId externaPackageId, ExternalConfiguration externalConfig, string updateBy);
        /// <summary>
        /// Learners are identified by a plain string id, not an external id type.
        /// </summary>
        void SaveLearnerTags(ArrayList tags, string learnerId, ExternalConfiguration externalConfig, string updateBy);
        /// <summary>
        /// Registration tags use their own RegistrationTags type rather than a list.
        /// </summary>
        void SaveRegistrationTags(RegistrationTags tags, ExternalRegistrationId externaRegistrationId, ExternalConfiguration externalConfig, string updateBy);
        #endregion

        #region Tin Can

        /// <summary>
        /// Same as the overload with an extra date, without supplying that date.
        /// </summary>
        void SaveTinCanRegistrationSummary(string scormRegId, RegistrationSummary registrationSummary, ExternalConfiguration externalConfig, string updateBy);

        /// <summary>
        /// The extra nullable date is a UTC first-access or completion time.
        /// </summary>
        void SaveTinCanRegistrationSummary(string scormRegId, RegistrationSummary registrationSummary, ExternalConfiguration externalConfig, string updateBy,NullableDateTime firstAccessOrCompletionDateUtc);
        /// <summary>
        /// Returns the token id, which TinCanGetLaunchToken takes later.
        /// </summary>
        string TinCanCreateLaunchToken(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the token id, which TinCanGetContentToken takes later.
        /// </summary>
        string TinCanCreateContentToken(ExternalId externalId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Marks the registration as converted, so it drops out of
        /// GetUnconvertedScormRegistrationRows.
        /// </summary>
        void TinCanRegistrationConverted(ExternalRegistrationId registrationId, ExternalConfiguration externalConfig);

        #endregion

        #region Cmi5

        /// <summary>
        /// Takes a Cmi5 LaunchData Object and stores to the DB (Server)
        /// </summary>
        /// <param name="ld"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        void CreateCmi5AuLaunchData(TorsaNor.ScormContentPlayer.Logic.Cmi5.LaunchData ld, string updateBy, ExternalConfiguration externalConfig);

        /// <summary>
        /// Stores the link between a registration and an assignable unit.
        /// </summary>
        void UpdateCmi5RegistrationToAu(Logic.Cmi5.Cmi5RegistrationToAu cmi5RegistrationToAu, string updateBy, ExternalConfiguration externalConfig);

        /// <summary>
        /// Attempts to create a Cmi5 Session object in the DB (Server)
        /// If one already exists for the token id, it will be overwritten
        /// If an objectStorage object is used then the callerHash shouldn't be needed as we have nested objects
        /// </summary>
        /// <param name="session"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        void StoreCmi5Session(Logic.Cmi5.Session session, string updateBy, ExternalConfiguration externalConfig);

        /// <summary>
        /// Deletes the stored session that matches the given one.
        /// </summary>
        void DeleteCmi5Session(Logic.Cmi5.Session session, ExternalConfiguration externalConfig);
        #endregion
    }

    /// <summary>
    /// Retrieval interface to handle metadata Tags on Packages, Registrations and Learners
    /// </summary>
    public interface IRetrieveImplementation
    {
        /// <summary>
        /// Gets all of the info about a scorm package
        /// </summary>
        /// <param name="scormPackageId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Package GetPackageInfo(string scormPackageId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Gets all of the registration information from the DB based on the provided scormRegistrationId
        /// </summary>
        /// <param name="scormRegistrationId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Registration GetRegistrationInfo(string scormRegistrationId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Retrieves all package property presets from the database
        /// </summary>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        ArrayList GetAllPackagePropertyPresets(ExternalConfiguration externalConfig);

        /// <summary>
        /// Retrieves a package property preset from the database based on the provided id
        /// </summary>
        /// <param name="presetId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        PackagePropertiesPreset GetPackagePropertyPreset(string presetId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Retrieves the registration data from the DB
        /// </summary>
        /// <param name="registrationId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        string GetClobbedRuntimeData(string registrationId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Gets the registration summary from the database
        /// </summary>
        /// <param name="externalRegId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        RegistrationSummary GetRegistrationSummary(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Gets the aiccSession info from the database based on the passed particular id
        /// </summary>
        /// <param name="aiccSessionId"></param>
        /// <param name="externalConfig"></param>
        AiccSession GetAiccSession(string aiccSessionId, ExternalConfiguration externalConfig);

        #region Tags
        /// <summary>
        /// Returns an untyped ArrayList, matching the save methods.
        /// </summary>
        ArrayList GetLearnerTags(string learnerId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns an untyped ArrayList, matching SavePackageTags.
        /// </summary>
        ArrayList GetPackageTags(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the RegistrationTags object that SaveRegistrationTags stores.
        /// </summary>
        RegistrationTags GetRegistrationTags(ExternalRegistrationId externalRegistrationId, ExternalConfiguration externalConfig);
        #endregion

        #region Tin Can
        /// <summary>
        /// Looks up by the internal registration id.
        /// </summary>
        string GetTinCanRegistrationId (string scormRegistrationId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Looks up by the external registration id.
        /// </summary>
        string GetTinCanRegistrationId(ExternalRegistrationId extReg, ExternalConfiguration externalConfig);
        /// <summary>
        /// The reverse of GetTinCanRegistrationId.
        /// </summary>
        ExternalRegistrationId GetExtRegistrationIdFromTinCanRegId(string tinCanRegId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Takes the internal package id.
        /// </summary>
        string GetTinCanActivityId(string scormPackageId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Takes the token id that TinCanCreateLaunchToken returns.
        /// </summary>
        TinCan.LaunchToken TinCanGetLaunchToken(string tokenId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Takes the token id that TinCanCreateContentToken returns.
        /// </summary>
        TinCan.ContentToken TinCanGetContentToken(string tokenId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns at most count rows, so conversion can run in batches.
        /// </summary>
        List<ExternalRegistrationId> GetUnconvertedScormRegistrationRows(int count, ExternalConfiguration externalConfig);
        /// <summary>
        /// Tells callers whether GetUnconvertedScormRegistrationRows has any work to return.
        /// </summary>
        bool ScormRegsNeedConversion(ExternalConfiguration externalConfig);

        /// <summary>
        /// Returns the given statements with the voided ones filtered out.
        /// </summary>
        IList<TinCan.Statement> FilterVoidedStatements(ExternalConfiguration externalConfig,
                                                       IList<TinCan.Statement>
                                                           potentiallyVoidedStatements);
        /// <summary>
        /// One activity id can map to several packages, so this returns a list.
        /// </summary>
        IList<ExternalPackageId> GetExternalPackageIdsFromTinCanActivityId(string activityId, ExternalConfiguration externalConfig);

        #endregion

        #region Cmi5

        /// <summary>
        /// Takes the internal package id.
        /// </summary>
        string GetCmi5ActivityId(string scormPackageId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Takes an object id plus an explicit data helper.
        /// </summary>
        Logic.Cmi5.LaunchData GetCmi5AuLaunchData(string scormObjectId, ExternalConfiguration externalConfig, IDataHelper dataHelper = null);

        /// <summary>
        /// Attempts to get a Cmi5 Session object from the DB (Server)
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Logic.Cmi5.Session GetCmi5Session(string sessionId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Attempts to get a Cmi5 Session object from the DB (Server) based on the launchtoken passed to it
        /// </summary>
        /// <param name="launchToken"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Logic.Cmi5.Session GetCmi5Session(TinCan.LaunchToken launchToken, ExternalConfiguration externalConfig);

        /// <summary>
        /// Attempts to get a Cmi5 Session object from the DB (Server) based on the ExternalRegistrationId passed to it
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Logic.Cmi5.Session GetCmi5Session(ExternalRegistrationId reg, ExternalConfiguration externalConfig);
        /// <summary>
        /// Looks up the link for one registration and one unit.
        /// </summary>
        Logic.Cmi5.Cmi5RegistrationToAu GetCmi5RegistrationToAu(ExternalRegistrationId externalRegistrationId, string scormObjectId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Returns every unit's launch data for one package, keyed by string.
        /// </summary>
        Dictionary<string, object> GetAllCmi5AuLaunchData(string pkgId, ExternalConfiguration externalConfig);

        #endregion
    }


    /// <summary>
    /// Methods for a the ScormEngine that are specific to implementation - wraps up calls to import, data and delivery operations
    /// </summary>
    public interface IScormEngineManagerImplementation
    {

        #region Package API
        /// <summary>
        /// The overloads add, in turn, updateBy, a learning object, a dry-run flag, connector ids
        /// and an xAPI activity id.
        /// </summary>
        ImportResult CreatePackage(ExternalPackageId externalPackageId, 
                                Manifest manifest, 
                                string packageWebPath,
                                ExternalConfiguration externalConfig
        );
        /// <summary>
        /// Same as the first overload, with updateBy added.
        /// </summary>
        ImportResult CreatePackage(ExternalPackageId externalPackageId, 
                                Manifest manifest, 
                                string packageWebPath,
                                ExternalConfiguration externalConfig,
                                string updateBy
        );
        /// <summary>
        /// Same as the first overload, with a learning object to import added.
        /// </summary>
        ImportResult CreatePackage(ExternalPackageId externalPackageId,
                                   Manifest manifest,
                                   LearningObject learningObjectToImport,
                                   string packageWebPath,
                                   ExternalConfiguration externalConfig
        );
        /// <summary>
        /// With isDryRun set, the import is not meant to be persisted.
        /// </summary>
        ImportResult CreatePackage(ExternalPackageId externalPackageId,
                                   Manifest manifest,
                                   LearningObject learningObjectToImport,
                                   string packageWebPath,
                                   bool isDryRun,
                                   ExternalConfiguration externalConfig,
                                   string updateBy
        );
        /// <summary>
        /// Adds the connector id and the content id on that connector.
        /// </summary>
        ImportResult CreatePackage(string connectorId,
            string connectorContentId 
            , ExternalPackageId externalPackageId
            , Manifest manifest
            , LearningObject learningObjectToImport
            , string packageWebPath
            , bool isDryRun
            , ExternalConfiguration externalConfig
            , string updateBy
        );
        /// <summary>
        /// Adds an explicit xAPI activity id.
        /// </summary>
        ImportResult CreatePackage(string connectorId,
            string connectorContentId,
            ExternalPackageId externalPackageId,
            Manifest manifest,
            LearningObject learningObjectToImport,
            string packageWebPath,
            bool isDryRun,
            ExternalConfiguration externalConfig,
            string updateBy,
            string xAPIActivityId
        );
        /// <summary>
        /// Returns the package for the external id.
        /// </summary>
        Package GetPackage(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Saves the given package object.
        /// </summary>
        void UpdateScormPackage(Package package, string updateBy, ExternalConfiguration externalConfig);
        /// <summary>
        /// Scope selects which versions are deleted.
        /// </summary>
        void DeletePackage(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, Scope affectedVersions);
        /// <summary>
        /// The dictionary pairs each package with its external id.
        /// </summary>
        void TryToDeleteCourseFiles(Dictionary<Package, ExternalPackageId> coursesToDelete, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the properties of the external package.
        /// </summary>
        PackageProperties GetPackageProperties(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Scope selects which versions receive the new properties.
        /// </summary>
        void UpdatePackageProperties(PackageProperties packageProperties, ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, Scope affectedVersions);
        /// <summary>
        /// Same as above, with updateBy added.
        /// </summary>
        void UpdatePackageProperties(PackageProperties packageProperties, ExternalPackageId externalPackageId, ExternalConfiguration externalConfig, Scope affectedVersions, string updateBy);
        /// <summary>
        /// Returns the highest stored version number.
        /// </summary>
        int GetMaxVersionId(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the file-system path to the content.
        /// </summary>
        string GetFilePathToPackageContent(ExternalPackageId pkgId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the web path to the content.
        /// </summary>
        string GetWebPathToPackageContent(ExternalPackageId pkgId, ExternalConfiguration externalConfig);
        /// <summary>
        /// Converts a web path into a file path.
        /// </summary>
        string GetFilePathToPackageContent(string packageWebPath, ExternalConfiguration externalConfig);
        /// <summary>
        /// Gives streaming access to a package's content.
        /// </summary>
        IStreamingFileStore ObtainFileStoreToPackageContent(ExternalPackageId externalPackage
                                                             , ExternalConfiguration externalConfig
                                                             );
        /// <summary>
        /// Takes a path override and an offline flag as well.
        /// </summary>
        IStreamingFileStore ObtainFileStoreToPackageContent(string packagePathOverride
                                                             , bool forOfflinePackage
                                                             , ExternalPackageId externalPackage
                                                             , ExternalConfiguration externalConfig
                                                             );


        #endregion

        #region Registration API
        /// <summary>
        /// The overloads add updateBy and then an xAPI registration id.
        /// </summary>
        void CreateRegistration(bool forCredit, ExternalRegistrationId externalReg, ExternalPackageId externalPackageId,
                                ExternalConfiguration externalConfig);
        /// <summary>
        /// Same as the first overload, with updateBy added.
        /// </summary>
        void CreateRegistration(bool forCredit, ExternalRegistrationId externalReg, ExternalPackageId externalPackageId,
                                ExternalConfiguration externalConfig, string updateBy);
        /// <summary>
        /// Adds an explicit xAPI registration id.
        /// </summary>
        void CreateRegistration(bool forCredit, ExternalRegistrationId externalReg, 
                                string xApiRegistrationId, ExternalPackageId externalPackageId,
                                ExternalConfiguration externalConfig, string updateBy);
        /// <summary>
        /// Returns the registration for the external id.
        /// </summary>
        Registration GetRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);
        /// <summary>
        /// Scope selects which instances are deleted.
        /// </summary>
        void DeleteRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances);
        /// <summary>
        /// Removes all registration data under this configuration.
        /// </summary>
        void DeleteAllRegistrationData(ExternalConfiguration externalConfig);
        /// <summary>
        /// Deletes all data under this configuration.
        /// </summary>
        void DeleteAllData(ExternalConfiguration externalConfig);
        /// <summary>
        /// systemSchemaOnly narrows the delete to the system schema.
        /// </summary>
        void DeleteAllData(ExternalConfiguration externalConfig, bool systemSchemaOnly);
        /// <summary>
        /// Scope selects the instances to reset.
        /// </summary>
        void ResetGlobalObjectivesForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances);
        /// <summary>
        /// Same as above, with updateBy added.
        /// </summary>
        void ResetGlobalObjectivesForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances, string updateBy);
        /// <summary>
        /// Scope selects the instances whose global data is reset.
        /// </summary>
        void ResetGlobalDataForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances);
        /// <summary>
        /// Same as above, with updateBy added.
        /// </summary>
        void ResetGlobalDataForRegistration(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Scope affectedInstances, string updateBy);
        /// <summary>
        /// Clears the data of one registration.
        /// </summary>
        void ClearRegistration(ExternalRegistrationId extRegId, ExternalConfiguration extConfig);
        /// <summary>
        /// Returns the highest instance number.
        /// </summary>
        int GetMaxInstanceId(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the info object for the registration.
        /// </summary>
        RegistrationInfo GetRegistrationInfo(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns the summary for the registration.
        /// </summary>
        RegistrationSummary GetRegistrationSummary(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);
        /// <summary>
        /// cascade controls whether the progress is applied further down; authorizedBy is recorded
        /// with it.
        /// </summary>
        void SetFinalRegistrationProgress(ExternalRegistrationId externalReg,
                                                        ExternalConfiguration externalConfig, RegistrationSummary progress, bool cascade, string authorizedBy);
        /// <summary>
        /// Returns every recorded launch.
        /// </summary>
        LaunchInfo[] GetLaunchHistory(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig);
        /// <summary>
        /// Returns at most limit launches.
        /// </summary>
        LaunchInfo[] GetLaunchHistory(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, int limit);

        /// <summary>
        /// Takes learners both by user name and as xAPI actors.
        /// </summary>
        void DeleteLearner(
            List<string> learnerUserNames
            , List<TinCan.Actor> actorsToDelete
            , ExternalConfiguration externalConfig
        );

        /// <summary>
        /// Parses a manifest's metadata using the MediaFileMetadataSchemaFromFile from previously uploaded zips
        /// </summary>
        /// <param name="path"></param>
        /// <param name="externalConfig"></param>
        /// <returns></returns>
        Manifest ParseManifest(string path, ExternalConfiguration externalConfig);

        /// <summary>
        /// Retrieves a TinCanActivity - If real data the actual activity, if not tricks one together with best data available
        /// </summary>
        /// <param name="context"></param>
        /// <param name="activityId"></param>
        /// <returns></returns>
        TinCan.TinCanActivity GetStoredActivity(TinCan.TCAPIContext context, string activityId);
        #endregion

        #region pens
        /// <summary>
        /// vars carries the request variables for the PENS command.
        /// </summary>
        PensResponse PensCollect(HttpRequest httpRequest, IDictionary vars);

        /// <summary>
        /// Loads one manager for each command at the given step.
        /// </summary>
        IPensManager[] LoadPensCommands(PensInternalStep step, string userId, string updateBy);

        /// <summary>
        /// Records a workflow step for a command and sends an alert.
        /// </summary>
        void PensRecordWorkflowStepAndSendAlert(PensCommand cmd, string step, string updateBy);

        /// <summary>
        /// Imports the package named in the command.
        /// </summary>
        ImportResult ImportPackage(PensCommand cmd, string updateBy);

        #endregion

        /// <summary>
        /// Moves the registration to another package version number.
        /// </summary>
        void UpdatePackageVersionOfRegistration(
            ExternalRegistrationId externalRegistrationId
            , int newVersionId
            , ExternalConfiguration externalConfig);
        /// <summary>
        /// Looks up a stored token.
        /// </summary>
        TinCan.OAuth.OAuthTokenInfo GetOAuthTokenInfo(string token, ExternalConfiguration externalConfig);
        /// <summary>
        /// Grants the given permission scopes to the token for the login.
        /// </summary>
        TinCan.OAuth.OAuthTokenInfo AuthorizeOAuthToken(string token, string userLogin, string[] permissionScopes,
                                                         ExternalConfiguration externalConfig);
        /// <summary>
        /// Generates xAPI statements for the registration.
        /// </summary>
        void MakeTinCanStatements(ExternalRegistrationId registrationId, ExternalConfiguration config);

        /// <summary>
        /// With createIfMissing set, a missing id is created instead of returned as absent.
        /// </summary>
        string GetTinCanRegistrationIdFromExternalRegistrationId(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, bool createIfMissing);
        /// <summary>
        /// Returns the xAPI activity id for the package.
        /// </summary>
        string GetTinCanActivityIdFromExternalPackageId(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Logs the raw HTTP request.
        /// </summary>
        void LogRequest(ILogger logger, HttpRequest request);
        /// <summary>
        /// Logs a prepared payload instead of a raw request.
        /// </summary>
        void LogRequest(ILogger logger, RequestLoggingPayload payload);
    }
}
