/*
 * Gatekeeps each v2 API operation. Before refuses the call when v2 is off and lets a few
 * configured routes through. It then starts a request timer, authenticates and authorizes the
 * caller, and stores the resulting credential in CredentialContextStorage. After stops the timer
 * that Before left in the operation's parameters. A credential is either a single-part token or a
 * username and secret, which are checked against configured accounts and then against stored
 * credentials.
 */
using System;
using Metrics;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.Engine.api.implementation
{
	public class ApiCallHooks
	{
		/// <summary>
		/// Before stores the timer under this key and After looks it up under the same one.
		/// </summary>
		private const string apiRequestTimerName = "apiRequestTimer";
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (ApiCallHooks));

		public static void Before(OperationMetaData operation, string authHeader)
		{
			//bail right away if its not enabled
			if (!ConfigurationManager.GetBaseSettings().ApiEnableV2)
				throw new ForbiddenException("Api v2 is not enabled.");

			// This check comes after the v2 switch, so a disabled API answers Forbidden even for a
			// null operation.
			if (operation == null)
				throw new ArgumentNullException("operation");

			//backdoor - dont verify any credentials.
			if (ConfigurationManager.GetBaseSettings().ApiDoNotCheckAuthentication)
			{
				// The request then runs as a root credential, with no further checks and no
				// metrics timer.
				CredentialContextStorage.SetCredential(Credential.BuildRootCredential("ApiDoNotCheckAuthentication"));
				return;
			}

			// The path is lowercased once, so the ping and content-vault checks below and the
			// timer label ignore case.
			var path = operation.Path.ToLowerInvariant();

			//allow "Ping" request w/o authentication if configured to do so.
			if (ConfigurationManager.GetBaseSettings().ApiAllowUnauthorizedPing && path == "/ping")
				return;

			// Allow verify calls for ContentVault if configured
			if (ConfigurationManager.GetBaseSettings().ApiAllowUnauthorizedContentVaultVerify && path.StartsWith("/plugin/contentvault/verify"))
				return;

			// This runs after the early returns, so ping, content-vault verify and unchecked
			// requests never get a timer; After copes by checking for the key.
			if (ConfigurationManager.GetBaseSettings().EnableRecordingMetrics)
			{
				var tenantName = operation.ExternalConfig != null
					? operation.ExternalConfig.EngineTenantName
					: string.Empty;

				operation.AddParameter(apiRequestTimerName,
					MetricsHelper.StartApiRequestTimer(path, operation.HttpMethod, 2, tenantName));
			}

			try
			{
				//check the integration's IsAllowed() function first
				var isAllowed = Implementation.IsAllowed(operation, authHeader);
				// IsAllowed is tri-state: null defers to the standard checks below, true grants a
				// root credential without reading the header, and false refuses.
				if (isAllowed == null)
				{
                    //do authentication if authentication is necessary as in non-anonymous access cases
                    if (!operation.Operation.ToLower().Equals("getembeddablereport") &&
                        !operation.Operation.ToLower().Equals("ltibasicoutcomes") &&
                        !operation.Operation.ToLower().Equals("getplatformjsonwebkeyset") &&
                        !operation.HttpMethod.ToLower().Equals("options") &&
                        !operation.Operation.ToLower().Equals("getlti13oidclogininitiation") &&
                        !operation.Operation.ToLower().Equals("postlti13oidclogininitiation") &&
                        !operation.Operation.ToLower().Equals("postlti13authorizationresponse") &&
                        !operation.Operation.ToLower().Equals("getlti13dispatchlaunch") &&
                        !operation.Operation.ToLower().Equals("gettooljsonwebkeyset") &&
                        !operation.Operation.ToLower().Equals("postlti13accesstoken"))
                    {
                        // The operations listed above and every OPTIONS request skip this branch,
                        // so this hook stores no credential for them.
                        var credential = ValidateCredentials(authHeader, operation.ExternalConfig);
                        CredentialContextStorage.SetCredential(credential);
                        Authorize(operation, credential);
                    }
				}
				else if (isAllowed == true)
				{
					CredentialContextStorage.SetCredential(Credential.BuildRootCredential("Integration.IsAllowed"));
				}
				else
				{
					Logger.Debug("Forbidden by integration IsAllowed()");
					throw new ForbiddenException("Forbidden");
				}
			}
			catch (UnauthorizedException) //let unauthorized bubble...
			{
				throw;
			}
			catch (Exception ex)
			{
				// Any other authentication error is reported as unauthorized.
				Logger.Debug("Authentication exception: " + ex.Message, ex);
				// UnauthorizedException is rethrown unchanged. Every other exception is logged at
				// debug and rewrapped here with the original as its inner exception. That includes
				// a malformed-header ArgumentException and a ForbiddenException from IsAllowed or
				// Authorize, unless its type derives from UnauthorizedException.
				throw new UnauthorizedException("Authentication Failed", ex);
			}
		}

		/// <summary>
		/// Metric failures are logged as warnings and swallowed, so recording cannot turn a
		/// finished operation into an error.
		/// </summary>
		public static void After(OperationMetaData operation)
		{
			try
			{
				if (ConfigurationManager.GetBaseSettings().EnableRecordingMetrics)
				{
					if (operation.Parameters.ContainsKey(apiRequestTimerName))
					{
						var timerContext = (TimerContext)operation.Parameters[apiRequestTimerName];
						MetricsHelper.DisposeTimerContextIfNecessary(timerContext);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Warning("Encountered exception recording request details: " + ex.Message, ex);
			}
		}

		//any access control checks -- role based.
		private static void Authorize(OperationMetaData operation, IAuthentication auth)
		{
            OperationAuthMetadata oAuth2Meta = null;

            // Only the OAuth2 entry is consulted; an operation lacking it fails with
            // InvalidOperationException, which Before rewraps as Unauthorized.
            operation.AuthMethods.TryGetValue(AuthType.OAuth2, out oAuth2Meta);

			if (oAuth2Meta == null)
			{
				throw new InvalidOperationException("OAuth2 metadata not found for operation: " + operation.Operation);
			}

			// An empty scope list lets any authenticated credential through; otherwise
			// IsOneOfGranted must accept the listed scopes.
			if (oAuth2Meta.Scopes.Count > 0 && !auth.IsOneOfGranted(oAuth2Meta.Scopes))
			{
				throw new ForbiddenException("Forbidden");
			}

			//getauthenticatedcredential should not have tenant, registration, or package elements.
			if (string.Equals(operation.Operation, "GetAuthenticatedCredential", StringComparison.OrdinalIgnoreCase))
				return;

			//check for tenant/reg/package limited permissions

			var tenantToUse = operation.ExternalConfig == null ? null : operation.ExternalConfig.EngineTenantName;

			//KLUDGE: lti 1.1 operations return tenantless configs, so we need to parse it here to get the tenant.
            if (string.Equals(operation.Operation.ToLower(), "sendlineitemscore") || string.Equals(operation.Operation.ToLower(), "getlineitemresults") || string.Equals(operation.Operation.ToLower(), "getlineitemresult"))
			{
				// For these LTI 1.1 operations the tenant is taken from the raw externalConfig
				// parameter instead of operation.ExternalConfig.
				var lti11Config = ExternalConfiguration.Create(operation.Parameters["externalConfig"].ToString());
				tenantToUse = lti11Config.EngineTenantName;
			}

			// Tenant limits ignore case, but course and registration limits compare exactly. A
			// credential limited to tenant "Acme" accepts "acme", but one limited to course "c1"
			// refuses "C1".
			ValidateLimitedPermission("Tenant", auth.TenantName, tenantToUse, true);
			ValidateLimitedPermission("CourseId", auth.CourseId, operation.CourseId, false);
			ValidateLimitedPermission("RegistrationId", auth.RegistrationId, operation.RegistrationId, false);
		}

		public static void ValidateLimitedPermission(string limitedEntity, string expected, string actual, bool ignoreCase)
		{
			// A null limit means the credential is unrestricted here; a set limit against a null
			// actual value is forbidden.
			if (expected == null)
				return;

			var matches = ignoreCase ? string.Equals(expected, actual, StringComparison.OrdinalIgnoreCase) : string.Equals(expected, actual);

			if (!matches)
			{
				Logger.DebugFormat("{0} {1} specified in permissions, found: {2}", limitedEntity, expected, actual);
				throw new ForbiddenException("Forbidden");
			}
		}

		private static IAuthentication ValidateCredentials(string authHeader, ExternalConfiguration config)
		{
			// Parts are handled by count: one part is an API security token, and two are a
			// username and secret.
			var authHeaderParts = HeaderAuthentication.ParseHeader(authHeader, lowerUsername: true);
			if (authHeaderParts.Length == 1)
			{
				return new ApiSecurityToken(authHeaderParts[0], config);
			}
			if (authHeaderParts.Length == 2)
			{
				var username = authHeaderParts[0];
				var map = authHeaderParts[1];
				var authorizer = ApiAccountAuthorizerFactory.Build(config, false);
				// Configured accounts are tried first; a match yields a root credential named
				// after the username.
				if (authorizer.IsAllowed(username, map))
				{
					Logger.Debug("Fallback authentication successful for: " + username);
					return Credential.BuildRootCredential(username);
				}
				// now check db, by the id as sent: stored credential ids keep their case, and PostgreSQL
				// compares them by case (the lowercased name above serves the configured accounts)
				var dbCreds = CredentialRepository.GetCredential(HeaderAuthentication.ParseHeader(authHeader, true)[0], config);
				// A stored credential is returned only when the secret verifies against its hash;
				// otherwise the checks fall through.
				if (dbCreds != null && PasswordHashing.Verify(map, dbCreds.HashedSecret))
				{
					return dbCreds;
				}
				// This is reached only after both checks fail: a username whose role the
				// authorizer forbids gets Forbidden, and any other gets Unauthorized.
				if (authorizer.IsUsernameRoleForbidden(username))
				{
					throw new ForbiddenException("Forbidden: The user's role is not included in the list of allowedRoles.");
				}
				throw new UnauthorizedException("Authentication Failed");
			}
			// Any other part count, such as zero or three, is rejected as a malformed header.
			throw new ArgumentException("Bad authentication header format", "authHeader");
		}
	}
}
