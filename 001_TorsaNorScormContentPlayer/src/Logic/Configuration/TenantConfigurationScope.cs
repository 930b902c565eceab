
namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// The overall configuration scope identifying a particular
    /// tenant in the system.
    /// </summary>
    public class TenantConfigurationScope : ConfigurationScope
    {
        /// <summary>
        /// The tenant name token allowing substitution in configuration settings
        /// </summary>
        public const string TenantNameToken = "${TenantName}";

        /// <summary>
        /// The tenant id token allowing substitution in configuration settings
        /// </summary>
        public const string TenantIdToken = "${TenantId}";



        /// <summary>
        /// Gets the source of the scope.
        /// </summary>
        public override string Source
        {
            get
            {
                return "Tenant";
            }
        }

        /// <summary>
        /// External configuration capturing at least the id and name of a tenant
        /// </summary>
        public ExternalConfiguration ExternalConfig { get; private set; }

        /// <summary>
        /// The integer ID of the tenant as it is stored in the tenant table of the system
        /// </summary>
        public int TenantId
        {
            get
            {
                ExternalConfiguration cfg = this.ExternalConfig;
                return cfg.EngineTenant.Id;
            }
        }

        /// <summary>
        /// Create the tenant scope given an external configuration
        /// </summary>
        /// <param name="externalConfig"></param>
        protected TenantConfigurationScope(ConfigurationLevel level, string scope, ExternalConfiguration externalConfig)
            : base(level, scope)
        {
            if ( externalConfig == null ) {
                throw new System.ArgumentNullException("externalConfig");
            }
            ExternalConfig = externalConfig;
            // The scope key is extended with the tenant's invariant name and id, so different
            // tenants never share a key.
            ScopeKey = ScopeKey + " : " +
                       ExternalConfig.InvariantEngineTenantName + " : " +
                       ExternalConfig.EngineTenant.Id;
            // Substitution tokens in setting values, e.g. "${TenantId}" becomes "42" for tenant id
            // 42.
            AddReplacement(TenantNameToken, externalConfig.EngineTenantName);
            AddReplacement(TenantIdToken, externalConfig.EngineTenant.Id.ToString());

            var baseSettings = ConfigurationManager.GetBaseSettings();
            // The base setting is read once, at construction. Later changes do not affect existing
            // scope instances.
            if ( baseSettings.TenantSettingSyntaxEnabled ) {
                SupplementalStore = new TenantKeyValueStore(externalConfig);
            }
        }

        /// <summary>
        /// Obtain a tenant scope from an external configuration
        /// </summary>
        /// <param name="cfg">external configuration to base this on</param>
        public TenantConfigurationScope(ExternalConfiguration cfg)
            : this(ConfigurationLevel.Tenant, null, cfg) 
        {
        }

        /// <overrides>Object</overrides>
        public override string ToString()
        {
            return base.ToString() + "--(TenantId: " + TenantId + ")";
        }
    }
}
