/*
 * Builds a user count report for a look-back window ending at midnight and posts it as JSON to the
 * configured target URL. A run collects a persistent database id from the system object store, the
 * customer id, machine name and homepage URL, then the counter's report for the range. Any
 * exception during a run is logged as a warning and not rethrown, so a failed report ends the run
 * quietly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class UserCountReporterTask : AbstractRunnable
    {
        /// <summary>
        /// Key under which the generated database id is kept in the system object store, so it
        /// stays the same across runs.
        /// </summary>
        private const string DBIdKey = "UserCountReporterDBId";
        private const int PostTimeoutMs = 30000;

        private ExternalConfiguration _cfg;
        private ITenantSettings _settings;
        private ILogger _logger = LoggingFacade.GetLogger( typeof( UserCountReporterTask ) );
    
        public UserCountReporterTask( ExternalConfiguration cfg )
        {
            this._settings = cfg.Settings;
            this._cfg = cfg;
        }

        public override void DoRun()
        {
            try
            {
                UserCountReport rpt = new UserCountReport();
                // RangeEnd is the midnight returned for local now, and RangeStart lies
                // UserCountReportLookBackDays days before it; with 7, the range spans seven days.
                rpt.RangeEnd = DateUtil.GetMidnight( DateTime.Now );
                rpt.RangeStart = DateUtil.AddDays( rpt.RangeEnd, -1*_settings.UserCountReportLookBackDays );
                rpt.DBId = GetDBId();
                rpt.CustomerId = _settings.UserCountReportCustomerId;
                rpt.HostName = System.Environment.MachineName;

                try {
                    rpt.SystemHomePageUrl = Integration.Implementation.GetSystemHomepageUrl( _cfg );
                }
                catch ( Exception ) {
                    rpt.SystemHomePageUrl = "http://example.org/unknown";
                }
                
                rpt.Report = UserCounter.GetFullReport( rpt.RangeStart, rpt.RangeEnd );
                Send( rpt );

                _logger.Info( "Sent user count report for DB Id: " + rpt.DBId );

            }
            catch ( Exception ex )
            {
                _logger.Warning( "Exception while trying to send a user count report: ", ex );
            }
        }

        private void Send( UserCountReport report )
        {
            JsonConverter converter = JsonConverterHelper.DefaultInstance;

            IDictionary headers = new Dictionary<string, string>();

            string msg = converter.SerializeToJSON( report );
            byte[] msgBytes = Encoding.UTF8.GetBytes( msg );
            // Sent with no headers and empty credentials; the response is not read.
            HttpUtilities.MakeWebPostRequest( _settings.UserCountReportTargetUrl,
                UserCountReporterTask.PostTimeoutMs, headers, "", "",
                msgBytes, "application/json" );
        }

        /// <summary>
        /// On first use a new GUID is stored, then read back, so the returned id is whatever the
        /// store holds under the key.
        /// </summary>
        private string GetDBId() 
        {
            IObjectStore store = ExpirableObjectStoreFactory.GetSystemObjectStore();
            string retval = (string) store.get( UserCountReporterTask.DBIdKey );

            if ( retval == null ) 
            {
                store.set( UserCountReporterTask.DBIdKey, Guid.NewGuid().ToString() );
                retval = (string) store.get( UserCountReporterTask.DBIdKey );
            }
            
            return retval;
        }



    }

}
