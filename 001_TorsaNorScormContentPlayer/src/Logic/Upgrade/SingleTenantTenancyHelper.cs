using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {

    /// <summary>
    /// Tenancy helper for upgrading a single tenant. Every lookup resolves to the one named tenant,
    /// and no app id is ever treated as skipped.
    /// </summary>
    public class SingleTenantTenancyHelper : ITenancyHelper {
        private readonly ITenantRepository _tenants;
        private readonly string _tenantName;

        public SingleTenantTenancyHelper( string tenantName, DataHelperFactory dhf ) {
            _tenantName = tenantName;
            // The repository is wrapped in a cache, and the tenant is fetched, or created if
            // missing, on each access of the default tenant.
            _tenants = new CachedTenantRepository( new SqlTenantRepository( dhf ), 0 );
        }

        public int DefaultTenantId {
            get {
                return _tenants.GetOrCreate( _tenantName ).Id;
            }
        }
        public string DefaultTenantName {
            get {
                return _tenants.GetOrCreate( _tenantName ).Name;
            }
        }

        /// <summary>
        /// Previously, a tenant could map to an empty app id. As a result, when forming a row of a tenanted table, it was possible to determine that a table referred to a non-existent app.
        /// Now that isn't possible. While we may migrate all tables in the tenant database to a central database, that is not guaranteed to be the case; as a result, when we find a row for a non-existent
        /// tenant, we need to register that table so we can test for it later.
        /// </summary>
        public void RegisterSkippedAppId( string tenantName ) {
            // do nothing
        }

        /// <summary>
        /// With one tenant, no surrogate key or app id can point at a missing tenant, so there is
        /// nothing to record here.
        /// </summary>
        public void RegisterSkippedAppIdSurrogateKey( string surrogateAppIdKey ) {
            // do nothing
        }

        public void RegisterAppIdSurrogateKey( string surrogateAppIdKey, string appId ) {
            // do nothing
        }

        public bool IsAppIdSkipped( string appId ) {
            return false;
        }

        public bool IsSurrogateAppIdKeySkipped( string surrogateAppIdKey ) {
            return false;
        }

        /// <summary>
        /// Every lookup ignores its argument, because all rows belong to the single tenant.
        /// </summary>
        public int GetTenantIdFromTenantName( string tenantName ) {
            return DefaultTenantId;
        }

        public int GetTenantIdFrom2014SurrogateKey( string surrogateAppIdKey ) {
            return DefaultTenantId;
        }

        public int GetTenantIdFromScormPackageId( string scormPackageId ) {
            return DefaultTenantId;
        }

        public int GetTenantIdFromScormRegistrationId( string scormRegistrationId ) {
            return DefaultTenantId;
        }

        public int GetTenantIdFromScormActivityId( string scormActivityId ) {
            return DefaultTenantId;
        }

        public int GetTenantIdFromScormObjectId( string scormObjectId ) {
            return DefaultTenantId;
        }

        public int GetTenantIdFromGlobalObjectiveScope( string globalObjectiveScope ) {
            return DefaultTenantId;
        }
        public ITenantRepository TenantRepository {
            get {
                return _tenants;
            }
        }

    }
}
