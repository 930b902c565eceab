/*
 * Builds a launch link for one registration and returns it as JSON. Route values give the
 * registration id and tenant, and optional query-string values override fixed defaults. The raw
 * values are then resolved through ExternalIdHelper before the implementation call.
 */
using Nancy;

using NodaTime;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;


namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        /// <summary>
        /// Route values come from parameters, while the optional settings come from Request.Query.
        /// Each optional setting keeps its default unless its query key is present.
        /// </summary>
        private object getLaunchLink(dynamic parameters)
        {
            string registrationIdString = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Without a tracking query value, the link is requested with tracking on.
            var tracking = true;
            if (Request.Query.tracking.HasValue) {
                tracking = Request.Query.tracking;
            }
            var configuration = "";
            if (Request.Query.configuration.HasValue) {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }
            // An absent expiry stays 0 and is passed through unchanged. The shown code does not
            // reinterpret it.
            long registrationExpiry = 0;
            if (Request.Query.expiry.HasValue)
            {
                registrationExpiry = Request.Query.expiry;
            }
            var forceReview = false;
            if (Request.Query.forceReview.HasValue) {
                forceReview = Request.Query.forceReview;
            }
            var startResource = "";
            if(Request.Query.startSco.HasValue) {
                startResource = NancyHelper.GetStringValueOrFirstValue(Request.Query.startSco, "startSco");
            }
            var redirectOnExitUrl = "";
            if (Request.Query.redirectOnExitUrl.HasValue) {
                redirectOnExitUrl = NancyHelper.GetStringValueOrFirstValue(Request.Query.redirectOnExitUrl, "redirectOnExitUrl");
            }

            // This must run before the registration id is parsed, because that parse takes the
            // external configuration built here from the configuration string and tenant.
            var externalConfiguration    = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            var registrationId = ExternalIdHelper.ParseExternalRegistrationId(registrationIdString, externalConfiguration, ExternalIdHelper.Mode.Resource);
            // The implementation's result is serialized as LaunchLinkSchema with status 200. The
            // arguments follow its parameter order, not the order they were read in.
            return Response.AsJson<LaunchLinkSchema>(_implementation.getRegistrationLaunchLink(
                                       externalConfiguration,
                                       registrationExpiry,
                                       forceReview,
                                       redirectOnExitUrl,
                                       registrationId,
                                       startResource,
                                       tracking),
                                   HttpStatusCode.OK);
        }
    }
}
