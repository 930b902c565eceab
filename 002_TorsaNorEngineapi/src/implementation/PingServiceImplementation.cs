/*
 * Reports that the API is up, the current UTC time and, when system settings enable it, whether
 * the tenant's database answers a minimal query. Query exceptions are caught and turned into
 * message text, so a database outage still yields a normal response instead of an error.
 */
using System;
using System.Globalization;
using TorsaNor.Engine.api.v2;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Modules;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.Engine.api.implementation
{
    internal class PingServiceImplementation : PingApiService, PingService
    {
        public PingSchema Ping(ExternalConfiguration configuration)
        {
            // Left empty when the database check is disabled in system settings.
            string databaseMessage = string.Empty;

            if (ConfigurationManager.GetSystemSettings().ApiPingCheckDatabase)
            {
                // Without a tenant configuration there is no data helper to query, so the check is
                // skipped with an explanatory message.
                if (configuration == null)
                {
                    databaseMessage = "Database check unavailable on an unspecified tenant.";
                }
                else
                {
                    string sql = "SELECT 1";

                    // On Oracle, you must include a FROM clause. The builtin table, DUAL, can be used in this situation.
                    if (configuration.DataHelperFactory.UnderlyingDbms == Dbms.Oracle)
                    {
                        sql += " FROM DUAL";
                    }

                    try
                    {
                        // The returned rows are ignored; only whether the query throws decides the
                        // message.
                        configuration.DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, new System.Collections.ArrayList());
                        databaseMessage = "Database is accessible.";
                    }
                    catch(Exception e)
                    {
                        databaseMessage = "Database is not accessible: " + e.Message;
                    }
                }
            }

            // Invariant culture keeps this format fixed on any server locale; the literal Z suffix
            // is correct because the time is taken in UTC.
            var utcNow = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

            var response = new PingSchema
            {
                ApiMessage = "API is up.",
                CurrentTime = utcNow,
                DatabaseMessage = databaseMessage,
            };

            return response;
        }
    }
}
