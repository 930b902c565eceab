/*
 * Engine plugin descriptor for the LTI 1.3 connector: it reports name, description and version
 * strings, says which plugin interfaces it offers, and hands out instances. An unconfigured
 * request for the API extender gets a Lti13ServiceImplementation made by reflection, and every
 * configured request gets a new Lti13Connector built from the supplied configuration.
 */
using System;
using System.Collections.Generic;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13
{
    public class Plugin : EnginePlugin
    {
        public string GetPluginName()
        {
            return "LTI 1.3 Content Connector";
        }

        public string GetPluginDescription()
        {
            return "Plugin that provides LTI 1.3 functionality";
        }

        public string GetVersion()
        {
            return "1.0.0";
        }

        public string GetMinimumEngineVersion()
        {
            return "2020.";
        }

        /// <summary>
        /// Only APIExtender is handled here and any other type throws, which matches Implements
        /// listing APIExtender as the sole unconfigured type.
        /// </summary>
        public T GetImplementation<T>(Type t) where T : IEnginePluginImpl
        {
            if (t.Equals(typeof(APIExtender)))
            {
                return (T)ReflectionUtils.CreateInstanceOfClass(typeof(Lti13ServiceImplementation), null, null);
            }
            throw new NotImplementedException("LTI 1.3 Plugin does not implement an unconfigured " + t.FullName);
        }

        public bool Implements(Type t, bool configured)
        {
            return (configured && (t.Equals(typeof(IContentConnector)) || t.Equals(typeof(IImportMetadataContentConnector)) || t.Equals(typeof(ILtiCredentialsContentConnector)))) || (!configured && t.Equals(typeof(APIExtender)));
        }

        /// <summary>
        /// The requested type is not checked; casting through IEnginePluginImpl lets the generic
        /// cast compile, and it fails at run time if Lti13Connector is not a T.
        /// </summary>
        public T GetConfiguredImplementation<T>(Type t, PluginConfiguration config) where T : IEnginePluginImpl
        {
            var impl = new Lti13Connector(config);
            return (T)(IEnginePluginImpl)impl;
        }

        public IDictionary<string, string> GetPluginDataForAbout(ExternalConfiguration externalConfig)
        {
            throw new NotImplementedException();
        }
    }
}
