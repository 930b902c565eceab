/*
 * Holds a named database lock for the lifetime of a using block: the constructor waits for the
 * lock through DbLockProvider and throws if it cannot get it, and Dispose releases the lock only
 * when it was obtained.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;
using System;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    public class DbLock : IDisposable
    {
        private DbLockProvider _provider;
        private string _lockId;
        private bool _locked = false;

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DbLock));
        public DbLock(string lockId, int expirationTime, int waitTimeout, ExternalConfiguration configuration)
        {
            _lockId = lockId;
            // An expiration time of zero takes no lock and creates no provider, so Dispose then
            // does nothing.
            if (expirationTime == 0) return; // everything is 'locked'
            _provider = new DbLockProvider(configuration);
            Logger.Debug("Attempting to lock: " + _lockId);
            _locked = _provider.obtainLockWithWait(_lockId, expirationTime, waitTimeout);
            if (!_locked) throw new ApplicationException("Could not get a lock with ID " + _lockId);

            Logger.Debug("Locked: " + _lockId);
        }

        public void Dispose()
        {
            if(_locked)
            {
                // A failed release is logged rather than thrown, so Dispose does not replace an
                // exception already leaving the using block.
                try
                {
                    _provider.releaseLock(_lockId);
                    Logger.Debug("Released lock: " + _lockId);
                }
                catch(Exception ex)
                {
                    Logger.Warning("Caught exception while releasing lock with ID " + _lockId, ex);
                }
            }
        }
    }
}
