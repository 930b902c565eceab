/*
 * Declares a logging contract with five levels: debug, info, warning, error and fatal. Each level
 * has an enabled flag and three calls: one for a message, one for a message with an exception, and
 * one for a format string with its arguments.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Logging
{
    public interface ILogger
    {
        /// <summary>
        /// Each level has its own flag, so a caller can check it before building a costly message.
        /// </summary>
        bool IsDebugEnabled { get; }

        bool IsInfoEnabled { get; }

        bool IsWarningEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }

        void Debug(object message);

        void Debug(object message, System.Exception exception);

        /// <summary>
        /// The params array takes any number of values to fill in the format string.
        /// </summary>
        void DebugFormat(string format, params object[] objects);

        void Info(object message);

        void Info(object message, System.Exception exception);

        void InfoFormat(string format, params object[] objects);

        void Warning(object message);

        void Warning(object message, System.Exception exception);

        void WarningFormat(string format, params object[] objects);

        void Error(object message);

        void Error(object message, System.Exception exception);

        void ErrorFormat(string format, params object[] objects);

        void Fatal(object message);

        void Fatal(object message, System.Exception exception);

        void FatalFormat(string format, params object[] objects);
    }
}
