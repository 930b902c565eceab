/*
 * Handles a request to set a course's custom title by binding the body to a TitleSchema, reading
 * courseId and tenant from the route and configuration from the query, resolving them to an
 * external configuration and package id, and passing everything to the implementation.
 */
namespace TorsaNor.Engine.api.module
{
    using api.model;
    using Nancy;
    using Nancy.ModelBinding;
    using util;
    using implementation;

    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private definition.ICourses _implementation;

        private dynamic PutCustomCourseTitle(dynamic parameters)
        {
            TitleSchema body = this.Bind();
			string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
			string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                        
            // Stays empty when the query has no configuration value; the tenant is still used when
            // parsing.
            string configuration = "";
            if (Request.Query.configuration.HasValue){
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
    		}
    		
            var externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
			// The course id is resolved against the parsed configuration, so the configuration
			// must be parsed first.
			var externalPackageId = ExternalIdHelper.ParseExternalPackageId(courseId, externalConfiguration, ExternalIdHelper.Mode.Resource);

			this._implementation.putCourseTitle(externalConfiguration, externalPackageId, body);
			// Returns 204 with no body once putCourseTitle returns.
			return HttpStatusCode.NoContent;
        }
    }
}
