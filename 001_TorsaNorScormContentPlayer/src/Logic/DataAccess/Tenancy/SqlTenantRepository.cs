/*
 * Keeps tenants as rows of the EngineTenant table and turns each row's id, name and deactivated
 * flag into a Tenant object. Every read goes through QueryTenants, which adds one "column =
 * placeholder" test per parameter, joined with AND; FindTenant then requires that at most one row
 * matches. Names are lowercased before any lookup or write by name, so lookups match on the
 * lowercased form. GetOrCreate looks up the name, then looks again under a process-wide lock
 * before inserting, and CreateTenant retries a failed insert once if the name is still missing.
 * The other public operations each get a data helper from the shared factory for every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy {
    public class SqlTenantRepository : ITenantRepository {
        private static readonly ILogger Logger;

        /// <summary>
        /// Shared source of data helpers and of the schema prefix put in front of every table name
        /// in the SQL below.
        /// </summary>
        private readonly DataHelperFactory _dataHelperFactory;

        /// <summary>
        /// Set once in the static constructor from the schema's declared length of tenant_name and
        /// shared by all instances; every name check below compares against it.
        /// </summary>
        private static int _maxTenantNameLength;

        /// <summary>
        /// Runs once before the type is first used; if the schema lookup throws here, the type
        /// cannot be used at all.
        /// </summary>
        static SqlTenantRepository() {
            Logger = LoggingFacade.GetLogger(typeof(SqlTenantRepository));
            GetOrCreateLock = new object();
            _maxTenantNameLength = DetermineMaxTenantNameLength();
        }

        public SqlTenantRepository(DataHelperFactory dataHelperFactory) {
            _dataHelperFactory = dataHelperFactory;
            // Set before any helper is created, because every data helper this class uses comes
            // from this factory.
            _dataHelperFactory.UseTenancyWrapper = false;
        }

        public int MaxTenantNameLength {
            get { return _maxTenantNameLength; }
        }

        /// <summary>
        /// Reads the length from the schema's column definition through .Value, so the tenant_name
        /// type definition must carry a length.
        /// </summary>
        private static int DetermineMaxTenantNameLength() {
            var tenantNameType = SchemaInfo
                .Current
                .GetTable("EngineTenant")
                .GetColumn("tenant_name")
                .TypeDefinition;

            return tenantNameType.Length.Value;
        }

        /// <summary>
        /// Expects a row with all three columns that QueryTenants selects; deactivated is read as a
        /// boolean into IsDeactivated.
        /// </summary>
        private Tenant BuildTenantFromDbRow(DbRow row) {
            var tenantId = row.GetInt("engine_tenant_id");
            var tenantName = row.GetString("tenant_name");

            var tenant = new Tenant(tenantId, tenantName) {
                IsDeactivated = row.GetBoolean("deactivated")
            };

            return tenant;
        }

        /// <summary>
        /// With an empty list there is no WHERE clause and every tenant row comes back. Each
        /// parameter adds a test with its base name as the column and its prefixed name as the
        /// placeholder. For example, two parameters a and b give "WHERE a = &lt;a placeholder&gt;
        /// AND b = &lt;b placeholder&gt;".
        /// </summary>
        private DbRow[] QueryTenants(ArrayList spParams, IDataHelper dataHelper) {
            string sql = $@"
                SELECT
                    engine_tenant_id,
                    tenant_name,
                    deactivated
                FROM
                    {_dataHelperFactory.SchemaPrefix}EngineTenant
            ";

            if(spParams.Count > 0) {
                var sb = new StringBuilder(sql);
                sb.AppendLine("    WHERE");

                for(var i = 0; i < spParams.Count; i++) {
                    var param = (SPParam) spParams[i];

                    sb.Append("                    ");
                    sb.Append(param.ParamBaseName);
                    sb.Append(" = ");
                    sb.Append(param.ParamPrefixedName);

                    // AND goes only between tests, so the last test is not followed by a dangling
                    // AND.
                    if(i < spParams.Count - 1) {
                        sb.AppendLine(" AND");
                    }
                }

                sql = sb.ToString();
            }

            return dataHelper.ExecuteSQLReturnDbRows(sql, spParams);
        }

        private Tenant FindTenant(ArrayList spParams) {
            return FindTenant(spParams, _dataHelperFactory.CreateDataHelper());
        }

        /// <summary>
        /// An empty list would select the whole table, so it is rejected. No match gives null, and
        /// more than one match throws instead of picking one row.
        /// </summary>
        private Tenant FindTenant(ArrayList spParams, IDataHelper dataHelper) {
            if(spParams.Count == 0) {
                throw new ArgumentException("must specify SPParams");
            }

            var tenantRows = QueryTenants(spParams, dataHelper);

            if(tenantRows.Length == 0) {
                return null;
            }

            if(tenantRows.Length > 1) {
                throw new DataHelpException("Query returned too many rows");
            }

            return BuildTenantFromDbRow(tenantRows[0]);
        }

        /// <summary>
        /// Returns the tenant whether or not it is deactivated, or null if no row has that id. Only
        /// negative ids are rejected, so zero passes the check.
        /// </summary>
        public Tenant UnconditionalGet(int tenantId) {
            if(tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }

            Logger.DebugFormat("Searching for Tenant with id '{0}'", tenantId);

            var spParams = new ArrayList {
                new EngineSPParam("engine_tenant_id", tenantId)
            };

            var tenant = FindTenant(spParams);

            if(tenant == null) {
                Logger.DebugFormat("No Tenant with id '{0}' found", tenantId);
            } else {
                Logger.DebugFormat("Found tenant with id {0}, name '{1}'", tenant.Id, tenant.Name);
            }

            return tenant;
        }

        /// <summary>
        /// A name exactly MaxTenantNameLength long is accepted: if the column length were 50, a
        /// 50-character name would pass and a 51-character one would throw. The length check runs
        /// on the name before lowercasing.
        /// </summary>
        public Tenant UnconditionalGet(string tenantName) {
            if(string.IsNullOrEmpty(tenantName) || tenantName.Length > MaxTenantNameLength) {
                throw new ArgumentException(
                    "tenantName must be non-null, non-empty, and under " + MaxTenantNameLength + " characters",
                    "tenantName"
                );
            }

            // Lowercasing with the invariant culture makes "Acme" and "ACME" look up the same row.
            tenantName = tenantName.ToLowerInvariant();

            Logger.DebugFormat("Searching for Tenant with name '{0}'", tenantName);

            var spParams = new ArrayList {
                new EngineSPParam("tenant_name", tenantName)
            };

            var tenant = FindTenant(spParams);

            if(tenant == null) {
                Logger.DebugFormat("No Tenant with name '{0}' found", tenantName);
            } else {
                Logger.DebugFormat("Found tenant with id {0}, name '{1}'", tenant.Id, tenant.Name);
            }

            return tenant;
        }

        /// <summary>
        /// Same lookup as UnconditionalGet, but a deactivated tenant is reported as null, just like
        /// a missing one.
        /// </summary>
        public Tenant Get(int tenantId) {
            var maybeTenant = UnconditionalGet(tenantId);
            return (maybeTenant == null || maybeTenant.IsDeactivated) ? null : maybeTenant;
        }

        public Tenant Get(string tenantName) {
            var maybeTenant = UnconditionalGet(tenantName);
            return (maybeTenant == null || maybeTenant.IsDeactivated) ? null : maybeTenant;
        }

        /// <summary>
        /// Static, so it orders creation across all instances in this process only; concurrent
        /// inserts from other processes are handled by the retry in CreateTenant.
        /// </summary>
        private static readonly object GetOrCreateLock;

        /// <summary>
        /// An existing but deactivated tenant makes ValidateBaseTenant throw, and no new tenant is
        /// created in its place. The first lookup runs without the lock, so a name that already
        /// exists does not contend for it.
        /// </summary>
        public Tenant GetOrCreate(string tenantName) {
            if(string.IsNullOrEmpty(tenantName) || tenantName.Length > MaxTenantNameLength) {
                throw new ArgumentException(
                    "tenantName must be non-null, non-empty, and under " + MaxTenantNameLength + " characters",
                    "tenantName"
                );
            }

            tenantName = tenantName.ToLowerInvariant();

            Logger.DebugFormat("Getting tenant with name '{0}'; creating if necessary", tenantName);
            var maybeTenant = UnconditionalGet(tenantName);

            if(maybeTenant != null) {
                ValidateBaseTenant(maybeTenant);
                return maybeTenant;
            }

            lock (GetOrCreateLock) {
                // Checked again inside the lock, because another thread may have created the
                // tenant while this one waited.
                maybeTenant = UnconditionalGet(tenantName);
                if(maybeTenant != null) {
                    ValidateBaseTenant(maybeTenant);
                    return maybeTenant;
                }

                Logger.DebugFormat(
                    "Could not find tenant with name '{0}', creating one now...",
                    tenantName
                );

                maybeTenant = CreateTenant(tenantName);
                ValidateBaseTenant(maybeTenant);

                return maybeTenant;
            }
        }

        private Tenant CreateTenant(string tenantName) {
            return CreateTenant(tenantName, _dataHelperFactory.CreateDataHelper());
        }

        /// <summary>
        /// The new id is computed inside the INSERT as the largest existing id plus one, or 0 when
        /// the table is empty. With ids 0, 1 and 4 present, the new tenant gets 5; with no rows,
        /// COALESCE turns the NULL maximum into 0.
        /// </summary>
        private Tenant CreateTenant(string tenantName, IDataHelper dataHelper) {
            var sql = $@"
                INSERT INTO {_dataHelperFactory.SchemaPrefix}EngineTenant (
                    tenant_name,
                    engine_tenant_id,
                    deactivated,
                    update_by
                )
                SELECT
                    tmp.tenant_name,
                    tmp.engine_tenant_id,
                    tmp.deactivated,
                    tmp.update_by
                FROM (
                    SELECT
                        @tenant_name as tenant_name,
                        (SELECT COALESCE(MAX(engine_tenant_id) + 1, 0) FROM {_dataHelperFactory.SchemaPrefix}EngineTenant) as engine_tenant_id,
                        @deactivated as deactivated,
                        @update_by as update_by
                        {dataHelper.GetFromDualText()}
                    ) tmp
            ";

            // The insert parameters carry "@" names that match the placeholders in the SQL above.
            // queryParams uses the bare column name because QueryTenants builds its WHERE clause
            // from it.
            var spParams = new ArrayList {
                new EngineSPParam("@tenant_name", tenantName),
                new EngineSPParam("@deactivated", false),
                new EngineSPParam("@update_by", "SqlTenantRepository.GetOrCreateBaseTenant")
            };

            var queryParams = new ArrayList {
                new EngineSPParam("tenant_name", tenantName)
            };

            // Any failure of the insert lands in the catch. If the name is already present
            // afterwards, the method goes on to read that row instead of inserting.
            try {
                dataHelper.ExecuteSQLNonQuery(sql, spParams);
            } catch {
                // This can happen in races where two processes hit insert at the same time.
                // This catch does the optimistic thing of retrying once

                if(FindTenant(queryParams, dataHelper) == null) {
                    //This thread gets to do the insert again, but after a random sleep.
                    System.Threading.Thread.Sleep((int)(new Random().NextDouble() * 1000));
                    // This second attempt runs after a pause of 0 to 999 ms, and a failure here is
                    // not caught, so it reaches the caller.
                    dataHelper.ExecuteSQLNonQuery(sql, spParams);
                }
            }

            // Reads the row back, so the returned Tenant carries the id the database actually
            // assigned.
            var maybeNewTenant = FindTenant(queryParams, dataHelper);
            if(maybeNewTenant == null) {
                throw new Exception(
                    $"Could not find tenant with name '{tenantName}' after creating it."
                );
            }

            return maybeNewTenant;
        }

        /// <summary>
        /// Used by GetOrCreate on both found and newly created tenants. A null tenant and a
        /// deactivated one throw different messages.
        /// </summary>
        private void ValidateBaseTenant(Tenant originalTenant) {
            if(originalTenant == null) {
                throw new InvalidOperationException("Cannot use non-existent tenant");
            }

            if(originalTenant.IsDeactivated) {
                throw new InvalidOperationException("Cannot use deactivated tenant");
            }
        }

        /// <summary>
        /// The order of checks is: the tenant must exist, an unchanged name returns early, and no
        /// other tenant may hold the new name. Only after that does the UPDATE run.
        /// </summary>
        public void Rename(int tenantId, string newTenantName) {
            if(tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }

            if(string.IsNullOrEmpty(newTenantName) || newTenantName.Length > MaxTenantNameLength) {
                throw new ArgumentException(
                    "newTenantName must be non-null, non-empty, and under " + MaxTenantNameLength + " characters",
                    "newTenantName"
                );
            }

            newTenantName = newTenantName.ToLowerInvariant();

            Logger.DebugFormat("Renaming tenant {0} to '{1}'", tenantId, newTenantName);

            var maybeTenantToRename = UnconditionalGet(tenantId);

            if(maybeTenantToRename == null) {
                throw new InvalidOperationException("Cannot rename non-existent tenant " + tenantId);
            }

            // Compared after lowercasing the new name, so renaming "acme" to "ACME" hits this
            // early return.
            if(maybeTenantToRename.Name.Equals(newTenantName)) {
                // Trivial "noop" case
                return;
            }

            // UnconditionalGet is used so that a deactivated tenant also blocks reuse of its name.
            var existingTenantWithNameToClaim = UnconditionalGet(newTenantName);
            if(existingTenantWithNameToClaim != null) {
                var deactivatedOrActivated = existingTenantWithNameToClaim.IsDeactivated
                    ? "a deactivated"
                    : "an activated";

                throw new InvalidOperationException(
                    "Cannot create tenant with name '" +
                        newTenantName +
                        "'; " +
                        deactivatedOrActivated +
                        " tenant with that name already exists"
                    );
            }

            var sql = $@"
                UPDATE
                    {_dataHelperFactory.SchemaPrefix}EngineTenant
                SET
                    tenant_name = @tenant_name,
                    update_dt = @update_dt,
                    update_by = @update_by
                WHERE
                    engine_tenant_id = @engine_tenant_id
            ";

            // update_dt is the server process's local time from DateTime.Now.
            var spParams = new ArrayList {
                new EngineSPParam("@tenant_name", newTenantName),
                new EngineSPParam("@update_dt", DateTime.Now),
                new EngineSPParam("@update_by", "SqlTenantRepository.Rename"),
                new EngineSPParam("@engine_tenant_id", tenantId)
            };

            var dataHelper = _dataHelperFactory.CreateDataHelper();

            dataHelper.ExecuteSQLNonQuery(sql, spParams);
        }

        /// <summary>
        /// Only existence is checked, not the current flag, so deactivating a tenant that is
        /// already deactivated just rewrites the flag and update fields.
        /// </summary>
        public void Deactivate(int tenantId) {
            if(tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }

            Logger.DebugFormat("Deactivating tenant {0}", tenantId);

            var maybeTenantToDeactivate = UnconditionalGet(tenantId);

            if(maybeTenantToDeactivate == null) {
                throw new InvalidOperationException("Cannot deactivate non-existent tenant " + tenantId);
            }

            var sql = $@"
                UPDATE
                    {_dataHelperFactory.SchemaPrefix}EngineTenant
                SET
                    deactivated = @deactivated,
                    update_dt = @update_dt,
                    update_by = @update_by
                WHERE
                    engine_tenant_id = @engine_tenant_id
            ";

            var spParams = new ArrayList {
                new EngineSPParam("@deactivated", true),
                new EngineSPParam("@update_dt", DateTime.Now),
                new EngineSPParam("@update_by", "SqlTenantRepository.Deactivate"),
                new EngineSPParam("@engine_tenant_id", tenantId)
            };

            var dataHelper = _dataHelperFactory.CreateDataHelper();

            dataHelper.ExecuteSQLNonQuery(sql, spParams);
        }

        /// <summary>
        /// Like Deactivate, it checks existence but not the current state, and sets the flag back
        /// to false.
        /// </summary>
        public void Reactivate(int tenantId) {
            if(tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }

            Logger.DebugFormat("Reactivating tenant {0}", tenantId);

            var maybeTenantToReactivate = UnconditionalGet(tenantId);

            if(maybeTenantToReactivate == null) {
                throw new InvalidOperationException("Cannot reactivate non-existent tenant " + tenantId);
            }

            var sql = $@"
                UPDATE
                    {_dataHelperFactory.SchemaPrefix}EngineTenant
                SET
                    deactivated = @deactivated,
                    update_dt = @update_dt,
                    update_by = @update_by
                WHERE
                    engine_tenant_id = @engine_tenant_id
            ";

            var spParams = new ArrayList {
                new EngineSPParam("@deactivated", false),
                new EngineSPParam("@update_dt", DateTime.Now),
                new EngineSPParam("@update_by", "SqlTenantRepository.Reactivate"),
                new EngineSPParam("@engine_tenant_id", tenantId)
            };

            var dataHelper = _dataHelperFactory.CreateDataHelper();

            dataHelper.ExecuteSQLNonQuery(sql, spParams);
        }

        /// <summary>
        /// The lookup is unconditional, so deactivated tenants can be deleted as well; a missing id
        /// throws instead of silently deleting nothing.
        /// </summary>
        public void Delete(int tenantId) {
            if(tenantId < 0) {
                throw new ArgumentOutOfRangeException("tenantId", "tenantId must be a positive integer");
            }

            Logger.DebugFormat("Deleting tenant {0}", tenantId);

            var maybeTenantToDelete = UnconditionalGet(tenantId);
            if(maybeTenantToDelete == null) {
                throw new InvalidOperationException("Cannot delete non-existent tenant " + tenantId);
            }

            var dataHelper = _dataHelperFactory.CreateDataHelper();

            var spParams = new ArrayList {
                new EngineSPParam("@engine_tenant_id", tenantId)
            };

            var sql = $@"
                    DELETE FROM
                        {_dataHelperFactory.SchemaPrefix}EngineTenant
                    WHERE
                        engine_tenant_id = @engine_tenant_id
                ";

            dataHelper.ExecuteSQLNonQuery(sql, spParams);
        }

        /// <summary>
        /// Deletes every tenant row with no condition and no existence check; the empty parameter
        /// list matches the parameter-free SQL.
        /// </summary>
        public void DeleteAll() {
            var sql = $@"
                DELETE FROM
                    {_dataHelperFactory.SchemaPrefix}EngineTenant
            ";

            var dataHelper = _dataHelperFactory.CreateDataHelper();

            dataHelper.ExecuteSQLNonQuery(sql, new ArrayList());
        }

        public ICollection<Tenant> GetAll() {
            return GetAll(new TenantQueryObject());
        }

        /// <summary>
        /// When IncludeDeactivated is false, a deactivated = false test is added. Otherwise the
        /// parameter list stays empty and QueryTenants returns every row.
        /// </summary>
        public ICollection<Tenant> GetAll(TenantQueryObject queryObject) {

            var spParams = new ArrayList();

            if(!queryObject.IncludeDeactivated) {
                spParams.Add(new EngineSPParam("@deactivated", false));
            }

            var dataHelper = _dataHelperFactory.CreateDataHelper();
            var results = QueryTenants(spParams, dataHelper);
            var tenants = new List<Tenant>(results.Length);

            foreach(var dbRow in QueryTenants(spParams, dataHelper)) {
                tenants.Add(BuildTenantFromDbRow(dbRow));
            }

            return tenants;
        }

    }
}
