/*
 * Turns a migration XML element into an UpgradeMigrations object. Each "table" element becomes a
 * TableRules set built from its "erase", "customRowCopy" and "conversion" descendants. Every one
 * of these elements is read through a FromXmlElementInitializer. Its attributes are popped one by
 * one into migration conditions, and ValidateNoExtraData is called after the last pop for that
 * element. Conversion elements are built into a ColumnMigration that carries a strategy chosen by
 * conversionType, plus restrictions on deferral, the target column, the source column and the
 * shared base conditions.
 */
using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Conditions;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations.Xml;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
  public class MigrationXmlReader
  {
    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (MigrationXmlReader));

    public UpgradeMigrations Load(XmlElement migrationSchema)
    {
      var result = new UpgradeMigrations();
      // GetElementsByTagName matches descendants at any depth, not only direct children. A table
      // whose "name" attribute is missing gets an empty string from GetAttribute and is stored as
      // the default rules.
      foreach (XmlElement tableElement in migrationSchema.GetElementsByTagName("table"))
      {
        string targetTableName = tableElement.GetAttribute("name");
        TableRules rules = LoadTable(tableElement);
        if(string.IsNullOrEmpty(targetTableName))
        {
          result.SetDefaultRules(rules);
        }
        else
        {
          result.AddTableRules(targetTableName, rules);
        }
      }

      return result;
    }

    /// <summary>
    /// Each attribute that is present is popped and becomes one condition, in a fixed order.
    /// systemSchema is guarded by HasAttribute because both true and false are meaningful.
    /// onlyForLws and onlyForMultiTenant use a false default, so an absent or false attribute adds
    /// nothing.
    /// </summary>
    private IList<IMigrationCondition> LoadBaseMigrationConditions(FromXmlElementInitializer initializer)
    {
      var conditions = new List<IMigrationCondition>();
      
      if (initializer.HasAttribute("missingFromColumn"))
        conditions.Add(new MissingSourceColumnCondition(initializer.PopString("missingFromColumn")));

      if (initializer.HasAttribute("tableIsMissing"))
        conditions.Add(new TableIsMissingCondition(initializer.PopString("tableIsMissing")));

      if (initializer.HasAttribute("systemSchema"))
        conditions.Add(new SystemSchemaCondition(initializer.PopBoolean("systemSchema")));

      if (initializer.PopBoolean("onlyForLws", false))
        conditions.Add(new LwsCondition());
  
      if (initializer.PopBoolean("onlyForMultiTenant", false))
        conditions.Add(new MultiTenantCondition());

      if (initializer.HasAttribute("whenSettingEnabled"))
        conditions.Add(new WhenSettingEnabledCondition(initializer.PopString("whenSettingEnabled")));

      if (initializer.HasAttribute("whenSettingProvided"))
        conditions.Add(new WhenSettingProvidedCondition(initializer.PopString("whenSettingProvided")));

      return conditions;
    }

    /// <summary>
    /// Parses the text with XmlSafety.LoadUntrustedXml and hands the root element to the element
    /// overload.
    /// </summary>
    public TableRules LoadTable(string xml)
    {
      XmlDocument doc = XmlSafety.LoadUntrustedXml(xml);
      return LoadTable(doc.DocumentElement);
    }

    public TableRules LoadTable(XmlElement element)
    {
      var tableRules = new TableRules();
      
      // Each erase element becomes one AndMigrationCondition that holds all of its base
      // conditions. customRowCopy elements below are handled the same way.
      foreach(XmlElement eraseElement in element.GetElementsByTagName("erase"))
      {
        var initializer = new FromXmlElementInitializer(eraseElement);
        var andCondition = new AndMigrationCondition();
        foreach (var condition in LoadBaseMigrationConditions(initializer))
        {
          andCondition.Conditions.Add(condition);
        }
        initializer.ValidateNoExtraData();
        tableRules.AddEraseCondition(andCondition);
      }

      foreach(XmlElement customRowCopyElement in element.GetElementsByTagName("customRowCopy"))
      {
        var initializer = new FromXmlElementInitializer(customRowCopyElement);
        var andCondition = new AndMigrationCondition();
        foreach(var condition in LoadBaseMigrationConditions(initializer))
        {
          andCondition.Conditions.Add(condition);
        }
        initializer.ValidateNoExtraData();
        tableRules.AddCustomRowCopyCondition(andCondition);
      }

      foreach(XmlElement columnElement in element.GetElementsByTagName("conversion"))
      {
        tableRules.AddColumnMigration(LoadColumn(columnElement));
      }

      return tableRules;
    }

    private ColumnMigration LoadColumn(XmlElement element)
    {
      var initializer = new FromXmlElementInitializer(element);
      // Read first because the "query" case needs it: a deferred query runs against the target
      // environment, otherwise against the source.
      bool deferProcessing = initializer.PopBoolean("deferProcessing", false);
      // Lowercased so that "Query" and "query" select the same strategy. Any other value throws
      // NotImplementedException.
      string columnName = initializer.PopString("conversionType").ToLowerInvariant();
      IColumnMigrationStrategy strategy;
      switch(columnName)
      {
        case "method":
          strategy = new MethodMigration(initializer.Body);
          break;
        case "query":
          strategy = new QueryMigration(initializer.Body,
                                        deferProcessing ? UpgradeFacilities.Instance.Target : UpgradeFacilities.Instance.Source);
          break;
        case "map":
          strategy = new MapMigration();
          break;
        case "coalesce":
          strategy = new NullCoalescingMigration(initializer.Body);
          break;
        default:
          throw new System.NotImplementedException("No conversion implemented for conversionType: " + columnName);
      }

      var migration = new ColumnMigration(strategy);
      // Every migration gets a deferral restriction, whether deferProcessing is true or false.
      migration.AddRestriction(new DeferredProcessingCondition(deferProcessing));

      string targetColumnName = initializer.PopString("toColumn");
      var targetColumnCondition = new TargetColumnCondition(targetColumnName);
      if(initializer.HasAttribute("toType")) targetColumnCondition.ColumnType = initializer.PopSPParamType("toType");

      migration.AddRestriction(targetColumnCondition);

      // Defaults to the target name, so toColumn="x" with no fromColumn reads from "x". An
      // explicit fromColumn="" skips both FromColumn and the source restriction.
      string sourceColumnName = initializer.PopString("fromColumn", targetColumnName);
      if(sourceColumnName != "")
      {
        migration.FromColumn = sourceColumnName;
        var sourceCondition = new SourceColumnCondition(sourceColumnName);

        if (initializer.HasAttribute("fromType"))
        {
          sourceCondition.ColumnType = initializer.PopSPParamType("fromType");
        }

        if(sourceCondition.ColumnType != SPParamType.VARCHAR)
        {
          migration.AddRestriction(sourceCondition);
        }
        else
        {
          // SQL Server <-> Oracle translation hack; VARCHAR in original schemas often correspond to NVARCHAR
          // in later ones.
          var sourceChoice = new OrMigrationCondition();
          sourceChoice.Conditions.Add(sourceCondition);
          // A separate condition object is built, so setting NVARCHAR on it leaves the VARCHAR
          // condition unchanged.
          var alternativeCondition = new SourceColumnCondition(sourceCondition);
          alternativeCondition.ColumnType = SPParamType.NVARCHAR;
          sourceChoice.Conditions.Add(alternativeCondition);
          migration.AddRestriction(sourceChoice);
        }
      }

      // If this is a non-required migration, don't let it resolve in the not-yet-upgrading state.
      // Any configuration for the conversion might rely on presence of columns which haven't been created yet.
      if (!initializer.PopBoolean("required", true))
      {
        migration.AddRestriction(new AlreadyUpgradingCondition());
      }

      // Base conditions are popped after the column-specific attributes and before
      // ValidateNoExtraData, so they belong to this conversion's attributes.
      foreach(var condition in LoadBaseMigrationConditions(initializer))
      {
        migration.AddRestriction(condition);
      }

      // Defaults to false when the attribute is absent.
      migration.SkipIfNull = initializer.PopBoolean("skipIfNull",false);

      initializer.ValidateNoExtraData();
      Logger.DebugFormat("Read migration: {0}", migration);
      return migration;
    }
  }
}
