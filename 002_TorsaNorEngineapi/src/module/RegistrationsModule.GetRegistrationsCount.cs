using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module {

    /// <summary>
    /// Nancy module for Registration endpoints
    /// </summary>
    public partial class RegistrationsModule : NancyModule {
        /// <summary>
        /// Supplies the count; only read by this method, never assigned here.
        /// </summary>
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        ///<summary>
        ///Get the amount of Registrations in the system based on the given filter criteria.
        ///If no configuration or course filters are passed, all Registration results in the system will be returned.
        /// 
        /// If a course filter is passed then only Registration results for that course will be returned.
        /// 
        /// If a configuration filter is passed (with no course filter) then all Registration results in the configuration will be returned
        /// 
        /// Filters can be specified on query string parameters
        ///         [courseId:string]
        ///         [configuration:string]
        /// </summary>
        /// <param name="parameters">Nancy dynamic route parameters</param>
        private dynamic getRegistrationsCount(dynamic parameters) {
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // Defaults to empty so that, when no courseId is in the query string, the parser still
            // receives a string and no course filter applies.
            string courseId = "";
            if (Request.Query.courseId.HasValue) {
                courseId = NancyHelper.GetStringValueOrFirstValue(Request.Query.courseId, "courseId");
            }

            string externalConfiguration = "";
            if (Request.Query.configuration.HasValue) {
                externalConfiguration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            // The configuration is parsed before the course id because the course id is resolved
            // against it; an absent configuration query parameter reaches the parser as an empty
            // string, not null.
            ExternalConfiguration configuration =
                ExternalIdHelper.ParseExternalConfiguration(externalConfiguration, tenant);
            ExternalPackageId courseIdUsed = ExternalIdHelper.ParseExternalPackageId(courseId, configuration, ExternalIdHelper.Mode.Other);

            // The count is always returned with status OK; filters that match nothing still
            // produce a normal response.
            return Response.AsJson(
                _implementation.getRegistrationsCount(
                    configuration, courseIdUsed
                ),
                HttpStatusCode.OK
            );
        }
    }
}
