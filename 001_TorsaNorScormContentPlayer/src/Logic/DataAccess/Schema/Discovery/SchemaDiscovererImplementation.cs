using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery
{
    /// <summary>
    /// The DBMS-specific half of SchemaDiscoverer: reads tables, columns, keys, indices and foreign keys of the
    /// schema the factory points at (its schema prefix names the schema; without one, the connection's own).
    /// </summary>
    public abstract class SchemaDiscovererImplementation
    {
        protected SchemaDiscovererImplementation(DataHelperFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            DataHelperFactory = factory;
        }

        public DataHelperFactory DataHelperFactory { get; private set; }

        /// <summary>The schema prefix as the factory has it, e.g. "engine.".</summary>
        protected string SchemaPrefix
        {
            get { return DataHelperFactory.SchemaPrefix; }
        }

        /// <summary>The schema's name: the prefix without its separator and quotes; null without a prefix.</summary>
        protected string Schema
        {
            get
            {
                if (string.IsNullOrEmpty(SchemaPrefix))
                {
                    return null;
                }
                return SchemaPrefix.TrimEnd('.').Trim('"', '[', ']', '`');
            }
        }

        public abstract bool DoesTableExist(string tableName);

        public abstract bool DoesColumnExist(string tableName, string columnName);

        public abstract bool DoesForeignKeyExist(string fkName);

        public abstract IList<string> GetTableNames();

        public abstract IList<ColumnInfo> GetColumns(string tableName, HintSchemas hints);

        /// <summary>The table's primary key, or null when it has none.</summary>
        public abstract IndexInfo GetPrimaryKey(string tableName);

        /// <summary>The table's indices other than the primary key.</summary>
        public abstract IList<IndexInfo> GetIndices(string tableName);

        public abstract IList<ForeignKeyInfo> GetForeignKeys();

        /// <summary>Last touches on a discovered table, once its columns, key and indices are read.</summary>
        public virtual void CustomizeTableInfo(TableInfo tableInfo)
        {
        }

        protected static IList<string> DbRowsToStrings(DbRow[] rows, string columnName)
        {
            IList<string> result = new List<string>(rows.Length);
            foreach (DbRow row in rows)
            {
                result.Add(row.GetString(columnName));
            }
            return result;
        }

        /// <summary>A SQL string literal of the value.</summary>
        protected static string QuoteString(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Removes whitespace and parentheses that enclose the whole text, e.g. " ((0)) " gives "0" but
        /// "(1) + (2)" stays as it is.
        /// </summary>
        protected static string StripOuterParenthesesAndWhitespace(string value)
        {
            string result = value.Trim();
            while (result.Length >= 2 && result[0] == '(' && result[result.Length - 1] == ')' && EnclosesWhole(result))
            {
                result = result.Substring(1, result.Length - 2).Trim();
            }
            return result;
        }

        private static bool EnclosesWhole(string value)
        {
            int depth = 0;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '(')
                {
                    depth++;
                }
                else if (value[i] == ')')
                {
                    depth--;
                    if (depth == 0 && i < value.Length - 1)
                    {
                        return false;
                    }
                }
            }
            return depth == 0;
        }
    }
}
