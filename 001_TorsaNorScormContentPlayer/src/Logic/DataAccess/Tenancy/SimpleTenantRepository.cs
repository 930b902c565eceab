/*
 * Holds tenants in memory, indexed both by id and by lower-cased name, with both maps pointing at
 * the same Tenant instances. Lookups and listings hand out copies, so callers cannot change stored
 * state. Only Rename, Deactivate, Reactivate and the delete methods alter it. Every path that
 * takes a name lower-cases it, which makes name lookups case-insensitive.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy {
    public class SimpleTenantRepository : ITenantRepository {
        private readonly IDictionary<int, Tenant> _tenantIds = new Dictionary<int, Tenant>();
        private readonly IDictionary<string, Tenant> _tenantNames = new Dictionary<string, Tenant>();
        /// <summary>
        /// Next id to hand out. It starts at 0 and only grows, so ids from deleted tenants are not
        /// given out again, and DeleteAll does not reset it.
        /// </summary>
        private int _unassignedId;

        /// <summary>
        /// Hides deactivated tenants: this returns null for them, but UnconditionalGet still finds
        /// them.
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

        public Tenant UnconditionalGet(int tenantId) {
            // Only negative ids are rejected; 0 passes and is the first id GetOrCreate assigns.
            if (tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }
            if (_tenantIds.ContainsKey(tenantId)) {
                return new Tenant(_tenantIds[tenantId]);
            }
            return null;
        }

        public Tenant UnconditionalGet(string tenantName) {
            if (String.IsNullOrEmpty(tenantName)) {
                throw new ArgumentException("tenantName must be non-null, non-empty", "tenantName");
            }
            // Names are stored lower-cased, so the key is normalised before lookup; "Acme" and
            // "ACME" both find "acme".
            tenantName = tenantName.ToLowerInvariant();
            if (_tenantNames.ContainsKey(tenantName)) {
                return new Tenant(_tenantNames[tenantName]);
            }
            return null;
        }

        public Tenant GetOrCreate(string tenantName) {
            if (String.IsNullOrEmpty(tenantName)) {
                throw new ArgumentException("tenantName must be non-null, non-empty", "tenantName");
            }
            tenantName = tenantName.ToLowerInvariant();
            Tenant tenant = UnconditionalGet(tenantName);
            if (tenant != null) {
                // A deactivated tenant with this name blocks creation, so no second tenant is made
                // and the name key stays unique.
                if (tenant.IsDeactivated) {
                    throw new InvalidOperationException(
                        "Cannot get or create base tenant; tenant already exists but is deactivated.");
                }
                return new Tenant(tenant);
            }
            // Example: on an empty store, GetOrCreate("Acme") stores tenant 0 named "acme" under
            // both keys. A later GetOrCreate("ACME") returns a copy of that same tenant.
            tenant = new Tenant(_unassignedId++, tenantName);
            _tenantIds.Add(tenant.Id, tenant);
            _tenantNames.Add(tenant.Name, tenant);
            return new Tenant(tenant);
        }

        public void Rename(int tenantId, string newTenantName) {
            if (tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }
            if (String.IsNullOrEmpty(newTenantName)) {
                throw new ArgumentException("newTenantName must be non-null, non-empty", "newTenantName");
            }
            newTenantName = newTenantName.ToLowerInvariant();
            if (!_tenantIds.ContainsKey(tenantId)) {
                throw new InvalidOperationException("Cannot rename non-existent tenant");
            }
            // This is the stored instance, not a copy, so setting its Name also changes what the
            // id map holds.
            Tenant entity = _tenantIds[tenantId];
            // The comparison runs after lower-casing, so renaming to a different case of the
            // current name does nothing.
            if (entity.Name.Equals(newTenantName)) {
                return;
            }
            if (UnconditionalGet(newTenantName) != null) {
                throw new InvalidOperationException("tenant with name '" + newTenantName + "' already exists");
            }
            // The old key is removed before Name changes because the name map is keyed by Name;
            // removing it afterwards would miss the old entry.
            _tenantNames.Remove(entity.Name);
            entity.Name = newTenantName;
            _tenantNames.Add(entity.Name, entity);
        }

        public void Deactivate(int tenantId) {
            if (tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }
            if (!_tenantIds.ContainsKey(tenantId)) {
                throw new InvalidOperationException("Tenant with id " + tenantId + " doesn't exist");
            }
            // Both maps share this instance, so name lookups see the flag too.
            _tenantIds[tenantId].IsDeactivated = true;
        }

        public void Reactivate(int tenantId) {
            if (tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }
            if (!_tenantIds.ContainsKey(tenantId)) {
                throw new InvalidOperationException("Tenant with id " + tenantId + " doesn't exist");
            }
            _tenantIds[tenantId].IsDeactivated = false;
        }

        public void Delete(int tenantId) {
            if (tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }
            if (!_tenantIds.ContainsKey(tenantId)) {
                throw new InvalidOperationException("Tenant with id " + tenantId + " doesn't exist");
            }
            Tenant entity = _tenantIds[tenantId];
            // Both entries must go, or the name would still resolve to a tenant that its id no
            // longer finds.
            _tenantIds.Remove(entity.Id);
            _tenantNames.Remove(entity.Name);
        }

        public void DeleteAll() {
            _tenantNames.Clear();
            _tenantIds.Clear();
        }

        public ICollection<Tenant> GetAll() {
            return GetAll(new TenantQueryObject());
        }

        public ICollection<Tenant> GetAll(TenantQueryObject queryObject) {
            if (queryObject == null) {
                throw new ArgumentNullException("queryObject");
            }

            // Each tenant is copied, and deactivated ones are kept only when IncludeDeactivated is
            // set.
            ICollection<Tenant> ret = new List<Tenant>();
            foreach (Tenant tenant in _tenantIds.Values) {
                if (queryObject.IncludeDeactivated || !tenant.IsDeactivated) {
                    ret.Add(new Tenant((tenant)));
                }
            }
            return ret;
        }

        public int MaxTenantNameLength {
            get {
                // The value comes from the schema metadata for the tenant_name column of the
                // EngineTenant table, not from anything this class stores.
                return SchemaInfo.Current.GetTable("EngineTenant").GetColumn("tenant_name").
                    TypeDefinition.Length.Value;
            }
        }
    }
}
