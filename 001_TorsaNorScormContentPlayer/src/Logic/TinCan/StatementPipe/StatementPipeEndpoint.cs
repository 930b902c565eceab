using System;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
    /// <summary>
    /// Represents an xAPI Statement Endpoint
    /// </summary>
    public class StatementPipeEndpoint
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StatementPipeEndpoint()
        {
            Credentials = new StatementPipeCredential();
        }

        /// <summary>
        /// URL can be a null or empty if being used by a StatementPipeSource and the Endpoint is intended to be inherited from global settings, in this calse Username and Password may not be set.
        /// If the object is being used as a StatementPipeTarget than a URL must be fully formed and absolute.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Holds the Credentials for logging into the URL.
        /// </summary>
        public StatementPipeCredential Credentials { get; private set; }

        /// <summary>
        /// Validate the current state of this object and ensure it has no Null values
        /// </summary>
        public void Validate(bool isSource, bool partialUpdate)
        {

            if (Credentials == null)
            {
                throw new ValidationException("Credential cannot be null.");
            }
            if (!string.IsNullOrEmpty(Url))
            {
                // A source whose Url starts with "?" carries only query text and skips credential
                // and scheme checks. It then falls through to the checks below.
                if (!isSource || !Url.StartsWith("?"))
                {
                    Credentials.Validate();
                    // The scheme check ignores case.
                    if (!Url.ToLowerInvariant().StartsWith("http://") && !Url.ToLowerInvariant().StartsWith("https://"))
                    {
                        throw new ValidationException("Url must be absolute, or only the query portion");
                    }
                    return;
                }
            }

            if (!partialUpdate)
            {
                // On a full update, credentials without a usable absolute Url are rejected.
                if (!string.IsNullOrEmpty(Credentials.UserName) || !string.IsNullOrEmpty(Credentials.Password))
                {
                    throw new ValidationException("No username or password can be provided without a valid absolute URL");
                }
            }

            // A partial update must set both the username and the password, or neither.
            if (partialUpdate && string.IsNullOrEmpty(Credentials.UserName) != string.IsNullOrEmpty(Credentials.Password))
            {
                throw new ValidationException("Must specify both a userName and Password to update credentials");
            }

        }

        /// <summary>
        /// Prints out the current state of the string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Url;
        }
    }
}
