using System.Collections.Generic;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public abstract class SignableRequest
    {
        protected SignableRequest(HttpRequest request, HttpResponse response)
        {
            Request = request;
            Response = response;
        }

        protected ParameterHelper GetParameters(bool shouldFallback)
        {
            return ParameterHelperFactory.Create(Request, shouldFallback);
        }

        public HttpRequest Request { get; private set; }
        public HttpResponse Response { get; private set; }
        
        /// <summary>
        /// Only when signed launch links are on: writes the updatable values into the token from
        /// the request's jwt parameter, drops every parameter the token already holds, and sends
        /// the rebuilt token instead.
        /// </summary>
        protected void UpdateToken(IDictionary<string, string> deliverParameters, ExternalConfiguration externalConfig, params string[] updatableKeys)
        {
            // because the api launch links enable this we need to handle the jwt param
            if (externalConfig.Settings.ApiUseSignedLaunchLinks)
            {
                ApiToken token = new ApiToken(HttpUtil.GetParamValue(Request, "jwt"));
                
                // update anything that is updatable
                foreach (var updateKey in updatableKeys)
                {
                    if (deliverParameters.ContainsKey(updateKey))
                    {
                        token.SetValue(updateKey, deliverParameters[updateKey]);
                    }
                }

                // now determine if any parameters are part of the token
                IList<string> removeKeys = new List<string>();
                // Collected first and removed afterwards because the dictionary cannot change
                // while its keys are being enumerated.
                foreach (var paramKey in deliverParameters.Keys)
                {
                    if (token.GetValue(paramKey) != null)
                    {
                        removeKeys.Add(paramKey);
                    }
                }

                // now remove those keys so that they do not show up in the query string
                foreach (var removeKey in removeKeys)
                {
                    deliverParameters.Remove(removeKey);
                }

                // and update and store the new token as one of the parameters
                deliverParameters["jwt"] = token.BuildToken();
            }
        }
    }
}
