/*
 * Runs the tool side of an LTI 1.3 launch for one dispatch destination. It first answers the
 * platform's OIDC login initiation by redirecting the browser to the platform's authorization URL,
 * with a state value that it also stores in a tool_session cookie. It then checks the returned
 * id_token against the state, the platform's key set and the registered settings, and redirects to
 * the target link with a new JWT signed by the tool. An instance holds the external configuration,
 * the destination's persisted LTI settings and the destination id. ProcessToken fills TokenClaims,
 * and the claim getters and GetSignedToken read it, so they only work after that call. Static
 * helpers build API endpoint URLs, create or rotate the destination's RSA key pair and supply a
 * serialized initial configuration for a destination that has none.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Org.BouncyCastle.Crypto;
using com.torsanor.scormengine.dispatch.db;
using com.torsanor.scormengine.dispatch.model;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.implementation.dispatch;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Configuration.GeneratedConfigurationSettings;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using static TorsaNor.ScormContentPlayer.Logic.Lti.AssignmentAndGradesCommon;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Cookie = TorsaNor.ScormContentPlayer.Logic.Cookie;

namespace com.torsanor.scormengine.dispatch
{
    public class Lti13ToolHelper
    {
        /// <summary>
        /// Names of the custom claims that GetSignedToken writes into the outgoing launch JWT,
        /// alongside the standard LTI claims it copies or derives.
        /// </summary>
        public const string LEARNER_ID_CLAIM = "learnerId";
        public const string LEARNER_NAME_CLAIM = "learnerFullName";
        public const string REDIRECT_URL_CLAIM = "redirectOnExitUrl";
        public const string OUTCOME_INFO_CLAIM = "ltiOutcomeInfo";
        public const string TENANT_NAME = "tenant";

        /// <summary>
        /// Handed to MakeLoggedRequest when the platform's key set is fetched.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Lti13ToolHelper));


        //Will be available after a proper JWT has been received and parsed
        public IDictionary<string, object> TokenClaims;
        /// <summary>
        /// Supplies the LTI base URL, the token validity hours, the tenant name and the object
        /// store. Its serialized form also travels inside the OIDC state value and, optionally, in
        /// the redirect_uri query string.
        /// </summary>
        public ExternalConfiguration ExternalConfig;
        /// <summary>
        /// Holds the platform registration (client id, issuer, deployment id, OIDC and JWKS URLs)
        /// and the tool's own RSA key pair, which is used to sign outgoing launch tokens.
        /// </summary>
        public Lti13DestinationPersistedConfiguration LoadedConfig;
        /// <summary>
        /// Used in the redirect_uri path, the JWKS cache key, validation messages, the issuer of
        /// outgoing tokens and the saved reporter.
        /// </summary>
        public string DestinationId;

        /// <summary>
        /// The static constructor runs once before the type is first used. The |= keeps protocols
        /// that are already enabled and adds TLS 1.1 and 1.2. The setting is process-wide, so it
        /// also covers the JWKS fetch made later.
        /// </summary>
        static Lti13ToolHelper()
        {
            // Force .NET to use TLS 1.1 or 1.2 https://social.msdn.microsoft.com/Forums/vstudio/en-US/b07f9f33-2a70-43c9-b9d3-e4aa43c2c01d/downloading-tls-12-support-for-framework-45?forum=clr
            // especially when .NET runs on an older version of Windows from before TLS 1.2 - https://blogs.msdn.microsoft.com/silverlight_sdk/2011/09/06/updating-your-silverlight-5-applications-for-changes-to-secure-sockets-layer-ssl-when-making-https-network-requests/
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
        }
        /// <summary>
        /// Nothing is checked here; the launch methods dereference all three values, so callers
        /// must pass non-null objects.
        /// </summary>
        public Lti13ToolHelper(ExternalConfiguration externalConfig, Lti13DestinationPersistedConfiguration loadedConfig, string destinationId)
        {
            ExternalConfig = externalConfig;
            LoadedConfig = loadedConfig;
            DestinationId = destinationId;
        }

        /// <summary>
        /// Same as the three-argument overload, with the serialized external configuration always
        /// appended as a query parameter.
        /// </summary>
        public static string GetApiEndpoint(ExternalConfiguration externalConfig, string endpointPath)
        {
            return GetApiEndpoint(externalConfig, endpointPath, true);
        }

        /// <summary>
        /// Drops at most one trailing slash from the base URL, then adds "/v2/" and the path. For
        /// example, base "X/" with path "p" gives "X/v2/p?externalConfig=...", or "X/v2/p" when
        /// addConfigToQueryString is false.
        /// </summary>
        public static string GetApiEndpoint(ExternalConfiguration externalConfig, string endpointPath, bool addConfigToQueryString)
        {
            string endpointBaseUrl = externalConfig.Settings.LtiBaseUrl;

            if (endpointBaseUrl.EndsWith("/"))
            {
                endpointBaseUrl = endpointBaseUrl.Substring(0, endpointBaseUrl.Length - 1);
            }

            // The serialized configuration is URL-encoded so that it arrives as a single parameter
            // value, whatever characters it contains.
            string externalConfigQS = "?externalConfig=" + HttpUtility.UrlEncode(externalConfig.PersistToString());
            return endpointBaseUrl + "/v2/" + endpointPath + (addConfigToQueryString ? externalConfigQS : "");
        }

        /// <summary>
        /// Generates a fresh RSA pair of DEFAULT_KEY_SIZE bits and stores both keys as strings.
        /// Every platform field keeps its default, so validation rejects launches until the
        /// destination is configured.
        /// </summary>
        public static Lti13DestinationPersistedConfiguration InitialToolConfig()
        {
            Lti13DestinationPersistedConfiguration initialConfig = new Lti13DestinationPersistedConfiguration();
            AsymmetricCipherKeyPair newTenantKeys = PKCUtility.GenerateRsaKeys(Lti13Common.DEFAULT_KEY_SIZE);
            initialConfig.PublicKey = PKCUtility.WriteKeyToString(newTenantKeys.Public);
            initialConfig.PrivateKey = PKCUtility.WriteKeyToString(newTenantKeys.Private);
            return initialConfig;
        }

        /// <summary>
        /// Checks five required platform settings in a fixed order and throws on the first one that
        /// is empty. The message therefore names only one field at a time and points the caller to
        /// this destination's configuration endpoint.
        /// </summary>
        public void ValidateLti13DestinationPersistedConfiguration()
        {
            string templateString = "Schema property '{0}' on 'lti13PlatformConfigurationSchema' must be specified before a launch can be performed. Use the 'api/v2/dispatch/destinations/" + DestinationId + "' endpoint to configure this destination.";

            if (string.IsNullOrEmpty(LoadedConfig.ClientId))
            {
                throw new ValidationException(string.Format(templateString, "clientId"));
            }

            if (string.IsNullOrEmpty(LoadedConfig.PlatformIssuer))
            {
                throw new ValidationException(string.Format(templateString, "platformIssuerIdentifier"));
            }

            if (string.IsNullOrEmpty(LoadedConfig.DeploymentId))
            {
                throw new ValidationException(string.Format(templateString, "deploymentId"));
            }

            if (string.IsNullOrEmpty(LoadedConfig.PlatformOpenIdConnectAuthorizationUrl))
            {
                throw new ValidationException(string.Format(templateString, "oidcAuthorizationEndpoint"));
            }

            if (string.IsNullOrEmpty(LoadedConfig.PlatformJsonWebKeySetUrl))
            {
                throw new ValidationException(string.Format(templateString, "jsonWebKeySetUrl"));
            }
        }


        /// https://www.imsglobal.org/spec/security/v1p0/#openid_connect_launch_flow
        public void PerformOidcLoginInitiation(string loginHint,
            string iss,
            string targetLinkUri,
            string ltiMessageHint,
            string ltiDeploymentId,
            string clientId)
        {
            // Validation comes first, so an unconfigured destination fails before any cookie is
            // set or redirect is sent.
            ValidateLti13DestinationPersistedConfiguration();

            // A deployment id sent by the platform must match the registered one exactly. When the
            // platform sends none, the check is skipped.
            if (ltiDeploymentId != null && !string.Equals(ltiDeploymentId, LoadedConfig.DeploymentId))
            {
                throw new ValidationException(
                    string.Format(
                        "Parameter value 'lti_deployment_id {0} does not match value '{1}' registered in the tool",
                        ltiDeploymentId, LoadedConfig.DeploymentId));
            }

            // These parameters form the OIDC authentication request. It asks for an id_token with
            // no interactive prompt, and response_mode form_post makes the platform POST the token
            // and state back to redirect_uri.
            IDictionary<string, string> oidcAuthQueryStringParams = new Dictionary<string, string>();
            oidcAuthQueryStringParams.Add("scope", "openid");
            oidcAuthQueryStringParams.Add("prompt", "none");
            oidcAuthQueryStringParams.Add("response_type", "id_token");
            oidcAuthQueryStringParams.Add("client_id", LoadedConfig.ClientId);

            string subpath = "dispatch/destinations/" + DestinationId;
            // The redirect_uri is this destination's launches endpoint. The serialized external
            // configuration is added to it only when EnableExternalIdEncryption is off.
            string endpoint = GetApiEndpoint(ExternalConfig, subpath + "/launches", !ExternalConfig.Settings.EnableExternalIdEncryption);
            // The URL is HTML-encoded (for example & becomes &amp;) before it is added as the
            // redirect_uri value.
            var encodedEndpoint = HttpUtility.HtmlEncode(endpoint);
            oidcAuthQueryStringParams.Add("redirect_uri", encodedEndpoint);

            oidcAuthQueryStringParams.Add("login_hint", loginHint);
            if (ltiMessageHint != null)
            {
                oidcAuthQueryStringParams.Add("lti_message_hint", ltiMessageHint);
            }

            // The state joins two Base64Url parts with a dot: the serialized external
            // configuration and a random string. For example, "abc" and "xyz" give "YWJj.eHl6".
            // The same value is set as the tool_session cookie below, which lets the authorization
            // response be tied to this browser.
            string authStateExternalConfigParam = ExternalConfig.PersistToString();
            string authStateRandomValueCookieStem = CommonFunctions.GetCryptoRandomString(Lti13Common.STATE_PARAM_BYTES);
            string authStateOidcStateParam = HttpUtilities.Base64UrlEncode(Encoding.UTF8.GetBytes(authStateExternalConfigParam)) + "." + HttpUtilities.Base64UrlEncode(Encoding.UTF8.GetBytes(authStateRandomValueCookieStem));

            oidcAuthQueryStringParams.Add("state", authStateOidcStateParam);

            oidcAuthQueryStringParams.Add("response_mode", "form_post");

            // A new GUID is sent as the nonce. ProcessToken later records whatever nonce comes
            // back, so a second token that reuses it is rejected.
            string authQueryStringNonce = Guid.NewGuid().ToString();
            oidcAuthQueryStringParams.Add("nonce", authQueryStringNonce);

            string openIdConnectAuthorizationUri = LoadedConfig.PlatformOpenIdConnectAuthorizationUrl;

            // Exactly one trailing slash is removed before "?" and the encoded parameters are
            // appended.
            if (LoadedConfig.PlatformOpenIdConnectAuthorizationUrl.EndsWith("/"))
            {
                openIdConnectAuthorizationUri = openIdConnectAuthorizationUri.Substring(0,
                    openIdConnectAuthorizationUri.Length - 1);
            }

            openIdConnectAuthorizationUri += "?";
            openIdConnectAuthorizationUri +=
                UrlUtilities.MakeQueryString(oidcAuthQueryStringParams,
                    UrlUtilities.NullParamterHandling.Ignore);


            var currentHttpContext = HttpUtil.GetCurrentRequest();
            // The token and state come back in a cross-site form POST, and browsers attach cookies
            // to such requests only when they are marked SameSite=None and Secure. This branch
            // applies those attributes for user agents that accept them.
            bool isSameSiteNoneCompatibleUserAgent =
                UserAgentAnalyzer.SupportsSameSiteNone(currentHttpContext.UserAgent);
            var toolSessionCookie =
                new Cookie("tool_session", authStateOidcStateParam,"/");

            if (isSameSiteNoneCompatibleUserAgent)
            {
                toolSessionCookie.Secure = true;
                toolSessionCookie.SameSite = Cookie.SameSiteValue.None;
            }

            // Over plain http, a Secure cookie would not be stored, so Secure is cleared and None
            // is lowered. Result: https with a compatible agent gives Secure plus None, and http
            // with a compatible agent gives not Secure plus Unspecified.
            bool isInsecureContext = HttpUtil.GetOriginalUrl(currentHttpContext).Scheme == "http";
            if (isInsecureContext)
            {
                toolSessionCookie.Secure = false;
                if (toolSessionCookie.SameSite == Cookie.SameSiteValue.None)
                {
                    //For what might be none-compliant browser support, drop to the default Lax
                    toolSessionCookie.SameSite = Cookie.SameSiteValue.Unspecified;
                }
            }

            // The cookie is added to the same response that carries the redirect, so the browser
            // holds it when the platform posts back.
            HttpUtilities.AddCookie(HttpUtil.GetCurrentResponse(), toolSessionCookie);

            HttpUtil.ResponseRedirect(HttpUtil.GetCurrentResponse(), openIdConnectAuthorizationUri, true);
        }

        /// <summary>
        /// Splits on dots, Base64Url-decodes each part as UTF-8 and joins the parts again with
        /// dots. For example, "YWJj.eHl6" becomes "abc.xyz", and a value without dots decodes as
        /// one part. A null value throws when Split is called.
        /// </summary>
        private static string DecodeDottedBase64Url(string value)
        {
            string[] parts = value.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Encoding.UTF8.GetString(HttpUtilities.Base64UrlDecodeToBytes(parts[i]));
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// Second launch step, run when the platform posts back the id_token and state. It checks
        /// the state against the cookie, finds the signing key by kid and passes the token to
        /// ProcessToken, which either throws or ends by redirecting.
        /// </summary>
        public void ProcessAuthorizationResponse(string jwt, string state)
        {
            ValidateLti13DestinationPersistedConfiguration();

            // The OIDC state is compared with the tool_session cookie set during login initiation.
            // Each dot-separated part of both is Base64Url-decoded before the ordinal comparison,
            // so each part must be valid Base64Url text or decoding fails first.
            string cookie = HttpUtil.GetCookieValue(HttpUtil.GetCurrentRequest(), "tool_session");
            cookie = DecodeDottedBase64Url(cookie);
            

            string decodedState = DecodeDottedBase64Url(state);

            // Any difference between the decoded cookie and the decoded state, including a
            // different random part, rejects the request as unauthorized.
            if (!string.Equals(cookie, decodedState))
            {
                throw new UnauthorizedException(
                    "state parameter in Authorization Response does not match the current user");
            }

            // The kid is read from the token header only to choose a verification key. The
            // signature itself is checked later, in ProcessToken.
            string kid = JwtRS256Token.ValidateHeaderAndGetKid(jwt);
            bool processed = false;


            // The platform's key set is cached per destination, so most launches skip the HTTP
            // fetch.
            string cacheKey = ScormObjectKeyMapper.Lti13DestinationJwks(DestinationId);
            
            IExpirableObjectStore store = ExpirableObjectStoreFactory.GetScormObjectStore(ExternalConfig);
            if (store.get(cacheKey) != null)
            {
                string jwksStr = store.get(cacheKey).ToString();
                JsonWebKeySet jwks = (JsonWebKeySet) JsonConverterHelper.DefaultInstance.DeserializeJSON(
                    jwksStr, typeof(JsonWebKeySet));

                // If the cached set lacks this kid, processed stays false and the set is fetched
                // again below, which picks up keys the platform added since caching.
                JsonWebKey matchedKey = FindKeyById(jwks, kid);

                if (matchedKey != null)
                {
                    // processed is set before ProcessToken runs. If validation with the cached key
                    // throws, the exception propagates and no refetch is attempted.
                    processed = true;
                    ProcessToken(jwt, matchedKey);
                }
            }

            if (!processed)
            {
                HttpRequestParameters jWksRequestParams =
                    new HttpRequestParameters(new Uri(LoadedConfig.PlatformJsonWebKeySetUrl));
                // The key set is fetched from the registered JWKS URL.
                HttpRequestResponse jWksResponse = HttpUtilities.MakeLoggedRequest(jWksRequestParams, Logger);
                JsonWebKeySet newJwks =
                    (JsonWebKeySet) JsonConverterHelper.DefaultInstance.DeserializeJSON(jWksResponse.BodyString,
                        typeof(JsonWebKeySet));


                JsonWebKey matchedKey = FindKeyById(newJwks, kid);
                if (matchedKey != null)
                {
                    processed = true;
                    // The cache is overwritten only when the fetched set contains the kid. It is
                    // written before ProcessToken runs, so it stays updated even if the token
                    // later fails validation.
                    store.set(cacheKey, JsonConverterHelper.DefaultInstance.SerializeToJSON(newJwks));
                    ProcessToken(jwt, matchedKey);
                }
            }

            // Neither the cached set nor the freshly fetched set held the kid.
            if (!processed)
            {
                throw new ValidationException(
                    "Could not find any key with given 'kid' claim at the specified JWKS endpoint");
            }
        }


        /// <summary>
        /// Linear search with an ordinal, case-sensitive comparison. If several keys share the kid,
        /// the first one wins; if none matches, it returns null.
        /// </summary>
        public JsonWebKey FindKeyById(JsonWebKeySet jwks, string kid)
        {
            foreach (var key in jwks.Keys)
            {
                if (key.Kid.Equals(kid))
                {
                    return key;
                }
            }

            return null;
        }

        public Object GetRequiredJwtClaim(string key)
        {
            return GetJwtClaim(key, true);
        }

        public Object GetOptionalJwtClaim(string key)
        {
            return GetJwtClaim(key, false);
        }

        /// <summary>
        /// Reads TokenClaims, which is null until ProcessToken assigns it. A claim that is present
        /// with a null value returns null even when errorIfNotPresent is true, because only the
        /// key's presence is tested.
        /// </summary>
        public Object GetJwtClaim(string key, bool errorIfNotPresent)
        {
            if (TokenClaims.ContainsKey(key))
            {
                return TokenClaims[key];
            }

            if (errorIfNotPresent)
            {
                throw new ValidationException(string.Format("JWT was expected to contain the property '{0}', but did not.", key));
            }

            return null;
        }

        public void ProcessToken(string jwt, JsonWebKey key)
        {
            // Pairs claim names with the types given to ParseAndValidate. The later casts to
            // IList, IDictionary and GradingClaim depend on these claims arriving as those types,
            // or the casts throw.
            IDictionary<string, Type> requiredTypes = new Dictionary<string, Type>();
            requiredTypes.Add(Lti13Common.ROLES_CLAIM, typeof(System.Collections.IList));
            requiredTypes.Add(Lti13Common.LAUNCH_PRESENTATION_CLAIM, typeof(System.Collections.IDictionary));
            requiredTypes.Add(Lti13Common.RESOURCE_LINK_CLAIM, typeof(System.Collections.IDictionary));
            requiredTypes.Add(Lti13Common.GRADING_CLAIM, typeof(GradingClaim));
            // Verifies the token with the matched key and keeps its claims for every later getter
            // in this class.
            TokenClaims = JwtRS256Token.ParseAndValidate(jwt, key, requiredTypes);


            // object.Equals compares the claim object with the string constant, so a claim value
            // that is not a string with exactly that text fails.
            if (!object.Equals(GetRequiredJwtClaim(Lti13Common.LTI_MESSAGE_TYPE_CLAIM),
                Lti13Common.RESOURCE_LINK_REQUEST))
            {
                throw new ValidationException(String.Format(
                    "Given claim {0} does not contain the required value {1}", Lti13Common.LTI_MESSAGE_TYPE_CLAIM,
                    Lti13Common.RESOURCE_LINK_REQUEST));
            }

            if (!object.Equals(GetRequiredJwtClaim(Lti13Common.LTI_VERSION_CLAIM), Lti13Common.LTI_13_VERSION))
            {
                throw new ValidationException(String.Format(
                    "Given claim {0} does not contain the required value {1}", Lti13Common.LTI_VERSION_CLAIM,
                    Lti13Common.LTI_13_VERSION));
            }


            // The deployment id, as text, is limited to 255 characters and must equal the
            // registered value.
            if (GetRequiredJwtClaim(Lti13Common.DEPLOYMENT_ID_CLAIM).ToString().Length > 255)
            {
                throw new ValidationException(String.Format(
                    "Given claim {0} must not exceed 255 characters", Lti13Common.DEPLOYMENT_ID_CLAIM));
            }

            string deploymentId = GetRequiredJwtClaim(Lti13Common.DEPLOYMENT_ID_CLAIM).ToString();

            if (deploymentId.Length > 255)
            {
                throw new ValidationException(String.Format(
                    "Given claim {0} must not exceed 255 characters", Lti13Common.DEPLOYMENT_ID_CLAIM));
            }


            // Ordinal comparison, so a difference only in case is rejected.
            if (!string.Equals(deploymentId, LoadedConfig.DeploymentId))
            {
                throw new ValidationException(String.Format(
                    "Given claim {0} does not contain the value {1} registered in the tool",
                    Lti13Common.DEPLOYMENT_ID_CLAIM, LoadedConfig.DeploymentId));
            }

            

            // Roles are copied unchanged into the outgoing token.
            System.Collections.IList roles = (System.Collections.IList)GetRequiredJwtClaim(Lti13Common.ROLES_CLAIM);

            var resourceLink = (System.Collections.IDictionary)GetRequiredJwtClaim(Lti13Common.RESOURCE_LINK_CLAIM);

            string resourceLinkId;

            string resourceLinkTitle = "";
            // The resource link claim must carry an id of at most 255 characters. The title is
            // optional and stays "" when absent. A claim present with a null value is treated as
            // badly formed.
            if (resourceLink != null)
            {
                if (resourceLink.Contains("id"))
                {
                    resourceLinkId = resourceLink["id"].ToString();
                    if (resourceLinkId.Length > 255)
                    {
                        throw new ValidationException(String.Format(
                            "Given claim {0} must not have property 'id' exceed 255 characters",
                            Lti13Common.RESOURCE_LINK_CLAIM));
                    }
                }
                else
                {
                    throw new ValidationException(String.Format(
                        "Given claim {0} must contain an `id` property", Lti13Common.RESOURCE_LINK_CLAIM));
                }

                if (resourceLink.Contains("title"))
                {
                    resourceLinkTitle = resourceLink["title"].ToString();
                }

            }
            else
            {
                throw new ValidationException(String.Format(
                    "Given claim {0} does not fit the specified format", Lti13Common.RESOURCE_LINK_CLAIM));
            }

            // The issuer must match the registered platform issuer exactly.
            string issuerClaim = GetRequiredJwtClaim(Lti13Common.ISSUER_IDENTIFIER_CLAIM).ToString();

            if (!string.Equals(issuerClaim, LoadedConfig.PlatformIssuer))
            {
                throw new ValidationException(
                    "Issuer Identifier specified in JWT does not match the one previously registered in Tool");
            }

            // The audience may be a JSON list or a single string. If the claim cannot be read as a
            // list, deserialization fails, audiences becomes null and the claim is compared as a
            // string.
            object audienceClaim = GetRequiredJwtClaim(Lti13Common.AUDIENCE_CLAIM);
            IList<Object> audiences;
            try
            {
                audiences = JsonConverterHelper.DefaultInstance.DeserializeJSONMapList<object>(audienceClaim, typeof(Object));
            }
            catch (Exception)
            {
                audiences = null;
            }

            

            if (audiences != null)
            {
                // Every element must equal the client id. For example, with client id "c1", ["c1"]
                // passes, ["c1","c2"] fails on "c2" and [] is rejected.
                if (audiences.Count > 0) 
                {
                    foreach (string aud in audiences)
                    {

                        if (!string.Equals(aud, LoadedConfig.ClientId))
                        {
                            throw new UnauthorizedException(
                                "Audience identifier specified in JWT does not match one previously registered in Tool");
                        }
                    }
                }
                else
                {
                    throw new UnauthorizedException(
                        "Audience identifier specified in JWT should be a list with at least one element, or a string");
                }

            }
            else if (!string.Equals(audienceClaim.ToString(), LoadedConfig.ClientId))
            {
                throw new UnauthorizedException(
                    "Audience identifier specified in JWT does not match one previously registered in Tool");
            }

            // azp is optional, but when present it must equal the client id.
            object authorizedParty = GetOptionalJwtClaim(Lti13Common.AUTHORIZED_PARTY_CLAIM);
            if (authorizedParty != null)
            {
                if (!string.Equals(authorizedParty.ToString(), LoadedConfig.ClientId))
                {
                    throw new UnauthorizedException(
                        "Authorized party (azp) claim specified in JWT does not match one previously registered in Tool");
                }
            }

            // Times are in whole seconds since the epoch. expiresAt is now plus the configured
            // validity hours; for example, 2 hours gives now + 7200.
            long now = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000;
            int hoursBeforeExpire = ExternalConfig.Settings.ApiTokenPostbackValidHours;
            long expiresAt = now + (hoursBeforeExpire * 60 * 60);

            string expClaimString = GetRequiredJwtClaim(Lti13Common.EXPIRY_CLAIM).ToString();
            
            // A non-numeric exp throws while parsing, and an exp earlier than the current second
            // rejects the token.
            long expClaim = long.Parse(expClaimString);
            if (expClaim < now)
            {
                throw new ValidationException("Expiry (exp) claim has passed.");
            }

            GetRequiredJwtClaim(Lti13Common.ISSUED_AT_CLAIM).ToString();
            long issuedAt = long.Parse(TokenClaims["iat"].ToString());

            // iat may not lie beyond the tool's validity window. With 24 hours configured, any iat
            // up to now + 86400 is accepted.
            if (issuedAt > expiresAt)
            {
                throw new ValidationException("Issued At (iat) claim is outside the threshold allowed by the tool.");
            }

            

            //nonce checks
            string nonce = GetRequiredJwtClaim(Lti13Common.NONCE_CLAIM).ToString();
            
            
            IExpirableObjectStore objectStore = ExpirableObjectStoreFactory.GetScormObjectStore(ExternalConfig);

            string storageKey = ScormObjectKeyMapper.OpenIdConnectNonce(nonce);

            // Replay check: the nonce is recorded only after every earlier claim check has passed,
            // so a token that fails earlier does not use up its nonce, while a second accepted use
            // of the same nonce is refused.
            if (objectStore.get(storageKey) != null)
            {
                throw new InvalidArgumentException("JWT claim 'nonce' already used.");
            }

            int nonceExpiry = System.Convert.ToInt32(expiresAt);
            objectStore.set(storageKey, nonceExpiry, "LTI 1.3 Authorization Response");


            // The target link URL claim, trimmed, becomes both the redirect target and the
            // audience of the outgoing token.
            string targetLink = GetRequiredJwtClaim(Lti13Common.URL_CLAIM).ToString().Trim();


            IDictionary<string, string> jwtQueryParam = new Dictionary<string, string>();
            jwtQueryParam.Add("jwt", GetSignedToken(targetLink, resourceLinkId, resourceLinkTitle, roles));
            // The signed token is appended with "&", so the target link is expected to already
            // have a query string. For example, "X?a=1" becomes "X?a=1&jwt=...".
            string redirectionUrl = targetLink + "&" + UrlUtilities.MakeQueryString(jwtQueryParam, UrlUtilities.NullParamterHandling.Ignore);
            HttpUtil.ResponseRedirect(HttpUtil.GetCurrentResponse(), redirectionUrl, true);
        }

        /// <summary>
        /// Builds the launch token for the content. It copies or derives learner, roles, return URL
        /// and tenant claims, adds outcome information when the platform sent a grading claim, and
        /// signs the result with the destination's current private key.
        /// </summary>
        private string GetSignedToken(string targetLinkUrl, string resourceLinkId, string resourceLinkTitle, System.Collections.IList roles)
        {
            IDictionary<string, object> jwtClaims = new Dictionary<string, object>();
            jwtClaims[Lti13Common.AUDIENCE_CLAIM] = targetLinkUrl;
            jwtClaims[TENANT_NAME] = ExternalConfig.EngineTenantName;
            // Combines destination and tenant; for example, DestinationId "d1" and tenant "t1"
            // give "d1_t1".
            jwtClaims[Lti13Common.ISSUER_IDENTIFIER_CLAIM] = GetIssuerClaim();
            jwtClaims[Lti13Common.EXPIRY_CLAIM] = GetExpiryClaim();
            jwtClaims[Lti13Common.ROLES_CLAIM] = roles;
            string learnerId = GetLearnerId();
            jwtClaims[LEARNER_ID_CLAIM] = learnerId;
            jwtClaims[LEARNER_NAME_CLAIM] = GetLearnerName();
            jwtClaims[REDIRECT_URL_CLAIM] = GetRedirectUrl();


            // Grading is optional, but when it is present it must let grades be recorded: at least
            // one line item URL and a non-empty list of recognised scopes.
            if (GetOptionalJwtClaim(Lti13Common.GRADING_CLAIM) != null)
            {
                GradingClaim gradingClaim =  (GradingClaim) GetOptionalJwtClaim(Lti13Common.GRADING_CLAIM);

                if (string.IsNullOrEmpty(gradingClaim.lineitems) && string.IsNullOrEmpty(gradingClaim.lineitem))
                {
                    throw new ValidationException(String.Format("`{0}` claim should contain a value for at least one of `lineitem` or`lineitems`, otherwise grades cannot be recorded", Lti13Common.GRADING_CLAIM));
                }

                if (gradingClaim.scope == null || gradingClaim.scope.Count == 0)
                {
                    throw new ValidationException(String.Format("`{0}` claim should contain at least one value for `scope`, otherwise grades cannot be recorded", Lti13Common.GRADING_CLAIM));
                }

                // The first scope that is not in VALID_SCOPES stops the launch.
                foreach(string scope in gradingClaim.scope)
                {
                    if (!AssignmentAndGradesCommon.VALID_SCOPES.Contains(scope))
                    {
                        throw new ValidationException(String.Format("`scope` attribute {0} in `{1}` claim is not a valid scope.", scope, Lti13Common.GRADING_CLAIM));
                    }
                }



                // The reporter is saved before its Id is read, and the token carries only that Id
                // rather than the grading details.
                Lti13Reporter reporter = new Lti13Reporter(ExternalConfig.EngineTenantName, learnerId, resourceLinkId,
                    resourceLinkTitle, DestinationId, gradingClaim);
                reporter.Save();
                jwtClaims[OUTCOME_INFO_CLAIM] = reporter.Id;
            }
            
            // The header kid comes from the current public key and the signature from the current
            // private key, so after RotateKeys both switch together.
            string kid = JwkRS256Key.JsonWebKeyFromString(LoadedConfig.PublicKey).Kid;

            JwtRS256Token launchJwt = new JwtRS256Token(kid);
            string jwt = launchJwt.Build(jwtClaims, LoadedConfig.PrivateKey);

            return jwt;
        }


        /// <summary>
        /// Returns null when the platform sends no full name.
        /// </summary>
        private string GetLearnerName()
        {
            var learnerName = GetOptionalJwtClaim(Lti13Common.LEARNER_FULL_NAME);
            if (learnerName != null)
            {
                return learnerName.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns null when the launch presentation claim, its return_url entry or that entry's
        /// value is missing.
        /// </summary>
        private string GetRedirectUrl()
        {
            var launchPresentation = (System.Collections.IDictionary)GetOptionalJwtClaim(Lti13Common.LAUNCH_PRESENTATION_CLAIM);
            if (launchPresentation != null && launchPresentation.Contains("return_url") && launchPresentation["return_url"] != null)
            {
                return launchPresentation["return_url"].ToString();
            }
            return null;
        }


        /// <summary>
        /// The sub claim becomes the learner id in the outgoing token and in the saved reporter, so
        /// it must be non-empty.
        /// </summary>
        private string GetLearnerId()
        {
            var subject = GetRequiredJwtClaim(Lti13Common.SUBJECT_IDENTIFIER_CLAIM).ToString();
            if (string.IsNullOrEmpty(subject))
            {
                //note: this is a safeguard only; value should be schema-validated before insert into the DB.
                throw new ValidationException(string.Format("JWT 'sub' claim should not be empty"));
            }
            return subject;
        }

        private string GetIssuerClaim()
        {
            return string.Format("{0}_{1}", DestinationId, ExternalConfig.EngineTenantName);
        }

        /// <summary>
        /// Uses the same formula as ProcessToken but reads the clock again, so the two values can
        /// differ by the time that has passed in between.
        /// </summary>
        private long GetExpiryClaim()
        {
            int hoursBeforeExpire = ExternalConfig.Settings.ApiTokenPostbackValidHours;
            long expiresAt = (DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000) + (hoursBeforeExpire * 60 * 60);
            return expiresAt;
        }

        /// <summary>
        /// Moves the current pair into the Old fields together with the given expiry, then
        /// generates a new pair. The same object is changed and returned, so the caller must
        /// persist it, and rotating twice overwrites the first old pair.
        /// </summary>
        public static Lti13DestinationPersistedConfiguration RotateKeys(NodaTime.ZonedDateTime? expiry, Lti13DestinationPersistedConfiguration savedConfig)
        {
            savedConfig.OldPrivateKey = savedConfig.PrivateKey;
            savedConfig.OldPublicKey = savedConfig.PublicKey;
            savedConfig.OldKeyExpiry = expiry;
            AsymmetricCipherKeyPair newDestinationKeys = PKCUtility.GenerateRsaKeys(Lti13Common.DEFAULT_KEY_SIZE);
            savedConfig.PublicKey = PKCUtility.WriteKeyToString(newDestinationKeys.Public);
            savedConfig.PrivateKey = PKCUtility.WriteKeyToString(newDestinationKeys.Private);
            return savedConfig;
        }

        /// <summary>
        /// A destination with no stored LTI configuration gets one built from InitialToolConfig,
        /// which is saved only when shouldSave is true. Without saving, each call generates
        /// different keys. A destination that already has configuration text gets it back
        /// unchanged.
        /// </summary>
        public static string LazyLoadSerializedLti13Config(Destination destination, string destinationId, ExternalConfiguration configuration, bool shouldSave)
        {
            if (String.IsNullOrEmpty(destination.AdditionalInfo))
            {
                Lti13DestinationPersistedConfiguration initialConfig = com.torsanor.scormengine.dispatch.Lti13ToolHelper.InitialToolConfig();
                Destination withInitial = new Destination(new DestinationSchema(), destinationId, initialConfig);
                if (shouldSave)
                {
                    IDataHelper data = configuration.CreateDataHelper();
                    DestinationDAO.Instance.Save(
                        data, configuration.EngineTenant.Id, withInitial);
                }

                return withInitial.AdditionalInfo;
            }
            

            return destination.AdditionalInfo;
        }

    }
}
