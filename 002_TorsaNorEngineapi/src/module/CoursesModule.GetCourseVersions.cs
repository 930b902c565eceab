/*
 * Handles a course request by reading the course id and tenant from the route and the optional
 * configuration, since and more values from the query string. It builds an external configuration
 * from the configuration and tenant, parses the course id against it in resource mode, and returns
 * the implementation's getCourse result as JSON.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private object GetCourseVersions(dynamic parameters)
        {
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Each optional query value stays an empty string when the query omits it.
            string config = "";
            if (Request.Query.configuration.HasValue)
            {
                config = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }
            string since = "";
            if (Request.Query.since.HasValue)
            {
                since = NancyHelper.GetStringValueOrFirstValue(Request.Query.since, "since");
            }
            string more = "";
            if (Request.Query.more.HasValue)
            {
                more = NancyHelper.GetStringValueOrFirstValue(Request.Query.more, "more");
            }

            // The configuration is parsed first because the package id parse depends on its
            // result.
            ExternalConfiguration externalConfigInfo = ExternalIdHelper.ParseExternalConfiguration(config, tenant);
            ExternalPackageId packageExternalId = ExternalIdHelper.ParseExternalPackageId(courseId, externalConfigInfo, ExternalIdHelper.Mode.Resource);

            // The more and since values go to getCourse as raw strings, without parsing here.
            return Response.AsJson(_implementation.getCourse(externalConfigInfo, packageExternalId, more, since));
        }
    }
}
