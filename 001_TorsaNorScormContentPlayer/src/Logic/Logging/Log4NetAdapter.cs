using System;
using log4net;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using log4net.Config;

namespace TorsaNor.ScormContentPlayer.Logic.Logging
{
    /// <summary>
    /// This implementation of ILogger uses log4net as the logging implementaiton.  It is a wrapper class to
    /// allow for easy use of log4net while still providing a means for loose coupling with the logger.
    /// </summary>
    public class Log4NetAdapter : ILogger
    {
        /// <summary>
        /// Wraps a log4net logger behind ILogger so that callers do not reference log4net directly.
        /// </summary>
        private readonly log4net.ILog _logger;

        public Log4NetAdapter(log4net.ILog log)
        {
            this._logger = log;
        }

        #region Level Checking

        /// <summary>
        /// Check to see if the current log level is debug or higher
        /// </summary>
        public bool IsDebugEnabled
        {
            get
            {
                return _logger.IsDebugEnabled;
            }
        }

        /// <summary>
        /// Check to see if the current log level is info or higher
        /// </summary>
        public bool IsInfoEnabled
        {
            get
            {
                return _logger.IsInfoEnabled;
            }
        }

        /// <summary>
        /// Check to see if the current log level is warning or higher
        /// </summary>
        public bool IsWarningEnabled
        {
            // ILogger says "Warning" where log4net says "Warn"; the methods below map the names
            // the same way.
            get
            {
                return _logger.IsWarnEnabled;
            }
        }

        /// <summary>
        /// Check to see if the current log level is error or higher
        /// </summary>
        public bool IsErrorEnabled
        {
            get
            {
                return _logger.IsErrorEnabled;
            }
        }

        /// <summary>
        /// Check to see if the current log level is fatal or higher
        /// </summary>
        public bool IsFatalEnabled
        {
            get
            {
                return _logger.IsFatalEnabled;
            }
        }

        #endregion Level Checking

        #region Logging Methods

        public void Debug(object message)
        {
            _logger.Debug(message);
        }

        public void Debug(object message, Exception exception)
        {
            _logger.Debug(message, exception);
        }

        /// <summary>
        /// Formatting happens inside log4net and only when the level is enabled, so a disabled
        /// level does no formatting work.
        /// </summary>
        public void DebugFormat(string format, params object[] objects)
        {
            _logger.DebugFormat(format, objects);
        }

        public void Info(object message)
        {
            _logger.Info(message);
        }

        public void Info(object message, Exception exception)
        {
            _logger.Info(message, exception);
        }

        public void InfoFormat(string format, params object[] objects)
        {
            _logger.InfoFormat(format, objects);
        }

        public void Warning(object message)
        {
            _logger.Warn(message);
        }

        public void Warning(object message, Exception exception)
        {
            _logger.Warn(message, exception);
        }

        public void WarningFormat(string format, params object[] objects)
        {
            _logger.WarnFormat(format, objects);
        }

        public void Error(object message)
        {
            _logger.Error(message);
        }

        public void Error(object message, Exception exception)
        {
            _logger.Error(message, exception);
        }

        public void ErrorFormat(string format, params object[] objects)
        {
            _logger.ErrorFormat(format, objects);
        }

        public void Fatal(object message)
        {
            _logger.Fatal(message);
        }

        public void Fatal(object message, Exception exception)
        {
            _logger.Fatal(message, exception);
        }

        public void FatalFormat(string format, params object[] objects)
        {
            _logger.FatalFormat(format, objects);
        }

        #endregion Logging Methods
    }
}
