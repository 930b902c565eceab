using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace BrasaRa.DataObjects.OAuth2
{
    /// <summary>The services that hand out OAuth2 tokens. SDK and SdkApi name the same service (the SDK API).</summary>
    public enum ServiceTypes
    {
        SdkApi,
        SDK,
        Xapi,
        LinkedInLearning
    }

    /// <summary>An access token as the token endpoints answer it.</summary>
    public class TokenData
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
    }

    /// <summary>
    /// OAuth2 client-credentials grant for the site's APIs. Each service has one client, whose id and secret the
    /// administrator sets in the system configuration (OAuth2.{service}.ClientId / ClientSecret); a token is good for
    /// TokenLifetime, for that service only.
    /// </summary>
    public static class OAuth2
    {
        public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        private static readonly ConcurrentDictionary<string, Tuple<ServiceTypes, DateTime>> tokens = new ConcurrentDictionary<string, Tuple<ServiceTypes, DateTime>>();

        private static ServiceTypes Normalize(ServiceTypes type)
        {
            return type == ServiceTypes.SDK ? ServiceTypes.SdkApi : type;
        }

        /// <summary>A new token for the service, when the client's id and secret are the service's; else 401.</summary>
        public static TokenData Token(Guid clientId, Guid clientSecret, ServiceTypes type)
        {
            type = Normalize(type);
            var config = new SystemConfiguration();
            Guid expectedId, expectedSecret;
            if (!Guid.TryParse(config.GetSystemConfigurationValue("OAuth2." + type + ".ClientId"), out expectedId)
                || !Guid.TryParse(config.GetSystemConfigurationValue("OAuth2." + type + ".ClientSecret"), out expectedSecret)
                || expectedId != clientId || expectedSecret != clientSecret)
            {
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            string token = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            foreach (var expired in tokens.Where(t => t.Value.Item2 < DateTime.UtcNow).Select(t => t.Key).ToList())
            {
                Tuple<ServiceTypes, DateTime> removed;
                tokens.TryRemove(expired, out removed);
            }
            tokens[token] = Tuple.Create(type, DateTime.UtcNow + TokenLifetime);
            return new TokenData { access_token = token, token_type = "bearer", expires_in = (int)TokenLifetime.TotalSeconds };
        }

        /// <summary>True when the token was issued for the service and has not expired.</summary>
        public static bool IsValid(string token, ServiceTypes type)
        {
            Tuple<ServiceTypes, DateTime> issued;
            return !string.IsNullOrEmpty(token) && tokens.TryGetValue(token, out issued)
                && issued.Item1 == Normalize(type) && issued.Item2 > DateTime.UtcNow;
        }
    }

    /// <summary>
    /// The action answers only a request with "Authorization: Bearer {token}" for the service; else 401.
    /// (An action filter, so that the licence checks, which are authorization filters, answer first.)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public class RequireOAuth2Attribute : ActionFilterAttribute
    {
        public RequireOAuth2Attribute(ServiceTypes serviceType)
        {
            ServiceType = serviceType;
        }

        public ServiceTypes ServiceType { get; private set; }

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // The token endpoints (actions named Token) hand out the tokens, so they cannot require one.
            if (actionContext.ActionDescriptor.ActionName == "Token")
            {
                return;
            }
            var authorization = actionContext.Request.Headers.Authorization;
            if (authorization == null || !string.Equals(authorization.Scheme, "Bearer", StringComparison.OrdinalIgnoreCase)
                || !OAuth2.IsValid(authorization.Parameter, ServiceType))
            {
                var response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, "A valid OAuth2 access token for " + ServiceType + " is required.");
                response.Headers.WwwAuthenticate.Add(new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer"));
                actionContext.Response = response;
            }
        }
    }
}
