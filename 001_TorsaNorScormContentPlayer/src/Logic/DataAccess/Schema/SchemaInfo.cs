using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema {
  public class SchemaInfo : ISchemaObject {
    private static SchemaInfo _current;

    public static SchemaInfo Current {
      get { return _current; }
      set {
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        _current = value;
      }
    }

    /// <summary>
    /// The static constructor loads the current schema, so first touching this type reads
    /// configuration and the XML definitions, and any failure there surfaces as a type
    /// initialization error.
    /// </summary>
    static SchemaInfo() {
      ResetCurrent();
    }

    private static SchemaInfoReader CreateSchemaReader() {
      var config = ConfigurationManager.GetBaseSettings();

      return new SchemaInfoReader(config.UseGuidAsObjectId, config.TenantIdLength);
    }

    /// <summary>
    /// Replaces Current with a freshly loaded schema and then lets dispatch add its tables to that
    /// same instance.
    /// </summary>
    public static void ResetCurrent() {
      var schemaReader = CreateSchemaReader();
      Current = schemaReader.LoadCurrentSchema();
      //Since dispatch is engine-wide, we add dispatch tables here for convenience
      DispatchManager.Implementation.AddDispatchTablesToSchema(schemaReader, Current);
    }

    /// <summary>
    /// Returns Current first, then older versions from newest to oldest. Callers that walk the list
    /// rely on this order.
    /// </summary>
    public static IList<SchemaInfo> LoadHistoricalSchemas(bool includeLws, bool postTenancyOnly) {
      IList<SchemaInfo> schema = new List<SchemaInfo>();

      schema.Add(Current);

      var schemaReader = CreateSchemaReader();
      // Older definitions are loaded without validation, so a layout that breaks today's rules can
      // still be loaded for upgrades.
      schemaReader.Validator = null;
      schema.Add(schemaReader.LoadSchemaInfoForVersion("2019.1"));
      schema.Add(schemaReader.LoadSchemaInfoForVersion("2018.1"));
      schema.Add(schemaReader.LoadSchemaInfoForVersion("2017.1"));
      schema.Add(schemaReader.LoadSchemaInfoForVersion("2016.1"));
      schema.Add(schemaReader.LoadSchemaInfoForVersion("2015.1"));

      // When postTenancyOnly is set, the list stops at 2015.1 and leaves out 2014.1 and earlier.
      if (!postTenancyOnly) {
        schema.Add(schemaReader.LoadSchemaInfoForVersion("2014.1"));

        var v2013_2 = schemaReader.LoadSchemaInfoForVersion("2013.2");

        // The "lws" tables are merged only into the 2013.2 schema.
        if (includeLws) {
          schemaReader.LoadVersionIntoSchema(v2013_2, "lws");
        }
        schema.Add(v2013_2);

        schema.Add(schemaReader.LoadSchemaInfoForVersion("2013.1"));
        schema.Add(schemaReader.LoadSchemaInfoForVersion("2012.2"));
        schema.Add(schemaReader.LoadSchemaInfoForVersion("2012.1"));
      }
      return schema;
    }

    private readonly SchemaObjectCollection<TableInfo> _tables = new SchemaObjectCollection<TableInfo>();
    private readonly IDictionary<string, SPParamType> _typeMap = new Dictionary<string, SPParamType>(StringComparer.OrdinalIgnoreCase);
    private readonly SchemaObjectCollection<ForeignKeyInfo> _fkInfos = new SchemaObjectCollection<ForeignKeyInfo>();

    public SchemaInfo() : this(SPParamType.INVALID, SPParamType.INVALID) {}

    public SchemaInfo(SPParamType idType, SPParamType tenantIdType) {
      IdColumnType = idType;
      TenantIdType = tenantIdType;
    }

    /// <summary>
    /// Copies tables and foreign keys through Merge, so dependency links are rebuilt in this schema
    /// in the same order.
    /// </summary>
    public SchemaInfo(SchemaInfo toCopy) : this(toCopy.IdColumnType, toCopy.TenantIdType) {
      Merge(toCopy);
    }

    public SPParamType IdColumnType { get; private set; }

    public SPParamType TenantIdType { get; private set; }

    public void Merge(SchemaInfo other) {

      // Tables are added before foreign keys because ResolveForeignKeyDependencies skips any key
      // whose tables are not present yet.
      foreach (var table in other.Tables) {
        AddTable(table);
      }
      foreach (var fk in other.ForeignKeys) {
        AddForeignKey(fk);
      }
    }

    public bool HasApiTablesAndColumns {
      get { return HasTable("ScormRegistration") && GetTable("ScormRegistration").HasColumn("api_registration_id"); }
    }

    #region tables

    /// <summary>
    /// Gets the TableInfo object for the named table, or null if it does not exist.
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public TableInfo GetTable(string tableName) {
      return _tables[tableName];
    }

    /// <summary>
    /// Test to see if some table is present.
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public bool HasTable(string tableName) {
      return _tables.ContainsKey(tableName);
    }

    /// <summary>
    /// Adds a TableInfo to this SchemaInfo.
    /// </summary>
    /// <param name="table"></param>
    public void AddTable(TableInfo table) {
      _tables.Add(table);
      ReloadColumnTypeMappings(table.Name);
    }

    public void ReloadColumnTypeMappings(string tableName) {
      var table = GetTable(tableName);
      foreach (var col in table.OrderedColumns) {
        var paramName = string.Concat("@", col.Name);
        if (!_typeMap.ContainsKey(paramName)) {
          _typeMap[paramName] = col.TypeDefinition.ParamType;
        } else if (_typeMap[paramName] != col.TypeDefinition.ParamType) {
          _typeMap[paramName] = SPParamType.INVALID; // this param is ambiguous so don't guess its type
        }
      }
    }

    #endregion tables

    /// <summary>
    /// Gets a list of tables managed by this SchemaInfo.
    /// </summary>
    public IList<TableInfo> Tables { get { return _tables.CopyContents(); } }

    /// <summary>
    /// Gets the names of the table managed by this SchemaInfo in no particular order.
    /// </summary>
    public IList<string> TableNames { get { return _tables.Keys(); } }

    /// <summary>
    /// Gets the names of all of the schemas of Tables managed by this SchemaInfo.
    /// </summary>
    /// <returns></returns>
    public ICollection<string> GetSchemaNames() {
      ICollection<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (var table in _tables.AsEnumerable()) {
        names.Add(table.SchemaName);
      }
      return names;
    }

    /// <summary>
    /// Gets a list of column names in the Primary Key for the specified table, if it exists.  Otherwise throws an ArgumentException.
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public IList<string> GetPrimaryKeyColumns(string tableName) {
      if (HasTable(tableName) && GetTable(tableName).PrimaryKey != null) {
        return GetTable(tableName).PrimaryKey.Columns;
      }
      throw new ArgumentException("No Primary Key defined for table: " + tableName, "tableName");
    }

    /// <summary>
    /// Gets the SPParamType of the named parameter.  Throws ArgumentException if no column exists
    /// with that name, or if no type information is available.
    /// </summary>
    /// <param name="paramName"></param>
    public SPParamType GetParamType(string paramName) {
      // Accepts the name with or without the "@" prefix, so "foo" and "@foo" find the same entry.
      if (!paramName.StartsWith("@")) {
        paramName = string.Concat("@", paramName);
      }
      if (!_typeMap.ContainsKey(paramName)) {
        throw new ArgumentException(string.Format("No column named {0} found.", paramName));
      }
      if (_typeMap[paramName] == SPParamType.INVALID) {
        throw new ArgumentException(string.Format("No valid type information for column named {0}.", paramName));
      }
      return _typeMap[paramName];
    }

    #region foreign keys

    public IList<ForeignKeyInfo> ForeignKeys { get { return _fkInfos.CopyContents(); } }

    public void AddForeignKey(ForeignKeyInfo fkInfo) {
      // The key is stored even when a table is missing. Its dependencies are then never resolved,
      // even if the table is added later.
      _fkInfos.Add(fkInfo);
      ResolveForeignKeyDependencies(fkInfo);
    }

    public void RemoveForeignKey(string foreignKeyName) {
      if (string.IsNullOrEmpty(foreignKeyName)) {
        throw new ArgumentNullException("foreignKeyName");
      }
      if (!_fkInfos.ContainsKey(foreignKeyName)) {
        throw new InvalidOperationException("Cannot remove non-existent foreign key " + foreignKeyName);
      }
      _fkInfos.Remove(foreignKeyName);
    }

    public bool HasForeignKey(string foreignKeyName) { return _fkInfos.ContainsKey(foreignKeyName); }

    public ForeignKeyInfo GetForeignKey(string foreignKeyName) {
      if (string.IsNullOrEmpty(foreignKeyName)) {
        throw new ArgumentException("foreignKeyName must be non-null, non-empty", "foreignKeyName");
      }
      if (!_fkInfos.ContainsKey(foreignKeyName)) {
        throw new InvalidOperationException(foreignKeyName + " does not exist");
      }
      return _fkInfos[foreignKeyName];
    }

    public ICollection<ForeignKeyInfo> GetForeignKeysForTable(string tableName) {
      ICollection<ForeignKeyInfo> fkInfos = new HashSet<ForeignKeyInfo>();
      if (!HasTable(tableName)) {
        return fkInfos;
      }

      foreach (var fkInfo in _fkInfos.AsEnumerable()) {
        if (string.Equals(fkInfo.FromTable, tableName, StringComparison.OrdinalIgnoreCase)) {
          fkInfos.Add(fkInfo);
        }
      }
      return fkInfos;
    }

    /// <summary>
    /// FromTable is treated as the parent and ToTable as the child in FKParents and FKChildren. The
    /// edges are kept transitively closed: every ancestor of the child, plus the child itself, is
    /// linked to every descendant of the parent, plus the parent itself.
    /// </summary>
    private void ResolveForeignKeyDependencies(ForeignKeyInfo fkInfo) {
      if (!HasTable(fkInfo.ToTable) || !HasTable(fkInfo.FromTable)) {
        return;
      }

      var parentTableName = fkInfo.FromTable;
      var childTableName = fkInfo.ToTable;

      var parentTable = _tables[parentTableName];
      var childTable = _tables[childTableName];

      // If the child is already recorded as an ancestor, the closure already covers this edge.
      if (parentTable.FKParents.Contains(childTableName)) {
        // Already resolved
        return;
      }

      // These sets are copied before the loop because AddForeignKeyParent and AddForeignKeyChild
      // change the sets being enumerated.
      var childsParents = new HashSet<string>(childTable.FKParents);
      childsParents.Add(childTableName);
      var parentsChildren = new HashSet<string>(parentTable.FKChildren);
      parentsChildren.Add(parentTableName);

      // for each table name that is a parent of our child (including the child itself)
      foreach (var newParent in childsParents) {
        // for each table name that is a child of our table (including the table itself)
        foreach (var newChild in parentsChildren) {
          // ensure all children have the new parents and viceversa
          var ti = _tables[newChild];
          if (!ti.FKParents.Contains(newParent)) {
            ti.AddForeignKeyParent(newParent);
            _tables[newParent].AddForeignKeyChild(newChild);
          }
        }
      }
    }

    public IDictionary<string, IList<ForeignKeyInfo>> GetGroupedForeignKeys() {
      IDictionary<string, IList<ForeignKeyInfo>> foreignKeysGroupedByTableGroup = new Dictionary<string, IList<ForeignKeyInfo>>(StringComparer.OrdinalIgnoreCase);
      foreach (var tableGroup in GetSchemaNames()) {
        foreignKeysGroupedByTableGroup.Add(tableGroup, new List<ForeignKeyInfo>());
      }
      foreach (var fkInfo in _fkInfos.AsEnumerable()) {
        // This throws if FromTable is not in the schema, because GetTable then returns null.
        foreignKeysGroupedByTableGroup[GetTable(fkInfo.FromTable).SchemaName].Add(fkInfo);
      }
      return foreignKeysGroupedByTableGroup;
    }
    #endregion

    #region Ordering
    /// <summary>
    /// Repeated passes add any table whose parents are all placed already. Self references and
    /// parents outside tableList are ignored. The loop stops once a pass adds nothing, so a cycle
    /// leaves tables unplaced and causes the exception below.
    /// </summary>
    private static IList<string> GetOrderedTables(IList<TableInfo> tableList, SchemaOrdering ordering) {
      // Create a mapping of table names to table info objects.
      IDictionary<string, TableInfo> tableNamesToTablesDict = new Dictionary<string, TableInfo>(StringComparer.OrdinalIgnoreCase);
      foreach (var table in tableList) {
        tableNamesToTablesDict.Add(table.Name, table);
      }

      // NOTE: This Function uses a dictionary to keep track of the order because it guarantees
      // uniqueness, and preserves order
      IDictionary insertOrder = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
      var addedInIteration = true;
      while (tableList.Count > insertOrder.Count && addedInIteration != false) {
        addedInIteration = false;
        foreach (var table in tableList) {
          // Only bother with it if it isn't in the set
          if (insertOrder.Contains(table.Name)) continue;

          // If all parents are present, add the current table
          var allParentsPresent = true;
          foreach (var parent in table.FKParents) {
            if (string.Equals(parent, table.Name, StringComparison.OrdinalIgnoreCase)) continue; // don't consider self as parent
            var anOrderedTableIsTheParent = insertOrder.Contains(parent);
            var nameIgnoresAvailability = !tableNamesToTablesDict.ContainsKey(parent); //This table is a parent, but isn't in the list we are deal with

            if (!anOrderedTableIsTheParent && !nameIgnoresAvailability) {
              allParentsPresent = false;
              break;
            }
          }

          if (allParentsPresent) {
            insertOrder.Add(table.Name, table);
            addedInIteration = true;
          }
        }
      }
      if (tableList.Count != insertOrder.Count) {
        throw new InvalidOperationException(string.Format("Failed to order tables. {0} source tables and {1} ordered tables.", tableList.Count, insertOrder.Count));
      }

      // We have the order of the insertions, but we need to convert from Info objects to table names;
      IList<string> tableNameList = new List<string>();
      foreach (var tableName in insertOrder.Keys) {
        tableNameList.Add(tableName.ToString());
      }
      // ChildrenFirst is simply the ParentsFirst order reversed.
      if (ordering == SchemaOrdering.ChildrenFirst) {
        IList<string> childrenFirstList = new List<string>(tableNameList.Count);
        for (var i = tableNameList.Count - 1; i >= 0; i--) {
          childrenFirstList.Add(tableNameList[i]);
        }
        tableNameList = childrenFirstList;
      } else if (ordering != SchemaOrdering.ParentsFirst) {
        throw new NotImplementedException("Unrecognized ordering: " + ordering);
      }
      return tableNameList;
    }

    public IList<string> GetOrderedTables(SchemaOrdering ordering) {
      return GetOrderedTables((string) null, ordering);
    }

    public IList<string> GetOrderedTables(string schemaGroup, SchemaOrdering ordering) {
      List<string> APIDynamicTables = new List<string>();
      APIDynamicTables.Add("ScormApiLearner");
      APIDynamicTables.Add("ScormApiRegToLearner");

      IList<TableInfo> tableList = new List<TableInfo>();
      foreach (var table in _tables.AsEnumerable()) {
        if (string.IsNullOrEmpty(schemaGroup) || string.Equals(table.SchemaName, schemaGroup, StringComparison.OrdinalIgnoreCase)) {

          // The two API learner tables are left out of the order unless the integration is an API
          // integration.
          if (!Integration.Implementation.IsApiIntegration() && //Not an API Integration
              APIDynamicTables.Contains(table.Name)                      //AND this is a dynamic CMI Table
            ) {
            continue; // Ignore this table
          }

          tableList.Add(table);
        }
      }

      return GetOrderedTables(tableList, ordering);
    }

    public IList<string> GetTableAndParents(string tableName, SchemaOrdering ordering) {
      return GetDependencyChain(tableName, true, ordering);
    }

    public IList<string> GetTableAndChildren(string tableName, SchemaOrdering ordering) {
      return GetDependencyChain(tableName, false, ordering);
    }

    /// <summary>
    /// Collects the transitive parents or children of endpointTable, including endpointTable
    /// itself, and then orders that set. Because the FK sets are already closed, one level usually
    /// reaches everything. GetTable returns null for an unknown name, so an unknown endpointTable
    /// fails here.
    /// </summary>
    private IList<string> GetDependencyChain(string endpointTable, bool parents, SchemaOrdering ordering) {
      ICollection<string> tablesToAdd = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      tablesToAdd.Add(endpointTable);

      ICollection<string> processedTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      // For each table we want to add, add its parents to the list, moving the
      // parent to the list being worked from.  When finished, all the tables
      // are in the list of processed tables.
      while (tablesToAdd.Count > 0) {
        // This works from a snapshot because tablesToAdd is changed while the loop runs.
        IList<string> tablesToCodify = new List<string>(tablesToAdd);
        foreach (var name in tablesToCodify) {
          var table = GetTable(name);
          foreach (var pname in (parents ? table.FKParents : table.FKChildren)) {
            if (!processedTables.Contains(pname)) {
              tablesToAdd.Add(pname);
            }
          }
          processedTables.Add(name);
          tablesToAdd.Remove(name);
        }
      }
      // Get the ordered table list.
      IList<TableInfo> tableList = new List<TableInfo>();
      foreach (var name in processedTables) {
        tableList.Add(GetTable(name));
      }
      return GetOrderedTables(tableList, ordering);
    }

    public IDictionary<string, IList<string>> GetGroupedTables(SchemaOrdering ordering) {
      IDictionary<string, IList<string>> groupedTables = new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);
      foreach (var tableGroup in GetSchemaNames()) {
        groupedTables.Add(tableGroup, GetOrderedTables(tableGroup, ordering));
      }
      return groupedTables;
    }
    #endregion

    #region Validation

    public string Name { get { return "Schema"; } }

    public void ValidateSelfAndChildren(SchemaValidationContext validation) {
      // Validate Tables
      foreach (var table in _tables.AsEnumerable()) {
        validation.Validate(table);
      }

      // Only schema object not already validated at schema scope is duplication of table names.
      foreach (var name in _tables.Duplicates()) {
        validation.AddError(name, "Tables with duplicate names detected.");
      }

      // Validate Foreign Keys
      foreach (var fk in _fkInfos.AsEnumerable()) {
        ValidateForeignKey(validation, fk);
      }

      // Only schema object not already validated at schema scope is duplication of foreign key names.
      foreach (var name in _fkInfos.Duplicates()) {
        validation.AddError(name, "Foreign keys with duplicate names detected.");
      }

      // check that there are no overlapping index names
      IDictionary<string, string> indexNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      foreach (var table in _tables.AsEnumerable()) {
        foreach (var index in table.IndicesAndPk) {
          if (!indexNames.ContainsKey(index.Name)) {
            indexNames.Add(index.Name, table.Name);
          } else {
            validation.AddError(table.Name + "." + index.Name, "Index has same name as an index of table " + indexNames[index.Name]);
          }
        }
      }
    }

    private void ValidateForeignKey(SchemaValidationContext validation, ForeignKeyInfo fkInfo) {
      validation.Validate(fkInfo);
      // Check Tables exist
      if (!HasTable(fkInfo.FromTable)) {
        validation.AddError(fkInfo.Name, "Child table '" + fkInfo.FromTable + "' does not exist");
        return;
      }
      var fromTable = GetTable(fkInfo.FromTable);
      var fromColumns = fkInfo.FromColumns;
      // After a missing column, the type comparison at the end is skipped because GetColumn would
      // find nothing to compare.
      var terminate = false;
      foreach (var column in fromColumns) {
        if (!fromTable.HasColumn(column)) {
          validation.AddError(fkInfo.Name, "Child table '" + fromTable.Name + "' has no column '" + column + "'");
          terminate = true;
        }
      }
      // The key's child columns need an index on the child table. Missing this is reported but
      // does not stop the other checks.
      if (fromTable.FindIndex(fromColumns, true, true) == null) {
        validation.AddError(fkInfo.Name, "Child table '" + fkInfo.FromTable + "' has no supporting index for foreign key");
      }
      // A missing parent table is not reported here.
      if (!HasTable(fkInfo.ToTable)) {
        return;
      }
      var toTable = GetTable(fkInfo.ToTable);
      var toColumns = fkInfo.ToColumns;
      foreach (var column in toColumns) {
        if (!toTable.HasColumn(column)) {
          validation.AddError(fkInfo.Name, "Parent table '" + toTable.Name + "' has no column '" + column + "'");
          terminate = true;
        }
      }
      if ((!toTable.HasPrimaryKey) || (!toTable.PrimaryKey.ColumnsEqual(toColumns))) {
        validation.AddError(fkInfo.Name, "Foreign key does not reference the primary key of table '" + toTable.Name + "'");
      }
      // Check that tables are on the same schema
      if (fromTable.SchemaName != toTable.SchemaName) {
        validation.AddError(fkInfo.Name, "Tables in foreign key are on different schemas");
      }

      // Don't check column types if we have already found some errors
      if (terminate) {
        return;
      }
      // Check that column types match up
      for (var i = 0; i < fromColumns.Count; i++) {
        var fromColumn = fromTable.GetColumn(fromColumns[i]);
        var toColumn = toTable.GetColumn(toColumns[i]);
        if (fromColumn.TypeDefinition.ParamType != toColumn.TypeDefinition.ParamType) {
          validation.AddError(fkInfo.Name, "index " + i + "of foreign key " + fkInfo.Name + "'s columns has mismatched type");
        }
      }
    }
      #endregion
  }
}
