/*
 * Rewrites SQL text so references to known table names carry a schema prefix. The constructor
 * builds one case-insensitive regex over the table list, and ModifyQuery replaces every match; an
 * empty schema or empty list leaves queries untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess {
    public class SchemaPrefixQueryModifier : IQueryModifier {
        public string Schema { get; private set; }
        private ICollection<string> KnownTables { get; set; }
        private Regex TableSearchRegex { get; set; }

        private readonly bool _bypass;

        public SchemaPrefixQueryModifier(string schema, IList<string> tables) {
            Schema = (schema ?? "").TrimEnd('.');
            KnownTables = new HashSet<string>(tables, StringComparer.OrdinalIgnoreCase);
            _bypass = string.IsNullOrEmpty(schema) || tables.Count == 0;
            if (!_bypass) {
                TableSearchRegex = GenerateRegex(Schema, tables);
            }
        }

        private static Regex GenerateRegex(string schema, IList<string> tables) {
            var regVal = new StringBuilder();

            // Group 1 swallows an existing schema prefix so it is not doubled; group 2 is the
            // table name plus any bracket, double-quote or backtick quoting.
            regVal.Append("(").Append(schema).Append("\\.)?")
                .Append("([\\[\"`]?\\b(");
            foreach (string table in tables) {
                regVal.Append(table).Append("|");
            }
            // Drops the trailing "|"; the list is non-empty here, since zero tables sets bypass.
            regVal.Remove(regVal.Length - 1, 1);
            regVal.Append(")\\b[\\]\"`]?)");

            return new Regex(regVal.ToString(), RegexOptions.IgnoreCase);
        }

        public string ModifyQuery(string query) {
            if (_bypass)
                return query;

            // With schema "dbo" and table Users, "FROM [Users]" becomes "FROM dbo.[Users]", and
            // "FROM dbo.Users" stays "FROM dbo.Users".
            return TableSearchRegex.Replace(query, Schema + ".$2");
        }
    }
}
