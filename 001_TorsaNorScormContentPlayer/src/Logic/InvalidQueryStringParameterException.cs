/*
 * An ArgumentException for query-string parameters that are missing or invalid in a URL. Every
 * constructor builds its message through MakeMessage from the URL, one or more parameter names and
 * an optional reason, and some also keep an inner exception.
 */
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class InvalidQueryStringParameterException : ArgumentException
    {
        /// <summary>
        /// The URL always passes through LogRedactor.Redact before it enters the message. A null or
        /// empty names array yields "[unknown]"; the word becomes "parameters" for more than one
        /// name, and " Reason: " is appended only for a non-empty reason. Example: names ["a", "b"]
        /// with reason "bad" give "Invalid or missing parameters 'a', 'b' in URL ", the redacted
        /// URL, then ". Reason: bad".
        /// </summary>
        private static string MakeMessage(string url, string[] parameters, string reason)
        {
            string sReason = (! string.IsNullOrEmpty(reason)) ? " Reason: " + reason : "";

            if (parameters == null || parameters.Length == 0)
            {
                return "Invalid or missing parameter(s) [unknown] in URL " + LogRedactor.Redact(url) + "." + sReason;
            }
            string s = (parameters.Length == 1) ? "parameter" : "parameters";
            return "Invalid or missing " + s + " '" + string.Join("', '", parameters) + "' in URL " +
                   LogRedactor.Redact(url) + "." + sReason;
        }

        /// <summary>
        /// A single name is wrapped in a one-element array, so even a null name takes the named
        /// branch and prints as ''.
        /// </summary>
        public InvalidQueryStringParameterException(string url, string paramName)
            : base(MakeMessage(url, new[] { paramName }, null))
        {
        }

        public InvalidQueryStringParameterException(string url, string paramName, Exception inner)
            : base(MakeMessage(url, new[] { paramName }, null), inner)
        {
        }

        public InvalidQueryStringParameterException(string url, string[] paramNames)
            : base(MakeMessage(url, paramNames, null))
        {
        }

        public InvalidQueryStringParameterException(string url, string[] paramNames, Exception inner)
            : base(MakeMessage(url, paramNames, null), inner)
        {
        }
        public InvalidQueryStringParameterException(string url, string paramName, string reason)
            : base(MakeMessage(url, new[] { paramName }, reason))
        {
        }

        public InvalidQueryStringParameterException(string url, string paramName, string reason, Exception inner)
            : base(MakeMessage(url, new[] { paramName }, reason), inner)
        {
        }

        public InvalidQueryStringParameterException(string url, string[] paramNames, string reason)
            : base(MakeMessage(url, paramNames, reason))
        {
        }

        public InvalidQueryStringParameterException(string url, string[] paramNames, string reason, Exception inner)
            : base(MakeMessage(url, paramNames, reason), inner)
        {
        }
    }
}
