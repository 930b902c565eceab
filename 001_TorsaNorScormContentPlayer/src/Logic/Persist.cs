using System;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class Persist
    {
        #region Variables

        private static readonly ILogger Logger;
        private static IPersistImplementation _implementation;

        #endregion

        #region Properites

        public static IPersistImplementation Implementation
        {
            get
            {
                if (_implementation == null)
                {
                    throw new InvalidOperationException(
                        "Accessed Persistence layer before it has been loaded. " +
                        "This probably means that the `DataPersistenceEngine` setting is missing from your configuration file.");
                }

                return _implementation;
            }
            set
            {
                Logger.Debug("Setting new persistence layer programmatically.");

                // Null is rejected here; use ClearImplementation to empty the slot.
                if (value == null) { throw new ArgumentNullException("value"); }

                _implementation = value;
            }
        }

        #endregion

        #region Constructors

        static Persist()
        {
            Logger = LoggingFacade.GetLogger(typeof(Persist));

            IBaseSettings settings = ConfigurationManager.GetBaseSettings();
            string className = settings.DataPersistencePersistClassName;
            // An empty or absent class name selects the SQL-backed default.
            if (string.IsNullOrEmpty(className))
            {
                _implementation = new SqlPersistImplementation();
                return;
            }

            // Runs only when a class name is configured; the assembly name comes from the same
            // settings, and a load failure here surfaces as a TypeInitializationException, leaving
            // Persist unusable for the rest of the process.
            Assembly implAssembly = Assembly.Load(settings.DataPersistenceAssemblyName);
            // Passing true makes a missing type throw instead of returning null, so the cast below
            // never sees a null type.
            Type implType = implAssembly.GetType(className, true);
            // The configured type needs a public parameterless constructor and must implement
            // IPersistImplementation, or the cast throws.
            _implementation = (IPersistImplementation)Activator.CreateInstance(implType);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The Persist.Implementation is an
        /// IPersistImplementation. During testing it's handy to be able to 
        /// replace the Implementation with a mock implementation in order to test
        /// persistence independently, and test behavior which needs persistence
        /// without requiring the database to already be built.
        /// This method allows you to clear the currently set Implementation (which
        /// is by default the SqlPersistImplementation), and then set it.
        /// </summary>
        public static void ClearImplementation()
        {
            Logger.Debug("Clearing the currently selected persistence layer.");

            // After clearing, reading Implementation throws until a new value is assigned; the
            // static constructor does not run again.
            _implementation = null;
        }

        #endregion
    }
}
