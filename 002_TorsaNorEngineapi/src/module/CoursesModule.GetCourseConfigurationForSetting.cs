/*
 * Answers a request for a course's configuration under a setting by reading route values and
 * optional query values, resolving them into an external configuration and course package id, and
 * returning the implementation's result as JSON with status 200.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private object GetCourseConfigurationForSetting(dynamic parameters)
        {
            string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // When the query has no version value, -1 is passed to the implementation unchanged.
            long version = -1L;
            if (Request.Query.version.HasValue)
            {
                version = (long)Request.Query.version;
            }

            // With no configuration query value, the empty string is still parsed together with
            // the tenant.
            string configuration = "";
            if (Request.Query.configuration.HasValue)
            {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            var externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // Depends on the configuration parsed above, so it must come after that step.
            var externalCoursePackageId = ExternalIdHelper.ParseExternalPackageId(courseId, externalConfiguration, ExternalIdHelper.Mode.Resource);

            return Response.AsJson(_implementation.getCourseConfiguration(externalConfiguration, externalCoursePackageId, settingId, version), HttpStatusCode.OK);
        }
    }
}
