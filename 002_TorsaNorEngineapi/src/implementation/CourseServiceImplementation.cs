/*
 * Serves the course operations of an API: preview launch links, deleting courses or single
 * versions along with their files, listing and reading courses, starting imports, reading and
 * changing settings and titles, reading learner statements, exporting course zips and adding asset
 * files. Most public methods first turn the courseId into an ExternalPackageId through
 * ExternalIdHelper. Methods that act on the latest version resolve it with GetMaxVersionId and
 * then call the version-specific method. Course reads go through getCourseData and
 * buildSqlStatement, or through getCoursesData for id lists, and the shared courseFactory turns
 * each DbRow into a CourseSchema. Paged listing carries a MoreToken holding the last row's
 * update_dt and scorm_package_id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NodaTime;
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using static TorsaNor.ScormContentPlayer.Logic.Configuration.GeneratedConfigurationSettings;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using CourseExportTypeGet = TorsaNor.ScormContentPlayer.Logic.CourseExportTypeGet;
using Scope = TorsaNor.ScormContentPlayer.Logic.Scope;
using UpdatePolicy = TorsaNor.Engine.api.v2.Models.UpdatePolicy;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.Engine.api.implementation
{
    public partial class CourseServiceImplementation : ApiBaseImplementation, v2.CoursesApiService,
        v2.Modules.CourseService
    {
        /// <summary>
        /// Static expression-bodied property, so ScormEngineManager.Implementation is read again on
        /// every access and is not captured once per instance.
        /// </summary>
        private static IScormEngineManagerImplementation ScormEngine => ScormEngineManager.Implementation;
        /// <summary>
        /// One factory per service instance converts the DbRow results of GetCourses,
        /// GetCourseVersions, getCourse and GetCoursesById into CourseSchema objects.
        /// </summary>
        private CourseSchemaFactory courseFactory = new CourseSchemaFactory();

        #region Preview Methods

        public LaunchLinkSchema BuildCoursePreviewLaunchLink(ExternalConfiguration configuration, string courseId,
            LaunchLinkRequestSchema launchLinkRequest)
        {
            // Passes -1 as the version, which the called method treats as "no version given": it
            // skips the existence check that a concrete version gets.
            return BuildCoursePreviewLaunchLinkWithVersion(
                configuration, courseId, -1, launchLinkRequest);
        }

        public LaunchLinkSchema BuildCoursePreviewLaunchLinkWithVersion(ExternalConfiguration configuration,
            string courseId, int? versionId, LaunchLinkRequestSchema launchLinkRequest)
        {
            // versionId is resolved as required here; callers that mean "no particular version"
            // pass -1 rather than null.
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, version);
            // Only a concrete version is checked for existence, so a missing version is a
            // NotFoundException; with -1 the flow goes straight to the learning standard lookup.
            if (version != -1)
            {
                if (!Implementation.DoesPackageExist(requestedPkg, configuration))
                {
                    throw new NotFoundException("Version " + version);
                }
            }

            var learningStandard = requestedPkg.GetLearningStandard(configuration);
            // cmi5 packages are rejected before any link data is assembled, so no partial link is
            // ever returned for them.
            if (learningStandard.IsCmi5())
            {
                throw new InvalidArgumentException(learningStandard.Value + " is not supported for preview launches.");
            }

            var settings = configuration.Settings;
            var retVal = new LaunchLinkSchema();
            IDictionary<string, string> dictionary = new Dictionary<string, string>();

            // The configuration is added to the link only when it serializes to a non-empty
            // string; otherwise the key is left out entirely.
            var persisted = configuration.PersistToString(true);
            if (!string.IsNullOrEmpty(persisted))
            {
                dictionary.Add("configuration", persisted);
            }

            // package is always present and tracking is always "false"; RedirectOnExitUrl and
            // startSco below are added only when the request gives non-empty values.
            dictionary.Add("package", requestedPkg.PersistToString(true));
            dictionary.Add("tracking", "false");
            if (!string.IsNullOrEmpty(launchLinkRequest.RedirectOnExitUrl))
            {
                dictionary.Add("RedirectOnExitUrl", launchLinkRequest.RedirectOnExitUrl);
            }

            if (!string.IsNullOrEmpty(launchLinkRequest.StartSco))
            {
                dictionary.Add("startSco", launchLinkRequest.StartSco);
            }

            // This call receives the complete dictionary, so every key must be added before it
            // runs. Expiry is nullable and .Value throws InvalidOperationException when the
            // request has no expiry.
            RegistrationServiceImplementation.AddExtraParametersAndSignLaunchLink(
                dictionary, launchLinkRequest.AdditionalValues, configuration, launchLinkRequest.Expiry.Value);

            // Parameters with null values are dropped by the Ignore handling, and the query string
            // follows a literal '?' after LaunchPageUrl.
            retVal.LaunchLink = settings.LaunchPageUrl + "?" +
                                UrlUtilities.MakeQueryString(dictionary, UrlUtilities.NullParamterHandling.Ignore);

            return retVal;
        }

        #endregion Preview Methods

        #region Delete Methods

        /*
         * Deletes all course versions and the course record. 
         */

        public void DeleteCourse(ExternalConfiguration configuration, string courseId)
        {
            // -1 combined with Scope.ALL targets the course record and every one of its versions,
            // not a single version.
            var externalPackageId = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, -1);
            DeleteCourse(externalPackageId, configuration, Scope.ALL);
        }

        /*
         * Deletes only the indicated version of the course.
         */

        public void DeleteCourseVersion(ExternalConfiguration configuration,
            string courseId, int? versionId)
        {
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);
            var externalPackageId = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, version);

            // SPECIFIED_ON_EXTERNAL_ID limits both the file gathering and the database delete to
            // the version carried in externalPackageId.
            DeleteCourse(externalPackageId, configuration, Scope.SPECIFIED_ON_EXTERNAL_ID);
        }

        /*
         * Removes the Package entry the database for the specified ExternalPackageId,
         * and deletes attendant course files that are unique to that package version.
         * 
         * If Scope.PackageVersion is specified then only a particular version of
         * the course will be deleted.
         * If Scope.Package is specified, then the course package object along with
         * all its versions will be deleted.
         * The behavior of a Customer's Post-Delete Plugin Extension may also affect 
         * what is actually deleted for the given course version(s) or package.
         */

        public void DeleteCourse(
            ExternalPackageId externalPackage, ExternalConfiguration configuration, Scope scope)
        {
            // Gather special course paths before engine database and files are deleted
            var filesInfo = GatherCoursesForFileDelete(externalPackage, configuration, scope);

            // The database records are removed first; file cleanup afterwards works only from the
            // Package objects captured in filesInfo.
            ScormEngine.DeletePackage(externalPackage, configuration, scope);

            // A failure while removing files is logged as a warning and not rethrown, so the
            // request still succeeds once DeletePackage has returned.
            try
            {
                ScormEngine.TryToDeleteCourseFiles(filesInfo, configuration);
            }
            catch (Exception e)
            {
                Logger.Warning("Exception encountered deleting courses files for " + externalPackage + ": ", e);
            }
        }

        /// <summary>
        /// Builds a map from each Package to its version-specific ID for the versions whose
        /// ApiCourseDeleteAttemptDeleteFiles setting is on. Versions with the setting off are left
        /// out, so their files are never handed to TryToDeleteCourseFiles. The setting is read per
        /// version, so versions of one course can differ.
        /// </summary>
        private Dictionary<Package, ExternalPackageId> GatherCoursesForFileDelete(
            ExternalPackageId externalPackage, ExternalConfiguration configuration, Scope scope)
        {
            var deleteInfo = new Dictionary<Package, ExternalPackageId>();
            // Single version: only the version already set in externalPackage is considered, and
            // it is added only when its own setting allows file deletion.
            if (scope == Scope.SPECIFIED_ON_EXTERNAL_ID)
            {
                var curAttemptDeleteFiles = externalPackage.GetSettings(configuration)
                    .ApiCourseDeleteAttemptDeleteFiles;
                if (curAttemptDeleteFiles)
                {
                    deleteInfo.Add(ScormEngine.GetPackage(externalPackage, configuration), externalPackage);
                }
            }
            else if (scope == Scope.ALL)
            {
                // get a list of all of the courses indicated in the package table
                var versionIds = Implementation.GetPackageVersionIds(externalPackage, configuration);

                // Each stored version gets its own ID copy: a versionless copy with that version
                // set, so settings and Package load for exactly that version. Example: versions 1,
                // 2 and 3 where only 2 has the setting on gives a one-entry map.
                foreach (var id in versionIds)
                {
                    var version = externalPackage.CreateVersionlessCopy();
                    ExternalIdHelper.SetVersion(version, configuration, id);
                    var curAttemptDeleteFiles = version.GetSettings(configuration)
                        .ApiCourseDeleteAttemptDeleteFiles;
                    if (curAttemptDeleteFiles)
                    {
                        deleteInfo.Add(ScormEngine.GetPackage(version, configuration), version);
                    }
                }
            }
            else
            {
                // Any other scope throws here, which happens before DeletePackage is called, so
                // nothing is deleted for it.
                throw new ArgumentOutOfRangeException(scope + " is not a valid Scope for deleting a course.");
            }
            return deleteInfo;
        }

        // Deletes a course configuration setting
        public void DeleteCourseConfigurationSetting(ExternalConfiguration configuration, string courseId,
            string settingId)
        {
            // The course-level delete removes the setting from the highest version only; settings
            // stored on older versions stay as they are.
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, -1);
            DeleteCourseVersionConfigurationSetting(configuration, courseId,
                ScormEngine.GetMaxVersionId(requestedPkg, configuration),
                settingId);
        }

        #endregion Delete Methods

        #region Get Course/Configuration methods

        // Returns course info with the latest version ID included
        public v2.Models.CourseSchema GetCourse(ExternalConfiguration configuration, string courseId,
            bool? includeRegistrationCount, bool? includeCourseMetadata)
        {
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, -1);
            // The highest version_id of the course is used, and includeDetail is passed as true to
            // the factory.
            var version = ScormEngine.GetMaxVersionId(requestedPkg, configuration);
            return getCourse(configuration, requestedPkg, version, null, null, includeRegistrationCount,
                includeCourseMetadata, true);
        }

        //Gets the latest version of the configuration settings for a given course ID
        public SettingListSchema GetCourseConfiguration(
            ExternalConfiguration configuration, string courseId, bool? includeMetadata, bool? includeHiddenSettings,
            bool? includeSecretSettings, bool? processReplacementTokens = null)
        {
            // Same delegation as the delete and set paths: the version-specific method runs with
            // the highest version of the course.
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, -1);

            return GetCourseVersionConfiguration(
                configuration, courseId, ScormEngine.GetMaxVersionId(requestedPkg, configuration), includeMetadata,
                includeHiddenSettings, includeSecretSettings, processReplacementTokens);
        }

        // returns max version for all courses for tenant 
        public CourseListSchema GetCourses(ExternalConfiguration configuration,
            string more, ZonedDateTime? since, ZonedDateTime? until,
            bool? includeRegistrationCount,
            bool? includeCourseMetadata)
        {
            var getIncludeRegistrationFlag =
                NullableHelper.GetValue(includeRegistrationCount, "includeRegistrationCount", NonNullReason.HasDefault);
            var getIncludeCourseMetadataFlag =
                NullableHelper.GetValue(includeCourseMetadata, "includeCourseMetadata", NonNullReason.HasDefault);

            // Courses starts as an empty list, so a page with no rows still returns an empty array
            // and no More token.
            var retVal = new CourseListSchema
            {
                Courses = new List<CourseSchema>(),
            };

            // If we aren't passed since or until, use a smaller limit
            var apiResultLimit = configuration.Settings.ApiResultLimitSinceNotSpecified;
            // Giving either bound switches to ApiResultLimit; only a request with neither uses
            // ApiResultLimitSinceNotSpecified.
            if (since != null || until != null)
            {
                apiResultLimit = configuration.Settings.ApiResultLimit;
            }

            // Get one row more than the limit to determine if there are more results
            var rows = getCourseData(configuration, null, null, since, until, more, includeRegistrationCount, true,
                apiResultLimit);

            // i counts rows as they are read; because getCourseData asked for limit + 1 rows, the
            // extra row only signals another page and is never added. Example: limit 100 with 101
            // rows returned adds rows 0 to 99 and stops at the 101st.
            var i = 0;
            foreach (var row in rows)
            {
                if (++i > apiResultLimit)
                {
                    break;
                }
                retVal.Courses.Add(
                    courseFactory.GenerateCourseSchemaFromDbRow(
                        row, configuration, getIncludeRegistrationFlag, getIncludeCourseMetadataFlag, false));
            }

            // The token is taken from the last row actually returned, index limit - 1, using its
            // update_dt and scorm_package_id. The next call resumes strictly after that pair,
            // which matches the ORDER BY update_dt, scorm_package_id of the latest-version query.
            if (rows.Length > apiResultLimit)
            {
                var dbRow = rows[apiResultLimit - 1];
                var ts = dbRow.GetDateTime("update_dt");
                var scormPackageId = dbRow.GetString("scorm_package_id");
                var token = new MoreToken(ts, scormPackageId);
                var serialized = token.Serialize();
                retVal.More = serialized;
            }

            return retVal;
        }

        public v2.Models.CourseSchema GetCourseVersionInfo(
            ExternalConfiguration configuration, string courseId, int? versionId,
            bool? includeRegistrationCount, bool? includeCourseMetadata)
        {
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);

            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, version);

            // The existence check runs before the query, so a missing version is reported with
            // both the version and the courseId.
            if (!Implementation.DoesPackageExist(requestedPkg, configuration))
            {
                throw new NotFoundException("Version " + versionId.Value + " does not exist for courseId " +
                                            courseId + ".");
            }

            return getCourse(configuration, requestedPkg, version, null,
                null, includeRegistrationCount, includeCourseMetadata, true);
        }

        // returns all versions of a specific course
        public CourseListNonPagedSchema GetCourseVersions(
            ExternalConfiguration configuration, string courseId, ZonedDateTime? since, ZonedDateTime? until,
            bool? includeRegistrationCount, bool? includeCourseMetadata)
        {
            var getIncludeRegistrationFlag =
                NullableHelper.GetValue(includeRegistrationCount, "includeRegistrationCount", NonNullReason.HasDefault);
            var getIncludeCourseMetadataFlag =
                NullableHelper.GetValue(includeCourseMetadata, "includeCourseMetadata", NonNullReason.HasDefault);

            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, -1);

            var retVal = new CourseListNonPagedSchema
            {
                Courses = new List<v2.Models.CourseSchema>(),
            };

            // No version filter and justLatest false: every stored version of this course is
            // returned with no row limit, and the SQL built for this case has no ORDER BY.
            var rows = getCourseData(
                configuration, requestedPkg, null, since, until, null, includeRegistrationCount, false);

            foreach (var row in rows)
            {
                var courseSchema = courseFactory.GenerateCourseSchemaFromDbRow(
                    row, configuration, getIncludeRegistrationFlag, getIncludeCourseMetadataFlag, false);
                retVal.Courses.Add(courseSchema);
            }

            return retVal;
        }

        #endregion Course Methods

        #region Import Methods

        // Gets the import status from the details of the import job
        public ImportJobResultSchema GetImportJobStatus(ExternalConfiguration configuration, string importJobId)
        {
            // Reads the state of a job started by the Create...Job methods, using the JobId they
            // returned.
            return ApiImport.CheckResult(configuration, importJobId);
        }

        // Creates a background fetch and import job
        public StringResultSchema CreateFetchAndImportCourseJob(ExternalConfiguration configuration, string courseId,
            ImportFetchRequestSchema importFetchRequest, bool? mayCreateNewVersion)
        {
            if (importFetchRequest == null)
            {
                throw new InvalidArgumentException("Body of request is null.");
            }

            if (String.IsNullOrEmpty(importFetchRequest.Url))
            {
                throw new InvalidArgumentException("Required schema property `Url` is null or missing.");
            }

            // The fetch request is wrapped as the FetchRequest of an ImportRequestSchema, so a URL
            // import takes the same ApiImport path as a full import request.
            var fetchImportRequest = new ImportRequestSchema();
            fetchImportRequest.FetchRequest = importFetchRequest;

            // Imports parse the ID in Create mode, while reads and changes use Resource mode.
            var externalPackageId = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Create, -1);

            // dryRun false and synchronous false: the job starts in the background and only its
            // JobId is returned to the caller.
            var retVal = DoImportCourse(
                configuration, externalPackageId, fetchImportRequest, mayCreateNewVersion, false, false);

            return new StringResultSchema()
            {
                Result = retVal.JobId
            };
        }

        // Creates a background upload and import job
        public StringResultSchema CreateUploadAndImportCourseJob(ExternalConfiguration configuration, string courseId,
            bool? mayCreateNewVersion, Stream fileStream, FormDataContentDisposition fileDetail, string metadata, string requestContentTypeHeader)
        {
            var result = new StringResultSchema();
            var externalPackageId = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Create, -1);

            // Same as the fetch job: no dry run, not synchronous, and only the JobId is passed
            // back.
            var retVal = DoImportUploadedCourse(configuration, externalPackageId, mayCreateNewVersion, false, fileStream,
                fileDetail, false, requestContentTypeHeader, metadata);

            result.Result = retVal.JobId;

            return result;
        }

        // external implementation, checks validity of parameters and then sends to 'do' call
        public ImportJobResultSchema DoImportCourse(ExternalConfiguration configuration, ExternalPackageId pkg,
            ImportRequestSchema importRequest, bool? mayCreateNewVersion, bool? dryRun, bool synchronous)
        {
            var getMayCreateNewVersion = NullableHelper.GetValue(mayCreateNewVersion, "mayCreateNewVersion", NonNullReason.HasDefault);

            // One ApiImport type serves both the background jobs and the deprecated synchronous
            // entry points; only the flag handed to Start differs.
            var importer = new ApiImport(
                configuration, pkg, importRequest, getMayCreateNewVersion,
                NullableHelper.GetValue(dryRun, "dryRun", NonNullReason.HasDefault));

            return importer.Start(synchronous);
        }

        // external implementation, checks validity of parameters and then sends to 'do' call
        public ImportJobResultSchema DoImportUploadedCourse(ExternalConfiguration configuration,
            ExternalPackageId pkg,
            bool? mayCreateNewVersion, bool? dryRun, Stream fileStream,
            FormDataContentDisposition fileDetail, bool synchronous, string requestContentTypeHeader, string metadata)
        {
            // The request stream is wrapped and bundled with the form-data details and the request
            // Content-Type header; metadata goes to the importer as a separate argument.
            var fileInfo = new MultiPartFileInfo(fileStream.WrapInputStream(), fileDetail, requestContentTypeHeader);

            var getMayCreateNewVersion = NullableHelper.GetValue(mayCreateNewVersion, "mayCreateNewVersion", NonNullReason.HasDefault);

            var importer = new ApiImport(
                fileInfo, configuration, pkg, getMayCreateNewVersion,
                NullableHelper.GetValue(dryRun, "dryRun", NonNullReason.HasDefault), metadata);

            return importer.Start(synchronous);
        }

        /*
         * The functions that follow are synchronous in nature, and have been deprecated.
         * 
         */

        // method depricated, but currently being used by Java Library
        public ImportResultSchema ImportCourseWithoutUpload(ExternalConfiguration configuration,
            string courseId, ImportRequestSchema importRequest, bool? mayCreateNewVersion, bool? dryRun)
        {
            var externalPackageId = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Create, -1);

            // synchronous is true here, so the returned job result is expected to be final;
            // GetResultFromJobResult turns it into a result or an exception.
            var importResult = DoImportCourse(
                configuration, externalPackageId, importRequest, mayCreateNewVersion, dryRun, true);
            return GetResultFromJobResult(importResult);
        }

        // method deprecated, but currently being used by Java Library
        public ImportResultSchema UploadAndImportCourse(ExternalConfiguration configuration,
            string courseId,
            bool? mayCreateNewVersion, bool? dryRun, Stream fileStream, FormDataContentDisposition fileDetail,
            string  metadata, string requestContentTypeHeader)
        {
            var externalPackageId = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Create, -1);

            // Same synchronous path for uploaded files: the job result is converted, or thrown as
            // an exception when it is not complete.
            var importResult = DoImportUploadedCourse(
                configuration, externalPackageId, mayCreateNewVersion, dryRun, fileStream, fileDetail, true, requestContentTypeHeader, metadata);
            return GetResultFromJobResult(importResult);
        }

        /// <summary>
        /// Maps a finished job result: a null or running status gives InvalidOperationException,
        /// error gives ArgumentException carrying the job message, complete returns ImportResult,
        /// and any other status gives InvalidOperationException. Status names are compared
        /// case-insensitively through ToString.
        /// </summary>
        private ImportResultSchema GetResultFromJobResult(ImportJobResultSchema jobResult)
        {
            if (jobResult.Status == null || String.Equals(jobResult.Status.ToString(), "running", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Expected jobResult to have a non-running status.");
            }
            else if (String.Equals(jobResult.Status.ToString(), "error", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(jobResult.Message);
            }
            else if (String.Equals(jobResult.Status.Value.ToString(), "complete", StringComparison.OrdinalIgnoreCase))
            {
                return jobResult.ImportResult;
            }
            else
            {
                throw new InvalidOperationException("Unexpected value for jobResult.Status: " + jobResult.Status);
            }
        }

        #endregion Import Methods

        #region SettingsMethods

        public void SetCourseConfiguration(
            ExternalConfiguration configuration, string courseId, SettingsPostSchema configurationSettings)
        {
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, -1);
            // Course-level settings are written to the highest version only; earlier versions keep
            // their own configuration.
            SetCourseVersionConfiguration(configuration, courseId,
                ScormEngine.GetMaxVersionId(requestedPkg, configuration),
                configurationSettings);
        }

        public void DeleteCourseVersionConfigurationSetting(ExternalConfiguration configuration, string courseId,
            int? versionId, string settingId)
        {
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);

            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, version);
            // The delete acts at the package scope of this one version, so the same setting on
            // other versions or at wider scopes is untouched.
            var scope = new PackageConfigurationScope(requestedPkg, configuration);

            DeleteSettingAtScopeLevel(scope, settingId, ConfigurationPermissionLevel);
        }

        //Gets the configuration settings for a given course ID and version ID
        public SettingListSchema GetCourseVersionConfiguration(
            ExternalConfiguration configuration, string courseId, int? versionId, bool? includeMetadata,
            bool? includeHiddenSettings, bool? includeSecretSettings, bool? processReplacementTokens = null)
        {
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, version);
            // Existence is checked before any settings are read, so an unknown version is reported
            // as NotFound.
            if (!Implementation.DoesPackageExist(requestedPkg, configuration))
            {
                throw new NotFoundException("Version " + versionId.Value + " does not exist for courseId " +
                                            courseId + ".");
            }
            var hiddenSetting = NullableHelper.GetValue(includeHiddenSettings, "includeHiddenSettings", NonNullReason.HasDefault);
            var secretSetting = NullableHelper.GetValue(includeSecretSettings, "includeSecretSettings", NonNullReason.HasDefault);
            
            var metadataFlag = NullableHelper.GetValue(includeMetadata, "includeMetadata", NonNullReason.HasDefault);
            var processReplacementTokensFlag =
                NullableHelper.GetValue(processReplacementTokens, "processReplacementTokens", NonNullReason.HasDefault);
            
            // Settings are read for this version's package and then filtered by the metadata,
            // hidden, secret and replacement-token flags.
            return getSettingList(
                requestedPkg.GetSettings(configuration), metadataFlag, hiddenSetting, secretSetting,
                processReplacementTokensFlag, ConfigurationPermissionLevel);
        }

        // Posts configuration settings without overloading existing ones
        public void SetCourseVersionConfiguration(
            ExternalConfiguration configuration, string courseId, int? versionId,
            SettingsPostSchema configurationSettings)
        {
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);

            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, version);

            // The body is validated only after the ID is parsed, so a malformed courseId is
            // reported before a missing body.
            if (configurationSettings == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }
            // A Settings array that is empty is rejected just like a missing one, through the
            // Count < 1 test.
            if (configurationSettings.Settings == null || configurationSettings.Settings.Count < 1)
            {
                throw new InvalidArgumentException("The property \"Settings\" must be an array of settings.");
            }

            var scope = new PackageConfigurationScope(requestedPkg, configuration);

            // The writer targets this version's package scope, and the settings currently read for
            // the package serve as the base the posted changes are compared with; ToV1 converts
            // the posted schema into the form applyConfigurationChanges takes.
            var writer = new ConfigurationWriter(scope);
            var baseSettings = requestedPkg.GetSettings(configuration);
            applyConfigurationChanges(writer, baseSettings, configurationSettings.ToV1(), ConfigurationPermissionLevel);
        }

        #endregion SettingsMethods

        public void SetCourseTitle(ExternalConfiguration configuration, string courseId, TitleSchema title)
        {
            // The title is set on the highest version of the course; the ID is parsed first, so a
            // malformed courseId fails before the body is checked.
            var externalPackageId = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, -1);

            if (title == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }

            if (String.IsNullOrEmpty(title.Title))
            {
                throw new InvalidArgumentException("The property \"Title\" was not specified.");
            }

            // Titles over 200 characters are rejected; a title of exactly 200 passes.
            if(title.Title.Length > 200)
            {
                throw new ArgumentException("Package title exceeds the maximum length of " + 200 + " characters.");
            }

            // externalPackageId is changed in place to the highest version before the package is
            // loaded, so only that version's rows are updated.
            externalPackageId.VersionId = ScormEngine.GetMaxVersionId(externalPackageId, configuration);

            // The first learning object carries the new title, which is then written to both the
            // package row and the object row.
            var package = ScormEngine.GetPackage(externalPackageId, configuration);
            package.LearningObjects[0].Title = title.Title;

            var helper = configuration.CreateDataHelper();

            // The ScormPackage update sets display_title, a lowercased invariant_title from
            // ToLowerInvariant, update_by and update_dt. scorm_package_id and engine_tenant_id are
            // also in the list and are passed as the key columns below. Because update_dt changes,
            // the course moves in the update_dt ordering of GetCourses and its since/until
            // filters.
            var updatePackageparams = new ArrayList();
            updatePackageparams.Add(new EngineSPParam("@display_title", package.LearningObjects[0].Title)); // display_title
            updatePackageparams.Add(
                new EngineSPParam("@invariant_title", package.LearningObjects[0].Title.ToLowerInvariant())); // invariant_title
            updatePackageparams.Add(new EngineSPParam("@update_by", "api.putCourseTitle")); // update_by
            updatePackageparams.Add(new EngineSPParam("@update_dt", DateTime.Now)); // update_dt
            updatePackageparams.Add(new EngineSPParam("@scorm_package_id", package.Id)); // scorm_package_id
            updatePackageparams.Add(new EngineSPParam("@engine_tenant_id", configuration.EngineTenant.Id));
                // engine_tenant_id
            IList<string> packageUpdatePkIdColNameCollection = new List<string>();
            packageUpdatePkIdColNameCollection.Add("scorm_package_id");
            packageUpdatePkIdColNameCollection.Add("engine_tenant_id");
            var query = SqlUtilities.BuildSqlUpdate(
                ConfigurationManager.GetBaseSettings().SchemaPrefix, "ScormPackage",
                updatePackageparams, packageUpdatePkIdColNameCollection);

            // The ScormObject update writes the same title as NVARCHAR, keyed by tenant and the
            // object's DatabaseIdentifier.
            var updateObjectParams = new ArrayList();
            updateObjectParams.Add(new SPParam("@title", package.LearningObjects[0].Title, SPParamType.NVARCHAR));
            updateObjectParams.Add(new EngineSPParam("@engine_tenant_id", configuration.EngineTenant.Id));
            updateObjectParams.Add(
                new EngineSPParam("@scorm_object_id", package.LearningObjects[0].DatabaseIdentifier));
            IList<string> objectUpdatePkIdColNameCollection = new List<string>();
            objectUpdatePkIdColNameCollection.Add("engine_tenant_id");
            objectUpdatePkIdColNameCollection.Add("scorm_object_id");
            var query2 = SqlUtilities.BuildSqlUpdate(
                ConfigurationManager.GetBaseSettings().SchemaPrefix, "ScormObject",
                updateObjectParams, objectUpdatePkIdColNameCollection);

            // Both statements share one transaction; Commit is reached only after both have
            // returned, so an exception from either leaves the transaction uncommitted when it is
            // disposed.
            using (var transaction = new DataHelperTransaction(helper))
            {
                helper.ExecuteSQLNonQuery(query, updatePackageparams);
                helper.ExecuteSQLNonQuery(query2, updateObjectParams);
                transaction.Commit();
            }
        }

        #region Get Course Methods

        #region Get Course private methods

        // used by external method to get a single versioned course with registration count
        private v2.Models.CourseSchema getCourse(ExternalConfiguration configuration, ExternalPackageId course,
            int version,
            ZonedDateTime? since, ZonedDateTime? until, bool? includeRegistrationCount,
            bool? includeCourseMetadata, bool includeDetail)
        {
            // Fetches exactly one row for the given course and version, with no limit or paging,
            // and converts it through the shared factory.
            var getIncludeRegistrationFlag =
                NullableHelper.GetValue(includeRegistrationCount, "includeRegistrationCount", NonNullReason.HasDefault);
            var getIncludeCourseMetadataFlag =
                NullableHelper.GetValue(includeCourseMetadata, "includeCourseMetadata", NonNullReason.HasDefault);

            var dataHelp = configuration.CreateDataHelper();

            // Get data out of the tables
            var rows = getCourseData(
                configuration, course, version, since, until, null, includeRegistrationCount, false);

            // More than one row for a single course version is reported as an error rather than
            // picking one.
            if (rows.Length > 1)
            {
                throw new InvalidArgumentException(
                    "Error getting data in CourseServiceImplementation.getCourse() --- Expected 1 row but found " +
                    rows.Length + " rows.");
            }
            // No row means the version is not there for this course, giving a NotFoundException
            // with both values.
            if (rows.Length == 0)
            {
                throw new NotFoundException("Version " + version + " does not exist for courseId " + course + ".");
            }
            return courseFactory.GenerateCourseSchemaFromDbRow(
                rows[0], configuration, getIncludeRegistrationFlag, getIncludeCourseMetadataFlag, includeDetail);
        }

        // used by methods to retrieve data for any number of courses from db
        private DbRow[] getCourseData(ExternalConfiguration extCfg, ExternalPackageId extPack, int? version,
            ZonedDateTime? since, ZonedDateTime? until, string more, bool? getCount, bool justLatestVersion,
            int? limit = null)
        {
            // Collects SQL parameters and a WHERE fragment for each filter that was given, then
            // runs the query built by buildSqlStatement. Every filter is optional except the
            // tenant.
            var dataHelper = extCfg.CreateDataHelper();

            var parameters = new ArrayList();

            var whereClause = "";
            /*
             * Construct SPParam objects in here, so that extra parameters can be used in the where 
             * clause or for the join clause passed to the helper. Helper will only pass 
             * described (@{paramName}) parameters and ignore the rest.
             * 
             */
            if (extPack != null)
            {
                // With an ID object, its own parameters and WHERE fragment on alias pkg are added,
                // with VersionId among the encoded columns. Without one, the query spans every
                // course in the tenant.
                var columnNamesToInclude = new ArrayList();
                columnNamesToInclude.Add("VersionId"); // add VersionId to the column names that are encoded
                // create parameters for:   PackagePath, CustomPackagePath, and VersionId
                parameters.AddRange(extPack.BuildSPParams(columnNamesToInclude));
                // Each fragment starts with " AND " because buildSqlStatement places it right
                // after the mandatory engine_tenant_id condition.
                whereClause = whereClause + " AND " + extPack.BuildWhereClause("pkg", columnNamesToInclude);
            }

            // The tenant parameter is always added; every query shape built below filters pkg on
            // it.
            parameters.Add(new EngineSPParam("@engine_tenant_id", extCfg.EngineTenant.Id));
            if (version != null)
            {
                parameters.Add(new EngineSPParam("@version_id", version.Value));
                whereClause = whereClause + " AND pkg.version_id = @version_id";
            }
            if (since != null)
            {
                // since is converted to UTC and then to local time before being compared with
                // pkg.update_dt, the column SetCourseTitle fills from DateTime.Now.
                parameters.Add(
                    EngineSPParam.CreateRenamedParameter(
                        "update_dt", "since_dt", since.GetNativeDateTimeUtc().Value.ConvertToLocal()));
                // Both bounds are inclusive: a row with update_dt equal to since or until is
                // returned.
                whereClause = whereClause + " AND pkg.update_dt >= @since_dt";
            }
            if (until != null)
            {
                parameters.Add(
                    EngineSPParam.CreateRenamedParameter(
                        "update_dt", "until_dt", until.GetNativeDateTimeUtc().Value.ConvertToLocal()));
                whereClause = whereClause + " AND pkg.update_dt <= @until_dt";
            }
            MoreToken moreToken;
            if (!String.IsNullOrEmpty(more))
            {
                // Keyset paging from the token: rows later than the stored time, or at the same
                // time with a greater scorm_package_id. Example: a token for time T and id 57
                // returns rows after T, plus rows at T whose id is above 57.
                moreToken = new MoreToken(more);
                parameters.Add(EngineSPParam.CreateRenamedParameter("update_dt", "more_token_boundary", moreToken.TimeStampUTC));
                parameters.Add(new EngineSPParam("@scorm_package_id", moreToken.PrimaryKey));
                    whereClause = whereClause +
                              " AND (pkg.update_dt > @more_token_boundary OR (pkg.update_dt = @more_token_boundary AND pkg.scorm_package_id > @scorm_package_id))";
            }

            var query = buildSqlStatement(whereClause, getCount, justLatestVersion);

            // With a limit, limit + 1 rows are requested, e.g. 100 becomes 101, so GetCourses can
            // detect a further page; without one, 0 is passed.
            return dataHelper.ExecuteSQLReturnDbRows(
                query, parameters, (limit == null ? 0 : limit + 1).Value, 1);
        }

        // builds the sql statement used by the methods to retrieve data for any number of courses from db
        private String buildSqlStatement(string additionalWhere, bool? includeRegistrationCount, bool justLatest)
        {
            // add the "select columns" based on the ExternalId type
            var defaultExtPack = Implementation.GetExternalPackageIdObject();
            // The selected columns are the external-ID columns of pkg plus update_dt,
            // invariant_title and scorm_package_id, which GetCourses reads for its token.
            var columnNames = defaultExtPack.BuildColumnNames("pkg") +
                              ", pkg.update_dt, pkg.invariant_title, pkg.scorm_package_id";
            // Captured before the count column is appended, since the GROUP BY must list the plain
            // columns and not the aggregate.
            var columnNamesNoPK = columnNames;
            // build the join clause based on the ExternalId type and join name
            var sqlJoin = "";
            var sqlGroupBy = "";
            // The LEFT JOIN keeps courses with no registrations, and count(scorm_registration_id)
            // gives 0 for them because unmatched rows have a null id.
            if (includeRegistrationCount != null && includeRegistrationCount.Value)
            {
                columnNames += ", count(scorm_registration_id) as count";
                sqlJoin = "LEFT JOIN ScormRegistration sr ON pkg.scorm_package_id=sr.scorm_package_id AND pkg.engine_tenant_id=sr.engine_tenant_id";
                sqlGroupBy = "GROUP BY pkg.engine_tenant_id, " + columnNamesNoPK; // sql requires selected columns to be grouped by
            }

            // The plain form, with no ORDER BY, is used when justLatest is false.
            var query =
                string.Format(@"
                SELECT {0} FROM ScormPackage pkg {1}
                WHERE pkg.engine_tenant_id = @engine_tenant_id {2}
                {3}",
                    columnNames, sqlJoin, additionalWhere, sqlGroupBy);

            // The latest form joins pkg to a derived table over the tenant's pkg2 rows. It groups
            // by the column list built with VersionId in columnsToWrap and takes
            // max(pkg2.version_id) as version_id, and BuildJoinClause ties subSelect back to pkg.
            // Results are ordered by tenant, update_dt and scorm_package_id, the order that the
            // MoreToken condition in getCourseData follows.
            if (justLatest)
            {
                // add columns to columnNames if just latest version i.e. columns passed as params
                IList columnsToWrap = new ArrayList();
                var versionIdString = "";
                if (justLatest)
                {
                    columnsToWrap.Add("VersionId");
                    versionIdString = ", max(pkg2.version_id) as version_id";
                }
                var versionlessColumn = defaultExtPack.BuildColumnNames("pkg2", columnsToWrap);
                var joinEuality = defaultExtPack.BuildJoinClause("subSelect", "pkg");
                query = string.Format(@"
                    SELECT {0} FROM ScormPackage pkg {1}
                    INNER JOIN (
                        SELECT 
                            {2}{3}
                        FROM ScormPackage pkg2
                        WHERE pkg2.engine_tenant_id = @engine_tenant_id 
                        GROUP BY pkg2.engine_tenant_id, {2}
                    ) subSelect 
                    ON (
                        {4} 
                    )
                    WHERE pkg.engine_tenant_id = @engine_tenant_id {5}
                    {6}
                    ORDER BY pkg.engine_tenant_id, pkg.update_dt, pkg.scorm_package_id",
                    columnNames, sqlJoin, versionlessColumn, versionIdString, joinEuality, additionalWhere, sqlGroupBy);
            }
            return query;
        }

        public XapiStatementResult GetCourseStatements(
            ExternalConfiguration configuration, string courseId, string learnerId, ZonedDateTime? since, ZonedDateTime? until, string more)
        {
            // Statements for the course are read from its highest version through the
            // version-specific method.
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource );
            var version = ScormEngine.GetMaxVersionId(
                requestedPkg, configuration);
            return GetCourseVersionStatements(configuration, courseId, version, learnerId, since, until, more);
        }

        public XapiStatementResult GetCourseVersionStatements(
            ExternalConfiguration configuration, string courseId, int? versionId, string learnerId, 
            ZonedDateTime? since, ZonedDateTime? until, string more)
        {
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);

            // The package must exist before a statement query is built for it.
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(courseId, configuration, ExternalIdHelper.Mode.Resource, version);
            // Check that the package exists
            if (!Implementation.DoesPackageExist(requestedPkg, configuration))
            {
                throw new NotFoundException("Course Not Found: " + requestedPkg);
            }

            // The query starts from the configured defaults and is then narrowed to this package's
            // activity ID.
            var statementsQuery = XapiStatementsHelper.GetInitialStatementQueryObject( configuration );

            // Set query's activity to external ActivityId object built from requestedPkg
            statementsQuery.Activity = ScormEngine.GetTinCanActivityIdFromExternalPackageId(requestedPkg, configuration);

            // learnerId and more cannot be combined: a request with both is rejected before the
            // learner is looked up.
            if (!string.IsNullOrEmpty(learnerId))
            {
                if (!string.IsNullOrEmpty(more))
                {
                    throw new InvalidArgumentException("'learnerId' is invalid when 'more' is specified.");
                }

                // Only the learner ID is known here; the two empty strings fill the other
                // constructor arguments.
                var learner = new Learner( learnerId, "", "" );

                // Set query's actor to external Agent object built from learner
                statementsQuery.Agent = Implementation.TinCanGetActor(learner, configuration);
                // Apply system result limit default
                statementsQuery.Limit = configuration.Settings.ApiResultLimit;
            }

            return XapiStatementsHelper.GetStatements(configuration, statementsQuery, since, until, more);
        }

        // returns courses by course id list specified by user
        public CourseListSchema GetCoursesById(
            ExternalConfiguration configuration, IdListSchema idList, bool? includeRegistrationCount,
            bool? includeCourseMetadata)
        {
            // A missing body or a missing Ids list is rejected; an empty list is allowed and
            // returns a result with Courses unassigned.
            if (idList == null || idList.Ids == null)
            {
                throw new InvalidArgumentException("Required parameter: 'idList' is missing at 'getCoursesById'");
            }

            bool getIncludeRegistrationFlag = NullableHelper.GetValue(includeRegistrationCount, "includeRegistrationCount", NonNullReason.HasDefault);
            bool getIncludeCourseMetadataFlag = NullableHelper.GetValue(includeCourseMetadata, "includeCourseMetadata", NonNullReason.HasDefault);

            var retVal = new CourseListSchema();
            // getCoursesData throws when any requested id has no row, so every id looked up below
            // has an entry.
            var getCourseResults = getCoursesData(
                configuration, idList.Ids, getIncludeRegistrationFlag);
            if (getCourseResults.Count > 0)
            {
                retVal.Courses = new List<CourseSchema>();
                // Courses follow the order of the requested ids, and the lookup ignores case
                // because the dictionary was built with OrdinalIgnoreCase.
                foreach (var id in idList.Ids)
                {
                    retVal.Courses.Add(
                        courseFactory.GenerateCourseSchemaFromDbRow(
                            getCourseResults[id], configuration, getIncludeRegistrationFlag,
                            getIncludeCourseMetadataFlag, true));
                }
            }
            return retVal;
        }

        #region Get Courses By Id Private Methods

        // used by methods to retrieve data for any number of courses from db
        private IDictionary<string, DbRow> getCoursesData(
            ExternalConfiguration extCfg, IList<string> ids, bool getCount)
        {
            // Returns the highest version's row for each requested api_course_id, keyed
            // case-insensitively. It throws when the number of rows differs from the number of
            // ids.
            var dataHelper = extCfg.CreateDataHelper();

            // create this to describe additional parameters
            var extPackageIdObj = Implementation.GetExternalPackageIdObject();

            // OrdinalIgnoreCase keys let a requested id match the stored api_course_id when they
            // differ only in case.
            var retVal = new Dictionary<string, DbRow>(StringComparer.OrdinalIgnoreCase);

            // support case-insensitive search by ids

            // Build sql to use subequery to find max version of each course 
            var parameters = new ArrayList();
            {
                // The tenant parameter is needed both in the outer WHERE and in the max-version
                // subselect.
                parameters.Add(new EngineSPParam("@engine_tenant_id", extCfg.EngineTenant.Id));
            }

            // Each id becomes its own parameter. Example: ids ["a", "b"] give "AND
            // pkg.api_course_id IN (@id_0,@id_1)" with @id_0 = "a" and @id_1 = "b".
            var idList = new StringBuilder();
            if (ids.Count > 0)
            {
                idList.Append("AND pkg.api_course_id IN (");
                for (int i = 0; i < ids.Count; i++)
                {
                    string paramName = "@id_" + i;
                    idList.Append((i == 0 ? "" : ",") + paramName);
                    parameters.Add(new SPParam(paramName, ids[i], SPParamType.NVARCHAR));
                }
                idList.Append(")");
            }
            else
            {
                // An empty id list returns at once without querying, so the caller gets an empty
                // dictionary.
                return retVal; // Return an empty dictionary if no ids
            }

            var columnNames = extPackageIdObj.BuildColumnNames("pkg") +
                              ", pkg.update_dt, pkg.invariant_title, pkg.scorm_package_id";
            var columnNamesNoPK = columnNames;
            var useRegistrationCountJoin = "";
            var groupBy = "";
            // The registration count and its join are added only when asked for, with the same
            // LEFT JOIN and GROUP BY layout as buildSqlStatement.
            if (getCount) // averts counting everything if not needed
            {
                columnNames += ", count(scorm_registration_id) as count";
                useRegistrationCountJoin = "LEFT JOIN ScormRegistration sr ON pkg.scorm_package_id=sr.scorm_package_id AND pkg.engine_tenant_id=sr.engine_tenant_id";
                groupBy = "GROUP BY pkg.engine_tenant_id, " + columnNamesNoPK;
            }

            // A correlated subselect picks, for each pkg row's api_course_id, the highest
            // version_id in the tenant, so only one version per course matches.
            var versionIdSubSelect =
                "SELECT MAX(pkg2.version_id) FROM ScormPackage pkg2 WHERE pkg2.api_course_id=pkg.api_course_id AND pkg2.engine_tenant_id=@engine_tenant_id"; // subselect for max version id

            var query = string.Format(@"
                SELECT {0} FROM ScormPackage pkg {1}
                WHERE pkg.engine_tenant_id = @engine_tenant_id {2}
                AND pkg.version_id = ({3})
                {4}",
                columnNames, useRegistrationCountJoin, idList, versionIdSubSelect, groupBy);

            var rows = dataHelper.ExecuteSQLReturnDbRows(
                query, parameters);

            // Only list packages that exist (fail fast)
            if (rows.Length != ids.Count)
            {
                ThrowDetailedListError(rows, ids);
            }

            foreach (var row in rows)
            {
                // Rows are keyed by the api_course_id stored in the row, not by the requested
                // spelling.
                retVal.Add(row.GetString("api_course_id"), row);
            }

            return retVal;
        }

        // Only list packages that exist (fail fast)
        private void ThrowDetailedListError(DbRow[] retrieved, IList<string> providedIds)
        {
            // Always throws InvalidArgumentException with a message built from both lists.
            // Example: provided [x, y, x] and retrieved [x, y] gives sizes 3 and 2 and names x as
            // a duplicate; no id is reported missing.
            var idSet = new HashSet<string>();
            IList<string> retrievedIds = new List<string>();
            string duplicateErrorMessage = "";
            foreach (var row in retrieved)
            {
                retrievedIds.Add(row.GetString("api_course_id"));
            }
                
            var baseError = string.Format("The provided list of identifiers (size: {0}) and the retrieved list of course ids (size: {1}) have different counts. ", providedIds.Count, retrievedIds.Count);

            // Each repeated id overwrites duplicateErrorMessage, so only the last duplicate found
            // is named in the message.
            foreach (var providedId in providedIds)
            {
                if (!idSet.Add(providedId))
                {
                    // HashSet#add returns false if the item has already been added
                    // which indicates a duplicate entry in the input id list
                    duplicateErrorMessage = string.Format("Duplicate provided id: {0}. ", providedId);
                }
            }
        
            // Check if too many course ids provided (get more isn't supported) or just a difference in 
            //   returned courses from the provided ids, which was caused by a few different potential issues
            // Algorithm assumes repeated ids would equate to too many courses being provided but
            //   we still want the user to see if they have other issues so we made this a conjunctive case.
            if (providedIds.Count > retrievedIds.Count)
            {
                // Missing ids are found with a case-sensitive Contains on the retrieved list and
                // appended to the message one by one.
                foreach (var id in providedIds)
                {
                    if (!retrievedIds.Contains(id))
                    {
                        duplicateErrorMessage += string.Format("Provided id `{0}` not returned by Engine.", id);
                    }
                }
            }

            throw new InvalidArgumentException(baseError + duplicateErrorMessage);
        }

        #endregion Get Courses By Id Private Methods

        #endregion Get Courses By Id Methods

        #endregion Get Course/Configuration methods

        #region Export Course methods 

        //external implementation, determines if a specific version id was specified
        //downloads the exported zip, assigns it a name according to API specification
        public DownloadResponse GetVersionedCourseZip(ExternalConfiguration configuration,
            string courseId, int? versionId, string exportTypeStr)
        {
            CourseExportTypeGet exportType;
            try
            {
                // The export type string is parsed into CourseExportTypeGet, and any parse failure
                // becomes an InvalidArgumentException that keeps the original exception.
                exportType =
                    (CourseExportTypeGet)
                        EnumUtilities.Parse(typeof(CourseExportTypeGet), exportTypeStr, false);
            }
            catch (Exception ex)
            {
                throw new InvalidArgumentException(exportTypeStr + " is not a valid exportType", ex);
            }

            // A null versionId becomes -1, the value GetCourseZip passes when no version is named.
            var getVersionId = -1;

            if (versionId.HasValue)
            {
                getVersionId = versionId.Value;
            }

            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, getVersionId);

            var e = new Exporter();

            // The exporter receives the current HTTP request along with the package and type.
            var retVal = e.Export(configuration, requestedPkg, exportType, HttpUtil.GetCurrentRequest());
            // Content-Length is set from the export result before the stream is returned as an
            // application/zip download named by the exporter.
            HttpUtil.AddResponseHeader(HttpUtil.GetCurrentResponse(), "Content-Length",
                                       retVal.ContentLength.ToString());
            return new DownloadResponse(retVal.ZipName, "application/zip", retVal.Stream);
        }
        //external implementation, determines if a specific version id was specified
        //downloads the exported zip, assigns it a name according to API specification
        public DownloadResponse GetCourseZip(ExternalConfiguration configuration,
            string courseId, string exportTypeStr)
        {
            return GetVersionedCourseZip(configuration, courseId, -1, exportTypeStr);
        }

        public void DeleteCourseZip(ExternalConfiguration configuration,
            string courseId, string exportTypeStr)
        {
            // Delegates with -1, the same value the versioned method uses when versionId is null.
            DeleteVersionedCourseZip(configuration, courseId, -1, exportTypeStr);
        }

        public void DeleteVersionedCourseZip(ExternalConfiguration configuration,
            string courseId, int? versionId, string exportTypeStr)
        {
            CourseExportTypeDelete exportType;
            try
            {
                // Deletion uses its own enum, CourseExportTypeDelete, and parse failures are
                // wrapped the same way as in the download path.
                exportType =
                    (CourseExportTypeDelete)
                        EnumUtilities.Parse(typeof(CourseExportTypeDelete), exportTypeStr, false);
            }
            catch (Exception ex)
            {
                throw new InvalidArgumentException(exportTypeStr + " is not a valid exportType", ex);
            }

            var getVersionId = -1;

            if (versionId.HasValue)
            {
                getVersionId = versionId.Value;
            }

            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, configuration, ExternalIdHelper.Mode.Resource, getVersionId);

            var e = new Exporter();

            // Removes the exported zip of the given type for the resolved package.
            e.DeleteExportedZip(configuration, requestedPkg, exportType);
        }

        #endregion Export Course methods

        #region Assets

        //external implementation to import an asset for the latest version of the specified course, checks validity of inputs
        public AssetFileSchema ImportCourseAssetFile(
            ExternalConfiguration configuration, string courseId, ImportAssetRequestSchema schema,
            string updatePolicy)
        {
            // -1 stands for the latest version; DoImportAssetFile replaces it with the highest
            // version_id before anything else happens.
            return DoImportAssetFile(configuration, courseId, -1, schema, updatePolicy);
        }

        public AssetFileSchema ImportCourseVersionAssetFile(
            ExternalConfiguration configuration, string courseId, int? versionId,
            ImportAssetRequestSchema schema, string updatePolicy)
        {
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);

            return DoImportAssetFile(configuration, courseId, version, schema, updatePolicy);
        }

        private AssetFileSchema DoImportAssetFile(
            ExternalConfiguration extCfg, string courseId, int version,
            ImportAssetRequestSchema schema, string updateAssetPolicy)
        {
            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, extCfg, ExternalIdHelper.Mode.Resource, version);

            // -1 is replaced by the course's highest version, so the asset lands on the newest
            // version.
            if (version == -1)
            {
                requestedPkg.VersionId = ScormEngine.GetMaxVersionId(
                    requestedPkg, extCfg);
            }

            var exporter = new Exporter();
            // Every exported zip type of this version is removed before the asset is imported.
            exporter.DeleteExportedZip(extCfg, requestedPkg, CourseExportTypeDelete.ALL);

            if (String.IsNullOrEmpty(schema.Destination))
            {
                throw new InvalidArgumentException("Required schema property `Destination` is null or missing.");
            }

            if (String.IsNullOrEmpty(schema.FetchUrl))
            {
                throw new InvalidArgumentException("Required schema property `FetchUrl` is null or missing.");
            }

            // ApiImportAsset works on the resolved version and applies the given update policy
            // when storing the fetched file.
            var importer = new ApiImportAsset(requestedPkg, extCfg);

            return importer.ImportAndSetAssetFile(schema, updateAssetPolicy);
        }

        // external implementation to upload an asset file for the latest version of the specified course, checks validity of inputs
        public AssetFileSchema UploadCourseAssetFile(ExternalConfiguration configuration, string courseId,
            string assetDestination, Stream fileStream, FormDataContentDisposition fileDetail,
            string updatePolicy)
        {
            // -1 again stands for the latest version, resolved inside DoUploadAssetFile.
            return DoUploadAssetFile(configuration, courseId, -1, fileStream, fileDetail,
                                     assetDestination, updatePolicy);
        }

        // external implementation to upload an asset file for the specified version of the specified course, checks validity of inputs
        public AssetFileSchema UploadCourseVersionAssetFile(ExternalConfiguration configuration,
            string courseId, int? versionId, string assetDestination, Stream fileStream,
            FormDataContentDisposition fileDetail, string updatePolicy)
        {
            var version = NullableHelper.GetValue(versionId, "versionId", NonNullReason.IsRequired);

            return DoUploadAssetFile(configuration, courseId, version, fileStream, fileDetail,
                                     assetDestination, updatePolicy);
        }

        private AssetFileSchema DoUploadAssetFile(
            ExternalConfiguration extCfg, string courseId, int version, Stream fileStream,
            FormDataContentDisposition fileDetail, string assetDestination, string updateAssetPolicy)
        {
            // The file part is mandatory, and this check runs before the destination or the course
            // ID is examined.
            if (fileStream == null)
            {
                throw new InvalidArgumentException("Required multipart parameter `file` is null or missing.");
            }

            // A destination with relative path indicators is refused before any package lookup, so
            // the asset cannot be written outside the course's own paths.
            if (ImportHelper.PathContainsRelativePath(assetDestination))
            {
                throw new InvalidArgumentException(
                    "Import of asset file blocked. Destination path '" + assetDestination +
                    "' contains relative path indicators.");
            }

            var requestedPkg = ExternalIdHelper.ParseExternalPackageId(
                courseId, extCfg, ExternalIdHelper.Mode.Resource, version);

            // As in the fetch path, -1 is resolved to the course's highest version before the
            // importer is built.
            if (version == -1)
            {
                requestedPkg.VersionId = ScormEngine.GetMaxVersionId(
                    requestedPkg, extCfg);
            }

            // The upload is wrapped like an import upload, but with no Content-Type header passed
            // along.
            var caF =
                new MultiPartFileInfo(fileStream.WrapInputStream(), fileDetail, null);
            var importer = new ApiImportAsset(requestedPkg, extCfg);

            return importer.UploadAndSetAssetFile(caF, assetDestination, updateAssetPolicy);
        }
        #endregion Assets
    }
}
