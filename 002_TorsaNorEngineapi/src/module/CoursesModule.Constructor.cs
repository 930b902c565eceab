/*
 * Sets up an HTTP API module mounted under the API root plus "v1". An authentication hook is
 * attached before any route can run. Two GET routes follow, each taking a tenant and an optional
 * "configuration" query value and turning them into an external configuration. One route passes
 * that configuration and an import job id to the implementation, and the other also parses the
 * course id before asking for the course's last version. More routes are then added by
 * RegisterHandlerRoutes.
 */
using Nancy;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module {
    public partial class CoursesModule : NancyModule {
        /// <summary>
        /// A single implementation instance is created per module instance and serves both routes.
        /// </summary>
        // (declared once, in CoursesModule.cs) private TorsaNor.Engine.api.definition.ICourses _implementation;
        public CoursesModule() : base(NancyHelper.ApiRoot + "v1") {
            _implementation = new TorsaNor.Engine.api.implementation.CoursesImplementation();

            // Nancy runs this Before hook ahead of every route in the module and skips the route
            // if the hook returns a response.
            Before += ctx => Authentication.AuthFilter(this, ctx);

            Get["/{tenant}/courses/importJobs/{importJobId}"] = parameters => {
                string importJobId = NancyHelper.GetStringValueOrFirstValue(parameters.importJobId, "importJobId");
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

                // The configuration query value is optional, so an empty string is parsed together
                // with the tenant when it is absent.
                string externalConfigurationString = "";
                if(Request.Query.configuration.HasValue) {
                    externalConfigurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }

                TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration externalConfiguration = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(externalConfigurationString, tenant);

                return Response.AsJson(_implementation.getCoursesImportJobs(externalConfiguration, importJobId)).WithStatusCode(HttpStatusCode.OK);
            };

            Get["/{tenant}/courses/{courseId}"] = parameters => {
                string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

                string externalConfigurationString = "";
                if(Request.Query.configuration.HasValue) {
                    externalConfigurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }

                TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration externalConfiguration = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(externalConfigurationString, tenant);
                // The course id is parsed in Resource mode and needs the configuration parsed
                // above, so the order of these two lines matters.
                TorsaNor.ScormContentPlayer.Logic.ExternalPackageId externalId = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalPackageId(courseId, externalConfiguration, TorsaNor.Engine.api.implementation.ExternalIdHelper.Mode.Resource);

                // The handler itself always answers with status 200 and the result serialized as
                // JSON.
                return Response.AsJson(_implementation.getCourseLastVersion(externalConfiguration, externalId)).WithStatusCode(HttpStatusCode.OK);
            };

            // Adds the module's other routes after these two.
            RegisterHandlerRoutes();
        }
    }
}
