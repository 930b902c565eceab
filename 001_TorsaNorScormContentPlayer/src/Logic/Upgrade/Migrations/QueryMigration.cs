using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
  /// <summary>
  /// Executes a query against the given upgrade environment, passing it the source column's value as
  /// a parameter named "value". Returns the result of the query.
  /// </summary>
  public class QueryMigration : IColumnMigrationStrategy
  {
    public QueryMigration(string queryText, UpgradeEnvironment environment)
    {
      // Done once at construction, and the dot is replaced too. For example,
      // "SCHEMA_PREFIX.ScormPackage" with prefix "dbo." becomes "dbo.ScormPackage", so the prefix
      // must carry its own separator.
      QueryText = queryText.Trim().Replace("SCHEMA_PREFIX.", environment.Config.SchemaPrefix);
      Environment = environment;
    }

    private string QueryText { get; set; }
    private UpgradeEnvironment Environment { get; set; }

    /// <summary>
    /// Executes the query
    /// </summary>
    /// <param name="tableName">Name of the table the row originates from</param>
    /// <param name="columnName">Target column name</param>
    /// <param name="rowValues">Values from the row, dictionary is indexed by source column name</param>
    /// <returns>The first value of the first result row, or null if there is none</returns>
    public object Apply(string tableName, string columnName, IDictionary<string, object> rowValues)
    {
      ArrayList paramList = new ArrayList();
      // The row dictionary is indexed with columnName, so the row must hold a value under that
      // name.
      paramList.Add(new SPParam("value", rowValues[columnName]));

      // Only add tenant ID to query if this is a tenant table.
      // This keeps a (system-table) migration from accidentally filtering by tenant id due to
      // contamination from another migration.
      var isSystemTable = SchemaInfo.Current.GetTable(tableName).IsSystemTable;
      if (!isSystemTable && rowValues.Keys.Contains("engine_tenant_id"))
      {
        paramList.Add(new EngineSPParam("engine_tenant_id", rowValues["engine_tenant_id"]));
      }

      DbRow[] result = Environment.ForTable(tableName).CreateDataHelper().ExecuteSQLReturnDbRows(QueryText, paramList, 1, 1);
      // No rows yields null. Otherwise the first column of the first row is returned, which may
      // itself be null.
      return result.Length <= 0 ? null : result[0].GetNullableObject(0);
    }
  }
}
