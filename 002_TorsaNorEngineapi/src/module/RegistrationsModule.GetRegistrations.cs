using Nancy;
using NodaTime;
using Sharpility.Base;
using Sharpility.Extensions;
using Sharpility.Util;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.implementation;

namespace TorsaNor.Engine.api.module
{
    /// <summary>
    /// NancyFX module.  Part of the API that exposes registration endpoints.
    /// </summary>
    public partial class RegistrationsModule : NancyModule
    {
        /// <summary>
        /// NancyFX module. Implements the dispatch method for GET requests to REST /registrations endpoint.
        /// </summary>
        /// <param name="parameters"> The dynamic Nancy parameters.</param>
        /// <returns> The JSON response with the list of registrations.</returns>
        private dynamic GetRegistrations(dynamic parameters) {
           string tenantName = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Each optional query value falls back to an empty string when absent, so the
            // implementation always gets a non-null string to test for "no filter".
            string courseId = Request.Query.courseId.HasValue ? NancyHelper.GetStringValueOrFirstValue(Request.Query.courseId, "courseId") : "";
            string learnerId = Request.Query.learnerId.HasValue ? NancyHelper.GetStringValueOrFirstValue(Request.Query.learnerId, "learnerId") : "";
            string configuration = Request.Query.configuration.HasValue ? NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration") : "";
            string since = Request.Query.since.HasValue ? NancyHelper.GetStringValueOrFirstValue(Request.Query.since, "since") : "";
            string before = Request.Query.before.HasValue ? NancyHelper.GetStringValueOrFirstValue(Request.Query.before, "before") : "";
            string more = Request.Query.more.HasValue ? NancyHelper.GetStringValueOrFirstValue(Request.Query.more, "more") : "";
            // The tenant is parsed into the configuration before the course id, because the course
            // id parse takes the parsed configuration as input.
            ExternalConfiguration configParsed = ExternalIdHelper.ParseExternalConfiguration(configuration, tenantName);
            ExternalPackageId packageParsed = ExternalIdHelper.ParseExternalPackageId(courseId, configParsed, ExternalIdHelper.Mode.Other);
            // Arguments go positionally in the order before, configuration, package, learner,
            // more, since, which differs from the read order above; swapping two strings would
            // compile silently.
            return Response.AsJson<RegistrationListSchema>(_implementation.getRegistrations(before, configParsed, packageParsed, learnerId, more, since), HttpStatusCode.OK);

        }
    }
}
