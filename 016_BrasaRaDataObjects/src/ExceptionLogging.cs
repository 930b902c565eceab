/*
 * Gates error logging behind an on/off flag. The flag is kept per web request in
 * HttpContext.Items, or in one static field when code runs outside a request. Log checks the flag
 * before writing, so turning it off in one request leaves other requests logging.
 */
using System;
using System.Web;

namespace BrasaRa.DataObjects
{
    /// <summary>Logs unhandled exceptions; a sign-in failure turns it off for the rest of the request.</summary>
    public static class ExceptionLogging
    {
        private const string Key = "ExceptionLogging.IsEnabled";
        private static bool _enabledWithoutRequest = true;

        public static bool IsEnabled
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    return _enabledWithoutRequest;
                }
                // A missing item means enabled, so each request starts with logging on until
                // something sets it to false. The item is cast to bool, so it must only ever hold
                // a bool.
                return context.Items[Key] == null || (bool)context.Items[Key];
            }
            set
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    // Outside a request the flag is process-wide: setting it here affects every
                    // later call made without an HttpContext, on any thread.
                    _enabledWithoutRequest = value;
                    return;
                }
                context.Items[Key] = value;
            }
        }

        public static void Log(string message, Exception exception)
        {
            if (!IsEnabled)
            {
                return;
            }
            Velviro.DataAccess.Logger.Error(message, exception);
        }
    }
}
