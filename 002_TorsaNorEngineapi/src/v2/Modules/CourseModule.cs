/*
 * Exposes course operations (import, preview launch links, metadata, configuration, versions, zip
 * packages, statements and deletion) as HTTP routes under the version 2 path of the API root,
 * using the Nancy web framework. The static constructor registers a fixed set of scope names with
 * AuthScopeHelper once per type, before any instance is built. Each instance then creates one
 * course service object and maps every route to one of its methods. Route lambdas receive Nancy's
 * dynamic parameter bag `x`, from which the service reads captures such as `courseId`, `versionId`
 * or `settingId`. Where a body is expected, it is first converted to a typed, text or multipart
 * request model.
 */
namespace TorsaNor.Engine.api.v2.Modules
{
    using global::Nancy;
    using global::Nancy.Extensions;
    using TorsaNor.Engine.api.apiModel.v2.CourseModels;
    using TorsaNor.Engine.api.util;

    /// <summary>
    /// Sealed Nancy module that holds no fields; all behaviour lives in the static constructor and
    /// in the route table built by the instance constructor.
    /// </summary>
    public sealed class CourseModule : NancyModule
    {
        /// <summary>
        /// Registers the scope names this module's routes rely on. Although there are many calls,
        /// they pass only six distinct names: `read`, `read:course`, `write`, `write:course`,
        /// `delete` and `delete:course`. Each name appears both as a general scope and in its
        /// course-qualified form. The method is public, so it can also be invoked outside the
        /// static constructor.
        /// </summary>
        public static void SetupScopes()
        {
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            // The first delete scopes appear here, interleaved with write scopes. Only the set of
            // names passed matters for what is registered, not their order.
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("delete:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("delete");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("delete:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("delete");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("delete:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("delete");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("delete:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("delete");
            // From here to the end, the calls repeat the read pair and then the write pair. They
            // introduce no names beyond the six listed above.
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("read:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write:course");
            TorsaNor.ScormContentPlayer.Logic.Api.AuthScopeHelper.StoreValidScope("write");
        }

        /// <summary>
        /// A C# static constructor runs once, before the first instance is created or the first
        /// static member is used. Scope registration therefore happens before any route defined
        /// below can be served.
        /// </summary>
        static CourseModule()
        {
            // The check lowercases the type's full name and skips registration for types whose
            // namespace contains a `plugins` segment. This type's name is
            // `TorsaNor.Engine.api.v2.Modules.CourseModule`, which lowercases to
            // `torsanor.engine.api.v2.modules.coursemodule` and contains no `.plugins.`. As shown,
            // `SetupScopes` always runs.
            if (!typeof(CourseModule).FullName.ToLowerInvariant().Contains(".plugins."))
            {
                SetupScopes();
            }
        }

        /// <summary>
        /// Passing a module path to the base constructor makes Nancy prefix every route below with
        /// `NancyHelper.ApiRoot` followed by `v2/`.
        /// </summary>
        public CourseModule() : base(NancyHelper.ApiRoot + "v2/")
        {
            // A single service object is captured by every route lambda in this instance. Any
            // state it holds is shared across all routes served by the same module instance.
            var service = new TorsaNor.Engine.api.implementation.CourseServiceImplementation();
            // Preview routes read the route captures from `x` and pass the raw request body as a
            // text model, not as a deserialized object.
            Post["/courses/{courseId}/preview"] = x => service.GetLaunchLinkForCourseAndCourseId(x, Request.Body.AsTextRequestModel());
            Post["/courses/{courseId}/versions/{versionId}/preview"] = x => service.GetLaunchLinkForCourseAndCourseIdAndVersionId(x, Request.Body.AsTextRequestModel());
            // Both this route and `POST /courses` further down parse the same model type and call
            // the same `ImportCourse` overload.
            Post["/courses/importJobs"] = x => service.ImportCourse(Request.Body.AsObjectRequestModel<CourseImportCourseRequest>());
            // This route and `/courses/upload` parse the same multipart model. Here it goes to the
            // `ImportCourse` overload, while `/courses/upload` calls `ImportCourseRaw`.
            Post["/courses/importJobs/upload"] = x => service.ImportCourse(Request.Body.AsMultipartRequestModel<CourseImportCourseUploadRequest>());
            // Delete routes take no body. Everything the service needs comes from the route
            // captures in `x`.
            Delete["/courses/{courseId}"] = x => service.DeleteCourseWithCourseId(x);
            Delete["/courses/{courseId}/configuration/{settingId}"] = x => service.DeleteCourseWithConfigurationWithCourseIdAndSettingId(x);
            Delete["/courses/{courseId}/versions/{versionId}"] = x => service.DeleteCourseWithCourseIdAndVersionId(x);
            Delete["/courses/{courseId}/versions/{versionId}/configuration/{settingId}"] = x => service.DeleteCourseWithConfigurationWithCourseIdAndVersionIdAndSettingId(x);
            Delete["/courses/{courseId}/zip"] = x => service.DeleteCourseZip(x);
            Delete["/courses/{courseId}/versions/{versionId}/zip"] = x => service.DeleteCourseZipWithVersionIdCourseId(x);
            // Read routes likewise pass only the route captures. Both the course-level and the
            // version-level variants take their identifiers from the path.
            Get["/courses/{courseId}"] = x => service.GetCourseMetadata(x);
            Get["/courses/{courseId}/configuration"] = x => service.GetCourseConfigurationSettings(x);
            Get["/courses/{courseId}/xAPIStatements"] = x => service.GetCourseConformanceData(x);
            Get["/courses/{courseId}/versions/{versionId}/configuration"] = x => service.GetCourseConfigurationSettingsWithCourseIdAndVersionId(x);
            Get["/courses/{courseId}/versions/{versionId}"] = x => service.GetCourseWithCourseIdAndVersionId(x);
            Get["/courses/{courseId}/versions/{versionId}/xAPIStatements"] = x => service.GetCourseVersionConformanceData(x);
            Get["/courses/{courseId}/versions"] = x => service.GetCourseVersions(x);
            Get["/courses/{courseId}/zip"] = x => service.GetCourseZip(x);
            // Unlike the other handlers, this one receives the whole Nancy `Request` instead of
            // the route captures. `/courses` has no path parameters, so anything the service uses
            // must come from the request itself, such as its query string.
            Get["/courses"] = x => service.GetCourses(Request);
            Get["/courses/importJobs/{importJobId}"] = x => service.GetImportJobStatusForImportJobId(x);
            Get["/courses/{courseId}/versions/{versionId}/zip"] = x => service.GetCourseZipWithVersionIdCourseId(x);
            // Asset import parses the body as a multipart model before calling the service. A
            // malformed body therefore fails during parsing, before the service method is reached.
            Post["/courses/{courseId}/asset"] = x => service.ImportCourseWithCourseIdAndVersionId(x, Request.Body.AsMultipartRequestModel<CourseImportCourseMultipartRequest>());
            Post["/courses/{courseId}/versions/{versionId}/asset"] = x => service.ImportCourseWithVersionIdCourseId(x, Request.Body.AsMultipartRequestModel<CourseImportCourseMultipartRequest>());
            Post["/courses"] = x => service.ImportCourse(Request.Body.AsObjectRequestModel<CourseImportCourseRequest>());
            // Configuration POST routes create or update settings from a JSON-style object model.
            // The same model type is reused for the course-level and version-level routes.
            Post["/courses/{courseId}/configuration"] = x => service.CreateOrUpdateCourseConfigurationSettings(x, Request.Body.AsObjectRequestModel<CourseConfigurationSettings>());
            // Title update is the only PUT route. It takes a dedicated title request model.
            Put["/courses/{courseId}/title"] = x => service.UpdateCourseTitleWithCourseId(x, Request.Body.AsObjectRequestModel<CourseCourseTitleUpdateRequest>());
            Post["/courses/{courseId}/versions/{versionId}/configuration"] = x => service.CreateOrUpdateCourseConfigurationSettingsWithCourseIdAndVersionId(x, Request.Body.AsObjectRequestModel<CourseConfigurationSettings>());
            // The raw upload routes each use their own multipart model type. The versioned route's
            // model differs from the course-level one, so a change to one model does not affect
            // the other.
            Post["/courses/upload"] = x => service.ImportCourseRaw(Request.Body.AsMultipartRequestModel<CourseImportCourseUploadRequest>());
            Post["/courses/{courseId}/asset/upload"] = x => service.ImportCourseRawWithCourseId(x, Request.Body.AsMultipartRequestModel<CourseImportCourseRawMultipartRequest>());
            Post["/courses/{courseId}/versions/{versionId}/asset/upload"] = x => service.ImportCourseRawWithVersionIdCourseId(x, Request.Body.AsMultipartRequestModel<CourseImportCourseRawWithVersionIdCourseIdMultipartRequest>());
        }
    }
}
