/*
 * Contract for the LTI 1.3 plugin's API endpoints: platform key set and key rotation, OIDC
 * authorization with its OPTIONS preflight, access tokens, and reading and posting line item
 * scores. Most operations take a connector id and a raw external configuration string, while key
 * rotation and authorization take an already parsed ExternalConfiguration.
 */
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using System;

namespace TorsaNor.Engine.Plugins.Lti13Plugin.Modules
{
    public interface Lti13Service
    {
        JsonWebKeySetSchema GetPlatformJsonWebKeySet(string connectorId, string externalConfig);
        void PostRotateConnectorKeys(ExternalConfiguration configuration, string connectorId, RotateKeysSchema RotateKeys);
        OidcAuthorizationResponseSchema PostAuthorizationRequest(String connectorId, String registrationId, ExternalConfiguration configuration, AuthorizationRequestSchema AuthorizationRequest);
        void OptionsAuthorizationRequest(String connectorId, String registrationId);
        /// <summary>
        /// Returns a plain Object, so the shape of the token response is left to the
        /// implementation.
        /// </summary>
        Object PostLti13AccessToken(string connectorId, string grant_type, string client_assertion_type, string client_assertion, string scope, string externalConfig);
        LineItemResultsSchema GetLineItemResults(String connectorId, String contextId, String lineItemId, String externalConfig, String userId, int? limit, String more);
        LineItemResultSchema GetLineItemResult(String connectorId, String contextId, String lineItemId, String externalConfig, String userId);
        LineItemResultSchema SendLineItemScore(String connectorId, String contextId, String lineItemId, String externalConfig, PostScoreSchema PostScoreSchema);
    }
}
