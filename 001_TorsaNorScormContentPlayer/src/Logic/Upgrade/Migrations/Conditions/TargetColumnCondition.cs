/*
 * Decides whether a column migration applies by comparing the migration context's target column
 * with a configured name and, optionally, a parameter type. Both constructors end in the
 * two-argument one, and the one-argument form passes INVALID so that only the name is compared.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.DataHelp;
using SchemaInfo =  TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.SchemaInfo;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions
{
  /// <summary>
  /// Verifies that the migration is targeting a given column
  /// </summary>
  public class TargetColumnCondition : IMigrationCondition
  {
    public TargetColumnCondition(string targetColumnName, SPParamType columnType)
    {
      ColumnName = targetColumnName;
      ColumnType = columnType;
    }

    public TargetColumnCondition(string targetColumnName)
        : this(targetColumnName, SPParamType.INVALID)
    {
    }

    public string ColumnName { get; private set; }
    public SPParamType ColumnType { get; set; }
    /// <summary>
    /// INVALID works as the "any type" marker, so a condition built with only a name never compares
    /// types.
    /// </summary>
    private bool ShouldCheckColumnType { get { return ColumnType != SPParamType.INVALID; } }

    public string ConditionName
    {
      get
      {
        // A condition for column "score" with no type reads "ToColumn (score)", and with NVARCHAR
        // set it reads "ToColumn (score, NVARCHAR)".
        string txt = "ToColumn (" + ColumnName;
        if (ShouldCheckColumnType)
          txt += ", " + ColumnType;
        return txt + ")";
      }
    }

    public bool Match(MigrationContext migrationContext)
    {
      // Names compare ordinally and case-insensitively, so "Score" matches "score". The type must
      // also be equal unless the type is INVALID.
      return String.Equals(migrationContext.TargetColumn.Name, ColumnName, StringComparison.OrdinalIgnoreCase)
             && (!ShouldCheckColumnType || ColumnType == migrationContext.TargetColumn.ParamType);
    }
  }
}
