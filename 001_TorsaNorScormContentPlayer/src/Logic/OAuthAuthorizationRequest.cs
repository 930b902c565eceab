using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth;
using TorsaNor.ScormContentPlayer.Util;
using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Handles the resource owner's side of an OAuth authorization: showing a pending token, then
    /// accepting or denying it.
    /// </summary>
    public class OAuthAuthorizationRequest
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(OAuthAuthorizationRequest));

        public static string OAUTH_TOKEN_PARAM_NAME = "oauth_token";
        public static string OAUTH_REQUEST_ID_PARAM_NAME = "authorize_request_id";
        public static string OAUTH_ACTION_PARAM_NAME = "authorize_action";
        public static string ACCEPT = "accept";
        public static string DENY = "deny";

        /// <summary>
        /// 32 random characters per request, so a posted decision can be tied to the page that was
        /// shown.
        /// </summary>
        protected string GenerateRequestID() {
            return CommonFunctions.GetCryptoRandomString(32);
        }

        public OAuthAuthorizationRequestParams GetRequestParams(HttpRequest request)
        {
            return new OAuthAuthorizationRequestParams
            {
                Token = HttpUtil.GetParamValue(request, OAUTH_TOKEN_PARAM_NAME),
                Action = HttpUtil.GetParamValue(request, OAUTH_ACTION_PARAM_NAME),
                RequestId = HttpUtil.GetParamValue(request, OAUTH_REQUEST_ID_PARAM_NAME),
                ExternalConfigStr = HttpUtil.GetParamValue(request, "externalConfiguration")
            };
        }

    /// <summary>
    /// Returns null when no token is given, when the request id does not match on accept, or when
    /// the action is neither accept nor deny.
    /// </summary>
    public OAuthTokenInfo Process(OAuthAuthorizationRequestParams requestParams) {
      string tokenParam = requestParams.Token;

      if (string.IsNullOrEmpty(tokenParam)) {
        return null;
      }

      ExternalConfiguration externalConfig = Integration.Implementation.GetExternalConfigurationObject();

      string externalConfigStr = requestParams.ExternalConfigStr;
      // An absent or empty configuration string leaves the integration's default configuration
      // unparsed and in use.
      if (!string.IsNullOrEmpty(externalConfigStr)) {
        externalConfig.ParseFromString(externalConfigStr);
      }

      // UserLogin is never filled by GetRequestParams; the caller has to set it before calling
      // Process.
      string userLogin = requestParams.UserLogin;

      string action = requestParams.Action;

      Logger.InfoFormat("OAuth authorization page, with token = {0}, action = {1}",
        tokenParam, action);

      if (string.IsNullOrEmpty(action)) {
        // This page was probably requested by a remote consumer.
        // The consumer has requested an authorization token, and we now need the resource owner to validate this token.

        OAuthTokenInfo tokenInfo = ScormEngineManager.Implementation.GetOAuthTokenInfo(tokenParam, externalConfig);

        if (tokenInfo != null)
        {
          // An authorized token that already has a redirect is returned as is, without issuing a
          // new request id.
          if (tokenInfo.Authorized && !string.IsNullOrEmpty(tokenInfo.RedirectURL))
          {
            return tokenInfo;
          }
          tokenInfo.RequestedPermissions.Add("Read and write Tin Can statement and state data on your behalf.");
        }

        // Authorization decision hasn't been made yet, so generate a unique id for this request
        // which will be posted back (eventually - on the authorization page) to the Engine when
        // the resource owner makes their decision.
        string requestID = GenerateRequestID();

        // The request id and login are stored on the accessor even when tokenInfo is null, so a
        // later accept can still be checked against them.
        Accessor accessor = OAuthRequestHandler.GetAccessor(tokenParam, true);
        accessor.SetProperty(OAUTH_REQUEST_ID_PARAM_NAME, requestID);
        accessor.UserLogin = userLogin;
        OAuthRequestHandler.StoreAccessor(tokenParam, accessor, true);

        if (tokenInfo != null)
        {
          tokenInfo.AuthorizationRequestId = requestID;
        }
        return tokenInfo;
      }
      else if (ACCEPT.Equals(action))
      {
        // Resource owner has decided to authorize this token
        Accessor accessor = OAuthRequestHandler.GetAccessor(tokenParam, true);
        string incomingRequestID = requestParams.RequestId;
        string expectedRequestID = null;

        // With no stored id, expectedRequestID stays null and any incoming id fails the match
        // below.
        if (accessor.Properties.ContainsKey(OAUTH_REQUEST_ID_PARAM_NAME))
        {
          expectedRequestID = accessor.Properties[OAUTH_REQUEST_ID_PARAM_NAME];
        }

        // Ensure the request id posted from the action matches the expected one
        if (string.IsNullOrEmpty(incomingRequestID) || !incomingRequestID.Equals(expectedRequestID))
        {
          Logger.InfoFormat("Invalid request ID posted to oauth_authorize page. Expected {0} bug got {1}", expectedRequestID, incomingRequestID);
          return null;
        }

        // The grant list passed to the engine is always empty here.
        string[] grantedPermissions = new string[0];

        // Let the engine authorize the token
        OAuthTokenInfo tokenInfo = ScormEngineManager.Implementation.AuthorizeOAuthToken(
          tokenParam, accessor.UserLogin, grantedPermissions, externalConfig);

        return tokenInfo;

      }
      else if (DENY.Equals(action))
      {
        // Resource owner has decided NOT to authorize this token
        OAuthTokenInfo tokenInfo = ScormEngineManager.Implementation.GetOAuthTokenInfo(tokenParam, externalConfig);

        return tokenInfo;

      }

      Logger.Info("Authorization request was neither accepted nor denied.");

      return null;
    }
  }

  public class OAuthAuthorizationRequestParams
  {
    public string UserLogin;
    public string Token;
    public string Action;
    public string RequestId;
    public string ExternalConfigStr;
    public string ConsumerTitle;
  }
}
