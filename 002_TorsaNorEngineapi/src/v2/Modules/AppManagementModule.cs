/*
 * Registers a fixed list of admin scope names through AuthScopeHelper.StoreValidScope. The static
 * constructor does this once per application domain, but only when the class's full type name has
 * no ".plugins." segment. SetupScopes is public, so callers may run it themselves, and nothing
 * here stops it from running more than once.
 */
namespace TorsaNor.Engine.api.v2.Modules
{
    using Nancy;
    using Nancy.Security;

    using Sharpility.Extensions;

    using ScormContentPlayer.Logic.Api;

    /// <summary>
    /// Module containing the app management endpoints.
    /// </summary>
    public sealed partial class AppManagementModule : NancyModule
    {
        #region Construction

        /// <summary>
        /// Static ctor.
        /// Performs one time init of this API type.
        /// </summary>
        static AppManagementModule()
        {
            // The full name is lower-cased first, so a namespace segment such as ".Plugins." also
            // matches. Here the name is TorsaNor.Engine.api.v2.Modules.AppManagementModule, which
            // has no such segment, so registration runs.
            if (!typeof(AppManagementModule).FullName.ToLowerInvariant().Contains(".plugins."))
            {
                // A direct call to SetupScopes triggers this static constructor first. With this
                // namespace, that first direct call therefore registers the list twice.
                SetupScopes();
            }
        }

        /// <summary>
        /// Setup scopes.
        /// </summary>
        public static void SetupScopes()
        {
            // The names are stored in this fixed order, with repeats. "admin" is passed many
            // times, and every suffixed scope except "admin:createTenant" appears more than once.
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:writeCredential");
            AuthScopeHelper.StoreValidScope("admin:createTenant");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:writeCredential");
            AuthScopeHelper.StoreValidScope("admin:writeConfiguration");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:writeCredential");
            AuthScopeHelper.StoreValidScope("admin:deleteData");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:deleteData");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:writeConfiguration");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:read");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:read");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:read");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:read");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:deleteData");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:writeConfiguration");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:writeCredential");
            AuthScopeHelper.StoreValidScope("admin:writeConfiguration");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin");
            AuthScopeHelper.StoreValidScope("admin:writeCredential");
        }

        #endregion
    }
}
