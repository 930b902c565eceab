using System;
using Nancy;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Modules
{
    public sealed class Lti13Module : NancyModule
    {
        /// <summary>
        /// The runtime runs this once per AppDomain, before the type is first used.
        /// </summary>
        static Lti13Module()
        {
            // Lowercasing first makes the namespace match case-insensitive, so ".Plugins." in the
            // type's full name counts as a plugin.
            bool isPlugin = typeof(Lti13Module).FullName.ToLowerInvariant().Contains(".plugins.");
            if ( !isPlugin )
            {
                SetupScopes();
            }
        }

        /// <summary>
        /// Public, so the scopes can also be registered by calling this directly.
        /// </summary>
        public static void SetupScopes()
        {
            //Scopes for result fetch
            AuthScopeHelper.StoreValidScope( "https://purl.imsglobal.org/spec/lti-ags/scope/result.readonly" );
            AuthScopeHelper.StoreValidScope( "https://purl.imsglobal.org/spec/lti-ags/scope/result.readonly" );

            //Scopes for lms functions
            AuthScopeHelper.StoreValidScope( "lti13:registration" );
            AuthScopeHelper.StoreValidScope( "admin" );
            AuthScopeHelper.StoreValidScope( "admin:connector" );
            AuthScopeHelper.StoreValidScope( "https://purl.imsglobal.org/spec/lti-ags/scope/score" );
        }
    }
}
