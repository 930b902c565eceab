/*
 * Resolves tenants when there is no tenancy. A name becomes an id by fetching the configured
 * connection string for that name and reading engine_tenant_id from the first probed engine table
 * that has a row. It falls back to id 0 when there is no connection string, no row or any error.
 * Lookups by id build a tenant directly, and the Get and GetOrCreate variants pass through to the
 * unconditional lookups. Listing returns nothing, while renaming, deactivating and deleting throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy
{
    /// <summary>
    /// For consumers of the engine that don't use tenancy. This implementation will return the correct
    /// tenant for non-tenant-editions or if running in a test environment.
    /// </summary>
    public class NullTenantRepository : ITenantRepository
    {
        // Called recursively in some cases ... flag so we don't
        private static volatile NullableBoolean CurrentlyGettingTenantConnectionString = new NullableBoolean(false);
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(NullTenantRepository));

        public Tenant UnconditionalGet(string tenantName)
        {
            try
            {
                var settings = ConfigurationManager.GetSystemSettings();

                string connectionString;

                // C# locks are re-entrant, so a call back into this method on the same thread
                // passes the lock and is stopped by the flag check, while other threads wait until
                // the flag is cleared.
                lock (CurrentlyGettingTenantConnectionString)
                {
                    if (CurrentlyGettingTenantConnectionString.Value)
                    {
                        // This exception is caught by the handler at the end of the method, so a
                        // re-entrant call logs a warning and returns tenant 0 rather than
                        // propagating.
                        throw new InvalidOperationException(
                            "Attempt to get tenant connection string called back in to " +
                            "NullTenantRepository.UnconditionalGet(). " +
                            "Most likely, the GetConnectionString implementation has not been overridden to one that avoids using " +
                            "TenantConfigurationScope.");
                    }

                    CurrentlyGettingTenantConnectionString.Value = true;

                    try
                    {
                        var config = Integration.Implementation.GetExternalConfigurationObject();
                        config.EngineTenantName = tenantName;
                        connectionString = Integration.Implementation.GetConnectionString(config);
                    }
                    finally
                    {
                        // Cleared in finally so that a failing connection-string lookup cannot
                        // leave every later call rejected.
                        CurrentlyGettingTenantConnectionString.Value = false;
                    }
                }

                if (!string.IsNullOrEmpty(connectionString))
                {
                    var factory =
                        new DataHelperFactory(settings.DataPersistenceEngine, connectionString, settings.SchemaPrefix)
                        {
                            UseTenancyWrapper = false
                        };

                    IDataHelper helper = factory.CreateDataHelper();

                    // Probes each table in turn; the first that yields exactly one row supplies
                    // the id. For example, an empty ScormRegistration and a TinCanObjectStore row
                    // with id 5 give Tenant(5, tenantName).
                    foreach (var testQuery in new[] { "ScormRegistration", "TinCanObjectStore" }) // in order most likely to least...
                    {
                        var rows =
                            helper.ExecuteSQLReturnDbRows("SELECT engine_tenant_id FROM " + testQuery,
                                new ArrayList(), 1, 1);
                        if (rows.Length == 1)
                        {
                            // Found engine tenant.
                            return new Tenant(rows[0].GetInt("engine_tenant_id"), tenantName);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the settings, integration or query calls is only logged; the
                // method still returns a tenant.
                Logger.Warning(string.Format("Error determining tenant ID for {0} : {1}", tenantName, e), e);
            }
            // Reached when the connection string is null or empty, when neither table yields a
            // row, or after a caught exception.
            Logger.Info("Using default tenant id of 0 for tenant: " + tenantName);
            return new Tenant(0, tenantName);
        }

        /// <summary>
        /// Gets the Tenant for the given tenant name.
        /// </summary>
        public Tenant Get(string tenantName)
        {
            return UnconditionalGet(tenantName);
        }

        public Tenant GetOrCreate(string tenantName)
        {
            // Nothing is created: without tenancy this is the same lookup as Get.
            return Get(tenantName);
        }
        
        public ICollection<Tenant> GetAll()
        {
            return new List<Tenant>();
        }

        /// <summary>
        /// Without tenancy a tenant is known by its id only; its name is the id's text.
        /// </summary>
        public Tenant UnconditionalGet(int tenantId)
        {
            // For example, id 42 gives Tenant(42, "42"); the invariant culture keeps the text
            // independent of the current locale.
            return new Tenant(tenantId, tenantId.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public Tenant Get(int tenantId)
        {
            return UnconditionalGet(tenantId);
        }

        public ICollection<Tenant> GetAll(TenantQueryObject queryObject)
        {
            return GetAll();
        }

        public void Rename(int tenantId, string newTenantName)
        {
            throw new NotSupportedException("Tenants cannot be renamed without tenancy.");
        }

        public void Deactivate(int tenantId)
        {
            throw new NotSupportedException("Tenants cannot be deactivated without tenancy.");
        }

        public void Reactivate(int tenantId)
        {
            throw new NotSupportedException("Tenants cannot be reactivated without tenancy.");
        }

        public void Delete(int tenantId)
        {
            throw new NotSupportedException("Tenants cannot be deleted without tenancy.");
        }

        public void DeleteAll()
        {
            throw new NotSupportedException("Tenants cannot be deleted without tenancy.");
        }

        /// <summary>The length of EngineTenant.tenant_name in the engine schema.</summary>
        public int MaxTenantNameLength
        {
            get { return Schema.SchemaInfo.Current.GetTable("EngineTenant").GetColumn("tenant_name").TypeDefinition.Length.Value; }
        }
    }
}
