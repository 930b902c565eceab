#region

using System;
using NancyI = Nancy.IO;

using Nancy;
using Nancy.Routing;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

#endregion

namespace TorsaNor.Engine.api.module
{
    /// <summary>
    ///     Nancy module for the Registrations resource.
    /// </summary>
    public partial class RegistrationsModule : NancyModule
    {
        /// <summary>
        /// Implementation that produces the identifier returned as JSON by this handler.
        /// </summary>
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        // <summary>
        //     GET method handler for URL pattern ^/registrations/(?<registrationId>.*?)/xapi/registrationId$
        //     Gets the identifier to use for Registration-related endpoints in the xAPI Learner Interface <code>getRegistrationUuid()</code>.
        // 
        //     This GET method implementation maps to the following in the xAPI Learner Interface:
        //         * GET /registrations/{registrationId}/xapi/registrationId - registrations.getRegistrationUuid
        // 
        //     Returns
        //     -------
        //     IdSchema: Identifier to use for registration requests in the xAPI endpoints.
        //     Code: 200
        // </summary>
        private Object GetRegistrationXapiRegistrationIdHandler(dynamic parameters) {
            string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // -1 is passed on when no instance query parameter is given, so the implementation
            // receives a sentinel instead of a nullable value.
            long instance = -1;
            if (Request.Query.instance.HasValue)
            {
                // The instance query value is assigned straight to a long through Nancy's dynamic
                // conversion; a non-numeric value fails here rather than being ignored.
                instance = Request.Query.instance;
            }

            // An absent configuration query parameter becomes an empty string, not null, before it
            // is parsed together with the tenant.
            string configuration = "";
            if (Request.Query.configuration.HasValue)
            {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            // The configuration must be parsed first because parsing the registration id depends
            // on it; Resource mode is used since the id comes from the URL path.
            var externalConfig = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            ExternalRegistrationId id = ExternalIdHelper.ParseExternalRegistrationId(registrationId, externalConfig,
                                                        ExternalIdHelper.Mode.Resource);

            
            return Response.AsJson(
                _implementation.getRegistrationXapiRegistrationId(externalConfig, instance, id)
                
            );
        }

    }
}
