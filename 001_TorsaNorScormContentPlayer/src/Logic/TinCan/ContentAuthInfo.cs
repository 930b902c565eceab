/*
 * Carries the outcome of checking a content request: the package and requested-file paths, a
 * content token, a validity flag, and how the request is to be routed, either by a redirect URL or
 * by basic-auth credentials. Every property is a plain get/set with no checks, so callers fill the
 * object in step by step and read it back later.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class ContentAuthInfo
    {
        private string webPathToPackage;
        private string requestedFileWebPath;
        private string packageWebPath;
        private string redirectUrl;
        private string basicAuth;
        private SerializableContentToken contentToken;
        private bool isValid;

        public string PackageWebPath
        {
            get
            {
                return packageWebPath;
            }
            set
            {
                packageWebPath = value;
            }
        }

        public string BasicAuth
        {
            get
            {
                return basicAuth;
            }
            set
            {
                basicAuth = value;
            }
        }

        public string RedirectUrl
        {
            get
            {
                return redirectUrl;
            }
            set
            {
                redirectUrl = value;
            }
        }

        /// <summary>
        /// Creates an empty instance in which all strings and the token start as null and IsValid
        /// starts as false.
        /// </summary>
        public ContentAuthInfo ()
        {}

        public string RequestedFileWebPath
        {
            get
            {
                return requestedFileWebPath;
            }
            set
            {
                requestedFileWebPath = value;
            }
        }

        public string WebPathToPackage
        {
            get
            {
                return webPathToPackage;
            }
            set
            {
                webPathToPackage = value;
            }
        }

        public SerializableContentToken ContentToken
        {
            get
            {
                return contentToken;
            }
            set
            {
                contentToken = value;
            }
        }

        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }

        /// <summary>
        /// Returns true once either routing value is set. An empty string counts as unset, so
        /// setting both to "" leaves routing undetermined.
        /// </summary>
        public bool IsRoutingDetermined ()
        {
            return !string.IsNullOrEmpty (basicAuth) || !string.IsNullOrEmpty (redirectUrl);
        }
    }
}
