/*
 * Holds the three OAuth endpoint URLs: request token, user authorization and access token. Their
 * setters are private, so outside code fixes them only through the public constructor.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.OAuth
{
      [Serializable]
    public class ServiceProvider
    {
        private ServiceProvider() { }
        public ServiceProvider(String requestTokenUrl, String userAuthorizationUrl, String accessTokenUrl)
        {
            RequestTokenUrl = requestTokenUrl;
            UserAuthorizationUrl = userAuthorizationUrl;
            AccessTokenUrl = accessTokenUrl;
        }

        public String AccessTokenUrl { get; private set; }
        public String RequestTokenUrl { get; private set; }
        public String UserAuthorizationUrl { get; private set; }
    }
}
