using System;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery
{
    /// <summary>
    /// Wraps an implemenation of Schema Discovery and uses it to obtain database schema information, which is 
    /// encapsulated into SchemaInfo, TableInfo, ColumnInfo, IndexInfo, and ForeignKeyInfo instances.
    /// 
    /// This class holds 'hints' which it supplies to the implementation, which considers the current database
    /// row type info and normalizes it against the database row type information that's been hinted.
    /// 
    /// Originally, this concept existed because Sql Server connections would always return UNICODE (NVARCHAR, NTEXT)
    /// types for strings regardless of what they were defined as, which would not obtain the expected results
    /// if we only relied upon the database connection to give us the type.
    /// 
    /// Now, the hints also serve to normalize Oracle's tendency to alias some of its fairly Sql-incompatible types
    /// to the obscure Oracle-style types - for example, INTEGER may be turned into NUMBER(38).
    /// 
    /// By supplying hints (or leaving them blank), only schema information for tables that we care about in our
    /// SchemaInfo model is discovered - this can prevent us from receiving errors when discovering the Schema
    /// of a database that has provider-specific nonsense we didn't need, for example.
    /// 
    /// This class should never lie about the length of the database column - it should return exactly what the
    /// underlying implementation provides. Thus, if we are relying on Hibernate to create a VARCHAR(255),
    /// and the underlying Oracle implementation turns that alias into VARCHAR(4000) for some reason, we
    /// need to know about it and handle it in the Validation stage (where we determine, in this case,
    /// that the alias when 255 to VARCHAR is somewhat equivalent to a varchar column of any length)
    /// </summary>
    public class SchemaDiscoverer
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SchemaDiscoverer));
        private HintSchemas Hints { get; set; }
        private SchemaDiscovererImplementation Implementation { get; set; }
        private TableMapping TableMapping { get; set; }

        /// <summary>
        /// Picks the DBMS-specific discoverer and keeps the caller's table mapping for translating
        /// names itself.
        /// </summary>
        public SchemaDiscoverer(DataHelperFactory dhf)
        {
            TableMapping = dhf.TableMapping;
            // Use a clone so we can strip the tableMapping
            dhf = new DataHelperFactory(dhf);
            dhf.TableMapping = new TableMapping();
            dhf.UseTenancyWrapper = false;
            switch(dhf.UnderlyingDbms)
            {
                case Dbms.SqlServer:
                    Implementation = new SqlServerSchemaDiscovererImplementation(dhf);
                    break;
                case Dbms.Oracle:
                    Implementation = new OracleSchemaDiscovererImplemenation(dhf);
                    break;
                case Dbms.MySql:
                    Implementation = new MySqlSchemaDiscovererImplementation(dhf);
                    break;
                case Dbms.PostgreSql:
                    Implementation = new PostgreSqlSchemaDiscovererImplementation(dhf);
                    break;
                // Any DBMS without an implementation fails at construction.
                default:
                    throw new ArgumentException("persistenceEngine not recognized", "dhf");
            }
            ResetHintSchemas();
        }

        public bool IsEngineTenantDb
        {
            // Existence of this table is taken as the marker of a tenant database.
            get { return DoesTableExist("ScormRegistration"); }
        }

        // This is not 100% indicative, but is likely to be accurate in the majority of cases
        public bool IsEngineApiTenantDb
        {
            get { return DoesColumnExist("ScormRegistration", "api_registration_id");  }
        }

        /// <summary>
        /// Replaces all hint, include and exclude settings with a fresh set bound to the current
        /// mapping.
        /// </summary>
        public void ResetHintSchemas()
        {
            Hints = new HintSchemas(TableMapping);
        }

        public void AddHintSchema(SchemaInfo schema)
        {
            Hints.AddHintSchema(schema);
        }

        public void AddIncludeSchema(string schemaName)
        {
            Hints.AddIncludeSchema(schemaName);
        }

        public void AddExcludeSchema(string schemaName)
        {
            Hints.AddExcludeSchema(schemaName);
        }

        public bool DoesTableExist(string tableName)
        {
            // Canonical names are translated to their custom physical names before querying;
            // unmapped names pass through unchanged.
            if(TableMapping.IsCanonicalNameMapped(tableName)) 
            {
                tableName = TableMapping.GetCustomName(tableName);
            }
            return Implementation.DoesTableExist(tableName);
        }

        public bool DoesForeignKeyExist(string fkName)
        {
            // Foreign key names are not mapped, so the name is passed as given.
            return Implementation.DoesForeignKeyExist(fkName);
        }

        public bool DoesColumnExist(string tableName, string columnName)
        {
            if(TableMapping.IsCanonicalNameMapped(tableName)) 
            {
                tableName = TableMapping.GetCustomName(tableName);
            }
            return Implementation.DoesColumnExist(tableName, columnName);
        }

        public SchemaInfo Discover()
        {
            return Discover(false);
        }

        /// <summary>
        /// Tables are stored under canonical names; with filtering on, tables the hints do not
        /// recognize are skipped.
        /// </summary>
        public SchemaInfo Discover(bool filterUnrecognizedTables)
        {
            SchemaInfo schema = new SchemaInfo();

            foreach (string tableName in Implementation.GetTableNames())
            {
                string canonicalTableName = TableMapping.GetCanonicalName(tableName);
                if (filterUnrecognizedTables && !Hints.IsTableRecognized(canonicalTableName))
                {
                    continue;
                }

                if(tableName == canonicalTableName) {
                    Logger.DebugFormat("Discovered table {0}", tableName);    
                } else {
                    Logger.DebugFormat("Discovered table {0} ({1})", tableName, canonicalTableName);    
                }
                schema.AddTable(DiscoverTable(canonicalTableName));
            }

            foreach (ForeignKeyInfo fkInfo in Implementation.GetForeignKeys())
            {
                // A foreign key is kept if either end is recognized, so keys pointing into or out
                // of unrecognized tables still appear.
                if (filterUnrecognizedTables &&
                    !(Hints.IsTableRecognized(fkInfo.FromTable) || Hints.IsTableRecognized(fkInfo.ToTable)))
                {
                    continue;
                }
                Logger.DebugFormat("Discovered foreign key: {0}", fkInfo);
                // Table names are canonicalized here because the implementation returns physical
                // names.
                ForeignKeyInfo canonFkInfo = new ForeignKeyInfo(fkInfo.Name,
                    TableMapping.GetCanonicalName(fkInfo.FromTable),
                    fkInfo.FromColumns,
                    TableMapping.GetCanonicalName(fkInfo.ToTable),
                    fkInfo.ToColumns);
                schema.AddForeignKey(canonFkInfo);
            }

            // Discovered schema is validated and the results logged before it is returned.
            SchemaValidation.ValidateAndLog(schema, true);

            return schema;
        }

        /// <summary>
        /// Expects a canonical name and queries under the mapped custom name; the returned
        /// TableInfo keeps the canonical name.
        /// </summary>
        public TableInfo DiscoverTable(string tableName)
        {
            TableInfo tableInfo = new TableInfo(tableName);
            string customTableName = TableMapping.GetCustomName(tableName);

            foreach(ColumnInfo colInfo in Implementation.GetColumns(customTableName, Hints))
            {
                Logger.DebugFormat("Discovered column {0}.{1} ({2})", customTableName, colInfo.Name, colInfo);
                tableInfo.AddColumn(colInfo);
            }
            
            IndexInfo primaryKey = Implementation.GetPrimaryKey(customTableName);
            if (primaryKey != null)
            {
                Logger.DebugFormat("Discovered PK for {0}: {1}", customTableName, primaryKey);
                tableInfo.PrimaryKey = primaryKey;
            }

            foreach(IndexInfo indexInfo in Implementation.GetIndices(customTableName))
            {
                Logger.DebugFormat("Discovered Index for {0}: {1}", customTableName, indexInfo);
                tableInfo.AddIndex(indexInfo);
            }

            // Runs last so the DBMS-specific step sees the full set of columns, key and indexes.
            Implementation.CustomizeTableInfo(tableInfo);

            return tableInfo;
        }
    }
}
