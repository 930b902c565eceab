/*
 * Answers a request for a course's xAPI activity id. It reads the course id and tenant from the
 * route, and an optional configuration and version from the query. It parses these into an
 * external configuration and a package id, then returns the implementation's result as JSON.
 */
using System.Web;
using Nancy;
using Nancy.Extensions;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;
using ExternalIdHelper = TorsaNor.Engine.api.implementation.ExternalIdHelper;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private dynamic GetCourseXapiActivityId(dynamic parameters){
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            var configuration = "";
            if (Request.Query.configuration.HasValue){
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }
            // When the query has no version, -1 is passed through unchanged to the implementation.
            var version = -1L;
            if (Request.Query.version.HasValue){
                // Relies on the dynamic query value converting implicitly to long.
                version = Request.Query.version;
            }
            ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // The configuration must be parsed first, because parsing the package id takes it as
            // input in Resource mode.
            ExternalPackageId externalPackageId = ExternalIdHelper.ParseExternalPackageId(courseId, externalConfiguration, ExternalIdHelper.Mode.Resource);
            return Response.AsJson(_implementation.getCourseXapiActivityId(externalConfiguration, externalPackageId, version));
        }
    }
}
