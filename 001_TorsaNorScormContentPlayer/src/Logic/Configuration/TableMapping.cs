using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{

    /// <summary>
    /// This class represents the complete mapping of the Modules, Tables, Columns and Stored Procedure names in our
    /// engine schema to custom names used by a particular client. It can be constructed by mapping one canonical schema
    /// name to one custom client name at a time, or a default instance with a 1:1 mapping for all the engine schema tables
    /// can be created.
    /// </summary>
    public class TableMapping
    {
        private readonly bool _validateEngineTables;

        // canonical names to custom client names
        private readonly IDictionary<string, string> _canonicalToCustom;

        // custom client names to canonical names
        private readonly IDictionary<string, string> _customToCanonical;

        /// <summary>
        /// Constructs an empty table mapping. Use the <see cref="RegisterMapping"/> method to add
        /// one canonical name to custom name at a time
        /// </summary>
        public TableMapping() : this(true)
        {
        }

        /// <summary>
        /// Constructs an empty table mapping. Use the <see cref="RegisterMapping"/> method to add
        /// one canonical name to custom name at a time
        /// </summary>
        /// <param name="validateAgainstEngineTables">whether to validate registered canonical and custom names
        /// against known canonical engine names</param>
        public TableMapping(bool validateAgainstEngineTables)
        {
            _canonicalToCustom = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _customToCanonical = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            _validateEngineTables = validateAgainstEngineTables;
        }
        
        /// <summary>
        /// Constructs a new table mapping that is preinitialized with the mappings defined in <paramref name="mapping"/>
        /// </summary>
        /// <param name="mapping">The TableMapping instance to copy</param>
        public TableMapping(TableMapping mapping) : this(mapping._validateEngineTables)
        {
            // Copies go through RegisterMapping, so every entry is checked again against the
            // current schema when the source validated tables.
            foreach (string canonicalName in mapping._canonicalToCustom.Keys)
            {
                RegisterMapping(canonicalName, mapping._canonicalToCustom[canonicalName]);
            }
        }

        /// <summary>
        /// Registers a single table name mapping with this customization. The canonical table name must already be known
        /// to the engine, the custom name will be used instead of the canonical name in all of our schema names.
        /// </summary>
        /// <param name="canonicalTableName">Required, must already be a known engine schema table or column name in <see cref="SchemaInfo.Current"/></param>
        /// <param name="customTableName">Required.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="canonicalTableName"/> or <paramref name="customTableName"/> are null, blank or empty</exception>
        /// <exception cref="ArgumentException">If <paramref name="canonicalTableName"/> is not a canonical engine schema table/column name defined in <see cref="SchemaInfo.Current"/></exception>
        /// <exception cref="InvalidOperationException">If <paramref name="canonicalTableName"/> or <paramref name="customTableName"/> is already used in another mapping</exception>
        public void RegisterMapping(string canonicalTableName, string customTableName)
        {
            if (string.IsNullOrEmpty(canonicalTableName))
            {
                throw new ArgumentNullException("canonicalTableName");
            }
            if (string.IsNullOrEmpty(customTableName))
            {
                throw new ArgumentNullException("customTableName");
            }
            if (_validateEngineTables && !SchemaInfo.Current.HasTable(canonicalTableName))
            {
                throw new ArgumentException("No such engine table: " + canonicalTableName, "canonicalTableName");
            }
            // A custom name equal to an engine table would be ambiguous during translation in
            // either direction.
            if (_validateEngineTables && SchemaInfo.Current.HasTable(customTableName))
            {
                throw new ArgumentException("Cannot use " + customTableName + " as a custom engine table name, " +
                                            "since it is itself an engine table name");
            }
            // Compared in lowercase to match the ignore-case dictionaries; for example "Users"
            // mapped to "USERS" is rejected.
            if (canonicalTableName.ToLowerInvariant() == customTableName.ToLowerInvariant())
            {
                throw new ArgumentException("canonicalTableName and customTableName were the same: " + canonicalTableName);
            }
            // Both dictionaries are checked so that no name is ever both a canonical and a custom
            // name; that keeps the lookups in both directions one-to-one.
            if (_canonicalToCustom.ContainsKey(canonicalTableName) || _customToCanonical.ContainsKey(canonicalTableName))
            {
                throw new InvalidOperationException("cannot register mapping for canonical table name " + canonicalTableName + "; name already in use");
            }
            if(_customToCanonical.ContainsKey(customTableName) || _canonicalToCustom.ContainsKey(customTableName))
            {
                throw new InvalidOperationException("cannot register mapping with custom table name " + customTableName + "; name already in use");
            }

            _canonicalToCustom.Add(canonicalTableName, customTableName);
            _customToCanonical.Add(customTableName, canonicalTableName);
        }

        /// <summary>
        /// Removes any mapping for a known canonical engine name, if any exists.
        /// </summary>
        /// <param name="canonicalTableName">The name of the canonical table to remove a mapping for</param>
        /// <exception cref="ArgumentNullException">If <paramref name="canonicalTableName"/> is null or empty.</exception>
        public void DeregisterMapping(string canonicalTableName)
        {
            if (string.IsNullOrEmpty(canonicalTableName))
            {
                throw new ArgumentNullException("canonicalTableName");
            }
            if(!_canonicalToCustom.ContainsKey(canonicalTableName))
            {
                return;
            }
            // The reverse entry is removed first while the forward entry still gives its custom
            // name.
            _customToCanonical.Remove(_canonicalToCustom[canonicalTableName]);
            _canonicalToCustom.Remove(canonicalTableName);
        }

        /// <summary>
        /// Gets the number of individual mappings registered
        /// </summary>
        public int Count
        {
            get
            {
                return _canonicalToCustom.Count;
            }
        }

        /// <summary>
        /// Gets a collection of all canonical table names mapped by this instance
        /// </summary>
        public IList<string> MappedCanonicalNames
        {
            get
            {
                return new List<string>(_canonicalToCustom.Keys);
            }
        }

        /// <summary>
        /// Gets a collection of all the custom names represented by this instance
        /// </summary>
        public IList<string> CustomNames
        {
            get
            {
                return new List<string>(_customToCanonical.Keys);
            }
        }

        /// <summary>
        /// Indicates whether the supplied canonical name is mapped in this instance.
        /// </summary>
        /// <param name="canonicalTableName">Required, cannot be null or empty</param>
        /// <exception cref="ArgumentNullException">If <paramref name="canonicalTableName"/> is null or empty</exception>
        public bool IsCanonicalNameMapped(string canonicalTableName)
        {
            if (string.IsNullOrEmpty(canonicalTableName))
            {
                throw new ArgumentNullException("canonicalTableName");
            }
            return _canonicalToCustom.ContainsKey(canonicalTableName);
        }

        /// <summary>
        /// Indicates whether the supplied custom name is represented in this instance
        /// </summary>
        /// <param name="customTableName">Required, cannot be null or empty</param>
        /// <exception cref="ArgumentNullException">If <paramref name="customTableName"/> is null or empty</exception>
        public bool IsCustomNameMapped(string customTableName)
        {
            if (string.IsNullOrEmpty(customTableName))
            {
                throw new ArgumentNullException("customTableName");
            }
            return _customToCanonical.ContainsKey(customTableName);
        }

        /// <summary>
        /// Gets the name that the supplied canonical table name maps to in this instance. If the canonical name is not mapped,
        /// this method returns the same name that was passed in.
        /// </summary>
        /// <param name="canonicalTableName">Required, cannot be null or empty</param>
        /// <exception cref="ArgumentNullException">If <paramref name="canonicalTableName"/> is null or empty</exception>
        public string GetCustomName(string canonicalTableName)
        {
            if (string.IsNullOrEmpty(canonicalTableName))
            {
                throw new ArgumentNullException("canonicalTableName");
            }
            // Unmapped names pass through unchanged, so callers may translate any table name
            // without checking IsCanonicalNameMapped first.
            return _canonicalToCustom.ContainsKey(canonicalTableName) ? _canonicalToCustom[canonicalTableName] : canonicalTableName;
        }

        /// <summary>
        /// Gets the canonical engine table name that the custom name maps to in this mapping instance. If the supplied
        /// table name is not a mapped custom name, the same name is returned.
        /// </summary>
        /// <param name="customTableName">Required, cannot be null or empty</param>
        /// <exception cref="ArgumentNullException">If <paramref name="customTableName"/> is null or empty</exception>
        public string GetCanonicalName(string customTableName)
        {
            if (string.IsNullOrEmpty(customTableName))
            {
                throw new ArgumentNullException("customTableName");
            }
            return _customToCanonical.ContainsKey(customTableName) ? _customToCanonical[customTableName] : customTableName;
        }
    }
}
