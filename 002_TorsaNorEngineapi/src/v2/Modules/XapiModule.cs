/*
 * Registers the authorization scope names for xAPI pipe and credential routes with AuthScopeHelper
 * when the module type is first used, unless its full type name marks it as a plugin.
 */
using Nancy;
using Nancy.ModelBinding;
using NodaTime;
using TorsaNor.ScormContentPlayer.Logic.Api;
using System;
using System.Linq;

namespace TorsaNor.Engine.api.v2.Modules
{
	public sealed partial class XapiModule : NancyModule
	{
		/// <summary>
		/// Runs once per application domain, before the first use of XapiModule.
		/// </summary>
		static XapiModule()
		{
			// The lowercasing makes ".Plugins." match too; under the namespace shown here the name
			// lacks it, so SetupScopes runs.
			if (!typeof(XapiModule).FullName.ToLowerInvariant().Contains(".plugins."))
			{
				SetupScopes();
			}
		}

		/// <summary>
		/// Public, so callers can also register the scopes directly when the static constructor
		/// skipped them.
		/// </summary>
		public static void SetupScopes()
		{
			// Each scope goes in both resource-specific and generic form; several names, such as
			// "read", are passed more than once.
			AuthScopeHelper.StoreValidScope("write:xapipipe");
			AuthScopeHelper.StoreValidScope("write");
			AuthScopeHelper.StoreValidScope("write:xapicredential");
			AuthScopeHelper.StoreValidScope("write");
			AuthScopeHelper.StoreValidScope("delete:xapipipe");
			AuthScopeHelper.StoreValidScope("delete");
			AuthScopeHelper.StoreValidScope("delete:xapicredential");
			AuthScopeHelper.StoreValidScope("delete");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:xapipipe");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:xapipipe");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:xapicredential");
			AuthScopeHelper.StoreValidScope("read");
			AuthScopeHelper.StoreValidScope("read:xapicredential");
			AuthScopeHelper.StoreValidScope("write:xapipipe");
			AuthScopeHelper.StoreValidScope("write");
			AuthScopeHelper.StoreValidScope("write:xapicredential");
			AuthScopeHelper.StoreValidScope("write");
		}
	}

}
