using Nancy;
using NodaTime;
using Nancy.Responses;
using Nancy.ModelBinding;
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    /// <summary>
    /// Sealed Nancy module; its static constructor is the only place in this type where SetupScopes
    /// is called.
    /// </summary>
    public sealed class RegistrationModule : NancyModule
    {
        /// <summary>
        /// Runs once per type load, before the first use of the module, so the scopes are already
        /// stored before any route in this type can be reached. The name test is lowercased first,
        /// so a namespace segment such as ".Plugins." also counts as a plugin copy and registers
        /// nothing.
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
                SetupScopes();
            }
        }
        
        /// <summary>
        /// Public so that the scopes can also be registered without relying on the static
        /// constructor. Each call adds one scope string that the service will accept, in both the
        /// broad form ("read", "write", "delete") and the form limited to registrations.
        /// </summary>
        public static void SetupScopes()
        {
AuthScopeHelper.StoreValidScope("read");
AuthScopeHelper.StoreValidScope("read:registration");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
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
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
AuthScopeHelper.StoreValidScope("write");
AuthScopeHelper.StoreValidScope("write:registration");
        }
    }
}
