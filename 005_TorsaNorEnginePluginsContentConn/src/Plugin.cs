/*
 * Registers the LTI 1.1 connector with the engine by reporting name, description and version
 * strings. It claims the three connector interfaces only when a configuration is supplied. It then
 * builds a new Lti11Connector from that configuration on each request. Unconfigured
 * implementations and about-page data are not supported.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti11
{
    public class Plugin : EnginePlugin
    {
        public String GetPluginName()
        {
            return "LTI 1.1 Content Connector";
        }

        public String GetPluginDescription()
        {
            return "Plugin that provides LTI 1.1 functionality";
        }

        public String GetVersion()
        {
            return "1.0.0";
        }

        public String GetMinimumEngineVersion()
        {
            return "2020.";
        }

        public T GetImplementation<T>(Type t) where T : IEnginePluginImpl
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// With configured false this is false for every type, so the engine has to go through
        /// GetConfiguredImplementation.
        /// </summary>
        public bool Implements(Type t, bool configured)
        {
            return configured && (t.Equals(typeof(IContentConnector)) || t.Equals(typeof(IImportMetadataContentConnector))
                || t.Equals(typeof(ILtiCredentialsContentConnector)));
        }

        /// <summary>
        /// The type argument is not checked, and each call constructs a fresh connector, so config
        /// validation errors surface here as ArgumentException.
        /// </summary>
        public T GetConfiguredImplementation<T>(Type t, PluginConfiguration config) where T : IEnginePluginImpl
        {
            return (T)(IEnginePluginImpl)new Lti11Connector(config);
        }

        public IDictionary<string, string> GetPluginDataForAbout(ExternalConfiguration externalConfig)
        {
            throw new NotSupportedException();
        }
    }
}
