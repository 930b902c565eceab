/*
 * Wraps a System.Uri that must be absolute and offers validity checks on raw strings. The
 * constructor does the real check. Both IsValid overloads funnel into it and turn any exception
 * into false, and the lenient overload first strips colons after the scheme separator.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Represents an absolute URI, a URI with a scheme
    /// </summary>
    public class AbsoluteUri
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(AbsoluteUri));

        private Uri uri;

        public AbsoluteUri(String uriString)
        {
            uri = new Uri(uriString);
            if (!uri.IsAbsoluteUri)
            {
                throw new InvalidArgumentException("Given uriString " + uriString + " is not absolute");
            }
        }

        public override string ToString()
        {
            return uri.ToString();
        }

        /// <summary>
        /// Any exception, whether from parsing or from the non-absolute check, is logged at debug
        /// level and becomes false.
        /// </summary>
        public static bool IsValid(String uriString)
        {
            try
            {
                new AbsoluteUri(uriString);
                return true;
            }
            catch (Exception e)
            {
                Logger.Debug("Invalid URI: " + uriString, e);
                return false;
            }
        }

        public static bool IsValid(String uriString, bool lenient)
        {
            if (lenient && !String.IsNullOrEmpty(uriString))
            {
                var firstNonProtocolColonIndex = uriString.IndexOf("://") + 3;

                if (firstNonProtocolColonIndex > 2)
                {
                    var protocol = uriString.Substring(0, firstNonProtocolColonIndex);
                    var rest = uriString.Substring(firstNonProtocolColonIndex);

                    uriString = protocol + rest.Replace(":", "");
                }
            }

            return IsValid(uriString);
        }
    }
}
