/*
 * Public-field holder for OpenID Connect login and LTI launch parameters plus token, tenant and
 * culture values; it has no logic, so unset fields stay null.
 */
namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13
{
    public class OpenIdConnectInfo
    {
        public string iss;
        public string login_hint;
        public string target_link_uri;
        public string lti_message_hint;
        public string lti_deployment_id;
        public string client_id;
        public string login_initiations_url;
        public string oidc_authorizations_api_endpoint;
        public string api_token;
        public string tenantName;
        public string cultureCode;
    }
}
