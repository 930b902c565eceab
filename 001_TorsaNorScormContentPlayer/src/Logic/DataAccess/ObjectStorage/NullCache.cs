using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    /// <summary>
    /// <para>
    /// This is a dummy implementation of the ICache interface.  It does nothing when
    /// get() or set() are called.  It is intended to be used when we don't need any
    /// caching behavior and don't want to pay for the overhead cost.
    /// </para>
    /// </summary>
    public class NullCache : ICache
    {
        /// <summary>
        /// Always a miss, so callers fall through to their real data source on every read.
        /// </summary>
        public object get(string key)
        {
            return null;
        }

        public void set(string key, object val)
        {
            // no-op
        }

        public void set(string key, object val, string updateBy)
        {
            // no-op
        }

        /// <summary>
        /// Reports that nothing was moved, since no entry is ever held under either key.
        /// </summary>
        public bool move(string oldKey, string newKey)
        {
            return false;
        }

        public void delete(string key)
        {
            // no-op
        }

        public void clear()
        {
            // no-op
        }

        /// <summary>
        /// Every lock request succeeds at once, so callers get no mutual exclusion from this class.
        /// </summary>
        public bool obtainLock(string lockId)
        {
            return true;
        }

        public bool obtainLock(string lockId, int expirationTime)
        {
            return true;
        }

        public bool obtainLockWithWait(string lockId, int expirationTime, int waitTimeout) 
        {
            return true;
        }

        public bool releaseLock(string lockId)
        {
            return true;
        }

        public void set(string key, int expireSeconds, object val)
        {
            // no-op
        }

        public void set(string key, int expireSeconds, object val, string updateBy)
        {
            // no-op
        }

        /// <summary>
        /// Returns null rather than an empty map, so callers must check for null before reading
        /// results.
        /// </summary>
        public IDictionary<string, object> getMulti(string[] keys)
        {
            return null;
        }

        public void setMulti(IDictionary<string, object> keyObjectMap)
        {
            // no-op
        }

        public void setMulti(IDictionary<string, object> keyObjectMap, string updateBy) 
        {
            // no-op
        }

        public void deleteMulti(string[] keys) 
        {
            // no-op
        }

        public void expire()
        {
            // no-op
        }
    }
}
