/*
 * Runs a background loop that deletes expired launch and content tokens from every distinct
 * database named in the external configurations. A single instance is created in the static
 * constructor. Start creates its worker thread lazily and starts it if it is not already running.
 * DoRun first sleeps for a random part of one interval, then repeats: clean every database, sleep
 * for one interval, until Cleanup sets the terminated flag. The flag is checked between steps and
 * is never used to interrupt a sleep, so stopping can take up to one full interval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{

    public class TokenDeletionProcessor : AbstractRunnable, IBackgroundProcessor
    {
        private readonly int sleepMilliseconds;
        private bool terminated;
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (TokenDeletionProcessor));
        private System.Threading.Thread pollingThread;

        public static TokenDeletionProcessor Instance { get; private set; }

        static TokenDeletionProcessor()
        {
            Instance = new TokenDeletionProcessor();
        }

        public TokenDeletionProcessor()
            : base()
        {
            // The interval is configured in seconds and converted to milliseconds here. For
            // example, 300 seconds becomes 300000 ms.
            this.sleepMilliseconds = (Int32) (1000*(ConfigurationManager.GetSystemSettings().XapiLaunchTokenCleanupIntervalInSeconds));
        }

        public void Cleanup()
        {
            terminated = true;
        }

        /// <summary>
        /// The first sleep is drawn from zero up to but not including one interval. Random.Next(0)
        /// returns 0, and a negative interval makes it throw ArgumentOutOfRangeException.
        /// </summary>
        public override void DoRun()
        {
            //randomly sleep so that two servers in a cluster don't wake up on
            //the same cycle.
            LoggedSleep(new Random().Next(this.sleepMilliseconds));

            //loop until it's time to stop
            do
            {
                if (terminated)
                {
                    return;
                }
                CleanupForEachTenantDB();

                //sleep until the next cycle
                if (!terminated)
                {
                    LoggedSleep(this.sleepMilliseconds);
                }
            } while (!terminated);
        }

        private void LoggedSleep(int msToSleep)
        {
            Logger.Debug("TokenDeletionProcessor sleeping for " + msToSleep + " ms");
            System.Threading.Thread.Sleep(msToSleep);
        }

        /// <summary>
        /// Configurations that share a connection string are cleaned only once per cycle. A
        /// connection is marked done even when its cleanup failed, so it is not retried until the
        /// next cycle.
        /// </summary>
        private void CleanupForEachTenantDB()
        {
            var connectionCleanedUp = new HashSet<string>();
            foreach(var config in ExternalConfiguration.CreateAll())
            {
                var df = config.DataHelperFactory;
                if(terminated) { break; }
                if(connectionCleanedUp.Contains(df.ConnectionString)) { continue; }
                Logger.Debug("TokenDeletionProcessor cleaning up for connection string: " + df.ConnectionString);
                // This changes the factory on the configuration object itself before the data
                // helper is created from it.
                df.UseTenancyWrapper = false;
                try
                {
                    CleanupForConnection(df.CreateDataHelper());
                }
                catch (Exception ex)
                {
                    // Any failure, including one from creating the helper, is only logged at Debug
                    // level, so the other connections are still processed.
                    Logger.Debug("TokenDeletionProcessor failed to clean up for connection string: " + df.ConnectionString + ": " + ex);
                }
                connectionCleanedUp.Add(df.ConnectionString);
            }                
        }
        
        private void CleanupForConnection(IDataHelper dh)
        {
            CleanupTable(dh,"TinCanLaunchToken");
            CleanupTable(dh, "TinCanContentToken");
        }

        /// <summary>
        /// Each table is deleted with one statement that compares expiry to the current UTC time.
        /// The terminated check lets a stop request skip the second table.
        /// </summary>
        private void CleanupTable(IDataHelper dh, string tablename)
        {
            if (terminated)
            {
                return;
            }
            ArrayList parameters = new ArrayList();
            parameters.Add(new SPParam("@now",DateTime.UtcNow,SPParamType.DATETIME));
            var result = dh.ExecuteSQLNonQuery("DELETE FROM " + tablename + " WHERE expiry < @now", parameters);
            Logger.Debug("Deleted " + result + " expired tokens from " + tablename);
        }

        public void Start()
        {
            if (pollingThread == null)
            {
                this.pollingThread = ThreadUtil.Create(this);
            }

            if (!pollingThread.IsAlive)
            {
                pollingThread.Start();
            }
        }
    }
}
