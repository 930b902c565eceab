/*
 * Handles a Nancy request for one registration's instances. It reads the registration id and
 * tenant from the route parameters, and the optional configuration, since, before and more values
 * from the query string. The tenant and configuration become an external configuration that scopes
 * the registration id. The implementation's result is returned as a JSON registration list with
 * status 200.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        private object GetRegistrationInstances(object parameters)
        {
            string parsedRegistrationId =
                (string)NancyHelper.GetStringValueOrFirstValue(((dynamic)parameters).registrationId,
                    "registrationId");
            string parsedTenant =
                (string)NancyHelper.GetStringValueOrFirstValue(((dynamic)parameters).tenant, "tenant");

            // Each optional query value stays the empty string when its query key is absent, so no
            // later step gets an unset string.
            string tempConfig = "";
            if (Request.Query.configuration.HasValue)
                tempConfig =
                    (string)NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");

            string tempSince = "";
            if (Request.Query.since.HasValue)
                tempSince =
                    (string)NancyHelper.GetStringValueOrFirstValue(Request.Query.since, "since");

            string tempBefore = "";
            if (Request.Query.before.HasValue)
                tempBefore =
                    (string)NancyHelper.GetStringValueOrFirstValue(Request.Query.before, "before");

            string tempMore = "";
            if (Request.Query.more.HasValue)
                tempMore =
                    (string)NancyHelper.GetStringValueOrFirstValue(Request.Query.more, "more");

            // The configuration is parsed first because the registration id is parsed against it
            // in Resource mode.
            ExternalConfiguration configuration = ExternalIdHelper.ParseExternalConfiguration(tempConfig, parsedTenant);
            ExternalRegistrationId registrationId = ExternalIdHelper.ParseExternalRegistrationId(parsedRegistrationId,
                configuration, ExternalIdHelper.Mode.Resource);

            // The implementation takes its arguments in a different order from how they are read:
            // before, configuration, more, registration id, since.
            return Response.AsJson<RegistrationListSchema>(_implementation.getRegistrationInstances(tempBefore, configuration, tempMore,
                registrationId, tempSince), HttpStatusCode.OK);
        }
    }
}
