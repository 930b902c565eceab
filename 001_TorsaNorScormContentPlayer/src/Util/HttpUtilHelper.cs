/*
 * Lets selected URIs pass TLS certificate checks. Creating a BypassSSLValidation registers its URI
 * in a static list, and disposing it removes the entry. A process-wide callback hooked into
 * ServicePointManager accepts a certificate whenever the request URI equals a registered one, and
 * otherwise only when there are no policy errors. The outer class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// A helper class to validate SSL certificates if they pass customized requirements. This is intended to only be
    /// used for remote fetch communication with the Cloud using Client Certificate validation.
    /// </summary>
    public class HttpUtilHelper
    {
        /// <summary>
        /// Registration lasts from construction until Dispose, so wrapping an instance in a using
        /// block limits it to that block.
        /// </summary>
        protected class BypassSSLValidation : IDisposable
        {
            public BypassSSLValidation(Uri bypass)
            {
                this.bypass = bypass;
                Add(this);
            }

            private Uri bypass;
            private Uri Bypass { get { return bypass; } }

            private static IList<BypassSSLValidation> uris;

            /// <summary>
            /// Runs once per process, so the validation callback is attached exactly once however
            /// many instances are created.
            /// </summary>
            static BypassSSLValidation()
            {
                lock (typeof(BypassSSLValidation))
                {
                    if (uris == null)
                    {
                        uris = new List<BypassSSLValidation>();
                        ServicePointManager.ServerCertificateValidationCallback +=
                            new RemoteCertificateValidationCallback(ShouldBypass);
                    }
                }
            }

            private static void Add(BypassSSLValidation entry)
            {
                lock (uris)
                {
                    uris.Add(entry);
                }
            }

            private static void Remove(BypassSSLValidation entry)
            {
                lock (uris)
                {
                    uris.Remove(entry);
                }
            }

            /// <summary>
            /// Only senders that are WebRequest instances are matched; for them the whole
            /// RequestUri must equal a registered URI.
            /// </summary>
            private static bool ShouldBypass(object sender, X509Certificate cert, X509Chain chain,
                SslPolicyErrors policyErrors)
            {
                WebRequest request = sender as WebRequest;
                bool bypass = false;
                if (request != null)
                {
                    lock (uris)
                    {
                        foreach (BypassSSLValidation entry in uris)
                        {
                            if (entry.Bypass.Equals(request.RequestUri))
                            {
                                bypass = true;
                                break;
                            }
                        }
                    }
                    // Writes every decision for a WebRequest sender to the console.
                    System.Console.WriteLine((bypass ? "" : "not ") + "bypassing: " + request.RequestUri);
                }
                if (bypass)
                {
                    return true;
                }
                // Unregistered URIs, and senders that are not WebRequests, get the normal rule:
                // accepted only with no SSL policy errors.
                return policyErrors == SslPolicyErrors.None;
            }

            public void Dispose()
            {
                Remove(this);
            }

        }

        public HttpUtilHelper()
        {
        }
    }
}
