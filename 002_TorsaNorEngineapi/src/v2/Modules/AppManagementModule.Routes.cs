/*
 * Registers the app management HTTP routes in the module's constructor. Each handler builds the
 * call's metadata and OAuth scopes through Operation, then reads and checks path values, query
 * values and the bound or raw body. It then hands a lambda that calls AppManagementService to Run.
 * Run calls ApiCallHooks.Before, invokes the lambda, answers with the result as JSON (or a 204 for
 * a void call) and calls ApiCallHooks.After, so every input check here happens before the hooks
 * and the service. The private helpers at the end only forward to ModuleOperations and Parameters
 * with this module as the request source. Tenant checks are made by the routes themselves rather
 * than through the tenantRequired argument.
 */
using System.IO;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;

namespace TorsaNor.Engine.api.v2.Modules
{
    /// <summary>
    /// The routes of the app management module: one per AppManagementService operation, relative to
    /// NancyHelper.ApiRoot + "v2/", with the scopes that SetupScopes stores (in its order: the operations'
    /// order in AppManagementService). Credentials, tokens and configuration are the engineTenantName header's
    /// tenant, or the system's when the header is absent; PII deletion jobs and the re-encryption of settings
    /// need the tenant; the tenant operations name their tenant in the path.
    /// </summary>
    public sealed partial class AppManagementModule
    {
        /// <summary>
        /// All routes are registered here, relative to the base path passed to the base
        /// constructor; Nancy matches each request against the patterns, and each {name} segment
        /// becomes a capture in the route's dynamic parameters.
        /// </summary>
        public AppManagementModule() : base(NancyHelper.ApiRoot + "v2/")
        {
            // One service implementation is created per module instance and captured by every
            // route lambda below, so all handlers of that instance share it.
            AppManagementService service = new AppManagementServiceImplementation();

            Post["/appManagement/credentials"] = route =>
            {
                // Copying the dynamic route parameters into an object variable keeps the helper
                // calls below statically bound; passing a dynamic argument would make each call
                // dynamically dispatched and its result, apicall included, dynamic. Every route
                // repeats this step.
                object parameters = route;
                // The trailing strings are the params scopes array: they become the OAuth auth
                // entry of the metadata, next to an UNAUTHENTICATED entry with no scopes.
                var apicall = Operation(parameters, "CreateCredential", "/appManagement/credentials", "Post", "admin", "admin:writeCredential");
                // Nancy model binding reads the request body into a CredentialRequestSchema; the
                // result is checked for null before anything else uses it.
                var credentialRequest = this.Bind<CredentialRequestSchema>();
                Preconditions.IsNotNull(credentialRequest, "Required parameter: 'credentialRequest' is missing at 'CreateCredential'");
                // Recording the body on apicall puts it into the metadata that Run hands to
                // ApiCallHooks.Before and After.
                apicall.AddParameter("credentialRequest", credentialRequest);
                return Run(parameters, apicall, () => service.CreateCredential(credentialRequest, apicall.ExternalConfig));
            };

            Put["/appManagement/tenants/{tenantName}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "CreateOrUpdateTenant", "/appManagement/tenants/{tenantName}", "Put", "admin:createTenant", "admin");
                // The tenant comes from the {tenantName} path capture, not from the
                // engineTenantName header; PathValue also records it on apicall.
                var tenantName = PathValue(parameters, apicall, "tenantName", "CreateOrUpdateTenant");
                var tenantProperties = this.Bind<TenantProperties>();
                Preconditions.IsNotNull(tenantProperties, "Required parameter: 'tenantProperties' is missing at 'CreateOrUpdateTenant'");
                // A missing Active is set to true, the same way Flag turns a missing value into
                // its default, so a body without it gives an active tenant. A body that sets
                // Active to false keeps false.
                tenantProperties.Active = RequestHelper.ApplyDefault(tenantProperties.Active, true);
                return Run(parameters, apicall, () => service.CreateOrUpdateTenant(tenantName, tenantProperties));
            };

            Post["/appManagement/token"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "CreateToken", "/appManagement/token", "Post", "admin", "admin:writeCredential");
                var tokenRequest = this.Bind<TokenRequestSchema>();
                Preconditions.IsNotNull(tokenRequest, "Required parameter: 'tokenRequest' is missing at 'CreateToken'");
                // Besides the body itself, its Permissions member must be present; a body without
                // it fails here, before any hook or service call.
                Preconditions.IsNotNull(tokenRequest.Permissions, "Required parameter: 'permissions' is missing at 'CreateToken'");
                apicall.AddParameter("tokenRequest", tokenRequest);
                return Run(parameters, apicall, () => service.CreateToken(tokenRequest, apicall.ExternalConfig));
            };

