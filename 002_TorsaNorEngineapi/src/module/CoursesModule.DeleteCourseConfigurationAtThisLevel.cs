using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    /// <summary>
    /// This API allows you to find out details about and manage courses uploaded to the service.  
    /// </summary>
    /// <exclude />
    public partial class CoursesModule : NancyModule
    {
        // (declared once, in CoursesModule.cs) private definition.ICourses _implementation;

        #region Configuration methods



        /// <summary>
        /// This API method allows you to reset the specified course configuration.
        /// </summary>
        private object deleteCourseConfigurationAtThisLevel(dynamic parameters)
        {
            // Extract parameters

            string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
            string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            
		/*
        NOTE regarding version - version is not in the path for this endpoint. This looks like a bug, but we can't change it because changing it would break current customers.
		*/
		long version = -1;
        // version stays -1 when the query string carries no version; it is read from the query,
        // not the route, so callers must pass it as ?version=.
        if (Request.Query.version.HasValue) {
           version = Request.Query.version;
        }

		// An absent configuration query value stays an empty string and is still passed to the
		// parser together with the tenant.
		string configuration = "";
		if (Request.Query.configuration.HasValue) {
           configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
        }

        ScormContentPlayer.Logic.ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
        // The package id is resolved against the configuration parsed just above, so the
        // configuration must be parsed first.
        ScormContentPlayer.Logic.ExternalPackageId externalCoursePackageId = ExternalIdHelper.ParseExternalPackageId(courseId, externalConfiguration, ExternalIdHelper.Mode.Resource);


            _implementation.deleteCourseConfigurationAtThisLevel(externalConfiguration, externalCoursePackageId, settingId, version);
            // Success carries no body, so the reply is 204 rather than 200.
            return HttpStatusCode.NoContent;
        }
        #endregion

    }
}
