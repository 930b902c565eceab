/*
 * Base for lock providers: subclasses supply single attempts to obtain and release a lock, and
 * this class adds a default one-hour expiry and a retrying wait with exponential back-off.
 */
using System;
using System.Threading;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    public abstract class LockProviderBase : ILockProvider
    {
        /// <summary>
        /// Seconds; used when no expiry is given.
        /// </summary>
        protected int defaultExpireTime = 3600;
        protected int baseSleepIntervalMS = 200;
        protected int maxSleepIntervalMS = 2000;

        public abstract bool obtainLock(string lockId, int expireTime);

        public abstract bool releaseLock(string lockId);

        public virtual bool obtainLock(string lockId)
        {
            return obtainLock(lockId, defaultExpireTime);
        }

        public virtual bool obtainLockWithWait(string lockId, int expirationTime, int waitTimeout)
        {
            if (obtainLock(lockId, expirationTime))
            {
                return true;
            }

            // The deadline uses local time, and waitTimeout is in seconds.
            DateTime deadline = DateTime.Now.AddSeconds(waitTimeout);
            int sleepInterval = baseSleepIntervalMS;
            Thread.Sleep(sleepInterval);

            while (!obtainLock(lockId, expirationTime))
            {
                DateTime now = DateTime.Now;
                if (now.CompareTo(deadline) > 0)
                {
                    return false;
                }

                // back off exponentially, but never sleep past the deadline
                int remainingMS = (int)deadline.Subtract(now).TotalMilliseconds;
                // Sleeps run 200 ms before the loop, then 400, 800 and 1600, then stay at 2000 ms,
                // each cut to the time left before the deadline.
                sleepInterval = Math.Min(Math.Min(sleepInterval * 2, maxSleepIntervalMS), remainingMS);
                Thread.Sleep(sleepInterval);
            }

            return true;
        }
    }
}
