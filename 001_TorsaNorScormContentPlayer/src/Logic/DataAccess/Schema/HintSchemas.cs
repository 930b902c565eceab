/*
 * Decides which tables count as known and collects column type hints for them. It draws on a list
 * of reference schemas, a set of manual table names, and include and exclude filters on schema
 * names. Table names are first mapped to canonical form through the TableMapping, and every name
 * set compares case-insensitively. Callers fill these through the Add methods and then query
 * IsTableRecognized or GetTypeHints. TypeHints then picks the first stored type that matches one
 * of the requested parameter types.
 */
using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema {
    public class HintSchemas {
        private readonly TableMapping tableMapping;
        /// <summary>
        /// Searched in insertion order. For recognition, the first schema that contains the table
        /// decides the outcome.
        /// </summary>
        private readonly IList<SchemaInfo> hintSchemas = new List<SchemaInfo>();
        private readonly ICollection<string> manualHints = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly ICollection<string> includeSchemas = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly ICollection<string> excludeSchemas = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public HintSchemas(TableMapping mapping) {
            tableMapping = mapping;
        }

        public void AddHintSchema(SchemaInfo schema) {
            if (schema == null) {
                throw new ArgumentNullException("schema");
            }
            hintSchemas.Add(schema);
        }

        public void AddManualTableHints(string tableName) {
            if (string.IsNullOrEmpty(tableName)) {
                throw new ArgumentNullException("tableName");
            }
            // Stored as given, not canonicalized. IsTableRecognized matches it case-insensitively
            // against the canonical name.
            manualHints.Add(tableName);
        }

        public void AddIncludeSchema(string schemaName) {
            if (string.IsNullOrEmpty(schemaName)) {
                throw new ArgumentNullException("schemaName");
            }
            includeSchemas.Add(schemaName);
        }

        public void AddExcludeSchema(string schemaName) {
            if (string.IsNullOrEmpty(schemaName)) {
                throw new ArgumentNullException("schemaName");
            }
            excludeSchemas.Add(schemaName);
        }

        /// <summary>
        /// A manual hint wins outright. Otherwise the first hint schema holding the table decides:
        /// a schema name in the exclude set gives false, and an empty include set accepts any
        /// schema. Example: with include set {dbo}, a table found in schema audit gives false. A
        /// table found in no schema also gives false.
        /// </summary>
        public bool IsTableRecognized(string tableName) {
            tableName = tableMapping.GetCanonicalName(tableName);
            if (manualHints.Contains(tableName)) {
                return true;
            }
            foreach (SchemaInfo schema in hintSchemas) {
                if (schema.HasTable(tableName)) {
                    TableInfo table = schema.GetTable(tableName);
                    if (excludeSchemas.Count > 0 && !string.IsNullOrEmpty(table.SchemaName) &&
                         excludeSchemas.Contains(table.SchemaName)) {
                        return false;
                    }
                    return ((includeSchemas.Count <= 0) || includeSchemas.Contains(table.SchemaName));
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the column's type from every hint schema that has both the table and the
        /// column, in schema order, so types from earlier schemas come first. The table name is
        /// canonicalized, but the column name is passed through as given.
        /// </summary>
        public TypeHints GetTypeHints(string tableName, string columnName) {
            tableName = tableMapping.GetCanonicalName(tableName);
            TypeHints result = new TypeHints();
            foreach (SchemaInfo schema in hintSchemas) {
                if (schema.HasTable(tableName)) {
                    TableInfo table = schema.GetTable(tableName);
                    if (table.HasColumn(columnName)) {
                        result.AddTypeHint(table.GetColumn(columnName).TypeDefinition);
                    }
                }
            }
            return result;
        }

        public class TypeHints {
            public void AddTypeHint(TypeDefinition type) {
                if (type == null) {
                    throw new ArgumentNullException("type");
                }
                hints.Add(type);
            }

            /// <summary>
            /// The order of the stored hints takes priority over the order of the arguments. With
            /// hints [VARCHAR, NVARCHAR] and a request for (NVARCHAR, VARCHAR), the VARCHAR hint is
            /// returned. Returns null when no hint matches or no types are passed.
            /// </summary>
            public TypeDefinition GetFirstMatching(params SPParamType[] paramTypes) {
                foreach (TypeDefinition type in hints) {
                    foreach (SPParamType paramType in paramTypes) {
                        if (type.ParamType == paramType) {
                            return type;
                        }
                    }
                }
                return null;
            }

            private readonly IList<TypeDefinition> hints = new List<TypeDefinition>();
        }
    }
}
