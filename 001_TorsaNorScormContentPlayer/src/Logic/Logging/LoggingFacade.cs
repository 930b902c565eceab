/*
 * Hands out ILogger wrappers around log4net loggers and exposes the thread context adapter. The
 * static constructor runs XmlConfigurator.Configure once, before the first GetLogger call or
 * LoggingContext access, so loggers are created only after log4net has loaded its XML
 * configuration. Each GetLogger call returns a new Log4NetAdapter.
 */
using System;
using Logger = log4net.ILog;
using log4net.Config;


namespace TorsaNor.ScormContentPlayer.Logic.Logging
{
#pragma warning disable 612
    public class LoggingFacade
    {
#pragma warning restore 612

        //This is a facade for a properties class that holds
        // all the properties needed for Logging.
        public static readonly ILoggingThreadContext LoggingContext;  

        static LoggingFacade()
        {
            LoggingContext = Log4NetThreadContextAdapter.Instance;

            XmlConfigurator.Configure();
        }

        private static ILogger GetLogger(Logger log)
        {
            return new Log4NetAdapter(log);
        }

        public static ILogger GetLogger(string name)
        {

            return GetLogger(log4net.LogManager.GetLogger(name));
        }

        public static ILogger GetLogger(Type type)
        {
            return GetLogger(log4net.LogManager.GetLogger(type));
        }

        public static void ClearContext() {
            LoggingContext.Clear();
        }
    }
}
