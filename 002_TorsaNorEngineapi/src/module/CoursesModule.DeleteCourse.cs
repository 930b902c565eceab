/*
 * Deletes a course: it reads courseId and tenant from the route and optional configuration and
 * version values from the query string, builds external configuration and package id objects from
 * them, and passes these to the shared implementation's deleteCourse, then answers 204 No Content.
 */
using System;
using Nancy;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module {
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private ICourses _implementation;

        private object DeleteCourse(dynamic parameters)
        {
            String courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            String tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // The configuration name stays empty when the query has no configuration value.
            String configurationName = "";
            if (Request.Query.configuration.HasValue){
                configurationName = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }
            
            // -1 is the version passed on when the query gives none.
            long version = -1;
            if (Request.Query.version.HasValue){
                version = (long)Request.Query.version;
            }

            //we have information, populate request object to pass using the implementation
            ExternalConfiguration extConfig = ExternalIdHelper.ParseExternalConfiguration(configurationName, tenant);
            // The package id is parsed against the configuration built just above from
            // configuration name and tenant, so that configuration must be parsed first.
            ExternalPackageId extId = ExternalIdHelper.ParseExternalPackageId(courseId, extConfig,
                                                                              ExternalIdHelper.Mode.Resource);


            //Pass to the impl
            _implementation.deleteCourse(extConfig, extId, version);

            //Return empty response
            return HttpStatusCode.NoContent;
        }
    }
}
