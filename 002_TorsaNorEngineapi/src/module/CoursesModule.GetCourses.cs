/*
 * Lists courses for a tenant over Nancy: it reads the tenant route value and the optional
 * configuration, since and more query values, builds an external configuration from configuration
 * and tenant, and returns the implementation's course result as JSON.
 */
using System.Dynamic;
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

        private dynamic GetCourses(dynamic parameters) {
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // A missing query value stays an empty string rather than null, and the same holds for
            // since and more.
            string configuration = "";if(Request.Query["configuration"].HasValue) {configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query["configuration"], "configuration");}
            string since = "";if(Request.Query["since"].HasValue) {since = NancyHelper.GetStringValueOrFirstValue(Request.Query["since"], "since");}
            string more = "";if(Request.Query["more"].HasValue) {more = NancyHelper.GetStringValueOrFirstValue(Request.Query["more"], "more");}
            ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // Argument order is configuration, then more, then since.
            return Response.AsJson(_implementation.getCourses(externalConfiguration, more, since));
        }
    }
}
