using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.OAuth;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth
{
    /// <summary>
    /// A request token as the authorization page shows it: its consumer, whether the resource owner
    /// has authorized it and, once authorized, where the owner is sent back to (the consumer's
    /// callback with the token and its verifier).
    /// </summary>
    public class OAuthTokenInfo
    {
        public OAuthTokenInfo(string token, Accessor accessor)
        {
            Token = token;
            Authorized = accessor.Authorized;
            UserLogin = accessor.UserLogin;
            RequestedPermissions = new List<string>();
            if (accessor.OAuthConsumer != null)
            {
                ConsumerKey = accessor.OAuthConsumer.ConsumerKey;
                ConsumerName = accessor.OAuthConsumer.Name ?? accessor.OAuthConsumer.ConsumerKey;
                CallbackUrl = accessor.OAuthConsumer.CallbackUrl;
            }
            Verifier = accessor.GetProperty(OAuthRequestHandler.VERIFIER_PROPERTY);
            if (Authorized && !string.IsNullOrEmpty(CallbackUrl) && CallbackUrl != OAuthRequestHandler.OUT_OF_BAND_CALLBACK)
            {
                RedirectURL = CallbackUrl + (CallbackUrl.Contains("?") ? "&" : "?")
                    + "oauth_token=" + Uri.EscapeDataString(token)
                    + "&oauth_verifier=" + Uri.EscapeDataString(Verifier ?? "");
            }
        }

        public string Token { get; private set; }

        public string ConsumerKey { get; private set; }

        public string ConsumerName { get; private set; }

        public string CallbackUrl { get; private set; }

        public bool Authorized { get; private set; }

        public string UserLogin { get; private set; }

        /// <summary>
        /// Given to the consumer (on the redirect, or shown to the owner for an out-of-band
        /// callback); the consumer must send it when it exchanges the token.
        /// </summary>
        public string Verifier { get; private set; }

        public string RedirectURL { get; set; }

        public List<string> RequestedPermissions { get; private set; }

        public string AuthorizationRequestId { get; set; }
    }
}
