/*
 * Serves the LTI 1.3 plugin's HTTP API as Nancy routes, each of which forwards to one method of a
 * shared Lti13Service. Every handler runs the same steps. It builds an OperationMetaData with the
 * operation name, route template, verb and accepted auth methods and scopes. It reads path, query,
 * header, form or body values, checks any required ones and records them on the metadata. It then
 * calls ApiCallHooks.Before, the service method and ApiCallHooks.After, and returns a JSON or
 * status-only response. SetupScopes stores the scope strings that the routes' OAuth2 metadata asks
 * for.
 */
using System;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Modules
{
    /// <summary>
    /// The class has no fields: the service fetched in the constructor is captured by the route
    /// lambdas and used by every handler of that instance.
    /// </summary>
    public sealed class Lti13Module : NancyModule
    {
        /// <summary>
        /// Runs once, before the type is first used, and decides whether this class stores its own
        /// scopes.
        /// </summary>
        static Lti13Module()
        {
            // Compares the lowercased full type name with ".plugins.". With the namespace as
            // written, "torsanor.engine.plugins.lti13plugin.modules.lti13module" contains
            // ".plugins.", so isPlugin is true and the static constructor does not call
            // SetupScopes; the public SetupScopes must then be called from elsewhere for these
            // scopes to be stored.
            bool isPlugin = typeof(Lti13Module).FullName.ToLowerInvariant().Contains(".plugins.");
            if ( !isPlugin )
            {
                SetupScopes();
            }
        }

        /// <summary>
        /// Stores each scope string used in the routes' OAuth2 metadata: result.readonly for both
        /// results routes, score for the scores route, lti13:registration for authorizations, and
        /// admin and admin:connector for rotateKeys.
        /// </summary>
        public static void SetupScopes()
        {
            //Scopes for result fetch
            AuthScopeHelper.StoreValidScope( "https://purl.imsglobal.org/spec/lti-ags/scope/result.readonly" );
            AuthScopeHelper.StoreValidScope( "https://purl.imsglobal.org/spec/lti-ags/scope/result.readonly" );

            //Scopes for lms functions
            AuthScopeHelper.StoreValidScope( "lti13:registration" );
            // admin and admin:connector are the two scopes listed for the rotateKeys route.
            AuthScopeHelper.StoreValidScope( "admin" );
            AuthScopeHelper.StoreValidScope( "admin:connector" );
            AuthScopeHelper.StoreValidScope( "https://purl.imsglobal.org/spec/lti-ags/scope/score" );
        }

        /// <summary>
        /// The routes that Lti13Service serves, under NancyHelper.ApiRoot + "v2/", with the paths
        /// that Lti13Connector.GetApiEndpoint hands out ("/v2/plugin/lti13/{connectorId}/...").
        /// The service is the one the LTI 1.3 plugin registered when the engine loaded its plugins.
        /// </summary>
        public Lti13Module() : base(NancyHelper.ApiRoot + "v2/")
        {
            // Fetches the service once per module construction by its registered name. If the
            // returned object is not an Lti13Service, the cast throws while the module is built.
            // If it is null, the cast succeeds and each route then fails when it calls the
            // service.
            Lti13Service service = (Lti13Service)EnginePluginManager.GetApiServiceImplementation("TorsaNor.Engine.Plugins.Lti13Plugin.PluginApiService");

            // Called by the tool to check the platform's signatures, so no credential is needed.
            Get["/plugin/lti13/{connectorId}/jwks"] = parameters =>
            {
                // The metadata carries the operation name and route template so the hooks can tell
                // operations apart; these strings must match the route key on the left.
                var operationMetaData = new OperationMetaData("GetPlatformJsonWebKeySet", "/plugin/lti13/{connectorId}/jwks", "Get");
                // AuthType.None with an empty scope array marks the route as callable without a
                // token.
                operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));

                var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
                // externalConfig is optional: it is recorded and passed on even when absent, and
                // only connectorId is checked.
                var externalConfig = Parameters.ValueOf<string>(parameters, this.Context.Request, "externalConfig", ParameterType.Query);
                Preconditions.IsNotNull(connectorId, "Required parameter: 'connectorId' is missing at 'GetPlatformJsonWebKeySet'");

                operationMetaData.AddParameter("connectorId", connectorId);
                operationMetaData.AddParameter("externalConfig", externalConfig);

                // No authorization header is read on this route, so Before gets null.
                ApiCallHooks.Before(operationMetaData, null);

                // The response is built before After runs. There is no try/finally, so if the
                // service or Preconditions throws, After is never called for this request.
                Response result = FormatterExtensions.AsJson<object>(Response, service.GetPlatformJsonWebKeySet(connectorId, externalConfig));

                ApiCallHooks.After(operationMetaData);

                return result;
            };

            Post["/plugin/lti13/{connectorId}/rotateKeys"] = parameters =>
            {
                var operationMetaData = new OperationMetaData("PostRotateConnectorKeys", "/plugin/lti13/{connectorId}/rotateKeys", "Post");
                // This route lists two auth methods: no credential, and OAuth2 with either of the
                // two admin scopes.
                operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));
                operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[2]{ "admin", "admin:connector"} ));

                var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
                // Deserializes the request body into RotateKeysSchema through Nancy model binding.
                var rotateKeys = this.Bind<RotateKeysSchema>();
                // Reads the engineTenantName header and passes it through
                // ExternalIdHelper.GetConfigForTenantName; the result, not the raw header, is what
                // is recorded and handed to the service.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
                Preconditions.IsNotNull(connectorId, "Required parameter: 'connectorId' is missing at 'PostRotateConnectorKeys'");
                Preconditions.IsNotNull(rotateKeys, "Required parameter: 'RotateKeys' is missing at 'PostRotateConnectorKeys'");

                operationMetaData.AddParameter("connectorId", connectorId);
                operationMetaData.AddParameter("RotateKeys", rotateKeys);
                operationMetaData.AddParameter("engineTenantName", engineTenantName);

                // Unlike the jwks route, this passes the raw authorization header to Before,
                // together with the metadata.
                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

                // The service is given the tenant first, then connectorId and the bound body; its
                // return value is not used.
                service.PostRotateConnectorKeys(engineTenantName, connectorId, rotateKeys);

                // Replies 204 No Content with a JSON content type but no body, whatever the
                // service did, as long as it did not throw.
                var result = new Response() {ContentType = "application/json", StatusCode = HttpStatusCode.NoContent};

                ApiCallHooks.After(operationMetaData);

                return result;
            };

            // Posted by the launch page with the registration's api token (scope lti13:registration).
            Post["/plugin/lti13/{connectorId}/authorizations"] = parameters =>
            {
                var operationMetaData = new OperationMetaData("PostAuthorizationRequest", "/plugin/lti13/{connectorId}/authorizations", "Post");
                // This is the only route that accepts just the lti13:registration scope, and it
                // has no AuthType.None entry.
                operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[1]{ "lti13:registration"} ));

                var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
                var registrationId = Parameters.ValueOf<string>(parameters, this.Context.Request, "registrationId", ParameterType.Query);
                // The authorization request comes from the body, while registrationId comes from
                // the query string and is required as well.
                var authorizationRequest = this.Bind<AuthorizationRequestSchema>();
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
                Preconditions.IsNotNull(connectorId, "Required parameter: 'connectorId' is missing at 'PostAuthorizationRequest'");
                Preconditions.IsNotNull(registrationId, "Required parameter: 'registrationId' is missing at 'PostAuthorizationRequest'");
                Preconditions.IsNotNull(authorizationRequest, "Required parameter: 'AuthorizationRequest' is missing at 'PostAuthorizationRequest'");

                operationMetaData.AddParameter("connectorId", connectorId);
                operationMetaData.AddParameter("registrationId", registrationId);
                operationMetaData.AddParameter("AuthorizationRequest", authorizationRequest);
                operationMetaData.AddParameter("engineTenantName", engineTenantName);

                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

                // The argument order differs from rotateKeys: connectorId, registrationId, tenant
                // and then the bound request.
                Response result = FormatterExtensions.AsJson<object>(Response, service.PostAuthorizationRequest(connectorId, registrationId, engineTenantName, authorizationRequest));

                ApiCallHooks.After(operationMetaData);

                return result;
            };

            // The browser's preflight for the POST above.
            Options["/plugin/lti13/{connectorId}/authorizations"] = parameters =>
            {
                var operationMetaData = new OperationMetaData("OptionsAuthorizationRequest", "/plugin/lti13/{connectorId}/authorizations", "Options");
                // The preflight declares no credential and passes null to Before, since a browser
                // sends it without the authorization header.
                operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));

                var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
                // Neither value is checked here, so a preflight with no registrationId still
                // reaches the service.
                var registrationId = Parameters.ValueOf<string>(parameters, this.Context.Request, "registrationId", ParameterType.Query);

                operationMetaData.AddParameter("connectorId", connectorId);
                operationMetaData.AddParameter("registrationId", registrationId);

                ApiCallHooks.Before(operationMetaData, null);

                service.OptionsAuthorizationRequest(connectorId, registrationId);

                // The reply is a fixed 200 with no body or content type; the service call's
                // outcome only matters if it throws.
                var result = new Response() {StatusCode = HttpStatusCode.OK};

                ApiCallHooks.After(operationMetaData);

                return result;
            };

            // Called by the tool with its signed client assertion, as OAuth 2 form fields.
            Post["/plugin/lti13/{connectorId}/token"] = parameters =>
            {
                var operationMetaData = new OperationMetaData("PostLti13AccessToken", "/plugin/lti13/{connectorId}/token", "Post");
                operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));

                var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
                // The OAuth 2 fields are read from form data, not JSON, under their standard
                // snake_case names; none of them is checked for null here.
                var grantType = Parameters.ValueOf<string>(parameters, this.Context.Request, "grant_type", ParameterType.FormData);
                var clientAssertionType = Parameters.ValueOf<string>(parameters, this.Context.Request, "client_assertion_type", ParameterType.FormData);
                var clientAssertion = Parameters.ValueOf<string>(parameters, this.Context.Request, "client_assertion", ParameterType.FormData);
                var scope = Parameters.ValueOf<string>(parameters, this.Context.Request, "scope", ParameterType.FormData);
                var externalConfig = Parameters.ValueOf<string>(parameters, this.Context.Request, "externalConfig", ParameterType.Query);
                Preconditions.IsNotNull(connectorId, "Required parameter: 'connectorId' is missing at 'PostLti13AccessToken'");

                // client_assertion is passed to the service but, unlike the other form fields, is
                // not added to the metadata the hooks see.
                operationMetaData.AddParameter("connectorId", connectorId);
                operationMetaData.AddParameter("grant_type", grantType);
                operationMetaData.AddParameter("client_assertion_type", clientAssertionType);
                operationMetaData.AddParameter("scope", scope);
                operationMetaData.AddParameter("externalConfig", externalConfig);

                ApiCallHooks.Before(operationMetaData, null);

                // externalConfig comes from the query string and is the last argument, after the
                // form fields.
                Response result = FormatterExtensions.AsJson<object>(Response, service.PostLti13AccessToken(connectorId, grantType, clientAssertionType, clientAssertion, scope, externalConfig));

                ApiCallHooks.After(operationMetaData);

                return result;
            };

            // The tool calls the line item routes with the access token issued above.
            Get["/plugin/lti13/{connectorId}/{contextId}/lineItems/{lineItemId}/results"] = parameters =>
            {
                var operationMetaData = new OperationMetaData("GetLineItemResults", "/plugin/lti13/{connectorId}/{contextId}/lineItems/{lineItemId}/results", "Get");
                // Both results routes accept only an OAuth2 token with the result.readonly scope.
                operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[1]{ "https://purl.imsglobal.org/spec/lti-ags/scope/result.readonly"} ));

                var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
                var contextId = Parameters.ValueOf<string>(parameters, this.Context.Request, "contextId", ParameterType.Path);
                var lineItemId = Parameters.ValueOf<string>(parameters, this.Context.Request, "lineItemId", ParameterType.Path);
                var externalConfig = Parameters.ValueOf<string>(parameters, this.Context.Request, "externalConfig", ParameterType.Query);
                // user_id here is an optional query filter on the collection route, while the next
                // route takes userId as a path segment.
                var userId = Parameters.ValueOf<string>(parameters, this.Context.Request, "user_id", ParameterType.Query);
                // limit is read as a nullable int and passed through unchanged, so the service
                // sees null when the value is absent.
                var limit = Parameters.ValueOf<int?>(parameters, this.Context.Request, "limit", ParameterType.Query);
                // more is passed to the service as a string; this module does not interpret it.
                var more = Parameters.ValueOf<string>(parameters, this.Context.Request, "more", ParameterType.Query);

                // No required-value checks are made on this route; path values go to the service
                // as read.
                operationMetaData.AddParameter("connectorId", connectorId);
                operationMetaData.AddParameter("contextId", contextId);
                operationMetaData.AddParameter("lineItemId", lineItemId);
                operationMetaData.AddParameter("externalConfig", externalConfig);
                operationMetaData.AddParameter("user_id", userId);
                operationMetaData.AddParameter("limit", limit);
                operationMetaData.AddParameter("more", more);

                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

                // The service takes externalConfig before userId, limit and more, which is not the
                // order they are read in.
                Response result = FormatterExtensions.AsJson<object>(Response, service.GetLineItemResults(connectorId, contextId, lineItemId, externalConfig, userId, limit, more));

                ApiCallHooks.After(operationMetaData);

                return result;
            };

            // Same path as the collection route plus a userId segment, so a request with the extra
            // segment reaches this handler instead.
            Get["/plugin/lti13/{connectorId}/{contextId}/lineItems/{lineItemId}/results/{userId}"] = parameters =>
            {
                var operationMetaData = new OperationMetaData("GetLineItemResult", "/plugin/lti13/{connectorId}/{contextId}/lineItems/{lineItemId}/results/{userId}", "Get");
                operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[1]{ "https://purl.imsglobal.org/spec/lti-ags/scope/result.readonly"} ));

                var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
                var contextId = Parameters.ValueOf<string>(parameters, this.Context.Request, "contextId", ParameterType.Path);
                var lineItemId = Parameters.ValueOf<string>(parameters, this.Context.Request, "lineItemId", ParameterType.Path);
                var userId = Parameters.ValueOf<string>(parameters, this.Context.Request, "userId", ParameterType.Path);
                var externalConfig = Parameters.ValueOf<string>(parameters, this.Context.Request, "externalConfig", ParameterType.Query);

                operationMetaData.AddParameter("connectorId", connectorId);
                operationMetaData.AddParameter("contextId", contextId);
                operationMetaData.AddParameter("lineItemId", lineItemId);
                operationMetaData.AddParameter("userId", userId);
                operationMetaData.AddParameter("externalConfig", externalConfig);

                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

                // The argument order matches the collection route's first five, with the path
                // userId in place of the query filter.
                Response result = FormatterExtensions.AsJson<object>(Response, service.GetLineItemResult(connectorId, contextId, lineItemId, externalConfig, userId));

                ApiCallHooks.After(operationMetaData);

                return result;
            };

            Post["/plugin/lti13/{connectorId}/{contextId}/lineItems/{lineItemId}/scores"] = parameters =>
            {
                var operationMetaData = new OperationMetaData("SendLineItemScore", "/plugin/lti13/{connectorId}/{contextId}/lineItems/{lineItemId}/scores", "Post");
                // Posting scores needs an OAuth2 token with the score scope.
                operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[1]{ "https://purl.imsglobal.org/spec/lti-ags/scope/score"} ));

                var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
                var contextId = Parameters.ValueOf<string>(parameters, this.Context.Request, "contextId", ParameterType.Path);
                var lineItemId = Parameters.ValueOf<string>(parameters, this.Context.Request, "lineItemId", ParameterType.Path);
                var externalConfig = Parameters.ValueOf<string>(parameters, this.Context.Request, "externalConfig", ParameterType.Query);
                // The score is bound from the request body into PostScoreSchema.
                var postScore = this.Bind<PostScoreSchema>();
                // Only the bound body is checked; the path values and externalConfig go to the
                // service unchecked.
                Preconditions.IsNotNull(postScore, "Required parameter: 'PostScoreSchema' is missing at 'SendLineItemScore'");

                operationMetaData.AddParameter("connectorId", connectorId);
                operationMetaData.AddParameter("contextId", contextId);
                operationMetaData.AddParameter("lineItemId", lineItemId);
                operationMetaData.AddParameter("externalConfig", externalConfig);
                operationMetaData.AddParameter("PostScoreSchema", postScore);

                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

                // Whatever SendLineItemScore returns is serialized as JSON with Nancy's default
                // status, not the 204 used by rotateKeys.
                Response result = FormatterExtensions.AsJson<object>(Response, service.SendLineItemScore(connectorId, contextId, lineItemId, externalConfig, postScore));

                ApiCallHooks.After(operationMetaData);

                return result;
            };
        }
    }
}
