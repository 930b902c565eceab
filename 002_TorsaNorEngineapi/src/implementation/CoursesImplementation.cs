/*
 * Implements the v1 course endpoints. Most methods convert v1 schemas to their v2 form, forward
 * them to a shared CourseServiceImplementation, and convert the result back with ToV1. The rest
 * work directly with engine package lookups, configuration scopes, signed link tokens, or SQL over
 * the ScormPackage and ScormRegistration tables. Methods that take a version either branch on -1
 * (all versions, the latest version, or course-level settings) or pass the value to SetVersion on
 * the package ID before reading. getCourseTitle and deleteCourse assign VersionId on the
 * ExternalPackageId they receive, so the caller's ID object changes. Course listing pages through
 * results with a continuation token ordered by update time and then package key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using static TorsaNor.ScormContentPlayer.Logic.ScormEngineManager;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation.Conversion;
using api_v2_Models = TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation
{
    public class CoursesImplementation : ApiBaseImplementation, ICourses
    {
        /// <summary>
        /// Created once per instance and used by every delegating endpoint, so all v1 calls on this
        /// object share one v2 service.
        /// </summary>
        CourseServiceImplementation v2Implementation = new CourseServiceImplementation();
        /// <summary>
        /// Upload overload: the request body is the package itself. It is parsed as a multipart
        /// file using the request content type, then forwarded with "application/zip" and a
        /// synchronous flag of false, unlike the JSON overload, which works the flag out.
        /// </summary>
        public ImportRequestResultSchema postCoursesImportJobs(ExternalConfiguration configuration, string contentType,
            ExternalPackageId courseId, InputStream entity, bool mayCreateNewVersion)
        {
            // A missing body is rejected before any parsing, so the multipart reader never sees a
            // null stream.
            if (entity == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }

            var res = new ImportRequestResultSchema();
            
            MultiPartFileInfo mFileInfo = new MultiPartFileInfo(entity, contentType);
            // Dry-run status comes from the configuration and course ID, not from the request
            // body.
            var isDryRun = ImportHelper.IsDryRun(configuration, courseId);
            bool sync = false;

            try
            {
                res.ImportResult = v2Implementation.DoImportUploadedCourse(configuration, courseId, mayCreateNewVersion, isDryRun, mFileInfo.File, mFileInfo.Disposition, sync, "application/zip", null).ToV1();
            }
            catch (ConflictException ex)
            {
                // Conflicts from the v2 layer are rethrown as argument errors, with the original
                // exception kept as the inner exception.
                throw new InvalidArgumentException(ex.Message, ex);
            }

            // The job ID is copied to the top-level Result as well, so v1 clients find it in
            // either place.
            res.Result = res.ImportResult.JobId;
            return res;
        }
        /// <summary>
        /// JSON overload: the request is converted to its v2 model first, because IsSynchronous
        /// reads the v2 FetchRequest property.
        /// </summary>
        public ImportRequestResultSchema postCoursesImportJobs(ExternalConfiguration configuration, string contentType, ExternalPackageId courseId, ImportRequestSchema entity, bool mayCreateNewVersion)
        {
            if (entity == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }

            var res = new ImportRequestResultSchema();
            api_v2_Models.ImportRequestSchema request = entity.ToV2();
            var isDryRun = ImportHelper.IsDryRun(configuration, courseId);
            bool sync = IsSynchronous(request, isDryRun, configuration);

            try
            {
                // Dry-run and sync decisions are passed along with the request; the v2 service
                // decides how to run the job.
                res.ImportResult = v2Implementation.DoImportCourse(configuration, courseId, request, mayCreateNewVersion, isDryRun, sync).ToV1();
            }
            catch (ConflictException ex)
            {
                throw new InvalidArgumentException(ex.Message, ex);
            }

            res.Result = res.ImportResult.JobId;
            return res;
        }
        /// <summary>
        /// Builds a result with no job ID: only the exception message and a Status set to "error"
        /// through EnumUtilities, which assigns the enum property by name from its string form.
        /// </summary>
        private ImportRequestResultSchema GetErrorResult(Exception ex)
        {
            var res = new ImportRequestResultSchema();
            res.ImportResult = new ImportResultSchema();
            res.ImportResult.Message = ex.Message;            
            EnumUtilities.SetEnum(res.ImportResult, "Status", "error");
            return res;
        }
        /// <summary>
        /// Dry runs are always synchronous. Otherwise the import is synchronous only when the
        /// request has no FetchRequest and the tenant setting ApiManifestImportIsSynchronous is on.
        /// Example: not a dry run, FetchRequest present, setting on → false.
        /// </summary>
        private bool IsSynchronous(TorsaNor.Engine.api.v2.Models.ImportRequestSchema request, bool dryRun, ExternalConfiguration config)
        {
            return dryRun == true || (request.FetchRequest == null && config.Settings.ApiManifestImportIsSynchronous);
        }

        public ImportResultSchema getCoursesImportJobs(ExternalConfiguration configuration, string importJobId)
        {
            return v2Implementation.GetImportJobStatus(configuration, importJobId).ToV1();
        }

        /// <summary>
        /// The ID is passed in its v2 string form and the title schema is converted; no existence
        /// check happens here.
        /// </summary>
        public void putCourseTitle(ExternalConfiguration configuration, ExternalPackageId courseId, TitleSchema entity)
        {
            v2Implementation.SetCourseTitle(configuration, courseId.IdAsStringForV2Api(), entity.ToV2());
        }

        /// <summary>
        /// Any version already on pkg is overwritten with the highest version, so the title always
        /// comes from the newest version. It is read from the first learning object, which requires
        /// the package to have at least one.
        /// </summary>
        public TitleSchema getCourseTitle(ExternalConfiguration configuration, ExternalPackageId pkg)
        {
            pkg.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(pkg, configuration);
            Package packageInfo = ScormEngineManager.Implementation.GetPackage(pkg, configuration);
            return new TitleSchema
            {
                Title = packageInfo.LearningObjects[0].Title
            };
        }

        public void deleteCourse(ExternalConfiguration configuration, ExternalPackageId courseId, long version)
        {
            // -1 means delete every version. Any other value limits the delete to the version now
            // set on the ID.
            Scope scope = (-1 == version) ? Scope.ALL : Scope.SPECIFIED_ON_EXTERNAL_ID;
            // VersionId is assigned even when version is -1, so with Scope.ALL the ID still
            // carries -1. The long is narrowed to int.
            courseId.VersionId = (int)version;
            v2Implementation.DeleteCourse(courseId, configuration, scope);
        }

        /// <summary>
        /// forceReview has no field of its own in the v2 launch request, so it travels as an
        /// item/value pair holding bool.ToString(), i.e. "True" or "False". Expiry is narrowed to
        /// int.
        /// </summary>
        public LaunchLinkSchema getCoursePreview(ExternalConfiguration configuration, ExternalPackageId courseId, long expiry, bool forceReview, string redirectOnExitUrl, string startSco, long version)
        {
            var launchLinkRequest = new api_v2_Models.LaunchLinkRequestSchema();
            launchLinkRequest.AdditionalValues = new List<api_v2_Models.ItemValuePairSchema>();
            launchLinkRequest.Expiry = (int)expiry;
            launchLinkRequest.RedirectOnExitUrl = redirectOnExitUrl;
            launchLinkRequest.StartSco = startSco;
            var forcereview = new api_v2_Models.ItemValuePairSchema();
            forcereview.Item = "forceReview";
            forcereview.Value = forceReview.ToString();
            launchLinkRequest.AdditionalValues.Add(forcereview);

            // -1 is resolved to the current highest version before building the link, so the
            // preview never asks for version -1.
            if (version == -1)
            {
                version = ScormEngineManager.Implementation.GetMaxVersionId(courseId, configuration);
            }

            return v2Implementation.BuildCoursePreviewLaunchLinkWithVersion(configuration, courseId.IdAsStringForV2Api(), (int)version, launchLinkRequest).ToV1();
        }
        /// <summary>
        /// Lists all versions of one course. A version on the ID is rejected inside getCourseList.
        /// </summary>
        public CourseListSchema getCourse(ExternalConfiguration externalConfig, ExternalPackageId courseId, string more, string since)
        {
            return getCourseList(externalConfig, courseId, more, since);
        }
        public CourseListSchema getCourses(ExternalConfiguration externalConfig, string more, string since)
        {
            // A null course ID removes the ID filter, so every course of the tenant is listed.
            return getCourseList(externalConfig, null, more, since);
        }
        public CourseDetailSchema getCourseDetail(ExternalConfiguration configuration, ExternalPackageId courseId, long version)
        {
            // The ID string is captured before SetVersion changes the ID, and becomes the Id of
            // the response.
            String packageId = courseId.PersistToString(false);
            courseId.SetVersion(configuration, version);

            // The existence check runs after the version is applied, so it tests that specific
            // version.
            if (!Integration.Implementation.DoesPackageExist(courseId, configuration))
            {
                throw new NotFoundException(String.Format("Version {0} does not exist for courseId {1}.", version, courseId));
            }

            CourseDetailSchema ret = new CourseDetailSchema();

            var scormPackageId = courseId.GetScormPackageId(configuration);
            Package packageInfo = Retrieve.Implementation.GetPackageInfo(scormPackageId, configuration);
            ret.Id = packageId;
            ret.Version = courseId.VersionId;
            ret.Title = packageInfo.LearningObjects[0].Title;
            EnumUtilities.SetEnum(ret, "CourseLearningStandard", packageInfo.LearningStandard.ToStringForApi());
            // The root activity is mapped from the first learning object, using the package's
            // learning standard for the mapping.
            ret.RootActivity = CourseSchemaFactory.MapLearningObjectToCourseActivitySchema(packageInfo.LearningObjects[0],
                packageInfo.LearningStandard).ToV1();
            ret.WebPath = packageInfo.WebPath;
            ret.Metadata = CourseSchemaFactory.BuildMetadata(packageInfo.MetaData).ToV1();

            // Tenant and package keys are bound as parameters; only the schema prefix is formatted
            // into the SQL text.
            var args = new ArrayList();
            args.Add(new EngineSPParam("@engine_tenant_id", configuration.EngineTenant.Id));
            args.Add(new EngineSPParam("@scorm_package_id", scormPackageId));
            
            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // The LEFT JOIN keeps the package row when it has no registrations, so count is 0
            // rather than the row disappearing. Grouping on update_dt collapses the join to one
            // row.
            var sqlString = string.Format(@"SELECT pkg.update_dt, count(scorm_registration_id) as count
                FROM {0}ScormPackage pkg
                LEFT JOIN {0}ScormRegistration sr ON pkg.scorm_package_id=sr.scorm_package_id AND pkg.engine_tenant_id=sr.engine_tenant_id
                WHERE pkg.engine_tenant_id = @engine_tenant_id AND pkg.scorm_package_id = @scorm_package_id
                GROUP BY pkg.update_dt", schemaPrefix);

            IDataHelper dh = configuration.CreateDataHelper();
            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sqlString, args);
            // Exactly one row is expected here, because the package was confirmed to exist above.
            DbRow row = rows[0];

            ret.RegistrationCount = row.GetInt("count");
            DateTime updateDt = row.GetDateTime("update_dt");
            // NullDateTime marks a missing update time. In that case Updated stays unset instead
            // of getting a sentinel date.
            if (updateDt != NullConstants.NullDateTime)
            {
                // Formatted as UTC with millisecond precision and a literal Z, using the invariant
                // culture so the format does not depend on server locale.
                ret.Updated = updateDt.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture); // 2017-07-24T05:27:20.000Z
            }
            return ret;
        }
        public IdSchema getCourseXapiActivityId(ExternalConfiguration configuration, ExternalPackageId courseId, long version)
        {
            // The version is applied before the existence check, so a missing version gives the
            // same not-found as a missing course.
            courseId.SetVersion(configuration, version);

            if (!Integration.Implementation.DoesPackageExist(courseId, configuration))
            {
                throw new NotFoundException("Course Not Found: " + courseId.ToString());
            }

            IdSchema ret = new IdSchema();
            string id = ScormEngineManager.Implementation.GetTinCanActivityIdFromExternalPackageId(courseId, configuration);
            // A package can exist without an xAPI activity ID. The empty result is reported as
            // not-found rather than returned blank.
            if (String.IsNullOrEmpty(id))
            {
                throw new NotFoundException("xAPI activity ID does not exist, xAPI is probably disabled on this system.");
            }
            ret.Id = id;
            return ret;
        }
        public void postCourseConfiguration(ExternalConfiguration configuration, ExternalPackageId courseId, SettingsPostSchema entity, long version)
        {
            // -1 writes course-level settings; any other value writes settings for that one
            // version only.
            if (version != -1)
            {
                v2Implementation.SetCourseVersionConfiguration(configuration, courseId.IdAsStringForV2Api(), (int)version, entity.ToV2());
            }
            else
            {
                v2Implementation.SetCourseConfiguration(configuration, courseId.IdAsStringForV2Api(), entity.ToV2());
            }
        }
        /// <summary>
        /// Writes one setting at package scope. The body and a non-empty Value are checked first,
        /// so an empty string can't be stored through this endpoint.
        /// </summary>
        public void putCourseConfiguration(ExternalConfiguration configuration, ExternalPackageId courseId, SettingSchema entity, string settingId, long version)
        {
            if (entity == null)
            {
                throw new InvalidArgumentException("Body of request is empty.");
            }
            if (String.IsNullOrEmpty(entity.Value))
            {
                throw new InvalidArgumentException("The property \"Value\" was not specified.");
            }
            courseId.SetVersion(configuration, version);
            PackageConfigurationScope scope = new PackageConfigurationScope(courseId, configuration);
            ConfigurationWriter writer = new ConfigurationWriter(scope);
            // The single ID/value pair is wrapped as a collection because the writer only accepts
            // setting collections.
            writer.WriteSettings(ConfigurationWriter.SettingAsCollection(settingId, entity.Value));
        }
        public SettingSchema getCourseConfiguration(ExternalConfiguration configuration, ExternalPackageId courseId, string settingId, long version)
        {
            courseId.SetVersion(configuration, version);
            // Reads through the package's settings object rather than one scope, so the returned
            // value is whatever GetSettingById resolves for this package version.
            IPackageSettings settings = courseId.GetSettings(configuration);
            var setting = new SettingSchema();
            setting.Value = SettingValueInfo.GetValueIfNotNull(settings.GetSettingById(settingId, false));
            return setting;
        }
        public void deleteCourseConfigurationAtThisLevel(ExternalConfiguration configuration, ExternalPackageId courseId, string settingId, long version)
        {
            // Same -1 branching as postCourseConfiguration: -1 targets the course-level setting,
            // any other value targets that version's setting.
            if (-1 != version)
            {
                v2Implementation.DeleteCourseVersionConfigurationSetting(configuration, courseId.IdAsStringForV2Api(), (int)version, settingId);
            }
            else
            {
                v2Implementation.DeleteCourseConfigurationSetting(configuration, courseId.IdAsStringForV2Api(), settingId);
            }
        }
        public SettingSchema getCourseConfigurationAtThisLevel(ExternalConfiguration configuration, ExternalPackageId courseId, string settingId, long version)
        {
            courseId.SetVersion(configuration, version);
            // Unlike getCourseConfiguration, this reads through the base GetSettingAtScopeLevel
            // helper with an explicit package scope.
            return GetSettingAtScopeLevel(new PackageConfigurationScope(courseId, configuration), settingId);
        }

        public LinkSchema getCoursePackagePropertiesLink(ExternalConfiguration configuration, ExternalPackageId courseId, string cssUrl)
        {
            // The CSS URL and persisted package ID go into a signed token, so the link carries
            // them only inside the jwt query value.
            ApiToken tok = new ApiToken(configuration);
            tok.SetValue(HttpParam.GetValue(HttpParameters.CSS_URL), cssUrl);
            tok.SetValue(HttpParam.GetValue(HttpParameters.PACKAGE), courseId.PersistToString(true));
            
            IDictionary<string, string> queryStrings = new Dictionary<string, string>();
            queryStrings.Add("jwt", tok.BuildToken());

            LinkSchema ret = new LinkSchema();
            // The base URL comes from the tenant's PackagePropertiesLocation setting, resolved
            // through the engine URL helper.
            string baseUrl = Integration.Implementation.GetScormEngineUrl(configuration.Settings.PackagePropertiesLocation);
            ret.Link = baseUrl + "?" + UrlUtilities.MakeQueryString(queryStrings);
            return ret;
        }

        public ConfigListSchema getCourseConfiguration(ExternalConfiguration configuration, ExternalPackageId courseId, long version)
        {
            courseId.SetVersion(configuration, version);

            if (!Integration.Implementation.DoesPackageExist(courseId, configuration))
            {
                // The message shows a versionless copy of the ID, so the version appears only
                // once, as the number in the text.
                throw new NotFoundException(
                    $"Version {version} does not exist for courseId {courseId.CreateVersionlessCopy().PersistToString(false)}.");
            }

            return getConfigurationList(courseId.GetSettings(configuration));
        }

        public IntegerResultSchema getCourseLastVersion(ExternalConfiguration configuration, ExternalPackageId courseId)
        {
            // This endpoint finds the latest version itself, so an ID that already names a version
            // is refused.
            if (courseId != null && courseId.IsVersionInitialized)
            {
                throw new InvalidArgumentException(Integration.Implementation.GetString(
                    "Version found in ExternalPackageId when none is required (ExternalPackageId '{0}')",
                    courseId.PersistToString(false)));
            }

            IntegerResultSchema result = new IntegerResultSchema();

            int[] versions = Integration.Implementation.GetPackageVersionIds(courseId, configuration);
            if (versions.Length > 0)
            {
                // The last element of the returned array is reported as the latest version.
                result.Result = versions[versions.Length - 1];
            }
            else
            {
                // An empty array is treated as an internal error, not a not-found, because unknown
                // course IDs are expected to be rejected before this point.
                throw new InvalidOperationException("getCourseLastVersion should not be called when there are no versions, this should have been caught when the API code looked up the external course ID");
            }

            return result;
        }
        public LinkSchema getCoursesImportLink(ExternalConfiguration configuration, ExternalPackageId course, String redirectUrl)
        {
            // Checks the versionless form, so an ID holding only a version still counts as having
            // no course ID.
            if (string.IsNullOrEmpty(course.CreateVersionlessCopy().PersistToString(false)))
            {
                throw new InvalidArgumentException(Integration.Implementation.GetString("No course ID value was found"));
            }

            // The token names the version the upload will create. Example: highest existing
            // version 3 → token for version 4.
            int nextVersion = ScormEngineManager.Implementation.GetMaxVersionId(course, configuration) + 1;
            ApiToken tok = new ImportToken(configuration, course, nextVersion, redirectUrl);

            IDictionary<string, string> queryStrings = new Dictionary<string, string>();
            queryStrings.Add("jwt", tok.BuildToken());

            LinkSchema ret = new LinkSchema();
            string baseUrl = Integration.Implementation.GetScormEngineUrl(configuration.Settings.ImportLinkLocation);
            ret.Link = baseUrl + "?" + UrlUtilities.MakeQueryString(queryStrings);
            return ret;
        }
        /// <summary>
        /// Builds one page of course summaries with keyset pagination. A "more" token resumes after
        /// the last row already returned; "since" limits results to courses updated at or after
        /// that time.
        /// </summary>
        private CourseListSchema getCourseList(ExternalConfiguration externalConfig, ExternalPackageId courseId, string more, string since)
        {
            if (courseId != null && courseId.IsVersionInitialized)
            {
                throw new InvalidArgumentException(Integration.Implementation.GetString("Version found in CourseId when none is required (CourseId '{0}')", courseId.PersistToString(false)));
            }

            ITenantSettings settings = externalConfig.Settings;
            // Default page size when no since filter is given; it is replaced further down when
            // since is present.
            int resultLimit = settings.ApiResultLimitSinceNotSpecified;

            IDataHelper dh = externalConfig.CreateDataHelper();
            CourseListSchema ret = new CourseListSchema();

            ret.Courses = new List<CourseSummarySchema>();

            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            NullableDateTime sinceDate = null;
            if (!string.IsNullOrEmpty(since))
            {
                // update_dt is stored in local time, so the parsed since value is moved to local
                // time before comparison.
                sinceDate = new NullableDateTime(ParserUtil.GetDateTimeFromString(since, true));
                // convert to local time to compare to update_dt
                sinceDate.Value = DateUtil.ConvertToLocal(sinceDate.Value);
            }

            string whereClause = "";
            ArrayList args = new ArrayList();
            if (courseId != null)
            {
                // VersionId is excluded from the ID filter, so every version of the requested
                // course matches.
                var filteredIdFields = new ArrayList();
                filteredIdFields.Add("VersionId");
                // This assignment replaces the argument list, so the tenant parameter must be
                // added after it, never before.
                args = courseId.BuildSPParams(filteredIdFields);
                whereClause += " AND " + courseId.BuildWhereClause("pkg", filteredIdFields);
            }

            args.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            var columnNames = Integration.Implementation.GetExternalPackageIdObject().BuildColumnNames("pkg");
            if (!string.IsNullOrEmpty(more))
            {
                var moreToken = new MoreToken(more);
                // The token holds the update time and package key of the last row returned. Rows
                // come back strictly after that pair: a later update time, or the same time with a
                // greater package key. Ties on update_dt therefore neither repeat nor skip rows.
                args.Add(EngineSPParam.CreateRenamedParameter("update_dt", "since_dt", moreToken.TimeStampUTC));
                args.Add(new EngineSPParam("scorm_package_id", moreToken.PrimaryKey));
                whereClause += " AND (pkg.update_dt > @since_dt OR (pkg.update_dt = @since_dt AND pkg.scorm_package_id > @scorm_package_id))";
            }
            if (sinceDate != null)
            {
                args.Add(new EngineSPParam("update_dt", sinceDate.Value));
                whereClause += " AND pkg.update_dt >= @update_dt";
                // More strict limit when not paginating with "more".
                // Otherwise a single query would return an unlimited amount of courses (or at least, a very large number based on configuration)
                resultLimit = settings.ApiResultLimit;
            }

            // Despite its name, this holds the GROUP BY the registration count needs. It lists
            // every selected non-aggregated column.
            var orderBy = "GROUP BY pkg.engine_tenant_id, " + columnNames + ", pkg.update_dt, pkg.scorm_package_id, pkg.learning_standard_id";
            var sqlString = String.Format(@"
                SELECT " + columnNames + ", pkg.update_dt, pkg.scorm_package_id, count(scorm_registration_id) as count\n" +
                @"FROM {0}ScormPackage pkg
                LEFT JOIN {0}ScormRegistration sr ON pkg.scorm_package_id=sr.scorm_package_id AND pkg.engine_tenant_id=sr.engine_tenant_id
                WHERE pkg.engine_tenant_id = @engine_tenant_id {1}
                {2}
                ORDER BY pkg.engine_tenant_id, pkg.update_dt, pkg.scorm_package_id
            ", schemaPrefix, whereClause, orderBy);

            // One row more than the limit is fetched. That extra row is never returned; it only
            // shows that another page exists.
            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sqlString, args, resultLimit + 1, 1);
            int idx = 0;
            foreach (DbRow row in rows)
            {
                // Stops at the limit. Example: limit 100 and 101 rows → rows 1–100 are returned
                // and row 101 is dropped.
                if (++idx > resultLimit)
                {
                    break;
                }

                var updateDate = row.GetDateTime("update_dt");
                var packageId = Integration.Implementation.GetExternalPackageIdObject();
                // The external package ID is rebuilt from the ID columns selected through
                // columnNames.
                packageId.ParseFromDictionary(row.ToIDictionary(), true);
                var packageInfo = ScormEngineManager.Implementation.GetPackage(packageId, externalConfig);
                var learningStandard = packageInfo.LearningStandard.ToStringForApi();

                // The local update_dt is converted back to API time before ISO formatting,
                // reversing the conversion applied to since.
                var updateString = SwaggerDateHelper.GetIsoDateTime(SwaggerDateHelper.GetApiDateTimeFromLocal(updateDate));

                var apiCourse = CourseSchemaFactory.GetCourseSummarySchemaV1(packageId, externalConfig, updateString, row.GetInt("count"));
                EnumUtilities.SetEnum(apiCourse, "CourseLearningStandard", learningStandard);
                ret.Courses.Add(apiCourse);
            }
            if (rows.Length > resultLimit)
            {
                // The next token is built from the last row actually returned, index resultLimit -
                // 1, not from the extra row. The next page then starts with that extra row.
                var lastRow = rows[resultLimit - 1];

                var moreToken = new MoreToken(lastRow.GetDateTime("update_dt"), lastRow.GetString("scorm_package_id")).Serialize();
                var op = "/courses";
                if (courseId != null)
                {
                    // For a single-course listing, the next-page URL keeps the course ID in its
                    // path so later pages stay filtered to that course.
                    op = op + "/" + courseId.PersistToString(false);
                }
                ret.More = BuildMoreUrlV1(op, moreToken, externalConfig);
            }
            return ret;
        }
    }
}
