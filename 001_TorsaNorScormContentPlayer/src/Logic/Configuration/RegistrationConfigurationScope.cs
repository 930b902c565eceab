/*
 * Builds the registration-level configuration scope. It registers a registration-id replacement
 * token and chains the package scope of the registration's course as a base scope, also exposed
 * through PackageScope.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class RegistrationConfigurationScope : TenantConfigurationScope, IHasPackageScope
    {
        public const string RegistrationIdToken = "${RegistrationId}";

		public override string Source
		{
			get
			{
                return "Registration";
			}
		}

        public RegistrationConfigurationScope(ExternalRegistrationId reg, ExternalConfiguration cfg) : base(ConfigurationLevel.Registration, Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(reg, cfg), cfg)
        {
            // An instanceless copy is used, so the token expands the same for every instance of
            // the registration.
            AddReplacement(RegistrationIdToken, reg.CreateInstancelessCopy().PersistToString(false));
            AddPackageScope(cfg, reg);
        }

        private PackageConfigurationScope _packageScope;

        /// <summary>
        /// Resolves the course's external package id from the registration and builds its
        /// PackageConfigurationScope. Until the constructor runs this, PackageScope is null.
        /// </summary>
        private void AddPackageScope(ExternalConfiguration cfg, ExternalRegistrationId reg)
        {
            _packageScope = new PackageConfigurationScope(Integration.Implementation.GetExternalPackageIdFromExternalRegId( reg, cfg, true ), cfg);
            BaseScopes.Add(_packageScope);
        }

        public PackageConfigurationScope PackageScope { get {return _packageScope;} }
    }
}
