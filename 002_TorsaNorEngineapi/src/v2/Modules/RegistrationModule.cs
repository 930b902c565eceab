/*
 * Exposes registration operations as HTTP routes on a Nancy module rooted at NancyHelper.ApiRoot +
 * "v2/", handing each request to one RegistrationService instance. Every route with scopes follows
 * the same order: build operation metadata through Operation, read its path, query or body values,
 * then hand a deferred service call to Run. Operation, PathValue, Flag and both Run overloads
 * forward to ModuleOperations with this module. The LTI outcomes route instead builds its metadata
 * by hand and calls ApiCallHooks itself. The static constructor stores every scope name the routes
 * use through SetupScopes, once per type initialisation.
 */
using Nancy;
using NodaTime;
using Nancy.Responses;
using Nancy.ModelBinding;
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;

namespace TorsaNor.Engine.api.v2.Modules
{
    /// <summary>
    /// Sealed, so routes are added by editing this constructor rather than by subclassing.
    /// </summary>
    public sealed class RegistrationModule : NancyModule
    {
        /// <summary>
        /// The test reads this type's own namespace-qualified name lower-cased, so a copy of the
        /// class compiled under any namespace with a "plugins" segment, in any letter case, skips
        /// SetupScopes.
        /// </summary>
        static RegistrationModule()
        {
            //This static constructor will only be hit once per siteroot.  Thus plugins with Modules that are derived from
            //core modules live in a subfolder, e.g. bin/plugins/v2/Module.cs.  They iterate static ctors of all assemblies
            //in plugins and inevitably causes
            //the core static ctors to be kicked off.  We need to ignore the ones in the subfolder, since all the real ones
            //exist in the api.dll.
            if (!typeof(RegistrationModule).FullName.ToLowerInvariant().Contains(".plugins."))
            {
                // Stores the same scope strings that the routes below pass to Operation.
                SetupScopes();
            }
        }
        
        /// <summary>
        /// One route per RegistrationService operation, relative to NancyHelper.ApiRoot + "v2/". Each
        /// route records its operation, runs ApiCallHooks.Before with the scopes SetupScopes stored,
        /// calls the service for the engineTenantName header's tenant, then ApiCallHooks.After; an
        /// operation without a result answers 204.
        /// </summary>
        public RegistrationModule() : base(NancyHelper.ApiRoot + "v2/")
        {
            // Built each time the module is constructed and captured by every route lambda below,
            // so all routes of one module instance share this service object.
            RegistrationService service = new RegistrationServiceImplementation();

            // Besides the registration id from the path, this route reads a
            // LaunchLinkRequestSchema from the request and records it on the metadata before
            // calling the service.
            Post["/registrations/{registrationId}/launchLink"] = route =>
            {
                // The route argument is dynamic, and C# refuses a lambda as an argument to a
                // dynamically dispatched call, so the route is retyped as object; the calls to
                // Operation, PathValue, Flag and Run are then bound at compile time.
                object parameters = route;
                // The trailing strings are this operation's scopes, passed in the order given;
                // each also appears in SetupScopes.
                var apicall = Operation(parameters, "BuildRegistrationLaunchLink", "/registrations/{registrationId}/launchLink", "Post", "read", "read:registration");
                // Binding happens after Operation, so the metadata already exists when the bound
                // object is checked and recorded.
                var launchLinkRequest = this.Bind<LaunchLinkRequestSchema>();
                // The message names both the parameter and the operation so a failure points back
                // to this route.
                Preconditions.IsNotNull(launchLinkRequest, "Required parameter: 'launchLinkRequest' is missing at 'BuildRegistrationLaunchLink'");
                apicall.AddParameter("launchLinkRequest", launchLinkRequest);
                // The lambda returns a value, so overload resolution prefers the Func<T> Run over
                // the Action one; the service call is deferred and Run decides when it executes.
                return Run(parameters, apicall, () => service.BuildRegistrationLaunchLink(apicall.ExternalConfig, apicall.RegistrationId, launchLinkRequest));
            };

            Post["/registrations/{registrationId}/instances"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "CreateNewRegistrationInstance", "/registrations/{registrationId}/instances", "Post", "write", "write:registration");
                // No body or query values; the registration id read by Operation is the only input
                // besides the external configuration.
                return Run(parameters, apicall, () => service.CreateNewRegistrationInstance(apicall.ExternalConfig, apicall.RegistrationId));
            };

