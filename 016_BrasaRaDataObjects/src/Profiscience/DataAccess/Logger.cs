/*
 * Writes to one log4net logger, putting ApplicationPrefix before each message when a prefix is
 * set. Error and Fatal then pass the level, the unprefixed message and the exception to any
 * DoAfterLog subscribers; Debug and Info never do. A subscriber that throws is caught and logged
 * as a warning, so the exception does not reach the caller of Error or Fatal.
 */
using System;
using log4net;

namespace Profiscience.DataAccess
{
    public delegate void AfterLogHandler(string level, string message, Exception exception);

    /// <summary>The application's log (log4net), with an optional handler called after each error.</summary>
    public class Logger
    {
        private static readonly ILog Log = LogManager.GetLogger("BrasaRa");

        /// <summary>Put before each message, e.g. "US".</summary>
        public static string ApplicationPrefix { get; set; }

        public static event AfterLogHandler DoAfterLog;

        public static bool DoAfterLogHandlerExists
        {
            get { return DoAfterLog != null; }
        }

        private static string Format(string message)
        {
            // Example: prefix "US" and message "Saved" give "US: Saved".
            return string.IsNullOrEmpty(ApplicationPrefix) ? message : ApplicationPrefix + ": " + message;
        }

        public static void Debug(string message)
        {
            Log.Debug(Format(message));
        }

        public static void Info(string message)
        {
            Log.Info(Format(message));
        }

        public static void Error(string message, Exception exception = null)
        {
            Log.Error(Format(message), exception);
            AfterLog("ERROR", message, exception);
        }

        public static void Fatal(string message, Exception exception = null)
        {
            Log.Fatal(Format(message), exception);
            AfterLog("FATAL", message, exception);
        }

        private static void AfterLog(string level, string message, Exception exception)
        {
            // Copied to a local so that an unsubscribe between the null test and the call cannot
            // leave null to invoke.
            AfterLogHandler handler = DoAfterLog;
            if (handler == null)
            {
                return;
            }
            try
            {
                // All handlers run in subscription order as one multicast call; if one throws, the
                // ones after it are skipped for this message.
                handler(level, message, exception);
            }
            catch (Exception ex)
            {
                Log.Warn("After-log handler failed", ex);
            }
        }
    }
}
