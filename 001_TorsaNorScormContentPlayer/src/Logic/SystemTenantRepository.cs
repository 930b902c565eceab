/*
 * Base class for data access that works either on system-wide storage, when no configuration is
 * given, or on one tenant's storage. The constructor picks the data helper factory. TablePrefix,
 * GetQueryHelper and AddTenant each branch on the same configuration to choose the table prefix,
 * the query helper and the tenant id parameter.
 */
using System.Collections.Generic;
using System.Web;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public abstract class SystemTenantRepository
    {
        protected ExternalConfiguration config { get; private set; }

        protected DataHelperFactory dataHelperFactory { get; private set; }

        public SystemTenantRepository(ExternalConfiguration config)
        {
            this.config = config;

            dataHelperFactory = (config == null ?
                                 SystemDataAccess.CreateSystemDataHelperFactory() :
                                 config.DataHelperFactory);
        }

        protected string TablePrefix
        {
            get
            {
                // get table prefix
                return (config != null ? "Tenant" : "System");
            }
        }

        protected SimpleQueryHelper GetQueryHelper(string tableName)
        {
            // A configuration whose engine tenant does not exist also gets the system helper,
            // while TablePrefix still returns 'Tenant' for it.
            if (config == null || !config.EngineTenantExists)
            {
                return SimpleQueryHelper.GetSystemQueryHelper(dataHelperFactory,
                                                              tableName);
            }
            else
            {
                return SimpleQueryHelper.GetTenantQueryHelper(dataHelperFactory,
                                                              tableName,
                                                              config.EngineTenant.Id);
            }
        }

        protected void AddTenant(IList<SPParam> parameters)
        {
            // Only a non-null configuration adds the tenant id; with null the list is left
            // unchanged.
            if (config != null)
            {
                parameters.Add(new EngineSPParam("@engine_tenant_id", config.EngineTenant.Id));
            }
        }

    }
}
