/*
 * Saves an enabled OAuth activity provider with root permissions, once per process. It then sends
 * GETs to the LRS statements endpoint through HttpHarness, with Authorization headers that
 * OAuthHeader signs in the OAuth 1.0a manner: percent-encoded, sorted parameters in a base string,
 * signed by HMAC-SHA1 with the consumer secret. A header sent twice and one signed with a wrong
 * secret are both expected to get 401.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// An activity provider that authenticates with OAuth 1.0a (two-legged: the consumer signs its
    /// own requests): a signed request is let in, a wrongly signed or replayed one refused.
    /// </summary>
    public class LrsOAuthTests
    {
        private const string Key = "oauth-client";
        private const string Secret = "oauth-secret";
        /// <summary>
        /// Static and set under a lock on the type, so the provider is saved only once in the
        /// process though xUnit builds a new instance per test.
        /// </summary>
        private static bool providerMade;

        public LrsOAuthTests()
        {
            EngineDatabase.Use();
            lock (typeof(LrsOAuthTests))
            {
                if (!providerMade)
                {
                    TCAPIContext context = Integration.Implementation.TinCanBuildContext(Integration.Implementation.GetExternalConfigurationObject(), true);
                    var storage = context.TinCanImplementation.GetStorageFacilities();
                    var provider = new ActivityProvider { Id = Key, Secret = Secret, AuthType = ActivityProviderAuthType.OAUTH, Enabled = true };
                    provider.Name = new LangDictionary("en", "OAuth client");
                    storage.SaveActivityProviders(new[] { provider });
                    storage.SaveActivityProviderPermissions(new Dictionary<string, TinCanPermissions> { { Key, TinCanPermissions.GetRootPermissions() } });
                    providerMade = true;
                }
            }
        }

        /// <summary>
        /// Percent-encodes each UTF-8 byte except A–Z, a–z, 0–9 and - . _ ~, with upper-case hex,
        /// as OAuth signing requires: a space becomes %20, / becomes %2F and é becomes %C3%A9.
        /// </summary>
        private static string Encode(string value)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append('%').Append(((int)b).ToString("X2"));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The Authorization header of a GET to url with the query parameters, signed with secret.
        /// </summary>
        private static string OAuthHeader(string url, IDictionary<string, string> query, string secret, string nonce)
        {
            var oauth = new Dictionary<string, string>
            {
                { "oauth_consumer_key", Key },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_nonce", nonce },
                { "oauth_version", "1.0" },
            };
            var all = oauth.Concat(query);
            // Each encoded key=value pair is sorted as a whole string in ordinal order and joined
            // with &, e.g. limit=1&oauth_consumer_key=oauth-client&…; the query parameters are
            // signed but left out of the header.
            string normalized = string.Join("&", all.Select(p => Encode(p.Key) + "=" + Encode(p.Value)).OrderBy(s => s, StringComparer.Ordinal).ToArray());
            string baseString = "GET&" + Encode(url) + "&" + Encode(normalized);
            // The signing key is the encoded consumer secret and an &, with no token secret after
            // it since no token is used.
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(secret) + "&")))
            {
                // The signature joins the parameters only after signing, so it is not part of its
                // own base string.
                oauth["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }
            return "OAuth " + string.Join(",", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\"").ToArray());
        }

        private static string Header(string secret)
        {
            // The URL and the limit=1 parameter must match what Get sends for the signature to
            // agree; each call gets a fresh nonce.
            return OAuthHeader("http://127.0.0.1/lrs/statements", new Dictionary<string, string> { { "limit", "1" } }, secret, Guid.NewGuid().ToString("N"));
        }

        private static HttpHarness.Exchange Get(string authorization)
        {
            var headers = new Dictionary<string, string>
            {
                { "X-Experience-API-Version", "1.0.3" },
                { "Authorization", authorization },
            };
            return HttpHarness.Send("GET", "/lrs/statements", "limit=1", headers, null);
        }

        [Fact]
        public void SignedRequestsAreLetInAndOthersRefused()
        {
            // The header is built once so the replay below repeats its timestamp and nonce
            // exactly.
            string header = Header(Secret);
            var signed = Get(header);
            Assert.True(200 == signed.Status, signed.Status + ": " + signed.Body);

            // The same signed request again (same timestamp and nonce).
            var replayed = Get(header);
            Assert.True(401 == replayed.Status, replayed.Status + ": " + replayed.Body);

            // A fresh nonce, but a signature made with another secret.
            var wrong = Get(Header("not-the-secret"));
            Assert.True(401 == wrong.Status, wrong.Status + ": " + wrong.Body);
        }
    }
}
