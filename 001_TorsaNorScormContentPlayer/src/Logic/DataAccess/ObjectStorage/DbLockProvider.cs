/*
 * Stores each lock as a table row keyed by lock id, holding the holder's locker id and a UTC
 * expiry. obtainLock reads the row and deletes it once it has expired. It returns whether a live
 * row belongs to this caller, and otherwise inserts a new row, treating a failed insert as losing
 * the race. releaseLock deletes only a row with this caller's locker id, which hashes the engine
 * instance id with the managed thread id, so a lock belongs to one thread of one engine instance.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    public class DbLockProvider : LockProviderBase
    {
        private const string domain = "Expirable";
        private const string table = "CentralLock";
        private const int SqlServerLockRequestTimeout = 1222;

        private string persistenceEngine = null;
        private ISimpleDataHelper sdh = null;

        /// <summary>
        /// The persistence engine is set only by this constructor; with the other one it stays
        /// null, so the timeout checks never match and such errors are rethrown.
        /// </summary>
        public DbLockProvider(ExternalConfiguration configuration) : this(new SqlSimpleDataHelper(configuration.DataHelperFactory, configuration.EngineTenant.Id))
        {
            persistenceEngine = configuration.DataHelperFactory.PersistenceEngine;
        }

        public DbLockProvider(ISimpleDataHelper sdh)
        {
            this.sdh = sdh;
        }

        public override bool obtainLock(string lockId, int expireTime)
        {
            string lockerId = GetLockerId();
            IList<SPParam> filter = new List<SPParam>();
            filter.Add(new SPParam("@c_lock_id", lockId, SPParamType.VARCHAR));

            SimpleDataRow[] results;
            try
            {
                results = sdh.QueryTable(domain, table, filter);
            }
            catch (DataHelpException e)
            {
                SqlException sqlError = e.InnerException as SqlException;
                // A lock timeout while reading means the row is busy, which is reported as not
                // obtaining the lock rather than as an error.
                if (String.Equals(persistenceEngine, "sqlserver", StringComparison.OrdinalIgnoreCase) && sqlError != null && sqlError.Number == SqlServerLockRequestTimeout)
                {
                    //SQL Server lock request timed out, lock acquisition not possible, return false
                    return false;
                }
                throw;
            }
    
            if (results.Length > 0)
            {
                DateTime expiry = results[0].GetDateTime("expiry");
                DateTime now = DateTime.UtcNow;
                if (expiry.CompareTo(now) < 0)
                {
                    // The lock has expired.  Dump it and grab it
                    filter.Add(new OperatingSPParam("@expiry", now, OperatingParamType.LESS_THAN));
                    // The delete keeps the lock id filter and adds expiry < now, so it removes the
                    // row only if it is still expired when the delete runs.
                    try
                    {
                        sdh.DeleteTable(domain, table, filter);
                    }
                    catch (DataHelpException e)
                    {
                        SqlException sqlError = e.InnerException as SqlException;
                        if (String.Equals(persistenceEngine, "sqlserver", StringComparison.OrdinalIgnoreCase) && sqlError != null && sqlError.Number == SqlServerLockRequestTimeout)
                        {
                            //SQL Server lock request timed out, lock acquisition not possible, return false
                            return false;
                        }
                        throw;
                    }
                }
                else
                {
                    // Someone else has already locked the resource.  Make sure it's us.
                    string currentLocker = results[0].GetString("locker_id").ToLowerInvariant();
                    // Locker ids are compared lower-cased on both sides; a live lock held by
                    // another thread or engine returns false, and holding it already returns true
                    // without extending its expiry.
                    return (lockerId.Equals(currentLocker));
                }
            }
            // Get the lock
            try
            {
                // The filter is rebuilt because, after the expired-row branch, it still carries
                // the expiry comparison.
                filter.Clear();
                filter.Add(new SPParam("@c_lock_id", lockId, SPParamType.VARCHAR));
                filter.Add(new SPParam("@locker_id", lockerId, SPParamType.VARCHAR));
                filter.Add(new SPParam("@expiry", DateTime.UtcNow.AddSeconds(expireTime), SPParamType.DATETIME));
                // Any data helper failure on insert, such as another caller inserting the same
                // lock id first, returns false.
                sdh.PutTable(domain, table, filter);
            }
            catch (DataHelpException)
            {
                //Locking with duplicated key
                return false;
            }
            
            return true;
        }

        public override bool releaseLock(string lockId)
        {
            IList<SPParam> filter = new List<SPParam>();
            filter.Add(new SPParam("@c_lock_id", lockId, SPParamType.VARCHAR));
            // Matching the locker id means only a row this thread owns is deleted; true is
            // returned either way.
            filter.Add(new SPParam("@locker_id", GetLockerId(), SPParamType.VARCHAR));
            sdh.DeleteTable(domain, table, filter);
            return true;
        }

        private string GetLockerId()
        {
            string engineId = EngineInstanceId.GetEngineInstanceId();
            string threadId = Thread.CurrentThread.ManagedThreadId.ToString();
            return HashHelper.GetHash(HasherAlgorithm.SHA256, engineId + threadId).ToLowerInvariant();
        }
    }
}
