/*
 * Returns a course's title as JSON for a Nancy route. Route values courseId and tenant and an
 * optional configuration query value go through ExternalIdHelper into an external configuration
 * and package id, which the shared _implementation uses to look up the title, answered with status
 * 200.
 */
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses.Negotiation;
using TorsaNor.Engine.api;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private object GetCourseTitle(dynamic parameters)
        {
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Without a configuration query value, the empty string is what gets parsed.
            var configuration = "";
            if (Request.Query.configuration.HasValue) {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            var ec = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // The package id is parsed against the configuration built above, so that step must
            // come first.
            var epi = ExternalIdHelper.ParseExternalPackageId(courseId, ec, ExternalIdHelper.Mode.Resource);

            return Response.AsJson(
                                    _implementation.getCourseTitle(ec, epi),
                                    HttpStatusCode.OK);
        }
    }
}