            Delete["/appManagement/configuration/{settingId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteApplicationConfigurationSetting", "/appManagement/configuration/{settingId}", "Delete", "admin:writeConfiguration", "admin");
                var settingId = PathValue(parameters, apicall, "settingId", "DeleteApplicationConfigurationSetting");
                // learningStandard and singleSco are optional and get no default: a missing one
                // reaches the service as null, unlike the Flag values. Example: ?singleSco=true
                // gives true, no singleSco gives null, and ?singleSco=yes fails bool parsing with
                // an ArgumentException.
                return Run(parameters, apicall, () => service.DeleteApplicationConfigurationSetting(settingId, apicall.ExternalConfig,
                    Query<string>(parameters, "learningStandard"), Query<bool?>(parameters, "singleSco")));
            };

            Delete["/appManagement/credentials/{credentialId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteCredential", "/appManagement/credentials/{credentialId}", "Delete", "admin", "admin:writeCredential");
                var credentialId = PathValue(parameters, apicall, "credentialId", "DeleteCredential");
                return Run(parameters, apicall, () => service.DeleteCredential(credentialId, apicall.ExternalConfig));
            };

            Delete["/appManagement/tenants/{tenantName}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteTenant", "/appManagement/tenants/{tenantName}", "Delete", "admin:deleteData", "admin");
                var tenantName = PathValue(parameters, apicall, "tenantName", "DeleteTenant");
                return Run(parameters, apicall, () => service.DeleteTenant(tenantName));
            };

            Delete["/appManagement/tenants/{tenantName}/data"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "DeleteTenantData", "/appManagement/tenants/{tenantName}/data", "Delete", "admin:deleteData", "admin");
                var tenantName = PathValue(parameters, apicall, "tenantName", "DeleteTenantData");
                // Flag turns a missing systemSchemaOnly into false, so the service receives true
                // only when the query sets it.
                return Run(parameters, apicall, () => service.DeleteTenantData(tenantName, Flag(parameters, "systemSchemaOnly")));
            };

            Get["/appManagement/configuration"] = route =>
            {
                object parameters = route;
                // This route lists only 'admin:writeConfiguration', without 'admin'. The four
                // include and process flags become false when absent, while learningStandard and
                // singleSco stay null.
                var apicall = Operation(parameters, "GetApplicationConfiguration", "/appManagement/configuration", "Get", "admin:writeConfiguration");
                return Run(parameters, apicall, () => service.GetApplicationConfiguration(apicall.ExternalConfig,
                    Query<string>(parameters, "learningStandard"), Query<bool?>(parameters, "singleSco"),
                    Flag(parameters, "includeMetadata"), Flag(parameters, "includeHiddenSettings"),
                    Flag(parameters, "includeSecretSettings"), Flag(parameters, "processReplacementTokens")));
            };

            Get["/appManagement/authenticatedCredential"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetAuthenticatedCredential", "/appManagement/authenticatedCredential", "Get", "admin", "admin:read");
                return Run(parameters, apicall, () => service.GetAuthenticatedCredential(apicall.ExternalConfig));
            };

            Get["/appManagement/credentials/{credentialId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetCredential", "/appManagement/credentials/{credentialId}", "Get", "admin", "admin:read");
                var credentialId = PathValue(parameters, apicall, "credentialId", "GetCredential");
                return Run(parameters, apicall, () => service.GetCredential(credentialId, apicall.ExternalConfig));
            };

            Get["/appManagement/credentials"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetCredentials", "/appManagement/credentials", "Get", "admin", "admin:read");
                return Run(parameters, apicall, () => service.GetCredentials(apicall.ExternalConfig));
            };

            Get["/appManagement/pii/deletionJob/{jobId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "GetPIIDeletionJob", "/appManagement/pii/deletionJob/{jobId}", "Get", "admin", "admin:read");
                // The tenant check comes right after Operation, so a request without a resolved
                // tenant fails here before its job id is read.
                Preconditions.IsNotNull(apicall.ExternalConfig, "Required parameter: 'engineTenantName' is missing at 'GetPIIDeletionJob'");
                var jobId = PathValue(parameters, apicall, "jobId", "GetPIIDeletionJob");
                return Run(parameters, apicall, () => service.GetPIIDeletionJob(apicall.ExternalConfig, jobId));
            };

            Get["/appManagement/tenants"] = route =>
            {
                object parameters = route;
                // Only 'admin' is listed, and the service call receives no tenant configuration,
                // only includeDeactivated (false when absent).
                var apicall = Operation(parameters, "GetTenantList", "/appManagement/tenants", "Get", "admin");
                return Run(parameters, apicall, () => service.GetTenantList(Flag(parameters, "includeDeactivated")));
            };

            // The token is the request's body (text), as it was given by CreateToken.
            Post["/appManagement/token/inspect"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "InspectToken", "/appManagement/token/inspect", "Post", "admin");
                // The body is read as raw text rather than bound to a model, and surrounding
                // whitespace is trimmed off.
                var token = new StreamReader(Request.Body).ReadToEnd().Trim();
                // An empty trimmed body is turned into null so the same missing-parameter check
                // covers it. Example: a body of two spaces and a newline trims to "", becomes null
                // and fails the check.
                Preconditions.IsNotNull(token == "" ? null : token, "Required parameter: 'token' is missing at 'InspectToken'");
                return Run(parameters, apicall, () => service.InspectToken(token, apicall.ExternalConfig));
            };

            Post["/appManagement/pii/deletionJob"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "PostPIIDeletionJob", "/appManagement/pii/deletionJob", "Post", "admin:deleteData", "admin");
                Preconditions.IsNotNull(apicall.ExternalConfig, "Required parameter: 'engineTenantName' is missing at 'PostPIIDeletionJob'");
                var entities = this.Bind<PIIDeletionRequestSchema>();
                Preconditions.IsNotNull(entities, "Required parameter: 'entities' is missing at 'PostPIIDeletionJob'");
                apicall.AddParameter("entities", entities);
                return Run(parameters, apicall, () => service.PostPIIDeletionJob(apicall.ExternalConfig, entities));
            };

            Post["/appManagement/configuration/updateEncryptedSettings"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "PostUpdateEncryptedSetting", "/appManagement/configuration/updateEncryptedSettings", "Post", "admin:writeConfiguration", "admin");
                // This operation has no body or path value, so the ExternalConfig check is its
                // only input check.
                Preconditions.IsNotNull(apicall.ExternalConfig, "Required parameter: 'engineTenantName' is missing at 'PostUpdateEncryptedSetting'");
                return Run(parameters, apicall, () => service.PostUpdateEncryptedSetting(apicall.ExternalConfig));
            };

            Post["/appManagement/credentials/{credentialId}/resetSecret"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "ResetCredentialSecret", "/appManagement/credentials/{credentialId}/resetSecret", "Post", "admin", "admin:writeCredential");
                var credentialId = PathValue(parameters, apicall, "credentialId", "ResetCredentialSecret");
                return Run(parameters, apicall, () => service.ResetCredentialSecret(credentialId, apicall.ExternalConfig));
            };

            Post["/appManagement/configuration"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "SetApplicationConfiguration", "/appManagement/configuration", "Post", "admin:writeConfiguration", "admin");
                // Unlike the credential and token bodies, this settings body is not added to
                // apicall.
                var configurationSettings = this.Bind<SettingsPostSchema>();
                Preconditions.IsNotNull(configurationSettings, "Required parameter: 'configurationSettings' is missing at 'SetApplicationConfiguration'");
                return Run(parameters, apicall, () => service.SetApplicationConfiguration(configurationSettings, apicall.ExternalConfig,
                    Query<string>(parameters, "learningStandard"), Query<bool?>(parameters, "singleSco")));
            };

            Put["/appManagement/credentials/{credentialId}"] = route =>
            {
                object parameters = route;
                var apicall = Operation(parameters, "UpdateCredential", "/appManagement/credentials/{credentialId}", "Put", "admin", "admin:writeCredential");
                var credentialId = PathValue(parameters, apicall, "credentialId", "UpdateCredential");
                // The update binds the same CredentialRequestSchema that creation uses. The id
                // comes from the path, and the body is not added to apicall.
                var credentialUpdate = this.Bind<CredentialRequestSchema>();
                Preconditions.IsNotNull(credentialUpdate, "Required parameter: 'credentialUpdate' is missing at 'UpdateCredential'");
                return Run(parameters, apicall, () => service.UpdateCredential(credentialId, credentialUpdate, apicall.ExternalConfig));
            };
        }

        /// <summary>
        /// The operation's metadata with its scopes and, when the engineTenantName header names one, the tenant
        /// (an unknown tenant is refused).
        /// </summary>
        private OperationMetaData Operation(object parameters, string operation, string path, string method, params string[] scopes)
        {
            // Every route of this module goes through here with tenantRequired false.
            return ModuleOperations.Operation(this, parameters, operation, path, method, scopes, false);
        }

        /// <summary>
        /// Path values are read as strings here; the generic helper requires a non-null value and
        /// records it on apicall under its capture name.
        /// </summary>
        private string PathValue(object parameters, OperationMetaData apicall, string name, string operation)
        {
            return ModuleOperations.PathValue<string>(this, parameters, apicall, name, operation);
        }

        /// <summary>
        /// Query values are read with no default, so a missing value gives null for both string and
        /// bool?.
        /// </summary>
        private T Query<T>(object parameters, string name)
        {
            return Parameters.ValueOf<T>(parameters, Context.Request, name, ParameterType.Query);
        }

        /// <summary>
        /// Unlike Query&lt;bool?&gt;, a missing value becomes false rather than null.
        /// </summary>
        private bool? Flag(object parameters, string name)
        {
            return ModuleOperations.Flag(this, parameters, name);
        }

        /// <summary>
        /// The lambda picks the overload: a service call that returns a value binds to
        /// Func&lt;T&gt; and is answered as JSON, while a call to a void method binds only to
        /// Action and gets the 204 response.
        /// </summary>
        private Response Run<T>(object parameters, OperationMetaData apicall, System.Func<T> operation)
        {
            return ModuleOperations.Run(this, parameters, apicall, operation);
        }

        private Response Run(object parameters, OperationMetaData apicall, System.Action operation)
        {
            return ModuleOperations.Run(this, parameters, apicall, operation);
        }
    }
}
