/*
 * Exposes the v2 content-connector HTTP API as Nancy routes that delegate to a single connector
 * service instance. Each route handler follows the same pipeline: it describes the operation and
 * its accepted auth schemes in an OperationMetaData, reads its inputs from the path, query,
 * headers or body, checks required inputs, and records them on the metadata. It then runs
 * ApiCallHooks.Before with the authorization header, calls the service, serializes the result, and
 * runs ApiCallHooks.After. The static constructor registers the OAuth2 scope names the routes
 * declare, so they are known to AuthScopeHelper before any route is served.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using Nancy.Security;
using Nancy;
using Nancy.ModelBinding;

namespace TorsaNor.Engine.api.v2.Modules
{
	public sealed class ContentConnectorsModule : NancyModule
	{
		/// <summary>
		/// Runs once, on first use of the type. The type's full name here is
		/// TorsaNor.Engine.api.v2.Modules.ContentConnectorsModule, which lowercased contains no
		/// ".plugins." segment, so the scopes are registered automatically. A copy of this class
		/// placed under a plugins namespace would skip this and rely on SetupScopes being called
		/// directly, which is why that method is public.
		/// </summary>
		static ContentConnectorsModule()
		{
			if (!typeof(ContentConnectorsModule).FullName.ToLowerInvariant().Contains(".plugins."))
			{
				SetupScopes();
			}
		}

		/// <summary>
		/// Registers every scope string the routes below name in their OAuth2 metadata: the admin
		/// pair used by the connector create, list and update routes, and the read pair used by the
		/// content, search and refresh-job routes.
		/// </summary>
		public static void SetupScopes()
		{
			AuthScopeHelper.StoreValidScope("admin");
			AuthScopeHelper.StoreValidScope("admin:connector");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:connectorContent");
			AuthScopeHelper.StoreValidScope("admin");
			AuthScopeHelper.StoreValidScope("admin:connector");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:connectorContent");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:connectorContent");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:connectorContent");
			AuthScopeHelper.StoreValidScope("admin");
			AuthScopeHelper.StoreValidScope("admin:connector");
		}

		/// <summary>
		/// All route paths below are relative to NancyHelper.ApiRoot plus "v2/". The service is
		/// created once per module instance and captured by every route lambda.
		/// </summary>
		public ContentConnectorsModule() : base(NancyHelper.ApiRoot + "v2/")
		{
			ContentConnectorsService service = new ContentConnectorsServiceImplementation();

			Post["/contentConnectors"] = parameters =>
			{
				var operationMetaData = new OperationMetaData("CreateConnector", "/contentConnectors", "Post");
				// Each route lists two auth schemes: None with no scopes, and OAuth2 with a pair
				// of accepted scopes.
				operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));
				operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[2]{ "admin", "admin:connector"} ));

				var connector = this.Bind<CreateConnectorSchema>();
				// The tenant comes from the engineTenantName header and is passed through
				// ExternalIdHelper.GetConfigForTenantName before use, the same way in every route.
				var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
				// The body check runs before any hook or service call, so a missing body never
				// reaches the hooks.
				Preconditions.IsNotNull(connector, "Required parameter: 'Connector' is missing at 'CreateConnector'");

				operationMetaData.AddParameter("Connector", connector);
				operationMetaData.AddParameter("engineTenantName", engineTenantName);

				// Parameters are added to the metadata before this call so the Before hook sees
				// the full set of inputs. The raw authorization header is handed to the hook along
				// with them.
				ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

				// There is no try/finally around the service call, so After runs only if the
				// service call and serialization return normally.
				Response result = FormatterExtensions.AsJson<object>(Response, service.CreateConnector(connector, engineTenantName));

				ApiCallHooks.After(operationMetaData);

				return result; 
			};

			Get["/contentConnectors/availableContent"] = parameters =>
			{
				var operationMetaData = new OperationMetaData("GetConnectorContentList", "/contentConnectors/availableContent", "Get");
				operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));
				operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[2]{ "read", "read:connectorContent"} ));

				var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
				var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Query);
				// The since, more, search and connectorId query values are optional and are passed
				// to the service as null when absent.
				var since = Parameters.ValueOf<NodaTime.ZonedDateTime?>(parameters, this.Context.Request, "since", ParameterType.Query);
				var more = Parameters.ValueOf<string>(parameters, this.Context.Request, "more", ParameterType.Query);
				var notImported = Parameters.ValueOf<bool?>(parameters, this.Context.Request, "notImported", ParameterType.Query);
				// An absent notImported becomes false. Because the default is applied before
				// AddParameter, the hooks see false rather than null.
				notImported = RequestHelper.ApplyDefault(notImported, false);
				var search = Parameters.ValueOf<string>(parameters, this.Context.Request, "search", ParameterType.Query);
				var includeAllMetadata = Parameters.ValueOf<bool?>(parameters, this.Context.Request, "includeAllMetadata", ParameterType.Query);
				// Same defaulting as notImported: an absent includeAllMetadata is recorded and
				// passed on as false.
				includeAllMetadata = RequestHelper.ApplyDefault(includeAllMetadata, false);

				operationMetaData.AddParameter("engineTenantName", engineTenantName);
				operationMetaData.AddParameter("connectorId", connectorId);
				operationMetaData.AddParameter("since", since);
				operationMetaData.AddParameter("more", more);
				operationMetaData.AddParameter("notImported", notImported);
				operationMetaData.AddParameter("search", search);
				operationMetaData.AddParameter("includeAllMetadata", includeAllMetadata);

				ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

				Response result = FormatterExtensions.AsJson<object>(Response, service.GetConnectorContentList(engineTenantName, connectorId, since, more, notImported, search, includeAllMetadata));

				ApiCallHooks.After(operationMetaData);

				return result; 
			};

			Get["/contentConnectors"] = parameters =>
			{
				var operationMetaData = new OperationMetaData("GetConnectorsList", "/contentConnectors", "Get");
				operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));
				operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[2]{ "admin", "admin:connector"} ));

				var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
				// Unlike the flags on the content route, this flag gets no default, so an absent
				// value reaches the metadata and the service as null.
				var includeAdditionalInstanceInformation = Parameters.ValueOf<bool?>(parameters, this.Context.Request, "includeAdditionalInstanceInformation", ParameterType.Query);

				operationMetaData.AddParameter("engineTenantName", engineTenantName);
				operationMetaData.AddParameter("includeAdditionalInstanceInformation", includeAdditionalInstanceInformation);

				ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

				Response result = FormatterExtensions.AsJson<object>(Response, service.GetConnectorsList(engineTenantName, includeAdditionalInstanceInformation));

				ApiCallHooks.After(operationMetaData);

				return result; 
			};

			Get["/contentConnectors/availableContent/refreshJobs/{refreshJobId}"] = parameters =>
			{
				var operationMetaData = new OperationMetaData("GetRefreshJobStatus", "/contentConnectors/availableContent/refreshJobs/{refreshJobId}", "Get");
				operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));
				operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[2]{ "read", "read:connectorContent"} ));

				// refreshJobId comes from the {refreshJobId} path segment. For a request ending in
				// refreshJobs/abc, it is "abc".
				var refreshJobId = Parameters.ValueOf<string>(parameters, this.Context.Request, "refreshJobId", ParameterType.Path);
				var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
				// Only the job id is checked here. The tenant value is passed on whatever
				// GetConfigForTenantName returned.
				Preconditions.IsNotNull(refreshJobId, "Required parameter: 'refreshJobId' is missing at 'GetRefreshJobStatus'");

				operationMetaData.AddParameter("refreshJobId", refreshJobId);
				operationMetaData.AddParameter("engineTenantName", engineTenantName);

				ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

				Response result = FormatterExtensions.AsJson<object>(Response, service.GetRefreshJobStatus(refreshJobId, engineTenantName));

				ApiCallHooks.After(operationMetaData);

				return result; 
			};

			Post["/contentConnectors/availableContent/refreshJobs"] = parameters =>
			{
				var operationMetaData = new OperationMetaData("RefreshConnectorContentListJob", "/contentConnectors/availableContent/refreshJobs", "Post");
				operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));
				operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[2]{ "read", "read:connectorContent"} ));

				var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
				// connectorId is an optional query value with no null check, so a refresh request
				// without it reaches the service with null.
				var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Query);

				operationMetaData.AddParameter("engineTenantName", engineTenantName);
				operationMetaData.AddParameter("connectorId", connectorId);

				ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

				Response result = FormatterExtensions.AsJson<object>(Response, service.RefreshConnectorContentListJob(engineTenantName, connectorId));

				ApiCallHooks.After(operationMetaData);

				return result; 
			};

			Post["/contentConnectors/remoteSearch"] = parameters =>
			{
				var operationMetaData = new OperationMetaData("SearchRemoteConnectorContent", "/contentConnectors/remoteSearch", "Post");
				operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));
				operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[2]{ "read", "read:connectorContent"} ));

				// The search criteria come from the request body bound to
				// ConnectorContentSearchSchema, which is why this search route is a POST rather
				// than a GET with query values.
				var searchInfo = this.Bind<ConnectorContentSearchSchema>();
				var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
				Preconditions.IsNotNull(searchInfo, "Required parameter: 'SearchInfo' is missing at 'SearchRemoteConnectorContent'");

				operationMetaData.AddParameter("SearchInfo", searchInfo);
				operationMetaData.AddParameter("engineTenantName", engineTenantName);

				ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

				Response result = FormatterExtensions.AsJson<object>(Response, service.SearchRemoteConnectorContent(searchInfo, engineTenantName));

				ApiCallHooks.After(operationMetaData);

				return result; 
			};

			Put["/contentConnectors/{connectorId}"] = parameters =>
			{
				var operationMetaData = new OperationMetaData("UpdateConnector", "/contentConnectors/{connectorId}", "Put");
				operationMetaData.AuthMethods.Add( AuthType.None, new OperationAuthMetadata( new string[0]));
				operationMetaData.AuthMethods.Add( AuthType.OAuth2, new OperationAuthMetadata( new string[2]{ "admin", "admin:connector"} ));

				// The connector id comes from the path, and the new settings come from the body
				// bound to UpdateConnectorSchema.
				var connectorId = Parameters.ValueOf<string>(parameters, this.Context.Request, "connectorId", ParameterType.Path);
				var connector = this.Bind<UpdateConnectorSchema>();
				var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
				// The checks run in order: the path id first, then the body. The id is recorded on
				// the metadata between the two checks, so a request with an id but no body has
				// already added connectorId when the body check fails.
				Preconditions.IsNotNull(connectorId, "Required parameter: 'connectorId' is missing at 'UpdateConnector'");

				operationMetaData.AddParameter("connectorId", connectorId);
				Preconditions.IsNotNull(connector, "Required parameter: 'Connector' is missing at 'UpdateConnector'");

				operationMetaData.AddParameter("Connector", connector);
				operationMetaData.AddParameter("engineTenantName", engineTenantName);

				ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

				// Whatever UpdateConnector returns is not used by this handler.
				service.UpdateConnector(connectorId, connector, engineTenantName);

				// This response is built here rather than from service output: status 204 No
				// Content, JSON content type and no body. It is created before After runs, so the
				// After hook runs after a successful update but before the response is returned.
				var result = new Response() {ContentType = "application/json", StatusCode = HttpStatusCode.NoContent}; 

				ApiCallHooks.After(operationMetaData);

				return result; 
			};
		}
	}
}
