using Nancy;
using Nancy.Bootstrapper;
using Nancy.Diagnostics;
using Nancy.TinyIoc;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.Engine.api.util
{
    /**
     * This file is used to bootstrap Nancy into our app. More info can be found at: https://github.com/NancyFx/Nancy/wiki/Bootstrapper.
     * 
     * Relevant points:
     * NancyModules can automatically find (by convention) modules in the same assemblies as the owning bootstrapper implementation.
     * 
     * NancyModules will be automatically discovered by the bootstrapper since it also derives from DefaultNancyBootstrapper.
     * See http://nancyfx.org/#discovery
     */
    public class ApiBootstrapper : DefaultNancyBootstrapper
    {
        public const string NancyDashboardPath = "/api/_Nancy";
        /// <summary>
        /// The diagnostics dashboard is served under NancyDashboardPath and protected by the
        /// configured console password.
        /// </summary>
        protected override DiagnosticsConfiguration DiagnosticsConfiguration => new DiagnosticsConfiguration
        {
            Password = ConfigurationManager.GetSystemSettings().NancyConsolePassword,
            Path = NancyDashboardPath
                
        };

        protected override void ApplicationStartup(TinyIoCContainer container, IPipelines pipelines)
        {
            // With no console password set, diagnostics are switched off completely rather than
            // left open without a password.
            if (string.IsNullOrEmpty(ConfigurationManager.GetSystemSettings().NancyConsolePassword))
            {
                container.Register<IDiagnostics, DisabledDiagnostics>();
            }
            // A global static setting: HEAD requests are answered by the matching GET routes.
            StaticConfiguration.EnableHeadRouting = true;
        }
        protected override void ConfigureApplicationContainer(TinyIoCContainer container)
        {
        }

    }
}
