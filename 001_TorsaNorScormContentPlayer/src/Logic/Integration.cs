using System;
using System.Collections.Generic;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Holds the integration the engine calls back into. A host sets it (SetImplementation or the
    /// Implementation setter); otherwise it is loaded on first use from the LogicIntegrationAssemblyName
    /// and LogicIntegrationClassName settings of the application configuration file.
    /// </summary>
    public static class Integration
    {
        #region Variables

        private const string DefaultAssemblyName = "TorsaNor.Engine.api";
        private const string DefaultClassName = "TorsaNor.Engine.api.implementation.ApiIntegration";

        private static readonly object SyncRoot = new object();
        private static readonly List<IBackgroundProcessor> BackgroundProcessors = new List<IBackgroundProcessor>();
        private static DefaultIntegration _implementation;
        private static bool pluginsLoaded;
        private static bool pipesStarted;

        #endregion

        #region Properties

        public static DefaultIntegration Implementation
        {
            get
            {
                DefaultIntegration current = _implementation;
                if (current != null)
                {
                    return current;
                }
                lock (SyncRoot)
                {
                    if (_implementation == null)
                    {
                        SetImplementation(LoadConfiguredImplementation(), false);
                    }
                    return _implementation;
                }
            }
            set
            {
                SetImplementation(value, false);
            }
        }

        public static bool HasIntegrationLoaded
        {
            get { return _implementation != null; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes the given integration the current one. Unless skipAfterLoaded is true, its
        /// AfterIntegrationLoaded hook runs (which may start background processors).
        /// </summary>
        public static void SetImplementation(DefaultIntegration implementation, bool skipAfterLoaded)
        {
            if (implementation == null) { throw new ArgumentNullException("implementation"); }

            lock (SyncRoot)
            {
                _implementation = implementation;
            }
            if (!skipAfterLoaded)
            {
                // The engine starts here: its plugins (the built-in content connectors and any in
                // the Plugins setting) are loaded once, with the integration's settings.
                if (!pluginsLoaded)
                {
                    Plugins.EnginePluginManager.LoadPlugins();
                    pluginsLoaded = true;
                }
                implementation.AfterIntegrationLoaded();
                // From the engine's start on, statement pipes forward stored statements and expired launch tokens are deleted in the background (xAPI on).
                if (!pipesStarted && ConfigurationManager.GetSystemSettings().XapiEnabled)
                {
                    pipesStarted = true;
                    StartBackgroundProcessor(TinCan.StatementPipe.StatementForwardAsyncProcessor.Instance);
                    StartBackgroundProcessor(TinCan.TokenDeletionProcessor.Instance);
                }
            }
        }

        public static void ClearImplementation()
        {
            lock (SyncRoot)
            {
                _implementation = null;
            }
        }

        /// <summary>
        /// Starts a background processor and remembers it so TearDown can clean it up.
        /// </summary>
        public static void StartBackgroundProcessor(IBackgroundProcessor processor)
        {
            lock (BackgroundProcessors)
            {
                BackgroundProcessors.Add(processor);
            }
            processor.Start();
        }

        /// <summary>
        /// Stops the background processors started through this class and forgets the integration.
        /// </summary>
        public static void TearDown()
        {
            List<IBackgroundProcessor> processors;
            lock (BackgroundProcessors)
            {
                processors = new List<IBackgroundProcessor>(BackgroundProcessors);
                BackgroundProcessors.Clear();
            }
            foreach (IBackgroundProcessor processor in processors)
            {
                try
                {
                    processor.Cleanup();
                }
                catch (Exception e)
                {
                    LoggingFacade.GetLogger(typeof(Integration)).Error("Error cleaning up background processor", e);
                }
            }
            ClearImplementation();
        }

        #endregion

        #region Private Methods

        private static DefaultIntegration LoadConfiguredImplementation()
        {
            string assemblyName = null;
            string className = null;
            try
            {
                var settings = __BaseConfigurationManager.ConfigFileSettings;
                assemblyName = settings.LogicIntegrationAssemblyName;
                className = settings.LogicIntegrationClassName;
            }
            catch (Exception e)
            {
                LoggingFacade.GetLogger(typeof(Integration)).Debug("Integration settings could not be read, using the defaults", e);
            }
            if (string.IsNullOrEmpty(assemblyName)) { assemblyName = DefaultAssemblyName; }
            if (string.IsNullOrEmpty(className)) { className = DefaultClassName; }

            Type implType = null;
            try
            {
                implType = Assembly.Load(assemblyName).GetType(className, false);
            }
            catch (System.IO.IOException)
            {
                // The api integration is built into this assembly; look for the class here.
            }
            if (implType == null)
            {
                implType = typeof(Integration).Assembly.GetType(className, true);
            }
            return (DefaultIntegration)Activator.CreateInstance(implType);
        }

        #endregion
    }
}
