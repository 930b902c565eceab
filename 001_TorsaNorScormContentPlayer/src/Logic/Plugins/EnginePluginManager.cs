using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;

using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins

{
    /// <summary>
    /// Static registry filled once by LoadPlugins; plugins and contentVaultPlugins are plain
    /// collections, so lookups assume loading has finished before concurrent use.
    /// </summary>
    public class EnginePluginManager
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(EnginePluginManager));

        // contains all plugins
        private static IDictionary<string, EnginePlugin> plugins = new Dictionary<string, EnginePlugin>();

        // contains all plugin instances
        private static IDictionary<string, PluginInstanceContainer> pluginInstances = new ConcurrentDictionary<string, PluginInstanceContainer>();

        // plugin API (row 3/service name) implementations
        private static IDictionary<string, IEnginePluginImpl> apiServiceNameImpls = new ConcurrentDictionary<string, IEnginePluginImpl>();
        
		  private const string pluginClassSuffix = ".Plugin";

        private static string[] builtInPlugins
        {
            get
            {
                return new string[] { "ContentConnector.YouTube", 
                "ContentConnector.Lti11", "ContentConnector.Lti13", "ContentConnector.OnDemandRegistrationsXapi" };
            }
        }

        private static List<IContentVault> contentVaultPlugins = new List<IContentVault>();

        public static void LoadPlugins()

        {
            new List<string>();
            Logger.Info("Loading configured plugins");

            // read plugin configuration values
            ISystemSettings settings = ConfigurationManager.GetSystemSettings();
            string[] pluginsToStart = new string[0];
            try
            {
                pluginsToStart = settings.Plugins;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("One or more defined plugins are missing or are the wrong version.", e);
            }
            if (pluginsToStart.Length == 0)
            {
                Logger.Info("No add-on plugins configured");
            }

            // Built-in connectors are appended after the configured ones, so they are always
            // loaded even when no add-on plugins are configured.
            pluginsToStart = AppendEngineBuiltInPlugins(pluginsToStart);

            foreach (string plugin in pluginsToStart)
            {
                Logger.InfoFormat("Loading plugin: {0}", plugin);
                EnginePlugin p;
                try {
                    p = ConfigurableImplementations.CreateInstanceForConfigSetting<EnginePlugin>(plugin, "PLUGIN");
                } catch (Exception e) {
                    Logger.Error("Failed to create plugin instance: " + plugin, e);
                    throw;
                }

                // A repeated name replaces the earlier EnginePlugin, but apiServiceNameImpls and
                // contentVaultPlugins keep whatever the earlier entry already registered.
                if (plugins.ContainsKey(plugin))
                {
                    // has been re-added, fine, but log
                    Logger.Info("Entry for '" + plugin + "' already present in list of plugins. Will overwrite previous entry.");
                }

                // Throws before the plugin is stored, so a plugin that needs a newer engine never
                // enters the registry and aborts the whole load.
                CheckMinimumEngineVersion(p);

                // add to plugin class dictionary
                // not checking for uniqueness to allow multiple instances of a plugin class
                plugins[plugin] = p;


                // check if implements API service
                if (p.Implements(typeof(APIExtender), false))
                {
                    Type iface = typeof(APIExtender);
                    APIExtender ae = (APIExtender) p.GetImplementation<APIExtender>(iface);
                    // Scopes are registered before the service-name check, so a plugin whose
                    // service name is already taken still adds its scopes.
                    ae.RegisterApiScopes();

                    // register API service, cannot have two of the same video provider
                    if (!apiServiceNameImpls.ContainsKey(ae.GetApiServiceName()))
                    {
                        // The first plugin to claim a service name keeps it; later plugins with
                        // the same name are silently ignored.
                        apiServiceNameImpls[ae.GetApiServiceName()] = ae.GetApiServiceImplementation();
                    }
                }

                if (p.Implements(typeof(IContentVault), false))
                {
                    IContentVault iface = (IContentVault)p.GetImplementation<IContentVault>(typeof(IContentVault));
                    // Every vault is kept in load order, but GetContentVault only ever returns the
                    // first one.
                    contentVaultPlugins.Add(iface);
                }
            }
        }

        public static void ClearCache()
        {
            // Locks on the same dictionary as GetPluginInstanceContainer, so a clear cannot
            // interleave with a locked instantiate-and-store.
            lock (pluginInstances)
            {
                Logger.DebugFormat("Clearing Plugin Cache, had {0} entries", pluginInstances.Count);
                pluginInstances.Clear();
            }

            XapiPluginHelper.ClearCache();
            
        }

        /// <summary>
        /// Result keeps configured plugins first, then built-ins, e.g. {"A"} gives {"A",
        /// "ContentConnector.YouTube", "ContentConnector.Lti11", "ContentConnector.Lti13",
        /// "ContentConnector.OnDemandRegistrationsXapi"}.
        /// </summary>
        private static string[] AppendEngineBuiltInPlugins(String[] plugins)
        {
            String[] finalArray = new String[plugins.Length + builtInPlugins.Length];

            // Copy in loaded plugins
            int offset = 0;
            for (int i = 0; i < plugins.Length; i++)
                finalArray[offset++] = plugins[i];

            // Load in built-in plugins
            for (int i = 0; i < builtInPlugins.Length; i++)
                finalArray[offset++] = builtInPlugins[i];

            return finalArray;
        }

        /// <summary>
        /// Compares numbers left to right and throws InvalidOperationException when the engine is
        /// older; e.g. engine "2009.1" becomes "09.1" = {9, 1} against "2009.3" = {9, 3}, and fails
        /// on 1 &lt; 3.
        /// </summary>
        private static void CheckMinimumEngineVersion(EnginePlugin plugin)
        {
            string scormContentPlayerVersion = VersionHelper.GetScormContentPlayerVersion();
            string requiredVersion = plugin.GetMinimumEngineVersion();

            //Drop the first two characters of versions containing a year prefix like '2009.1'
            string regex = "\\d\\d\\d\\d\\..*";
            // The pattern is unanchored, so any four digits followed by a dot anywhere in the
            // string trigger the two-character trim, not only a leading year.
            Regex re = new Regex(regex);
            Match engineVersionMatches = re.Match(scormContentPlayerVersion);
            Match reqVersionMatches = re.Match(requiredVersion);
            if (engineVersionMatches.Length > 0)
            {
                scormContentPlayerVersion = scormContentPlayerVersion.Substring(2);
            }
            if (reqVersionMatches.Length > 0)
            {
                requiredVersion = requiredVersion.Substring(2);
            }

            int[] engineVersion = ParseVersion(scormContentPlayerVersion);
            int[] reqVersion = ParseVersion(requiredVersion);
            // A version that parses to a leading zero (e.g. non-numeric text) skips the check with
            // only a warning, so the plugin still registers.
            if ((engineVersion.Length == 0) || (engineVersion[0] == 0))
            {
                //There are scenarios where this occurs (such as when we have a development Engine build)
                //  In these cases, log in case we made a mistake and shouldn't be proceeding, but don't
                //  fail the plugin registration.
                Logger.WarningFormat("Couldn't determine if Engine version '{0}' meets plugin '{1}' minimum version requirement of '{2}'. Usually this happens when Engine is a development build.",
                    scormContentPlayerVersion, plugin.GetPluginName(), requiredVersion);

                return;
            }

            //This loop will involve how many ever times there are elements in the required version, which, 
            //  for all current known scenarios, is two (like {2009, 3} or {1, 11})
            for (int i = 0; i < reqVersion.Length; i++)
            {
                //Does the Engine version not have as many elements as the required version, or does the Engine
                //  version have a smaller current element than the required, then the plugin fails
                if ((engineVersion.Length < (i + 1)) || (engineVersion[i] < reqVersion[i]))
                {
                    throw new InvalidOperationException(
                        string.Format("Engine is version '{0}' which does not meet the plugin '{1}' minimum version requirement of '{2}'",
                                            scormContentPlayerVersion, plugin.GetPluginName(), requiredVersion));
                }
                else if (engineVersion[i] > reqVersion[i])
                {
                    //Done at this point - leaving this if statement since we don't want to skip subsequent 
                    //  elements in the version, for example, Engine 5.0 | 6.0 requirement on Engine 5.1
                    break;
                }
            }
        }

        /// <summary>
        /// Non-numeric parts become 0, e.g. "5.1-beta" gives {5, 0}; an empty string gives {0}.
        /// </summary>
        private static int[] ParseVersion(string version)
        {
            string[] stringOctets = version.Split('.');
            int[] verOctets = new int[stringOctets.Length];
            for (int i = 0; i < stringOctets.Length; i++)
            {
                int intOctet = 0;
                try
                {
                    intOctet = int.Parse(stringOctets[i]);
                }
                catch {} //All this does is convert any non-int values in the version to zeroes
                verOctets[i] = intOctet;
            }

            return verOctets;
        }

        public static EnginePlugin GetPlugin(String pluginClass)
        {
            if (plugins.ContainsKey(pluginClass))
                return plugins[pluginClass];
            return null;
        }

        public static APIExtender GetApiServiceImplementation(String serviceName)
        {
            if (apiServiceNameImpls.ContainsKey(serviceName))
                return apiServiceNameImpls[serviceName] as APIExtender;
            return null;
        }

        public static IContentVault GetContentVault(ExternalConfiguration extConfig)
        {
            if (contentVaultPlugins.Count>0)
                return contentVaultPlugins[0];

            return null;
        }

        /// <summary>
        /// Tries to get a plugin's singleton instance. Defaults to null if id not found. Throws exception if type is 
        /// not supported
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static T TryGetPluginSingletonInstance<T>(Type type, String id) where T : class, IEnginePluginImpl
        {
            // This path takes no lock, so two callers may both look up and store; the last store
            // wins.
            if (!pluginInstances.ContainsKey(id))
            {
                Logger.DebugFormat("No {0} singleton instance {1} cached, looking for instances",
                    type.FullName, id);
                // maybe a singleton instance of this type is available
                foreach (EnginePlugin p in plugins.Values)
                {
                    // When several plugins implement the type, the last one in dictionary order
                    // overwrites the earlier ones under the same id.
                    if (p.Implements(type, false))
                    {
                        /* Exists */
                        IEnginePluginImpl impl = p.GetImplementation<T>(type);
                        pluginInstances[id] = new PluginInstanceContainer(impl, p);
                        Logger.DebugFormat("Found and cached a {0} singleton instance with ID {1}",
                            type.FullName, id);
                    }
                }
            }

            if (!pluginInstances.ContainsKey(id))
            {
                // No such singleton exists, mark as null
                pluginInstances[id] = new PluginInstanceContainer(null, null);
                Logger.DebugFormat("No {0} singleton instance could be loaded for ID {1}, caching lack of an instance",
                    type.FullName, id);
            }

            // Returns null for a cached miss; the cast throws InvalidCastException if the cached
            // instance is not a T.
            return (T)pluginInstances[id].Instance;
        }

        /// <summary>
        /// Gets a plugin's singleton instance. Throws exception if id not found or if type is not supported
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static T GetPluginSingletonInstance<T>(Type type, String id) where T : class, IEnginePluginImpl
        {
            T pluginImplementation = TryGetPluginSingletonInstance<T>(type, id);

            if (pluginImplementation == null)
            {
                throw new InvalidOperationException("Could not load singleton plugin instance with ID " + id + " with Type " + type.ToString());
            }

            return pluginImplementation;
        }

        public static PluginInstanceContainer GetPluginInstanceContainer <T> (Type type, PluginConfigurationRepository ccr, String id, ExternalConfiguration externalConfig) where T : IEnginePluginImpl
        {
            // Cache key includes tenant id when externalConfig is given, so the same configuration
            // id yields separate instances per tenant.
            string key = GetPluginInstanceCacheKey(type, externalConfig, id);

            if (!pluginInstances.ContainsKey(key))
            {
                // haven't loaded a plugin instance with this configuration before

                // get configuration
                PluginConfiguration conf = ccr.GetPluginConfiguration(id, false, true);

                lock (pluginInstances)
                {
                    // check under lock to avoid race conditions
                    // (which would result in instantiating the same plugin twice)
                    if (!pluginInstances.ContainsKey(key))
                    {
                        // instantiate configured plugin, configuration is cached for
                        // faster access next time
                        if (plugins.ContainsKey(conf.PluginClass))
                        {
                            pluginInstances[key] = InstantiatePlugin<T>(type, externalConfig, conf);
                        }
                        else
                        {
                            throw new Exception("Could not load plugin with configurationId " +
                            conf.ConfigurationId + " or create one using plugin class " +
                            conf.PluginClass);
                        }
                    }
                }
            }

            // return from cache
            return pluginInstances[key];
        }

        public static T GetPluginInstance<T>(Type type, PluginConfigurationRepository ccr, String id, ExternalConfiguration externalConfig) where T : IEnginePluginImpl
        {
            return (T)GetPluginInstanceContainer<T>(type, ccr, id, externalConfig).Instance;
        }

        private static PluginInstanceContainer InstantiatePlugin<T>(Type type, ExternalConfiguration externalConfig, PluginConfiguration configuration) where T : IEnginePluginImpl {
            if (configuration == null) {
                throw new ArgumentNullException("Configuration must not be null.");
            }

            if (configuration.PluginClass == null)
            {
                throw new ArgumentNullException("Plugin class must not be null.");
            }

            if (!plugins.ContainsKey(configuration.PluginClass))
            {
                throw new ArgumentException(configuration.PluginClass + " is not available, see the 'plugins' configuration setting.");
            }
            EnginePlugin p = plugins[configuration.PluginClass];

            T pluginImplementation = p.GetConfiguredImplementation<T>(type, configuration);

            // Without a tenant, an implementation must opt in with IsGlobalConfigAllowed,
            // otherwise it throws ArgumentException.
            if (externalConfig == null && !((IEnginePluginImpl)pluginImplementation).IsGlobalConfigAllowed)
            {
                throw new ArgumentException(configuration.PluginClass + " may only be configured for tenants, not for the whole system.");
            }

            return new PluginInstanceContainer((IEnginePluginImpl)pluginImplementation, p);
        }

        /// <summary>
        /// Builds a throwaway instance only to surface errors; argument errors pass through as is,
        /// everything else is wrapped with its message.
        /// </summary>
        public static void ValidateConfiguration<T>(Type type, ExternalConfiguration externalConfig, PluginConfiguration configuration) where T : IEnginePluginImpl {
            try {
                InstantiatePlugin<T>(type, externalConfig, configuration);
            } catch (ArgumentException) {
                //thrown directly, just re-throw
                throw;
            } catch (Exception e) {
                //wrap
                throw new Exception("Failed to initialize plugin with this configuration: " + e.Message, e);
            }
        }

        /// <summary>
        /// E.g. id "cfg1" for type X gives "cfg1_X", or "7_cfg1_X" for tenant 7.
        /// </summary>
        private static string GetPluginInstanceCacheKey(Type type, ExternalConfiguration config, string pcId)
        {
            string key = pcId + "_" + type.ToString();
            if (config != null)
            {
                key = config.EngineTenant.Id + "_" + key;
            }
            return key;
        }

        /// <summary>
        /// Returns a copy so callers cannot change the registry through the result.
        /// </summary>
        public static IDictionary<String, EnginePlugin> GetPlugins()
        {
            IDictionary<String, EnginePlugin> plugList = new Dictionary<String, EnginePlugin>();
            foreach (String name in plugins.Keys)
            {
                plugList.Add(name,plugins[name]);
            }
            return plugList;
        }

        /// <summary>
        /// Value "Foo" loads assembly "TorsaNor.Engine.Plugins.Foo" and type
        /// "TorsaNor.Engine.Plugins.Foo.Plugin"; missing types throw instead of returning null.
        /// </summary>
        public static Type GetPluginType(string value)
        {
            string className = "TorsaNor.Engine.Plugins." + value + pluginClassSuffix;
            string assemblyName = "TorsaNor.Engine.Plugins." + value;
            System.Reflection.Assembly a = System.Reflection.Assembly.Load(assemblyName);
            return a.GetType(className, true);
        }

        /// <summary>
        /// Inverse of GetPluginType, e.g. "TorsaNor.Engine.Plugins.Foo.Plugin" gives "Foo".
        /// </summary>
        public static String GetPluginShorthandType(Type pluginType)
        {
            return pluginType.FullName.Replace("TorsaNor.Engine.Plugins.", "").Replace(pluginClassSuffix, "");
        }
    }

    /// <summary>
    /// Both members are null for a cached "no instance found" entry.
    /// </summary>
    public class PluginInstanceContainer
    {
        public IEnginePluginImpl Instance { get; set; }
        public EnginePlugin Plugin { get; set; }
        public PluginInstanceContainer(IEnginePluginImpl instance, EnginePlugin plugin)
        {
            Instance = instance;
            Plugin = plugin;
        }
    }
}
