/*
 * Answers a request for one course configuration setting. Route values supply the setting, course
 * and tenant, and optional query values supply a version and a configuration string. These are
 * parsed into an external configuration and package id, and the setting schema returned by the
 * shared _implementation is sent back as JSON.
 */
using System.Web;
using Nancy;
using Nancy.Extensions;

using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.implementation;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private dynamic GetCourseConfigurationSetting(dynamic parameters)
        {
            string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // Stays -1 when the query has no version, and is passed on unchanged.
            long version = -1;
            if (Request.Query.version.HasValue)
            {
                version = Request.Query.version;
            }

            // Without a configuration query value, the empty string is parsed against the tenant.
            string inputConfig = "";
            if (Request.Query.configuration.HasValue)
            {
                inputConfig = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration config = ExternalIdHelper.ParseExternalConfiguration(inputConfig, tenant);
            // Must follow the configuration parse, because the package id is built from that
            // configuration.
            TorsaNor.ScormContentPlayer.Logic.ExternalPackageId packageId = ExternalIdHelper.ParseExternalPackageId(courseId, config, ExternalIdHelper.Mode.Resource);
            return Response.AsJson<SettingSchema>(_implementation.getCourseConfigurationAtThisLevel(config, packageId, settingId, version));
        }
    }
}
