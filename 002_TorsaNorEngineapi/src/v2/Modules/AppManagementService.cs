using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace TorsaNor.Engine.api.v2.Modules
{
    /// <summary>
    /// Application-wide management of credentials, tenants, tokens, settings and personal-data
    /// deletion.
    /// </summary>
    public interface AppManagementService
    {
        /// <summary>
        /// Creates a new credential
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CredentialCreatedSchema CreateCredential(CredentialRequestSchema credentialRequest, ExternalConfiguration configuration );


        /// <summary>
        /// Creates a new tenant
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void CreateOrUpdateTenant(string tenantName, TenantProperties tenantProperties );


        /// <summary>
        /// Builds a launch link from a token
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        StringResultSchema CreateToken(TokenRequestSchema tokenRequest, ExternalConfiguration configuration );


        /// <summary>
        /// Deletes the designated configuration setting at the application level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteApplicationConfigurationSetting(string settingId, ExternalConfiguration configuration, string learningStandard = null, System.Nullable<bool> singleSco  = null );


        /// <summary>
        /// Deletes the designated credentials
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteCredential(string credentialId, ExternalConfiguration configuration );


        /// <summary>
        /// Deletes all product data for the specified tenant
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteTenant(string tenantName );


        /// <summary>
        /// Deletes the specified tenant data according to the method specified in the request body.
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void DeleteTenantData(string tenantName, System.Nullable<bool> systemSchemaOnly  = null );


        /// <summary>
        /// Get configuration settings at the application level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        SettingListSchema GetApplicationConfiguration(ExternalConfiguration configuration, string learningStandard = null, System.Nullable<bool> singleSco  = null, System.Nullable<bool> includeMetadata  = null, System.Nullable<bool> includeHiddenSettings  = null, System.Nullable<bool> includeSecretSettings  = null, System.Nullable<bool> processReplacementTokens  = null );


        /// <summary>
        /// Returns the credentials used to authenticate the request
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CredentialSchema GetAuthenticatedCredential(ExternalConfiguration configuration );


        /// <summary>
        /// Returns the designated credentials
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CredentialSchema GetCredential(string credentialId, ExternalConfiguration configuration );


        /// <summary>
        /// Returns information about all of the credentials
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        CredentialListSchema GetCredentials(ExternalConfiguration configuration );


        /// <summary>
        /// Get the current status of a PII deletion job
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        PIIDeletionResultSchema GetPIIDeletionJob(ExternalConfiguration configuration, string jobId );


        /// <summary>
        /// Returns information about all of the tenants
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        TenantListSchema GetTenantList(System.Nullable<bool> includeDeactivated  = null );


        /// <summary>
        /// Examines a token and returns whether it is valid or not
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        TokenInfoSchema InspectToken(string token, ExternalConfiguration configuration );


        /// <summary>
        /// Create a new PII deletion job
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        PIIDeletionRequestResultSchema PostPIIDeletionJob(ExternalConfiguration configuration, PIIDeletionRequestSchema entities );


        /// <summary>
        /// Updates all encrypted configuration settings to be encrypted with the current key
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void PostUpdateEncryptedSetting(ExternalConfiguration configuration );


        /// <summary>
        /// Resets a credential secret
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        StringResultSchema ResetCredentialSecret(string credentialId, ExternalConfiguration configuration );


        /// <summary>
        /// Update configuration settings at the application level
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void SetApplicationConfiguration(SettingsPostSchema configurationSettings, ExternalConfiguration configuration, string learningStandard = null, System.Nullable<bool> singleSco  = null );


        /// <summary>
        /// Update a credential
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        void UpdateCredential(string credentialId, CredentialRequestSchema credentialUpdate, ExternalConfiguration configuration );

    }
}
