/*
 * Issues bearer tokens to an LTI 1.3 tool that proves its identity with a signed client assertion.
 * GetAccessToken parses the assertion against the tool's public key and hands the claims to
 * ValidateAccessTokenRequest. Only if every check passes does it build an API security token
 * limited to the line-item score scopes. The external configuration given to the constructor is
 * shared by every step: it supplies the lifetime settings, names the tenant and appears in the
 * expected audience URL. Without one, the system-wide tenant settings are used instead.
 */
using System;
using System.Collections.Generic;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

using static TorsaNor.ScormContentPlayer.Logic.Lti.Lti13Common;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13
{
    public class AccessTokenHelper
    {

        private ExternalConfiguration ExternalConfiguration;
        private string ConnectorId;
        private string LtiBaseUrl;

        /// <summary>
        /// Query string carrying the persisted external configuration, or empty when there is none;
        /// it is appended to the token endpoint URL, so the expected audience differs per
        /// configuration.
        /// </summary>
        private string ExternalConfigQueryParam
        {
            get
            {
                if (ExternalConfiguration == null)
                {
                    return "";
                }

                return "?externalConfig=" + ExternalConfiguration.PersistToString();
            }
        }
        
        public AccessTokenHelper(ExternalConfiguration config, string connectorId, string ltiBaseUrl)
        {
            ExternalConfiguration = config;
            ConnectorId = connectorId;
            LtiBaseUrl = ltiBaseUrl;
        }

        /// <summary>
        /// Scopes a tool may ask for beyond AssignmentAndGradesCommon.VALID_SCOPES; asking for them
        /// passes validation but does not widen what the issued token grants.
        /// </summary>
        private static IList<String> AdditionalValidAccessTokenRequestScopes;
        static AccessTokenHelper() {
            AdditionalValidAccessTokenRequestScopes = new List<string>();
            AdditionalValidAccessTokenRequestScopes.Add("https://purl.imsglobal.org/spec/lti-ap/scope/control.all");
            AdditionalValidAccessTokenRequestScopes.Add("https://purl.imsglobal.org/spec/lti-nrps/scope/contextmembership.readonly");
        }

        /// <summary>
        /// Any parse or validation failure throws, so no token is returned for a bad request.
        /// expires_in and the embedded token expiry come from two different settings
        /// (LtiJsonWebTokenExpiry and ApiTokenPostbackValidHours), so changing one does not change
        /// the other.
        /// </summary>
        public AssignmentAndGradesCommon.AccessTokenResponse GetAccessToken(String grantType, string clientAssertionType, string clientAssertion, string scope, string toolPublicKey, string toolClientId)
        {
            AssignmentAndGradesCommon.AccessTokenResponse result = new AssignmentAndGradesCommon.AccessTokenResponse();
            var jwk = JwkRS256Key.JsonWebKeyFromString(toolPublicKey);
            IDictionary<string, object> claims = JwtRS256Token.ParseAndValidate(clientAssertion, jwk, null);
            ValidateAccessTokenRequest(grantType, clientAssertionType, claims, scope, toolClientId);
            result.expires_in = GetLtiJsonWebTokenExpiry();
            // The reported scope is fixed to the read and update score scopes, whatever the tool
            // requested.
            result.scope = String.Format("{0}, {1}", AssignmentAndGradesCommon.READONLY_LINE_ITEM_SCORE_SCOPE, AssignmentAndGradesCommon.UPDATE_LINE_ITEM_SCORE_SCOPE);
            result.token_type = "bearer";

            ApiSecurityToken securityToken = new ApiSecurityToken(ExternalConfiguration);
            int hoursValid = GetApiTokenPostbackHours();
            // Expiry is now plus the configured hours in milliseconds; for 2 hours that adds 2 *
            // 3,600,000 = 7,200,000 ms.
            long millisecondsExpiry = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) + (hoursValid * 60 * 60 * 1000);
            securityToken.ExpiryZonedDateTime = SwaggerDateHelper.GetDTFromMSSinceEpoch(millisecondsExpiry);
            securityToken.TenantName = ExternalConfiguration?.EngineTenantName;
            securityToken.ExternalConfig = ExternalConfiguration;
            securityToken.Scopes = AssignmentAndGradesHelper.AllowedAssignmentAndGradesScopes;
            result.access_token = securityToken.BuildToken();

            return result;
        }

        /// <summary>
        /// Checks run in a fixed order: grant type, assertion type, presence of required claims,
        /// issuer and subject, expiry and issued-at, audience, then scopes. The first failure
        /// throws, so later checks are not reached.
        /// </summary>
        private void ValidateAccessTokenRequest(String grantType, string clientAssertionType, IDictionary<string, object> clientAssertionClaims, string scope, string toolClientId)
        {
            if (!String.Equals(grantType, "client_credentials"))
            {
                throw new ValidationException(String.Format("Provided grant_type '{0}' does match the required value '{1}'", grantType, "client_credentials"));
            }

            if (!String.Equals(clientAssertionType, "urn:ietf:params:oauth:client-assertion-type:jwt-bearer"))
			{
				throw new ValidationException(String.Format("Provided client_assertion_type '{0}' does match the required value '{1}'", clientAssertionType, "urn:ietf:params:oauth:client-assertion-type:jwt-bearer"));
			}

                    
			// Each required claim must exist and be non-empty. The audience stays an object
			// because it may be a single string or a JSON list.
			string issuer = GetRequiredClaimValue(clientAssertionClaims, ISSUER_IDENTIFIER_CLAIM).ToString();
			string subject = GetRequiredClaimValue(clientAssertionClaims, SUBJECT_IDENTIFIER_CLAIM).ToString();
			object audience = GetRequiredClaimValue(clientAssertionClaims, AUDIENCE_CLAIM);
			string issuedAt = GetRequiredClaimValue(clientAssertionClaims, ISSUED_AT_CLAIM).ToString();
			string expiry = GetRequiredClaimValue(clientAssertionClaims, EXPIRY_CLAIM).ToString();
            string jwtId = GetRequiredClaimValue(clientAssertionClaims, AssignmentAndGradesCommon.JWT_ID_CLAIM).ToString();

			// Both iss and sub must equal the tool's configured client id; a mismatch in either
			// one throws.
			if (!String.Equals(issuer, toolClientId))
			{
				throw new ValidationException(ISSUER_IDENTIFIER_CLAIM + " claim does not match the value previously configured in the platform");
			}
			
			if (!String.Equals(subject, toolClientId))
			{
				throw new ValidationException(SUBJECT_IDENTIFIER_CLAIM + " claim does not match the value previously configured in the platform");
			}
			// Timestamps are compared in whole seconds since the epoch, the same unit as the exp
			// and iat claims.
			long currentTimestamp = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000;

            int hoursValid = GetApiTokenPostbackHours();
			// The issued-at time may lie up to the postback hours ahead of now; with 24 hours, an
			// iat up to now + 86,400 seconds is accepted. An exp equal to now still passes the
			// check below.
			long maxIssuedAtValue = currentTimestamp + (hoursValid * 60 * 60);
			long expiryValue = long.Parse(expiry);
			if (expiryValue < currentTimestamp)
			{
				throw new ValidationException(EXPIRY_CLAIM + " claim has passed");
			}

			long issuedAtValue = long.Parse(issuedAt);
			if (issuedAtValue > maxIssuedAtValue)
			{
				throw new ValidationException(ISSUED_AT_CLAIM + " claim is outside the threshold allowed by the platform");
			}
		
			// The audience must equal this connector's token endpoint URL, including the external
			// configuration query string.
			string expectedAudience = Lti13Connector.GetApiEndpoint("/token" + ExternalConfigQueryParam, ConnectorId, LtiBaseUrl);

			IList<Object> audienceList = null;
			// If the audience cannot be read as a list, it is treated as a plain string and
			// compared through ToString below.
			try
			{
				audienceList = JsonConverterHelper.DefaultInstance.DeserializeJSONMapList<object>(audience, typeof(object));
			}
			catch (Exception e)
			{
				audienceList = null;
			}

			if (audienceList != null)
			{
				// Every element of a list audience must match the expected URL, not just one, and
				// an empty list is rejected.
				if (audienceList.Count > 0)
				{
					foreach (String aud in audienceList)
					{
						if (!string.Equals(aud, expectedAudience))
						{
							throw new UnauthorizedException(AUDIENCE_CLAIM + " claim does not match the value previously configured in the platform");
						}
					}
				}
				else 
				{
					throw new UnauthorizedException(AUDIENCE_CLAIM + " claim should be a list with at least one element, or a string");
				}
			}
			else
			{
				if (!string.Equals(audience.ToString(), expectedAudience))
				{
					throw new UnauthorizedException(AUDIENCE_CLAIM + " claim does not match the value previously configured in the platform");
				}
			}
            
			// The scope parameter is split on single spaces and each piece must be a known scope;
			// one unknown piece rejects the whole request.
			string[] requestedScopes = scope.Split(' ');
			foreach (string s in requestedScopes)
			{
				if (!AssignmentAndGradesCommon.VALID_SCOPES.Contains(s) && !AdditionalValidAccessTokenRequestScopes.Contains(s))
				{
					throw new ValidationException(String.Format("Provided scope '{0}' is not defined by the LTI Assignment and Grades Services, LTI Names and Role Provisioning Services, or IMS Proctoring Services specification", s));
				}
			}
		}

        /// <summary>
        /// Throws ValidationException when the key is absent, its value is null, or the value's
        /// string form is empty; otherwise it returns the raw value for the caller to convert.
        /// </summary>
        private static object GetRequiredClaimValue(IDictionary<string, object> claims, string key)
        {
			if(!claims.ContainsKey(key)) 
			{
				throw new ValidationException("client_assertion missing required claim: " + key);
			}
			object value = claims[key];
			if (value == null || String.IsNullOrEmpty(value.ToString()))
			{
				throw new ValidationException("required claim " + key + " in client_assertion is null or empty");
			}
			return claims[key];
		}

        /// <summary>
        /// Falls back to the system settings when no external configuration exists;
        /// GetLtiJsonWebTokenExpiry below follows the same rule.
        /// </summary>
        private int GetApiTokenPostbackHours()
		{
			return (ExternalConfiguration == null ? 
					((ITenantSettings)ConfigurationManager.GetSystemSettings()).ApiTokenPostbackValidHours : 
					ExternalConfiguration.Settings.ApiTokenPostbackValidHours);
		}

        private int GetLtiJsonWebTokenExpiry()
		{
			return (ExternalConfiguration == null ? 
					((ITenantSettings)ConfigurationManager.GetSystemSettings()).LtiJsonWebTokenExpiry : 
					ExternalConfiguration.Settings.LtiJsonWebTokenExpiry);
		}
    }
}
