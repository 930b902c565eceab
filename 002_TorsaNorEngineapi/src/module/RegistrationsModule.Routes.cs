/*
 * All setup happens in the constructor, in a set order: the base path, then the implementation,
 * then the authentication hook, then the routes. Each handler receives Nancy's capture bag of
 * tenant, registrationId and settingId unchanged and does its own reading of those values.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    /// <summary>
    /// The constructor the other pieces of this module lack: the v1 base path, the v1 authentication
    /// filter (ApplyAuthFilter), the implementation, and a route for each registration handler under
    /// /{tenant}/registrations.
    /// </summary>
    public partial class RegistrationsModule : NancyModule
    {
        /// <summary>
        /// The base path is a prefix on every route registered below, so a route's full URL is
        /// ApiRoot, then v1, then its own pattern.
        /// </summary>
        public RegistrationsModule() : base(NancyHelper.ApiRoot + "v1")
        {
            // _implementation is assigned before any route is registered, so handlers never see it
            // unset.
            _implementation = new RegistrationsImplementation();

            // In Nancy's pipeline a Before hook runs ahead of the matched route; if
            // ApplyAuthFilter returns a response, that response is sent and the route handler is
            // skipped.
            Before += ctx => ApplyAuthFilter(ctx);

            Post["/{tenant}/registrations"] = parameters => PostRegistrations(parameters);
            Get["/{tenant}/registrations"] = parameters => GetRegistrations(parameters);
            // A GET for registrations/count would also fit the {registrationId} pattern below;
            // Nancy scores a literal segment above a capture, so count is not taken as a
            // registration id.
            Get["/{tenant}/registrations/count"] = parameters => getRegistrationsCount(parameters);
            Get["/{tenant}/registrations/{registrationId}"] = parameters => GetRegistration(parameters);
            Delete["/{tenant}/registrations/{registrationId}"] = parameters => DeleteRegistration(parameters);
            Post["/{tenant}/registrations/{registrationId}/instances"] = parameters => PostRegistrationInstances(parameters);
            Get["/{tenant}/registrations/{registrationId}/instances"] = parameters => GetRegistrationInstances(parameters);
            Get["/{tenant}/registrations/{registrationId}/lastInstance"] = parameters => GetRegistrationLastInstance(parameters);
            Get["/{tenant}/registrations/{registrationId}/progress"] = parameters => GetRegistrationProgress(parameters);
            // The progress/detail path is one segment longer than progress, so the two GET routes
            // never compete.
            Get["/{tenant}/registrations/{registrationId}/progress/detail"] = parameters => GetRegistrationProgressDetail(parameters);
            Delete["/{tenant}/registrations/{registrationId}/progress"] = parameters => DeleteRegistrationProgress(parameters);
            Get["/{tenant}/registrations/{registrationId}/launchHistory"] = parameters => GetRegistrationLaunchHistory(parameters);
            Get["/{tenant}/registrations/{registrationId}/launchLink"] = parameters => getLaunchLink(parameters);
            Delete["/{tenant}/registrations/{registrationId}/globalData"] = parameters => DeleteRegistrationGlobalData(parameters);
            Get["/{tenant}/registrations/{registrationId}/xapi/registrationId"] = parameters => GetRegistrationXapiRegistrationIdHandler(parameters);
            Get["/{tenant}/registrations/{registrationId}/configuration"] = parameters => GetRegistrationConfiguration(parameters);
            Post["/{tenant}/registrations/{registrationId}/configuration"] = parameters => PostRegistrationConfiguration(parameters);
            // The GET and PUT on configuration/{settingId} share a path and differ only by verb,
            // each going to its own handler.
            Get["/{tenant}/registrations/{registrationId}/configuration/{settingId}"] = parameters => get_registrationConfiguration(parameters);
            Put["/{tenant}/registrations/{registrationId}/configuration/{settingId}"] = parameters => PutRegistrationConfiguration(parameters);
            Get["/{tenant}/registrations/{registrationId}/configuration/{settingId}/atThisLevel"] = parameters => GetRegistrationConfigurationAtThisLevel(parameters);
            Delete["/{tenant}/registrations/{registrationId}/configuration/{settingId}/atThisLevel"] = parameters => DeleteRegistrationConfiguration(parameters);
        }
    }
}
