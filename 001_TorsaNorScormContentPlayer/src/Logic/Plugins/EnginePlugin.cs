/*
 * Declares a plugin descriptor with a name, description, version and minimum engine version. Its
 * lookups check whether the plugin implements a type and return that implementation, either plain
 * or built from a plugin configuration, plus key-value data for an about listing.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public interface EnginePlugin
    {

        string GetPluginName();

        string GetPluginDescription();

        string GetVersion();

        string GetMinimumEngineVersion();

        T GetImplementation<T>(Type t) where T : IEnginePluginImpl;

        T GetConfiguredImplementation<T>(Type t, PluginConfiguration config) where T : IEnginePluginImpl;

        bool Implements(Type t, bool configured);

        IDictionary<string, string> GetPluginDataForAbout(ExternalConfiguration externalConfig);

    }
}
