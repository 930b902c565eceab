using TorsaNor.ScormContentPlayer.Logic.Logging;
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    /// <summary>
    /// Enforces that all keys set/returned/manipulated by the engine obey a consistent protocol for case-sensitivity.  
    /// 
    /// In many use cases, the engine does not know if the caller is respecting an external definition of case-sensitivity as
    /// to whether "key1" and "KEY1" refer to the same object or distinct objects.  This protocol guarantees that when different
    /// keys refer to the same object they will be recognized to be the same. Since the Engine can control access, it ensures that
    /// an object set under key1 is readable under KEY1' if that is how older methods of the engine have been accessing
    /// objects (using the ScormObjectKeyMapper).
    /// 
    /// In the Config file, is an element like: 
    ///   <ObjectStore type="TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage.DbObjectStore">
    ///     <KeyHelper type="TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage.GetHashCodeKeyHelper" />
    ///   </ObjectStore>
    /// that configures Engine to do all lookups using a GetHashCode key (due to Microsoft.NET's like/not case-sensitivity of strings
    /// and the byte-value case-sensitivity of the Hashtable class). 
    /// </summary>
    public class KeyHelperObjectStore : IExpirableObjectStore, IMultiCapableObjectStore
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(KeyHelperObjectStore));

        public KeyHelperObjectStore(IObjectKeyHelper keyHelper, IObjectStore wrapped)
        {
            KeyHelper = keyHelper;
            WrappedObjectStore = wrapped;
        }

        private IObjectKeyHelper KeyHelper { get; set; }
        private IObjectStore WrappedObjectStore { get; set; }

        /// <summary>
        /// Creates an array of unique strings containing keys and their alternatives.  If duplicates are found among the given
        /// parameters or among the products of key helper objects, these duplicates are removed.
        /// </summary>
        /// <param name="keys">A list of keys for which to find the associated alternatives</param>
        /// <returns>An array of unique strings where each original key is present once and all of their alternatives, none
        /// of which should be duplicates are present.</returns>
        private string[] KeysAndAlternatives(params string[] keys)
        {
            List<string> keysList = new List<string>();
            foreach (string key in keys)
            {
                keysList.Add(KeyHelper.InvariantKey(key));
                foreach (string alt in KeyHelper.AlternativeKeys(key))
                {
                    keysList.Add(alt);
                }
            }

            string[] result = new string[keysList.Count];

            for (int i = 0; i < keysList.Count; i++)
            {
                result[i] = keysList[i];
            }

            return result;
        }

        /// <summary>
        /// Tries the invariant key first, then the alternatives. A hit under an alternative is
        /// moved to the invariant key so later reads find it directly.
        /// </summary>
        public object get(string key)
        {
            // look for exact match first
            string invariantKey = KeyHelper.InvariantKey(key);
            foreach (string appropriateKey in KeysAndAlternatives(key))
            {
                object result = WrappedObjectStore.get(appropriateKey);
                if (result != null)
                {
                    if (appropriateKey != invariantKey)
                    {
                        Logger.InfoFormat("Adjusting object store entry {0} to {1}", new object[] { appropriateKey, invariantKey });
                        WrappedObjectStore.move(appropriateKey, invariantKey);
                    }

                    return result;
                }
            }

            return null;
        }
        public void set(string key, object val)
        {
            WrappedObjectStore.set(KeyHelper.InvariantKey(key), val);
        }
        /// <summary>
        /// This overload uses KeyHelper.InvariantKey, like the
        /// other setters.
        /// </summary>
        public void set(string key, object val, string updateBy)
        {
            WrappedObjectStore.set(KeyHelper.InvariantKey(key), val, updateBy);
        }

        /// <summary>
        /// Moves whichever form of the old key is found first to the invariant new key, then
        /// deletes the remaining alternatives of the old key. Returns false if no form existed.
        /// </summary>
        public bool move(string oldKey, string newKey)
        {
            string invariantOldKey = KeyHelper.InvariantKey(oldKey);
            string invariantNewKey = KeyHelper.InvariantKey(newKey);

            foreach (string actualKey in KeysAndAlternatives(oldKey))
            {
                if (WrappedObjectStore.move(actualKey, invariantNewKey))
                {
                    if (actualKey != invariantOldKey)
                    {
                        Logger.InfoFormat("Tried to move object store entry {0} to {1}; moved {2} instead", new object[] { invariantOldKey, invariantNewKey, actualKey });
                    }

                    DeleteAlternatives(oldKey);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the invariant key and every alternative, so no stale copy under another case
        /// survives.
        /// </summary>
        public void delete(string key)
        {
            WrappedObjectStore.delete(KeyHelper.InvariantKey(key));
            DeleteAlternatives(key);
        }

        private void DeleteAlternatives(string key)
        {
            foreach (string alternate in KeyHelper.AlternativeKeys(key))
            {
                Logger.DebugFormat("Deleting object store entry {0} (alternative to {1})", new object[] { alternate, KeyHelper.InvariantKey(key) });
                WrappedObjectStore.delete(alternate);
            }
        }

        public void clear()
        {
            WrappedObjectStore.clear();
        }

        #region IExpirableObjectStore Members

        public bool SupportsExpirableOperations
        {
            get { return WrappedExpirableObjectStore != null; }
        }

        private IExpirableObjectStore WrappedExpirableObjectStore
        {
            get { return WrappedObjectStore as IExpirableObjectStore; }
        }

        /// <summary>
        /// Throws if the wrapped store isn't expirable. Alternatives are deleted after the write so
        /// only the invariant entry remains.
        /// </summary>
        public void set(string key, int expireSeconds, object val)
        {
            if (!SupportsExpirableOperations)
            {
                throw new NotImplementedException("Object store implementation does not support expirable operations.");
            }
            WrappedExpirableObjectStore.set(KeyHelper.InvariantKey(key), expireSeconds, val);

            // this looks slightly weird but is a good idea from the point of view of someone who pulls
            // apart the db.  If the invariant key is set and some caller tries to set an alternative,
            // the db will get confused.  (In the normal case this will kick through without problems,
            // because the caller sets the invariant key, sets the mapping, then sets everything
            // with the invariant key but in edge cases we should try to protect our debuggers.)
            DeleteAlternatives(key);
        }

        public void set(string key, int expireSeconds, object val, string updateBy)
        {
            if (!SupportsExpirableOperations)
            {
                throw new NotImplementedException("Object store implementation does not support expirable operations.");
            }
            WrappedExpirableObjectStore.set(KeyHelper.InvariantKey(key), expireSeconds, val, updateBy);

            // this looks slightly weird but is a good idea from the point of view of someone who pulls
            // apart the db.  If the invariant key is set and some caller tries to set an alternative,
            // the db will get confused.  (In the normal case this will kick through without problems,
            // because the caller sets the invariant key, sets the mapping, then sets everything
            // with the invariant key but in edge cases we should try to protect our debuggers.)
            DeleteAlternatives(key);
        }

        public void expire()
        {
            if (!SupportsExpirableOperations)
            {
                throw new NotImplementedException("Object store implementation does not support expirable operations.");
            }
            WrappedExpirableObjectStore.expire();
        }

        #endregion

        #region IMultiCapableObjectStore Members

        public bool SupportsMultiOperations
        {
            get { return WrappedMultiObjectStore != null; }
        }

        private IMultiCapableObjectStore WrappedMultiObjectStore
        {
            get { return WrappedObjectStore as IMultiCapableObjectStore; }
        }

        /// <summary>
        /// Fetches invariant and alternative keys in one call. The result is keyed by the caller's
        /// original keys, not the invariant ones, and keys found under no form are absent.
        /// </summary>
        public IDictionary<string, object> getMulti(string[] keys)
        {
            if (!SupportsMultiOperations)
            {
                throw new NotImplementedException("Object store implementation does not support multi operations.");
            }

            // get all of the values for all of the keys and all of the alternative keys
            string[] keysAndAlternatives = KeysAndAlternatives(keys);

            IDictionary<string, object> rawMap = WrappedMultiObjectStore.getMulti(keysAndAlternatives);
            IDictionary<string, object> adjustedMap = new Dictionary<string, object>();

            // go through the requested (non-alternative) keys and rebuild the map with entries
            // that contain the invariant keys.  Move entries for alternative keys to the invariant
            // keys.
            foreach (string key in keys)
            {
                string invariantKey = KeyHelper.InvariantKey(key);
                if (rawMap.ContainsKey(invariantKey))
                {
                    // The invariant entry wins when both it and an alternative exist. The
                    // alternative is then left in place.
                    adjustedMap[key] = rawMap[invariantKey];
                }
                else
                {
                    foreach (string alternativeKey in KeyHelper.AlternativeKeys(key))
                    {
                        if (rawMap.ContainsKey(alternativeKey))
                        {
                            adjustedMap[key] = rawMap[alternativeKey];

                            Logger.InfoFormat("Adjusting object store entry {0} to {1}", new object[] { alternativeKey, invariantKey });
                            // Each migrated entry costs one extra move on the wrapped store.
                            WrappedObjectStore.move(alternativeKey, invariantKey);
                            break;
                        }
                    }
                }
            }

            return adjustedMap;
        }

        /// <summary>
        /// Two input keys with the same invariant form make Dictionary.Add throw ArgumentException.
        /// </summary>
        private IDictionary<string, object> RewriteSetMultiDictionary(IDictionary<string, object> keyObjectMap)
        {
            IDictionary<string, object> result = new Dictionary<string, object>(keyObjectMap.Count);
            foreach (string key in keyObjectMap.Keys)
            {
                result.Add(KeyHelper.InvariantKey(key), keyObjectMap[key]);
            }
            return result;
        }

        /// <summary>
        /// Only invariant keys are written. Alternatives are not deleted here, unlike the
        /// single-key expirable set.
        /// </summary>
        public void setMulti(IDictionary<string, object> keyObjectMap)
        {
            if (!SupportsMultiOperations)
            {
                throw new NotImplementedException("Object store implementation does not support multi operations.");
            }

            keyObjectMap = RewriteSetMultiDictionary(keyObjectMap);
            WrappedMultiObjectStore.setMulti(keyObjectMap);
        }

        public void setMulti(IDictionary<string, object> keyObjectMap, string updateBy)
        {
            if (!SupportsMultiOperations)
            {
                throw new NotImplementedException("Object store implementation does not support multi operations.");
            }

            keyObjectMap = RewriteSetMultiDictionary(keyObjectMap);
            WrappedMultiObjectStore.setMulti(keyObjectMap, updateBy);
        }

        public void deleteMulti(string[] keys)
        {
            if (!SupportsMultiOperations)
            {
                throw new NotImplementedException("Object store implementation does not support multi operations.");
            }

            // delete everything
            string[] keysAndAlternatives = KeysAndAlternatives(keys);
            WrappedMultiObjectStore.deleteMulti(keysAndAlternatives);
        }

        #endregion
    }
}
