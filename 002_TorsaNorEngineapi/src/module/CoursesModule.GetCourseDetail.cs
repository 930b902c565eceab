/*
 * Answers a course-detail request by reading courseId and tenant from the route parameters and the
 * optional configuration and version from the query string. It turns these into an external
 * configuration and package id, and returns the implementation's course detail as JSON with status
 * 200.
 */
namespace TorsaNor.Engine.api.module {
    using Nancy;
    using TorsaNor.Engine.api.definition;
    using TorsaNor.Engine.api.util;
    using TorsaNor.Engine.api.model;
    using TorsaNor.Engine.api.implementation;
    using TorsaNor.ScormContentPlayer.Logic;
    using System;

    public partial class CoursesModule : NancyModule {

        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private Object GetCourseDetail(dynamic parameters) { 
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Stays empty when the query has no configuration, and is still passed on with the
            // tenant.
            string configuration = "";
            if (Request.Query.configuration.HasValue) {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }
            // Remains -1 whenever no version query value is sent.
            long version = -1;
            if (Request.Query.version.HasValue) {
                version = Request.Query.version;
            }
            ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // Parsing the course id needs the configuration built on the line before, so the two
            // parses must keep this order.
            ExternalPackageId externalCourseId = ExternalIdHelper.ParseExternalPackageId(courseId, externalConfiguration, ExternalIdHelper.Mode.Resource);
            return Response.AsJson(_implementation.getCourseDetail(externalConfiguration, externalCourseId, version), HttpStatusCode.OK);
        }
    }
}
