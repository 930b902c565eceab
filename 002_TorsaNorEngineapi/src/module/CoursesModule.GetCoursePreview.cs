/*
 * Handles a course preview request. It reads the course id and tenant from the route and optional
 * settings from the query string. It then resolves them into an external configuration and package
 * id, and returns the implementation's preview result as JSON with status 200.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;
using Metrics;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        
        /// <summary>
        /// Query parameters that are absent keep their defaults: empty strings, expiry 0,
        /// forceReview false and version -1.
        /// </summary>
        private dynamic GetCoursePreview(dynamic parameters)
        {
                string courseId = NancyHelper.GetStringValueOrFirstValue(parameters.courseId, "courseId");
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                
                var configuration = "";
                if (Request.Query.configuration.HasValue)
                {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                long expiry = 0;
                if (Request.Query.expiry.HasValue)
                {
                    // The dynamic query value is turned into a long through its implicit
                    // conversion, as are forceReview and version below.
                    expiry = Request.Query.expiry;
                }
                var forceReview = false;
                if (Request.Query.forceReview.HasValue)
                {
                    forceReview = Request.Query.forceReview;
                }
                var startSco = "";
                if (Request.Query.startSco.HasValue)
                {
                    startSco = NancyHelper.GetStringValueOrFirstValue(Request.Query.startSco, "startSco");
                }
                var redirectOnExitUrl = "";
                if(Request.Query.redirectOnExitUrl.HasValue)
                {
                    redirectOnExitUrl = NancyHelper.GetStringValueOrFirstValue(Request.Query.redirectOnExitUrl, "redirectOnExitUrl");
                }

                long version = -1;
                if (Request.Query.version.HasValue)
                {
                    version = Request.Query.version;
                }

                // The configuration is parsed first because the package id is resolved against it,
                // in resource mode.
                var externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);

                var externalPackageId = ExternalIdHelper.ParseExternalPackageId(
                    courseId, externalConfiguration, ExternalIdHelper.Mode.Resource);

                // The status is always OK here, and nothing in this method catches errors from the
                // parsing or implementation calls.
                return Response.AsJson(_implementation.getCoursePreview(externalConfiguration,
                    externalPackageId, expiry, forceReview, redirectOnExitUrl, startSco, version), HttpStatusCode.OK);
        }

    }
}
