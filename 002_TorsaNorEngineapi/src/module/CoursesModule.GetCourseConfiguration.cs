/*
 * Serves a course's configuration as JSON with status 200. Course id and tenant come from the
 * route, while version and configuration are optional query values. The configuration is parsed
 * first, because parsing the package id depends on it.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private definition.ICourses _implementation;
        
	    private object GetCourseConfiguration(dynamic parameters) {
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Without a version query value, -1 is passed on.
            long version = -1L;
            if( Request.Query.version.HasValue )
                version = Request.Query.version;

            // Without a configuration query value, the parser receives an empty string together
            // with the tenant.
            string configuration = "";
            
            if( Request.Query.configuration.HasValue )
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
               
            ExternalConfiguration courseConfig = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // Resource mode is used when parsing the course id.
            ExternalPackageId externalCoursePackageId = ExternalIdHelper.ParseExternalPackageId(courseId, courseConfig, ExternalIdHelper.Mode.Resource);

            return Response.AsJson(_implementation.getCourseConfiguration(courseConfig, externalCoursePackageId, version))
                .WithStatusCode(HttpStatusCode.OK);
	    }
    }
}
