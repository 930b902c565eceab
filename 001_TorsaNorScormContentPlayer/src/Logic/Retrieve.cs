/*
 * Holds one process-wide IRetrieveImplementation, chosen when the class is first used. By default
 * it is the SQL implementation; otherwise it is a type named in the settings, loaded by reflection
 * from the configured assembly. Callers reach it through Implementation. The setter can swap it at
 * run time, and ClearImplementation empties it, after which the getter throws until a new one is
 * set.
 */
using System;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class Retrieve
    {
        static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (Retrieve));
        /// <summary>
        /// Shared by every caller through the static property, so replacing it affects all later
        /// retrievals.
        /// </summary>
        static IRetrieveImplementation _implementation;

        /// <summary>
        /// Static constructor to guarantee only 1 expensive initialization of background 
        /// resources.
        /// </summary>
        static Retrieve()
        {
            IBaseSettings settings = ConfigurationManager.GetBaseSettings();
            string implementationTypeName = settings.DataPersistenceRetrieveClassName;
            // A null or empty class name selects SqlRetrieveImplementation, and no assembly is
            // loaded.
            if (string.IsNullOrEmpty(implementationTypeName)) // if not set, use default
            {
                _implementation = new SqlRetrieveImplementation();
            }
            else // Custom Retrieve Implementation 
            {
                Assembly implAssembly = Assembly.Load(settings.DataPersistenceAssemblyName);
                // With throwOnError true, a wrong type name throws here, so the static constructor
                // fails instead of leaving the field null.
                Type implType = implAssembly.GetType(implementationTypeName, true);
                // Activator.CreateInstance needs a public parameterless constructor, and the cast
                // throws if the type does not implement IRetrieveImplementation.
                _implementation = ((IRetrieveImplementation) Activator.CreateInstance(implType));
            }
        }

        /// <summary>
        /// Gets the instance of the currently selected Retrieve layer.
        /// </summary>
        /// <exception cref="InvalidOperationException">Throws an InvalidOperationException
        /// if you try to retrieve the Retrieve layer and it's not been loaded.</exception>
        public static IRetrieveImplementation Implementation
        {
            get
            {
                // The static constructor either sets the field or throws, so this is reached only
                // after ClearImplementation.
                if (_implementation == null) throw new InvalidOperationException(
                                                           "Accessed Retrieval layer before it " +
                                                           "has been loaded. This probably means that" +
                                                           " the `DataPersistenceEngine` setting " +
                                                           "is missing from your configuration file."
                    );
                return _implementation;
            }
            set
            {
                Logger.Debug("Setting new retreival layer programmatically.");
                // Null is rejected here; ClearImplementation is the way to empty the field.
                if (value == null) throw new ArgumentNullException("value");
                _implementation = value;
            }
        }

        public static void ClearImplementation()
        {
            Logger.Debug("Clearing the currently selected retrieval layer.");
            _implementation = null;
        }
    }
}
