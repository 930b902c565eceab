/*
 * Plays an LTI 1.3 tool against the engine end to end. The constructor, run by xUnit for each
 * test, stores an LTI 1.3 connector with the tool's fresh public key and a single redirect URI. It
 * imports a course through that connector with context metadata and creates a registration.
 * Authorize reads the OIDC parameters the launch page would get and posts an authorization
 * request. VerifiedClaims checks the returned RS256 JWT against the platform's key set using
 * .NET's RSA code, and LineItem builds on both to read the line item, learner and externalConfig.
 * The remaining tests post and read scores through the plugin's API service, and run the score
 * route's authentication hook with a real and a forged token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.Plugins.ContentConnector.Lti13;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Xunit;
using JsonWebKeySetSchema = TorsaNor.Engine.Plugins.Lti13Plugin.Models.JsonWebKeySetSchema;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// An LTI 1.3 link imported through its connector and a registration for it; the test plays the tool: it starts
    /// the OIDC login with the parameters the launch page gets, checks the platform's JWT against the key set the
    /// platform serves (with its own RSA code), and posts a score to the line item the JWT names and reads it back
    /// through the service the plugin registers.
    /// </summary>
    [Collection("Engine database")]
    public class Lti13LaunchAndScoreTests
    {
        /// <summary>
        /// The only redirect URI the connector is configured with. Authorization with any other URI
        /// is expected to fail.
        /// </summary>
        private const string RedirectUri = "http://127.0.0.1:18473/launch";
        /// <summary>
        /// The context id is passed at import and must come back both in the JWT's context claim
        /// and in the line item path.
        /// </summary>
        private const string ContextId = "ctx-forklift";
        private readonly ExternalConfiguration config;
        private readonly string connectorId = "lti13-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Not readonly, because the columns case of the score test deletes this registration and
        /// registers again under a suffixed id.
        /// </summary>
        private string registrationId = "h8-lti13-reg-" + Guid.NewGuid().ToString("N");
        private readonly string courseId = "h8-lti13-course-" + Guid.NewGuid().ToString("N");
        private readonly Lti13Connector connector;
        private readonly string toolPrivateKey;
        private readonly string toolPublicKey;

        public Lti13LaunchAndScoreTests()
        {
            config = EngineDatabase.Use();
            AsymmetricCipherKeyPair toolKeys = PKCUtility.GenerateRsaKeys(2048);
            toolPrivateKey = PKCUtility.WriteKeyToString(toolKeys.Private);
            toolPublicKey = PKCUtility.WriteKeyToString(toolKeys.Public);
            string userConfig = TorsaNor.ScormContentPlayer.Logic.Json.JsonConverterHelper.DefaultInstance.SerializeToJSON(new Dictionary<string, object>
            {
                { "toolPublicKey", toolPublicKey },
                { "toolOidcLoginInitiationsEndpoint", "http://127.0.0.1:18473/login" },
                { "toolOidcLaunchRedirectUris", new[] { RedirectUri } }
            });
            var repository = new PluginConfigurationRepository(config);
            repository.CreatePluginConfiguration(new PluginConfiguration(connectorId, "ContentConnector.Lti13", userConfig, null, config, true));
            connector = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), repository, connectorId, config);

            var import = new ImportRequestSchema
            {
                ConnectorReferenceRequest = new ImportConnectorRequestSchema
                {
                    ConnectorId = connectorId,
                    MetadataForConnector = JObject.Parse("{\"url\":\"https://tool.example/launch\",\"title\":\"Forklift quiz\"," +
                        "\"ltiMetadata\":{\"context\":{\"contextId\":\"" + ContextId + "\",\"contextTitle\":\"Forklift\"}}}")
                }
            };
            ImportResultSchema imported = new CourseServiceImplementation().ImportCourseWithoutUpload(config, courseId, import, false, false);
            Assert.NotNull(imported.Course);
            // Register is called here and again by the score test after it changes the storage
            // setting.
            Register();
        }

        private void Register()
        {
            new RegistrationServiceImplementation().CreateRegistration(config, new CreateRegistrationSchema
            {
                CourseId = courseId,
                RegistrationId = registrationId,
                Learner = new LearnerSchema { Id = "learner-7", FirstName = "Ada", LastName = "Lovelace" }
            }, null);
        }

        private OidcAuthorizationResponseSchema Authorize(string redirectUri, out JObject oidc)
        {
            // The launched registration (its first instance), as the engine API reads it.
            ExternalRegistrationId registration = ExternalIdHelper.ParseExternalRegistrationId(registrationId, config, ExternalIdHelper.Mode.Resource, 0);
            // The OIDC parameters are the JSON the launch page receives: client id, login hint and
            // the authorizations endpoint.
            oidc = JObject.Parse(connector.GetSerializedOidcParameters(registration, config));
            // The launch page posts to the authorizations endpoint with the registration id it was given.
            string endpoint = (string)oidc["oidc_authorizations_api_endpoint"];
            // Takes everything after the first "registrationId=" up to the end of the string and
            // unescapes it, so registrationId must be the endpoint's last query parameter. For
            // example, "...?registrationId=a%2Db" gives "a-b".
            string regId = Uri.UnescapeDataString(endpoint.Substring(endpoint.IndexOf("registrationId=", StringComparison.Ordinal) + "registrationId=".Length));
            // Client id and login hint come from the OIDC parameters. Nonce and state are fixed
            // values, so the tests can find them again in the answer and in the JWT.
            return connector.PostAuthorizationRequest(config, regId, connectorId, new AuthorizationRequestSchema
            {
                ClientId = (string)oidc["client_id"],
                LoginHint = (string)oidc["login_hint"],
                Nonce = "nonce-1",
                RedirectUri = redirectUri,
                State = "state-1",
                ResponseType = "id_token",
                Scope = "openid"
            });
        }

        private static byte[] Base64Url(string s)
        {
            // Maps the base64url alphabet back to standard base64 before decoding.
            s = s.Replace('-', '+').Replace('_', '/');
            // Pads with (4 - length % 4) % 4 '=' characters. A length of 10 gets 2 and becomes 12,
            // while a length of 12 gets none.
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }

        /// <summary>The tool's check: the key of the JWT's kid in the key set verifies its RS256 signature.</summary>
        private static JObject VerifiedClaims(string jwt, JsonWebKeySetSchema keySet)
        {
            // A compact JWS has three dot-separated parts: header, payload and signature.
            string[] parts = jwt.Split('.');
            Assert.Equal(3, parts.Length);
            JObject header = JObject.Parse(Encoding.UTF8.GetString(Base64Url(parts[0])));
            Assert.Equal("RS256", (string)header["alg"]);
            // Single throws unless exactly one key in the set has the header's kid.
            var key = keySet.Keys.Single(k => k.Kid == (string)header["kid"]);
            using (var rsa = new RSACryptoServiceProvider())
            {
                // Builds a public-only RSA key from the JWK's base64url modulus n and exponent e,
                // which is enough to verify a signature.
                rsa.ImportParameters(new RSAParameters { Modulus = Base64Url(key.N), Exponent = Base64Url(key.E) });
                // The signed input is the ASCII of the first two encoded parts joined by a dot,
                // checked with SHA-256 against the decoded signature, as RS256 defines.
                bool valid = rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), CryptoConfig.MapNameToOID("SHA256"), Base64Url(parts[2]));
                Assert.True(valid, "the JWT's signature does not verify against the key set");
            }
            // The payload is parsed only after the signature has verified.
            return JObject.Parse(Encoding.UTF8.GetString(Base64Url(parts[1])));
        }

        [Fact]
        public void AnswersAuthorizationWithJwtThatVerifiesAgainstKeySet()
        {
            JObject oidc;
            OidcAuthorizationResponseSchema answer = Authorize(RedirectUri, out oidc);

            Assert.Equal("state-1", answer.State);
            JObject claims = VerifiedClaims(answer.Jwt, connector.GetJsonWebKeySet());
            // The JWT's audience must be the client id that the OIDC parameters gave the tool.
            Assert.Equal((string)oidc["client_id"], (string)claims["aud"]);
            Assert.Equal("nonce-1", (string)claims["nonce"]);
            // The deployment id claim carries the connector id.
            Assert.Equal(connectorId, (string)claims["https://purl.imsglobal.org/spec/lti/claim/deployment_id"]);
            Assert.Equal(ContextId, (string)claims["https://purl.imsglobal.org/spec/lti/claim/context"]["id"]);
            Assert.True((long)claims["exp"] > (long)claims["iat"]);
        }

        [Fact]
        public void RefusesAuthorizationForAnUnregisteredRedirectUri()
        {
            JObject oidc;
            // Using an unregistered redirect URI is expected to raise ValidationException.
            Assert.Throws<ValidationException>(() => Authorize("http://127.0.0.1:18473/elsewhere", out oidc));
        }

        /// <summary>The line item the launch's JWT names: its id, the learner (sub) and the externalConfig query value.</summary>
        private string LineItem(out string userId, out string externalConfig)
        {
            JObject oidc;
            JObject claims = VerifiedClaims(Authorize(RedirectUri, out oidc).Jwt, connector.GetJsonWebKeySet());
            // sub is the learner id as the platform shows it to the tool. Scores below are posted
            // under this id.
            userId = (string)claims["sub"];
            // ".../v2/plugin/lti13/{connectorId}/{contextId}/lineItems/{lineItemId}?externalConfig=..."
            var lineItem = new Uri((string)claims["https://purl.imsglobal.org/spec/lti-ags/claim/endpoint"]["lineitem"]);
            // After splitting the path, the last segment is the line item id and the third from
            // last is the context id, with "lineItems" between them.
            string[] segments = lineItem.AbsolutePath.Split('/');
            Assert.Equal(ContextId, segments[segments.Length - 3]);
            // Reads the query as a single externalConfig parameter and unescapes whatever follows
            // "?externalConfig=".
            externalConfig = Uri.UnescapeDataString(lineItem.Query.Substring("?externalConfig=".Length));
            return Uri.UnescapeDataString(segments[segments.Length - 1]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ScorePostedToTheLineItemIsReadBack(bool storeRuntimeDataAsLob)
        {
            if (!storeRuntimeDataAsLob)
            {
                // As the site keeps it: the course's registration stores its runtime data in columns, not one XML blob.
                new RegistrationServiceImplementation().DeleteRegistration(config, registrationId);
                ((IWriteableKeyValueStore)__BaseConfigurationManager.BaseSettingsStore).Put("StoreRuntimeDataAsLob", "false");
                // A new suffixed id, so the replacement registration does not reuse the deleted
                // id.
                registrationId += "-columns";
                Register();
            }
            string userId, externalConfig;
            string lineItemId = LineItem(out userId, out externalConfig);

            // The service is looked up by its registered API service name and cast to the plugin's
            // module type, so its methods can be called directly.
            var service = (Lti13Plugin.Modules.Lti13Service)EnginePluginManager.GetApiServiceImplementation("TorsaNor.Engine.Plugins.Lti13Plugin.PluginApiService");
            // Posts 7 out of 10 with a timestamp one day later than the refused post below.
            LineItemResultSchema posted = service.SendLineItemScore(connectorId, ContextId, lineItemId, externalConfig, new PostScoreSchema
            {
                UserId = userId,
                ScoreGiven = 7,
                ScoreMaximum = 10,
                Comment = "Good work",
                Timestamp = "2026-01-02T10:00:00.000Z",
                ActivityProgress = "Completed",
                GradingProgress = "FullyGraded"
            });
            Assert.Equal(7, posted.ResultScore);

            LineItemResultSchema read = service.GetLineItemResult(connectorId, ContextId, lineItemId, externalConfig, userId);
            Assert.Equal(userId, read.UserId);
            Assert.Equal(7, read.ResultScore);
            Assert.Equal(10, read.ResultMaximum);
            Assert.Equal("Good work", read.Comment);
            // With the last three arguments null, exactly one result is expected, because only one
            // learner has scored this line item.
            LineItemResultSchema listed = Assert.Single(service.GetLineItemResults(connectorId, ContextId, lineItemId, externalConfig, null, null, null));
            Assert.Equal(7, listed.ResultScore);

            // A score older than the one stored is refused.
            Assert.Throws<ConflictException>(() => service.SendLineItemScore(connectorId, ContextId, lineItemId, externalConfig, new PostScoreSchema
            {
                UserId = userId,
                ScoreGiven = 9,
                ScoreMaximum = 10,
                Timestamp = "2026-01-01T10:00:00.000Z",
                ActivityProgress = "Completed",
                GradingProgress = "FullyGraded"
            }));
            // After the refused post, the stored score is still 7 and not 9, so the conflict wrote
            // nothing.
            Assert.Equal(7, service.GetLineItemResult(connectorId, ContextId, lineItemId, externalConfig, userId).ResultScore);
        }

        [Fact]
        public void AccessTokenAuthenticatesTheScoreRouteAndAForgedOneDoesNot()
        {
            string userId, externalConfig;
            string lineItemId = LineItem(out userId, out externalConfig);
            var instance = (LtiInstanceConfig)connector.GetInternalInstanceInformation();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Builds the same client assertion as Lti13ConnectorTests: issuer and subject are the
            // client id, audience is the token URL, and it lasts 300 seconds.
            var assertionClaims = new Dictionary<string, object>
            {
                { "iss", instance.ToolClientId }, { "sub", instance.ToolClientId }, { "aud", instance.AccessTokenUrl },
                { "iat", now }, { "exp", now + 300 }, { "jti", Guid.NewGuid().ToString() }
            };
            string assertion = new JwtRS256Token(JwkRS256Key.JsonWebKeyFromString(toolPublicKey).Kid).Build(assertionClaims, toolPrivateKey);
            // The real access token for the score-update scope, used below as the bearer
            // credential.
            var token = connector.GetAccessToken(config, "client_credentials", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer", assertion,
                AssignmentAndGradesCommon.UPDATE_LINE_ITEM_SCORE_SCOPE);

            // The score route's check, as Lti13Module makes it, with the tool's token as a bearer credential.
            Func<string, OperationMetaData> scoreOperation = header =>
            {
                // Describes the score route by name, path template and POST method, requiring
                // OAuth2 with the score-update scope.
                var operation = new OperationMetaData("SendLineItemScore", "/plugin/lti13/{connectorId}/{contextId}/lineItems/{lineItemId}/scores", "Post");
                operation.AuthMethods.Add(AuthType.OAuth2, new OperationAuthMetadata(new[] { AssignmentAndGradesCommon.UPDATE_LINE_ITEM_SCORE_SCOPE }));
                operation.AddParameter("connectorId", connectorId);
                operation.AddParameter("lineItemId", lineItemId);
                operation.AddParameter("externalConfig", externalConfig);
                // ApiCallHooks.Before runs with HttpContext.Current set. A SimpleWorkerRequest
                // with empty paths and a throwaway writer supplies a minimal context.
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", new StringWriter()));
                // Before throws on a credential it refuses. Returning normally means the header
                // was accepted.
                api.implementation.ApiCallHooks.Before(operation, header);
                return operation;
            };
            try
            {
                scoreOperation("Bearer " + token.access_token);
                // Keeps the header, the payload and the last dot, and replaces the signature with
                // "AAAA", so only the signature is wrong.
                string forged = token.access_token.Substring(0, token.access_token.LastIndexOf('.') + 1) + "AAAA";
                Assert.Throws<UnauthorizedException>(() => scoreOperation("Bearer " + forged));
            }
            finally
            {
                // Cleared even when an assertion fails, so the fake context does not remain set on
                // this thread.
                HttpContext.Current = null;
            }
        }
    }
}
