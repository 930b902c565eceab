/*
 * Serves two JSON GET routes under the v2 API root: general information and a user count. Each
 * handler declares its allowed auth methods and scopes on an OperationMetaData, resolves a tenant
 * configuration from the engineTenantName header, and records its inputs. It then calls
 * ApiCallHooks.Before with the authorization header, calls the service, and calls
 * ApiCallHooks.After. Scope names are registered when the type is first initialized.
 */
using System;


using Nancy;

using TorsaNor.ScormContentPlayer.Logic.Api;


using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;

using NodaTime;
using TorsaNor.Engine.api.v2.Utils;
namespace TorsaNor.Engine.api.v2.Modules
{
	public sealed class AboutModule : NancyModule
	{
		static AboutModule()
		 {
			 // The name is lowercased first, so a namespace segment such as ".Plugins." also skips
			 // scope registration.
			 if(! typeof(AboutModule).FullName.ToLowerInvariant().Contains(".plugins."))
			 {
			 	SetupScopes();
			}
		}
		public static void SetupScopes()
		{
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:about");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:about");
		}	
		
		public AboutModule() : base( NancyHelper.ApiRoot + "v2/" )
		{
			
			// This single service instance is captured by both route handlers of this module
			// instance.
			AboutService svc = new AboutServiceImplementation();
			
				Get["/about"] = parameters => {
					OperationMetaData meta = new OperationMetaData("GetAbout", "/about", "Get");
					meta.AuthMethods
						.Add(AuthType.NONE, new OperationAuthMetadata(new string[0]));

meta.AuthMethods
						.Add(AuthType.EXTERNAL, new OperationAuthMetadata(new string[] { "read", "read:about" }));
					

			// The resolved tenant configuration is both recorded on the metadata and passed to the
			// service.
			var i = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header))
				;			meta.AddParameter("engineTenantName",i);



ApiCallHooks.Before(meta,
 Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
 

// If Before or the service call throws, After is never reached.
Response v = 
Response.AsJson(svc.GetAbout(i));
ApiCallHooks.After(meta);
return v;
};
					

		
				Get["/about/userCount"] = parameters => {
					OperationMetaData meta = new OperationMetaData("GetUserCount", "/about/userCount", "Get");
					meta.AuthMethods
						.Add(AuthType.NONE, new OperationAuthMetadata(new string[0]));

meta.AuthMethods
						.Add(AuthType.EXTERNAL, new OperationAuthMetadata(new string[] { "read", "read:about" }));
					

			// Declaring these as dynamic makes the GetUserCount call bind at runtime. Since and
			// until are nullable, so either query value may be absent.
			dynamic i = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header))
				, s = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query)
				, u = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query)
				;			meta.AddParameter("engineTenantName",i);
			meta.AddParameter("since",s);
			meta.AddParameter("until",u);



ApiCallHooks.Before(meta,
 Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
 

Response v = 
Response.AsJson(svc.GetUserCount(i, s, u));
ApiCallHooks.After(meta);
return v;
};
					

		}
	}
}
