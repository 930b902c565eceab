/*
 * Registers ten HTTP routes for xAPI statement pipes and credentials on a Nancy module, and each
 * route forwards to one shared XapiService instance. Every handler follows the same sequence. It
 * builds an OperationMetaData that describes the operation and its accepted auth methods, then
 * reads the tenant header and any path, query or body inputs. It null-checks and records each
 * required input, passes the metadata and the authorization header to ApiCallHooks.Before, calls
 * the service, and calls ApiCallHooks.After before returning. Create and read routes serialize the
 * service result as JSON, while delete and update routes return an empty 204 response.
 */
using System.IO;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules {
    public sealed partial class XapiModule: NancyModule {
        /// <summary>
        /// Initializes a new instance of the <see cref="XapiModule"/> class.
        /// </summary>
        public XapiModule() : base(NancyHelper.ApiRoot + "v2/") {
            // A single service instance is created per module instance and captured by every route
            // lambda below, so any state it holds is shared by all ten handlers for the lifetime
            // of the module.
            XapiService service = new XapiServiceImplementation();

            // Creates a statement pipe from the request body. The route is relative to the base
            // path NancyHelper.ApiRoot followed by "v2/", so the full path ends in
            // v2/xapi/statementPipes.
            Post["/xapi/statementPipes"] = parameters => {
                // The metadata carries the operation name, the route template and the HTTP verb,
                // and collects the auth options and recorded parameters that the hooks receive
                // later.
                var apicall = new OperationMetaData("CreateStatementPipe", "/xapi/statementPipes", "Post");
                // Two auth methods are registered: an unauthenticated entry with an empty scope
                // array, and an OAuth entry whose array lists the scopes tied to this operation.
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                // For this route the OAuth entry lists "write:xapipipe" and "write"; the same pair
                // appears on the statement pipe PUT.
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "write:xapipipe", "write" }));

                // The tenant name comes from the engineTenantName request header and is passed
                // through ExternalIdHelper.GetConfigForTenantName; the result of that call, not
                // the raw header, is what gets checked, recorded and handed to the service.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                // Nancy model binding fills the POST schema from the request body, and it runs
                // before either null check below, so binding happens even when the tenant header
                // is absent.
                var xapiStatementPipe = this.Bind<XapiStatementPipePostSchema>();
                // Each required input is checked and then recorded on the metadata in that order,
                // so only values that passed their check appear among the recorded parameters.
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'CreateStatementPipe'");
                // The recorded parameter holds the converted tenant name, so the hooks see the
                // same value the service will receive.
                apicall.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(xapiStatementPipe, "Required parameter: 'xapiStatementPipe' is missing at 'CreateStatementPipe'");
                apicall.AddParameter("xapiStatementPipe", xapiStatementPipe);
                // The authorization header is read without a null check and is handed unchanged to
                // the before hook together with the metadata.
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                // Before runs after all inputs are recorded and before the service call, so it
                // sees the full parameter set for the operation.
                ApiCallHooks.Before(apicall, authorization);

                // The tenant name and bound schema go straight to the service, and its return
                // value is serialized without further handling.
                var returnValue = service.CreateStatementPipe(engineTenantName, xapiStatementPipe);
                Response response = Response.AsJson(returnValue);

                // After is reached only when the service call and serialization return normally;
                // there is no try/finally, so an exception in between skips it and propagates out
                // of the handler.
                ApiCallHooks.After(apicall);
                return response;
            };

            // Same sequence as the statement pipe POST, but it binds a credential schema and lists
            // "write:xapicredential" and "write" as its OAuth scopes.
            Post["/xapi/credentials"] = parameters => {
                var apicall = new OperationMetaData("CreateXapiCredential", "/xapi/credentials", "Post");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "write:xapicredential", "write" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var xapiCredential = this.Bind<XapiCredentialPostSchema>();
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'CreateXapiCredential'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(xapiCredential, "Required parameter: 'xapiCredential' is missing at 'CreateXapiCredential'");
                apicall.AddParameter("xapiCredential", xapiCredential);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                var returnValue = service.CreateXapiCredential(engineTenantName, xapiCredential);
                Response response = Response.AsJson(returnValue);

                ApiCallHooks.After(apicall);
                return response;
            };

            // Deletes one statement pipe identified by the statementPipeId path segment, and no
            // body is bound.
            Delete["/xapi/statementPipes/{statementPipeId}"] = parameters => {
                var apicall = new OperationMetaData("DeleteStatementPipe", "/xapi/statementPipes/{statementPipeId}", "Delete");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "delete:xapipipe", "delete" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                // The identifier comes from the {statementPipeId} placeholder of the route
                // template, read with ParameterType.Path.
                string statementPipeId = Parameters.ValueOf<string>(parameters, Context.Request, "statementPipeId", ParameterType.Path);
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'DeleteStatementPipe'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(statementPipeId, "Required parameter: 'statementPipeId' is missing at 'DeleteStatementPipe'");
                apicall.AddParameter("statementPipeId", statementPipeId);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                // The service call returns nothing here, so the handler builds its own response
                // instead of serializing a result.
                service.DeleteStatementPipe(engineTenantName, statementPipeId);
                // The response is 204 No Content with a JSON content type set and no body.
                var response = new Response() {
                                                ContentType = "application/json",
                                                StatusCode = HttpStatusCode.NoContent
                                            };

                ApiCallHooks.After(apicall);
                return response;
            };

            // Mirrors the statement pipe DELETE for credentials, taking the identifier from
            // {xapiCredentialId} and listing "delete:xapicredential" and "delete" as OAuth scopes.
            Delete["/xapi/credentials/{xapiCredentialId}"] = parameters => {
                var apicall = new OperationMetaData("DeleteXapiCredential", "/xapi/credentials/{xapiCredentialId}", "Delete");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "delete:xapicredential", "delete" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                string xapiCredentialId = Parameters.ValueOf<string>(parameters, Context.Request, "xapiCredentialId", ParameterType.Path);
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'DeleteXapiCredential'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(xapiCredentialId, "Required parameter: 'xapiCredentialId' is missing at 'DeleteXapiCredential'");
                apicall.AddParameter("xapiCredentialId", xapiCredentialId);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                service.DeleteXapiCredential(engineTenantName, xapiCredentialId);
                var response = new Response() {
                                                ContentType = "application/json",
                                                StatusCode = HttpStatusCode.NoContent
                                            };

                ApiCallHooks.After(apicall);
                return response;
            };

            // Reads a single statement pipe. The read routes list "read" first in their scope
            // array, whereas the write and delete routes list the specific scope first.
            Get["/xapi/statementPipes/{statementPipeId}"] = parameters => {
                var apicall = new OperationMetaData("GetStatementPipe", "/xapi/statementPipes/{statementPipeId}", "Get");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "read", "read:xapipipe" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                string statementPipeId = Parameters.ValueOf<string>(parameters, Context.Request, "statementPipeId", ParameterType.Path);
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetStatementPipe'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(statementPipeId, "Required parameter: 'statementPipeId' is missing at 'GetStatementPipe'");
                apicall.AddParameter("statementPipeId", statementPipeId);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                var returnValue = service.GetStatementPipe(engineTenantName, statementPipeId);
                Response response = Response.AsJson(returnValue);

                ApiCallHooks.After(apicall);
                return response;
            };

            // Lists statement pipes for the tenant; the tenant name is the only input, so just one
            // check and one recorded parameter come before the hook.
            Get["/xapi/statementPipes"] = parameters => {
                var apicall = new OperationMetaData("GetStatementPipes", "/xapi/statementPipes", "Get");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "read", "read:xapipipe" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetStatementPipes'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                var returnValue = service.GetStatementPipes(engineTenantName);
                Response response = Response.AsJson(returnValue);

                ApiCallHooks.After(apicall);
                return response;
            };

            // Reads one credential by the {xapiCredentialId} path segment and returns the service
            // result as JSON.
            Get["/xapi/credentials/{xapiCredentialId}"] = parameters => {
                var apicall = new OperationMetaData("GetXapiCredential", "/xapi/credentials/{xapiCredentialId}", "Get");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "read", "read:xapicredential" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                string xapiCredentialId = Parameters.ValueOf<string>(parameters, Context.Request, "xapiCredentialId", ParameterType.Path);
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetXapiCredential'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(xapiCredentialId, "Required parameter: 'xapiCredentialId' is missing at 'GetXapiCredential'");
                apicall.AddParameter("xapiCredentialId", xapiCredentialId);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                var returnValue = service.GetXapiCredential(engineTenantName, xapiCredentialId);
                Response response = Response.AsJson(returnValue);

                ApiCallHooks.After(apicall);
                return response;
            };

            // Lists credentials for the tenant and, unlike the statement pipe list, also reads a
            // query value named more that is forwarded to the service.
            Get["/xapi/credentials"] = parameters => {
                var apicall = new OperationMetaData("GetXapiCredentials", "/xapi/credentials", "Get");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "read", "read:xapicredential" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                // The more value comes from the query string and has no null check, so a request
                // without it still proceeds to the hook and the service.
                var more = Parameters.ValueOf<string>(parameters, Context.Request, "more", ParameterType.Query);
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetXapiCredentials'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                // AddParameter is called for more unconditionally, unlike the required inputs,
                // which are recorded only after their check.
                apicall.AddParameter("more", more);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                // Both the tenant name and the raw more value pass to the service, which alone
                // decides how more affects the listing.
                var returnValue = service.GetXapiCredentials(engineTenantName, more);
                Response response = Response.AsJson(returnValue);

                ApiCallHooks.After(apicall);
                return response;
            };

            // Sets the statement pipe named by the path from a body bound to the PUT schema, which
            // is a different type from the one the POST route binds.
            Put["/xapi/statementPipes/{statementPipeId}"] = parameters => {
                var apicall = new OperationMetaData("SetStatementPipe", "/xapi/statementPipes/{statementPipeId}", "Put");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "write:xapipipe", "write" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                string statementPipeId = Parameters.ValueOf<string>(parameters, Context.Request, "statementPipeId", ParameterType.Path);
                // Binding comes before the three null checks, which then run in the order tenant,
                // identifier, body.
                var xapiStatementPipe = this.Bind<XapiStatementPipePutSchema>();
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'SetStatementPipe'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(statementPipeId, "Required parameter: 'statementPipeId' is missing at 'SetStatementPipe'");
                apicall.AddParameter("statementPipeId", statementPipeId);
                Preconditions.IsNotNull(xapiStatementPipe, "Required parameter: 'xapiStatementPipe' is missing at 'SetStatementPipe'");
                apicall.AddParameter("xapiStatementPipe", xapiStatementPipe);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                // The identifier and the body are passed separately; the handler does not compare
                // the path identifier with anything in the body.
                service.SetStatementPipe(engineTenantName, statementPipeId, xapiStatementPipe);
                // As with the deletes, a successful set yields 204 with no body rather than the
                // stored resource.
                var response = new Response() {
                                                ContentType = "application/json",
                                                StatusCode = HttpStatusCode.NoContent
                                            };

                ApiCallHooks.After(apicall);
                return response;
            };

            // Credential counterpart of the statement pipe PUT, with the identifier taken from
            // {xapiCredentialId} and the body bound to XapiCredentialPutSchema.
            Put["/xapi/credentials/{xapiCredentialId}"] = parameters => {
                var apicall = new OperationMetaData("SetXapiCredential", "/xapi/credentials/{xapiCredentialId}", "Put");
                apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
                apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "write:xapicredential", "write" }));

                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                string xapiCredentialId = Parameters.ValueOf<string>(parameters, Context.Request, "xapiCredentialId", ParameterType.Path);
                var xapiCredential = this.Bind<XapiCredentialPutSchema>();
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'SetXapiCredential'");
                apicall.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(xapiCredentialId, "Required parameter: 'xapiCredentialId' is missing at 'SetXapiCredential'");
                apicall.AddParameter("xapiCredentialId", xapiCredentialId);
                Preconditions.IsNotNull(xapiCredential, "Required parameter: 'xapiCredential' is missing at 'SetXapiCredential'");
                apicall.AddParameter("xapiCredential", xapiCredential);
                string authorization = Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header);
                ApiCallHooks.Before(apicall, authorization);

                // The service call returns nothing, so the same empty 204 response used by the
                // other PUT and DELETE routes follows.
                service.SetXapiCredential(engineTenantName, xapiCredentialId, xapiCredential);
                var response = new Response() {
                                                ContentType = "application/json",
                                                StatusCode = HttpStatusCode.NoContent
                                            };

                ApiCallHooks.After(apicall);
                return response;
            };
        }
    }
}
