using System;
using System.Collections.Generic;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Expects fields to be named either in camel case or starting with an underscore, e.g. anId, disallowWrapping.
    /// </summary>
    public class ExternalIdFieldsInfo
    {
        private static readonly BindingFlags FieldBindingFlags = BindingFlags.Public | BindingFlags.Instance;
        private static readonly BindingFlags DefaultFieldValueBindingFlags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        /// <summary>
        /// Fully qualified list of all fields, sorted by ordinal string comparison.
        /// </summary>
        public IList<string> AllFields { get; private set; }
        /// <summary>
        /// Mapping of normalized names to fully qualified names, casing doesn't matter and underscores are ignored.
        /// </summary>
        public IDictionary<string, string> NormalizedFields { get; private set; }
        /// <summary>
        /// Fully qualified list of ordinal-sorted fields that are required to be specified explicitly
        /// (don't have defaults, mutable or immutable).
        /// </summary>
        public IList<string> ExplicitFields { get; private set; }
        /// <summary>
        /// Fully qualified list of ordinal-sorted fields that have defaults (regular or low-pri).
        /// </summary>
        public IList<string> AllDefaultableFields { get; private set; }
        /// <summary>
        /// Fully qualified list of ordinal-sorted fields that have regular (immutable) defaults.
        /// </summary>
        public IList<string> RegularDefaultFields { get; private set; }
        /// <summary>
        /// Fully qualified list of ordinal-sorted fields that have low-priority (configurable) defaults.
        /// </summary>
        public IList<string> LowpriDefaultFields { get; private set; }
        /// <summary>
        /// Mapping of fully qualified field names to default values (if and only if it has a default).
        /// </summary>
        public IDictionary<string, object> DefaultFieldValues { get; private set; }

        public ExternalIdFieldsInfo(ExternalId externalId)
        {
            Type type = externalId.GetType();

            // Only public instance fields are ID fields; public static fields are looked up as
            // their defaults.
            FieldInfo[] fields = type.GetFields(FieldBindingFlags);

            AllFields = new List<String>();
            NormalizedFields = new Dictionary<String, String>();

            ExplicitFields = new List<String>();
            AllDefaultableFields = new List<string>();
            RegularDefaultFields = new List<string>();
            LowpriDefaultFields = new List<string>();
            DefaultFieldValues = new Dictionary<string, object>();

            foreach (FieldInfo field in fields)
            {
                AllFields.Add(field.Name);
                string normalizedName = NormalizeFieldName(field.Name);
                // Names that differ only by case or underscores collide once normalized, because
                // lookups by normalized name would be ambiguous.
                if (NormalizedFields.ContainsKey(normalizedName))
                {
                    throw new InvalidOperationException(String.Format("The name of field {0} is too similar to another field's name", field.Name));
                }
                NormalizedFields.Add(normalizedName, field.Name);

                string defaultFieldName = FieldToDefaultName(field.Name);
                // The default is a public static field named from the field. Example: field anId
                // maps to DEFAULT__AN_ID, assuming the converter puts an underscore before each
                // capital.
                FieldInfo defaultField = type.GetField(defaultFieldName, DefaultFieldValueBindingFlags);

                if (defaultField != null)
                {
                    AllDefaultableFields.Add(field.Name);
                    RegularDefaultFields.Add(field.Name);
                    // The value is read from a static field, so the instance argument is ignored.
                    DefaultFieldValues[field.Name] = defaultField.GetValue(this);
                }

                string lowpriDefaultFieldName = FieldToLowPriName(field.Name);
                FieldInfo lowpriDefaultField = type.GetField(lowpriDefaultFieldName, DefaultFieldValueBindingFlags);

                if (lowpriDefaultField != null)
                {
                    // A field may have one kind of default, not both, so DefaultFieldValues never
                    // holds two candidate values for a field.
                    if (defaultField != null)
                    {
                        throw new InvalidOperationException(String.Format("Field {0} is marked as both a regular- and low-priority default field.", field.Name));
                    }

                    AllDefaultableFields.Add(field.Name);
                    LowpriDefaultFields.Add(field.Name);
                    DefaultFieldValues[field.Name] = lowpriDefaultField.GetValue(this);
                }

                // A field with neither default must always be given explicitly.
                if (defaultField == null && lowpriDefaultField == null)
                {
                    ExplicitFields.Add(field.Name);
                }
            }

            ((List<string>)AllFields).Sort();
            ((List<string>)AllDefaultableFields).Sort();
            ((List<string>)ExplicitFields).Sort();
            ((List<string>)RegularDefaultFields).Sort();
            ((List<string>)LowpriDefaultFields).Sort();
        }

        public static String NormalizeFieldName(string unnormalizedName)
        {
            // Example: "_AnId" and "anid" both normalize to "anid".
            String normalized = unnormalizedName.Replace("_", "").ToLowerInvariant();
            return normalized;
        }

        private static String FieldToDefaultName(String fieldName)
        {
            String defaultFieldName = "DEFAULT__" + CommonFunctions.CamelCaseToUnderscores(fieldName).ToUpperInvariant();
            return defaultFieldName;
        }

        private static String FieldToLowPriName(String fieldName)
        {
            String defaultFieldName = "DEFAULT_LOWPRI__" + CommonFunctions.CamelCaseToUnderscores(fieldName).ToUpperInvariant();
            return defaultFieldName;
        }
    }
}
