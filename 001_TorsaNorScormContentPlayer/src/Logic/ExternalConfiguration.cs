using System;
using System.Collections.Generic;
using System.Web;

using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;
using Exception = System.Exception;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /* ========================================================
        How the Configuration, ExternalID, Registration, and Package stuff works:
        Configuration allows you to connect to a particular database, AND runs a callback every time a SCORM Cloud to SCORM Engine request is made
            (Integration.CustomizeExternalConfigurationObject) which allows you to do things like keep track of per-user or per-application statistics,
            or featurize the AppId field to allow two external systems to share the same database (look up featurization of AppIds in the .CHM).
        
        ExternalPackageID and ExternalRegistrationID allow you to issue GetPackage and GetRegistration calls without
        having to know the exact database ID for the given package or registration (i.e. you can have external systems use 
        your own unique ID for courses & registrations rather than relying on SCORM Cloud IDs.
        
        The full ExternalID is the PackageID + RegistrationID, which allows Learners to resume.
        
        When instantiating:
        - You should instantiate an ExternalPackageID AND an ExternalRegistrationID in order to upload a package, set the properties on it, or get a LaunchURL
        - You should instantiate JUST an ExternalRegistrationID to issue GetPackage calls with the ScormRegistrationID set on it
        - You should instantiate JUST an ExternalPackageID to issue GetRegistration calls with the ScormPackageID set on it
        ==========================================================*/

    
    /// <summary>
    /// Contains configuration information for a scorm engine tenant (if multi-tenancy is not enabled, there is always exactly one tenant),
    /// for instance, what engine database to connect to, and a number of other database-independent settings.
    /// </summary>
    public abstract class ExternalConfiguration : ExternalId
    {
        /// <summary>
        /// Name of the field that is always kept in minimal serializations.
        /// </summary>
        private const string EngineTenantNameField = "EngineTenantName";

        /// <summary>
        /// If multi-tenancy is not enabled and no tenantName is provided, the default name is used.
        /// </summary>
        public static readonly string DEFAULT__ENGINE_TENANT_NAME;

        /// <summary>
        /// Initialize static invariants.
        /// </summary>
        static ExternalConfiguration()
        {
            // The static constructor fixes the default once per process, so later changes to the
            // system database or base settings are not seen until restart.
            DEFAULT__ENGINE_TENANT_NAME = DetermineDefaultTenantName();
        }

        /// <summary>
        /// Initialize instance fields.
        /// </summary>
        public string EngineTenantName = DEFAULT__ENGINE_TENANT_NAME;

        private IDictionary<string, ITenantSettings> settingsCache = new Dictionary<string, ITenantSettings>();

        protected ExternalConfiguration()
        {
        }

        /// <summary>
        /// Create an instance of an external config.
        /// </summary>
        /// <param name="tenant">The tenant</param>
        /// <returns>Returns the created external configuration</returns>
        private static ExternalConfiguration Create(Tenant tenant)
        {
            // Call the implemented system translator for External Configuration, then set the base values if they haven't been customized
            ExternalConfiguration ret = Integration.Implementation.GetExternalConfigurationObject();

            // The tenant name is set before customization so the integration hook sees the real
            // tenant; the check below rejects any hook that rewrites it.
            ret.EngineTenantName = tenant.Name;
            Integration.Implementation.CustomizeExternalConfigurationObject(ret);

            // Customization may change other fields, but a changed tenant name would point the
            // configuration at a different tenant's data.
            if (!string.Equals(ret.EngineTenantName, tenant.Name))
            {
                throw new InvalidOperationException("TenantName property changed during customization.");
            }
            return ret;
        }

        /// <summary>
        /// Creates an external config for a given tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant</param>
        /// <returns>Returns the created external configuration</returns>
        public static ExternalConfiguration Create(int tenantId)
        {
            // Get returns null for deactivated tenants as well as missing ones, so both cases end
            // in the same exception.
            var tenant = SystemDataAccess.Tenants.Get(tenantId);
            if (tenant == null)
            {
                throw new InvalidOperationException("Cannot create external configuration for tenant with ID " + 
                                                    tenantId + "; tenant is deactivated or no such tenant exists");
            }
            return Create(tenant);
        }

        /// <summary>
        /// Creates an external config, like above, for each tenant.
        /// </summary>
        /// <returns>Returns the created external configurations</returns>
        public static IList<ExternalConfiguration> CreateAll()
        {
            IList<ExternalConfiguration> ret = new List<ExternalConfiguration>();
            foreach (Tenant tenant in SystemDataAccess.Tenants.GetAll())
            {
                ret.Add(Create(tenant));
            }

            // The integration may append further configurations after the database tenants, so the
            // list can hold more entries than the tenant table.
            Integration.Implementation.AddMultiTenantExternalConfigurations(ret);

            return ret;
        }

        /// <summary>
        /// Creates an external configuraion based on the input string.
        /// </summary>
        /// <param name="input">The input value</param>
        /// <returns>The external configuration if found</returns>
        public static new ExternalConfiguration Create(string input)
        {
            return (ExternalConfiguration)Create(typeof(ExternalConfiguration), input, false) ;
        }

        /// <summary>
        /// Creates an external config, like above but from a tenant name.
        /// </summary>
        /// <param name="tenantName">The tenant name</param>
        /// <returns>Returns the created external configuration</returns>
        public static ExternalConfiguration CreateForTenantName(string tenantName)
        {
            var tenant = SystemDataAccess.Tenants.Get(tenantName);
            if (tenant == null)
            {
                throw new InvalidOperationException("Cannot create external configuration for tenant with name " +
                                                    tenantName + "; tenant is deactivated or no such tenant exists");
            }
            return Create(tenant);
        }

        /// <summary>
        /// Returns true if the engine tenant name has been initialized. Used when determining if this is a tenantless external config.
        /// </summary>
        public bool IsEngineTenantNameInitialized
        {
            // Comparison is ordinal and case-sensitive against the lowercased name, so a default
            // name holding capitals never matches and every configuration counts as initialized.
            get { return !string.Equals(InvariantEngineTenantName, DEFAULT__ENGINE_TENANT_NAME); }
        }

        /// <summary>
        /// Returns an invariant engine tenant name (lowercase).
        /// </summary>
        public string InvariantEngineTenantName
        {
            // A null tenant name is treated as empty, so this never throws and lookups by name
            // always get a lowercase key.
            get { return (EngineTenantName ?? "") .ToLowerInvariant(); }
        }

        /// <summary>
        /// Creates a tenantless copy of the external config.
        /// </summary>
        public ExternalConfiguration CreateTenantlessCopy()
        {
            // Clone is used so the copy keeps every other field; only the tenant name is reset to
            // the default.
            ExternalConfiguration ret = (ExternalConfiguration) Clone();
            ret.EngineTenantName = DEFAULT__ENGINE_TENANT_NAME;
            return ret;
        }

        public bool EngineTenantExists
        {
            get
            {
                // UnconditionalGet also finds deactivated tenants, so existence here ignores
                // activation state.
                bool ret = SystemDataAccess.Tenants.UnconditionalGet(InvariantEngineTenantName) != null;
                // The special system tenant name is reserved; finding it as a real tenant is a
                // configuration error, so this getter throws rather than returning true.
                if (ret && IsSpecialSystemTenant)
                {
                    throw new InvalidOperationException(String.Format(
                        @"The special system tenant '{0}' exists as a tenant in the system database. Either pick a different special system tenant, or remove it.",
                                     InvariantEngineTenantName));
                }
                return ret;
            }
        }

        public bool EngineTenantExistsOrCanExist
        {
            // Short-circuit: the integration is only asked about creating the tenant when it does
            // not already exist.
            get { return EngineTenantExists || Integration.Implementation.IsCreatingThisBaseTenantAllowed(this); }
        }

        public bool IsDeactivatedEngineTenantAllowed { get; set; }

        public Tenant EngineTenant
        {
            get
            {
                Tenant tenant;
                // Deactivated tenants are returned only when this flag is set; otherwise a
                // deactivated tenant is reported as invalid.
                if (IsDeactivatedEngineTenantAllowed)
                {
                    tenant = SystemDataAccess.Tenants.UnconditionalGet(InvariantEngineTenantName);
                }
                else
                {
                    tenant = SystemDataAccess.Tenants.Get(InvariantEngineTenantName);
                }

                if (tenant == null)
                {
                    // Every database query that uses EngineTenant.Id throws here when the tenant
                    // cannot be resolved.
                    throw new ArgumentException("Invalid tenant");
                }
                return tenant;
            }
        }

        public bool IsValidTenantName
        {
            get
            {
                // Empty names and the reserved system tenant name are never valid tenant names.
                if (string.IsNullOrEmpty(EngineTenantName) || IsSpecialSystemTenant)
                {
                    return false;
                }
                // the "public" tenant is only valid when the public xAPI endpoint is enabled
                if (InvariantEngineTenantName == "public")
                {
                    return ConfigurationManager.GetSystemSettings().XapiEnablePublicEndpoint;
                }
                return true;
            }
        }

        public bool IsSpecialSystemTenant
        {
            get
            {
                return String.Equals(this.InvariantEngineTenantName, ConfigurationManager.GetBaseSettings().ApiConfigurationSystemTenantName,
                                     StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// External configurations are currently allowed to consist entirely of default values.
        /// </summary>
        protected override bool RequireAllNonDefaultFields
        {
            get { return false; }
        }

        /// <summary>
        /// Given a boolean value, returns a minimal representation if True
        /// </summary>
        /// <param name="shouldAttemptToMinify"></param>
        public string PersistToStringTryToMinify(bool shouldAttemptToMinify)
        {
            if (shouldAttemptToMinify)
            {
                // Minimization only happens when the tenant has exclusions configured; with none
                // the full string is returned even when minimizing is requested.
                string[] aiccExclusionFields = Settings.AiccSessionIdExternalConfigExclusions;
                if (aiccExclusionFields.Length > 0)
                {
                    return PersistToMinimalStringForAicc();
                }
            }
            return PersistToString();
        }

        /// <summary>
        /// Returns a string representation of the external configuration
        /// without the configured excluded fields.  This is used when
        /// generating return urls such as closeURI, exitAllURI
        /// </summary>
        public string PersistToMinimalStringForAicc()
        {
            return PersistToMinimalStringForAicc(true);
        }

        public string PersistToMinimalStringForAicc(bool encrypt)
        {
            var sessionId = PersistToMinimalStringForAiccUnencrypted();
            // Both the caller's flag and the system setting must allow it; the encrypted value is
            // URL-encoded because it is placed in return URLs.
            if (encrypt && ConfigurationManager.GetSystemSettings().EnableExternalIdEncryption)
            {
                sessionId = HttpUtility.UrlEncode(Integration.Implementation.Encrypt(sessionId));
            }
            return sessionId;
        }

        protected virtual string PersistToMinimalStringForAiccUnencrypted()
        {
            string input = PersistToString(false);
            string returnVal = "";
            
            // Null, empty or whitespace input is returned unchanged, not converted to an empty
            // string.
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }
            
            HashSet<string> exclusions = new HashSet<string>();
            foreach (string excludedField in Settings.AiccSessionIdExternalConfigExclusions)
            {
                // Exclusions are trimmed and lowercased so matching is case-insensitive; blank
                // entries are dropped.
                string lower = excludedField.Trim().ToLowerInvariant();
                if (lower.Length > 0)
                {
                    exclusions.Add(lower);
                }
            }
                
            // A pair with no name-value delimiter is the abbreviated form that holds only a value;
            // its field name comes from GetSingleFieldToSerialize.
            string[] fieldPairs = input.Split(PARAM_DELIMITER);
            foreach (string s in fieldPairs)
            {
                if (ShouldIncludeInMinimalSerialization(s, exclusions))
                {
                    returnVal += s + PARAM_DELIMITER;
                }
            }

            // Removes the delimiter appended after the last kept pair.
            returnVal = returnVal.TrimEnd(PARAM_DELIMITER);
            if (!string.IsNullOrEmpty(returnVal))
            {
                // If all kept parts lack a name, the field name is prefixed so the minimal string
                // still parses, for example a bare value becoming name, delimiter, value.
                if (!returnVal.Contains(NAME_VALUE_DELIMITER.ToString()))
                {
                    // it must be that the remaining value is a value for only one field, so denote that
                    returnVal = GetSingleFieldToSerialize() + NAME_VALUE_DELIMITER + returnVal;
                }
            }
            return returnVal;
        }

        private bool ShouldIncludeInMinimalSerialization(string parameterPair, ICollection<string> exclusions)
        {
            string parameterName;
            if (!parameterPair.Contains(NAME_VALUE_DELIMITER.ToString()))
            {
                // Throws when the abbreviated syntax is used but no single field can be
                // identified.
                parameterName = GetSingleFieldToSerialize();
            }else{
                parameterName = parameterPair.Split(NAME_VALUE_DELIMITER)[0];
            }

            // the EngineTenantName is always included
            if (parameterName.ToLowerInvariant().Equals(EngineTenantNameField.ToLowerInvariant()))
            {
                return true;
            }

            // With no exclusions every field is kept.
            if (exclusions.Count == 0) {
                return true;
            }
            return !exclusions.Contains(parameterName.ToLowerInvariant());
        }

        private string GetSingleFieldToSerialize()
        {
            string ret = GetSingleFieldToSerializeIfPossible();
            if (ret == null)
            {
                throw new InvalidOperationException("External configuration was serialized using abbreviated syntax but does not identify a single field that syntax represents.");
            }
            return ret;
        }

        public ITenantSettings Settings
        {
            get
            {
                // The cache key is the full serialized configuration, so changing any field after
                // the first read yields a fresh settings lookup instead of a stale one.
                string key = PersistToString(false);
                // The cache is a plain Dictionary without locking, so concurrent use of one
                // instance is not guarded.
                if (!settingsCache.ContainsKey(key))
                {
                    settingsCache[key] = ConfigurationManager.GetTenantSettings(new TenantConfigurationScope(this));
                }
                return settingsCache[key];
            }
        }

        public DataHelperFactory DataHelperFactory
        {
            get
            {
                // A new factory is built on every access, and the integration is asked for the
                // connection string each time.
                IBaseSettings baseSettings = ConfigurationManager.GetBaseSettings();
                string connectionString = Integration.Implementation.GetConnectionString(this);
                return new DataHelperFactory(baseSettings.DataPersistenceEngine, connectionString,
                                             baseSettings.SchemaPrefix);
            }
        }

        public IDataHelper CreateDataHelper()
        {
            return DataHelperFactory.CreateDataHelper();
        }

        /// <summary>
        /// Returns the name of the tenant with ID 0 if the system database is enabled and configured; otherwise "default".
        /// </summary>
        private static string DetermineDefaultTenantName()
        {
            IBaseSettings baseSettings = ConfigurationManager.GetBaseSettings();
            // The system database is consulted only when it is enabled and its connection string
            // is set.
            if (baseSettings.SystemDatabaseEnabled && SettingValueInfo.GetValueIfNotNull(((IGetSetting)baseSettings).GetSettingById("SystemDatabaseConnectionString")) != null)
            {
                // Any failure reading tenant 0 falls back to "default" so static initialization
                // cannot throw.
                try
                {
                    return SystemDataAccess.Tenants.Get(0).Name;
                }catch (Exception)
                {
                }
            }
            return "default";
        }

    }
}
