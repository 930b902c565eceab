/*
 * Stores values in a ConcurrentDictionary keyed by TKey, with each value wrapped together with its
 * UTC insertion time. An entry is dropped lazily, when a read finds it older than the configured
 * maximum age. A maximum age of zero means entries never expire; in that case the stored time is a
 * placeholder that is never checked. A read returns null both for a missing key and for an expired
 * one, which is why TValue is limited to reference types and why null values are rejected on
 * write.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Caching
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Logging;
    using Utilities;

    public class DictionaryCache<TKey,TValue>:ICache<TKey,TValue> where TValue: class 
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger("TorsaNor.ScormContentPlayer.Logic.Caching.DictionaryCache");
        private readonly IDictionary<TKey, CacheEntry<TValue>> _cache = new ConcurrentDictionary<TKey, CacheEntry<TValue>>();

        public DictionaryCache() : this(0) { }

        /// <summary>
        /// A negative age throws. Zero selects the never-expiring mode used by the parameterless
        /// constructor.
        /// </summary>
        public DictionaryCache(int cacheAgeMs)
        {
            if (cacheAgeMs < 0)
            {
                throw new ArgumentOutOfRangeException("cacheAgeMs","cacheAgeMs must be >= 0");
            }
            MaxCacheAgeMilliseconds = cacheAgeMs;
        }

        public int MaxCacheAgeMilliseconds { get; private set; }

        public bool CacheNeverExpires { get {
            return MaxCacheAgeMilliseconds == 0;
        } }

        public TValue this[TKey key]
        {
            get
            {
                if (key == null) { throw new ArgumentNullException("key"); }
                CacheEntry<TValue> entry;
                _cache.TryGetValue(key, out entry);
                if (entry != null)
                {
                    // The age comparison is strict. With a maximum of 5000, an entry aged exactly
                    // 5000 ms is still returned, while one aged 5001 ms is logged, removed and
                    // reported as null.
                    if (!CacheNeverExpires && entry.AgeMilliseconds > MaxCacheAgeMilliseconds)
                    {
                        Logger.Debug("Expired cache entry: " + new NoRedactionToStringWrapper(key));
                        _cache.Remove(key);
                    }
                    else
                    {
                        if (!CacheNeverExpires)
                        {
                            // The remaining time is computed from the same age check, so a 5000 ms
                            // limit on an entry aged 1200 ms logs 3800.
                            Logger.DebugFormat("Cache entry {0} will expire in {1} ms", new NoRedactionToStringWrapper(key), MaxCacheAgeMilliseconds - entry.AgeMilliseconds);
                        }
                        return entry.StoredObject;
                    }
                }
                return null;
            }
            set
            {
                if (key == null) { throw new ArgumentNullException("key"); }
                if (value == null) { throw new ArgumentNullException("value"); }
                // Assigning to an existing key replaces its entry and so restarts its age. In
                // never-expiring mode the time is not needed, so NullConstants.NullDateTime is
                // stored instead of the clock value.
                _cache[key] = new CacheEntry<TValue>(value, CacheNeverExpires? NullConstants.NullDateTime : DateTime.UtcNow);
            }
        }

        public int Count { get {

            // not O(1)
            return _cache.Count;
        } }

        public void Clear()
        {
            _cache.Clear();
        }

        /// <summary>
        /// A key that is not present is simply not removed; nothing reports whether the entry
        /// existed.
        /// </summary>
        public void Invalidate(TKey key)
        {
            _cache.Remove(key);
        }


        /// <summary>
        /// Pairs a stored value with the UTC time it was written, so that the indexer can measure
        /// its age.
        /// </summary>
        private class CacheEntry<T>
        {
            public readonly T StoredObject;
            private readonly DateTime _createdTimeUtc;

            public CacheEntry(T stored, DateTime created)
            {
                _createdTimeUtc = created;
                StoredObject = stored;
            }

            public long AgeMilliseconds
            {
                get
                {
                    // The age is recomputed from the current UTC clock on every access, so the
                    // same entry reports a larger age on each read.
                    return Util.DateUtil.GetDifferenceInMilliseconds(DateTime.UtcNow,_createdTimeUtc);
                }
            }
        }
    }
}
