/*
 * Checks the engine's OAuth 1.0a signature checking the way a tool receives requests, with no
 * database. A launch form is signed with a local RFC 5849 implementation, posted through the HTTP
 * harness's fake request as a form or with an Authorization header, wrapped in a Message and
 * passed to OAuthUtil.Validate with an Accessor holding the consumer's secret. Acceptance means no
 * exception, and refusal is asserted as InvalidArgumentException. The second test covers the body
 * hash of a Basic Outcomes request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.Engine.Tests.TinCan;
using Xunit;

namespace TorsaNor.Engine.Tests.Lti
{
    /// <summary>
    /// An LTI 1.1 launch as a tool receives it: an OAuth 1.0a HMAC-SHA1 signed form post, checked
    /// by the engine's OAuthUtil.Validate against the consumer's secret; and the body hash of a
    /// Basic Outcomes request.
    /// </summary>
    public class OAuthSignatureTests
    {
        /// <summary>
        /// Passed to Message as the request URL and also signed over here, so the engine checks
        /// against exactly the URL that was signed.
        /// </summary>
        private const string Url = "http://127.0.0.1/lti/launch";
        private const string Key = "lti-consumer";
        private const string Secret = "s3cret";

        /// <summary>
        /// The same percent-encoding as the launch tests: UTF-8 bytes, unreserved ASCII kept,
        /// everything else %XX in uppercase, e.g. "learner 1" becomes "learner%201".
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
        /// RFC 5849 signature of a POST to Url with the given parameters.
        /// </summary>
        private static string Sign(IDictionary<string, string> parameters, string secret)
        {
            // Unlike the launch tests' Sign, every given pair is signed, so callers sign before
            // they add oauth_signature to the dictionary.
            string normalized = string.Join("&", parameters.Select(p => Encode(p.Key) + "=" + Encode(p.Value))
                .OrderBy(s => s, StringComparer.Ordinal).ToArray());
            string baseString = "POST&" + Encode(Url) + "&" + Encode(normalized);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(secret) + "&")))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            }
        }

        /// <summary>
        /// Each call gets a current Unix timestamp and a new nonce. The space in "learner 1" makes
        /// the signature depend on encoding a space as %20.
        /// </summary>
        private static Dictionary<string, string> LaunchParameters()
        {
            return new Dictionary<string, string>
            {
                { "lti_message_type", "basic-lti-launch-request" },
                { "lti_version", "LTI-1p0" },
                { "resource_link_id", "course-1" },
                { "user_id", "learner 1" },
                { "oauth_consumer_key", Key },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_version", "1.0" },
            };
        }

        /// <summary>
        /// Builds a real HttpRequest over an in-memory worker request. Headers are
        /// case-insensitive, so an extra header replaces one of the same name, and Content-Length
        /// is set last from the UTF-8 byte count.
        /// </summary>
        private static HttpRequest Post(string body, string contentType, IDictionary<string, string> extraHeaders)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "Content-Type", contentType } };
            if (extraHeaders != null)
            {
                foreach (var h in extraHeaders) headers[h.Key] = h.Value;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            headers["Content-Length"] = bytes.Length.ToString();
            var worker = new HttpHarness.WorkerRequest("lti/launch", "", new StringWriter(), "POST", headers, bytes, new HttpHarness.Exchange());
            return new HttpContext(worker).Request;
        }

        /// <summary>
        /// The form body uses the same encoding as the signature; pair order doesn't matter because
        /// signing sorts the pairs.
        /// </summary>
        private static string Form(IDictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Select(p => Encode(p.Key) + "=" + Encode(p.Value)).ToArray());
        }

        private static Accessor ConsumerAccessor(string secret)
        {
            // The Accessor holds Key and the given secret; only the secret varies between tests.
            return new Accessor(new Consumer("about:blank", null, true, Key, secret, null));
        }

        [Fact]
        public void ASignedLaunchIsAcceptedAndATamperedOneRefused()
        {
            var parameters = LaunchParameters();
            parameters["oauth_signature"] = Sign(parameters, Secret);
            // No assertion: the test passes this step as long as Validate doesn't throw.
            OAuthUtil.Validate(new Message(Post(Form(parameters), "application/x-www-form-urlencoded", null), Url), ConsumerAccessor(Secret));

            // The copy keeps the original signature, so changing user_id alone must make it fail
            // to match.
            var tampered = new Dictionary<string, string>(parameters);
            tampered["user_id"] = "someone else";
            Assert.Throws<InvalidArgumentException>(() =>
                OAuthUtil.Validate(new Message(Post(Form(tampered), "application/x-www-form-urlencoded", null), Url), ConsumerAccessor(Secret)));

            // The untouched, correctly signed form checked against the wrong secret must also be
            // refused.
            Assert.Throws<InvalidArgumentException>(() =>
                OAuthUtil.Validate(new Message(Post(Form(parameters), "application/x-www-form-urlencoded", null), Url), ConsumerAccessor("other-secret")));
        }

        [Fact]
        public void AnOutcomesBodyMustMatchItsSignedHash()
        {
            const string xml = "<imsx_POXEnvelopeRequest xmlns=\"http://www.imsglobal.org/services/ltiv1p1/xsd/imsoms_v1p0\"/>";
            string bodyHash;
            using (var sha1 = SHA1.Create())
            {
                bodyHash = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(xml)));
            }
            // Only the OAuth fields plus the body hash are signed and sent in the header; the body
            // is XML, not a form, so the launch fields are removed.
            var parameters = LaunchParameters();
            parameters.Remove("lti_message_type");
            parameters.Remove("lti_version");
            parameters.Remove("resource_link_id");
            parameters.Remove("user_id");
            parameters["oauth_body_hash"] = bodyHash;
            parameters["oauth_signature"] = Sign(parameters, Secret);
            string header = "OAuth " + string.Join(",", parameters.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\"").ToArray());
            var auth = new Dictionary<string, string> { { "Authorization", header } };

            // With the third argument true, the body is checked against oauth_body_hash; the
            // assertion below shows that a mismatch throws already when the Message is built.
            var message = new Message(Post(xml, "application/xml", auth), Url, true);
            OAuthUtil.Validate(message, ConsumerAccessor(Secret));

            // One trailing space changes the SHA-1, so the signed hash no longer matches and the
            // request is refused before Validate runs.
            Assert.Throws<InvalidArgumentException>(() => new Message(Post(xml + " ", "application/xml", auth), Url, true));
        }
    }
}
