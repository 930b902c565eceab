/*
 * Keeps settings as plain string pairs in one dictionary and exposes them as SettingValueInfo
 * objects tagged with the store's source. Every read builds a fresh SettingValueInfo. Writes keep
 * only its Value, so any source or raw value passed in is dropped.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public class SimpleKeyValueStore : IEnumerableKeyValueStore, IWriteableKeyValueStore {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (SimpleKeyValueStore));
        private readonly IDictionary<String, String> _dict;
        private String source;

        /// <summary>
        /// Keys compare case-insensitively, so "Port" and "PORT" name one entry.
        /// </summary>
        public SimpleKeyValueStore(String source) {
            this.source = source;
            this._dict = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The given dictionary is used directly, not copied, so changes made through either
        /// reference are seen by both, and key matching follows that dictionary's own comparer.
        /// </summary>
        public SimpleKeyValueStore(IDictionary<string, string> contents, String source) {
            if (contents == null) {
                throw new ArgumentNullException("contents");
            }
            this._dict = contents;
            this.source = source;
        }

        public virtual SettingValueInfo this[String key] {
            // A missing key gives null rather than throwing; a found value fills both Value and
            // RawValue.
            get {
                if (!_dict.ContainsKey(key)) {
                    return null;
                }
                return new SettingValueInfo(_dict[key], source, _dict[key]);
            }
            set {
                if (key == null) {
                    throw new ArgumentNullException("key");
                } else if (key.Equals("")) {
                    throw new ArgumentException("key must be non-empty string", "key");
                } else if (value == null) {
                    throw new ArgumentNullException("value");
                } else {
                    _dict[key] = value.Value;
                }
            }
        }

        /// <summary>
        /// Either branch ends with the key mapped to value, because the setter discards the
        /// "programmatic" source given in the new-entry branch.
        /// </summary>
        public void Put(String key, String value) {
            if (this[key] == null) {
                this[key] = new SettingValueInfo(value, "programmatic", value);
            } else {
                SettingValueInfo existing = this[key];
                existing.Value = value;
                existing.RawValue = value;
                this[key] = existing;
            }
        }

        /// <summary>
        /// Unlike Put, this does not overwrite an existing key; the dictionary's Add throws for a
        /// duplicate.
        /// </summary>
        public void Add(String key, String value) {
            if (key == null) {
                throw new ArgumentNullException("key");
            } else if (key.Equals("")) {
                throw new ArgumentException("key must be non-empty string", "key");
            } else if (value == null) {
                throw new ArgumentNullException("value");
            } else {
                _dict.Add(key, value);
            }
        }

        /// <summary>
        /// Returns an empty list for a missing key, otherwise a list of one.
        /// </summary>
        public IList<SettingValueInfo> GetAll(string key) {
            return ValueInfoToList(this[key]);
        }

        public static IList<SettingValueInfo> ValueInfoToList(SettingValueInfo item) {
            var ret = new List<SettingValueInfo>();
            if (item != null) ret.Add(item);
            return ret;
        }

        public ICollection<String> Keys {
            get { return _dict.Keys; }
        }

        /// <summary>
        /// True exactly when at least one pair is stored.
        /// </summary>
        public bool MayHaveEntries {
            get { return _dict.Count > 0; }
        }
    }
}
