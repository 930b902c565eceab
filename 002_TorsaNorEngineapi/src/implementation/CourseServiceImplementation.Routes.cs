/*
 * Turns each CourseModule route into a call on the matching CourseService method. A handler reads
 * path values from Nancy's dynamic parameters and checks required body and query values with
 * Required. It then hands a lambda to Operation, which builds the operation's metadata and scopes,
 * resolves the tenant, and runs ApiCallHooks.Before, the lambda and ApiCallHooks.After in that
 * order. Query strings and headers come from System.Web's current request, which every helper
 * shares. Checks made outside the lambda run before the tenant lookup and the hooks. Flags and
 * dates read inside the lambda are parsed only after Before has passed.
 */
using System;
using System.IO;
using System.Web;
using Nancy;
using Nancy.Responses;
using NodaTime;
using TorsaNor.Engine.api.apiModel.v2.CourseModels;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.implementation
{
    /// <summary>
    /// The operations CourseModule's routes call, each on the CourseService method it names: the
    /// tenant (engineTenantName header) and query values come from the current request, the
    /// caller is checked by ApiCallHooks with the course scopes, and a result without a body
    /// answers 204.
    /// </summary>
    public partial class CourseServiceImplementation
    {
        /// <summary>
        /// Each list pairs a general scope with its course-specific form. What a caller's token
        /// must hold is decided by ApiCallHooks.
        /// </summary>
        private static readonly string[] ReadScopes = { "read", "read:course" };
        private static readonly string[] WriteScopes = { "write", "write:course" };
        private static readonly string[] DeleteScopes = { "delete", "delete:course" };

        private static HttpRequest Current
        {
            // Reads System.Web's HttpContext.Current, so it works only on a thread that carries
            // the current request's context.
            get { return HttpContext.Current.Request; }
        }

        private static string Query(string name)
        {
            // An empty value counts as missing: "?more=" returns null, the same as leaving more
            // out.
            var value = Current.QueryString[name];
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>A flag from the query string, or its default when the query does not name it.</summary>
        private static bool? QueryBool(string name, bool defaultValue)
        {
            // "?dryRun=true" and "?dryRun=True" both parse, since bool.TryParse ignores case.
            // "?dryRun=1" throws ArgumentException naming the parameter and the value. The
            // nullable return is never null here.
            var value = Query(name);
            bool parsed;
            if (value == null)
            {
                return defaultValue;
            }
            if (!bool.TryParse(value, out parsed))
            {
                throw new ArgumentException(string.Format("Parameter '{0}' has an invalid value: '{1}'", name, value));
            }
            return parsed;
        }

        /// <summary>Refuses a required parameter that the request does not give, before the call hooks run.</summary>
        private static T Required<T>(T value, string name, string operation)
        {
            // Returning the value lets callers check and assign in one expression. The message
            // names both the parameter and the operation.
            Preconditions.IsNotNull(value, "Required parameter: '" + name + "' is missing at '" + operation + "'");
            return value;
        }

        private static ZonedDateTime? QueryDate(string name)
        {
            var value = Query(name);
            try
            {
                // Dates go through ZonedDateTimeConverter.Parse, so an offset in the text is kept
                // and a date and time without one is read as UTC. An empty value counts as absent
                // and gives null.
                return value == null ? (ZonedDateTime?)null : TorsaNor.ScormContentPlayer.Util.ZonedDateTimeConverter.Parse(value);
            }
            catch (FormatException e)
            {
                // The format error becomes an ArgumentException naming the parameter, with the
                // original kept as inner exception.
                throw new ArgumentException(string.Format("Parameter '{0}' has an invalid value: '{1}'", name, value), e);
            }
        }

        /// <summary>The uploadedContentType header: the MIME type of the uploaded content, a zip package when not given.</summary>
        private static string UploadedContentType
        {
            // Only a missing header falls back to application/zip; an empty header value is passed
            // on as given.
            get { return Current.Headers["uploadedContentType"] ?? "application/zip"; }
        }

        private static string PathValue(dynamic x, string name)
        {
            // Reads a named route segment as a string from Nancy's parameters object.
            return Parameters.ValueOf<string>(x, null, name, ParameterType.Path);
        }

        private static int? VersionId(dynamic x)
        {
            // versionId is read as a nullable int and handed on unchanged to the version methods.
            return Parameters.ValueOf<int?>(x, null, "versionId", ParameterType.Path);
        }

        /// <summary>Runs one operation between ApiCallHooks.Before and After, for the request's tenant.</summary>
        private static object Operation(string operation, string path, string method, string[] scopes, string courseId, Func<ExternalConfiguration, object> run)
        {
            // The hooks see two auth methods: none with no scopes, and OAuth2 with the scopes
            // given.
            var metadata = new OperationMetaData(operation, path, method);
            metadata.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[0]));
            metadata.AuthMethods.Add(AuthType.OAuth2, new OperationAuthMetadata(scopes));
            // The tenant comes from the engineTenantName header. A null configuration from the
            // lookup is refused here, before either hook runs.
            var configuration = ExternalIdHelper.GetConfigForTenantName(Current.Headers["engineTenantName"]);
            Preconditions.IsNotNull(configuration, "Required parameter: 'engineTenantName' is missing at '" + operation + "'");
            // The tenant's configuration and, when given, the course id are registered for the
            // hooks. GetCourses and GetImportJobStatus pass null, so only the tenant is registered
            // for them.
            metadata.AddParameter("engineTenantName", configuration);
            if (courseId != null)
            {
                metadata.AddParameter("courseId", courseId);
            }
            // Before gets the Authorization header and runs ahead of the operation; an exception
            // from it stops the call.
            ApiCallHooks.Before(metadata, Current.Headers["Authorization"]);
            var result = run(configuration);
            // After runs only when the lambda returns normally; an exception from the operation
            // skips it.
            ApiCallHooks.After(metadata);
            // A null result is replaced by the NoContent status code; any other object goes back
            // for Nancy to write.
            return result ?? HttpStatusCode.NoContent;
        }

        private static Response Download(DownloadResponse download)
        {
            // The content stream is supplied through a factory for Nancy to read when it writes
            // the response. It is sent as an attachment named by the download's file name.
            return new StreamResponse(() => download.ContentStream, download.ContentType).AsAttachment(download.FileName);
        }

        private static LaunchLinkRequestSchema LaunchLinkRequest(string body)
        {
            // A null body is read as an empty stream, not passed on as null.
            return (LaunchLinkRequestSchema)RequestBodyExtensions.ReadJson(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body ?? "")), typeof(LaunchLinkRequestSchema));
        }

        private static T Json<T>(string body)
        {
            return (T)RequestBodyExtensions.ReadJson(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(body ?? "")), typeof(T));
        }

        public object GetLaunchLinkForCourseAndCourseId(dynamic x, string body)
        {
            string courseId = PathValue(x, "courseId");
            // The body is parsed and required before Operation, so a missing body is refused even
            // before the tenant header is looked at.
            var launchLinkRequest = Required(LaunchLinkRequest(body), "launchLinkRequest", "BuildCoursePreviewLaunchLink");
            // Building a preview link is a POST, yet it is checked against the read scopes.
            return Operation("BuildCoursePreviewLaunchLink", "/courses/{courseId}/preview", "Post", ReadScopes, courseId,
                c => BuildCoursePreviewLaunchLink(c, courseId, launchLinkRequest));
        }

        public object GetLaunchLinkForCourseAndCourseIdAndVersionId(dynamic x, string body)
        {
            string courseId = PathValue(x, "courseId");
            // versionId comes from the route unchecked; only the request body is required.
            int? versionId = VersionId(x);
            var launchLinkRequest = Required(LaunchLinkRequest(body), "launchLinkRequest", "BuildCoursePreviewLaunchLinkWithVersion");
            return Operation("BuildCoursePreviewLaunchLinkWithVersion", "/courses/{courseId}/versions/{versionId}/preview", "Post", ReadScopes, courseId,
                c => BuildCoursePreviewLaunchLinkWithVersion(c, courseId, versionId, launchLinkRequest));
        }

        /// <summary>POST /courses imports from a reference or URL now; POST /courses/importJobs starts a fetch-and-import job.</summary>
        public object ImportCourse(CourseImportCourseRequest request)
        {
            var courseId = Query("courseId");
            // Both import routes reach this method, so the path decides. Trailing slashes are
            // trimmed and case is ignored: "/courses/ImportJobs/" takes the job branch, while
            // "/courses" imports at once.
            if (Current.Path.TrimEnd('/').EndsWith("/importJobs", StringComparison.OrdinalIgnoreCase))
            {
                // courseId is required in both branches and is checked before the JSON body is.
                Required(courseId, "courseId", "CreateFetchAndImportCourseJob");
                var fetchRequest = Required(Json<ImportFetchRequestSchema>(request.Body), "importRequest", "CreateFetchAndImportCourseJob");
                return Operation("CreateFetchAndImportCourseJob", "/courses/importJobs", "Post", WriteScopes, courseId,
                    c => CreateFetchAndImportCourseJob(c, courseId, fetchRequest, QueryBool("mayCreateNewVersion", false)));
            }
            Required(courseId, "courseId", "ImportCourseWithoutUpload");
            var importRequest = Required(Json<ImportRequestSchema>(request.Body), "importRequest", "ImportCourseWithoutUpload");
            return Operation("ImportCourseWithoutUpload", "/courses", "Post", WriteScopes, courseId,
                c => ImportCourseWithoutUpload(c, courseId, importRequest, QueryBool("mayCreateNewVersion", false), QueryBool("dryRun", false)));
        }

        /// <summary>POST /courses/importJobs/upload: the uploaded package is imported by a job.</summary>
        public object ImportCourse(CourseImportCourseUploadRequest request)
        {
            // The query's courseId is required before the uploaded file is considered.
            var courseId = Required(Query("courseId"), "courseId", "CreateUploadAndImportCourseJob");
            return Operation("CreateUploadAndImportCourseJob", "/courses/importJobs/upload", "Post", WriteScopes, courseId,
                c => CreateUploadAndImportCourseJob(c, courseId, QueryBool("mayCreateNewVersion", false), request.File, request.FileDetail,
                    request.FormValue("contentMetadata"), UploadedContentType));
        }

        /// <summary>POST /courses/upload: the uploaded package is imported now.</summary>
        public object ImportCourseRaw(CourseImportCourseUploadRequest request)
        {
            var courseId = Required(Query("courseId"), "courseId", "UploadAndImportCourse");
            // Takes the same inputs as the upload job, plus dryRun, but the package is imported
            // during the request.
            return Operation("UploadAndImportCourse", "/courses/upload", "Post", WriteScopes, courseId,
                c => UploadAndImportCourse(c, courseId, QueryBool("mayCreateNewVersion", false), QueryBool("dryRun", false), request.File, request.FileDetail,
                    request.FormValue("contentMetadata"), UploadedContentType));
        }

        public object DeleteCourseWithCourseId(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            return Operation("DeleteCourse", "/courses/{courseId}", "Delete", DeleteScopes, courseId,
                c => { DeleteCourse(c, courseId); return null; });
        }

        public object DeleteCourseWithConfigurationWithCourseIdAndSettingId(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            string settingId = PathValue(x, "settingId");
            // settingId comes from the route and is passed on without a check here.
            return Operation("DeleteCourseConfigurationSetting", "/courses/{courseId}/configuration/{settingId}", "Delete", DeleteScopes, courseId,
                c => { DeleteCourseConfigurationSetting(c, courseId, settingId); return null; });
        }

        public object DeleteCourseWithCourseIdAndVersionId(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            // Deleting a version passes the route's versionId, even when it is null.
            int? versionId = VersionId(x);
            return Operation("DeleteCourseVersion", "/courses/{courseId}/versions/{versionId}", "Delete", DeleteScopes, courseId,
                c => { DeleteCourseVersion(c, courseId, versionId); return null; });
        }

        public object DeleteCourseWithConfigurationWithCourseIdAndVersionIdAndSettingId(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            int? versionId = VersionId(x);
            string settingId = PathValue(x, "settingId");
            return Operation("DeleteCourseVersionConfigurationSetting", "/courses/{courseId}/versions/{versionId}/configuration/{settingId}", "Delete", DeleteScopes, courseId,
                c => { DeleteCourseVersionConfigurationSetting(c, courseId, versionId, settingId); return null; });
        }

        public object DeleteCourseZip(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            // exportType is a required query value, checked before the tenant and the hooks.
            var exportType = Required(Query("exportType"), "exportType", "DeleteCourseZip");
            return Operation("DeleteCourseZip", "/courses/{courseId}/zip", "Delete", DeleteScopes, courseId,
                c => { DeleteCourseZip(c, courseId, exportType); return null; });
        }

        public object DeleteCourseZipWithVersionIdCourseId(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            int? versionId = VersionId(x);
            var exportType = Required(Query("exportType"), "exportType", "DeleteVersionedCourseZip");
            // Same check as DeleteCourseZip, with the route's versionId added.
            return Operation("DeleteVersionedCourseZip", "/courses/{courseId}/versions/{versionId}/zip", "Delete", DeleteScopes, courseId,
                c => { DeleteVersionedCourseZip(c, courseId, versionId, exportType); return null; });
        }

        public object GetCourseMetadata(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            return Operation("GetCourse", "/courses/{courseId}", "Get", ReadScopes, courseId,
                c => GetCourse(c, courseId, QueryBool("includeRegistrationCount", false), QueryBool("includeCourseMetadata", false)));
        }

        public object GetCourseConfigurationSettings(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            return Operation("GetCourseConfiguration", "/courses/{courseId}/configuration", "Get", ReadScopes, courseId,
                c => GetCourseConfiguration(c, courseId, QueryBool("includeMetadata", false), QueryBool("includeHiddenSettings", false),
                    QueryBool("includeSecretSettings", false), QueryBool("processReplacementTokens", true)));
        }

        public object GetCourseConfigurationSettingsWithCourseIdAndVersionId(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            int? versionId = VersionId(x);
            return Operation("GetCourseVersionConfiguration", "/courses/{courseId}/versions/{versionId}/configuration", "Get", ReadScopes, courseId,
                c => GetCourseVersionConfiguration(c, courseId, versionId, QueryBool("includeMetadata", false), QueryBool("includeHiddenSettings", false),
                    QueryBool("includeSecretSettings", false), QueryBool("processReplacementTokens", true)));
        }

        public object GetCourseConformanceData(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            return Operation("GetCourseStatements", "/courses/{courseId}/xAPIStatements", "Get", ReadScopes, courseId,
                c => GetCourseStatements(c, courseId, Query("learnerId"), QueryDate("since"), QueryDate("until"), Query("more")));
        }

        public object GetCourseVersionConformanceData(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            int? versionId = VersionId(x);
            return Operation("GetCourseVersionStatements", "/courses/{courseId}/versions/{versionId}/xAPIStatements", "Get", ReadScopes, courseId,
                c => GetCourseVersionStatements(c, courseId, versionId, Query("learnerId"), QueryDate("since"), QueryDate("until"), Query("more")));
        }

        public object GetCourseWithCourseIdAndVersionId(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            int? versionId = VersionId(x);
            return Operation("GetCourseVersionInfo", "/courses/{courseId}/versions/{versionId}", "Get", ReadScopes, courseId,
                c => GetCourseVersionInfo(c, courseId, versionId, QueryBool("includeRegistrationCount", false), QueryBool("includeCourseMetadata", false)));
        }

        public object GetCourseVersions(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            return Operation("GetCourseVersions", "/courses/{courseId}/versions", "Get", ReadScopes, courseId,
                c => GetCourseVersions(c, courseId, QueryDate("since"), QueryDate("until"), QueryBool("includeRegistrationCount", false), QueryBool("includeCourseMetadata", false)));
        }

        public object GetCourseZip(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            var exportType = Required(Query("exportType"), "exportType", "GetCourseZip");
            return Operation("GetCourseZip", "/courses/{courseId}/zip", "Get", ReadScopes, courseId,
                c => Download(GetCourseZip(c, courseId, exportType)));
        }

        public object GetCourseZipWithVersionIdCourseId(dynamic x)
        {
            string courseId = PathValue(x, "courseId");
            int? versionId = VersionId(x);
            var exportType = Required(Query("exportType"), "exportType", "GetVersionedCourseZip");
            // Same as GetCourseZip, for the version given by the route.
            return Operation("GetVersionedCourseZip", "/courses/{courseId}/versions/{versionId}/zip", "Get", ReadScopes, courseId,
                c => Download(GetVersionedCourseZip(c, courseId, versionId, exportType)));
        }

        public object GetCourses(Request request)
        {
            // No course id is given, so every filter comes from the query string.
            return Operation("GetCourses", "/courses", "Get", ReadScopes, null,
                c => GetCourses(c, Query("more"), QueryDate("since"), QueryDate("until"), QueryBool("includeRegistrationCount", false), QueryBool("includeCourseMetadata", false)));
        }

        public object GetImportJobStatusForImportJobId(dynamic x)
        {
            string importJobId = PathValue(x, "importJobId");
            // Only the tenant is registered for this operation; the import job id is not added to
            // the metadata.
            return Operation("GetImportJobStatus", "/courses/importJobs/{importJobId}", "Get", ReadScopes, null,
                c => GetImportJobStatus(c, importJobId));
        }

        /// <summary>POST /courses/{courseId}/asset: an asset described by a JSON ImportAssetRequestSchema.</summary>
        public object ImportCourseWithCourseIdAndVersionId(dynamic x, CourseImportCourseMultipartRequest request)
        {
            string courseId = PathValue(x, "courseId");
            // Unlike the other JSON bodies, this one is read straight from the multipart request's
            // body stream.
            var assetSchema = Required((ImportAssetRequestSchema)RequestBodyExtensions.ReadJson(request.Body, typeof(ImportAssetRequestSchema)), "assetSchema", "ImportCourseAssetFile");
            return Operation("ImportCourseAssetFile", "/courses/{courseId}/asset", "Post", WriteScopes, courseId,
                c => ImportCourseAssetFile(c, courseId, assetSchema, Query("updateAssetPolicy") ?? "lax"));
        }

        public object ImportCourseWithVersionIdCourseId(dynamic x, CourseImportCourseMultipartRequest request)
        {
            string courseId = PathValue(x, "courseId");
            int? versionId = VersionId(x);
            // Same body handling as the course-level asset import, with the route's versionId
            // added.
            var assetSchema = Required((ImportAssetRequestSchema)RequestBodyExtensions.ReadJson(request.Body, typeof(ImportAssetRequestSchema)), "assetSchema", "ImportCourseVersionAssetFile");
            return Operation("ImportCourseVersionAssetFile", "/courses/{courseId}/versions/{versionId}/asset", "Post", WriteScopes, courseId,
                c => ImportCourseVersionAssetFile(c, courseId, versionId, assetSchema, Query("updateAssetPolicy") ?? "lax"));
        }

        public object CreateOrUpdateCourseConfigurationSettings(dynamic x, CourseConfigurationSettings request)
        {
            string courseId = PathValue(x, "courseId");
            // The settings body must be present, and it is passed on unparsed.
            Required(request.Body, "configurationSettings", "SetCourseConfiguration");
            return Operation("SetCourseConfiguration", "/courses/{courseId}/configuration", "Post", WriteScopes, courseId,
                c => { SetCourseConfiguration(c, courseId, request.Body); return null; });
        }

        public object CreateOrUpdateCourseConfigurationSettingsWithCourseIdAndVersionId(dynamic x, CourseConfigurationSettings request)
        {
            string courseId = PathValue(x, "courseId");
            // Same as the course-level settings update, with the route's versionId passed on.
            int? versionId = VersionId(x);
            Required(request.Body, "configurationSettings", "SetCourseVersionConfiguration");
            return Operation("SetCourseVersionConfiguration", "/courses/{courseId}/versions/{versionId}/configuration", "Post", WriteScopes, courseId,
                c => { SetCourseVersionConfiguration(c, courseId, versionId, request.Body); return null; });
        }

        public object UpdateCourseTitleWithCourseId(dynamic x, CourseCourseTitleUpdateRequest request)
        {
            string courseId = PathValue(x, "courseId");
            // The new title is the raw request body; only its presence is checked.
            Required(request.Body, "title", "SetCourseTitle");
            return Operation("SetCourseTitle", "/courses/{courseId}/title", "Put", WriteScopes, courseId,
                c => { SetCourseTitle(c, courseId, request.Body); return null; });
        }

        public object ImportCourseRawWithCourseId(dynamic x, CourseImportCourseRawMultipartRequest request)
        {
            string courseId = PathValue(x, "courseId");
            // The destination form field is required before the tenant lookup. It tells the
            // service where the uploaded file is placed.
            var destination = Required(request.FormValue("destination"), "destination", "UploadCourseAssetFile");
            return Operation("UploadCourseAssetFile", "/courses/{courseId}/asset/upload", "Post", WriteScopes, courseId,
                c => UploadCourseAssetFile(c, courseId, destination, request.File, request.FileDetail, Query("updateAssetPolicy") ?? "lax"));
        }

        public object ImportCourseRawWithVersionIdCourseId(dynamic x, CourseImportCourseRawWithVersionIdCourseIdMultipartRequest request)
        {
            string courseId = PathValue(x, "courseId");
            int? versionId = VersionId(x);
            // Same as the course-level upload, with the route's versionId also passed on.
            var destination = Required(request.FormValue("destination"), "destination", "UploadCourseVersionAssetFile");
            return Operation("UploadCourseVersionAssetFile", "/courses/{courseId}/versions/{versionId}/asset/upload", "Post", WriteScopes, courseId,
                c => UploadCourseVersionAssetFile(c, courseId, versionId, destination, request.File, request.FileDetail, Query("updateAssetPolicy") ?? "lax"));
        }
    }
}
