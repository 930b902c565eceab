/*
 * Serves the application-management API. It reads, writes and deletes configuration settings at
 * system, tenant or learning-standard scope. It creates, lists, updates and deletes API
 * credentials, and it issues and inspects API tokens. It also manages tenants, starts and checks
 * PII deletion jobs, and rewrites stored encrypted settings. The three configuration-setting
 * methods all resolve their target through GetConfigScope, which picks one of four scope types
 * from whether an ExternalConfiguration is given and whether a learning standard is named.
 * Credential creation, credential update and token creation all pass through
 * ValidateNewCredential, which compares the new permissions with the credential that authenticated
 * the current request.
 */
using NodaTime;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Modules;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using static TorsaNor.ScormContentPlayer.Logic.SystemDataAccess;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation {

    public class AppManagementServiceImplementation : ApiBaseImplementation, AppManagementApiService, AppManagementService {

        public void DeleteApplicationConfigurationSetting(String settingId, ExternalConfiguration configuration, String learningStandard, bool? singleSco) {
            // GetConfigScope throws before any delete is attempted if learningStandard and
            // singleSco are not supplied as a pair, so a bad combination never reaches storage.
            DeleteSettingAtScopeLevel(GetConfigScope(configuration, learningStandard, singleSco), settingId, ConfigurationPermissionLevel);
        }

        public SettingListSchema GetApplicationConfiguration(ExternalConfiguration configuration, String learningStandard, bool? singleSco, bool? includeMetadata, bool? includeHiddenSettings, bool? includeSecretSettings, bool? processReplacementTokens)
        {
            // The settings listed are the ones held at exactly the resolved scope. The four flags
            // and ConfigurationPermissionLevel are passed on to getSettingList together with those
            // settings.
            var scopedSettings = ConfigurationManager.GetArbitraryScopedSettings(GetConfigScope(configuration, learningStandard, singleSco));
            return getSettingList(scopedSettings,
                                  includeMetadata.GetValue("includeMetadata", NonNullReason.HasDefault),
                                  includeHiddenSettings.GetValue("includeHiddenSettings", NonNullReason.HasDefault),
                                  includeSecretSettings.GetValue("includeSecretSettings", NonNullReason.HasDefault),
                                  processReplacementTokens.GetValue("processReplacementTokens", NonNullReason.HasDefault),
                                  ConfigurationPermissionLevel
                                 );
        }

        public void SetApplicationConfiguration(SettingsPostSchema configurationSettings, ExternalConfiguration configuration, String learningStandard, bool? singleSco)
        {
            // The writer is bound to the resolved scope. GetSettings supplies the current settings
            // view, and the v2 post body is converted to its v1 form before the changes are
            // applied.
            applyConfigurationChanges(
                new ConfigurationWriter(GetConfigScope(configuration, learningStandard, singleSco)),
                GetSettings(configuration),
                Conversion.SettingsPostSchemaConversionHelper.ToV1(configurationSettings),
                ConfigurationPermissionLevel
            );
        }

        /// <summary>
        /// A tenant request reads its own settings object; without an ExternalConfiguration the
        /// system settings are used.
        /// </summary>
        private IGetSetting GetSettings(ExternalConfiguration configuration)
        {
            if (configuration != null)
            {
                return configuration.Settings;
            }
            return ConfigurationManager.GetSystemSettings();
        }

        /// <summary>
        /// Four outcomes: no standard with a configuration gives a tenant scope, and no standard
        /// without one gives the system scope. A standard with a configuration gives that tenant's
        /// learning-standard scope, and a standard without one gives the system learning-standard
        /// scope.
        /// </summary>
        private ConfigurationScope GetConfigScope(ExternalConfiguration configuration, String learningStandard, bool? singleSco)
        {
            // The equality rejects both mismatched cases. In the first, singleSco is set while
            // learningStandard is null or empty (true == true). In the second, learningStandard is
            // set while singleSco is null (false == false).
            if (singleSco.HasValue == String.IsNullOrEmpty(learningStandard))
            {
                throw new ArgumentException("learningStandard and singleSco must both be set, or both omitted");
            }

            // Past the pairing check, a null learningStandard comes with a null singleSco, so only
            // the tenant-or-system choice remains.
            if (learningStandard == null)
            {
                if (configuration != null)
                {
                    return new TenantConfigurationScope(configuration);
                }
                else
                {
                    return new SystemConfigurationScope();
                }
            }

            // The v2 name is converted to its v1 form, and "XAPI" is replaced with "TINCAN" so the
            // text matches a LearningStandardValue member. Enum.Parse throws ArgumentException
            // when no member matches.
            LearningStandardValue lsv = (LearningStandardValue)Enum.Parse(typeof(LearningStandardValue), CourseSchemaFactory.convertStandardToV1(learningStandard).Replace("XAPI", "TINCAN"));

            if (configuration != null)
            {
                // The pairing check guarantees that singleSco has a value whenever a learning
                // standard is named, so .Value does not throw here.
                return new LearningStandardConfigurationScope(lsv, singleSco.Value, configuration);
            }
            return new SystemLearningStandardConfigurationScope(lsv, singleSco.Value);

        }

        /// <summary>
        /// Only Id, Permissions and Name are copied into the response; the stored hashed secret is
        /// not.
        /// </summary>
        public CredentialSchema GetCredential(string credentialId, ExternalConfiguration configuration)
        {
            CredentialSchema schema = new CredentialSchema();
            Credential credential = GetCredentialRepository(configuration).GetCredential(credentialId);
            if (credential == null)
            {
                throw new NotFoundException(String.Format("Credential '{0}' not found", credentialId));
            }
            schema.Id = credential.Id;
            schema.Permissions = credential.Permissions;
            schema.Name = credential.Name;
            
            return schema;
        }

        public CredentialCreatedSchema CreateCredential(CredentialRequestSchema credentialRequest, ExternalConfiguration configuration)
        {
            // A null Permissions is rejected before any id or secret is generated or anything is
            // stored.
            if(credentialRequest.Permissions == null)
            {
                throw new InvalidArgumentException("The expected request property \"Permissions\" can not be null.");
            }

            ISystemSettings systemSetting = ConfigurationManager.GetSystemSettings();
            CredentialCreatedSchema createdCredential = new CredentialCreatedSchema();
            // The id and the secret are separate random strings whose length comes from
            // GeneratedKeyLength. The plain secret goes back only in this response; the stored
            // credential keeps just its hash.
            createdCredential.Id = CommonFunctions.GetCryptoRandomString(systemSetting.GeneratedKeyLength);
            createdCredential.Secret = CommonFunctions.GetCryptoRandomString(systemSetting.GeneratedKeyLength);

            Credential newCredential = new Credential();
            newCredential.Id = createdCredential.Id;
            newCredential.HashedSecret = HashPassword(createdCredential.Secret);
            newCredential.Permissions = credentialRequest.Permissions;
            newCredential.Name = credentialRequest.Name;

            // Validation runs after the credential is built but before StoreCredential. A
            // credential that grants more than the caller's own is therefore rejected with an
            // exception and not saved.
            ValidateNewCredential(newCredential);
            GetCredentialRepository(configuration).StoreCredential(newCredential);

            return createdCredential;
        }

        public void DeleteCredential(string credentialId, ExternalConfiguration configuration)
        {
            // Unlike ResetCredentialSecret and UpdateCredential, this does not look the credential
            // up first. The repository's handling of an unknown id decides the outcome.
            GetCredentialRepository(configuration).DeleteCredential(credentialId);
        }

        public StringResultSchema ResetCredentialSecret(string credentialId, ExternalConfiguration configuration)
        {
            ISystemSettings systemSetting = ConfigurationManager.GetSystemSettings();

            // The new secret is generated before the existence check. An unknown id raises
            // NotFoundException with just the id as its message.
            string newSecret = CommonFunctions.GetCryptoRandomString(systemSetting.GeneratedKeyLength);
            CredentialRepository repo = GetCredentialRepository(configuration);
            if (repo.GetCredential(credentialId) == null)
            {
                throw new NotFoundException(credentialId);
            }
            // Only Id and HashedSecret are set on the update object; Permissions and Name are left
            // at their defaults.
            Credential result = new Credential();
            result.Id = credentialId;
            result.HashedSecret = HashPassword(newSecret);
            repo.UpdateCredential(result);

            // The plain secret is returned once here; afterwards only its hash exists in storage.
            return new StringResultSchema() { Result = newSecret };
        }

        public CredentialListSchema GetCredentials(ExternalConfiguration configuration)
        {
            // Each stored credential is mapped to the same three fields as GetCredential, and an
            // empty repository gives an empty list.
            IList<Credential> credentialList = GetCredentialRepository(configuration).GetCredentials();
            CredentialListSchema schemaToReturn = new CredentialListSchema();

            foreach (Credential credential in credentialList)
            {
                CredentialSchema schema = new CredentialSchema();
                schema.Id = credential.Id;
                schema.Permissions = credential.Permissions;
                schema.Name = credential.Name;

                schemaToReturn.Add(schema);
            }
            return schemaToReturn;
        }

        public void UpdateCredential(string credentialId, CredentialRequestSchema credentialUpdate, ExternalConfiguration configuration)
        {
            CredentialRepository repo = GetCredentialRepository(configuration);
            if (repo.GetCredential(credentialId) == null)
            {
                throw new NotFoundException(credentialId);
            }
            // This update object carries Id, Permissions and Name but no HashedSecret. It is
            // validated against the calling credential before the write.
            Credential result = new Credential();
            result.Id = credentialId;
            result.Permissions = credentialUpdate.Permissions;
            result.Name = credentialUpdate.Name;
            ValidateNewCredential(result);
            repo.UpdateCredential(result);
        }

        public StringResultSchema CreateToken(TokenRequestSchema tokenRequest, ExternalConfiguration configuration)
        {
            ZonedDateTime expiry = tokenRequest.Expiry.GetValue("tokenRequest.Expiry", NonNullReason.IsRequired);
            ApiSecurityToken token = new ApiSecurityToken(configuration);
            // The token object is constructed first, but nothing is set on it until the expiry has
            // passed ValidateExpiry.
            ValidateExpiry(expiry);

            token.ExpiryZonedDateTime = expiry;
            // Only non-null scopes and non-empty id and tenant strings are copied. Anything else
            // leaves the token's field as the constructor set it.
            PermissionsSchema permissions = tokenRequest.Permissions;
            if (permissions.Scopes != null)
            {
                token.Scopes = permissions.Scopes;
            }
            if (!String.IsNullOrEmpty(permissions.RegistrationId))
            {
                token.RegistrationId = permissions.RegistrationId;
            }
            if (!String.IsNullOrEmpty(permissions.TenantName))
            {
                token.TenantName = permissions.TenantName;
            }
            if (!String.IsNullOrEmpty(permissions.CourseId))
            {
                token.CourseId = permissions.CourseId;
            }
            if (tokenRequest.AdditionalValues != null)
            {
                token.Additional = tokenRequest.AdditionalValues;
            }

            // The token is checked as an IAuthentication in the same way as a stored credential.
            // Its tenant, course, registration and scopes must therefore fit inside the caller's
            // before BuildToken produces the string.
            ValidateNewCredential(token);

            return new StringResultSchema() { Result = token.BuildToken() };
        }

        private void ValidateExpiry(ZonedDateTime expiry)
        {
            // Both sides are compared in milliseconds since the epoch, UTC. With
            // ApiMaxAuthTokenLifetimeSeconds = 3600 the limit is now + 3,600,000 ms. An expiry
            // exactly 3600 s ahead passes because the test is strictly greater, while one 3601 s
            // ahead is rejected. An expiry in the past is not rejected by this check.
            long expiryInMillis = DateUtil.GetMillisecondsSinceEpoch(SwaggerDateHelper.GetNativeDateTimeUtc(expiry).Value);
            long maxAllowableExpiryInMillis = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) + (ConfigurationManager.GetSystemSettings().ApiMaxAuthTokenLifetimeSeconds * 1000);
            if (expiryInMillis > maxAllowableExpiryInMillis)
            {
                throw new ArgumentException(String.Format("Expiry of {0} is more than {1} seconds (ApiMaxAuthTokenLifetimeSeconds) in the future.", expiry, ConfigurationManager.GetSystemSettings().ApiMaxAuthTokenLifetimeSeconds));
            }
        }

        public TokenInfoSchema InspectToken(String token, ExternalConfiguration configuration)
        {
            // The token string is parsed back into an ApiSecurityToken with the given
            // configuration. Scopes and additional values are copied element by element into new
            // lists, and each list stays unset when the token has none.
            ApiSecurityToken apiSecurityToken = new ApiSecurityToken(token, configuration);
            TokenInfoSchema tokenInfoSchema = new TokenInfoSchema();
            tokenInfoSchema.Expiry = apiSecurityToken.ExpiryZonedDateTime;
            tokenInfoSchema.Permissions = new PermissionsSchema();
            tokenInfoSchema.Permissions.CourseId = apiSecurityToken.CourseId;
            tokenInfoSchema.Permissions.RegistrationId = apiSecurityToken.RegistrationId;
            tokenInfoSchema.Permissions.TenantName = apiSecurityToken.TenantName;
            if (apiSecurityToken.Scopes != null) {
                tokenInfoSchema.Permissions.Scopes = new List<String>();
                foreach (string scope in apiSecurityToken.Scopes) {
                    tokenInfoSchema.Permissions.Scopes.Add(scope);
                }
            }
            if(apiSecurityToken.Additional != null) {
                tokenInfoSchema.AdditionalValues = new List<ItemValuePairSchema>();
                foreach (ItemValuePairSchema additional in apiSecurityToken.Additional)
                {
                    tokenInfoSchema.AdditionalValues.Add(additional);
                }
            }

            return tokenInfoSchema;
        }

        /// <summary>
        /// A new repository is made on every call, bound to the configuration passed in; a null
        /// configuration is passed through unchanged.
        /// </summary>
        private CredentialRepository GetCredentialRepository(ExternalConfiguration config)
        {
            return new CredentialRepository(config);
        }

        private String HashPassword(String password)
        {
            return PasswordHashing.Hash(password);
        }

        /// <summary>
        /// Ensures a new credential or token never grants more than the credential that
        /// authenticated this request. The tenant check passes true as the last argument, and the
        /// course and registration checks pass false.
        /// </summary>
        private void ValidateNewCredential(IAuthentication newCredential)
        {
            // Nancy should ensure this is set to something, even if it's empty
            IAuthentication authenticatingCredential = CredentialContextStorage.GetCredential();
            if (authenticatingCredential == null)
            {
                throw new InvalidOperationException("Authentication details were not stored for this request");
            }

            // validate that the tenant, course id and regid are compatible if given
            // as a subset of the authenticating credential
            ApiCallHooks.ValidateLimitedPermission("Tenant",
                                      authenticatingCredential.TenantName,
                                      newCredential.TenantName,
                                      true);

            ApiCallHooks.ValidateLimitedPermission("CourseId",
                                      authenticatingCredential.CourseId,
                                      newCredential.CourseId,
                                      false);

            ApiCallHooks.ValidateLimitedPermission("RegistrationId",
                                      authenticatingCredential.RegistrationId,
                                      newCredential.RegistrationId,
                                      false);

            // No scope list (a request that names no scopes) counts as an empty one.
            IList<String> newScopes = newCredential.GetScopes() ?? new List<String>();
            // Example: the caller holds scopes ["a"] and the new credential names none. It is
            // refused because it would carry no scope limit at all. If the caller also has no
            // scopes, this check passes and the loop below has nothing to check.
            if (newScopes.Count == 0 && (authenticatingCredential.GetScopes() ?? new List<String>()).Count > 0)
            {
                throw new ForbiddenException("Credential to create has no scope limitations, but the credential creating it does.");
            }

            // Each requested scope must first be a valid scope name and then be one the caller
            // holds. Checking one at a time makes the exception name the first scope that fails.
            foreach (string s in newScopes)
            {
                ValidateScope(s);
                if(!authenticatingCredential.IsOneOfGranted(CollectionUtils.AsCollection(new[] { s }))) {
                    throw new ForbiddenException("Credential to create has scope missing from current request credential: " + s);
                }
            }
        }

        private void ValidateScope(string scope)
        {
            if (!AuthScopeHelper.IsScopeValid(scope))
            {
                throw new ArgumentException("Invalid Scope: " + scope, "scope");
            }
        }

        /// <summary>
        /// An empty or null expected value matches anything; otherwise the two strings must be
        /// equal under the given comparison.
        /// </summary>
        private bool ExpectedIsNullOrActualIsEqual(string expected, string actual, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(expected)) return true;
            return string.Equals(expected, actual, comparison);
        }

        public void CreateOrUpdateTenant(string tenantName, TenantProperties tenantProperties)
        {
            if (string.IsNullOrEmpty(tenantName))
            {
                throw new ArgumentNullException("tenantName");
            }
            // Lower-casing with the invariant culture makes "TenantA" and "tenanta" the same
            // tenant. The name is lower-cased only, not trimmed.
            string trimmedTenantName = tenantName.ToLowerInvariant();

            ExternalConfiguration config = Implementation.GetExternalConfigurationObject();

            // Setting the name on a fresh configuration object lets IsValidTenantName reject it
            // before any tenant is looked up or created.
            config.EngineTenantName = trimmedTenantName;
            if (!config.IsValidTenantName)
            {
                throw new ArgumentException(string.Format("'{0}' is not a valid tenant name", config.EngineTenantName));
            }

            Tenant tenant = Tenants.UnconditionalGet(trimmedTenantName);

            // GetOrCreate is reached only when the lookup found no tenant, so an existing tenant
            // is kept and only its active state may change.
            if(tenant == null)
            {
                // create the tenant, or get it at least, if doesnt exist
                tenant = Tenants.GetOrCreate(trimmedTenantName);
            }

            //if tenant exists and acitvie flag doesnt match the tenant state
            bool isActive = tenantProperties.Active.GetValue("active", NonNullReason.HasDefault);
            // Only a mismatch between the requested and the current state triggers a change, so
            // repeating the same call changes nothing. A deactivated tenant with active=true is
            // reactivated. An active tenant with active=false is deactivated.
            if(isActive && tenant.IsDeactivated)
            {
                // reavtivate tenant
                Tenants.Reactivate(tenant.Id);
            }
            else if(!isActive && !tenant.IsDeactivated)
            {
                // deactivate the tenant
                Tenants.Deactivate(tenant.Id);
            }
            // else nothing to do
        }


        public void DeleteTenant(string tenantName)
        {
            // An empty or unknown name throws here, before anything is deleted or the plugin cache
            // is cleared.
            Tenant tenant = GetTenantMustExist(tenantName);
            Tenants.Delete(tenant.Id);
            EnginePluginManager.ClearCache();
        }

        public TenantListSchema GetTenantList(bool? includeDeactivated)
        {
            TenantQueryObject queryObject = new TenantQueryObject();
            queryObject.IncludeDeactivated = includeDeactivated.GetValue("includeDeactivated", NonNullReason.HasDefault);
            ICollection<Tenant> allTenants = Tenants.GetAll(queryObject);
            TenantListSchema allTenantsSchema = new TenantListSchema();
            allTenantsSchema.Tenants = new List<TenantSchema>();
            foreach (Tenant tenant in allTenants)
            {
                TenantSchema tenantSchema = new TenantSchema(); 
                tenantSchema.Name = tenant.Name;
                // Active is reported as the inverse of the stored IsDeactivated flag.
                tenantSchema.Active = !tenant.IsDeactivated;
                allTenantsSchema.Tenants.Add(tenantSchema);
            }
            return allTenantsSchema;
        }

        public void DeleteTenantData(string tenantName, bool? systemSchemaOnly)
        {
            bool doSystemOnly = systemSchemaOnly.GetValue("systemOnly", NonNullReason.HasDefault);
            Tenant tenant = GetTenantMustExist(tenantName);
            ExternalConfiguration config = Implementation.GetExternalConfigurationObject();
            config.IsDeactivatedEngineTenantAllowed = true; // so we can delete the data of a deactivated tenant
            // The stored tenant's name is used, not the caller's string, so the data deletion
            // targets the tenant that was actually found.
            config.EngineTenantName = tenant.Name;
            TorsaNor.ScormContentPlayer.Logic.ScormEngineManager.Implementation.DeleteAllData(config, doSystemOnly);
        }

        private Tenant GetTenantMustExist(string tenantName)
        {
            // A null or empty name raises ArgumentNullException, and an unknown name raises
            // ArgumentException. The name is looked up as given, without the lower-casing
            // CreateOrUpdateTenant applies.
            if (string.IsNullOrEmpty(tenantName))
            {
                throw new ArgumentNullException("tenantName");
            }

            Tenant tenant = Tenants.UnconditionalGet(tenantName);
            if (tenant == null)
            {
                throw new ArgumentException("Invalid tenant: " + tenantName, "tenantName");
            }
            return tenant;
        }

        public PIIDeletionResultSchema GetPIIDeletionJob(ExternalConfiguration configuration, string jobId)
        {
            return PIIDeletion.CheckResult(configuration, jobId);
        }

        public PIIDeletionRequestResultSchema PostPIIDeletionJob(ExternalConfiguration configuration, PIIDeletionRequestSchema entities)
        {
            PIIDeletion task = new PIIDeletion(configuration, entities);

            // The job id is read after Start and returned; GetPIIDeletionJob takes that id to
            // check the result.
            task.Start();

            return new PIIDeletionRequestResultSchema()
            {
                JobId = task.JobId
            };
        }

        public CredentialSchema GetAuthenticatedCredential(ExternalConfiguration configuration)
        {
            IAuthentication authentication = CredentialContextStorage.GetCredential();
            CredentialSchema schema = new CredentialSchema();
            
            // Add permissions first because there is type crossover.
            schema.Permissions = new PermissionsSchema();
            schema.Permissions.CourseId = authentication.CourseId;
            schema.Permissions.RegistrationId = authentication.RegistrationId;
            schema.Permissions.TenantName = authentication.TenantName;

            IList<string> scopes = authentication.GetScopes();
            // An unscoped caller leaves Scopes null rather than an empty list.
            if (scopes != null && scopes.Count > 0)
            {
                schema.Permissions.Scopes = new List<string>(scopes);
            }

            // Add remaining credential items.
            Credential credential = authentication as Credential;
            // Id and Name are filled only when the request was authenticated by a stored
            // Credential; for any other IAuthentication they stay unset.
            if (credential != null)
            {
                schema.Id = credential.Id;
                schema.Name = credential.Name;
            }

            return schema;
        }
        public void PostUpdateEncryptedSetting(ExternalConfiguration configuration)
        { 
            // Settings are rewritten for the request's tenant scope and then for the system scope,
            // followed by the xAPI pipe passwords for that tenant.
            ReWriteConfigurationForScope(new TenantConfigurationScope(configuration));
            ReWriteConfigurationForScope(new SystemConfigurationScope());

            // When SystemDataAccess.Enabled is true the repository receives a null configuration;
            // otherwise it receives the request's configuration.
            SqlXApiPipeRepository xapiPipeRepository = new SqlXApiPipeRepository(SystemDataAccess.Enabled ? null : configuration, 0);
            xapiPipeRepository.ReWritePasswordsForTenant(configuration.EngineTenant);            
        }
        
        private void ReWriteConfigurationForScope(ConfigurationScope scope)
        {
            var storage = new SqlConfigurationStorage();
            IEnumerableKeyValueStore currentSettings = storage.GetScopedSettings(scope);
            ConfigurationWriter writer = new ConfigurationWriter(scope);

            ICollection<KeyValuePair<string, string>> newValues = new List<KeyValuePair<string, string>>();

            // Every key stored at the scope is read and its value passed through
            // StringEncryption.Instance.Decrypt. The whole set is then written back through a
            // writer for the same scope in a single WriteSettings call.
            foreach (string key in currentSettings.Keys)
            {
                string currentValue = currentSettings[key].Value;
                newValues.Add(new KeyValuePair<string, string>(key, StringEncryption.Instance.Decrypt(currentValue)));
            }

            writer.WriteSettings(newValues);
        }
    }
}
