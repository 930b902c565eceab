using System;

namespace TorsaNor.ScormContentPlayer.Logic.Caching {
    /// <summary>
    /// A generic collection like structure that will perform and store the results of
    /// a given computation if not already present
    /// </summary>
    /// <typeparam name="TKey">The type that identifies values</typeparam>
    /// <typeparam name="TValue">The type that value objects are</typeparam>
    /// <remarks>
    /// Functionally speaking ComputedMap c = new ComputedMap(c); 
    /// is roughly equivalent to Dicationary d;	d.ContainsKey(k) ? d[k] : d[k] = c.Method(k);
    /// but with better design and less code.
    /// </remarks>
    public class ComputedMap<TKey, TValue> where TValue : class {
        /// <summary>
        /// Construct a ComputedMap with the provided computation
        /// </summary>
        /// <param name="computation">Function that is to be run if no result is cached</param>
        public ComputedMap(IComputation<TKey, TValue> computation) : this(computation, new NullCache<TKey, TValue>()) {
        }

        /// <summary>
        /// Construct a ComputedMap with the provided computation, and cache
        /// </summary>
        /// <param name="computation">Function that is to be run if no result is cached</param>
        /// <param name="cache">Cache used to cache computation results</param>
        public ComputedMap(IComputation<TKey, TValue> computation, ICache<TKey, TValue> cache) {
            if (computation == null) {
                throw new ArgumentNullException("computation");
            }
            if (cache == null) {
                throw new ArgumentNullException("cache");
            }

            this.Computation = computation;
            this.Cache = cache;
        }

        public IComputation<TKey, TValue> Computation { get; private set; }

        private ICache<TKey, TValue> Cache { get; set; }


        /// <summary>
        /// Get the value with the given key.
        /// If a value is not already present in the underlying cache, the our computation
        /// will run, and the result will be cached (if it is not null);
        /// </summary>
        public TValue this[TKey key] {
            get {
                // Null doubles as "not cached", so a computation that returns null runs again on
                // every lookup.
                TValue cachedValue = Cache[key];
                if (cachedValue == null) {
                    cachedValue = Computation.Execute(key);
                    if (cachedValue != null) {
                        Cache[key] = cachedValue;
                    }
                }
                return cachedValue;
            }
        }

        public void ClearCache() {
            Cache.Clear();
        }
    }

    /// <summary>
    /// Cache to be used in the ComputedMap class that caches very little, if anything,
    /// while satisfying the contracts associated with a Cache.
    /// </summary>
    /// <typeparam name="TKey">Type identifying the cached values</typeparam>
    /// <typeparam name="TValue">Type of cached value</typeparam>
    public class NullCache<TKey, TValue> : ICache<TKey, TValue> where TValue : class {
        /// <summary>
        /// Never stores anything; it still rejects null keys and values so misuse fails as it would
        /// with a real cache.
        /// </summary>
        public TValue this[TKey key] {
            get {
                if (key == null) {
                    throw new ArgumentNullException("key");
                }
                return null;
            }
            set {
                if (key == null) {
                    throw new ArgumentNullException("key");
                }
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
            }
        }

        public void Clear() {
            //noop
        }

        public void Invalidate(TKey key) {
            //noop
        }
    }

    /// <summary>
    /// Cache that is cleared out if and when it gets larger than a given size
    /// </summary>
    /// <remarks>
    /// The approach to this is a bit rudimentary, designed for low volume
    /// caches on which you do not wish to implement a bookkeeping algorithm
    /// for simplicity sake.
    /// </remarks>
    public class SizeTriggeredResetCache<TKey, TValue> : ICache<TKey, TValue> where TValue : class {
        /// <summary>
        /// Passing 0 as age is handed on to DictionaryCache unchanged.
        /// </summary>
        public SizeTriggeredResetCache(int maxSize) : this(maxSize, 0) { }

        private readonly DictionaryCache<TKey, TValue> _contents;
        private object _lockObj = new object();

        /// <summary>
        /// Create a SizeTriggeredResetCache that will purge its contents when it gets too large.
        /// </summary>
        /// <param name="maxSize">Maximum size the cache is allowed to hit</param>
        /// <param name="cacheAgeMS">Millseconds cache entries are allowed to remain in the cache before expiring</param>
        public SizeTriggeredResetCache(int maxSize, int cacheAgeMS) {
            if (maxSize <= 0) {
                throw new ArgumentOutOfRangeException("maxSize", maxSize, "maxSize must be > 0");
            }

            MaxCacheSize = maxSize;

            _contents = new DictionaryCache<TKey, TValue>(cacheAgeMS);
        }

        public int MaxCacheSize { get; private set; }

        public TValue this[TKey key] {
            get {
                if (key == null) {
                    throw new ArgumentNullException("key");
                }
                return _contents[key];
            }
            set {
                if (key == null) {
                    throw new ArgumentNullException("key");
                }
                if (value == null) {
                    throw new ArgumentNullException("value");
                }

                // if this object would be too much if added
                if (_contents.Count >= MaxCacheSize) {
                    lock (_lockObj) {
                        // check under lock to avoid race conditions (result in unnecessary clears)
                        if (_contents.Count >= MaxCacheSize) {
                            _contents.Clear();
                        }
                    }
                }
                _contents[key] = value;
            }
        }

        public int Count
        {
            get { return _contents.Count; }
        }

        public void Clear() {
            _contents.Clear();
        }

        public void Invalidate(TKey key) {
            _contents.Invalidate(key);
        }
    }
}
