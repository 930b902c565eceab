/*
 * Answers existence checks and table listing with queries against INFORMATION_SCHEMA, leaving
 * columns, keys and indices to subclasses. Each query gets the schema from SchemaExpression, which
 * string.Format splices into the SQL text, while table, column and key names are bound as
 * parameters built by NameParam with the subclass's NameType. Count and Rows each ask the factory
 * for a new data helper and run one statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery
{
    /// <summary>
    /// The half of a schema discoverer that MySQL and SQL Server share: tables, columns and foreign keys looked up in
    /// INFORMATION_SCHEMA, in the schema that SchemaExpression names, with names passed as NameType parameters.
    /// </summary>
    public abstract class InformationSchemaDiscovererImplementation : SchemaDiscovererImplementation
    {
        protected InformationSchemaDiscovererImplementation(DataHelperFactory factory)
            : base(factory) {}

        /// <summary>The SQL that names the schema: the prefix's schema, or the connection's own.</summary>
        protected abstract string SchemaExpression { get; }

        /// <summary>The parameter type of table, column and key names.</summary>
        protected abstract SPParamType NameType { get; }

        /// <summary>
        /// The type comes from the subclass, so the MySQL and SQL Server discoverers bind names as
        /// VARCHAR and NVARCHAR respectively.
        /// </summary>
        protected SPParam NameParam(string name, string value)
        {
            return new SPParam(name, value, NameType);
        }

        protected int Count(string sql, params SPParam[] parameters)
        {
            // The params array is wrapped in an ArrayList, the form the data helper's execute
            // methods take.
            return DataHelperFactory.CreateDataHelper().ExecuteSQLReturnInt(sql, new ArrayList(parameters));
        }

        protected DbRow[] Rows(string sql, params SPParam[] parameters)
        {
            return DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, new ArrayList(parameters));
        }

        public override bool DoesTableExist(string tableName)
        {
            // Null and empty names are both refused with ArgumentNullException before any query
            // runs.
            if (String.IsNullOrEmpty(tableName)) {
                throw new ArgumentNullException("tableName");
            }
            // Any matching row makes the count positive and the answer true; zero rows gives
            // false.
            return Count(string.Format(@"
                SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES
                WHERE TABLE_SCHEMA = {0} AND TABLE_NAME = @table_name", SchemaExpression),
                NameParam("table_name", tableName)) > 0;
        }

        public override bool DoesColumnExist(string tableName, string columnName)
        {
            if (String.IsNullOrEmpty(tableName)) {
                throw new ArgumentNullException("tableName");
            }
            if (String.IsNullOrEmpty(columnName)) {
                throw new ArgumentNullException("columnName");
            }
            return Count(string.Format(@"
                SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS
                WHERE TABLE_SCHEMA = {0} AND TABLE_NAME = @table_name AND COLUMN_NAME = @column_name", SchemaExpression),
                NameParam("table_name", tableName), NameParam("column_name", columnName)) > 0;
        }

        public override bool DoesForeignKeyExist(string fkName)
        {
            if (String.IsNullOrEmpty(fkName)) {
                throw new ArgumentNullException("fkName");
            }
            // Only FOREIGN KEY constraints count, so a primary or unique key of the same name
            // gives false.
            return Count(string.Format(@"
                SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS
                WHERE CONSTRAINT_SCHEMA = {0} AND CONSTRAINT_TYPE = 'FOREIGN KEY' AND CONSTRAINT_NAME = @fk_name",
                SchemaExpression), NameParam("fk_name", fkName)) > 0;
        }

        public override IList<string> GetTableNames()
        {
            // TABLE_TYPE = 'BASE TABLE' leaves views out; the alias gives DbRowsToStrings the
            // column name it reads.
            return DbRowsToStrings(Rows(string.Format(@"
                SELECT TABLE_NAME AS table_name FROM INFORMATION_SCHEMA.TABLES
                WHERE TABLE_SCHEMA = {0} AND TABLE_TYPE = 'BASE TABLE'", SchemaExpression)), "table_name");
        }
    }
}
