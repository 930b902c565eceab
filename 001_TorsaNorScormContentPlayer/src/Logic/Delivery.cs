/*
 * Holds one process-wide IDeliveryImplementation, set to a DefaultDeliveryImplementation by the
 * static constructor on first use of the class. The setter refuses null with ArgumentException,
 * yet ClearImplementation stores null after a debug log, so Implementation returns null until
 * another is assigned.
 */
using log4net;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public static class Delivery
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Delivery));

        static Delivery()
        {
            _implementation = new DefaultDeliveryImplementation();
        }

        private static IDeliveryImplementation _implementation;
        public static IDeliveryImplementation Implementation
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
            Logger.Debug("Clearing the currently selected delivery implementation.");
            _implementation = null;
        }
    }
}
