/*
 * Counts distinct users for one engine tenant within a time window. It runs COUNT(DISTINCT ...)
 * queries through that tenant's IDataHelper, passing the tenant id and both bounds as parameters.
 * Both bounds are inclusive against update_dt. GetDetailedCount runs four of these counts.
 * GetFullReport builds a counter for every configuration from ExternalConfiguration.CreateAll,
 * adds a row per tenant, and sums the results into CombinedTenants.
 */
using System;
using System.Collections;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class UserCounter
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (UserCounter));

        /// <summary>
        /// Read once from the configuration so every query filters on the same tenant.
        /// </summary>
        private readonly int tenantId;
        private readonly IDataHelper dataHelper;

        private ArrayList BuildCoreParameters(DateTime start, DateTime end)
        {
            return new ArrayList {
                new EngineSPParam("engine_tenant_id", tenantId),
                new SPParam("start_timestamp", start, SPParamType.DATETIME),
                new SPParam("end_timestamp", end, SPParamType.DATETIME)
            };
        }

        public UserCounter(ExternalConfiguration config)
        {
            tenantId = config.EngineTenant.Id;
            dataHelper = config.CreateDataHelper();
        }

        /// <summary>
        /// Each distinct global_objective_scope among the tenant's registrations updated in the
        /// window counts once. For example, three registrations sharing two scopes give 2.
        /// </summary>
        public int LaunchedUsers(DateTime start, DateTime end)
        {
            var parms = BuildCoreParameters(start, end);

            var count = dataHelper.ExecuteSQLReturnInt(@"
                SELECT
                    COUNT(DISTINCT global_objective_scope)
                FROM
                    ScormRegistration
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    update_dt >= @start_timestamp AND
                    update_dt <= @end_timestamp
            ", parms);
            Logger.DebugFormat("GetUserCount: {0} launched users from {1} to {2}", count, start, end);
            return count;
        }

        public int LaunchedDispatchUsers(DateTime start, DateTime end)
        {
            // With dispatch disabled, returns 0 without running a query.
            if (!DispatchManager.Implementation.IsDispatchEnabled)
            {
                return 0;
            }

            var parms = BuildCoreParameters(start, end);
            // The inner join keeps only registrations that have a DispatchRegistration row with
            // the same tenant and registration id.
            var count = dataHelper.ExecuteSQLReturnInt(@"
                SELECT
                    COUNT(DISTINCT sr.global_objective_scope)
                FROM
                    ScormRegistration sr
                INNER JOIN
                    DispatchRegistration dr
                ON
                    sr.engine_tenant_id = dr.engine_tenant_id AND
                    sr.scorm_registration_id = dr.scorm_registration_id
                WHERE
                    sr.engine_tenant_id = @engine_tenant_id AND
                    sr.update_dt >= @start_timestamp AND
                    sr.update_dt <= @end_timestamp
            ", parms);
            Logger.DebugFormat("GetUserCount: {0} launched users from {1} to {2}", count, start, end);
            return count;
        }

        public int TinCanUsers(DateTime start, DateTime end)
        {
            var parms = BuildCoreParameters(start, end);

            // Counts every distinct agent updated in the window, whether or not it is tied to a
            // registration.
            var count = dataHelper.ExecuteSQLReturnInt(@"
                SELECT
                    COUNT(DISTINCT agent_id)
                FROM
                    TinCanAgent
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    update_dt >= @start_timestamp AND
                    update_dt <= @end_timestamp
            ", parms);
            Logger.DebugFormat("GetUserCount: {0} Tin Can agents from {1} to {2}", count, start, end);
            return count;
        }

        public int LaunchedTinCanUsers(DateTime start, DateTime end)
        {
            var parms = BuildCoreParameters(start, end);

            // Keeps only agents whose statement's ctx_registration matches a TinCanRegistration
            // row of the same tenant, so agents with no registration context drop out.
            var count = dataHelper.ExecuteSQLReturnInt(@"
                SELECT
                    COUNT(DISTINCT tca.agent_id)
                FROM
                    TinCanAgent tca
                INNER JOIN TinCanStatementIndex tcsi ON
                    tca.engine_tenant_id = tcsi.engine_tenant_id AND
                    tca.statement_id = tcsi.statement_id
                INNER JOIN TinCanRegistration tcr ON
                    tca.engine_tenant_id = tcr.engine_tenant_id AND
                    tcsi.ctx_registration = tcr.tincan_registration_id
                WHERE
                    tca.update_dt >= @start_timestamp AND
                    tca.update_dt <= @end_timestamp AND
                    tca.engine_tenant_id = @engine_tenant_id
            ", parms);
            Logger.DebugFormat("GetUserCount: {0} launched Tin Can agents from {1} to {2}", count, start, end);
            return count;
        }

        /// <summary>
        /// Runs four separate queries, one per field of the result.
        /// </summary>
        public UserCountResult GetDetailedCount(DateTime start, DateTime end)
        {
            return new UserCountResult
            {
                LaunchedUsers = LaunchedUsers(start, end),
                DispatchUsers = LaunchedDispatchUsers(start, end),
                XapiAgents = TinCanUsers(start, end),
                LaunchedXapiAgents = LaunchedTinCanUsers(start, end)
            };
        }

        public static UserCountSummarySchema GetFullReport(DateTime start, DateTime end)
        {
            var ret = new UserCountSummarySchema();
            // The combined totals start at zero, so an empty configuration list yields zeros and
            // an empty ByTenant list.
            ret.CombinedTenants = new UserCountDetailSchema();
            ret.CombinedTenants.Dispatched = 0;
            ret.CombinedTenants.NonDispatched = 0;
            ret.CombinedTenants.Total = 0;

            ret.ByTenant = new System.Collections.Generic.List<UserCountDetailSchema>();

            foreach (var config in ExternalConfiguration.CreateAll()) {
                var counter = new UserCounter(config);
                var result = counter.GetDetailedCount(start, end);

                var tenantValue = new UserCountDetailSchema();
                tenantValue.Total = result.AllUsers;
                tenantValue.Dispatched = result.DispatchUsers;
                tenantValue.NonDispatched = result.NonDispatchUsers;
                tenantValue.TenantName = config.EngineTenantName;

                ret.ByTenant.Add(tenantValue);
                // Combined totals are plain sums of per-tenant distinct counts, so a user counted
                // in two tenants adds to the total twice.
                ret.CombinedTenants.Total += result.AllUsers;
                ret.CombinedTenants.Dispatched += result.DispatchUsers;
                ret.CombinedTenants.NonDispatched += result.NonDispatchUsers;
            }

            return ret;

        }
    }
}
