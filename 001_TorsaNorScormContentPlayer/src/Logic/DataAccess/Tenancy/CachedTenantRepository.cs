using System;
using System.Collections.Generic;
using System.Threading;
using TorsaNor.ScormContentPlayer.Logic.Caching;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy {
    /// <summary>
    /// Wraps an <see cref="ITenantRepository"/> and caches the result.
    /// </summary>
    public class CachedTenantRepository : ITenantRepository {
        private readonly ITenantRepository _wrapped;
        private readonly DictionaryCache<int, Tenant> _tenantIds;
        private readonly DictionaryCache<string, Tenant> _tenantNames;
        private readonly Object _lock = new Object();

        /// <summary>
        /// Creates a new instance of the TenantRepository
        /// </summary>
        /// <param name="wrapped">Repository to wrap and cache API calls</param>
        /// <param name="cacheAgeMs">lifetime of cached values.  Calls against this object
        /// within that time frame will return cached results.</param>
        public CachedTenantRepository(ITenantRepository wrapped, int cacheAgeMs) {
            this._wrapped = wrapped;
            this._tenantIds = new DictionaryCache<int, Tenant>(cacheAgeMs);
            this._tenantNames = new DictionaryCache<string, Tenant>(cacheAgeMs);
        }

        /// <summary>
        /// How long cached values will be, in milliseconds
        /// </summary>
        public int MaxCacheAgeMilliseconds {
            // The id cache and name cache share one lifetime, so either one's setting speaks for
            // both.
            get { return _tenantIds.MaxCacheAgeMilliseconds; }
        }

        public bool CacheNeverExpires {
            get { return _tenantIds.CacheNeverExpires; }
        }

        /// <summary>
        /// Deactivated tenants are hidden here; use UnconditionalGet to see them.
        /// </summary>
        public Tenant Get(int tenantId) {
            Tenant tenant = UnconditionalGet(tenantId);
            if (tenant != null && !tenant.IsDeactivated) {
                return tenant;
            }
            return null;
        }

        public Tenant Get(string tenantName) {
            Tenant tenant = UnconditionalGet(tenantName);
            if (tenant != null && !tenant.IsDeactivated) {
                return tenant;
            }
            return null;
        }

        private void UpdateCachesFromTenant(Tenant tenant) {
            // Both caches are updated under one lock so an id and its name point at the same
            // tenant.
            lock (this._lock) {
                this._tenantIds[tenant.Id] = tenant;
                this._tenantNames[tenant.Name] = tenant;
            }
        }

        public Tenant UnconditionalGet(int tenantId) {
            Tenant tenant = _tenantIds[tenantId];
            if (tenant != null) {
                return new Tenant(tenant);
            }
            tenant = _wrapped.UnconditionalGet(tenantId);
            // Misses are not cached, so a tenant created later is found on the next call.
            if (tenant == null) {
                //Though don't cache null values as those are cheap to figure out and we don't want them
                // reap the cache benefit we allow for caching tenants
                return null;
            }
            UpdateCachesFromTenant(tenant);
            return new Tenant(tenant);
        }

        public Tenant UnconditionalGet(string tenantName) {
            if (String.IsNullOrEmpty(tenantName)) {
                throw new ArgumentException("tenantName must be non-null, non-empty", "tenantName");
            }
            // Name lookups hit the cache only on the exact key; case follows whatever comparer the
            // name cache uses.
            Tenant tenant = _tenantNames[tenantName];
            if (tenant != null) {
                return new Tenant(tenant);
            }
            tenant = _wrapped.UnconditionalGet(tenantName);
            if (tenant == null) {
                //Though don't cache null values as those are cheap to figure out and we don't want them
                // reap the cache benefit we allow for caching tenants
                return null;
            }
            UpdateCachesFromTenant(tenant);
            return new Tenant(tenant);
        }
        
        public Tenant GetOrCreate(string tenantName) {
            Tenant tenant = Get(tenantName);
            if (tenant != null) {
                return tenant;
            }
            // A deactivated tenant is not found by Get and falls through to the wrapped
            // repository.
            tenant = _wrapped.GetOrCreate(tenantName);
            UpdateCachesFromTenant(tenant);
            return new Tenant(tenant);
        }

        /// <summary>
        /// Sleeps ensure all in memory caches have been flushed.
        /// Should be called by any update API call.
        /// </summary>
        private void WaitForOutdatedCachesToExpire() {
            // Entries are not evicted on writes; waiting one lifetime plus 30 ms lets stale
            // entries expire. With a 5000 ms lifetime, each update blocks for 5030 ms.
            Thread.Sleep(MaxCacheAgeMilliseconds + 30);
        }

        public void Rename(int tenantId, string newTenantName) {
            _wrapped.Rename(tenantId, newTenantName);
            WaitForOutdatedCachesToExpire();
        }

        public void Deactivate(int tenantId) {
            _wrapped.Deactivate(tenantId);
            WaitForOutdatedCachesToExpire();
        }

        public void Reactivate(int tenantId) {
            _wrapped.Reactivate(tenantId);
            WaitForOutdatedCachesToExpire();
        }

        public void Delete(int tenantId) {
            _wrapped.Delete(tenantId);
            WaitForOutdatedCachesToExpire();
        }

        public void DeleteAll() {
            _wrapped.DeleteAll();
            WaitForOutdatedCachesToExpire();
        }

        /// <summary>
        /// Listing calls always go to the wrapped repository and are not cached.
        /// </summary>
        public ICollection<Tenant> GetAll() {
            return _wrapped.GetAll();
        }

        public ICollection<Tenant> GetAll(TenantQueryObject queryObject) {
            return _wrapped.GetAll(queryObject);
        }

        public void ClearCaches() {
            lock (this._lock) {
                _tenantIds.Clear();
                _tenantNames.Clear();
            }
        }

        public int MaxTenantNameLength {
            get { return _wrapped.MaxTenantNameLength; }
        }
    }
}
