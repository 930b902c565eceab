/*
 * Holds one process-wide IImportImplementation, set to a DefaultImportImplementation by the static
 * constructor on first use of the class. The setter refuses null with ArgumentException, while
 * ClearImplementation stores null after a debug log, so Implementation returns null until a new
 * one is assigned.
 */
using log4net;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class Import
    {
        private static readonly ILogger Logger =  LoggingFacade.GetLogger(typeof(Import));

        static Import()
        {
            _implementation = new DefaultImportImplementation();
        }

        private static IImportImplementation _implementation;
        public static IImportImplementation Implementation
        {
            get { return _implementation; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("value");
                }
                _implementation = value;
            }
        }

        public static void ClearImplementation()
        {
            Logger.Debug("Clearing the currently selected Import implementation.");
            _implementation = null;
        }
    }
}
