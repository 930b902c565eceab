/*
 * Produces the signed CloudFront cookies (policy, key pair id and signature) that let a browser
 * fetch everything under a protected URI. The constructor checks and stores the key file path, key
 * pair id, expiry in minutes and a diagnostic flag. BuildContentAuthCookieValues then reads the
 * private key file on each call, builds a wildcard URL for a custom policy and returns the cookies
 * as name/value pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.CloudFront;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{
    public class CloudFrontCookieFactory : ICookieAuthFactory
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(CloudFrontCookieFactory));

        private string keyFilePath;
        private string keyPairId;
        private int expirationMinutes;
        private bool addDiagnosticPathCookie;

        /// <summary>
        /// Constructor Overload that  takes path to a private key,
        /// as well as the keyPairId and expiration minutes parameters 
        /// </summary> 
        public CloudFrontCookieFactory(string keyFilePath, string keyPairId, string expirationMinutesStr, string addDiagnosticPathCookieStr)
        {
            // Empty strings are rejected the same way as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(keyPairId))
            {
                throw new ArgumentNullException("keyPairId");
            }

            if (string.IsNullOrEmpty(keyFilePath))
            {
                throw new ArgumentNullException("keyFilePath");
            }

            if (string.IsNullOrEmpty(expirationMinutesStr))
            {
                // A missing expiry falls back to 1200 minutes (20 hours); a non-numeric value
                // makes Int32.Parse throw FormatException.
                expirationMinutes = 1200;
            }
            else
            {
                expirationMinutes = Int32.Parse(expirationMinutesStr);
            }

            if (string.IsNullOrEmpty(addDiagnosticPathCookieStr))
            {
                addDiagnosticPathCookie = false;
            }
            else
            {
                // A null or empty value leaves the diagnostic cookie off; any other value is
                // interpreted by CommonFunctions.ConvertStringToBoolean.
                addDiagnosticPathCookie = CommonFunctions.ConvertStringToBoolean(addDiagnosticPathCookieStr);
            }

            this.keyPairId = keyPairId;
            this.keyFilePath = keyFilePath;

            // The log line shows the key file path and key pair id, never the key contents.
            Logger.DebugFormat(
                "CloudFrontCookieFactory instantiated with keyPairId = {0}, keyFilePath = {1}, expirationMinutes = {2}",
                keyPairId, keyFilePath, expirationMinutes);
        }

        /// <summary>
        /// Constructor overload. Defaults the expiration time and diagnostic cookie modes
        /// </summary> 
        public CloudFrontCookieFactory(string keyFilePath, string keyPairId) : this(keyFilePath, keyPairId, null, null)
        {
        }

        /// <summary>
        /// Constructor overload. Defaults only the diagnostic cookie modes
        /// </summary> 
        public CloudFrontCookieFactory(string keyFilePath, string keyPairId, string expirationMinutesStr) : this(keyFilePath, keyPairId, expirationMinutesStr, null)
        {
        }

        public IDictionary<string, string> BuildContentAuthCookieValues(Uri protectedAbsoluteUri)
        {
            Logger.Debug("CloudFrontCookieFactory creating cookies for : " + protectedAbsoluteUri);

            // The key file is located and opened again on every call, so changing the file affects
            // later cookies without rebuilding the factory.
            var f = new FileInfo(keyFilePath);

            // Expiry is counted in UTC from the moment of the call, so each call issues a fresh
            // validity window.
            DateTime cookieExpirationDate = DateTime.UtcNow.AddMinutes(this.expirationMinutes);

            IDictionary<string, string> signedCookies = new Dictionary<string, string>();

            string url = protectedAbsoluteUri.AbsoluteUri;

            // ensure a trailing slash before the wildcard
            url = url + ((url.EndsWith("/")) ? "" : "/") + "*";

            CookiesForCustomPolicy signature = null;

            signature = AmazonCloudFrontCookieSigner.GetCookiesForCustomPolicy(url, File.OpenText(f.FullName),
                keyPairId, cookieExpirationDate, DateTime.MinValue, null);

            // Cookie names and values come directly from the signer result; the three entries
            // together form the set that CloudFront checks.
            signedCookies.Add(signature.Policy.Key, signature.Policy.Value);
            signedCookies.Add(signature.KeyPairId.Key, signature.KeyPairId.Value);
            signedCookies.Add(signature.Signature.Key, signature.Signature.Value);

            if (addDiagnosticPathCookie)
            {
                // This extra cookie holds the protected URI as plain text for troubleshooting and
                // is not part of the signature.
                signedCookies.Add("CloudFront-Diagnostic-Path", protectedAbsoluteUri.ToString());
            }

            return signedCookies;
        }
    }
}
