/*
 * Chooses, once per application domain, the implementation behind all dispatch operations. The
 * static constructor runs the selection before Implementation is first read. Selection tries to
 * load a separate dispatch assembly by name and create an instance of a named class from it by
 * reflection. If any step throws, a default implementation is used instead, so callers always get
 * a non-null Implementation. Because the field is static readonly, the choice cannot change
 * without restarting the application domain.
 */
using System;
using System.Reflection;

using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

using DbRow = TorsaNor.ScormContentPlayer.DataHelp.DbRow;
using ScormContentPlayerApplicationException = TorsaNor.ScormContentPlayer.Logic.ScormContentPlayerApplicationException;
using Configuration = TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic.Dispatch
{
    public static class DispatchManager {
        private const string DISPATCH_ASSEMBLY_NAME = "TorsaNor.Engine.Dispatch";
        private const string DISPATCH_CLASS_NAME = "com.torsanor.scormengine.dispatch.DispatchManagerImplementation";
        
        private static readonly IDispatchManagerImplementation _implementation;
        private static readonly ILogger _logger = LoggingFacade.GetLogger(typeof(DispatchManager));

        static DispatchManager()
        {
            _implementation = GetDispatchManagerImplementation();
        }

        public static IDispatchManagerImplementation Implementation
        {
            get { return _implementation; }
        }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on the named type. A
        /// missing assembly, a missing type or constructor, or a failed cast is caught by the
        /// catch-all below and leads to the default implementation.
        /// </summary>
        private static IDispatchManagerImplementation GetDispatchManagerImplementation()
        {
            try
            {
                var dispatchNamedAssembly = Assembly.Load(DISPATCH_ASSEMBLY_NAME);
                var implementationType = dispatchNamedAssembly.GetType(DISPATCH_CLASS_NAME, /* throwOnError */ true);
                _logger.Info("Dispatch Add-On available.");
                return (IDispatchManagerImplementation)Activator.CreateInstance(implementationType);
            }
            catch (Exception)
            {
                _logger.Info("Dispatch Add-On not available - using default DispatchManager implementation.");
                return new DefaultDispatchManagerImplementation();
            }
        }
    }
}
