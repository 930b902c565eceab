/*
 * Implements the platform side of an LTI 1.3 connector. It validates and stores a tool's
 * configuration, keeps an RSA key pair for signing, and answers the OIDC login and authorization
 * steps of a launch with a signed JWT. The constructor checks the user configuration and writes it
 * back; on first use it also creates the internal configuration (tool client id plus platform key
 * pair), which the lazy UserConfig and InternalConfig properties then serve from memory or from
 * the serialized plugin data. A launch calls GetSerializedOidcParameters, which issues a
 * login_hint and a scoped API token, and then PostAuthorizationRequest, which checks that same
 * login_hint, the redirect URI and the client id before GetJwtClaims assembles the claims. Key
 * rotation keeps the previous public key in the JWKS until a given expiry, and score, result and
 * access-token calls go to helper classes using the endpoint base from GetLtiBaseUrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using NodaTime;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using static TorsaNor.ScormContentPlayer.Logic.Lti.AssignmentAndGradesCommon;
using static TorsaNor.ScormContentPlayer.Logic.Lti.Lti13Common;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using ScormEngine = TorsaNor.ScormContentPlayer.Logic.ScormEngineManager;
using System.Security.Cryptography.X509Certificates;
using Nancy;
using System.Xml.XPath;
using TorsaNor.Engine.api;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.Plugins.ContentConnector.Lti13.src.Conversion;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using ItemValuePairSchema = TorsaNor.Engine.api.v2.Models.ItemValuePairSchema;
using RotateKeysSchema = TorsaNor.Engine.Plugins.Lti13Plugin.Models.RotateKeysSchema;
using JsonWebKeySetSchema = TorsaNor.Engine.Plugins.Lti13Plugin.Models.JsonWebKeySetSchema;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13 {
	public class Lti13Connector : IContentConnector, IImportMetadataContentConnector, ILtiCredentialsContentConnector, IEnginePluginImpl {
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Lti13Connector));
		/// <summary>
		/// Strict converter shared by every instance and by the static ValidateLoadedParams; all
		/// JSON reading and writing of configs, import metadata and OIDC parameters goes through
		/// it.
		/// </summary>
		private static JsonConverter jsonConverterStrict = new JsonConverter(new JsonConverterConfiguration(){
			Options = { Strict = true, CaseSensitiveOnJava = false }
		});
		/// <summary>
		/// Holds the raw serialized user and internal configuration, plus the configuration id and
		/// external config from which persistence calls and endpoint URLs are built.
		/// </summary>
		private PluginConfiguration PluginConfig { get; set; }
		/// <summary>
		/// Caches filled lazily by UserConfig and InternalConfig; UpdateInternalConfig also
		/// replaces _internalConfig directly.
		/// </summary>
		private LtiUserConfig _ltiToolConfig;
		private LtiInternalConfig _internalConfig;

		/// <summary>
		/// Passed to LtiLinkStorage whenever the stored launch parameters of a registration are
		/// looked up.
		/// </summary>
		public static LearningStandard learningStandard = new LearningStandard(LearningStandardValue.LTI_13);

		/// <summary>
		/// Every check below runs before anything is persisted, so an invalid configuration throws
		/// ArgumentException without writing anything back; the values checked come from the lazily
		/// deserialized UserConfig.
		/// </summary>
		public Lti13Connector(PluginConfiguration pluginConfig) {

			PluginConfig = pluginConfig;

			if (String.IsNullOrEmpty(UserConfig.ToolPublicKey)) {
				throw new ArgumentException("Required schema property `toolPublicKey` is null or missing");
			}

			if (String.IsNullOrEmpty(UserConfig.ToolOidcLoginInitiationsEndpoint)) {
				throw new ArgumentException("Required schema property `toolOidcLoginInitiationsEndpoint` is null or missing");
			}

			// Validate the url
			if (!AbsoluteUri.IsValid(UserConfig.ToolOidcLoginInitiationsEndpoint)) {
				throw new ArgumentException("Required schema property `toolOidcLoginInitiationsEndpoint` is not a valid URL");
			}

			if (UserConfig.ToolOidcLaunchRedirectUris == null || UserConfig.ToolOidcLaunchRedirectUris.Length == 0) {
				throw new ArgumentException("Required schema property `toolOidcLaunchRedirectUris` is null or empty");
			}

			//Validate the RedirectUris
			foreach (var uri in UserConfig.ToolOidcLaunchRedirectUris) {
				if (!AbsoluteUri.IsValid(uri)) {
					throw new ArgumentException("Redirect URI `" + uri + "` in required schema property `toolOidcLaunchRedirectUris` is not a valid URI");
				}
			}

			//Validate the public key
			{
				// Both a parse exception and a null result become ArgumentException, so callers
				// see a single failure type for an unusable key.
				RsaKeyParameters publicKeyParams = null;
				try {
					publicKeyParams = PKCUtility.readPublicKey(UserConfig.ToolPublicKey);
				} catch (Exception e) {
					throw new ArgumentException("Error parsing provided Public Key", e);
				}

				if (publicKeyParams == null) {
					throw new ArgumentException("Error parsing provided Public Key");
				}

				// A 1024-bit modulus has BitLength 1024 and is rejected; 2048-bit and 4096-bit
				// keys pass.
				if (publicKeyParams.Modulus.BitLength < 2048) {
					throw new ArgumentException("Provided Public Key does not meet the minimum key size of 2048 bits");
				}

				// Writes the user configuration back in re-serialized form, only after every check
				// has passed.
				UpdateUserConfig();

				//If internal config has not yet been set or is empty, initialize and save it
				if (InternalConfig == null) {
					InitializeConnector();
				}
			}
		}

		/// <summary>
		/// Runs only when no internal configuration exists. Because InternalConfig is still null,
		/// RotatePlatformKeys leaves the old-key fields and expiry unset, and only the new client
		/// id and key pair go into the config that is persisted.
		/// </summary>
		private void InitializeConnector() {
			var newInternalConfig = new LtiInternalConfig();

			// Created once here; every authorization request's client_id is later compared with
			// it, and it is used as the JWT audience.
			newInternalConfig.ToolClientId = CommonFunctions.GetCryptoRandomString(10);

			var tempInternalConfig = RotatePlatformKeys();

			newInternalConfig.PlatformPrivateKey = tempInternalConfig.PlatformPrivateKey;
			newInternalConfig.PlatformPublicKey = tempInternalConfig.PlatformPublicKey;

			UpdateInternalConfig(newInternalConfig);
		}

		/// <summary>
		/// Builds an import request for an LTI link from JSON metadata alone. A connector content
		/// id is rejected, and missing metadata throws before any deserialization. The strict
		/// converter maps the metadata onto LtiLinkImportInfo, whose title, URL and LTI metadata
		/// fill an Lti11LinkReferenceRequest.
		/// </summary>
		public ImportRequestSchema BuildImportRequest(string connectorIdForContent, string additionalMetadata) {
			if(!String.IsNullOrEmpty(connectorIdForContent)) {
				throw new ArgumentException("Parameter `connectorContentId` should not be provided on an LTI 1.3 Connector import request");
			}

			var importRequest = new ImportRequestSchema();
			importRequest.Lti11LinkReferenceRequest = new ImportLti11LinkReferenceRequestSchema();

			if (additionalMetadata == null) {
				throw new System.ArgumentException("Expected import request for LTI 1.3 link to include additional metadata");
			}
			var importInfo = (LtiLinkImportInfo) jsonConverterStrict.DeserializeJSON(additionalMetadata, typeof(LtiLinkImportInfo));

			importRequest.Lti11LinkReferenceRequest.Title = importInfo.Title;
			importRequest.Lti11LinkReferenceRequest.Url = importInfo.Url;
			importRequest.Lti11LinkReferenceRequest.LtiLinkMetadata = importInfo.LtiMetadata;

			return importRequest;
		}

		/// <summary>
		/// Imports without metadata are not supported; callers must use the overload that takes
		/// additionalMetadata.
		/// </summary>
		public ImportRequestSchema BuildImportRequest(string connectorIdForContent) {
			throw new NotSupportedException();
		}

		public bool IsGlobalConfigAllowed {
			get {
				return true;
			}
		}

		/// <summary>
		/// Generates a fresh pair of size Lti13Common.DEFAULT_KEY_SIZE and returns it in a new,
		/// unsaved LtiInternalConfig; callers copy the fields they need and persist them through
		/// UpdateInternalConfig.
		/// </summary>
		private LtiInternalConfig RotatePlatformKeys(ZonedDateTime? expiry = null) {
			var platformOidcKeyPair = PKCUtility.GenerateRsaKeys(Lti13Common.DEFAULT_KEY_SIZE);
			return UpdateInternalKeyPairConfig(PKCUtility.WriteKeyToString(platformOidcKeyPair.Private),PKCUtility.WriteKeyToString(platformOidcKeyPair.Public), expiry);
		}

		/// <summary>
		/// InternalConfig is read here before any caller overwrites it, so the current keys become
		/// the Old* keys of the result: with current pair A and new pair B, the result holds B as
		/// current and A as old. OldKeyExpiry is set only when an expiry is passed, and
		/// ToolClientId is left unset.
		/// </summary>
		private LtiInternalConfig UpdateInternalKeyPairConfig(string privateKey, string publicKey, ZonedDateTime? expiry = null) {
			var updatedInternalConfig = new LtiInternalConfig();
			updatedInternalConfig.PlatformPrivateKey = privateKey;
			updatedInternalConfig.PlatformPublicKey = publicKey;

			if(InternalConfig != null) {
				updatedInternalConfig.OldPlatformPrivateKey = InternalConfig.PlatformPrivateKey;
				updatedInternalConfig.OldPlatformPublicKey = InternalConfig.PlatformPublicKey;
			}

			if(expiry.HasValue) {
				updatedInternalConfig.OldKeyExpiry = (ZonedDateTime) expiry;
			}

			return updatedInternalConfig;
		}

		/// <summary>
		/// Keeps memory and storage in step by updating the in-memory field, PluginConfig's
		/// serialized internal data and the repository row; the update flag is true for internal
		/// data.
		/// </summary>
		private void UpdateInternalConfig(LtiInternalConfig value) {
			//Update in memory value
			_internalConfig = value;

			//Update cached value in database
			PluginConfig.InternalPluginConfigurationData = jsonConverterStrict.SerializeToJSON(value);

			var pluginConfigurationRepository = new PluginConfigurationRepository(PluginConfig.ExternalConfig);
			pluginConfigurationRepository.UpdatePlugin(PluginConfig.ConfigurationId,
			new PluginConfigurationRepository.PluginUpdate(PluginConfig.InternalPluginConfigurationData, true));
		}

		/// <summary>
		/// Serializes UserConfig with the converter's extra true argument and stores it with the
		/// flag false, the counterpart of UpdateInternalConfig's write of internal data.
		/// </summary>
		private void UpdateUserConfig() {
			// Update cached value in database
			PluginConfig.UserPluginConfigurationData = jsonConverterStrict.SerializeToJSON(UserConfig, true);

			var pluginConfigurationRepository = new PluginConfigurationRepository(PluginConfig.ExternalConfig);
			pluginConfigurationRepository.UpdatePlugin(PluginConfig.ConfigurationId,
			new PluginConfigurationRepository.PluginUpdate(PluginConfig.UserPluginConfigurationData, false));
		}

		/// <summary>
		/// Deserializes the user configuration once and caches it; returns null when PluginConfig
		/// holds no user data.
		/// </summary>
		private LtiUserConfig UserConfig {
			get {
				if(_ltiToolConfig != null) {
					return _ltiToolConfig;
				}

				if(!String.IsNullOrEmpty(PluginConfig.UserPluginConfigurationData)) {
					// do not validate against the schema, we've already done so. 
					_ltiToolConfig = (LtiUserConfig) jsonConverterStrict.DeserializeJSON(PluginConfig.UserPluginConfigurationData, typeof(LtiUserConfig), false);
				}

				return _ltiToolConfig;
			}
		}

		/// <summary>
		/// Deserializes the internal configuration once; it stays null while no internal data is
		/// stored, which is how the constructor decides to call InitializeConnector.
		/// </summary>
		private LtiInternalConfig InternalConfig {
			get {
				if(_internalConfig != null) {
					return _internalConfig;
				}

				if(!String.IsNullOrEmpty(PluginConfig.InternalPluginConfigurationData)) {
					_internalConfig = (LtiInternalConfig) jsonConverterStrict.DeserializeJSON(PluginConfig.InternalPluginConfigurationData, typeof(LtiInternalConfig));
				}

				return _internalConfig;
			}
		}

		/// <summary>
		/// Builds the JSON that starts an OIDC third-party login for a registration. The stored
		/// launch parameters supply the target link, the connector's settings supply the client id
		/// and login endpoint, and a scoped API token lets the caller reach the authorizations
		/// endpoint. Throws if the stored parameters or the platform issuer setting are invalid.
		/// </summary>
		public string GetSerializedOidcParameters(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig) {
			//Get the Stored LTI Params from the registrationObject
			var storedLtiParams = LtiLinkStorage.RetrieveParametersForLtiReg(externalRegId, externalConfig, learningStandard);

			//validate them
			var importedParams = ValidateLoadedParams(storedLtiParams);

			//create the serialized OIDC parameter object to return
			var oidcParams = new OpenIdConnectInfo();

			// The issuer is validated on every call, so a bad LtiPlatformIssuer setting makes the
			// launch fail here.
			var systemSettings = ConfigurationManager.GetSystemSettings();
			var platformIssuer = systemSettings.LtiPlatformIssuer;
			ValidatePlatformIssuerSetting(platformIssuer);
			oidcParams.iss = platformIssuer;

			if (!externalRegId.IsInstanceInitialized) {
				externalRegId.InstanceId = ScormEngine.Implementation.GetMaxInstanceId(externalRegId, externalConfig);
			}

			// We're using the following format here of instance less registration id||tenantname
			oidcParams.login_hint = string.Format("{0}||{1}", externalRegId.CreateInstancelessCopy().PersistToString(), externalConfig.PersistToString());

			// The plugin configuration id doubles as the LTI deployment id, matching the
			// deployment claim that GetJwtClaims puts into the JWT.
			oidcParams.lti_deployment_id = PluginConfig.ConfigurationId;
			oidcParams.target_link_uri = importedParams.url;
			oidcParams.client_id = InternalConfig.ToolClientId;
			oidcParams.login_initiations_url = UserConfig.ToolOidcLoginInitiationsEndpoint;
			//Set the authorizations API endpoint to send requests to
			var registrationIdFullPrefixNoInstance = externalRegId.CreateInstancelessCopy().PersistToString(false);
			var baseUrl = GetLtiBaseUrl();
			// For a base of {base}/ this yields
			// {base}/v2/plugin/lti13/{configurationId}/authorizations?registrationId={regId},
			// where regId is the instanceless PersistToString(false) form.
			oidcParams.oidc_authorizations_api_endpoint = GetApiEndpoint("/authorizations?registrationId=" + registrationIdFullPrefixNoInstance, PluginConfig.ConfigurationId, baseUrl);

			//Set the ApiToken
			var apiPostbackValidHours = externalConfig.Settings.ApiTokenPostbackValidHours;
			// Expiry is in milliseconds since epoch; with ApiTokenPostbackValidHours = 24 the
			// offset is 24 * 60 * 60 * 1000 = 86,400,000 ms after now.
			var expiryMs = DateUtil.GetMillisecondsSinceEpoch(System.DateTime.UtcNow) + apiPostbackValidHours * 60 * 60 * 1000;
			var token = new ApiSecurityToken(externalConfig);
			token.ExpiryZonedDateTime = SwaggerDateHelper.GetDTFromMSSinceEpoch(expiryMs);
			token.RegistrationId = registrationIdFullPrefixNoInstance;
			token.TenantName = externalConfig.EngineTenantName;
			token.ExternalConfig = externalConfig;
			// The token carries only the lti13:registration scope and is bound to the instanceless
			// registration id and the tenant.
			token.Scopes = new List<string>(new string[]{"lti13:registration"});

			oidcParams.api_token = token.BuildToken();

			oidcParams.tenantName = externalConfig.EngineTenantName;
			return jsonConverterStrict.SerializeToJSON(oidcParams);
		}

		/// <summary>
		/// Uses the system-wide LtiBaseUrl when the connector has no external configuration, and
		/// the tenant's own setting otherwise; every API endpoint the connector advertises starts
		/// from this value.
		/// </summary>
		public string GetLtiBaseUrl() {
			if(PluginConfig.ExternalConfig == null) {
				ITenantSettings systemSettings = (ITenantSettings)ConfigurationManager.GetSystemSettings();

				return systemSettings.LtiBaseUrl;
			}
			return PluginConfig.ExternalConfig.Settings.LtiBaseUrl;
        }

		/// <summary>
		/// Drops one trailing slash before joining, so {base}/ and {base} both give
		/// {base}/v2/plugin/lti13/{connectorId}{endpointPath}; endpointPath must supply its own
		/// leading slash.
		/// </summary>
		public static string GetApiEndpoint(string endpointPath, string connectorId, string absoluteBasePathToApi) {
			if(absoluteBasePathToApi.EndsWith("/")) {
				absoluteBasePathToApi = absoluteBasePathToApi.Substring(0, absoluteBasePathToApi.Length - 1);
			}

			return absoluteBasePathToApi + "/v2/plugin/lti13/" + connectorId + endpointPath;
		}

		/// <summary>
		/// Reads RemoteDeliverPageUrl from system or tenant settings and points at
		/// authorizations.html under it, so {page} becomes {page}/authorizations.html; an empty or
		/// non-absolute value throws ConfigurationSettingException.
		/// </summary>
		private string GetAuthorizationsUrl() {
			var remoteAuthorizationUrl = "";

			if(PluginConfig.ExternalConfig == null) {
				IRegistrationSettings systemSettings = (IRegistrationSettings)ConfigurationManager.GetSystemSettings();
				
				remoteAuthorizationUrl = systemSettings.RemoteDeliverPageUrl;
			} else {
				IRegistrationSettings regSettings = PluginConfig.ExternalConfig.Settings;
				
				remoteAuthorizationUrl = regSettings.RemoteDeliverPageUrl;
			}

			if (!string.IsNullOrEmpty(remoteAuthorizationUrl) && AbsoluteUri.IsValid(remoteAuthorizationUrl)) {
				if (!remoteAuthorizationUrl.EndsWith("/")) {
					remoteAuthorizationUrl += "/";
				}
				return remoteAuthorizationUrl + "authorizations.html";
			} else {
				throw new ConfigurationSettingException("RemoteDeliverPageUrl","Setting must be a valid absolute URL for LTI 1.3 support");
			}
		}

		/// <summary>
		/// An expiry is required because the outgoing public key stays in the key set until then.
		/// RotatePlatformKeys runs before the assignments below, so it captures the keys that are
		/// still current as the old ones. The fields are then copied into the cached
		/// InternalConfig, which keeps its ToolClientId, and the whole object is persisted.
		/// </summary>
		public void RotatePlatformKeyPair(RotateKeysSchema rotateKeysSchema) {
			if(rotateKeysSchema.Expiry == null) {
				throw new ArgumentException("Expiry is required when rotating keys");
			}

			var tempInternalConfig = RotatePlatformKeys((ZonedDateTime)rotateKeysSchema.Expiry);

			InternalConfig.OldPlatformPrivateKey = tempInternalConfig.OldPlatformPrivateKey;
			InternalConfig.OldPlatformPublicKey = tempInternalConfig.OldPlatformPublicKey;
			InternalConfig.PlatformPrivateKey = tempInternalConfig.PlatformPrivateKey;
			InternalConfig.PlatformPublicKey = tempInternalConfig.PlatformPublicKey;
			InternalConfig.OldKeyExpiry = tempInternalConfig.OldKeyExpiry;

			UpdateInternalConfig(InternalConfig);
		}

		/// <summary>
		/// Publishes the current public key together with the old key and its expiry, converted to
		/// the plugin's schema.
		/// </summary>
		public JsonWebKeySetSchema GetJsonWebKeySet() {
			return JwkRS256ConversionHelper.ToPluginSchema(JwkRS256Key.GetJsonWebKeySet(InternalConfig.PlatformPublicKey, InternalConfig.OldPlatformPublicKey, InternalConfig.OldKeyExpiry));
		}

		/// <summary>
		/// Second step of the launch. It rebuilds the registration from regId, checks the request
		/// against what GetSerializedOidcParameters issued and against the connector's
		/// registration, then signs the claims with the platform private key. Any mismatch throws
		/// ValidationException; the request's state is echoed back unchanged.
		/// </summary>
		public OidcAuthorizationResponseSchema PostAuthorizationRequest(ExternalConfiguration config, string regId, string connectorId, AuthorizationRequestSchema authorizationRequest) {
			//Get info we need to know about the registration
			var registrationId = Implementation.GetExternalRegistrationIdObject();
			registrationId.ParseFromString(regId);
			if(!registrationId.IsInstanceInitialized) {
				//If we weren't given instance information of the registration id we use then we assume the max instance id 
				registrationId.InstanceId = ScormEngine.Implementation.GetMaxInstanceId(registrationId, config);
			}

			//validate the login hint
			if(!string.Equals(authorizationRequest.LoginHint, string.Format("{0}||{1}", registrationId.CreateInstancelessCopy().PersistToString(), config.PersistToString()))) {
				// The login hint must equal, exactly and case-sensitively, the
				// registrationId||tenant string built the same way when the OIDC parameters were
				// issued.
				throw new ValidationException("Provided information does not match the logged-in user");
			}

			//Create the JSON web token
			IDictionary<string, object> jwtClaims = GetJwtClaims(registrationId, config, authorizationRequest.CultureCode);

			//validate the redirect_uri is in the list registered for this connector
			var matchFound = false;
			// Redirect URIs are compared after ToLowerInvariant, so a request URI that differs
			// only in letter case is accepted; every registered URI is scanned.
			foreach(var redirectUri in this.UserConfig.ToolOidcLaunchRedirectUris) {
				if(string.Equals(redirectUri.ToLowerInvariant(), authorizationRequest.RedirectUri.ToLowerInvariant())) {
					matchFound = true;
				}
			}
			if(!matchFound) {
				throw new ValidationException("Parameter `redirect_uri` in Authentication Request does not match any registered in `ToolOidcLaunchRedirectUris`");
			}

			// Ordinal, exact comparison against the id generated in InitializeConnector.
			if(!string.Equals(this.InternalConfig.ToolClientId, authorizationRequest.ClientId)) {
				throw new ValidationException("Given ClientId does not match one registered for this connector");
			}

			//Add additional JWT headers/claims
			var systemSettings = ConfigurationManager.GetSystemSettings();
			var platformIssuer = systemSettings.LtiPlatformIssuer;
			ValidatePlatformIssuerSetting(platformIssuer);
			jwtClaims[Lti13Common.ISSUER_IDENTIFIER_CLAIM] = platformIssuer;

			// iat and exp are whole seconds since epoch; with iat = 1000 and LtiJsonWebTokenExpiry
			// = 3600, exp is 4600.
			var currentTimeInSeconds = DateUtil.GetMillisecondsSinceEpoch(System.DateTime.UtcNow) / 1000;
			jwtClaims[Lti13Common.ISSUED_AT_CLAIM] = currentTimeInSeconds;

			var jwtExpiry = config.Settings.LtiJsonWebTokenExpiry;
			jwtClaims[Lti13Common.EXPIRY_CLAIM] = currentTimeInSeconds + jwtExpiry;

			// The nonce is copied from the request unchanged; the audience is the tool client id.
			jwtClaims[Lti13Common.NONCE_CLAIM] = authorizationRequest.Nonce;
			jwtClaims[Lti13Common.AUDIENCE_CLAIM] = this.InternalConfig.ToolClientId;

			//subject (the learner)
			jwtClaims[Lti13Common.SUBJECT_IDENTIFIER_CLAIM] = AssignmentAndGradesCommon.GetSubjectIdentifier(registrationId, config);

			//Need to get a kid in there that lets the connector know what public key to use to validate the signature on our JWT
			var keySet = GetJsonWebKeySet();
			// The header kid is taken from the first key of the published set, and the token is
			// signed with the current PlatformPrivateKey.
			var kid = keySet.Keys[0].Kid;

			var jwt = new JwtRS256Token(kid).Build(jwtClaims, this.InternalConfig.PlatformPrivateKey);

			//Send the token back with the state parameter in the OidcResponse
			return new OidcAuthorizationResponseSchema() {
				Jwt = jwt,
				State = authorizationRequest.State,
			};
		}

		/// <summary>
		/// Collects the launch claims from the stored import parameters, tenant settings and
		/// registration settings. Dictionary.Add is used throughout, so each claim name can be
		/// added only once here. Issuer, times, nonce, audience and subject are set afterwards by
		/// PostAuthorizationRequest through the indexer.
		/// </summary>
		private IDictionary<string, object> GetJwtClaims(ExternalRegistrationId externalRegId, ExternalConfiguration config, String cultureCode) {
			var registrationSettings = externalRegId.GetSettings(config);
			var storedLtiParams = LtiLinkStorage.RetrieveParametersForLtiReg(externalRegId, config, learningStandard);

			Lti13ResourceLinkImportInfo importedParams = ValidateLoadedParams(storedLtiParams);
			// The resource link id comes from the stored ResourceLinkId entry and replaces any id
			// in the imported JSON.
			importedParams.resourceLinkClaim.id = storedLtiParams["ResourceLinkId"].ToString();

			var jwtClaims = new Dictionary<string, object>();
			jwtClaims.Add(Lti13Common.URL_CLAIM, importedParams.url);
			jwtClaims.Add(Lti13Common.RESOURCE_LINK_CLAIM, importedParams.resourceLinkClaim);

			// Context and grading claims are added only when the import carried a context; the
			// grading claim is keyed by package id and tenant joined as packageId||tenantName.
			if(importedParams.contextClaim != null) {
				jwtClaims.Add(Lti13Common.CONTEXT_CLAIM, importedParams.contextClaim);
			
				var softwarePackageIdTenantCombo = String.Format("{0}||{1}", externalRegId.GetCachedExternalPackageId().GetScormPackageId(config),
				config.EngineTenantName);
				var baseUrl = GetLtiBaseUrl();
				GradingClaim gradingClaimData = AssignmentAndGradesHelper.GetGradingClaim(config, PluginConfig.ConfigurationId, 
					importedParams.contextClaim.id, softwarePackageIdTenantCombo, baseUrl);
				jwtClaims.Add(Lti13Common.GRADING_CLAIM, gradingClaimData);
			}

			// This can be present for all versions of LTI 1.1, add it similarly here in 1.3
			if(importedParams.customParameters != null) {
				// Custom parameters are converted from item/value pairs into a dictionary claim.
				jwtClaims.Add(Lti13Common.CUSTOM_CLAIMS, CommonFunctions.ItemValuePairListToDictionary(importedParams.customParameters));
			}

			// LEARNER_NAME_ONLY adds the learner's names and then falls through to the anonymous claims, so both
			// values send the same base set. Any other value throws.
			switch(registrationSettings.Lti13PrivacySettings) {
				case Lti13PrivacySettingValue.LEARNER_NAME_ONLY:
					var learner = Implementation.GetLearnerInformation(externalRegId, config);
					jwtClaims.Add(Lti13Common.LEARNER_FIRST_NAME, learner.FirstName);
					jwtClaims.Add(Lti13Common.LEARNER_LAST_NAME, learner.LastName);
					jwtClaims.Add(Lti13Common.LEARNER_FULL_NAME, learner.FirstName + " " + learner.LastName);
					goto case Lti13PrivacySettingValue.NO_LEARNER_INFO;
				case Lti13PrivacySettingValue.NO_LEARNER_INFO:
					// Version, message type and deployment id are the same for every launch; the
					// deployment id matches the lti_deployment_id sent in the OIDC parameters.
					jwtClaims.Add(Lti13Common.LTI_VERSION_CLAIM, Lti13Common.LTI_13_VERSION);
					jwtClaims.Add(Lti13Common.LTI_MESSAGE_TYPE_CLAIM, Lti13Common.RESOURCE_LINK_REQUEST);
					jwtClaims.Add(Lti13Common.DEPLOYMENT_ID_CLAIM, PluginConfig.ConfigurationId);
					
					// The culture claim is left out when no culture code is supplied.
					if(!string.IsNullOrEmpty(cultureCode)) {
						jwtClaims.Add(Lti13Common.CULTURE_CODE, cultureCode);
					}

					var platformInfo = GetPlatformInstanceClaims(config);

					jwtClaims.Add(Lti13Common.PLATFORM_CLAIM, platformInfo);

					jwtClaims.Add(Lti13Common.ROLES_CLAIM, registrationSettings.Lti13Roles);

					var currentRequestContext = HttpUtil.GetCurrentRequest();

					var presentationInfo = new LaunchPresentationClaimInfo();

					// An absolute RedirectOnExitUrl is used as the return_url as is, and a
					// relative one is resolved against the prefix of RemoteDeliverPageUrl; an
					// empty value, or a relative one with no usable deliver page, throws
					// ConfigurationSettingException.
					var customExitPageUrl = Implementation.GetRedirectOnExitUrl(externalRegId, config);
					if(string.IsNullOrEmpty(customExitPageUrl)) {
						throw new ConfigurationSettingException("RedirectOnExitUrl", "Setting must not be null or empty for LTI 1.3 support");
					} else if (AbsoluteUri.IsValid(customExitPageUrl)) {
						presentationInfo.return_url = customExitPageUrl;
					} else {
						var remoteDeliverPage = externalRegId.GetSettings(config).RemoteDeliverPageUrl;
						if (!string.IsNullOrEmpty(remoteDeliverPage) && AbsoluteUri.IsValid(remoteDeliverPage)) {
							var uriPrefix = HttpUtilities.GetAbsoluteUrlPrefix(remoteDeliverPage);
							// The trimming leaves exactly one slash at the join: prefix {host}/
							// and path /exit.html both lose their slash and give {host}/exit.html.
							if(uriPrefix.EndsWith("/")) {
								//remove trailing slash on base uri, as we're including that in the redirect path
								uriPrefix = uriPrefix.Substring(0, uriPrefix.Length - 1);
							} 
							if(customExitPageUrl.StartsWith("/")) {
								//remove leading slash on redirect path, as we know the base uri won't end with a trailing slash
								customExitPageUrl = customExitPageUrl.Substring(1 , customExitPageUrl.Length - 1);
							}
							Uri absoluteRedirectOnExitUrl = new Uri(uriPrefix + "/" + customExitPageUrl);
							presentationInfo.return_url = absoluteRedirectOnExitUrl.ToString();
						} else {
							throw new ConfigurationSettingException("RemoteDeliverPageUrl", "Setting must be a valid absolute URL for LTI 1.3 support");
						}
					}					

					jwtClaims.Add(Lti13Common.LAUNCH_PRESENTATION_CLAIM, presentationInfo);
					
					break;
				default:
					throw new InvalidOperationException(string.Format("The value '{0}' is not a valid {1}.",
						registrationSettings.Lti13PrivacySettings, nameof(Lti13PrivacySettingValue)));
			}
			
			return jwtClaims;
		}

		/// <summary>
		/// Optional platform fields are set only when the tenant value is non-empty. The guid is
		/// set whenever no exception is thrown, and it must be at most 255 characters, otherwise
		/// InvalidOperationException is thrown.
		/// </summary>
		private PlatformInstanceClaimInfo GetPlatformInstanceClaims(ExternalConfiguration config) {
			var platformInfo = new PlatformInstanceClaimInfo();

			var tenantSettings = config.Settings;
			if(!string.IsNullOrEmpty(tenantSettings.LtiConsumerProductFamily)) {
				platformInfo.product_family_code = tenantSettings.LtiConsumerProductFamily;
			}
			if(!string.IsNullOrEmpty(tenantSettings.LtiConsumerVersion)) {
				platformInfo.version = tenantSettings.LtiConsumerVersion;
			}
			if(tenantSettings.LtiConsumerIdentifier.Length > 255) {
				throw new InvalidOperationException("Tenant-level setting `LtiConsumerIdentifier` must be less than 255 ASCII characters for LTI 1.3");
			}
			platformInfo.guid = tenantSettings.LtiConsumerIdentifier;
			if(!string.IsNullOrEmpty(tenantSettings.LtiConsumerName)) {
				platformInfo.name = tenantSettings.LtiConsumerName;
			}
			if(!string.IsNullOrEmpty(tenantSettings.LtiConsumerUrl)) {
				platformInfo.url = tenantSettings.LtiConsumerUrl;
			}
			if(!string.IsNullOrEmpty(tenantSettings.LtiConsumerEmail)) {
				platformInfo.contact_email = tenantSettings.LtiConsumerEmail;
			}

			return platformInfo;
		}

		/// <summary>
		/// Passes the grant and client assertion to AccessTokenHelper, together with the tool's
		/// public key and client id; the helper is built from the connector's own external
		/// configuration and base URL.
		/// </summary>
		public AccessTokenResponse GetAccessToken(
            ExternalConfiguration configuration, 
            string grantType, 
            string clientAssertionType, 
            string clientAssertion, 
            string scope
       ) {
			var absoluteTokenServiceRoot = GetLtiBaseUrl();

			var tokenHelper = new AccessTokenHelper(PluginConfig.ExternalConfig, PluginConfig.ConfigurationId, absoluteTokenServiceRoot);
			return tokenHelper.GetAccessToken(grantType, clientAssertionType, clientAssertion, scope, this.UserConfig.ToolPublicKey, this.InternalConfig.ToolClientId);
		}

		/// <summary>
		/// Rejects a score that is missing userId, timestamp, activityProgress or gradingProgress,
		/// or whose timestamp SwaggerDateHelper cannot parse, before any work is done; a valid
		/// schema then goes to ScoreUpdateHelper with its context and line item.
		/// </summary>
		public LineItemResultSchema UpdateScore(string contextId, string lineItemId, PostScoreSchema postScoreSchema, ExternalConfiguration config) {
			if(string.IsNullOrEmpty(postScoreSchema.UserId)) {
				throw new ArgumentException("Required schema property `userId` is null or missing");
			}
			if(string.IsNullOrEmpty(postScoreSchema.Timestamp)) {
				throw new ArgumentException("Required schema property `timestamp` is null or missing");
			}
			if(!SwaggerDateHelper.GetApiDateTime(postScoreSchema.Timestamp).HasValue) {
				throw new ArgumentException("Could not parse `timestamp` " + postScoreSchema.Timestamp);
			}
			if(string.IsNullOrEmpty(postScoreSchema.ActivityProgress)) {
				throw new ArgumentException("Required schema property `activityProgress` is null or missing");
			}
			if(string.IsNullOrEmpty(postScoreSchema.GradingProgress)) {
				throw new ArgumentException("Required schema property `gradingProgress` is null or missing");
			}

			var absoluteBasePathToApi = GetLtiBaseUrl();

			var scoreHelper = new ScoreUpdateHelper(config, PluginConfig.ConfigurationId, contextId, lineItemId, absoluteBasePathToApi, postScoreSchema);
			return scoreHelper.PostScore();
		}

		/// <summary>
		/// Lists results through ResultsHelper; userId, limit and the more paging token are passed
		/// through unchanged.
		/// </summary>
		public LineItemResultsSchema GetScores(string contextId, string lineItemId, string userId, int? limit, string more, ExternalConfiguration config) {
			var absoluteBasePathToApi = GetLtiBaseUrl();

			var resultsHelper = new ResultsHelper(config, PluginConfig.ConfigurationId, contextId, lineItemId, absoluteBasePathToApi);
			return resultsHelper.GetResults(userId, limit, more);
		}

		/// <summary>
		/// Single-user variant of GetScores that goes through the same helper.
		/// </summary>
		public LineItemResultSchema GetScore(string contextId, string lineItemId, string userId, ExternalConfiguration config) {
			var absoluteBasePathToApi = GetLtiBaseUrl();

			var resultsHelper = new ResultsHelper(config, PluginConfig.ConfigurationId, contextId, lineItemId, absoluteBasePathToApi);
			return resultsHelper.GetResult(userId);
		}

		/// <summary>
		/// Shared by the OIDC and JWT paths: the stored parameters must contain an importedParams
		/// entry holding JSON, which is strictly deserialized into Lti13ResourceLinkImportInfo. A
		/// missing entry throws ValidationException.
		/// </summary>
		public static Lti13ResourceLinkImportInfo ValidateLoadedParams(IDictionary importedParameters) {
			//Validate existence/format of the loaded params
			if(!importedParameters.Contains("importedParams")) {
				throw new ValidationException("Required import parameters not found");
			}

			var importedJsonParams = importedParameters["importedParams"].ToString();

			return (Lti13ResourceLinkImportInfo) jsonConverterStrict.DeserializeJSON(importedJsonParams, typeof(Lti13ResourceLinkImportInfo));
		}

		/// <summary>
		/// Checks the LtiPlatformIssuer setting that is used as iss. It must parse as a Uri, use
		/// https in any letter case, have a host, and carry no query or fragment. A parse failure
		/// is wrapped in ConfigurationSettingException like the other failures.
		/// </summary>
		private void ValidatePlatformIssuerSetting(string issSetting) {
			Uri issuerUri;
			try {
				issuerUri = new Uri(issSetting);
			} catch (Exception e) {
				throw new ConfigurationSettingException("LtiPlatformIssuer","Provided URL '" + issSetting + "' could not be parsed", e);
			}

			//Check scheme
			if (!string.Equals(issuerUri.Scheme.ToLowerInvariant(),"https")) {
				throw new ConfigurationSettingException("LtiPlatformIssuer","URL '" + issSetting + "' must be an HTTPS scheme");
			}
			//Check nulls
			if(string.IsNullOrEmpty(issuerUri.Host)) {
				throw new ConfigurationSettingException("LtiPlatformIssuer", "URL '" + issSetting + "' must contain a host");
			}
			if(!string.IsNullOrEmpty(issuerUri.Query)) {
				throw new ConfigurationSettingException("LtiPlatformIssuer", "URL '" + issSetting + "' should not contain query components");
			}
			if(!string.IsNullOrEmpty(issuerUri.Fragment)) {
				throw new ConfigurationSettingException("LtiPlatformIssuer", "URL '" + issSetting + "' should not contain fragment components");
			}
		}

		/// <summary>
		/// Returns an empty item list for every request.
		/// </summary>
		public FindContentResponse FindContent(FindContentRequest request) {
			List<ContentConnectorContentItem> items = new List<ContentConnectorContentItem>();
			

			return new FindContentResponse(items);
		}

		public ICollection<ItemValuePairSchema> GetAdditionalLaunchParameters(string connectorIdForContent) {
			//As with OAuth, no connector-level information is required to be included into the launch request parameters
			return new List<ItemValuePairSchema>();
		}

		public void OnImported(ImportJobResultSchema importResult, string connectorIdForContent) {
		}

		/// <summary>
		/// No credentials are fetched here; callers receive null.
		/// </summary>
		public string[] FetchCredentials() {
			return null;
		}

		/// <summary>
		/// Gathers the values a tool is given to register against this connector. When an external
		/// configuration exists, ?externalConfig={persisted config} is appended to the JWKS and
		/// token endpoint URLs; the authorizations URL from GetAuthorizationsUrl does not get it.
		/// The issuer is validated before it is returned.
		/// </summary>
		public object GetInternalInstanceInformation() {
			LtiInstanceConfig instanceConfig = new LtiInstanceConfig();
            instanceConfig.ToolClientId = this.InternalConfig.ToolClientId;
            var externalConfig = "";
            if(PluginConfig.ExternalConfig != null) {
                externalConfig = "?externalConfig=" + PluginConfig.ExternalConfig.PersistToString();
            }
            var absoluteBasePathToApi = GetLtiBaseUrl();
            instanceConfig.JwksEndpoint = GetApiEndpoint("/jwks" + externalConfig, PluginConfig.ConfigurationId, absoluteBasePathToApi);
            instanceConfig.OidcAuthorizationUrl = GetAuthorizationsUrl();

			var systemSettings = ConfigurationManager.GetSystemSettings();
			var platformIssuer = systemSettings.LtiPlatformIssuer;
			ValidatePlatformIssuerSetting(platformIssuer);
            instanceConfig.Issuer = platformIssuer;
            instanceConfig.DeploymentId = PluginConfig.ConfigurationId;
            instanceConfig.AccessTokenUrl = GetApiEndpoint("/token" + externalConfig, PluginConfig.ConfigurationId, absoluteBasePathToApi);
            return instanceConfig;
		}

		public string GetLtiVersion() {
			return "1.3";
		}
	}
}
