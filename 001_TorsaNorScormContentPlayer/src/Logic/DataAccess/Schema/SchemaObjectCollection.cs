/*
 * Keeps schema objects both in insertion order and in a case-insensitive name map, so callers can
 * look items up by position or by name. The list holds every added item, duplicates included,
 * while the map keeps only the first item for each name. Duplicates reports the names that
 * collide, and Remove clears a name from both stores.
 */
#region using

using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema
{
    public class SchemaObjectCollection<T> where T:ISchemaObject
    {
        private readonly IList<T> contents = new List<T>();
        private readonly IDictionary<string, T> map = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        private static readonly ILogger Logger =
            LoggingFacade.GetLogger("TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.SchemaObjectCollection");

        /// <summary>
        /// Adding an item named "Users" after one named "USERS" appends it to the list but leaves
        /// the map pointing at the first, so this["users"] still returns the first item.
        /// </summary>
        public void Add(T item)
        {
            if (!map.ContainsKey(item.Name)) {
                map.Add(item.Name, item);
            }
            contents.Add(item);
        }

        public bool ContainsKey(string name)
        {
            return map.ContainsKey(name);
        }

        /// <summary>
        /// Removes every list entry with the name, not only the first: for [A, a, B], Remove("A")
        /// drops both A and a. The i-- makes the loop check the same index again after RemoveAt
        /// shifts the later items down.
        /// </summary>
        public void Remove(string name)
        {
            map.Remove(name);
            for (int i = 0; i < contents.Count; i++)
            {
                T t = contents[i];
                if (t.Name.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    contents.RemoveAt(i);
                    i--;
                }
            }
        }

        public T this[string name]
        {
            get { return map[name]; }
        }

        public T this[int i]
        {
            get { return contents[i]; }
        }

        public IList<T> CopyContents()
        {
            return new List<T>(contents);
        }

        public IList<string> Keys()
        {
            return new List<string>(map.Keys);
        }

        /// <summary>
        /// Returns the live list, so callers see later changes, whereas CopyContents returns a
        /// snapshot.
        /// </summary>
        public IEnumerable<T> AsEnumerable()
        {
            return contents;
        }

        public ICollection<string> Duplicates()
        {
            ICollection<string> toReturn = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            ICollection<string> unique = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (T item in contents) {
                if (unique.Contains(item.Name)) {
                    toReturn.Add(item.Name);
                }
                else {
                    unique.Add(item.Name);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Compares only the name maps, so list entries beyond the first for each name play no
        /// part, and items are compared with object.Equals.
        /// </summary>
        public bool ElementsEqual(SchemaObjectCollection<T> other)
        {
            if (other == null) {
                Logger.Debug("SchemaObjectCollection.ElementsEqual: null input");
                return false;
            }

            if (map.Count != other.map.Count) {
                Logger.DebugFormat("SchemaObjectCollection.ElementsEqual: different lengths - {0} != {1}", map.Count, other.map.Count);
                return false;
            }

            foreach (String key in map.Keys) {
                if (!other.map.ContainsKey(key)) {
                    Logger.DebugFormat("SchemaObjectCollection.ElementsEqual: other doesn't contain {0}", key);
                    return false;
                }

                if (!Equals(map[key], other.map[key])) {
                    Logger.DebugFormat("SchemaObjectCollection.ElementsEqual: different values for {0} - {1} != {2}", key, map[key], other.map[key]);
                    return false;
                }
            }

            Logger.DebugFormat("SchemaObjectCollection.ElementsEqual: returned true");
            return true;
        }
    }
}
