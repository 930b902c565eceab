/*
 * Exposes the YouTube connector to the engine's plugin loader. The connector is offered only when
 * it is configured: `Implements` answers true only for `IContentConnector` with `configured` set,
 * and `GetConfiguredImplementation` builds a `YouTubeConnector` from the supplied configuration.
 * The unconfigured lookup and the about data throw `NotSupportedException`.
 */
using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.Engine.Plugins.ContentConnector.YouTube
{
    public class Plugin : EnginePlugin
    {
        #region Interface Implementation
        public string GetPluginName()
        {
            return "YouTube Content Connector";
        }

        public string GetPluginDescription()
        {
            return "Built-in plugin that provides connectivity to YouTube hosted content";
        }

        public string GetVersion()
        {
            return "1.0.0";
        }

        public string GetMinimumEngineVersion()
        {
            return "2020.";
        }

        public T GetImplementation<T>(Type t) where T : IEnginePluginImpl
        {
            throw new NotSupportedException();
        }

        public bool Implements(Type t, bool configured)
        {
            // Both conditions must hold, so an unconfigured request for `IContentConnector`
            // returns false.
            return configured && t.Equals(typeof(IContentConnector));
        }

        public T GetConfiguredImplementation<T>(Type t, PluginConfiguration config) where T : IEnginePluginImpl
        {
            // Going through `object` is needed because C# will not cast a concrete class straight
            // to a type parameter. The `t` argument is not checked, so a `T` that
            // `YouTubeConnector` does not implement fails with `InvalidCastException` at the cast.
            object o = new YouTubeConnector(config);
            return (T)o;
        }

        public System.Collections.Generic.IDictionary<string, string> GetPluginDataForAbout(ExternalConfiguration externalConfig)
        {
            throw new NotSupportedException();
        }
        #endregion Interface Implementation
    }

}
