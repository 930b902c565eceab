/*
 * Serves a course package's properties link: it takes courseId and tenant from the route, optional
 * cssUrl and configuration from the query string, and resolves them into an external configuration
 * and package id. It returns the implementation's result as JSON.
 */
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.implementation;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private dynamic GetCoursePackagePropertiesLink(dynamic parameters)
        {
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // If the query has no cssUrl, the empty string is passed to the implementation
            // unchanged.
            var cssUrl = "";

            if (Request.Query.cssUrl.HasValue)
            {
                cssUrl = NancyHelper.GetStringValueOrFirstValue(Request.Query.cssUrl, "cssUrl");
            }

            var configuration = "";

            if (Request.Query.configuration.HasValue)
            {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            // The configuration must be parsed first because its result is needed to parse the
            // course id on the next line.
            var externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            var externalId = ExternalIdHelper.ParseExternalPackageId(courseId, externalConfiguration, ExternalIdHelper.Mode.Resource);

            // The status is OK whenever this line is reached.
            return Response.AsJson(_implementation.getCoursePackagePropertiesLink(externalConfiguration, externalId, cssUrl), HttpStatusCode.OK);
        }
    }
}
