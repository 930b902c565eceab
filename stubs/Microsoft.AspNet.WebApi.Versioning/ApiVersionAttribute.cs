// Stand-in for the package Microsoft.AspNet.WebApi.Versioning (no registry here serves it): API versions of Web API controllers.
using System;
using System.Globalization;

namespace Microsoft.Web.Http
{
    /// <summary>Declares an API version ("major.minor") that a controller or action answers.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public class ApiVersionAttribute : Attribute
    {
        public ApiVersionAttribute(string version)
        {
            Version sink;
            if (!TryParse(version, out sink))
            {
                throw new FormatException("Invalid API version: " + version);
            }
            Version = sink;
        }

        public Version Version { get; private set; }

        /// <summary>Parses "1", "1.0" (an optional leading 'v' is not part of the value).</summary>
        public static bool TryParse(string text, out Version version)
        {
            version = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            var parts = text.Split('.');
            int major, minor = 0;
            if (parts.Length > 2 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out major)
                || (parts.Length == 2 && !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minor)))
            {
                return false;
            }
            version = new Version(major, minor);
            return true;
        }
    }
}
