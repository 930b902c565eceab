using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace TorsaNor.Engine.api.v2.Modules
{
    /// <summary>
    /// Version two course contract; courses are plain string identifiers and versions are nullable
    /// ints.
    /// </summary>
    public interface CourseService
    {
        /// <summary>
        /// Builds a launch link for the specified course
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        LaunchLinkSchema BuildCoursePreviewLaunchLink(ExternalConfiguration configuration, string courseId, LaunchLinkRequestSchema launchLinkRequest );


        /// <summary>
        /// Builds a launch link for the specified course
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        LaunchLinkSchema BuildCoursePreviewLaunchLinkWithVersion(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, LaunchLinkRequestSchema launchLinkRequest );


        /// <summary>
        /// Creates a new job to import a course package and create a new course using a remote post url
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        StringResultSchema CreateFetchAndImportCourseJob(ExternalConfiguration configuration, string courseId, ImportFetchRequestSchema importRequest, System.Nullable<bool> mayCreateNewVersion  = null );


        /// <summary>
        /// Creates a new job to import a course package and create a new course using the attached .zip file
        /// </summary>
        [Obsolete]
        [ExcludeFromCodeCoverage] // Totally generated interface
        StringResultSchema CreateUploadAndImportCourseJob(ExternalConfiguration configuration, string courseId, System.Nullable<bool> mayCreateNewVersion , Stream fileStream , FormDataContentDisposition fileDetail , string contentMetadata  = null, string uploadedContentType = null );


        /// <summary>
        /// Deletes the specified course
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteCourse(ExternalConfiguration configuration, string courseId );


        /// <summary>
        /// Deletes the designated course configuration setting at the application level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteCourseConfigurationSetting(ExternalConfiguration configuration, string courseId, string settingId );


        /// <summary>
        /// Deletes the specified course version
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteCourseVersion(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId );


        /// <summary>
        /// Deletes the designated course configuration setting at the application level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteCourseVersionConfigurationSetting(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, string settingId );


        /// <summary>
        /// Deletes the designated course zip package
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteCourseZip(ExternalConfiguration configuration, string courseId, string exportType );


        /// <summary>
        /// Deletes the designated course version zip package
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteVersionedCourseZip(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, string exportType );


        /// <summary>
        /// Returns the designated course
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CourseSchema GetCourse(ExternalConfiguration configuration, string courseId, System.Nullable<bool> includeRegistrationCount  = null, System.Nullable<bool> includeCourseMetadata  = null );


        /// <summary>
        /// Get base configuration settings at the course level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingListSchema GetCourseConfiguration(ExternalConfiguration configuration, string courseId, System.Nullable<bool> includeMetadata  = null, System.Nullable<bool> includeHiddenSettings  = null, System.Nullable<bool> includeSecretSettings  = null, System.Nullable<bool> processReplacementTokens  = null );


        /// <summary>
        /// Returns the statements for the designated course
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        XapiStatementResult GetCourseStatements(ExternalConfiguration configuration, string courseId, string learnerId, System.Nullable<NodaTime.ZonedDateTime> since  = null, System.Nullable<NodaTime.ZonedDateTime> until  = null, string more  = null );


        /// <summary>
        /// Get configuration settings at the version level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingListSchema GetCourseVersionConfiguration(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, System.Nullable<bool> includeMetadata  = null, System.Nullable<bool> includeHiddenSettings  = null, System.Nullable<bool> includeSecretSettings  = null, System.Nullable<bool> processReplacementTokens  = null );


        /// <summary>
        /// Returns the designated course version
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CourseSchema GetCourseVersionInfo(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, System.Nullable<bool> includeRegistrationCount  = null, System.Nullable<bool> includeCourseMetadata  = null );


        /// <summary>
        /// Returns the statements for the designated course version
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        XapiStatementResult GetCourseVersionStatements(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, string learnerId, System.Nullable<NodaTime.ZonedDateTime> since  = null, System.Nullable<NodaTime.ZonedDateTime> until  = null, string more  = null );


        /// <summary>
        /// Returns information about all of the version for a specific course
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CourseListNonPagedSchema GetCourseVersions(ExternalConfiguration configuration, string courseId, System.Nullable<NodaTime.ZonedDateTime> since  = null, System.Nullable<NodaTime.ZonedDateTime> until  = null, System.Nullable<bool> includeRegistrationCount  = null, System.Nullable<bool> includeCourseMetadata  = null );


        /// <summary>
        /// Downloads the designated course zip package
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        DownloadResponse GetCourseZip(ExternalConfiguration configuration, string courseId, string exportType );


        /// <summary>
        /// Returns information about all courses
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CourseListSchema GetCourses(ExternalConfiguration configuration, string more, System.Nullable<NodaTime.ZonedDateTime> since  = null, System.Nullable<NodaTime.ZonedDateTime> until  = null, System.Nullable<bool> includeRegistrationCount  = null, System.Nullable<bool> includeCourseMetadata  = null );


        /// <summary>
        /// Gets the status of a given import job
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        ImportJobResultSchema GetImportJobStatus(ExternalConfiguration configuration, string importJobId );


        /// <summary>
        /// Downloads the designated course version zip package
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        DownloadResponse GetVersionedCourseZip(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, string exportType );


        /// <summary>
        /// Uploads a new/replaces a course asset file within a specified location
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        AssetFileSchema ImportCourseAssetFile(ExternalConfiguration configuration, string courseId, ImportAssetRequestSchema assetSchema, string updateAssetPolicy = null );


        /// <summary>
        /// Uploads a new/replaces a course asset file within a specified location
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        AssetFileSchema ImportCourseVersionAssetFile(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, ImportAssetRequestSchema assetSchema, string updateAssetPolicy = null );


        /// <summary>
        /// Upload a course configuration package to import a new course or a new version of an existing course using a remote url
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        ImportResultSchema ImportCourseWithoutUpload(ExternalConfiguration configuration, string courseId, ImportRequestSchema importRequest, System.Nullable<bool> mayCreateNewVersion  = null, System.Nullable<bool> dryRun  = null );


        /// <summary>
        /// Sets base configuration settings at the course level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void SetCourseConfiguration(ExternalConfiguration configuration, string courseId, SettingsPostSchema configurationSettings );


        /// <summary>
        /// Sets the title of a course
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void SetCourseTitle(ExternalConfiguration configuration, string courseId, TitleSchema title );


        /// <summary>
        /// Sets base configuration settings at the course version level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void SetCourseVersionConfiguration(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, SettingsPostSchema configurationSettings );


        /// <summary>
        /// Uploads a course configuration package to import a new course or a new version of an existing course
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        ImportResultSchema UploadAndImportCourse(ExternalConfiguration configuration, string courseId, System.Nullable<bool> mayCreateNewVersion , System.Nullable<bool> dryRun , Stream fileStream , FormDataContentDisposition fileDetail , string contentMetadata  = null, string uploadedContentType = null );


        /// <summary>
        /// Uploads a new/replaces a course asset file within a specified location
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        AssetFileSchema UploadCourseAssetFile(ExternalConfiguration configuration, string courseId, string destination, Stream fileStream , FormDataContentDisposition fileDetail , string updateAssetPolicy = null );


        /// <summary>
        /// Uploads a new/replaces a course asset file within a specified location
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        AssetFileSchema UploadCourseVersionAssetFile(ExternalConfiguration configuration, string courseId, System.Nullable<int> versionId, string destination, Stream fileStream , FormDataContentDisposition fileDetail , string updateAssetPolicy = null );

    }
}
