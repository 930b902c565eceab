/*
 * Plugin entry point that hands the engine a configured OnDemandRegistrationsXapi connector and
 * describes the plugin. Unconfigured requests for an implementation are not supported.
 */
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using System;
using System.Collections.Generic;

namespace TorsaNor.Engine.Plugins.ContentConnector.OnDemandRegistrationsXapi 
{
	public class Plugin : EnginePlugin
	{
		public Plugin ()
		{
		}

		/// <summary>
		/// The requested Type is ignored, and each call builds a new connector from config. The
		/// cast throws at run time if T is not a type the connector implements.
		/// </summary>
		public T GetConfiguredImplementation<T>(Type t, PluginConfiguration config) where T : IEnginePluginImpl
		{
			object o = new OnDemandRegistrationsXapi(config);
			return (T)o;
		}

		public T GetImplementation<T>(Type t) where T : IEnginePluginImpl
		{
			throw new NotSupportedException();
		}

		public string GetMinimumEngineVersion()
		{
			return "2020.";
		}

		public IDictionary<string, string> GetPluginDataForAbout(ExternalConfiguration externalConfig)
		{
			throw new NotSupportedException();
		}

		public string GetPluginDescription()
		{
			return "Associates incoming xAPI statements with registrations -- creating registrations, learners, and packages as needed to do so.";
		}

		public string GetPluginName()
        {
            return "On Demand Registrations - xAPI";
        }

		public string GetVersion()
		{
			return "1.0.0";
		}

		/// <summary>
		/// Reports support only for configured requests whose type the connector class can be
		/// assigned to.
		/// </summary>
		public bool Implements(Type t, bool configured)
		{
			return configured && t.IsAssignableFrom(typeof(OnDemandRegistrationsXapi));
		}
    }
}
