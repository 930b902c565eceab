/*
 * Keeps objects in a private dictionary keyed by non-empty strings, each wrapped in an entry that
 * carries an optional expiry time. Reads check expiry lazily: get drops an expired entry when it
 * finds one, and expire sweeps all expired entries at once. Single, multi and move operations all
 * go through get, set and delete, so their key and value checks apply everywhere. The updateBy
 * overloads check that argument and then store exactly what the plain overloads store.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    /// <summary>
    /// An in-memory db, for purposes of testing.
    /// </summary>
    public class MemoryObjectStore : IExpirableObjectStore, IMultiCapableObjectStore, IObjectStore
    {
        /// <summary>
        /// Holds every stored value; entries stored without an expiry get DateTime.MaxValue as
        /// their expire time.
        /// </summary>
        private readonly IDictionary<String, ObjectStoreEntry> _objectStore = 
            new Dictionary<string,ObjectStoreEntry>();

        #region IObjectStore Members

        /// <summary>
        /// Returns null both for a key never stored and for an expired one, so a caller cannot tell
        /// the two apart.
        /// </summary>
        public object get(String key)
        {
            if(string.IsNullOrEmpty(key)) {
                throw new ArgumentException("ObjectStore keys must be non-null, non-empty", "key");
            }
            if (!_objectStore.ContainsKey(key)) {
                return null;
            }
            ObjectStoreEntry entry = _objectStore[key];
            // An expired entry is removed here, so reading it also cleans it up.
            if(entry.Expired) {
                _objectStore.Remove(key);
                return null;
            }
            return entry.Value;
        }

        /// <summary>
        /// Overwrites any existing entry under the key, and with it any expiry the old entry had.
        /// </summary>
        public void set(String key, Object val)
        {
           if(string.IsNullOrEmpty(key)) {
                throw new ArgumentException("ObjectStore keys must be non-null, non-empty", "key");
            }
           if(val == null) {
                throw new ArgumentNullException("val","ObjectStore keys cannot be null.");
           }
            _objectStore[key] = new ObjectStoreEntry(val);
        }

        /// <summary>
        /// updateBy is only validated; the stored entry does not record it.
        /// </summary>
        public void set(String key, object val, String updateBy)
        {
            if(String.IsNullOrEmpty(updateBy)) {
                throw new ArgumentException("updateBy must be non-null, non-empty", "updateBy");
            }
            set(key, val);
        }

        /// <summary>
        /// Returns false when oldKey is missing or expired, because get returns null in both cases.
        /// </summary>
        public Boolean move(String oldKey, String newKey)
        {
            Object val = get(oldKey);
            if(val == null) {
                return false;
            }
            // The moved value is stored by the non-expiring set, so any expiry on the old key is
            // lost. If oldKey equals newKey, the delete then set re-adds the same value without an
            // expiry.
            delete(oldKey);
            set(newKey,val);
            return true;
        }

        public void delete(String key)
        {
            if(string.IsNullOrEmpty(key)) {
                throw new ArgumentException("ObjectStore keys must be non-null, non-empty", "key");
            }
            _objectStore.Remove(key);
        }

        public void clear()
        {
            _objectStore.Clear();
        }

        #endregion

        #region IExpirableObjectStore Members

        /// <summary>
        /// The expire time is fixed when the value is stored. For example, expireSeconds 60 gives
        /// now plus 60 seconds. Zero or a negative number gives a time at or before now.
        /// </summary>
        public void set(string key, int expireSeconds, object val)
        {
            if(string.IsNullOrEmpty(key)) {
                throw new ArgumentException("ObjectStore keys must be non-null, non-empty", "key");
            }
            if(val == null) {
                throw new ArgumentNullException("val", "ObjectStore keys cannot be null.");
            }
            _objectStore[key] = new ObjectStoreEntry(val, expireSeconds);
        }

        public void set(string key, int expireSeconds, object val, String updateBy)
        {
            if(String.IsNullOrEmpty(updateBy)) {
                throw new ArgumentException("updateBy must be non-null, non-empty", "updateBy");
            }
            set(key, expireSeconds, val);
        }

        /// <summary>
        /// Without this sweep, expired entries stay in memory until something calls get on their
        /// key.
        /// </summary>
        public void expire()
        {
            // Iterates over a copy of the keys, because removing from a Dictionary while
            // enumerating it throws InvalidOperationException.
            foreach(string key in new List<string>(_objectStore.Keys)) {
                ObjectStoreEntry entry = _objectStore[key];
                if(entry.Expired)
                {
                    _objectStore.Remove(key);
                }
            }
        }

        #endregion

        #region IMultiCapableObjectStore

        /// <summary>
        /// Keys that are missing or expired are left out of the result rather than mapped to null.
        /// A null or empty key in the array throws from get, after earlier keys in the array have
        /// already been read.
        /// </summary>
        public IDictionary<String, Object> getMulti(String[] keys)
        {
            if (keys == null) {
                throw new ArgumentNullException("keys");
            }
            IDictionary<String, Object> returning = new Dictionary<string, object>();
            foreach (string key in keys)
            {
                Object val = get(key);
                if (val != null)
                {
                    returning[key] = val;
                }
            }
            return returning;
        }

        /// <summary>
        /// All keys and values are checked before anything is written, so an invalid entry leaves
        /// the store unchanged.
        /// </summary>
        public void setMulti(IDictionary<String, Object> keyObjectMap)
        {
            if(keyObjectMap == null) {
                throw new ArgumentNullException("keyObjectMap");
            }
            foreach (String key in keyObjectMap.Keys)
            {
                if(String.IsNullOrEmpty(key)) {
                    throw new ArgumentException("keys must be non-null, non-empty", "keyObjectMap[" + key + "]");
                }
                if(keyObjectMap[key] == null) {
                    throw new ArgumentNullException("keyObjectMap[" + key + "]");
                }
            }
            
            foreach (String key in keyObjectMap.Keys)
            {
                set(key, keyObjectMap[key]);
            }
        }

        public void setMulti(IDictionary<String, Object> keyObjectMap, String updateBy)
        {
            if(String.IsNullOrEmpty(updateBy)) {
                throw new ArgumentException("updateBy must be non-null, non-empty", "updateBy");
            }
            setMulti(keyObjectMap);
        }

        /// <summary>
        /// Entries stored under the listed keys are removed. A key that is not present is ignored,
        /// as with Dictionary.Remove.
        /// </summary>
        public void deleteMulti(String[] keys)
        {
            if(keys == null) {
                throw new ArgumentNullException("keys");
            }
            
            // Do a pre-emptive check to see if the array is valid so we don't
            // delete a bunch of stuff and then discover we've been passed an
            // invalid key.
            for (int i = 0; i < keys.Length; i++)
            {
                if (String.IsNullOrEmpty(keys[i])) {
                    throw new ArgumentException("keys must be non-null, non-empty", "keyObjectMap[" + i + "]");
                }
            }

            foreach(String key in keys) {
                delete(key);
            }
        }

        #endregion

        /// <summary>
        /// Pairs a stored value with its expire time; MaxValue stands for no expiry.
        /// </summary>
        private class ObjectStoreEntry
        {
            public Object Value { get; private set; }
            public DateTime ExpireTime { get; private set; }
            /// <summary>
            /// Computed on each read, comparing ExpireTime with DateTime.Now through DateUtil. An
            /// entry counts as expired once that difference is zero or below.
            /// </summary>
            public Boolean Expired
            {
                get
                {
                    return (DateUtil.GetDifferenceInMilliseconds(ExpireTime, DateTime.Now) <= 0);
                }
            }

            public ObjectStoreEntry(Object value)
            {
                Value = value;
                ExpireTime = DateTime.MaxValue;
            }
            public ObjectStoreEntry(Object value, int expireSeconds) : this(value)
            {
                ExpireTime = DateTime.Now.AddSeconds(expireSeconds);
            }
        }
    }
}
