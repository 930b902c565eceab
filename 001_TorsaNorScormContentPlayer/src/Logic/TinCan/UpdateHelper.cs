/*
 * Merges incoming values into existing ones and reports through a ref flag whether anything
 * changed. The flag is only ever set to true and never cleared, so one flag can collect changes
 * across several Merge calls. Dictionary merges add or overwrite keys but never remove keys that
 * are missing from the incoming side.
 */
using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using System.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
    public static class UpdateHelper {

        /// <summary>
        /// A null or empty incoming value keeps the original, so a string cannot be cleared through
        /// this method.
        /// </summary>
        public static string Merge(string original, string incoming, ref bool updated) {
            if (string.IsNullOrEmpty(incoming)) {
                return original;
            }

            if (string.Equals(original, incoming)) {
                return original;
            }

            updated = true;
            return incoming;
        }

        public static LangDictionary Merge(LangDictionary original, LangDictionary incoming, ref bool updated) {
            if (incoming == null) {
                return original;
            }

            // With no original, a new dictionary is filled from incoming and counted as an update
            // even when incoming is empty.
            if (original == null) {
                updated = true;
                LangDictionary rval = new LangDictionary();
                Merge(rval, incoming);
                return rval;
            }

            if (Merge(original, incoming)) {
                updated = true;
            }
            return original;
        }

		public static System.Collections.Generic.Dictionary<K, V> Merge<K, V>(System.Collections.Generic.Dictionary<K, V> original, System.Collections.Generic.Dictionary<K, V> incoming, ref bool updated) {
            if (incoming == null) {
                return original;
            }

            if (original == null) {
                updated = true;
                var rval = new System.Collections.Generic.Dictionary<K,V>();
                Merge(rval, incoming);
                return rval;
            }

            if (Merge(original, incoming)) {
                updated = true;
            }
            return original;
        }

        public static bool Merge<K, V>(IDictionary<K, V> original, IDictionary<K, V> incoming) {
            if (original == null) {
                throw new ArgumentNullException("original");
            }
            if (incoming == null) {
                return false;
            }

            bool updated = false;
            foreach (var key in incoming.Keys) {
                // Example: original {en:"a", de:"x"} and incoming {en:"b", fr:"c"} become {en:"b",
                // de:"x", fr:"c"} and the method returns true; incoming values equal by
                // object.Equals change nothing.
                if (!original.ContainsKey(key) || !object.Equals(original[key], incoming[key])) {
                    original[key] = incoming[key];
                    updated = true;
                }
            }
            return updated;
        }
    }
}
