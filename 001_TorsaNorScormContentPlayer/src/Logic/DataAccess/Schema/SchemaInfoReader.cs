using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema
{
    /// <summary>
    /// This class allows consumers to load DBMS independent schema information from an arbitrary xml file.
    /// </summary>
    public class SchemaInfoReader
    {
        /// <summary>
        /// The logger is shared by all instances and is handed to the default validator built in
        /// the constructor.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SchemaInfoReader));

        /// <summary>
        /// Tag matching ignores case, so an excluded "Dev" also drops elements tagged "dev".
        /// </summary>
        private readonly ICollection<string> excludedTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// ShouldIncludeElement compares this against each "dbms" attribute, and
        /// AddIdentityIndexIfNecessary checks it for MySQL, so set it before loading.
        /// </summary>
        public Dbms DbEngine { get; set; }

        /// <summary>
        /// Constructs a version of <see cref="SchemaInfoReader"/> with modified definitions.
        /// </summary>
        /// <param name="tenantIdLength">Length of all tenant ids - 1 means do not include the tenant_id.</param>
        public SchemaInfoReader(bool useGuidIds, int tenantIdLength)
        {
            UseGuidIds = useGuidIds;
            TenantIdLength = tenantIdLength;
            // The default validator only logs results. Assign another Validator, or null to skip
            // validation entirely.
            Validator = new LoggingSchemaValidationAction(Logger, false);
        }


        /// <summary>
        /// Validator to validate the results of the intake process before returning to the caller.
        /// </summary>
        /// By default this is set to an instance of <see cref="LoggingSchemaValidationAction"/> which only logs results.
        public ISchemaValidationAction Validator { get; set; }

        /// <summary>
        /// Reflects whether the identifiers in the schema will be GUIDs.  This is important for importing data from
        /// real marshall dumps (these are required not to have ids re-written), and because GUIDs can also make for
        /// efficient import of even long schemas into the database.
        /// </summary>
        public bool UseGuidIds { get; private set; }

        /// <summary>
        /// Determines the length of tenant ids, which control how many ids are reserved for each tenant.  This also
        /// effects the identifiers used in the results and import of data.  As such, changing the length changes
        /// what data can be imported and exported.
        /// </summary>
        public int TenantIdLength { get; private set; }

        /// <summary>
        /// Marks a tag that, if found within the tags attribute of a definition, will prevent that definition from
        /// becoming part of the schema.  Typically this is used to prevent dev-time schemas from being deployed to
        /// users.
        /// </summary>
        /// <param name="tag"></param>
        public void AddExcludedTag(string tag)
        {
            excludedTags.Add(tag);
        }

        private SchemaInfo CreateSchemaInfo()
        {
            // The id type and tenant type fixed here must match the "id" and "tenant" typedefs
            // that LoadTypeDefs builds from the same two settings.
            return new SchemaInfo(UseGuidIds ? SPParamType.GUID : SPParamType.INT,
                                  SPParamTypeHelper.GetIntegerType(TenantIdLength));
        }

        /// <summary>
        /// Loads a <see cref="SchemaInfo"/> object from an XmlDocument.  The information will be retrieved the
        /// old fashioned way with GetElementsByTagName.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        public SchemaInfo LoadSchema(XmlDocument xmlDocument)
        {
            SchemaInfo schema = CreateSchemaInfo();
            LoadIntoSchema(schema, xmlDocument);
            return schema;
        }

        /// <summary>
        /// Loads a <see cref="SchemaInfo"/> object from a string containing XML text.
        /// </summary>
        /// <param name="xmlText"></param>
        /// <returns></returns>
        public SchemaInfo LoadSchema(string xmlText)
        {
            return LoadSchema(XmlSafety.LoadUntrustedXmlFromString(xmlText));
        }

        /// <summary>
        /// Loads schema information for a given SCORM Engine version.
        /// </summary>
        /// <param name="xmlDocument">XmlDocument containing the information to be loaded into the schema.</param>
        /// <param name="current">The schema to which the schema will be loaded.</param>
        public void LoadIntoSchema(SchemaInfo current, XmlDocument xmlDocument)
        {
            // The format version is resolved before any loading, so an unknown format throws
            // before the schema is touched.
            ISchemaVersionHelper helper = GetVersionHelper(xmlDocument);
            DoLoadSchema(current, xmlDocument, helper);

            // Validation runs over the whole merged schema, not just the part loaded from this
            // document.
            if (Validator != null)
            {
                // Validate results before returning to caller.
                var validator = new SchemaValidationContext(Validator);
                validator.Validate(current);
            }
        }

        /// <summary>
        /// Loads schema information for a given SCORM Engine version.
        /// </summary>
        /// <param name="xmlText">Text of the XML instructions to load into the current schema definition.</param>
        /// <param name="current">The schema to which the schema will be loaded.</param>
        public void LoadIntoSchema(SchemaInfo current, string xmlText)
        {
            LoadIntoSchema(current, XmlSafety.LoadUntrustedXmlFromString(xmlText));
        }


        /// <summary>
        /// Loads schema information for a given SCORM Engine version.  Versions may be specified as strings such as
        /// 14.2, or use 'current' to refer to the very latest version.  This method will use the version of the XML
        /// schema file bundled with the library.
        /// </summary>
        /// <param name="versionId">The version to provide schema info for.</param>
        public SchemaInfo LoadSchemaInfoForVersion(string versionId)
        {
            SchemaInfo schema = CreateSchemaInfo();
            LoadVersionIntoSchema(schema, versionId);
            return schema;
        }

        /// <summary>
        /// Loads schema information for a given SCORM Engine version into the provided schema.  Versions may be
        /// specified as strings such as 14.2, or use 'current' to refer to the very latest version.  This method will
        /// use the version of the XML schema file bundled with the library.
        /// </summary>
        /// <param name="schema">The schema to which the schema will be merged.</param>
        /// <param name="versionId">The version to provide schema info for.</param>
        public void LoadVersionIntoSchema(SchemaInfo schema, string versionId)
        {
            // An empty string is rejected too, because it would name a resource with no version in
            // it.
            if (String.IsNullOrEmpty(versionId))
            {
                throw new ArgumentNullException("versionId");
            }

            Logger.DebugFormat("Loading schema for version {0}", versionId);

            // The version is lower-cased to form the resource name, so "Current" and "current"
            // load the same file.
            string schemaXml =
                ResourceUtil.GetResourceFileText("TorsaNor.Engine",
                                                 "TorsaNor.ScormContentPlayer.Logic.DataAccess.scormengine_" +
                                                 versionId.ToLowerInvariant() + ".xml");

            LoadIntoSchema(schema, schemaXml);
        }

        /// <summary>
        /// This method will load the latest definition of the schema.  Use when implementing partner code against
        /// the latest release of ScormEngine. When writing against an older release use LoadSchemaInfoForVersion()
        /// providing a specific version to load.
        /// </summary>
        /// <returns></returns>
        public SchemaInfo LoadCurrentSchema()
        {
            // schemaXml below is always empty, so the custom-schema merge never runs and this
            // returns the bundled "current" schema unchanged.
            SchemaInfo schema = LoadSchemaInfoForVersion("current");

            // User provided custom schema
            string schemaXml = "";
            if (!String.IsNullOrEmpty(schemaXml))
            {
                SchemaInfo customSchema = LoadSchema(schemaXml);
                schema.Merge(customSchema);
            }
            return schema;
        }

        private static string GetFormatVersion(XmlDocument xmlDocument)
        {
            if (xmlDocument.DocumentElement == null)
            {
                // Without a root element there is nowhere to read the format attribute from, so
                // the document is rejected.
                throw new System.IO.InvalidDataException("XmlDocument must contain a document element.");
            }
            XmlAttribute format = xmlDocument.DocumentElement.Attributes["format"];
            if (format == null)
            {
                // A missing format attribute means the document is treated as format 0.
                return "0.0";
            }
            return format.Value;
        }

        private static ISchemaVersionHelper GetVersionHelper(XmlDocument xmlDocument)
        {
            string formatVersion = GetFormatVersion(xmlDocument);
            // The comparison is exact, so "0" and "0.0" match but " 1.0" or "1.00" throw.
            switch (formatVersion)
            {
                case "0":
                case "0.0":
                    return new V0SchemaVersionHelper();
                case "1":
                case "1.0":
                    return new V1SchemaVersionHelper();
                default:
                    throw new System.IO.InvalidDataException("Unrecognized schema format version: " + formatVersion);
            }
        }

        private bool ShouldIncludeElement(XmlElement element)
        {
            if (element.HasAttribute("dbms"))
            {
                // The comparison ignores case, so dbms="mysql" matches Dbms.MySql.
                if (!element.GetAttribute("dbms").ToLowerInvariant().Equals(DbEngine.ToString().ToLowerInvariant()))
                {
                    Logger.DebugFormat("Excluding {0} from schema because the current DBMS ({1}) doesn't match the requirement of {2}.",
                                       element.HasAttribute("name") ? element.GetAttribute("name") : element.Name,
                                       DbEngine,
                                       element.GetAttribute("dbms"));
					
                    return false;
                }
            }

            // With no excluded tags, the tags attribute is never read.
            if (excludedTags.Count > 0)
            {
                // A missing tags attribute splits into one empty tag. Each tag is trimmed, so "a,
                // dev" still excludes on "dev".
                string[] tags = (element.HasAttribute("tags") ? element.GetAttribute("tags") : "").Split(',');
                foreach (string tag in tags)
                {
                    if (excludedTags.Contains(tag.Trim()))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void DoLoadSchema(SchemaInfo schema, XmlDocument document, ISchemaVersionHelper helper)
        {
            // First load all user defined typedef nodes.
            IDictionary<string, TypeDefinition> typeDefs = LoadTypeDefs(document, helper);

            // Then get all table groups.
            IList<XmlElement> tableGroupElements = helper.GetTableGroupElements(document);

            // Then get all global columns that are not part of a table group.
            IList<ColumnInfo> globalColumns = LoadGlobalColumns(document, typeDefs, helper);

            // Load all tables, columns, default primary keys and default indices that can be defined per table group.
            foreach (XmlElement tableGroupElement in tableGroupElements)
            {
                // The same filter is applied again in the foreign-key pass so that keys are only
                // loaded for groups whose tables were loaded.
                if (ShouldIncludeElement(tableGroupElement))
                {
                    LoadTablesAndColumns(tableGroupElement, tableGroupElements, globalColumns, typeDefs, schema, helper);
                }
            }

            // To enforce some sense of logical order we do foreign keys afterwards to support non-trivial cascade
            // definitions.  It would certainly be possible to support a chicken and egg situation where a foreign
            // key depends on another foreign key, but it'd be overkill.
            foreach (XmlElement tableGroupElement in tableGroupElements)
            {
                // This runs only after every table group has been loaded, so a foreign key can
                // point to a table defined in a later group.
                if (ShouldIncludeElement(tableGroupElement))
                {
                    LoadForeignKeys(tableGroupElement, schema, helper);
                }
            }
        }

        private IDictionary<string, TypeDefinition> LoadTypeDefs(XmlDocument document, ISchemaVersionHelper helper)
        {
            // Start with the small set of hard coded type definitions.
            IDictionary<string, TypeDefinition> typeDefs = new Dictionary<string, TypeDefinition>(StringComparer.OrdinalIgnoreCase);
            // The built-in typedefs come first. A typedef element in the XML with the same name
            // replaces them through the indexer below.
            typeDefs.Add("tenant", new TypeDefinition(SPParamTypeHelper.GetIntegerType(TenantIdLength)));

            TypeDefinition idTypeDef = UseGuidIds ? new TypeDefinition(SPParamType.GUID) : new TypeDefinition(SPParamType.INT);
            typeDefs.Add("id", idTypeDef);
            typeDefs.Add("foreign_id", idTypeDef);
            // With GUID ids this becomes a 36-character VARCHAR, the length of a hyphenated GUID
            // string. Otherwise it shares the int id definition.
            typeDefs.Add("id_or_int", UseGuidIds ? new TypeDefinition(SPParamType.VARCHAR, 36) : idTypeDef);

            // This creates a decimal typedef with the two values 10 and 7.
            typeDefs.Add("scorm_decimal", new TypeDefinition(10, 7));

            // The schema can contain definitions for all datatypes allowed within the database.
            foreach (XmlElement typeDefElement in helper.GetTypeDefs(document))
            {
                // An empty map is passed so that a typedef cannot build on another typedef. Its
                // type attribute is always parsed as a base type.
                ColumnInfo colInfo = GetColumnInfo(typeDefElement, new Dictionary<string, TypeDefinition>());
                // ColumnInfo is just a reasonable object to reuse to extract a TypeDefinition from an element.
                typeDefs[colInfo.Name] = colInfo.TypeDefinition;
            }
            return typeDefs;
        }

        private IList<ColumnInfo> LoadGlobalColumns(XmlDocument document, IDictionary<string, TypeDefinition> typeDefs, ISchemaVersionHelper helper)
        {
            // The version helper's hard-coded columns come first in every table's default columns.
            IList<ColumnInfo> globalColumns = new List<ColumnInfo>(helper.HardCodedColumns);

            foreach (XmlElement element in helper.GetGlobalColumnElements(document))
            {
                if (ShouldIncludeElement(element))
                {
                    globalColumns.Add(GetColumnInfo(element, typeDefs));
                }
            }

            return globalColumns;
        }

        private void LoadTablesAndColumns(XmlElement tableGroupElement, IList<XmlElement> tableGroupElements, IList<ColumnInfo> globalColumns, IDictionary<string, TypeDefinition> typeDefs, SchemaInfo schema, ISchemaVersionHelper helper)
        {
            IDictionary<string, XmlElement> tables = GetTableGroupAsDictionary(tableGroupElement, helper);
            // This is a copy, so group default columns never leak into the global list shared
            // across groups.
            IList<ColumnInfo> tableDefaultColumns = new List<ColumnInfo>(globalColumns);
            foreach (XmlElement element in helper.GetTableGroupDefaultColumns(tableGroupElement))
            {
                if (ShouldIncludeElement(element))
                {
                    tableDefaultColumns.Add(GetColumnInfo(element, typeDefs));
                }
            }

            var tableGroupPrimaryKeyIncludeColumns = helper.GetTableGroupPrimaryKeyIncludes(tableGroupElement);
            // A table group without a "schema" attribute puts its tables in "default".
            string schemaName = tableGroupElement.HasAttribute("schema") ? tableGroupElement.GetAttribute("schema") : "default";

            foreach (string tableName in tables.Keys)
            {
                XmlElement tableElement = tables[tableName];

                // Abstract tables are skipped, but they can still serve as a base table for
                // extension tables.
                if (GetBooleanAttribute(tableElement, "abstract"))
                {
                    continue;
                }

                if (!ShouldIncludeElement(tableElement))
                {
                    continue;
                }

                // Load columns for table
                TableInfo table;
                // When a table already exists from an earlier load, it is extended in place.
                // Default columns are only added when it is first created.
                if (schema.HasTable(tableName))
                {
                    table = schema.GetTable(tableName);
                }
                else
                {
                    table = new TableInfo(tableName);
                    table.SchemaName = schemaName;

                    foreach (ColumnInfo column in tableDefaultColumns)
                    {
                        // Each table gets its own copy of each default column, so later changes to
                        // one table's column do not affect the others.
                        table.AddColumn(new ColumnInfo(column));
                    }
                    schema.AddTable(table);
                }
				

                AddColumnsToTable(tableElement, typeDefs, table, helper);

                string baseTable = tableElement.GetAttribute("basetable");
                bool isExtensionTable = !String.IsNullOrEmpty(baseTable);
                bool useBasePk = GetBooleanAttribute(tableElement, "adopt_primary_key");
                if (useBasePk && !isExtensionTable)
                {
                    throw new System.IO.InvalidDataException("adopt_primary_key is true but no base table defined for: " + tableName);
                }

                // The XPath is relative and finds only a direct primary_key child of the table.
                XmlNode primaryKeyNode = tableElement.SelectSingleNode("primary_key");

                if (useBasePk && primaryKeyNode != null)
                {
                    throw new System.IO.InvalidDataException("adopt_primary_key was true for table already containing a primary key");
                }

                if (isExtensionTable)
                {
                    // Add base table columns
                    XmlElement baseTableElement = GetBaseTableElement(baseTable, tableGroupElements, helper);
                    if (useBasePk)
                    {
                        // With an adopted key, the base table's key columns replace the missing
                        // local primary_key.
                        primaryKeyNode = baseTableElement.SelectSingleNode("primary_key");
                        if (primaryKeyNode == null)
                        {
                            throw new System.IO.InvalidDataException("adopt_primary_key was true, but basetable has no primary key");
                        }
                    }
                    // Base table columns are added after the table's own columns.
                    AddColumnsToTable(baseTableElement, typeDefs, table, helper);
                }

                // Primary key for the table
                if (primaryKeyNode != null)
                {
                    IList<string> primaryKeys = new List<string>();
                    // The group's include columns always lead the key. For example, includes
                    // [tenant_id] and key column id give the key (tenant_id, id).
                    foreach (string pk in tableGroupPrimaryKeyIncludeColumns)
                    {
                        primaryKeys.Add(pk);
                    }

                    XmlNodeList primaryKeyColumnNodes = primaryKeyNode.SelectNodes("column");
                    // SelectNodes returns an empty list rather than null when nothing matches, so
                    // an empty primary_key gives a key of only the include columns.
                    if (primaryKeyColumnNodes == null)
                    {
                        throw new System.IO.InvalidDataException("primary_key element had no column children");
                    }
                    foreach (XmlElement primaryKeyColumn in primaryKeyColumnNodes)
                    {
                        if (ShouldIncludeElement(primaryKeyColumn))
                        {
                            primaryKeys.Add(primaryKeyColumn.GetAttribute("name"));
                        }
                    }
                    table.AddPrimaryKey(primaryKeys);
                }

                // Indices for the table
                XmlNodeList indexNodes = tableElement.SelectNodes("index");
                if (indexNodes != null)
                {
                    foreach (XmlElement indexElement in indexNodes)
                    {
                        if (ShouldIncludeElement(indexElement))
                        {
                            string indexName = indexElement.GetAttribute("name");
                            // Boolean.Parse accepts only "true" or "false" in any case. Any other
                            // value throws FormatException.
                            bool unique = indexElement.HasAttribute("unique") && Boolean.Parse(indexElement.GetAttribute("unique"));
                            IndexInfo index = new IndexInfo(indexName, unique);

                            if (!ShouldSkipIncludes(indexElement))
                            {
                                foreach (string pk in tableGroupPrimaryKeyIncludeColumns)
                                {
                                    index.AddColumn(pk);
                                }
                            }

                            XmlNodeList indexColumnNodes = indexElement.SelectNodes("column");
                            if (indexColumnNodes == null)
                            {
                                throw new System.IO.InvalidDataException("index element had no column children");
                            }
                            
                            foreach (XmlElement indexColumn in indexColumnNodes)
                            {
                                if (ShouldIncludeElement(indexColumn))
                                {
                                    index.AddColumn(indexColumn.GetAttribute("name"));
                                }
                            }

                            table.AddIndex(index);
                        }
                    }
                }

                // This must run after the key and indexes are set, because it looks at both to
                // decide whether an extra index is needed.
                AddIdentityIndexIfNecessary(table);

                // Column type mappings are refreshed after each table so that they cover columns
                // added in this pass.
                schema.ReloadColumnTypeMappings(table.Name);
            }
        }

        private bool ShouldSkipIncludes(XmlElement indexElement)
        {
            return indexElement.HasAttribute("skipIncludes") &&
                   bool.Parse(indexElement.GetAttribute("skipIncludes"));
        }

        private XmlElement GetBaseTableElement(string basetable, IList<XmlElement> tableGroupElements, ISchemaVersionHelper helper)
        {
            XmlElement baseTableElement = null;
            // Groups are searched in document order and the first match wins. The search ignores
            // whether the group itself passes ShouldIncludeElement.
            foreach (XmlElement tableGroupElement in tableGroupElements)
            {
                IDictionary<string, XmlElement> tables = GetTableGroupAsDictionary(tableGroupElement, helper);
                if (tables.ContainsKey(basetable))
                {
                    baseTableElement = tables[basetable];
                    break;
                }
            }
            if (baseTableElement == null)
            {
                throw new System.IO.InvalidDataException("Undefined base table " + basetable);
            }
            return baseTableElement;
        }

        private IDictionary<string, XmlElement> GetTableGroupAsDictionary(XmlElement tableGroupElement, ISchemaVersionHelper helper)
        {
            IList<XmlElement> tableElements = helper.GetTableElementsFromTableGroup(tableGroupElement);
            IDictionary<string, XmlElement> tableNameToElementMap = new Dictionary<string, XmlElement>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlElement tableElement in tableElements)
            {
                if (ShouldIncludeElement(tableElement))
                {
                    string tableName = tableElement.GetAttribute("name");
                    // Names are compared ignoring case, so "Foo" and "foo" in one group count as a
                    // duplicate.
                    if (tableNameToElementMap.ContainsKey(tableName))
                    {
                        throw new System.IO.InvalidDataException(tableName + " is defined twice.");
                    }
                    tableNameToElementMap.Add(tableName, tableElement);
                }
            }
            return tableNameToElementMap;
        }

        private void AddColumnsToTable(XmlElement tableElement, IDictionary<string, TypeDefinition> typeDefs, TableInfo table, ISchemaVersionHelper helper)
        {
            XmlNodeList tableColumnNodes = tableElement.SelectNodes("column");
            if (tableColumnNodes == null)
            {
                // Table may not declare its own columns, extension tables may not always require columns. #badsmell
                return;
            }
			
            // Hard coded columns cannot be redefined.
            ISet<string> seenColumns = new HashSet<string>();
            // Hard-coded column names are pre-seeded, so an XML column with one of those names is
            // silently dropped. The set is case-sensitive.
            foreach (ColumnInfo hardColumn in helper.HardCodedColumns)
            {
                seenColumns.Add(hardColumn.Name);
            }

            foreach (XmlElement columnElement in tableColumnNodes)
            {
                if (ShouldIncludeElement(columnElement))
                {
                    ColumnInfo colInfo = GetColumnInfo(columnElement, typeDefs);
                    if (!seenColumns.Contains(colInfo.Name))
                    {
                        table.AddColumn(colInfo);
                    }
                }
            }
        }

        private void LoadForeignKeys(XmlElement tableGroupElement, SchemaInfo schema, ISchemaVersionHelper helper)
        {
            IList<XmlElement> foreignKeyTags = helper.GetForeignKeyElements(tableGroupElement);
            IList<string> includes = helper.GetTableGroupPrimaryKeyIncludes(tableGroupElement);

            foreach (XmlElement foreignKeyElement in foreignKeyTags)
            {
                if (ShouldIncludeElement(foreignKeyElement))
                {
                    LoadForeignKey(foreignKeyElement, schema, includes);
                }
            }
        }

        private static void LoadForeignKey(XmlElement foreignKeyElement, SchemaInfo schemaBuilder, IList<string> autoIncludes)
        {
            if (foreignKeyElement.Name != "foreign_key")
            {
                throw new ArgumentException("Expected foreign_key XML element");
            }

            // Source and target tables:
            string name = foreignKeyElement.GetAttribute("name");
            string fromTable = foreignKeyElement.GetAttribute("from");
            string toTable = foreignKeyElement.GetAttribute("to");
            IList<string> fromColumns = new List<string>();
            IList<string> toColumns = new List<string>();
            // The group's include columns lead both sides of every foreign key, paired by
            // position.
            foreach (string autoInclude in autoIncludes)
            {
                // We automatically include all primary key elements we are also indexing into every foreign key.
                fromColumns.Add(autoInclude);
                toColumns.Add(autoInclude);
            }

            // Get the columns involved in the foreign key
            XmlNodeList foreignKeyColumnNodes = foreignKeyElement.SelectNodes("column");
            if (foreignKeyColumnNodes == null)
            {
                throw new System.IO.InvalidDataException("Expected column children of foreign_key element");
            }

            // Foreign key columns are not passed through ShouldIncludeElement, so tags and dbms on
            // them are ignored.
            foreach (XmlElement colElement in foreignKeyColumnNodes)
            {
                fromColumns.Add(colElement.GetAttribute("name"));
                toColumns.Add(colElement.GetAttribute("to"));
            }

            ForeignKeyInfo fkInfo = new ForeignKeyInfo(name, fromTable, fromColumns, toTable, toColumns);
            schemaBuilder.AddForeignKey(fkInfo);
        }

        /// <summary>
        /// Loads a <see cref="ColumnInfo"/> for a given column element node.  The column element node must correspond
        /// with a column node (where <see cref="XmlNode.Name"/> is equal to "column") within a table node (or directly
        /// if nonspecific).  Column nodes describe a column; each supports attributes that allow fields to have
        /// different names than those returned to clients.  In addition, type definitions are included within column
        /// nodes.
        /// </summary>
        /// <param name="columnElement"></param>
        /// <param name="typeDefs">Map from type name to type.</param>
        /// <returns></returns>
        protected ColumnInfo GetColumnInfo(XmlElement columnElement, IDictionary<string, TypeDefinition> typeDefs)
        {
            if (columnElement == null)
            {
                throw new ArgumentNullException("columnElement");
            }
            if (!columnElement.Name.Equals("column") && !columnElement.Name.Equals("typedef"))
            {
                throw new System.ArgumentException("Element is a not a column node");
            }

            string name = columnElement.GetAttribute("name");
            ColumnInfo columnInfo = new ColumnInfo(name, new TypeDefinition());
            // The type name is lower-cased before the typedef lookup. A missing type attribute
            // yields "", which does not match any of the built-in typedefs.
            string type = columnElement.GetAttribute("type").ToLowerInvariant();

            if (typeDefs.ContainsKey(type))
            {
                // Typedef types are fixed, so size parameters on a column that uses one are
                // rejected instead of being merged.
                if (columnElement.HasAttribute("length") || columnElement.HasAttribute("scale") || columnElement.HasAttribute("precision"))
                {
                    throw new System.IO.InvalidDataException("column uses typedef, but specifies typeparameters");
                }
                // The TypeDefinition instance is shared with the typedef map, not copied.
                columnInfo.TypeDefinition = typeDefs[type];
                // Only the "id" typedef with int ids auto-increments. "foreign_id" shares the same
                // type but does not.
                if (type == "id" && !UseGuidIds)
                {
                    columnInfo.AutoIncrement = true;
                }
            }
            else
            {
                columnInfo.TypeDefinition.ParamType = SPParamTypeHelper.FromString(type);
                // An unrecognised type name is kept as the raw actual type instead of failing.
                if (columnInfo.TypeDefinition.ParamType == SPParamType.UNKNOWN)
                {
                    columnInfo.TypeDefinition.ActualType = type;
                }
            }

            if (columnElement.HasAttribute("length"))
            {
                // Int32.Parse throws on anything that is not an integer.
                columnInfo.TypeDefinition.Length = new NullableInteger(Int32.Parse(columnElement.GetAttribute("length")));
            }

            if (columnElement.HasAttribute("precision"))
            {
                columnInfo.TypeDefinition.Precision = new NullableInteger(Int32.Parse(columnElement.GetAttribute("precision")));
            }

            if (columnElement.HasAttribute("scale"))
            {
                columnInfo.TypeDefinition.Scale = new NullableInteger(Int32.Parse(columnElement.GetAttribute("scale")));
            }

            if (columnElement.HasAttribute("nullable"))
            {
                columnInfo.Nullable = CommonFunctions.ConvertStringToBoolean(columnElement.GetAttribute("nullable"));
            }

            if (columnElement.HasAttribute("default"))
            {
                columnInfo.DefaultValue = columnElement.GetAttribute("default");
            }

            return columnInfo;
        }

        private static bool GetBooleanAttribute(XmlElement element, string attributeName, bool defaultValue)
        {
            string value = element.GetAttribute(attributeName);
            // A missing attribute reads as "", which falls back to the default value.
            if (String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            try
            {
                return CommonFunctions.ConvertStringToBoolean(value);
            }
            catch (System.Exception e)
            {
                throw new System.IO.InvalidDataException("Invalid boolean " + value, e);
            }
        }

        private static bool GetBooleanAttribute(XmlElement element, string attributeName)
        {
            return GetBooleanAttribute(element, attributeName, false);
        }

        private void AddIdentityIndexIfNecessary(TableInfo table)
        {
            if (DbEngine != Dbms.MySql)
            {
                // Only MySQL need an explicit index on autoincrementing columns.
                return;
            }


            if (!table.HasAutoIncrementingColumn)
            {
                return;
            }

            bool hasIndex = false;

            // Only the leading column of each index counts, because an index helps the
            // auto-increment column only when it comes first.
            foreach (IndexInfo idx in table.Indices)
            {
                IList<string> columns = idx.Columns;
                if (columns[0].ToLowerInvariant() == table.AutoIncrementingColumn.Name.ToLowerInvariant())
                {
                    hasIndex = true;
                    break;
                }
            }

            if (table.PrimaryKey != null && table.PrimaryKey.Columns[0].ToLowerInvariant() == table.AutoIncrementingColumn.Name.ToLowerInvariant())
            {
                hasIndex = true;
            }

            if (hasIndex)
            {
                return;
            }

            string indexName = "IX_identity_";
            string columnName = table.AutoIncrementingColumn.Name;
            // The index name is capped at 30 characters. The column name is trimmed from the left
            // to keep its end: with the 12-character prefix, a 25-character column keeps its last
            // 18 characters.
            if (columnName.Length > 30 - indexName.Length)
            {
                columnName = columnName.Substring(columnName.Length + indexName.Length - 30, 30 - indexName.Length);
            }
            indexName += columnName;
            IndexInfo newIndex = new IndexInfo(indexName, false);
            newIndex.AddColumn(table.AutoIncrementingColumn.Name);
            table.AddIndex(newIndex);
        }
    }
}
