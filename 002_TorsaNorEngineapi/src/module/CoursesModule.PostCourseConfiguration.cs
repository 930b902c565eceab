/*
 * Handles a request that stores configuration settings for a course: the bound request body, the
 * route's course id and tenant, and the optional version and configuration query values are
 * resolved into a configuration and package id, then passed to the shared implementation.
 */
using System.Dynamic;
using System.Net;
using HttpStatusCode = Nancy.HttpStatusCode;

using Nancy;
using Nancy.Security;
using Nancy.ModelBinding;

using TorsaNor.Engine.api;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private dynamic PostCourseConfiguration(dynamic parameters)
        {
            var settings = this.Bind<SettingsPostSchema>();
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // Stays -1 when the query has no version value, and that -1 is passed on unchanged.
            long version = -1;
            if (Request.Query.version.HasValue)
            {
                version = Request.Query.version;
            }

            // Without a configuration query value, this empty string is still parsed together with
            // the tenant.
            string configuration = "";

            if (Request.Query.configuration.HasValue)
            {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            var config = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // Depends on the configuration parsed above, so the two parse calls must keep this
            // order.
            var packageId = ExternalIdHelper.ParseExternalPackageId(courseId, config, ExternalIdHelper.Mode.Resource);

            _implementation.postCourseConfiguration(config, packageId, settings, version);

            // Answers 204 with no body once the implementation call returns.
            return HttpStatusCode.NoContent;
        }
    }
}
