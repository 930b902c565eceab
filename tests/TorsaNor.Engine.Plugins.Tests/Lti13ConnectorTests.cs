/*
 * Tests the token side of an LTI 1.3 connector stored in the engine database. The constructor
 * makes a 2048-bit RSA key pair for the tool and stores a connector configuration with the tool's
 * public key, login endpoint and one redirect URI. It then loads the connector back by id. xUnit
 * runs the constructor once for each test, so each test gets its own keys and connector.
 * ClientAssertion builds the signed JWT a tool would send, and Token exchanges it for an access
 * token. A valid assertion gets a bearer token, while a wrong signing key or a wrong audience is
 * refused with two different exception types.
 */
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Crypto;
using TorsaNor.Engine.Plugins.ContentConnector.Lti13;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// An LTI 1.3 connector stored in the engine database (on MariaDB); the test plays the tool, which signs its
    /// client assertion with its own RSA key.
    /// </summary>
    [Collection("Engine database")]
    public class Lti13ConnectorTests
    {
        private readonly ExternalConfiguration config;
        /// <summary>
        /// A new connector id for each test class instance, so the stored configuration does not
        /// collide with rows from earlier runs.
        /// </summary>
        private readonly string connectorId = "lti13-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// The private key string is used only to sign assertions in the test. The public key
        /// string goes into the connector's configuration.
        /// </summary>
        private readonly string toolPrivateKey;
        private readonly string toolPublicKey;
        private readonly Lti13Connector connector;

        public Lti13ConnectorTests()
        {
            config = EngineDatabase.Use();
            AsymmetricCipherKeyPair toolKeys = PKCUtility.GenerateRsaKeys(2048);
            toolPrivateKey = PKCUtility.WriteKeyToString(toolKeys.Private);
            toolPublicKey = PKCUtility.WriteKeyToString(toolKeys.Public);
            // The configuration carries the tool's public key, its OIDC login initiation endpoint
            // and its allowed launch redirect URIs, serialized to JSON.
            string userConfig = JsonConverterHelperDefault.SerializeToJSON(new Dictionary<string, object>
            {
                { "toolPublicKey", toolPublicKey },
                { "toolOidcLoginInitiationsEndpoint", "http://127.0.0.1:18473/login" },
                { "toolOidcLaunchRedirectUris", new[] { "http://127.0.0.1:18473/launch" } }
            });
            var repository = new PluginConfigurationRepository(config);
            repository.CreatePluginConfiguration(new PluginConfiguration(connectorId, "ContentConnector.Lti13", userConfig, null, config, true));
            // The connector is loaded through the plugin manager from the stored configuration, so
            // it uses what the repository holds rather than the local userConfig string.
            connector = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), repository, connectorId, config);
        }

        /// <summary>
        /// Shorthand for the engine's default JSON converter, used to serialize the connector
        /// configuration.
        /// </summary>
        private static TorsaNor.ScormContentPlayer.Logic.Json.JsonConverter JsonConverterHelperDefault
        {
            get { return TorsaNor.ScormContentPlayer.Logic.Json.JsonConverterHelper.DefaultInstance; }
        }

        private string ClientAssertion(string signingKey, string audience)
        {
            // The instance information supplies the tool's client id and the token URL the
            // connector expects as the audience.
            var instance = (LtiInstanceConfig)connector.GetInternalInstanceInformation();
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Issuer and subject are both the tool's client id, as in a client-credentials
            // assertion.
            var claims = new Dictionary<string, object>
            {
                { "iss", instance.ToolClientId },
                { "sub", instance.ToolClientId },
                { "aud", audience ?? instance.AccessTokenUrl },
                { "iat", now },
                { "exp", now + 300 },
                { "jti", Guid.NewGuid().ToString() }
            };
            // The kid is always taken from the tool's registered public key, even when signingKey
            // is a different key. The connector therefore selects the registered key and its
            // signature check fails, which is what RefusesClientAssertionSignedWithAnotherKey
            // relies on.
            return new JwtRS256Token(JwkRS256Key.JsonWebKeyFromString(toolPublicKey).Kid).Build(claims, signingKey);
        }

        private object Token(string assertion)
        {
            // Requests the score-update scope with the client_credentials grant and the JWT-bearer
            // assertion type.
            return connector.GetAccessToken(config, "client_credentials", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer",
                assertion, AssignmentAndGradesCommon.UPDATE_LINE_ITEM_SCORE_SCOPE);
        }

        [Fact]
        public void ServesKeySetAndIssuesTokenForValidClientAssertion()
        {
            JsonWebKeySetSchema keySet = connector.GetJsonWebKeySet();
            // The connector's key set is expected to hold exactly one key.
            Assert.Single(keySet.Keys);

            var token = (AssignmentAndGradesCommon.AccessTokenResponse)Token(ClientAssertion(toolPrivateKey, null));
            Assert.False(string.IsNullOrEmpty(token.access_token));
            Assert.Equal("bearer", token.token_type);
        }

        [Fact]
        public void RefusesClientAssertionSignedWithAnotherKey()
        {
            // A second fresh key pair whose private half the connector has never seen.
            string otherKey = PKCUtility.WriteKeyToString(PKCUtility.GenerateRsaKeys(2048).Private);

            string assertion = ClientAssertion(otherKey, null);

            // A bad signature is expected to raise ValidationException, unlike the audience case,
            // which raises UnauthorizedException.
            Assert.Throws<ValidationException>(() => Token(assertion));
        }

        [Fact]
        public void RefusesClientAssertionForAnotherAudience()
        {
            // The assertion is correctly signed, but its audience is a token URL under another
            // connector path.
            string assertion = ClientAssertion(toolPrivateKey, "http://127.0.0.1/api/v2/plugin/lti13/other/token");

            Assert.Throws<UnauthorizedException>(() => Token(assertion));
        }
    }
}
