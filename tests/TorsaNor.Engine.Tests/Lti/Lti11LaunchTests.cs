/*
 * Tests the engine as an LTI 1.1 consumer against the shared engine database. Each test first
 * calls EngineDatabase.Use for settings and the integration, then imports an ad hoc LTI link whose
 * properties carry the tool's key and shared secret. The launch test renders LtiLaunch.aspx into a
 * StringWriter through the HTTP harness, reads the hidden form fields back out of the page and
 * recomputes their signature with the local Sign. Outcomes builds a signed Basic Outcomes request
 * and runs the engine's helper with HttpContext.Current and the application virtual path swapped
 * in, putting both back afterwards. The second test writes and reads a score under a comma-decimal
 * culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using TorsaNor.Engine.Tests.Core;
using TorsaNor.Engine.Tests.TinCan;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using Xunit;

namespace TorsaNor.Engine.Tests.Lti
{
    /// <summary>
    /// The engine as an LTI 1.1 consumer: an imported LTI link is launched through the engine's launch request,
    /// which answers with a form signed with the link's secret; the tool posts Basic Outcomes back, which the
    /// engine takes only when signed with that secret.
    /// </summary>
    [Collection("Engine database")]
    public class Lti11LaunchTests
    {
        /// <summary>
        /// Imported as both the link's launch URL and its url property, and the URL that Sign uses
        /// to recompute the launch signature, so the signature check holds only while the page
        /// posts to this same URL.
        /// </summary>
        private const string ToolUrl = "http://127.0.0.1:8089/lti/tool";
        /// <summary>
        /// Outcomes signs over this whole URL and also takes the fake request's page from its path,
        /// so the request the helper sees and the signed URL come from one value.
        /// </summary>
        private const string OutcomesUrl = "http://127.0.0.1/api/v2/registrations/ltiBasicOutcomes";
        /// <summary>
        /// Key and Secret are stored with the link at import as key and shared_secret; the tests
        /// sign and check with them, and "other-secret" stands for any wrong secret.
        /// </summary>
        private const string Key = "tool-key";
        private const string Secret = "tool-secret";

        /// <summary>
        /// Percent-encodes as OAuth 1.0 signing needs: the value is taken as UTF-8 bytes, ASCII
        /// letters, digits and - . _ ~ pass through, and every other byte becomes % plus two
        /// uppercase hex digits. For example "a b" gives "a%20b" and "é" (bytes C3 A9) gives
        /// "%C3%A9"; a space never becomes "+".
        /// </summary>
        private static string Encode(string value)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                // The byte is cast only to compare it; bytes above 127 fall outside every allowed
                // range, so a multi-byte character is escaped one byte at a time.
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                {
                    sb.Append(c);
                }
                else
                {
                    // Uppercase hex matters: "%2f" in place of "%2F" would change the base string
                    // and so the signature.
                    sb.Append('%').Append(((int)b).ToString("X2"));
                }
            }
            return sb.ToString();
        }

        /// <summary>RFC 5849 HMAC-SHA1 signature of a POST to url with these parameters (oauth_signature left out).</summary>
        private static string Sign(string url, IEnumerable<KeyValuePair<string, string>> parameters, string secret)
        {
            // Each pair is encoded, joined as "key=value" and sorted in ordinal order.
            // oauth_signature is left out, so the form read back from the launch page, which
            // already holds its signature, can be passed in unchanged.
            string normalized = string.Join("&", parameters.Where(p => p.Key != "oauth_signature").Select(p => Encode(p.Key) + "=" + Encode(p.Value))
                .OrderBy(s => s, StringComparer.Ordinal).ToArray());
            // The HMAC key is the encoded consumer secret followed by "&" and an empty token
            // secret, since these requests carry no token.
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(secret) + "&")))
            {
                // The base string is "POST", the encoded URL and the encoded parameter string
                // joined by "&". The parameter string is therefore encoded a second time, so its
                // "=" becomes %3D and the "&" between pairs becomes %26.
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes("POST&" + Encode(url) + "&" + Encode(normalized))));
            }
        }

        /// <summary>
        /// Imports an LTI_11 ad hoc reference through the engine's CreateManifest and creates a
        /// package under a new random course id, so every call gets its own package and
        /// registration. The out value is the package's first learning object's database
        /// identifier, which the launch test expects back as resource_link_id.
        /// </summary>
        private static ApiExternalRegistrationId RegisterLtiLink(ExternalConfiguration config, out string resourceLinkId)
        {
            // The properties dictionary, not the request schema, carries the key and shared secret
            // the launch signs with.
            var adHoc = new global::TorsaNor.Engine.api.v2.Models.ImportAdHocReferenceRequestSchema { LearningStandard = "LTI_11", Title = "Tool", LaunchUrl = ToolUrl };
            var properties = new Dictionary<string, string> { { "url", ToolUrl }, { "resource_link_title", "Tool" }, { "key", Key }, { "shared_secret", Secret } };
            Manifest manifest = Import.Implementation.CreateManifest(adHoc, properties, "", config);
            // As the API's import does: the hash of the import request stands for the content.
            using (var sha1 = SHA1.Create())
            {
                // The hash covers only the URL and key, so it is the same on every call; it is the
                // fresh package id that keeps calls apart.
                manifest.ManifestSha1 = sha1.ComputeHash(Encoding.UTF8.GetBytes(ToolUrl + "|" + Key));
            }
            // The "N" format gives 32 hex digits with no hyphens, so the course id holds only
            // letters, digits and hyphens.
            var packageId = new ApiExternalPackageId { ApiCourseId = "h6-lti-" + Guid.NewGuid().ToString("N") };
            ImportResult result = ScormEngineManager.Implementation.CreatePackage(packageId, manifest, "", config);
            Assert.True(result.WasSuccessful, result.Message);
            ApiExternalRegistrationId registration = RegistrationTests.Register(packageId, config);
            // The resource link id is read from the registration's package after registering, and
            // is handed to the launch as its query value.
            resourceLinkId = registration.GetPackage(config).LearningObjects[0].DatabaseIdentifier;
            return registration;
        }

        /// <summary>
        /// Sends a Basic Outcomes POX body the way a tool does. oauth_body_hash is the Base64 SHA-1
        /// of the exact UTF-8 body bytes. The other OAuth fields are signed with the given secret
        /// and sent in an Authorization header as comma-separated key="value" pairs, each encoded
        /// with Encode. The helper's XML reply is returned as a string.
        /// </summary>
        private static string Outcomes(string xml, string secret)
        {
            string bodyHash;
            using (var sha1 = SHA1.Create())
            {
                bodyHash = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(xml)));
            }
            var oauth = new Dictionary<string, string>
            {
                { "oauth_consumer_key", Key },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_version", "1.0" },
                { "oauth_body_hash", bodyHash },
            };
            // oauth_signature is not in the dictionary yet, so the signature covers exactly the
            // six fields above, and then joins them in the header.
            oauth["oauth_signature"] = Sign(OutcomesUrl, oauth, secret);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "Content-Type", "application/xml" },
                { "Authorization", "OAuth " + string.Join(",", oauth.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\"").ToArray()) },
            };
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            // Content-Length is the UTF-8 byte count, not the string length; the two differ as
            // soon as the body holds a non-ASCII character.
            headers["Content-Length"] = bytes.Length.ToString();
            var uri = new Uri(OutcomesUrl);
            // The page is the URL path without its leading slash,
            // "api/v2/registrations/ltiBasicOutcomes"; the response output goes to a throwaway
            // StringWriter.
            var worker = new MappedWorkerRequest(uri.AbsolutePath.TrimStart('/'), "", new StringWriter(), "POST", headers, bytes, new HttpHarness.Exchange());
            HttpContext previous = HttpContext.Current;
            // The helper reads the request as the current one. With a current request, reading the XML settings maps its
            // path in the application: here an application at "/" in the test's folder (MappedWorkerRequest).
            object appVirtualPath = AppDomain.CurrentDomain.GetData(".appVPath");
            // The previous value is saved above and put back in the finally block along with
            // HttpContext.Current, so a throwing helper doesn't leave a fake request or
            // application path to later tests in the collection.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(worker);
            try
            {
                // The same XML is both the request body, which the body hash covers, and the
                // argument the helper parses.
                return new LtiBasicOutcomesHelper().ProcessLtiBasicOutcomesRequest(xml);
            }
            finally
            {
                HttpContext.Current = previous;
                AppDomain.CurrentDomain.SetData(".appVPath", appVirtualPath);
            }
        }

        private class MappedWorkerRequest : HttpHarness.WorkerRequest
        {
            public MappedWorkerRequest(string page, string query, TextWriter output, string verb, IDictionary<string, string> headers, byte[] body, HttpHarness.Exchange exchange)
                : base(page, query, output, verb, headers, body, exchange)
            {
            }

            /// <summary>
            /// Maps a virtual path under the test assembly's base directory; a leading slash is
            /// dropped so Path.Combine doesn't treat it as rooted, e.g. "/cfg/a.xml" gives
            /// BaseDirectory\cfg\a.xml, and null maps to the base directory itself.
            /// </summary>
            public override string MapPath(string virtualPath)
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (virtualPath ?? "").TrimStart('/'));
            }
        }

        /// <summary>
        /// Builds an IMS POX envelope whose body element is named by operation, with a fresh
        /// message identifier each call. A null score leaves out the result element, as
        /// readResultRequest needs. sourcedId is XML-escaped because it is a persisted registration
        /// and configuration, which may contain characters such as &amp; or &lt;.
        /// </summary>
        private static string Pox(string operation, string sourcedId, string score)
        {
            string result = score == null ? "" : "<result><resultScore><language>en</language><textString>" + score + "</textString></resultScore></result>";
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><imsx_POXEnvelopeRequest xmlns=\"http://www.imsglobal.org/services/ltiv1p1/xsd/imsoms_v1p0\">" +
                   "<imsx_POXHeader><imsx_POXRequestHeaderInfo><imsx_version>V1.0</imsx_version><imsx_messageIdentifier>" + Guid.NewGuid().ToString("N") +
                   "</imsx_messageIdentifier></imsx_POXRequestHeaderInfo></imsx_POXHeader><imsx_POXBody><" + operation + "><resultRecord><sourcedGUID><sourcedId>" +
                   SecurityElement.Escape(sourcedId) + "</sourcedId></sourcedGUID>" + result + "</resultRecord></" + operation + "></imsx_POXBody></imsx_POXEnvelopeRequest>";
        }

        [Fact]
        public void ALaunchIsSignedForTheToolAndItsOutcomesAreTakenOnlyWhenSigned()
        {
            // Use must come first: it puts back the settings store and integration that the
            // import, the launch and the outcomes helper all read.
            ExternalConfiguration config = EngineDatabase.Use();
            string resourceLinkId;
            ApiExternalRegistrationId registration = RegisterLtiLink(config, out resourceLinkId);

            // The launch takes the persisted configuration, the registration and the resource link
            // id as query values, each URL-encoded because the persisted strings may hold reserved
            // characters.
            string query = "configuration=" + HttpUtility.UrlEncode(config.PersistToString()) +
                           "&registration=" + HttpUtility.UrlEncode(registration.PersistToString()) +
                           "&resourceLinkId=" + HttpUtility.UrlEncode(resourceLinkId);
            var exchange = new HttpHarness.Exchange();
            var output = new StringWriter();
            // A GET with no headers and an empty body; everything the page writes goes to output.
            var context = new HttpContext(new HttpHarness.WorkerRequest("Engine/LtiLaunch.aspx", query, output, "GET", new Dictionary<string, string>(), new byte[0], exchange));
            HttpContext previous = HttpContext.Current;
            // The launch gets its request and response explicitly, but the current context is set
            // as well and restored in the finally block.
            HttpContext.Current = context;
            try
            {
                new LtiLaunchRequest(context.Request, context.Response).Process();
                // Flush pushes the buffered response into the StringWriter; without it, page could
                // be empty or partial when it is read.
                context.Response.Flush();
            }
            finally
            {
                HttpContext.Current = previous;
            }
            string page = output.ToString();
            // The status code and whole page go into the failure message, so an engine error page
            // shows in the test output.
            Assert.True(context.Response.StatusCode == 200, context.Response.StatusCode + ": " + page);
            Assert.Contains("action='" + ToolUrl + "'", page);

            var form = new Dictionary<string, string>();
            // The pattern matches the engine's hidden inputs exactly: name before value, double
            // quotes, and a " />" ending. Both parts are HTML-decoded because the page writes them
            // encoded. A repeated name keeps its last value.
            foreach (Match input in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\" />"))
            {
                form[HttpUtility.HtmlDecode(input.Groups[1].Value)] = HttpUtility.HtmlDecode(input.Groups[2].Value);
            }
            Assert.Equal("basic-lti-launch-request", form["lti_message_type"]);
            Assert.Equal(resourceLinkId, form["resource_link_id"]);
            Assert.Equal(Key, form["oauth_consumer_key"]);
            // The shared secret is used only to sign and must never reach the browser form.
            Assert.False(form.ContainsKey("shared_secret"));
            // The tool checks the signature with the secret it shares with the engine.
            Assert.Equal(Sign(ToolUrl, form, Secret), form["oauth_signature"]);
            // Signing the same form with another secret must give a different value, so the
            // equality above really depends on the secret.
            Assert.NotEqual(Sign(ToolUrl, form, "other-secret"), form["oauth_signature"]);

            // The tool echoes lis_result_sourcedid in its outcomes requests to say which result to
            // read or write.
            string sourcedId = form["lis_result_sourcedid"];
            // A replace signed with the right secret must succeed, and the reply must name the new
            // value 0.75; the read that follows must return that same score.
            string replaced = Outcomes(Pox("replaceResultRequest", sourcedId, "0.75"), Secret);
            Assert.Contains("<imsx_codeMajor>success</imsx_codeMajor>", replaced);
            Assert.Contains("is now 0.75", replaced);
            string read = Outcomes(Pox("readResultRequest", sourcedId, null), Secret);
            Assert.Contains("<textString>0.75</textString>", read);

            // The same replace signed with the wrong secret is refused. The read after it still
            // shows 0.75, which proves the refused request wrote nothing.
            string refused = Outcomes(Pox("replaceResultRequest", sourcedId, "0.1"), "other-secret");
            Assert.Contains("<imsx_codeMajor>failure</imsx_codeMajor>", refused);
            Assert.Contains("Could not verify oauth signed message", refused);
            Assert.Contains("<textString>0.75</textString>", Outcomes(Pox("readResultRequest", sourcedId, null), Secret));
        }

        /// <summary>
        /// de-DE writes decimals with a comma, so a score parsed or formatted with the current
        /// culture would become "0,5" or be misread; the test needs the dot form both on write and
        /// on read.
        /// </summary>
        [Fact]
        public void OutcomesReadAndWriteADotDecimalScoreUnderACommaCulture()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            string resourceLinkId;
            // No launch here: the sourced id is built directly, the way the launch builds it.
            ApiExternalRegistrationId registration = RegisterLtiLink(config, out resourceLinkId);
            // The sourced id the launch hands the tool: registration, then configuration.
            string sourcedId = registration.PersistToString() + "||" + config.PersistToString();
            // Only this thread's culture changes, and it is restored in the finally block so later
            // tests running on the same thread keep theirs.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Contains("is now 0.5", Outcomes(Pox("replaceResultRequest", sourcedId, "0.5"), Secret));
                Assert.Contains("<textString>0.5</textString>", Outcomes(Pox("readResultRequest", sourcedId, null), Secret));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