            Post["/registrations"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "CreateRegistration", "/registrations", "Post", "write", "write:registration");
                // Read as int? from the query string, so the type lets an absent courseVersion
                // reach the service as null.
                var courseVersion = Parameters.ValueOf<int?>(parameters, Context.Request, "courseVersion", ParameterType.Query);
                var registration = this.Bind<CreateRegistrationSchema>();
                Preconditions.IsNotNull(registration, "Required parameter: 'registration' is missing at 'CreateRegistration'");
                apicall.AddParameter("registration", registration);
                // The path has no {registrationId}, so Operation reads no id here; these two calls
                // record the ids from the bound body instead.
                apicall.AddParameter("registrationId", registration.RegistrationId);
                apicall.AddParameter("courseId", registration.CourseId);
                // The service gets the whole bound registration, not apicall.RegistrationId.
                return Run(parameters, apicall, () => service.CreateRegistration(apicall.ExternalConfig, registration, courseVersion));
            };

            Post["/registrations/withLaunchLink"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "CreateRegistrationWithLaunchLink", "/registrations/withLaunchLink", "Post", "write", "write:registration");
                // Same optional courseVersion query value as the plain create route.
                var courseVersion = Parameters.ValueOf<int?>(parameters, Context.Request, "courseVersion", ParameterType.Query);
                var createRequest = this.Bind<CreateRegistrationWithLaunchLinkSchema>();
                Preconditions.IsNotNull(createRequest, "Required parameter: 'createRequest' is missing at 'CreateRegistrationWithLaunchLink'");
                // The two AddParameter calls below read fields of Registration, so the nested
                // object is checked as well as the outer request.
                Preconditions.IsNotNull(createRequest.Registration, "Required parameter: 'registration' is missing at 'CreateRegistrationWithLaunchLink'");
                apicall.AddParameter("createRequest", createRequest);
                apicall.AddParameter("registrationId", createRequest.Registration.RegistrationId);
                apicall.AddParameter("courseId", createRequest.Registration.CourseId);
                return Run(parameters, apicall, () => service.CreateRegistrationWithLaunchLink(apicall.ExternalConfig, createRequest, courseVersion));
            };

            Delete["/registrations/{registrationId}"] = route =>
            {
                object parameters = route;
                // Delete routes pass "delete:registration" first and "delete" second; SetupScopes
                // stores them in that same order.
                var apicall = Operation(parameters, "DeleteRegistration", "/registrations/{registrationId}", "Delete", "delete:registration", "delete");
                return Run(parameters, apicall, () => service.DeleteRegistration(apicall.ExternalConfig, apicall.RegistrationId));
            };

            Delete["/registrations/{registrationId}/configuration/{settingId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteRegistrationConfigurationSetting", "/registrations/{registrationId}/configuration/{settingId}", "Delete", "write", "write:registration");
                // settingId is a string path segment; the operation name is passed along for
                // PathValue's use.
                var settingId = PathValue<string>(parameters, apicall, "settingId", "DeleteRegistrationConfigurationSetting");
                return Run(parameters, apicall, () => service.DeleteRegistrationConfigurationSetting(apicall.ExternalConfig, apicall.RegistrationId, settingId));
            };

            Delete["/registrations/{registrationId}/globalData"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteRegistrationGlobalData", "/registrations/{registrationId}/globalData", "Delete", "delete:registration", "delete");
                return Run(parameters, apicall, () => service.DeleteRegistrationGlobalData(apicall.ExternalConfig, apicall.RegistrationId));
            };

            Delete["/registrations/{registrationId}/instances/{instanceId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteRegistrationInstance", "/registrations/{registrationId}/instances/{instanceId}", "Delete", "delete:registration", "delete");
                // instanceId is read as int?, so PathValue is asked to convert the path segment to
                // a number.
                var instanceId = PathValue<int?>(parameters, apicall, "instanceId", "DeleteRegistrationInstance");
                return Run(parameters, apicall, () => service.DeleteRegistrationInstance(apicall.ExternalConfig, apicall.RegistrationId, instanceId));
            };

            Delete["/registrations/{registrationId}/instances/{instanceId}/configuration/{settingId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteRegistrationInstanceConfigurationSetting", "/registrations/{registrationId}/instances/{instanceId}/configuration/{settingId}", "Delete", "write", "write:registration");
                // Both path values are read after Operation has handled the registration id, in
                // instance then setting order.
                var instanceId = PathValue<int?>(parameters, apicall, "instanceId", "DeleteRegistrationInstanceConfigurationSetting");
                var settingId = PathValue<string>(parameters, apicall, "settingId", "DeleteRegistrationInstanceConfigurationSetting");
                return Run(parameters, apicall, () => service.DeleteRegistrationInstanceConfigurationSetting(apicall.ExternalConfig, apicall.RegistrationId, instanceId, settingId));
            };

            Delete["/registrations/{registrationId}/progress"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteRegistrationProgress", "/registrations/{registrationId}/progress", "Delete", "delete:registration", "delete");
                return Run(parameters, apicall, () => service.DeleteRegistrationProgress(apicall.ExternalConfig, apicall.RegistrationId));
            };

            // Answers 204 when the registration exists (a HEAD request is served by this route too).
            Get["/registrations/{registrationId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistration", "/registrations/{registrationId}", "Get", "read", "read:registration");
                return Run(parameters, apicall, () => service.GetRegistration(apicall.ExternalConfig, apicall.RegistrationId));
            };

            Get["/registrations/{registrationId}/configuration"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationConfiguration", "/registrations/{registrationId}/configuration", "Get", "read", "read:registration");
                // Four independent bool? flags passed by position; their order must match the
                // service method's parameters, since swapping two names here would silently swap
                // their meanings.
                return Run(parameters, apicall, () => service.GetRegistrationConfiguration(apicall.ExternalConfig, apicall.RegistrationId,
                    Flag(parameters, "includeMetadata"), Flag(parameters, "includeHiddenSettings"), Flag(parameters, "includeSecretSettings"), Flag(parameters, "processReplacementTokens")));
            };

            Get["/registrations/{registrationId}/instances/{instanceId}/configuration"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationInstanceConfiguration", "/registrations/{registrationId}/instances/{instanceId}/configuration", "Get", "read", "read:registration");
                // The instance variant takes the same four flags in the same order, after
                // instanceId.
                var instanceId = PathValue<int?>(parameters, apicall, "instanceId", "GetRegistrationInstanceConfiguration");
                return Run(parameters, apicall, () => service.GetRegistrationInstanceConfiguration(apicall.ExternalConfig, apicall.RegistrationId, instanceId,
                    Flag(parameters, "includeMetadata"), Flag(parameters, "includeHiddenSettings"), Flag(parameters, "includeSecretSettings"), Flag(parameters, "processReplacementTokens")));
            };

            Get["/registrations/{registrationId}/instances/{instanceId}/launchHistory"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationInstanceLaunchHistory", "/registrations/{registrationId}/instances/{instanceId}/launchHistory", "Get", "read", "read:registration");
                var instanceId = PathValue<int?>(parameters, apicall, "instanceId", "GetRegistrationInstanceLaunchHistory");
                // Read straight through Parameters.ValueOf<bool?> rather than Flag, though both
                // yield bool?.
                var includeHistoryLog = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeHistoryLog", ParameterType.Query);
                return Run(parameters, apicall, () => service.GetRegistrationInstanceLaunchHistory(apicall.ExternalConfig, apicall.RegistrationId, instanceId, includeHistoryLog));
            };

            Get["/registrations/{registrationId}/instances/{instanceId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationInstanceProgress", "/registrations/{registrationId}/instances/{instanceId}", "Get", "read", "read:registration");
                var instanceId = PathValue<int?>(parameters, apicall, "instanceId", "GetRegistrationInstanceProgress");
                // Progress flags differ from the configuration flags: child results, interactions
                // and objectives, runtime, and createXapiRegistrationIdIfAbsent.
                return Run(parameters, apicall, () => service.GetRegistrationInstanceProgress(apicall.ExternalConfig, apicall.RegistrationId, instanceId,
                    Flag(parameters, "includeChildResults"), Flag(parameters, "includeInteractionsAndObjectives"), Flag(parameters, "includeRuntime"), Flag(parameters, "createXapiRegistrationIdIfAbsent")));
            };

            Get["/registrations/{registrationId}/instances/{instanceId}/xAPIStatements"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationInstanceStatements", "/registrations/{registrationId}/instances/{instanceId}/xAPIStatements", "Get", "read", "read:registration");
                var instanceId = PathValue<int?>(parameters, apicall, "instanceId", "GetRegistrationInstanceStatements");
                // since and until are parsed as nullable NodaTime ZonedDateTime values and "more"
                // passes through as a raw string, all from the query string.
                return Run(parameters, apicall, () => service.GetRegistrationInstanceStatements(apicall.ExternalConfig, apicall.RegistrationId, instanceId,
                    Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query),
                    Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query),
                    Parameters.ValueOf<string>(parameters, Context.Request, "more", ParameterType.Query)));
            };

            Get["/registrations/{registrationId}/instances"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationInstances", "/registrations/{registrationId}/instances", "Get", "read", "read:registration");
                // Same since, until and more values as the statements routes, followed by three of
                // the progress flags without createXapiRegistrationIdIfAbsent.
                return Run(parameters, apicall, () => service.GetRegistrationInstances(apicall.ExternalConfig, apicall.RegistrationId,
                    Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query),
                    Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query),
                    Parameters.ValueOf<string>(parameters, Context.Request, "more", ParameterType.Query),
                    Flag(parameters, "includeChildResults"), Flag(parameters, "includeInteractionsAndObjectives"), Flag(parameters, "includeRuntime")));
            };

            Get["/registrations/{registrationId}/launchHistory"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationLaunchHistory", "/registrations/{registrationId}/launchHistory", "Get", "read", "read:registration");
                // Same optional history-log switch as the instance launch-history route, without
                // an instance id.
                var includeHistoryLog = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeHistoryLog", ParameterType.Query);
                return Run(parameters, apicall, () => service.GetRegistrationLaunchHistory(apicall.ExternalConfig, apicall.RegistrationId, includeHistoryLog));
            };

            Get["/registrations/{registrationId}/progress"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationProgress", "/registrations/{registrationId}/progress", "Get", "read", "read:registration");
                // Identical flag list and order to the instance progress route.
                return Run(parameters, apicall, () => service.GetRegistrationProgress(apicall.ExternalConfig, apicall.RegistrationId,
                    Flag(parameters, "includeChildResults"), Flag(parameters, "includeInteractionsAndObjectives"), Flag(parameters, "includeRuntime"), Flag(parameters, "createXapiRegistrationIdIfAbsent")));
            };

            Get["/registrations/{registrationId}/xAPIStatements"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrationStatements", "/registrations/{registrationId}/xAPIStatements", "Get", "read", "read:registration");
                // Same since, until and more query values as the instance statements route,
                // without an instance id.
                return Run(parameters, apicall, () => service.GetRegistrationStatements(apicall.ExternalConfig, apicall.RegistrationId,
                    Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query),
                    Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query),
                    Parameters.ValueOf<string>(parameters, Context.Request, "more", ParameterType.Query)));
            };

            Get["/registrations"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetRegistrations", "/registrations", "Get", "read", "read:registration");
                // The path has no registration id, so courseId is the one value recorded on the
                // metadata; learnerId and the rest go only to the service.
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Query);
                apicall.AddParameter("courseId", courseId);
                return Run(parameters, apicall, () => service.GetRegistrations(apicall.ExternalConfig, courseId,
                    Parameters.ValueOf<string>(parameters, Context.Request, "learnerId", ParameterType.Query),
                    Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query),
                    Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query),
                    Parameters.ValueOf<string>(parameters, Context.Request, "more", ParameterType.Query),
                    Flag(parameters, "includeChildResults"), Flag(parameters, "includeInteractionsAndObjectives"), Flag(parameters, "includeRuntime")));
            };

            // The LTI 1.1 tool posts its outcomes message (XML) here; the answer is XML too. ApiCallHooks
            // lets this operation through without a credential.
            Post["/registrations/ltiBasicOutcomes"] = route =>
            {
                object parameters = route;
                // Built directly instead of through Operation, so it carries no scopes and no
                // registration id lookup.
                var apicall = new OperationMetaData("LtiBasicOutcomes", "/registrations/ltiBasicOutcomes", "Post");
                // The only auth method registered is UNAUTHENTICATED with an empty scope list.
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                // The whole body is read as text before the hooks run, because the service takes
                // the raw message rather than a bound model.
                var outcomesRequest = new System.IO.StreamReader(Request.Body).ReadToEnd();
                Preconditions.IsNotNull(outcomesRequest, "Required parameter: 'outcomesRequest' is missing at 'LtiBasicOutcomes'");
                // The Authorization header value is handed to Before as read from the request,
                // whatever scheme it uses.
                ApiCallHooks.Before(apicall, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));

                // The service's string result becomes the body of a text response labelled
                // application/xml.
                Response response = new TextResponse(service.LtiBasicOutcomes(outcomesRequest), "application/xml");
                // Not inside a finally block, so an exception from the service call skips After.
                ApiCallHooks.After(apicall);
                return response;
            };

            Post["/registrations/{registrationId}/configuration"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "SetRegistrationConfiguration", "/registrations/{registrationId}/configuration", "Post", "write", "write:registration");
                // The settings are bound from the request after Operation and, unlike the create
                // routes, are not recorded with AddParameter.
                var configurationSettings = this.Bind<SettingsPostSchema>();
                Preconditions.IsNotNull(configurationSettings, "Required parameter: 'configurationSettings' is missing at 'SetRegistrationConfiguration'");
                return Run(parameters, apicall, () => service.SetRegistrationConfiguration(apicall.ExternalConfig, apicall.RegistrationId, configurationSettings));
            };

            Post["/registrations/{registrationId}/instances/{instanceId}/configuration"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "SetRegistrationInstanceConfiguration", "/registrations/{registrationId}/instances/{instanceId}/configuration", "Post", "write", "write:registration");
                // instanceId is read before the body is bound, matching the order of the other
                // instance routes.
                var instanceId = PathValue<int?>(parameters, apicall, "instanceId", "SetRegistrationInstanceConfiguration");
                var configurationSettings = this.Bind<SettingsPostSchema>();
                Preconditions.IsNotNull(configurationSettings, "Required parameter: 'configurationSettings' is missing at 'SetRegistrationInstanceConfiguration'");
                return Run(parameters, apicall, () => service.SetRegistrationInstanceConfiguration(apicall.ExternalConfig, apicall.RegistrationId, instanceId, configurationSettings));
            };
        }

        /// <summary>
        /// The operation's metadata with its scopes, the tenant from the engineTenantName header and, when
        /// the route captures one, the registration id.
        /// </summary>
        private OperationMetaData Operation(object parameters, string operation, string path, string method, params string[] scopes)
        {
            // The scopes array is forwarded unchanged; the final argument is passed as true for
            // every route that uses this helper.
            var apicall = ModuleOperations.Operation(this, parameters, operation, path, method, scopes, true);
            // Tests the route template, not the request path: "/registrations" skips the lookup
            // while "/registrations/{registrationId}/launchLink" performs it.
            if (path.Contains("{registrationId}"))
            {
                // The returned value is dropped, so this call matters only for its effect; routes
                // read apicall.RegistrationId afterwards instead.
                PathValue<string>(parameters, apicall, "registrationId", operation);
            }
            return apicall;
        }

        /// <summary>
        /// Forwards to ModuleOperations with this module, the route values and the operation name.
        /// </summary>
        private T PathValue<T>(object parameters, OperationMetaData apicall, string name, string operation)
        {
            return ModuleOperations.PathValue<T>(this, parameters, apicall, name, operation);
        }

        /// <summary>
        /// Reads one named flag as a nullable bool through ModuleOperations.
        /// </summary>
        private bool? Flag(object parameters, string name)
        {
            return ModuleOperations.Flag(this, parameters, name);
        }

        /// <summary>
        /// Chosen for lambdas whose body yields a value; the Func is passed on unevaluated.
        /// </summary>
        private Response Run<T>(object parameters, OperationMetaData apicall, System.Func<T> operation)
        {
            return ModuleOperations.Run(this, parameters, apicall, operation);
        }

        /// <summary>
        /// Chosen when the lambda calls a service method returning void, since only Action fits
        /// such a body.
        /// </summary>
        private Response Run(object parameters, OperationMetaData apicall, System.Action operation)
        {
            return ModuleOperations.Run(this, parameters, apicall, operation);
        }

        /// <summary>
        /// Twenty-three pairs of calls, one pair for each route built through Operation, in the
        /// constructor's route order; a scope added to a route needs its name added here too.
        /// </summary>
        public static void SetupScopes()
        {
// Pair for the launch-link route.
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
// Pairs for the three create routes: new instance, registration and registration with launch link.
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
// Pairs from here alternate between the Delete routes' scopes and the "write" pairs of the two
// configuration-setting deletes, following the constructor.
AuthScopeHelper.StoreValidScope("delete:registration");
AuthScopeHelper.StoreValidScope("delete");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
AuthScopeHelper.StoreValidScope("delete:registration");
AuthScopeHelper.StoreValidScope("delete");
AuthScopeHelper.StoreValidScope("delete:registration");
AuthScopeHelper.StoreValidScope("delete");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
AuthScopeHelper.StoreValidScope("delete:registration");
AuthScopeHelper.StoreValidScope("delete");
// Eleven read pairs, one for each Get route from the single registration through the registration
// list.
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
// Pairs for the two configuration Post routes, the last routes with scopes.
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
        }
    }
}
