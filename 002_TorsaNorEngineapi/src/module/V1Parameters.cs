using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    /// <summary>
    /// The values every v1 route reads the same way: the tenant from the path and the optional
    /// configuration query value, parsed together; optional query values as strings.
    /// </summary>
    internal static class V1Parameters
    {
        internal static ExternalConfiguration Configuration(dynamic parameters, Request request)
        {
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            string configuration = "";
            if (request.Query.configuration.HasValue)
            {
                configuration = NancyHelper.GetStringValueOrFirstValue(request.Query.configuration, "configuration");
            }
            return ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
        }

        internal static string Optional(Request request, string name)
        {
            return request.Query[name].HasValue ? (string)request.Query[name] : null;
        }

        internal static ExternalPackageId OptionalCourse(Request request, ExternalConfiguration configuration)
        {
            string courseId = Optional(request, "courseId");
            return string.IsNullOrEmpty(courseId) ? null : ExternalIdHelper.ParseExternalPackageId(courseId, configuration, ExternalIdHelper.Mode.Other);
        }
    }
}
