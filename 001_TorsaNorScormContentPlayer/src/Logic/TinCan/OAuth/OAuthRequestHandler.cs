/*
 * Runs the LRS side of an OAuth 1.0a exchange and checks signed requests, with every token kept in
 * the system expirable store under a request or access prefix. HandleInitiate stores an
 * unauthorized request token for an hour; HandleAuthorize redirects to the configured
 * authorization page; once that token is stored again as authorized, StoreAccessor gives it a
 * verifier. HandleToken then trades it, along with the verifier, for a year-long access token and
 * deletes the request token. Each signed path, including ReadAuthentication for ordinary requests,
 * passes through CheckSignature, which enforces the timestamp window, nonce reuse and the
 * signature itself.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using OAuthParameters = DevDefined.OAuth.Framework.Parameters;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth
{
    /// <summary>
    /// The LRS's side of OAuth 1.0a: the three handshake endpoints (OAuth/initiate, OAuth/authorize,
    /// OAuth/token) and the check of signed requests. Consumers are the activity providers (key =
    /// provider id, secret or RSA public key); request and access tokens are kept in the system
    /// object store.
    /// </summary>
    public class OAuthRequestHandler
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(OAuthRequestHandler));

        /// <summary>
        /// Accessor property that holds the verifier; HandleToken compares it with the
        /// oauth_verifier the consumer sends.
        /// </summary>
        public const string VERIFIER_PROPERTY = "oauth_verifier";
        public const string OUT_OF_BAND_CALLBACK = "oob";

        /// <summary>
        /// Matched case-insensitively after leading slashes are trimmed, and stripped again in
        /// HandleRequest to find the action.
        /// </summary>
        private const string URL_PREFIX = "oauth/";
        /// <summary>
        /// Store keys are prefix plus token, so a request token and an access token with the same
        /// text cannot overwrite each other.
        /// </summary>
        private const string REQUEST_TOKEN_KEY_PREFIX = "OAUTH_request_token_";
        private const string ACCESS_TOKEN_KEY_PREFIX = "OAUTH_access_token_";
        /// <summary>
        /// The request token lives one hour, the access token 365 days, and a timestamp is accepted
        /// 15 minutes either side of server time.
        /// </summary>
        private const int REQUEST_TOKEN_SECONDS = 60 * 60;
        private const int ACCESS_TOKEN_SECONDS = 60 * 60 * 24 * 365;
        private const int TIMESTAMP_WINDOW_SECONDS = 60 * 15;

        private readonly string normalizedRequestUrl;
        private readonly HttpRequest request;
        private readonly HttpResponse response;
        private readonly TCAPIContext context;

        public OAuthRequestHandler(string normalizedRequestUrl, HttpRequest request, HttpResponse response, TCAPIContext context)
        {
            this.normalizedRequestUrl = normalizedRequestUrl;
            this.request = request;
            this.response = response;
            this.context = context;
        }

        public bool IsOAuthRequest(string url)
        {
            return url != null && url.TrimStart('/').StartsWith(URL_PREFIX, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Answers one of the handshake endpoints.
        /// </summary>
        public void HandleRequest()
        {
            // Assumes IsOAuthRequest held for this path, since a shorter path would make Substring
            // throw. For example, "/OAuth/Token/" becomes "OAuth/Token/", then "Token/", then
            // "token".
            string action = normalizedRequestUrl.TrimStart('/').Substring(URL_PREFIX.Length).Trim('/').ToLowerInvariant();
            switch (action)
            {
                case "initiate":
                    HandleInitiate();
                    break;
                case "authorize":
                    HandleAuthorize();
                    break;
                case "token":
                    HandleToken();
                    break;
                default:
                    throw new NotFoundException("Unknown OAuth endpoint: " + normalizedRequestUrl);
            }
        }

        /// <summary>
        /// The credentials of an OAuth-signed request, after its consumer, token, timestamp, nonce
        /// and signature are checked; null when the request carries no OAuth parameters.
        /// </summary>
        public Authentication ReadAuthentication(Message message)
        {
            var oauthContext = message.Context;
            // Without a consumer key, the request is not OAuth-signed, and null lets the caller
            // use other authentication.
            if (string.IsNullOrEmpty(oauthContext.ConsumerKey))
            {
                return null;
            }
            Consumer consumer = LookupConsumer(oauthContext.ConsumerKey);
            Accessor accessor;
            if (string.IsNullOrEmpty(oauthContext.Token))
            {
                // Two-legged: the consumer signs for itself.
                accessor = new Accessor(consumer);
                accessor.Authorized = true;
            }
            else
            {
                // The access token must exist and belong to the same consumer. The consumer is
                // then replaced with the fresh lookup, so the signature is checked against the
                // provider's current secret or public key.
                accessor = GetAccessor(oauthContext.Token, false);
                if (accessor == null || accessor.OAuthConsumer == null || accessor.OAuthConsumer.ConsumerKey != consumer.ConsumerKey)
                {
                    throw new UnauthorizedException("Unknown OAuth access token.");
                }
                accessor.OAuthConsumer = consumer;
            }
            // Checked only after the accessor is resolved, because the token secret of a
            // three-legged request is part of the signing key.
            CheckSignature(message, accessor);
            return new Authentication { OAuthCredentials = accessor };
        }

        #region Handshake

        private void HandleInitiate()
        {
            Message message = CreateMessage();
            var oauthContext = message.Context;
            Consumer consumer = LookupConsumer(oauthContext.ConsumerKey);
            string callback = oauthContext.Callback;
            if (string.IsNullOrEmpty(callback))
            {
                throw new InvalidArgumentException("Missing parameter oauth_callback");
            }
            // The signature is checked with a tokenless accessor before anything is stored, so a
            // rejected request leaves no token behind.
            var accessor = new Accessor(consumer);
            CheckSignature(message, accessor);

            consumer.CallbackUrl = callback;
            accessor.RequestToken = CommonFunctions.GetCryptoRandomString(16);
            accessor.TokenSecret = CommonFunctions.GetCryptoRandomString(16);
            // Stored as unauthorized, so StoreAccessor adds no verifier yet.
            StoreAccessor(accessor.RequestToken, accessor, true);

            Respond("oauth_token=" + OAuthParameters.Encode(accessor.RequestToken)
                    + "&oauth_token_secret=" + OAuthParameters.Encode(accessor.TokenSecret)
                    + "&oauth_callback_confirmed=true");
        }

        /// <summary>
        /// Sends the resource owner to the authorization page with the request token.
        /// </summary>
        private void HandleAuthorize()
        {
            // The token must still be in the request-token store; an expired or already exchanged
            // token is rejected here.
            string token = HttpUtil.GetParamValue(request, "oauth_token");
            if (string.IsNullOrEmpty(token) || GetAccessor(token, true) == null)
            {
                throw new InvalidArgumentException("Unknown or missing oauth_token");
            }
            string page = Integration.Implementation.OAuthGetAuthorizationPage(context.ExternalConfiguration);
            if (string.IsNullOrEmpty(page))
            {
                throw new InvalidOperationException("No OAuth authorization page is configured (OAuthAuthorizePage).");
            }
            // Appends with "&" when the page already has a query, and with "?" otherwise. For
            // example, "/auth.aspx?x=1" gets "&" followed by the token and configuration
            // parameters.
            string url = page + (page.Contains("?") ? "&" : "?")
                         + OAuthAuthorizationRequest.OAUTH_TOKEN_PARAM_NAME + "=" + HttpUtility.UrlEncode(token)
                         + "&externalConfiguration=" + HttpUtility.UrlEncode(context.ExternalConfiguration.ToString());
            HttpUtil.ResponseRedirect(response, url, false);
        }

        /// <summary>
        /// Exchanges an authorized request token (with its verifier) for an access token.
        /// </summary>
        private void HandleToken()
        {
            Message message = CreateMessage();
            var oauthContext = message.Context;
            Consumer consumer = LookupConsumer(oauthContext.ConsumerKey);
            Accessor requestAccessor = string.IsNullOrEmpty(oauthContext.Token) ? null : GetAccessor(oauthContext.Token, true);
            if (requestAccessor == null || requestAccessor.OAuthConsumer == null || requestAccessor.OAuthConsumer.ConsumerKey != consumer.ConsumerKey)
            {
                throw new UnauthorizedException("Unknown OAuth request token.");
            }
            // The signature is checked with the request accessor, whose token secret was issued at
            // initiate.
            CheckSignature(message, requestAccessor);
            if (!requestAccessor.Authorized)
            {
                throw new UnauthorizedException("OAuth request token not authorized.");
            }
            string verifier = requestAccessor.GetProperty(VERIFIER_PROPERTY);
            // The verifier is compared only when one was stored; a stored "abc" against a sent
            // "abd" fails.
            if (verifier != null && verifier != oauthContext.Verifier)
            {
                throw new UnauthorizedException("Invalid oauth_verifier.");
            }

            var accessAccessor = new Accessor(consumer);
            accessAccessor.AccessToken = CommonFunctions.GetCryptoRandomString(16);
            accessAccessor.TokenSecret = CommonFunctions.GetCryptoRandomString(16);
            accessAccessor.Authorized = true;
            // The access token keeps the user login recorded on the authorized request token.
            accessAccessor.UserLogin = requestAccessor.UserLogin;
            StoreAccessor(accessAccessor.AccessToken, accessAccessor, false);
            // Deleted after the access token is stored, so each request token can be exchanged
            // once.
            GetStore().delete(REQUEST_TOKEN_KEY_PREFIX + oauthContext.Token);

            Respond("oauth_token=" + OAuthParameters.Encode(accessAccessor.AccessToken)
                    + "&oauth_token_secret=" + OAuthParameters.Encode(accessAccessor.TokenSecret));
        }

        #endregion

        #region Tokens

        public static Accessor GetAccessor(string token, bool isRequestToken)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            // Returns null for an empty, unknown or expired token. Each call deserializes a new
            // accessor, so changes reach the store only through StoreAccessor.
            object stored = GetStore().get((isRequestToken ? REQUEST_TOKEN_KEY_PREFIX : ACCESS_TOKEN_KEY_PREFIX) + token);
            if (stored == null)
            {
                return null;
            }
            return Accessor.Deserialize(stored.ToString());
        }

        /// <summary>
        /// A request token stored as authorized gets its verifier then (once).
        /// </summary>
        public static void StoreAccessor(string token, Accessor accessor, bool isRequestToken)
        {
            // The verifier is added only to an authorized request token that has none yet, so
            // storing it again keeps the first verifier. Each set passes the full lifetime again.
            if (isRequestToken && accessor.Authorized && accessor.GetProperty(VERIFIER_PROPERTY) == null)
            {
                accessor.SetProperty(VERIFIER_PROPERTY, CommonFunctions.GetCryptoRandomString(8));
            }
            GetStore().set((isRequestToken ? REQUEST_TOKEN_KEY_PREFIX : ACCESS_TOKEN_KEY_PREFIX) + token,
                isRequestToken ? REQUEST_TOKEN_SECONDS : ACCESS_TOKEN_SECONDS, accessor.Serialize());
        }

        private static IExpirableObjectStore GetStore()
        {
            return ExpirableObjectStoreFactory.GetSystemObjectStore();
        }

        #endregion

        #region Checks

        private Message CreateMessage()
        {
            string endpoint = Integration.Implementation.TinCanGetEndpointURL(context, HttpUtilities.GetAbsoluteUrlPrefix(request));
            // A trailing slash is ensured so that joining the endpoint and the path gives one
            // separator. The URL must match the one the consumer signed.
            endpoint = endpoint.EndsWith("/") ? endpoint : endpoint + "/";
            return new Message(request, endpoint + normalizedRequestUrl);
        }

        /// <summary>
        /// The consumer is an enabled activity provider that uses OAuth.
        /// </summary>
        private Consumer LookupConsumer(string consumerKey)
        {
            if (string.IsNullOrEmpty(consumerKey))
            {
                throw new UnauthorizedException("Missing oauth_consumer_key.");
            }
            ActivityProvider provider = context.TinCanImplementation.GetStorageFacilities().GetActivityProvider(consumerKey);
            // The provider must exist and use OAuth. Enabled set to null counts as enabled; only
            // an explicit false rejects it.
            if (provider == null || provider.AuthType != ActivityProviderAuthType.OAUTH
                || provider.Enabled != null && !(bool)provider.Enabled)
            {
                throw new UnauthorizedException("Unknown OAuth consumer: " + consumerKey);
            }
            string name = null;
            if (provider.Name != null && provider.Name.Count > 0)
            {
                name = provider.Name.GetBestLanguageMatch().Text;
            }
            // The provider id becomes the consumer key, and the secret and public key are carried
            // for signature checking.
            return new Consumer(null, null, true, provider.Id, provider.Secret, provider.Public_key, name);
        }

        /// <summary>
        /// Timestamp within the window, nonce not seen before, signature right.
        /// </summary>
        private void CheckSignature(Message message, Accessor accessor)
        {
            var oauthContext = message.Context;
            long timestamp;
            if (!long.TryParse(oauthContext.Timestamp, NumberStyles.Integer, CultureInfo.InvariantCulture, out timestamp))
            {
                throw new UnauthorizedException("Missing or invalid oauth_timestamp.");
            }
            // Server time in Unix seconds. With now 1000, a timestamp of 100 differs by 900 and
            // passes, while 99 differs by 901 and fails.
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            if (Math.Abs(now - timestamp) > TIMESTAMP_WINDOW_SECONDS)
            {
                throw new UnauthorizedException("oauth_timestamp is too far from the server's time.");
            }
            if (string.IsNullOrEmpty(oauthContext.Nonce))
            {
                throw new UnauthorizedException("Missing oauth_nonce.");
            }
            try
            {
                OAuthUtil.Validate(message, accessor);
            }
            catch (InvalidArgumentException e)
            {
                // The detail goes only to the debug log; the caller sees a generic signature
                // failure.
                Logger.DebugFormat("OAuth signature check failed: {0}", e.Message);
                throw new UnauthorizedException("Invalid OAuth signature.");
            }
            // Recorded only after the signature passes, so rejected requests use up no nonce. The
            // key joins consumer, timestamp and nonce.
            string nonceKey = ScormObjectKeyMapper.OAuthNonce(oauthContext.ConsumerKey + ":" + oauthContext.Timestamp + ":" + oauthContext.Nonce);
            IExpirableObjectStore store = GetStore();
            if (store.get(nonceKey) != null)
            {
                throw new UnauthorizedException("oauth_nonce already used.");
            }
            // Kept for twice the window, 30 minutes, which spans the whole ±15 minute range in
            // which the same timestamp stays acceptable.
            store.set(nonceKey, TIMESTAMP_WINDOW_SECONDS * 2, "1");
        }

        private void Respond(string body)
        {
            // Handshake replies are form-encoded key=value pairs with status 200.
            HttpUtilities.RespondWithStatus(response, (int)HttpStatusCode.OK, body, "application/x-www-form-urlencoded");
        }

        #endregion
    }
}
