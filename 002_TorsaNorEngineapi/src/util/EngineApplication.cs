using System;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.util
{
    /// <summary>
    /// The engine's own application (002_TorsaNorEngineapi/app/Global.asax). At its start the engine creates the integration
    /// that its settings name (LogicIntegrationAssemblyName, LogicIntegrationClassName; by default ApiIntegration), which loads
    /// the plugins and starts the background processors before the first request reaches the API or a page.
    /// </summary>
    public class EngineApplication : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            Start();
        }

        public static DefaultIntegration Start()
        {
            return Integration.Implementation;
        }
    }
}
