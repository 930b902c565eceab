namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// A scope that captures tenant and learning standard configuration
    /// </summary>
    public class LearningStandardConfigurationScope : TenantConfigurationScope
    {

        /// <summary>
        /// Construct a scope which will return a particular learning standard's configuration settings
        /// for the particular tenant.
        /// </summary>
        /// <param name="standard">learning standard to get settings for</param>
        /// <param name="cfg">tenant to get settings for </param>
        public LearningStandardConfigurationScope(LearningStandardValue standard, bool singleSco, ExternalConfiguration cfg)
            : base(ConfigurationLevel.LearningStandard, SystemLearningStandardConfigurationScope.GetScope(standard,singleSco), cfg)            
        {
            // Base scopes are added with the tenant scope first, then the system-wide scope for
            // the learning standard.
            BaseScopes.Add(new TenantConfigurationScope(cfg));
            BaseScopes.Add(new SystemLearningStandardConfigurationScope(standard, singleSco));
            // Package properties supply further base values for this standard and SCO mode.
            SupplementalBaseStore = new PackagePropertiesKeyValueWrapper(this, new LearningStandard(standard), singleSco);
        }

        /// <summary>
        /// Gets the source of the scope.
        /// </summary>
        public override string Source
        {
            get
            {
                return "LearningStandardForTenant";
            }
        }

        /// <summary>
        /// The learning standard of this scope
        /// </summary>
        public LearningStandard LearningStandard {
            get {
                // Derived from the scope string, so it always matches what was encoded at
                // construction.
                return SystemLearningStandardConfigurationScope.GetStandardFromScopeString(Scope);
            }
        }

        /// <summary>
        /// The isSingleSco of this scope. Package is multi-sco unless overridden by package property.
        /// </summary>
        public bool IsSingleSco {
            get {
                return SystemLearningStandardConfigurationScope.GetSingleScoFromScopeString(Scope);
            }
        }
    }
}
