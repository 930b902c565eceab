/*
 * Resolves a declared type name to a Type through a dictionary filled with the indexer. A null
 * name gives the default type. A name with no mapping gives the default type only when the
 * constructor flag is set, and otherwise throws ArgumentException. Mappings must be registered
 * before ResolveSubclass is called.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class DictionaryLookupStrategy : ISubclassLookupStrategy
    {
        private readonly IDictionary<string, Type> _typeMappings;
        private readonly bool _defaultWhenNotFound;

        private Type DefaultType { get; set; }
        /// <summary>
        /// With this constructor the flag is false, so resolving an unmapped name throws instead of
        /// falling back.
        /// </summary>
        public DictionaryLookupStrategy(Type defaultType) : this(defaultType, false)
        { }

        public DictionaryLookupStrategy(Type defaultType, bool defaultWhenNotFound)
        {
            DefaultType = defaultType;
            _typeMappings = new Dictionary<string, Type>();
            _defaultWhenNotFound = defaultWhenNotFound;
        }

        /// <summary>
        /// The setter replaces any existing mapping for the same name. The getter throws
        /// KeyNotFoundException for an unmapped name.
        /// </summary>
        public Type this[string typeName]
        {
            get { return _typeMappings[typeName]; }
            set { _typeMappings[typeName] = value; }
        }

        public bool ContainsKey(string typeName)
        {
            return _typeMappings.ContainsKey(typeName);
        }

        /// <summary>
        /// Null is checked first because the dictionary lookup cannot take a null key.
        /// </summary>
        public Type ResolveSubclass(string declaredType)
        {
            if (declaredType == null)
            {
                return DefaultType;
            }
            if (!ContainsKey(declaredType))
            {
                if (_defaultWhenNotFound)
                {
                    return DefaultType;
                }
                throw new ArgumentException("Declared type '" + declaredType + "' not recognized by subclass resolver");
            }
            return this[declaredType];
        }
    }
}
